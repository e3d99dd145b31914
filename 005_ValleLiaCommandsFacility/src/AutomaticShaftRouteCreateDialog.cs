using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using DataGridViewCell = System.Windows.Forms.DataGridViewCell;
using Point = System.Drawing.Point;
using Zone = ValleLia.Drawing.Zone;
using AutomaticShaftRouteCreateSetting = ValleLia.Tools.AutomaticShaftRouteCreateSetting;
using PointF = System.Drawing.PointF;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Facility
{
	/// <summary>自動配管経路作成ダイアログクラスです。</summary>
	public partial class AutomaticShaftRouteCreateDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Main grid: column 0 holds the FloorData object, column 1 the floor height (hidden),
		/// column 2 the horizontal draw height, and every later column is one shaft created by
		/// AddShaftColumn.
		/// </summary>
		private ValleLia.Forms.Controls.DataGridView dataGridView;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private ValleLia.Forms.Controls.FlatButton flowItemSettingButton;
		private ValleLia.Forms.Controls.FlatButton flowTrajectoryViewButton;
		private ValleLia.Forms.Controls.FlatButton shaftItemSettingButton;
		private ValleLia.Forms.Controls.SplitContainer splitContainer1;
		/// <summary>
		/// Flow grid: column 0 is a check flag that mirrors row selection, column 1 holds the
		/// FlowItem, and column 2 is an enabled flag; disabled rows cannot be checked.
		/// </summary>
		private ValleLia.Forms.Controls.DataGridView flowDataGridView;
		private ValleLia.Forms.Controls.Label label1;
		private ValleLia.Forms.Controls.FlatButton flowCheckAllButton;
		private ValleLia.Forms.Controls.FlatButton flowUncheckAllButton;
		private ValleLia.Forms.Controls.Label label2;
		private System.Windows.Forms.RadioButton flowEditRadioButton;
		private System.Windows.Forms.RadioButton roomEditRadioButton;
		private ValleLia.Forms.Controls.FlatRadioButton flowEditDrawRadioButton;
		private ValleLia.Forms.Controls.FlatRadioButton flowEditRemoveRadioButton;
		private System.Windows.Forms.Panel flowEditPanel;
		private ValleLia.Forms.Controls.FlatButton roomsViewButton;
		private FlatButton optionButton;
		private System.Windows.Forms.CheckBox showOtherFlowCheckBox;
		private DataGridViewCustomTextColumn floorNameColumn;
		private DataGridViewCustomTextColumn floorHeightColumn;
		private DataGridViewCustomTextColumn horizonDrawHeightColumn;
		private System.Windows.Forms.DataGridViewCheckBoxColumn flowCheckColumn;
		private DataGridViewCustomTextColumn flowNameColumn;
		private System.Windows.Forms.DataGridViewCheckBoxColumn enabledColumn;
		private FlatButton flowRemoveAllFlatButton;
		private ValleLia.Forms.Controls.FlatRadioButton flowEditCellRadioButton;

		private System.ComponentModel.Container components;

		/// <summary>自動配管経路作成ダイアログクラスのコンストラクタです。</summary>
		public AutomaticShaftRouteCreateDialog(ValleLia.Databases.Document document, ValleLia.Tools.AutomaticShaftRouteCreateSetting databaseAutomaticShaftRouteCreateSetting, ValleLia.Tools.AutomaticShaftRouteCreateSetting automaticShaftRouteCreateSetting)
		{
			// Must run first, because the lines below subscribe to events of columns that
			// InitializeComponent creates.
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			// Overrides the FormBorderStyle.None that InitializeComponent sets, so the dialog ends
			// up resizable.
			this.FormBorderStyle = FormBorderStyle.Sizable;

			// These events belong to the custom column types, so they are hooked here rather than
			// in the designer wiring.
			this.flowNameColumn.CellContentPainting += this.FlowDataGridView_CellContentPainting;

			this.horizonDrawHeightColumn.TextButtonClicked += this.DataGridView_HorizonDrawHeightCellTextButtonClicked;

			//
			this.document = document;
			// Kept unchanged so FormClosing can compare it with the setting rebuilt from the grids
			// and detect edits.
			this.backupDatabaseAutomaticShaftRouteCreateSetting = databaseAutomaticShaftRouteCreateSetting;

			// 現在のデータベース上に存在する部屋情報から、フロアと部屋名からそれに一致する部屋リストへの辞書を作成しておく
			this.roomEntityKeyByBaseFloorAndRoomNames = new Dictionary<Tuple<string, string>, EntityKeys>();
			// Several rooms can share one floor name and room name, so each key maps to a list of
			// EntityKeys. GetMostProperRoomEntityKey later uses this list to map a copied room
			// onto the room of the same name on the target floor. Rooms created after construction
			// are not in this lookup.
			foreach(Zone room in this.document.GetRoomList(true)) {
				Tuple<string, string> t = new Tuple<string, string>(room.BaseFloorName, room.ZoneName);

				EntityKeys entityKeys = null;
				if(!this.roomEntityKeyByBaseFloorAndRoomNames.TryGetValue(t, out entityKeys)) {
					entityKeys = new EntityKeys();
					this.roomEntityKeyByBaseFloorAndRoomNames[t] = entityKeys;
				}

				EntityKey entityKey = new EntityKey(room.ExternalID, room.ID);
				entityKeys.Add(entityKey);
			}

			//
			this.dataGridView.DragAutoFillDisableColumns.Add(this.floorNameColumn);
			this.dataGridView.DragAutoFillDisableColumns.Add(this.floorHeightColumn);
			this.dataGridView.DragAutoFillDisableColumns.Add(this.horizonDrawHeightColumn);

			// Row height is scaled to device pixels so rows stay readable at high DPI.
			this.dataGridView.RowTemplate.Height = (int)ValleLia.Application.DpiHelper.ToDevice(28.0);

			this.horizonDrawHeightColumn.ButtonWidth = ValleLia.Application.DpiHelper.ToDevice(20);

			//
			this.dataGridView.Columns[1].Visible = false;

			//
			this.EditMode = EditModes.RoomEdit;

			// Rows follow the reversed floor list, so row index and floor index coincide
			// throughout the dialog. Cell 0 stores the FloorData object itself, and the floor-name
			// indexer reads it back through ToString. The draw height defaults to 1000 below the
			// floor height: a floor at 3500 gets 2500. An unknown floor gets 0 and -1, and
			// CellFormatting shows the negative value as blank.
			foreach(ValleLia.Tools.FloorHeightSetting.FloorData floorData in document.FloorHeightSetting.GetReverseList()) {
				int rowIndex = this.dataGridView.Rows.Add();
				DataGridViewRow row = this.dataGridView.Rows[rowIndex];
				row.Cells[0].Value = floorData;

				double floorHeight = 0;
				string floorDataName = floorData.Name;
				if(document.FloorHeightSetting.GetFloorHeight(floorDataName, ref floorHeight)) {
					row.Cells[1].Value = floorHeight;
					double depth = floorHeight - 1000;
					row.Cells[2].Value = depth;
				}
				else {
					row.Cells[1].Value = (double)0;
					row.Cells[2].Value = (double)-1;
				}
			}

			// 最上階の水平描画高さは一つ下の階と同じにする
			if(this.dataGridView.RowCount >= 2) {
				ValleLia.Forms.Controls.DataGridView dv = this.dataGridView;
				this.dataGridView.Rows[0].Cells[2].Value = dv.Rows[1].Cells[2].Value;
			}

			this.dataGridView.ClearSelection();

			//
			this.SetAutomaticShaftRouteCreateSetting(automaticShaftRouteCreateSetting);

			//
			{
				// The grid's original selection colors are kept so the BackColorMode setter can
				// restore them when leaving the black background.
				Color c = this.dataGridView.RowsDefaultCellStyle.SelectionBackColor;
				this.backupDefaultSelectionBackColor = c;

				c = this.dataGridView.RowsDefaultCellStyle.SelectionForeColor;
				this.backupDefaultSelectionForeColor = c;
			}

			//
			this.selectionHeaderColumnIndex = -1;
			this.selectionHeaderRowIndex = -1;

			//
			this.AcquireParameters();
		}

		/// <summary>
		/// Builds and wires all controls, with texts and layout coming from the resource manager.
		/// Both grids are ReadOnly, so every value change goes through the handlers of this class.
		/// NotSelectColumns {0} makes clicks on the flow check column raise
		/// NotSelectColumnCellClick instead of selecting the row.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutomaticShaftRouteCreateDialog));
			this.splitContainer1 = new ValleLia.Forms.Controls.SplitContainer();
			this.label1 = new ValleLia.Forms.Controls.Label();
			this.flowCheckAllButton = new ValleLia.Forms.Controls.FlatButton();
			this.flowUncheckAllButton = new ValleLia.Forms.Controls.FlatButton();
			this.flowDataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.flowCheckColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.flowNameColumn = new ValleLia.Forms.Controls.DataGridViewCustomTextColumn();
			this.enabledColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.flowItemSettingButton = new ValleLia.Forms.Controls.FlatButton();
			this.flowEditRadioButton = new System.Windows.Forms.RadioButton();
			this.roomEditRadioButton = new System.Windows.Forms.RadioButton();
			this.shaftItemSettingButton = new ValleLia.Forms.Controls.FlatButton();
			this.label2 = new ValleLia.Forms.Controls.Label();
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.floorNameColumn = new ValleLia.Forms.Controls.DataGridViewCustomTextColumn();
			this.floorHeightColumn = new ValleLia.Forms.Controls.DataGridViewCustomTextColumn();
			this.horizonDrawHeightColumn = new ValleLia.Forms.Controls.DataGridViewCustomTextColumn();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.flowTrajectoryViewButton = new ValleLia.Forms.Controls.FlatButton();
			this.flowEditPanel = new System.Windows.Forms.Panel();
			this.flowRemoveAllFlatButton = new ValleLia.Forms.Controls.FlatButton();
			this.showOtherFlowCheckBox = new System.Windows.Forms.CheckBox();
			this.flowEditCellRadioButton = new ValleLia.Forms.Controls.FlatRadioButton();
			this.flowEditDrawRadioButton = new ValleLia.Forms.Controls.FlatRadioButton();
			this.flowEditRemoveRadioButton = new ValleLia.Forms.Controls.FlatRadioButton();
			this.roomsViewButton = new ValleLia.Forms.Controls.FlatButton();
			this.optionButton = new ValleLia.Forms.Controls.FlatButton();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.flowDataGridView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.flowEditPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
			this.splitContainer1.Panel1.Controls.Add(this.label1);
			this.splitContainer1.Panel1.Controls.Add(this.flowCheckAllButton);
			this.splitContainer1.Panel1.Controls.Add(this.flowUncheckAllButton);
			this.splitContainer1.Panel1.Controls.Add(this.flowDataGridView);
			this.splitContainer1.Panel1.Controls.Add(this.flowItemSettingButton);
			// 
			// splitContainer1.Panel2
			// 
			resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
			this.splitContainer1.Panel2.Controls.Add(this.flowEditRadioButton);
			this.splitContainer1.Panel2.Controls.Add(this.roomEditRadioButton);
			this.splitContainer1.Panel2.Controls.Add(this.shaftItemSettingButton);
			this.splitContainer1.Panel2.Controls.Add(this.label2);
			this.splitContainer1.Panel2.Controls.Add(this.dataGridView);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			this.label1.PathEllipsis = true;
			this.label1.UseMnemonic = false;
			// 
			// flowCheckAllButton
			// 
			resources.ApplyResources(this.flowCheckAllButton, "flowCheckAllButton");
			this.flowCheckAllButton.FlatStyle = false;
			this.flowCheckAllButton.Name = "flowCheckAllButton";
			this.flowCheckAllButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.BoxCenter;
			this.flowCheckAllButton.ButtonClick += new System.EventHandler(this.FlowCheckAllButton_ButtonClick);
			// 
			// flowUncheckAllButton
			// 
			resources.ApplyResources(this.flowUncheckAllButton, "flowUncheckAllButton");
			this.flowUncheckAllButton.FlatStyle = false;
			this.flowUncheckAllButton.Name = "flowUncheckAllButton";
			this.flowUncheckAllButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.BoxCenter;
			this.flowUncheckAllButton.ButtonClick += new System.EventHandler(this.FlowUncheckAllButton_ButtonClick);
			// 
			// flowDataGridView
			// 
			resources.ApplyResources(this.flowDataGridView, "flowDataGridView");
			this.flowDataGridView.AllowUserToAddRows = false;
			this.flowDataGridView.AllowUserToDeleteRows = false;
			this.flowDataGridView.AllowUserToResizeColumns = false;
			this.flowDataGridView.AllowUserToResizeRows = false;
			this.flowDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.flowDataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
			this.flowDataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
			this.flowDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.flowDataGridView.ColumnHeadersVisible = false;
			this.flowDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.flowCheckColumn,
            this.flowNameColumn,
            this.enabledColumn});
			this.flowDataGridView.DisplayDisabled = false;
			this.flowDataGridView.Name = "flowDataGridView";
			this.flowDataGridView.NotSelectColumns = new int[] {
        0};
			this.flowDataGridView.ReadOnly = true;
			this.flowDataGridView.RowHeadersVisible = false;
			this.flowDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.flowDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.flowDataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.FlowDataGridView_NotSelectColumnCellClick);
			this.flowDataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.FlowDataGridView_CellPainting);
			this.flowDataGridView.SelectionChanged += new System.EventHandler(this.FlowDataGridView_SelectionChanged);
			// 
			// flowCheckColumn
			// 
			resources.ApplyResources(this.flowCheckColumn, "flowCheckColumn");
			this.flowCheckColumn.Name = "flowCheckColumn";
			this.flowCheckColumn.ReadOnly = true;
			// 
			// flowNameColumn
			// 
			this.flowNameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.flowNameColumn.ButtonImageKey = null;
			this.flowNameColumn.ButtonText = null;
			this.flowNameColumn.ButtonWidth = 0;
			this.flowNameColumn.FormatString = null;
			resources.ApplyResources(this.flowNameColumn, "flowNameColumn");
			this.flowNameColumn.Name = "flowNameColumn";
			this.flowNameColumn.ReadOnly = true;
			this.flowNameColumn.ShowDropDownButton = false;
			this.flowNameColumn.ShowImageButton = false;
			this.flowNameColumn.ShowTextButton = false;
			// 
			// enabledColumn
			// 
			resources.ApplyResources(this.enabledColumn, "enabledColumn");
			this.enabledColumn.Name = "enabledColumn";
			this.enabledColumn.ReadOnly = true;
			this.enabledColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.enabledColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			// 
			// flowItemSettingButton
			// 
			resources.ApplyResources(this.flowItemSettingButton, "flowItemSettingButton");
			this.flowItemSettingButton.FlatStyle = false;
			this.flowItemSettingButton.Name = "flowItemSettingButton";
			this.flowItemSettingButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.BoxCenter;
			this.flowItemSettingButton.ButtonClick += new System.EventHandler(this.FlowItemSettingButton_ButtonClick);
			// 
			// flowEditRadioButton
			// 
			resources.ApplyResources(this.flowEditRadioButton, "flowEditRadioButton");
			this.flowEditRadioButton.Name = "flowEditRadioButton";
			this.flowEditRadioButton.TabStop = true;
			this.flowEditRadioButton.UseVisualStyleBackColor = true;
			this.flowEditRadioButton.CheckedChanged += new System.EventHandler(this.EditModeRadioButton_CheckedChanged);
			// 
			// roomEditRadioButton
			// 
			resources.ApplyResources(this.roomEditRadioButton, "roomEditRadioButton");
			this.roomEditRadioButton.Name = "roomEditRadioButton";
			this.roomEditRadioButton.TabStop = true;
			this.roomEditRadioButton.UseVisualStyleBackColor = true;
			this.roomEditRadioButton.CheckedChanged += new System.EventHandler(this.EditModeRadioButton_CheckedChanged);
			// 
			// shaftItemSettingButton
			// 
			resources.ApplyResources(this.shaftItemSettingButton, "shaftItemSettingButton");
			this.shaftItemSettingButton.FlatStyle = false;
			this.shaftItemSettingButton.Name = "shaftItemSettingButton";
			this.shaftItemSettingButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.BoxCenter;
			this.shaftItemSettingButton.ButtonClick += new System.EventHandler(this.ShaftItemSettingButton_ButtonClick);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			this.label2.PathEllipsis = true;
			this.label2.UseMnemonic = false;
			// 
			// dataGridView
			// 
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.AllowDrop = true;
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
			this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.floorNameColumn,
            this.floorHeightColumn,
            this.horizonDrawHeightColumn});
			this.dataGridView.DisplayDisabled = false;
			this.dataGridView.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.ColumnAndCell;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.ReadOnly = true;
			this.dataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.dataGridView.DragAutoFill += new ValleLia.Forms.Controls.DataGridViewDragAutoFillEventHandler(this.DataGridView_DragAutoFill);
			this.dataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.DataGridView_CellFormatting);
			this.dataGridView.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_CellMouseDown);
			this.dataGridView.CellMouseMove += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_CellMouseMove);
			this.dataGridView.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_CellMouseUp);
			this.dataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.DataGridView_CellPainting);
			this.dataGridView.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_ColumnHeaderMouseClick);
			this.dataGridView.RowHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_RowHeaderMouseClick);
			this.dataGridView.SelectionChanged += new System.EventHandler(this.DataGridView_SelectionChanged);
			this.dataGridView.DragDrop += new System.Windows.Forms.DragEventHandler(this.DataGridView_DragDrop);
			this.dataGridView.DragOver += new System.Windows.Forms.DragEventHandler(this.DataGridView_DragOver);
			this.dataGridView.DragLeave += new System.EventHandler(this.DataGridView_DragLeave);
			this.dataGridView.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.DataGridView_GiveFeedback);
			this.dataGridView.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.DataGridView_QueryContinueDrag);
			this.dataGridView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DataGridView_MouseDown);
			this.dataGridView.MouseLeave += new System.EventHandler(this.DataGridView_MouseLeave);
			this.dataGridView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.DataGridView_MouseMove);
			// 
			// floorNameColumn
			// 
			this.floorNameColumn.ButtonImageKey = null;
			this.floorNameColumn.ButtonText = null;
			this.floorNameColumn.ButtonWidth = 0;
			this.floorNameColumn.FormatString = null;
			this.floorNameColumn.Frozen = true;
			resources.ApplyResources(this.floorNameColumn, "floorNameColumn");
			this.floorNameColumn.Name = "floorNameColumn";
			this.floorNameColumn.ReadOnly = true;
			this.floorNameColumn.ShowDropDownButton = false;
			this.floorNameColumn.ShowImageButton = false;
			this.floorNameColumn.ShowTextButton = false;
			this.floorNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// floorHeightColumn
			// 
			this.floorHeightColumn.ButtonImageKey = null;
			this.floorHeightColumn.ButtonText = null;
			this.floorHeightColumn.ButtonWidth = 0;
			this.floorHeightColumn.FormatString = null;
			this.floorHeightColumn.Frozen = true;
			resources.ApplyResources(this.floorHeightColumn, "floorHeightColumn");
			this.floorHeightColumn.Name = "floorHeightColumn";
			this.floorHeightColumn.ReadOnly = true;
			this.floorHeightColumn.ShowDropDownButton = false;
			this.floorHeightColumn.ShowImageButton = false;
			this.floorHeightColumn.ShowTextButton = false;
			this.floorHeightColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// horizonDrawHeightColumn
			// 
			this.horizonDrawHeightColumn.ButtonImageKey = null;
			this.horizonDrawHeightColumn.ButtonText = "..";
			this.horizonDrawHeightColumn.ButtonWidth = 0;
			this.horizonDrawHeightColumn.FormatString = null;
			this.horizonDrawHeightColumn.Frozen = true;
			resources.ApplyResources(this.horizonDrawHeightColumn, "horizonDrawHeightColumn");
			this.horizonDrawHeightColumn.Name = "horizonDrawHeightColumn";
			this.horizonDrawHeightColumn.ReadOnly = true;
			this.horizonDrawHeightColumn.ShowDropDownButton = false;
			this.horizonDrawHeightColumn.ShowImageButton = false;
			this.horizonDrawHeightColumn.ShowTextButton = true;
			this.horizonDrawHeightColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// flowTrajectoryViewButton
			// 
			resources.ApplyResources(this.flowTrajectoryViewButton, "flowTrajectoryViewButton");
			this.flowTrajectoryViewButton.FlatStyle = false;
			this.flowTrajectoryViewButton.Name = "flowTrajectoryViewButton";
			this.flowTrajectoryViewButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.BoxCenter;
			this.flowTrajectoryViewButton.ButtonClick += new System.EventHandler(this.FlowTrajectoryViewButton_ButtonClick);
			// 
			// flowEditPanel
			// 
			resources.ApplyResources(this.flowEditPanel, "flowEditPanel");
			this.flowEditPanel.Controls.Add(this.flowRemoveAllFlatButton);
			this.flowEditPanel.Controls.Add(this.showOtherFlowCheckBox);
			this.flowEditPanel.Controls.Add(this.flowEditCellRadioButton);
			this.flowEditPanel.Controls.Add(this.flowEditDrawRadioButton);
			this.flowEditPanel.Controls.Add(this.flowEditRemoveRadioButton);
			this.flowEditPanel.Name = "flowEditPanel";
			// 
			// flowRemoveAllFlatButton
			// 
			resources.ApplyResources(this.flowRemoveAllFlatButton, "flowRemoveAllFlatButton");
			this.flowRemoveAllFlatButton.ButtonImageKey = "Cmd.Facility.AutomaticShaftRouteCreateDialog.EraseAll";
			this.flowRemoveAllFlatButton.FlatStyle = false;
			this.flowRemoveAllFlatButton.Name = "flowRemoveAllFlatButton";
			this.flowRemoveAllFlatButton.ShowImage = true;
			this.flowRemoveAllFlatButton.ShowText = false;
			this.flowRemoveAllFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.BoxCenter;
			this.flowRemoveAllFlatButton.ButtonClick += new System.EventHandler(this.FlowRemoveAllFlatButton_ButtonClick);
			// 
			// showOtherFlowCheckBox
			// 
			resources.ApplyResources(this.showOtherFlowCheckBox, "showOtherFlowCheckBox");
			this.showOtherFlowCheckBox.Name = "showOtherFlowCheckBox";
			this.showOtherFlowCheckBox.UseVisualStyleBackColor = true;
			this.showOtherFlowCheckBox.CheckedChanged += new System.EventHandler(this.ShowOtherFlowCheckBox_CheckedChanged);
			// 
			// flowEditCellRadioButton
			// 
			resources.ApplyResources(this.flowEditCellRadioButton, "flowEditCellRadioButton");
			this.flowEditCellRadioButton.ButtonImageKey = "Cmd.Facility.AutomaticShaftRouteCreateDialog.Grid";
			this.flowEditCellRadioButton.Checked = true;
			this.flowEditCellRadioButton.Name = "flowEditCellRadioButton";
			this.flowEditCellRadioButton.ShowImage = true;
			this.flowEditCellRadioButton.ShowText = false;
			this.flowEditCellRadioButton.TabStop = true;
			this.flowEditCellRadioButton.CheckedChanged += new System.EventHandler(this.FlowEditRadioButton_CheckedChanged);
			// 
			// flowEditDrawRadioButton
			// 
			resources.ApplyResources(this.flowEditDrawRadioButton, "flowEditDrawRadioButton");
			this.flowEditDrawRadioButton.ButtonImageKey = "Cmd.Facility.AutomaticShaftRouteCreateDialog.Pen";
			this.flowEditDrawRadioButton.Name = "flowEditDrawRadioButton";
			this.flowEditDrawRadioButton.ShowImage = true;
			this.flowEditDrawRadioButton.ShowText = false;
			this.flowEditDrawRadioButton.TabStop = true;
			this.flowEditDrawRadioButton.CheckedChanged += new System.EventHandler(this.FlowEditRadioButton_CheckedChanged);
			// 
			// flowEditRemoveRadioButton
			// 
			resources.ApplyResources(this.flowEditRemoveRadioButton, "flowEditRemoveRadioButton");
			this.flowEditRemoveRadioButton.ButtonImageKey = "Cmd.Facility.AutomaticShaftRouteCreateDialog.Eraser";
			this.flowEditRemoveRadioButton.Name = "flowEditRemoveRadioButton";
			this.flowEditRemoveRadioButton.ShowImage = true;
			this.flowEditRemoveRadioButton.ShowText = false;
			this.flowEditRemoveRadioButton.TabStop = true;
			this.flowEditRemoveRadioButton.CheckedChanged += new System.EventHandler(this.FlowEditRadioButton_CheckedChanged);
			// 
			// roomsViewButton
			// 
			resources.ApplyResources(this.roomsViewButton, "roomsViewButton");
			this.roomsViewButton.FlatStyle = false;
			this.roomsViewButton.Name = "roomsViewButton";
			this.roomsViewButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.BoxCenter;
			this.roomsViewButton.ButtonClick += new System.EventHandler(this.RoomsViewButton_ButtonClick);
			// 
			// optionButton
			// 
			resources.ApplyResources(this.optionButton, "optionButton");
			this.optionButton.FlatStyle = false;
			this.optionButton.Name = "optionButton";
			this.optionButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.BoxCenter;
			this.optionButton.ButtonClick += new System.EventHandler(this.OptionButton_ButtonClick);
			// 
			// AutomaticShaftRouteCreateDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.optionButton);
			this.Controls.Add(this.flowEditPanel);
			this.Controls.Add(this.roomsViewButton);
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.flowTrajectoryViewButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.KeyPreview = true;
			this.MinimizeBox = false;
			this.Name = "AutomaticShaftRouteCreateDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AutomaticShaftRouteCreateDialog_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AutomaticShaftRouteCreateDialog_FormClosed);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.AutomaticShaftRouteCreateDialog_KeyDown);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.flowDataGridView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.flowEditPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		protected override void Dispose(bool disposing)
		{
			// Disposes the component container only when disposing explicitly and when it exists.
			if(disposing && (this.components != null)) {
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}

		// シャフトのオフセット(横方向)
		private const int offsetOfShaftColumn = 3;

		// システムによるイベント抑制用
		private bool isSkipEvent;

		// ドキュメント
		private ValleLia.Databases.Document document;

		// バックアップ時の竪系統情報
		private AutomaticShaftRouteCreateSetting backupDatabaseAutomaticShaftRouteCreateSetting;

		// データベースの竪系統情報を取得する部屋の情報を、部屋を検索するのに使用するキーによって取得できる辞書
		private Dictionary<Tuple<string, string>, EntityKeys> roomEntityKeyByBaseFloorAndRoomNames;

		// 編集モード
		private enum EditModes
		{
			/// <summary>
			/// The EditMode property maps these values onto roomEditRadioButton and
			/// flowEditRadioButton.
			/// </summary>
			RoomEdit,	// 部屋編集
            FlowEdit	// フロー編集
        };

		// フロー経路の線の描画ドラッグモード
		private enum FlowDrawingEditModes
		{
			/// <summary>
			/// None corresponds to flowEditCellRadioButton, the plain cell-selection tool.
			/// </summary>
			None,	// 非編集
            Draw,	// 描画
            Remove	// 消去
        };

		// フロー経路線のドラッグモード
		private enum FlowDrawingDragModes
		{
			/// <summary>
			/// Set by CellMouseMove once a drag passes the 5-pixel threshold, and cleared by mouse
			/// up, drop and cancel.
			/// </summary>
			None,		// ドラッグ無し
            Vertical,	// 縦方向
            Horizon		// 横方向
        };

		// ドラッグのためにマウスダウンされた時点の位置情報
		private Point dragStartPos;
		/// <summary>
		/// dragStartPos holds the pressed cell as (column index, row index); dragStartPoint holds
		/// the press location relative to that cell.
		/// </summary>
		private Point dragStartPoint;

		// ヘッダー選択時クリック位置情報
		private int selectionHeaderColumnIndex;
		/// <summary>
		/// The header index a mouse-down started from, or -1; it lets CellMouseMove extend a
		/// whole-column or whole-row selection.
		/// </summary>
		private int selectionHeaderRowIndex;

		// ドラッグ開始許可
		private bool isEnabledDragStartPoint;

		// フロードラッグモード
		private FlowDrawingDragModes flowDrawingDragMode;

		// 線描画位置
		private Point drawFlowPosS;
		/// <summary>
		/// Both points use doubled coordinates along the drag axis: for column c, 2c is the left
		/// edge, 2c+1 the centre and 2c+2 the right edge, so the centre of column 4 is 9. The other
		/// axis keeps a plain cell index. When the two points are equal, no preview is drawn.
		/// </summary>
		private Point drawFlowPosE;

		//竪系統ダイアログの処理結果
		private ShaftRouteDialogResults shaftRouteDialogResult;

		private BackColorModes backColorMode;

		/// <summary>
		/// Paper follows the application's black-back color setting; White and Black force that
		/// background.
		/// </summary>
		public enum BackColorModes
		{
			/// <summary>用紙&画面</summary>
			Paper,
			/// <summary>白</summary>
			White,
			/// <summary>黒</summary>
			Black,
		}

		/// <summary>
		/// For each flow, a [shaftIndex][floorIndex] ordinal that CellContentPainting turns into an
		/// alternating pixel shift, so overlapping flows stay apart. UpdateShaftOffsetTable
		/// rebuilds both tables.
		/// </summary>
		private Dictionary<AutomaticShaftRouteCreateUtils.FlowItem, int[][]> xOffsetsDic;
		private Dictionary<AutomaticShaftRouteCreateUtils.FlowItem, int[][]> yOffsetsDic;
		private Color backupDefaultSelectionBackColor;
		private Color backupDefaultSelectionForeColor;

		public List<int> SelectedFlowIndexs
		{
			get
			{
				// Reads the check column rather than the grid's selection; the two agree once
				// FlowDataGridView_SelectionChanged has run.
				List<int> indexs = new List<int>();

				foreach(DataGridViewRow row in this.flowDataGridView.Rows) {
					if((bool)row.Cells[0].Value) {
						indexs.Add(row.Index);
					}
				}

				return indexs;
			}
			set
			{
				// Mutes the selection handler while rows are reselected one by one, so it runs
				// only once, at the end.
				this.isSkipEvent = true;

				if(value != null) {
					this.flowDataGridView.ClearSelection();

					foreach(int index in value) {
						// Indexes out of range are dropped; a null list selects every row.
						if(index >= 0 && index < this.flowDataGridView.RowCount) {
							this.flowDataGridView.Rows[index].Selected = true;
						}
					}
				}
				else {
					this.flowDataGridView.SelectAll();
				}

				this.isSkipEvent = false;

				// Copies the final selection into the check column and refreshes offsets, buttons
				// and painting.
				this.FlowDataGridView_SelectionChanged(this, null);
			}
		}

		public UInt32CollectionDictionary SelectedRoomIDs
		{
			get
			{
				// Gathers the room keys of the selected shaft cells; a key that appears in several
				// cells is added only once.
				UInt32CollectionDictionary id = new UInt32CollectionDictionary();

				foreach(DataGridViewCell cell in this.dataGridView.SelectedCells) {
					if(cell.ColumnIndex < 3) {
						continue;
					}

					EntityKey entityKey = (EntityKey)cell.Value;
					if(!id.Contains(entityKey.ExternalID, entityKey.EntityID)) {
						id.Add(entityKey.ExternalID, entityKey.EntityID);
					}
				}

				return id;
			}
		}

		public ShaftRouteDialogResults ShaftRouteDialogResult
		{
			get
			{
				return this.shaftRouteDialogResult;
			}
		}

		public Tuple<string, string> SelectedShaftNameAndFloorName
		{
			get
			{
				// Null unless the current cell is a shaft cell. Otherwise the result pairs the
				// column header (the shaft name) with the row's floor name.
				if(this.dataGridView.CurrentCell == null) {
					return null;
				}

				if(this.dataGridView.CurrentCell.ColumnIndex < 3) {
					return null;
				}

				string shaftName = this.dataGridView.Columns[this.dataGridView.CurrentCell.ColumnIndex].HeaderText;
				string floorName = this[this.dataGridView.CurrentCell.RowIndex];

				return new Tuple<string, string>(shaftName, floorName);
			}
			set
			{
				// Selects the first shaft column whose header matches Item1, in the first row
				// whose floor name matches Item2. If nothing matches, the selection stays cleared.
				this.dataGridView.ClearSelection();

				for(int columnIndex = 3; columnIndex < this.dataGridView.ColumnCount; ++columnIndex) {
					if(this.dataGridView.Columns[columnIndex].HeaderText != value.Item1) {
						continue;
					}

					if(columnIndex >= 0) {
						for(int rowIndex = 0; rowIndex < this.dataGridView.RowCount; ++rowIndex) {
							if(this[rowIndex] != value.Item2) {
								continue;
							}

							if(rowIndex >= 0) {
                                this.dataGridView.CurrentCell = this.dataGridView.Rows[rowIndex].Cells[columnIndex];
								this.dataGridView.Rows[rowIndex].Cells[columnIndex].Selected = true;
							}
							break;
						}
					}
					break;
				}
			}
		}

		private List<AutomaticShaftRouteCreateUtils.FlowItem> SelectedFlowItems
		{
			get
			{
				// Returns the checked flows in row order. Drawing and the current-table properties
				// use only element 0.
				List<AutomaticShaftRouteCreateUtils.FlowItem> flowItems = new List<AutomaticShaftRouteCreateUtils.FlowItem>();

				foreach(DataGridViewRow row in this.flowDataGridView.Rows) {
					if((bool)row.Cells[0].Value) {
						flowItems.Add((AutomaticShaftRouteCreateUtils.FlowItem)row.Cells[1].Value);
					}
				}

				return flowItems;
			}
		}

		private EditModes EditMode
		{
			get
			{
				// Any state other than the room radio being checked counts as flow edit.
				if(this.roomEditRadioButton.Checked) {
					return EditModes.RoomEdit;
				}

				return EditModes.FlowEdit;
			}
			set
			{
				// Both radios are cleared first; each Checked change raises
				// EditModeRadioButton_CheckedChanged.
				this.roomEditRadioButton.Checked = false;
				this.flowEditRadioButton.Checked = false;

				switch(value) {
					case EditModes.RoomEdit:
						this.roomEditRadioButton.Checked = true;
						break;
					case EditModes.FlowEdit:
						this.flowEditRadioButton.Checked = true;
						break;
				}
			}
		}

		private AutomaticShaftRouteCreateUtils.FlowCellTable CurrentFlowCellTable
		{
			get
			{
				var flowItems = this.SelectedFlowItems;
				// Null when no flow is checked; the drag handlers test for this before drawing
				// anything.
				if(flowItems.Count == 0) {
					return null;
				}

				return flowItems[0].FlowCellTable;
			}
		}

		private AutomaticShaftRouteCreateFlowAttribute CurrentFlowAttribute
		{
			get
			{
				var flowItems = this.SelectedFlowItems;
				if(flowItems.Count == 0) {
					return null;
				}

				return flowItems[0].FlowAttribute;
			}
		}

		[System.Runtime.CompilerServices.IndexerName("BaseFloorName")]
		private string this[int rowIndex]
		{
			get
			{
				// Floor name of a row, taken from cell 0's ToString; rowIndex must be a valid row.
				return this.dataGridView.Rows[rowIndex].Cells[0].Value.ToString();
			}
		}

		private int ShaftCount
		{
			get
			{
				// Every column after the three fixed ones is a shaft.
				return this.dataGridView.ColumnCount - 3;
			}
		}

		private int FloorCount
		{
			get
			{
				return this.dataGridView.RowCount;
			}
		}

		private bool IsCheckedFlowEdit
		{
			get
			{
				// True while the draw or the erase tool is active.
				return !(this.FlowDrawingEditMode == FlowDrawingEditModes.None);
			}
		}

		private FlowDrawingEditModes FlowDrawingEditMode
		{
			get
			{
				if(this.flowEditDrawRadioButton.Checked) {
					return FlowDrawingEditModes.Draw;
				}

				if(this.flowEditRemoveRadioButton.Checked) {
					return FlowDrawingEditModes.Remove;
				}

				return FlowDrawingEditModes.None;
			}
			set
			{
				// All three tool radios are cleared first, and the chosen one is then checked. The
				// cursor is reset so a pencil or eraser cursor does not linger.
				this.flowEditCellRadioButton.Checked = false;
				this.flowEditDrawRadioButton.Checked = false;
				this.flowEditRemoveRadioButton.Checked = false;

				switch(value) {
					case FlowDrawingEditModes.None:
						this.flowEditCellRadioButton.Checked = true;
						break;
					case FlowDrawingEditModes.Draw:
						this.flowEditDrawRadioButton.Checked = true;
						break;
					case FlowDrawingEditModes.Remove:
						this.flowEditRemoveRadioButton.Checked = true;
						break;
				}

				this.dataGridView.Cursor = this.DefaultCursor;
			}
		}

		private bool IsCheckedShowOtherFlow
		{
			get { return this.showOtherFlowCheckBox.Checked; }
			set { this.showOtherFlowCheckBox.Checked = value; }
		}

		private BackColorModes BackColorMode
		{
			get
			{
				return this.backColorMode;
			}
			set
			{
				// Sets the grid-wide row style first, then each existing cell's own style. The
				// floor and height cells get a distinct gray, and selection colors switch between
				// sky blue and the saved defaults. Cells that exist only later, such as shaft
				// columns added after this call, take the grid-wide style set here.
				this.backColorMode = value;

				if(this.IsBlackBack) {
					this.dataGridView.RowsDefaultCellStyle.BackColor = Color.Black;
					this.dataGridView.RowsDefaultCellStyle.ForeColor = Color.White;

					this.dataGridView.RowsDefaultCellStyle.SelectionBackColor = Color.LightSkyBlue;
					this.dataGridView.RowsDefaultCellStyle.SelectionForeColor = Color.Black;
				}
				else {
					this.dataGridView.RowsDefaultCellStyle.BackColor = Color.White;
					this.dataGridView.RowsDefaultCellStyle.ForeColor = Color.Black;

					this.dataGridView.RowsDefaultCellStyle.SelectionBackColor = this.backupDefaultSelectionBackColor;
					this.dataGridView.RowsDefaultCellStyle.SelectionForeColor = this.backupDefaultSelectionForeColor;

				}

				foreach(DataGridViewRow row in this.dataGridView.Rows) {
					if(this.IsBlackBack) {
						row.Cells[0].Style.BackColor = Color.DimGray;
						row.Cells[1].Style.BackColor = Color.DimGray;

						foreach(DataGridViewCell cell in row.Cells) {
							DataGridViewCellStyle newStyle = cell.Style;

							newStyle.SelectionBackColor = Color.LightSkyBlue;
							newStyle.SelectionForeColor = Color.Black;

							cell.Style = newStyle;
						}

						continue;
					}

					row.Cells[0].Style.BackColor = Color.WhiteSmoke;
					row.Cells[1].Style.BackColor = Color.WhiteSmoke;

					foreach(DataGridViewCell cell in row.Cells) {
						DataGridViewCellStyle newStyle = cell.Style;

						newStyle.SelectionBackColor = this.backupDefaultSelectionBackColor;
						newStyle.SelectionForeColor = this.backupDefaultSelectionForeColor;

						cell.Style = newStyle;
					}
				}

				// Both grids are repainted because the flow swatches and the line colors depend on
				// the background.
				this.dataGridView.Invalidate();
				this.flowDataGridView.Invalidate();
			}
		}

		private bool IsBlackBack
		{
			get
			{
				// Black mode always counts as dark; Paper counts as dark only when the
				// application's color settings use a black background.
				if((this.BackColorMode == AutomaticShaftRouteCreateDialog.BackColorModes.Black) || (this.BackColorMode == AutomaticShaftRouteCreateDialog.BackColorModes.Paper && ValleLia.Application.ColorSettings.BlackBack)) {
					return true;
				}

				return false;
			}
		}

		private Colors Colors
		{
			get
			{
				// White uses the application colors, Black the black-background colors, and Paper
				// the document database's own colors.
				switch(this.BackColorMode) {
					case AutomaticShaftRouteCreateDialog.BackColorModes.White:
						return ValleLia.Application.Colors;
					case AutomaticShaftRouteCreateDialog.BackColorModes.Black:
						return ValleLia.Application.BlackBackColors;
					default:
						return this.document.Database.Colors;
				}
			}
		}

		private static bool IsElectricOnly
		{
			get
			{
				// True when the electric option or the electric mode is on; in that case, flows on
				// non-electric purposes are shown disabled.
				if(ValleLia.Application.Info.ElectricOption || ValleLia.Application.ElectricMode) {
					return true;
				}

				return false;
			}
		}

		private void UpdateFlowEditModeButtonEnabled()
		{
			// Draw and erase need flow edit mode, at least one flow row, and at most one checked
			// flow, because dragging edits only the first checked table.
			bool enabled = (((this.EditMode == EditModes.FlowEdit) && (this.flowDataGridView.Rows.Count >= 1) && (this.SelectedFlowItems.Count <= 1)) ? true : false);

			this.flowEditDrawRadioButton.Enabled = enabled;
			this.flowEditRemoveRadioButton.Enabled = enabled;

			// Remove-all needs at least one checked flow in flow edit mode.
			this.flowRemoveAllFlatButton.Enabled = ((this.EditMode == EditModes.FlowEdit) && (this.SelectedFlowItems.Count >= 1)) ? true : false;

			// When the tools are unavailable, the tool resets to plain selection and the
			// show-other-flows option is hidden.
			if(!enabled) {
				this.showOtherFlowCheckBox.Visible = false;
				this.FlowDrawingEditMode = FlowDrawingEditModes.None;
			}

			this.flowEditPanel.Visible = ((this.EditMode == EditModes.FlowEdit) ? true : false);
		}

		private void UpdateFlowTrajectoryViewButtonEnabled()
		{
			// フロー一覧で選択されている行がある場合のみ有効にする
			this.flowTrajectoryViewButton.Enabled = (this.flowDataGridView.SelectedRows.Count > 0) ? true : false;
		}

		private void UpdateRoomViewButtonEnabled()
		{
			// Enabled only if a selected shaft cell holds a room that still exists in the
			// document.
			bool enabled = false;

			foreach(DataGridViewCell cell in this.dataGridView.SelectedCells) {
				if(cell.ColumnIndex < 3) {
					continue;
				}

				EntityKey entityKey = (EntityKey)cell.Value;
				if(entityKey.IsEmpty) {
					continue;
				}

				if(this.document.FindRoom(entityKey) == null) {
					continue;
				}

				enabled = true;
				break;
			}

			this.roomsViewButton.Enabled = enabled;
		}

		private void FlushUpdateSetting()
		{
		}

		private DataGridViewCustomTextColumn AddShaftColumn(string shaftName)
		{
			// The name is built from the current column count, so it differs from every existing
			// column name. The drop-down and image buttons are the per-cell room pickers;
			// EditModeRadioButton_CheckedChanged hides them again in flow edit mode.
			DataGridViewCustomTextColumn shaftColumn = new DataGridViewCustomTextColumn();

			shaftColumn.Name = "shaftColumn" + this.dataGridView.ColumnCount;
			shaftColumn.HeaderText = shaftName;
			shaftColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			shaftColumn.ReadOnly = true;
			shaftColumn.ShowDropDownButton = true;
			shaftColumn.ShowImageButton = true;
			shaftColumn.ButtonImageKey = "Dropper";
			shaftColumn.Width = ValleLia.Application.DpiHelper.ToDevice(100);
			shaftColumn.ButtonWidth = ValleLia.Application.DpiHelper.ToDevice(20);
			shaftColumn.ImageButtonClicked += this.DataGridView_RoomCellImageButtonClicked;
			shaftColumn.DropDownButtonClicked += this.DataGridView_RoomCellDropDownButtonClicked;
			shaftColumn.CellContentPainting += this.DataGridView_CellContentPainting;

			this.dataGridView.Columns.Add(shaftColumn);

			// Every existing row starts with EntityKey.Empty, so the (EntityKey) casts used
			// elsewhere never meet a null value; rows must exist before columns are added.
			for(int floorIndex = 0; floorIndex < this.dataGridView.RowCount; ++floorIndex) {
				this.dataGridView.Rows[floorIndex].Cells[shaftColumn.Index].Value = EntityKey.Empty;
			}

			return shaftColumn;
		}

		private void RemoveCells(List<DataGridViewCell> cells)
		{
			switch(this.EditMode) {
				//
				case EditModes.RoomEdit: {
						//
						foreach(DataGridViewCell cell in cells) {
							// In room edit mode, only the room assignment of shaft cells is
							// cleared; fixed columns are left alone.
							if(cell.ColumnIndex >= 3) {
								cell.Value = EntityKey.Empty;
							}
						}

						this.UpdateRoomViewButtonEnabled();
					} break;

				//
				case EditModes.FlowEdit: {
						List<AutomaticShaftRouteCreateUtils.FlowItem> flowItems = this.SelectedFlowItems;

						//
						foreach(DataGridViewCell cell in cells) {
							if(cell.ColumnIndex >= 3) {
								// In flow edit mode, the whole segment set of that cell is cleared
								// in every checked flow, not only in the first.
								foreach(AutomaticShaftRouteCreateUtils.FlowItem flowItem in flowItems) {
									int shaftIndex = cell.ColumnIndex - 3;
									flowItem.FlowCellTable[shaftIndex, cell.RowIndex] = AutomaticShaftRouteCreateFlowCellType.None;
								}
							}
						}

						// The offsets depend on which segments exist, so they are recomputed after
						// any change to the lines.
						this.UpdateShaftOffsetTable(this.SelectedFlowItems);
						this.UpdateFlowEditModeButtonEnabled();
					} break;
			}

			this.dataGridView.Invalidate();
		}

		private List<CellCopyData> GetCopyCellDatas(List<DataGridViewCell> cells)
		{
			List<CellCopyData> cellCopyDatas = new List<CellCopyData>();

			int copyFirstFloorIndex = -1;
			int copyFirstShaftIndex = -1;

			// Finds the top-left shaft cell of the selection. Each copied item stores its offset
			// from it: cells at (row 2, column 5) and (row 3, column 4) give the origin (2, 4) and
			// the offsets shaft 1/floor 0 and shaft 0/floor 1.
			foreach(DataGridViewCell cell in cells) {
				if(cell.ColumnIndex >= 3) {
					if(copyFirstFloorIndex < 0 || copyFirstFloorIndex > cell.RowIndex) {
						copyFirstFloorIndex = cell.RowIndex;
					}

					if(copyFirstShaftIndex < 0 || copyFirstShaftIndex > cell.ColumnIndex) {
						copyFirstShaftIndex = cell.ColumnIndex;
					}
				}
			}

			switch(this.EditMode) {
				//
				case EditModes.RoomEdit: {
						//
						foreach(DataGridViewCell cell in cells) {
							if(cell.ColumnIndex >= 3) {
								int floorIndex = cell.RowIndex - copyFirstFloorIndex;

								CellCopyDataRoom copyDataRoom = new CellCopyDataRoom(cell.ColumnIndex - copyFirstShaftIndex, floorIndex, (EntityKey)cell.Value);

								cellCopyDatas.Add(copyDataRoom);
							}
						}
					}
					break;

				//
				case EditModes.FlowEdit: {
						//
						List<Tuple<int, AutomaticShaftRouteCreateUtils.FlowItem>> visibleFlowItems = new List<Tuple<int, AutomaticShaftRouteCreateUtils.FlowItem>>();
						// Records each checked flow together with its flow-grid row index, so a
						// paste can find the same flow again by row.
						foreach(DataGridViewRow row in this.flowDataGridView.Rows) {
							if((bool)row.Cells[0].Value) {
								visibleFlowItems.Add(new Tuple<int, AutomaticShaftRouteCreateUtils.FlowItem>(row.Index, (AutomaticShaftRouteCreateUtils.FlowItem)row.Cells[1].Value));
							}
						}

						//
						foreach(DataGridViewCell cell in cells) {
							if(cell.ColumnIndex >= 3) {
								List<Tuple<int, AutomaticShaftRouteCreateFlowCellType>> cellTypeByFlows = new List<Tuple<int, AutomaticShaftRouteCreateFlowCellType>>();

								//
								foreach(Tuple<int, AutomaticShaftRouteCreateUtils.FlowItem> flowItem in visibleFlowItems) {
									int shaftIndex = cell.ColumnIndex - 3;
									// The cell's value is recorded for every checked flow, even
									// when it is None, so pasting can also erase.
									AutomaticShaftRouteCreateFlowCellType flowCellType = flowItem.Item2.FlowCellTable[shaftIndex, cell.RowIndex];

									cellTypeByFlows.Add(new Tuple<int, AutomaticShaftRouteCreateFlowCellType>(flowItem.Item1, flowCellType));
								}

								//
								int floorIndex = cell.RowIndex - copyFirstFloorIndex;
								CellCopyDataFlow copyDataFlow = new CellCopyDataFlow(cell.ColumnIndex - copyFirstShaftIndex, floorIndex, cellTypeByFlows);

								cellCopyDatas.Add(copyDataFlow);
							}
						}
					} break;
			}

			return cellCopyDatas;
		}

		private void PasteCells(List<DataGridViewCell> pasteCells, CellCopyData cellCopyData)
		{
			switch(this.EditMode) {
				//
				case EditModes.RoomEdit: {
						//
						CellCopyDataRoom copyDataRoom = cellCopyData as CellCopyDataRoom;
						if(copyDataRoom == null) {
							return;
						}

						//
						foreach(DataGridViewCell cell in pasteCells) {
							// The single copied value is written into every selected shaft cell. A
							// room is remapped to the room of the same name on the target floor,
							// and becomes Empty when no such room exists.
							if(cell.ColumnIndex >= 3) {
								if(!copyDataRoom.RoomEntityKey.IsEmpty) {
									var roomEntityKey = this.GetMostProperRoomEntityKey(copyDataRoom.RoomEntityKey, cell.OwningRow.Cells[0].Value.ToString());

									cell.Value = roomEntityKey;
								}
								else {
									cell.Value = EntityKey.Empty;
								}
							}
						}

						this.UpdateRoomViewButtonEnabled();
					} break;

				//
				case EditModes.FlowEdit: {
						//
						CellCopyDataFlow copyDataFlow = cellCopyData as CellCopyDataFlow;
						if(copyDataFlow == null) {
							return;
						}

						//
						foreach(DataGridViewCell cell in pasteCells) {
							if(cell.ColumnIndex < 3) {
								continue;
							}

							// Item1 is a flow-grid row index recorded at copy time. The value is
							// applied only if that row still exists and is checked now.
							foreach(Tuple<int, AutomaticShaftRouteCreateFlowCellType> shaftIndexAndflowCellType in copyDataFlow.CellTypeByFlows) {
								int rowIndex = shaftIndexAndflowCellType.Item1;
								if(rowIndex < 0 || rowIndex >= this.flowDataGridView.RowCount) {
									continue;
								}

								if(!(bool)this.flowDataGridView.Rows[rowIndex].Cells[0].Value) {
									continue;
								}

								// FlowCellTable indexes shafts from 0, so the three fixed columns
								// are subtracted.
								int shaftIndex = cell.ColumnIndex - 3;

								((AutomaticShaftRouteCreateUtils.FlowItem)this.flowDataGridView.Rows[rowIndex].Cells[1].Value).FlowCellTable[shaftIndex, cell.RowIndex] = shaftIndexAndflowCellType.Item2;
							}
						}

						this.UpdateShaftOffsetTable(this.SelectedFlowItems);
						this.UpdateFlowEditModeButtonEnabled();
					} break;
			}
			this.dataGridView.Invalidate();
		}

		/// <summary>
		/// Serializable so the list can be placed on the clipboard and read back with GetData.
		/// ShaftIndex is a column offset from the leftmost copied column, and FloorIndex is a row
		/// offset from the topmost copied row.
		/// </summary>
		[Serializable]
		private abstract class CellCopyData
		{
			private int shaftIndex;
			private int floorIndex;

			public CellCopyData(int shaftIndex, int floorIndex)
			{
				this.shaftIndex = shaftIndex;
				this.floorIndex = floorIndex;
			}

			public int ShaftIndex { get { return this.shaftIndex; } }
			public int FloorIndex { get { return this.floorIndex; } }
		}

		[Serializable]
		private class CellCopyDataRoom : CellCopyData
		{
			/// <summary>
			/// The room key of the source cell; an empty key pastes as an empty cell.
			/// </summary>
			private EntityKey roomEntityKey;

			public CellCopyDataRoom(int shaftIndex, int floorIndex, EntityKey roomEntityKey) : base(shaftIndex, floorIndex)
			{
				this.roomEntityKey = roomEntityKey;
			}

			public EntityKey RoomEntityKey { get { return this.roomEntityKey; } }
		}

		[Serializable]
		private class CellCopyDataFlow : CellCopyData
		{
			/// <summary>
			/// Pairs of a flow-grid row index and the cell type that flow had in the copied cell.
			/// </summary>
			private List<Tuple<int, AutomaticShaftRouteCreateFlowCellType>> cellTypeByFlows;

			public CellCopyDataFlow(int shaftIndex, int floorIndex, List<Tuple<int, AutomaticShaftRouteCreateFlowCellType>> cellTypeByFlows) : base(shaftIndex, floorIndex)
			{
				this.cellTypeByFlows = cellTypeByFlows;
			}

			public List<Tuple<int, AutomaticShaftRouteCreateFlowCellType>> CellTypeByFlows { get { return this.cellTypeByFlows; } }
		}

		private void PasteCells(DataGridViewCell pasteBaseCell, List<CellCopyData> cellCopyDatas)
		{
			// Pasting a block needs a shaft cell as its anchor; an anchor in a fixed column pastes
			// nothing.
			if(pasteBaseCell.ColumnIndex < 3) {
				return;
			}

			switch(this.EditMode) {
				//
				case EditModes.RoomEdit: {
						//
						foreach(CellCopyData copyData in cellCopyDatas) {
							CellCopyDataRoom cellCopyData = copyData as CellCopyDataRoom;
							if(cellCopyData == null) {
								continue;
							}

							//
							int columnIndex = cellCopyData.ShaftIndex + pasteBaseCell.ColumnIndex;
							if(columnIndex >= this.dataGridView.ColumnCount) {
								continue;
							}

							int rowIndex = cellCopyData.FloorIndex + pasteBaseCell.RowIndex;
							if(rowIndex >= this.dataGridView.RowCount) {
								continue;
							}

							//
							DataGridViewCell cell = this.dataGridView.Rows[rowIndex].Cells[columnIndex];

							//
							if(!cellCopyData.RoomEntityKey.IsEmpty) {
								var roomEntityKey = this.GetMostProperRoomEntityKey(cellCopyData.RoomEntityKey, cell.OwningRow.Cells[0].Value.ToString());

								cell.Value = roomEntityKey;
							}
							else {
								cell.Value = EntityKey.Empty;
							}
						}

						this.UpdateRoomViewButtonEnabled();
					} break;

				//
				case EditModes.FlowEdit: {
						//
						foreach(CellCopyData copyData in cellCopyDatas) {
							CellCopyDataFlow cellCopyData = copyData as CellCopyDataFlow;
							if(cellCopyData == null) {
								continue;
							}

							//
							int columnIndex = cellCopyData.ShaftIndex + pasteBaseCell.ColumnIndex;
							if(columnIndex >= this.dataGridView.ColumnCount) {
								continue;
							}

							int rowIndex = cellCopyData.FloorIndex + pasteBaseCell.RowIndex;
							if(rowIndex >= this.dataGridView.RowCount) {
								continue;
							}

							//
							foreach(Tuple<int, AutomaticShaftRouteCreateFlowCellType> shaftIndexAndflowCellType in cellCopyData.CellTypeByFlows) {
								int flowIndex = shaftIndexAndflowCellType.Item1;
								if(flowIndex < 0 || flowIndex >= this.flowDataGridView.RowCount) {
									continue;
								}

								// The block paste requires the target flow to be both checked
								// (column 0) and enabled (column 2).
								if(!(bool)this.flowDataGridView.Rows[flowIndex].Cells[0].Value || !(bool)this.flowDataGridView.Rows[flowIndex].Cells[2].Value) {
									continue;
								}

								int shaftIndex = columnIndex - 3;

								((AutomaticShaftRouteCreateUtils.FlowItem)this.flowDataGridView.Rows[flowIndex].Cells[1].Value).FlowCellTable[shaftIndex, rowIndex] = shaftIndexAndflowCellType.Item2;
							}
						}

						this.UpdateShaftOffsetTable(this.SelectedFlowItems);
						this.UpdateFlowEditModeButtonEnabled();
					} break;
			}

			this.dataGridView.Invalidate();
		}

		private EntityKey GetMostProperRoomEntityKey(EntityKey sourceRoomEntityKey, string baseFloorName)
		{
			// A room that no longer exists cannot be matched, so the result is Empty.
			Zone sourceRoom = this.document.FindRoom(sourceRoomEntityKey);
			if(sourceRoom == null) {
				return EntityKey.Empty;
			}

			// 貼り付け先フロアと部屋名で検索
			EntityKeys roomEntityKeys = null;
			Tuple<string, string> t = new Tuple<string, string>(baseFloorName, sourceRoom.ZoneName);
			// With exactly one room of that name on the target floor, it is used directly.
			if(this.roomEntityKeyByBaseFloorAndRoomNames.TryGetValue(t, out roomEntityKeys)) {
				if(roomEntityKeys.Count == 1) {
					return roomEntityKeys[0];
				}

				// 重心点位置が近いものを取得
				ValleLia.Math.Point sourceCenter = (sourceRoom.SimpleRange.Min + sourceRoom.SimpleRange.Max) * 0.5;
				EntityKey result = EntityKey.Empty;
				double distance = -1;

				foreach(EntityKey entityKey in roomEntityKeys) {
					Zone compareRoom = this.document.FindRoom(entityKey);
					if(compareRoom == null) {
						continue;
					}

					ValleLia.Math.Point compareCenter = (compareRoom.SimpleRange.Min + compareRoom.SimpleRange.Max) * 0.5;
					double dist = sourceCenter.DistanceXY(compareCenter);
					// An Empty result means no candidate has been taken yet, so the first room
					// found is always accepted. After that, a candidate must be strictly nearer to
					// replace it.
					if(result == EntityKey.Empty || distance > dist) {
						result = entityKey;
						distance = dist;
					}
				}

				return result;
			}

			// No room with that name on the target floor gives Empty.
			return EntityKey.Empty;
		}

		private AutomaticShaftRouteCreateUtils.RoomCellTable CreateRoomCellTable()
		{
			// Copies the shaft cells into a table indexed [shaft, floor], with column 3 becoming
			// shaft 0.
			AutomaticShaftRouteCreateUtils.RoomCellTable roomCellTable = new AutomaticShaftRouteCreateUtils.RoomCellTable(this.ShaftCount, this.FloorCount);

			for(int columnIndex = 3; columnIndex < this.dataGridView.ColumnCount; ++columnIndex) {
				for(int rowIndex = 0; rowIndex < this.dataGridView.RowCount; ++rowIndex) {
					roomCellTable[columnIndex - 3, rowIndex] = (EntityKey)this.dataGridView.Rows[rowIndex].Cells[columnIndex].Value;
				}
			}

			return roomCellTable;
		}

		private void UpdateShaftOffsetTable(List<AutomaticShaftRouteCreateUtils.FlowItem> flowItems)
		{
			AutomaticShaftRouteCreateUtils.RoomCellTable roomCellTable = CreateRoomCellTable();

			// Computes the two ordinal tables from the current room layout and the given flows;
			// the second argument is the only difference between the two calls.
			this.xOffsetsDic = AutomaticShaftRouteCreateUtils.CreateShaftOffsetTable(this.document, false, roomCellTable, flowItems);
			this.yOffsetsDic = AutomaticShaftRouteCreateUtils.CreateShaftOffsetTable(this.document, true, roomCellTable, flowItems);
		}

		private bool IsElectricPurpose(AutomaticShaftRouteCreateUtils.FlowItem flowItem)
		{
			// A missing layer or purpose counts as electric, so such a flow stays enabled in
			// electric-only mode.
			uint layerId = flowItem.FlowAttribute.LayerID;

			Layer layer = this.document.Database.FindEntity(layerId) as Layer;
			if(layer == null) {
				return true;
			}

			Purpose purpose = this.document.Database.FindEntity(layer.PurposeID) as Purpose;
			if(purpose == null) {
				return true;
			}

			return purpose.IsElectric();
		}

		// 保存されている表示設定を取得します。
		public void AcquireParameters()
		{
			// The stored values are read under fixed keys, with room edit, hidden other flows and
			// the paper background as defaults.
			this.isSkipEvent = true;

			//
			{
				string guid = "Cmd.Facility.AutomaticShaftRouteCreateDialog.EditMode";
				this.EditMode = ValleLia.Application.Parameters.GetEnum<EditModes>(guid, EditModes.RoomEdit);
			}

			//
			{
				string guid = "Cmd.Facility.AutomaticShaftRouteCreateDialog.IsCheckedShowOtherFlow";
				this.IsCheckedShowOtherFlow = ValleLia.Application.Parameters.GetBoolean(guid, false);
			}

			//
			{
				string guid = "Cmd.Facility.AutomaticShaftRouteCreateDialog.BackColorMode";
				this.BackColorMode = ValleLia.Application.Parameters.GetEnum<BackColorModes>(guid, AutomaticShaftRouteCreateDialog.BackColorModes.Paper);
			}

			//
			this.isSkipEvent = false;
			// Called by hand after the flag is cleared, so the grid buttons and the drag-fill
			// exclusions match the restored modes.
			this.EditModeRadioButton_CheckedChanged(this, null);
			this.FlowEditRadioButton_CheckedChanged(this, null);
		}

		/// <summary>
		/// Writes the same three values back under the same keys; FormClosed calls this whatever
		/// the dialog result.
		/// </summary>
		public void UpdateParameters()
		{
			//
			{
				string guid = "Cmd.Facility.AutomaticShaftRouteCreateDialog.EditMode";
				ValleLia.Application.Parameters.SetValue<EditModes>(guid, this.EditMode);
			}

			//
			{
				string guid = "Cmd.Facility.AutomaticShaftRouteCreateDialog.IsCheckedShowOtherFlow";
				ValleLia.Application.Parameters.set_Boolean(guid, this.IsCheckedShowOtherFlow);
			}

			//
			{
				string guid = "Cmd.Facility.AutomaticShaftRouteCreateDialog.BackColorMode";
				ValleLia.Application.Parameters.SetValue<BackColorModes>(guid, this.BackColorMode);
			}
		}

		public AutomaticShaftRouteCreateSetting GetAutomaticShaftRouteCreateSetting()
		{
			// Builds a new setting from scratch. Each shaft column becomes a shaft item named by
			// its header, and only non-empty room cells are recorded, keyed by floor name.
			AutomaticShaftRouteCreateSetting automaticShaftRouteCreateSetting = new AutomaticShaftRouteCreateSetting();

			for(int shaftIndex = 0; shaftIndex < this.ShaftCount; ++shaftIndex) {
				DataGridViewCustomTextColumn shaftColumn = (DataGridViewCustomTextColumn)this.dataGridView.Columns[shaftIndex + 3];

				AutomaticShaftRouteCreateShaftItem shaftItem = automaticShaftRouteCreateSetting.AddShaftItem(shaftColumn.HeaderText);

				for(int floorColumnIndex = 0; floorColumnIndex < this.dataGridView.RowCount; ++floorColumnIndex) {
					string floorName = this[floorColumnIndex];

					EntityKey roomEntityKey = (EntityKey)this.dataGridView.Rows[floorColumnIndex].Cells[shaftColumn.Index].Value;
					if(roomEntityKey != EntityKey.Empty) {
						shaftItem.SetRoom(floorName, roomEntityKey);
					}
				}
			}

			// The top floor's depth comes from row 0's hidden height cell, so at least one floor
			// row must exist.
			automaticShaftRouteCreateSetting.DepthOfToppestFloor = (double)this.dataGridView.Rows[0].Cells[1].Value;

			foreach(DataGridViewRow row in this.dataGridView.Rows) {
				ValleLia.Tools.FloorHeightSetting.FloorData floorData = (ValleLia.Tools.FloorHeightSetting.FloorData)row.Cells[0].Value;

				double drawHeight = (double)row.Cells[2].Value;
				automaticShaftRouteCreateSetting.SetHorizonDrawHeight(floorData.Name, drawHeight);
			}

			// Each flow's attribute is copied into a new flow item. Only cells whose type is not
			// None are stored, keyed by floor name and shaft index.
			foreach(DataGridViewRow row in this.flowDataGridView.Rows) {
				AutomaticShaftRouteCreateUtils.FlowItem flowItem = (AutomaticShaftRouteCreateUtils.FlowItem)row.Cells[1].Value;
				AutomaticShaftRouteCreateFlowItem automaticShaftRouteCreateFlowItem = automaticShaftRouteCreateSetting.AddFlowItem(flowItem.FlowAttribute.Name);
				automaticShaftRouteCreateFlowItem.FlowAttribute.Copy(flowItem.FlowAttribute);

				// The shaft count here equals the number of shaft items added above, one per shaft
				// column.
				for(int shaftIndex = 0; shaftIndex < automaticShaftRouteCreateSetting.ShaftCount; ++shaftIndex) {
					for(int floorIndex = 0; floorIndex < this.dataGridView.RowCount; ++floorIndex) {
						AutomaticShaftRouteCreateFlowCellType flowCellType = flowItem.FlowCellTable[shaftIndex, floorIndex];
						if(flowCellType != AutomaticShaftRouteCreateFlowCellType.None) {
							AutomaticShaftRouteCreateFlowCellLocation flowCellLocation = new AutomaticShaftRouteCreateFlowCellLocation(this[floorIndex], shaftIndex);

							automaticShaftRouteCreateFlowItem.SetFlowCellType(flowCellLocation, flowCellType);
						}
					}
				}
			}

			return automaticShaftRouteCreateSetting;
		}

		private void SetAutomaticShaftRouteCreateSetting(AutomaticShaftRouteCreateSetting automaticShaftRouteCreateSetting)
		{
			// Mutes the flow selection handler while the flow rows are rebuilt.
			this.isSkipEvent = true;
			
			// Removes every shaft column so the setting's shafts replace them in the setting's own
			// order.
			while(this.dataGridView.Columns.Count > 3) {
				int lastCoulmnIndex = this.dataGridView.ColumnCount - 1;
				this.dataGridView.Columns.RemoveAt(lastCoulmnIndex);
			}

			foreach(AutomaticShaftRouteCreateShaftItem shaftItem in automaticShaftRouteCreateSetting.ShaftItemList) {
				DataGridViewCustomTextColumn shaftColumn = this.AddShaftColumn(shaftItem.Name);

				for(int floorIndex = 0; floorIndex < this.dataGridView.RowCount; ++floorIndex) {
					string floorName = this[floorIndex];

					EntityKey roomEntityKey = EntityKey.Empty;
					// Floors not present in the shaft item keep the Empty key that AddShaftColumn
					// wrote.
					if(shaftItem.TryGetRoom(floorName, ref roomEntityKey)) {
						this.dataGridView.Rows[floorIndex].Cells[shaftColumn.Index].Value = roomEntityKey;
					}
				}
			}


			// Row 0's hidden height cell holds the top floor's depth rather than its floor height
			// once a setting is loaded.
			double toppestFloorDepth = automaticShaftRouteCreateSetting.DepthOfToppestFloor;
			this.dataGridView.Rows[0].Cells[1].Value = toppestFloorDepth;
			foreach(DataGridViewRow row in this.dataGridView.Rows) {
				ValleLia.Tools.FloorHeightSetting.FloorData floorData = (ValleLia.Tools.FloorHeightSetting.FloorData)row.Cells[0].Value;

				double drawHeight = automaticShaftRouteCreateSetting[floorData.Name];
				row.Cells[2].Value = drawHeight;
			}


			// Flow rows start unchecked. In electric-only mode, flows whose layer purpose is not
			// electric are added disabled and can never be checked.
			this.flowDataGridView.Rows.Clear();
			foreach(AutomaticShaftRouteCreateUtils.FlowItem flowItem in AutomaticShaftRouteCreateUtils.CreateFlowItems(this.document, automaticShaftRouteCreateSetting)) {
				int rowIndex = this.flowDataGridView.Rows.Add();
				this.flowDataGridView.Rows[rowIndex].Cells[0].Value = false;
				this.flowDataGridView.Rows[rowIndex].Cells[1].Value = flowItem;

				if(AutomaticShaftRouteCreateDialog.IsElectricOnly && !this.IsElectricPurpose(flowItem)) {
					this.flowDataGridView.Rows[rowIndex].Cells[2].Value = false;
				}
				else {
					this.flowDataGridView.Rows[rowIndex].Cells[2].Value = true;
				}
			}
			

			//
			this.isSkipEvent = false;
			// Syncs the check column, the offsets and the buttons, then the per-cell room buttons,
			// now that the grids are filled.
			this.FlowDataGridView_SelectionChanged(this, null);
			this.EditModeRadioButton_CheckedChanged(this, null);
		}

		//------------------------------------------------------------//
		// イベント
		//------------------------------------------------------------//

		// 自動配管経路作成ダイアログが閉じている前の場合
		private void AutomaticShaftRouteCreateDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Only a Cancel close (cancel button, Esc or the window's close box) is checked; the
			// Retry and Abort closes skip this prompt. If the rebuilt setting differs from the
			// backup, Cancel keeps the dialog open, Yes turns the result into OK, and No closes it
			// as Cancel.
			if(this.DialogResult == DialogResult.Cancel) {
				if(!this.backupDatabaseAutomaticShaftRouteCreateSetting.Equals(this.GetAutomaticShaftRouteCreateSetting())) {
					DialogResult dr = ValleLia.Application.MessageBox.ShowInformationYesNoCancel("変更されています。保存しますか？", this.Text);
					if(dr == DialogResult.Cancel) {
						e.Cancel = true;
						return;
					}
					else if(dr == DialogResult.Yes) {
						this.DialogResult = DialogResult.OK;
					}
				}
			}
		}

		// 自動配管経路作成ダイアログが閉じた後の場合
		private void AutomaticShaftRouteCreateDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Display settings are saved after every close, including Retry and Abort.
			UpdateParameters();
		}

		// 自動配管経路作成データグリッドでマウスクリックされた場合
		/// <summary>
		/// セルのドラッグ複写: in room edit mode, the dragged shaft cells' rooms are repeated over the
		/// cells dragged across (each as the room of that floor, as a paste does); the floor, height
		/// and draw height columns and the flow edit mode are left alone.
		/// </summary>
		private void DataGridView_DragAutoFill(object sender, ValleLia.Forms.Controls.DataGridViewDragAutoFillEventArgs e)
		{
			// Handled is set in every mode, so the control's own fill never runs; in flow edit
			// mode, dragging fills nothing.
			e.Handled = true;
			if(this.EditMode != EditModes.RoomEdit) {
				return;
			}

			// Source cells repeat cyclically over the dragged area. Dragging down from row 2 with
			// a 2-row block and Count 3 gives source rows 2, 3, 2 for target rows 4, 5, 6. Up and
			// left read the block from its far end backwards.
			bool vertical = e.Direction == ValleLia.Forms.Controls.DataGridViewDragAutoFillDirection.Up || e.Direction == ValleLia.Forms.Controls.DataGridViewDragAutoFillDirection.Down;
			int size = vertical ? e.RowCount : e.ColumnCount;
			for(int i = 0; i < e.Count; i++) {
				int offset = i % size;
				for(int j = 0; j < (vertical ? e.ColumnCount : e.RowCount); j++) {
					int srcRow, srcCol, dstRow, dstCol;
					switch(e.Direction) {
						case ValleLia.Forms.Controls.DataGridViewDragAutoFillDirection.Down:
							srcRow = e.RowIndex + offset; dstRow = e.RowIndex + e.RowCount + i; srcCol = dstCol = e.ColumnIndex + j; break;
						case ValleLia.Forms.Controls.DataGridViewDragAutoFillDirection.Up:
							srcRow = e.RowIndex + e.RowCount - 1 - offset; dstRow = e.RowIndex - 1 - i; srcCol = dstCol = e.ColumnIndex + j; break;
						case ValleLia.Forms.Controls.DataGridViewDragAutoFillDirection.Right:
							srcCol = e.ColumnIndex + offset; dstCol = e.ColumnIndex + e.ColumnCount + i; srcRow = dstRow = e.RowIndex + j; break;
						default:
							srcCol = e.ColumnIndex + e.ColumnCount - 1 - offset; dstCol = e.ColumnIndex - 1 - i; srcRow = dstRow = e.RowIndex + j; break;
					}
					// Targets outside the grid or in fixed columns are skipped, and so are sources
					// in fixed columns.
					if(dstRow < 0 || dstRow >= this.dataGridView.RowCount || dstCol < 3 || dstCol >= this.dataGridView.ColumnCount || srcCol < 3) {
						continue;
					}

					DataGridViewCell cell = this.dataGridView.Rows[dstRow].Cells[dstCol];
					object value = this.dataGridView.Rows[srcRow].Cells[srcCol].Value;
					if(value is EntityKey roomEntityKey && !roomEntityKey.IsEmpty) {
						cell.Value = this.GetMostProperRoomEntityKey(roomEntityKey, cell.OwningRow.Cells[0].Value.ToString());
					}
					else {
						cell.Value = EntityKey.Empty;
					}
				}
			}

			this.UpdateRoomViewButtonEnabled();
			this.dataGridView.Invalidate();
		}

		private void DataGridView_MouseDown(object sender, MouseEventArgs e)
		{
			// Only the left or the right button reacts.
			if((e.Button & MouseButtons.Left) == 0 && (e.Button & MouseButtons.Right) == 0) {
				return;
			}

			ValleLia.Forms.Controls.DataGridView.HitTestInfo hitTestInfo = dataGridView.HitTest(e.X, e.Y);
			if(hitTestInfo == null) {
				return;
			}

			// A press on empty grid area clears both the selection and the current cell.
			if(hitTestInfo.Type == DataGridViewHitTestType.None) {
				this.dataGridView.ClearSelection();
				this.dataGridView.CurrentCell = null;
			}
		}

		// 自動配管経路作成データグリッドでマウスがデータグリッドから外に出た場合
		private void DataGridView_MouseLeave(object sender, EventArgs e)
		{
			// Leaving the grid ends any header drag selection.
			this.selectionHeaderColumnIndex = -1;
			this.selectionHeaderRowIndex = -1;
		}

		// 自動配管経路作成データグリッドでマウスが動いた場合
		private void DataGridView_MouseMove(object sender, MouseEventArgs e)
		{
			//
			if(this.FlowDrawingEditMode != FlowDrawingEditModes.None) {
				// Only changes the cursor while the draw or erase tool is active: a pencil or
				// eraser over shaft cells, and the default cursor elsewhere.
				ValleLia.Forms.Controls.DataGridView.HitTestInfo hitTestInfo = this.dataGridView.HitTest(e.X, e.Y);

				//
				if(hitTestInfo.Type != DataGridViewHitTestType.Cell) {
					this.dataGridView.Cursor = this.DefaultCursor;
					return;
				}

				int columnIndex = hitTestInfo.ColumnIndex;
				int rowIndex = hitTestInfo.RowIndex;

				if((columnIndex < 3) || (columnIndex >= this.dataGridView.ColumnCount)) {
					this.dataGridView.Cursor = this.DefaultCursor;
					return;
				}

				if((rowIndex < 0) || (rowIndex >= this.dataGridView.RowCount)) {
					this.dataGridView.Cursor = this.DefaultCursor;
					return;
				}

				if(this.FlowDrawingEditMode == FlowDrawingEditModes.Draw) {
					string pencilCursorKey = "Pencil";
					this.dataGridView.Cursor = ValleLia.Application.Cursors[pencilCursorKey];
				}
				else if(this.FlowDrawingEditMode == FlowDrawingEditModes.Remove) {
					string eraserCursorKey = "Eraser";
					this.dataGridView.Cursor = ValleLia.Application.Cursors[eraserCursorKey];
				}
			}
		}

		// 自動配管経路データグリッドのセルでマウスがクリックされた場合
		private void DataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
		{
			// A press on the top-left corner cell does nothing.
			if((e.ColumnIndex < 0) && (e.RowIndex < 0)) {
				return;
			}

			if(e.RowIndex >= 0 && e.ColumnIndex >= 0) {
				if(e.Button != MouseButtons.Left) {
					return;
				}

				// Arms a line drag only with the left button, no modifier keys, a tool active, a
				// checked flow and a shaft cell. The drag itself starts later, in CellMouseMove.
				if(this.IsCheckedFlowEdit && (this.CurrentFlowCellTable != null)) {
					if(!ValleLia.Application.ModifierKeys.None) {
						return;
					}

					//
					if(e.ColumnIndex < 3) {
						return;
					}

					int shaftCount = this.dataGridView.ColumnCount;
					if(e.ColumnIndex >= shaftCount) {
						return;
					}

					this.isEnabledDragStartPoint = true;
					this.dragStartPos = new Point(e.ColumnIndex, e.RowIndex);
					this.dragStartPoint = e.Location;
				}
			}
			else if(e.RowIndex < 0) {
				// A shaft column header selects the whole column. The current cell is set at the
				// first visible row and the scroll position is restored, so the view does not
				// jump.
				if(e.ColumnIndex < 3) {
					return;
				}

				// No header selection while a drawing tool is active.
				if((this.EditMode == EditModes.FlowEdit) && (this.FlowDrawingEditMode != FlowDrawingEditModes.None)) {
					return;
				}

				//
				this.dataGridView.ClearSelection();
				int rowIndex = this.dataGridView.FirstDisplayedScrollingRowIndex;
				rowIndex = (rowIndex >= 0) ? rowIndex : 0;
				this.dataGridView.CurrentCell = this.dataGridView.Rows[rowIndex].Cells[e.ColumnIndex];
				this.dataGridView.FirstDisplayedScrollingRowIndex = rowIndex;
				for(int rowCount = 0; rowCount < this.dataGridView.RowCount; ++rowCount) {
					this.dataGridView.Rows[rowCount].Cells[e.ColumnIndex].Selected = true;
				}

				//
				this.dataGridView.Invalidate();

				//
				this.selectionHeaderColumnIndex = e.ColumnIndex;
			}
			else if(e.ColumnIndex < 0) {
				// A row header selects every shaft cell of that floor, not the fixed columns.
				if((this.EditMode == EditModes.FlowEdit) && (this.FlowDrawingEditMode != FlowDrawingEditModes.None)) {
					return;
				}

				this.dataGridView.ClearSelection();
				int columnCount = this.dataGridView.FirstDisplayedScrollingColumnIndex;
				// The current cell goes to the first visible column, but never to a fixed column.
				columnCount = (columnCount > 2) ? columnCount : 3;
				// Needs at least one shaft column.
				if(this.dataGridView.ColumnCount >= 4) {
		            this.dataGridView.CurrentCell = this.dataGridView.Rows[e.RowIndex].Cells[columnCount];
		            this.dataGridView.FirstDisplayedScrollingColumnIndex = columnCount;
					for(int shaftIndex = 3; shaftIndex < this.dataGridView.ColumnCount; ++shaftIndex) {
						this.dataGridView.Rows[e.RowIndex].Cells[shaftIndex].Selected = true;
					}
				}

				//
				this.dataGridView.Invalidate();

				//
				this.selectionHeaderRowIndex = e.RowIndex;
			}
		}

		// 自動配管経路データグリッドのセルでマウスが動いた場合
		private void DataGridView_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
		{
			// After an armed press, measures how far the pointer has moved from the press point in
			// grid pixels.
			if(this.isEnabledDragStartPoint) {
				if(e.RowIndex < 0) {
					return;
				}

				if(e.RowIndex >= this.dataGridView.RowCount) {
					return;
				}

				if(e.ColumnIndex < 3) {
					return;
				}

				if(e.ColumnIndex >= this.dataGridView.ColumnCount) {
					return;
				}

				//
				int currentColumnWidth = 0;
				{
					// Column widths before each cell are summed, so cell-relative mouse positions
					// can be compared across cells.
					for(int columnIndex = 0; columnIndex < e.ColumnIndex; ++columnIndex) {
						currentColumnWidth += this.dataGridView.Columns[columnIndex].Width;
					}
				}

				int currentRowHeight = 0;
				{
					for(int rowIndex = 0; rowIndex < e.RowIndex; ++rowIndex) {
						currentRowHeight += this.dataGridView.Rows[rowIndex].Height;
					}
				}

				int startColumnWidth = 0;
				{
					for(int columnIndex = 0; columnIndex < this.dragStartPos.X; ++columnIndex) {
						startColumnWidth += this.dataGridView.Columns[columnIndex].Width;
					}
				}

				int startRowHeight = 0;
				{
					for(int rowIndex = 0; rowIndex < this.dragStartPos.Y; ++rowIndex) {
						startRowHeight += this.dataGridView.Rows[rowIndex].Height;
					}
				}

				// Example: the press was at x 30 in a cell starting after 300 px of columns (330
				// in total); the pointer is now at x 10 in a cell starting after 400 px (410), so
				// the horizontal distance is 80.
				int w = currentColumnWidth - startColumnWidth - this.dragStartPoint.X;
				int horizonDistance = System.Math.Abs(e.X + w);

				int h = currentRowHeight - startRowHeight - this.dragStartPoint.Y;
				int vertivalDistance = System.Math.Abs(e.Y + h);

				// Under 5 px is ignored. If both directions pass, the larger one wins, and a tie
				// goes to vertical.
				bool isDragHorizon = (horizonDistance < 5) ? false : true;
				bool isDragVertical = (vertivalDistance < 5) ? false : true;
				if(isDragHorizon || isDragVertical) {
					if(isDragHorizon && isDragVertical) {
						isDragHorizon = (horizonDistance > vertivalDistance) ? isDragHorizon : false;
					}

					Point posS = this.dragStartPos;
					if(isDragHorizon) {
						// Turns the start cell into half-cell coordinates along the drag axis. A
						// press in the first quarter of the cell snaps to its left edge (2c), one
						// up to three quarters snaps to the centre (2c+1), and any later one snaps
						// to the right edge (2c+2). With a 100 px width, presses at 20, 60 and 80
						// give +0, +1 and +2.
						posS.X *= 2;
						this.flowDrawingDragMode = FlowDrawingDragModes.Horizon;

						int halfWidth = this.dataGridView.Columns[e.ColumnIndex].Width / 2;
						int quarterWidth = halfWidth / 2;
						if(this.dragStartPoint.X > quarterWidth) {
							if(this.dragStartPoint.X > (quarterWidth + halfWidth)) {
								posS.X += 2;
							}
							else {
								posS.X += 1;
							}
						}
					}
					else {
						// The vertical case uses the same rule on row height, giving the top edge,
						// centre and bottom edge of the floor.
						posS.Y *= 2;
						this.flowDrawingDragMode = FlowDrawingDragModes.Vertical;

						int halfHeight = this.dataGridView.Rows[e.RowIndex].Height / 2;
						int quarterHeight = halfHeight / 2;
						if(this.dragStartPoint.Y > quarterHeight) {
							if(this.dragStartPoint.Y > (quarterHeight + halfHeight)) {
								posS.Y += 2;
							}
							else {
								posS.Y += 1;
							}
						}
					}

					if(this.FlowDrawingEditMode != FlowDrawingEditModes.None) {
						// The preview starts collapsed. DoDragDrop then runs the drag loop, in
						// which DragOver moves the end point and DragDrop commits the line.
						this.drawFlowPosS = posS;
						this.drawFlowPosE = this.drawFlowPosS;
						this.dataGridView.DoDragDrop(posS, DragDropEffects.Move);
					}
				}
			}
			else {
				int startIndex;
				int endIndex;

				// Without an armed drag, a held header press extends the selection to every shaft
				// column between the start and the pointer, clamped to shaft columns.
				if(this.selectionHeaderColumnIndex != -1) {
					int columnIndex = e.ColumnIndex;
					columnIndex = (columnIndex > 2) ? columnIndex : 3;
					startIndex = this.selectionHeaderColumnIndex;
					endIndex = columnIndex;
					if(startIndex > endIndex) {
						Calc.Swap<int>(ref startIndex, ref endIndex);
					}

					this.dataGridView.ClearSelection();
					for(int shaftIndex = startIndex; shaftIndex <= endIndex; ++shaftIndex) {
						for(int rowIndex = 0; rowIndex < this.dataGridView.RowCount; ++rowIndex) {
							this.dataGridView.Rows[rowIndex].Cells[shaftIndex].Selected = true;
						}
					}
					this.dataGridView.Invalidate();
				}
				else if(this.selectionHeaderRowIndex != -1) {
					// Same for rows: every shaft cell of each floor between the start row and the
					// pointer is selected.
					int rowIndex = e.RowIndex;
					rowIndex = (rowIndex >= 0) ? rowIndex : 0;
					if(this.dataGridView.ColumnCount >= 2) {
						startIndex = this.selectionHeaderRowIndex;
						endIndex = rowIndex;
						if(startIndex > endIndex) {
							Calc.Swap<int>(ref startIndex, ref endIndex);
						}

						this.dataGridView.ClearSelection();
						for(int shaftIndex = 3; shaftIndex < this.dataGridView.ColumnCount; ++shaftIndex) {
							for(int floorIndex = startIndex; floorIndex <= endIndex; ++floorIndex) {
								this.dataGridView.Rows[floorIndex].Cells[shaftIndex].Selected = true;
							}
						}
					}
					this.dataGridView.Invalidate();
				}
			}
		}

		// 自動配管経路データグリッドのセルでマウスボタンが離された場合
		private void DataGridView_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
		{
			//
			this.isEnabledDragStartPoint = false;
			this.flowDrawingDragMode = FlowDrawingDragModes.None;

			//
			this.selectionHeaderColumnIndex = -1;
			this.selectionHeaderRowIndex = -1;

			//
			this.dataGridView.Invalidate();
		}

		// 自動配管経路データグリッド上でドラッグドロップ操作された後の場合
		private void DataGridView_DragDrop(object sender, DragEventArgs e)
		{
			// Commits the previewed line only if a drag was armed, an axis was chosen and a flow
			// is checked.
			if(!this.isEnabledDragStartPoint || (this.flowDrawingDragMode == FlowDrawingDragModes.None) || (this.CurrentFlowCellTable == null)) {
				return;
			}

			//
			int tempIndex1;
			int tempIndex2;
			int startIndex;
			AutomaticShaftRouteCreateFlowCellType flowCellType;

			//
			bool isUpdateSetting = false;

			//
			switch(this.flowDrawingDragMode) {
				//
				case FlowDrawingDragModes.Horizon: {
						//
						if(this.drawFlowPosE.X == this.drawFlowPosS.X) {
							this.isEnabledDragStartPoint = false;
							this.flowDrawingDragMode = FlowDrawingDragModes.None;
							return;
						}

						//
						tempIndex1 = this.drawFlowPosS.X;
						tempIndex2 = this.drawFlowPosE.X;
						if(tempIndex1 > tempIndex2) {
							Calc.Swap<int>(ref tempIndex1, ref tempIndex2);
						}

						startIndex = tempIndex1;
						if(tempIndex1 < tempIndex2) {
							isUpdateSetting = true;
							// Walks half-steps from the lower to the higher coordinate, excluding
							// the end. Step k falls in column k/2, and an even k sets the left
							// half while an odd k sets the right half. From 8 to 11: column 4
							// Left, column 4 Right, column 5 Left, so the line runs from column
							// 4's left edge to column 5's centre.
							while(startIndex < tempIndex2) {
								int shaftIndex = startIndex / 2;
								int righthalf = (((startIndex % 2) == 0) ? 0 : 1);

								// The flow table has no fixed columns, so 3 is subtracted. The row
								// is the end point's, which equals the start row because DragOver
								// collapses the preview when the row changes.
								flowCellType = this.CurrentFlowCellTable[shaftIndex - 3, this.drawFlowPosE.Y];

								// Draw sets the half-segment bit and Remove clears it; other bits
								// of the cell are kept.
								switch(this.FlowDrawingEditMode) {
									case FlowDrawingEditModes.Draw: {
											if(righthalf != 0) {
												flowCellType |= AutomaticShaftRouteCreateFlowCellType.Right;
											}
											else {
												flowCellType |= AutomaticShaftRouteCreateFlowCellType.Left;
											}
										} break;
									case FlowDrawingEditModes.Remove: {
											if(righthalf != 0) {
												flowCellType &= ~AutomaticShaftRouteCreateFlowCellType.Right;
											}
											else {
												flowCellType &= ~AutomaticShaftRouteCreateFlowCellType.Left;
											}
										} break;
									default:
										break;
								}

								this.CurrentFlowCellTable[shaftIndex - 3, this.drawFlowPosE.Y] = flowCellType;
								++startIndex;
							}
						}
					} break;

				//
				case FlowDrawingDragModes.Vertical: {
						//
						if(this.drawFlowPosE.Y == this.drawFlowPosS.Y) {
							this.isEnabledDragStartPoint = false;
							this.flowDrawingDragMode = FlowDrawingDragModes.None;
							return;
						}

						//
						tempIndex1 = this.drawFlowPosS.Y;
						tempIndex2 = this.drawFlowPosE.Y;
						if(tempIndex1 > tempIndex2) {
							Calc.Swap<int>(ref tempIndex1, ref tempIndex2);
						}

						startIndex = tempIndex1;
						if(tempIndex1 < tempIndex2) {
							isUpdateSetting = true;
							// Same walk along floors: an even k sets Top and an odd k sets Bottom
							// in floor k/2, in the end point's column.
							while(startIndex < tempIndex2) {
								int floorIndex = startIndex / 2;
								int belowhalf = (((startIndex % 2) == 0) ? 0 : 1);

								int shaftIndex = this.drawFlowPosE.X - 3;
								flowCellType = this.CurrentFlowCellTable[shaftIndex, floorIndex];

								switch(this.FlowDrawingEditMode) {
									case FlowDrawingEditModes.Draw: {
											if(belowhalf != 0) {
												flowCellType |= AutomaticShaftRouteCreateFlowCellType.Bottom;
											}
											else {
												flowCellType |= AutomaticShaftRouteCreateFlowCellType.Top;
											}
										} break;
									case FlowDrawingEditModes.Remove: {
											if(belowhalf != 0) {
												flowCellType &= ~AutomaticShaftRouteCreateFlowCellType.Bottom;
											}
											else {
												flowCellType &= ~AutomaticShaftRouteCreateFlowCellType.Top;
											}
										} break;
									default:
										break;
								}

								this.CurrentFlowCellTable[shaftIndex, floorIndex] = flowCellType;
								++startIndex;
							}
						}
					} break;
			}

			//
			this.isEnabledDragStartPoint = false;
			this.flowDrawingDragMode = FlowDrawingDragModes.None;

			//
			if(isUpdateSetting) {
				this.FlushUpdateSetting();
			}

			//
			this.dataGridView.Invalidate();
		}

		// 自動配管経路データグリッド上でドラッグオペレーションが自動配管経路データグリッドから外に出た場合
		private void DataGridView_DragLeave(object sender, EventArgs e)
		{
			// Leaving the grid collapses the preview to the start point.
			this.drawFlowPosE = this.drawFlowPosS;
			this.dataGridView.Invalidate();
		}

		// 自動配管経路データグリッド上でドラッグオペレーションが実行された場合
		private void DataGridView_DragOver(object sender, DragEventArgs e)
		{
			//
			Point mouseDragOverPosition = new Point(e.X, e.Y);
			// Drag positions arrive in screen coordinates.
			mouseDragOverPosition = this.dataGridView.PointToClient(mouseDragOverPosition);

			ValleLia.Forms.Controls.DataGridView.HitTestInfo hitTestInfo = this.dataGridView.HitTest(mouseDragOverPosition.X, mouseDragOverPosition.Y);

			int columnIndex = hitTestInfo.ColumnIndex;
			int rowIndex = hitTestInfo.RowIndex;

			//
			if((columnIndex < 3) || (columnIndex >= this.dataGridView.ColumnCount)) {
				return;
			}

			if((rowIndex < 0) || (rowIndex >= this.dataGridView.RowCount)) {
				return;
			}

			e.Effect = DragDropEffects.Move;

			//
			Point drawFlowPos = new Point(columnIndex, rowIndex);

			switch(this.flowDrawingDragMode) {
				//
				case FlowDrawingDragModes.Horizon: {
						// A horizontal drag may only move within its starting row; any other row
						// collapses the preview.
						drawFlowPos.X *= 2;

						if(this.drawFlowPosS.Y != drawFlowPos.Y) {
							this.drawFlowPosE = this.drawFlowPosS;
							this.dataGridView.Invalidate();
							return;
						}

						// The end point snaps with the same quarter rule as the start: with
						// ColumnX 400, a width of 100 and the pointer at 470, the distance 70
						// exceeds 75? No, it is above 25 and not above 75, so the end becomes the
						// centre, 2c+1.
						int distance = mouseDragOverPosition.X - hitTestInfo.ColumnX;
						int width = this.dataGridView.Columns[columnIndex].Width;
						int halfWidth = width / 2;
						int quarterWidth = halfWidth / 2;
						if(distance > quarterWidth) {
							if(distance > (quarterWidth + halfWidth)) {
								drawFlowPos.X += 2;
							}
							else {
								drawFlowPos.X += 1;
							}
						}
					} break;

				//
				case FlowDrawingDragModes.Vertical: {
						// A vertical drag may only move within its starting column, and snaps to
						// the top edge, centre or bottom edge of the floor.
						drawFlowPos.Y *= 2;

						if(this.drawFlowPosS.X != drawFlowPos.X) {
							this.drawFlowPosE = this.drawFlowPosS;
							this.dataGridView.Invalidate();
							return;
						}

						int distance = mouseDragOverPosition.Y - hitTestInfo.RowY;
						int height = this.dataGridView.Rows[rowIndex].Height;
						int halfHeight = height / 2;
						int quarterHeight = halfHeight / 2;
						if(distance > quarterHeight) {
							if(distance > (quarterHeight + halfHeight)) {
								drawFlowPos.Y += 2;
							}
							else {
								drawFlowPos.Y += 1;
							}
						}
					} break;
			}

			this.drawFlowPosE = drawFlowPos;
			this.dataGridView.Invalidate();
		}

		// 線描画ドラッグ操作編集中の場合
		private void DataGridView_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
		{
			// Bit 2 of KeyState is the right mouse button; pressing it during a drag cancels the
			// line.
			if((e.KeyState & 2) != 0) {
				e.Action = DragAction.Cancel;
				this.isEnabledDragStartPoint = false;
				this.flowDrawingDragMode = FlowDrawingDragModes.None;
				this.dataGridView.Invalidate();
			}
		}

		// 線描画ドラッグ操作編集中の場合
		private void DataGridView_GiveFeedback(object sender, GiveFeedbackEventArgs e)
		{
			// Shows the pencil or eraser cursor instead of the system drag cursors.
			e.UseDefaultCursors = false;

			if(this.FlowDrawingEditMode == FlowDrawingEditModes.Draw) {
				string pencilCursorKey = "Pencil";
				Cursor.Current = ValleLia.Application.Cursors[pencilCursorKey];
			}
			else if(this.FlowDrawingEditMode == FlowDrawingEditModes.Remove) {
				string eraserCursorKey = "Eraser";
				Cursor.Current = ValleLia.Application.Cursors[eraserCursorKey];
			}
		}

		private void DataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
		}

		private void DataGridView_RowHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
		}

		// 自動配管経路データグリッドの選択が変更された場合
		private void DataGridView_SelectionChanged(object sender, EventArgs e)
		{
			// A new selection may or may not contain an existing room, so the room view button is
			// re-evaluated.
			this.UpdateRoomViewButtonEnabled();
		}

		// 背景色に応じて淡くした色のペンを作成します。
		private Pen DataGridView_CellContentPainting_GetFlowPen_ThinColor(Color rgbColor, float penWidth, bool isDarkMode)
		{
			// On a dark background, each channel keeps one third of its value; if the amount
			// removed totals under 48, the color is treated as near black and DimGray is used. For
			// (30,30,30), 20 is removed per channel (60 in total), giving (10,10,10); for
			// (20,20,20), only 39 would be removed, so DimGray is used.
			if(isDarkMode) {
				uint rdeg = rgbColor.R * 2u / 3u;
				uint gdeg = rgbColor.G * 2u / 3u;
				uint bdeg = rgbColor.B * 2u / 3u;
				if(bdeg + gdeg + rdeg < 16u * 3u) {
					return new Pen(Color.DimGray, penWidth);
				}

				return new Pen(Color.FromArgb(rgbColor.R - (int)rdeg, (int)(rgbColor.G - gdeg), (int)(rgbColor.B - bdeg)), penWidth);
			}
			else {
				// On a light background, each channel moves three quarters of the way to 255; a
				// move totalling under 48 counts as near white and gives LightGray. (0,0,255)
				// moves by 191, 191 and 0, giving (191,191,255).
				uint rdeg = (255u - rgbColor.R) * 3u / 4u;
				uint gdeg = (255u - rgbColor.G) * 3u / 4u;
				uint bdeg = (255u - rgbColor.B) * 3u / 4u;
				if(bdeg + gdeg + rdeg < 16u * 3u) {
					return new Pen(Color.LightGray, penWidth);
				}

				return new Pen(Color.FromArgb(rgbColor.R + (int)rdeg, (int)(rgbColor.G + gdeg), (int)(rgbColor.B + bdeg)), penWidth);
			}
		}

		private Pen DataGridView_CellContentPainting_GetFlowPen(ValleLia.Forms.Controls.DataGridViewCellContentPaintingEventArgs e, AutomaticShaftRouteCreateFlowAttribute flowAttribute, bool isRoomEdit)
		{
			Color rgbColor = AutomaticShaftRouteCreateUtils.GetRGBColor(this.document, this.Colors, flowAttribute);

			// Lines are 5 device pixels while a drawing tool is on and the flow attribute is
			// known, and 3 otherwise; other flows, passed with a null attribute, stay thin.
			float penWidth = (float)ValleLia.Application.DpiHelper.ToDevice((flowAttribute != null && this.IsCheckedFlowEdit) ? 5.0 : 3.0);

			if(isRoomEdit) {
				// In room edit mode, lines are faded so room names stay readable. On a selected
				// cell with a light background, the color is darkened to a quarter instead:
				// (200,100,40) becomes (50,25,10).
				if((e.State & DataGridViewElementStates.Selected) != 0) {
					if(this.IsBlackBack) {
						return this.DataGridView_CellContentPainting_GetFlowPen_ThinColor(rgbColor, penWidth, false);
					}

					return new Pen(Color.FromArgb(rgbColor.R >> 2, rgbColor.G >> 2, rgbColor.B >> 2), penWidth);
				}

				return this.DataGridView_CellContentPainting_GetFlowPen_ThinColor(rgbColor, penWidth, this.IsBlackBack);
			}

			// In flow edit mode without a tool, selected cells show faded lines; everything else
			// shows the full flow color.
			if(!this.IsCheckedFlowEdit && (e.State & DataGridViewElementStates.Selected) != 0) {
				return this.DataGridView_CellContentPainting_GetFlowPen_ThinColor(rgbColor, penWidth, this.IsBlackBack);
			}

			return new Pen(rgbColor, penWidth);
		}

		private void DataGridView_CellContentPainting_DrawText(ValleLia.Forms.Controls.DataGridViewCellContentPaintingEventArgs e, bool isRoomEdit)
		{
			// Room edit uses the cell style's text colors; flow edit grays the room name whether
			// or not the cell is selected.
			Color foreColor = Color.Empty;
			if((e.State & DataGridViewElementStates.Selected) != 0) {
				if(isRoomEdit) {
					foreColor = e.Style.SelectionForeColor;
				}
				else {
					if(this.IsBlackBack) {
						foreColor = Color.Gray;
					}
					else {
						foreColor = Color.DarkGray;
					}
				}
			}
			else {
				if(isRoomEdit) {
					foreColor = e.Style.ForeColor;
				}
				else {
					if(this.IsBlackBack) {
						foreColor = Color.Gray;
					}
					else {
						foreColor = Color.DarkGray;
					}
				}
			}

			string text = "";
			if(e.FormattedValue != null) {
				text = e.FormattedValue.ToString();
			}

			Rectangle bounds = e.Bounds;
			ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, text, e.Style.Font, bounds, foreColor);
		}

		/// <summary>
		/// セルの左側の横線を取得します。
		/// </summary>
		/// <param name="e">イベント情報</param>
		/// <param name="isRoomEdit">部屋編集モードか</param>
		/// <param name="offset">セル中心からの描画オフセット</param>
		/// <returns>
		/// null: 描画対象セル外
		/// Item1: セル左端の点
		/// Item2: 中心の点
		/// </returns>
		private Tuple<PointF, PointF> DataGridView_CellContentPainting_DrawFlowCell_GetLeftLine(ValleLia.Forms.Controls.DataGridViewCellContentPaintingEventArgs e, bool isRoomEdit, PointF offset)
		{
			// The centre is shifted by the flow's offset and clamped inside the cell. In room edit
			// mode, it is also clamped left of the buttons; if nothing remains, no line is drawn.
			// The vertical centre is clamped inside the cell, at most one pixel above its bottom
			// edge.
			Rectangle cellBounds = e.CellBounds;
			float left = cellBounds.X;

			// 横方向の中心位置
			float centerX = (float)(offset.X + (cellBounds.X + cellBounds.Width * 0.5));
			if(centerX < cellBounds.X) {
				centerX = cellBounds.X;
			}
			else if(centerX >= cellBounds.X + (double)cellBounds.Width) {
				centerX = (float)(cellBounds.X + (double)cellBounds.Width);
			}

			if(isRoomEdit) {
				float excludeButtonRight = this.DataGridView_CellContentPainting_GetExcludeButtonRight(e);

				if(centerX >= excludeButtonRight) {
					centerX = excludeButtonRight;
				}

				if(left >= centerX) {
					return null;
				}
			}

			// 縦方向の中心位置
			float centerY = (float)(offset.Y + (cellBounds.Y + cellBounds.Height * 0.5));
			if(centerY < cellBounds.Y) {
				centerY = cellBounds.Y;
			}
			else if(centerY >= cellBounds.Y + (double)cellBounds.Height) {
				centerY = (float)(cellBounds.Y + (double)cellBounds.Height - 1.0);
			}

			return new Tuple<PointF, PointF>(new PointF(left, centerY), new PointF(centerX, centerY));
		}

		/// <summary>
		/// セルの右側の横線を取得します。
		/// </summary>
		/// <param name="e">イベント情報</param>
		/// <param name="isRoomEdit">部屋編集モードか</param>
		/// <param name="offset">セル中心からの描画オフセット</param>
		/// <returns>
		/// null: 描画対象セル外
		/// Item1: 中心の点
		/// Item2: セル右端の点
		/// </returns>
		private Tuple<PointF, PointF> DataGridView_CellContentPainting_DrawFlowCell_GetRightLine(ValleLia.Forms.Controls.DataGridViewCellContentPaintingEventArgs e, bool isRoomEdit, PointF offset)
		{
			// A centre shifted to or past the right edge leaves no right half. In room edit mode,
			// the line stops where the buttons begin.
			Rectangle cellBounds = e.CellBounds;

			// 横方向の中心位置
			float centerX = (float)(offset.X + (cellBounds.X + cellBounds.Width * 0.5));
			if(centerX < cellBounds.X) {
				centerX = cellBounds.X;
			}
			else if(centerX >= cellBounds.X + (double)cellBounds.Width) {
				return null;
			}

			float right = (float)(cellBounds.X + (double)cellBounds.Width);
			if(isRoomEdit) {
				right = this.DataGridView_CellContentPainting_GetExcludeButtonRight(e);

				if(right <= centerX) {
					return null;
				}
			}

			// 縦方向の中心位置
			float centerY = (float)(offset.Y + (cellBounds.Y + cellBounds.Height * 0.5));
			if(centerY < cellBounds.Y) {
				centerY = cellBounds.Y;
			}
			else if(centerY >= cellBounds.Height + cellBounds.Y) {
				centerY = (float)(cellBounds.Y + (double)cellBounds.Height - 1.0);
			}

			return new Tuple<PointF, PointF>(new PointF(centerX, centerY), new PointF(right, centerY));
		}

		/// <summary>
		/// セルの上側の縦線を取得します。
		/// </summary>
		/// <param name="e">イベント情報</param>
		/// <param name="isRoomEdit">部屋編集モードか</param>
		/// <param name="offsetY">セル中心からの描画オフセット</param>
		/// <returns>
		/// null: 描画対象セル外
		/// Item1: セル上端の点
		/// Item2: 中心の点
		/// </returns>
		private Tuple<PointF, PointF> DataGridView_CellContentPainting_DrawFlowCell_GetTopLine(ValleLia.Forms.Controls.DataGridViewCellContentPaintingEventArgs e, bool isRoomEdit, PointF offsetY)
		{
			// A centre shifted above the cell's top leaves no top half; in room edit mode, a
			// centre lying over the buttons hides the line.
			Rectangle cellBounds = e.CellBounds;

			// 横方向の中心位置
			float centerX = (float)(offsetY.X + (cellBounds.X + cellBounds.Width * 0.5));
			if(centerX < cellBounds.X) {
				centerX = cellBounds.X;
			}
			else if(centerX >= cellBounds.X + (double)cellBounds.Width) {
				return null;
			}

			if(isRoomEdit) {
				float excludeButtonRight = this.DataGridView_CellContentPainting_GetExcludeButtonRight(e);

				if(excludeButtonRight < centerX) {
					return null;
				}
			}

			// 縦方向の中心位置
			float top = cellBounds.Y;
			float centerY = (float)(offsetY.Y + (cellBounds.Y + cellBounds.Height * 0.5));
			if(centerY < top) {
				return null;
			}

			if(centerY >= cellBounds.Y + (double)cellBounds.Height) {
				centerY = (float)(cellBounds.Y + (double)cellBounds.Height - 1.0);
			}

			return new Tuple<PointF, PointF>(new PointF(centerX, top), new PointF(centerX, centerY));
		}

		/// <summary>
		/// セルの下側の縦線を取得します。
		/// </summary>
		/// <param name="e">イベント情報</param>
		/// <param name="isRoomEdit">部屋編集モードか</param>
		/// <param name="offset">セル中心からの描画オフセット</param>
		/// <returns>
		/// null: 描画対象セル外
		/// Item1: 中心の点
		/// Item2: セル下端の点
		/// </returns>
		private Tuple<PointF, PointF> DataGridView_CellContentPainting_DrawFlowCell_GetBottomLine(ValleLia.Forms.Controls.DataGridViewCellContentPaintingEventArgs e, bool isRoomEdit, PointF offset)
		{
			// A centre shifted to or below the cell's bottom edge, or past its right edge, leaves
			// no bottom half.
			Rectangle cellBounds = e.CellBounds;

			// 横方向の中心位置
			float centerX = (float)(offset.X + (cellBounds.X + cellBounds.Width * 0.5));
			if(centerX < 0) {
				centerX = 0;
			}
			else if(centerX >= cellBounds.Width + cellBounds.X) {
				return null;
			}

			if(isRoomEdit) {
				float excludeButtonRight = this.DataGridView_CellContentPainting_GetExcludeButtonRight(e);

				if(excludeButtonRight < centerX) {
					return null;
				}
			}

			// 縦方向の中心位置
			float centerY = (float)(offset.Y + (cellBounds.Y + cellBounds.Height * 0.5));
			if(centerY < cellBounds.Y) {
				centerY = cellBounds.Y;
			}
			else if(centerY >= cellBounds.Y + (double)cellBounds.Height) {
				return null;
			}

			float bottom = (float)(cellBounds.Y + (double)cellBounds.Height);

			return new Tuple<PointF, PointF>(new PointF(centerX, centerY), new PointF(centerX, bottom));
		}

		private void DataGridView_CellContentPainting_DrawFlowCell(ValleLia.Forms.Controls.DataGridViewCellContentPaintingEventArgs e, AutomaticShaftRouteCreateFlowCellType flowCellType, AutomaticShaftRouteCreateFlowAttribute flowAttribute, bool isRoomEdit, PointF offset)
		{
			//　描画
			System.Drawing.Drawing2D.SmoothingMode t = e.Graphics.SmoothingMode;
			// Antialiasing is switched on only for these lines; the previous mode is restored at
			// the end.
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			// この線はセルの左部分か、右部分か、セルの上部か、下部かを示す
			Tuple<PointF, PointF> leftLinePoint = null;
			if((flowCellType & AutomaticShaftRouteCreateFlowCellType.Left) != 0) {
				leftLinePoint = this.DataGridView_CellContentPainting_DrawFlowCell_GetLeftLine(e, isRoomEdit, offset);
			}

			Tuple<PointF, PointF> rightLinePoint = null;
			if((flowCellType & AutomaticShaftRouteCreateFlowCellType.Right) != 0) {
				rightLinePoint = this.DataGridView_CellContentPainting_DrawFlowCell_GetRightLine(e, isRoomEdit, offset);
			}

			Tuple<PointF, PointF> topLinePoint = null;
			if((flowCellType & AutomaticShaftRouteCreateFlowCellType.Top) != 0) {
				topLinePoint = this.DataGridView_CellContentPainting_DrawFlowCell_GetTopLine(e, isRoomEdit, offset);
			}

			Tuple<PointF, PointF> bottomLinePoint = null;
			if((flowCellType & AutomaticShaftRouteCreateFlowCellType.Bottom) != 0) {
				bottomLinePoint = this.DataGridView_CellContentPainting_DrawFlowCell_GetBottomLine(e, isRoomEdit, offset);
			}

			Pen wirePen = this.DataGridView_CellContentPainting_GetFlowPen(e, flowAttribute, isRoomEdit);

			// 角を折れ線で描画した場合は、縦線の描画を行わない
			bool isCornerDrawn = false;

			//
			if(leftLinePoint != null) {
				// Left with Right is one straight line across the cell; Left with exactly one
				// vertical half is an L-shaped polyline through the centre. Left|Top, for example,
				// runs from the left edge to the centre and then up to the top edge.
				if(rightLinePoint != null) {
					e.Graphics.DrawLine(wirePen, leftLinePoint.Item1, rightLinePoint.Item2);
				}
				else if(topLinePoint != null && bottomLinePoint == null) {
					PointF[] cut = new PointF[] {
						leftLinePoint.Item1,
						leftLinePoint.Item2,
						topLinePoint.Item1
					};

					e.Graphics.DrawLines(wirePen, cut);
					isCornerDrawn = true;
				}
				else if(topLinePoint == null && bottomLinePoint != null) {
					PointF[] cut = new PointF[] {
						leftLinePoint.Item1,
						leftLinePoint.Item2,
						bottomLinePoint.Item2
					};

					e.Graphics.DrawLines(wirePen, cut);
					isCornerDrawn = true;
				}
				else {
					e.Graphics.DrawLine(wirePen, leftLinePoint.Item1, leftLinePoint.Item2);
				}
			}
			else if(rightLinePoint != null) {
				if(topLinePoint != null && bottomLinePoint == null) {
					PointF[] cut = new PointF[] {
						topLinePoint.Item1,
						rightLinePoint.Item1,
						rightLinePoint.Item2
					};

					e.Graphics.DrawLines(wirePen, cut);
					isCornerDrawn = true;
				}
				else if(topLinePoint == null && bottomLinePoint != null) {
					PointF[] cut = new PointF[] {
						bottomLinePoint.Item2,
						rightLinePoint.Item1,
						rightLinePoint.Item2
					};

					e.Graphics.DrawLines(wirePen, cut);
					isCornerDrawn = true;
				}
				else {
					e.Graphics.DrawLine(wirePen, rightLinePoint.Item1, rightLinePoint.Item2);
				}
			}

			//
			if(!isCornerDrawn) {
				if(topLinePoint != null) {
					if(bottomLinePoint != null) {
						e.Graphics.DrawLine(wirePen, topLinePoint.Item1, bottomLinePoint.Item2);
					}
					else {
						e.Graphics.DrawLine(wirePen, topLinePoint.Item1, topLinePoint.Item2);
					}
				}
				else if(bottomLinePoint != null) {
					e.Graphics.DrawLine(wirePen, bottomLinePoint.Item1, bottomLinePoint.Item2);
				}
			}

			//
			e.Graphics.SmoothingMode = t;
		}

		/// <summary>
		/// カレントセルが選択されている場合はボタン領域を除いた右端を、
		/// それ以外はセルの右端を取得します。
		/// </summary>
		private float DataGridView_CellContentPainting_GetExcludeButtonRight(ValleLia.Forms.Controls.DataGridViewCellContentPaintingEventArgs e)
		{
			// The selected current cell shows its drop-down and image buttons, so two button
			// widths are reserved at its right; the cell height is used when the width is 0. A
			// cell at X 300 with a width of 100 and 20 px buttons ends lines at 360.
			float startRight = (float)(e.CellBounds.X + (double)e.CellBounds.Width);

			// 選択中のカレントセルの場合
			if(dataGridView.CurrentCell != null && dataGridView.CurrentCell.RowIndex == e.RowIndex && dataGridView.CurrentCell.ColumnIndex == e.ColumnIndex && ((e.State & DataGridViewElementStates.Selected) != 0)) {
				DataGridViewCustomTextCell cell = dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewCustomTextCell;
				if(cell != null) {
					float buttonWidth = (cell.ButtonWidth != 0) ? cell.ButtonWidth : e.CellBounds.Height;
					startRight = (float)(startRight - buttonWidth * 2d);
				}
			}

			return (startRight >= 0) ? startRight : 0;
		}

		private AutomaticShaftRouteCreateFlowCellType DataGridView_CellContentPainting_EditFlowType(ValleLia.Forms.Controls.DataGridViewCellContentPaintingEventArgs e, AutomaticShaftRouteCreateFlowCellType cellType)
		{
			AutomaticShaftRouteCreateFlowCellType editBaseCellType;

			// Applies the line being dragged to this cell's type for the preview only, without
			// writing to the table.
			switch(this.flowDrawingDragMode) {
				case FlowDrawingDragModes.Horizon: {
						//　編集中の行でなければそのまま返す
						if(e.RowIndex != this.drawFlowPosE.Y) {
							return cellType;
						}

						//
						if(this.drawFlowPosE.X == this.drawFlowPosS.X) {
							return cellType;
						}

						//　開始位置と終了位置を、小さい方が開始位置となるように並べ替える
						int startIndex;
						int endIndex;
						startIndex = this.drawFlowPosS.X;
						endIndex = this.drawFlowPosE.X;
						if(startIndex > endIndex) {
							Calc.Swap<int>(ref startIndex, ref endIndex);
						}

						//　このセルで編集される線を求める
						editBaseCellType = AutomaticShaftRouteCreateFlowCellType.None;
						// Cell c spans 2c to 2c+2. A span starting at the centre and reaching the
						// right edge adds Right; one ending at the centre from the left edge or
						// before adds Left; one covering the whole cell adds both. Dragging from 9
						// to 12 adds Right to column 4 and Left|Right to column 5, as DragDrop
						// will.
						if(startIndex == ((e.ColumnIndex * 2) + 1)) {
							editBaseCellType = (endIndex >= ((e.ColumnIndex * 2) + 2)) ? AutomaticShaftRouteCreateFlowCellType.Right : AutomaticShaftRouteCreateFlowCellType.None;
						}
						if(endIndex == ((e.ColumnIndex * 2) + 1) && startIndex <= ((e.ColumnIndex * 2))) {
							editBaseCellType |= AutomaticShaftRouteCreateFlowCellType.Left;
						}
						if((startIndex <= ((e.ColumnIndex * 2))) && (endIndex >= ((e.ColumnIndex + 1) * 2))) {
							editBaseCellType |= (AutomaticShaftRouteCreateFlowCellType.Left | AutomaticShaftRouteCreateFlowCellType.Right);
						}

						//　モードで処理操作を変える
						switch(this.FlowDrawingEditMode) {
							//　描画の場合は、編集される線を追加する
							case FlowDrawingEditModes.Draw: {
									// The preview for Draw adds the spanned halves and for Remove
									// strips them, matching what DragDrop writes.
									return editBaseCellType | cellType;
								}
							//　消去の場合は、編集される線を取り除く
							case FlowDrawingEditModes.Remove: {
									return ~editBaseCellType & cellType;
								}
						}
					} break;
				case FlowDrawingDragModes.Vertical: {
						if(e.ColumnIndex != this.drawFlowPosE.X) {
							return cellType;
						}

						//
						if(this.drawFlowPosE.Y == this.drawFlowPosS.Y) {
							return cellType;
						}

						//　開始位置と終了位置を、小さい方が開始位置となるように並べ替える
						int startIndex;
						int endIndex;
						startIndex = this.drawFlowPosS.Y;
						endIndex = this.drawFlowPosE.Y;
						if(startIndex > endIndex) {
							Calc.Swap<int>(ref startIndex, ref endIndex);
						}

						//　このセルで編集される線を求める
						editBaseCellType = AutomaticShaftRouteCreateFlowCellType.None;
						// Same rule along floors, with rows spanning 2r to 2r+2 and the halves Top
						// and Bottom.
						if(startIndex == (e.RowIndex * 2 + 1)) {
							editBaseCellType = (endIndex >= ((e.RowIndex * 2) + 2)) ? AutomaticShaftRouteCreateFlowCellType.Bottom : AutomaticShaftRouteCreateFlowCellType.None;
						}
						if(endIndex == ((e.RowIndex * 2) + 1) && startIndex <= (e.RowIndex * 2)) {
							editBaseCellType |= AutomaticShaftRouteCreateFlowCellType.Top;
						}
						if((startIndex <= (e.RowIndex * 2)) && (endIndex >= ((e.RowIndex + 1) * 2))) {
							editBaseCellType |= (AutomaticShaftRouteCreateFlowCellType.Top | AutomaticShaftRouteCreateFlowCellType.Bottom);
						}

						//　モードで処理操作を変える
						switch(this.FlowDrawingEditMode) {
							//　描画の場合は、編集される線を追加する
							case FlowDrawingEditModes.Draw: {
									return editBaseCellType | cellType;
								}
							//　消去の場合は、編集される線を取り除く
							case FlowDrawingEditModes.Remove: {
									return ~editBaseCellType & cellType;
								}
						}
					}
					break;
			}

			return cellType;
		}

		/// <summary>竪系統列のセルの内容を描画します。</summary>
		private void DataGridView_CellContentPainting(object sender, ValleLia.Forms.Controls.DataGridViewCellContentPaintingEventArgs e)
		{
			// Hooked only on shaft columns, so e.ColumnIndex is at least 3 here.
			e.Handled = true;

			bool isRoomEdit = ((this.EditMode == EditModes.RoomEdit) ? true : false);
			bool isSelected = ((e.State & DataGridViewElementStates.Selected) != 0) ? true : false;

			//　背景描画
			Color cellColor = Color.Empty;
			
			// The selection color is dropped while a drawing tool is on, so lines stay visible
			// against the plain background.
			if(isSelected && !this.IsCheckedFlowEdit) {
				cellColor = e.Style.SelectionBackColor;
			}
			else {
				cellColor = e.Style.BackColor;
			}

			ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, e.Bounds, cellColor);

			//　フロー編集の場合は、フローより先に部屋名を描画する
			if(!isRoomEdit) {
				DataGridView_CellContentPainting_DrawText(e, false);
			}

			//　フローデータ取得
			int shaftIndex = e.ColumnIndex - offsetOfShaftColumn;
			int floorIndex = e.RowIndex;

			List<AutomaticShaftRouteCreateUtils.FlowItem> flowItems = this.SelectedFlowItems;

			//
			if(this.FlowDrawingEditMode == FlowDrawingEditModes.None) {
				PointF baseOffsetXSize = new PointF((float)ValleLia.Application.DpiHelper.ToDevice(6.0), (float)ValleLia.Application.DpiHelper.ToDevice(4.25));

				foreach(AutomaticShaftRouteCreateUtils.FlowItem flowItem in flowItems) {
					//　フローセルがNoneの場合は、次のフローに移る
					AutomaticShaftRouteCreateFlowCellType cellType = flowItem.FlowCellTable[e.ColumnIndex - offsetOfShaftColumn, e.RowIndex];
					if(cellType == AutomaticShaftRouteCreateFlowCellType.None) {
						continue;
					}

					//　横方向の描画オフセット
					PointF offsetX = PointF.Empty;
					if(this.xOffsetsDic != null && this.xOffsetsDic.ContainsKey(flowItem) == true) {
						int no = this.xOffsetsDic[flowItem][shaftIndex][floorIndex];
						if(no < 0) {
							no = 0;
						}

						int mod = no % 2;
						int sign = (no / 2) + mod;
						if(mod == 0) {
							sign = -sign;
						}

						offsetX.X = (float)(sign * baseOffsetXSize.X);
					}

					//　縦方向の描画オフセット
					if(this.yOffsetsDic != null && this.yOffsetsDic.ContainsKey(flowItem) == true) {
						int no = this.yOffsetsDic[flowItem][shaftIndex][floorIndex];
						if(no < 0) {
							no = 0;
						}

						int mod = no % 2;
						int sign = (no / 2) + mod;
						if(mod == 0) {
							sign = -sign;
						}

						offsetX.Y = (float)(sign * baseOffsetXSize.Y);
					}

					DataGridView_CellContentPainting_DrawFlowCell(e, cellType, flowItem.FlowAttribute, isRoomEdit, offsetX);
				}
			}
			else {
				//
				if(this.IsCheckedShowOtherFlow) {
					foreach(DataGridViewRow row in this.flowDataGridView.Rows) {
						AutomaticShaftRouteCreateUtils.FlowItem flowItem = (AutomaticShaftRouteCreateUtils.FlowItem)row.Cells[1].Value;
						if(flowItems.Contains(flowItem)) {
							continue;
						}

						int editColumnIndex = e.ColumnIndex - offsetOfShaftColumn;
						AutomaticShaftRouteCreateFlowCellType cellType = flowItem.FlowCellTable[editColumnIndex, e.RowIndex];
						if(cellType == AutomaticShaftRouteCreateFlowCellType.None) {
							continue;
						}

						Point nonOffsetX = Point.Empty;
						DataGridView_CellContentPainting_DrawFlowCell(e, cellType, null, isRoomEdit, nonOffsetX);
					}
				}

				//
				if(flowItems.Count != 0) {
					// Only the first checked flow is edited, with the drag preview merged into its
					// cell type.
					int shaftIndexForEdit = e.ColumnIndex - offsetOfShaftColumn;
					AutomaticShaftRouteCreateFlowCellType cellType = flowItems[0].FlowCellTable[shaftIndexForEdit, e.RowIndex];
					
					cellType = this.DataGridView_CellContentPainting_EditFlowType(e, cellType);

					if(cellType != AutomaticShaftRouteCreateFlowCellType.None) {
						Point nonOffsetX = Point.Empty;
						this.DataGridView_CellContentPainting_DrawFlowCell(e, cellType, flowItems[0].FlowAttribute, isRoomEdit, nonOffsetX);
					}
				}
			}

			//
			if(this.IsCheckedFlowEdit && (this.drawFlowPosS != this.drawFlowPosE)) {
				this.DataGridView_CellContentPainting_DrawEditPoint(e, this.drawFlowPosS);
				this.DataGridView_CellContentPainting_DrawEditPoint(e, this.drawFlowPosE);
			}

			// In room edit mode, the room name goes on top of the faded lines.
			if(isRoomEdit) {
				// 部屋編集の場合は、フローの上に部屋名を描画する
				this.DataGridView_CellContentPainting_DrawText(e, true);
			}
		}

		private void DataGridView_CellContentPainting_DrawEditPoint(ValleLia.Forms.Controls.DataGridViewCellContentPaintingEventArgs e, Point drawFlowPos)
		{
			if(this.CurrentFlowAttribute == null) {
				return;
			}

			Color currentFlowColor;
			// The erase tool shows gray dots; the draw tool uses the flow's color.
			if(this.FlowDrawingEditMode == FlowDrawingEditModes.Remove) {
				currentFlowColor = Color.LightGray;
			}
			else {
				currentFlowColor = AutomaticShaftRouteCreateUtils.GetRGBColor(this.document, this.Colors, this.CurrentFlowAttribute);
			}

			float pointFrameRadius = (float)(ValleLia.Application.DpiHelper.ToDevice(10.0) * 0.5);

			switch(this.flowDrawingDragMode) {
				case FlowDrawingDragModes.Horizon: {
						// A horizontal end point is drawn only in its own row. Coordinate 2c or
						// 2c+1 lands on column c's left edge or centre; 2c+2 belongs to the next
						// column's left edge, except past the last column, where it lands on that
						// column's right edge.
						if(drawFlowPos.Y != e.RowIndex) {
							break;
						}

						//
						int flowPointX = e.Bounds.X;
						if(drawFlowPos.X / 2 == e.ColumnIndex) {
							if((drawFlowPos.X % 2) != 0) {
								flowPointX += e.Bounds.Width / 2;
							}
						}
						else if((e.ColumnIndex == (this.dataGridView.ColumnCount - 1)) && ((drawFlowPos.X / 2) == this.dataGridView.ColumnCount)) {
							flowPointX += e.Bounds.Width;
						}
						else {
							break;
						}

						//
						int flowPointY = e.Bounds.Y + (e.Bounds.Height / 2);

						System.Drawing.Drawing2D.SmoothingMode mode = e.Graphics.SmoothingMode;
						e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

						using(SolidBrush brush = new SolidBrush(currentFlowColor)) {
							float pointFrameSize = pointFrameRadius * 2f;
							e.Graphics.FillEllipse(brush, (float)(flowPointX - pointFrameRadius), (float)(flowPointY - pointFrameRadius), pointFrameSize, pointFrameSize);

							e.Graphics.SmoothingMode = mode;
						}

						break;
					}

				case FlowDrawingDragModes.Vertical: {
						// A vertical end point lies on the cell centre's x. Along the column, 2r
						// and 2r+1 give the top edge and centre of row r; the bottom edge is drawn
						// only for the last row.
						if(drawFlowPos.X != e.ColumnIndex) {
							break;
						}

						//
						int flowPointX = e.Bounds.X + (e.Bounds.Width / 2);

						//
						int flowPointY = e.Bounds.Y;
						if(drawFlowPos.Y / 2 == e.RowIndex) {
							if((drawFlowPos.Y % 2) != 0) {
								flowPointY += e.Bounds.Height / 2;
							}
						}
						else if((e.RowIndex == (this.dataGridView.RowCount - 1)) && ((drawFlowPos.Y / 2) == this.dataGridView.RowCount)) {
							flowPointY += e.Bounds.Height;
						}
						else {
							break;
						}

						//
						System.Drawing.Drawing2D.SmoothingMode mode = e.Graphics.SmoothingMode;
						e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

						using(SolidBrush brush = new SolidBrush(currentFlowColor)) {
							float pointFrameSize = pointFrameRadius * 2f;
							e.Graphics.FillEllipse(brush, (float)(flowPointX - pointFrameRadius), (float)(flowPointY - pointFrameRadius), pointFrameSize, pointFrameSize);

							e.Graphics.SmoothingMode = mode;
						}

						break;
					}
			}
		}

		// 自動配管経路データグリッドのセルで部屋取得ボタンがクリックされた場合
		private void DataGridView_RoomCellImageButtonClicked(object sender, DataGridViewCellEventArgs e)
		{
			// Closing with Retry hands the pick back to the caller, which can read
			// SelectedShaftNameAndFloorName; nothing happens without a current shaft cell.
			if((e.RowIndex >= 0) && (e.RowIndex < this.dataGridView.RowCount) && (e.ColumnIndex >= offsetOfShaftColumn) && (e.ColumnIndex < this.dataGridView.ColumnCount)) {
				if(this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex] == null) {
					return;
				}

				if(this.SelectedShaftNameAndFloorName == null) {
					return;
				}

				this.DialogResult = DialogResult.Retry;
			}
		}

		// 自動配管経路データグリッドの部屋列セルで表示ボタンがクリックされた場合
		private void DataGridView_RoomCellDropDownButtonClicked(object sender, DataGridViewCellEventArgs e)
		{
			if((e.RowIndex < 0) || (e.RowIndex >= this.dataGridView.RowCount) || (e.ColumnIndex < offsetOfShaftColumn) || (e.ColumnIndex >= this.dataGridView.ColumnCount)) {
				return;
			}

			DataGridViewCell cell = this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
			if(cell == null) {
				return;
			}

			//
			ValleLia.Tools.FloorHeightSetting.FloorData floorAttribute = (ValleLia.Tools.FloorHeightSetting.FloorData)cell.OwningRow.Cells[0].Value;

			List<Zone> rooms = new List<Zone>();
			List<string> roomRoomNames = new List<string>();

			// A leading null entry with an empty name lets the user clear the cell.
			rooms.Add(null);
			roomRoomNames.Add("");
			foreach(Zone zone in this.document.GetRoomList(true)) {
				if(zone.BaseFloorName == floorAttribute.Name) {
					rooms.Add(zone);
					roomRoomNames.Add(zone.ZoneName);
				}
			}

			//
			Rectangle sourceCellBounds = this.dataGridView.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, true);

			// The list opens at the cell's screen rectangle, shifted 6 device px to the left.
			Point offset = new Point(-ValleLia.Application.DpiHelper.ToDevice(6), 0);
			Point screenOffset = this.dataGridView.PointToScreen(offset);
			sourceCellBounds.Offset(screenOffset);

			DropDownFormListBoxWithSearchBox md = new DropDownFormListBoxWithSearchBox("Cmd.Facility.AutomaticShaftRouteCreateDialog.RoomSearchPreviousKey");
			md.MinimumWidth = ValleLia.Application.DpiHelper.ToDevice(150);
			md.SetItems<Zone>(rooms.ToArray(), roomRoomNames.ToArray());

			EntityKey entityKey = (EntityKey)cell.Value;
			if(!entityKey.IsEmpty) {
				md.SelectedItem = this.document.FindRoom(entityKey);
			}
			else {
				md.SelectedItem = null;
			}

			md.CalcBounds(sourceCellBounds);
			// The chosen item is written by ReferenceSpaceCell_DropDownSelected into the grid's
			// current cell.
			md.ItemSelected += this.ReferenceSpaceCell_DropDownSelected;
			md.Show(dataGridView);
		}

		private void ReferenceSpaceCell_DropDownSelected(object sender, SelectedItemEventArgs e)
		{
			DataGridViewCell currentCell = this.dataGridView.CurrentCell;
			if(currentCell == null) {
				return;
			}

			{
				EntityKey entityKey = EntityKey.Empty;
				// A null item clears the cell; otherwise the zone's external and entity IDs form
				// the key.
				if(e.Item != null) {
					Zone zone = (Zone)e.Item;
					entityKey = new EntityKey(zone.ExternalID, zone.ID);
				}

				// The cell is written only if the room actually changed.
				if(((EntityKey)currentCell.Value) != entityKey) {
					currentCell.Value = entityKey;
					this.FlushUpdateSetting();
				}
			}

			//
			this.dataGridView.InvalidateRow(currentCell.OwningRow.Index);
		}

		private void DataGridView_HorizonDrawHeightCellTextButtonClicked(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			if((e.RowIndex < 0) || (e.RowIndex >= this.dataGridView.RowCount) || (e.ColumnIndex < 0) || (e.ColumnIndex >= this.dataGridView.ColumnCount)) {
				return;
			}

			DataGridViewCell cell = this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
			if(cell == null) {
				return;
			}

			// Only the top row's dialog also edits the floor depth, which lives in the hidden
			// column 1.
			bool isFirst = (cell.RowIndex == 0) ? true : false;

			AutomaticShaftRouteCreateHorizonDrawHeightEditDialog dialog = new AutomaticShaftRouteCreateHorizonDrawHeightEditDialog(isFirst);
			dialog.FloorDepth = (double)cell.OwningRow.Cells[1].Value;
			dialog.HorizonDrawHeight = (double)cell.Value;

			// Nothing changes unless the dialog returns OK.
			if(ValleLia.Application.ModalDialog.Show(dialog) != DialogResult.OK) {
				return;
			}

			if(isFirst) {
				cell.OwningRow.Cells[1].Value = dialog.FloorDepth;
			}

			cell.Value = dialog.HorizonDrawHeight;
		}

		// 自動配管経路データグリッドのセル表示形式の設定
		private void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			// Column 0 keeps the default formatting, the floor data's own text.
			if(e.ColumnIndex <= 0) {
				return;
			}

			//　高さの列
			if(e.ColumnIndex == 1 || e.ColumnIndex == 2) {
				// Heights show in millimetres, 2500 as "2500 mm"; the -1 used for unknown floors
				// shows as blank.
				double floorHeight = (double)e.Value;
				if(floorHeight < 0) {
					e.Value = "";
				}
				else {
					e.Value = floorHeight.ToString() + " mm";
				}

				e.FormattingApplied = true;

				return;
			}

			//
			EntityKey entityKey = (EntityKey)e.Value;
			if(entityKey.IsEmpty) {
				e.Value = "";
			}
			else {
				Zone currentRoom = this.document.FindRoom(entityKey);
				if(currentRoom != null) {
					e.Value = currentRoom.ZoneName;
				}
				else {
					e.Value = "不明な部屋";
				}
			}

			e.FormattingApplied = true;
		}

		// 自動配管経路データグリッドのセル描画
		private void DataGridView_CellPainting(object sender, System.Windows.Forms.DataGridViewCellPaintingEventArgs e)
		{
			if((e.RowIndex < 0) || (e.RowIndex >= this.dataGridView.RowCount)) {
				return;
			}
		}

		// 竪系統設定ボタンがクリックされたときの処理
		private void ShaftItemSettingButton_ButtonClick(object sender, EventArgs e)
		{
			// 竪系統と列の紐付けのための情報
			List<Tuple<Guid, string>> shaftList = new List<Tuple<Guid, string>>();
			Dictionary<Guid, int> shaftIndexById = new Dictionary<Guid, int>();
            Dictionary<Guid, int> shaftWidthById = new Dictionary<Guid, int>();

			for(int shaftIndex = 0; shaftIndex < this.ShaftCount; ++shaftIndex) {
                Guid id = Guid.NewGuid();
				shaftList.Add(new Tuple<Guid, string>(id, this.dataGridView.Columns[shaftIndex + offsetOfShaftColumn].HeaderText));
				shaftIndexById[id] = shaftIndex;
                shaftWidthById[id] = this.dataGridView.Columns[shaftIndex + offsetOfShaftColumn].Width;
			}

            // 竪系統設定ダイアログ
            AutomaticShaftRouteCreateShaftSettingDialog dialog = new AutomaticShaftRouteCreateShaftSettingDialog();
            dialog.SetShaftList(shaftList);
			if(ValleLia.Application.ModalDialog.Show(dialog) != DialogResult.OK) {
				return;
			}

            // 竪系統ごとの各階の部屋を取得
            Dictionary<Guid, List<EntityKey>> entityKeysByid = new Dictionary<Guid, List<EntityKey>>();
			// Snapshots each shaft's room column before the columns are removed.
			for(int shaftIndex = 0; shaftIndex < shaftList.Count; ++shaftIndex) {
				List<EntityKey> entityKeys = new List<EntityKey>();

				for(int floorIndex = 0; floorIndex < this.dataGridView.RowCount; ++floorIndex) {
                    entityKeys.Add((EntityKey)this.dataGridView.Rows[floorIndex].Cells[shaftIndex + offsetOfShaftColumn].Value);
				}

                Guid id = shaftList[shaftIndex].Item1;
                entityKeysByid[id] = entityKeys;
			}

			// 竪系統設定の結果の取得
            List<Tuple<Guid, string>> newShaftList = dialog.GetShaftList();

			// 竪系統の列を削除
			while(this.dataGridView.Columns.Count > 3) {
				int lastCoulmnIndex = this.dataGridView.ColumnCount - 1;
				this.dataGridView.Columns.RemoveAt(lastCoulmnIndex);
			}

			//
			foreach(Tuple<Guid, string> tuple in newShaftList) {
				Guid id = tuple.Item1;
                string name = tuple.Item2;

				//カラムを作成
                DataGridViewCustomTextColumn shaftColumn = this.AddShaftColumn(name);

				//
				int shaftIndex = -1;
				// Known shafts keep their width and rooms; new GUIDs get a default-width column of
				// empty cells.
				if(shaftIndexById.TryGetValue(id, out shaftIndex)) {
					shaftColumn.Width = shaftWidthById[id];
				}

				//
				List<EntityKey> entityKeys = null;
				if(entityKeysByid.TryGetValue(id, out entityKeys)) {
	                for(int floorIndex = 0; floorIndex < entityKeys.Count; ++floorIndex) {
	                    EntityKey entityKey = entityKeys[floorIndex];
	                    this.dataGridView.Rows[floorIndex].Cells[shaftColumn.Index].Value = entityKey;
	                }
				}
			}

			// フローのセル情報を新しい竪系統の並びに合わせて作り直す
			foreach(DataGridViewRow row in this.flowDataGridView.Rows) {
				AutomaticShaftRouteCreateUtils.FlowItem flowItem = (AutomaticShaftRouteCreateUtils.FlowItem)row.Cells[1].Value;

				AutomaticShaftRouteCreateUtils.FlowCellTable prevFlowCellTable = flowItem.FlowCellTable;

				ValleLia.Forms.Controls.DataGridView gridView = this.dataGridView;
				AutomaticShaftRouteCreateUtils.FlowCellTable nextFlowCellTable = new AutomaticShaftRouteCreateUtils.FlowCellTable(newShaftList.Count, gridView.RowCount);

				//
				int nextShaftIndex = 0;
				Guid id;
				foreach(Tuple<Guid, string> tuple in newShaftList) {
					id = tuple.Item1;
                    int prevShaftIndex = -1;
					if(shaftIndexById.TryGetValue(id, out prevShaftIndex)) {
						for(int floorIndex = 0; floorIndex < this.dataGridView.RowCount; ++floorIndex) {
							nextFlowCellTable[nextShaftIndex, floorIndex] = prevFlowCellTable[prevShaftIndex, floorIndex];
						}
					}

					++nextShaftIndex;
				}

				row.Cells[1].Value = new AutomaticShaftRouteCreateUtils.FlowItem(this.document, flowItem.FlowAttribute.Clone(), nextFlowCellTable);
			}

			// オフセット表を更新
			this.UpdateShaftOffsetTable(this.SelectedFlowItems);

			// The new cells need their room buttons shown or hidden for the current mode.
			this.EditModeRadioButton_CheckedChanged(this, null);

			//
			this.FlushUpdateSetting();
		}

		// フロー設定ボタンがクリックされたときの処理
		private void FlowItemSettingButton_ButtonClick(object sender, EventArgs e)
		{
			//
			List<Tuple<Guid, AutomaticShaftRouteCreateFlowAttribute>> flowList = new List<Tuple<Guid, AutomaticShaftRouteCreateFlowAttribute>>();

			// Each flow row gets a GUID so its cell table can follow its attribute through the
			// flow settings dialog.
			Dictionary<Guid, AutomaticShaftRouteCreateUtils.FlowCellTable> flowCellTableByGuild = new Dictionary<Guid, AutomaticShaftRouteCreateUtils.FlowCellTable>();

			foreach(DataGridViewRow row in this.flowDataGridView.Rows) {
			    Guid id = Guid.NewGuid();

				AutomaticShaftRouteCreateUtils.FlowItem flowItem = (AutomaticShaftRouteCreateUtils.FlowItem)row.Cells[1].Value;

				flowList.Add(new Tuple<Guid, AutomaticShaftRouteCreateFlowAttribute>(id, flowItem.FlowAttribute));

				flowCellTableByGuild[id] = flowItem.FlowCellTable;
			}

			// The settings dialog shows swatches using the current colors and the white-background
			// flag.
			bool isWhite = (this.backColorMode == BackColorModes.White) ? true : false;
			AutomaticShaftRouteCreateFlowSettingDialog dialog = new AutomaticShaftRouteCreateFlowSettingDialog(this.document, Colors, isWhite);
			dialog.SetFlowAttributes(flowList);

			dialog.SelectedFlowIndexs = this.SelectedFlowIndexs;
			if(ValleLia.Application.ModalDialog.Show(dialog, "Cmd.Facility.AutomaticShaftRouteCreateFlowSettingDialog") != DialogResult.OK) {
				return;
			}

			// Rows are rebuilt with the selection handler muted; flows returned with unknown GUIDs
			// get an empty table sized to the current grid.
			this.isSkipEvent = true;

			//
			List<Tuple<Guid, AutomaticShaftRouteCreateFlowAttribute>> newFlowList = dialog.GetFlowAttributes();

			//
			this.flowDataGridView.Rows.Clear();
			foreach(Tuple<Guid, AutomaticShaftRouteCreateFlowAttribute> tuple in newFlowList) {
				Guid guid = tuple.Item1;
				AutomaticShaftRouteCreateUtils.FlowCellTable flowCellTable = null;

				if(!flowCellTableByGuild.TryGetValue(guid, out flowCellTable)) {
					flowCellTable = new AutomaticShaftRouteCreateUtils.FlowCellTable(this.ShaftCount, this.FloorCount);
				}

				AutomaticShaftRouteCreateUtils.FlowItem newFlowItem = new AutomaticShaftRouteCreateUtils.FlowItem(this.document, tuple.Item2, flowCellTable);
				int rowIndex = this.flowDataGridView.Rows.Add();
				this.flowDataGridView.Rows[rowIndex].Cells[0].Value = false;
				this.flowDataGridView.Rows[rowIndex].Cells[1].Value = newFlowItem;

				if(AutomaticShaftRouteCreateDialog.IsElectricOnly && !this.IsElectricPurpose(newFlowItem)) {
					this.flowDataGridView.Rows[rowIndex].Cells[2].Value = false;
				}
				else {
					this.flowDataGridView.Rows[rowIndex].Cells[2].Value = true; 
				}
			}

			// Restores the selection the flow dialog reports; the handler calls below then sync
			// checks, buttons and painting.
			this.SelectedFlowIndexs = dialog.SelectedFlowIndexs;

			this.isSkipEvent = false;

			this.FlowDataGridView_SelectionChanged(this, null);
			this.EditModeRadioButton_CheckedChanged(this, null);
		}

		// フローグリッドのセル描画
		private void FlowDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			// Only check cells of disabled flows are painted here, as a disabled unchecked box;
			// all other cells use the default painting.
			if(e.ColumnIndex != 0 || e.RowIndex < 0) {
				// チェック列以外はそのまま戻る
				return;
			}

			if(e.RowIndex >= this.flowDataGridView.RowCount) {
				return;
			}

			//
			bool isChecked = (bool)this.flowDataGridView.Rows[e.RowIndex].Cells[2].Value;
			if(isChecked) {
				return;
			}

			//
			e.Handled = true;

			bool isSelected = ((e.State & DataGridViewElementStates.Selected) != 0) ? true : false;

			Color cellColor;
			if(isSelected) {
				cellColor = e.CellStyle.SelectionBackColor;
			}
			else {
				cellColor = e.CellStyle.BackColor;
			}

			ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, e.CellBounds, cellColor);
			ValleLia.Forms.ControlPaint.DrawCheckBox(e.Graphics, e.CellBounds, System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedDisabled);
		}

		// フローグリッドのフロー名セルの描画
		private void FlowDataGridView_CellContentPainting(object sender, ValleLia.Forms.Controls.DataGridViewCellContentPaintingEventArgs e)
		{
			e.Handled = true;

			// Disabled flows get gray text; every row shows the flow's color swatch next to its
			// name.
			bool isChecked = (bool)this.flowDataGridView.Rows[e.RowIndex].Cells[2].Value;					// 有効
			bool isSelected = ((e.State & DataGridViewElementStates.Selected) != 0) ? true : false;			// 選択
            
			Color foreColor;
			Color backColor;

			if(isSelected) {
				if(isChecked) {
					foreColor = e.Style.SelectionForeColor;
				}
				else {
					foreColor = Color.FromKnownColor(KnownColor.LightGray);
				}

				backColor = e.Style.SelectionBackColor;
			}
			else {
				if(isChecked) {
					foreColor = e.Style.ForeColor;
				}
				else {
					foreColor = Color.FromKnownColor(KnownColor.DarkGray);
				}

				backColor = e.Style.BackColor;
			}

			string cellText = "";
			if(e.FormattedValue != null) {
				cellText = e.FormattedValue.ToString();
			}

			AutomaticShaftRouteCreateUtils.FlowItem flowItem = (AutomaticShaftRouteCreateUtils.FlowItem)e.Value;
			Rectangle cellBounds = e.Bounds;

			Color rgbColor = AutomaticShaftRouteCreateUtils.GetRGBColor(this.document, this.Colors, flowItem.FlowAttribute);
			ValleLia.Forms.ControlPaint.DrawRGBColorItem(e.Graphics, (uint)rgbColor.ToArgb(), cellText, e.Style.Font, cellBounds, foreColor, backColor);
		}

		// フローグリッドの選択変更時のイベント
		private void FlowDataGridView_SelectionChanged(object sender, EventArgs e)
		{
			// Muted while rows are changed in code, because the check values are not yet set.
			if(this.isSkipEvent) {
				return;
			}

			// Disabled flows keep their check value, so selecting them never checks them.
			foreach(DataGridViewRow row in this.flowDataGridView.Rows) {
				//　無効なフローの場合
				if(!((bool)row.Cells[2].Value)) {
					continue;
				}

				row.Cells[0].Value = row.Selected;
			}

			//
			List<AutomaticShaftRouteCreateUtils.FlowItem> flowItems = this.SelectedFlowItems;
			// The offsets depend on which flows are drawn together.
			this.UpdateShaftOffsetTable(flowItems);

			this.UpdateFlowEditModeButtonEnabled();
			this.UpdateFlowTrajectoryViewButtonEnabled();

			//
			this.dataGridView.Invalidate();
		}

		private void FlowDataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			// Handles presses on the check column (the only non-selecting column). A left click on
			// an enabled row flips its check and matches the row's selection to it.
			if(e.RowIndex < 0 || e.RowIndex >= this.flowDataGridView.Rows.Count) {
				return;
			}

			if(e.Button != System.Windows.Forms.MouseButtons.Left) {
				return;
			}

			if(!(bool)this.flowDataGridView.Rows[e.RowIndex].Cells[2].Value) {
				return;
			}

			DataGridViewCell cell = this.flowDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
			Boolean value = !(bool)cell.Value;
			cell.Value = value;
			cell.OwningRow.Selected = value;

			this.UpdateShaftOffsetTable(this.SelectedFlowItems);

			this.UpdateFlowEditModeButtonEnabled();
			this.UpdateFlowTrajectoryViewButtonEnabled();

			this.dataGridView.Invalidate();
		}

		// フローグリッドの全チェック操作
		private void FlowCheckAllButton_ButtonClick(object sender, EventArgs e)
		{
			// Selecting rows raises the selection handler, which checks them; disabled rows are
			// skipped.
			foreach(DataGridViewRow row in this.flowDataGridView.Rows) {
				if(!(bool)row.Cells[2].Value) {
					continue;
				}

				row.Selected = true;
			}
		}

		private void FlowUncheckAllButton_ButtonClick(object sender, EventArgs e)
		{
			// Clearing the selection unchecks the enabled flows through the same handler.
			this.flowDataGridView.ClearSelection();
		}

		// 編集モードラジオボタン変更イベント
		private void EditModeRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// Runs once for each radio whose state changes, and is also called by hand after the
			// grids are rebuilt.
			bool isFlowEditMode = ((this.EditMode == EditModes.FlowEdit) ? true : false);

			//
			for(int rowIndex = 0; rowIndex < this.dataGridView.RowCount; ++rowIndex) {
				for(int columnIndex = offsetOfShaftColumn; columnIndex < this.dataGridView.ColumnCount; ++columnIndex) {
					// Shaft cells are DataGridViewCustomTextCell; their room buttons are hidden in
					// flow edit mode.
					DataGridViewCustomTextCell cell = this.dataGridView.Rows[rowIndex].Cells[columnIndex] as DataGridViewCustomTextCell;

					//　フロー編集中は部屋選択のボタンを表示しない
					cell.ShowDropDownButton = !isFlowEditMode;

					cell.ShowImageButton = !isFlowEditMode;
				}
			}

			//
			this.UpdateFlowEditModeButtonEnabled();

			//
			this.dataGridView.Invalidate();
		}

		// フロー描画モードラジオボタン変更イベント
		private void FlowEditRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// Rebuilt from scratch each time: fixed columns are always excluded, and with a
			// drawing tool on, every shaft column too, so drags become line drawing.
			this.dataGridView.DragAutoFillDisableColumns.Clear();
			
			this.dataGridView.DragAutoFillDisableColumns.Add(this.dataGridView.Columns[0]);
			this.dataGridView.DragAutoFillDisableColumns.Add(this.dataGridView.Columns[1]);
			this.dataGridView.DragAutoFillDisableColumns.Add(this.dataGridView.Columns[2]);

			bool isCheckedFlowEdit = this.IsCheckedFlowEdit;
			if(isCheckedFlowEdit) {
				for(int col = 3; col < this.dataGridView.ColumnCount; ++col) {
					this.dataGridView.DragAutoFillDisableColumns.Add(this.dataGridView.Columns[col]);
				}
			}

			this.showOtherFlowCheckBox.Visible = isCheckedFlowEdit;

			this.dataGridView.Invalidate();
		}

		private void FlowRemoveAllFlatButton_ButtonClick(object sender, EventArgs e)
		{
			// After confirmation, every cell of every checked flow is cleared, not just the
			// visible part.
			if(ValleLia.Application.MessageBox.ShowQuestionYesNo("選択中の竪系統のフロー線をすべて削除します。続行しますか？", this.Text) != DialogResult.Yes) {
				return;
			}

			var flowItems = this.SelectedFlowItems;
			foreach(AutomaticShaftRouteCreateUtils.FlowItem flowItem in flowItems) {
				for(int shaftIndex = 0; shaftIndex < flowItem.FlowCellTable.ShaftCount; ++shaftIndex) {
					for(int floorIndex = 0; floorIndex < flowItem.FlowCellTable.FloorCount; ++floorIndex) {
						flowItem.FlowCellTable[shaftIndex, floorIndex] = AutomaticShaftRouteCreateFlowCellType.None;
					}
				}
			}

			this.UpdateShaftOffsetTable(flowItems);
			this.dataGridView.Invalidate();
		}

		private void ShowOtherFlowCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			this.dataGridView.Invalidate();
		}

		// フロー経路表示ボタンのイベント
		private void FlowTrajectoryViewButton_ButtonClick(object sender, EventArgs e)
		{
			// Abort closes without the unsaved-changes prompt, and the caller reads
			// ShaftRouteDialogResult to know which view was asked for.
			this.DialogResult = DialogResult.Abort;
			this.shaftRouteDialogResult = AutomaticShaftRouteCreateDialog.ShaftRouteDialogResults.FlowTrajectoryView;
		}

		// 部屋表示ボタンのイベント
		private void RoomsViewButton_ButtonClick(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Abort;
			this.shaftRouteDialogResult = AutomaticShaftRouteCreateDialog.ShaftRouteDialogResults.RoomView;
		}

		public enum ShaftRouteDialogResults
		{
			FlowTrajectoryView,
			RoomView
		}

		/// <summary>オプションボタンが押されたときの処理です。</summary>
		private void OptionButton_ButtonClick(object sender, EventArgs e)
		{
			// The new background mode is applied only on OK, through the property setter that
			// restyles both grids.
			AutomaticShaftRouteCreateOptionDialog dialog = new AutomaticShaftRouteCreateOptionDialog();
			dialog.BackColorMode = this.backColorMode;
			if(ValleLia.Application.ModalDialog.Show(dialog) != DialogResult.OK) {
				return;
			}

			//
			this.BackColorMode = dialog.BackColorMode;
		}


		private void AutomaticShaftRouteCreateDialog_KeyDown(object sender, KeyEventArgs e)
		{
			// KeyPreview routes keys here first; no shortcut acts while a cell is being edited.
			if(this.dataGridView.IsCurrentCellInEditMode) {
				return;
			}

			//
			if(e.KeyCode == Keys.Delete) {
				//
				List<DataGridViewCell> removeCells = new List<DataGridViewCell>();
				foreach(DataGridViewCell cell in this.dataGridView.SelectedCells) {
					removeCells.Add(cell);
				}

				//
				this.RemoveCells(removeCells);

				//
				e.Handled = true;
			}
			else if(e.Control) {
				if(e.KeyCode == Keys.C) {
					List<DataGridViewCell> copyCells = new List<DataGridViewCell>();
					foreach(DataGridViewCell cell in this.dataGridView.SelectedCells) {
						copyCells.Add(cell);
					}

					// The copied items record offsets from the top-left selected shaft cell, so
					// they can be pasted as a block elsewhere.
					List<CellCopyData> cellCopyDatas = this.GetCopyCellDatas(copyCells);

					//
					bool isPasteWait = false;
					// Up to three attempts, since the clipboard can be held by another process.
					// The third failure shows an error and returns without marking the key
					// handled; the loop otherwise ends only by break.
					for(int i = 0; isPasteWait == false; ++i) {
						try {
							System.Windows.Forms.Clipboard.SetDataObject(cellCopyDatas);
							break;
						}
						catch(Exception ex) {
							if(i == 2) {
								string title = "クリップボードへコピー";
								string message = "他のプロセスによってクリップボードがアクセスされている可能性があります。\r\n再試行をお試しください。";
								string message2 = "\r\n";

								ValleLia.Application.MessageBox.ShowError(ex.Message + message2 + message, title);
								return;
							}
						}
					}

					//
					e.Handled = true;
				}
				else if(e.KeyCode == Keys.V) {
					if(this.dataGridView.SelectedCells.Count == 0) {
						return;
					}

					//
					IDataObject iDataObject = null;
					bool isPasteWait = false;
					// Reading the clipboard gets the same three attempts and the same error
					// handling.
					for(var i = 0; isPasteWait == false; ++i) {
						try {
							iDataObject = System.Windows.Forms.Clipboard.GetDataObject();
							break;
						}
						catch(Exception ex) {
							if(i == 2) {
								string title = "クリップボードから貼り付け";
								string message = "他のプロセスによってクリップボードがアクセスされている可能性があります。\r\n再試行をお試しください。";
								string message2 = "\r\n";

								ValleLia.Application.MessageBox.ShowError(ex.Message + message2 + message, title);
								return;
							}
						}
					}

					//
					List<CellCopyData> cellCopyDatas = iDataObject.GetData(typeof(List<CellCopyData>)) as List<CellCopyData>;
					if(cellCopyDatas != null) {
						//
						if(cellCopyDatas.Count == 1) {
							List<DataGridViewCell> pasteCells = new List<DataGridViewCell>();

							foreach(DataGridViewCell cell in this.dataGridView.SelectedCells) {
								pasteCells.Add(cell);
							}

							this.PasteCells(pasteCells, cellCopyDatas[0]);
						}
						else if(cellCopyDatas.Count >= 2) {
							//
							int pasteFirstShaftIndex = -1;
							int pasteFirstFloorIndex = -1;
							foreach(DataGridViewCell cell in this.dataGridView.SelectedCells) {
								if(cell.ColumnIndex < 3) {
									continue;
								}

								if(pasteFirstFloorIndex < 0 || pasteFirstFloorIndex > cell.RowIndex) {
									pasteFirstFloorIndex = cell.RowIndex;
								}

								if(pasteFirstShaftIndex < 0 || pasteFirstShaftIndex > cell.ColumnIndex) {
									pasteFirstShaftIndex = cell.ColumnIndex;
								}
							}

							//
							if(pasteFirstFloorIndex >= 0 && pasteFirstShaftIndex >= 0) {
								this.PasteCells(this.dataGridView.Rows[pasteFirstFloorIndex].Cells[pasteFirstShaftIndex], cellCopyDatas);
							}
						}
					}

					//
					e.Handled = true;
				}
			}
		}
	}
}
