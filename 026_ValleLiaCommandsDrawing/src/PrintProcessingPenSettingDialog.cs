/*
 * Edits named print pen sets, each pairing a PrintPenWidth (one row per registered width, holding
 * a note and a value per scale column) with a PrintPenColor (one row per registered color),
 * matched by set name. The constructor builds the two grids and the set list. Changing the
 * selected set first writes pending grid text into the old current set through GetCellValue. It
 * then makes the new set current and fills the grid through SetCellValue. Add, copy, rename,
 * delete and load act on both collections by name. On OK, the grid is written back once more, the
 * shown set becomes CurrentSetName, and the multiply factor is stored in Parameters.
 */
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
	/// PrintProcessingPenSettingDialogクラスの概要の説明です。
	/// </summary>
	public class PrintProcessingPenSettingDialog
		: System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private ValleLia.Forms.Controls.ValueBox setValueBox;
		private ValleLia.Forms.Controls.SplitFlatButton addSetButton;
		private System.Windows.Forms.ContextMenuStrip penSetContextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem copySetToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem editSetToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem sortSetToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem deleteSetToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator separatorToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem loadSetToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem saveSetToolStripMenuItem;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private ValleLia.Forms.Controls.DataGridView widthDataGridView;
		private System.Windows.Forms.DataGridViewTextBoxColumn noteColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn scale10Column;
		private System.Windows.Forms.DataGridViewTextBoxColumn scale20Column;
		private System.Windows.Forms.DataGridViewTextBoxColumn scale30Column;
		private System.Windows.Forms.DataGridViewTextBoxColumn scale50Column;
		private System.Windows.Forms.DataGridViewTextBoxColumn scale100Column;
		private System.Windows.Forms.DataGridViewTextBoxColumn scale200Column;
		private System.Windows.Forms.DataGridViewTextBoxColumn scale300Column;
		private System.Windows.Forms.DataGridViewTextBoxColumn scale400Column;
		private System.Windows.Forms.DataGridViewTextBoxColumn scale500Column;
		private System.Windows.Forms.DataGridViewTextBoxColumn scale600Column;
		private System.Windows.Forms.DataGridViewTextBoxColumn scale601Column;
		private ValleLia.Forms.Controls.ValueBox magnificationValueBox;
		private System.Windows.Forms.Label magnificationLabel;
		private ValleLia.Forms.Controls.FlatButton widthResetButton;
		private ValleLia.Forms.Controls.FlatButton multiplyButton;
		private System.Windows.Forms.TabPage tabPage2;
		private ValleLia.Forms.Controls.DataGridView colorDataGridView;
		private ValleLia.Forms.Controls.FlatButton colorResetButton;
		private ValleLia.Forms.Controls.FlatButton colorEditButton;
		private ValleLia.Forms.Controls.FlatButton colorAllClearButton;
		private ValleLia.Forms.Controls.FlatButton colorAllSelectButton;
		private System.Windows.Forms.DataGridViewTextBoxColumn colorColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn printColumn;
		private System.Windows.Forms.ContextMenuStrip colorContextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem reverseToolStripMenuItem;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The collections passed in by the caller, edited in place. Set additions, renames,
		/// deletions, sorts and color edits take effect in them at once; only the final write-back
		/// of grid text and the CurrentSetName update wait for OK.
		/// </summary>
		private PrintPenWidths printPenWidths;
		private PrintPenColors printPenColors;

		/// <summary>
		/// The set shown in the grids, or null while setValueBox has no selected item. Width edits
		/// reach it only through GetCellValue, while color edits are written into
		/// currrentPrintPenColor directly.
		/// </summary>
		private PrintPenWidth currrentPrintPenWidth;
		private PrintPenColor currrentPrintPenColor;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PrintProcessingPenSettingDialog(PrintPenWidths printPenWidths, PrintPenColors printPenColors)
		{
			try
			{
                InitializeComponent();

                // The designer sets FormBorderStyle.None; switching to Sizable and pinning
                // MinimumSize to the designed size lets the dialog grow but never shrink below its
                // layout.
                this.FormBorderStyle = FormBorderStyle.Sizable;
                System.Drawing.Size sz = this.Size;
                this.MinimumSize = sz;

                // DPI対応
                DpiHelper.SetupDefaultFont(this);

				// These must be assigned before InitSetValueBox, which reads printPenWidths and
				// may add the standard set to it.
				this.printPenWidths = printPenWidths;
				this.printPenColors = printPenColors;

				//
				//	データグリッドビュー初期化
				//
				InitWidthDataGridView();
				InitColorDataGridView();

				//
				//	セットコンボボックス初期化
				//
				InitSetValueBox();

				//
				//	倍率コンボボックス
				//
				{
					string text;

					// Preset factors for the multiply button; the DropDown style also accepts
					// typed values.
					text = "0.5";
					this.magnificationValueBox.Items.Add(text);
					text = "0.8";
					this.magnificationValueBox.Items.Add(text);
					text = "1.25";
					this.magnificationValueBox.Items.Add(text);
					text = "1.5";
					this.magnificationValueBox.Items.Add(text);
					text = "2";
					this.magnificationValueBox.Items.Add(text);
				}
				//
				//	倍率入力値初期値取得
				//
				{
					string key;

					key = "PrintProcessingPenSettingDialog.Multiplying";
					// Restores the factor that OnFormClosed saved under the same key, or 1.5 when
					// nothing is stored.
					this.magnificationValueBox.ValueDouble = Parameters.GetDouble(key, 1.5);
				}
				// A resource text of exactly "(hide)" hides the label instead of showing it.
				if (this.magnificationLabel.Text == "(hide)")
					this.magnificationLabel.Visible = false;
				
			}
			finally
			{

			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintProcessingPenSettingDialog));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.widthDataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.noteColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.scale10Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.scale20Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.scale30Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.scale50Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.scale100Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.scale200Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.scale300Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.scale400Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.scale500Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.scale600Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.scale601Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.setValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.addSetButton = new ValleLia.Forms.Controls.SplitFlatButton();
            this.penSetContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copySetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sortSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.separatorToolStripMenuItem = new System.Windows.Forms.ToolStripSeparator();
            this.loadSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.widthResetButton = new ValleLia.Forms.Controls.FlatButton();
            this.multiplyButton = new ValleLia.Forms.Controls.FlatButton();
            this.magnificationValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.magnificationLabel = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.colorAllClearButton = new ValleLia.Forms.Controls.FlatButton();
            this.colorAllSelectButton = new ValleLia.Forms.Controls.FlatButton();
            this.colorResetButton = new ValleLia.Forms.Controls.FlatButton();
            this.colorEditButton = new ValleLia.Forms.Controls.FlatButton();
            this.colorDataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.colorColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.printColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colorContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.reverseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.widthDataGridView)).BeginInit();
            this.penSetContextMenuStrip.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.colorDataGridView)).BeginInit();
            this.colorContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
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
            // widthDataGridView
            // 
            this.widthDataGridView.AllowUserToAddRows = false;
            this.widthDataGridView.AllowUserToDeleteRows = false;
            this.widthDataGridView.AllowUserToResizeColumns = false;
            this.widthDataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.widthDataGridView, "widthDataGridView");
            this.widthDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.widthDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.noteColumn,
            this.scale10Column,
            this.scale20Column,
            this.scale30Column,
            this.scale50Column,
            this.scale100Column,
            this.scale200Column,
            this.scale300Column,
            this.scale400Column,
            this.scale500Column,
            this.scale600Column,
            this.scale601Column});
            this.widthDataGridView.GridColor = System.Drawing.SystemColors.ControlLight;
            this.widthDataGridView.Name = "widthDataGridView";
            this.widthDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.widthDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.widthDataGridView.ShowMarkOnRowHeader = false;
            this.widthDataGridView.CellParsing += new System.Windows.Forms.DataGridViewCellParsingEventHandler(this.WidthDataGridView_CellParsing);
            this.widthDataGridView.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.WidthDataGridView_CellValidating);
            this.widthDataGridView.SelectionChanged += new System.EventHandler(this.WidthDataGridView_SelectionChanged);
            this.widthDataGridView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.WidthDataGridView_MouseDown);
            // 
            // noteColumn
            // 
            this.noteColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            this.noteColumn.DefaultCellStyle = dataGridViewCellStyle1;
            this.noteColumn.FillWeight = 210F;
            resources.ApplyResources(this.noteColumn, "noteColumn");
            this.noteColumn.Name = "noteColumn";
            this.noteColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // scale10Column
            // 
            this.scale10Column.FillWeight = 75F;
            resources.ApplyResources(this.scale10Column, "scale10Column");
            this.scale10Column.Name = "scale10Column";
            this.scale10Column.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.scale10Column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // scale20Column
            // 
            this.scale20Column.FillWeight = 50F;
            resources.ApplyResources(this.scale20Column, "scale20Column");
            this.scale20Column.Name = "scale20Column";
            this.scale20Column.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.scale20Column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // scale30Column
            // 
            this.scale30Column.FillWeight = 50F;
            resources.ApplyResources(this.scale30Column, "scale30Column");
            this.scale30Column.Name = "scale30Column";
            this.scale30Column.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.scale30Column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // scale50Column
            // 
            this.scale50Column.FillWeight = 50F;
            resources.ApplyResources(this.scale50Column, "scale50Column");
            this.scale50Column.Name = "scale50Column";
            this.scale50Column.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.scale50Column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // scale100Column
            // 
            this.scale100Column.FillWeight = 55F;
            resources.ApplyResources(this.scale100Column, "scale100Column");
            this.scale100Column.Name = "scale100Column";
            this.scale100Column.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.scale100Column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // scale200Column
            // 
            this.scale200Column.FillWeight = 55F;
            resources.ApplyResources(this.scale200Column, "scale200Column");
            this.scale200Column.Name = "scale200Column";
            this.scale200Column.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.scale200Column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // scale300Column
            // 
            this.scale300Column.FillWeight = 55F;
            resources.ApplyResources(this.scale300Column, "scale300Column");
            this.scale300Column.Name = "scale300Column";
            this.scale300Column.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.scale300Column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // scale400Column
            // 
            this.scale400Column.FillWeight = 55F;
            resources.ApplyResources(this.scale400Column, "scale400Column");
            this.scale400Column.Name = "scale400Column";
            this.scale400Column.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.scale400Column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // scale500Column
            // 
            this.scale500Column.FillWeight = 55F;
            resources.ApplyResources(this.scale500Column, "scale500Column");
            this.scale500Column.Name = "scale500Column";
            this.scale500Column.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.scale500Column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // scale600Column
            // 
            this.scale600Column.FillWeight = 55F;
            resources.ApplyResources(this.scale600Column, "scale600Column");
            this.scale600Column.Name = "scale600Column";
            this.scale600Column.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.scale600Column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // scale601Column
            // 
            this.scale601Column.FillWeight = 80F;
            resources.ApplyResources(this.scale601Column, "scale601Column");
            this.scale601Column.Name = "scale601Column";
            this.scale601Column.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.scale601Column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // setValueBox
            // 
            resources.ApplyResources(this.setValueBox, "setValueBox");
            this.setValueBox.Name = "setValueBox";
            this.setValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.setValueBox.SelectedIndexChanged += new System.EventHandler(this.SetValueBox_SelectedIndexChanged);
            // 
            // addSetButton
            // 
            resources.ApplyResources(this.addSetButton, "addSetButton");
            this.addSetButton.FlatStyle = false;
            this.addSetButton.HelpTopic = null;
            this.addSetButton.Name = "addSetButton";
            this.addSetButton.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.MiddleCenter;
            this.addSetButton.DropDownButtonClick += new System.EventHandler(this.AddSetButton_DropDownButtonClick);
            this.addSetButton.ButtonClick += new System.EventHandler(this.AddSetButton_ButtonClick);
            // 
            // penSetContextMenuStrip
            // 
            this.penSetContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copySetToolStripMenuItem,
            this.editSetToolStripMenuItem,
            this.sortSetToolStripMenuItem,
            this.deleteSetToolStripMenuItem,
            this.separatorToolStripMenuItem,
            this.loadSetToolStripMenuItem,
            this.saveSetToolStripMenuItem});
            this.penSetContextMenuStrip.Name = "contextMenuStripSetting";
            resources.ApplyResources(this.penSetContextMenuStrip, "penSetContextMenuStrip");
            // 
            // copySetToolStripMenuItem
            // 
            this.copySetToolStripMenuItem.Name = "copySetToolStripMenuItem";
            resources.ApplyResources(this.copySetToolStripMenuItem, "copySetToolStripMenuItem");
            this.copySetToolStripMenuItem.Click += new System.EventHandler(this.CopySetToolStripMenuItem_Click);
            // 
            // editSetToolStripMenuItem
            // 
            this.editSetToolStripMenuItem.Name = "editSetToolStripMenuItem";
            resources.ApplyResources(this.editSetToolStripMenuItem, "editSetToolStripMenuItem");
            this.editSetToolStripMenuItem.Click += new System.EventHandler(this.EditSetToolStripMenuItem_Click);
            // 
            // sortSetToolStripMenuItem
            // 
            this.sortSetToolStripMenuItem.Name = "sortSetToolStripMenuItem";
            resources.ApplyResources(this.sortSetToolStripMenuItem, "sortSetToolStripMenuItem");
            this.sortSetToolStripMenuItem.Click += new System.EventHandler(this.SortSetToolStripMenuItem_Click);
            // 
            // deleteSetToolStripMenuItem
            // 
            this.deleteSetToolStripMenuItem.Name = "deleteSetToolStripMenuItem";
            resources.ApplyResources(this.deleteSetToolStripMenuItem, "deleteSetToolStripMenuItem");
            this.deleteSetToolStripMenuItem.Click += new System.EventHandler(this.DeleteSetToolStripMenuItem_Click);
            // 
            // separatorToolStripMenuItem
            // 
            this.separatorToolStripMenuItem.Name = "separatorToolStripMenuItem";
            resources.ApplyResources(this.separatorToolStripMenuItem, "separatorToolStripMenuItem");
            // 
            // loadSetToolStripMenuItem
            // 
            this.loadSetToolStripMenuItem.Name = "loadSetToolStripMenuItem";
            resources.ApplyResources(this.loadSetToolStripMenuItem, "loadSetToolStripMenuItem");
            this.loadSetToolStripMenuItem.Click += new System.EventHandler(this.LoadSetToolStripMenuItem_Click);
            // 
            // saveSetToolStripMenuItem
            // 
            this.saveSetToolStripMenuItem.Name = "saveSetToolStripMenuItem";
            resources.ApplyResources(this.saveSetToolStripMenuItem, "saveSetToolStripMenuItem");
            this.saveSetToolStripMenuItem.Click += new System.EventHandler(this.SaveSetToolStripMenuItem_Click);
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.widthResetButton);
            this.tabPage1.Controls.Add(this.multiplyButton);
            this.tabPage1.Controls.Add(this.widthDataGridView);
            this.tabPage1.Controls.Add(this.magnificationValueBox);
            this.tabPage1.Controls.Add(this.magnificationLabel);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // widthResetButton
            // 
            resources.ApplyResources(this.widthResetButton, "widthResetButton");
            this.widthResetButton.FlatStyle = false;
            this.widthResetButton.Name = "widthResetButton";
            this.widthResetButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
            this.widthResetButton.ButtonClick += new System.EventHandler(this.WidthResetButton_ButtonClick);
            // 
            // multiplyButton
            // 
            resources.ApplyResources(this.multiplyButton, "multiplyButton");
            this.multiplyButton.FlatStyle = false;
            this.multiplyButton.Name = "multiplyButton";
            this.multiplyButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
            this.multiplyButton.ButtonClick += new System.EventHandler(this.MultiplyButton_ButtonClick);
            // 
            // magnificationValueBox
            // 
            resources.ApplyResources(this.magnificationValueBox, "magnificationValueBox");
            this.magnificationValueBox.Name = "magnificationValueBox";
            this.magnificationValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            // 
            // magnificationLabel
            // 
            resources.ApplyResources(this.magnificationLabel, "magnificationLabel");
            this.magnificationLabel.Name = "magnificationLabel";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.colorAllClearButton);
            this.tabPage2.Controls.Add(this.colorAllSelectButton);
            this.tabPage2.Controls.Add(this.colorResetButton);
            this.tabPage2.Controls.Add(this.colorEditButton);
            this.tabPage2.Controls.Add(this.colorDataGridView);
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // colorAllClearButton
            // 
            resources.ApplyResources(this.colorAllClearButton, "colorAllClearButton");
            this.colorAllClearButton.FlatStyle = false;
            this.colorAllClearButton.Name = "colorAllClearButton";
            this.colorAllClearButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
            this.colorAllClearButton.ButtonClick += new System.EventHandler(this.ColorAllClearButton_ButtonClick);
            // 
            // colorAllSelectButton
            // 
            resources.ApplyResources(this.colorAllSelectButton, "colorAllSelectButton");
            this.colorAllSelectButton.FlatStyle = false;
            this.colorAllSelectButton.Name = "colorAllSelectButton";
            this.colorAllSelectButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
            this.colorAllSelectButton.ButtonClick += new System.EventHandler(this.ColorAllSelectButton_ButtonClick);
            // 
            // colorResetButton
            // 
            resources.ApplyResources(this.colorResetButton, "colorResetButton");
            this.colorResetButton.FlatStyle = false;
            this.colorResetButton.Name = "colorResetButton";
            this.colorResetButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
            this.colorResetButton.ButtonClick += new System.EventHandler(this.ColorResetButton_ButtonClick);
            // 
            // colorEditButton
            // 
            resources.ApplyResources(this.colorEditButton, "colorEditButton");
            this.colorEditButton.FlatStyle = false;
            this.colorEditButton.Name = "colorEditButton";
            this.colorEditButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
            this.colorEditButton.ButtonClick += new System.EventHandler(this.ColorEditButton_ButtonClick);
            // 
            // colorDataGridView
            // 
            this.colorDataGridView.AllowUserToAddRows = false;
            this.colorDataGridView.AllowUserToDeleteRows = false;
            this.colorDataGridView.AllowUserToResizeColumns = false;
            this.colorDataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.colorDataGridView, "colorDataGridView");
            this.colorDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.colorDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colorColumn,
            this.printColumn});
            this.colorDataGridView.ContextMenuStrip = this.colorContextMenuStrip;
            this.colorDataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.colorDataGridView.GridColor = System.Drawing.SystemColors.ControlLight;
            this.colorDataGridView.Name = "colorDataGridView";
            this.colorDataGridView.RowHeadersVisible = false;
            this.colorDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.colorDataGridView.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.ColorDataGridView_CellMouseDoubleClick);
            this.colorDataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.ColorDataGridView_CellPainting);
            this.colorDataGridView.SelectionChanged += new System.EventHandler(this.ColorDataGridView_SelectionChanged);
            // 
            // colorColumn
            // 
            resources.ApplyResources(this.colorColumn, "colorColumn");
            this.colorColumn.Name = "colorColumn";
            this.colorColumn.ReadOnly = true;
            this.colorColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colorColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // printColumn
            // 
            this.printColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.printColumn, "printColumn");
            this.printColumn.Name = "printColumn";
            this.printColumn.ReadOnly = true;
            this.printColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.printColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colorContextMenuStrip
            // 
            this.colorContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.reverseToolStripMenuItem});
            this.colorContextMenuStrip.Name = "colorContextMenuStrip";
            resources.ApplyResources(this.colorContextMenuStrip, "colorContextMenuStrip");
            // 
            // reverseToolStripMenuItem
            // 
            this.reverseToolStripMenuItem.Name = "reverseToolStripMenuItem";
            resources.ApplyResources(this.reverseToolStripMenuItem, "reverseToolStripMenuItem");
            this.reverseToolStripMenuItem.Click += new System.EventHandler(this.ReverseToolStripMenuItem_Click);
            // 
            // PrintProcessingPenSettingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.addSetButton);
            this.Controls.Add(this.setValueBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PrintProcessingPenSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.widthDataGridView)).EndInit();
            this.penSetContextMenuStrip.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.colorDataGridView)).EndInit();
            this.colorContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// OKボタンが押されたとき値を保存する
		/// </summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// Only OK commits. GetCellValue moves unflushed grid text into the current width set,
			// and the shown set name becomes the default for later output. On Cancel neither step
			// runs.
			if (this.DialogResult == DialogResult.OK)
			{
				//
				//	カレントセットの内容を更新
				//
				GetCellValue();
				//
				//	以後のデフォルト出力時のセットを設定
				//
				this.printPenWidths.CurrentSetName = this.setValueBox.Value;
				//
				//	倍率入力値保存
				//
				{
					string key;

					key = "PrintProcessingPenSettingDialog.Multiplying";
					Parameters.set_Double(key, this.magnificationValueBox.ValueDouble);
				}
			}
			base.OnFormClosed(e);
      }
		/// <summary>
		/// 幅データグリッドビュー初期化
		/// </summary>
		private void InitWidthDataGridView()
		{
			// One row per registered width. Widths is read with indexes 1..Count, so row r stands
			// for width r+1, and SetCellValue and GetCellValue use the same RowIndex+1 mapping
			// into PrintPenWidth.
			ValleLia.Tools.Widths widths = ValleLia.Application.Widths;
			//
			//	データグリッドクリア
			//
			this.widthDataGridView.Rows.Clear();
			//
			//	登録されている太さの数だけデータグリッドビューに認識子を追加
			//
			for (int i = 0; i < widths.Count; i++)
			{
				string name;
				int r;

				r = this.widthDataGridView.Rows.Add();
				name = widths[i + 1].Name;
				this.widthDataGridView.Rows[r].HeaderCell.Value = name;
			}
			//
			//	左上ヘッダ文字列初期化
			//
			{
				string text;

				text = "太さ";
				this.widthDataGridView.TopLeftHeaderCell.Value = text;
			}
		}
		/// <summary>
		/// 色データグリッドビュー初期化
		/// </summary>
		private void InitColorDataGridView()
		{
			// The rows stay empty because ColorDataGridView_CellPainting draws every cell from its
			// row index: row r shows color number r+1.
			ValleLia.Tools.Colors colors = ValleLia.Application.Colors;
			//
			//	データグリッドクリア
			//
			this.colorDataGridView.Rows.Clear();
			//
			//	登録されている色の数だけデータグリッドビューに認識子を追加
			//
			for (int i = 0; i < colors.Count; i++)
				this.colorDataGridView.Rows.Add();
		}
		/// <summary>
		/// セット名入力ボックス初期化
		/// </summary>
		private void InitSetValueBox()
		{
			PrintPenWidth penWidth;
			//
			//	セットコンボボックスをクリア
			//
			this.setValueBox.Items.Clear();
			//
			//	標準セットがなければ作成
			//
			if (!printPenWidths.ContainsSetName(PrintPenWidths.StandardSetName))
			{
				// Guarantees a standard set exists in the collection, built by
				// CreateDefaultPrintPenWidth, before it is listed as the first item below.
				penWidth = new PrintPenWidth();
				penWidth = CreateDefaultPrintPenWidth();
				printPenWidths.Add(penWidth);
			}
			//
			//	カレントペンセットが見つからなければ標準セットを指定
			//
			if (!printPenWidths.ContainsSetName(printPenWidths.CurrentSetName))
				printPenWidths.CurrentSetName = PrintPenWidths.StandardSetName;
			//
			//	標準セットをコンボボックスに登録
			//
			this.setValueBox.Items.Add(PrintPenWidths.StandardSetName);
			//
			//	登録されているセットの数だけコンボボックスにセット名を追加
			//
			for (int i = 0; i < printPenWidths.Count; i++)
			{
				// The standard set was already added as the first item, so it is skipped here to
				// avoid listing it twice; the other sets keep their collection order.
				string name;

				name = printPenWidths[i].SetName;
				if (name == PrintPenWidths.StandardSetName)
					continue;
				this.setValueBox.Items.Add(name);
			}
			//
			//	カレントペンセットを表示
			//
			this.setValueBox.Value = printPenWidths.CurrentSetName;
		}
		/// <summary>
		/// Returns a separately built width set on each call, because callers rename and store it.
		/// It first tries the standard set inside PrintPenWidths.dat in the local data folder; if
		/// loading fails or that set is absent, it builds one from the application widths with
		/// CreateStandardSet.
		/// </summary>
		private PrintPenWidth CreateDefaultPrintPenWidth()
		{
			PrintPenWidth penWidth = null;
			PrintPenWidths penWidths;
			{
				string file;
				file = "PrintPenWidths.dat";
				penWidths = new PrintPenWidths();
				if (penWidths.Load(Directories.DefaultLocalDataFiles + file))
				{
					penWidth = penWidths[PrintPenWidths.StandardSetName];
				}
			}
			if (penWidth == null)
			{
				penWidth = new PrintPenWidth();
				penWidth.CreateStandardSet(ValleLia.Application.Widths);
			}
			return penWidth;
		}
		/// <summary>
		/// Default colors have no file source; a new PrintPenColor is returned for the caller to
		/// name and store.
		/// </summary>
		private PrintPenColor CreateDefaultPrintPenColor()
		{
			PrintPenColor penColor;
			{
				penColor = new PrintPenColor();
			}
			return penColor;
		}
		/// <summary>
		/// Copies values from printPenWidth into the given cells. Row r reads mapping r+1, and the
		/// note column receives Note. Scale column c reads the mapping's index c-1, because the
		/// note column comes first, rounded to 2 decimals and stored as text. For example, a stored
		/// 0.356 appears as "0.36".
		/// </summary>
		private void SetCellValue(DataGridViewCell[] cells, PrintPenWidth printPenWidth)
		{
			DataGridViewCell cell;

			for (int i = 0; i < cells.Length; i++)
			{
				cell = cells[i];
				PrintPenScaleMapping p;
				p = printPenWidth[cell.RowIndex + 1];

				if (cell.ColumnIndex == this.noteColumn.Index)
				{
					cell.Value = p.Note;
				}
				else
				{
					double v = Calc.Round(p[cell.ColumnIndex - 1], 2);
					cell.Value = v.ToString();
				}
			}
		}
		/// <summary>
		/// Overwrites every cell of the width grid from the given set.
		/// </summary>
		private void SetCellValue(PrintPenWidth printPenWidth)
		{
			this.SetCellValue(this.widthDataGridView.GetAllCells(), printPenWidth);
		}
		/// <summary>
		/// Does nothing while no set is selected.
		/// </summary>
		private void SetCellValue()
		{
			PrintPenWidth penWidth;

			penWidth = this.currrentPrintPenWidth;
			if (penWidth != null) this.SetCellValue(penWidth);
		}
		/// <summary>
		/// The reverse of SetCellValue. Each non-null cell is read back into mapping i+1: notes are
		/// trimmed, and scale text goes through StringConvert.ToSingle into index j-1. A cell whose
		/// Value is null leaves the set's existing value unchanged.
		/// </summary>
		private void GetCellValue(PrintPenWidth printPenWidth)
		{
			for (int i = 0; i < this.widthDataGridView.RowCount; i++)
			{
				for (int j = 0; j < this.widthDataGridView.ColumnCount; j++)
				{
					if (this.widthDataGridView[j, i].Value != null)
					{
						string text;
						text = this.widthDataGridView[j, i].Value.ToString();
						if (j == this.noteColumn.Index)
						{
							if (text != null)
								text = text.Trim();
							else
								text = "";
							printPenWidth[i+1].Note = text; 
						}
						else
						{
							printPenWidth[i+1][j - 1] = StringConvert.ToSingle(text);
						}
					}
				}
			}
		}
		/// <summary>
		/// Must run before the current set is replaced, cloned, saved or committed; otherwise grid
		/// edits made since the last call are lost.
		/// </summary>
		private void GetCellValue()
		{
			PrintPenWidth penWidth;

			penWidth = this.currrentPrintPenWidth;
			if (penWidth != null) this.GetCellValue(penWidth);
		}

		private void SetValueBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			//	現在の値を更新
			this.GetCellValue();

			// A negative index, which sort, delete and load set on purpose, leaves no current set.
			// Later GetCellValue calls then do nothing, and the print column falls back to each
			// row's own color.
			if (this.setValueBox.SelectedIndex < 0)
			{
				this.currrentPrintPenWidth = null;
				this.currrentPrintPenColor = null;
			}
			else
			{
				// Both halves are looked up by the same name. A half that is missing is created
				// from defaults under that name and added, so every selected set ends up with both
				// a width and a color entry.
				this.currrentPrintPenWidth = this.printPenWidths[this.setValueBox.Value];
				this.currrentPrintPenColor = this.printPenColors[this.setValueBox.Value];
				if (this.currrentPrintPenWidth == null)
				{
					this.currrentPrintPenWidth = this.CreateDefaultPrintPenWidth();
					this.currrentPrintPenWidth.SetName = this.setValueBox.Value;
					this.printPenWidths.Add(this.currrentPrintPenWidth);
				}
				if (this.currrentPrintPenColor == null)
				{
					this.currrentPrintPenColor = this.CreateDefaultPrintPenColor();
					this.currrentPrintPenColor.SetName = this.setValueBox.Value;
					this.printPenColors.Add(this.currrentPrintPenColor);
				}
				// Refills the width grid from the new set. The color grid is repainted rather than
				// refilled, because its cells are drawn from currrentPrintPenColor.
				this.SetCellValue();
				//	選択を解除
				this.widthDataGridView.ClearSelection();
				this.colorDataGridView.ClearSelection();
				this.colorDataGridView.Invalidate();
			}
		}

		/// <summary>
		/// On OK, a default width set and an empty color set are created under the entered name and
		/// added to both collections. Selecting the new list item then triggers
		/// SelectedIndexChanged, which writes back the old set's grid text and shows the new set.
		/// </summary>
		private void AddSetButton_ButtonClick(object sender, EventArgs e)
		{
			string name = "";
			DialogResult results;
			StringCollection set = this.printPenWidths.GetAllSetNames();

			results = ValleLia.Forms.NameInputDialog.Show(this.addSetButton.ButtonText, this.setValueBox.Title, name, set.ToArray(), ref name);
			if (results == DialogResult.OK)
			{
				PrintPenWidth penWidth;
				PrintPenColor penColor;

				penWidth = CreateDefaultPrintPenWidth();
				penColor = CreateDefaultPrintPenColor();
				penWidth.SetName = name;
				penColor.SetName = name;
				printPenWidths.Add(penWidth);
				printPenColors.Add(penColor);
				this.setValueBox.SelectedIndex = this.setValueBox.Items.Add(name);
			}
		}

		/// <summary>
		/// Adjusts the menu before showing it under the button. The standard set cannot be renamed
		/// or deleted, and sorting needs at least two sets besides the standard one, which means
		/// three list items.
		/// </summary>
		private void AddSetButton_DropDownButtonClick(object sender, EventArgs e)
		{
			//	編集
			this.editSetToolStripMenuItem.Enabled
				= !(this.setValueBox.Value == PrintPenWidths.StandardSetName);
			//	削除
			this.deleteSetToolStripMenuItem.Enabled
				= !(this.setValueBox.Value == PrintPenWidths.StandardSetName);
			//	並べ替え
			this.sortSetToolStripMenuItem.Enabled
				= (this.setValueBox.Items.Count >= 3);

			penSetContextMenuStrip.Show(this.addSetButton, 0, this.addSetButton.Height);
		}

		private void CopySetToolStripMenuItem_Click(object sender, EventArgs e)
		{
			string name = null;

			{
				// Proposes "name(2)", then "name(3)" and so on until the name is unused. For
				// example, with "A(2)" already taken, the proposal becomes "A(3)".
				int c = 2;

				name = this.setValueBox.Value + "(" + 2 + ")";
				while (this.printPenWidths.ContainsSetName(name))
					name = this.setValueBox.Value + "(" + (++c) + ")";
			}
			StringCollection set = this.printPenWidths.GetAllSetNames();
			DialogResult results = ValleLia.Forms.NameInputDialog.Show(this.copySetToolStripMenuItem.Text, this.setValueBox.Title, name, set.ToArray(), ref name);
			if (results == DialogResult.OK)
			{
				// Writing back first makes the clone include grid edits that have not yet been
				// written into the current set.
				this.GetCellValue();

				PrintPenWidth penWidth;
				PrintPenColor penColor;

				penWidth = this.currrentPrintPenWidth.Clone();
				penColor = this.currrentPrintPenColor.Clone();
				penWidth.SetName = name;
				penColor.SetName = name;
				printPenWidths.Add(penWidth);
				printPenColors.Add(penColor);
				this.setValueBox.SelectedIndex = this.setValueBox.Items.Add(name);
			}
		}

		private void EditSetToolStripMenuItem_Click(object sender, EventArgs e)
		{
			string name = null;
			int index = this.setValueBox.SelectedIndex;

			if (0 <= index && index < this.setValueBox.Items.Count)
			{
				name = this.setValueBox.Value;
				StringCollection set = this.printPenWidths.GetAllSetNames();
				// The set being renamed is left out of the list of existing names given to the
				// dialog.
				set.Remove(name);
				DialogResult results = ValleLia.Forms.NameInputDialog.Show(this.editSetToolStripMenuItem.Text, this.setValueBox.Title, name, set.ToArray(), ref name);
				if (results == DialogResult.OK)
				{
					// Both collections are renamed using the old name still shown in the box. The
					// list item text is then replaced at the same index, so the selected position
					// does not move.
					printPenWidths.Rename(this.setValueBox.Value, name);
					printPenColors.Rename(this.setValueBox.Value, name);
					this.setValueBox.Items[index] = name;
					this.setValueBox.Invalidate();
				}
			}
		}

		private void SortSetToolStripMenuItem_Click(object sender, EventArgs e)
		{
			OptionSortSetNameDialog sortDialog;
			System.Collections.Specialized.StringCollection values = new System.Collections.Specialized.StringCollection();

			{
				// Starts at 1, leaving the first list item, the standard set as placed by
				// InitSetValueBox, out of the sort dialog. It is reinserted at the front
				// afterwards.
				for (int i = 1; i < this.setValueBox.Items.Count; i++)
					values.Add(this.setValueBox.get_ItemValue(i));
			}
			sortDialog = new OptionSortSetNameDialog();
			sortDialog.Text = this.sortSetToolStripMenuItem.Text;
			sortDialog.SetNames(values);
			if (ModalDialog.Show(sortDialog) == DialogResult.OK)
			{
				System.Collections.Specialized.StringCollection names;
				string name;

				{
					//
					//	現在の設定名を保存
					//
					name = this.setValueBox.Value;
				}
				//
				//	新しい順序を設定名コレクションに保存
				//
				names = sortDialog.GetNames();
				{
					//
					//	セット名コレクションに(標準のタグの)セット名を追加
					//
					names.Insert(0, PrintPenWidths.StandardSetName);

					// The selection is cleared before the list is rebuilt, and the name saved
					// above is restored at the end, so the same set stays selected at its new
					// position.
					this.setValueBox.SelectedIndex = -1;
					//
					//	印刷設定クラスのセットを指定された順序に並べ替え
					//	（標準のタグのセットは移動しない）
					//
					{
						// Only printPenWidths is reordered; this dialog finds color sets by name
						// only, so their order has no effect here.
						this.printPenWidths.Sort(names);
					}
					//
					//	コンボボックスを消去
					//
					this.setValueBox.Items.Clear();

					//
					//	並べ替えたセット名をコンボボックスに追加
					//
					this.setValueBox.Items.AddRange(names);
				}
				this.setValueBox.Value = name;
			}
		}

		private void DeleteSetToolStripMenuItem_Click(object sender, EventArgs e)
		{
			int index = this.setValueBox.SelectedIndex;
			if (0 <= index && index < this.setValueBox.Items.Count)
			{
				if (ValleLia.Application.MessageBox.ShowInformationYesNo("現在のセットを削除します。よろしいですか？", this.deleteSetToolStripMenuItem.Text) == DialogResult.Yes)
				{
					string name = this.setValueBox.Value;
					this.printPenWidths.Remove(name);
					this.printPenColors.Remove(name);
					// Setting -1 first forces a selection change even when the index number stays
					// the same. The same index then selects the next set, or the new last item
					// when the last one was removed. For example, deleting item 2 of 4 selects the
					// former item 3, and deleting item 3 of 3 selects item 2.
					this.setValueBox.Items.RemoveAt(index);
					this.setValueBox.SelectedIndex = -1;
					if (index < this.setValueBox.Items.Count)
					{
						this.setValueBox.SelectedIndex = index;
					}
					else if (this.setValueBox.Items.Count > 0)
					{
						int i = this.setValueBox.Items.Count - 1;
						this.setValueBox.SelectedIndex = i;
					}
				}
			}
		}

		private void LoadSetToolStripMenuItem_Click(object sender, EventArgs e)
		{
			OpenFileDialog o = new OpenFileDialog();
			{
				string key;
				key = "PrintProcessingPenSettingDialog.SaveFolder";
				// Load and save share one folder setting, updated after each accepted file dialog.
				o.InitialDirectory = Parameters.GetDirectory(key);
			}
			o.Filter = "Rebro ペン設定ファイル (*.RebroPenSetting)|*.RebroPenSetting";
			o.RestoreDirectory = true;
			o.DefaultExt = "RebroPenSetting";
			o.Title = "ペン設定の読み込み";
			if (ModalDialog.Show(o) == DialogResult.OK)
			{
				string key;
				key = "PrintProcessingPenSettingDialog.SaveFolder";
				Parameters.set_String(key, System.IO.Path.GetDirectoryName(o.FileName));

				// The whole file is read into a SettingsProvider first. Any exception while
				// opening or reading shows its message and abandons the load without changing any
				// set.
				ValleLia.Tools.SettingsProvider sp = new ValleLia.Tools.SettingsProvider();
				{
					System.IO.FileStream stream = null;

					try
					{
						stream = new System.IO.FileStream(o.FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
						sp.Read(stream);
					}
					catch (Exception er)
					{
						ValleLia.Application.MessageBox.ShowError(er.Message, o.Title);
						return;
					}
					finally
					{
						if (stream != null) stream.Close();
					}
				}
				PrintPenWidth penWidth;
				PrintPenColor penColor;

				penWidth = new PrintPenWidth();
				penColor = new PrintPenColor();
				// Width keys carry no prefix and color keys carry "Color.", matching the save
				// handler. A file without a set name is ignored, and the color set always takes
				// the width set's name.
				penWidth.Load(sp, "");
				penColor.Load(sp, "Color.");
				if (string.IsNullOrEmpty(penWidth.SetName))
					return;
				penColor.SetName = penWidth.SetName;
				if (this.printPenWidths.ContainsSetName(penWidth.SetName))
				{
					DialogResult result;
					// Cancel abandons the load. Yes adds the loaded sets under the existing name
					// and selects it by Value, adding no new list item; the -1 reset makes the
					// reselection reload even if that set was already shown. No falls through to
					// renaming.
					result = ValleLia.Application.MessageBox.ShowInformationYesNoCancel("同名のセットがあります。上書きしますか？\n｢いいえ｣を押すとセット名に番号が追加されます。", o.Title);
					if (result == DialogResult.Cancel)
					{
						return;
					}
					else if (result == DialogResult.Yes)
					{
						this.setValueBox.SelectedIndex = -1;
						this.printPenWidths.Add(penWidth);
						this.printPenColors.Add(penColor);
						this.setValueBox.Value = penWidth.SetName;
						return;
					}
					int c;
					string name;
					c = 2;
					// Numbers the name as copy does: "A" becomes "A(2)", or "A(3)" if "A(2)" is
					// taken.
					do
					{
						name = penWidth.SetName + "(" + c + ")";
						c = c + 1;
					} while (this.printPenWidths.ContainsSetName(name));
					penWidth.SetName = name;
					penColor.SetName = name;

				}
				this.printPenWidths.Add(penWidth);
				this.printPenColors.Add(penColor);
				string text;
				text = penWidth.SetName;
				this.setValueBox.SelectedIndex = this.setValueBox.Items.Add(text);
			}

		}

		private void SaveSetToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			{
				string key;
				key = "PrintProcessingPenSettingDialog.SaveFolder";
				saveFileDialog.InitialDirectory = Parameters.GetDirectory(key);
			}
			saveFileDialog.Filter = "Rebro ペン設定ファイル (*.RebroPenSetting)|*.RebroPenSetting";
			saveFileDialog.RestoreDirectory = true;
			saveFileDialog.DefaultExt = "RebroPenSetting";
			saveFileDialog.Title = "ペン設定の保存";
			{
				string baseFile, defaultExt;

				// Proposes a file name built from the dialog caption and the set name, made unique
				// within the starting folder.
				baseFile = this.Text + " (" + this.setValueBox.Value + ")";
				defaultExt = "RebroPenSetting";
				saveFileDialog.FileName = StringConvert.GetUniqueFileName(
					saveFileDialog.InitialDirectory, baseFile, defaultExt, true, false);
			}
			if (ModalDialog.Show(saveFileDialog) == DialogResult.OK)
			{
				string key;
				key = "PrintProcessingPenSettingDialog.SaveFolder";
				Parameters.set_String(key, System.IO.Path.GetDirectoryName(saveFileDialog.FileName));
				// Grid edits are written back first, so the file holds what is currently shown.
				this.GetCellValue();

				ValleLia.Tools.SettingsProvider sp = new ValleLia.Tools.SettingsProvider();
				{
					this.currrentPrintPenWidth.Save(sp, "");
					this.currrentPrintPenColor.Save(sp, "Color.");
				}
				System.IO.FileStream stream = null;
				{
					try
					{
						// FileMode.Create overwrites an existing file. A write error is reported,
						// but the folder setting has already been updated.
						stream = new System.IO.FileStream(saveFileDialog.FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
						sp.Write(stream);
					}
					catch (Exception er)
					{
						ValleLia.Application.MessageBox.ShowError(er.Message, saveFileDialog.Title);
					}
					finally
					{
						if (stream != null) stream.Close();
					}
				}
			}
		}
		/// <summary>
		/// 指定値を検証（0以下は入力を取り消し）
		/// </summary>
		private void WidthDataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			// Runs on leaving an edited cell. Notes are not checked. For a scale cell, a null
			// value or a number of 0 or less cancels the edit and restores the previous cell
			// value. Values that pass are clamped later in CellParsing.
			DataGridViewCell cell;
			cell = this.widthDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
			float value;

			if (cell.ColumnIndex == this.noteColumn.Index)
				return;

			if (e.FormattedValue == null)
			{
				this.widthDataGridView.CancelEdit();
				e.Cancel = true;
				return;
			}

			value = StringConvert.ToSingle(e.FormattedValue.ToString());
			if (value <= 0)
			{
				this.widthDataGridView.CancelEdit();
				e.Cancel = true;
			}
		}
		/// <summary>
		/// セルの入力を数値に変換（0.01～10の範囲に制限）
		/// </summary>
		private void WidthDataGridView_CellParsing(object sender, DataGridViewCellParsingEventArgs e)
		{
			if (e.Value != null)
			{
				float value;

				// Notes are only trimmed. Scale text is converted and clamped to 0.01–10, so 0.004
				// becomes 0.01 and 12.5 becomes 10. The result is stored back as text, like the
				// values SetCellValue writes.
				if (e.ColumnIndex == this.noteColumn.Index)
				{
					e.Value = e.Value.ToString().Trim();
					e.ParsingApplied = true;
					return;
				}
				value = StringConvert.ToSingle(e.Value.ToString());
				if (value < 0.01)
					value = (float)0.01;
				else if (value > 10)
					value = (float)10;

				float stp = value;
				e.Value = stp.ToString();
				e.ParsingApplied = true;
			}
		}

		private void WidthDataGridView_MouseDown(object sender, MouseEventArgs e)
		{
			// A click on a row header switches to row selection, and a click on a column header to
			// column selection, so a whole width row or scale column can be picked.
			// ColumnHeaderSelect is accepted because every column is NotSortable. Nothing here
			// switches back to CellSelect.
			DataGridView.HitTestInfo info = this.widthDataGridView.HitTest(e.X, e.Y);

			if ((info.ColumnIndex < 0) && (info.RowIndex >= 0))
			{
				if (this.widthDataGridView.SelectionMode != DataGridViewSelectionMode.RowHeaderSelect)
					this.widthDataGridView.SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;
			}
			else if ((info.RowIndex < 0) && (info.ColumnIndex >= 0))
			{
				if (this.widthDataGridView.SelectionMode != DataGridViewSelectionMode.ColumnHeaderSelect)
					this.widthDataGridView.SelectionMode = DataGridViewSelectionMode.ColumnHeaderSelect;
			}
		}

		private void WidthDataGridView_SelectionChanged(object sender, EventArgs e)
		{
			// Multiply and reset work on selected cells, so both buttons are enabled only while a
			// cell is selected.
			this.multiplyButton.Enabled = this.widthDataGridView.SelectedCells.Count > 0;
			this.widthResetButton.Enabled = this.widthDataGridView.SelectedCells.Count > 0;
		}

		private void MultiplyButton_ButtonClick(object sender, EventArgs e)
		{
			double doValue;
			DataGridViewCell[] cells;
			cells = this.widthDataGridView.GetSelectedCells();
			if (0 == cells.Length)
				return;

			// A factor of zero or less is ignored.
			double zoom = this.magnificationValueBox.ValueDouble;
			if (zoom <= 0)
				return;
			for (int i = 0; i < cells.Length; i++)
			{
				DataGridViewCell cell = cells[i];
				if (cell.Value == null)
					continue;

				if (cell.ColumnIndex == this.noteColumn.Index)
					continue;

				// Each selected scale cell is multiplied, rounded to 2 decimals and clamped to
				// 0.01–10. For example, 0.4 × 1.5 gives 0.6, and 8 × 1.5 gives 12, which is stored
				// as 10. These values are written to the cells directly, skipping CellParsing, and
				// reach the set on the next GetCellValue.
				doValue = StringConvert.ToDouble(cell.Value.ToString());
				doValue = Calc.Round(doValue * zoom, 2);

				if (doValue < 0.01)
					doValue = 0.01;
				else if (doValue > 10)
					doValue = 10;

				double val = doValue;
				cell.Value = val.ToString();

			}
		}

		private void WidthResetButton_ButtonClick(object sender, EventArgs e)
		{
			DataGridViewCell[] cells;
			cells = this.widthDataGridView.GetSelectedCells();
			// Restores the selected cells, or the whole grid when nothing is selected, from a
			// freshly built default set. The current set changes only when the grid is next
			// written back.
			if (cells.Length > 0)
			{
				this.SetCellValue(cells ,this.CreateDefaultPrintPenWidth());
			}
			else
			{
				this.SetCellValue(this.CreateDefaultPrintPenWidth());
			}
		}
		/// <summary>
		/// Owner-draws every body cell; header cells are left to default painting. Column 0 shows
		/// palette color RowIndex+1. Column 1 shows the current set's override, either as a palette
		/// number or as an RGB swatch, or shows the row's own color when no set is selected. Only
		/// the border is then painted normally, and Handled stops the rest of the default painting.
		/// </summary>
		private void ColorDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			if (e.RowIndex < 0)
				return;
			System.Drawing.Color drawColor, backcolor;
			drawColor = new System.Drawing.Color();
			backcolor = new System.Drawing.Color();

			if ((e.State & DataGridViewElementStates.Selected) != 0)
			{
				drawColor = e.CellStyle.SelectionForeColor;
				backcolor = e.CellStyle.SelectionBackColor;
			}
			else
			{
				drawColor = e.CellStyle.ForeColor;
				backcolor = e.CellStyle.BackColor;
			}
			if (e.ColumnIndex == 0)
			{
				int colorNo;
				System.Drawing.Rectangle bounds;
				bounds = e.CellBounds;
				colorNo = e.RowIndex + 1;
				ValleLia.Forms.ControlPaint.DrawColorItem(e.Graphics, ValleLia.Application.Colors, colorNo, (short)0, e.CellStyle.Font, bounds, drawColor, backcolor);
			}
			else if (e.ColumnIndex == 1)
			{
				if (this.currrentPrintPenColor != null)
				{
					int setColorNo;
					System.Drawing.Rectangle bounds;

					// GetColorNo receives the 1-based color number here, whereas the edit and
					// reset handlers index the set with the row's Index. A result above 0 is drawn
					// as a palette entry, anything else as RGB.
					setColorNo = this.currrentPrintPenColor.GetColorNo((short)(e.RowIndex + 1));
					if (setColorNo > 0)
					{
						bounds = e.CellBounds;
						ValleLia.Forms.ControlPaint.DrawColorItem(e.Graphics, ValleLia.Application.Colors, setColorNo, (short)0, e.CellStyle.Font, bounds, drawColor, backcolor);
					}
					else
					{
						System.Drawing.Color setColor;
						string rgb;
						setColor = this.currrentPrintPenColor.GetPenColor((short)(e.RowIndex + 1), ValleLia.Application.Colors);
						rgb = string.Format(" RGB( {0} , {1} , {2} )", setColor.R, setColor.G, setColor.B);
						bounds = e.CellBounds;
						ValleLia.Forms.ControlPaint.DrawRGBColorItem(e.Graphics, (uint)setColor.ToArgb(), rgb, e.CellStyle.Font, bounds, drawColor, backcolor);
					}
				}
				else
				{
					int colorNo;
					System.Drawing.Rectangle bounds;
					bounds = e.CellBounds;
					colorNo = e.RowIndex + 1;
					ValleLia.Forms.ControlPaint.DrawColorItem(e.Graphics, ValleLia.Application.Colors, colorNo, (short)0, e.CellStyle.Font, bounds, drawColor, backcolor);
				}
			}
			{
				System.Drawing.Rectangle bounds;
				bounds = e.CellBounds;
				e.Paint(bounds, DataGridViewPaintParts.Border);
				e.Handled = true;
			}
		}


		private void ColorDataGridView_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			// A double-click opens the same editor as the edit button, for the rows currently
			// selected.
			this.ColorEditButton_ButtonClick(sender, e);
		}

		private void ColorDataGridView_SelectionChanged(object sender, EventArgs e)
		{
			this.colorEditButton.Enabled = this.colorDataGridView.SelectedRows.Count > 0;
			this.colorResetButton.Enabled = this.colorDataGridView.SelectedRows.Count > 0;
		}

		private void ReverseToolStripMenuItem_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < this.colorDataGridView.Rows.Count; i++)
				this.colorDataGridView.Rows[i].Selected = !this.colorDataGridView.Rows[i].Selected ? true : false;
		}

		private void ColorEditButton_ButtonClick(object sender, EventArgs e)
		{
			if (this.currrentPrintPenColor != null)
			{
				if (this.colorDataGridView.SelectedRows.Count == 0)
					return;
				// Chooses the color dialog's starting value. If all selected rows store the same
				// value, that value is used, and a single row storing 0 is shown as its own color
				// number. If the values differ, 0 is passed. For example, rows storing 5 and 5
				// give 5, rows storing 5 and 7 give 0, and row index 2 alone storing 0 gives 3.
				UInt32 color = 0;
				for (int i = 0; i <this.colorDataGridView.SelectedRows.Count; i++)
				{
					if (color == 0)
					{
						color = this.currrentPrintPenColor[this.colorDataGridView.SelectedRows[i].Index];
						if (color == 0)
							color = (UInt32)(this.colorDataGridView.SelectedRows[i].Index + 1);
					}
					else if (color != this.currrentPrintPenColor[this.colorDataGridView.SelectedRows[i].Index])
					{
						color = 0;
						break;
					}
				}
				ValleLia.Forms.ColorDialog colorDialog;
				colorDialog = new ValleLia.Forms.ColorDialog();
				colorDialog.Text = this.printColumn.HeaderText;
				colorDialog.Color = color;
				if (ModalDialog.Show(colorDialog, this) == DialogResult.OK)
				{
					UInt32 val;

					// The chosen value is written to every selected row, then the grid is
					// repainted because it draws from the set.
					val = colorDialog.Color;

					for (int i = 0; i <this.colorDataGridView.SelectedRows.Count; i++)
						this.currrentPrintPenColor[this.colorDataGridView.SelectedRows[i].Index] = val;

					this.colorDataGridView.Invalidate();
				}
			}
		}

		private void ColorAllSelectButton_ButtonClick(object sender, EventArgs e)
		{
			this.colorDataGridView.SelectAll();
		}

		private void ColorAllClearButton_ButtonClick(object sender, EventArgs e)
		{
			this.colorDataGridView.ClearSelection();
		}

		private void ColorResetButton_ButtonClick(object sender, EventArgs e)
		{
			// Writes 0 to each selected row, which the edit handler treats as the row's own color
			// number.
			for (int i = 0; i < this.colorDataGridView.SelectedRows.Count; i++)
				this.currrentPrintPenColor[this.colorDataGridView.SelectedRows[i].Index] = 0;

			this.colorDataGridView.Invalidate();
		}
	}
}
