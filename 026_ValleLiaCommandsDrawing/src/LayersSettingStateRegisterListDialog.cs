/*
 * Shows, edits and stores the named layer states kept for one mask scope, using a grid whose rows
 * each carry a LayerStateInfo in their Tag. The caller sets MainDialog, calls SetMask and SetLayer
 * and assigns StateInfos before showing the form. OnShown fills the grid from stateInfos, and
 * while the form is open the grid rows are the working copy. OnFormClosing writes the rows back in
 * their current order. Add, Overwrite and Edit open a register dialog and build or change entries
 * from the current layer masks. Load and Save move selected entries to and from a file.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Modal list of saved layer states. The window size is kept in Parameters between sessions,
	/// and the Load and Save folder is kept the same way.
	/// </summary>
	public class LayersSettingStateRegisterListDialog : Form
	{
		/// <summary>
		/// Scope that the active mask belongs to. It sets the label text, the default state name,
		/// whether design settings can be edited, and whether a view falls back to its parent's
		/// print design.
		/// </summary>
		public enum ActiveMaskType
		{
			All,
			LayoutTabGroup,
			Layout,
			View
		}

		/// <summary>
		/// Overwrite rebuilds an entry's layer data from the current masks. Edit changes only its
		/// mask settings.
		/// </summary>
		private enum RegisterType
		{
			Overwrite,
			Edit
		}

		private Forms.Controls.DataGridView dataGridView;

		private Forms.Controls.FlatButton buttonDown;

		private Forms.Controls.FlatButton buttonUp;

		private Button buttonCancel;

		private Button buttonOK;

		private Label labelObjectArea1;

		private Button buttonAdd;

		private Button buttonOverwrite;

		private Button buttonEdit;

		private Button buttonDelete;

		private Label labelObjectArea2;

		private DataGridViewTextBoxColumn MaskNameColumn;

		private DataGridViewTextBoxColumn MaskRagisterDateColumn;

		private Forms.Controls.FlatButton flatButtonImport;

		private ContextMenuStrip settingContextMenuStrip;

		private ToolStripMenuItem loadToolStripMenuItem;

		private ToolStripMenuItem saveToolStripMenuItem;

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Set by SetMask together with activeMask; read by the add, edit and default-name logic.
		/// </summary>
		private ActiveMaskType activeMaskType;

		private LayersSettingDialog.MaskItem activeMask;

		/// <summary>
		/// Layer list that CreateLayerStateInfo walks. It comes from SetLayer and must be set
		/// before any entry is added or overwritten.
		/// </summary>
		private List<LayersSettingDialog.LayerItem> layerItems;

		/// <summary>
		/// Working collection, created once in the constructor. The setter copies into it, so
		/// callers that hold the getter's result see later changes, until LoadFile replaces the
		/// reference.
		/// </summary>
		private LayerStateInfos stateInfos;

		private ExternalReferenceSetting externalReferenceSetting;

		private LayersSettingDialog mainDialog;

		/// <summary>
		/// Returns the live collection. It reflects grid edits only after OnFormClosing, or a Load
		/// or Save, has run UpdateInfosFromDataGrid.
		/// </summary>
		public LayerStateInfos StateInfos
		{
			get
			{
				return this.stateInfos;
			}
			set
			{
				this.stateInfos.Copy(value);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The getter hands out a clone, so callers cannot change the instance that Load and Save
		/// pass to the file routines.
		/// </summary>
		public ExternalReferenceSetting ExternalReferenceSetting
		{
			get
			{
				ExternalReferenceSetting exernalReferenceSetting = this.externalReferenceSetting.Clone();
				GC.KeepAlive(this);
				return exernalReferenceSetting;
			}
			set
			{
				this.externalReferenceSetting.Copy(value);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Used by CreateLayerStateInfo to ask whether a parent mask already hides the layer for
		/// each flag, so it must be set before adding or overwriting.
		/// </summary>
		public LayersSettingDialog MainDialog
		{
			set
			{
				this.mainDialog = value;
			}
		}

		/// <summary>
		/// Stored width and height replace the designer size, with the designer size as the
		/// fallback. If anything throws before initialized is set, the finally block disposes the
		/// half-built form.
		/// </summary>
		public LayersSettingStateRegisterListDialog()
		{
			bool initialized = false;
			try
			{
				this.InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				// InitializeComponent sets the border to None, so the form is made resizable here,
				// after it.
				this.FormBorderStyle = FormBorderStyle.Sizable;
				this.stateInfos = new LayerStateInfos();
				this.externalReferenceSetting = new ExternalReferenceSetting();
				string text = "LayersSettingStateRegisterListDialog.Width";
				this.Width = Parameters.GetInt32(text, this.Width);
				text = "LayersSettingStateRegisterListDialog.Height";
				this.Height = Parameters.GetInt32(text, this.Height);
				GC.KeepAlive(this);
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

		private void DisposeComponents()
		{
			IContainer container = this.components;
			if (container != null)
			{
				container.Dispose();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Disposes the designer container (which owns the context menu) before the base form, even
		/// if that step throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.DisposeComponents();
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

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(LayersSettingStateRegisterListDialog));
			this.buttonDown = new Forms.Controls.FlatButton();
			this.buttonUp = new Forms.Controls.FlatButton();
			this.buttonCancel = new Button();
			this.buttonOK = new Button();
			this.labelObjectArea1 = new Label();
			this.buttonAdd = new Button();
			this.buttonOverwrite = new Button();
			this.buttonEdit = new Button();
			this.buttonDelete = new Button();
			this.labelObjectArea2 = new Label();
			this.dataGridView = new Forms.Controls.DataGridView();
			this.MaskNameColumn = new DataGridViewTextBoxColumn();
			this.MaskRagisterDateColumn = new DataGridViewTextBoxColumn();
			this.flatButtonImport = new Forms.Controls.FlatButton();
			this.settingContextMenuStrip = new ContextMenuStrip(this.components);
			this.loadToolStripMenuItem = new ToolStripMenuItem();
			this.saveToolStripMenuItem = new ToolStripMenuItem();
			((System.ComponentModel.ISupportInitialize)this.dataGridView).BeginInit();
			this.settingContextMenuStrip.SuspendLayout();
			base.SuspendLayout();
			componentResourceManager.ApplyResources(this.buttonDown, "buttonDown");
			this.buttonDown.ButtonImageKey = "ArrowDown";
			this.buttonDown.FlatStyle = false;
			this.buttonDown.Name = "buttonDown";
			this.buttonDown.ShowImage = true;
			componentResourceManager.ApplyResources(this.buttonUp, "buttonUp");
			this.buttonUp.ButtonImageKey = "ArrowUp";
			this.buttonUp.FlatStyle = false;
			this.buttonUp.Name = "buttonUp";
			this.buttonUp.ShowImage = true;
			componentResourceManager.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.labelObjectArea1, "labelObjectArea1");
			this.labelObjectArea1.Name = "labelObjectArea1";
			componentResourceManager.ApplyResources(this.buttonAdd, "buttonAdd");
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.UseVisualStyleBackColor = true;
			this.buttonAdd.Click += this.ButtonAdd_Click;
			componentResourceManager.ApplyResources(this.buttonOverwrite, "buttonOverwrite");
			this.buttonOverwrite.Name = "buttonOverwrite";
			this.buttonOverwrite.UseVisualStyleBackColor = true;
			this.buttonOverwrite.Click += this.ButtonOverwrite_Click;
			componentResourceManager.ApplyResources(this.buttonEdit, "buttonEdit");
			this.buttonEdit.Name = "buttonEdit";
			this.buttonEdit.UseVisualStyleBackColor = true;
			this.buttonEdit.Click += this.ButtonEdit_Click;
			componentResourceManager.ApplyResources(this.buttonDelete, "buttonDelete");
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.UseVisualStyleBackColor = true;
			this.buttonDelete.Click += this.ButtonDelete_Click;
			componentResourceManager.ApplyResources(this.labelObjectArea2, "labelObjectArea2");
			this.labelObjectArea2.Name = "labelObjectArea2";
			componentResourceManager.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.AllowDrop = true;
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			((DataGridView)this.dataGridView).BackgroundColor = SystemColors.Window;
			this.dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			((DataGridView)this.dataGridView).Columns.AddRange(this.MaskNameColumn, this.MaskRagisterDateColumn);
			this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
			this.dataGridView.MultiSelect = false;
			this.dataGridView.Name = "dataGridView";
			((DataGridView)this.dataGridView).ReadOnly = true;
			((DataGridView)this.dataGridView).RowHeadersVisible = false;
			this.dataGridView.RowsDownButton = this.buttonDown;
			this.dataGridView.RowsUpButton = this.buttonUp;
			((DataGridView)this.dataGridView).SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			((DataGridView)this.dataGridView).CellDoubleClick += this.DataGridView_CellDoubleClick;
			this.MaskNameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			componentResourceManager.ApplyResources(this.MaskNameColumn, "MaskNameColumn");
			this.MaskNameColumn.Name = "MaskNameColumn";
			((DataGridViewColumn)this.MaskNameColumn).ReadOnly = true;
			this.MaskNameColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			componentResourceManager.ApplyResources(this.MaskRagisterDateColumn, "MaskRagisterDateColumn");
			this.MaskRagisterDateColumn.Name = "MaskRagisterDateColumn";
			((DataGridViewColumn)this.MaskRagisterDateColumn).ReadOnly = true;
			this.MaskRagisterDateColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			componentResourceManager.ApplyResources(this.flatButtonImport, "flatButtonImport");
			this.flatButtonImport.DropDownButton = true;
			this.flatButtonImport.FlatStyle = false;
			this.flatButtonImport.Name = "flatButtonImport";
			this.flatButtonImport.TextHorizontalAlignment = Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonImport.ButtonClick += this.FlatButtonImport_ButtonClick;
			componentResourceManager.ApplyResources(this.settingContextMenuStrip, "settingContextMenuStrip");
			ToolStripItem[] items = new ToolStripItem[2] { this.loadToolStripMenuItem, this.saveToolStripMenuItem };
			this.settingContextMenuStrip.Items.AddRange(items);
			this.settingContextMenuStrip.Name = "settingContextMenuStrip";
			componentResourceManager.ApplyResources(this.loadToolStripMenuItem, "loadToolStripMenuItem");
			this.loadToolStripMenuItem.Name = "loadToolStripMenuItem";
			this.loadToolStripMenuItem.Click += this.LoadToolStripMenuItem_Click;
			componentResourceManager.ApplyResources(this.saveToolStripMenuItem, "saveToolStripMenuItem");
			this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
			this.saveToolStripMenuItem.Click += this.SaveToolStripMenuItem_Click;
			componentResourceManager.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			base.CancelButton = buttonCancel;
			base.Controls.Add(this.flatButtonImport);
			base.Controls.Add(this.dataGridView);
			base.Controls.Add(this.buttonDown);
			base.Controls.Add(this.buttonUp);
			base.Controls.Add(this.buttonCancel);
			base.Controls.Add(this.labelObjectArea2);
			base.Controls.Add(this.buttonOK);
			base.Controls.Add(this.labelObjectArea1);
			base.Controls.Add(this.buttonAdd);
			base.Controls.Add(this.buttonDelete);
			base.Controls.Add(this.buttonEdit);
			base.Controls.Add(this.buttonOverwrite);
			base.FormBorderStyle = FormBorderStyle.None;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "LayersSettingStateRegisterListDialog";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)this.dataGridView).EndInit();
			this.settingContextMenuStrip.ResumeLayout(false);
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		/// <summary>
		/// Grid rows are built only when the form is shown, so a StateInfos value assigned after
		/// construction but before showing is what appears.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			this.UpdateDataGridFromInfos();
		}

		/// <summary>
		/// Copies the grid back into stateInfos on every close, OK or Cancel, and saves the current
		/// window size.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			this.UpdateInfosFromDataGrid();
			string text = "LayersSettingStateRegisterListDialog.Width";
			Parameters.set_Int32(text, this.Width);
			text = "LayersSettingStateRegisterListDialog.Height";
			Parameters.set_Int32(text, this.Height);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Sets the two header labels from the mask's group, layout and view names. For All, the
		/// first label is cleared and the second shows a fixed text.
		/// </summary>
		public void SetMask(ActiveMaskType maskType, LayersSettingDialog.MaskItem activeMask)
		{
			this.activeMask = activeMask;
			this.activeMaskType = maskType;
			switch (maskType)
			{
			case ActiveMaskType.LayoutTabGroup:
				this.labelObjectArea1.Text = "";
				this.labelObjectArea2.Text = "レイアウトグループ名 ： " + activeMask.LayoutGroupName;
				break;
			case ActiveMaskType.Layout:
				this.labelObjectArea1.Text = $"「{activeMask.LayoutGroupName}」";
				this.labelObjectArea2.Text = "レイアウト名 ： " + activeMask.LayoutName;
				break;
			case ActiveMaskType.View:
				this.labelObjectArea1.Text = $"「{activeMask.LayoutGroupName}」-「{activeMask.LayoutName}」";
				this.labelObjectArea2.Text = "ビュー名 ： " + activeMask.Name;
				break;
			case ActiveMaskType.All:
				this.labelObjectArea1.Text = "";
				this.labelObjectArea2.Text = "全体";
				break;
			}
			GC.KeepAlive(this);
		}

		public void SetLayer(List<LayersSettingDialog.LayerItem> layerItems)
		{
			this.layerItems = layerItems;
		}

		/// <summary>
		/// Snapshots the active mask for every eligible layer. External layers (ExternalID not 0)
		/// are kept only when the mask includes externals and the layer is not flagged
		/// IsExternalWithoutEntity. Local layers that have a filename are kept only when the mask
		/// includes files. Each distinct filename goes into FileList once, and the layer stores its
		/// index there. For example, layers from a, a, b get FileNumber 0, 0, 1.
		/// </summary>
		private LayerStateInfo CreateLayerStateInfo(LayerStateMask stateMask)
		{
			LayerStateInfo layerStateInfo = new LayerStateInfo();
			layerStateInfo.StateMask.Copy(stateMask);
			foreach (LayersSettingDialog.LayerItem layerItem in this.layerItems)
			{
				if (layerItem.ExternalID != 0)
				{
					if (!stateMask.ContainExternal || layerItem.IsExternalWithoutEntity)
					{
						continue;
					}
				}
				else if (!stateMask.ContainFile && !string.IsNullOrEmpty(layerItem.Filename))
				{
					continue;
				}
				// The mask is chosen per external ID, so layers of one reference share one mask.
				Mask mask = this.activeMask.GetMask(layerItem.ExternalID);
				LayerState layerState = new LayerState();
				layerState.Name = layerItem.Name;
				if (!string.IsNullOrEmpty(layerItem.Filename))
				{
					if (!layerStateInfo.FileList.Contains(layerItem.Filename))
					{
						layerStateInfo.FileList.Add(layerItem.Filename);
					}
					layerState.FileNumber = layerStateInfo.FileList.IndexOf(layerItem.Filename);
				}
				layerState.ExternalID = (int)layerItem.ExternalID;
				// For each of the four flags, a parent mask that already applies forces the flag
				// off; otherwise the flag is read from this mask by layer ID.
				if (mainDialog.IsParentDisplayMaskSetting(activeMask, layerItem))
				{
					layerState.Display = false;
				}
				else
				{
					layerState.Display = mask.get_Display(layerItem.ID);
				}
				if (this.mainDialog.IsParentSearchMaskSetting(activeMask, layerItem))
				{
					layerState.Search = false;
				}
				else
				{
					layerState.Search = mask.get_Search(layerItem.ID);
				}
				if (this.mainDialog.IsParentPrintMaskSetting(activeMask, layerItem))
				{
					layerState.Print = false;
				}
				else
				{
					layerState.Print = mask.get_Print(layerItem.ID);
				}
				if (this.mainDialog.IsParentPaintMaskSetting(activeMask, layerItem))
				{
					layerState.Paint = false;
				}
				else
				{
					layerState.Paint = mask.get_Paint(layerItem.ID);
				}
				// With no PrintDesignItem, a default PrintDesign is used, so the pen values keep
				// whatever its constructor gives.
				PrintDesign printDesign = new PrintDesign();
				LayersSettingDialog.PrintDesignItem printDesignItem = this.activeMask.PrintDesignItem;
				if (printDesignItem != null)
				{
					printDesignItem.GetPrintDesign(layerItem, printDesign);
				}
				layerState.PenColor = printDesign.PenColor;
				layerState.OverrideOfColor = printDesign.OverrideOfColor;
				layerState.PenWidth = printDesign.PenWidth;
				layerState.OverrideOfWidth = printDesign.OverrideOfWidth;
				layerState.PenPattern = printDesign.PenPattern;
				layerState.OverrideOfPattern = printDesign.OverrideOfPattern;
				layerState.SinglePenWidth = printDesign.SinglePenWidth;
				layerState.SinglePenPattern = printDesign.SinglePenPattern;
				// A view fills each pen value that is 0 or below from its parent's print design.
				// The color override is always taken with the color. Width and pattern overrides
				// are taken only when not already set on this layer.
				if (this.activeMaskType == ActiveMaskType.View)
				{
					PrintDesign printDesign2 = new PrintDesign();
					LayersSettingDialog.MaskItem parent = this.activeMask.Parent;
					if (parent != null)
					{
						LayersSettingDialog.PrintDesignItem printDesignItem2 = parent.PrintDesignItem;
						if (printDesignItem2 != null)
						{
							printDesignItem2.GetPrintDesign(layerItem, printDesign2);
						}
					}
					if (layerState.PenColor <= 0)
					{
						layerState.PenColor = printDesign2.PenColor;
						layerState.OverrideOfColor = printDesign2.OverrideOfColor;
					}
					if (layerState.PenWidth <= 0)
					{
						layerState.PenWidth = printDesign2.PenWidth;
						if (!layerState.OverrideOfWidth)
						{
							layerState.OverrideOfWidth = printDesign2.OverrideOfWidth;
						}
					}
					if (layerState.PenPattern <= 0)
					{
						layerState.PenPattern = printDesign2.PenPattern;
						if (!layerState.OverrideOfPattern)
						{
							layerState.OverrideOfPattern = printDesign2.OverrideOfPattern;
						}
					}
					if (layerState.SinglePenWidth <= 0)
					{
						layerState.SinglePenWidth = printDesign2.SinglePenWidth;
						if (!layerState.OverrideOfWidth)
						{
							layerState.OverrideOfWidth = printDesign2.OverrideOfWidth;
						}
					}
					if (layerState.SinglePenPattern <= 0)
					{
						layerState.SinglePenPattern = printDesign2.SinglePenPattern;
						if (!layerState.OverrideOfPattern)
						{
							layerState.OverrideOfPattern = printDesign2.OverrideOfPattern;
						}
					}
				}
				layerStateInfo.Add(layerState);
			}
			GC.KeepAlive(this);
			return layerStateInfo;
		}

		/// <summary>
		/// Returns the distinct names in column 0, in row order. The register dialog uses this list
		/// to check new names.
		/// </summary>
		private StringCollection GetUsedNameList()
		{
			StringCollection stringCollection = new StringCollection();
			int rowIndex = 0;
			if (0 < this.dataGridView.Rows.Count)
			{
				do
				{
					string text = this.dataGridView.Rows[rowIndex].Cells[0].Value as string;
					if (!stringCollection.Contains(text))
					{
						stringCollection.Add(text);
					}
					rowIndex++;
				}
				while (rowIndex < this.dataGridView.Rows.Count);
			}
			GC.KeepAlive(this);
			return stringCollection;
		}

		/// <summary>
		/// Overwrite, Edit and Delete need a selected row, so they are disabled when the grid is
		/// empty.
		/// </summary>
		private void ChangeEnabledButtonByDataGridViewCount()
		{
			bool isEmpty = ((DataGridView)this.dataGridView).Rows.Count <= 0;
			this.buttonOverwrite.Enabled = !isEmpty;
			this.buttonEdit.Enabled = !isEmpty;
			this.buttonDelete.Enabled = !isEmpty;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The Tag holds the whole LayerStateInfo; UpdateInfosFromDataGrid reads it back from
		/// there. The two cells only display the name and register date.
		/// </summary>
		private DataGridViewRow CreateDataGridViewRow(LayerStateInfo info)
		{
			DataGridViewRow dataGridViewRow = new DataGridViewRow();
			dataGridViewRow.Tag = info;
			DataGridViewTextBoxCell dataGridViewTextBoxCell = new DataGridViewTextBoxCell();
			dataGridViewTextBoxCell.Value = info.StateMask.Name;
			dataGridViewRow.Cells.Add(dataGridViewTextBoxCell);
			dataGridViewTextBoxCell = new DataGridViewTextBoxCell();
			dataGridViewTextBoxCell.Value = info.StateMask.RegisterDate;
			dataGridViewRow.Cells.Add(dataGridViewTextBoxCell);
			GC.KeepAlive(this);
			return dataGridViewRow;
		}

		/// <summary>
		/// Design settings are disabled for All and LayoutTabGroup scopes. On OK, a new entry is
		/// built from the current layers, added as the last row and selected.
		/// </summary>
		private void AddLayerStateInfo()
		{
			LayersSettingStateRegisterDialog stateRegisterDialog = new LayersSettingStateRegisterDialog();
			stateRegisterDialog.IsNew = true;
			ActiveMaskType maskType = activeMaskType;
			stateRegisterDialog.UnEnabledDesignSetting = ((maskType == ActiveMaskType.All || maskType == ActiveMaskType.LayoutTabGroup) ? true : false);
			stateRegisterDialog.UsedNameList = GetUsedNameList();
			stateRegisterDialog.SetDefaultName(this.CreateDefaultStateName());
			if (ModalDialog.Show(stateRegisterDialog, this) == DialogResult.OK)
			{
				((DataGridView)this.dataGridView).Rows.Add(this.CreateDataGridViewRow(this.CreateLayerStateInfo(stateRegisterDialog.GetStateMask())));
				int index = ((DataGridView)this.dataGridView).Rows.Count - 1;
				this.dataGridView.CurrentCell = ((DataGridView)this.dataGridView).Rows[index].Cells[0];
				this.ChangeEnabledButtonByDataGridViewCount();
			}
		}

		/// <summary>
		/// Returns quietly when nothing is selected. The row's own name is removed from the
		/// used-name list so that the name can be kept unchanged.
		/// </summary>
		private void EditStateInfo(int rowindex, RegisterType type)
		{
			if (((DataGridView)this.dataGridView).SelectedCells.Count == 0)
			{
				return;
			}
			DataGridViewRow dataGridViewRow = ((DataGridView)this.dataGridView).Rows[rowindex];
			LayerStateInfo item = dataGridViewRow.Tag as LayerStateInfo;
			LayersSettingStateRegisterDialog layersSettingStateRegisterDialog = new LayersSettingStateRegisterDialog();
			ActiveMaskType maskType = activeMaskType;
			layersSettingStateRegisterDialog.UnEnabledDesignSetting = (maskType == ActiveMaskType.All || maskType == ActiveMaskType.LayoutTabGroup);
			StringCollection usedNameList = this.GetUsedNameList();
			usedNameList.Remove(item.StateMask.Name);
			layersSettingStateRegisterDialog.UsedNameList = usedNameList;
			// Overwrite starts as a new registration and reuses only the name. Edit loads the full
			// existing mask and always enables design settings.
			if (type == RegisterType.Overwrite)
			{
				layersSettingStateRegisterDialog.IsNew = true;
				layersSettingStateRegisterDialog.SetName(item.StateMask);
				ActiveMaskType maskType2 = activeMaskType;
				layersSettingStateRegisterDialog.UnEnabledDesignSetting = (maskType2 == ActiveMaskType.All || maskType2 == ActiveMaskType.LayoutTabGroup);
			}
			else
			{
				layersSettingStateRegisterDialog.IsNew = false;
				layersSettingStateRegisterDialog.SetStateMask(item.StateMask);
				layersSettingStateRegisterDialog.UnEnabledDesignSetting = false;
			}
			if (ModalDialog.Show(layersSettingStateRegisterDialog, this) == DialogResult.OK)
			{
				LayerStateMask stateMask = layersSettingStateRegisterDialog.GetStateMask();
				dataGridViewRow.Cells[0].Value = stateMask.Name;
				dataGridViewRow.Cells[1].Value = stateMask.RegisterDate;
				// Overwrite discards the old layer data and rebuilds it from the current masks.
				// Edit keeps the stored layers, but drops external or file layers when that option
				// was just turned off, then adopts the new mask.
				switch (type)
				{
				case RegisterType.Overwrite:
					item = this.CreateLayerStateInfo(stateMask);
					break;
				case RegisterType.Edit:
				{
					LayerStateMask stateMask2 = item.StateMask;
					bool removeExternal = stateMask2.ContainExternal && !stateMask.ContainExternal;
					bool removeFile = stateMask2.ContainFile && !stateMask.ContainFile;
					item.RemoveParticularLayer(removeExternal, removeFile);
					item.StateMask.Copy(stateMask);
					break;
				}
				}
				dataGridViewRow.Tag = item;
				this.dataGridView.CurrentCell = dataGridViewRow.Cells[0];
				this.ChangeEnabledButtonByDataGridViewCount();
			}
		}

		/// <summary>
		/// Works on the first selected cell's row. After removal, the same index is selected if a
		/// row still exists there; otherwise the new last row is selected, if any remain.
		/// </summary>
		private void DeleteStateInfo(int rowindex)
		{
			if (((DataGridView)this.dataGridView).SelectedCells.Count != 0)
			{
				int rowIndex = ((DataGridView)this.dataGridView).SelectedCells[0].RowIndex;
				string caption = "レイヤー状態の削除";
				if (Application.MessageBox.ShowInformationYesNo("レイヤーの状態を削除しますか？", caption) == DialogResult.Yes)
				{
					((DataGridView)this.dataGridView).Rows.RemoveAt(rowIndex);
					if (((DataGridView)this.dataGridView).Rows.Count > rowIndex)
					{
						this.dataGridView.CurrentCell = ((DataGridView)this.dataGridView).Rows[rowIndex].Cells[0];
					}
					else if (((DataGridView)this.dataGridView).Rows.Count > 0)
					{
						int index = ((DataGridView)this.dataGridView).Rows.Count - 1;
						this.dataGridView.CurrentCell = ((DataGridView)this.dataGridView).Rows[index].Cells[0];
					}
					this.ChangeEnabledButtonByDataGridViewCount();
				}
			}
		}

		/// <summary>
		/// For a view, any trailing bracket part of the view name is cut, along with the one
		/// character before it. For example, layout "L1" with view "Plan [2]" finds the bracket at
		/// 5, keeps "Plan" and returns "L1 [Plan]".
		/// </summary>
		private string CreateDefaultStateName()
		{
			string text = "";
			switch (this.activeMaskType)
			{
			case ActiveMaskType.All:
				text = "全体";
				break;
			case ActiveMaskType.LayoutTabGroup:
				text = this.activeMask.LayoutGroupName;
				break;
			case ActiveMaskType.Layout:
				text = this.activeMask.LayoutName;
				break;
			case ActiveMaskType.View:
			{
				string viewName = this.activeMask.Name;
				int bracketIndex = viewName.LastIndexOf("[");
				if (bracketIndex != -1 && bracketIndex > 0)
				{
					viewName = viewName.Substring(0, bracketIndex - 1);
				}
				string arg = "]";
				text = this.activeMask.LayoutName + " [" + viewName + arg;
				break;
			}
			}
			GC.KeepAlive(this);
			return text;
		}

		/// <summary>
		/// Rebuilds every row from stateInfos, so any grid changes not yet written back are lost.
		/// </summary>
		private void UpdateDataGridFromInfos()
		{
			((DataGridView)this.dataGridView).Rows.Clear();
			foreach (LayerStateInfo current in this.stateInfos)
			{
				((DataGridView)this.dataGridView).Rows.Add(this.CreateDataGridViewRow(current));
			}
			this.ChangeEnabledButtonByDataGridViewCount();
		}

		/// <summary>
		/// Row order becomes collection order, so reordering rows by drag or the up and down
		/// buttons is saved.
		/// </summary>
		private void UpdateInfosFromDataGrid()
		{
			this.stateInfos.Clear();
			foreach (DataGridViewRow row in ((DataGridView)this.dataGridView).Rows)
			{
				this.stateInfos.Add(row.Tag as LayerStateInfo);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Syncs the grid first so the merge starts from what the user sees. All loaded entries
		/// start checked in the selection dialog. Changes are built on a clone, so cancelling or an
		/// error leaves stateInfos as it was.
		/// </summary>
		private void LoadFile()
		{
			this.UpdateInfosFromDataGrid();
			try
			{
				OpenFileDialog openFileDialog = new OpenFileDialog();
				openFileDialog.InitialDirectory = Parameters.GetDirectory("LayersSettingStateRegisterListDialog.SaveFolder");
				openFileDialog.RestoreDirectory = true;
				openFileDialog.Title = "レイヤー状態の読み込み";
				openFileDialog.Filter = "レイヤー状態ファイル (*.RebroLayerState)|*.RebroLayerState";
				if (openFileDialog.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				Parameters.set_String("LayersSettingStateRegisterListDialog.SaveFolder", Path.GetDirectoryName(openFileDialog.FileName));
				LayerStateInfos layerStateInfos = new LayerStateInfos();
				ExternalReferenceSetting exernalReferenceSetting = this.externalReferenceSetting;
				layerStateInfos.Load(openFileDialog.FileName, exernalReferenceSetting);
				string[] array = new string[layerStateInfos.Count];
				bool[] checkedStates = new bool[layerStateInfos.Count];
				for (int i = 0; i < layerStateInfos.Count; i++)
				{
					array[i] = layerStateInfos[i].Name;
					checkedStates[i] = true;
				}
				ListSelectDialog listSelectDialog = new ListSelectDialog(false);
				listSelectDialog.Text = "レイヤー状態の読み込み";
				listSelectDialog.SetItem(array, checkedStates);
				if (ModalDialog.Show(listSelectDialog) != DialogResult.OK)
				{
					return;
				}
				int[] selectIndexs = listSelectDialog.GetSelectIndexs();
				if (selectIndexs.Length == 0)
				{
					return;
				}
				LayerStateInfos layerStateInfos2 = this.stateInfos.Clone();
				bool overlapAsked = false;
				bool overwriteSelected = false;
				bool renameSelected = false;
				// Existing indices are looked up in the original collection. New entries are only
				// appended to the clone, so those indices still point to the same entries there.
				for (int j = 0; j < selectIndexs.Length; j++)
				{
					int selectIndex = selectIndexs[j];
					LayerStateInfo layerStateInfo = layerStateInfos[selectIndex];
					int existingIndex = stateInfos.IndexOf(layerStateInfo.Name);
					if (existingIndex >= 0)
					{
						// The overwrite or rename choice is asked once and applied to every later
						// name clash. If neither mode is chosen, a clashing entry is skipped.
						if (!overlapAsked)
						{
							overlapAsked = true;
							OverlapHandlingDialog overlapHandlingDialog = new OverlapHandlingDialog();
							overlapHandlingDialog.Text = "レイヤー状態の読み込み";
							overlapHandlingDialog.Message = "同名の設定が存在します。\n読み込み方法を選択してください。";
							if (ModalDialog.Show(overlapHandlingDialog) != DialogResult.OK)
							{
								return;
							}
							overwriteSelected = overlapHandlingDialog.OverwriteModeSelected;
							renameSelected = overlapHandlingDialog.RenameModeSelected;
						}
						if (overwriteSelected)
						{
							layerStateInfos2[existingIndex] = layerStateInfo.Clone();
						}
						else if (renameSelected)
						{
							// The unique name is built against the names in the loaded file.
							List<string> list = new List<string>();
							for (int k = 0; k < layerStateInfos.Count; k++)
							{
								list.Add(layerStateInfos[k].Name);
							}
							LayerStateInfo layerStateInfo2 = layerStateInfo.Clone();
							layerStateInfo2.StateMask.Name = StringConvert.GetUniqueName(layerStateInfo.Name, list);
							layerStateInfos2.Add(layerStateInfo2);
						}
					}
					else
					{
						layerStateInfos2.Add(layerStateInfo.Clone());
					}
				}
				stateInfos = layerStateInfos2;
			}
			catch (Exception ex)
			{
				Application.MessageBox.ShowError("ファイルの読み込みに失敗しました。\n" + ex.Message, "レイヤー状態の読み込み");
				return;
			}
			this.UpdateDataGridFromInfos();
		}

		/// <summary>
		/// Syncs the grid, lets the user pick entries (all checked at first), and saves clones of
		/// only those entries to the chosen file.
		/// </summary>
		private void SaveFile()
		{
			this.UpdateInfosFromDataGrid();
			try
			{
				string[] array = new string[stateInfos.Count];
				bool[] checkedStates = new bool[stateInfos.Count];
				for (int i = 0; i < stateInfos.Count; i++)
				{
					array[i] = stateInfos[i].Name;
					checkedStates[i] = true;
				}
				ListSelectDialog listSelectDialog = new ListSelectDialog(false);
				listSelectDialog.Text = "レイヤー状態の保存";
				listSelectDialog.SetItem(array, checkedStates);
				if (ModalDialog.Show(listSelectDialog) != DialogResult.OK)
				{
					return;
				}
				int[] selectIndexs = listSelectDialog.GetSelectIndexs();
				if (selectIndexs.Length == 0)
				{
					return;
				}
				LayerStateInfos layerStateInfos = new LayerStateInfos();
				for (int j = 0; j < selectIndexs.Length; j++)
				{
					int index = selectIndexs[j];
					layerStateInfos.Add(this.stateInfos[index].Clone());
				}
				SaveFileDialog saveFileDialog = new SaveFileDialog();
				saveFileDialog.InitialDirectory = Parameters.GetDirectory("LayersSettingStateRegisterListDialog.SaveFolder");
				saveFileDialog.RestoreDirectory = true;
				saveFileDialog.DefaultExt = "RebroLayerState";
				saveFileDialog.Title = "レイヤー状態の保存";
				saveFileDialog.Filter = "レイヤー状態ファイル (*.RebroLayerState)|*.RebroLayerState";
				DateTime today = DateTime.Today;
				// The default file name is the fixed prefix plus today's date as yyMMdd, made
				// unique within the start folder.
				saveFileDialog.FileName = StringConvert.GetUniqueFileName(saveFileDialog.InitialDirectory, string.Format("レイヤー状態{0:yyMMdd}", today), saveFileDialog.DefaultExt);
				if (saveFileDialog.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				Parameters.set_String("LayersSettingStateRegisterListDialog.SaveFolder", Path.GetDirectoryName(saveFileDialog.FileName));
				ExternalReferenceSetting exernalReferenceSetting = this.externalReferenceSetting;
				layerStateInfos.Save(saveFileDialog.FileName, exernalReferenceSetting);
			}
			catch (Exception ex)
			{
				Application.MessageBox.ShowError("ファイルの保存に失敗しました。\n" + ex.Message, "レイヤー状態の保存");
			}
			GC.KeepAlive(this);
		}

		private void ButtonAdd_Click(object sender, EventArgs e)
		{
			this.AddLayerStateInfo();
		}

		/// <summary>
		/// Reads the first selected cell before EditStateInfo checks the selection, so it relies on
		/// the button being disabled when the grid is empty.
		/// </summary>
		private void ButtonOverwrite_Click(object sender, EventArgs e)
		{
			this.EditStateInfo(((DataGridView)this.dataGridView).SelectedCells[0].RowIndex, RegisterType.Overwrite);
			GC.KeepAlive(this);
		}

		private void ButtonEdit_Click(object sender, EventArgs e)
		{
			this.EditStateInfo(((DataGridView)this.dataGridView).SelectedCells[0].RowIndex, RegisterType.Edit);
			GC.KeepAlive(this);
		}

		private void ButtonDelete_Click(object sender, EventArgs e)
		{
			this.DeleteStateInfo(((DataGridView)this.dataGridView).SelectedCells[0].RowIndex);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Header clicks give a row index of -1 and are ignored. A valid row opens it in Edit mode.
		/// </summary>
		private void DataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex >= 0 && e.RowIndex < ((DataGridView)this.dataGridView).Rows.Count)
			{
				this.EditStateInfo(e.RowIndex, RegisterType.Edit);
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Opens the load and save menu just below the import button.
		/// </summary>
		private void FlatButtonImport_ButtonClick(object sender, EventArgs e)
		{
			this.settingContextMenuStrip.Show(this.flatButtonImport, 0, this.flatButtonImport.Height);
			GC.KeepAlive(this);
		}

		private void LoadToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.LoadFile();
		}

		private void SaveToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.SaveFile();
		}
	}
}
