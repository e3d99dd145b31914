/*
 * Builds the dockable panel that lists smoke-exhaust diffusers in a grid and lets the user assign
 * each one a smoke-exhaust area and its adjacent areas. UpdateDataGridView reads the entities from
 * the shared Document, groups them under container header rows and floor header rows, and tags
 * every row so that later handlers can tell the three kinds apart. Selecting a data row runs
 * SelectionChanged, which clears the previous highlight and calls ShowSelectRubber to colour the
 * diffuser, its area mates and the adjacent-area diffusers in the drawing. Edits are sent back as
 * command strings through document.OnCommand. The skipEvent flag is shared by the handlers and
 * stops programmatic selection and width changes from highlighting entities or saving settings.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using Message = System.Windows.Forms.Message;
using Debug = System.Diagnostics.Debug;

namespace ValleLia.Drawing
{
	/// <summary>
	/// 排煙区画の設定パネルです
	/// </summary>
	public class SimulationMainSmokeExhaustAreaSettingPanel : UserControl, IHelpTopic
	{
		#region プライベート変数

		private System.Windows.Forms.Panel segmentsPanel;
		private ValleLia.Forms.Controls.DataGridView areaDataGridView;
		private System.Windows.Forms.ContextMenuStrip listContextMenuStrip;
		private ValleLia.Forms.Controls.FlatButton areaAddButton;
		private ValleLia.Forms.Controls.FlatButton areaSettingButton;
		private System.Windows.Forms.CheckBox fitCheckBox;
		private ValleLia.Forms.Controls.FlatButton areaAutoGetButton;
		private ValleLia.Forms.Controls.FlatButton itemUpButton;
		private ValleLia.Forms.Controls.FlatButton itemDownButton;
		private System.Windows.Forms.ToolStripMenuItem areaAddToolStripMenuItem;
		private ValleLia.Forms.Controls.FlatButton plusButton;
		private ValleLia.Forms.Controls.FlatButton minusButton;
		private ValleLia.Forms.Controls.FlatButton areaEditButton;
		private System.Windows.Forms.ToolStripMenuItem areaEditToolStripMenuItem;
		private System.Windows.Forms.DataGridViewTextBoxColumn floorColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn diffuserColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn roomColumn;
		/// <summary>
		/// Custom text column whose drop-down button opens the area picker; the constructor wires
		/// that button to AreaDataGridView_SmokeExhaustAreaCell_DropDownButtonClicked.
		/// </summary>
		private ValleLia.Forms.Controls.DataGridViewCustomTextColumn smokeExhaustAreaColumn;
		private ValleLia.Forms.Controls.DataGridViewCustomTextColumn adjacentSmokeExhaustAreasColumn;
		/// <summary>
		/// Container that owns the context menu strip; it is disposed in Dispose(bool).
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Column positions follow the order the columns are added to the grid in
		/// InitializeComponent: floor, diffuser, room, area, adjacent areas.
		/// </summary>
		private const int colIndexFloor = 0;
		private const int colIndexDiffuser = 1;
		private const int colIndexRoom = 2;
		private const int colIndexExhaustArea = 3;
		private const int colIndexAdjacentAreas = 4;
		/// <summary>
		/// These KnownColor values are the same ones that UpdateDataGridView and CellPainting use
		/// as literals for container rows and floor rows.
		/// </summary>
		private const KnownColor groupContainerBackColor = KnownColor.PowderBlue;
		private const KnownColor groupBaseFloorBackColor = KnownColor.AliceBlue;

		/// <summary>
		/// Tag of a data row, one per diffuser entity; ContainerID and BaseFloorName are what
		/// RowsMove compares to keep drag moves inside one group.
		/// </summary>
		private class RowTag
		{
			public RowTag(ValleLia.Tools.EntityKey entityKey, string baseFloorName, uint containerId, uint smokeExhaustAreaId)
			{
				this.entityKey = entityKey;
				this.baseFloorName = baseFloorName;
				this.containerId = containerId;
				this.smokeExhaustAreaId = smokeExhaustAreaId;
			}
			private ValleLia.Tools.EntityKey entityKey;
			public ValleLia.Tools.EntityKey EntityKey { get { return entityKey; } }
			private String baseFloorName;
			public String BaseFloorName { get { return baseFloorName; } }
			private uint containerId;
			public uint ContainerID { get { return containerId; } }
			private uint smokeExhaustAreaId;
			public uint SmokeExhaustAreaId { get { return smokeExhaustAreaId; } }
		}

		/// <summary>
		/// Tag of a floor header row; its key is the pair (floor name, container ID), so the same
		/// floor can appear once under each container.
		/// </summary>
		private class RowGroupBaseFloorTag
		{
			public RowGroupBaseFloorTag(uint containerId, string baseFloorName)
			{
				this.containerId = containerId;
				this.baseFloorName = baseFloorName;
			}
			private uint containerId;
			public uint ContainerID { get { return containerId; } }
			private String baseFloorName;
			public String BaseFloorName { get { return baseFloorName; } }
			/// <summary>
			/// Collapse state; it is loaded from document settings when the row is built and
			/// flipped by CellContentClick and the plus and minus buttons.
			/// </summary>
			public Boolean IsCollapsed;
		}

		/// <summary>
		/// Tag of a container header row; Number is the 1-based display number that CellFormatting
		/// turns into the "System-N" label.
		/// </summary>
		private class RowGroupContainerTag
		{
			public RowGroupContainerTag( uint containerId, int number)
			{
				this.containerId = containerId;
				this.number = number;
			}
			private uint containerId;
			public uint ContainerID { get { return containerId; } }
			private int number;
			public int Number { get { return number; } }
			/// <summary>
			/// Collapse state of the whole container; data rows under it stay hidden while this is
			/// true.
			/// </summary>
			public Boolean IsCollapsed;
		}

		/// <summary>
		/// Set at the end of the constructor, so the column widths restored there are not saved
		/// back by ColumnWidthChanged.
		/// </summary>
		private bool isInitialized = false;	// Initializeメソッドが終わったか
		/// <summary>
		/// While true, SelectionChanged only hides the highlight and does not redraw it, and
		/// ColumnWidthChanged does not save widths; callers set it around programmatic selection
		/// and rebuilds.
		/// </summary>
		private Boolean skipEvent = false;

		/// <summary>
		/// Shared model: every read of entity parameters and every edit command goes through this
		/// object.
		/// </summary>
		Document document;

		/// <summary>
		/// Entities currently given a fixed colour by ShowSelectRubber; HideSelectRubber resets
		/// each of them to colour 0 and empties the set.
		/// </summary>
		ValleLia.Tools.EntityKeySet prevShowRubberEntityKeySet;

		#endregion

		#region 公開メソッド

		/// <summary>
		/// Wires the custom-column button events, restores the saved look-at flag and column
		/// widths, then fills the grid; if any step throws, the control disposes itself and
		/// rethrows.
		/// </summary>
		public SimulationMainSmokeExhaustAreaSettingPanel(Document document)
		{
			try
			{
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);

				// The custom column button events are wired here rather than in
				// InitializeComponent.
				smokeExhaustAreaColumn.DropDownButtonClicked += AreaDataGridView_SmokeExhaustAreaCell_DropDownButtonClicked;
				adjacentSmokeExhaustAreasColumn.TextButtonClicked += AreaDataGridView_SmokeAdjacentAreaCell_TextButtonClicked;

				prevShowRubberEntityKeySet = new EntityKeySet();

				this.document = document;

				// 前回値を読む
				String name;
				name = "SimulationMainSmokeExhaustAreaSettingPanel.LookAt";
				// Look-at is on by default when no value has been saved.
				fitCheckBox.Checked = Application.Parameters.GetBoolean(name, defaultValue: true);

				// Only columns whose size mode is neither None nor Fill get a saved width, which
				// matches the filter ColumnWidthChanged uses when it saves widths.
				foreach (DataGridViewColumn column in areaDataGridView.Columns)
				{
					if (column.AutoSizeMode == DataGridViewAutoSizeColumnMode.None || column.AutoSizeMode == DataGridViewAutoSizeColumnMode.Fill)
					{
						continue;
					}
					String key = "SimulationMainSmokeExhaustAreaSettingPanel.ColumnWidth.";
					// Width is stored per column name in dots, and the current designer width is
					// the default.
					Int32 dots = Application.Parameters.GetDots(key + column.Name, column.Width, false);
					column.Width = dots;
				}

				// フロア関連一覧
				UpdateDataGridView();

				// Set only after the first fill, so width changes made during construction are not
				// persisted.
				isInitialized = true;
			} catch
			{
				// The control is disposed before the exception travels on, so a failed
				// construction does not leave its components alive.
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// Creates the child controls and wires every grid, button and menu handler. The grid is
		/// read-only with programmatic edit mode, selects one full row at a time, and supports
		/// moving rows by drag and drop or with the up and down buttons, which is why ordering goes
		/// through the RowsMove events.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimulationMainSmokeExhaustAreaSettingPanel));
			this.segmentsPanel = new System.Windows.Forms.Panel();
			this.areaDataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.itemDownButton = new ValleLia.Forms.Controls.FlatButton();
			this.itemUpButton = new ValleLia.Forms.Controls.FlatButton();
			this.listContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.areaAddToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.areaEditToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.areaAddButton = new ValleLia.Forms.Controls.FlatButton();
			this.areaSettingButton = new ValleLia.Forms.Controls.FlatButton();
			this.fitCheckBox = new System.Windows.Forms.CheckBox();
			this.areaAutoGetButton = new ValleLia.Forms.Controls.FlatButton();
			this.plusButton = new ValleLia.Forms.Controls.FlatButton();
			this.minusButton = new ValleLia.Forms.Controls.FlatButton();
			this.areaEditButton = new ValleLia.Forms.Controls.FlatButton();
			this.floorColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.diffuserColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.roomColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.smokeExhaustAreaColumn = new ValleLia.Forms.Controls.DataGridViewCustomTextColumn();
			this.adjacentSmokeExhaustAreasColumn = new ValleLia.Forms.Controls.DataGridViewCustomTextColumn();
			this.segmentsPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.areaDataGridView)).BeginInit();
			this.listContextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// segmentsPanel
			// 
			resources.ApplyResources(this.segmentsPanel, "segmentsPanel");
			this.segmentsPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.segmentsPanel.Controls.Add(this.areaDataGridView);
			this.segmentsPanel.Name = "segmentsPanel";
			// 
			// areaDataGridView
			// 
			resources.ApplyResources(this.areaDataGridView, "areaDataGridView");
			this.areaDataGridView.AllowDrop = true;
			this.areaDataGridView.AllowUserToAddRows = false;
			this.areaDataGridView.AllowUserToDeleteRows = false;
			this.areaDataGridView.AllowUserToResizeRows = false;
			this.areaDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.areaDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.areaDataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
			this.areaDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
				this.floorColumn,
				this.diffuserColumn,
				this.roomColumn,
				this.smokeExhaustAreaColumn,
				this.adjacentSmokeExhaustAreasColumn});
			this.areaDataGridView.DisplayDisabled = false;
			this.areaDataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
			this.areaDataGridView.EnabledRowsMoveInsertByDragDrop = true;
			this.areaDataGridView.MultiSelect = false;
			this.areaDataGridView.Name = "areaDataGridView";
			this.areaDataGridView.NotSelectColumns = new int[0];
			this.areaDataGridView.ReadOnly = true;
			this.areaDataGridView.RowHeadersVisible = false;
			this.areaDataGridView.RowsDownButton = this.itemDownButton;
			this.areaDataGridView.RowsUpButton = this.itemUpButton;
			this.areaDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.areaDataGridView.RowsMoveInserted += new ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.AreaDataGridView_RowsMoveInserted);
			this.areaDataGridView.RowsMoveStart += new ValleLia.Forms.Controls.DataGridViewRowsMoveStartEventHandler(this.AreaDataGridView_RowsMoveStart);
			this.areaDataGridView.RowsMove += new ValleLia.Forms.Controls.DataGridViewRowsMoveEventHandler(this.AreaDataGridView_RowsMove);
			this.areaDataGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.AreaDataGridView_CellContentClick);
			this.areaDataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.AreaDataGridView_CellFormatting);
			this.areaDataGridView.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.AreaDataGridView_CellMouseClick);
			this.areaDataGridView.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.AreaDataGridView_CellMouseDown);
			this.areaDataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.AreaDataGridView_CellPainting);
			this.areaDataGridView.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.AreaDataGridView_ColumnWidthChanged);
			this.areaDataGridView.SelectionChanged += new System.EventHandler(this.AreaDataGridView_SelectionChanged);
			this.areaDataGridView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.AreaDataGridView_MouseDown);
			// 
			// itemDownButton
			// 
			resources.ApplyResources(this.itemDownButton, "itemDownButton");
			this.itemDownButton.ButtonImageKey = "ArrowDown";
			this.itemDownButton.FlatStyle = false;
			this.itemDownButton.Name = "itemDownButton";
			this.itemDownButton.ShowImage = true;
			this.itemDownButton.ShowText = false;
			// 
			// itemUpButton
			// 
			resources.ApplyResources(this.itemUpButton, "itemUpButton");
			this.itemUpButton.ButtonImageKey = "ArrowUp";
			this.itemUpButton.FlatStyle = false;
			this.itemUpButton.Name = "itemUpButton";
			this.itemUpButton.ShowImage = true;
			this.itemUpButton.ShowText = false;
			// 
			// listContextMenuStrip
			// 
			resources.ApplyResources(this.listContextMenuStrip, "listContextMenuStrip");
			this.listContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.areaAddToolStripMenuItem,
				this.areaEditToolStripMenuItem});
			this.listContextMenuStrip.Name = "listContextMenuStrip";
			// 
			// areaAddToolStripMenuItem
			// 
			resources.ApplyResources(this.areaAddToolStripMenuItem, "areaAddToolStripMenuItem");
			this.areaAddToolStripMenuItem.Name = "areaAddToolStripMenuItem";
			this.areaAddToolStripMenuItem.Click += new System.EventHandler(this.AreaAddToolStripMenuItem_Click);
			// 
			// areaEditToolStripMenuItem
			// 
			resources.ApplyResources(this.areaEditToolStripMenuItem, "areaEditToolStripMenuItem");
			this.areaEditToolStripMenuItem.Name = "areaEditToolStripMenuItem";
			this.areaEditToolStripMenuItem.Click += new System.EventHandler(this.AreaEditToolStripMenuItem_Click);
			// 
			// areaAddButton
			// 
			resources.ApplyResources(this.areaAddButton, "areaAddButton");
			this.areaAddButton.FlatStyle = false;
			this.areaAddButton.Name = "areaAddButton";
			this.areaAddButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.areaAddButton.ButtonClick += new System.EventHandler(this.AreaAddButton_ButtonClick);
			// 
			// areaSettingButton
			// 
			resources.ApplyResources(this.areaSettingButton, "areaSettingButton");
			this.areaSettingButton.FlatStyle = false;
			this.areaSettingButton.Name = "areaSettingButton";
			this.areaSettingButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.areaSettingButton.ButtonClick += new System.EventHandler(this.AreaSettingButton_ButtonClick);
			// 
			// fitCheckBox
			// 
			resources.ApplyResources(this.fitCheckBox, "fitCheckBox");
			this.fitCheckBox.Name = "fitCheckBox";
			this.fitCheckBox.UseVisualStyleBackColor = true;
			this.fitCheckBox.CheckedChanged += new System.EventHandler(this.FitCheckBox_CheckedChanged);
			// 
			// areaAutoGetButton
			// 
			resources.ApplyResources(this.areaAutoGetButton, "areaAutoGetButton");
			this.areaAutoGetButton.FlatStyle = false;
			this.areaAutoGetButton.Name = "areaAutoGetButton";
			this.areaAutoGetButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.areaAutoGetButton.ButtonClick += new System.EventHandler(this.AreaAutoGetButton_ButtonClick);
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
			this.plusButton.ButtonClick += new System.EventHandler(this.PlusButton_ButtonClick);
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
			this.minusButton.ButtonClick += new System.EventHandler(this.MinusButton_ButtonClick);
			// 
			// areaEditButton
			// 
			resources.ApplyResources(this.areaEditButton, "areaEditButton");
			this.areaEditButton.FlatStyle = false;
			this.areaEditButton.Name = "areaEditButton";
			this.areaEditButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.areaEditButton.ButtonClick += new System.EventHandler(this.AreaEditButton_ButtonClick);
			// 
			// floorColumn
			// 
			this.floorColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			resources.ApplyResources(this.floorColumn, "floorColumn");
			this.floorColumn.Name = "floorColumn";
			this.floorColumn.ReadOnly = true;
			this.floorColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.floorColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// diffuserColumn
			// 
			resources.ApplyResources(this.diffuserColumn, "diffuserColumn");
			this.diffuserColumn.Name = "diffuserColumn";
			this.diffuserColumn.ReadOnly = true;
			this.diffuserColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// roomColumn
			// 
			resources.ApplyResources(this.roomColumn, "roomColumn");
			this.roomColumn.Name = "roomColumn";
			this.roomColumn.ReadOnly = true;
			this.roomColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// smokeExhaustAreaColumn
			// 
			this.smokeExhaustAreaColumn.ButtonImageKey = null;
			this.smokeExhaustAreaColumn.ButtonText = null;
			this.smokeExhaustAreaColumn.ButtonWidth = 0;
			this.smokeExhaustAreaColumn.FormatString = null;
			resources.ApplyResources(this.smokeExhaustAreaColumn, "smokeExhaustAreaColumn");
			this.smokeExhaustAreaColumn.Name = "smokeExhaustAreaColumn";
			this.smokeExhaustAreaColumn.ReadOnly = true;
			this.smokeExhaustAreaColumn.ShowDropDownButton = true;
			this.smokeExhaustAreaColumn.ShowImageButton = false;
			this.smokeExhaustAreaColumn.ShowTextButton = false;
			this.smokeExhaustAreaColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// adjacentSmokeExhaustAreasColumn
			// 
			this.adjacentSmokeExhaustAreasColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.adjacentSmokeExhaustAreasColumn.ButtonImageKey = null;
			this.adjacentSmokeExhaustAreasColumn.ButtonText = "..";
			this.adjacentSmokeExhaustAreasColumn.ButtonWidth = 0;
			this.adjacentSmokeExhaustAreasColumn.FormatString = null;
			resources.ApplyResources(this.adjacentSmokeExhaustAreasColumn, "adjacentSmokeExhaustAreasColumn");
			this.adjacentSmokeExhaustAreasColumn.Name = "adjacentSmokeExhaustAreasColumn";
			this.adjacentSmokeExhaustAreasColumn.ReadOnly = true;
			this.adjacentSmokeExhaustAreasColumn.ShowDropDownButton = false;
			this.adjacentSmokeExhaustAreasColumn.ShowImageButton = false;
			this.adjacentSmokeExhaustAreasColumn.ShowTextButton = true;
			this.adjacentSmokeExhaustAreasColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// SimulationMainSmokeExhaustAreaSettingPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.areaEditButton);
			this.Controls.Add(this.plusButton);
			this.Controls.Add(this.minusButton);
			this.Controls.Add(this.itemUpButton);
			this.Controls.Add(this.itemDownButton);
			this.Controls.Add(this.areaAutoGetButton);
			this.Controls.Add(this.fitCheckBox);
			this.Controls.Add(this.areaSettingButton);
			this.Controls.Add(this.areaAddButton);
			this.Controls.Add(this.segmentsPanel);
			this.Name = "SimulationMainSmokeExhaustAreaSettingPanel";
			this.segmentsPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.areaDataGridView)).EndInit();
			this.listContextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// 現在選択している行
		/// </summary>
		private DataGridViewRow SelectedRow
		{
			// MultiSelect is off, so the first selected row is the only one; returns null when
			// nothing is selected.
			get
			{
				foreach (DataGridViewRow row in areaDataGridView.SelectedRows)
				{
					return row;
				}
				return null;
			}
		}

		/// <summary>
		/// 現在選択している行のタグ
		/// </summary>
		private RowTag SelectedRowTag
		{
			// Returns null both when nothing is selected and when the selected row is a container
			// or floor header.
			get
			{
				foreach (DataGridViewRow row in areaDataGridView.SelectedRows)
				{
					if (row.Tag is RowTag rowTag)
					{
						return rowTag;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// 選択行の吹出口のEntityKey. なければEmpty
		/// </summary>
		private ValleLia.Tools.EntityKey SelectedDiffuserEntityKey
		{
			// Header rows and an empty selection both give EntityKey.Empty.
			get
			{
				var rowTag = SelectedRowTag;
				if (rowTag == null)
				{
					return ValleLia.Tools.EntityKey.Empty;
				}
				return rowTag.EntityKey;
			}
			// Selects the first data row whose entity matches; the current cell moves to the area
			// column only when that row is visible, so a collapsed row is selected without the
			// grid scrolling to it.
			set
			{
				foreach (DataGridViewRow row in this.areaDataGridView.Rows)
				{
					if (!(row.Tag is RowTag rowTag))
						continue;
					if (rowTag.EntityKey == value)
					{
						row.Selected = true;
						if (!row.Visible)
						{
							break;
						}
						this.areaDataGridView.SetCurrentCell(3, row.Index);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Escが押され一覧にフォーカスがある時は
		/// DataGridViewでの行選択の解除だけを行う
		/// </summary>
		/// <param name="msg">メッセージ</param>
		/// <param name="key">押されたキー</param>
		protected override Boolean ProcessCmdKey(ref Message msg, Keys key)
		{
			// When the grid has focus, Escape only clears the grid selection and the key is
			// consumed; otherwise normal command-key handling runs.
			if ((key & Keys.Escape) == Keys.Escape)
			{
				if (areaDataGridView.Focused == true)
				{
					this.areaDataGridView.ClearSelection();
					return true;
				}
			}
			return base.ProcessCmdKey(ref msg, key);
		}

		#region IHelpTopic メンバ

		/// <summary>
		/// このフォームに関連する技術資料の見出しを返します。
		/// </summary>
		/// <returns></returns>
		public String GetHelpTopic()
		{
			// Topic key used to look up the help page for this panel.
			return "Main.SmokeExhaustAreaSettingPanel";
		}

		#endregion

		/// <summary>
		/// 指定された排煙区画の行を選択します
		/// </summary>
		/// <param name="smokeExhaustAreaId"></param>
		/// <param name="isEnabledLookAt"></param>
		public void SetSelectedSmokeExhaustAreaID(uint smokeExhaustAreaId, bool isEnabledLookAt)
		{
			// Selection is made with skipEvent set, so the grid's SelectionChanged event does not
			// highlight; SelectionChanged is called once at the end with the caller's look-at
			// choice.
			skipEvent = true;
			foreach (DataGridViewRow row in this.areaDataGridView.Rows)
			{
				if (!(row.Tag is RowTag rowTag))
					continue;
				if (rowTag.SmokeExhaustAreaId == smokeExhaustAreaId)
				{
					row.Selected = true;
					if (!row.Visible)
					{
						break;
					}
					this.areaDataGridView.SetCurrentCell(3, row.Index);
					break;
				}
			}
			skipEvent = false;
			// Runs after skipEvent is cleared, so the newly selected row is highlighted, and the
			// drawing moves to it only if isEnabledLookAt and the fit checkbox are both true.
			SelectionChanged(isEnabledLookAt);
		}

		/// <summary>
		/// 選択されている行を指定された吹出口にします
		/// </summary>
		/// <param name="entityKey"></param>
		/// <param name="isEnabledLookAt"></param>
		public void SetSelectedDiffuserEntityKey(ValleLia.Tools.EntityKey entityKey, bool isEnabledLookAt)
		{
			skipEvent = true;
			foreach (DataGridViewRow row in this.areaDataGridView.Rows)
			{
				if (!(row.Tag is RowTag rowTag))
					continue;
				if (rowTag.EntityKey == entityKey)
				{
					row.Selected = true;
					if (!row.Visible)
					{
						break;
					}
					this.areaDataGridView.SetCurrentCell(3, row.Index);
					break;
				}
			}
			skipEvent = false;
			SelectionChanged(isEnabledLookAt);
		}

		/// <summary>
		/// 指定されたEntityKey達が示す行を選択（強調表示はしない）
		/// </summary>
		/// <param name="entityKeys"></param>
		public void SetSelectedDiffuserEntityKeysNonRubber(ValleLia.Tools.EntityKeys entityKeys)
		{
			// Unlike the other selectors, this one clears the selection first and never calls
			// SelectionChanged, so no highlight is drawn.
			areaDataGridView.ClearSelection();

			// The keys go into a set so that each row lookup is a Contains call rather than a scan
			// of the list.
			ValleLia.Tools.EntityKeySet keySet = new ValleLia.Tools.EntityKeySet();
			foreach (ValleLia.Tools.EntityKey entityKey in entityKeys)
			{
				keySet.Add(entityKey);
			}

			skipEvent = true;
			// Every path after a match ends in break, so only the first row in grid order whose
			// key is in the set gets selected and scrolled to.
			foreach (DataGridViewRow row in this.areaDataGridView.Rows)
			{
				if (!(row.Tag is RowTag rowTag))
				{
					continue;
				}
				ValleLia.Tools.EntityKey entityKey = rowTag.EntityKey;
				if (!keySet.Contains(entityKey))
				{
					continue;
				}
				row.Selected = true;
				if (!row.Visible)
				{
					break;
				}
				areaDataGridView.SetCurrentCell(3, row.Index);
				// Number of rows fully shown in the viewport, used below to find where the visible
				// range ends.
				int displayedRowsCount = this.areaDataGridView.DisplayedRowCount(false);

				// A visible row can still be only partly shown at the bottom edge, so its index is
				// also checked against the end of the range.
				bool fullDisplayedRowContinue = row.Displayed; // 表示された行なのか

				if (fullDisplayedRowContinue)
				{
					// First index past the fully shown rows; for example, first shown 20 with 10
					// rows shown gives 30, so rows 20 to 29 need no scroll.
					int vanishedRowIndex = this.areaDataGridView.FirstDisplayedScrollingRowIndex + displayedRowsCount;
					if (row.Index < vanishedRowIndex)
					{
						break;	// 表示範囲内ならスクロールしない
					}
				}
				// A row above the viewport is scrolled to the top.
				int fullDisplayedRowIndex = this.areaDataGridView.FirstDisplayedScrollingRowIndex;
				if (row.Index < fullDisplayedRowIndex)
				{
					this.areaDataGridView.SetFirstDisplayedScrollingRowIndex(row.Index);
					break;  // 完全に表示された行番号(FirstDisplayedScrollingRowIndex)より前の行にあるならスクロール
				}
				// Puts the row at the bottom of the viewport: with 10 rows shown and row 35, align
				// is 9 and the first shown row becomes 26; a zero count keeps align at 0.
				int align = displayedRowsCount;
				if (displayedRowsCount >= 1)
				{
					align = displayedRowsCount - 1;
				}
				// Clamped to 0 so rows near the top never give a negative scroll index.
				int firstDisplayedScrolllingRowIndex = row.Index - align;
				if (firstDisplayedScrolllingRowIndex < 0)
				{
					firstDisplayedScrolllingRowIndex = 0;
				}
				this.areaDataGridView.SetFirstDisplayedScrollingRowIndex(firstDisplayedScrolllingRowIndex);	// 選択行が表示範囲の一番下に来るようにスクロールする
				break;
			}
			skipEvent = false;
		}

		/// <summary>
		/// Shared by the grid event, the mouse-down handler and the public selectors; the old
		/// highlight is always cleared first.
		/// </summary>
		public void SelectionChanged(bool isEnabledLookAt)
		{
			HideSelectRubber();

			// A header row or an empty selection leaves nothing highlighted.
			if (!skipEvent && this.SelectedRowTag != null)
			{
				ShowSelectRubber(isEnabledLookAt && fitCheckBox.Checked);
			}
		}

		/// <summary>
		/// 内部データから吹出口設定一覧を作成する
		/// </summary>
		public void UpdateDataGridView()
		{
			// The previous skipEvent value is restored at the end, so a caller that has already
			// set it keeps it set.
			bool prev = this.skipEvent;
			this.skipEvent = true;

			// 更新後も一番上の行が同じのを見れるようにする
			int firstDisplayedScrollingRowIndex = this.areaDataGridView.FirstDisplayedScrollingRowIndex;
			// Clearing rows fires selection events; skipEvent keeps them from redrawing the
			// highlight partway through the rebuild.
			this.areaDataGridView.Rows.Clear();

			// Groups diffuser keys by the floor name stored on each entity; entities without a
			// BaseFloorName parameter never reach the grid.
			Dictionary<String, ValleLia.Tools.EntityKeys> diffusersOfBaseFloorNames = new Dictionary<String, ValleLia.Tools.EntityKeys>();
			// 吹出口をフロア毎に管理
			foreach (ValleLia.Tools.EntityKey entityKey in document.GetSmokeExhaustEdgeEntityKeys(false))
			{
				String baseFloorName = null;
				// The parameter is read into a ref string; a false return skips the entity.
				if (document.TryGetParameterFromEntity(entityKey, "BaseFloorName", ref baseFloorName))
				{
					ValleLia.Tools.EntityKeys diffusers = null;
					if (!diffusersOfBaseFloorNames.TryGetValue(baseFloorName, out diffusers))
					{
						diffusers = new ValleLia.Tools.EntityKeys();
						diffusersOfBaseFloorNames[baseFloorName] = diffusers;
					}
					diffusers.Add(entityKey);
				}
			}

			// 画面に追加処理
			Dictionary<uint, DataGridViewRow> rowGroupContainerOfIDs = new Dictionary<uint, DataGridViewRow>();
			// Running display number for non-zero containers; container 0 does not use a number.
			int containerNoIndex = 1;
			// Floor header rows are keyed by (floor name, container ID) because one floor can hold
			// diffusers of several containers.
			Dictionary<Tuple<String, uint>, DataGridViewRow> rowGroupBaseFloorOfIDs = new Dictionary<Tuple<string, uint>, DataGridViewRow>();
			// Floors come in the document's floor order; floors with no diffusers are skipped, and
			// so are floor names that only appear on entities.
			foreach (String baseFloorName in document.GetFloorNames(false, 0))
			{
				ValleLia.Tools.EntityKeys keys = null;
				if (!diffusersOfBaseFloorNames.TryGetValue(baseFloorName, out keys))
				{
					continue;
				}
				{
					// Keys are sorted with the highest saved index first, and each row is then
					// inserted right under its floor header, so the final display order is
					// ascending. For saved indices 5, 7 and 9 the sort gives 9, 7, 5, and the grid
					// ends up showing 5, 7, 9.
					keys.Sort(DiffuserSortComparison);
				}

				foreach (ValleLia.Tools.EntityKey entityKey in keys)
				{
					// A diffuser's container decides which top-level group it falls under.
					uint containerId = document.TryGetContainerID(entityKey);
					DataGridViewRow rowGroupContainer = null;
					RowGroupContainerTag rowGroupContainerTag = null;
					// A container header is created the first time any diffuser of that container
					// appears, on any floor.
					if (!rowGroupContainerOfIDs.TryGetValue(containerId, out rowGroupContainer))
					{
						int rowIndex = areaDataGridView.Rows.Count;
						// Non-zero containers are added at the bottom in the order they are first
						// seen.
						if (containerId != 0)
						{
							areaDataGridView.Rows.Insert(rowIndex, 1);
						}
						else
						{
							// ID=0の時は先頭に挿入する
							rowIndex = 0;
							// The unset container always goes to the top; the rows already present
							// move down, and later inserts look up header positions through
							// row.Index, which still works after this shift.
							areaDataGridView.Rows.Insert(rowIndex, 1);
						}
						rowGroupContainer = areaDataGridView.Rows[rowIndex];

						rowGroupContainer.DefaultCellStyle.BackColor = System.Drawing.Color.FromKnownColor(KnownColor.PowderBlue);
						rowGroupContainer.DefaultCellStyle.Font = new Font(areaDataGridView.Font, FontStyle.Bold);
						// The cell holds the first floor name seen, but CellFormatting and
						// CellPainting display the system label from the tag instead.
						rowGroupContainer.Cells[0].Value = baseFloorName;
						rowGroupContainer.Cells[1].Value = "";
						rowGroupContainer.Cells[2].Value = "";
						rowGroupContainer.Cells[3].Value = "";
						// Header rows hide the area drop-down and the adjacent-area button, which
						// keeps those cell handlers working on data rows only.
						Debug.Assert(rowGroupContainer.Cells[3] is DataGridViewCustomTextCell);
						((DataGridViewCustomTextCell)rowGroupContainer.Cells[3]).ShowDropDownButton = false;
						rowGroupContainer.Cells[4].Value = "";
						Debug.Assert(rowGroupContainer.Cells[4] is DataGridViewCustomTextCell);
						((DataGridViewCustomTextCell)rowGroupContainer.Cells[4]).ShowTextButton = false;
						rowGroupContainerTag = new RowGroupContainerTag(containerId, containerNoIndex);
						String name;
						name = "SimulationMainSmokeExhaustAreaSettingPanel.ContainerCollapsed.";
						// Collapse state persists per container ID in the document settings and
						// defaults to expanded.
						rowGroupContainerTag.IsCollapsed = document.Settings.GetBoolean(name + rowGroupContainerTag.ContainerID, defaultValue: false);
						rowGroupContainer.Tag = rowGroupContainerTag;

						// Example: containers first seen in the order 0, 5, 3 are labelled "Unset
						// system", "System-1" and "System-2".
						if (containerId != 0)
						{
							++containerNoIndex;
						}
						rowGroupContainerOfIDs[containerId] = rowGroupContainer;
					} else
					{
						rowGroupContainerTag = (RowGroupContainerTag)rowGroupContainer.Tag;
					}
					// Always non-null here: it is either created above or read back from the
					// stored row's tag.
					if (rowGroupContainerTag != null)
					{
						DataGridViewRow rowGroupBaseFloor = null;
						RowGroupBaseFloorTag rowGroupBaseFloorTag = null;
						// Tuple keys compare by value, so the same floor and container reuse one
						// header row.
						Tuple<string, uint> key = new Tuple<string, uint>(baseFloorName, containerId);
						if (!rowGroupBaseFloorOfIDs.TryGetValue(key, out rowGroupBaseFloor))
						{
							// A new floor header goes directly under its container header, so a
							// floor group created later sits above groups already under that
							// container.
							areaDataGridView.Rows.Insert(rowGroupContainer.Index + 1, 1);
							rowGroupBaseFloor = areaDataGridView.Rows[rowGroupContainer.Index + 1];

							rowGroupBaseFloor.DefaultCellStyle.BackColor = System.Drawing.Color.FromKnownColor(KnownColor.AliceBlue);
							rowGroupBaseFloor.DefaultCellStyle.Font = new Font(areaDataGridView.Font, FontStyle.Bold);
							rowGroupBaseFloor.Cells[0].Value = baseFloorName;
							rowGroupBaseFloor.Cells[1].Value = "";
							rowGroupBaseFloor.Cells[2].Value = "";
							rowGroupBaseFloor.Cells[3].Value = "";
							Debug.Assert(rowGroupBaseFloor.Cells[3] is DataGridViewCustomTextCell);
							((DataGridViewCustomTextCell)rowGroupBaseFloor.Cells[3]).ShowDropDownButton = false;
							rowGroupBaseFloor.Cells[4].Value = "";
							Debug.Assert(rowGroupBaseFloor.Cells[4] is DataGridViewCustomTextCell);
							((DataGridViewCustomTextCell)rowGroupBaseFloor.Cells[4]).ShowTextButton = false;
							rowGroupBaseFloorTag = new RowGroupBaseFloorTag(containerId, baseFloorName);
							String name;
							name = "SimulationMainSmokeExhaustAreaSettingPanel.FloorCollapsed.";
							rowGroupBaseFloorTag.IsCollapsed = document.Settings.GetBoolean(name + rowGroupBaseFloorTag.ContainerID + "." + rowGroupBaseFloorTag.BaseFloorName, defaultValue: false);
							rowGroupBaseFloor.Tag = rowGroupBaseFloorTag;

							rowGroupBaseFloorOfIDs[key] = rowGroupBaseFloor;
						} else
						{
							rowGroupBaseFloorTag = (RowGroupBaseFloorTag)rowGroupBaseFloor.Tag;
						}

						// Each data row is inserted directly under its floor header, which is why
						// the sort above runs in descending order.
						areaDataGridView.Rows.Insert(rowGroupBaseFloor.Index + 1, 1);
						DataGridViewRow row = areaDataGridView.Rows[rowGroupBaseFloor.Index + 1];
						// A row starts hidden if either its container or its floor is collapsed.
						if (rowGroupContainerTag.IsCollapsed || rowGroupBaseFloorTag.IsCollapsed)
						{
							row.Visible = false;
						}

						// The floor name is kept in column 0 for lookups such as the area list,
						// while CellFormatting blanks it in the display.
						row.Cells[0].Value = baseFloorName;
						String appellation = null;
						if (document.TryGetParameterFromEntity(entityKey, "Appellation", ref appellation))
						{
							row.Cells[1].Value = appellation;
						}
						String room = null;
						if (document.TryGetParameterFromEntity(entityKey, "DependZoneProperty_" + "___ROOM___", ref room))
						{
							row.Cells[2].Value = room;
						}

						String smokeExhaustAreaIDStr = null;
						uint smokeExhaustAreaID = 0;
						// A missing parameter leaves the ID at 0, which CellFormatting shows as
						// "Unset" and which blocks the adjacent-area button.
						if (document.TryGetParameterFromEntity(entityKey, "SmokeExhaustAreaID", ref smokeExhaustAreaIDStr))
						{
							smokeExhaustAreaID = ValleLia.Math.StringConvert.ToUInt32(smokeExhaustAreaIDStr);
							row.Cells[3].Value = smokeExhaustAreaID;
						}
						String adjacentSmokeExhaustAreaNames = null;
						if (document.TryGetParameterFromEntity(entityKey, "AdjacentSmokeExhaustAreaNames", ref adjacentSmokeExhaustAreaNames))
						{
							row.Cells[4].Value = adjacentSmokeExhaustAreaNames;
						}

						// The tag carries the area ID read at build time; the highlight and the
						// edit commands read it from here rather than from the cell.
						row.Tag = new RowTag(entityKey, baseFloorName, containerId, smokeExhaustAreaID);
					}
				}
			}
			// Inserting rows can select one; clearing it leaves the rebuilt grid with no
			// selection.
			this.areaDataGridView.ClearSelection();
			// Scroll position is restored only when the old top index still exists in the new row
			// count.
			if (firstDisplayedScrollingRowIndex >= 0 && firstDisplayedScrollingRowIndex < this.areaDataGridView.RowCount)
			{
				this.areaDataGridView.FirstDisplayedScrollingRowIndex = firstDisplayedScrollingRowIndex;
			}

			this.skipEvent = prev;
		}

		/// <summary>
		/// Orders diffuser keys by the index stored in document settings under
		/// "SmokeExhaustSortIndex.&lt;external&gt;:&lt;entity&gt;", with -1 when none is stored.
		/// Keys without a stored index come first, and the rest go from high to low.
		/// </summary>
		private int DiffuserSortComparison(ValleLia.Tools.EntityKey a, ValleLia.Tools.EntityKey b)
		{
			String aKey = "SmokeExhaustSortIndex." + a.ExternalID + ":" + a.EntityID;
			String bKey = "SmokeExhaustSortIndex." + b.ExternalID + ":" + b.EntityID;
			Int32 aIndex = document.Settings.GetInt32(aKey, -1);
			Int32 bIndex = document.Settings.GetInt32(bKey, -1);
			// Two keys without stored indices also compare equal here.
			if (aIndex == bIndex)
			{
				return 0;
			} else if (aIndex == -1)
			{
				return -1;
			} else if (bIndex == -1)
			{
				return 1;
			}
			// Higher index first; for example, a=3 and b=8 gives 5, so b sorts before a.
			return bIndex - aIndex;
		}

		/// <summary>
		/// Hides the parts-search rubber and resets every entity coloured by the last
		/// ShowSelectRubber; the redraw runs only if something was coloured.
		/// </summary>
		public void HideSelectRubber()
		{
			// The rubber is hidden on every call, even when no entity colour needs resetting.
			document.HideRubberOfPartsSearch(true);
			if (prevShowRubberEntityKeySet.Count > 0)
			{
				foreach (ValleLia.Tools.EntityKey entityKey in prevShowRubberEntityKeySet)
				{
					document.SetEntityFixColor(entityKey.ExternalID, entityKey.EntityID, 0);
				}
				prevShowRubberEntityKeySet.Clear();
				document.SetRedrawLayout();
				document.RedrawShading();
			}
		}
		/// <summary>
		/// Highlights one diffuser together with every other row in the same area and the diffusers
		/// of the adjacent areas. adjacentAreaIds overrides the stored adjacency when it is
		/// non-null. The selected entity is always first in the list, so it becomes the title and
		/// the look-at target.
		/// </summary>
		public void ShowSelectRubber(ValleLia.Tools.EntityKey rubberEntity, uint smokeExhaustAreaId, List<uint> adjacentAreaIds, bool isLookAt)
		{
			ValleLia.Tools.EntityKeys rubberEntities = new ValleLia.Tools.EntityKeys();
			rubberEntities.Add(rubberEntity);

			// 可視化する吹出口を収集する
			if (smokeExhaustAreaId != 0)
			{
				// Area 0 means unset, so unset diffusers are never grouped with each other.
				foreach (DataGridViewRow row in this.areaDataGridView.Rows)
				{
					if (!(row.Tag is RowTag rowTag))
						continue;
					if (rowTag.EntityKey == rubberEntity)
					{
						continue;
					}
					if (rowTag.SmokeExhaustAreaId == smokeExhaustAreaId)
					{
						rubberEntities.Add(rowTag.EntityKey);
					}
				}
			}

			// 隣接区画の吹出口を収集する
			ValleLia.Tools.EntityKeys matchedEntityKeys = new ValleLia.Tools.EntityKeys();
			// When no area matches the ID, for example with ID 0, no adjacent diffusers are
			// collected.
			ValleLia.Tools.SmokeExhaustArea area = document.SmokeExhaustAreaSetting.get_Area(smokeExhaustAreaId);
			if (area != null)
			{
				// 該当個所を探す
				foreach (DataGridViewRow row in this.areaDataGridView.Rows)
				{
					if (!(row.Tag is RowTag rowTag))
					{
						continue;
					}
					// The caller's list is used when given, and otherwise the adjacency stored on
					// the area.
					if (adjacentAreaIds != null)
					{
						// 指定された隣接区画を探す
						if (adjacentAreaIds.Contains(rowTag.SmokeExhaustAreaId))
						{
							matchedEntityKeys.Add(rowTag.EntityKey);
						}
					} else if (area.AdjacentAreaIDs.Contains(rowTag.SmokeExhaustAreaId))
					{
						// 現在の隣接区画を探す
						matchedEntityKeys.Add(rowTag.EntityKey);
					}
				}
			}

			// 強調色を設定する
			ValleLia.Tools.EntityKeys sensors = new ValleLia.Tools.EntityKeys();
			// The selected entity stays first because rubberEntities is added before the adjacent
			// keys.
			sensors.AddRange(rubberEntities);
			sensors.AddRange(matchedEntityKeys);
			foreach (ValleLia.Tools.EntityKey entityKey in sensors)
			{
				// The same-area entities get one fixed colour code and the adjacent ones another;
				// HideSelectRubber later sets both back to 0.
				short color = 10;
				if (matchedEntityKeys.Contains(entityKey))
				{
					color = 94;
				}
				document.SetEntityFixColor(entityKey.ExternalID, entityKey.EntityID, color);
				prevShowRubberEntityKeySet.Add(entityKey);
			}

			// 可視化対象リストを作成
			List<PartsSearchPanel.SearchItem> searchItems = new List<PartsSearchPanel.SearchItem>();
			foreach (ValleLia.Tools.EntityKey entityKey in sensors)
			{
				PartsSearchPanel.SearchItem searchItem = new PartsSearchPanel.SearchItem();
				if (matchedEntityKeys.Contains(entityKey))
				{
					searchItem.RubberColor = System.Drawing.Color.Green;
				}

				String equipPoint = null;
				// An entity without a BasePoint parameter falls back to Point.Empty.
				if (document.TryGetParameterFromEntity(entityKey, "BasePoint", ref equipPoint))
				{
					searchItem.BasePoint = ValleLia.Math.Point.Parse(equipPoint);
				} else
				{
					searchItem.BasePoint = ValleLia.Math.Point.Empty;
				}

				ValleLia.Math.Box box = new ValleLia.Math.Box();
				// Without a bounding box, a box is built at the base point with Z as normal and X
				// as direction.
				if (document.TryGetBoundingBoxFromEntity(entityKey, ref box))
				{
					searchItem.Box = box;
				} else
				{
					box.Center = searchItem.BasePoint;
					box.Normal = ValleLia.Math.Point.ZVector;
					box.Vector = ValleLia.Math.Point.XVector;
					searchItem.Box = box;
				}

				searchItem.ExternalID = entityKey.ExternalID;
				searchItem.ID = entityKey.EntityID;
				// Layout 0 is used for every item, which also makes isWindowMode true below.
				searchItem.LayoutID = 0;

				String name = "";
				if (document.TryGetParameterFromEntity(entityKey, "Appellation", ref name))
				{
					searchItem.Name1 = name;
				}

				searchItems.Add(searchItem);
			}

			// 可視化対象リストから可視化対象を作成
			if (searchItems.Count >= 1)
			{
				// 先頭（選択中の吹出口）を基準にする
				PartsSearchPanel.SearchItem searchItem = searchItems[0];
				// searchItems[0] is the selected diffuser, so its name becomes the title.
				String title = searchItem.Name1;
				// The rubber is handed to the document and then shown, and a layout redraw is
				// requested.
				RubberOfPartsSearch rubberOfPartsSearch = new RubberOfPartsSearch(searchItems.ToArray(), title, true);
				document.SetPartsSearchRubberItem(rubberOfPartsSearch);
				document.HideRubberOfPartsSearch(false);
				document.SetRedrawLayout();

				// その吹出口の位置に移動する
				if (isLookAt)
				{
					// LayoutID was set to 0 above, so this is always true here.
					bool isWindowMode = searchItem.LayoutID == 0;
					document.LookAt(searchItem.BasePoint, isWindowMode, true);
				}
			}
		}

		/// <summary>
		/// Highlights the selected data row using its own area and the stored adjacency; header
		/// rows and an empty selection do nothing.
		/// </summary>
		public void ShowSelectRubber(bool isLookAt)
		{
			var rowTag = SelectedRowTag;
			if (rowTag != null)
			{
				ValleLia.Tools.EntityKey rubberEntity = rowTag.EntityKey;
				ShowSelectRubber(rubberEntity, rowTag.SmokeExhaustAreaId, null, isLookAt);
			}
		}
		#endregion

		#region イベントハンドラ

		/// <summary>
		/// 行グループの先頭列がクリックされたときに
		/// 折りたたみを切り替える
		/// </summary>
		private void AreaDataGridView_CellContentClick(Object sender, DataGridViewCellEventArgs e)
		{
			// Only clicks on column 0 of a header row toggle collapse; data rows are ignored.
			if (e.ColumnIndex == 0)
			{
				if (e.RowIndex >= 0)
				{
					if (e.RowIndex < this.areaDataGridView.Rows.Count)
					{
						// Container toggle: walks down to the next container header, setting floor
						// headers and their data rows. Visibility is set from the old state before
						// the flag flips, so a collapsed container expands and an expanded one
						// collapses.
						if (this.areaDataGridView.Rows[e.RowIndex].Tag is RowGroupContainerTag rowGroupContainerTag)
						{
							RowGroupBaseFloorTag rowGroupBaseFloorTag = null;
							// Data rows that come before any floor header are left unchanged
							// because the floor tag is still null.
							for (int i = e.RowIndex + 1; i < this.areaDataGridView.Rows.Count; ++i)
							{
								if (this.areaDataGridView.Rows[i].Tag is RowGroupContainerTag)
								{
									break;
								} else if (this.areaDataGridView.Rows[i].Tag is RowGroupBaseFloorTag)
								{
									rowGroupBaseFloorTag = (RowGroupBaseFloorTag)this.areaDataGridView.Rows[i].Tag;
									// Old state collapsed gives true, so the floor header is shown
									// again when expanding.
									this.areaDataGridView.Rows[i].Visible = rowGroupContainerTag.IsCollapsed;
								} else
								{
									if (rowGroupBaseFloorTag != null)
									{
										// When expanding, data rows reappear only if their own
										// floor is not collapsed; when collapsing, they are all
										// hidden.
										this.areaDataGridView.Rows[i].Visible = rowGroupContainerTag.IsCollapsed && !rowGroupBaseFloorTag.IsCollapsed;
									}
								}
							}
							// Assignment inside the condition: it flips the flag and tests the new
							// value. Collapsed is saved as true, and expanded removes the key so
							// the default of false applies.
							if (rowGroupContainerTag.IsCollapsed = !rowGroupContainerTag.IsCollapsed)
							{
								String key = "SimulationMainSmokeExhaustAreaSettingPanel.ContainerCollapsed.";
								this.document.Settings.set_Boolean(key + rowGroupContainerTag.ContainerID, rowGroupContainerTag.IsCollapsed);
							} else
							{
								String key = "SimulationMainSmokeExhaustAreaSettingPanel.ContainerCollapsed.";
								this.document.Settings.Remove(key + rowGroupContainerTag.ContainerID);
							}
						} else if (this.areaDataGridView.Rows[e.RowIndex].Tag is RowGroupBaseFloorTag rowGroupBaseFloorTag)
						{
							// Floor toggle: only the data rows up to the next floor or container
							// header belong to this floor.
							for (int i = e.RowIndex + 1; i < this.areaDataGridView.Rows.Count; ++i)
							{
								if (this.areaDataGridView.Rows[i].Tag is RowGroupBaseFloorTag)
								{
									break;
								} else if (this.areaDataGridView.Rows[i].Tag is RowGroupContainerTag)
								{
									break;
								} else {
									// Uses the old collapse state, so a collapsed floor shows its
									// rows and an expanded one hides them.
									this.areaDataGridView.Rows[i].Visible = rowGroupBaseFloorTag.IsCollapsed;
								}
							}
							// Same flip-and-test pattern; the settings key is made of the
							// container ID and the floor name.
							if (rowGroupBaseFloorTag.IsCollapsed = !rowGroupBaseFloorTag.IsCollapsed)
							{
								String separate = ".";
								String key = "SimulationMainSmokeExhaustAreaSettingPanel.FloorCollapsed.";
								this.document.Settings.set_Boolean(key + rowGroupBaseFloorTag.ContainerID + separate + rowGroupBaseFloorTag.BaseFloorName, rowGroupBaseFloorTag.IsCollapsed);
							} else
							{
								String separate = ".";
								String key = "SimulationMainSmokeExhaustAreaSettingPanel.FloorCollapsed.";
								this.document.Settings.Remove(key + rowGroupBaseFloorTag.ContainerID + separate + rowGroupBaseFloorTag.BaseFloorName);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// 右クリックされた行を選択してコンテキストメニューを表示する
		/// </summary>
		private void AreaDataGridView_CellMouseClick(Object sender, DataGridViewCellMouseEventArgs e)
		{
			// Column or row indices outside the grid, including header-cell hits with -1, are
			// ignored.
			if (e.ColumnIndex < 0)
				return;
			if (e.ColumnIndex >= areaDataGridView.Columns.Count)
				return;
			if (e.RowIndex < 0)
				return;
			if (e.RowIndex >= areaDataGridView.Rows.Count)
				return;

			DataGridViewRow row = this.areaDataGridView.Rows[e.RowIndex];
			if (row == null)
				return;

			// A right click selects the row under the pointer first, so the menu commands act on
			// that row.
			if ((e.Button & MouseButtons.Right) != 0)
			{
				this.areaDataGridView.ClearSelection();
				row.Selected = true;
				if (row.Visible)
				{
					this.areaDataGridView.SetCurrentCell(e.ColumnIndex, e.RowIndex);
				}
				// Header rows are selected but get no menu.
				if (!(row.Tag is RowTag))
				{
					// ContainerやBaseFloorだと右クリックメニューはいらない
					return;
				}

				// e.Location is relative to the cell, so the cell's display origin is added to
				// place the menu at the pointer.
				Point location = e.Location;
				Point screenLocation = this.areaDataGridView.PointToScreen(location);
				Rectangle rect = this.areaDataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
				Point nonScrollLocation = rect.Location;
				// Offsetting the screen point by the cell's top-left corner turns the
				// cell-relative location into a screen position.
				screenLocation.Offset(nonScrollLocation);
				listContextMenuStrip.Show(screenLocation);
			}
		}

		/// <summary>
		/// 選択中の行が左クリックされた時に強調表示し直す
		/// </summary>
		private void AreaDataGridView_CellMouseDown(Object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.ColumnIndex < 0)
				return;
			if (e.ColumnIndex >= areaDataGridView.Columns.Count)
				return;
			if (e.RowIndex < 0)
				return;
			if (e.RowIndex >= areaDataGridView.Rows.Count)
				return;
			if (this.areaDataGridView.Rows[e.RowIndex] == null)
				return;

			if ((e.Button & MouseButtons.Left) != 0)
			{
				// Clicking the row that is already selected raises no SelectionChanged event, so
				// the highlight and look-at are rerun here.
				if (this.areaDataGridView.SelectedRowIndex == e.RowIndex)
				{
					// 選択している行のクリック時のみイベント発行
					this.SelectionChanged(isEnabledLookAt: true);
				}
			}
		}

		/// <summary>
		/// テーブルの行の表示を整形する
		/// </summary>
		private void AreaDataGridView_CellFormatting(Object sender, DataGridViewCellFormattingEventArgs e)
		{
			if (e.RowIndex < 0)
				return;
			// Only the floor column and the area column are formatted; the other columns show
			// their raw values.
			if (e.ColumnIndex != 0
				&& e.ColumnIndex != 3
				)
			{
				return;
			}

			object obj = this.areaDataGridView.Rows[e.RowIndex].Tag;
			// Header rows show their label in both formatted columns, "Unset system" for container
			// 0 and "System-N" otherwise.
			if (obj is RowGroupContainerTag)
			{
				RowGroupContainerTag rowGroupContainerTag = (RowGroupContainerTag)obj;
				if (e.ColumnIndex <= 4)
				{
					// The label comes from the tag, not from the floor name stored in the cell.
					e.Value = (rowGroupContainerTag.ContainerID == 0) ? "Unset system" : "System-" + rowGroupContainerTag.Number;
					e.FormattingApplied = true;
				}
			} else if (obj is RowGroupBaseFloorTag)
			{
				RowGroupBaseFloorTag rowGroupBaseFloorTag = (RowGroupBaseFloorTag)obj;
				if (e.ColumnIndex <= 4)
				{
					e.Value = rowGroupBaseFloorTag.BaseFloorName;
					e.FormattingApplied = true;
				}
			} else if (e.ColumnIndex == 0)
			{
				// Data rows keep the floor name as the cell value but display it blank.
				e.Value = "";
				e.FormattingApplied = true;
			} else if (e.ColumnIndex == 3)
			{
				obj = this.areaDataGridView.Rows[e.RowIndex].Tag;
				if (obj is RowTag)
				{
					// The cell stores the area ID as a uint; any other value, or none, is treated
					// as 0 and shows "Unset" unless an area with ID 0 exists.
					uint id = e.Value is uint valueId ? valueId : 0;
					var area = document.SmokeExhaustAreaSetting.get_Area(id);
					if (area != null)
					{
						e.Value = area.Name;
					} else
					{
						e.Value = "Unset";
					}
					e.FormattingApplied = true;
				}
			}
		}

		/// <summary>
		/// 排煙区画のドロップダウン ボタンが押された時
		/// → ドロップダウンが表示される
		/// </summary>
		private void AreaDataGridView_SmokeExhaustAreaCell_DropDownButtonClicked(Object sender, DataGridViewCellEventArgs e)
		{
			DataGridViewRow row = this.areaDataGridView.Rows[e.RowIndex];
			if (row == null)
				return;
			DataGridViewCell cell = row.Cells[e.ColumnIndex];
			if (cell == null)
				return;
			// 「ドロップダウン ボタン」の Rectangle を得る
			var rect = this.areaDataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, cutOverflow: true);
			var screenOrigin = this.areaDataGridView.PointToScreen(new Point(0, 0));
			rect.Offset(screenOrigin); // スクリーン座標に変換
			// The list is looked up by the floor name stored in column 0 of the clicked row.
			List<ValleLia.Tools.SmokeExhaustArea> smokeExhaustAreas = document.SmokeExhaustAreaSetting.GetAreasByBaseFloorName(row.Cells[0].Value.ToString());
			// The invalid area at index 0 gives the user a way to clear the assignment.
			smokeExhaustAreas.Insert(0, ValleLia.Tools.SmokeExhaustArea.CreateInvalidSmokeExhaustArea());
			// A cell without a uint value counts as 0 when finding the current item.
			uint tag = cell.Value is uint cellId ? cellId : 0;
			var dropDown = new DropDownFormListBox();
			dropDown.Tag = new Tuple<List<ValleLia.Tools.SmokeExhaustArea>, DataGridViewCell>(smokeExhaustAreas, cell);
			dropDown.SetDropDownItems(smokeExhaustAreas);
			dropDown.SelectedIndex = 0;
			// If no ID matches, index 0 stays selected; if several match, the last one wins.
			for (int i = 0; i < smokeExhaustAreas.Count; ++i)
			{
				// 現在の排煙区画がインデックスいくつのアイテムなのか調べる
				if (smokeExhaustAreas[i].ID == tag)
				{
					dropDown.SelectedIndex = i;
				}
			}

			dropDown.CalcBounds(rect);
			// The list and the cell travel with the drop-down in its Tag, so the Selected handler
			// knows which cell to update.
			dropDown.Selected += AreaDataGridView_SmokeExhaustAreaCell_DropDownSelected;
			dropDown.Show(this.areaDataGridView);
		}

		/// <summary>
		/// 排煙区画のドロップダウンで選択された時
		/// ドロップダウンが閉じた後。
		/// </summary>
		private void AreaDataGridView_SmokeExhaustAreaCell_DropDownSelected(Object sender, SelectedIndexEventArgs e)
		{
			// Reads back the area list and the target cell that the drop-down handler stored in
			// the Tag.
			DropDownFormListBox dropDown = (DropDownFormListBox)sender;
			Tuple<List<ValleLia.Tools.SmokeExhaustArea>, DataGridViewCell> tag = ((Tuple<List<ValleLia.Tools.SmokeExhaustArea>, DataGridViewCell>)dropDown.Tag);
			var smokeExhaustAreaItems = tag.Item1;
			var cell = tag.Item2;

			// An index outside the list, for example a cancelled choice, leaves the cell and the
			// model unchanged.
			if (e.Index >= 0 && e.Index < smokeExhaustAreaItems.Count)
			{
				uint smokeExhaustAreaId = smokeExhaustAreaItems[e.Index].ID;
				cell.Value = smokeExhaustAreaId;

				// The floor name comes from the hidden column-0 value of the cell's row.
				String baseFloorName = cell.OwningRow.Cells[0].Value.ToString();
				ValleLia.Tools.EntityKey entityKey = ((RowTag)cell.OwningRow.Tag).EntityKey;
				// Builds a parameter-change command; for example, entity 15 on floor "1F" given
				// area 3 gives
				// "Cmd.Common.ParameterChange|ID|15||SmokeExhaustAreaIDForProperty|1F|3".
				String command = "Cmd.Common.ParameterChange" + "|" + "ID" + "|" + entityKey.EntityID + "||" + "SmokeExhaustAreaIDForProperty" + "|" + baseFloorName + "|" + smokeExhaustAreaId;
				this.document.OnCommand(command);
				// The row is reselected with events suppressed, so only the explicit
				// ShowSelectRubber call below draws the highlight.
				skipEvent = true;
				SelectedDiffuserEntityKey = entityKey;
				skipEvent = false;
				// The drawing is redrawn without moving the view, because the user is editing in
				// place.
				ShowSelectRubber(isLookAt: false);
			}
		}

		/// <summary>
		/// Opens the adjacent-area setting by sending a command that carries the area ID, the
		/// entity key and the cell's screen rectangle.
		/// </summary>
		private void AreaDataGridView_SmokeAdjacentAreaCell_TextButtonClicked(Object sender, DataGridViewCellEventArgs e)
		{
			DataGridViewRow row = this.areaDataGridView.Rows[e.RowIndex];
			if (row == null)
				return;
			if (row.Cells[e.ColumnIndex] == null)
				return;
			// Only data rows show this button, so the tag is a RowTag here.
			RowTag rowTag = (RowTag)row.Tag;
			if (rowTag.SmokeExhaustAreaId == 0)
			{
				return; // 排煙区画がセットされていないなら使えない
			}
			// 「ドロップダウン ボタン」の Rectangle を得る
			var rect = this.areaDataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, cutOverflow: true);
			var screenOrigin = this.areaDataGridView.PointToScreen(new Point(0, 0));
			rect.Offset(screenOrigin); // スクリーン座標に変換
			// Shifted left by 7 device pixels so the list lines up with the cell text.
			rect.X -= Application.DpiHelper.ToDevice(7);    // ドロップダウンリストだけ移動するため、もともとのテキストと重なるように移動
			List<ValleLia.Tools.SmokeExhaustArea> smokeExhaustAreas = document.SmokeExhaustAreaSetting.GetAreasByBaseFloorName(row.Cells[0].Value.ToString());
			smokeExhaustAreas.Insert(0, ValleLia.Tools.SmokeExhaustArea.CreateInvalidSmokeExhaustArea());

			int height = rect.Height;
			int width = rect.Width;
			int y = rect.Y;
			int x = rect.X;
			ValleLia.Tools.EntityKey facilityEntityKey = rowTag.EntityKey;
			uint facilityEntityId = facilityEntityKey.EntityID;
			ValleLia.Tools.EntityKey diffuserEntityKey = rowTag.EntityKey;
			uint diffuserExternalId = diffuserEntityKey.ExternalID;
			uint smokeExhaustAreaId = rowTag.SmokeExhaustAreaId;
			// For example, area 3, external ID 2, entity 15 and rectangle (100,200,80,20) give
			// "|3|2,15|100,200,80,20,", with a trailing comma.
			String arg = "|" + smokeExhaustAreaId + "|" + diffuserExternalId + "," + facilityEntityId + "|" + x + "," + y + "," + width + "," + height + ",";
			String command = "Cmd.Facility.SmokeExhaustAreaAdjacentSetting" + arg;
			this.document.OnCommand(command);
		}

		/// <summary>
		/// 吹出口設定のセルを含む行が選択された時
		/// </summary>
		private void AreaDataGridView_SelectionChanged(Object sender, EventArgs e)
		{
			// The look-at setting still depends on the fit checkbox inside ShowSelectRubber.
			SelectionChanged(isEnabledLookAt: true);

			// Add and Edit are enabled for any selected row, headers included; their handlers do
			// nothing without a data row.
			Boolean isEmpty = this.areaDataGridView.SelectedRows.Count == 0;
			this.areaAddButton.Enabled = !isEmpty;
			this.areaEditButton.Enabled = !isEmpty;
		}

		/// <summary>
		/// 行移動を行う前に呼び出される。行移動を行うかのキャンセルが可能。
		/// </summary>
		private void AreaDataGridView_RowsMoveStart(Object sender, DataGridViewRowsMoveStartEventArgs e)
		{
			// A single header row cannot start a move; multi-row moves are not checked here.
			if (e.RowIndexes.Length == 1)
			{
				int rowIndex = e.RowIndexes[0];
				DataGridViewRow row = this.areaDataGridView.Rows[rowIndex];
				if (!(row.Tag is RowTag))
					e.Cancel = true;
			}
		}

		/// <summary>
		/// 行ドラッグドロップ中に呼び出される。行挿入の許可を決められる。
		/// </summary>
		private void AreaDataGridView_RowsMove(Object sender, DataGridViewRowsMoveEventArgs e)
		{
			// Allows a drop only onto a data row in the same floor and container as the moving
			// row.
			if (e.RowIndexes.Length == 1)
			{
				int rowIndex = e.RowIndexes[0];
				DataGridViewRow movingRow = this.areaDataGridView.Rows[rowIndex];
				if (!(movingRow.Tag is RowTag movingRowTag))
				{
					e.RowsMove = false;
					return;
				}

				// The target index counts the moving row, so for a downward move the row that will
				// sit above the drop point is one less: moving row 4 to target 8 is checked
				// against row 7.
				int targetRowIndex = e.TargetRowIndex;
				if (e.TargetRowIndex > e.RowIndexes[0])
				{
					targetRowIndex += -1;
				}
				// Clamped so that a drop past the last row is checked against the last row.
				if (targetRowIndex >= this.areaDataGridView.Rows.Count)
				{
					targetRowIndex = this.areaDataGridView.Rows.Count - 1;
				}
				// A drop onto a header row is refused.
				RowTag targetRowTag = this.areaDataGridView.Rows[targetRowIndex].Tag as RowTag;
				if (targetRowTag == null)
				{
					e.RowsMove = false;
					return;
				}

				// Rows cannot cross floor or container groups, since UpdateDataGridView rebuilds
				// the groups from entity data, not from the order in the grid.
				if (movingRowTag.BaseFloorName != targetRowTag.BaseFloorName ||
					movingRowTag.ContainerID != targetRowTag.ContainerID)
				{
					e.RowsMove = false;
				}
			}
		}

		/// <summary>
		/// 行の移動が終わったら呼ばれる。
		/// 並び順を保存する。
		/// </summary>
		private void AreaDataGridView_RowsMoveInserted(Object sender, DataGridViewRowsMoveInsertEventArgs e)
		{
			// Every data row's absolute grid index is saved, header rows included in the count;
			// only relative order matters to DiffuserSortComparison, so the gaps have no effect.
			for (int i = 0; i < areaDataGridView.Rows.Count; ++i)
			{
				RowTag movingRowTag = this.areaDataGridView.Rows[i].Tag as RowTag;
				if (movingRowTag != null)
				{
					String separate = ":";
					String key = "SmokeExhaustSortIndex." + movingRowTag.EntityKey.ExternalID + separate + movingRowTag.EntityKey.EntityID;
					// Same key format that DiffuserSortComparison reads.
					document.Settings.set_Int32(key, i);
				}
			}
		}

		private void AreaDataGridView_ColumnWidthChanged(Object sender, DataGridViewColumnEventArgs e)
		{
			// Widths applied in the constructor or during a rebuild are not written back.
			if (!isInitialized)
				return;
			if (skipEvent)
				return; // UpdateDataGridViewなどからの変更時

			// Same filter as the constructor: fixed and fill columns have no saved width.
			if (e.Column.AutoSizeMode == DataGridViewAutoSizeColumnMode.None)
				return;
			if (e.Column.AutoSizeMode == DataGridViewAutoSizeColumnMode.Fill)
				return;

			String key = "SimulationMainSmokeExhaustAreaSettingPanel.ColumnWidth.";
			Application.Parameters.SetDots(key + e.Column.Name, e.Column.Width);
		}

		/// <summary>
		/// セルのない部分がクリックされたら選択を解除する
		/// </summary>
		private void AreaDataGridView_MouseDown(Object sender, MouseEventArgs e)
		{
			// Only left and right clicks are handled.
			if ((e.Button & MouseButtons.Left) == 0 && (e.Button & MouseButtons.Right) == 0)
				return;

			// HitTest returns the grid area under the pointer; None means empty space below or
			// beside the cells.
			System.Windows.Forms.DataGridView.HitTestInfo hit = this.areaDataGridView.HitTest(e.X, e.Y);
			if (hit == null)
				return;

			// A click on empty space clears the selection.
			if (hit.Type == DataGridViewHitTestType.None)
			{
				this.areaDataGridView.ClearSelection();
			}
		}

		/// <summary>
		/// タイトル行の描き直し
		/// </summary>
		private void AreaDataGridView_CellPainting(Object sender, DataGridViewCellPaintingEventArgs e)
		{
			// Header rows are painted as one continuous band showing a collapse box and a label;
			// data rows use default painting.
			if (e.RowIndex >= 0 && e.RowIndex < this.areaDataGridView.Rows.Count)
			{
				Boolean isRowGroupContainer = this.areaDataGridView.Rows[e.RowIndex].Tag is RowGroupContainerTag;
				Boolean isRowGroupBaseFloor = this.areaDataGridView.Rows[e.RowIndex].Tag is RowGroupBaseFloorTag;

				Boolean isCollapsed = false;
				if (isRowGroupContainer)
				{
					isCollapsed = ((RowGroupContainerTag)this.areaDataGridView.Rows[e.RowIndex].Tag).IsCollapsed;
				}
				else if (isRowGroupBaseFloor)
				{
					isCollapsed = ((RowGroupBaseFloorTag)this.areaDataGridView.Rows[e.RowIndex].Tag).IsCollapsed;
				}
				else
				{
					return;
				}

				// Selected header rows switch to the grid's selection colours.
				Color foreColor = this.areaDataGridView.DefaultCellStyle.ForeColor;
				Color backColor = System.Drawing.Color.FromKnownColor(isRowGroupContainer ? KnownColor.PowderBlue : KnownColor.AliceBlue);
				if ((e.State & DataGridViewElementStates.Selected) != 0)
				{
					foreColor = this.areaDataGridView.DefaultCellStyle.SelectionForeColor;
					backColor = this.areaDataGridView.DefaultCellStyle.SelectionBackColor;
				}

				// 背景消去
				Rectangle rect = e.CellBounds;
				// Each cell's background is filled first, so every cell in the row gets the same
				// band colour.
				ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, rect, backColor);

				// 折りたたみ窓
				if (e.ColumnIndex == 0)
				{
					// The box is 11 device pixels, centred vertically, with the same gap from the
					// left; for a 22-pixel row the gap is (22-11)/2 = 5.
					int Radious = Application.DpiHelper.ToDevice(11);
					int delta = (rect.Height - Radious) / 2;
					int x = rect.X + delta;
					delta = (rect.Height - Radious) / 2;
					int y = rect.Y + delta;
					// Floor headers are indented 13 device pixels under their container.
					if (isRowGroupBaseFloor)
					{
						x += Application.DpiHelper.ToDevice(13);
					}
					if (isCollapsed)
					{
						ValleLia.Forms.ControlPaint.DrawPlusBoxIcon(e.Graphics, foreColor, backColor, x, y, Radious);
					} else
					{
						ValleLia.Forms.ControlPaint.DrawMinusBoxIcon(e.Graphics, foreColor, backColor, x, y, Radious);
					}
				}

				// 内容
				DataGridViewCell labelColumn = this.areaDataGridView.Rows[e.RowIndex].Cells[0];
				Rectangle targetRect = rect;
				// The text rectangle is widened to span the whole row, so each cell draws its part
				// of one row-wide label. With column widths 80 and 100 before column 2, painting
				// column 2 moves X left by 180.
				for (int i = 0; i < e.ColumnIndex; ++i)
				{
					int align = this.areaDataGridView.Columns[i].Width;
					targetRect.X -= align;
					targetRect.Width += align;
				}
				// The widths of the columns to the right are added so the label can run into them.
				for (int i = e.ColumnIndex + 1; i < this.areaDataGridView.ColumnCount; ++i)
				{
					int align = this.areaDataGridView.Columns[i].Width;
					targetRect.Width += align;
				}
				// The 18 device-pixel margin leaves room for the collapse box.
				int margin = Application.DpiHelper.ToDevice(18);	// 余白
				targetRect.X += margin;
				targetRect.Width -= margin;
				if (isRowGroupBaseFloor)
				{
					int indent = Application.DpiHelper.ToDevice(13);
					targetRect.X += indent;
					targetRect.Width -= indent;
				}

				// The label is always cell 0's formatted value, which CellFormatting turns into
				// the system or floor label.
				var strValue = labelColumn.FormattedValue;
				ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, strValue.ToString(), e.CellStyle.Font, targetRect, foreColor, backColor);

				// Marks the cell as painted, so default painting does not draw over the band.
				e.Handled = true;

			}
		}

		/// <summary>
		/// 選択時に位置へ移動するかの設定を保存する
		/// </summary>
		private void FitCheckBox_CheckedChanged(Object sender, EventArgs e)
		{
			String key;
			key = "SimulationMainSmokeExhaustAreaSettingPanel.LookAt";
			// Saved in the application parameters, not in the document, and read back by the
			// constructor.
			Application.Parameters.set_Boolean(key, fitCheckBox.Checked);
		}

		/// <summary>
		/// 全ての折りたたみグループを展開
		/// </summary>
		private void PlusButton_ButtonClick(Object sender, EventArgs e)
		{
			// Expands every group and shows all header and data rows; the keys of groups that were
			// collapsed are removed so they load as expanded.
			foreach (DataGridViewRow row in this.areaDataGridView.Rows)
			{
				if (row.Tag is RowGroupContainerTag rowGroupContainerTag)
				{
					if (rowGroupContainerTag.IsCollapsed)
					{
						rowGroupContainerTag.IsCollapsed = false;

						String key = "SimulationMainSmokeExhaustAreaSettingPanel.ContainerCollapsed.";
						this.document.Settings.Remove(key + rowGroupContainerTag.ContainerID);
					}
				}
				else if (row.Tag is RowGroupBaseFloorTag rowGroupBaseFloorTag)
				{
					if (rowGroupBaseFloorTag.IsCollapsed)
					{
						rowGroupBaseFloorTag.IsCollapsed = false;
						String separate = ".";
						String key = "SimulationMainSmokeExhaustAreaSettingPanel.FloorCollapsed.";
						this.document.Settings.Remove(key + rowGroupBaseFloorTag.ContainerID + separate + rowGroupBaseFloorTag.BaseFloorName);
					}
					// Floor headers and data rows are shown; container rows are never hidden, so
					// they need no change.
					row.Visible = true;
				}
				else if (row.Tag is RowTag)
				{
					row.Visible = true;
				}
			}
		}

		/// <summary>
		/// 全ての折りたたみグループを折りたたむ
		/// </summary>
		private void MinusButton_ButtonClick(Object sender, EventArgs e)
		{
			// Collapses every group, hiding all floor headers and data rows so only container rows
			// stay visible.
			foreach (DataGridViewRow row in this.areaDataGridView.Rows)
			{
				if (row.Tag is RowGroupContainerTag rowGroupContainerTag)
				{
					if (!rowGroupContainerTag.IsCollapsed)
					{
						rowGroupContainerTag.IsCollapsed = true;

						String key = "SimulationMainSmokeExhaustAreaSettingPanel.ContainerCollapsed.";
						this.document.Settings.Remove(key + rowGroupContainerTag.ContainerID);
					}
				}
				else if (row.Tag is RowGroupBaseFloorTag rowGroupBaseFloorTag)
				{
					if (!rowGroupBaseFloorTag.IsCollapsed)
					{
						rowGroupBaseFloorTag.IsCollapsed = true;
						String separate = ".";
						String key = "SimulationMainSmokeExhaustAreaSettingPanel.FloorCollapsed.";
						this.document.Settings.Remove(key + rowGroupBaseFloorTag.ContainerID + separate + rowGroupBaseFloorTag.BaseFloorName);
					}
					// Floor headers are hidden along with data rows, leaving container rows only.
					row.Visible = false;
				}
				else if (row.Tag is RowTag)
				{
					row.Visible = false;
				}
			}
		}

		/// <summary>
		/// 排煙区画の追加
		/// 選択行の吹出口に排煙区画を追加します。
		/// </summary>
		private void AreaAddButton_ButtonClick(Object sender, EventArgs e)
		{
			// Sends the add-area command for the selected data row with the area cell's screen
			// rectangle, so the next window can be placed over that cell.
			var rowTag = this.SelectedRowTag;
			if (rowTag != null)
			{
				var row = this.SelectedRow;
				if (row != null)
				{
					DataGridViewCell cell = row.Cells[3];
					if (cell == null)
						return;
					// 「ドロップダウン ボタン」の Rectangle を得る
					var rect = this.areaDataGridView.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, cutOverflow: true);
					var screenOrigin = this.areaDataGridView.PointToScreen(new Point(0, 0));
					rect.Offset(screenOrigin); // スクリーン座標に変換
					// Shifted left by 6 device pixels to line up with the cell text.
					rect.X -= Application.DpiHelper.ToDevice(6);    // ドロップダウンリストだけ移動するため、もともとのテキストと重なるように移動

					int height = rect.Height;
					int width = rect.Width;
					int y = rect.Y;
					int x = rect.X;
					ValleLia.Tools.EntityKey facilityEntityKey = rowTag.EntityKey;
					uint facilityEntityId = facilityEntityKey.EntityID;
					ValleLia.Tools.EntityKey diffuserEntityKey = rowTag.EntityKey;
					uint diffuserExternalId = diffuserEntityKey.ExternalID;
					uint smokeExhaustAreaId = rowTag.SmokeExhaustAreaId;
					// The format is "|area|external,entity|x,y,w,h", with no trailing comma.
					String arg = "|" + smokeExhaustAreaId + "|" + diffuserExternalId + "," + facilityEntityId + "|" + x + "," + y + "," + width + "," + height;
					String command = "Cmd.Facility.SmokeExhaustAreaSetting.AreaAdd" + arg;
					this.document.OnCommand(command);
				}
			}
		}

		/// <summary>
		/// The context-menu item runs the same code as the Add button.
		/// </summary>
		private void AreaAddToolStripMenuItem_Click(Object sender, EventArgs e)
		{
			// パネル右クリックメニューから排煙区画を追加する処理
			AreaAddButton_ButtonClick(sender, e);
		}

		/// <summary>
		/// 排煙区画の編集
		/// 選択行の排煙区画を編集します
		/// </summary>
		private void AreaEditButton_ButtonClick(Object sender, EventArgs e)
		{
			// Same flow as the add handler; only the command name differs.
			var rowTag = this.SelectedRowTag;
			if (rowTag != null)
			{
				var row = this.SelectedRow;
				if (row != null)
				{
					DataGridViewCell cell = row.Cells[3];
					if (cell == null)
						return;
					// 「ドロップダウン ボタン」の Rectangle を得る
					var rect = this.areaDataGridView.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, cutOverflow: true);
					var screenOrigin = this.areaDataGridView.PointToScreen(new Point(0, 0));
					rect.Offset(screenOrigin); // スクリーン座標に変換
					rect.X -= Application.DpiHelper.ToDevice(6);    // ドロップダウンリストだけ移動するため、もともとのテキストと重なるように移動

					int height = rect.Height;
					int width = rect.Width;
					int y = rect.Y;
					int x = rect.X;
					ValleLia.Tools.EntityKey facilityEntityKey = rowTag.EntityKey;
					uint facilityEntityId = facilityEntityKey.EntityID;
					ValleLia.Tools.EntityKey diffuserEntityKey = rowTag.EntityKey;
					uint diffuserExternalId = diffuserEntityKey.ExternalID;
					uint smokeExhaustAreaId = rowTag.SmokeExhaustAreaId;
					String arg = "|" + smokeExhaustAreaId + "|" + diffuserExternalId + "," + facilityEntityId + "|" + x + "," + y + "," + width + "," + height;
					String command = "Cmd.Facility.SmokeExhaustAreaSetting.AreaEdit" + arg;
					this.document.OnCommand(command);
				}
			}
		}

		/// <summary>
		/// The context-menu item runs the same code as the Edit button.
		/// </summary>
		private void AreaEditToolStripMenuItem_Click(Object sender, EventArgs e)
		{
			// パネル右クリックメニューから排煙区画を編集する処理
			AreaEditButton_ButtonClick(sender, e);
		}

		/// <summary>
		/// 排煙区画の設定
		/// 排煙区画設定画面を表示します。
		/// </summary>
		private void AreaSettingButton_ButtonClick(Object sender, EventArgs e)
		{
			// Without a selected data row the command is sent with no arguments.
			String command = "Cmd.Facility.SmokeExhaustAreaSetting.AreaSetting";
			RowTag rowTag = this.SelectedRowTag;
			if (rowTag != null)
			{
				var row = this.SelectedRow;
				if (row != null && row.Cells[3] != null)
				{
					ValleLia.Tools.EntityKey facilityEntityKey = rowTag.EntityKey;
					uint facilityEntityId = facilityEntityKey.EntityID;
					ValleLia.Tools.EntityKey diffuserEntityKey = rowTag.EntityKey;
					uint diffuserExternalId = diffuserEntityKey.ExternalID;
					uint smokeExhaustAreaId = rowTag.SmokeExhaustAreaId;
					String arg = "|" + smokeExhaustAreaId + "|" + diffuserExternalId + "," + facilityEntityId;
					command += arg;
				}
			}
			// The command is sent whether or not a row is selected.
			this.document.OnCommand(command);
		}

		/// <summary>
		/// 排煙区画を自動生成します
		/// </summary>
		private void AreaAutoGetButton_ButtonClick(Object sender, EventArgs e)
		{
			// The current diffuser is remembered because the auto-create command may rebuild the
			// grid and lose the selection.
			skipEvent = true;
			ValleLia.Tools.EntityKey entityKey = SelectedDiffuserEntityKey;
			document.OnCommand("Cmd.Facility.SmokeExhaustAreaAutoCreate");  // 排煙区画の自動生成
			// The diffuser is reselected with events suppressed, so the highlight is drawn only
			// once, below.
			SelectedDiffuserEntityKey = entityKey;
			skipEvent = false;

			// The highlight is redrawn for the reselected diffuser without moving the view.
			ShowSelectRubber(isLookAt: false);

		}
		#endregion

		#region IDisposable Support
		/// <summary>
		/// Disposes the designer components when disposing is true; base disposal runs in finally,
		/// even if that throws.
		/// </summary>
		protected override void Dispose(Boolean disposing)
		{
			try
			{
				if (disposing)
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		#endregion

		/// <summary>
		/// Comparer over a fixed key-to-index map: keys in the map sort by ascending index before
		/// keys that are not in it, and two absent keys compare equal.
		/// </summary>
		public class DiffuserSortCompare : IComparer<ValleLia.Tools.EntityKey>
		{
			private Dictionary<ValleLia.Tools.EntityKey, int> indexOfEntityKeys;

			public DiffuserSortCompare(Dictionary<ValleLia.Tools.EntityKey, int> indexOfEntityKeys)
			{
				this.indexOfEntityKeys = indexOfEntityKeys;
			}

			/// <summary>
			/// Example: indices {a:2, b:5} give Compare(a,b) = -3, and a mapped key against an
			/// unmapped one gives -1.
			/// </summary>
			public int Compare(ValleLia.Tools.EntityKey x, ValleLia.Tools.EntityKey y)
			{
				int xIndex = 0;
				bool hasX = indexOfEntityKeys.TryGetValue(x, out xIndex);
				int yIndex = 0;
				bool hasY = indexOfEntityKeys.TryGetValue(y, out yIndex);
				if (hasX)
				{
					if (hasY)
					{
						// Subtraction is used as the result; it stays in range while the indices
						// are row positions.
						return xIndex - yIndex;
					}
					return -1;
				}
				// A mapped y makes x sort after it; neither mapped counts as equal.
				return hasY ? 1 : 0;
			}
		}
	}
}
