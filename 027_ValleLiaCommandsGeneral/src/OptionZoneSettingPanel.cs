/*
 * Lets the user edit zone categories as one page of a local settings dialog, where each category
 * is a named list of zones with a name and a color. ImportSettings takes a clone of the incoming
 * ZoneSetting in its edit form. The combo box lists the categories that are neither deleted nor
 * unnamed, and the grid shows the zones of the selected one, with column 1 painted as a color
 * swatch. beforeComboIndex records which category the grid was filled from, and UpdateCategory
 * copies the grid back into it before the selection moves, before export and before saving a file.
 * Category commands rebuild the combo box and then select the affected category by name.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;

using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using Rectangle = System.Drawing.Rectangle;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// オプション「ゾーン」設定パネルです。
	/// </summary>
	public class OptionZoneSettingPanel : System.Windows.Forms.UserControl, ILocalSettingsPanel
	{
		private FlatButton flatButtonDel;
		private FlatButton flatButtonAdd;
		private FlatButton upButton;
		private FlatButton downButton;
		private DataGridView dataGridView;
		private ComboBoxWithHeadline comboBoxWithHeadlineCategory;
		private SplitFlatButton addSetButton;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripCategory;
		private System.Windows.Forms.ToolStripMenuItem CopyToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem NameEditToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem DeleteToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem LoadToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem SaveToolStripMenuItem;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Working copy taken in ImportSettings and held in edit form; changes reach the caller's
		/// data only through ExportSettings.
		/// </summary>
		private ZoneSetting zoneSetting;

		/// <summary>
		/// Combo index of the category the grid rows were loaded from, or -1 when the grid must not
		/// be written back, as after SetComboBox or a category delete.
		/// </summary>
		private int beforeComboIndex = -1;

		/// <summary>
		/// Row whose color palette is open; DropDownRGBColorPalette_Selected writes the picked
		/// color to this row, and -1 makes that lookup return null.
		/// </summary>
		private int editingColorRowIndex = -1;

		/// <summary>
		/// Hexadecimal color entries from the ZoneColors value list, cycled through by
		/// GetDefaultColor; may be null or empty.
		/// </summary>
		private ValueList colorList = null;

		/// <summary>
		/// Set while UpdateCategory replaces a combo item, so the SelectedIndexChanged handler does
		/// not run again in the middle of that update.
		/// </summary>
		private bool noEvent = false;

		public OptionZoneSettingPanel()
		{
			// If any step below throws, the finally block disposes the partly built control before
			// the exception leaves the constructor.
			bool constructed = false;
			try
			{
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				string category = "ZoneColors";
				colorList = Application.ValueLists[category];
				base.Text = "ゾーン";
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}

		private void ReleaseComponents()
		{
			// Disposes the designer container, which owns the category context menu created with
			// it.
			System.ComponentModel.IContainer components = this.components;
			if (components != null)
			{
				components.Dispose();
			}
			System.GC.KeepAlive((object)this);
		}

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.General.OptionZoneSettingPanel));
			this.flatButtonDel = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonAdd = new ValleLia.Forms.Controls.FlatButton();
			this.upButton = new ValleLia.Forms.Controls.FlatButton();
			this.downButton = new ValleLia.Forms.Controls.FlatButton();
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.comboBoxWithHeadlineCategory = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.addSetButton = new ValleLia.Forms.Controls.SplitFlatButton();
			this.contextMenuStripCategory = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.CopyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.NameEditToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.DeleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.LoadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SaveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.contextMenuStripCategory.SuspendLayout();
			this.SuspendLayout();
			// 
			// flatButtonDel
			// 
			resources.ApplyResources(this.flatButtonDel, "flatButtonDel");
			this.flatButtonDel.FlatStyle = false;
			this.flatButtonDel.Name = "flatButtonDel";
			this.flatButtonDel.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Far;
			this.flatButtonDel.ButtonClick += new System.EventHandler(this.flatButtonDel_ButtonClick);
			// 
			// flatButtonAdd
			// 
			resources.ApplyResources(this.flatButtonAdd, "flatButtonAdd");
			this.flatButtonAdd.FlatStyle = false;
			this.flatButtonAdd.Name = "flatButtonAdd";
			this.flatButtonAdd.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Far;
			this.flatButtonAdd.ButtonClick += new System.EventHandler(this.flatButtonAdd_ButtonClick);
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
			// dataGridView
			// 
			this.dataGridView.AllowDrop = true;
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.Column1,
			this.Column2});
			this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
			this.dataGridView.MultiSelect = false;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.NotSelectColumns = new int[] {
			1};
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.RowsDownButton = this.downButton;
			this.dataGridView.RowsUpButton = this.upButton;
			this.dataGridView.RowTemplate.Height = 21;
			this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.dataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_NotSelectColumnCellClick);
			this.dataGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellEndEdit);
			this.dataGridView.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellEnter);
			this.dataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridView_CellPainting);
			this.dataGridView.SelectionChanged += new System.EventHandler(this.dataGridView_SelectionChanged);
			// 
			// Column1
			// 
			this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Column2
			// 
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			this.Column2.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// comboBoxWithHeadlineCategory
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineCategory, "comboBoxWithHeadlineCategory");
			this.comboBoxWithHeadlineCategory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxWithHeadlineCategory.Name = "comboBoxWithHeadlineCategory";
			this.comboBoxWithHeadlineCategory.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlineCategory_SelectedIndexChanged);
			// 
			// addSetButton
			// 
			resources.ApplyResources(this.addSetButton, "addSetButton");
			this.addSetButton.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.addSetButton.FlatStyle = false;
			this.addSetButton.HelpTopic = null;
			this.addSetButton.Name = "addSetButton";
			this.addSetButton.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Far;
			this.addSetButton.DropDownButtonClick += new System.EventHandler(this.addSetButton_DropDownButtonClick);
			this.addSetButton.ButtonClick += new System.EventHandler(this.flatButtonNew_ButtonClick);
			// 
			// contextMenuStripCategory
			// 
			this.contextMenuStripCategory.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.CopyToolStripMenuItem,
			this.NameEditToolStripMenuItem,
			this.DeleteToolStripMenuItem,
			this.toolStripSeparator1,
			this.LoadToolStripMenuItem,
			this.SaveToolStripMenuItem});
			this.contextMenuStripCategory.Name = "contextMenuStripCategory";
			resources.ApplyResources(this.contextMenuStripCategory, "contextMenuStripCategory");
			// 
			// CopyToolStripMenuItem
			// 
			this.CopyToolStripMenuItem.Name = "CopyToolStripMenuItem";
			resources.ApplyResources(this.CopyToolStripMenuItem, "CopyToolStripMenuItem");
			this.CopyToolStripMenuItem.Click += new System.EventHandler(this.flatButtonCopy_ButtonClick);
			// 
			// NameEditToolStripMenuItem
			// 
			this.NameEditToolStripMenuItem.Name = "NameEditToolStripMenuItem";
			resources.ApplyResources(this.NameEditToolStripMenuItem, "NameEditToolStripMenuItem");
			this.NameEditToolStripMenuItem.Click += new System.EventHandler(this.flatButtonEditName_ButtonClick);
			// 
			// DeleteToolStripMenuItem
			// 
			this.DeleteToolStripMenuItem.Name = "DeleteToolStripMenuItem";
			resources.ApplyResources(this.DeleteToolStripMenuItem, "DeleteToolStripMenuItem");
			this.DeleteToolStripMenuItem.Click += new System.EventHandler(this.flatButtonCategoryDel_ButtonClick);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// LoadToolStripMenuItem
			// 
			this.LoadToolStripMenuItem.Name = "LoadToolStripMenuItem";
			resources.ApplyResources(this.LoadToolStripMenuItem, "LoadToolStripMenuItem");
			this.LoadToolStripMenuItem.Click += new System.EventHandler(this.LoadToolStripMenuItem_Click);
			// 
			// SaveToolStripMenuItem
			// 
			this.SaveToolStripMenuItem.Name = "SaveToolStripMenuItem";
			resources.ApplyResources(this.SaveToolStripMenuItem, "SaveToolStripMenuItem");
			this.SaveToolStripMenuItem.Click += new System.EventHandler(this.SaveToolStripMenuItem_Click);
			// 
			// OptionZoneSettingPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.addSetButton);
			this.Controls.Add(this.flatButtonDel);
			this.Controls.Add(this.flatButtonAdd);
			this.Controls.Add(this.upButton);
			this.Controls.Add(this.downButton);
			this.Controls.Add(this.dataGridView);
			this.Controls.Add(this.comboBoxWithHeadlineCategory);
			this.Name = "OptionZoneSettingPanel";
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.contextMenuStripCategory.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// ゾーン設定
		/// </summary>
		public ZoneSetting Setting
		{
			get
			{
				return zoneSetting;
			}
		}

		/// <summary>
		/// カテゴリ名
		/// </summary>
		public string CategoryName
		{
			get
			{
				// Null when nothing is selected or the selected item is not a ZoneCategory.
				if (comboBoxWithHeadlineCategory.SelectedIndex >= 0)
				{
					if (comboBoxWithHeadlineCategory.Items[comboBoxWithHeadlineCategory.SelectedIndex] is ZoneCategory zoneCategory)
					{
						string name = zoneCategory.Name;
						System.GC.KeepAlive(this);
						return name;
					}
				}
				System.GC.KeepAlive(this);
				return null;
			}
			set
			{
				// Selects the first item whose text equals value. With no match, the check on the
				// last pass falls back to index 0, and with no items nothing changes. Example:
				// items A, B, C and value D select A. A change of SelectedIndex runs the selection
				// handler, which refills the grid.
				for (int i = 0; i < comboBoxWithHeadlineCategory.Items.Count; i++)
				{
					if (comboBoxWithHeadlineCategory.Items[i].ToString() == value)
					{
						comboBoxWithHeadlineCategory.SelectedIndex = i;
						break;
					}
					if (i == comboBoxWithHeadlineCategory.Items.Count - 1 && comboBoxWithHeadlineCategory.Items.Count > 0)
					{
						comboBoxWithHeadlineCategory.SelectedIndex = 0;
					}
				}
				System.GC.KeepAlive(this);
			}
		}

		public ZoneCategoryEdit Category
		{
			get
			{
				// Null with no selection; the as cast also gives null if the selected item is not
				// a ZoneCategoryEdit.
				if (comboBoxWithHeadlineCategory.SelectedIndex < 0)
				{
					return null;
				}
				return comboBoxWithHeadlineCategory.Items[comboBoxWithHeadlineCategory.SelectedIndex] as ZoneCategoryEdit;
			}
		}

		private void SetComboBox()
		{
			// Cleared before Items.Clear so that a selection change during the rebuild cannot make
			// UpdateCategory write the grid into an index that no longer refers to the same
			// category.
			beforeComboIndex = -1;
			comboBoxWithHeadlineCategory.Items.Clear();
			comboBoxWithHeadlineCategory.Text = "";
			dataGridView.Rows.Clear();
			IEnumerator enumerator = zoneSetting.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					ZoneCategory category = (ZoneCategory)enumerator.Current;
					// Categories flagged by the category delete command are left out, as are those
					// whose text is empty; the cast expects every category to be in edit form
					// already.
					if (((ZoneCategoryEdit)(object)category).Deleted)
					{
						continue;
					}
					if (string.IsNullOrEmpty(category.ToString()))
					{
						System.GC.KeepAlive(this);
						continue;
					}
					comboBoxWithHeadlineCategory.Items.Add(category);
					System.GC.KeepAlive(this);
				}
			}
			finally
			{
				if (enumerator is IDisposable disposable)
				{
					disposable.Dispose();
				}
			}
			System.GC.KeepAlive(this);
		}

		private void SetDataGridView()
		{
			// Rows are rebuilt from the selected category; with no selection the grid stays empty.
			dataGridView.Rows.Clear();
			if (comboBoxWithHeadlineCategory.SelectedIndex < 0)
			{
				System.GC.KeepAlive(this);
				return;
			}
			if (!(comboBoxWithHeadlineCategory.Items[comboBoxWithHeadlineCategory.SelectedIndex] is ZoneCategory zoneCategory))
			{
				return;
			}
			IEnumerator enumerator = zoneCategory.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					// Each row keeps its ZoneDataEdit in Tag, so name edits, color picks and
					// deletions act on the objects the category enumerates.
					ZoneDataEdit zoneData = (ZoneDataEdit)(ZoneData)enumerator.Current;
					if (zoneData.Deleted)
					{
						continue;
					}
					// Column 1 receives the color's text, but dataGridView_CellPainting draws a
					// swatch instead and marks the paint handled.
					int rowIndex = dataGridView.Rows.Add(zoneData.Name, zoneData.Color.ToString());
					dataGridView.Rows[rowIndex].Tag = zoneData;
					// Only the first shown row gets its name cell selected.
					if (dataGridView.SelectedCells.Count == 0)
					{
						dataGridView.Rows[rowIndex].Cells[0].Selected = true;
					}
				}
			}
			finally
			{
				if (enumerator is IDisposable disposable)
				{
					disposable.Dispose();
				}
			}
			System.GC.KeepAlive(this);
		}

		private void UpdateCategory()
		{
			// Does nothing when no category is recorded, so the first selection after a rebuild
			// only loads the grid.
			if (beforeComboIndex >= 0)
			{
				// Commits an open cell edit so dataGridView_CellEndEdit updates the row's name
				// before the rows are read.
				dataGridView.EndEdit();
				ZoneCategoryEdit category = comboBoxWithHeadlineCategory.Items[beforeComboIndex] as ZoneCategoryEdit;
				if (category == null)
				{
					System.GC.KeepAlive(this);
					return;
				}
				// A clone is emptied and refilled in grid order, so reordering rows by drag or by
				// the up and down buttons is kept; rows whose name is empty are dropped.
				ZoneCategoryEdit category2 = category.Clone() as ZoneCategoryEdit;
				if (category2 == null)
				{
					System.GC.KeepAlive(this);
					return;
				}
				category2.Clear();
				for (int i = 0; i < dataGridView.RowCount; i++)
				{
					ZoneDataEdit zoneData = (ZoneDataEdit)dataGridView.Rows[i].Tag;
					if (!string.IsNullOrEmpty(zoneData.Name))
					{
						category2.Add(zoneData);
					}
				}
				// The clone replaces the category of the same name in the working setting and in
				// the combo box, so later reads of Category return it.
				zoneSetting[category2.Name] = category2;
				noEvent = true;
				comboBoxWithHeadlineCategory.Items[beforeComboIndex] = category2;
				noEvent = false;
			}
		}
		/// <summary>
		/// Palette callback: the uint is reinterpreted as a signed ARGB value for Color.FromArgb
		/// and stored on the row recorded in editingColorRowIndex. The swatch cell is then
		/// invalidated so CellPainting redraws it.
		/// </summary>
		private void DropDownRGBColorPalette_Selected(uint color)
		{
			if (Category == null)
			{
				System.GC.KeepAlive(this);
				return;
			}
			ZoneDataEdit dataGridViewZoneData = GetDataGridViewZoneData(editingColorRowIndex);
			if (dataGridViewZoneData != null)
			{
				Color color2 = (dataGridViewZoneData.Color = Color.FromArgb((int)color));
				dataGridView.InvalidateCell(1, editingColorRowIndex);
			}
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// 指定インデックスのZoneData取得
		/// </summary>
		/// <param name="index">インデックス</param>
		private ZoneDataEdit GetDataGridViewZoneData(int index)
		{
			// A negative index, such as the header row in CellPainting or an unset
			// editingColorRowIndex of -1, returns null.
			if (index < 0 || index > dataGridView.RowCount)
			{
				System.GC.KeepAlive(this);
				return null;
			}
			ZoneDataEdit result = dataGridView.Rows[index].Tag as ZoneDataEdit;
			System.GC.KeepAlive(this);
			return result;
		}

		private void SetButtonEnabled()
		{
			// Category commands and adding a row need at least one category; deleting a row needs
			// a selected cell.
			if (comboBoxWithHeadlineCategory.Items.Count > 0)
			{
				NameEditToolStripMenuItem.Enabled = true;
				CopyToolStripMenuItem.Enabled = true;
				DeleteToolStripMenuItem.Enabled = true;
				SaveToolStripMenuItem.Enabled = true;
				flatButtonAdd.Enabled = true;
			}
			else
			{
				NameEditToolStripMenuItem.Enabled = false;
				CopyToolStripMenuItem.Enabled = false;
				DeleteToolStripMenuItem.Enabled = false;
				SaveToolStripMenuItem.Enabled = false;
				flatButtonAdd.Enabled = false;
			}
			if (dataGridView.SelectedCells.Count == 0)
			{
				flatButtonDel.Enabled = false;
			}
			else
			{
				flatButtonDel.Enabled = true;
			}
			System.GC.KeepAlive(this);
		}

		private Color GetDefaultColor()
		{
			// Cycles the color list by current row count. It runs before the new row is added, so
			// with 5 colors and 7 existing rows the new row takes entry 7 % 5 = 2. Entries are
			// parsed as hexadecimal ARGB; without a list the color is Color.Empty.
			if (colorList != null && colorList.Count != 0)
			{
				int count = colorList.Count;
				int index = dataGridView.RowCount % count;
				Color result = Color.FromArgb(int.Parse(colorList.get_NameOfIndex(index), NumberStyles.AllowHexSpecifier));
				System.GC.KeepAlive(this);
				return result;
			}
			System.GC.KeepAlive(this);
			return Color.Empty;
		}

		/// <summary>
		/// データのインポート
		/// </summary>
		public virtual void ImportSettings(LocalSettingsData data)
		{
			// Works on a clone so edits made in the panel leave data untouched until
			// ExportSettings; ToDataEdit puts it in the edit form the casts in this class expect.
			ZoneSetting zoneSetting = data.ZoneSetting.Clone();
			this.zoneSetting = zoneSetting;
			zoneSetting.ToDataEdit();
			SetComboBox();
			// Selecting the first category fires the selection handler, which fills the grid;
			// beforeComboIndex is -1 after SetComboBox, so nothing is written back.
			if (comboBoxWithHeadlineCategory.Items.Count > 0)
			{
				comboBoxWithHeadlineCategory.SelectedIndex = 0;
			}
			SetButtonEnabled();
		}

		/// <summary>
		/// データのエクスポート
		/// </summary>
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			// Flushes the grid into the current category first, then converts a clone back with
			// FromDataEdit so the panel's working copy stays in edit form for further editing.
			UpdateCategory();
			ZoneSetting zoneSetting = this.zoneSetting.Clone();
			zoneSetting.FromDataEdit();
			data.ZoneSetting.Copy(zoneSetting);
			status.ExportZoneSetting = true;
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// パネルの更新
		/// </summary>
		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
		}

		/// <summary>
		/// ActionMessage
		/// </summary>
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}

		private void flatButtonNew_ButtonClick(object sender, System.EventArgs e)
		{
			string name = "";
			// Names already in use go to the dialog, which returns the new name through name.
			StringCollection stringCollection = zoneSetting.GetCategoryUsingNames();
			if (NameInputDialog.Show("種類の追加", "種類", "", stringCollection, ref name) == System.Windows.Forms.DialogResult.OK)
			{
				// The new empty category is added and the list rebuilt; selecting it by name then
				// shows an empty grid.
				ZoneCategoryEdit category = new ZoneCategoryEdit();
				category.Name = name;
				zoneSetting.Add(category);
				SetComboBox();
				CategoryName = name;
			}
		}

		private void flatButtonAdd_ButtonClick(object sender, System.EventArgs e)
		{
			// Adds a row to both the grid and the selected category, which must exist; the button
			// is disabled when the combo box is empty. The row starts with an empty name and the
			// color from GetDefaultColor.
			ZoneDataEdit zoneDataEdit = new ZoneDataEdit();
			Color defaultColor = GetDefaultColor();
			zoneDataEdit.Color = defaultColor;
			int rowIndex = dataGridView.Rows.Add("", null);
			dataGridView.Rows[rowIndex].Tag = zoneDataEdit;
			((ZoneCategory)Category).Add(zoneDataEdit);
			// Opens the new name cell for editing; an exception from moving to or editing the cell
			// is ignored.
			try
			{
				dataGridView.CurrentCell = dataGridView.Rows[rowIndex].Cells[0];
				dataGridView.BeginEdit(selectAll: true);
			}
			catch (System.Exception)
			{
				System.GC.KeepAlive(this);
			}
		}

		private void comboBoxWithHeadlineCategory_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Writes the grid to the old category, loads the new one, then records the new index
			// as the one to write back next time.
			if (!noEvent)
			{
				UpdateCategory();
				SetDataGridView();
				beforeComboIndex = comboBoxWithHeadlineCategory.SelectedIndex;
				SetButtonEnabled();
			}
		}

		private void dataGridView_CellEndEdit(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			// Header row events carry a negative index and are ignored.
			if (e.RowIndex < 0)
			{
				System.GC.KeepAlive(this);
				return;
			}
			System.Windows.Forms.DataGridViewRow dataGridViewRow = dataGridView.Rows[e.RowIndex];
			ZoneDataEdit dataGridViewZoneData = GetDataGridViewZoneData(e.RowIndex);
			// A null cell value clears the name.
			if (dataGridViewRow.Cells[0].Value != null)
			{
				string text = dataGridViewRow.Cells[0].Value.ToString();
				if (text != dataGridViewZoneData.Name)
				{
					bool isDuplicate = false;
					// Compares against the name cells of every other row. Example: with rows named
					// A and B, renaming the second row to A shows the error and leaves both its
					// cell and its name empty; UpdateCategory later drops that empty row.
					for (int i = 0; i < dataGridView.Rows.Count; i++)
					{
						if (i != e.RowIndex && text == dataGridView.Rows[i].Cells[0].Value?.ToString())
						{
							isDuplicate = true;
						}
					}
					if (!string.IsNullOrEmpty(text) && text != dataGridViewZoneData.Name && isDuplicate)
					{
						Application.MessageBox.ShowError("すでに同じ名称の項目があります。");
						dataGridViewZoneData.Name = "";
					    string strTemp = "";
						dataGridViewRow.Cells[0].Value = strTemp;
						System.GC.KeepAlive(this);
						return;
					}
					// A new unique name, or an empty one, is stored on the row's ZoneDataEdit.
					dataGridViewZoneData.Name = text;
				}
			}
			else
			{
				dataGridViewZoneData.Name = "";
			}
			System.GC.KeepAlive(this);
		}

		private void dataGridView_NotSelectColumnCellClick(object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e)
		{
			// Column 1 is the non-selectable color column; a click on one of its data cells opens
			// the palette, and any other click leaves editingColorRowIndex at -1.
			editingColorRowIndex = -1;
			if (e.ColumnIndex == 1 && e.RowIndex >= 0)
			{
				ZoneDataEdit dataGridViewZoneData = GetDataGridViewZoneData(e.RowIndex);
				if (dataGridViewZoneData == null)
				{
					System.GC.KeepAlive(this);
					return;
				}
				editingColorRowIndex = e.RowIndex;
				DropDownFormRGBColorPalette dropDownFormRGBColorPalette = new DropDownFormRGBColorPalette();
				// The palette starts at the row's current color with zero color disabled. It is
				// positioned from the cell's screen rectangle and reports the pick through
				// DropDownRGBColorPalette_Selected.
				dropDownFormRGBColorPalette.RecentKey = "ZoneSettingColor";
				dropDownFormRGBColorPalette.SelectedColor = (uint)dataGridViewZoneData.Color.ToArgb();
				dropDownFormRGBColorPalette.EnabledZeroColor = false;
				Rectangle cellDisplayRectangle = dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, cutOverflow: true);
				Rectangle screen = dataGridView.RectangleToScreen(cellDisplayRectangle);
				dropDownFormRGBColorPalette.CalcBounds(screen);
				dropDownFormRGBColorPalette.Selected += DropDownRGBColorPalette_Selected;
				dropDownFormRGBColorPalette.Show(this);
			}
			else
			{
				System.GC.KeepAlive(this);
			}
		}

		private void dataGridView_CellPainting(object sender, System.Windows.Forms.DataGridViewCellPaintingEventArgs e)
		{
			// Only color cells that have a zone are drawn here; other cells and the header row
			// fall back to default painting.
			if (e.ColumnIndex != 1)
			{
				System.GC.KeepAlive(this);
				return;
			}
			ZoneDataEdit dataGridViewZoneData = GetDataGridViewZoneData(e.RowIndex);
			if (dataGridViewZoneData == null)
			{
				System.GC.KeepAlive(this);
				return;
			}
			Rectangle cellBounds = e.CellBounds;
			// One pixel is taken off the right and bottom so the grid lines drawn at the end sit
			// on the cell's edge.
			cellBounds.Width--;
			cellBounds.Height--;
			e.PaintBackground(cellBounds, (e.State == System.Windows.Forms.DataGridViewElementStates.Selected) ? true : false);
			Rectangle rect = cellBounds;
			Rectangle rectangle = default(Rectangle);
			// The swatch is 16 logical pixels wide and 0.8 as tall, centred in the cell. Example:
			// if ToDevice(16) is 16 and the shrunk cell is 59 by 20, the swatch is 16 by 12 at
			// offset 21, 4.
			rectangle.Width = DpiHelper.ToDevice(16);
			rectangle.Height = (int)((double)rectangle.Width * 0.8);
			int marginX = (rect.Width - rectangle.Width) / 2;
			rectangle.X = rect.X + marginX;
			int marginY = (rect.Height - rectangle.Height) / 2;
			rectangle.Y = rect.Y + marginY;
			Color color = dataGridViewZoneData.Color;
			ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, rectangle, color);
			Color foreColor = dataGridView.ForeColor;
			ValleLia.Forms.ControlPaint.DrawRectangle(e.Graphics, rectangle, foreColor);
			using (Pen pen = new Pen(dataGridView.GridColor))
			{
				e.Graphics.DrawLine(pen, cellBounds.Left, cellBounds.Bottom, cellBounds.Right, cellBounds.Bottom);
				e.Graphics.DrawLine(pen, cellBounds.Right, cellBounds.Top, cellBounds.Right, cellBounds.Bottom);
			}
			// Handled stops the default painting, so the color text stored in the cell never
			// shows.
			e.Handled = true;
			System.GC.KeepAlive(this);
		}

		private void flatButtonDel_ButtonClick(object sender, System.EventArgs e)
		{
			if (dataGridView.SelectedCells.Count == 0)
			{
				System.GC.KeepAlive(this);
				return;
			}
			// focusRow ends as the row of the last selected cell enumerated; MultiSelect is off,
			// so that is the single selected cell.
			int focusRow = 0;
			IEnumerator enumerator = dataGridView.SelectedCells.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					System.Windows.Forms.DataGridViewCell dataGridViewCell = (System.Windows.Forms.DataGridViewCell)enumerator.Current;
					focusRow = dataGridViewCell.RowIndex;
					ZoneDataEdit dataGridViewZoneData = GetDataGridViewZoneData(dataGridViewCell.RowIndex);
					dataGridViewZoneData.Deleted = true;
				}
			}
			finally
			{
				if (enumerator is IDisposable disposable)
				{
					disposable.Dispose();
				}
			}
			// Rows are removed from the bottom up so that removals do not shift rows not yet
			// checked.
			for (int rowIndex = dataGridView.RowCount - 1; rowIndex >= 0; rowIndex--)
			{
				ZoneDataEdit dataGridViewZoneData2 = GetDataGridViewZoneData(rowIndex);
				if (dataGridViewZoneData2.Deleted)
				{
					dataGridView.Rows.RemoveAt(rowIndex);
				}
			}
			// Keeps the focus at the same position, clamped to the new last row: deleting row 2 of
			// 3 moves it to row 1. With no rows left, focusRow is -1 and nothing is selected.
			if (focusRow >= dataGridView.RowCount)
			{
				focusRow = dataGridView.RowCount - 1;
			}
			if (focusRow >= 0)
			{
				dataGridView[0, focusRow].Selected = true;
				dataGridView.Focus();
			}
			SetButtonEnabled();
		}

		private void dataGridView_CellEnter(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			SetButtonEnabled();
		}

		private void flatButtonEditName_ButtonClick(object sender, System.EventArgs e)
		{
			string name = null;
			// Expects a selected category; the menu item is disabled when the list is empty. The
			// current name is removed from the in-use list so that keeping it is accepted.
			ZoneCategoryEdit category = Category;
			StringCollection categoryUsingNames = zoneSetting.GetCategoryUsingNames();
			categoryUsingNames.Remove(category.Name);
			string title = "種類";
			if (NameInputDialog.Show("名前の変更", title, category.Name, categoryUsingNames, ref name) == System.Windows.Forms.DialogResult.OK)
			{
				// Renames the category object in place, then rebuilds the list and reselects it
				// under its new name.
				category.Name = name;
				SetComboBox();
				CategoryName = name;
			}
		}

		private void flatButtonCopy_ButtonClick(object sender, System.EventArgs e)
		{
			string name = "";
			StringCollection stringCollection = zoneSetting.GetCategoryUsingNames();
			ZoneCategoryEdit zoneCategoryEdit = Category;
			// Suggests the current name plus a copy suffix. The clone goes through FromDataEdit
			// and back through ToDataEdit, the pair ExportSettings and ImportSettings use, before
			// it is renamed and added as a new category.
			string text = " - コピー";
			string title = "種類";
			if (NameInputDialog.Show("ゾーン種類の追加", title, zoneCategoryEdit.Name + text, stringCollection, ref name) == System.Windows.Forms.DialogResult.OK)
			{
				ZoneCategoryEdit zoneCategoryEdit2 = (ZoneCategoryEdit)zoneCategoryEdit.Clone();
				zoneCategoryEdit2.FromDataEdit();
				zoneCategoryEdit2.ToDataEdit();
				zoneCategoryEdit2.Name = name;
				zoneSetting.Add(zoneCategoryEdit2);
				SetComboBox();
				CategoryName = name;
			}
		}

		private void flatButtonCategoryDel_ButtonClick(object sender, System.EventArgs e)
		{
			if (Application.MessageBox.Show("ゾーン種類を削除しますか？", "ゾーン種類の削除", System.Windows.Forms.MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.OK)
			{
				// The old position picks the next selection: deleting the last of three categories
				// selects the new last, index 1. The category itself is only flagged Deleted, and
				// SetComboBox then leaves it out.
				int selectedIndex = comboBoxWithHeadlineCategory.SelectedIndex;
				ZoneCategoryEdit category = Category;
				if (category != null)
				{
					beforeComboIndex = -1;
					category.Deleted = true;
					SetComboBox();
					if (selectedIndex >= comboBoxWithHeadlineCategory.Items.Count)
					{
						selectedIndex = comboBoxWithHeadlineCategory.Items.Count - 1;
					}
					if (selectedIndex >= 0)
					{
						comboBoxWithHeadlineCategory.SelectedIndex = selectedIndex;
					}
					SetButtonEnabled();
				}
			}
		}

		private void LoadToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
			// The dialog starts in the folder stored under the ZoneSetting.SaveFolder parameter,
			// which the save command also uses.
			dlg.InitialDirectory = Application.Parameters.GetDirectory("ZoneSetting.SaveFolder");
			dlg.Filter = "ゾーン定義ファイル (*.RebroZoneDefine)|*.RebroZoneDefine";
			dlg.RestoreDirectory = true;
			dlg.Multiselect = false;
			dlg.Title = "ゾーン定義の読み込み";
			if (Application.ModalDialog.Show(dlg) != System.Windows.Forms.DialogResult.OK)
			{
				System.GC.KeepAlive(this);
				return;
			}
			ZoneCategoryEdit category = new ZoneCategoryEdit();
			// A file that fails to load shows an error and changes nothing.
			if (category.Load(dlg.FileName))
			{
				// A file whose name matches a category that is present and not deleted asks before
				// overwriting. A match on a deleted category is added beside it without asking,
				// since the name indexer skips deleted categories.
				if (zoneSetting.Contains(category.Name))
				{
					ZoneCategoryEdit zoneCategoryEdit = zoneSetting[category.Name] as ZoneCategoryEdit;
					if (zoneCategoryEdit != null && !zoneCategoryEdit.Deleted && Application.MessageBox.Show("同じ名前のゾーン種類があります。上書きしますか？", "種類の追加", System.Windows.Forms.MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.Cancel)
					{
						System.GC.KeepAlive(this);
						return;
					}
				}
				// The loaded category is put in edit form, then merged into a category of the same
				// name if the indexer finds one, or else added as new.
				category.ToDataEdit();
				ZoneCategory zoneCategory = zoneSetting[category.Name];
				if (zoneCategory != null)
				{
					zoneCategory.Marge(category, true);
				}
				else
				{
					zoneSetting.Add(category);
				}
				// Rebuilds the list and selects the loaded category by name, which refills the
				// grid from it.
				SetComboBox();
				CategoryName = category.Name;
			}
			else
			{
				Application.MessageBox.ShowError("指定されたゾーン定義ファイルが読み込めませんでした。");
			}
			System.GC.KeepAlive(this);
		}

		private void SaveToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// Flushes the grid first; UpdateCategory replaces the combo item, so Category below
			// returns the refreshed clone.
			UpdateCategory();
			string defaultExt = "RebroZoneDefine";
			System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			saveFileDialog.InitialDirectory = Application.Parameters.GetDirectory("ZoneSetting.SaveFolder");
			saveFileDialog.Filter = "ゾーン定義ファイル (*.RebroZoneDefine)|*.RebroZoneDefine";
			saveFileDialog.RestoreDirectory = true;
			saveFileDialog.DefaultExt = defaultExt;
			// The suggested name is today's date as yyMMdd followed by the category name, then
			// passed through GetUniqueFileName with the folder and extension.
			saveFileDialog.FileName = System.DateTime.Today.ToString("yyMMdd") + CategoryName;
			saveFileDialog.FileName = StringConvert.GetUniqueFileName(saveFileDialog.InitialDirectory, saveFileDialog.FileName, saveFileDialog.DefaultExt);
			saveFileDialog.Title = "ゾーン定義の保存";
			if (Application.ModalDialog.Show(saveFileDialog) != System.Windows.Forms.DialogResult.OK)
			{
				System.GC.KeepAlive(this);
				return;
			}
			if (!((ZoneCategory)Category).Save(saveFileDialog.FileName))
			{
				Application.MessageBox.ShowError("ゾーン定義ファイルに保存できませんでした。");
			}
			System.GC.KeepAlive(this);
		}

		private void addSetButton_DropDownButtonClick(object sender, System.EventArgs e)
		{
			// Opens the category menu just below the split button.
			this.contextMenuStripCategory.Show(addSetButton, 0, addSetButton.Height);
			System.GC.KeepAlive(this);
		}

		private void dataGridView_SelectionChanged(object sender, System.EventArgs e)
		{
			SetButtonEnabled();
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// Finalizer path: only the base class is called, and the designer components are
			// released only when disposing is true.
			if (!disposing)
			{
				base.Dispose(false);
				return;
			}
			// The finally block makes the base dispose run even if releasing the components
			// throws.
			try
			{
				ReleaseComponents();
			}
			finally
			{
				base.Dispose(true);
			}
		}
	}
}
