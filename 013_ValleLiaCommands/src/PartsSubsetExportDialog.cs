/*
 * A modal form where the user picks what to export: a parts subset, shown as a check tree whose
 * nodes can be cleared, and a separate "different connections" item. The caller fills the tree
 * with SetSubSets, calls SetPartsSubsetExist and can assign SaveFileDialog. After the form closes,
 * the caller reads the two check properties and GetUnCheckedSubSetNames. On Shown, both check
 * boxes are restored from application settings, and on FormClosed they are written back under the
 * same keys. Closing with OK is cancelled when nothing is chosen, when connections is cleared
 * while the subset box is disabled, or when the file prompt is not confirmed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands
{
	public class PartsSubsetExportDialog : Form
	{
		private Button cancelButton;
		private Button okButton;
		private CheckBox checkBoxDifferentConnections;
		private CheckBox checkBoxPartsSubset;
		private GroupBox groupBox1;
		private FlatButton allSelectFlatButton;
		private FlatButton allDeleteFlatButton;
		private FlatButton collapseAllFlatButton;
		private FlatButton expandAllFlatButton;
		private ThreeStateCheckTreeView threeStateCheckTreeView;
		private Container components;
		public SaveFileDialog SaveFileDialog;
		/// <summary>
		/// If InitializeComponent or the font setup throws, the finally block disposes the partly
		/// built form before the exception leaves the constructor.
		/// </summary>
		public PartsSubsetExportDialog()
		{
			bool initialized;
			initialized = false;
			try
			{
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}
		/// <summary>
		/// Skips the dispose call when no designer container was created.
		/// </summary>
		private void DisposeComponents()
		{
			IDisposable disposable;
			disposable = components;
			if (disposable != null)
			{
				disposable.Dispose();
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Layout is suspended on the group box and on the form while resources apply sizes and
		/// texts, then resumed once at the end.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources;
			resources = new ComponentResourceManager(typeof(global::ValleLia.Commands.PartsSubsetExportDialog));
			cancelButton = new global::System.Windows.Forms.Button();
			okButton = new global::System.Windows.Forms.Button();
			checkBoxDifferentConnections = new global::System.Windows.Forms.CheckBox();
			checkBoxPartsSubset = new global::System.Windows.Forms.CheckBox();
			groupBox1 = new global::System.Windows.Forms.GroupBox();
			threeStateCheckTreeView = new Forms.Controls.ThreeStateCheckTreeView();
			allSelectFlatButton = new Forms.Controls.FlatButton();
			collapseAllFlatButton = new Forms.Controls.FlatButton();
			expandAllFlatButton = new Forms.Controls.FlatButton();
			allDeleteFlatButton = new Forms.Controls.FlatButton();
			groupBox1.SuspendLayout();
			base.SuspendLayout();
			resources.ApplyResources(cancelButton, "cancelButton");
			cancelButton.DialogResult = global::System.Windows.Forms.DialogResult.Cancel;
			cancelButton.Name = "cancelButton";
			cancelButton.UseVisualStyleBackColor = true;
			resources.ApplyResources(okButton, "okButton");
			okButton.DialogResult = global::System.Windows.Forms.DialogResult.OK;
			okButton.Name = "okButton";
			okButton.UseVisualStyleBackColor = true;
			resources.ApplyResources(checkBoxDifferentConnections, "checkBoxDifferentConnections");
			checkBoxDifferentConnections.Name = "checkBoxDifferentConnections";
			checkBoxDifferentConnections.UseVisualStyleBackColor = true;
			resources.ApplyResources(checkBoxPartsSubset, "checkBoxPartsSubset");
			checkBoxPartsSubset.Name = "checkBoxPartsSubset";
			checkBoxPartsSubset.UseVisualStyleBackColor = true;
			checkBoxPartsSubset.CheckedChanged += new global::System.EventHandler(checkBoxPartsSubset_CheckedChanged);
			resources.ApplyResources(groupBox1, "groupBox1");
			groupBox1.Controls.Add(threeStateCheckTreeView);
			groupBox1.Controls.Add(allSelectFlatButton);
			groupBox1.Controls.Add(allDeleteFlatButton);
			groupBox1.Controls.Add(collapseAllFlatButton);
			groupBox1.Controls.Add(expandAllFlatButton);
			groupBox1.Name = "groupBox1";
			groupBox1.TabStop = false;
			resources.ApplyResources(threeStateCheckTreeView, "threeStateCheckTreeView");
			threeStateCheckTreeView.CheckAllButton = allSelectFlatButton;
			threeStateCheckTreeView.CollapseAllButton = collapseAllFlatButton;
			threeStateCheckTreeView.ExpandAllButton = expandAllFlatButton;
			threeStateCheckTreeView.ItemHeight = 16;
			threeStateCheckTreeView.Name = "threeStateCheckTreeView";
			threeStateCheckTreeView.UncheckAllButton = allDeleteFlatButton;
			resources.ApplyResources(allSelectFlatButton, "allSelectFlatButton");
			allSelectFlatButton.FlatStyle = false;
			allSelectFlatButton.Name = "allSelectFlatButton";
			allSelectFlatButton.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			allSelectFlatButton.TextVerticalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			collapseAllFlatButton.ButtonImageKey = "FolderMinus";
			collapseAllFlatButton.FlatStyle = false;
			resources.ApplyResources(collapseAllFlatButton, "collapseAllFlatButton");
			collapseAllFlatButton.Name = "collapseAllFlatButton";
			collapseAllFlatButton.ShowImage = true;
			collapseAllFlatButton.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			collapseAllFlatButton.TextVerticalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			expandAllFlatButton.ButtonImageKey = "FolderPlus";
			expandAllFlatButton.FlatStyle = false;
			resources.ApplyResources(expandAllFlatButton, "expandAllFlatButton");
			expandAllFlatButton.Name = "expandAllFlatButton";
			expandAllFlatButton.ShowImage = true;
			expandAllFlatButton.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			expandAllFlatButton.TextVerticalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			resources.ApplyResources(allDeleteFlatButton, "allDeleteFlatButton");
			allDeleteFlatButton.FlatStyle = false;
			allDeleteFlatButton.Name = "allDeleteFlatButton";
			allDeleteFlatButton.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			allDeleteFlatButton.TextVerticalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Dpi;
			CancelButton = cancelButton;
			this.Controls.Add(groupBox1);
			this.Controls.Add(checkBoxDifferentConnections);
			this.Controls.Add(checkBoxPartsSubset);
			this.Controls.Add(cancelButton);
			this.Controls.Add(okButton);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "PartsSubsetExportDialog";
			ShowIcon = false;
			ShowInTaskbar = false;
			FormClosed += new global::System.Windows.Forms.FormClosedEventHandler(PartsSubsetExportDialog_FormClosed);
			Shown += new global::System.EventHandler(PartsSubsetExportDialog_Shown);
			groupBox1.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}
		public bool PartsSubsetChecked
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool result;
				result = checkBoxPartsSubset.Checked;
				GC.KeepAlive(this);
				return result;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				checkBoxPartsSubset.Checked = value;
				GC.KeepAlive(this);
			}
		}
		public bool DifferentConnectionsChecked
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool result;
				result = checkBoxDifferentConnections.Checked;
				GC.KeepAlive(this);
				return result;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				checkBoxDifferentConnections.Checked = value;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Runs on every close, but the checks apply only when DialogResult is OK, which the OK
		/// button sets; any check that fails keeps the form open.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			if (DialogResult == global::System.Windows.Forms.DialogResult.OK)
			{
				// Both boxes cleared: an error is shown and the close is cancelled.
				if (!PartsSubsetChecked)
				{
					if (!DifferentConnectionsChecked)
					{
						Application.MessageBox.ShowError("保存する項目が選択されていません。", Text);
						e.Cancel = true;
						GC.KeepAlive(this);
						return;
					}
				}
				// Only reached with at least one box checked; connections cleared plus a disabled
				// subset box means nothing can be saved.
				if (!DifferentConnectionsChecked)
				{
					if (!checkBoxPartsSubset.Enabled)
					{
						Application.MessageBox.ShowError("保存する材料サブセットがありません。", Text);
						e.Cancel = true;
						GC.KeepAlive(this);
						return;
					}
				}
				// With no SaveFileDialog assigned, the form closes without a file prompt;
				// dismissing the prompt keeps the form open.
				SaveFileDialog saveFileDialog = SaveFileDialog;
				if (saveFileDialog != null)
				{
					if (Application.ModalDialog.Show(saveFileDialog) != global::System.Windows.Forms.DialogResult.OK)
					{
						e.Cancel = true;
					}
				}
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Names are backslash-separated paths that become folder nodes. The loop swaps name for
		/// the first full path ending with it, for example "B" becomes "A\B". If no path matches,
		/// name is looked up unchanged, and when no node is found the selection is left as it is.
		/// </summary>
		public void SetSubSets(StringCollection names, IComparer sorter, string name)
		{
			threeStateCheckTreeView.TreeViewNodeSorter = sorter;
			threeStateCheckTreeView.InitImageList("Folder", "File");
			threeStateCheckTreeView.SetNodes(names, '\\');
			threeStateCheckTreeView.SetCheckBoxOfAll(true);
			threeStateCheckTreeView.ExpandAll();
			foreach (string subSetName in names)
			{
				if (subSetName.EndsWith(name))
				{
					name = subSetName;
					break;
				}
			}
			TreeNode node = threeStateCheckTreeView.GetNode(name, '\\');
			if (node != null)
			{
				threeStateCheckTreeView.SelectedNode = node;
			}
			GC.KeepAlive(this);
		}
		public StringCollection GetUnCheckedSubSetNames()
		{
			StringCollection result;
			result = threeStateCheckTreeView.GetUnCheckedChildNames();
			GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// False clears and disables the subset box and disables the tree group; OnClosing tests
		/// that Enabled state.
		/// </summary>
		public void SetPartsSubsetExist([MarshalAs(UnmanagedType.U1)] bool exist)
		{
			checkBoxPartsSubset.Enabled = exist;
			checkBoxPartsSubset.Checked = exist;
			groupBox1.Enabled = exist;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Both settings default to true when nothing is stored. The handler is called directly
		/// because assigning the value the box already has raises no CheckedChanged, so the group
		/// state would otherwise not match.
		/// </summary>
		private void PartsSubsetExportDialog_Shown(object sender, EventArgs e)
		{
			string key;
			key = "PartsSubsetExportDialog.PartsSubsetChecked";
			PartsSubsetChecked = Application.Settings.GetBoolean(key, true);
			checkBoxPartsSubset_CheckedChanged(null, null);
			key = "PartsSubsetExportDialog.DifferentConnections";
			DifferentConnectionsChecked = Application.Settings.GetBoolean(key, true);
			threeStateCheckTreeView.Focus();
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Saves the boxes as the user left them, whether the form closed with OK or Cancel.
		/// </summary>
		private void PartsSubsetExportDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			string key;
			key = "PartsSubsetExportDialog.PartsSubsetChecked";
			Application.Settings.set_Boolean(key, PartsSubsetChecked);
			key = "PartsSubsetExportDialog.DifferentConnections";
			Application.Settings.set_Boolean(key, DifferentConnectionsChecked);
			GC.KeepAlive(this);
		}
		private void checkBoxPartsSubset_CheckedChanged(object sender, EventArgs e)
		{
			groupBox1.Enabled = checkBoxPartsSubset.Checked;
			GC.KeepAlive(this);
		}
		[HandleProcessCorruptedStateExceptions()]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
