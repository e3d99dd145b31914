/*
 * A modal Windows Forms dialog that lists settings pages in a tree with three-state check boxes
 * and, optionally, lets the user choose between a sharing path and local storage for three areas.
 * Callers build it with one of two constructors, which hide unused sharing panels and give the
 * freed height to the tree. They then fill the tree through AddPage, may preselect one page with
 * SetCheckedPage, and read the choices through GetChecked and the SharingMode properties. Closing
 * with OK while SaveFileDialog is set shows that save dialog first, and the close is cancelled
 * unless it also returns OK.
 */
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using RadioButton = System.Windows.Forms.RadioButton;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Forms {
	public class SettingsPageDialog : Form {
		private Button okButton;
		private Button cancelButton;
		private ThreeStateCheckTreeView treeView;
		private TitleLabel titleLabel;
		private System.Windows.Forms.Label explanationLabel;
		private FlatButton checkallButton;
		private FlatButton uncheckallButton;
		private FlatButton minusButton;
		private FlatButton plusButton;
		private ValleLia.Forms.Controls.Label labelDataSharingPath;
		private RadioButton radioButtonDataSharing;
		private RadioButton radioButtonDataLocal;
		private ValleLia.Forms.Controls.Label labelLibrarySharingPath;
		private RadioButton radioButtonLibrarySharing;
		private RadioButton radioButtonLibraryLocal;
		private ValleLia.Forms.Controls.Label labelPartsSharingPath;
		private RadioButton radioButtonPartsSharing;
		private RadioButton radioButtonPartsLocal;
		private ValleLia.Forms.Controls.Label label3;
		private ValleLia.Forms.Controls.Label label4;
		private ValleLia.Forms.Controls.Label label5;
		private Panel panelData;
		private Panel panelLibrary;
		private Panel panelParts;
		private GroupBox groupBox1;
		private HelpIcon helpIcon;
		private IContainer components;
		public SaveFileDialog SaveFileDialog;

		///// Creates a settings dialog that will allow you to save only some options.
		public SettingsPageDialog(bool isSharingModeDocument, bool isSharingModeLibrary, bool isSharingModeParts) {
			InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);

			int size;
			treeView.ImageList = Application.SmallImages.CreateImageList(16, 16, new string[] { "Folder" });
			FormBorderStyle = FormBorderStyle.Sizable;

			helpIcon.Visible = false;
			// count is how many of the three sharing panels stay visible. Each hidden panel frees
			// 44 device-independent units, and every panel below a hidden one moves up by that
			// amount.
			int count = 0;
			if (isSharingModeDocument) {
				labelDataSharingPath.Text = Application.SharingSettings.PathDocument;
				count = 1;
			} else {
				panelData.Visible = false;
				panelLibrary.Location = new Point(panelLibrary.Location.X, panelLibrary.Location.Y - Application.DpiHelper.ToDevice(44));
				panelParts.Location = new Point(panelParts.Location.X, panelParts.Location.Y - Application.DpiHelper.ToDevice(44));
			}
			if (isSharingModeLibrary) {
				labelLibrarySharingPath.Text = Application.SharingSettings.PathLibrary;
				count++;
			} else {
				panelLibrary.Visible = false;
				// If both the data and library panels are hidden, the parts panel has moved up
				// twice, 88 units in all.
				panelParts.Location = new Point(panelParts.Location.X, panelParts.Location.Y - Application.DpiHelper.ToDevice(44));
			}
			if (isSharingModeParts) {
				labelPartsSharingPath.Text = Application.SharingSettings.PathParts;
				count++;
			} else {
				panelParts.Visible = false;
			}
			// Example: one panel shown gives size = ToDevice(88). The group box top moves down 88
			// while its bottom stays put, the form becomes 88 shorter, and the tree and its four
			// buttons take the freed space. With no panel shown, 28 more units are added for the
			// hidden group box.
			if (count != 3) {
				size = Application.DpiHelper.ToDevice((3 - count) * 44);
				if (count == 0) {
					size += Application.DpiHelper.ToDevice(28);
					groupBox1.Visible = false;
				} else {
					groupBox1.Location = new Point(groupBox1.Location.X, groupBox1.Location.Y + size);
					groupBox1.Size = new Size(groupBox1.Size.Width, groupBox1.Size.Height - size);
				}
				Height -= size;
				treeView.Height += size;
				plusButton.Location = new Point(plusButton.Location.X, plusButton.Location.Y + size);
				minusButton.Location = new Point(minusButton.Location.X, minusButton.Location.Y + size);
				checkallButton.Location = new Point(checkallButton.Location.X, checkallButton.Location.Y + size);
				uncheckallButton.Location = new Point(uncheckallButton.Location.X, uncheckallButton.Location.Y + size);
			}
			GC.KeepAlive(this);
		}

		///// Creates a settings dialog without the sharing options.
		public SettingsPageDialog() {
			InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);

			treeView.ImageList = Application.SmallImages.CreateImageList(16, 16, new string[] { "Folder" });
			FormBorderStyle = FormBorderStyle.Sizable;

			helpIcon.Visible = false;
			groupBox1.Visible = false;
			// 160 is the same total as the other constructor's no-panel case, 3 × 44 + 28, because
			// the whole sharing group is hidden here.
			int size = Application.DpiHelper.ToDevice(160);
			Height -= size;
			treeView.Height += size;
			plusButton.Location = new Point(plusButton.Location.X, plusButton.Location.Y + size);
			minusButton.Location = new Point(minusButton.Location.X, minusButton.Location.Y + size);
			checkallButton.Location = new Point(checkallButton.Location.X, checkallButton.Location.Y + size);
			uncheckallButton.Location = new Point(uncheckallButton.Location.X, uncheckallButton.Location.Y + size);
			// KeepAlive keeps the form reachable until the layout calls above have finished.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The finally block makes base.Dispose run even if disposing the component container
		/// throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing) {
			if (disposing) {
				try {
					DisposeComponents();
				} finally {
					base.Dispose(disposing);
				}
			} else base.Dispose(disposing);
		}

		private void DisposeComponents() {
			if (components!=null) components.Dispose();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Layout and texts come from the form's resources. Each local radio button starts checked,
		/// so every SharingMode property reads false until the user changes it. The border style
		/// set here is replaced with Sizable by both constructors.
		/// </summary>
		private void InitializeComponent() {
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SettingsPageDialog));
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.treeView = new ThreeStateCheckTreeView();
			this.checkallButton = new FlatButton();
			this.minusButton = new FlatButton();
			this.plusButton = new FlatButton();
			this.uncheckallButton = new FlatButton();
			this.explanationLabel = new System.Windows.Forms.Label();
			this.labelDataSharingPath = new ValleLia.Forms.Controls.Label();
			this.radioButtonDataSharing = new RadioButton();
			this.radioButtonDataLocal = new RadioButton();
			this.labelLibrarySharingPath = new ValleLia.Forms.Controls.Label();
			this.radioButtonLibrarySharing = new RadioButton();
			this.radioButtonLibraryLocal = new RadioButton();
			this.labelPartsSharingPath = new ValleLia.Forms.Controls.Label();
			this.radioButtonPartsSharing = new RadioButton();
			this.radioButtonPartsLocal = new RadioButton();
			this.label3 = new ValleLia.Forms.Controls.Label();
			this.label4 = new ValleLia.Forms.Controls.Label();
			this.label5 = new ValleLia.Forms.Controls.Label();
			this.panelData = new Panel();
			this.panelLibrary = new Panel();
			this.panelParts = new Panel();
			this.groupBox1 = new GroupBox();
			this.helpIcon = new HelpIcon();
			this.panelData.SuspendLayout();
			this.panelLibrary.SuspendLayout();
			this.panelParts.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// treeView
			// 
			resources.ApplyResources(this.treeView, "treeView");
			this.treeView.CheckAllButton = this.checkallButton;
			this.treeView.CollapseAllButton = this.minusButton;
			this.treeView.ExpandAllButton = this.plusButton;
			this.treeView.HideSelection = false;
			this.treeView.KeepSelectAfterCollapseAll = false;
			this.treeView.Name = "treeView";
			this.treeView.UncheckAllButton = this.uncheckallButton;
			// 
			// checkallButton
			// 
			resources.ApplyResources(this.checkallButton, "checkallButton");
			this.checkallButton.FlatStyle = false;
			this.checkallButton.Name = "checkallButton";
			this.checkallButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.checkallButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			// 
			// minusButton
			// 
			resources.ApplyResources(this.minusButton, "minusButton");
			this.minusButton.ButtonImageKey = "FolderMinus";
			this.minusButton.FlatStyle = false;
			this.minusButton.Name = "minusButton";
			this.minusButton.ShowImage = true;
			this.minusButton.ShowText = false;
			this.minusButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.minusButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			// 
			// plusButton
			// 
			resources.ApplyResources(this.plusButton, "plusButton");
			this.plusButton.ButtonImageKey = "FolderPlus";
			this.plusButton.FlatStyle = false;
			this.plusButton.Name = "plusButton";
			this.plusButton.ShowImage = true;
			this.plusButton.ShowText = false;
			this.plusButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.plusButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			// 
			// uncheckallButton
			// 
			resources.ApplyResources(this.uncheckallButton, "uncheckallButton");
			this.uncheckallButton.FlatStyle = false;
			this.uncheckallButton.Name = "uncheckallButton";
			this.uncheckallButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.uncheckallButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
			// 
			// explanationLabel
			// 
			resources.ApplyResources(this.explanationLabel, "explanationLabel");
			this.explanationLabel.Name = "explanationLabel";
			this.explanationLabel.SizeChanged += new EventHandler(this.ExplanationLabel_SizeChanged);
			// 
			// labelDataSharingPath
			// 
			resources.ApplyResources(this.labelDataSharingPath, "labelDataSharingPath");
			this.labelDataSharingPath.AutoEllipsis = true;
			this.labelDataSharingPath.Name = "labelDataSharingPath";
			// 
			// radioButtonDataSharing
			// 
			resources.ApplyResources(this.radioButtonDataSharing, "radioButtonDataSharing");
			this.radioButtonDataSharing.Name = "radioButtonDataSharing";
			this.radioButtonDataSharing.UseVisualStyleBackColor = true;
			// 
			// radioButtonDataLocal
			// 
			resources.ApplyResources(this.radioButtonDataLocal, "radioButtonDataLocal");
			this.radioButtonDataLocal.Checked = true;
			this.radioButtonDataLocal.Name = "radioButtonDataLocal";
			this.radioButtonDataLocal.TabStop = true;
			this.radioButtonDataLocal.UseVisualStyleBackColor = true;
			// 
			// labelLibrarySharingPath
			// 
			resources.ApplyResources(this.labelLibrarySharingPath, "labelLibrarySharingPath");
			this.labelLibrarySharingPath.AutoEllipsis = true;
			this.labelLibrarySharingPath.Name = "labelLibrarySharingPath";
			// 
			// radioButtonLibrarySharing
			// 
			resources.ApplyResources(this.radioButtonLibrarySharing, "radioButtonLibrarySharing");
			this.radioButtonLibrarySharing.Name = "radioButtonLibrarySharing";
			this.radioButtonLibrarySharing.UseVisualStyleBackColor = true;
			// 
			// radioButtonLibraryLocal
			// 
			resources.ApplyResources(this.radioButtonLibraryLocal, "radioButtonLibraryLocal");
			this.radioButtonLibraryLocal.Checked = true;
			this.radioButtonLibraryLocal.Name = "radioButtonLibraryLocal";
			this.radioButtonLibraryLocal.TabStop = true;
			this.radioButtonLibraryLocal.UseVisualStyleBackColor = true;
			// 
			// labelPartsSharingPath
			// 
			resources.ApplyResources(this.labelPartsSharingPath, "labelPartsSharingPath");
			this.labelPartsSharingPath.AutoEllipsis = true;
			this.labelPartsSharingPath.Name = "labelPartsSharingPath";
			// 
			// radioButtonPartsSharing
			// 
			resources.ApplyResources(this.radioButtonPartsSharing, "radioButtonPartsSharing");
			this.radioButtonPartsSharing.Name = "radioButtonPartsSharing";
			this.radioButtonPartsSharing.UseVisualStyleBackColor = true;
			// 
			// radioButtonPartsLocal
			// 
			resources.ApplyResources(this.radioButtonPartsLocal, "radioButtonPartsLocal");
			this.radioButtonPartsLocal.Checked = true;
			this.radioButtonPartsLocal.Name = "radioButtonPartsLocal";
			this.radioButtonPartsLocal.TabStop = true;
			this.radioButtonPartsLocal.UseVisualStyleBackColor = true;
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// panelData
			// 
			resources.ApplyResources(this.panelData, "panelData");
			this.panelData.Controls.Add(this.label3);
			this.panelData.Controls.Add(this.radioButtonDataLocal);
			this.panelData.Controls.Add(this.radioButtonDataSharing);
			this.panelData.Controls.Add(this.labelDataSharingPath);
			this.panelData.Name = "panelData";
			// 
			// panelLibrary
			// 
			resources.ApplyResources(this.panelLibrary, "panelLibrary");
			this.panelLibrary.Controls.Add(this.label4);
			this.panelLibrary.Controls.Add(this.radioButtonLibraryLocal);
			this.panelLibrary.Controls.Add(this.radioButtonLibrarySharing);
			this.panelLibrary.Controls.Add(this.labelLibrarySharingPath);
			this.panelLibrary.Name = "panelLibrary";
			// 
			// panelParts
			// 
			resources.ApplyResources(this.panelParts, "panelParts");
			this.panelParts.Controls.Add(this.label5);
			this.panelParts.Controls.Add(this.radioButtonPartsLocal);
			this.panelParts.Controls.Add(this.radioButtonPartsSharing);
			this.panelParts.Controls.Add(this.labelPartsSharingPath);
			this.panelParts.Name = "panelParts";
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.panelData);
			this.groupBox1.Controls.Add(this.panelParts);
			this.groupBox1.Controls.Add(this.panelLibrary);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// helpIcon
			// 
			resources.ApplyResources(this.helpIcon, "helpIcon");
			this.helpIcon.Name = "helpIcon";
			this.helpIcon.PageName = "SettingsPageDialog_1";
			// 
			// SettingsPageDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.BackColor = SystemColors.Control;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.helpIcon);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.checkallButton);
			this.Controls.Add(this.uncheckallButton);
			this.Controls.Add(this.minusButton);
			this.Controls.Add(this.plusButton);
			this.Controls.Add(this.explanationLabel);
			this.Controls.Add(this.treeView);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SettingsPageDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.panelData.ResumeLayout(false);
			this.panelLibrary.ResumeLayout(false);
			this.panelParts.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// The setter measures the label before and after the text change and moves the tree by the
		/// difference. Example: if the label grows from 13 to 26 pixels, the tree moves down 13 and
		/// becomes 13 shorter, so its bottom edge stays in place.
		/// </summary>
		public string Explanation {
			get {
				var result=explanationLabel.Text;
				GC.KeepAlive(this);
				return result;
			}
			set {
				var heightBefore=explanationLabel.Height;
				explanationLabel.Text=value;
				var heightAfter=explanationLabel.Height;
				var heightDiff=heightAfter-heightBefore;
				treeView.Top=treeView.Top+heightDiff;
				treeView.Height=treeView.Height-heightDiff;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Any assignment, true or false, shows the help icon and points it at the first help page.
		/// </summary>
		public bool IsImportSettings {
			set {
				helpIcon.Visible=true;
				helpIcon.PageName="SettingsPageDialog_1";
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Any assignment, true or false, shows the help icon and points it at the second help
		/// page.
		/// </summary>
		public bool IsResetSettings {
			set {
				helpIcon.Visible=true;
				helpIcon.PageName="SettingsPageDialog_2";
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// This is true only when the user picked the sharing option. If the data panel is hidden,
		/// it stays false.
		/// </summary>
		public bool SharingModeDocument {
			get {
				var result=radioButtonDataSharing.Checked;
				GC.KeepAlive(this);
				return result;
			}
		}
		public bool SharingModeLibrary {
			get {
				var result=radioButtonLibrarySharing.Checked;
				GC.KeepAlive(this);
				return result;
			}
		}
		public bool SharingModeParts {
			get
			{
				bool result=radioButtonPartsSharing.Checked;
				GC.KeepAlive(this);
				return result;
			}
		}
		/// <summary>
		/// Keeps the help icon 6 device-independent units to the right of the explanation label's
		/// right edge whenever the label's size changes.
		/// </summary>
		private void ExplanationLabel_SizeChanged(object sender,EventArgs e) {
			var label=sender as System.Windows.Forms.Label;
			if (label!=null) {
				helpIcon.Location=new Point(label.Location.X+label.Size.Width+Application.DpiHelper.ToDevice(6),helpIcon.Location.Y);
				GC.KeepAlive(this);
			}
		}

		///// Add a page to the dialog.
		///// @param id
		///// An ID to assign to the page. You can retrieve this from
		///// GetChecked.
		///// @param page
		///// The text displayed for the page.
		///// @param imageKey
		///// The image key of the icon to use for the page.
		public void AddPage(string id,string page,string imageKey) {
			// An image is added to the tree's list once per key, and only if the application's
			// small image set has it. The id becomes the node Name used by SetCheckedPage and
			// GetChecked, and the page becomes the text shown.
			if (!treeView.ImageList.Images.ContainsKey(imageKey)&&Application.SmallImages[imageKey]!=null) treeView.ImageList.Images.Add(imageKey,Application.SmallImages[imageKey]);
			System.Windows.Forms.TreeNode treeNode=treeView.Nodes.Add(id,page,imageKey,imageKey);
			treeView.SetCheckBox(treeNode, true);
			GC.KeepAlive(this);
		}

		public void AddPage( string id, string category, string page, string imageKey) {
			AddPage(id,category,page,imageKey,false);
		}

		/// <summary>
		/// The category node is found by its key, the category text itself, and is created on first
		/// use with the folder icon or, if asked, with the page's own icon. A page added later
		/// under the same category reuses that node.
		/// </summary>
		public void AddPage(string id,string category,string page,string imageKey,bool useSameImageKeyForCategory) {
			string folderImageKey="Folder";
			if (useSameImageKeyForCategory) folderImageKey=imageKey;
			var categoryNode=treeView.Nodes[category];
			if (categoryNode==null) {
				categoryNode=treeView.Nodes.Add(category,category,folderImageKey,folderImageKey);
				treeView.SetCheckBox(categoryNode, true);
			}
			if (!treeView.ImageList.Images.ContainsKey(imageKey)&&Application.SmallImages[imageKey]!=null) treeView.ImageList.Images.Add(imageKey,Application.SmallImages[imageKey]);
			TreeNode treeNode=categoryNode.Nodes.Add(id,page,imageKey,imageKey);
			treeView.SetCheckBox(treeNode, true);
			GC.KeepAlive(this);
		}

		public void AddPage(string id,string category,string subCategory,string page,string imageKey)
		{
			AddPage(id,category,subCategory,page,imageKey,false);
		}

		/// <summary>
		/// Works like the single-category overload, but first makes sure the subcategory exists
		/// under the category, then puts the page beneath the subcategory.
		/// </summary>
		public void AddPage(string id,string category,string subCategory,string page,string imageKey,bool useSameImageKeyForCategory)
		{
			string folderImageKey="Folder";
			if (useSameImageKeyForCategory) folderImageKey=imageKey;
			var categoryNode=treeView.Nodes[category];
			if (categoryNode==null) {
				categoryNode=treeView.Nodes.Add(category,category,folderImageKey,folderImageKey);
				treeView.SetCheckBox(categoryNode, true);
			}
			if (treeView.Nodes[category].Nodes[subCategory]==null)
			{
				TreeNode subCategoryNode=treeView.Nodes[category].Nodes.Add(subCategory,subCategory,folderImageKey,folderImageKey);
				treeView.SetCheckBox(subCategoryNode, true);
			}
			if (!treeView.ImageList.Images.ContainsKey(imageKey)&&Application.SmallImages[imageKey]!=null) treeView.ImageList.Images.Add(imageKey,Application.SmallImages[imageKey]);
			TreeNode treeNode=categoryNode.Nodes[subCategory].Nodes.Add(id,page,imageKey,imageKey);
			treeView.SetCheckBox(treeNode, true);
			GC.KeepAlive(this);
		}

		///// Marks a page as checked.
		///// @param id
		///// The ID that you assigned to the page in AddPage.
		public void SetCheckedPage(string id) {
			// Walks up to three levels. Each leaf whose Name equals id is checked and selected,
			// and every other leaf is unchecked. A root with children is then updated from its
			// children through UpdateCheckBoxByChildNode. If no node matches, every leaf ends up
			// unchecked. If several nodes match, all of them are checked and the last one visited
			// stays selected.
			foreach (TreeNode rootNode in treeView.Nodes) {
				var th=false;
				if (rootNode.Nodes.Count > 0) {
					foreach (TreeNode node in rootNode.Nodes) {
						if (node.Nodes.Count > 0) {
							foreach (TreeNode childNode in node.Nodes) {
								if (id == childNode.Name) {
									treeView.SetCheckBox(childNode, true);
									th = true;
									treeView.SelectedNode = childNode;
								}
								else
								{
									treeView.SetCheckBox(childNode, false);
								}
							}
						}
						else if (id == node.Name){
							treeView.SetCheckBox(node, true);
							th = true;
							treeView.SelectedNode = node;
						}
						else
						{
							treeView.SetCheckBox(node, false);
						}
					}
				}
				else if (id == rootNode.Name){
					th = true;
					treeView.SelectedNode = rootNode;
				}
				else
				{
					th = false;
				}
				treeView.SetCheckBox(rootNode, th);
				treeView.UpdateCheckBoxByChildNode(rootNode);
			}
			GC.KeepAlive(this);
		}

		///// Gets a list of the checked pages.
		public StringCollection GetChecked() {
			// Only leaf names are collected, in tree order; category and subcategory nodes never
			// appear in the result. A root with no children counts as a leaf.
			var result=new StringCollection();
			foreach (TreeNode catNode in treeView.Nodes) {
				if (catNode.Nodes.Count>0) {
					foreach (TreeNode childCatNode in catNode.Nodes) {
						if (childCatNode.Nodes.Count>0){
							foreach (TreeNode node in childCatNode.Nodes) {
								if (treeView.IsCheckBoxChecked(node)) result.Add(node.Name);
							}
						}
						else if (treeView.IsCheckBoxChecked(childCatNode)) result.Add(childCatNode.Name);
					}
				}
				else if (treeView.IsCheckBoxChecked(catNode)) result.Add(catNode.Name);
			}
			GC.KeepAlive(this);
			return result;
		}

		///// Expands all the categories.
		public void CategoryNodeExpand() {
			// Only top-level nodes are expanded; subcategories keep their current state.
			foreach (TreeNode node in treeView.Nodes) {
				node.Expand();
			}
			GC.KeepAlive(this);
		}

		///// Expands all the tree.
		public void ExpandAll() {
			treeView.ExpandAll();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// base.OnClosing runs first. Then, after an OK close, the save dialog is shown through
		/// Application.ModalDialog. Any result other than OK cancels the close, so the user stays
		/// in this dialog.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e) {
			base.OnClosing(e);
			if (DialogResult==DialogResult.OK)
			{
				SaveFileDialog saveFileDialog=SaveFileDialog;
				if (saveFileDialog!=null)
				{
					if (Application.ModalDialog.Show(saveFileDialog)!=DialogResult.OK) e.Cancel=true;
				}
				GC.KeepAlive(this);
			}
		}
	}
}
