/*
 * Lets the user choose which markers to export, per classification, and keeps the choice in the
 * settings store. The constructor runs three steps. It loads the previously checked entity IDs, or
 * every marker on first use. It fills the classification drop-down with only the classifications
 * that contain a marker. It then builds a two-level check tree of tabs and markers. checkedIDList
 * is the shared state: it is updated from the tree before each rebuild and again on OK, when it is
 * written back with the chosen classification.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Math;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Drawing
{
	public class DordeNoExportTargetDialog : Form
	{
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private ValleLia.Forms.Controls.FlatButton checkallButton;
		private ValleLia.Forms.Controls.FlatButton uncheckallButton;
		private ValleLia.Forms.Controls.FlatButton minusButton;
		private ValleLia.Forms.Controls.FlatButton plusButton;
		private System.Windows.Forms.Label labelAggregateEntity;
		private ValleLia.Forms.Controls.ThreeStateCheckTreeView entityTreeView;
		private ValleLia.Forms.Controls.ValueBox classificationValueBox;

		private System.ComponentModel.IContainer components;

		private Tools.SettingsProvider settings;
		private Tools.MarkerManagementInfos markerManagementInfos;
		/// <summary>
		/// Pairs of entity key and display title taken from the document; a tree node is made only
		/// for keys that appear here.
		/// </summary>
		private List<Tuple<Tools.EntityKey, string>> markerTitleList;
		/// <summary>
		/// IDs of checked markers across every classification, not just the one shown, so switching
		/// classification does not lose checks made in another.
		/// </summary>
		private List<uint> checkedIDList;

		public DordeNoExportTargetDialog(Tools.MarkerManagementInfos markerManagementInfos, Tools.SettingsProvider settingsProvider, ValleLia.Drawing.Document document)
		{
			InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);
			this.FormBorderStyle = FormBorderStyle.Sizable;
			settings = settingsProvider;
			this.markerManagementInfos = markerManagementInfos;
			this.markerTitleList = document.GetMarkerTitleForDordeNo();
			checkedIDList = new List<uint>();

			// Order matters: the checked list must exist before the tree is built, and a
			// classification must be selected before SetEntityTreeView looks it up.
			SetCheckedEntityIDList();
			SetClassification();
			SetEntityTreeView();
		}
		#region "Windows フォーム デザイナで生成されたコード "

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if ((this.components != null))
					{
						this.components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DordeNoExportTargetDialog));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.checkallButton = new ValleLia.Forms.Controls.FlatButton();
			this.uncheckallButton = new ValleLia.Forms.Controls.FlatButton();
			this.minusButton = new ValleLia.Forms.Controls.FlatButton();
			this.plusButton = new ValleLia.Forms.Controls.FlatButton();
			this.labelAggregateEntity = new System.Windows.Forms.Label();
			this.entityTreeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
			this.classificationValueBox = new ValleLia.Forms.Controls.ValueBox();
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
			// labelAggregateEntity
			// 
			resources.ApplyResources(this.labelAggregateEntity, "labelAggregateEntity");
			this.labelAggregateEntity.Name = "labelAggregateEntity";
			// 
			// entityTreeView
			// 
			resources.ApplyResources(this.entityTreeView, "entityTreeView");
			this.entityTreeView.CheckAllButton = this.checkallButton;
			this.entityTreeView.CollapseAllButton = this.minusButton;
			this.entityTreeView.ExpandAllButton = this.plusButton;
			this.entityTreeView.ItemHeight = 20;
			this.entityTreeView.Name = "entityTreeView";
			this.entityTreeView.UncheckAllButton = this.uncheckallButton;
			// 
			// classificationValueBox
			// 
			resources.ApplyResources(this.classificationValueBox, "classificationValueBox");
			this.classificationValueBox.Name = "classificationValueBox";
			this.classificationValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.classificationValueBox.SelectedIndexChanged += new System.EventHandler(this.ClassificationValueBox_SelectedIndexChanged);
			// 
			// DordeNoExportTargetDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.classificationValueBox);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.checkallButton);
			this.Controls.Add(this.uncheckallButton);
			this.Controls.Add(this.minusButton);
			this.Controls.Add(this.plusButton);
			this.Controls.Add(this.labelAggregateEntity);
			this.Controls.Add(this.entityTreeView);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DordeNoExportTargetDialog";
			this.ShowIcon = false;
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Only an OK close saves; any other close drops the edits. Saving happens here, while the
		/// tree still holds the user's checks.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			if (this.DialogResult != System.Windows.Forms.DialogResult.OK)
			{
				e.Cancel = false;
			}
			else
			{
				SaveCheckedEntityKey();
				string default_classification = "DordeNoExportTargetDialog.Classification";
				settings.set_String(default_classification, this.classificationValueBox.Value);
			}
		}

		private void SetClassification()
		{
			classificationValueBox.Items.Clear();

			// Lists only classifications that will give at least one tree node, so a listed
			// classification never shows an empty tree.
			foreach (Tools.MarkerManagementClassification classification in this.markerManagementInfos)
			{
				if (isClassificationValid(classification))
				{
					classificationValueBox.Items.Add(classification.Name);
				}
			}
			string default_classification = settings.GetString("DordeNoExportTargetDialog.Classification", "");
			// Selects nothing when no classification qualified; isDialogValid reports that empty case.
			classificationValueBox.SelectedIndex = 0;
			// Restores the saved classification by its text; if it is no longer listed, index 0
			// stays selected.
			for (int item = 0; item < classificationValueBox.Items.Count; item++)
			{
				if (classificationValueBox.Items[item].ToString() == default_classification)
				{
					classificationValueBox.SelectedIndex = item;
					break;
				}
			}
		}

		private void SetEntityTreeView()
		{
			// Looks the classification up by its displayed name; when nothing matches, the method
			// returns before the tree is cleared.
			Tools.MarkerManagementClassification classification = this.markerManagementInfos[this.classificationValueBox.Value];
			if (classification == null)
			{
				return;
			}
			TreeNode markerClassificationNode = null, markerTabNode = null;
			this.entityTreeView.Nodes.Clear();

			// Each tab becomes a parent node and each of its keys that matches a marker title
			// becomes a child; tabs with no matching marker are left out. A key that matches two
			// titles gives two children.
			foreach (Tools.MarkerManagementTab tab in classification)
			{
				markerClassificationNode = new TreeNode();
				foreach (Tools.EntityKey entitykey in tab)
				{
					foreach (Tuple<Tools.EntityKey, string> markerTitle in this.markerTitleList)
					{
						if (markerTitle.Item1 == entitykey)
						{
							markerTabNode = new TreeNode();
							markerTabNode.Name = markerTitle.Item2;
							markerTabNode.Text = markerTitle.Item2;
							markerTabNode.ImageKey = "EntityType";
							markerTabNode.SelectedImageKey = markerTabNode.ImageKey;
							// The Tag holds the boxed uint entity ID, which the count below casts
							// back and UpdateCheckedEntityIDList parses.
							markerTabNode.Tag = entitykey.EntityID;
							entityTreeView.SetCheckBox(markerTabNode, IsNodeBoxCheckd(entitykey.EntityID));
							markerClassificationNode.Nodes.Add(markerTabNode);
						}
					}
				}
				if (markerClassificationNode.Nodes.Count > 0)
				{
					markerClassificationNode.Name = tab.Name;
					markerClassificationNode.Text = tab.Name;
					markerClassificationNode.ImageKey = "EntityType";
					markerClassificationNode.SelectedImageKey = markerClassificationNode.ImageKey;
					markerClassificationNode.Tag = tab.Name;
					// The parent box mirrors its children: with 3 children, 0 checked gives
					// unchecked, 3 gives checked, and 2 gives indeterminate.
					int state = 0;
					foreach (TreeNode tabNode in markerClassificationNode.Nodes)
					{
						if (IsNodeBoxCheckd((uint)tabNode.Tag))
						{
							state++;
						}
					}
					if (state == 0)
					{
						entityTreeView.SetCheckBox(markerClassificationNode, false);
					}
					else if (state == markerClassificationNode.Nodes.Count)
					{
						entityTreeView.SetCheckBox(markerClassificationNode, true);
					}
					else
					{
						entityTreeView.SetCheckBoxIndeterminate(markerClassificationNode);
					}
					this.entityTreeView.Nodes.Add(markerClassificationNode);
				}
			}
			this.entityTreeView.ExpandAll();
			EnableControl();
		}
		private void EnableControl()
    {
			// The expand, collapse and check-all buttons act on the tree, so they are enabled only
			// while it has nodes.
			if (entityTreeView.Nodes.Count > 0)
			{
				plusButton.Enabled = true;
				minusButton.Enabled = true;
				checkallButton.Enabled = true;
				uncheckallButton.Enabled = true;
			}
			else
      {
				plusButton.Enabled = false;
				minusButton.Enabled = false;
				checkallButton.Enabled = false;
				uncheckallButton.Enabled = false;
			}
		}

		private void SaveCheckedEntityKey()
		{
			string default_name = "DordeNoExportTargetDialog.Marker.";
			// Clearing the prefix first keeps a shorter list from leaving older numbered entries
			// behind, e.g. 5 IDs saved before and 2 checked now. Entries go out as
			// Marker.0.EntityID, Marker.1.EntityID and so on, then Marker.Count.
			settings.RemoveStartsWith(default_name);
			// Brings the list up to date from the tree so the last edits are included.
			UpdateCheckedEntityIDList();
			int index = 0;
			foreach (uint key in this.checkedIDList)
			{
				settings.set_UInt32(string.Concat(string.Concat(default_name, index), ".EntityID"), key);
				index++;
			}
			settings.set_Int32(string.Concat(default_name, "Count"), index);
		}

		/// <summary>
		/// Linear search of checkedIDList; the result sets the starting check state of a marker
		/// node.
		/// </summary>
		private bool IsNodeBoxCheckd(uint entityID)
		{
			foreach (var id in this.checkedIDList)
			{
				if (entityID != id) continue;
				return true;
			}
			return false;
		}


		/// <summary>
		/// Uses the same key match as SetEntityTreeView, so true here means that tree will have at
		/// least one node.
		/// </summary>
		private bool isClassificationValid(Tools.MarkerManagementClassification classification)
		{
			foreach (Tools.MarkerManagementTab classificationTab in classification)
			{
				foreach (Tools.EntityKey entityKey in classificationTab)
				{
					foreach (Tuple<Tools.EntityKey, string> markerTitle in this.markerTitleList)
					{
						if (markerTitle.Item1 == entityKey)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		private void SetCheckedEntityIDList()
		{
			// A missing saved count marks first use, when every marker starts checked.
			if (!settings.ContainsKey("DordeNoExportTargetDialog.Marker.Count"))
			{
				foreach (var markerTitle in this.markerTitleList)
				{
					Tools.EntityKey entityKey = markerTitle.Item1;
					this.checkedIDList.Add(entityKey.EntityID);
				}
			}
			else
			{
				// Reads the entries written by SaveCheckedEntityKey; a missing entry yields ID 0.
				int count = settings.GetInt32("DordeNoExportTargetDialog.Marker.Count", 0);
				for (int item = 0; item < count; item++)
				{
					uint value = settings.GetUInt32(string.Concat(string.Concat("DordeNoExportTargetDialog.Marker.", item), ".EntityID"), 0);
					this.checkedIDList.Add(value);
				}
			}
		}

		private void UpdateCheckedEntityIDList()
		{
			// Only markers in the current tree are changed; IDs of markers in other
			// classifications keep their state, and an ID already present is not added again.
			foreach (TreeNode classificationNode in this.entityTreeView.Nodes)
			{
				foreach (TreeNode tabNode in classificationNode.Nodes)
				{
					// Tag is a boxed uint, so it is turned into text and parsed back.
					var id = StringConvert.ToUInt32(tabNode.Tag.ToString());
					if (entityTreeView.IsCheckBoxChecked(tabNode))
					{
						if (!this.checkedIDList.Contains(id))
						{
							this.checkedIDList.Add(id);
						}
					}
					else
					{
						if (this.checkedIDList.Contains(id))
						{
							this.checkedIDList.Remove(StringConvert.ToUInt32(tabNode.Tag.ToString()));
						}
					}
				}
			}
		}

		public bool isDialogValid()
		{
			// False when no classification had a matching marker, which leaves the dialog with
			// nothing to choose.
			if (classificationValueBox.Items.Count <= 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Checks in the old tree are copied into checkedIDList before the rebuild, because
		/// SetEntityTreeView clears the nodes and takes check states only from that list.
		/// </summary>
		private void ClassificationValueBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateCheckedEntityIDList();
			SetEntityTreeView();
		}

	}
}
