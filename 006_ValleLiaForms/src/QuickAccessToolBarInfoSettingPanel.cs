/*
 * Edits two quick access toolbar item lists, the main items on the first tab and the floating
 * items on the second, each in its own grid with add, edit, delete and up/down buttons.
 * ImportSettings loads both lists into grid rows, and ExportSettings writes the rows back in
 * display order along with the floating-bar check box. Column 0 of each row holds the
 * ToolBarInfo.Item object, which CellPainting draws itself, and column 1 holds the command's
 * display name. Both tabs share the same handlers: most resolve the grid and buttons from the
 * selected tab, while SelectionChanged resolves them from the sender's parent tab.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Forms
{
	/// <summary>
	/// QuickAccessToolBarSettingPanel の概要の説明です。
	/// </summary>
	public class QuickAccessToolBarInfoSettingPanel : UserControl, ILocalSettingsPanel
	{
		/// <summary>
		/// Controls ending in 1 sit on tabPage1 with dataGridView1 and those ending in 2 on
		/// tabPage2 with dataGridView2; the tab-dependent properties and
		/// GetEditButton/GetDeleteButton choose between each pair.
		/// </summary>
		private FlatButton downButton2;
		private FlatButton upButton2;
		private FlatButton downButton1;
		private FlatButton upButton1;
		private TabControl tabControl;
		private TabPage tabPage1;
		private TabPage tabPage2;
		private ValleLia.Forms.Controls.DataGridView dataGridView1;
		private SplitFlatButton addButton1;
		private DataGridViewTextBoxColumn columnButton1;
		private DataGridViewTextBoxColumn columnCommand1;
		private FlatButton editButton1;
		private FlatButton deleteButton1;
		private FlatButton buttonDefaultPos;
		private CheckBox checkBoxShowFloating;
		private ValleLia.Forms.Controls.DataGridView dataGridView2;
		private DataGridViewTextBoxColumn columnButton2;
		private DataGridViewTextBoxColumn columnCommand2;
		private SplitFlatButton addButton2;
		private FlatButton editButton2;
		private FlatButton deleteButton2;
		
		/// <summary> 必要なデザイナ変数です。</summary>
		private System.ComponentModel.Container components = null;

		public QuickAccessToolBarInfoSettingPanel()
		{
			// Stays true until every setup step has run, so if InitializeComponent or later setup
			// throws, the finally block disposes the partly built control before the exception
			// leaves the constructor.
			bool disposeOnError = true;
			try
			{
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();
				
				DpiHelper.SetupDefaultFont(this);

				//
				// Text プロパティの設定
				//
				this.Text = "クイックアクセスツールバー";

				string buttonText = "セパレータの追加";
				// Both split buttons get the same drop-down handler; it acts on the grid of the
				// selected tab, not on the button that raised it.
				addButton1.AddDropDownItem(buttonText, null, new EventHandler(this.AddSeparatorButton_ButtonClick));
				buttonText = "セパレータの追加";
				addButton2.AddDropDownItem(buttonText, null, new EventHandler(this.AddSeparatorButton_ButtonClick));


				disposeOnError = false;
			}
			finally
			{
				if (disposeOnError)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary> 使用されているリソースに後処理を実行します。</summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// The designer container is released only on explicit disposal, not on the finalizer
			// path.
			if (disposing)
			{
				DisposeComponents();
			}
			base.Dispose(disposing);
		}

		private void DisposeComponents()
		{
			if (components != null)
			{
				components.Dispose();
			}
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuickAccessToolBarInfoSettingPanel));
      this.dataGridView1 = new ValleLia.Forms.Controls.DataGridView();
      this.columnButton1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.columnCommand1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.downButton1 = new ValleLia.Forms.Controls.FlatButton();
      this.upButton1 = new ValleLia.Forms.Controls.FlatButton();
      this.addButton1 = new ValleLia.Forms.Controls.SplitFlatButton();
      this.editButton1 = new ValleLia.Forms.Controls.FlatButton();
      this.deleteButton1 = new ValleLia.Forms.Controls.FlatButton();
      this.tabControl = new System.Windows.Forms.TabControl();
      this.tabPage1 = new System.Windows.Forms.TabPage();
      this.tabPage2 = new System.Windows.Forms.TabPage();
      this.dataGridView2 = new ValleLia.Forms.Controls.DataGridView();
      this.columnButton2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.columnCommand2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.downButton2 = new ValleLia.Forms.Controls.FlatButton();
      this.upButton2 = new ValleLia.Forms.Controls.FlatButton();
      this.addButton2 = new ValleLia.Forms.Controls.SplitFlatButton();
      this.editButton2 = new ValleLia.Forms.Controls.FlatButton();
      this.deleteButton2 = new ValleLia.Forms.Controls.FlatButton();
      this.buttonDefaultPos = new ValleLia.Forms.Controls.FlatButton();
      this.checkBoxShowFloating = new System.Windows.Forms.CheckBox();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
      this.tabControl.SuspendLayout();
      this.tabPage1.SuspendLayout();
      this.tabPage2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView2)).BeginInit();
      this.SuspendLayout();
      // 
      // dataGridView1
      // 
      this.dataGridView1.AllowDrop = true;
      this.dataGridView1.AllowUserToAddRows = false;
      this.dataGridView1.AllowUserToDeleteRows = false;
      this.dataGridView1.AllowUserToResizeRows = false;
      resources.ApplyResources(this.dataGridView1, "dataGridView1");
      this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Window;
      this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnButton1,
            this.columnCommand1});
      this.dataGridView1.DisplayDisabled = false;
      this.dataGridView1.EnabledRowsMoveInsertByDragDrop = true;
      this.dataGridView1.MultiSelect = false;
      this.dataGridView1.Name = "dataGridView1";
      this.dataGridView1.RowHeadersVisible = false;
      this.dataGridView1.RowsDownButton = this.downButton1;
      this.dataGridView1.RowsUpButton = this.upButton1;
      this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.dataGridView1.ShowCellErrors = false;
      this.dataGridView1.ShowCellToolTips = false;
      this.dataGridView1.ShowRowErrors = false;
      this.dataGridView1.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellDoubleClick);
      this.dataGridView1.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.DataGridView_CellPainting);
      this.dataGridView1.ColumnDividerDoubleClick += new System.Windows.Forms.DataGridViewColumnDividerDoubleClickEventHandler(this.DataGridView_ColumnDividerDoubleClick);
      this.dataGridView1.SelectionChanged += new System.EventHandler(this.DataGridView_SelectionChanged);
      // 
      // columnButton1
      // 
      this.columnButton1.FillWeight = 50F;
      resources.ApplyResources(this.columnButton1, "columnButton1");
      this.columnButton1.Name = "columnButton1";
      this.columnButton1.ReadOnly = true;
      this.columnButton1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // columnCommand1
      // 
      this.columnCommand1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this.columnCommand1.FillWeight = 50F;
      resources.ApplyResources(this.columnCommand1, "columnCommand1");
      this.columnCommand1.Name = "columnCommand1";
      this.columnCommand1.ReadOnly = true;
      this.columnCommand1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // downButton1
      // 
      resources.ApplyResources(this.downButton1, "downButton1");
      this.downButton1.ButtonImageKey = "ArrowDown";
      this.downButton1.FlatStyle = false;
      this.downButton1.Name = "downButton1";
      this.downButton1.ShowImage = true;
      this.downButton1.ShowText = false;
      // 
      // upButton1
      // 
      resources.ApplyResources(this.upButton1, "upButton1");
      this.upButton1.ButtonImageKey = "ArrowUp";
      this.upButton1.FlatStyle = false;
      this.upButton1.Name = "upButton1";
      this.upButton1.ShowImage = true;
      this.upButton1.ShowText = false;
      // 
      // addButton1
      // 
      resources.ApplyResources(this.addButton1, "addButton1");
      this.addButton1.FlatStyle = false;
      this.addButton1.HelpTopic = null;
      this.addButton1.Name = "addButton1";
      this.addButton1.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.MiddleCenter;
      this.addButton1.ButtonClick += new System.EventHandler(this.AddButton_ButtonClick);
      // 
      // editButton1
      // 
      resources.ApplyResources(this.editButton1, "editButton1");
      this.editButton1.FlatStyle = false;
      this.editButton1.Name = "editButton1";
      this.editButton1.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
      this.editButton1.ButtonClick += new System.EventHandler(this.EditButton_ButtonClick);
      // 
      // deleteButton1
      // 
      resources.ApplyResources(this.deleteButton1, "deleteButton1");
      this.deleteButton1.FlatStyle = false;
      this.deleteButton1.Name = "deleteButton1";
      this.deleteButton1.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
      this.deleteButton1.ButtonClick += new System.EventHandler(this.DeleteButton_ButtonClick);
      // 
      // tabControl
      // 
      resources.ApplyResources(this.tabControl, "tabControl");
      this.tabControl.Controls.Add(this.tabPage1);
      this.tabControl.Controls.Add(this.tabPage2);
      this.tabControl.Name = "tabControl";
      this.tabControl.SelectedIndex = 0;
      // 
      // tabPage1
      // 
      this.tabPage1.Controls.Add(this.dataGridView1);
      this.tabPage1.Controls.Add(this.downButton1);
      this.tabPage1.Controls.Add(this.addButton1);
      this.tabPage1.Controls.Add(this.upButton1);
      this.tabPage1.Controls.Add(this.editButton1);
      this.tabPage1.Controls.Add(this.deleteButton1);
      resources.ApplyResources(this.tabPage1, "tabPage1");
      this.tabPage1.Name = "tabPage1";
      this.tabPage1.UseVisualStyleBackColor = true;
      // 
      // tabPage2
      // 
      this.tabPage2.Controls.Add(this.dataGridView2);
      this.tabPage2.Controls.Add(this.downButton2);
      this.tabPage2.Controls.Add(this.addButton2);
      this.tabPage2.Controls.Add(this.upButton2);
      this.tabPage2.Controls.Add(this.editButton2);
      this.tabPage2.Controls.Add(this.deleteButton2);
      this.tabPage2.Controls.Add(this.buttonDefaultPos);
      this.tabPage2.Controls.Add(this.checkBoxShowFloating);
      resources.ApplyResources(this.tabPage2, "tabPage2");
      this.tabPage2.Name = "tabPage2";
      this.tabPage2.UseVisualStyleBackColor = true;
      // 
      // dataGridView2
      // 
      this.dataGridView2.AllowDrop = true;
      this.dataGridView2.AllowUserToAddRows = false;
      this.dataGridView2.AllowUserToDeleteRows = false;
      this.dataGridView2.AllowUserToResizeRows = false;
      resources.ApplyResources(this.dataGridView2, "dataGridView2");
      this.dataGridView2.BackgroundColor = System.Drawing.SystemColors.Window;
      this.dataGridView2.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnButton2,
            this.columnCommand2});
      this.dataGridView2.DisplayDisabled = false;
      this.dataGridView2.EnabledRowsMoveInsertByDragDrop = true;
      this.dataGridView2.MultiSelect = false;
      this.dataGridView2.Name = "dataGridView2";
      this.dataGridView2.RowHeadersVisible = false;
      this.dataGridView2.RowsDownButton = this.downButton2;
      this.dataGridView2.RowsUpButton = this.upButton2;
      this.dataGridView2.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.dataGridView2.ShowCellErrors = false;
      this.dataGridView2.ShowCellToolTips = false;
      this.dataGridView2.ShowRowErrors = false;
      this.dataGridView2.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellDoubleClick);
      this.dataGridView2.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.DataGridView_CellPainting);
      this.dataGridView2.ColumnDividerDoubleClick += new System.Windows.Forms.DataGridViewColumnDividerDoubleClickEventHandler(this.DataGridView_ColumnDividerDoubleClick);
      this.dataGridView2.SelectionChanged += new System.EventHandler(this.DataGridView_SelectionChanged);
      // 
      // columnButton2
      // 
      this.columnButton2.FillWeight = 50F;
      resources.ApplyResources(this.columnButton2, "columnButton2");
      this.columnButton2.Name = "columnButton2";
      this.columnButton2.ReadOnly = true;
      this.columnButton2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // columnCommand2
      // 
      this.columnCommand2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this.columnCommand2.FillWeight = 50F;
      resources.ApplyResources(this.columnCommand2, "columnCommand2");
      this.columnCommand2.Name = "columnCommand2";
      this.columnCommand2.ReadOnly = true;
      this.columnCommand2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // downButton2
      // 
      resources.ApplyResources(this.downButton2, "downButton2");
      this.downButton2.ButtonImageKey = "ArrowDown";
      this.downButton2.FlatStyle = false;
      this.downButton2.Name = "downButton2";
      this.downButton2.ShowImage = true;
      this.downButton2.ShowText = false;
      // 
      // upButton2
      // 
      resources.ApplyResources(this.upButton2, "upButton2");
      this.upButton2.ButtonImageKey = "ArrowUp";
      this.upButton2.FlatStyle = false;
      this.upButton2.Name = "upButton2";
      this.upButton2.ShowImage = true;
      this.upButton2.ShowText = false;
      // 
      // addButton2
      // 
      resources.ApplyResources(this.addButton2, "addButton2");
      this.addButton2.FlatStyle = false;
      this.addButton2.HelpTopic = null;
      this.addButton2.Name = "addButton2";
      this.addButton2.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.MiddleCenter;
      this.addButton2.ButtonClick += new System.EventHandler(this.AddButton_ButtonClick);
      // 
      // editButton2
      // 
      resources.ApplyResources(this.editButton2, "editButton2");
      this.editButton2.FlatStyle = false;
      this.editButton2.Name = "editButton2";
      this.editButton2.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
      this.editButton2.ButtonClick += new System.EventHandler(this.EditButton_ButtonClick);
      // 
      // deleteButton2
      // 
      resources.ApplyResources(this.deleteButton2, "deleteButton2");
      this.deleteButton2.FlatStyle = false;
      this.deleteButton2.Name = "deleteButton2";
      this.deleteButton2.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
      this.deleteButton2.ButtonClick += new System.EventHandler(this.DeleteButton_ButtonClick);
      // 
      // buttonDefaultPos
      // 
      resources.ApplyResources(this.buttonDefaultPos, "buttonDefaultPos");
      this.buttonDefaultPos.FlatStyle = false;
      this.buttonDefaultPos.Name = "buttonDefaultPos";
      this.buttonDefaultPos.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleCenter;
      this.buttonDefaultPos.ButtonClick += new System.EventHandler(this.ButtonDefaultPos_ButtonClick);
      // 
      // checkBoxShowFloating
      // 
      resources.ApplyResources(this.checkBoxShowFloating, "checkBoxShowFloating");
      this.checkBoxShowFloating.Name = "checkBoxShowFloating";
      this.checkBoxShowFloating.UseVisualStyleBackColor = true;
      // 
      // QuickAccessToolBarInfoSettingPanel
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.tabControl);
      this.Name = "QuickAccessToolBarInfoSettingPanel";
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
      this.tabControl.ResumeLayout(false);
      this.tabPage1.ResumeLayout(false);
      this.tabPage2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView2)).EndInit();
      this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The value is held only by the check box, so it exists only while this control does.
		/// </summary>
		public bool ShowFloating
		{
			get { return checkBoxShowFloating.Checked; }
			set { checkBoxShowFloating.Checked = value; }
		}

		private TabPage CurrentTabPage
		{
			get { return tabControl.SelectedTab; }
		}

		/// <summary>
		/// Any tab other than tabPage2, including null when no tab is selected, maps to the first
		/// grid.
		/// </summary>
		private ValleLia.Forms.Controls.DataGridView DataGridView
		{
			get
			{
				if(CurrentTabPage == tabPage2)
				{
					return dataGridView2;
				}
				return dataGridView1;
			}
		}
		private SplitFlatButton AddButton
		{
			get
			{
				if(CurrentTabPage == tabPage2)
				{
					return addButton2;
				}
				return addButton1;
			}
		}
		private FlatButton EditButton
		{
			get
			{
				return GetEditButton(CurrentTabPage);
			}
		}
		private FlatButton DeleteButton
		{
			get
			{
				return GetDeleteButton(CurrentTabPage);
			}
		}

		#region ILocalSettings メンバ
		/// <summary>
		/// Replaces every row in both grids; rows hold clones, so edits in the panel do not touch
		/// data until ExportSettings runs.
		/// </summary>
		public virtual void ImportSettings(LocalSettingsData data)
		{
			SetToolBarInfo(data.QuickAccessToolBarInfo);
			ShowFloating = data.QuickAccessToolBarInfo.ShowFloating;
		}

		/// <summary>
		/// Clears and refills both lists in data from the rows in current display order, so
		/// reordering by drag or up/down is kept, then marks the toolbar info as exported.
		/// </summary>
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			GetToolBarInfo(data.QuickAccessToolBarInfo);
			data.QuickAccessToolBarInfo.ShowFloating = ShowFloating;
			status.ExportQuickAccessToolBarInfo = true;
		}

		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
		}

		/// <summary>
		/// Selects the tab whose text equals the first page argument; with no match, or no
		/// arguments, the selection stays as it was.
		/// </summary>
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
			switch(args.Action)
			{
				case LocalSettingsPanelMessageAction.PageArgs:
				{
					if(args.PageArgs != null && args.PageArgs.Length > 0)
					{
						foreach(TabPage tabPage in tabControl.TabPages)
						{
							if(tabPage.Text == args.PageArgs[0])
							{
								tabControl.SelectedTab = tabPage;
								break;
							}
						}
					}
					break;
				}
			}
		}

		#endregion

		/// <summary>
		/// Separator rows get an empty name, and IDs missing from CommandInfos get a placeholder
		/// name instead of throwing.
		/// </summary>
		private void SetToolBarInfo(ValleLia.Forms.Controls.DataGridView dataGridView, List<ToolBarInfo.Item> items)
		{
			dataGridView.Rows.Clear();
			foreach(ToolBarInfo.Item item in items)
			{
				string name = string.Empty;
				if(item.ID != "Separator")
				{
					if(Application.CommandInfos.Contains(item.ID))
					{
						name = Application.CommandInfos[item.ID].Name;
					}
					else
					{
						name = "不明なコマンド";
					}
				}
				// The first cell carries the item object itself, which CellPainting draws and
				// GetToolBarInfo reads back.
				object[] rowItem = new object[]
					{
						item.Clone(),
						name
					};
				dataGridView.Rows.Add(rowItem);
			}
		}
		private void SetToolBarInfo(ToolBarInfo info)
		{
			SetToolBarInfo(dataGridView1, info.Items);
			SetToolBarInfo(dataGridView2, info.FloatItems);
		}
		private void GetToolBarInfo(ValleLia.Forms.Controls.DataGridView dataGridView, List<ToolBarInfo.Item> items)
		{
			items.Clear();
			for(int index = 0; index < dataGridView.RowCount; ++index)
			{
				// Rows whose first cell does not hold an Item are skipped, and each kept item is
				// cloned so the list and the grid share no objects.
				ToolBarInfo.Item item = dataGridView[0, index].Value as ToolBarInfo.Item;
				if(item != null)
				{
					items.Add(item.Clone());
				}
			}
		}
		private void GetToolBarInfo(ToolBarInfo info)
		{
			GetToolBarInfo(dataGridView1, info.Items);
			GetToolBarInfo(dataGridView2, info.FloatItems);
		}
		/// <summary>
		/// With a row selected, the new row goes just below it, for example after row 2 it lands at
		/// index 3 and becomes selected; with no selection it is appended at the end. The item is
		/// stored as given, not cloned.
		/// </summary>
		private void AddItem(ToolBarInfo.Item item, string commandName)
		{
			if(DataGridView.SelectedRows.Count > 0)
			{
				DataGridViewRow row = DataGridView.SelectedRows[0];
				object[] rowItem = new object[]
					{
						item,
						commandName
					};
				DataGridView.Rows.Insert(row.Index + 1, rowItem);
				DataGridView.Rows[row.Index + 1].Selected = true;
			}
			else
			{
				object[] rowItem = new object[]
					{
						item,
						commandName
					};
				int index = DataGridView.Rows.Add(rowItem);
				DataGridView.Rows[index].Selected = true;
			}
		}
		private FlatButton GetEditButton(TabPage tabPage)
		{
			if(tabPage == tabPage2)
			{
				return editButton2;
			}
			return editButton1;
		}
		private FlatButton GetDeleteButton(TabPage tabPage)
		{
			if(tabPage == tabPage2)
			{
				return deleteButton2;
			}
			return deleteButton1;
		}
		/// <summary>
		/// Returns 0 for separators so the header or other rows set the width. The text measured is
		/// the item's own text, or the command name when that text is empty and ShowText is set, or
		/// empty when ShowText is off.
		/// </summary>
		private int MeasureCellContentsWidth(DataGridViewCell cell, ToolBarInfo.Item item)
		{
			int width = 0;
			if(item.ID != "Separator")
			{
				string text = "";
				if(item.ShowText)
				{
					if(string.IsNullOrEmpty(item.Text))
					{
						CommandInfo command = Application.CommandInfos[item.ID];
						if(command != null)
						{
							text = command.Name;
						}
					}
					else
					{
						text = item.Text;
					}
				}
				DataGridViewCellStyle styles = cell.Style;
				if(item.ShowImage)
				{
					Size size = ControlPaint.MeasureImageItem(item.ID, text, styles.Font);
					width = size.Width;
				}
				else
				{
					Size size = ControlPaint.MeasureTextItem(text, styles.Font);
					width = size.Width;
				}
				Rectangle padding = cell.ContentBounds;
				// The content bounds' left offset, scaled to device pixels, is counted on both
				// sides as padding.
				width += DpiHelper.ToDevice(padding.Left) * 2;
			}
			return width;
		}
		/// <summary>
		/// Measures a plain text cell, treating a null value as empty text.
		/// </summary>
		private int MeasureCellContentsWidth(DataGridViewCell cell)
		{
			Size size = ControlPaint.MeasureTextItem(cell.Value == null ? "" : cell.Value.ToString(), cell.Style.Font);
			int width = size.Width;
			Rectangle padding = cell.ContentBounds;
			return DpiHelper.ToDevice(padding.Left) * 2 + width;
		}

		/// <summary>
		/// When a non-separator row is selected, the dialog opens preset to that row's command ID;
		/// on OK a fresh item is filled from the dialog and inserted through AddItem.
		/// </summary>
		private void AddButton_ButtonClick(object sender, EventArgs e)
		{
			QuickAccessToolBarInfoSettingDialog dialog = new QuickAccessToolBarInfoSettingDialog();
			if(DataGridView.SelectedRows.Count > 0)
			{
				ToolBarInfo.Item selectedItem = DataGridView.SelectedRows[0].Cells[0].Value as ToolBarInfo.Item;
				if(selectedItem.ID != "Separator")
				{
					dialog.SetItem(selectedItem.ID);
				}
			}
			if(ModalDialog.Show(dialog) == DialogResult.OK)
			{
				ToolBarInfo.Item item = new ToolBarInfo.Item();
				dialog.GetItem(item);
				string name;
				if(Application.CommandInfos.Contains(item.ID))
				{
					name = Application.CommandInfos[item.ID].Name;
				}
				else
				{
					name = "不明なコマンド";
				}
				AddItem(item, name);
			}
		}
		private void AddSeparatorButton_ButtonClick(object sender, EventArgs e)
		{
			ToolBarInfo.Item item = new ToolBarInfo.Item();
			item.ID = "Separator";
			AddItem(item, "");
		}
		/// <summary>
		/// The dialog writes into the Item object already stored in the row, so only the name cell
		/// needs setting; InvalidateRow then forces column 0 to repaint with the new settings.
		/// </summary>
		private void EditButton_ButtonClick(object sender, EventArgs e)
		{
			if(DataGridView.SelectedRows.Count == 0)
			{
				return;
			}

			DataGridViewRow row = DataGridView.SelectedRows[0];
			ToolBarInfo.Item item = row.Cells[0].Value as ToolBarInfo.Item;
			QuickAccessToolBarInfoSettingDialog dialog = new QuickAccessToolBarInfoSettingDialog();
			dialog.SetItem(item);
			if(ModalDialog.Show(dialog) == DialogResult.OK)
			{
				dialog.GetItem(item);
				string name;
				if(Application.CommandInfos.Contains(item.ID))
				{
					name = Application.CommandInfos[item.ID].Name;
				}
				else
				{
					name = "不明なコマンド";
				}
				row.Cells[1].Value = name;

				DataGridView.InvalidateRow(row.Index);
			}
		}
		private void DeleteButton_ButtonClick(object sender, EventArgs e)
		{
			if(DataGridView.SelectedRows.Count > 0)
			{
				DataGridView.Rows.RemoveAt(DataGridView.SelectedRows[0].Index);
			}
		}

		/// <summary>
		/// Header clicks (row index -1) are ignored, and the Edit button's Enabled state gates the
		/// dialog, so double-clicking a separator does nothing.
		/// </summary>
		private void DataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if(e.RowIndex < 0)
			{
				return;
			}
			if(EditButton.Enabled)
			{
				EditButton_ButtonClick(sender, e);
			}
		}
		/// <summary>
		/// Background and border are painted for every cell; only column 0 data cells are drawn
		/// here and marked Handled, so other columns keep default content painting.
		/// </summary>
		private void DataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			Rectangle bounds = e.CellBounds;
			e.Paint(bounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border);
			
			if (0 <= e.ColumnIndex && 0 <= e.RowIndex && e.RowIndex < DataGridView.RowCount)
			{
				switch (e.ColumnIndex)
				{
					case 0:
					{
						ToolBarInfo.Item item = e.Value as ToolBarInfo.Item;
						if (item == null)
						{
							return;
						}

						bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
						Color foreColor;
						if (selected)
						{
							foreColor = e.CellStyle.SelectionForeColor;
						}
						else
						{
							foreColor = e.CellStyle.ForeColor;
						}
						Color backColor;
						if(selected)
						{
							backColor = e.CellStyle.SelectionBackColor;
						}
						else
						{
							backColor = e.CellStyle.BackColor;
						}
						ControlPaint.FillRectangle(e.Graphics, e.CellBounds, backColor);

						e.Paint(e.CellBounds, DataGridViewPaintParts.Border);
						Rectangle rect = e.CellBounds;
						Padding padding = e.CellStyle.Padding;
						// Adds a 3-pixel logical indent on the left, scaled to the device.
						int right = DpiHelper.ToDevice(3);
						rect.X += padding.Left + right;
						rect.Y += padding.Top;
						rect.Width -= padding.Left + padding.Right + right;
						rect.Height -= padding.Top + padding.Bottom;

						string text = item.Text;
						if (item.ShowText && string.IsNullOrEmpty(text))
						{
							CommandInfo command = Application.CommandInfos[item.ID];
							if (command != null)
							{
								text = command.Name;
							}
						}
						// Draws a horizontal line ToDevice(1) thick, inset by half the height at
						// each end and centred vertically. Example: a 100x20 rect gives X+10,
						// width 80, and with a 1-pixel line offset is (1+1)/2 = 1, so Y+9 and
						// height 1.
						if (item.ID == "Separator")
						{
							int split = DpiHelper.ToDevice(1);
							int size = rect.Height / 2;
							rect.X += size;
							rect.Width -= rect.Height;
							int offset = (split + 1) / 2;
							rect.Y += rect.Height / 2 - offset;
							rect.Height = split;
							ControlPaint.FillRectangle(e.Graphics, rect, foreColor);
						}
						else if (item.ShowImage)
						{
							string imageName = item.ID;
							ControlPaint.DrawImageItem(e.Graphics, imageName, text, e.CellStyle.Font, rect, foreColor);
						}
						else
						{
							ControlPaint.DrawTextItem(e.Graphics, text, e.CellStyle.Font, rect, foreColor);
						}
						e.Handled = true;
						break;
					}
				}
			}
		}
		/// <summary>
		/// Buttons are looked up from the sender's parent tab, so the right pair updates even when
		/// that grid is not on the selected tab. Delete is enabled for any selected row, Edit only
		/// for non-separators.
		/// </summary>
		private void DataGridView_SelectionChanged(object sender, EventArgs e)
		{
			ValleLia.Forms.Controls.DataGridView dataGridView = sender as ValleLia.Forms.Controls.DataGridView;
      if (dataGridView == null)
      {
        return;
      }
      TabPage tabPage = dataGridView.Parent as TabPage;
      if (tabPage == null)
      {
        return;
      }

      FlatButton editButton = GetEditButton(tabPage);
			FlatButton deleteButton = GetDeleteButton(tabPage);
			if (dataGridView.SelectedRows.Count > 0)
			{
				ToolBarInfo.Item item = dataGridView.SelectedRows[0].Cells[0].Value as ToolBarInfo.Item;
				editButton.Enabled = item.ID != "Separator";
				deleteButton.Enabled = true;
			}
			else
			{
				editButton.Enabled = false;
				deleteButton.Enabled = false;
			}
		}
		/// <summary>
		/// Fits the column to the widest of its header and every cell in the selected tab's grid,
		/// and sets Handled to replace the grid's default auto-size.
		/// </summary>
		private void DataGridView_ColumnDividerDoubleClick(object sender, DataGridViewColumnDividerDoubleClickEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				if (0 <= e.ColumnIndex && e.ColumnIndex < DataGridView.Columns.Count)
				{
					DataGridViewColumn column = DataGridView.Columns[e.ColumnIndex];
					int cellWidth = MeasureCellContentsWidth(column.HeaderCell);
					foreach (DataGridViewRow row in DataGridView.Rows)
					{
						DataGridViewCell cell = row.Cells[e.ColumnIndex];
						int width = 0;
						switch (e.ColumnIndex)
						{
							case 0:
								ToolBarInfo.Item item = cell.Value as ToolBarInfo.Item;
								if (item != null)
								{
									width = MeasureCellContentsWidth(cell, item);
								}
								break;

							default:
								width = MeasureCellContentsWidth(cell);
								break;
						}
						cellWidth = System.Math.Max(cellWidth, width);
					}
					column.Width = cellWidth;

					e.Handled = true;
				}
			}
		}
		/// <summary>
		/// Sends the reset command to the main form to move the floating bar back to its default
		/// position; the grid contents stay unchanged.
		/// </summary>
		private void ButtonDefaultPos_ButtonClick(object sender, EventArgs e)
		{
			const string cmd = "Panel.ResetQuickAccessFloatingBar";
			Application.MainForm.OnCommand(cmd);
		}
	}
}
