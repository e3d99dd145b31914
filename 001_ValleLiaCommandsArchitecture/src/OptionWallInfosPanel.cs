/*
 * Option panel that lists wall materials in a grid and lets the user add, edit, delete and reorder
 * them. ImportSettings loads a WallInfos from the local settings and copies each entry into a grid
 * row, keeping a clone in the row's Tag; from then on the rows, not the wallInfos field, hold the
 * working data. The add and edit buttons open OptionWallInfosEditDialog with the names now in the
 * grid and write the result back into the row. ExportSettings and GetWallInfos first rebuild
 * wallInfos from the row Tags in grid order, so moves and deletions made in the grid are picked up
 * there.
 */
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Commands.Architecture {
	public class OptionWallInfosPanel : UserControl, ILocalSettingWallInfos {
		private ValleLia.Forms.Controls.DataGridView dataGridView;
		private System.Windows.Forms.Button editButton;
		private FlatButton upButton;
		private System.Windows.Forms.Button addButton;
		private FlatButton downButton;
		private System.Windows.Forms.Button delButton;
		private System.Windows.Forms.DataGridViewTextBoxColumn wallMaterialNameColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn fireProtectStructureColumn;
		private System.ComponentModel.Container components;
		/// <summary>
		/// Holds the settings copy; it is only brought in line with the grid by UpdateInfos.
		/// </summary>
		private WallInfos wallInfos;

		//
		// クラスのインスタンスを初期化します。
		//
		public OptionWallInfosPanel() {
			bool initialized = false;
			try {
				this.InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				this.Text = "Wall material";
				this.wallInfos = new WallInfos();
				initialized = true;
			} finally {
				if (!initialized) {
					base.Dispose(true);
				}
			}
		}

		//
		// 使用されているリソースに後処理を実行します。
		//
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
		protected override void Dispose(bool disposing) {
			if (disposing) {
				try {
					this.DisposeComponents();
				} finally {
					base.Dispose(true);
				}
			} else {
				base.Dispose(false);
			}
		}

		#region Windows フォーム デザイナで生成されたコード

		private void DisposeComponents() {
			var container = this.components;
			if (container != null) {
				container.Dispose();
			}
			GC.KeepAlive(this);
		}

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionWallInfosPanel));
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.wallMaterialNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.fireProtectStructureColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.upButton = new FlatButton();
			this.downButton = new FlatButton();
			this.editButton = new System.Windows.Forms.Button();
			this.addButton = new System.Windows.Forms.Button();
			this.delButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridView
			// 
			this.dataGridView.AllowDrop = true;
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.wallMaterialNameColumn,
            this.fireProtectStructureColumn});
			this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
			this.dataGridView.MultiSelect = false;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.RowsDownButton = this.downButton;
			this.dataGridView.RowsUpButton = this.upButton;
			this.dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellDoubleClick);
			this.dataGridView.SelectionChanged += new System.EventHandler(this.DataGridView_SelectionChanged);
			// 
			// wallMaterialNameColumn
			// 
			this.wallMaterialNameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.wallMaterialNameColumn.FillWeight = 50.76142F;
			resources.ApplyResources(this.wallMaterialNameColumn, "wallMaterialNameColumn");
			this.wallMaterialNameColumn.Name = "wallMaterialNameColumn";
			this.wallMaterialNameColumn.ReadOnly = true;
			this.wallMaterialNameColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.wallMaterialNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// fireProtectStructureColumn
			// 
			this.fireProtectStructureColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.fireProtectStructureColumn, "fireProtectStructureColumn");
			this.fireProtectStructureColumn.Name = "fireProtectStructureColumn";
			this.fireProtectStructureColumn.ReadOnly = true;
			this.fireProtectStructureColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// upButton
			// 
			resources.ApplyResources(this.upButton, "upButton");
			this.upButton.ButtonImageKey = "ArrowUp";
			this.upButton.FlatStyle = false;
			this.upButton.Name = "upButton";
			this.upButton.ShowImage = true;
			this.upButton.ShowText = false;
			// 
			// downButton
			// 
			resources.ApplyResources(this.downButton, "downButton");
			this.downButton.ButtonImageKey = "ArrowDown";
			this.downButton.FlatStyle = false;
			this.downButton.Name = "downButton";
			this.downButton.ShowImage = true;
			this.downButton.ShowText = false;
			// 
			// editButton
			// 
			resources.ApplyResources(this.editButton, "editButton");
			this.editButton.Name = "editButton";
			this.editButton.UseVisualStyleBackColor = true;
			this.editButton.Click += new System.EventHandler(this.EditButton_Click);
			// 
			// addButton
			// 
			resources.ApplyResources(this.addButton, "addButton");
			this.addButton.Name = "addButton";
			this.addButton.UseVisualStyleBackColor = true;
			this.addButton.Click += new System.EventHandler(this.AddButton_Click);
			// 
			// delButton
			// 
			resources.ApplyResources(this.delButton, "delButton");
			this.delButton.Name = "delButton";
			this.delButton.UseVisualStyleBackColor = true;
			this.delButton.Click += new System.EventHandler(this.DelButton_Click);
			// 
			// OptionWallInfosPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.dataGridView);
			this.Controls.Add(this.editButton);
			this.Controls.Add(this.upButton);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.downButton);
			this.Controls.Add(this.delButton);
			this.Name = "OptionWallInfosPanel";
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion Windows フォーム デザイナで生成されたコード.

		#region ILocalSettingWallInfos

		/// <summary>
		/// Starts from a fresh WallInfos so entries from an earlier import are dropped before
		/// loading.
		/// </summary>
		public virtual void ImportSettings(LocalSettingsData data) {
			this.wallInfos = new WallInfos();
			this.wallInfos.Load(data.LocalSettings);
			this.SetGridView();
			this.UpdateButtonState();
		}

		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status) {
			this.UpdateInfos();
			this.wallInfos.Save(data.LocalSettings);
			GC.KeepAlive(this);
		}

		public virtual void UpdatePanel(ILocalSettingsDialog dialog) {
		}

		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args) {
		}

		#endregion ILocalSettingWallInfos

		/// <summary>
		/// Returns a clone, so callers can change the result without touching the panel's own list
		/// or rows.
		/// </summary>
		public virtual WallInfos GetWallInfos() {
			this.UpdateInfos();
			var result = this.wallInfos.Clone();
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Edit and delete need a selected row; with no selection both buttons are disabled.
		/// </summary>
		private void UpdateButtonState() {
			if ((this.dataGridView.SelectedRows.Count <= 0) || (this.dataGridView.SelectedRows[0].Index < 0)) {
				this.editButton.Enabled = false;
				this.delButton.Enabled = false;
			} else {
				this.editButton.Enabled = true;
				this.delButton.Enabled = true;
			}
			GC.KeepAlive(this);
		}

		private void SetGridView() {
			this.dataGridView.Rows.Clear();
			int infoIndex = 0;
			if (0 < this.wallInfos.Infos.Count) {
				do {
					this.InsertItem(infoIndex, this.wallInfos.Infos[infoIndex].Clone());
					infoIndex++;
				} while (infoIndex < this.wallInfos.Infos.Count);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Places a new row just below the selection, or at the end when nothing is selected; with
		/// row 2 selected it returns 3, with no selection and 4 rows it returns 4.
		/// </summary>
		private int GetItemInsertIndex() {
			if (this.dataGridView.SelectedRows.Count > 0) {
				int result = this.dataGridView.SelectedRows[0].Index + 1;
				GC.KeepAlive(this);
				return result;
			}
			var result2 = this.dataGridView.Rows.Count;
			GC.KeepAlive(this);
			return result2;
		}

		private int AddItem(WallInfo info) {
			int itemInsertIndex = this.GetItemInsertIndex();
			this.InsertItem(itemInsertIndex, info);
			return itemInsertIndex;
		}

		private void InsertItem(int rowIndex, WallInfo info) {
			this.dataGridView.Rows.Insert(rowIndex, new object[]
			{
				info.WallMaterialName,
				info.GetFireProofStructureText()
			});
			// The Tag carries the WallInfo behind the row; UpdateInfos and the edit handler read
			// it back from here.
			this.dataGridView.Rows[rowIndex].Tag = info;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Gathers the first-column text of every row, which the edit dialog uses to refuse
		/// duplicate names.
		/// </summary>
		private System.Collections.Specialized.StringCollection GetUsedWallMaterialNames() {
			int rowIndex;
			System.Collections.Specialized.StringCollection stringCollection = new System.Collections.Specialized.StringCollection();
			if (this.dataGridView.Rows.Count == 0) {
				GC.KeepAlive(this);
				return stringCollection;
			}
			rowIndex = 0;
			if (0 < this.dataGridView.Rows.Count) {
				do {
					string str = this.dataGridView.Rows[rowIndex].Cells[0].Value.ToString();
					stringCollection.Add(str);
					rowIndex++;
				} while (rowIndex < this.dataGridView.Rows.Count);
			}
			GC.KeepAlive(this);
			return stringCollection;
		}

		private void UpdateInfos() {
			this.wallInfos.Infos.Clear();
			int rowIndex = 0;
			if (0 < this.dataGridView.Rows.Count) {
				do {
					WallInfo item = (WallInfo)this.dataGridView.Rows[rowIndex].Tag;
					this.wallInfos.Infos.Add(item.Clone());
					rowIndex++;
				} while (rowIndex < this.dataGridView.Rows.Count);
			}
			GC.KeepAlive(this);
		}

		private void AddButton_Click(object sender, System.EventArgs e) {
			OptionWallInfosEditDialog optionWallInfosEditDialog = new OptionWallInfosEditDialog(this.GetUsedWallMaterialNames(), false);
			if (ModalDialog.Show(optionWallInfosEditDialog) == DialogResult.OK) {
				WallInfo wallInfo = new WallInfo();
				wallInfo.WallMaterialName = optionWallInfosEditDialog.WallMaterialName;
				// The dialog returns the fire-proof type as display text; it is converted back to
				// the index stored on WallInfo.
				wallInfo.FireProofType = wallInfo.GetFireProofStructureIndex(optionWallInfosEditDialog.FireProofType);
				var rowIndex = this.AddItem(wallInfo);
				// Selects the new row so it can be edited or moved right away.
				this.dataGridView.Rows[rowIndex].Selected = true;
			}
			GC.KeepAlive(this);
		}

		private void EditButton_Click(object sender, System.EventArgs e) {
			int rowIndex = -1;
			if (this.dataGridView.SelectedRows.Count > 0) {
				rowIndex = this.dataGridView.SelectedRows[0].Index;
			}
			if (rowIndex < 0) {
				GC.KeepAlive(this);
				return;
			}
			OptionWallInfosEditDialog optionWallInfosEditDialog = new OptionWallInfosEditDialog(this.GetUsedWallMaterialNames(), true);
			WallInfo wallInfo = (WallInfo)this.dataGridView.Rows[rowIndex].Tag;
			optionWallInfosEditDialog.WallMaterialName = wallInfo.WallMaterialName;
			optionWallInfosEditDialog.FireProofType = wallInfo.GetFireProofStructureText(wallInfo.FireProofType);
			// Passing the current name lets the dialog accept it unchanged even though it appears
			// in the used-name list.
			optionWallInfosEditDialog.BfEditWallMaterialName = wallInfo.WallMaterialName;
			if (ModalDialog.Show(optionWallInfosEditDialog) == DialogResult.OK) {
				// Both the visible cells and the tagged WallInfo are updated, since the grid shows
				// the text while UpdateInfos reads only the Tag.
				this.dataGridView.Rows[rowIndex].Cells[0].Value = optionWallInfosEditDialog.WallMaterialName;
				this.dataGridView.Rows[rowIndex].Cells[1].Value = optionWallInfosEditDialog.FireProofType;
				wallInfo.WallMaterialName = optionWallInfosEditDialog.WallMaterialName;
				wallInfo.FireProofType = wallInfo.GetFireProofStructureIndex(optionWallInfosEditDialog.FireProofType);
				this.dataGridView.Rows[rowIndex].Tag = wallInfo;
				this.dataGridView.Rows[rowIndex].Selected = true;
			}
			GC.KeepAlive(this);
		}

		private void DelButton_Click(object sender, System.EventArgs e) {
			int rowIndex = -1;
			if (this.dataGridView.SelectedRows.Count > 0) {
				rowIndex = this.dataGridView.SelectedRows[0].Index;
			}
			if (rowIndex < 0) {
				GC.KeepAlive(this);
				return;
			}
			// Removing the row also drops its Tag, so the entry disappears from wallInfos at the
			// next UpdateInfos.
			this.dataGridView.Rows.RemoveAt(rowIndex);
			GC.KeepAlive(this);
		}

		private void DataGridView_SelectionChanged(object sender, System.EventArgs e) {
			this.UpdateButtonState();
		}

		private void DataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e) {
			// A double-click on the column header reports row index -1 and is ignored; otherwise
			// it acts like the edit button on the selected row.
			if (e.RowIndex < 0) {
				GC.KeepAlive(this);
				return;
			}
			this.EditButton_Click(sender, e);
		}
	}
}
