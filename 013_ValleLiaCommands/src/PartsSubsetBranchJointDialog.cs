/*
 * Lets the user view and edit the ordered joint nodes of a PartsSubSetJoint, grouped by shape
 * type. SetList builds a flat list view from the joint and from the ShapeType nodes of
 * SpecList.xml. For each type it adds a tinted header row, indented rows for the nodes that have
 * joint data, and an untagged blank spacer row. In the pipe layout each header and joint row
 * carries a TagData that ties it back to its type and node position. The edit, add, delete and
 * drag-move handlers use that TagData to change the joint model directly, then rebuild or renumber
 * the rows. RectDuctFlag picks the pipe or duct row layout, and at 1 it switches editing off.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Forms.Controls;
using Label = ValleLia.Forms.Controls.Label;
using ToolStripMenuItem = ValleLia.Forms.Controls.ToolStripMenuItem;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using Image = System.Drawing.Image;
using Point = System.Drawing.Point;

namespace ValleLia.Commands
{
	public class PartsSubsetBranchJointDialog : Form
	{
		private LinkedListView listView;
		private Button buttonOK;
		private Button buttonCancel;
		private ColumnHeader columnHeaderType;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem EditToolStripMenuItem;
		private ToolStripMenuItem AddToolStripMenuItem;
		private ToolStripMenuItem DeleteToolStripMenuItem;
		private Button buttonAdd;
		private Button buttonDel;
		private Label label1;
		private Label labelExp;
		private Label labelJoint;
		private Label labelSubSet;
		private FlatButton buttonDown;
		private FlatButton buttonUp;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// The model the dialog edits in place. Every add, delete, edit and drag changes it at
		/// once, and this form keeps no copy to restore when Cancel is pressed.
		/// </summary>
		private PartsSubSetJoint joint;
		/// <summary>
		/// Loaded once from SpecList.xml. Its ShapeType nodes give the order of the groups, the
		/// group title from the Name attribute and the explanation text from the inner text.
		/// </summary>
		private XmlLoader specList;
		/// <summary>
		/// 0 selects the pipe layout and any other value selects the duct layout in SetList.
		/// Exactly 1 also disables the add, delete, up and down buttons and cancels the context
		/// menu. SetList reads it on Load, so it must be set before the dialog is shown.
		/// </summary>
		public int RectDuctFlag;

		public PartsSubsetBranchJointDialog()
		{
			this.InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);
			this.RectDuctFlag = 0;
			this.specList = new XmlLoader("SpecList.xml");
			// Folder is the first image. The JointType*.png files in the small-images directory
			// are then added under their file names, so a header row's image key "JointType" +
			// type resolves only when such a file exists.
			this.listView.SmallImageList = Application.SmallImages.CreateImageList(16, 16, new string[]
			{
				"Folder"
			});
			foreach (string text in Directory.GetFiles(Application.Directories.SmallImages, "JointType*.png"))
			{
				string key = Path.GetFileNameWithoutExtension(text);
				Image image = Application.SmallImages[key];
				if (image != null)
				{
					this.listView.SmallImageList.Images.Add(key, image);
				}
			}
			string key2 = "ArrowUp";
			this.buttonUp.Image = Application.SmallImages[key2];
			string key3 = "ArrowDown";
			this.buttonDown.Image = Application.SmallImages[key3];
			// A click on a link row opens the same node editor as the Edit menu item.
			this.listView.LinkClick += this.LinkClick;
			// With nothing selected yet, this disables add, delete, up and down.
			this.SetButtonEnable();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsSubsetBranchJointDialog));
			this.contextMenuStrip1 = new ContextMenuStrip(this.components);
			this.EditToolStripMenuItem = new ToolStripMenuItem();
			this.AddToolStripMenuItem = new ToolStripMenuItem();
			this.DeleteToolStripMenuItem = new ToolStripMenuItem();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.buttonAdd = new Button();
			this.buttonDel = new Button();
			this.label1 = new Label();
			this.labelExp = new Label();
			this.labelJoint = new Label();
			this.labelSubSet = new Label();
			this.listView = new LinkedListView();
			this.columnHeaderType = new ColumnHeader();
			this.buttonDown = new FlatButton();
			this.buttonUp = new FlatButton();
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// contextMenuStrip1
			// 
			resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
			this.contextMenuStrip1.Items.AddRange(new ToolStripItem[]
			{
				this.EditToolStripMenuItem,
				this.AddToolStripMenuItem,
				this.DeleteToolStripMenuItem
			});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
			// 
			// EditToolStripMenuItem
			// 
			resources.ApplyResources(this.EditToolStripMenuItem, "EditToolStripMenuItem");
			this.EditToolStripMenuItem.Name = "EditToolStripMenuItem";
			this.EditToolStripMenuItem.Click += new EventHandler(this.EditToolStripMenuItem_Click);
			// 
			// AddToolStripMenuItem
			// 
			resources.ApplyResources(this.AddToolStripMenuItem, "AddToolStripMenuItem");
			this.AddToolStripMenuItem.Name = "AddToolStripMenuItem";
			this.AddToolStripMenuItem.Click += new EventHandler(this.AddToolStripMenuItem_Click);
			// 
			// DeleteToolStripMenuItem
			// 
			resources.ApplyResources(this.DeleteToolStripMenuItem, "DeleteToolStripMenuItem");
			this.DeleteToolStripMenuItem.Name = "DeleteToolStripMenuItem";
			this.DeleteToolStripMenuItem.Click += new EventHandler(this.DeleteToolStripMenuItem_Click);
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonAdd
			// 
			resources.ApplyResources(this.buttonAdd, "buttonAdd");
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.UseVisualStyleBackColor = true;
			this.buttonAdd.Click += new EventHandler(this.buttonAdd_Click);
			// 
			// buttonDel
			// 
			resources.ApplyResources(this.buttonDel, "buttonDel");
			this.buttonDel.Name = "buttonDel";
			this.buttonDel.UseVisualStyleBackColor = true;
			this.buttonDel.Click += new EventHandler(this.buttonDel_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// labelExp
			// 
			resources.ApplyResources(this.labelExp, "labelExp");
			this.labelExp.Name = "labelExp";
			// 
			// labelJoint
			// 
			resources.ApplyResources(this.labelJoint, "labelJoint");
			this.labelJoint.Name = "labelJoint";
			// 
			// labelSubSet
			// 
			resources.ApplyResources(this.labelSubSet, "labelSubSet");
			this.labelSubSet.Name = "labelSubSet";
			// 
			// listView
			// 
			resources.ApplyResources(this.listView, "listView");
			this.listView.AllowDrop = true;
			this.listView.AllowUserToAddRows = false;
			this.listView.Columns.AddRange(new ColumnHeader[]
			{
				this.columnHeaderType
			});
			this.listView.ContextMenuStrip = this.contextMenuStrip1;
			this.listView.EnabledRowsMoveInsertByDragDrop = true;
			this.listView.FullRowSelect = true;
			this.listView.GridLines = true;
			this.listView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			this.listView.HideSelection = false;
			this.listView.IntervalScrollByDragDrop = 100;
			this.listView.MultiSelect = false;
			this.listView.Name = "listView";
			this.listView.OwnerDraw = true;
			this.listView.RowsDownButton = this.buttonDown;
			this.listView.RowsUpButton = this.buttonUp;
			this.listView.UseCompatibleStateImageBehavior = false;
			this.listView.View = View.Details;
			this.listView.Scrolled += new ListViewScrollableEventHandler(this.listView_Scrolled);
			this.listView.RowsMoveInserted += new ListViewRowsMoveInsertEventHandler(this.listView_RowsMoveInserted);
			this.listView.RowsMoveInsert += new ListViewRowsMoveInsertEventHandler(this.listView_RowsMoveInsert);
			this.listView.RowsMove += new ListViewRowsMoveEventHandler(this.listView_RowsMove);
			this.listView.SelectedIndexChanged += new EventHandler(this.listView_SelectedIndexChanged);
			this.listView.KeyDown += new KeyEventHandler(this.listView_KeyDown);
			// 
			// columnHeaderType
			// 
			resources.ApplyResources(this.columnHeaderType, "columnHeaderType");
			// 
			// buttonDown
			// 
			resources.ApplyResources(this.buttonDown, "buttonDown");
			this.buttonDown.ButtonImageKey = "ArrowDown";
			this.buttonDown.FlatStyle = false;
			this.buttonDown.Name = "buttonDown";
			this.buttonDown.ShowImage = true;
			this.buttonDown.ShowText = false;
			// 
			// buttonUp
			// 
			resources.ApplyResources(this.buttonUp, "buttonUp");
			this.buttonUp.ButtonImageKey = "ArrowUp";
			this.buttonUp.FlatStyle = false;
			this.buttonUp.Name = "buttonUp";
			this.buttonUp.ShowImage = true;
			this.buttonUp.ShowText = false;
			// 
			// PartsSubsetBranchJointDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.buttonDown);
			this.Controls.Add(this.buttonUp);
			this.Controls.Add(this.labelSubSet);
			this.Controls.Add(this.labelExp);
			this.Controls.Add(this.labelJoint);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonDel);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.listView);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PartsSubsetBranchJointDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new EventHandler(this.PartsSubsetBranchJointDialog_Load);
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Setting also writes value.Name into labelJoint. The rows are built from the joint on
		/// Load, so a joint assigned later is not shown until SetList runs again.
		/// </summary>
		public PartsSubSetJoint Joint
		{
			get
			{
				return this.joint;
			}
			set
			{
				this.joint = value;
				this.JointName = value.Name;
			}
		}

		public string JointName
		{
			set
			{
				this.labelJoint.Text = value;
			}
		}

		public string SubSetName
		{
			set
			{
				this.labelSubSet.Text = "サブセット名：" + value;
			}
		}

		/// <summary>
		/// Rebuilds every row from the joint and drops the current selection. Callers that want to
		/// keep the cursor save the selected index first and pass it to SetSelectItem afterwards.
		/// </summary>
		protected void SetList()
		{
			this.listView.Items.Clear();
			if (this.RectDuctFlag != 0)
			{
				this.SetListDuct();
				return;
			}
			this.SetListPipe();
		}

		/// <summary>
		/// Rows follow SpecList.xml order, not folder order, and appear only for types used by at
		/// least one parts folder. Example: type A has nodes n0 (with data) and n1 (without), and
		/// type B has none. The rows are header A (Number -1), link n0 (Number 0), spacer, header
		/// B, spacer.
		/// </summary>
		private void SetListPipe()
		{
			if (this.joint == null)
			{
				return;
			}
			List<PartsFolder> partsFolders = this.joint.GetPartsFolders(false);
			if (partsFolders == null)
			{
				return;
			}
			List<string> list = new List<string>();
			foreach (PartsFolder partsFolder in partsFolders)
			{
				// A folder without a shape type is reported by its name and skipped. Type J is
				// left out of the list altogether.
				string propertyValue = partsFolder.GetPropertyValue("形状タイプ", "");
				if (string.IsNullOrEmpty(propertyValue))
				{
					Application.Message.Error(string.Format("{0}から形状タイプの情報が取得できませんでした。", partsFolder.GetPropertyValue("名称", "")));
				}
				else if (!(propertyValue == "J"))
				{
					list.Add(propertyValue);
				}
			}
			string groupName = null;
			foreach (XmlNode xmlNode in this.specList.GetNodes("//root:ShapeType"))
			{
				if (xmlNode.NodeType != XmlNodeType.Comment)
				{
					string innerText = xmlNode.Attributes["Type"].InnerText;
					if (list.Contains(innerText))
					{
						// Reset for each type, so a failed lookup leaves the joint rows with a
						// null group name instead of the previous type's name.
						groupName = null;
						// If the type has no Name in the spec file, no header row is added, but
						// its joint rows and spacer still are.
						if (this.GetJointTypeGroupName(innerText, ref groupName))
						{
							ListViewItem listViewItem = this.listView.Items.Add(groupName, "JointType" + innerText);
							Color aliceBlue = Color.AliceBlue;
							listViewItem.BackColor = aliceBlue;
							listViewItem.Tag = new PartsSubsetBranchJointDialog.TagData(innerText, groupName, null, -1);
						}
						if (this.joint[innerText] != null)
						{
							// nodeNumber counts every node, including those without JointData, so Number
							// matches the position in the model.
							int nodeNumber = 0;
							foreach (PartsSubSetJointTypeNode partsSubSetJointTypeNode in this.joint[innerText])
							{
								if (partsSubSetJointTypeNode.JointData != null)
								{
									// The text is wrapped in <link> tags for the LinkedListView,
									// whose LinkClick event leads to EditNode.
									ListViewItem listViewItem2 = this.listView.Items.Add("<link>" + partsSubSetJointTypeNode.JointData.GetDisplayName() + "</link>");
									listViewItem2.Tag = new PartsSubsetBranchJointDialog.TagData(innerText, groupName, partsSubSetJointTypeNode, nodeNumber);
									listViewItem2.IndentCount = 1;
								}
								nodeNumber++;
							}
						}
						// The blank spacer row has no tag, so selecting it disables the buttons
						// and cancels the context menu.
						string text = " ";
						this.listView.Items.Add(text);
					}
				}
			}
		}

		/// <summary>
		/// Uses the same grouping as SetListPipe, but with no empty-type check or J filter. It adds
		/// the type as a second column, leaves headers untagged and tags joint rows with the node
		/// itself. Because no row carries TagData, GetCurrentTag returns null here and the edit,
		/// add and delete paths do nothing.
		/// </summary>
		private void SetListDuct()
		{
			if (this.joint == null)
			{
				return;
			}
			List<string> list = new List<string>();
			List<PartsFolder> partsFolders = this.joint.GetPartsFolders(false);
			if (partsFolders == null)
			{
				return;
			}
			foreach (PartsFolder partsFolder in partsFolders)
			{
				list.Add(partsFolder.GetPropertyValue("形状タイプ"));
			}
			string text = null;
			foreach (XmlNode xmlNode in this.specList.GetNodes("//root:ShapeType"))
			{
				if (xmlNode.NodeType != XmlNodeType.Comment)
				{
					string innerText = xmlNode.Attributes["Type"].InnerText;
					if (list.Contains(innerText))
					{
						text = null;
						if (this.GetJointTypeGroupName(innerText, ref text))
						{
							ListViewItem listViewItem = this.listView.Items.Add(text, "JointType" + innerText);
							Color aliceBlue = Color.AliceBlue;
							listViewItem.BackColor = aliceBlue;
							listViewItem.SubItems.Add(innerText);
						}
						if (this.joint[innerText] != null)
						{
							foreach (PartsSubSetJointTypeNode partsSubSetJointTypeNode in this.joint[innerText])
							{
								if (partsSubSetJointTypeNode.JointData == null)
								{
									continue;
								}
								// Shows the plain joint name, without link markup.
								ListViewItem listViewItem2 = this.listView.Items.Add(partsSubSetJointTypeNode.JointData.JointName);
								listViewItem2.Tag = partsSubSetJointTypeNode;
								listViewItem2.IndentCount = 1;
								listViewItem2.SubItems.Add(innerText);
							}
						}
						string blankText = " ";
						this.listView.Items.Add(blankText);
					}
				}
			}
		}

		/// <summary>
		/// Returns null when nothing is selected, for the untagged spacer row, and for any row
		/// whose tag is not TagData.
		/// </summary>
		private PartsSubsetBranchJointDialog.TagData GetCurrentTag()
		{
			if (this.listView.SelectedItems != null && this.listView.SelectedItems.Count != 0 && this.listView.SelectedItems[0].Tag != null)
			{
				return this.listView.SelectedItems[0].Tag as PartsSubsetBranchJointDialog.TagData;
			}
			return null;
		}

		/// <summary>
		/// Expects the selected row's tag to be a type string, as AddGroup sets it, and appends a
		/// new node for that type at the end of the joint's list.
		/// </summary>
		private PartsSubSetJointTypeNode AddJointTypeNode()
		{
			if (this.listView.SelectedItems != null && this.listView.SelectedItems.Count != 0 && this.listView.SelectedItems[0].Tag != null)
			{
				string text = (string)this.listView.SelectedItems[0].Tag;
				if (string.IsNullOrEmpty(text))
				{
					return null;
				}
				PartsSubSetJointTypeNode partsSubSetJointTypeNode = new PartsSubSetJointTypeNode(this.joint.Parent);
				this.joint.AddNode(text, partsSubSetJointTypeNode);
				return partsSubSetJointTypeNode;
			}
			return null;
		}

		/// <summary>
		/// Returns false and leaves groupName untouched when no ShapeType has a matching Type
		/// attribute or the match is a comment. On success groupName holds the node's Name
		/// attribute.
		/// </summary>
		private bool GetJointTypeGroupName(string jointType, ref string groupName)
		{
			XmlNode node = this.specList.GetNode("//root:ShapeType[attribute::Type=\"" + jointType + "\"]");
			if (node == null)
			{
				return false;
			}
			if (node.NodeType == XmlNodeType.Comment)
			{
				return false;
			}
			groupName = node.Attributes["Name"].InnerText;
			return true;
		}

		/// <summary>
		/// Adds a Folder-icon header tagged with the type string, unless a top-level row with the
		/// same text already exists.
		/// </summary>
		private void AddGroup(string group, string type)
		{
			for (int i = 0; i < this.listView.Items.Count; i++)
			{
				if (this.listView.Items[i].IndentCount == 0 && this.listView.Items[i].Text == group)
				{
					return;
				}
			}
			ListViewItem listViewItem = this.listView.Items.Add(group, "Folder");
			Color aliceBlue = Color.AliceBlue;
			listViewItem.BackColor = aliceBlue;
			listViewItem.Tag = type;
		}

		/// <summary>
		/// Only joint rows qualify, since header rows have Number -1. The node dialog edits the
		/// existing JointData. On OK the result replaces it, the list is rebuilt and the same row
		/// index is selected again.
		/// </summary>
		private void EditNode()
		{
			PartsSubsetBranchJointDialog.TagData currentTag = this.GetCurrentTag();
			if (currentTag == null || currentTag.Number < 0)
			{
				return;
			}
			PartsSubsetBranchNodeDialog partsSubsetBranchNodeDialog = new PartsSubsetBranchNodeDialog();
			partsSubsetBranchNodeDialog.JointType = currentTag.JointType;
			partsSubsetBranchNodeDialog.JointTypeName = currentTag.JointTypeName;
			partsSubsetBranchNodeDialog.Folders = this.joint.GetPartsFolders(false);
			partsSubsetBranchNodeDialog.Joint = this.joint;
			partsSubsetBranchNodeDialog.JointData = currentTag.Node.JointData;
			partsSubsetBranchNodeDialog.Language = this.joint.Language;
			partsSubsetBranchNodeDialog.SetTree();
			if (Application.ModalDialog.Show(partsSubsetBranchNodeDialog) == DialogResult.OK)
			{
				currentTag.Node.JointData = partsSubsetBranchNodeDialog.JointData;
				int selectedIndex = this.listView.SelectedIndices[0];
				this.SetList();
				this.SetSelectItem(selectedIndex);
			}
		}

		/// <summary>
		/// Works from a header or a joint row. The new node is inserted at Number + 1: right after
		/// the selected joint, or at position 0 when a header (Number -1) is selected. Example:
		/// with the header at row 3 selected, the node goes first in the group and row 4 is
		/// selected after the rebuild.
		/// </summary>
		private void AddNode()
		{
			PartsSubsetBranchJointDialog.TagData currentTag = this.GetCurrentTag();
			if (currentTag == null)
			{
				return;
			}
			PartsSubsetBranchNodeDialog partsSubsetBranchNodeDialog = new PartsSubsetBranchNodeDialog();
			string text = "Cmd.PartsSubsetBranchJointDialog.PartsSubsetBranchNodeDialog.DialogSize";
			// Restores the node dialog's saved size; the size is written back after the dialog
			// closes.
			Application.Parameters.GetWindowSize(text, partsSubsetBranchNodeDialog);
			partsSubsetBranchNodeDialog.JointType = currentTag.JointType;
			partsSubsetBranchNodeDialog.JointTypeName = currentTag.JointTypeName;
			partsSubsetBranchNodeDialog.Folders = this.joint.GetPartsFolders(false);
			partsSubsetBranchNodeDialog.Joint = this.joint;
			// The node is built before the dialog opens, so the dialog starts from its fresh
			// JointData.
			PartsSubSetJointTypeNode partsSubsetBranchNode = new PartsSubSetJointTypeNode(this.joint.Parent);
			partsSubsetBranchNodeDialog.JointData = partsSubsetBranchNode.JointData;
			partsSubsetBranchNodeDialog.Language = this.joint.Language;
			partsSubsetBranchNodeDialog.SetTree();
			if (Application.ModalDialog.Show(partsSubsetBranchNodeDialog) == DialogResult.OK)
			{
				PartsSubSetJointData jointData = partsSubsetBranchNodeDialog.JointData;
				// An OK without a joint name returns here, so no node is inserted and the dialog
				// size is not saved. Cancel skips the insert but still saves the size.
				if (jointData != null && !string.IsNullOrEmpty(jointData.JointName))
				{
					partsSubsetBranchNode.JointData = partsSubsetBranchNodeDialog.JointData;
					this.joint.InsertNode(currentTag.JointType, currentTag.Number + 1, partsSubsetBranchNode);
					int nextIndex = this.listView.SelectedIndices[0] + 1;
					this.SetList();
					this.SetSelectItem(nextIndex);
				}
				else
				{
					return;
				}
			}
			string sizeKey = "Cmd.PartsSubsetBranchJointDialog.PartsSubsetBranchNodeDialog.DialogSize";
			Application.Parameters.SetWindowSize(sizeKey, partsSubsetBranchNodeDialog);
		}

		/// <summary>
		/// Ignores headers (Number -1) and untagged rows. After the rebuild the same row index is
		/// selected; it now holds the following row, or it is clamped to the last row.
		/// </summary>
		private void DeleteNode()
		{
			PartsSubsetBranchJointDialog.TagData currentTag = this.GetCurrentTag();
			if (currentTag == null)
			{
				return;
			}
			int number = currentTag.Number;
			if (number < 0)
			{
				return;
			}
			this.joint.RemoveAtNode(currentTag.JointType, number);
			int selectedIndex = this.listView.SelectedIndices[0];
			this.SetList();
			this.SetSelectItem(selectedIndex);
		}

		/// <summary>
		/// Clears the text first, so a spacer or untagged row leaves the label empty. Header and
		/// joint rows both show the inner text of their type's ShapeType node.
		/// </summary>
		private void SetExplanation()
		{
			this.labelExp.Text = "";
			PartsSubsetBranchJointDialog.TagData currentTag = this.GetCurrentTag();
			if (currentTag != null)
			{
				XmlNode node = this.specList.GetNode("//root:ShapeType[attribute::Type=\"" + currentTag.JointType + "\"]");
				if (node != null && node.NodeType != XmlNodeType.Comment)
				{
					this.labelExp.Text = node.InnerText;
				}
			}
		}

		/// <summary>
		/// Add needs any tagged row, while delete, up and down need an indented joint row. Down is
		/// allowed while Number is below the model's last position, and up from position 1.
		/// Example: a type with three nodes gives lastIndex 2, so Number 0 enables only down, 1
		/// enables both, and 2 enables only up.
		/// </summary>
		private void SetButtonEnable()
		{
			if (this.RectDuctFlag == 1)
			{
				this.buttonAdd.Enabled = false;
				this.buttonDel.Enabled = false;
				this.buttonUp.Enabled = false;
				this.buttonDown.Enabled = false;
				return;
			}
			bool enabled = true;
			if (this.listView.SelectedItems == null || this.listView.SelectedItems.Count == 0 || this.listView.SelectedItems[0].Tag == null)
			{
				enabled = false;
			}
			this.buttonAdd.Enabled = enabled;
			if (enabled && this.listView.SelectedItems[0].IndentCount > 0)
			{
				this.buttonDel.Enabled = enabled;
				PartsSubsetBranchJointDialog.TagData currentTag = this.GetCurrentTag();
				// Falls back to Number itself, which disables down, when the joint has no list for
				// this type.
				int lastIndex = currentTag.Number;
				if (this.joint[currentTag.JointType] != null)
				{
					lastIndex = this.joint[currentTag.JointType].Count - 1;
				}
				if (currentTag != null && currentTag.Number >= 0 && currentTag.Number < lastIndex)
				{
					this.buttonDown.Enabled = true;
				}
				else
				{
					this.buttonDown.Enabled = false;
				}
				if (currentTag != null && currentTag.Number >= 1)
				{
					this.buttonUp.Enabled = true;
					return;
				}
				this.buttonUp.Enabled = false;
				return;
			}
			else
			{
				this.buttonDel.Enabled = false;
				this.buttonUp.Enabled = false;
				this.buttonDown.Enabled = false;
			}
		}

		/// <summary>
		/// Clamps id into the row range. With 10 rows, -2 selects row 0 and 12 selects row 9.
		/// </summary>
		private void SetSelectItem(int id)
		{
			int clampedID;
			if (id >= 0)
			{
				clampedID = id;
			}
			else
			{
				clampedID = 0;
			}
			id = clampedID;
			if (id >= this.listView.Items.Count)
			{
				id = this.listView.Items.Count - 1;
			}
			this.listView.Items[id].Selected = true;
			this.listView.EnsureVisible(id);
		}

		/// <summary>
		/// Renumbers the joint rows of one type 0, 1, 2 in their current list order after a drag,
		/// so Number follows the new row order. Headers keep -1.
		/// </summary>
		private void UpdateListViewTag(string jointType)
		{
			int number = 0;
			for (int i = 0; i < this.listView.Items.Count; i++)
			{
				PartsSubsetBranchJointDialog.TagData tagData = this.listView.Items[i].Tag as PartsSubsetBranchJointDialog.TagData;
				if (tagData != null && tagData.Node != null && tagData.JointType == jointType)
				{
					(this.listView.Items[i].Tag as PartsSubsetBranchJointDialog.TagData).Number = number;
					number++;
				}
			}
		}

		/// <summary>
		/// Header rows set headerRowIndex and joint rows add to rowLength. rowLength accumulates,
		/// so callers pass 0. A type with no header row leaves headerRowIndex at its incoming
		/// value.
		/// </summary>
		private void GetGroupHeaderIndexLength(string jointType, ref int headerRowIndex, ref int rowLength)
		{
			for (int i = 0; i < this.listView.Items.Count; i++)
			{
				PartsSubsetBranchJointDialog.TagData tagData = this.listView.Items[i].Tag as PartsSubsetBranchJointDialog.TagData;
				if (tagData != null && tagData.JointType == jointType)
				{
					if (tagData.Node == null)
					{
						headerRowIndex = i;
					}
					else
					{
						rowLength++;
					}
				}
			}
		}

		private void LinkClick(LinkedListView.LinkClickEventArg e)
		{
			this.EditNode();
		}

		private void listView_DoubleClick(object sender, EventArgs e)
		{
			this.EditNode();
		}

		private void PartsSubsetBranchJointDialog_Load(object sender, EventArgs e)
		{
			this.SetList();
		}

		private void EditToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.EditNode();
		}

		private void AddToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.AddNode();
		}

		private void DeleteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.DeleteNode();
		}

		/// <summary>
		/// Delete and Insert go straight to DeleteNode and AddNode, which apply their own TagData
		/// checks instead of following the button state.
		/// </summary>
		private void listView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				this.DeleteNode();
				return;
			}
			if (e.KeyCode == Keys.Insert)
			{
				this.AddNode();
			}
		}

		/// <summary>
		/// The list is owner-drawn, so Invalidate forces a repaint after the selection moves.
		/// </summary>
		private void listView_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.SetExplanation();
			this.SetButtonEnable();
			this.listView.Invalidate();
		}

		private void buttonAdd_Click(object sender, EventArgs e)
		{
			this.AddNode();
		}

		private void buttonDel_Click(object sender, EventArgs e)
		{
			this.DeleteNode();
		}

		/// <summary>
		/// Cancels in the duct layout with flag 1, when nothing is selected, and on the untagged
		/// spacer row.
		/// </summary>
		private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (this.RectDuctFlag == 1)
			{
				e.Cancel = true;
				return;
			}
			if (this.listView.SelectedItems != null && this.listView.SelectedItems.Count != 0)
			{
				if (this.listView.SelectedItems[0].Tag == null)
				{
					e.Cancel = true;
					return;
				}
			}
			else
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Checked while rows are dragged; setting RowsMove to false refuses the current target.
		/// The group comes from the first dragged row. Example: a header at row 4 with joints at
		/// rows 5 to 7 gives groupLength 3. A target at row 6 becomes index 1 and is allowed, while
		/// row 4 gives -1 and row 8, the spacer, gives 3, and both are refused.
		/// </summary>
		private void listView_RowsMove(object sender, ListViewRowsMoveEventArgs e)
		{
			Point targetPoint = e.TargetPoint;
			// A point over no row refuses the move.
			ListViewItem itemAt = this.listView.GetItemAt(targetPoint.X, targetPoint.Y);
			if (itemAt == null)
			{
				e.RowsMove = false;
				return;
			}
			int index = itemAt.Index;
			int[] array = new int[e.RowIndexes.Length];
			for (int i = 0; i < array.Length; i++)
			{
				int rowIndex = e.RowIndexes[i];
				array[i] = rowIndex;
			}
			int firstRowIndex = array[0];
			PartsSubsetBranchJointDialog.TagData tagData = this.listView.Items[firstRowIndex].Tag as PartsSubsetBranchJointDialog.TagData;
			PartsSubsetBranchJointDialog.TagData tagData2 = this.listView.Items[index].Tag as PartsSubsetBranchJointDialog.TagData;
			string text = "";
			if (tagData != null)
			{
				text = tagData.JointType;
			}
			int headerIndex = 0;
			int groupLength = 0;
			this.GetGroupHeaderIndexLength(text, ref headerIndex, ref groupLength);
			// Same list-row to group-position conversion as in RowsMoveInsert. A drop on the
			// header or above gives a negative index, and a drop past the group's last joint gives
			// an index of at least groupLength. Both are rejected.
			index += -1 - headerIndex;
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = array[i] - headerIndex - 1;
			}
			// The upper bound here is exclusive, while RowsMoveInsert accepts an index equal to
			// groupLength, which means a drop just after the last joint.
			if ((tagData == null && tagData2 == null) || index < 0 || index >= groupLength || array[0] < 0)
			{
				e.RowsMove = false;
				return;
			}
		}

		/// <summary>
		/// Runs when rows are dropped and mirrors the drop in the model. The dragged node is
		/// removed from its group position and reinserted at the target position. Outside the
		/// allowed range the model is untouched and e.Manually is set instead.
		/// </summary>
		private void listView_RowsMoveInsert(object sender, ListViewRowsMoveInsertEventArgs e)
		{
			int targetRowIndex = e.TargetRowIndex;
			int[] array = new int[e.RowIndexes.Length];
			for (int i = 0; i < array.Length; i++)
			{
				int rowIndex = e.RowIndexes[i];
				array[i] = rowIndex;
			}
			int firstRowIndex = array[0];
			PartsSubsetBranchJointDialog.TagData tagData = this.listView.Items[firstRowIndex].Tag as PartsSubsetBranchJointDialog.TagData;
			PartsSubsetBranchJointDialog.TagData tagData2 = this.listView.Items[targetRowIndex].Tag as PartsSubsetBranchJointDialog.TagData;
			string text = "";
			if (tagData != null)
			{
				text = tagData.JointType;
			}
			int headerIndex = 0;
			int groupLength = 0;
			this.GetGroupHeaderIndexLength(text, ref headerIndex, ref groupLength);
			targetRowIndex += -1 - headerIndex;
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = array[i] - headerIndex - 1;
			}
			if ((tagData != null || tagData2 != null) && targetRowIndex >= 0 && targetRowIndex <= groupLength && array[0] >= 0)
			{
				string jointType = tagData.JointType;
				this.Joint.RemoveAtNode(jointType, array[0]);
				// Removing the node first shifts later positions down by one. Example: moving
				// position 0 to target 3 in a three-node group removes it, then inserts it at 2,
				// the end.
				if (targetRowIndex > array[0])
				{
					targetRowIndex += -1;
				}
				PartsSubSetJointTypeNode node = tagData.Node;
				string jointType2 = tagData.JointType;
				this.Joint.InsertNode(jointType2, targetRowIndex, node);
				return;
			}
			e.Manually = true;
		}

		/// <summary>
		/// Uses the type of the selected row to renumber that group's tags, then refreshes the
		/// explanation and buttons for the new position.
		/// </summary>
		private void listView_RowsMoveInserted(object sender, ListViewRowsMoveInsertEventArgs e)
		{
			PartsSubsetBranchJointDialog.TagData currentTag = this.GetCurrentTag();
			this.UpdateListViewTag(currentTag.JointType);
			this.SetExplanation();
			this.SetButtonEnable();
		}

		/// <summary>
		/// Limits drag-scrolling to the dragged row's group, from its header to its last joint row.
		/// A header at row 4 with three joints gives rows 4 to 7. Rows without TagData, such as
		/// spacers, refuse scrolling.
		/// </summary>
		private void listView_Scrolled(object sender, ListViewScrollableEventArgs e)
		{
			int index = e.Index;
			PartsSubsetBranchJointDialog.TagData tagData = this.listView.Items[index].Tag as PartsSubsetBranchJointDialog.TagData;
			if (tagData == null)
			{
				e.Scrollable = false;
				return;
			}
			string jointType = tagData.JointType;
			e.LimitScroll = true;
			int headerIndex = 0;
			int groupLength = 0;
			this.GetGroupHeaderIndexLength(jointType, ref headerIndex, ref groupLength);
			e.StartGroupIndex = headerIndex;
			e.EndGroupIndex = groupLength + headerIndex;
		}

		/// <summary>
		/// Row tag in the pipe layout. Header rows have a null Node and Number -1. Joint rows hold
		/// their node and its position in the joint's list for JointType, and at build time that
		/// position counts nodes without JointData too. JointTypeName is null when the type has no
		/// Name in the spec file.
		/// </summary>
		private class TagData
		{
			public string JointType;
			public string JointTypeName;
			public PartsSubSetJointTypeNode Node;
			public int Number;

			public TagData(string jointType, string jointTypeName, PartsSubSetJointTypeNode node, int number)
			{
				this.JointType = jointType;
				this.JointTypeName = jointTypeName;
				this.Node = node;
				this.Number = number;
			}
		}
	}
}
