using ValleLia.Forms.Controls;
using System;
using System.Windows.Forms;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
using ToolStripSeparator = System.Windows.Forms.ToolStripSeparator;

namespace ValleLia.Commands.Electric
{
	public partial class BoardManagementSecondaryTablePanel
	{
		private System.ComponentModel.IContainer components;

		#region コンポーネント デザイナーで生成されたコード

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BoardManagementSecondaryTablePanel));
			this.totalCapacityLabel = new ValleLia.Forms.Controls.Label();
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.downButton = new ValleLia.Forms.Controls.FlatButton();
			this.upButton = new ValleLia.Forms.Controls.FlatButton();
			this.tableContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.rowInsertToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.moveRowsToOtherBoardToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.selectBoapelreBexToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.autoCompleteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.combineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.separateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.panel2 = new System.Windows.Forms.Panel();
			this.sortButton = new ValleLia.Forms.Controls.FlatButton();
			this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
			this.flushUpdateButton = new ValleLia.Forms.Controls.FlatButton();
			this.deleteButton = new ValleLia.Forms.Controls.FlatButton();
			this.rowInsertButton = new ValleLia.Forms.Controls.SplitFlatButton();
			this.debugParentLabel = new ValleLia.Forms.Controls.Label();
			this.rowInsertContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.moveRowsToOtherBoardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.getCircuitNumberToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.autoCompleteMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.totalHelpIcon = new ValleLia.Forms.Controls.HelpIcon();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label1 = new ValleLia.Forms.Controls.Label();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.tableContextMenuStrip.SuspendLayout();
			this.panel2.SuspendLayout();
			this.rowInsertContextMenuStrip.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// totalCapacityLabel
			// 
			resources.ApplyResources(this.totalCapacityLabel, "totalCapacityLabel");
			this.totalCapacityLabel.Name = "totalCapacityLabel";
			this.totalCapacityLabel.PathEllipsis = true;
			this.totalCapacityLabel.UseMnemonic = false;
			// 
			// dataGridView
			// 
			this.dataGridView.AllowDrop = true;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
			this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView.DisplayDisabled = false;
			this.dataGridView.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.ColumnToRow;
			this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.dataGridView.RowsDownButton = this.downButton;
			this.dataGridView.RowsUpButton = this.upButton;
			this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.dataGridView.CellBeforeSelect += new ValleLia.Forms.Controls.DataGridViewBeforeSelectEventHandler(this.DataGridView_CellBeforeSelect);
			this.dataGridView.DragAutoFill += new ValleLia.Forms.Controls.DataGridViewDragAutoFillEventHandler(this.DataGridView_DragAutoFill);
			this.dataGridView.RowsMoveInserted += new ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.DataGridView_RowsMoveInserted);
			this.dataGridView.RowsMoveInsert += new ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.DataGridView_RowsMoveInsert);
			this.dataGridView.RowsMoveStart += new ValleLia.Forms.Controls.DataGridViewRowsMoveStartEventHandler(this.DataGridView_RowsMoveStart);
			this.dataGridView.RowsMove += new ValleLia.Forms.Controls.DataGridViewRowsMoveEventHandler(this.DataGridView_RowsMove);
			this.dataGridView.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.DataGridView_CellBeginEdit);
			this.dataGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellEndEdit);
			this.dataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.DataGridView_CellFormatting);
			this.dataGridView.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_CellMouseDoubleClick);
			this.dataGridView.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_CellMouseDown);
			this.dataGridView.CellToolTipTextNeeded += new System.Windows.Forms.DataGridViewCellToolTipTextNeededEventHandler(this.DataGridView_CellToolTipTextNeeded);
			this.dataGridView.ColumnDividerDoubleClick += new System.Windows.Forms.DataGridViewColumnDividerDoubleClickEventHandler(this.DataGridView_ColumnDividerDoubleClick);
			this.dataGridView.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.DataGridView_ColumnWidthChanged);
			this.dataGridView.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.DataGridView_EditingControlShowing);
			this.dataGridView.SelectionChanged += new System.EventHandler(this.DataGridView_SelectionChanged);
			this.dataGridView.UserAddedRow += new System.Windows.Forms.DataGridViewRowEventHandler(this.DataGridView_UserAddedRow);
			// 
			// downButton
			// 
			this.downButton.ButtonImageKey = "ArrowDown";
			this.downButton.FlatStyle = false;
			resources.ApplyResources(this.downButton, "downButton");
			this.downButton.Name = "downButton";
			this.downButton.ShowImage = true;
			this.downButton.ShowText = false;
			this.downButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			// 
			// upButton
			// 
			this.upButton.ButtonImageKey = "ArrowUp";
			this.upButton.FlatStyle = false;
			resources.ApplyResources(this.upButton, "upButton");
			this.upButton.Name = "upButton";
			this.upButton.ShowImage = true;
			this.upButton.ShowText = false;
			this.upButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			// 
			// tableContextMenuStrip
			// 
			this.tableContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.copyToolStripMenuItem,
			this.pasteToolStripMenuItem,
			this.toolStripMenuItem1,
			this.rowInsertToolStripMenuItem,
			this.deleteToolStripMenuItem,
			this.moveRowsToOtherBoardToolStripMenuItem2,
			this.selectBoapelreBexToolStripMenuItem,
			this.autoCompleteMenuItem,
			this.combineToolStripMenuItem,
			this.separateToolStripMenuItem});
			this.tableContextMenuStrip.Name = "contextMenuStrip";
			resources.ApplyResources(this.tableContextMenuStrip, "tableContextMenuStrip");
			// 
			// copyToolStripMenuItem
			// 
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
			this.copyToolStripMenuItem.Click += new System.EventHandler(this.CopyToolStripMenuItem_Click);
			// 
			// pasteToolStripMenuItem
			// 
			this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
			resources.ApplyResources(this.pasteToolStripMenuItem, "pasteToolStripMenuItem");
			this.pasteToolStripMenuItem.Click += new System.EventHandler(this.PasteToolStripMenuItem_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
			// 
			// rowInsertToolStripMenuItem
			// 
			this.rowInsertToolStripMenuItem.Name = "rowInsertToolStripMenuItem";
			resources.ApplyResources(this.rowInsertToolStripMenuItem, "rowInsertToolStripMenuItem");
			this.rowInsertToolStripMenuItem.Click += new System.EventHandler(this.RowInsertToolStripMenuItem_Click);
			// 
			// deleteToolStripMenuItem
			// 
			this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
			this.deleteToolStripMenuItem.Click += new System.EventHandler(this.DeleteToolStripMenuItem_Click);
			// 
			// moveRowsToOtherBoardToolStripMenuItem2
			// 
			this.moveRowsToOtherBoardToolStripMenuItem2.Name = "moveRowsToOtherBoardToolStripMenuItem2";
			resources.ApplyResources(this.moveRowsToOtherBoardToolStripMenuItem2, "moveRowsToOtherBoardToolStripMenuItem2");
			this.moveRowsToOtherBoardToolStripMenuItem2.Click += new System.EventHandler(this.MoveRowsToOtherBoardToolStripMenuItem_Click);
			// 
			// selectBoapelreBexToolStripMenuItem
			// 
			this.selectBoapelreBexToolStripMenuItem.Name = "selectBoapelreBexToolStripMenuItem";
			resources.ApplyResources(this.selectBoapelreBexToolStripMenuItem, "selectBoapelreBexToolStripMenuItem");
			this.selectBoapelreBexToolStripMenuItem.Click += new System.EventHandler(this.SelectBoapelreBexToolStripMenuItem_Click);
			// 
			// autoCompleteMenuItem
			// 
			this.autoCompleteMenuItem.Name = "autoCompleteMenuItem";
			resources.ApplyResources(this.autoCompleteMenuItem, "autoCompleteMenuItem");
			this.autoCompleteMenuItem.Click += new System.EventHandler(this.AutoCompleteMenuItem_Click);
			// 
			// combineToolStripMenuItem
			// 
			this.combineToolStripMenuItem.Name = "combineToolStripMenuItem";
			resources.ApplyResources(this.combineToolStripMenuItem, "combineToolStripMenuItem");
			this.combineToolStripMenuItem.Click += new System.EventHandler(this.CombineToolStripMenuItem_Click);
			// 
			// separateToolStripMenuItem
			// 
			this.separateToolStripMenuItem.Name = "separateToolStripMenuItem";
			resources.ApplyResources(this.separateToolStripMenuItem, "separateToolStripMenuItem");
			this.separateToolStripMenuItem.Click += new System.EventHandler(this.SeparateToolStripMenuItem_Click);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.sortButton);
			this.panel2.Controls.Add(this.helpIcon1);
			this.panel2.Controls.Add(this.flushUpdateButton);
			this.panel2.Controls.Add(this.downButton);
			this.panel2.Controls.Add(this.upButton);
			this.panel2.Controls.Add(this.deleteButton);
			this.panel2.Controls.Add(this.rowInsertButton);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// sortButton
			// 
			resources.ApplyResources(this.sortButton, "sortButton");
			this.sortButton.FlatStyle = false;
			this.sortButton.Name = "sortButton";
			this.sortButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.sortButton.ButtonClick += new System.EventHandler(this.SortButton_ButtonClick);
			// 
			// helpIcon1
			// 
			resources.ApplyResources(this.helpIcon1, "helpIcon1");
			this.helpIcon1.Name = "helpIcon1";
			this.helpIcon1.PageName = "ElectricBoardManagementDialog_2";
			// 
			// flushUpdateButton
			// 
			resources.ApplyResources(this.flushUpdateButton, "flushUpdateButton");
			this.flushUpdateButton.FlatStyle = false;
			this.flushUpdateButton.Name = "flushUpdateButton";
			this.flushUpdateButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flushUpdateButton.ButtonClick += new System.EventHandler(this.FlushUpdateButton_ButtonClick);
			// 
			// deleteButton
			// 
			resources.ApplyResources(this.deleteButton, "deleteButton");
			this.deleteButton.FlatStyle = false;
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.deleteButton.ButtonClick += new System.EventHandler(this.DeleteButton_ButtonClick);
			// 
			// rowInsertButton
			// 
			resources.ApplyResources(this.rowInsertButton, "rowInsertButton");
			this.rowInsertButton.FlatStyle = false;
			this.rowInsertButton.HelpTopic = null;
			this.rowInsertButton.Name = "rowInsertButton";
			this.rowInsertButton.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
			this.rowInsertButton.DropDownButtonClick += new System.EventHandler(this.RowInsertButton_DropDownButtonClick);
			this.rowInsertButton.ButtonClick += new System.EventHandler(this.RowInsertButton_ButtonClick);
			// 
			// debugParentLabel
			// 
			resources.ApplyResources(this.debugParentLabel, "debugParentLabel");
			this.debugParentLabel.Name = "debugParentLabel";
			this.debugParentLabel.PathEllipsis = true;
			this.debugParentLabel.UseMnemonic = false;
			// 
			// rowInsertContextMenuStrip
			// 
			this.rowInsertContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.moveRowsToOtherBoardToolStripMenuItem,
			this.getCircuitNumberToolStripMenuItem,
			this.autoCompleteMenuItem2});
			this.rowInsertContextMenuStrip.Name = "addRowContextMenuStrip";
			resources.ApplyResources(this.rowInsertContextMenuStrip, "rowInsertContextMenuStrip");
			// 
			// moveRowsToOtherBoardToolStripMenuItem
			// 
			this.moveRowsToOtherBoardToolStripMenuItem.Name = "moveRowsToOtherBoardToolStripMenuItem";
			resources.ApplyResources(this.moveRowsToOtherBoardToolStripMenuItem, "moveRowsToOtherBoardToolStripMenuItem");
			this.moveRowsToOtherBoardToolStripMenuItem.Click += new System.EventHandler(this.MoveRowsToOtherBoardToolStripMenuItem_Click);
			// 
			// getCircuitNumberToolStripMenuItem
			// 
			this.getCircuitNumberToolStripMenuItem.Name = "getCircuitNumberToolStripMenuItem";
			resources.ApplyResources(this.getCircuitNumberToolStripMenuItem, "getCircuitNumberToolStripMenuItem");
			this.getCircuitNumberToolStripMenuItem.Click += new System.EventHandler(this.GetCircuitNumberStripMenuItem_Click);
			// 
			// autoCompleteMenuItem2
			// 
			this.autoCompleteMenuItem2.Name = "autoCompleteMenuItem2";
			resources.ApplyResources(this.autoCompleteMenuItem2, "autoCompleteMenuItem2");
			this.autoCompleteMenuItem2.Click += new System.EventHandler(this.AutoCompleteMenuItem_Click);
			// 
			// totalHelpIcon
			// 
			resources.ApplyResources(this.totalHelpIcon, "totalHelpIcon");
			this.totalHelpIcon.Name = "totalHelpIcon";
			this.totalHelpIcon.PageName = "ElectricBoardManagementDialog_1";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.debugParentLabel);
			this.panel1.Controls.Add(this.totalCapacityLabel);
			this.panel1.Controls.Add(this.totalHelpIcon);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			this.label1.UseMnemonic = false;
			// 
			// BoardManagementSecondaryTablePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.dataGridView);
			this.Controls.Add(this.panel2);
			this.Name = "BoardManagementSecondaryTablePanel";
			this.Load += new System.EventHandler(this.BoardManagementTablePanel_Load);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.tableContextMenuStrip.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.rowInsertContextMenuStrip.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private ValleLia.Forms.Controls.Label totalCapacityLabel;
		private ValleLia.Forms.Controls.DataGridView dataGridView;
		private ValleLia.Forms.Controls.FlatButton downButton;
		private ValleLia.Forms.Controls.FlatButton upButton;
		private System.Windows.Forms.Panel panel2;
		private ValleLia.Forms.Controls.FlatButton deleteButton;
		private ValleLia.Forms.Controls.SplitFlatButton rowInsertButton;
		private ContextMenuStrip tableContextMenuStrip;
		private ToolStripMenuItem copyToolStripMenuItem;
		private ToolStripMenuItem pasteToolStripMenuItem;
		private ToolStripMenuItem deleteToolStripMenuItem;
		private ValleLia.Forms.Controls.Label debugParentLabel;
		private ToolStripSeparator toolStripMenuItem1;
		private ToolStripMenuItem rowInsertToolStripMenuItem;
		private ContextMenuStrip rowInsertContextMenuStrip;
		private ToolStripMenuItem getCircuitNumberToolStripMenuItem;
		private ToolStripMenuItem moveRowsToOtherBoardToolStripMenuItem;
		private ToolStripMenuItem moveRowsToOtherBoardToolStripMenuItem2;
		private ValleLia.Forms.Controls.HelpIcon totalHelpIcon;
		private ValleLia.Forms.Controls.FlatButton flushUpdateButton;
		private ValleLia.Forms.Controls.HelpIcon helpIcon1;
		private ToolStripMenuItem selectBoapelreBexToolStripMenuItem;
		private ValleLia.Forms.Controls.FlatButton sortButton;
		private System.Windows.Forms.Panel panel1;
		private ValleLia.Forms.Controls.Label label1;
		private ToolStripMenuItem combineToolStripMenuItem;
		private ToolStripMenuItem separateToolStripMenuItem;
		private ToolStripMenuItem autoCompleteMenuItem;
		private ToolStripMenuItem autoCompleteMenuItem2;
	}
}
