using System;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// The way through the parts dialog: the kind of data chosen by the radio buttons gives the
	/// dialog's tree (Arg.SelectTreeDialog), its children are the tabs, the children of the
	/// selected tab are the lists, and the selected list shows its control (the parts tree, or
	/// the control class the list names) that the commands then ask about the chosen part.
	/// A tab or list is chosen from the command's last selection, else from its default tree path,
	/// else the first one.
	/// </summary>
	public partial class SpotPartsCreateDialog
	{
		/// <summary>Sets the dialog up for the command's argument before it is first shown.</summary>
		public void OnInitialize()
		{
			isInitEnd = false;
			bfSelTabID = "";
			bfSelListID = "";
			SetRadioType(Arg.DlgFileType);
			isInitEnd = true;
			GC.KeepAlive(this);
		}

		/// <summary>The kind of data the radio buttons and the sharing box choose.</summary>
		private PartsSheetFileTypes GetRadioType()
		{
			bool sharing = checkBoxSharing.Checked;
			if (radioButtonDataUser.Checked)
				return sharing ? PartsSheetFileTypes.UserPartsSharing : PartsSheetFileTypes.UserParts;
			if (radioButtonDataMaker.Checked)
				return sharing ? PartsSheetFileTypes.MakerPartsSharing : PartsSheetFileTypes.MakerParts;
			if (radioButtonDataSystemDesignSymbol.Checked)
				return PartsSheetFileTypes.SystemDesignSymbol;
			if (radioButtonDataUserDesignSymbol.Checked)
				return sharing ? PartsSheetFileTypes.UserPartsDesignSymbolSharing : PartsSheetFileTypes.UserPartsDesignSymbol;
			if (radioButtonDataSystem.Checked)
				return PartsSheetFileTypes.System;
			return Arg.DlgFileType;
		}

		/// <summary>
		/// Takes the kind of data from the radio buttons. A new kind clears what was selected; the
		/// tabs are then built again (CheckBoxChanged ends with SetTabPage). While SetRadioType
		/// sets the buttons from code nothing happens until it calls this once at the end.
		/// </summary>
		private void CallRadioChanged(bool isForce)
		{
			if (isChangingRadio)
				return;
			PartsSheetFileTypes type = GetRadioType();
			if (isForce || Arg.DlgFileType != type)
			{
				Arg.DlgFileType = type;
				ClearBeforeSelect();
			}
			CheckBoxChanged();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Builds the tabs from the children of the dialog's tree (again only after bfSelTabID was
		/// cleared) and selects one, which fills the list.
		/// </summary>
		public void SetTabPage()
		{
			SpotPartsTree treeParent = Arg.SelectTreeDialog;
			if (!string.IsNullOrEmpty(bfSelTabID) && treeParent != null && treeParent.FindTreeByTreeID(bfSelTabID) != null)
			{
				GC.KeepAlive(this);
				return;
			}

			tabControlParts.SuspendLayout();
			tabControlParts.TabPages.Clear();
			if (treeParent != null)
			{
				for (int i = 0; i < treeParent.Count; i++)
				{
					tabControlParts.TabPages.Add(CreateTabPages(treeParent[i]));
				}
				// In custom mode a last tab, no tree's, adds a tab (tabControlParts_Selecting).
				if (Arg.IsFolderCustomMode && !Arg.IsDesignSymbolRefParts)
				{
					TabPage addTabPage = new TabPage();
					addTabPage.Name = "";
					addTabPage.ToolTipText = "タブを追加";
					tabControlParts.TabPages.Add(addTabPage);
				}
				SetTabImages();
			}
			tabControlParts.ResumeLayout();

			int index = -1;
			SpotPartsTree defaultTree = Arg.DefaultTree;
			for (int i = 0; i < tabControlParts.TabCount && treeParent != null; i++)
			{
				SpotPartsTree tree = treeParent.FindTreeByTreeID(tabControlParts.TabPages[i].Name);
				if (tree == null)
					continue;
				if (Arg.SelectTreeTab != null && Arg.SelectTreeTab.TreeID == tree.TreeID)
				{
					index = i;
					break;
				}
				if (index < 0 && defaultTree != null && defaultTree.IsStartsWithPath(tree.FullPath))
					index = i;
			}
			for (int i = 0; index < 0 && i < tabControlParts.TabCount && treeParent != null; i++)
			{
				if (treeParent.FindTreeByTreeID(tabControlParts.TabPages[i].Name) != null)
					index = i;
			}

			if (index < 0)
			{
				Arg.SelectTreeTab = null;
				listBoxParts.Items.Clear();
				bfSelListID = "";
				listBoxParts_SelectedIndexChanged(null, null);
			}
			else if (tabControlParts.SelectedIndex != index)
			{
				tabControlParts.SelectedIndex = index;
			}
			else
			{
				tabControlParts_SelectedIndexChanged(null, null);
			}
			GC.KeepAlive(this);
		}

		/// <summary>Fills the list with the lists of the selected tab and selects one.</summary>
		private void tabControlParts_SelectedIndexChanged(object sender, EventArgs e)
		{
			SpotPartsTree tree = GetSelectTreeTab();
			Arg.SelectTreeTab = tree;
			bfSelTabID = tree != null ? tree.TreeID : "";

			listBoxParts.Items.Clear();
			bfSelListID = "";
			int index = -1;
			if (tree != null)
			{
				SpotPartsTree defaultTree = Arg.DefaultTree;
				string selectedListID = Arg.SelectTreeList != null ? Arg.SelectTreeList.TreeID : null;
				for (int i = 0; i < tree.Count; i++)
				{
					SpotPartsTree child = tree[i];
					FlatButtonListBox.ItemData itemData = new FlatButtonListBox.ItemData();
					itemData.Key = child.TreeID;
					itemData.Text = child.Name;
					itemData.Image = GetSmallIcon(child);
					int row = listBoxParts.Items.Add(itemData);
					if (child.TreeID == selectedListID)
						index = row;
					else if (index < 0 && defaultTree != null && defaultTree.IsStartsWithPath(child.FullPath))
						index = row;
				}
			}
			if (index < 0 && listBoxParts.Items.Count > 0)
				index = 0;

			if (listBoxParts.SelectedIndex != index)
				listBoxParts.SelectedIndex = index;
			else
				listBoxParts_SelectedIndexChanged(null, null);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Shows the control of the selected list: the parts tree for a list of type "Tree" (or
		/// none), else the control class the list names. The control of the list shown before goes.
		/// </summary>
		private void listBoxParts_SelectedIndexChanged(object sender, EventArgs e)
		{
			SpotPartsTree tree = GetSelectTreeList();
			string listID = tree != null ? tree.TreeID : "";
			if (control != null && listID == bfSelListID)
				return;
			bfSelListID = listID;
			Arg.SelectTreeList = tree;

			if (control != null)
			{
				splitContainerContents.Panel1.Controls.Remove(control);
				control.Dispose();
				control = null;
			}
			if (tree == null)
			{
				GC.KeepAlive(this);
				return;
			}

			string className = (string.IsNullOrEmpty(tree.CtrlType) || tree.CtrlType == "Tree" || string.IsNullOrEmpty(tree.CtrlClass))
				? "SpotPartsCtrlTree" : tree.CtrlClass;
			string assemblyName = typeof(SpotPartsControl).Assembly.FullName;
			control = CreateListControl(assemblyName, typeof(SpotPartsControl).Namespace + "." + className);
			if (control != null)
			{
				control.Arg = Arg;
				control.OnInitializeCtrl();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Goes to the part the command's argument names as its default (Arg.SetDefault): what was
		/// selected is forgotten and the tabs, lists and the list's control are chosen again from
		/// the default tree path.
		/// </summary>
		public void SelectDefault()
		{
			Arg.SelectTreeTab = null;
			Arg.SelectTreeList = null;
			ClearBeforeSelect();
			SetTabPage();
			GC.KeepAlive(this);
		}

		/// <summary>The layer the chosen list gives its parts (its own, else its parents').</summary>
		public string GetLayerName()
		{
			return Arg.SelectTreeList != null ? Arg.SelectTreeList.GetDefaultLayerName() : "";
		}

		/// <summary>The list's control shows a preview the user rotates (the parts tree's).</summary>
		public bool HasRotatablePreview()
		{
			return control is SpotPartsCtrlTree;
		}
	}
}
