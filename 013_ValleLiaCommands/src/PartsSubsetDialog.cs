/*
 * Edits the drawing's material subsets (PartsSubSet entities), whose pipe list starts with a base
 * pipe, together with their joints, and on a second tab edits the different-connection list and
 * its two SUS replacement settings. The constructor loads the DifferentConnections from the
 * document settings and calls Initialize. Initialize reloads the subset order, refills the tree
 * combo box, collects the subset IDs that containers, purposes and layers refer to, and restores
 * the last selected path. A combo box selection runs UpdateSubSetControls, which sets the button
 * states and rebuilds both list views from the selected subset. Button, menu and link handlers
 * open modal dialogs, change the entities directly and then refresh one row or the whole combo
 * box. The settings menu exports to files, or imports through Import, which adds or replaces
 * subsets, remaps purpose and layer references and runs Initialize again; OnFormClosed writes the
 * order, the connections and the selected path back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using Layer = ValleLia.Drawing.Layer;

namespace ValleLia.Commands
{
	/// <summary>
	/// 材料サブセットダイアログ。
	/// </summary>
	public partial class PartsSubsetDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.ContextMenuStrip jointContextMenu;
		private System.Windows.Forms.ToolStripMenuItem jointDeleteConditionMenuItem;
		private System.Windows.Forms.ToolStripSeparator jointSeparator2;
		private System.Windows.Forms.ToolStripMenuItem jointEditMenuItem;
		private System.Windows.Forms.ToolStripMenuItem jointDeleteMenuItem;
		private System.Windows.Forms.ToolStripMenuItem jointConditionMenuItem;
		private System.Windows.Forms.ToolStripMenuItem jointAddMenuItem;
		private System.Windows.Forms.ToolStripSeparator jointSeparator1;
		private System.Windows.Forms.ToolStripMenuItem jointBranchMenuItem;
		private System.Windows.Forms.ContextMenuStrip jointEditContextMenu;
		private System.Windows.Forms.ToolStripMenuItem jointDeleteMenuItem2;
		private System.Windows.Forms.ContextMenuStrip jointConditionContextMenu;
		private System.Windows.Forms.ToolStripMenuItem jointDeleteConditionMenuItem2;
		private System.Windows.Forms.ContextMenuStrip settingsContextMenu;
		private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemLoad;
		private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemSave;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemLoadMaster;
		private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemSaveMaster;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage2;
		private ValleLia.Forms.Controls.FlatButton settingsButton;
		private ValleLia.Forms.Controls.FlatButton differentConnectionDeleteButton;
		private ValleLia.Forms.Controls.NormalListView differentConnectionListView;
		private System.Windows.Forms.ColumnHeader pipe1ColumnHeader;
		private System.Windows.Forms.ColumnHeader pipe2ColumnHeader;
		private System.Windows.Forms.ColumnHeader jointsColumnHeader;
		private ValleLia.Forms.Controls.FlatButton differentConnectionEditButton;
		private ValleLia.Forms.Controls.FlatButton differentConnectionAddButton;
		private System.Windows.Forms.ContextMenuStrip differentConnectionContextMenu;
		private System.Windows.Forms.ToolStripMenuItem differentConnectionEditMenuItem;
		private System.Windows.Forms.ToolStripMenuItem differentConnectionAddMenuItem;
		private System.Windows.Forms.ToolStripMenuItem differentConnectionDeleteMenuItem;
		private System.Windows.Forms.TabPage tabPage1;
		private ValleLia.Forms.Controls.FlatButton pipeCutLengthButton;
		private ValleLia.Forms.Controls.MultilineTextBox commentTextBox;
		private System.Windows.Forms.Label commentLabel;
		private ValleLia.Forms.Controls.FlatButton pipeConnectionButton;
		private ValleLia.Forms.Controls.FlatButton jointAddButton;
		private System.Windows.Forms.PictureBox jointPictureBox;
		private System.Windows.Forms.PictureBox pipePictureBox;
		private ValleLia.Forms.Controls.SplitFlatButton jointConditionButton;
		private System.Windows.Forms.Label pipeLabel;
		private ValleLia.Forms.Controls.SplitFlatButton jointEditButton;
		private ValleLia.Forms.Controls.FlatButton jointBranchButton;
		private System.Windows.Forms.Label jointLabel;
		private ValleLia.Forms.Controls.LinkedListView pipeListView;
		private System.Windows.Forms.ColumnHeader pipeNameColumnHeader;
		private System.Windows.Forms.ColumnHeader pipeCutLengthColumnHeader;
		private System.Windows.Forms.ColumnHeader pipeRemarksColumnHeader;
		private ValleLia.Forms.Controls.LinkedListView jointListView;
		private System.Windows.Forms.ColumnHeader jointNameColumnHeader;
		private System.Windows.Forms.ColumnHeader jointConditionColumnHeader;
		private System.Windows.Forms.ColumnHeader jointRemarksColumnHeader;
		private ValleLia.Forms.Controls.FlatButton subsetOrderButton;
		private System.Windows.Forms.Label subsetLabel;
		private ValleLia.Forms.Controls.FlatButton subsetEditButton;
		private ValleLia.Forms.Controls.FlatButton subsetDeleteButton;
		private ValleLia.Forms.Controls.ObjectTreeComboBox subsetComboBox;
		private ValleLia.Forms.Controls.FlatButton subsetAddButton;
		private ValleLia.Forms.Controls.FlatButton jointDownButton;
		private ValleLia.Forms.Controls.FlatButton jointUpButton;
		private ValleLia.Forms.Controls.FlatButton pipeThicknessButton;
		private System.Windows.Forms.GroupBox susGroupBox;
		private ValleLia.Forms.Controls.ValueBox susDifferentConnectionComboBox;
		private ValleLia.Forms.Controls.ValueBox susPartsChangeComboBox;
		private ValleLia.Forms.Controls.FlatButton subsetCopyButton;
		private ValleLia.Forms.Controls.FlatButton differentConnectionCopyButton;
		private System.Windows.Forms.FlowLayoutPanel pipeButtonFlowLayoutPanel;
		private ValleLia.Forms.Controls.FlatButton pipeAddButton;
		private ValleLia.Forms.Controls.SplitFlatButton pipeEditButton;
		private ValleLia.Forms.Controls.FlatButton pipeOutSizeButton;
		private ValleLia.Forms.Controls.SplitFlatButton pipeConditionButton;
		private ValleLia.Forms.Controls.FlatButton pipeUpButton;
		private ValleLia.Forms.Controls.FlatButton pipeDownButton;
		private System.Windows.Forms.ColumnHeader pipeConditionColumnHeader;
		private System.Windows.Forms.ContextMenuStrip pipeContextMenu;
		private System.Windows.Forms.ToolStripMenuItem pipeAddMenuItem;
		private System.Windows.Forms.ToolStripMenuItem pipeEditMenuItem;
		private System.Windows.Forms.ToolStripMenuItem pipeDeleteMenuItem;
		private System.Windows.Forms.ToolStripSeparator pipeSeparator1;
		private System.Windows.Forms.ToolStripMenuItem pipeConnectionMenuItem;
		private System.Windows.Forms.ToolStripMenuItem pipeCutLengthMenuItem;
		private System.Windows.Forms.ToolStripMenuItem pipeThicknessMenuItem;
		private System.Windows.Forms.ToolStripMenuItem pipeOutSizeMenuItem;
		private System.Windows.Forms.ToolStripSeparator pipeSeparator2;
		private System.Windows.Forms.ToolStripMenuItem pipeConditionMenuItem;
		private System.Windows.Forms.ToolStripMenuItem pipeDeleteConditionMenuItem;
		private System.Windows.Forms.ContextMenuStrip pipeEditContextMenu;
		private System.Windows.Forms.ToolStripMenuItem pipeDeleteMenuItem2;
		private System.Windows.Forms.ContextMenuStrip pipeConditionContextMenu;
		private System.Windows.Forms.ToolStripMenuItem pipeDeleteConditionMenuItem2;
		private System.Windows.Forms.ToolStripMenuItem differentConnectionCopyMenuItem;
		private ValleLia.Forms.Controls.FlatButton differentConnectionDownButton;
		private ValleLia.Forms.Controls.FlatButton differentConnectionUpButton;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Drawing whose entities, settings and parts-sheet cache every handler reads; new subsets
		/// and DocumentSettings entities are created in it.
		/// </summary>
		private Database database;
		/// <summary>
		/// Working subset-name order, reloaded from DocumentSettings by each Initialize. The combo
		/// box sorter is built from it, the subset handlers edit it, and OnFormClosed saves it. The
		/// order dialog and the imports replace the instance, so callers must not keep an old
		/// reference.
		/// </summary>
		private PartsSubSetOrder partsSubSetOrder;
		/// <summary>
		/// Connections shown on the second tab. Handlers edit this list by the list view row index.
		/// Import swaps in a new instance and OnFormClosed saves whichever instance is current.
		/// </summary>
		private DifferentConnections differentConnections;

		/// <summary>
		/// Width the cut-length column had when UpdatePipeListViewColumns last removed it. It is 0
		/// until a removal has recorded it and is used only when the column is put back.
		/// </summary>
		private int pipeCutLengthColumnHeaderWidth;
		/// <summary>
		/// Width of the condition column, kept across its removal and reinsertion in the same way
		/// as the cut-length width.
		/// </summary>
		private int pipeConditionColumnHeaderWidth;

		/// <summary>
		/// IDs of subsets that at least one Container reports as used, rebuilt by each Initialize.
		/// Deletion is refused for these IDs, and a replacing import never deletes them.
		/// </summary>
		private UInt32Collection usedSubsetByContainer;
		/// <summary>
		/// Subset IDs named by any Purpose, rebuilt by each Initialize. It may hold IDs that no
		/// longer match a subset.
		/// </summary>
		private UInt32Collection usedSubsetByPurpose;
		/// <summary>
		/// Subset IDs named by any Layer, rebuilt by each Initialize and checked before a subset is
		/// deleted.
		/// </summary>
		private UInt32Collection usedSubsetByLayer;

		/// <summary>
		/// Names of purposes whose subset a replacing import remapped. The list is created once in
		/// the constructor and not cleared by Initialize, so it grows over every import made while
		/// the dialog is open.
		/// </summary>
		private StringCollection replacementSubsetByPurpose;
		/// <summary>
		/// Names of layers remapped by a replacing import. GetImportMessage lists these before the
		/// purposes.
		/// </summary>
		private StringCollection replacementSubsetByLayer;

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="database">図形(データベース)。</param>
		public PartsSubsetDialog(Database database)
		{
			// Stays false until every step below has run. If any step throws, the finally block
			// disposes the half-built form and the exception still reaches the caller.
			bool bCreateSuccess = false;

			try
			{
				InitializeComponent();

				// Runs after InitializeComponent, so the controls this applies the default font to
				// already exist.
				Application.DpiHelper.SetupDefaultFont(this);

				// InitializeComponent leaves the border style at None; this line makes the form
				// resizable.
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;

				this.subsetComboBox.ParametersKey = "PartsSubsetDialog.ComboBoxSubsetName.";

				//パイプリストビューの準備
				this.pipeListView.SmallImageList = Application.SmallImages.CreateImageList(16, 16, new string[] { "Pipe" });
				// The image keys "Pipe" and "Joint" are the ImageKey values that
				// CreatePipeListViewItem and CreateJointListViewItem give each row.
				this.jointListView.SmallImageList = Application.SmallImages.CreateImageList(16, 16, new string[] { "Joint" });
				// Both LinkClick handlers dispatch on the arg attribute of the <link> tags that
				// the item factories put into cell text.
				this.pipeListView.LinkClick += new ValleLia.Forms.Controls.LinkedListView.LinkClickEventHandler(this.PipeListView_LinkClick);
				this.jointListView.LinkClick += new ValleLia.Forms.Controls.LinkedListView.LinkClickEventHandler(this.JointListView_LinkClick);

				//異径接続置換コンボボックスを初期化する
				string key = "DiameterType";
				// The same ValueListItem objects fill both SUS combo boxes.
				// UpdateDifferentConnections selects an item by comparing its Value with the enum
				// name held in differentConnections.
				foreach (ValueListItem item in Application.ValueLists[key])
				{
					this.susPartsChangeComboBox.Items.Add(item);
					this.susDifferentConnectionComboBox.Items.Add(item);
				}

				// The database must be set before Initialize, which reads its entities and
				// settings.
				this.database = database;
				this.differentConnections = new DifferentConnections();
				// The connections must be loaded before Initialize, because Initialize calls
				// UpdateDifferentConnections to fill the second tab.
				this.differentConnections.Load(database.DocumentSettings);

				// These collections are created here and not in Initialize, so remapped names are
				// kept across the re-initialization that follows each import until
				// GetImportMessage reads them.
				this.replacementSubsetByPurpose = new StringCollection();
				this.replacementSubsetByLayer = new StringCollection();

				this.Initialize();

				bCreateSuccess = true;
			}
			finally
			{
				// Only a constructor that stopped early reaches the Dispose call. A finished
				// dialog is disposed by its owner.
				if (bCreateSuccess == false)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージド リソースを破棄する場合は true。</param>
		protected override void Dispose(bool disposing)
		{
			// components holds the context menus created with it in InitializeComponent, so they
			// are disposed with the form.
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsSubsetDialog));
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.jointContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.jointAddMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.jointEditMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.jointDeleteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.jointSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.jointBranchMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.jointSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.jointConditionMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.jointDeleteConditionMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.jointEditContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.jointDeleteMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.jointConditionContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.jointDeleteConditionMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.settingsContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.ToolStripMenuItemLoad = new System.Windows.Forms.ToolStripMenuItem();
			this.ToolStripMenuItemSave = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.ToolStripMenuItemLoadMaster = new System.Windows.Forms.ToolStripMenuItem();
			this.ToolStripMenuItemSaveMaster = new System.Windows.Forms.ToolStripMenuItem();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.pipeButtonFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.pipeAddButton = new ValleLia.Forms.Controls.FlatButton();
			this.pipeEditButton = new ValleLia.Forms.Controls.SplitFlatButton();
			this.pipeConnectionButton = new ValleLia.Forms.Controls.FlatButton();
			this.pipeCutLengthButton = new ValleLia.Forms.Controls.FlatButton();
			this.pipeThicknessButton = new ValleLia.Forms.Controls.FlatButton();
			this.pipeOutSizeButton = new ValleLia.Forms.Controls.FlatButton();
			this.pipeConditionButton = new ValleLia.Forms.Controls.SplitFlatButton();
			this.pipeUpButton = new ValleLia.Forms.Controls.FlatButton();
			this.pipeDownButton = new ValleLia.Forms.Controls.FlatButton();
			this.subsetCopyButton = new ValleLia.Forms.Controls.FlatButton();
			this.jointDownButton = new ValleLia.Forms.Controls.FlatButton();
			this.jointUpButton = new ValleLia.Forms.Controls.FlatButton();
			this.commentTextBox = new ValleLia.Forms.Controls.MultilineTextBox();
			this.commentLabel = new System.Windows.Forms.Label();
			this.jointAddButton = new ValleLia.Forms.Controls.FlatButton();
			this.jointPictureBox = new System.Windows.Forms.PictureBox();
			this.pipePictureBox = new System.Windows.Forms.PictureBox();
			this.jointConditionButton = new ValleLia.Forms.Controls.SplitFlatButton();
			this.pipeLabel = new System.Windows.Forms.Label();
			this.jointEditButton = new ValleLia.Forms.Controls.SplitFlatButton();
			this.jointBranchButton = new ValleLia.Forms.Controls.FlatButton();
			this.jointLabel = new System.Windows.Forms.Label();
			this.pipeListView = new ValleLia.Forms.Controls.LinkedListView();
			this.pipeNameColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.pipeCutLengthColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.pipeConditionColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.pipeRemarksColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.pipeContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.pipeAddMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pipeEditMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pipeDeleteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pipeSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.pipeConnectionMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pipeCutLengthMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pipeThicknessMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pipeOutSizeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pipeSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.pipeConditionMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pipeDeleteConditionMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.jointListView = new ValleLia.Forms.Controls.LinkedListView();
			this.jointNameColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.jointConditionColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.jointRemarksColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.subsetOrderButton = new ValleLia.Forms.Controls.FlatButton();
			this.subsetLabel = new System.Windows.Forms.Label();
			this.subsetEditButton = new ValleLia.Forms.Controls.FlatButton();
			this.subsetDeleteButton = new ValleLia.Forms.Controls.FlatButton();
			this.subsetComboBox = new ValleLia.Forms.Controls.ObjectTreeComboBox();
			this.subsetAddButton = new ValleLia.Forms.Controls.FlatButton();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.differentConnectionCopyButton = new ValleLia.Forms.Controls.FlatButton();
			this.susGroupBox = new System.Windows.Forms.GroupBox();
			this.susDifferentConnectionComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.susPartsChangeComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.differentConnectionDeleteButton = new ValleLia.Forms.Controls.FlatButton();
			this.differentConnectionListView = new ValleLia.Forms.Controls.NormalListView();
			this.pipe1ColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.pipe2ColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.jointsColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.differentConnectionContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.differentConnectionAddMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.differentConnectionCopyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.differentConnectionEditMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.differentConnectionDeleteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.differentConnectionEditButton = new ValleLia.Forms.Controls.FlatButton();
			this.differentConnectionAddButton = new ValleLia.Forms.Controls.FlatButton();
			this.settingsButton = new ValleLia.Forms.Controls.FlatButton();
			this.pipeEditContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.pipeDeleteMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.pipeConditionContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.pipeDeleteConditionMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.differentConnectionDownButton = new ValleLia.Forms.Controls.FlatButton();
			this.differentConnectionUpButton = new ValleLia.Forms.Controls.FlatButton();
			this.jointContextMenu.SuspendLayout();
			this.jointEditContextMenu.SuspendLayout();
			this.jointConditionContextMenu.SuspendLayout();
			this.settingsContextMenu.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.pipeButtonFlowLayoutPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.jointPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pipePictureBox)).BeginInit();
			this.pipeContextMenu.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.susGroupBox.SuspendLayout();
			this.differentConnectionContextMenu.SuspendLayout();
			this.pipeEditContextMenu.SuspendLayout();
			this.pipeConditionContextMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// jointContextMenu
			// 
			this.jointContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.jointAddMenuItem,
			this.jointEditMenuItem,
			this.jointDeleteMenuItem,
			this.jointSeparator1,
			this.jointBranchMenuItem,
			this.jointSeparator2,
			this.jointConditionMenuItem,
			this.jointDeleteConditionMenuItem});
			this.jointContextMenu.Name = "contextMenuStrip1";
			resources.ApplyResources(this.jointContextMenu, "jointContextMenu");
			// 
			// jointAddMenuItem
			// 
			this.jointAddMenuItem.Name = "jointAddMenuItem";
			resources.ApplyResources(this.jointAddMenuItem, "jointAddMenuItem");
			this.jointAddMenuItem.Click += new System.EventHandler(this.JointAddButton_ButtonClick);
			// 
			// jointEditMenuItem
			// 
			this.jointEditMenuItem.Name = "jointEditMenuItem";
			resources.ApplyResources(this.jointEditMenuItem, "jointEditMenuItem");
			this.jointEditMenuItem.Click += new System.EventHandler(this.JointEditButton_ButtonClick);
			// 
			// jointDeleteMenuItem
			// 
			this.jointDeleteMenuItem.Name = "jointDeleteMenuItem";
			resources.ApplyResources(this.jointDeleteMenuItem, "jointDeleteMenuItem");
			this.jointDeleteMenuItem.Click += new System.EventHandler(this.JointDeleteButton_ButtonClick);
			// 
			// jointSeparator1
			// 
			this.jointSeparator1.Name = "jointSeparator1";
			resources.ApplyResources(this.jointSeparator1, "jointSeparator1");
			// 
			// jointBranchMenuItem
			// 
			this.jointBranchMenuItem.Name = "jointBranchMenuItem";
			resources.ApplyResources(this.jointBranchMenuItem, "jointBranchMenuItem");
			this.jointBranchMenuItem.Click += new System.EventHandler(this.JointBranchButton_ButtonClick);
			// 
			// jointSeparator2
			// 
			this.jointSeparator2.Name = "jointSeparator2";
			resources.ApplyResources(this.jointSeparator2, "jointSeparator2");
			// 
			// jointConditionMenuItem
			// 
			this.jointConditionMenuItem.Name = "jointConditionMenuItem";
			resources.ApplyResources(this.jointConditionMenuItem, "jointConditionMenuItem");
			this.jointConditionMenuItem.Click += new System.EventHandler(this.JointConditionButton_ButtonClick);
			// 
			// jointDeleteConditionMenuItem
			// 
			this.jointDeleteConditionMenuItem.Name = "jointDeleteConditionMenuItem";
			resources.ApplyResources(this.jointDeleteConditionMenuItem, "jointDeleteConditionMenuItem");
			this.jointDeleteConditionMenuItem.Click += new System.EventHandler(this.JointDeleteConditionButton_ButtonClick);
			// 
			// jointEditContextMenu
			// 
			this.jointEditContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.jointDeleteMenuItem2});
			this.jointEditContextMenu.Name = "contextMenuStrip1";
			resources.ApplyResources(this.jointEditContextMenu, "jointEditContextMenu");
			// 
			// jointDeleteMenuItem2
			// 
			this.jointDeleteMenuItem2.Name = "jointDeleteMenuItem2";
			resources.ApplyResources(this.jointDeleteMenuItem2, "jointDeleteMenuItem2");
			this.jointDeleteMenuItem2.Click += new System.EventHandler(this.JointDeleteButton_ButtonClick);
			// 
			// jointConditionContextMenu
			// 
			this.jointConditionContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.jointDeleteConditionMenuItem2});
			this.jointConditionContextMenu.Name = "contextMenuStrip1";
			resources.ApplyResources(this.jointConditionContextMenu, "jointConditionContextMenu");
			// 
			// jointDeleteConditionMenuItem2
			// 
			this.jointDeleteConditionMenuItem2.Name = "jointDeleteConditionMenuItem2";
			resources.ApplyResources(this.jointDeleteConditionMenuItem2, "jointDeleteConditionMenuItem2");
			this.jointDeleteConditionMenuItem2.Click += new System.EventHandler(this.JointDeleteConditionButton_ButtonClick);
			// 
			// settingsContextMenu
			// 
			this.settingsContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.ToolStripMenuItemLoad,
			this.ToolStripMenuItemSave,
			this.toolStripSeparator2,
			this.ToolStripMenuItemLoadMaster,
			this.ToolStripMenuItemSaveMaster});
			this.settingsContextMenu.Name = "contextMenuStripSetting";
			resources.ApplyResources(this.settingsContextMenu, "settingsContextMenu");
			// 
			// ToolStripMenuItemLoad
			// 
			this.ToolStripMenuItemLoad.Name = "ToolStripMenuItemLoad";
			resources.ApplyResources(this.ToolStripMenuItemLoad, "ToolStripMenuItemLoad");
			this.ToolStripMenuItemLoad.Click += new System.EventHandler(this.LoadMenuItem_Click);
			// 
			// ToolStripMenuItemSave
			// 
			this.ToolStripMenuItemSave.Name = "ToolStripMenuItemSave";
			resources.ApplyResources(this.ToolStripMenuItemSave, "ToolStripMenuItemSave");
			this.ToolStripMenuItemSave.Click += new System.EventHandler(this.SaveMenuItem_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// ToolStripMenuItemLoadMaster
			// 
			this.ToolStripMenuItemLoadMaster.Name = "ToolStripMenuItemLoadMaster";
			resources.ApplyResources(this.ToolStripMenuItemLoadMaster, "ToolStripMenuItemLoadMaster");
			this.ToolStripMenuItemLoadMaster.Click += new System.EventHandler(this.LoadMasterMenuItem_Click);
			// 
			// ToolStripMenuItemSaveMaster
			// 
			this.ToolStripMenuItemSaveMaster.Name = "ToolStripMenuItemSaveMaster";
			resources.ApplyResources(this.ToolStripMenuItemSaveMaster, "ToolStripMenuItemSaveMaster");
			this.ToolStripMenuItemSaveMaster.Click += new System.EventHandler(this.SaveMasterMenuItem_Click);
			// 
			// tabControl1
			// 
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.pipeButtonFlowLayoutPanel);
			this.tabPage1.Controls.Add(this.subsetCopyButton);
			this.tabPage1.Controls.Add(this.jointDownButton);
			this.tabPage1.Controls.Add(this.jointUpButton);
			this.tabPage1.Controls.Add(this.commentTextBox);
			this.tabPage1.Controls.Add(this.commentLabel);
			this.tabPage1.Controls.Add(this.jointAddButton);
			this.tabPage1.Controls.Add(this.jointPictureBox);
			this.tabPage1.Controls.Add(this.pipePictureBox);
			this.tabPage1.Controls.Add(this.jointConditionButton);
			this.tabPage1.Controls.Add(this.pipeLabel);
			this.tabPage1.Controls.Add(this.jointEditButton);
			this.tabPage1.Controls.Add(this.jointBranchButton);
			this.tabPage1.Controls.Add(this.jointLabel);
			this.tabPage1.Controls.Add(this.pipeListView);
			this.tabPage1.Controls.Add(this.jointListView);
			this.tabPage1.Controls.Add(this.subsetOrderButton);
			this.tabPage1.Controls.Add(this.subsetLabel);
			this.tabPage1.Controls.Add(this.subsetEditButton);
			this.tabPage1.Controls.Add(this.subsetDeleteButton);
			this.tabPage1.Controls.Add(this.subsetComboBox);
			this.tabPage1.Controls.Add(this.subsetAddButton);
			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// pipeButtonFlowLayoutPanel
			// 
			this.pipeButtonFlowLayoutPanel.Controls.Add(this.pipeAddButton);
			this.pipeButtonFlowLayoutPanel.Controls.Add(this.pipeEditButton);
			this.pipeButtonFlowLayoutPanel.Controls.Add(this.pipeConnectionButton);
			this.pipeButtonFlowLayoutPanel.Controls.Add(this.pipeCutLengthButton);
			this.pipeButtonFlowLayoutPanel.Controls.Add(this.pipeThicknessButton);
			this.pipeButtonFlowLayoutPanel.Controls.Add(this.pipeOutSizeButton);
			this.pipeButtonFlowLayoutPanel.Controls.Add(this.pipeConditionButton);
			this.pipeButtonFlowLayoutPanel.Controls.Add(this.pipeUpButton);
			this.pipeButtonFlowLayoutPanel.Controls.Add(this.pipeDownButton);
			resources.ApplyResources(this.pipeButtonFlowLayoutPanel, "pipeButtonFlowLayoutPanel");
			this.pipeButtonFlowLayoutPanel.Name = "pipeButtonFlowLayoutPanel";
			// 
			// pipeAddButton
			// 
			resources.ApplyResources(this.pipeAddButton, "pipeAddButton");
			this.pipeAddButton.FlatStyle = false;
			this.pipeAddButton.Name = "pipeAddButton";
			this.pipeAddButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.pipeAddButton.ButtonClick += new System.EventHandler(this.PipeAddButton_ButtonClick);
			// 
			// pipeEditButton
			// 
			resources.ApplyResources(this.pipeEditButton, "pipeEditButton");
			this.pipeEditButton.FlatStyle = false;
			this.pipeEditButton.HelpTopic = null;
			this.pipeEditButton.Name = "pipeEditButton";
			this.pipeEditButton.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
			this.pipeEditButton.DropDownButtonClick += new System.EventHandler(this.PipeEditButton_DropDownButtonClick);
			this.pipeEditButton.ButtonClick += new System.EventHandler(this.PipeEditButton_ButtonClick);
			// 
			// pipeConnectionButton
			// 
			resources.ApplyResources(this.pipeConnectionButton, "pipeConnectionButton");
			this.pipeConnectionButton.FlatStyle = false;
			this.pipeConnectionButton.Name = "pipeConnectionButton";
			this.pipeConnectionButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.pipeConnectionButton.ButtonClick += new System.EventHandler(this.PipeConnectionButton_ButtonClick);
			// 
			// pipeCutLengthButton
			// 
			resources.ApplyResources(this.pipeCutLengthButton, "pipeCutLengthButton");
			this.pipeCutLengthButton.FlatStyle = false;
			this.pipeCutLengthButton.Name = "pipeCutLengthButton";
			this.pipeCutLengthButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.pipeCutLengthButton.ButtonClick += new System.EventHandler(this.PipeCutLengthButton_ButtonClick);
			// 
			// pipeThicknessButton
			// 
			resources.ApplyResources(this.pipeThicknessButton, "pipeThicknessButton");
			this.pipeThicknessButton.FlatStyle = false;
			this.pipeThicknessButton.Name = "pipeThicknessButton";
			this.pipeThicknessButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.pipeThicknessButton.ButtonClick += new System.EventHandler(this.PipeThicknessButton_ButtonClick);
			// 
			// pipeOutSizeButton
			// 
			resources.ApplyResources(this.pipeOutSizeButton, "pipeOutSizeButton");
			this.pipeOutSizeButton.FlatStyle = false;
			this.pipeOutSizeButton.Name = "pipeOutSizeButton";
			this.pipeOutSizeButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.pipeOutSizeButton.ButtonClick += new System.EventHandler(this.PipeOutSizeButton_ButtonClick);
			// 
			// pipeConditionButton
			// 
			resources.ApplyResources(this.pipeConditionButton, "pipeConditionButton");
			this.pipeConditionButton.FlatStyle = false;
			this.pipeConditionButton.HelpTopic = null;
			this.pipeConditionButton.Name = "pipeConditionButton";
			this.pipeConditionButton.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
			this.pipeConditionButton.DropDownButtonClick += new System.EventHandler(this.PipeConditionButton_DropDownButtonClick);
			this.pipeConditionButton.ButtonClick += new System.EventHandler(this.PipeConditionButton_ButtonClick);
			// 
			// pipeUpButton
			// 
			this.pipeUpButton.ButtonImageKey = "ArrowUp";
			resources.ApplyResources(this.pipeUpButton, "pipeUpButton");
			this.pipeUpButton.FlatStyle = false;
			this.pipeUpButton.Name = "pipeUpButton";
			this.pipeUpButton.ShowImage = true;
			this.pipeUpButton.ShowText = false;
			// 
			// pipeDownButton
			// 
			this.pipeDownButton.ButtonImageKey = "ArrowDown";
			resources.ApplyResources(this.pipeDownButton, "pipeDownButton");
			this.pipeDownButton.FlatStyle = false;
			this.pipeDownButton.Name = "pipeDownButton";
			this.pipeDownButton.ShowImage = true;
			this.pipeDownButton.ShowText = false;
			// 
			// subsetCopyButton
			// 
			resources.ApplyResources(this.subsetCopyButton, "subsetCopyButton");
			this.subsetCopyButton.FlatStyle = false;
			this.subsetCopyButton.Name = "subsetCopyButton";
			this.subsetCopyButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.subsetCopyButton.ButtonClick += new System.EventHandler(this.SubsetCopyButton_ButtonClick);
			// 
			// jointDownButton
			// 
			resources.ApplyResources(this.jointDownButton, "jointDownButton");
			this.jointDownButton.ButtonImageKey = "ArrowDown";
			this.jointDownButton.FlatStyle = false;
			this.jointDownButton.Name = "jointDownButton";
			this.jointDownButton.ShowImage = true;
			this.jointDownButton.ShowText = false;
			// 
			// jointUpButton
			// 
			resources.ApplyResources(this.jointUpButton, "jointUpButton");
			this.jointUpButton.ButtonImageKey = "ArrowUp";
			this.jointUpButton.FlatStyle = false;
			this.jointUpButton.Name = "jointUpButton";
			this.jointUpButton.ShowImage = true;
			this.jointUpButton.ShowText = false;
			// 
			// commentTextBox
			// 
			this.commentTextBox.AcceptsReturn = true;
			resources.ApplyResources(this.commentTextBox, "commentTextBox");
			this.commentTextBox.Name = "commentTextBox";
			this.commentTextBox.TextChanged += new System.EventHandler(this.CommentTextBox_TextChanged);
			// 
			// commentLabel
			// 
			resources.ApplyResources(this.commentLabel, "commentLabel");
			this.commentLabel.Name = "commentLabel";
			// 
			// jointAddButton
			// 
			resources.ApplyResources(this.jointAddButton, "jointAddButton");
			this.jointAddButton.FlatStyle = false;
			this.jointAddButton.Name = "jointAddButton";
			this.jointAddButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.jointAddButton.ButtonClick += new System.EventHandler(this.JointAddButton_ButtonClick);
			// 
			// jointPictureBox
			// 
			resources.ApplyResources(this.jointPictureBox, "jointPictureBox");
			this.jointPictureBox.BackColor = System.Drawing.SystemColors.ControlText;
			this.jointPictureBox.Name = "jointPictureBox";
			this.jointPictureBox.TabStop = false;
			// 
			// pipePictureBox
			// 
			resources.ApplyResources(this.pipePictureBox, "pipePictureBox");
			this.pipePictureBox.BackColor = System.Drawing.SystemColors.ControlText;
			this.pipePictureBox.Name = "pipePictureBox";
			this.pipePictureBox.TabStop = false;
			// 
			// jointConditionButton
			// 
			resources.ApplyResources(this.jointConditionButton, "jointConditionButton");
			this.jointConditionButton.FlatStyle = false;
			this.jointConditionButton.HelpTopic = null;
			this.jointConditionButton.Name = "jointConditionButton";
			this.jointConditionButton.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
			this.jointConditionButton.DropDownButtonClick += new System.EventHandler(this.JointConditionButton_DropDownButtonClick);
			this.jointConditionButton.ButtonClick += new System.EventHandler(this.JointConditionButton_ButtonClick);
			// 
			// pipeLabel
			// 
			resources.ApplyResources(this.pipeLabel, "pipeLabel");
			this.pipeLabel.Name = "pipeLabel";
			// 
			// jointEditButton
			// 
			resources.ApplyResources(this.jointEditButton, "jointEditButton");
			this.jointEditButton.FlatStyle = false;
			this.jointEditButton.HelpTopic = null;
			this.jointEditButton.Name = "jointEditButton";
			this.jointEditButton.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
			this.jointEditButton.DropDownButtonClick += new System.EventHandler(this.JointEditButton_DropDownButtonClick);
			this.jointEditButton.ButtonClick += new System.EventHandler(this.JointEditButton_ButtonClick);
			// 
			// jointBranchButton
			// 
			resources.ApplyResources(this.jointBranchButton, "jointBranchButton");
			this.jointBranchButton.FlatStyle = false;
			this.jointBranchButton.Name = "jointBranchButton";
			this.jointBranchButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.jointBranchButton.ButtonClick += new System.EventHandler(this.JointBranchButton_ButtonClick);
			// 
			// jointLabel
			// 
			resources.ApplyResources(this.jointLabel, "jointLabel");
			this.jointLabel.Name = "jointLabel";
			// 
			// pipeListView
			// 
			this.pipeListView.AllowDrop = true;
			this.pipeListView.AllowUserToAddRows = false;
			resources.ApplyResources(this.pipeListView, "pipeListView");
			this.pipeListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.pipeNameColumnHeader,
			this.pipeCutLengthColumnHeader,
			this.pipeConditionColumnHeader,
			this.pipeRemarksColumnHeader});
			this.pipeListView.ContextMenuStrip = this.pipeContextMenu;
			this.pipeListView.EnabledRowsMoveInsertByDragDrop = true;
			this.pipeListView.FullRowSelect = true;
			this.pipeListView.GridLines = true;
			this.pipeListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.pipeListView.HideSelection = false;
			this.pipeListView.IntervalScrollByDragDrop = 100;
			this.pipeListView.MultiSelect = false;
			this.pipeListView.Name = "pipeListView";
			this.pipeListView.OwnerDraw = true;
			this.pipeListView.RowsDownButton = this.pipeDownButton;
			this.pipeListView.RowsUpButton = this.pipeUpButton;
			this.pipeListView.UseCompatibleStateImageBehavior = false;
			this.pipeListView.View = System.Windows.Forms.View.Details;
			this.pipeListView.RowsMoveInserted += new ValleLia.Forms.Controls.ListViewRowsMoveInsertEventHandler(this.PipeListView_RowsMoveInserted);
			this.pipeListView.SelectedIndexChanged += new System.EventHandler(this.PipeListView_SelectedIndexChanged);
			this.pipeListView.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.PipeListView_PreviewKeyDown);
			// 
			// pipeNameColumnHeader
			// 
			resources.ApplyResources(this.pipeNameColumnHeader, "pipeNameColumnHeader");
			// 
			// pipeCutLengthColumnHeader
			// 
			resources.ApplyResources(this.pipeCutLengthColumnHeader, "pipeCutLengthColumnHeader");
			// 
			// pipeConditionColumnHeader
			// 
			resources.ApplyResources(this.pipeConditionColumnHeader, "pipeConditionColumnHeader");
			// 
			// pipeRemarksColumnHeader
			// 
			resources.ApplyResources(this.pipeRemarksColumnHeader, "pipeRemarksColumnHeader");
			// 
			// pipeContextMenu
			// 
			this.pipeContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.pipeAddMenuItem,
			this.pipeEditMenuItem,
			this.pipeDeleteMenuItem,
			this.pipeSeparator1,
			this.pipeConnectionMenuItem,
			this.pipeCutLengthMenuItem,
			this.pipeThicknessMenuItem,
			this.pipeOutSizeMenuItem,
			this.pipeSeparator2,
			this.pipeConditionMenuItem,
			this.pipeDeleteConditionMenuItem});
			this.pipeContextMenu.Name = "contextMenuStripPipe";
			resources.ApplyResources(this.pipeContextMenu, "pipeContextMenu");
			// 
			// pipeAddMenuItem
			// 
			this.pipeAddMenuItem.Name = "pipeAddMenuItem";
			resources.ApplyResources(this.pipeAddMenuItem, "pipeAddMenuItem");
			this.pipeAddMenuItem.Click += new System.EventHandler(this.PipeAddButton_ButtonClick);
			// 
			// pipeEditMenuItem
			// 
			resources.ApplyResources(this.pipeEditMenuItem, "pipeEditMenuItem");
			this.pipeEditMenuItem.Name = "pipeEditMenuItem";
			this.pipeEditMenuItem.Click += new System.EventHandler(this.PipeEditButton_ButtonClick);
			// 
			// pipeDeleteMenuItem
			// 
			resources.ApplyResources(this.pipeDeleteMenuItem, "pipeDeleteMenuItem");
			this.pipeDeleteMenuItem.Name = "pipeDeleteMenuItem";
			this.pipeDeleteMenuItem.Click += new System.EventHandler(this.PipeDeleteButton_ButtonClick);
			// 
			// pipeSeparator1
			// 
			this.pipeSeparator1.Name = "pipeSeparator1";
			resources.ApplyResources(this.pipeSeparator1, "pipeSeparator1");
			// 
			// pipeConnectionMenuItem
			// 
			resources.ApplyResources(this.pipeConnectionMenuItem, "pipeConnectionMenuItem");
			this.pipeConnectionMenuItem.Name = "pipeConnectionMenuItem";
			this.pipeConnectionMenuItem.Click += new System.EventHandler(this.PipeConnectionButton_ButtonClick);
			// 
			// pipeCutLengthMenuItem
			// 
			resources.ApplyResources(this.pipeCutLengthMenuItem, "pipeCutLengthMenuItem");
			this.pipeCutLengthMenuItem.Name = "pipeCutLengthMenuItem";
			this.pipeCutLengthMenuItem.Click += new System.EventHandler(this.PipeCutLengthButton_ButtonClick);
			// 
			// pipeThicknessMenuItem
			// 
			resources.ApplyResources(this.pipeThicknessMenuItem, "pipeThicknessMenuItem");
			this.pipeThicknessMenuItem.Name = "pipeThicknessMenuItem";
			this.pipeThicknessMenuItem.Click += new System.EventHandler(this.PipeThicknessButton_ButtonClick);
			// 
			// pipeOutSizeMenuItem
			// 
			resources.ApplyResources(this.pipeOutSizeMenuItem, "pipeOutSizeMenuItem");
			this.pipeOutSizeMenuItem.Name = "pipeOutSizeMenuItem";
			this.pipeOutSizeMenuItem.Click += new System.EventHandler(this.PipeOutSizeButton_ButtonClick);
			// 
			// pipeSeparator2
			// 
			this.pipeSeparator2.Name = "pipeSeparator2";
			resources.ApplyResources(this.pipeSeparator2, "pipeSeparator2");
			// 
			// pipeConditionMenuItem
			// 
			resources.ApplyResources(this.pipeConditionMenuItem, "pipeConditionMenuItem");
			this.pipeConditionMenuItem.Name = "pipeConditionMenuItem";
			this.pipeConditionMenuItem.Click += new System.EventHandler(this.PipeConditionButton_ButtonClick);
			// 
			// pipeDeleteConditionMenuItem
			// 
			resources.ApplyResources(this.pipeDeleteConditionMenuItem, "pipeDeleteConditionMenuItem");
			this.pipeDeleteConditionMenuItem.Name = "pipeDeleteConditionMenuItem";
			this.pipeDeleteConditionMenuItem.Click += new System.EventHandler(this.PipeDeleteConnectionButton_ButtonClick);
			// 
			// jointListView
			// 
			this.jointListView.AllowDrop = true;
			this.jointListView.AllowUserToAddRows = false;
			resources.ApplyResources(this.jointListView, "jointListView");
			this.jointListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.jointNameColumnHeader,
			this.jointConditionColumnHeader,
			this.jointRemarksColumnHeader});
			this.jointListView.ContextMenuStrip = this.jointContextMenu;
			this.jointListView.EnabledRowsMoveInsertByDragDrop = true;
			this.jointListView.FullRowSelect = true;
			this.jointListView.GridLines = true;
			this.jointListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.jointListView.HideSelection = false;
			this.jointListView.IntervalScrollByDragDrop = 100;
			this.jointListView.MultiSelect = false;
			this.jointListView.Name = "jointListView";
			this.jointListView.OwnerDraw = true;
			this.jointListView.RowsDownButton = this.jointDownButton;
			this.jointListView.RowsUpButton = this.jointUpButton;
			this.jointListView.UseCompatibleStateImageBehavior = false;
			this.jointListView.View = System.Windows.Forms.View.Details;
			this.jointListView.RowsMoveInserted += new ValleLia.Forms.Controls.ListViewRowsMoveInsertEventHandler(this.JointListView_RowsMoveInserted);
			this.jointListView.SelectedIndexChanged += new System.EventHandler(this.JointListView_SelectedIndexChanged);
			this.jointListView.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.JointListView_PreviewKeyDown);
			// 
			// jointNameColumnHeader
			// 
			resources.ApplyResources(this.jointNameColumnHeader, "jointNameColumnHeader");
			// 
			// jointConditionColumnHeader
			// 
			resources.ApplyResources(this.jointConditionColumnHeader, "jointConditionColumnHeader");
			// 
			// jointRemarksColumnHeader
			// 
			resources.ApplyResources(this.jointRemarksColumnHeader, "jointRemarksColumnHeader");
			// 
			// subsetOrderButton
			// 
			resources.ApplyResources(this.subsetOrderButton, "subsetOrderButton");
			this.subsetOrderButton.FlatStyle = false;
			this.subsetOrderButton.Name = "subsetOrderButton";
			this.subsetOrderButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.subsetOrderButton.ButtonClick += new System.EventHandler(this.SubsetOrderButton_ButtonClick);
			// 
			// subsetLabel
			// 
			resources.ApplyResources(this.subsetLabel, "subsetLabel");
			this.subsetLabel.Name = "subsetLabel";
			// 
			// subsetEditButton
			// 
			resources.ApplyResources(this.subsetEditButton, "subsetEditButton");
			this.subsetEditButton.FlatStyle = false;
			this.subsetEditButton.Name = "subsetEditButton";
			this.subsetEditButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.subsetEditButton.ButtonClick += new System.EventHandler(this.SubsetEditButton_ButtonClick);
			// 
			// subsetDeleteButton
			// 
			resources.ApplyResources(this.subsetDeleteButton, "subsetDeleteButton");
			this.subsetDeleteButton.FlatStyle = false;
			this.subsetDeleteButton.Name = "subsetDeleteButton";
			this.subsetDeleteButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.subsetDeleteButton.ButtonClick += new System.EventHandler(this.SubsetDeleteButton_ButtonClick);
			// 
			// subsetComboBox
			// 
			resources.ApplyResources(this.subsetComboBox, "subsetComboBox");
			this.subsetComboBox.Expand = true;
			this.subsetComboBox.Name = "subsetComboBox";
			this.subsetComboBox.SelectedChanged += new System.EventHandler(this.SubsetComboBox_SelectedChanged);
			// 
			// subsetAddButton
			// 
			resources.ApplyResources(this.subsetAddButton, "subsetAddButton");
			this.subsetAddButton.FlatStyle = false;
			this.subsetAddButton.Name = "subsetAddButton";
			this.subsetAddButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.subsetAddButton.ButtonClick += new System.EventHandler(this.SubsetAddButton_ButtonClick);
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.differentConnectionDownButton);
			this.tabPage2.Controls.Add(this.differentConnectionUpButton);
			this.tabPage2.Controls.Add(this.differentConnectionCopyButton);
			this.tabPage2.Controls.Add(this.susGroupBox);
			this.tabPage2.Controls.Add(this.differentConnectionDeleteButton);
			this.tabPage2.Controls.Add(this.differentConnectionListView);
			this.tabPage2.Controls.Add(this.differentConnectionEditButton);
			this.tabPage2.Controls.Add(this.differentConnectionAddButton);
			resources.ApplyResources(this.tabPage2, "tabPage2");
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// differentConnectionCopyButton
			// 
			resources.ApplyResources(this.differentConnectionCopyButton, "differentConnectionCopyButton");
			this.differentConnectionCopyButton.FlatStyle = false;
			this.differentConnectionCopyButton.Name = "differentConnectionCopyButton";
			this.differentConnectionCopyButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.differentConnectionCopyButton.ButtonClick += new System.EventHandler(this.DifferentConnectionCopyButton_ButtonClick);
			// 
			// susGroupBox
			// 
			resources.ApplyResources(this.susGroupBox, "susGroupBox");
			this.susGroupBox.Controls.Add(this.susDifferentConnectionComboBox);
			this.susGroupBox.Controls.Add(this.susPartsChangeComboBox);
			this.susGroupBox.Name = "susGroupBox";
			this.susGroupBox.TabStop = false;
			// 
			// susDifferentConnectionComboBox
			// 
			resources.ApplyResources(this.susDifferentConnectionComboBox, "susDifferentConnectionComboBox");
			this.susDifferentConnectionComboBox.Name = "susDifferentConnectionComboBox";
			this.susDifferentConnectionComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.susDifferentConnectionComboBox.SelectedIndexChanged += new System.EventHandler(this.SusDifferentConnectionComboBox_SelectedIndexChanged);
			// 
			// susPartsChangeComboBox
			// 
			resources.ApplyResources(this.susPartsChangeComboBox, "susPartsChangeComboBox");
			this.susPartsChangeComboBox.Name = "susPartsChangeComboBox";
			this.susPartsChangeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.susPartsChangeComboBox.SelectedIndexChanged += new System.EventHandler(this.SusPartsChangeComboBox_SelectedIndexChanged);
			// 
			// differentConnectionDeleteButton
			// 
			resources.ApplyResources(this.differentConnectionDeleteButton, "differentConnectionDeleteButton");
			this.differentConnectionDeleteButton.FlatStyle = false;
			this.differentConnectionDeleteButton.Name = "differentConnectionDeleteButton";
			this.differentConnectionDeleteButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.differentConnectionDeleteButton.ButtonClick += new System.EventHandler(this.DifferentConnectionDeleteButton_ButtonClick);
			// 
			// differentConnectionListView
			// 
			this.differentConnectionListView.AllowColumnReorder = true;
			resources.ApplyResources(this.differentConnectionListView, "differentConnectionListView");
			this.differentConnectionListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.pipe1ColumnHeader,
			this.pipe2ColumnHeader,
			this.jointsColumnHeader});
			this.differentConnectionListView.ContextMenuStrip = this.differentConnectionContextMenu;
			this.differentConnectionListView.FullRowSelect = true;
			this.differentConnectionListView.HideSelection = false;
			this.differentConnectionListView.MultiSelect = false;
			this.differentConnectionListView.Name = "differentConnectionListView";
			this.differentConnectionListView.UseCompatibleStateImageBehavior = false;
			this.differentConnectionListView.View = System.Windows.Forms.View.Details;
			this.differentConnectionListView.SelectedIndexChanged += new System.EventHandler(this.DifferentConnectionListView_SelectedIndexChanged);
			this.differentConnectionListView.DoubleClick += new System.EventHandler(this.DifferentConnectionListView_DoubleClick);
			// 
			// pipe1ColumnHeader
			// 
			resources.ApplyResources(this.pipe1ColumnHeader, "pipe1ColumnHeader");
			// 
			// pipe2ColumnHeader
			// 
			resources.ApplyResources(this.pipe2ColumnHeader, "pipe2ColumnHeader");
			// 
			// jointsColumnHeader
			// 
			resources.ApplyResources(this.jointsColumnHeader, "jointsColumnHeader");
			// 
			// differentConnectionContextMenu
			// 
			this.differentConnectionContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.differentConnectionAddMenuItem,
			this.differentConnectionCopyMenuItem,
			this.differentConnectionEditMenuItem,
			this.differentConnectionDeleteMenuItem});
			this.differentConnectionContextMenu.Name = "contextMenuStrip1";
			resources.ApplyResources(this.differentConnectionContextMenu, "differentConnectionContextMenu");
			// 
			// differentConnectionAddMenuItem
			// 
			this.differentConnectionAddMenuItem.Name = "differentConnectionAddMenuItem";
			resources.ApplyResources(this.differentConnectionAddMenuItem, "differentConnectionAddMenuItem");
			this.differentConnectionAddMenuItem.Click += new System.EventHandler(this.DifferentConnectionAddButton_ButtonClick);
			// 
			// differentConnectionCopyMenuItem
			// 
			resources.ApplyResources(this.differentConnectionCopyMenuItem, "differentConnectionCopyMenuItem");
			this.differentConnectionCopyMenuItem.Name = "differentConnectionCopyMenuItem";
			this.differentConnectionCopyMenuItem.Click += new System.EventHandler(this.DifferentConnectionCopyButton_ButtonClick);
			// 
			// differentConnectionEditMenuItem
			// 
			resources.ApplyResources(this.differentConnectionEditMenuItem, "differentConnectionEditMenuItem");
			this.differentConnectionEditMenuItem.Name = "differentConnectionEditMenuItem";
			this.differentConnectionEditMenuItem.Click += new System.EventHandler(this.DifferentConnectionEditButton_ButtonClick);
			// 
			// differentConnectionDeleteMenuItem
			// 
			resources.ApplyResources(this.differentConnectionDeleteMenuItem, "differentConnectionDeleteMenuItem");
			this.differentConnectionDeleteMenuItem.Name = "differentConnectionDeleteMenuItem";
			this.differentConnectionDeleteMenuItem.Click += new System.EventHandler(this.DifferentConnectionDeleteButton_ButtonClick);
			// 
			// differentConnectionEditButton
			// 
			resources.ApplyResources(this.differentConnectionEditButton, "differentConnectionEditButton");
			this.differentConnectionEditButton.FlatStyle = false;
			this.differentConnectionEditButton.Name = "differentConnectionEditButton";
			this.differentConnectionEditButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.differentConnectionEditButton.ButtonClick += new System.EventHandler(this.DifferentConnectionEditButton_ButtonClick);
			// 
			// differentConnectionAddButton
			// 
			resources.ApplyResources(this.differentConnectionAddButton, "differentConnectionAddButton");
			this.differentConnectionAddButton.FlatStyle = false;
			this.differentConnectionAddButton.Name = "differentConnectionAddButton";
			this.differentConnectionAddButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.differentConnectionAddButton.ButtonClick += new System.EventHandler(this.DifferentConnectionAddButton_ButtonClick);
			// 
			// settingsButton
			// 
			resources.ApplyResources(this.settingsButton, "settingsButton");
			this.settingsButton.DropDownButton = true;
			this.settingsButton.FlatStyle = false;
			this.settingsButton.Name = "settingsButton";
			this.settingsButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.settingsButton.ButtonClick += new System.EventHandler(this.SettingsButton_ButtonClick);
			// 
			// pipeEditContextMenu
			// 
			this.pipeEditContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.pipeDeleteMenuItem2});
			this.pipeEditContextMenu.Name = "contextMenuStrip1";
			resources.ApplyResources(this.pipeEditContextMenu, "pipeEditContextMenu");
			// 
			// pipeDeleteMenuItem2
			// 
			this.pipeDeleteMenuItem2.Name = "pipeDeleteMenuItem2";
			resources.ApplyResources(this.pipeDeleteMenuItem2, "pipeDeleteMenuItem2");
			this.pipeDeleteMenuItem2.Click += new System.EventHandler(this.PipeDeleteButton_ButtonClick);
			// 
			// pipeConditionContextMenu
			// 
			this.pipeConditionContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.pipeDeleteConditionMenuItem2});
			this.pipeConditionContextMenu.Name = "contextMenuStrip1";
			resources.ApplyResources(this.pipeConditionContextMenu, "pipeConditionContextMenu");
			// 
			// pipeDeleteConditionMenuItem2
			// 
			this.pipeDeleteConditionMenuItem2.Name = "pipeDeleteConditionMenuItem2";
			resources.ApplyResources(this.pipeDeleteConditionMenuItem2, "pipeDeleteConditionMenuItem2");
			this.pipeDeleteConditionMenuItem2.Click += new System.EventHandler(this.PipeDeleteConnectionButton_ButtonClick);
			// 
			// differentConnectionDownButton
			// 
			resources.ApplyResources(this.differentConnectionDownButton, "differentConnectionDownButton");
			this.differentConnectionDownButton.ButtonImageKey = "ArrowDown";
			this.differentConnectionDownButton.FlatStyle = false;
			this.differentConnectionDownButton.Name = "differentConnectionDownButton";
			this.differentConnectionDownButton.ShowImage = true;
			this.differentConnectionDownButton.ShowText = false;
			this.differentConnectionDownButton.ButtonClick += new System.EventHandler(this.DifferentConnectionDownButton_ButtonClick);
			// 
			// differentConnectionUpButton
			// 
			resources.ApplyResources(this.differentConnectionUpButton, "differentConnectionUpButton");
			this.differentConnectionUpButton.ButtonImageKey = "ArrowUp";
			this.differentConnectionUpButton.FlatStyle = false;
			this.differentConnectionUpButton.Name = "differentConnectionUpButton";
			this.differentConnectionUpButton.ShowImage = true;
			this.differentConnectionUpButton.ShowText = false;
			this.differentConnectionUpButton.ButtonClick += new System.EventHandler(this.DifferentConnectionUpButton_ButtonClick);
			// 
			// PartsSubsetDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.settingsButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PartsSubsetDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.jointContextMenu.ResumeLayout(false);
			this.jointEditContextMenu.ResumeLayout(false);
			this.jointConditionContextMenu.ResumeLayout(false);
			this.settingsContextMenu.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			this.pipeButtonFlowLayoutPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.jointPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pipePictureBox)).EndInit();
			this.pipeContextMenu.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.susGroupBox.ResumeLayout(false);
			this.differentConnectionContextMenu.ResumeLayout(false);
			this.pipeEditContextMenu.ResumeLayout(false);
			this.pipeConditionContextMenu.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// 選択サブセットのIDを取得する。
		/// </summary>
		public UInt32 SelectPartsSubSetID
		{
			get
			{
				// 0 is returned when nothing is selected or the selected node is not a
				// PartsSubSet, so callers read 0 as "no subset".
				PartsSubSet element = this.SelectPartsSubSet;
				if (element != null)
				{
					return element.ID;
				}

				return 0;
			}
			set
			{
				// Shows the subset of that ID; an ID not in the list leaves the selection as it is.
				foreach (KeyValuePair<string, object> de in this.subsetComboBox.Items)
				{
					// Values whose type is not PartsSubSet are skipped. When two subsets share an
					// ID, the first one in dictionary order wins.
					PartsSubSet subSet = de.Value as PartsSubSet;
					if (subSet != null && subSet.ID == value)
					{
						this.subsetComboBox.SelectedObject = subSet;
						break;
					}
				}
			}
		}

		/// <summary>
		/// 選択サブセットを取得する。
		/// </summary>
		public PartsSubSet SelectPartsSubSet
		{
			get
			{
				// The as-cast gives null both for no selection and for a selected object of
				// another type.
				return subsetComboBox.SelectedObject as PartsSubSet;
			}
		}

		/// <summary>
		/// 選択サブセットパイプを取得する。無ければnullを返す。
		/// </summary>
		public PartsSubSetPipe SelectPartsSubSetPipe
		{
			get
			{
				// MultiSelect is off, so at most one row is selected. The Tag holds the pipe
				// object that CreatePipeListViewItem attached.
				if (pipeListView.SelectedItems.Count == 0)
				{
					return null;
				}

				// A Tag of another type also yields null, which callers treat as no selected pipe.
				return pipeListView.SelectedItems[0].Tag as PartsSubSetPipe;
			}
		}

		/// <summary>
		/// 選択サブセット継手を取得する。無ければnullを返す。
		/// </summary>
		public PartsSubSetJoint SelectPartsSubSetJoint
		{
			get
			{
				// Mirrors SelectPartsSubSetPipe for the joint list. Rows are built by
				// CreateJointListViewItem, so the Tag is the joint itself.
				if (jointListView.SelectedItems.Count == 0)
				{
					return null;
				}

				return jointListView.SelectedItems[0].Tag as PartsSubSetJoint;
			}
		}

		/// <summary>
		/// インポートのメッセージを取得する。
		/// </summary>
		/// <returns>メッセージ</returns>
		public string GetImportMessage()
		{
			// The message is empty when no import remapped anything. With layer "L1" and purpose
			// "P1" it is: layer header, "L1", a blank line, purpose header, "P1", each followed by
			// a newline.
			string message = "";
			if (this.replacementSubsetByLayer.Count > 0)
			{
				message += "次のレイヤーに設定されている材料がないため、先頭の材料を設定しました。材料を再設定してください。" + "\n";
				foreach (string name in this.replacementSubsetByLayer)
				{
					message += name + "\n";
				}
			}

			// The purpose section is separated by one extra newline only when a layer section
			// already precedes it.
			if (this.replacementSubsetByPurpose.Count > 0)
			{
				if (string.IsNullOrEmpty(message) == false)
				{
					message += "\n";
				}

				message += "次の用途に設定されている材料がないため、先頭の材料を設定しました。材料を再設定してください。" + "\n";
				foreach (string name in this.replacementSubsetByPurpose)
				{
					message += name + "\n";
				}
			}

			return message;
		}

		/// <summary>
		/// 初期化する。
		/// </summary>
		private void Initialize()
		{
			// All three used-ID sets are rebuilt from the current entities, so after an import
			// they reflect the subsets that were kept or created, not those shown before.
			this.usedSubsetByContainer = new UInt32Collection();
			this.usedSubsetByPurpose = new UInt32Collection();
			this.usedSubsetByLayer = new UInt32Collection();

			// The order is read back from DocumentSettings instead of being kept in memory. After
			// an import it therefore picks up the order the import procedures saved there.
			this.partsSubSetOrder = new PartsSubSetOrder();
			this.partsSubSetOrder.Load(this.database.DocumentSettings);

			//コンボボックスを設定する
			this.UpdateSubSetComboBox();
			// Rebuilds the connection rows from differentConnections, which Import may just have
			// replaced.
			this.UpdateDifferentConnections();

			//使われているサブセットを求める
			foreach (Container container in this.database.get_Entities(typeof(Container)))
			{
				// The container scan goes through the combo box items, so it depends on
				// UpdateSubSetComboBox having run just before. IDs already found are skipped to
				// avoid asking IsSubSetUsed again.
				foreach (KeyValuePair<string, object> de in this.subsetComboBox.Items)
				{
					PartsSubSet subSet = de.Value as PartsSubSet;
					if ((subSet != null) && (false == this.usedSubsetByContainer.Contains(subSet.ID)))
					{
						if (container.IsSubSetUsed(subSet.ID) == true)
						{
							this.usedSubsetByContainer.Add(subSet.ID);
						}
					}
				}
			}

			// Purposes store the subset ID directly, so no lookup is needed. Duplicate IDs are
			// added once.
			foreach (Purpose purpose in this.database.get_Entities(typeof(Purpose)))
			{
				if (false == this.usedSubsetByPurpose.Contains(purpose.SubSetID))
				{
					this.usedSubsetByPurpose.Add(purpose.SubSetID);
				}
			}

			// Layers are collected the same way through PartsSubsetID. This set, the purpose set
			// and the container set together decide whether SubsetDeleteButton_ButtonClick may
			// delete a subset.
			foreach (Layer layer in this.database.get_Entities(typeof(Layer)))
			{
				if (false == this.usedSubsetByLayer.Contains(layer.PartsSubSetID))
				{
					this.usedSubsetByLayer.Add(layer.PartsSubSetID);
				}
			}

			//前回の見ていた材料サブセットを求める
			string lastSelectedPath = "";
			// The same key is written by Import and OnFormClosed, so a reopened or re-initialized
			// dialog returns to the subset last shown.
			string key = @"CmdPanel.PartsSubsetDialog.SelectedPath";
			string firstPath = this.database.Settings.GetString(key, lastSelectedPath);
			// A stored path that no longer matches a key, for example after a rename or deletion,
			// falls through to the first path.
			if (this.subsetComboBox.Items.ContainsKey(firstPath))
			{
				this.subsetComboBox.SelectedPath = firstPath;
			}
			else
			{
				this.subsetComboBox.SelectFirstPath();
			}

			return;
		}

		/// <summary>
		/// 継手の名称を材料ツリーの名称に変換する。
		/// </summary>
		/// <param name="joint">継手。</param>
		/// <param name="basePipe">基点配管。</param>
		private void ConvertJointName(PartsSubSetJoint joint, PartsSubSetPipe basePipe)
		{
			// The base pipe's kind chooses which material tree is searched. Anything that is
			// neither duct nor pipe is treated as electric, which also searches a member tree.
			bool isDuct = basePipe.IsDuct();
			bool isPipe = basePipe.IsPipe();
			// names[1] is looked up in this list. A name that maps to an empty value gets the "
			// (names[3])" suffix for ducts below.
			ValueList unAddNameList = Application.get_ValueLists(joint.Language)["PartsSubSetUnAddNameDuctJoint"];
			string name = joint.Name;

			// Only joints whose Path has a joint group can be renamed. Every other joint keeps its
			// current name.
			PartsJointGroups groups = PartsSheets.GetPartsJointGroups(joint.Language);
			if (groups.ContainsKey(joint.Path))
			{
				foreach (PartsJointGroupItem groupItem in groups[joint.Path])
				{
					PartsFolder folder = this.database.CachePartsSheets.GetPartsFolder(groupItem.SheetID, groupItem.FolderID);
					// Group items whose folder is missing or holds no items give no tree path to
					// look up, so they are skipped.
					if ((folder == null) || (folder.ItemIDs == null) || (folder.ItemIDs.Count == 0))
					{
						continue;
					}

					//材料ツリーを求める
					SpotPartsTree materialTree;
					// Stays null for ducts and pipes, so the second pass of the retry loop can
					// only find something for electric base pipes.
					SpotPartsTree memberTree = null;
					if (isDuct)
					{
						materialTree = Application.get_SpotPartsTreeSystem(joint.Language).FindTreeByName("ダクト[材料]");
					}
					else if (isPipe)
					{
						materialTree = Application.get_SpotPartsTreeSystem(joint.Language).FindTreeByName("配管[材料]");
					}
					else
					{
						materialTree = Application.get_SpotPartsTreeSystem(joint.Language).FindTreeByName("電気[材料]");
						memberTree = Application.get_SpotPartsTreeSystem(joint.Language).FindTreeByName("電気[部材]");
					}
					// If the category tree is not found by name, this group item adds nothing and
					// the next one is tried.
					if (materialTree == null)
					{
						continue;
					}

					// The lookup key is the folder's full ID, a backslash, and its first item ID.
					// Only the first item of each folder is used.
					string itemPath = folder.FolderFullID + "\\" + folder.ItemIDs[0];
					SpotPartsTreeItem treeItem = materialTree.FindTreeItemAll(itemPath);
					string text = "";
					// Pass 0 uses the item found in the material tree. When that fails, the item
					// is searched in the member tree and pass 1 uses it, which selects the other
					// electric naming format below.
					for (int retry = 0; retry < 2; ++retry)
					{
						if (treeItem == null)
						{
							//部材ツリーから探す
							if (memberTree != null)
							{
								treeItem = memberTree.FindTreeItemAll(itemPath);
							}
							continue;
						}

						SpotPartsTree parent = treeItem.Parent;
						// The item is cleared after use, so a pass that finds no usable names
						// leaves null for the next pass, which then searches the member tree.
						treeItem = null;
						if (parent == null)
						{
							continue;
						}

						string[] names = parent.GetTreeNameArray();
						if (names == null)
						{
							continue;
						}

						// Electric naming: a material-tree hit uses names[1]. A member-tree hit
						// with more than 7 names builds names[3] + "(" + names[4] + names[5] +
						// ")"; with 2 to 7 names it uses names[1].
						if ((isDuct == false) && (isPipe == false))
						{
							if (retry == 0)
							{
								if (names.Length > 1)
								{
									text = names[1];
									break;
								}
							}
							else if (names.Length > 7)
							{
								text = names[3] + "(" + names[4] + names[5] + ")";
								break;
							}
							else if (names.Length > 1)
							{
								text = names[1];
								break;
							}
						}
						else if (names.Length > 2)
						{
							// Duct and pipe naming uses names[2]. For a duct with names ["r", "G",
							// "S", "T"], where "G" has no value in the list, the result is "S
							// (T)".
							text = names[2];
							if (isDuct && (names.Length > 3) && string.IsNullOrEmpty(unAddNameList.get_ValueOfName(names[1])))
							{
								text += " (" + names[3] + ")";
							}
							break;
						}
					}

					// The first group item that yields a non-empty text decides the name. If none
					// does, the joint keeps its name.
					if (string.IsNullOrEmpty(text) == false)
					{
						name = text;
						break;
					}
				}
			}

			// The name is written back only when it differs from the one derived here.
			if (joint.Name != name)
			{
				joint.Name = name;
			}

			return;
		}

		/// <summary>
		/// コンボボックスを設定する。
		/// </summary>
		private void UpdateSubSetComboBox()
		{
			// Keys come from GetSubsetKey. Duplicate keys are made unique with a suffix: two
			// subsets with key "K" become "K" and "K(2)". Beyond "(99)" a duplicate is left out of
			// the combo box.
			Dictionary<string, object> items = new Dictionary<string, object>();

			foreach (PartsSubSet element in this.database.get_Entities(typeof(PartsSubSet)))
			{
				// Backup is called on every subset each time the combo box is rebuilt.
				element.Backup();
				string subsetKey = element.GetSubsetKey();
				if (false == items.ContainsKey(subsetKey))
				{
					items[subsetKey] = element;
				}
				else
				{
					for (int i = 2; i < 100; ++i)
					{
						string newSubsetKey = subsetKey + "(" + i + ")";
						if (false == items.ContainsKey(newSubsetKey))
						{
							items[newSubsetKey] = element;
							break;
						}
					}
				}
			}

			// The sorter is rebuilt from the current partsSubSetOrder before the items are
			// assigned, so add, copy, rename and delete show the order as just edited.
			this.subsetComboBox.TreeViewNodeSorter = new PartsSubSet.TreeComboBoxSorter(this.partsSubSetOrder);
			this.subsetComboBox.Items = items;

			return;
		}

		/// <summary>
		/// 異径接続をアップデートする。
		/// </summary>
		private void UpdateDifferentConnections()
		{
			// The selected row index is remembered because the list is cleared. With no selection,
			// row 0 is tried.
			int selectedIndex = 0;
			if (this.differentConnectionListView.SelectedIndices.Count != 0)
			{
				selectedIndex = this.differentConnectionListView.SelectedIndices[0];
			}

			//異系統置換リストを設定する
			this.differentConnectionListView.Items.Clear();
			foreach (DifferentConnection connection in this.differentConnections)
			{
				List<string> strs = new List<string>();
				// Material values are shown by their display names from the value list when one
				// exists, otherwise by the raw value. Without the list, all raw values are shown.
				ValueList vl = Application.ValueLists["ChainedPipeTypeName.Pipe"];
				if (vl != null)
				{
					for (int i = 0; i < connection.Count; ++i)
					{
						string value = connection[i].Material;
						string displayName = vl.get_NameOfValue(value);
						if (string.IsNullOrEmpty(displayName) == false)
						{
							strs.Add(displayName);
						}
						else
						{
							strs.Add(value);
						}
					}
				}
				else
				{
					for (int i = 0; i < connection.Count; ++i)
					{
						strs.Add(connection[i].Material);
					}
				}

				ListViewItem item = null;
				// Connections with 1 to 4 materials each get one row. A connection with any other
				// count gets no row, and item stays null.
				switch (strs.Count)
				{
					// One material: it fills the first column and the second column stays empty.
					case 1:
						item = this.differentConnectionListView.Items.Add(strs[0]);
						item.SubItems.Add("");
						break;
					// Two materials are shown in reverse: the second value goes in the first
					// column and the first value in the second column.
					case 2:
						item = this.differentConnectionListView.Items.Add(strs[1]);
						item.SubItems.Add(strs[0]);
						break;
					// Three or four materials: the first and third values are shown. The second
					// and fourth appear only in the joints text.
					case 3:
					case 4:
						item = this.differentConnectionListView.Items.Add(strs[0]);
						item.SubItems.Add(strs[2]);
						break;
				}
				if (item != null)
				{
					// The joints column starts with the connection's joint name and appends each
					// element's non-empty display text, separated by "、"; for example "J、A、B".
					string text = connection.GetJointName(this.database.CachePartsSheets);
					for (int i = 0; i < connection.Count; ++i)
					{
						var cachePartsSheets = this.database.CachePartsSheets;
						string str = connection[i].GetDisplayText(cachePartsSheets);
						if (string.IsNullOrEmpty(str))
						{
							continue;
						}
						if (string.IsNullOrEmpty(text) == false)
						{
							text += "、";
						}
						text += str;
					}
					item.SubItems.Add(text);

					item.Tag = connection;
				}
			}

			// The remembered index is clamped to the last row, for example from 5 to 2 when three
			// rows remain. With no rows it becomes -1 and nothing is selected.
			if (this.differentConnectionListView.Items.Count <= selectedIndex)
			{
				selectedIndex = this.differentConnectionListView.Items.Count - 1;
			}

			if (selectedIndex >= 0)
			{
				this.differentConnectionListView.Items[selectedIndex].Selected = true;
			}

			//サスの置換を設定する
			string susPartsChangeID = this.differentConnections.SusPartsChangeType.ToString();
			for (int i = 0; i < this.susPartsChangeComboBox.Items.Count; i++)
			{
				ValueListItem value1 = this.susPartsChangeComboBox.Items[i] as ValueListItem;
				if (value1 == null || (value1.Value != susPartsChangeID))
				{
					continue;
				}

				this.susPartsChangeComboBox.SelectedIndex = i;
				break;
			}

			// When no value matched and nothing is selected yet, the first replacement option is
			// shown.
			if (this.susPartsChangeComboBox.SelectedIndex < 0)
			{
				this.susPartsChangeComboBox.SelectedIndex = 0;
			}

			//サス取出の置換を設定する
			string susDifferentConnectionID = this.differentConnections.SusDifferentConnectionType.ToString();
			for (int i = 0; i < this.susDifferentConnectionComboBox.Items.Count; i++)
			{
				ValueListItem value = this.susDifferentConnectionComboBox.Items[i] as ValueListItem;
				if (value == null || (value.Value != susDifferentConnectionID))
				{
					continue;
				}

				this.susDifferentConnectionComboBox.SelectedIndex = i;
				break;
			}

			if (this.susDifferentConnectionComboBox.SelectedIndex < 0)
			{
				this.susDifferentConnectionComboBox.SelectedIndex = 0;
			}

			return;
		}

		/// <summary>
		/// サブセットコントロールを更新する。
		/// </summary>
		private void UpdateSubSetControls()
		{
			//サブセットボタン
			PartsSubSet subSet = this.SelectPartsSubSet;
			// Electric subsets can be deleted but not copied, renamed or given a comment.
			this.subsetCopyButton.Enabled = ((subSet != null) && (subSet.IsElectric() == false)) ? true : false;
			this.subsetEditButton.Enabled = ((subSet != null) && (subSet.IsElectric() == false)) ? true : false;
			// Deletion only needs a selected subset. The usage check happens when the button is
			// clicked.
			this.subsetDeleteButton.Enabled = (subSet != null) ? true : false;

			//パイプボタン
			this.UpdatePipeButtons(subSet);

			//備考を設定する
			this.commentTextBox.Enabled = ((subSet != null) && (subSet.IsElectric() == false)) ? true : false;
			// The comment box shows the selected subset's comment, or an empty string when no
			// subset is selected.
			this.commentTextBox.Text = (subSet != null) ? subSet.Comment : "";

			//リストビューを更新する
			this.UpdateListView(subSet);

			return;
		}

		/// <summary>
		/// リストビューを更新する。
		/// </summary>
		/// <param name="subSet"></param>
		private void UpdateListView(PartsSubSet subSet)
		{
			//リストビューカラムを更新する
			PartsSubSetPipe basePipe = null;
			// The base pipe is always Pipes[0]. The columns, button visibility and joint names all
			// depend on it.
			if ((subSet != null) && (subSet.Pipes != null) && (subSet.Pipes.Count > 0))
			{
				basePipe = subSet.Pipes[0];
			}
			// The columns are updated before the rows, because the item factories only add cells
			// for columns that are present.
			this.UpdatePipeListViewColumns(basePipe);

			//リストビューを更新する
			this.UpdatePipeListViewRows((subSet != null) ? subSet.Pipes : null);
			this.UpdateJointListViewRows((subSet != null) ? subSet.Joints : null, basePipe);

			return;
		}

		/// <summary>
		/// リストビューカラムを更新する。
		/// </summary>
		/// <param name="pipe">選択中の材料。</param>
		private void UpdatePipeListViewColumns(PartsSubSetPipe pipe)
		{
			// The cut-length column goes at index 1, right after the name, and is put in before
			// the condition column so that the condition column's index counts it.
			if (this.EnabledCutLength(pipe) == true)
			{
				if (!this.pipeListView.Columns.Contains(this.pipeCutLengthColumnHeader))
				{
					// Column layout example: [name, remarks] becomes [name, cut, remarks], and
					// then the condition column goes at Count-1 = 2, giving [name, cut, condition,
					// remarks].
					this.pipeListView.Columns.Insert(1, this.pipeCutLengthColumnHeader);
					this.pipeCutLengthColumnHeader.Width = this.pipeCutLengthColumnHeaderWidth;
				}
			}
			else
			{
				if (this.pipeListView.Columns.Contains(this.pipeCutLengthColumnHeader))
				{
					// The width is saved before removal so that a later reinsertion restores what
					// the user had.
					this.pipeCutLengthColumnHeaderWidth = this.pipeCutLengthColumnHeader.Width;
					this.pipeListView.Columns.Remove(this.pipeCutLengthColumnHeader);
				}
			}

			if (this.EnabledCondition(pipe) == true)
			{
				if (!this.pipeListView.Columns.Contains(this.pipeConditionColumnHeader))
				{
					// Inserting at Count-1 keeps the remarks column last, whichever other columns
					// are present.
					int index = this.pipeListView.Columns.Count - 1;
					this.pipeListView.Columns.Insert(index, this.pipeConditionColumnHeader);
					this.pipeConditionColumnHeader.Width = this.pipeConditionColumnHeaderWidth;
				}
			}
			else
			{
				if (this.pipeListView.Columns.Contains(this.pipeConditionColumnHeader))
				{
					this.pipeConditionColumnHeaderWidth = this.pipeConditionColumnHeader.Width;
					this.pipeListView.Columns.Remove(this.pipeConditionColumnHeader);
				}
			}

			return;
		}

		/// <summary>
		/// リストビュー行を更新する。
		/// </summary>
		/// <param name="pipes"></param>
		private void UpdatePipeListViewRows(List<PartsSubSetPipe> pipes)
		{
			//行をクリアする
			this.pipeListView.Items.Clear();
			// A null list, when no subset is selected, leaves the table empty and returns without
			// updating the buttons.
			if (pipes == null)
			{
				return;
			}

			foreach (PartsSubSetPipe pipe in pipes)
			{
				//行を追加する
				this.pipeListView.Items.Add(this.CreatePipeListViewItem(pipe));
			}

			// Selecting the first row leaves the button refresh to
			// PipeListView_SelectedIndexChanged.
			if (this.pipeListView.Items.Count > 0)
			{
				//リストビューの行の一行目を選択する
				this.pipeListView.Items[0].Selected = true;
			}
			else
			{
				// With no rows no selection event happens, so the buttons are refreshed directly.
				this.UpdatePipeEditButtons();
			}

			return;
		}

		/// <summary>
		/// リストビュー行を更新する。
		/// </summary>
		/// <param name="pipe"></param>
		private void UpdatePipeListViewItem(PartsSubSetPipe pipe)
		{
			// Rows are matched by reference on Tag. The row is rebuilt in place so that columns
			// and links match the pipe's new values.
			for (int i = 0; i < this.pipeListView.Items.Count; ++i)
			{
				if (this.pipeListView.Items[i].Tag == pipe)
				{
					// The selection is read before removal and set again on the new row, keeping
					// the selected index unchanged.
					bool selected = this.pipeListView.Items[i].Selected;
					this.pipeListView.Items.RemoveAt(i);
					this.pipeListView.Items.Insert(i, this.CreatePipeListViewItem(pipe));
					this.pipeListView.Items[i].Selected = selected;
					break;
				}
			}

			return;
		}

		/// <summary>
		/// リストビューのアイテムを選択する。
		/// </summary>
		/// <param name="pipe"></param>
		private void SelectPipeListViewItem(PartsSubSetPipe pipe)
		{
			// Selecting the row refreshes the edit buttons through the selection event. A pipe
			// with no row leaves the selection as it was.
			for (int i = 0; i < this.pipeListView.Items.Count; ++i)
			{
				if (this.pipeListView.Items[i].Tag == pipe)
				{
					this.pipeListView.Items[i].Selected = true;
					break;
				}
			}

			return;
		}

		/// <summary>
		/// リストビューアイテムを生成する。
		/// </summary>
		/// <param name="pipe"></param>
		/// <returns></returns>
		private ListViewItem CreatePipeListViewItem(PartsSubSetPipe pipe)
		{
			ListViewItem item = new ListViewItem();
			item.Tag = pipe;
			item.ImageKey = "Pipe";
			string name = pipe.Name;
			string materialName;
			// Only ducts that are not pipe ducts or flexible (EnabledThickness) show the folder's
			// material name, as in "Name (Material)". Other pipes show the bare name.
			if (this.EnabledThickness(pipe))
			{
				PartsFolder pf = pipe.GetPartsFolder();
				if (pf != null)
				{
					materialName = pf.GetPropertyValue("材料名");
					if (!string.IsNullOrEmpty(materialName))
					{
						name = name + " (" + materialName + ")";
					}
				}
			}
			// The <link arg="Pipe"> markup makes the name clickable in LinkedListView, and
			// PipeListView_LinkClick opens the pipe editor for it. Electric rows stay plain, so
			// they cannot be edited by link.
			if (pipe.IsElectric() == false)
			{
				item.Text = "<link arg=\"Pipe\">" + name + "</link>";
			}
			else
			{
				item.Text = name;
			}

			string cutLengthText;
			// The cell is added only when the column exists, so the number of sub-items always
			// matches the columns that UpdatePipeListViewColumns set up.
			if (this.pipeListView.Columns.Contains(this.pipeCutLengthColumnHeader))
			{
				// Rect metal ducts show the text built from their cut-length list. Other pipes
				// show their single cut length as a number.
				if (pipe.IsRectMetalDuct())
				{
					cutLengthText = pipe.GetDuctCutLengthList().GetThicknesss();
				}
				else
				{
					double cutLength = pipe.GetCutLength();
					cutLengthText = cutLength.ToString();
				}

				if (pipe.IsElectric() == false)
				{
					item.SubItems.Add("<link arg=\"Length\">" + cutLengthText + "</link>");
				}
				else
				{
					item.SubItems.Add(cutLengthText);
				}
			}

			//条件ヘッダーが無ければ、スキップ
			if (this.pipeListView.Columns.Contains(this.pipeConditionColumnHeader))
			{
				// The condition cell is an empty string for pipes without a condition, so the
				// remarks still land in the last column.
				string conditionText = "";

				//パイプのサイズ条件
				if (pipe.Condition != null)
				{
					string sizeUnit = pipe.GetSizeUnit();
					// GetOperatorString returns a format string whose {0} receives the limit and
					// unit; a limit of 100 with unit "A" inserts "100A".
					string operatorString = PartsSubSetJointConditionFunctions.GetOperatorString(pipe.Condition.ComparisonOperator);
					conditionText = "サイズ";
					if (pipe.IsElectric() == false)
					{
						conditionText += "<link arg=\"Condition\">";
						conditionText += string.Format(operatorString, pipe.Condition.Limit.ToString() + sizeUnit);
						conditionText += "</link>";
					}
					else
					{
						conditionText += string.Format(operatorString, pipe.Condition.Limit.ToString() + sizeUnit);
					}
				}

				item.SubItems.Add(conditionText);
			}

			// The sheet note has its line breaks removed so that it fits in one row. A null note
			// becomes an empty cell.
			string remarksText = this.GetSheetNote(pipe.SheetID, pipe.FolderID);
			if (remarksText == null)
			{
				remarksText = "";
			}
			else
			{
				remarksText = remarksText.Replace("\r", "");
				remarksText = remarksText.Replace("\n", "");
			}
			// In debug builds the pipe's size category is appended in parentheses.
			if (Application.Debug)
			{
				remarksText += "(" + pipe.PipeSizeCategory + ")";
			}
			item.SubItems.Add(remarksText);

			return item;
		}

		/// <summary>
		/// リストビュー行を更新する。
		/// </summary>
		/// <param name="joints"></param>
		/// <param name="basePipe"></param>
		private void UpdateJointListViewRows(List<PartsSubSetJoint> joints, PartsSubSetPipe basePipe)
		{
			//行をクリアする
			this.jointListView.Items.Clear();
			if (joints == null)
			{
				return;
			}

			// ConvertJointName runs for every joint each time the rows are rebuilt, so selecting a
			// subset can rename its stored joints to match the current base pipe.
			foreach (PartsSubSetJoint joint in joints)
			{
				//行を追加する
				this.ConvertJointName(joint, basePipe);
				this.jointListView.Items.Add(this.CreateJointListViewItem(joint, basePipe));
			}

			// As for pipes, the selection event refreshes the joint buttons, and an empty list
			// refreshes them directly.
			if (this.jointListView.Items.Count > 0)
			{
				//リストビューの行の一行目を選択する
				this.jointListView.Items[0].Selected = true;
			}
			else
			{
				this.UpdateJointEditButtons();
			}

			return;
		}

		/// <summary>
		/// リストビュー行を更新する。
		/// </summary>
		/// <param name="joint"></param>
		/// <param name="basePipe"></param>
		private void UpdateJointListViewItem(PartsSubSetJoint joint, PartsSubSetPipe basePipe)
		{
			// This rebuilds only the row. The joint name is not converted here, because SetupJoint
			// has already done that.
			for (int i = 0; i < this.jointListView.Items.Count; ++i)
			{
				if (this.jointListView.Items[i].Tag == joint)
				{
					bool selected = this.jointListView.Items[i].Selected;
					this.jointListView.Items.RemoveAt(i);
					this.jointListView.Items.Insert(i, this.CreateJointListViewItem(joint, basePipe));
					this.jointListView.Items[i].Selected = selected;
					break;
				}
			}

			return;
		}

		/// <summary>
		/// リストビューのアイテムを選択する。
		/// </summary>
		/// <param name="joint"></param>
		private void SelectJointListViewItem(PartsSubSetJoint joint)
		{
			for (int i = 0; i < this.jointListView.Items.Count; ++i)
			{
				if (this.jointListView.Items[i].Tag == joint)
				{
					this.jointListView.Items[i].Selected = true;
					break;
				}
			}

			return;
		}

		/// <summary>
		/// リストビューアイテムを生成する。
		/// </summary>
		/// <param name="joint"></param>
		/// <param name="basePipe"></param>
		/// <returns></returns>
		private ListViewItem CreateJointListViewItem(PartsSubSetJoint joint, PartsSubSetPipe basePipe)
		{
			ListViewItem item = new ListViewItem();
			item.Tag = joint;
			item.ImageKey = "Joint";
			// Links are added only when a non-electric base pipe exists. With no base pipe the
			// name is plain text.
			if ((basePipe != null) && (basePipe.IsElectric() == false))
			{
				item.Text = "<link arg=\"Joint\">" + joint.Name + "</link>";
			}
			else
			{
				item.Text = joint.Name;
			}

			//サイズ条件
			string conditionText = "";
			if ((joint.Conditions != null) && (joint.Conditions.Count > 0))
			{
				// Without a base pipe the unit is an empty string and the limit is indexed with
				// it.
				string sizeUnit = "";
				if (basePipe != null)
				{
					sizeUnit = basePipe.GetSizeUnit();
				}

				// Only the first condition is shown. JointConditionButton_ButtonClick keeps at
				// most one condition.
				string operatorString = PartsSubSetJointConditionFunctions.GetOperatorString(joint.Conditions[0].ComparisonOperator);
				conditionText = "サイズ";
				if ((basePipe != null) && (basePipe.IsElectric() == false))
				{
					conditionText += "<link arg=\"Condition\">";
					conditionText += string.Format(operatorString, joint.Conditions[0][sizeUnit]);
					conditionText += "</link>";
				}
				else
				{
					conditionText += string.Format(operatorString, joint.Conditions[0][sizeUnit]);
				}
			}

			item.SubItems.Add(conditionText);

			//備考
			string remarksText = "";
			// The remarks come from the first parts folder's sheet note property. With no folders
			// the cell is empty.
			List<PartsFolder> pfs = joint.GetPartsFolders(false);
			if ((pfs != null) && (pfs.Count > 0))
			{
				const string sheetRemarksPropertyName = "シートの備考";

				remarksText = pfs[0].GetPropertyValue(sheetRemarksPropertyName);
			}
			if (!string.IsNullOrEmpty(remarksText))
			{
				remarksText = remarksText.Replace("\r", "");
				remarksText = remarksText.Replace("\n", "");
			}
			item.SubItems.Add(remarksText);

			return item;
		}

		/// <summary>
		/// パイプボタンを更新する。
		/// </summary>
		/// <param name="subSet"></param>
		private void UpdatePipeButtons(PartsSubSet subSet)
		{
			// Visibility follows the base pipe of the selected subset, not the selected row, so it
			// changes only when the subset or its first pipe changes.
			PartsSubSetPipe basePipe = null;
			if ((subSet != null) && (subSet.Pipes != null) && (subSet.Pipes.Count > 0))
			{
				basePipe = subSet.Pipes[0];
			}

			bool enabled;

			// Each feature's button and its context-menu item are shown or hidden together.
			enabled = this.EnabledCutLength(basePipe);
			this.pipeCutLengthButton.Visible = enabled;
			this.pipeCutLengthMenuItem.Visible = enabled;

			enabled = this.EnabledThickness(basePipe);
			this.pipeThicknessButton.Visible = enabled;
			this.pipeThicknessMenuItem.Visible = enabled;

			// The outlet-length tools apply only to refrigerant base pipes.
			enabled = this.EnabledRefrigerantPipeOutSize(basePipe);
			this.pipeOutSizeButton.Visible = enabled;
			this.pipeOutSizeMenuItem.Visible = enabled;

			// The condition button also controls the separator and the delete-condition menu item.
			enabled = this.EnabledCondition(basePipe);
			this.pipeConditionButton.Visible = enabled;
			this.pipeSeparator2.Visible = enabled;
			this.pipeConditionMenuItem.Visible = enabled;
			this.pipeDeleteConditionMenuItem.Visible = enabled;

			// Extra pipes can be added only when the base pipe takes size conditions, that is, a
			// pipe-material folder that is not refrigerant copper or aluminium. For other base
			// pipes the Add command is disabled.
			this.pipeAddButton.Enabled = enabled;
			this.pipeAddMenuItem.Enabled = enabled;

			return;
		}

		/// <summary>
		/// パイプボタンを更新する。
		/// </summary>
		private void UpdatePipeEditButtons()
		{
			PartsSubSet subSet = this.SelectPartsSubSet;
			PartsSubSetPipe pipe = this.SelectPartsSubSetPipe;
			// With no subset, electric stays false, but a null pipe still disables every edit
			// command.
			bool electric = false;
			if (subSet != null)
			{
				electric = subSet.IsElectric();
			}

			//編集
			bool enabled = (electric == false) && (pipe != null) ? true : false;
			// All per-pipe commands need a non-electric subset and a selected pipe.
			this.pipeEditButton.Enabled = enabled;
			this.pipeEditMenuItem.Enabled = enabled;

			//削除
			bool deletable = enabled && (this.pipeListView.Items.Count >= 2) ? true : false;
			// At least two rows are needed, so deleting never leaves a subset without a base pipe.
			this.pipeDeleteMenuItem2.Enabled = deletable;
			this.pipeDeleteMenuItem.Enabled = deletable;

			//接続方法、定尺長さ、厚さ、同口径出口配管長、条件
			this.pipeConnectionButton.Enabled = enabled;
			this.pipeConnectionMenuItem.Enabled = enabled;
			this.pipeCutLengthButton.Enabled = enabled;
			this.pipeCutLengthMenuItem.Enabled = enabled;
			this.pipeThicknessButton.Enabled = enabled;
			this.pipeThicknessMenuItem.Enabled = enabled;
			this.pipeOutSizeButton.Enabled = enabled;
			this.pipeOutSizeMenuItem.Enabled = enabled;
			this.pipeConditionButton.Enabled = enabled;
			this.pipeConditionMenuItem.Enabled = enabled;

			//条件の取消し
			bool hasCondition = enabled && (pipe.Condition != null) ? true : false;
			// pipe is non-null whenever enabled is true, so reading Condition here cannot hit a
			// null pipe.
			this.pipeDeleteConditionMenuItem2.Enabled = hasCondition;
			this.pipeDeleteConditionMenuItem.Enabled = hasCondition;

			// -1 means no selection, which disables both move buttons.
			int index = -1;
			if (this.pipeListView.SelectedIndices.Count != 0)
			{
				index = this.pipeListView.SelectedIndices[0];
			}
			// Up needs a row above the selection.
			this.pipeUpButton.Enabled = (electric == false) && (index > 0) ? true : false;
			// Down needs a row below. With 3 rows, index 2 disables Down and index 0 disables Up.
			this.pipeDownButton.Enabled = (electric == false) && (index >= 0) && (index < this.pipeListView.Items.Count - 1) ? true : false;

			return;
		}

		/// <summary>
		/// 継手ボタンを更新する。
		/// </summary>
		private void UpdateJointEditButtons()
		{
			PartsSubSet subSet = this.SelectPartsSubSet;
			PartsSubSetJoint joint = this.SelectPartsSubSetJoint;
			bool electric = false;
			if (subSet != null)
			{
				electric = subSet.IsElectric();
			}

			//追加
			this.jointAddButton.Enabled = (electric == false) ? true : false;
			// Adding a joint needs only a non-electric subset, not a selected joint.
			this.jointAddMenuItem.Enabled = (electric == false) ? true : false;

			//編集、削除、枝管、条件
			bool enabled = (electric == false) && (joint != null) ? true : false;
			// Editing, deleting, branch and condition need a selected joint in a non-electric
			// subset.
			this.jointEditButton.Enabled = enabled;
			this.jointEditMenuItem.Enabled = enabled;
			this.jointDeleteMenuItem2.Enabled = enabled;
			this.jointDeleteMenuItem.Enabled = enabled;
			this.jointBranchButton.Enabled = enabled;
			this.jointBranchMenuItem.Enabled = enabled;
			this.jointConditionButton.Enabled = enabled;
			this.jointConditionMenuItem.Enabled = enabled;

			//条件の取消し
			bool hasCondition = enabled && (joint.Conditions.Count > 0) ? true : false;
			// joint is non-null when enabled is true, so Conditions is only read for an existing
			// joint.
			this.jointDeleteConditionMenuItem2.Enabled = hasCondition;
			this.jointDeleteConditionMenuItem.Enabled = hasCondition;

			int index = -1;
			if (this.jointListView.SelectedIndices.Count != 0)
			{
				index = this.jointListView.SelectedIndices[0];
			}
			// The joint move buttons follow the same index rules as the pipe move buttons.
			this.jointUpButton.Enabled = (electric == false) && (index > 0) ? true : false;
			this.jointDownButton.Enabled = (electric == false) && (index >= 0) && (index < this.jointListView.Items.Count - 1) ? true : false;

			return;
		}

		/// <summary>
		/// パイプを設定する。
		/// </summary>
		/// <returns>成功ならtrue、失敗ならfalse</returns>
		private bool SetupPipe(PartsSubSetPipe pipe, bool sameSizeCategory, bool edit)
		{
			//[材料]ダイアログ
			PartsSubSetAssemblyFileDialog partsSubSetAssemblyFileDialog = new PartsSubSetAssemblyFileDialog(this.database.CachePartsSheets);
			// A pipe with no sheet is new, so the picker starts in the current tree language. An
			// existing pipe opens in the language of its own sheet.
			if (string.IsNullOrEmpty(pipe.SheetID))
			{ // 新規追加の時
				partsSubSetAssemblyFileDialog.IsAddPipe = true;
				partsSubSetAssemblyFileDialog.DisplayLanguageComboBox(Application.SpotPartsTreeLanguage);
			}
			else
			{
				partsSubSetAssemblyFileDialog.DisplayLanguageComboBox(PartsSheet.GetLanguage(pipe.SheetID));
				if (sameSizeCategory)
				{
					// When the pick must stay within the base pipe's size category, the bool
					// overload is called with false.
					partsSubSetAssemblyFileDialog.DisplayLanguageComboBox(false);
				}
			}

			List<string> pipeList = new List<string>();
			List<string> ductList = new List<string>();
			List<string> pipecoverList = new List<string>();
			List<string> elpipeList = new List<string>();
			List<string> differentSizeCategoryList = new List<string>();
			// For each enabled language (other languages only when the language pack is enabled),
			// the display names of the four material categories are collected from that language's
			// value list.
			foreach (SpotPartsTreeLanguage language in Application.SpotPartsTreeLanguagePack.GetEnableLanguagePack())
			{
				if (language != Application.SpotPartsTreeDefaultLanguage && !Application.SpotPartsTreeLanguagePack.Enabled)
				{
					continue;
				}
				ValueList vll = Application.get_ValueLists(language)["PartsSubSetMaterialCategory"];
				pipeList.Add(vll.get_NameOfValue("PipeMaterial"));
				ductList.Add(vll.get_NameOfValue("DuctMaterial"));
				pipecoverList.Add(vll.get_NameOfValue("PipecoverMaterial"));
				elpipeList.Add(vll.get_NameOfValue("ElectricMaterial"));
				// With sameSizeCategory, the folders under "材料" that contain no item of the pipe's
				// size category are collected into differentSizeCategoryList.
				if (sameSizeCategory)
				{
					string path = "材料";
					SpotPartsTree tree = Application.get_SpotPartsTreeSystem(language).FindTreeByName(path);
					AddMaterialsOfDifferentSizeCategory(pipe.PipeSizeCategory, tree, differentSizeCategoryList);
				}
			}

			// Each kind passes the category lists of the other kinds: a duct passes electric, pipe
			// cover and pipe. The size-category list is passed in every case.
			if (pipe.IsDuct())
			{
				partsSubSetAssemblyFileDialog.SetRootNodes("材料",
					0,
					new List<string>[] { elpipeList, pipecoverList, pipeList, differentSizeCategoryList });
			}
			else if (pipe.IsPipe())
			{
				partsSubSetAssemblyFileDialog.SetRootNodes("材料",
					0,
					new List<string>[] { elpipeList, pipecoverList, ductList, differentSizeCategoryList });
			}
			else
			{
				// The debug flag "ElSubsetDisp" empties the electric list before the electric case
				// passes it on.
				if (Application.get_Debug("ElSubsetDisp"))
				{
					elpipeList.Clear();
				}

				partsSubSetAssemblyFileDialog.SetRootNodes("材料",
					0,
					new List<string>[] { elpipeList, pipecoverList, differentSizeCategoryList });
			}

			// An existing pipe opens the picker at its current folder and loads its joining
			// priority settings.
			if (!string.IsNullOrEmpty(pipe.AssemblyPath))
			{
				partsSubSetAssemblyFileDialog.Expand(pipe.AssemblyPath);
				partsSubSetAssemblyFileDialog.UpdatePriority(pipe);
			}
			// Cancelling returns false before any change, so callers can discard a new pipe or
			// subset.
			DialogResult result = Application.ModalDialog.Show(partsSubSetAssemblyFileDialog, "Cmd.PartsSubsetDialog.PartsSubSetAssemblyFileDialog.DialogSize");
			if (result != DialogResult.OK)
			{
				return false;
			}
			// Re-picking the same folder while editing would only reset the joining method, so the
			// user is asked first. No keeps the pipe unchanged.
			if (edit && partsSubSetAssemblyFileDialog.FolderFullID == pipe.AssemblyPath)
			{
				if (Application.MessageBox.ShowInformationYesNo("同じ材料が選択されました、接合方法をリセットしますか？", this.Text) == DialogResult.No)
				{
					return false;
				}
			}

			// Captured before AssemblyPath changes, so it tells whether the pipe was refrigerant
			// before this edit.
			bool old = EnabledRefrigerantPipeOutSize(pipe);

			// The name is taken from the picked folder's "名称" property. Without a folder the old
			// name is kept.
			PartsFolder partsFolder = partsSubSetAssemblyFileDialog.GetPartsFolder();
			if (partsFolder != null)
			{ //名称を更新する
				pipe.Name = partsFolder.GetPropertyValue("名称");
			}
			pipe.AssemblyPath = partsSubSetAssemblyFileDialog.FolderFullID;
			// The default joining method is set first and then overridden by at most one priority:
			// screw first, then weld, then by size.
			pipe.SetDefaultJoiningMethod();
			if (partsSubSetAssemblyFileDialog.IsPriorityNeji())
			{
				pipe.GivePriorityNeji();
			}
			else if (partsSubSetAssemblyFileDialog.IsPriorityWeld())
			{
				pipe.GivePriorityWeld();
			}
			else if (partsSubSetAssemblyFileDialog.IsPrioritySize())
			{
				pipe.GivePriorityBySize(partsSubSetAssemblyFileDialog.GetWeldSize());
			}
			//冷媒同口径出口配管長のリストを消す処理
			if (edit && old && !EnabledRefrigerantPipeOutSize(pipe))
			{
				// The outlet-length list is cleared only when an edit turns a refrigerant pipe
				// into a non-refrigerant one.
				pipe.ClearRefrigerantPipeOutSizeList();
			}

			return true;
		}

		/// <summary>指定したパイプ材料と同じ定管種類を使用した材料を探して、同じパイプ材料を使用した同じ定管種類の材料を追加する
		/// example 定管種類　== SUS　(ステンレス) 屋内
		/// 配管材料\配管用ステンレス鋼管(JIS G 3448)\配管用ステンレス鋼管(JIS G 3448) 屋内
		/// 配管材料\配管用ステンレス鋼管(JIS G 3448)\配管用ステンレス鋼管(JIS G 3448) 屋外であると、同じパイプ材料を使用した同じ定管種類の材料とみなされます。
		/// </summary>
		/// <param name="sizeCategory"></param>
		/// <param name="spotPartsTree"></param>
		/// <param name="materials"></param>
		/// <returns></returns>
		private bool AddMaterialsOfDifferentSizeCategory(string sizeCategory, SpotPartsTree spotPartsTree, List<string> materials)
		{
			int i;
			// A tree counts as empty when neither its own items nor any descendant's items have a
			// folder whose "サイズ種類" equals sizeCategory.
			bool empty = true;
			// Only this tree's own items are scanned here; the first match ends the scan.
			for (i = 0; i < spotPartsTree.TreeItemCount; ++i)
			{
				string folderID = spotPartsTree.get_TreeItem(i).FolderID;
				string sheetID = spotPartsTree.get_TreeItem(i).SheetID;
				PartsFolder partsFolder = this.database.CachePartsSheets.GetPartsFolder(sheetID, folderID);
				if (partsFolder == null)
				{
					continue;
				}
				// Items whose folder is missing are ignored and do not count as a match.
				if (sizeCategory != partsFolder.GetPropertyValue("サイズ種類", ""))
				{
					continue;
				}
				empty = false;
				break;
			}

			// Every subtree is visited and reports whether it is empty.
			foreach (SpotPartsTree tree in spotPartsTree)
			{
				// The recursive call is the left operand, so it runs for every child even after
				// empty has become false, and empty subtrees deeper down are still added.
				empty = this.AddMaterialsOfDifferentSizeCategory(sizeCategory, tree, materials) && empty;
			}

			// Empty trees are added after their children, so an empty parent follows its empty
			// descendants in the list.
			if (empty)
			{
				// The leading "材料" and its separator are cut off: "材料\X\Y" becomes "X\Y".
				int len = "材料".Length + 1;
				materials.Add(spotPartsTree.FullPath.Remove(0, len));
			}

			return empty;
		}

		/// <summary>
		/// 継手を設定する。
		/// </summary>
		/// <param name="joint">継手。</param>
		/// <param name="basePipe">親になる配管。</param>
		/// <returns>成功ならtrue、失敗ならfalse</returns>
		private bool SetupJoint(PartsSubSetJoint joint, PartsSubSetPipe basePipe)
		{
			//[異形管継手の選択ダイアログ]
			int dialogType = 0;
			// The dialog type comes from the base pipe: 1 for ducts, 3 for electric pipe or cable
			// pipe, 2 for other electric, 0 otherwise. The electric-pipe test must come before
			// IsElectric, or type 3 would never be chosen.
			if (basePipe.IsDuct())
			{
				dialogType = 1;
			}
			else if ((basePipe.IsElPipe()) || (basePipe.IsElCablePipe()))
			{
				dialogType = 3;
			}
			else if (basePipe.IsElectric())
			{
				dialogType = 2;
			}

			// The joint is modified only after the dialog returns OK and the same-path check
			// passes.
			PartsSubsetSelectJointDialog dialog = new PartsSubsetSelectJointDialog(dialogType, this.database.CachePartsSheets);
			dialog.IsAddPipe = true;
			dialog.DisplayLanguageComboBox(joint.Language);

			// For an existing joint the dialog opens at the folders of its current path.
			if (!string.IsNullOrEmpty(joint.Path))
			{
				List<PartsFolder> pfs = joint.GetPartsFolders(false);
				if (pfs != null && pfs.Count > 0)
				{ // 継ぎ手パスから注目位置を移動させる
					dialog.Expand(pfs, joint.Language);
				}
			}
			// Cancel returns false with the joint untouched.
			if (Application.ModalDialog.Show(dialog, "Cmd.PartsSubsetDialog.PartsSubsetSelectJointDialog.DialogSize") != DialogResult.OK)
			{
				return false;
			}

			// Choosing the same path again only resets the placement, so the user confirms first.
			// No keeps the joint as it was.
			if (dialog.Path == joint.Path)
			{
				if (Application.MessageBox.ShowInformationYesNo("同じ継手・ダクト局部が選択されました、配置方法をリセットしますか？", this.Text) == DialogResult.No)
				{
					return false;
				}
			}

			// Language, name and path come from the dialog. The name is converted again below.
			joint.Language = dialog.LanguageType;
			joint.Name = dialog.JointName;
			joint.Path = dialog.Path;

			// IsVerticalDirectionMovable or not is not assured
			// 垂直方向に移動できるかは保証されない
			var vertical = false;
			// && binds tighter than ||: vertical is true for rect ducts, and for electric base
			// pipes that are neither electric pipe nor cable pipe.
			if (basePipe.IsRectDuct() || basePipe.IsElectric() && !basePipe.IsElPipe() && !basePipe.IsElCablePipe())
			{
				vertical = true;
			}
			// Nodes are reset to their defaults, then ConvertJointName replaces the dialog's name
			// with the tree-derived name when one exists.
			joint.SetNodesDefault(vertical);
			this.ConvertJointName(joint, basePipe);

			return true;
		}

		/// <summary>
		/// 定尺長さ列を使用するか。
		/// </summary>
		/// <param name="pipe">基準になるパイプ。</param>
		/// <returns>使用ならtrue、初期ならfalse。</returns>
		private bool EnabledCutLength(PartsSubSetPipe pipe)
		{
			//基点配管がnullの時
			if (pipe == null)
			{
				// A null base pipe, meaning no subset or no pipes, turns the column off.
				return false;
			}

			//矩形金属ダクトの時
			if (pipe.IsRectMetalDuct())
			{
				return true;
			}

			//定尺長さがあれば列使用
			return pipe.GetCutLength() != 0;
		}

		/// <summary>
		/// 厚さ列を使用するか。
		/// </summary>
		/// <param name="pipe">基準になるパイプ。</param>
		/// <returns>使用ならtrue、初期ならfalse。</returns>
		private bool EnabledThickness(PartsSubSetPipe pipe)
		{
			//基点配管がnullの時
			if (pipe == null)
			{
				return false;
			}

			//ダクトで那且つ、パイプダクトではなく、フレキシブルダクトではない時
			if ((pipe.IsDuct() == true) && (pipe.IsPipeDuct() == false) && (pipe.IsShapeFlexible() == false))
			{
				// Only ducts that are neither pipe ducts nor flexible have thickness lists.
				return true;
			}

			return false;
		}

		/// <summary>
		/// 冷媒同口径出口配管長列を使用するか。
		/// </summary>
		/// <param name="pipe">基準になるパイプ。</param>
		/// <returns>使用ならtrue、使用しないならfalse。</returns>
		private bool EnabledRefrigerantPipeOutSize(PartsSubSetPipe pipe)
		{
			//基点配管がnullの時
			if (pipe == null)
			{
				return false;
			}

			//基点配管が冷媒用配管だったら
			if (pipe.IsRefrigerantPipe())
			{
				// This also decides whether SetupPipe clears the outlet-length list after an edit.
				return true;
			}

			return false;
		}

		/// <summary>
		/// パイプの条件列を使用するか。
		/// </summary>
		/// <param name="pipe">基準になるパイプ。</param>
		/// <returns>使用ならtrue、初期ならfalse。</returns>
		private bool EnabledCondition(PartsSubSetPipe pipe)
		{
			//基点配管がnullの時
			if (pipe == null)
			{
				return false;
			}

			//配管材料の時
			string defaultFolder = pipe.PipeDefaultFolder;
			// Example: "\配管材料\鋼管" enables conditions, while "\配管材料\冷媒用銅管\..." and anything outside
			// "\配管材料" do not.
			if (defaultFolder.StartsWith(@"\配管材料"))
			{
				//冷媒用銅管。
				string partsFolder1 = @"\配管材料\冷媒用銅管";
				if (defaultFolder.StartsWith(partsFolder1) == false)
				{
					//冷媒用アルミ管。
					string partsFolder2 = @"\配管材料\冷媒用アルミ管";
					if (defaultFolder.StartsWith(partsFolder2) == false)
					{
						// The pipe is under the pipe-material folder but in neither refrigerant
						// folder.
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// シートの備考を取得する。
		/// </summary>
		/// <param name="sheetID"></param>
		/// <param name="folderID"></param>
		/// <returns></returns>
		private string GetSheetNote(string sheetID, string folderID)
		{
			// Returns "" when either ID is empty or the folder is not cached, so callers never
			// need a null check except for a null property value.
			if ((database != null) && (string.IsNullOrEmpty(sheetID) == false) && (string.IsNullOrEmpty(folderID) == false))
			{
				string note = "";
				PartsFolder pf = database.CachePartsSheets.GetPartsFolder(sheetID, folderID);
				if (pf != null)
				{
					note = pf.GetPropertyValue("シートの備考", "");
				}
				return note;
			}
			else
			{
				return "";
			}
		}

		/// <summary>
		/// サブセット名のセットを取得する。
		/// </summary>
		/// <returns>StringCollectionクラス。</returns>
		private StringCollection GetSubSetNames()
		{
			// The distinct names are passed to NameInputDialog as the names a new or renamed
			// subset may not use.
			StringCollection set = new StringCollection();

			foreach (KeyValuePair<string, object> de in this.subsetComboBox.Items)
			{
				PartsSubSet subSet = de.Value as PartsSubSet;

				//重複していないなら取得する
				if ((subSet != null) && (set.Contains(subSet.Name) == false))
				{
					set.Add(subSet.Name);
				}
			}

			return set;
		}

		/// <summary>
		/// 存在するファイルのキー値を取得する。配管/ダクトの名称も取得する
		/// </summary>
		/// <param name="infos"></param>
		/// <param name="pipeNames"></param>
		/// <param name="ductNames"></param>
		/// <returns></returns>
		private System.Collections.Specialized.StringCollection GetSubSetKeys(PartsSubSetInfos infos, ref System.Collections.Specialized.StringCollection pipeNames, ref System.Collections.Specialized.StringCollection ductNames)
		{
			// Builds "group\subgroup\name" keys for the import/export dialogs and sorts subset
			// names into pipe and duct lists. Electric subsets and subsets without pipes get no
			// key.
			System.Collections.Specialized.StringCollection set = new System.Collections.Specialized.StringCollection();
			pipeNames = new System.Collections.Specialized.StringCollection();
			ductNames = new System.Collections.Specialized.StringCollection();
			// Folder names are mapped to display names through this value list before they go into
			// the key.
			ValueList vl = Application.ValueLists["PartsSubSetOrder.GroupName"];

			// インポートしたサブセットのすべてに対して処理を行う
			foreach (PartsSubSetInfo info in infos.Infos.Values)
			{
				var pipes = info.Pipes;
				// Subsets without pipes are skipped, since their kind is read from the first pipe.
				if (pipes == null || pipes.Count == 0)
				{
					continue;
				}
				// 従来型の材料サブセットファイル
				if (string.IsNullOrEmpty(info.Pipes[0].PipeDefaultFolder) == false)
				{
					// パイプ材料／配管材料（コンクリート埋設）／ＦＲＰ管（ロング継手ソケット接合）
					// ダクト材料／金属ダクト外調製品／矩形切付おしだし差込接合
					char[] delm = new char[] { '\\' };
					// PipeDefaultFolder starts with a backslash, so element 0 is empty:
					// "\配管材料\鋳鉄管\X" splits into ["", "配管材料", "鋳鉄管", "X"].
					string[] delm_r = info.Pipes[0].PipeDefaultFolder.Split(delm);

					// Fewer than three parts gives no group pair, so such subsets are left out.
					// Anything that is not pipe material is counted as duct.
					if (delm_r.Length > 2 && delm_r[1] != "電気材料")
					{
						if (delm_r[1] == "配管材料")
						{
							pipeNames.Add(info.Name);
						}
						else
						{
							ductNames.Add(info.Name);
						}
						// The two folder levels are replaced by their display names before the key
						// is joined.
						delm_r[1] = vl.get_NameOfValue(delm_r[1]);
						delm_r[2] = vl.get_NameOfValue(delm_r[2]);
						set.Add(delm_r[1] + @"\" + delm_r[2] + @"\" + info.Name);
					}
				}
				else
				{
					// 材料サブセットファイル3.10以降
					PartsFolder partsFolder = this.database.CachePartsSheets.GetPartsFolder(info.Pipes[0].SheetID, info.Pipes[0].FolderID);
					// Newer entries keep sheet and folder IDs. If the sheet is not cached, the
					// sheet ID mapped through GetSheetIDByLanguage is tried.
					if (partsFolder == null)
					{
						// Without the retry, a subset saved in another tree language would fall
						// through to the fixed default group below.
						partsFolder = this.database.CachePartsSheets.GetPartsFolder(PartsID.GetSheetIDByLanguage(info.Pipes[0].SheetID), info.Pipes[0].FolderID);
					}
					// DefaultFolderKey needs more than three entries. Index 1 and index 2 give the
					// same two levels as in the older format.
					if (partsFolder != null && partsFolder.DefaultFolderKey != null && partsFolder.DefaultFolderKey.Count > 3)
					{
						if ("電気材料" == partsFolder.DefaultFolderKey[1])
						{
							continue;
						}
						set.Add(vl.get_NameOfValue(partsFolder.DefaultFolderKey[1]) + @"\" + vl.get_NameOfValue(partsFolder.DefaultFolderKey[2]) + @"\" + info.Name);
						if (partsFolder.DefaultFolderKey[1] == "配管材料")
						{
							pipeNames.Add(info.Name);
						}
						else
						{
							ductNames.Add(info.Name);
						}
						continue;
					}
					// When the folder cannot be resolved, the subset is filed under the fixed
					// pipe-material group and counted as a pipe.
					set.Add(vl.get_NameOfValue("配管材料") + @"\" + vl.get_NameOfValue("鋳鉄管") + @"\" + info.Name);
					pipeNames.Add(info.Name);
				}
			}

			return set;
		}

		/// <summary>
		/// キーコレクションを取得する。
		/// </summary>
		/// <param name="infos"></param>
		/// <returns></returns>
		private System.Collections.Specialized.StringCollection GetSubSetKeys(PartsSubSetInfos infos)
		{
			System.Collections.Specialized.StringCollection pipeNames, ductNames;
			pipeNames = ductNames = null;

			// Callers that need only the keys use this overload. The pipe and duct lists are built
			// and dropped.
			return this.GetSubSetKeys(infos, ref pipeNames, ref ductNames);
		}

		/// <summary>
		/// インポートする。
		/// </summary>
		/// <param name="partsSubSetInfos">材料サブセット。</param>
		/// <param name="partsSubSetOrder">サブセット順。</param>
		/// <param name="differentConnections">異径接続の設定。</param>
		/// <param name="overwrite">上書き有無。</param>
		/// <param name="deletewrite">差し替え有無。</param>
		/// <param name="nonPipeSubset">差し込むパイプ材料サブセットを無視</param>
		/// <param name="nonDuctSubset">差し込むダクト材料サブセットを無視</param>
		private void Import(PartsSubSetInfos partsSubSetInfos, PartsSubSetOrder partsSubSetOrder, SettingsProvider differentConnections, bool overwrite, bool deletewrite, bool nonPipeSubset, bool nonDuctSubset)
		{
			//サブセットがあれば取り込む
			if (partsSubSetInfos != null)
			{
				// A replacing import may delete unused subsets and remap references. An adding
				// import only creates or overwrites subsets.
				if (deletewrite)
				{
					ImportPartsSubSetDeleteWrite(partsSubSetInfos, partsSubSetOrder, overwrite, nonPipeSubset, nonDuctSubset);
				}
				else
				{
					ImportPartsSubSetAddWrite(partsSubSetInfos, partsSubSetOrder, overwrite);
				}
			}

			// Connections from the file replace the current list wholesale, and only when
			// provided.
			if (differentConnections != null)
			{
				DifferentConnections convert = new DifferentConnections();
				// The field is reassigned before Load, so the new instance is the one later saved
				// by OnFormClosed.
				this.differentConnections = convert;
				convert.Load(differentConnections);
			}

			//保存しておく
			string key = @"CmdPanel.PartsSubsetDialog.SelectedPath";
			// The current path is stored under the key Initialize reads, then cleared, so the next
			// selection comes from the stored path or falls back to the first path.
			database.Settings.set_String(key, subsetComboBox.SelectedPath);
			// Initialize then reloads the order that the import saved, rebuilds the combo box and
			// recomputes the used-ID sets.
			subsetComboBox.SelectedPath = "";

			//初期化する
			this.Initialize();
			return;
		}

		/// <summary>
		/// ファイルにエクスポートする。
		/// </summary>
		/// <param name="partsSubsetCheck">材料サブセットユーザーチェック有無。</param>
		/// <param name="infosSet">出力する材料サブセット。</param>
		/// <param name="unCheckedSubSetNames">チェックされていないサブセット名。</param>
		/// <param name="differentConnectionsCheck">異形配管サブセットユーザーチェック有無。</param>
		/// <param name="filename">ファイル名。</param>
		private void Export(bool partsSubsetCheck, PartsSubSetCreateItem infosSet, System.Collections.Specialized.StringCollection unCheckedSubSetNames, bool differentConnectionsCheck, string filename)
		{
			// Unchecked subsets are removed from both the infos and the order. This changes the
			// infosSet passed in.
			if (partsSubsetCheck == true)
			{
				foreach (string name in unCheckedSubSetNames)
				{
					infosSet.PartsSubSetInfos.Infos.Remove(name);
					infosSet.PartsSubSetOrder.RemoveName(name);
				}
			}
			else
			{
				// With subsets unchecked, the file holds no subsets and no order.
				infosSet.PartsSubSetInfos.Infos.Clear();
				infosSet.PartsSubSetOrder = null;
			}

			// Connections are serialized into a fresh provider only when checked. Otherwise
			// whatever infosSet already held is saved.
			if (differentConnectionsCheck == true)
			{
				infosSet.DifferentConnections = new SettingsProvider();
				this.differentConnections.Save(infosSet.DifferentConnections);
			}

			// infosSet.Save writes the file.
			infosSet.Save(filename);

			return;
		}

		/// <summary>
		/// 材料サブセットの上書きをし、指定されたサブセット順の差し替えインポートを行う。
		/// </summary>
		/// <param name="partsSubSetInfos">材料サブセットインフォ。</param>
		/// <param name="partsSubSetOrder">サブセット順。</param>
		/// <param name="overwrite">上書き>有無。</param>
		/// <param name="nonPipeSubset">差し込むパイプ材料サブセットを無視</param>
		/// <param name="nonDuctSubset">差し込むダクト材料サブセットを無視</param>
		private void ImportPartsSubSetDeleteWrite(PartsSubSetInfos partsSubSetInfos, PartsSubSetOrder partsSubSetOrder, bool overwrite, bool nonPipeSubset, bool nonDuctSubset)
		{
			// Existing subsets are indexed by name; with duplicate names the last one wins.
			// Nameless subsets are neither deleted nor matched.
			Dictionary<string, PartsSubSet> subsets = new Dictionary<string, PartsSubSet>();
			// Initial split: non-electric subsets that no container uses are deletion candidates
			// unless the kind flags protect them. Every other named subset is kept.
			DbEntities deleteSubsets = new DbEntities();
			DbEntities keepSubsets = new DbEntities();
			System.Collections.Specialized.StringCollection keepNames = new System.Collections.Specialized.StringCollection();
			foreach (PartsSubSet value in this.database.get_Entities(typeof(PartsSubSet)))
			{
				if (!string.IsNullOrEmpty(value.Name))
				{
					subsets[value.Name] = value;

					// The flags come from the caller as "the import has no pipe subsets" and "the
					// import has no duct subsets", so existing subsets of a kind the import does
					// not bring are kept.
					if (!this.usedSubsetByContainer.Contains(value.ID) && !value.IsElectric())
					{
						if (nonPipeSubset && value.IsPipe())
						{
							//パイプ材料サブセットは残す
						}
						else if (nonDuctSubset && value.IsDuct())
						{
							//ダクト材料サブセットは残す
						}
						else
						{
							deleteSubsets.Add(value);
							continue;
						}
					}

					// keepNames later decides which old order entries survive.
					keepSubsets.Add(value);
					keepNames.Add(value.Name);
				}
			}

			System.Collections.Specialized.StringCollection inserted = new System.Collections.Specialized.StringCollection();
			// Example: existing A (unused), B (used by a container) and D (unused); the file holds
			// A and C; overwrite is false. A is rescued and replaced from the file, B is kept
			// unchanged, C is created, and only D is deleted.
			foreach (string infoName in partsSubSetInfos.Infos.Keys)
			{
				if (subsets.ContainsKey(infoName))
				{
					// A kept subset is replaced from the file only when overwrite is set.
					if (keepSubsets.Contains(subsets[infoName].ID))
					{
						if (overwrite)
						{
							subsets[infoName].SetPartsSubSetInfo(partsSubSetInfos.Infos[infoName]);
						}
					}
					else
					{
						// A deletion candidate named in the file is rescued and replaced even when
						// overwrite is false.
						deleteSubsets.Remove(subsets[infoName].ID);
						keepSubsets.Add(subsets[infoName]);
						keepNames.Add(subsets[infoName].Name);
						subsets[infoName].SetPartsSubSetInfo(partsSubSetInfos.Infos[infoName]);
					}
				}
				else
				{
					// Names not yet present become new entities and are recorded in inserted for
					// ordering.
					PartsSubSet partsSubSet = this.database.CreateEntity(typeof(PartsSubSet)) as PartsSubSet;
					if (partsSubSet != null)
					{
						partsSubSet.SetPartsSubSetInfo(partsSubSetInfos.Infos[infoName]);
						keepSubsets.Add(partsSubSet);
						inserted.Add(infoName);
					}
				}
			}

			// The order is rebuilt only when the file supplies one. The start is a clone of the
			// file's order.
			PartsSubSetOrder order = null;
			if (partsSubSetOrder != null)
			{
				order = partsSubSetOrder.Clone();
				// For protected kinds, the pipe or duct group is replaced with the current dialog
				// order.
				if (nonPipeSubset)
				{
					order.ReplacementPipeGroup(this.partsSubSetOrder);
				}
				if (nonDuctSubset)
				{
					order.ReplacementDuctGroup(this.partsSubSetOrder);
				}
				var oldOrder = this.partsSubSetOrder;

				// New subsets missing from the file order are appended.
				for (int i = 0; i < inserted.Count; ++i)
				{
					if (!order.Contains(inserted[i]))
					{
						order.Add(inserted[i]);
					}
				}

				// Kept old subsets the new order lacks are appended in their old order, so no
				// surviving subset drops out of the order.
				for (int i = 0; i < oldOrder.Count; ++i)
				{
					if (keepNames.Contains(oldOrder.get_Item(i)) && !order.Contains(oldOrder.get_Item(i)))
					{
						order.Add(oldOrder.get_Item(i));
					}
				}

				// The order is stored in DocumentSettings, which is created when missing. Import's
				// Initialize reads it from there.
				DocumentSettings element = this.database.FindEntity(typeof(DocumentSettings)) as DocumentSettings;
				if (element == null)
				{
					element = this.database.CreateEntity(typeof(DocumentSettings)) as DocumentSettings;
				}
				if (element != null)
				{
					ValleLia.Tools.SettingsProvider provider = element.Settings;
					order.Save(provider);
					element.Settings = provider;
				}
			}

			// The first kept pipe and duct subsets in the new order become the replacements for
			// deleted subsets of each kind.
			uint firstPipeID = ValleLia.Entities.Facility.Container.GetOrderFirstSubset(keepSubsets, order, true);
			uint firstDuctID = ValleLia.Entities.Facility.Container.GetOrderFirstSubset(keepSubsets, order, false);
			// The mapping is built before the deletions, because it reads each deleted subset's
			// kind and ID.
			var filterID = GetReplacedInformation(deleteSubsets, firstPipeID, firstDuctID);
			// The deletion candidates still left after the file names were matched are deleted
			// now.
			foreach (DbEntity subset in deleteSubsets.Values)
			{
				subset.Delete();
			}
			// Purposes pointing at a deleted ID are redirected, and each purpose name is recorded
			// once for GetImportMessage.
			foreach (Purpose entity in this.database.get_Entities(typeof(Purpose)))
			{
				uint id;

				if (filterID.Dictionary.TryGetValue(entity.SubSetID, out id))
				{
					if (!this.replacementSubsetByPurpose.Contains(entity.Name))
					{
						this.replacementSubsetByPurpose.Add(entity.Name);
					}

					entity.SubSetID = id;
				}
			}

			// Layers are remapped the same way through PartsSubSetID.
			foreach (Layer entity in this.database.get_Entities(typeof(Layer)))
			{
				uint id;
				if (filterID.Dictionary.TryGetValue(entity.PartsSubSetID, out id))
				{
					if (!this.replacementSubsetByLayer.Contains(entity.Name))
					{
						this.replacementSubsetByLayer.Add(entity.Name);
					}

					entity.PartsSubSetID = id;
				}
			}

			return;
		}

		/// <summary>
		/// 材料サブセットの追加インポート、追加した順を考慮した順となる。
		/// </summary>
		/// <param name="partsSubSetInfos">材料サブセットインフォ。</param>
		/// <param name="partsSubSetOrder">サブセット順。</param>
		/// <param name="overwrite">上書き>有無。</param>
		private void ImportPartsSubSetAddWrite(PartsSubSetInfos partsSubSetInfos, PartsSubSetOrder partsSubSetOrder, bool overwrite)
		{
			// Existing subsets are indexed by name, as in the replacing import, but none is
			// deleted here.
			Dictionary<string, PartsSubSet> subsets = new Dictionary<string, PartsSubSet>();
			foreach (PartsSubSet element in this.database.get_Entities(typeof(PartsSubSet)))
			{
				if (string.IsNullOrEmpty(element.Name) == false)
				{
					subsets[element.Name] = element;
				}
			}

			System.Collections.Specialized.StringCollection inserted = new System.Collections.Specialized.StringCollection();
			// Existing names are overwritten only when requested. New names create entities.
			foreach (string infoName in partsSubSetInfos.Infos.Keys)
			{
				if (subsets.ContainsKey(infoName))
				{
					// Without overwrite, a subset whose name already exists keeps its current
					// content.
					if (overwrite)
					{
						subsets[infoName].SetPartsSubSetInfo(partsSubSetInfos.Infos[infoName]);
					}
				}
				else
				{
					PartsSubSet partsSubSet = this.database.CreateEntity(typeof(PartsSubSet)) as PartsSubSet;
					if (partsSubSet != null)
					{
						partsSubSet.SetPartsSubSetInfo(partsSubSetInfos.Infos[infoName]);
						inserted.Add(infoName);
					}
				}
			}

			// The order is rebuilt only when the file supplies one. Otherwise the newly created
			// subsets are not added to the stored order here.
			if (partsSubSetOrder != null)
			{
				PartsSubSetOrder order = new PartsSubSetOrder();
				PartsSubSetOrder old = this.partsSubSetOrder;
				// Old entries come first, except names that were just created; those take their
				// file position instead.
				for (int i = 0; i < old.Count; ++i)
				{
					if (!inserted.Contains(old.get_Item(i)))
					{
						order.Add(old.get_Item(i));
					}
				}
				// Then the file's order adds names not yet present. Example: old [X, A], file [A,
				// X], X newly created: [A] then X, giving [A, X].
				for (int i = 0; i < partsSubSetOrder.Count; i++)
				{
					if (!order.Contains(partsSubSetOrder.get_Item(i)))
					{
						order.Add(partsSubSetOrder.get_Item(i));
					}
				}

				// Created names that the file's order lacks go at the end.
				for (int i = 0; i < inserted.Count; ++i)
				{
					if (!order.Contains(inserted[i]))
					{
						order.Add(inserted[i]);
					}
				}

				// The order is saved to DocumentSettings, which is created when missing, for the
				// following Initialize.
				DocumentSettings documentSettings = this.database.FindEntity(typeof(DocumentSettings)) as DocumentSettings;
				if (documentSettings == null)
				{
					documentSettings = this.database.CreateEntity(typeof(DocumentSettings)) as DocumentSettings;
				}
				if (documentSettings != null)
				{
					SettingsProvider settings = documentSettings.Settings;
					order.Save(settings);
					documentSettings.Settings = settings;
				}
			}

			return;
		}

		/// <summary>
		/// サブセットの変更情報を取得する。
		/// </summary>
		/// <param name="deleteSubsetEntities">削除するサブセット。</param>
		/// <param name="pipeID">パイプ用に差し替えるサブセットID。</param>
		/// <param name="ductID">ダクト用に差し替えるサブセットID。</param>
		/// <returns>差し替え情報。</returns>
		private ReplacedInformation GetReplacedInformation(DbEntities deleteSubsetEntities, UInt32 pipeID, UInt32 ductID)
		{
			ReplacedInformation info = new ReplacedInformation();

			// Electric subsets get no mapping, so references to them are left alone.
			foreach (PartsSubSet subSet in deleteSubsetEntities.Values)
			{
				// Pipe subsets map to pipeID and all other non-electric subsets map to ductID.
				if ((subSet != null) && (subSet.IsElectric() == false))
				{
					if (subSet.IsPipe())
					{
						info.SetNewID(subSet.ID, pipeID);
					}
					else
					{
						info.SetNewID(subSet.ID, ductID);
					}
				}
			}

			return info;
		}

		/// <summary>
		/// OnFormClosed
		/// </summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			{
				// The selected path goes into the database settings, not DocumentSettings, and is
				// saved however the dialog closes.
				string key = @"CmdPanel.PartsSubsetDialog.SelectedPath";
				database.Settings.set_String(key, subsetComboBox.SelectedPath);
			}

			//差込・異系統を保存しておく
			DocumentSettings documentSettings = this.database.FindEntity(typeof(DocumentSettings)) as DocumentSettings;
			// The order and connections are written back on every close, OK or Cancel alike.
			// Subset edits were already applied to the entities directly.
			if (documentSettings == null)
			{
				documentSettings = this.database.CreateEntity(typeof(DocumentSettings)) as DocumentSettings;
			}
			if (documentSettings != null)
			{
				SettingsProvider settings = documentSettings.Settings;
				this.partsSubSetOrder.Save(settings);
				this.differentConnections.Save(settings);
				documentSettings.Settings = settings;
			}

			// Saving happens before the base call raises FormClosed, so handlers of that event see
			// the saved settings.
			base.OnFormClosed(e);
		}

		/// <summary>
		/// 材料サブセットの選択が変更された。
		/// </summary>
		private void SubsetComboBox_SelectedChanged(object sender, System.EventArgs e)
		{
			// Every selection change rebuilds buttons, comment and both lists from the newly
			// selected subset.
			this.UpdateSubSetControls();

			return;
		}

		/// <summary>
		/// 新規に材料サブセットを追加する。
		/// </summary>
		private void SubsetAddButton_ButtonClick(object sender, System.EventArgs e)
		{
			//[材料サブセットの追加ダイアログ]
			string name = null;
			// The dialog is given the existing names, which a new name may not use.
			if (ValleLia.Forms.NameInputDialog.Show("サブセット名の追加", "サブセット名", "", this.GetSubSetNames().ToArray(), ref name) != DialogResult.OK)
			{
				return;
			}

			// 材料を作成し、
			PartsSubSet subSet = this.database.CreateEntity(typeof(PartsSubSet)) as PartsSubSet;
			// The entity is created before the pipe picker opens, so a cancelled pick must delete
			// it again.
			if (subSet == null)
			{
				return;
			}

			// パイプを作成し、
			PartsSubSetPipe pipe = new PartsSubSetPipe(subSet);

			//設定する
			if (this.SetupPipe(pipe, false, false) == false)
			{
				// キャンセルしたとき
				subSet.Delete();
				return;
			}

			// 材料にセットし、
			subSet.Name = name;
			// The name and base pipe are set only after the pick succeeds, then default joints are
			// derived for the pipes.
			subSet.Pipes.Add(pipe);
			// The new name goes to the end of the order, and the combo box is rebuilt so that its
			// key, derived from the new pipe, appears.
			subSet.SetPipesDefaultJoint();

			//材料の順序を更新しておく
			this.partsSubSetOrder.Add(subSet.Name);

			//コンボボックスをアップデートし
			this.UpdateSubSetComboBox();

			//新しい材料を選択し
			this.subsetComboBox.SelectedObject = subSet;

			//コンボボックスをフォーカス
			this.subsetComboBox.Focus();

			return;
		}

		/// <summary>
		/// 複写したサブセットを作成する。
		/// </summary>
		private void SubsetCopyButton_ButtonClick(object sender, System.EventArgs e)
		{
			string name = null;

			// 対象材料があるか
			PartsSubSet src = this.SelectPartsSubSet;
			if (src != null)
			{
				//[材料ダブセットの複写ダイアログ]
				StringCollection set = this.GetSubSetNames();
				// Example: for "A", "A(2)" is proposed; if it is taken, "A(3)" and so on up to
				// "A(99)".
				name = src.Name + "(" + 2 + ")";
				// If every suffix up to 99 is taken, the last candidate is still proposed and the
				// dialog's name check decides.
				for (int i = 3; set.Contains(name) && i < 100; ++i)
				{
					name = src.Name + "(" + i + ")";
				}
				if (ValleLia.Forms.NameInputDialog.Show("サブセットの複写", "サブセット名", name, set.ToArray(), ref name) != DialogResult.OK)
				{
					return;
				}

				// 新規材料を作成し、
				PartsSubSet partsSubSet = this.database.CreateEntity(typeof(PartsSubSet)) as PartsSubSet;
				if (partsSubSet == null)
				{
					return;
				}

				// 複写し、
				partsSubSet.Copy(src);

				// 名称をセットし、
				partsSubSet.Name = name;

				//材料の順序を更新しておく
				int insert = this.partsSubSetOrder.IndexOf(src.Name);
				// The copy is placed right after its source in the order, or at the end when the
				// source is not listed.
				if (insert != -1)
				{
					this.partsSubSetOrder.Insert(insert + 1, partsSubSet.Name);
				}
				else
				{
					this.partsSubSetOrder.Add(partsSubSet.Name);
				}

				// コンボボックスをアップデートし、
				this.UpdateSubSetComboBox();

				// 新しい材料を選択し、
				this.subsetComboBox.SelectedObject = partsSubSet;

				//コンボボックスをフォーカス
				this.subsetComboBox.Focus();
			}

			return;
		}

		/// <summary>
		/// サブセットを編集する。
		/// </summary>
		private void SubsetEditButton_ButtonClick(object sender, System.EventArgs e)
		{
			string name = null;

			// 対象材料があるか
			PartsSubSet subSet = this.SelectPartsSubSet;
			if (subSet != null)
			{
				// 名称変更ダイアログを開き、
				name = subSet.Name;
				StringCollection existNames = this.GetSubSetNames();
				// The subset's own name is removed from the taken names, so the user may confirm
				// it unchanged.
				existNames.Remove(name);
				if (ValleLia.Forms.NameInputDialog.Show("サブセット名の変更", "サブセット名", name, existNames.ToArray(), ref name) != DialogResult.OK)
				{
					return;
				}
				// An unchanged name needs no order or combo box update.
				if (subSet.Name == name)
				{
					return;
				}

				//材料の順序を更新しておく
				int index = this.partsSubSetOrder.IndexOf(subSet.Name);
				// The order entry is removed before the rename and inserted at the same index with
				// the new name, keeping the position.
				if (index != -1)
				{
					this.partsSubSetOrder.RemoveAt(index);
				}
				subSet.Name = name;
				// A name missing from the order is appended.
				if (index != -1)
				{
					this.partsSubSetOrder.Insert(index, subSet.Name);
				}
				else
				{
					this.partsSubSetOrder.Add(subSet.Name);
				}

				// コンボボックスをアップデートし、
				this.UpdateSubSetComboBox();

				// 新しい材料を選択し、
				this.subsetComboBox.SelectedObject = subSet;

				//コンボボックスをフォーカス
				this.subsetComboBox.Focus();
			}

			return;
		}

		/// <summary>
		/// サブセットを削除する。
		/// </summary>
		private void SubsetDeleteButton_ButtonClick(object sender, System.EventArgs e)
		{
			// 対象材料があるか
			PartsSubSet partsSubSet = this.SelectPartsSubSet;
			if (partsSubSet != null)
			{
				//[材料サブセットの削除ダイアログ]
				bool usedSubSet = false;
				string areas = null;

				// The used-ID sets date from the last Initialize, so subsets that got used later
				// are not seen here.
				bool isUsedSubSetByContainer = this.usedSubsetByContainer.Contains(partsSubSet.ID);
				if (isUsedSubSetByContainer)
				{
					areas = "図面";
					usedSubSet = true;
				}

				bool isUsedSubSetByPurpose = this.usedSubsetByPurpose.Contains(partsSubSet.ID);
				if (isUsedSubSetByPurpose)
				{
					if (usedSubSet)
					{
						areas += "、";
					}
					areas += "用途";
					usedSubSet = true;
				}

				bool isUsedSubSetByLayer = this.usedSubsetByLayer.Contains(partsSubSet.ID);
				if (isUsedSubSetByLayer)
				{
					if (usedSubSet)
					{
						areas += "、";
					}
					areas += "レイヤー";
					usedSubSet = true;
				}

				// A used subset is not deleted. The message lists every place found, joined with
				// "、", for example "図面、レイヤー".
				if (usedSubSet)
				{
					Application.MessageBox.ShowError(string.Format("{0}で使用されているため、削除できません。", areas), "材料サブセットの削除");
					return;
				}

				// The neighbour path is read before deletion; the next one is preferred, otherwise
				// the previous one is used.
				string selectedPath = this.subsetComboBox.GetNextPath();
				if (string.IsNullOrEmpty(selectedPath))
				{
					selectedPath = this.subsetComboBox.GetPreviousPath();
				}

				//材料の順序を更新しておく
				this.partsSubSetOrder.RemoveName(partsSubSet.Name);

				// サブセットを削除し、
				partsSubSet.Delete();

				// コンボボックスをアップデートし、
				this.UpdateSubSetComboBox();

				// 新しい材料を選択し、
				this.subsetComboBox.SelectedPath = selectedPath;

				//コンボボックスをフォーカス
				this.subsetComboBox.Focus();
			}

			return;
		}

		/// <summary>
		/// サブセットを並び変える。
		/// </summary>
		private void SubsetOrderButton_ButtonClick(object sender, System.EventArgs e)
		{
			//[材料サブセットの並び順入れ替えダイアログ]
			PartsSubsetOrderDialog dialog = new PartsSubsetOrderDialog();
			// The order dialog works on a clone, so Cancel leaves partsSubSetOrder untouched.
			dialog.PartsSubSetOrder = this.partsSubSetOrder.Clone();
			dialog.SetItems(this.subsetComboBox.Items);
			// On OK the clone replaces the field and a new sorter re-sorts the combo box without
			// rebuilding its items.
			if (Application.ModalDialog.Show(dialog, this, "Cmd.PartsSubsetDialog.PartsSubsetOrderDialog.DialogSize") == DialogResult.OK)
			{
				var newOrder = dialog.PartsSubSetOrder;
				this.partsSubSetOrder = newOrder;
				//サブセットのコンボボックスをアップデートする
				this.subsetComboBox.TreeViewNodeSorter = new PartsSubSet.TreeComboBoxSorter(newOrder);
				//コンボボックスをフォーカス
				this.subsetComboBox.Focus();
			}

			return;
		}

		/// <summary>
		/// パイプリストビューの選択によりパイプボタンの有効/無効を切り替える。
		/// </summary>
		private void PipeListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The buttons are refreshed on every selection change, including selections set in
			// code.
			this.UpdatePipeEditButtons();
			return;
		}

		/// <summary>
		/// パイプリストビューのリンククリック。
		/// </summary>
		private void PipeListView_LinkClick(ValleLia.Forms.Controls.LinkedListView.LinkClickEventArg e)
		{
			// The clicked row is selected first, because the handlers act on
			// SelectPartsSubSetPipe.
			e.Item.Selected = true;

			// The arg values match the <link> tags CreatePipeListViewItem writes. Unknown args do
			// nothing.
			if (e.Arg == "Pipe")
			{
				this.PipeEditButton_ButtonClick(null, null);
			}
			else if (e.Arg == "Length")
			{
				this.PipeCutLengthButton_ButtonClick(null, null);
			}
			else if (e.Arg == "Condition")
			{
				this.PipeConditionButton_ButtonClick(null, null);
			}

			return;
		}

		/// <summary>
		/// 行の移動が終わった。
		/// </summary>
		private void PipeListView_RowsMoveInserted(object sender, ValleLia.Forms.Controls.ListViewRowsMoveInsertEventArgs e)
		{
			this.pipeListView.Focus();

			PartsSubSet subSet = this.SelectPartsSubSet;
			if (subSet != null)
			{
				// The key is taken before reordering, because moving a pipe to the top changes the
				// base pipe and possibly the key.
				string oldsubsetKey = subSet.GetSubsetKey();

				//選択されたパイプの並びで置き換える
				int index = 0;
				// Pipes is reordered to match the rows. Each row's pipe is searched from index
				// onward and moved to index.
				foreach (ListViewItem item in this.pipeListView.Items)
				{
					for (int i = index; i < subSet.Pipes.Count; ++i)
					{
						if (subSet.Pipes[i] == item.Tag)
						{
							// Example: [P0, P1, P2] with rows [P1, P0, P2]. P1 is found at 1,
							// inserted at 0 giving [P1, P0, P1, P2], and the old copy, now at i+1
							// = 2, is removed.
							subSet.Pipes.Insert(index, subSet.Pipes[i]);
							subSet.Pipes.RemoveAt(i + 1);
							index++;
							break;
						}
					}
				}
				string subsetKey = subSet.GetSubsetKey();
				// Only a changed key renames the combo box node. The subset stays selected under
				// its new path.
				if (oldsubsetKey != subsetKey)
				{
					this.subsetComboBox.ChangePath(oldsubsetKey, subsetKey);
				}
			}

			return;
		}

		/// <summary>
		/// パイプリストビューのキー入力。
		/// </summary>
		private void PipeListView_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
		{
			// The Delete key uses the same rules as the button, including the two-row minimum.
			if (e.KeyCode == System.Windows.Forms.Keys.Delete)
			{
				this.PipeDeleteButton_ButtonClick(sender, e);
			}

			return;
		}

		/// <summary>
		/// パイプを追加する。
		/// </summary>
		private void PipeAddButton_ButtonClick(object sender, System.EventArgs e)
		{
			//リストビューをアクティブにする
			this.pipeListView.Focus();

			// Adding stays possible from the context menu only when UpdatePipeButtons enabled it.
			PartsSubSet subSet = this.SelectPartsSubSet;

			if (subSet != null)
			{
				// 新規パイプを作成し、
				PartsSubSetPipe pipe = new PartsSubSetPipe(subSet);

				// フォルダのセット
				bool sameSizeCategory = false;
				// A new pipe starts from the base pipe's folder and picks within the same size
				// category.
				if (subSet.Pipes != null && subSet.Pipes.Count > 0)
				{
					pipe.AssemblyPath = subSet.Pipes[0].AssemblyPath;
					sameSizeCategory = true;
				}

				// 設定する
				if (this.SetupPipe(pipe, sameSizeCategory, false) == false)
				{
					return;
				}

				// サブセットにセットし、
				subSet.Pipes.Add(pipe);
				// Default joints are recomputed with the new pipe, and the combo box is rebuilt
				// because the key depends on the pipes.
				subSet.SetPipesDefaultJoint();

				// コンボボックスをアップデートし、
				this.UpdateSubSetComboBox();

				// サブセットがカレントでないと
				if (this.subsetComboBox.SelectedObject != subSet)
				{
					//カレントセットする、パイプリストビュー、ボタン更新あり
					this.subsetComboBox.SelectedObject = subSet;
				}
				else
				{
					//行  パイプリストビュー、ボタンの更新が必要
					this.UpdateListView(subSet);
				}

				// 新規パイプを選択する、パイプリストビュー、ボタンの更新が必要
				this.SelectPipeListViewItem(pipe);
			}
			return;
		}

		/// <summary>
		/// パイプを編集。
		/// </summary>
		private void PipeEditButton_ButtonClick(object sender, System.EventArgs e)
		{
			//リストビューをアクティブにする
			this.pipeListView.Focus();

			PartsSubSet subSet = this.SelectPartsSubSet;
			PartsSubSetPipe subSetPipe = this.SelectPartsSubSetPipe;

			// 選択されているサブセットと、選択されているパイプ
			if (subSet != null && subSetPipe != null)
			{
				// 設定する
				if (this.SetupPipe(subSetPipe, subSet.Pipes.Count >= 2 ? true : false, true) == false)
				{
					return;
				}
				// The pipe was changed in place by SetupPipe. The joints are re-derived and the
				// combo box is rebuilt, since the key may have changed.
				subSet.SetPipesDefaultJoint();

				// コンボボックスをアップデートし、
				this.UpdateSubSetComboBox();

				//サブセットコントロールを更新する、パイプリストビュー、ボタンの更新が必要
				if (this.subsetComboBox.SelectedObject != subSet)
				{
					// A rebuilt combo box can lose the selection, so the subset is selected again.
					// When it is still selected, the controls are refreshed directly.
					this.subsetComboBox.SelectedObject = subSet;
				}
				else
				{
					//サブセットコントロールを更新する、パイプリストビュー、ボタンの更新が必要
					this.UpdateSubSetControls();
				}

				//新しい材料を選択し、
				this.SelectPipeListViewItem(subSetPipe);
			}

			return;
		}

		/// <summary>
		/// パイプを編集。
		/// </summary>
		private void PipeEditButton_DropDownButtonClick(object sender, System.EventArgs e)
		{
			//リストビューをアクティブにする
			this.pipeListView.Focus();
			//パイプボタンからコンテキストメニューを表示する
			var button = this.pipeEditButton;
			// The menu opens just below the split button's drop-down part.
			this.pipeEditContextMenu.Show(button, 0, this.pipeEditButton.Height);

			return;
		}

		/// <summary>
		/// パイプを削除する。
		/// </summary>
		private void PipeDeleteButton_ButtonClick(object sender, System.EventArgs e)
		{
			//リストビューをアクティブにする
			this.pipeListView.Focus();

			// サブセットと他パイプ、選択してあること
			PartsSubSet subSet = this.SelectPartsSubSet;
			// Deletion needs two or more rows, so the base pipe can never be the last one left.
			if (subSet != null && this.pipeListView.Items.Count >= 2 && this.pipeListView.SelectedIndices.Count != 0)
			{
				// パイプを削除し、
				int index = this.pipeListView.SelectedIndices[0];
				// The row index is used as the Pipes index, which holds because rows are built and
				// reordered to mirror Pipes.
				subSet.Pipes.RemoveAt(index);
				this.pipeListView.Items.RemoveAt(index);
				// The selection moves to the next row, or to the new last row: deleting row 2 of 3
				// selects row 1.
				if (index >= this.pipeListView.Items.Count)
				{
					index = this.pipeListView.Items.Count - 1;
				}
				// 先頭行を選択する、パイプリストビュー、ボタンの更新が必要、
				this.pipeListView.Items[index].Selected = true;
			}

			return;
		}

		/// <summary>
		/// パイプ接続
		/// </summary>
		private void PipeConnectionButton_ButtonClick(object sender, System.EventArgs e)
		{
			//リストビューをアクティブにする
			this.pipeListView.Focus();

			PartsSubSet subSet = this.SelectPartsSubSet;
			PartsSubSetPipe subSetPipe = this.SelectPartsSubSetPipe;
			//選択されているサブセットと、選択されているパイプ
			if ((subSet != null) && (subSetPipe != null))
			{
				// Without the pipe's sheet file there is nothing to choose from, so the dialog is
				// not opened.
				if (subSet.IsPipeSheetFileExist(subSetPipe) == false)
				{
					Application.MessageBox.ShowError("材料が見つかりません。", this.Text);
					return;
				}

				//接続方法ダイアログ
				var partsSubsetPipeDialog = new PartsSubsetPipeDialog(this.database.CachePartsSheets);
				// The dialog holds this pipe object, and Copy then fills it from the current pipe,
				// so the dialog edits a copy.
				var pipe = new PartsSubSetPipe(subSet);
				partsSubsetPipeDialog.Pipe = pipe;
				pipe.Copy(subSetPipe);
				partsSubsetPipeDialog.SubSetName = subSet.Name;
				// Cancel discards the copy. OK copies the edited connection settings back onto the
				// subset's pipe.
				if (Application.ModalDialog.Show(partsSubsetPipeDialog, "Cmd.OptionPartsSubsetPanel.OptionPartsSubsetPipeDialog.DialogSize") != DialogResult.OK)
				{
					return;
				}
				//選択された接続方法で上書きする
				subSetPipe.Copy(partsSubsetPipeDialog.Pipe);
			}

			return;
		}

		/// <summary>
		/// パイプ定尺長さボタン。
		/// </summary>
		private void PipeCutLengthButton_ButtonClick(object sender, System.EventArgs e)
		{
			//リストビューをアクティブにする
			this.pipeListView.Focus();

			//基点配管材料
			PartsSubSetPipe basePipe = this.SelectPartsSubSetPipe;

			//選択されている基点配管材料
			if (basePipe != null)
			{
				//矩形金属ダクト
				if (basePipe.IsRectMetalDuct())
				{
					//矩形ダクト定尺長さ設定ダイアログ
					var ductCutLengthDialog = new PartsSubsetThicknessDialog(PartsSubsetThicknessDialog.DataTypes.RectDuctCutLength);
					// Rect metal ducts store one cut length per entry of a list and edit it in the
					// list dialog.
					ductCutLengthDialog.DuctThicknessList = basePipe.GetDuctCutLengthList();
					if (Application.ModalDialog.Show(ductCutLengthDialog, this, "Cmd.PartsSubsetDialog.PartsSubsetThicknessDialog.DialogSize") == DialogResult.OK)
					{
						basePipe.SetDuctCutLengthList(ductCutLengthDialog.DuctThicknessList);
						this.UpdatePipeListViewItem(basePipe);
					}
				}
				else
				{
					//定尺長さを求める
					string text = null;
					// The current length is offered as the default text.
					double length = basePipe.GetCutLength();
					text = length.ToString();

					//[尺長さの変更ダイアログ]
					string tempText = null;
					// An empty set means no input is refused as a duplicate.
					System.Collections.Specialized.StringCollection set = new System.Collections.Specialized.StringCollection();
					if (ValleLia.Forms.NameInputDialog.Show("定尺長さの変更", "定尺長さ", text, set, ref tempText) == DialogResult.OK)
					{
						// The text is parsed by StringConvert. Values that are not above zero
						// leave the length unchanged.
						double value = StringConvert.ToDouble(tempText);
						if (value > 0)
						{
							//定尺長さを設定する
							basePipe.SetCutLength(value);
							this.UpdatePipeListViewItem(basePipe);
						}
					}
				}
			}

			return;
		}

		/// <summary>
		/// パイプ厚さボタン。
		/// </summary>
		private void PipeThicknessButton_ButtonClick(object sender, System.EventArgs e)
		{
			//リストビューをアクティブにする
			this.pipeListView.Focus();

			//基点配管材料
			PartsSubSetPipe basePipe = this.SelectPartsSubSetPipe;

			//基点配管材料がある時
			if (basePipe != null)
			{
				//ダクト厚さのダイアログ
				var thicknessDialog = new PartsSubsetThicknessDialog(PartsSubsetThicknessDialog.DataTypes.DuctThickness);
				// The dialog edits the list it was given. The list is stored and the row rebuilt
				// only on OK.
				thicknessDialog.DuctThicknessList = basePipe.GetDuctThicknessList();
				if (Application.ModalDialog.Show(thicknessDialog, this, "Cmd.PartsSubsetDialog.PartsSubsetThicknessDialog.DialogSize") == DialogResult.OK)
				{
					basePipe.SetDuctThicknessList(thicknessDialog.DuctThicknessList);
					this.UpdatePipeListViewItem(basePipe);
				}
			}

			return;
		}

		/// <summary>
		/// 冷媒同口径出口配管長ボタン
		/// </summary>
		private void PipeOutSizeButton_ButtonClick(object sender, System.EventArgs e)
		{
			//リストビューをアクティブにする
			this.pipeListView.Focus();

			//基点配管材料
			PartsSubSetPipe basePipe = this.SelectPartsSubSetPipe;

			//基点配管材料がある時
			if (basePipe != null)
			{
				//同口径出口配管長ダイアログ
				PartsSubsetThicknessDialog thicknessDialog = new PartsSubsetThicknessDialog(PartsSubsetThicknessDialog.DataTypes.RefrigerantPipeOutSize);
				// The refrigerant outlet lengths use the same list dialog with their own data
				// type.
				thicknessDialog.DuctThicknessList = basePipe.GetRefrigerantPipeOutSizeList();
				// A separate size key keeps this dialog's size apart from the thickness dialog's.
				if (Application.ModalDialog.Show(thicknessDialog, this, "Cmd.PartsSubsetDialog.PartsSubsetThicknessDialog_RefrigerantPipeOutSize.DialogSize") == DialogResult.OK)
				{
					basePipe.SetRefrigerantPipeOutSizeList(thicknessDialog.DuctThicknessList);
					this.UpdatePipeListViewItem(basePipe);
				}
			}

			return;
		}

		/// <summary>
		/// パイプの条件ボタン。
		/// </summary>
		private void PipeConditionButton_ButtonClick(object sender, System.EventArgs e)
		{
			//リストビューをアクティブにする
			this.pipeListView.Focus();

			//継ぎ手のサイズ条件
			const string aboveAndEqual = ">=";
			// These strings are the only operators written to a pipe condition.
			const string belowAndEqual = "<=";

			//基点配管材料
			PartsSubSetPipe basePipe = this.SelectPartsSubSetPipe;

			//選択されているサブセットと、基点配管材料
			PartsSubSet subSet = this.SelectPartsSubSet;
			if ((subSet != null) && (basePipe != null))
			{
				if (subSet.IsPipeSheetFileExist(basePipe) == false)
				{
					Application.MessageBox.ShowError("材料が見つかりません。", this.Text);
					return;
				}

				//条件のサイズのコンボボックス用の
				string sizeUnit = basePipe.GetSizeUnit();
				// Range entries are cut at "～", so "100～150" is offered as "100".
				List<string> sizeItems = basePipe.GetSizeAll();
				int n = 0;
				if (0 < sizeItems.Count)
				{
					do
					{
						const string separator = "～";

						// Entries without the separator are kept as they are.
						int index = sizeItems[n].IndexOf(separator);
						if (0 <= index)
						{
							sizeItems[n] = sizeItems[n].Substring(0, index);
						}
						++n;
					} while (n < sizeItems.Count);
				}

				//[部材種類ごとのサイズ条件指定ダイアログ]
				PartsSubsetConditionDialog dlg = new PartsSubsetConditionDialog();
				dlg.AddComboBox(sizeItems, sizeUnit);
				// An existing condition fills the dialog. Any operator other than ">=" is shown as
				// Lower.
				if (basePipe.Condition != null)
				{
					dlg.PipeSize = basePipe.Condition.Limit;
					dlg.Lower = (basePipe.Condition.ComparisonOperator == aboveAndEqual) ? false : true;
				}
				else
				{
					// Without a condition, 100 and Lower are offered as defaults.
					dlg.PipeSize = 100;
					dlg.Lower = true;
				}

				//ダイアログを開くと、
				if (Application.ModalDialog.Show(dlg) == DialogResult.OK)
				{
					// 全くなければ作成して、
					if (basePipe.Condition == null)
					{
						// The condition object is created on first use, so a pipe without a
						// condition gets one only on OK.
						basePipe.Condition = new PartsSubSetPipeCondition();
					}
					// 条件を設定する
					basePipe.Condition.Limit = dlg.PipeSize;
					// Lower maps to "<=" and otherwise ">=". A size of 100 with Lower gives limit
					// 100 with "<=".
					basePipe.Condition.ComparisonOperator = (dlg.Lower == true) ? belowAndEqual : aboveAndEqual;

					//リストビューの表示を更新する
					this.UpdatePipeListViewItem(basePipe);
				}
			}

			return;
		}

		/// <summary>
		/// パイプの条件ボタン。
		/// </summary>
		private void PipeConditionButton_DropDownButtonClick(object sender, System.EventArgs e)
		{
			//リストビューをアクティブにする
			this.pipeListView.Focus();
			//ボタンからコンテキストメニューを表示する
			var button = this.pipeConditionButton;
			// Opens the menu holding the delete-condition item below the split button.
			this.pipeConditionContextMenu.Show(button, 0, this.pipeConditionButton.Height);

			return;
		}

		/// <summary>
		/// パイプの条件取消し。
		/// </summary>
		private void PipeDeleteConnectionButton_ButtonClick(object sender, System.EventArgs e)
		{
			//リストビューをアクティブにする
			this.pipeListView.Focus();

			//基点配管材料
			PartsSubSetPipe basePipe = this.SelectPartsSubSetPipe;

			//基点配管材料がある時
			if (basePipe != null)
			{
				//基点配管材料から条件を削除する
				basePipe.Condition = (PartsSubSetPipeCondition)null;

				//リストビューの表示を更新する
				this.UpdatePipeListViewItem(basePipe);
			}

			return;
		}

		/// <summary>
		/// 継手リストビューの選択によりパイプボタンの有効/無効を切り替える。
		/// </summary>
		private void JointListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The joint buttons follow the selected joint.
			this.UpdateJointEditButtons();
		}

		/// <summary>
		/// 継手リストビューのリンククリック。
		/// </summary>
		private void JointListView_LinkClick(ValleLia.Forms.Controls.LinkedListView.LinkClickEventArg e)
		{
			// The list gets focus and the clicked row is selected before the handler runs, since
			// the handlers read SelectPartsSubSetJoint.
			this.jointListView.Focus();
			e.Item.Selected = true;

			if (e.Arg == "Joint")
			{
				this.JointEditButton_ButtonClick(null, null);
			}
			else if (e.Arg == "Condition")
			{
				this.JointConditionButton_ButtonClick(null, null);
			}
		}

		/// <summary>
		/// 行の移動が終わった。
		/// </summary>
		private void JointListView_RowsMoveInserted(object sender, ValleLia.Forms.Controls.ListViewRowsMoveInsertEventArgs e)
		{
			this.jointListView.Focus();

			PartsSubSet subSet = this.SelectPartsSubSet;
			if (subSet != null)
			{
				//選択された継手の並びで置き換える
				int index = 0;
				// Same reordering as the pipe list. The subset key is not updated here.
				foreach (ListViewItem item in this.jointListView.Items)
				{
					for (int i = index; i < subSet.Joints.Count; ++i)
					{
						if (subSet.Joints[i] == item.Tag)
						{
							subSet.Joints.Insert(index, subSet.Joints[i]);
							subSet.Joints.RemoveAt(i + 1);
							index++;
							break;
						}
					}
				}
			}

			return;
		}

		/// <summary>
		/// 継手リストビューのキー入力。
		/// </summary>
		private void JointListView_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
		{
			// The Delete key runs the same deletion as the menu.
			if (e.KeyCode == System.Windows.Forms.Keys.Delete)
			{
				this.JointDeleteButton_ButtonClick(sender, e);
			}

			return;
		}

		/// <summary>
		/// 継手を追加する。
		/// </summary>
		private void JointAddButton_ButtonClick(object sender, System.EventArgs e)
		{
			this.jointListView.Focus();

			PartsSubSet subSet = this.SelectPartsSubSet;
			// A joint needs a base pipe, whose kind chooses the joint dialog and the naming rules.
			if ((subSet != null) && (subSet.Pipes != null) && (subSet.Pipes.Count > 0))
			{
				PartsSubSetPipe basePipe = subSet.Pipes[0];

				//新規継手を作成し、
				PartsSubSetJoint joint = new PartsSubSetJoint(subSet);
				// New joints start in the current tree language. SetupJoint may change it to the
				// dialog's language.
				joint.Language = Application.SpotPartsTreeLanguage;

				//設定する
				if (this.SetupJoint(joint, basePipe) == true)
				{
					// The joint is added to the subset only after SetupJoint succeeds, so a
					// cancelled dialog leaves nothing behind.
					subSet.Joints.Add(joint);

					//リストビューに追加する
					ListViewItem item = this.CreateJointListViewItem(joint, basePipe);
					this.jointListView.Items.Add(item);

					//新しい材料を選択し
					item.Selected = true;
				}
			}
			return;
		}

		/// <summary>
		/// 継手を編集。
		/// </summary>
		private void JointEditButton_ButtonClick(object sender, System.EventArgs e)
		{
			this.jointListView.Focus();

			PartsSubSet subSet = this.SelectPartsSubSet;
			PartsSubSetJoint subSetJoint = this.SelectPartsSubSetJoint;

			//選択されているサブセットと、選択されている継手と、継手の基点になるパイプが存在しているか
			if ((subSet != null) && (subSetJoint != null) && (subSet.Pipes != null) && (subSet.Pipes.Count > 0))
			{
				// The base pipe is re-read from Pipes[0], since rows may have been reordered.
				PartsSubSetPipe basePipe = subSet.Pipes[0];

				//編集継手の設定
				if (this.SetupJoint(subSetJoint, basePipe) == true)
				{
					//表示を更新する
					this.UpdateJointListViewItem(subSetJoint, basePipe);
				}
			}
		}

		/// <summary>
		/// 継手を編集。
		/// </summary>
		private void JointEditButton_DropDownButtonClick(object sender, System.EventArgs e)
		{
			this.jointListView.Focus();
			//ボタンからコンテキストメニューを表示する
			var button = this.jointEditButton;
			this.jointEditContextMenu.Show(button, 0, this.jointEditButton.Height);

			return;
		}

		/// <summary>
		/// 継手を削除する。
		/// </summary>
		private void JointDeleteButton_ButtonClick(object sender, System.EventArgs e)
		{
			this.jointListView.Focus();

			PartsSubSet subSet = this.SelectPartsSubSet;

			//継手を持っているとき
			if ((subSet != null) && (this.jointListView.Items.Count != 0) && (this.jointListView.SelectedIndices.Count != 0))
			{
				//継手を削除し、
				int index = this.jointListView.SelectedIndices[0];
				// Row index equals Joints index, because the rows mirror the Joints list.
				subSet.Joints.RemoveAt(index);
				this.jointListView.Items.RemoveAt(index);
				// The selection moves to the same index or the new last row. When the last joint
				// is gone, index is -1 and nothing is selected.
				if (index >= this.jointListView.Items.Count)
				{
					index = this.jointListView.Items.Count - 1;
				}
				// 先頭行を選択する、パイプリストビュー、ボタンの更新が必要、
				if (index >= 0)
				{
					// The selection event then refreshes the joint buttons.
					this.jointListView.Items[index].Selected = true;
				}
			}

			return;
		}

		/// <summary>
		/// 継手を枝管にする。
		/// </summary>
		private void JointBranchButton_ButtonClick(object sender, System.EventArgs e)
		{
			//リストビューをアクティブにする
			this.jointListView.Focus();

			//枝管ダイアログ
			PartsSubSet subSet = this.SelectPartsSubSet;
			PartsSubSetJoint joint = this.SelectPartsSubSetJoint;

			//選択されているサブセットと、選択されている継手
			if ((subSet != null) && (joint != null))
			{
				// The joint's sheet file must exist before its branch settings can be shown.
				if (subSet.IsJointSheetFileExist(joint) == false)
				{
					Application.MessageBox.ShowError("材料が見つかりません。", this.Text);
					return;
				}

				PartsSubsetBranchJointDialog dlg = new PartsSubsetBranchJointDialog();
				// The dialog edits a copy. The joint is overwritten only on OK.
				PartsSubSetJoint copy = new PartsSubSetJoint(subSet);
				copy.Copy(joint);
				dlg.Joint = copy;
				dlg.SubSetName = subSet.Name;

				// RectDuctFlag is 0 by default and 1 for rect-duct base pipes.
				dlg.RectDuctFlag = 0;
				if ((subSet.Pipes != null) && (subSet.Pipes.Count > 0))
				{
					//矩形ダクトの時
					PartsSubSetPipe pipe = subSet.Pipes[0];

					if (pipe.IsRectDuct())
					{
						dlg.RectDuctFlag = 1;
					}

					// Electric base pipes that are neither electric pipe nor cable pipe also get
					// flag 1, the same grouping SetupJoint uses for vertical.
					if ((pipe.IsElectric() == true) && ((pipe.IsElPipe() == false) && (pipe.IsElCablePipe() == false)))
					{
						dlg.RectDuctFlag = 1;
					}
				}

				if (Application.ModalDialog.Show(dlg, "Cmd.PartsSubsetDialog.PartsSubsetBranchJointDialog.DialogSize") != DialogResult.OK)
				{
					return;
				}
				//標準枝管継手をセットする
				joint.Copy(dlg.Joint);
			}

			return;
		}

		/// <summary>
		/// 継手条件を設定する。
		/// </summary>
		private void JointConditionButton_ButtonClick(object sender, System.EventArgs e)
		{
			//継手の条件の作成用に
			PartsSubSetPipe basePipe;
			// Only ">=" is tested. Every other operator is shown as Lower in the dialog.
			const string aboveAndEqual = ">=";

			//リストビューをアクティブにする
			this.jointListView.Focus();

			PartsSubSet subSet = this.SelectPartsSubSet;
			PartsSubSetJoint subSetJoint = this.SelectPartsSubSetJoint;

			//選択されているサブセットと、選択されている継手、継手の基点になるパイプがあるか
			if ((subSet != null) && (subSetJoint != null) && (subSet.Pipes != null) && (subSet.Pipes.Count > 0))
			{
				// The sizes offered come from the base pipe, not the joint.
				basePipe = subSet.Pipes[0];

				if (subSet.IsPipeSheetFileExist(basePipe) == false)
				{
					Application.MessageBox.ShowError("材料が見つかりません。", this.Text);
					return;
				}

				//条件のサイズのコンボボックス用の、基点サイズ単位を求め、
				string sizeUnit = basePipe.GetSizeUnit();

				//基点サイズを求め、
				List<string> sizeItems = basePipe.GetSizeAll();
				// Range entries are cut at "～", the same as for pipe conditions.
				int n = 0;
				if (0 < sizeItems.Count)
				{
					do
					{
						const string separator = "～";

						int index = sizeItems[n].IndexOf(separator);
						if (0 <= index)
						{
							sizeItems[n] = sizeItems[n].Substring(0, index);
						}
						++n;
					} while (n < sizeItems.Count);
				}

				//[部材種類ごとのサイズ条件指定ダイアログ]
				PartsSubsetConditionDialog dlg = new PartsSubsetConditionDialog();
				dlg.AddComboBox(sizeItems, sizeUnit);
				// Only the first condition is shown in the dialog.
				if (subSetJoint.Conditions.Count > 0)
				{
					dlg.PipeSize = subSetJoint.Conditions[0].Limit;
					dlg.Lower = (subSetJoint.Conditions[0].ComparisonOperator == aboveAndEqual) ? false : true;
				}
				else
				{
					dlg.PipeSize = 100;
					dlg.Lower = true;
				}

				//ダイアログを開くと、
				if (Application.ModalDialog.Show(dlg) == DialogResult.OK)
				{
					PartsSubSetJointCondition condition;

					//基点継手の条件を生成して、
					if (subSetJoint.Conditions.Count > 0)
					{
						// The existing first condition is reused, so any other state it holds is
						// kept.
						condition = subSetJoint.Conditions[0];
					}
					else
					{
						condition = new PartsSubSetJointCondition();
					}

					//継手の条件を設定する、
					if (dlg.Lower == true)
					{
						// Lower sets a minimum condition and otherwise a maximum one. The exact
						// meaning lies in PartsSubSetJointCondition.
						condition.SetMinCondition(dlg.PipeSize);
					}
					else
					{
						condition.SetMaxCondition(dlg.PipeSize);
					}

					//作成した条件を条件リストに追加する
					subSetJoint.Conditions.Clear();
					// After clearing, the joint holds exactly this one condition.
					subSetJoint.Conditions.Add(condition);

					//表示を更新する
					this.UpdateJointListViewItem(subSetJoint, basePipe);
				}
			}

			return;
		}

		/// <summary>
		/// 継手条件を設定する。
		/// </summary>
		private void JointConditionButton_DropDownButtonClick(object sender, System.EventArgs e)
		{
			this.jointListView.Focus();
			//ボタンからコンテキストメニューを表示する
			var button = this.jointConditionButton;
			this.jointConditionContextMenu.Show(button, 0, this.jointConditionButton.Height);

			return;
		}

		/// <summary>
		/// 継手条件を取消し。
		/// </summary>
		private void JointDeleteConditionButton_ButtonClick(object sender, System.EventArgs e)
		{
			this.jointListView.Focus();

			PartsSubSet subSet = this.SelectPartsSubSet;
			PartsSubSetJoint subSetJoint = this.SelectPartsSubSetJoint;
			// A base pipe is needed for the row rebuild to show the right unit and links.
			if ((subSet != null) && (subSetJoint != null) && (subSet.Pipes != null) && (subSet.Pipes.Count > 0))
			{
				PartsSubSetPipe basePipe = subSet.Pipes[0];

				//基点継手から条件を削除する
				subSetJoint.Conditions.Clear();

				//リストビューの表示を更新する
				this.UpdateJointListViewItem(subSetJoint, basePipe);
			}

			return;
		}

		/// <summary>
		/// 備考が変更された
		/// </summary>
		private void CommentTextBox_TextChanged(object sender, System.EventArgs e)
		{
			PartsSubSet subSet = this.SelectPartsSubSet;
			if (subSet != null)
			{
				// The comment is written to the selected subset on every text change. With no
				// subset the text is not stored.
				subSet.Comment = this.commentTextBox.Text;
			}

			return;
		}

		/// <summary>
		/// DifferentConnection
		/// </summary>
		private void DifferentConnectionListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Copy, edit and delete need a selected row.
			var selected = this.differentConnectionListView.SelectedIndices.Count > 0 ? true : false;
			this.differentConnectionCopyButton.Enabled = selected;
			this.differentConnectionCopyMenuItem.Enabled = selected;
			this.differentConnectionEditButton.Enabled = selected;
			this.differentConnectionEditMenuItem.Enabled = selected;
			this.differentConnectionDeleteButton.Enabled = selected;
			this.differentConnectionDeleteMenuItem.Enabled = selected;
			// Moving needs at least two rows. Up is off on the first row and Down on the last row.
			if (selected && this.differentConnectionListView.Items.Count > 1)
			{
				var enabled = this.differentConnectionListView.SelectedIndices[0] != 0;
				this.differentConnectionUpButton.Enabled = enabled;
				var max = this.differentConnectionListView.Items.Count - 1;
				enabled = this.differentConnectionListView.SelectedIndices[0] != max;
				this.differentConnectionDownButton.Enabled = enabled;
			}
			else
			{
				this.differentConnectionUpButton.Enabled = false;
				this.differentConnectionDownButton.Enabled = false;
			}

			return;
		}

		/// <summary>
		/// DifferentConnection
		/// </summary>
		private void DifferentConnectionListView_DoubleClick(object sender, EventArgs e)
		{
			// A double-click edits the selected connection.
			this.DifferentConnectionEditButton_ButtonClick(sender, e);
		}

		/// <summary>
		/// DifferentConnection
		/// </summary>
		private void DifferentConnectionAddButton_ButtonClick(object sender, EventArgs e)
		{
			var dialog = new DifferentConnectionEditDialog(this.database.CachePartsSheets);
			// New connections start with two materials. The dialog's result is appended and the
			// list rebuilt.
			dialog.ConnectCount = 2;
			dialog.Connection = new DifferentConnection();
			if (Application.ModalDialog.Show(dialog, this, "Cmd.PartsSubsetDialog.DifferentConnectionEditDialog.DialogSize") != DialogResult.OK)
			{
				return;
			}

			// The rebuild keeps the previously selected index, not the new row.
			this.differentConnections.Add(dialog.Connection);
			this.UpdateDifferentConnections();

			return;
		}

		/// <summary>
		/// DifferentConnection
		/// </summary>
		private void DifferentConnectionCopyButton_ButtonClick(object sender, EventArgs e)
		{
			if (this.differentConnectionListView.SelectedIndices == null || this.differentConnectionListView.SelectedIndices.Count == 0)
			{
				return;
			}
			var index = this.differentConnectionListView.SelectedIndices[0];
			var diffs = this.differentConnections;
			// The index is checked against the model, since rows and connections are matched by
			// index.
			if (diffs == null || diffs.Count <= index)
			{
				return;
			}
			var dialog = new DifferentConnectionEditDialog(this.database.CachePartsSheets);
			dialog.ConnectCount = this.differentConnections[index].Count;
			var diff = new DifferentConnection();
			// The copy starts with the source's materials and element count.
			diff.Copy(this.differentConnections[index]);
			dialog.Connection = diff;
			if (Application.ModalDialog.Show(dialog, this, "Cmd.PartsSubsetDialog.DifferentConnectionEditDialog.DialogSize") != DialogResult.OK)
			{
				return;
			}

			var added = index + 1;
			// The copy goes right after its source, and that new row is then selected.
			this.differentConnections.Insert(added, dialog.Connection);
			this.UpdateDifferentConnections();
			this.differentConnectionListView.SelectedIndices.Add(added);

			return;
		}

		/// <summary>
		/// DifferentConnection
		/// </summary>
		private void DifferentConnectionEditButton_ButtonClick(object sender, EventArgs e)
		{
			if (this.differentConnectionListView.SelectedIndices == null)
			{
				return;
			}
			if (this.differentConnectionListView.SelectedIndices.Count == 0)
			{
				return;
			}
			if (this.differentConnections == null)
			{
				return;
			}
			// The row index must also be in range for differentConnections.
			if (this.differentConnections.Count <= this.differentConnectionListView.SelectedIndices[0])
			{
				return;
			}
			var dialog = new DifferentConnectionEditDialog(this.database.CachePartsSheets);
			dialog.ConnectCount = this.differentConnections[this.differentConnectionListView.SelectedIndices[0]].Count;
			// The dialog is given the stored connection itself. On OK its result is copied into
			// that same object.
			dialog.Connection = this.differentConnections[this.differentConnectionListView.SelectedIndices[0]];
			if (Application.ModalDialog.Show(dialog, this, "Cmd.PartsSubsetDialog.DifferentConnectionEditDialog.DialogSize") != DialogResult.OK)
			{
				return;
			}
			// The whole list is rebuilt so that the material and joint texts match.
			this.differentConnections[this.differentConnectionListView.SelectedIndices[0]].Copy(dialog.Connection);
			this.UpdateDifferentConnections();

			return;
		}

		/// <summary>
		/// DifferentConnection
		/// </summary>
		private void DifferentConnectionDeleteButton_ButtonClick(object sender, EventArgs e)
		{
			if (this.differentConnectionListView.SelectedIndices == null)
			{
				return;
			}
			if (this.differentConnectionListView.SelectedIndices.Count == 0)
			{
				return;
			}
			int index = this.differentConnectionListView.SelectedIndices[0];
			// The model entry and the row are removed at the same index.
			this.differentConnections.RemoveAt(index);
			this.differentConnectionListView.Items.RemoveAt(index);
			// The same index is selected again when a row remains there, otherwise the last row.
			// With no rows left the selection is cleared.
			if (index < this.differentConnectionListView.Items.Count)
			{
				this.differentConnectionListView.Items[index].Selected = true;
			}
			else
			{
				if (this.differentConnections.Count > 0)
				{
					int last = this.differentConnectionListView.Items.Count - 1;
					this.differentConnectionListView.Items[last].Selected = true;
				}
				else
				{
					this.differentConnectionListView.SelectedIndices.Clear();
				}
			}

			return;
		}

		/// <summary>
		/// Up
		/// </summary>
		private void DifferentConnectionUpButton_ButtonClick(object sender, EventArgs e)
		{
			if (this.differentConnectionListView.SelectedIndices == null)
			{
				return;
			}
			if (this.differentConnectionListView.SelectedIndices.Count == 0)
			{
				return;
			}
			var index = this.differentConnectionListView.SelectedIndices[0];
			if (index < 1)
			{
				return;
			}
			var before = index - 1;
			// Insert before and then remove the shifted original. Example index 2 in [a, b, c]:
			// inserting c at 1 gives [a, c, b, c], and removing at 3 gives [a, c, b].
			this.differentConnections.Insert(before, this.differentConnections[index]);
			this.differentConnections.RemoveAt(index + 1);
			var item = this.differentConnectionListView.Items[index];
			this.differentConnectionListView.Items.RemoveAt(index);
			this.differentConnectionListView.Items.Insert(before, item);
			this.differentConnectionListView.Items[before].Selected = true;
			this.differentConnectionListView.EnsureVisible(before);

			return;
		}

		/// <summary>
		/// Down
		/// </summary>
		private void DifferentConnectionDownButton_ButtonClick(object sender, EventArgs e)
		{
			if (this.differentConnectionListView.SelectedIndices == null)
			{
				return;
			}
			if (this.differentConnectionListView.SelectedIndices.Count == 0)
			{
				return;
			}
			var index = this.differentConnectionListView.SelectedIndices[0];
			if (index == this.differentConnectionListView.Items.Count - 1)
			{
				return;
			}
			// Insert two ahead and then remove the original. Example index 0 in [a, b, c]:
			// inserting a at 2 gives [a, b, a, c], and removing at 0 gives [b, a, c].
			this.differentConnections.Insert(index + 2, this.differentConnections[index]);
			this.differentConnections.RemoveAt(index);
			var item = this.differentConnectionListView.Items[index];
			this.differentConnectionListView.Items.RemoveAt(index);
			var last = index + 1;
			// After the row is removed, index+1 may equal the count, in which case the row is
			// appended.
			if (last < this.differentConnectionListView.Items.Count)
			{
				this.differentConnectionListView.Items.Insert(last, item);
			}
			else
			{
				this.differentConnectionListView.Items.Add(item);
			}
			this.differentConnectionListView.Items[last].Selected = true;
			this.differentConnectionListView.EnsureVisible(last);

			return;
		}

		/// <summary>
		/// ComboBox
		/// </summary>
		private void SusPartsChangeComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this.susPartsChangeComboBox.SelectedIndex != -1)
			{
				ValueListItem item = this.susPartsChangeComboBox.Items[this.susPartsChangeComboBox.SelectedIndex] as ValueListItem;
				if (item != null)
				{
					// The item's Value is parsed as a DiameterType and stored at once.
					// OnFormClosed saves it.
					this.differentConnections.SusPartsChangeType = StringConvert.ToEnum<DifferentConnections.DiameterType>(item.Value);
				}
			}

			return;
		}

		/// <summary>
		/// ComboBox
		/// </summary>
		private void SusDifferentConnectionComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this.susDifferentConnectionComboBox.SelectedIndex != -1)
			{
				ValueListItem item = this.susDifferentConnectionComboBox.Items[this.susDifferentConnectionComboBox.SelectedIndex] as ValueListItem;
				if (item != null)
				{
					// Same as above for the SUS branch-out replacement setting.
					this.differentConnections.SusDifferentConnectionType = StringConvert.ToEnum<DifferentConnections.DiameterType>(item.Value);
				}
			}

			return;
		}

		/// <summary>
		/// ButtonClick
		/// </summary>
		private void SettingsButton_ButtonClick(object sender, EventArgs e)
		{
			var button = this.settingsButton;
			// The load/save menu opens below the settings button.
			this.settingsContextMenu.Show(button, 0, this.settingsButton.Height);

			return;
		}

		/// <summary>
		/// MenuItem
		/// </summary>
		private void LoadMenuItem_Click(object sender, System.EventArgs e)
		{
			var openDialog = new System.Windows.Forms.OpenFileDialog();
			// The last folder used is kept in the application parameters for loading and saving
			// alike.
			openDialog.InitialDirectory = Application.Parameters.GetDirectory("PartsSubsetDialog.SaveFolder");
			openDialog.Filter = @"材料サブセットファイル (*.RebroPartsSubset)|*.RebroPartsSubset";
			openDialog.RestoreDirectory = true;
			openDialog.Multiselect = false;
			openDialog.Title = @"材料サブセットの読み込み";

			var result = Application.ModalDialog.Show(openDialog);
			if (result != DialogResult.OK)
			{
				return;
			}
			Application.Parameters.set_String("PartsSubsetDialog.SaveFolder", System.IO.Path.GetDirectoryName(openDialog.FileName));
			PartsSubSetCreateItem createItem = new PartsSubSetCreateItem();
			System.Collections.Specialized.StringCollection pipeNames = null, ductNames = null;
			// A file that fails to load ends the command without a message here.
			if (createItem.Load(openDialog.FileName) == false)
			{
				return;
			}
			// Keys and the pipe and duct name lists are built for the import dialog, which shows
			// and filters them.
			var partsSubSetKeys = this.GetSubSetKeys(createItem.PartsSubSetInfos, ref pipeNames, ref ductNames);
			var dialog = new PartsSubSetImportDialog();
			var partsSubSetOrderSet = createItem.PartsSubSetOrder;
			// The file's order sorts the preview when there is one, otherwise the current order.
			// Only the file's own order is passed to Import.
			var partsSubSetOrder = partsSubSetOrderSet != null ? partsSubSetOrderSet : this.partsSubSetOrder;
			dialog.SetSubSets(partsSubSetKeys, new PartsSubSet.TreeComboBoxSorter(partsSubSetOrder));
			dialog.SetPartsSubsetExist(createItem.PartsSubSetInfos.Infos.Count > 0 ? true : false);
			dialog.SetDifferentConnectionsExist(createItem.DifferentConnections != null ? true : false);
			dialog.PipeNames = pipeNames;
			dialog.DuctNames = ductNames;
			if (Application.ModalDialog.Show(dialog, this, "Cmd.PartsSubsetDialog.PartsSubSetImportDialog.FormSize") != DialogResult.OK)
			{
				return;
			}
			PartsSubSetInfos infos = null;
			// Unchecked subsets are dropped from the infos and the file's order. If subsets are
			// unchecked as a whole, infos stays null and no subsets are imported.
			if (createItem.PartsSubSetInfos.Infos.Count > 0 && dialog.PartsSubsetChecked == true)
			{
				foreach (string name in dialog.GetUnCheckedSubSetNames())
				{
					createItem.PartsSubSetInfos.Infos.Remove(name);
					if (createItem.PartsSubSetOrder != null)
					{
						createItem.PartsSubSetOrder.RemoveName(name);
					}
				}
				infos = createItem.PartsSubSetInfos;
			}
			SettingsProvider differentConnections = null;
			// Connections are imported only when the file has them and they are checked.
			if (createItem.DifferentConnections != null && dialog.DifferentConnectionsChecked == true)
			{
				differentConnections = createItem.DifferentConnections;
			}
			// An empty duct or pipe name list makes Import keep all existing subsets of that kind
			// in a replacing import.
			bool ductnon = dialog.DuctNames.Count == 0;
			bool pipenon = dialog.PipeNames.Count == 0;

			// This may be null, in which case the import procedures keep the stored order
			// unchanged.
			var order = createItem.PartsSubSetOrder;

			this.Import(infos, order, differentConnections, dialog.PartsSubsetOverWrite, dialog.PartsSubsetDeleteWrite, pipenon, ductnon);

			return;
		}

		/// <summary>
		/// MenuItem
		/// </summary>
		private void SaveMenuItem_Click(object sender, System.EventArgs e)
		{
			var saveDialog = new System.Windows.Forms.SaveFileDialog();
			saveDialog.InitialDirectory = Application.Parameters.GetDirectory("PartsSubsetDialog.SaveFolder");
			saveDialog.Filter = @"材料サブセットファイル (*.RebroPartsSubset)|*.RebroPartsSubset";
			saveDialog.RestoreDirectory = true;
			saveDialog.DefaultExt = @"RebroPartsSubset";
			// The default name is the fixed prefix plus today's date as yyMMdd, made unique within
			// the initial folder.
			saveDialog.FileName = @"材料サブセット" + DateTime.Today.ToString("yyMMdd");
			saveDialog.FileName = StringConvert.GetUniqueFileName(saveDialog.InitialDirectory, saveDialog.FileName, saveDialog.DefaultExt);
			saveDialog.Title = @"材料サブセットの保存";

			var createItem = new PartsSubSetCreateItem();
			// Infos are keyed by subset name, so subsets sharing a name collapse to the last one.
			foreach (KeyValuePair<string, object> de in subsetComboBox.Items)
			{
				var subSet = de.Value as PartsSubSet;
				if (subSet != null)
				{
					createItem.PartsSubSetInfos.Infos[subSet.Name] = subSet.GetPartsSubSetInfo();
				}
			}
			// A clone, so the export dialog and Export can remove names without changing the
			// dialog's order.
			createItem.PartsSubSetOrder = partsSubSetOrder.Clone();
			var keys = this.GetSubSetKeys(createItem.PartsSubSetInfos);

			var name = "";
			if (this.SelectPartsSubSet != null)
			{
				name = this.SelectPartsSubSet.Name;
			}

			var dialog = new PartsSubsetExportDialog();
			dialog.SetSubSets(keys, new PartsSubSet.TreeComboBoxSorter(createItem.PartsSubSetOrder), name);
			dialog.SetPartsSubsetExist((createItem.PartsSubSetInfos.Infos.Count > 0) ? true : false);
			dialog.SaveFileDialog = saveDialog;
			// The export dialog is given the save dialog and returns the chosen file name.
			if (Application.ModalDialog.Show(dialog, this, "Cmd.PartsSubsetDialog.PartsSubsetExportDialog.FormSize") != DialogResult.OK)
			{
				return;
			}
			Application.Parameters.set_String("PartsSubsetDialog.SaveFolder", System.IO.Path.GetDirectoryName(saveDialog.FileName));
			this.Export(dialog.PartsSubsetChecked, createItem, dialog.GetUnCheckedSubSetNames(), dialog.DifferentConnectionsChecked, saveDialog.FileName);
			// The CSV is written only in debug builds with the flag set.
			if (Application.Debug)
			{
				if (Application.get_Debug("材料サブセットの出力"))
				{
					SeveDebugCSV(saveDialog.FileName);
				}
			}

			return;
		}

		/// <summary>
		/// Debug output beside an exported subset file: a CSV (same name, extension .csv) with a
		/// row for each pipe of each subset in the combo box, giving the subset name and comment,
		/// the pipe's name, material and assembly path, and whether its sheet file exists.
		/// </summary>
		/// <param name="fileName">The exported subset file.</param>
		private void SeveDebugCSV(string fileName)
		{
			var csv = new StringBuilder();
			// There is one header row, then one row for each pipe of each subset.
			csv.AppendLine("Subset,Comment,Pipe,Material,AssemblyPath,SheetFile");
			foreach (KeyValuePair<string, object> de in subsetComboBox.Items)
			{
				var subSet = de.Value as PartsSubSet;
				if (subSet == null)
				{
					continue;
				}
				// The fields are escaped by ToCsvField; the last column says whether the pipe's
				// sheet file exists.
				foreach (PartsSubSetPipe pipe in subSet.Pipes)
				{
					csv.AppendLine(string.Join(",", new string[] {
						ToCsvField(subSet.Name), ToCsvField(subSet.Comment), ToCsvField(pipe.Name),
						ToCsvField(pipe.MaterialName), ToCsvField(pipe.AssemblyPath),
						subSet.IsPipeSheetFileExist(pipe) ? "Exist" : "None" }));
				}
			}
			// The CSV is written next to the exported file, with the extension replaced by .csv.
			System.IO.File.WriteAllText(System.IO.Path.ChangeExtension(fileName, ".csv"), csv.ToString(), Encoding.UTF8);
		}

		/// <summary>A CSV field: quoted, with inner quotes doubled, when it holds a comma, quote or line break.</summary>
		private static string ToCsvField(string text)
		{
			// Null or empty text gives an empty field.
			if (string.IsNullOrEmpty(text))
			{
				return "";
			}
			// Text without a comma, quote or line break is written as is.
			if (text.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) < 0)
			{
				return text;
			}
			// Example: a,"b" becomes "a,""b""".
			return "\"" + text.Replace("\"", "\"\"") + "\"";
		}

		/// <summary>
		/// MenuItem
		/// </summary>
		private void LoadMasterMenuItem_Click(object sender, EventArgs e)
		{
			var dialog = new PartsSubSetMasterImportDialog(this.database);
			// If Initialize fails, the dialog is not shown.
			var result = dialog.Initialize();
			if (!result)
			{
				return;
			}

			if (Application.ModalDialog.Show(dialog, this, "Cmd.PartsSubsetDialog.PartsSubSetMasterImportDialog.FormSize") == DialogResult.OK)
			{
				PartsSubSetInfos infos = null;
				// Unchecked subsets are pruned as in LoadMenuItem_Click, and infos stays null when
				// subsets are unchecked as a whole.
				if (dialog.PartsSubSetInfos.Infos.Count > 0 && dialog.PartsSubsetChecked == true)
				{
					foreach (string name in dialog.GetUnCheckedSubSetNames())
					{
						dialog.PartsSubSetInfos.Infos.Remove(name);
						if (dialog.PartsSubSetOrder != null)
						{
							dialog.PartsSubSetOrder.RemoveName(name);
						}
					}
					infos = dialog.PartsSubSetInfos;
				}
				SettingsProvider differentConnections = null;
				if (dialog.DifferentConnections != null && dialog.DifferentConnectionsChecked == true)
				{
					differentConnections = dialog.DifferentConnections;
				}
				// Same kind-protection flags as for file import.
				bool ductnon = dialog.DuctNames.Count == 0;
				bool pipenon = dialog.PipeNames.Count == 0;

				this.Import(infos, dialog.PartsSubSetOrder, differentConnections, dialog.PartsSubsetOverWrite, dialog.PartsSubsetDeleteWrite, pipenon, ductnon);
			}

			return;
		}

		/// <summary>
		/// MenuItem
		/// </summary>
		private void SaveMasterMenuItem_Click(object sender, EventArgs e)
		{
			var dialog = new PartsSubSetMasterExportDialog();
			var subsets = new DbEntities();
			var createItem = new PartsSubSetCreateItem();
			// The dialog gets both the subset entities and their infos, keyed by name.
			foreach (KeyValuePair<string, object> de in this.subsetComboBox.Items)
			{
				var subSet = de.Value as PartsSubSet;
				if (subSet != null)
				{
					subsets.Add(subSet);
					createItem.PartsSubSetInfos.Infos[subSet.Name] = subSet.GetPartsSubSetInfo();
				}
			}
			createItem.PartsSubSetOrder = partsSubSetOrder.Clone();
			var keys = this.GetSubSetKeys(createItem.PartsSubSetInfos);
			dialog.PartsSubSets = subsets;
			// Unlike the clone used for the keys, the dialog is given the live order object.
			dialog.PartsSubSetOrder = this.partsSubSetOrder;

			var name = "";
			if (this.SelectPartsSubSet != null)
			{
				name = this.SelectPartsSubSet.Name;
			}
			dialog.SetSubSets(keys, new PartsSubSet.TreeComboBoxSorter(createItem.PartsSubSetOrder), name);

			dialog.SetPartsSubsetExist((createItem.PartsSubSetInfos.Infos.Count > 0) ? true : false);

			// The connections are serialized into a fresh provider, so the dialog cannot change
			// the dialog's list.
			var differentConnections = new SettingsProvider();
			this.differentConnections.Save(differentConnections);
			dialog.DifferentConnections = differentConnections;

			// The result is not checked. Nothing in this dialog changes afterwards.
			Application.ModalDialog.Show(dialog, this, "Cmd.PartsSubsetDialog.PartsSubSetMasterExportDialog.FormSize");

			return;
		}
	}
}
