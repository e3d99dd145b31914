/*
 * Lets the user pick boards from one or more external board-management infos for import. Each
 * AddExternalBoardManagementInfo call adds a file node tagged with its uint id, one node per
 * classification under it, and under those one node per distinct board name.
 * GetImportExternalBoardIDs depends on exactly that three-level layout and on the Tag types. The
 * OK button is enabled only while something is checked. The override check box is loaded from and
 * saved to Parameters under a fixed key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using Images = ValleLia.Application.Images;

namespace ValleLia.Commands.Electric
{
	public class BoardManagementImportExternalDialog : Form
	{
		public BoardManagementImportExternalDialog()
		{
			this.InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			// InitializeComponent sets the border to None, so it is replaced here. The designed
			// size becomes the minimum size.
			this.FormBorderStyle = FormBorderStyle.Sizable;
			this.MinimumSize = this.Size;
			// These keys are the ImageKey values that AddExternalBoardManagementInfo assigns to
			// the nodes.
			this.treeView.ImageList = Images.CreateSmallIconList(new string[]
			{
				"file_reb",
				"ElectricBoardManagementInfoBoardItem",
				"ElectricBoardManagementInfoBoardItemWithEntityLink"
			});
			GC.KeepAlive(this);
		}

		/// <summary>
		/// With disposing true, the designer container is released before the base form; the
		/// finalizer path only calls the base.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!disposing)
			{
				base.Dispose(false);
				return;
			}
			try
			{
				this.DisposeComponents();
			}
			finally
			{
				base.Dispose(true);
			}
		}

		private void DisposeComponents()
		{
			IContainer container = this.components;
			if (container != null)
			{
				container.Dispose();
			}
			GC.KeepAlive(this);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(BoardManagementImportExternalDialog));
			this.collapseButton = new FlatButton();
			this.expandButton = new FlatButton();
			this.treeView = new ThreeStateCheckTreeView();
			this.allButton = new FlatButton();
			this.allOffButton = new FlatButton();
			this.cancelButton = new Button();
			this.okButton = new Button();
			this.overrideCheckBox = new CheckBox();
			this.SuspendLayout();
			resources.ApplyResources(this.collapseButton, "collapseButton");
			this.collapseButton.ButtonImageKey = "FolderMinus";
			this.collapseButton.FlatStyle = false;
			this.collapseButton.Name = "collapseButton";
			this.collapseButton.ShowImage = true;
			this.collapseButton.ShowText = false;
			this.collapseButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.collapseButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			resources.ApplyResources(this.expandButton, "expandButton");
			this.expandButton.ButtonImageKey = "FolderPlus";
			this.expandButton.FlatStyle = false;
			this.expandButton.Name = "expandButton";
			this.expandButton.ShowImage = true;
			this.expandButton.ShowText = false;
			this.expandButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.expandButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			resources.ApplyResources(this.treeView, "treeView");
			this.treeView.CheckAllButton = this.allButton;
			this.treeView.CollapseAllButton = this.collapseButton;
			this.treeView.ExpandAllButton = this.expandButton;
			this.treeView.Name = "treeView";
			this.treeView.UncheckAllButton = this.allOffButton;
			this.treeView.UnCheckAllButtonClick += this.TreeView_UnCheckAllButtonClick;
			this.treeView.CheckAllButtonClick += this.TreeView_CheckAllButtonClick;
			this.treeView.CheckBoxClick += this.TreeView_CheckBoxClick;
			resources.ApplyResources(this.allButton, "allButton");
			this.allButton.FlatStyle = false;
			this.allButton.Name = "allButton";
			this.allButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.allButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			resources.ApplyResources(this.allOffButton, "allOffButton");
			this.allOffButton.FlatStyle = false;
			this.allOffButton.Name = "allOffButton";
			this.allOffButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.allOffButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.Enabled = false;
			this.okButton.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.overrideCheckBox, "overrideCheckBox");
			this.overrideCheckBox.Name = "overrideCheckBox";
			this.overrideCheckBox.UseVisualStyleBackColor = true;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			Control[] controls = new Control[]
			{
				this.overrideCheckBox,
				this.collapseButton,
				this.expandButton,
				this.treeView,
				this.allOffButton,
				this.allButton,
				this.cancelButton,
				this.okButton
			};
			base.Controls.AddRange(controls);
			this.FormBorderStyle = FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			base.Name = "BoardManagementImportExternalDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			base.ResumeLayout(false);
		}

		/// <summary>
		/// Reflects the check box directly. It is loaded in OnShown, so reading it before the form
		/// is shown gives the designer state.
		/// </summary>
		public bool OverrideClassification
		{
			get
			{
				bool @checked = this.overrideCheckBox.Checked;
				GC.KeepAlive(this);
				return @checked;
			}
		}

		/// <summary>
		/// Every node starts unchecked. A classification node is added even when none of its boards
		/// qualify, in which case it has no children.
		/// </summary>
		public void AddExternalBoardManagementInfo(uint id, string name, ElectricBoardManagementInfo info)
		{
			TreeNode treeNode = new TreeNode();
			treeNode.Text = name;
			treeNode.Tag = id;
			treeNode.ImageKey = "file_reb";
			treeNode.SelectedImageKey = treeNode.ImageKey;
			this.treeView.Nodes.Add(treeNode);
			this.treeView.SetCheckBox(treeNode, false);
			using (IEnumerator<ElectricBoardClassificationItem> enumerator = info.BoardClassificationItems.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ElectricBoardClassificationItem boardClassificationItem = enumerator.Current;
					TreeNode treeNode2 = new TreeNode();
					treeNode2.Text = boardClassificationItem.Name;
					treeNode2.ImageKey = "ElectricBoardManagementInfoBoardItem";
					treeNode2.SelectedImageKey = treeNode2.ImageKey;
					treeNode.Nodes.Add(treeNode2);
					this.treeView.SetCheckBox(treeNode2, false);
					// The dictionary is rebuilt for each classification, so boards are merged by
					// name only within one classification.
					Dictionary<string, List<uint>> dic = new Dictionary<string, List<uint>>();
					using (IEnumerator<ElectricBoardManagementInfoBoardItem> enumerator2 = info.get_BoardItems(boardClassificationItem.ID).GetEnumerator())
					{
						while (enumerator2.MoveNext())
						{
							ElectricBoardManagementInfoBoardItem boardItem = enumerator2.Current;
							// Only boards whose EntityKey.ExternalID is 0 are listed.
							if (boardItem.EntityKey.ExternalID == 0u)
							{
								// Boards with the same name share one node whose Tag list collects
								// every ID. Example: boards "A" with IDs 4 and 9 give one node
								// tagged [4, 9], and checking it imports both.
								if (dic.ContainsKey(boardItem.Name))
								{
									dic[boardItem.Name].Add(boardItem.ID);
								}
								else
								{
									List<uint> ids = new List<uint>();
									ids.Add(boardItem.ID);
									TreeNode treeNode3 = new TreeNode();
									treeNode3.Text = boardItem.Name;
									treeNode3.Tag = ids;
									treeNode3.ImageKey = "ElectricBoardManagementInfoBoardItem";
									treeNode3.SelectedImageKey = treeNode3.ImageKey;
									treeNode2.Nodes.Add(treeNode3);
									this.treeView.SetCheckBox(treeNode3, false);
									dic.Add(boardItem.Name, ids);
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns file id mapped to board IDs. Only third-level name nodes are tested, so file and
		/// classification nodes count only through them.
		/// </summary>
		public UInt32CollectionDictionary GetImportExternalBoardIDs()
		{
			UInt32CollectionDictionary dictionary = new UInt32CollectionDictionary();
			IEnumerator enumerator = this.treeView.Nodes.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					TreeNode treeNodeParent = (TreeNode)enumerator.Current;
					// The top-level Tag is assumed to be the uint set in
					// AddExternalBoardManagementInfo; any other Tag type makes this cast throw.
					uint fileID = (uint)treeNodeParent.Tag;
					IEnumerator enumerator2 = treeNodeParent.Nodes.GetEnumerator();
					try
					{
						while (enumerator2.MoveNext())
						{
							IEnumerator enumerator3 = ((TreeNode)enumerator2.Current).Nodes.GetEnumerator();
							try
							{
								while (enumerator3.MoveNext())
								{
									TreeNode treeNode = (TreeNode)enumerator3.Current;
									// A checked name node adds every ID from its Tag list under
									// the same file id.
									if (this.treeView.IsCheckBoxChecked(treeNode))
									{
										using (List<uint>.Enumerator enumerator4 = ((List<uint>)treeNode.Tag).GetEnumerator())
										{
											while (enumerator4.MoveNext())
											{
												uint id = enumerator4.Current;
												dictionary.Add(fileID, id);
											}
										}
									}
								}
							}
							finally
							{
								IDisposable disposable = enumerator3 as IDisposable;
								if (disposable != null)
								{
									disposable.Dispose();
								}
							}
						}
					}
					finally
					{
						IDisposable disposable3 = enumerator2 as IDisposable;
						if (disposable3 != null)
						{
							disposable3.Dispose();
						}
					}
				}
			}
			finally
			{
				IDisposable disposable2 = enumerator as IDisposable;
				if (disposable2 != null)
				{
					disposable2.Dispose();
				}
			}
			GC.KeepAlive(this);
			return dictionary;
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			this.treeView.ExpandAll();
			this.treeView.TopNode = this.treeView.SelectedNode;
			string name = "BoardManagementImportExternalDialog.Override";
			// Defaults to true when the key has not been saved yet.
			this.overrideCheckBox.Checked = Parameters.GetBoolean(name, true);
			GC.KeepAlive(this);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			string name = "BoardManagementImportExternalDialog.Override";
			// Saved on every close, including Cancel, so the next dialog starts with the last
			// state.
			Parameters.set_Boolean(name, this.overrideCheckBox.Checked);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The three tree-view handlers recompute OK from whether any box is checked, which keeps
		/// OK disabled while nothing is selected.
		/// </summary>
		private void TreeView_CheckBoxClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			this.okButton.Enabled = this.treeView.ContainsChecked();
			GC.KeepAlive(this);
		}

		private void TreeView_CheckAllButtonClick(object sender, EventArgs e)
		{
			this.okButton.Enabled = this.treeView.ContainsChecked();
			GC.KeepAlive(this);
		}

		private void TreeView_UnCheckAllButtonClick(object sender, EventArgs e)
		{
			this.okButton.Enabled = this.treeView.ContainsChecked();
			GC.KeepAlive(this);
		}

		private FlatButton collapseButton;

		private FlatButton expandButton;

		private ThreeStateCheckTreeView treeView;

		private FlatButton allButton;

		private FlatButton allOffButton;

		private Button cancelButton;

		private Button okButton;

		private IContainer components;

		private CheckBox overrideCheckBox;
	}
}
