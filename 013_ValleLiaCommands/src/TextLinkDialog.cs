/*
 * Shows an entity's properties in a grid grouped by category and lets the user pick one property
 * and, where the property has a value list, a format from a combo column. Load resets the grid and
 * builds it through DataGridViewInit, which fills listIDs in step with the grid rows, then
 * restores saved format choices for two date properties. The selection handlers keep category
 * header rows unselected and enable OK only on property rows. OK or a double-click copies the
 * choice into the public select fields and sets dialogResultIsOK. Closing the form by any route
 * saves the current date-format indexes to Application.Parameters.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Databases;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;
using Message = System.Windows.Forms.Message;
//「データリンク設定」ダイアログ
namespace ValleLia.Commands
{
	public class TextLinkDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonOK;
		private ValleLia.Forms.Controls.DataGridView dataGridViewLink;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Label labelEntity;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Must be set by the caller before the form loads, since Load reads EntityName and every
		/// grid value comes from it.
		/// </summary>
		public DbEntity dbEntity = null;
		/// <summary>
		/// Parallel to the grid rows: index n holds the property ID shown on row n, or null for a
		/// category header row. It is recreated in Load.
		/// </summary>
		public StringCollection listIDs = null;
		public String selectText;
		public String selectParameter;
		public String selectParameterType;
		/// <summary>
		/// Input for preselection: the row whose property ID equals propertyID is selected, and
		/// parameterType names the format item to show for it.
		/// </summary>
		public String propertyID;
		public String parameterType;
		/// <summary>
		/// Set to true only in dialogOverByButtonOK, so Cancel or closing the window leaves it
		/// false.
		/// </summary>
		public bool dialogResultIsOK = false;
		/// <summary>
		/// When true, the format column is built but hidden.
		/// </summary>
		public bool IsDataLink = false;

		/// <summary>
		/// When true, properties whose CategoryID is "Module" are left out of the grid.
		/// </summary>
		public bool IsModule = false;//モジュール

		public TextLinkDialog()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);

			this.dataGridViewLink.RowTemplate.Height = 21;
			this.dataGridViewLink.RowTemplate.Resizable = DataGridViewTriState.False;
		}

		/// <summary>
		/// 使用されているリソースをすべてクリーンアップします。
		/// </summary>
		void DisposeComponents()
		{
			if (components != null)
			{
				components.Dispose();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				DisposeComponents();
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextLinkDialog));
			this.buttonOK = new System.Windows.Forms.Button();
			this.dataGridViewLink = new ValleLia.Forms.Controls.DataGridView();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.labelEntity = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewLink)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// dataGridViewLink
			// 
			this.dataGridViewLink.AllowUserToAddRows = false;
			this.dataGridViewLink.AllowUserToDeleteRows = false;
			resources.ApplyResources(this.dataGridViewLink, "dataGridViewLink");
			this.dataGridViewLink.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
			this.dataGridViewLink.GridColor = System.Drawing.SystemColors.Control;
			this.dataGridViewLink.MultiSelect = false;
			this.dataGridViewLink.Name = "dataGridViewLink";
			this.dataGridViewLink.NotClearLastSelectByEnter = true;
			this.dataGridViewLink.RowHeadersVisible = false;
			this.dataGridViewLink.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.dataGridViewLink.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridViewLink.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewLink_CellClick);
			this.dataGridViewLink.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewLink_CellDoubleClick);
			this.dataGridViewLink.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridViewLink_EditingControlShowing);
			this.dataGridViewLink.SelectionChanged += new System.EventHandler(this.dataGridViewLink_SelectionChanged);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// labelEntity
			// 
			this.labelEntity.AutoEllipsis = true;
			resources.ApplyResources(this.labelEntity, "labelEntity");
			this.labelEntity.Name = "labelEntity";
			// 
			// TextLinkDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.labelEntity);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.dataGridViewLink);
			this.Controls.Add(this.buttonOK);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TextLinkDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.TextLinkDialog_FormClosed);
			this.Load += new System.EventHandler(this.TextLinkDialog_Load);
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewLink)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// Return moves focus to an enabled but unfocused OK button and is consumed. A second
		/// Return, with OK already focused, is not consumed and reaches the button. Every other key
		/// returns false and continues through normal processing.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData == Keys.Return)
			{
				if (this.buttonOK.Enabled == true && this.buttonOK.Focused == false)
				{
					this.buttonOK.Focus();
					return true;
				}
			}
			return false;
		}
		#endregion

		/// <summary>
		/// Places the form a tenth of the working-area width to the right of the mouse, centred
		/// vertically on it. If that overflows the right edge while the pointer is in the right
		/// half, the form flips to the left side. Example: a 1920-wide area at x=0 gives a=192;
		/// with mouse X 1800 and width 400, X=1992 overflows, so X becomes 1800-192-400=1208.
		/// </summary>
		public new void UpdateBounds()
		{
			StartPosition = System.Windows.Forms.FormStartPosition.Manual;

			Point ptMouse = System.Windows.Forms.Control.MousePosition;
			Rectangle boundsUpdated = new Rectangle(0, 0, Width, Height);
			Rectangle rectScreen = Screen.GetWorkingArea(ptMouse);
			int a = rectScreen.Width / 10;

			boundsUpdated.X = ptMouse.X + a;
			int h = boundsUpdated.Height / 2;
			boundsUpdated.Y = ptMouse.Y - h;

			if (boundsUpdated.Right > rectScreen.Right)
			{
				int xHalf = rectScreen.Width / 2;
				int xCenter = rectScreen.X + xHalf;
				if (ptMouse.X > xCenter)
				{
					int x = ptMouse.X - a;
					boundsUpdated.X = x - boundsUpdated.Width;
				}
			}

			Rectangle bounds = ValleLia.Forms.ControlPaint.BoundsInWorkingArea(boundsUpdated);
			Bounds = bounds;
		}
		//データ制御
		void DataGridViewInit()
		{
			// Column 0 holds the property name, column 1 the value text, and column 2 the format.
			DataGridViewColumn column0 = new DataGridViewColumn();
			column0.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			column0.HeaderText = "プロパティ";
			column0.Name = "column0";
			column0.SortMode = DataGridViewColumnSortMode.NotSortable;
			column0.Resizable = DataGridViewTriState.True;
			column0.MinimumWidth = 50;
			dataGridViewLink.Columns.Add(column0);

			DataGridViewColumn column1 = new DataGridViewColumn();
			column1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			column1.HeaderText = "値";
			column1.Name = "column1";
			column1.SortMode = DataGridViewColumnSortMode.NotSortable;
			column1.Resizable = DataGridViewTriState.True;
			column1.MinimumWidth = 50;
			dataGridViewLink.Columns.Add(column1);


			DataGridViewColumn column2 = new DataGridViewColumn();
			column2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			column2.HeaderText = "書式";
			column2.Name = "column2";
			column2.SortMode = DataGridViewColumnSortMode.NotSortable;
			column2.Resizable = DataGridViewTriState.True;
			column2.MinimumWidth = 50;
			if (IsDataLink)
			{
				column2.Visible = false;
			}
			dataGridViewLink.Columns.Add(column2);

			// Used only for the category name on header rows.
			Font fontBold = new Font(dataGridViewLink.Font, FontStyle.Bold);
			PropertyInfo info;
			DataGridViewRow rowMain;
			DataGridViewTextBoxCell cell;
			ValueList vl;
			DataGridViewTextBoxCell cellText;
			DataGridViewComboBoxCell cellCombo;

			// Holds the previous property's Category, so a header row is added each time the
			// category changes between consecutive properties.
			String string_before = null;
			int row;

			StringCollection infoIDs = dbEntity.GetPropertyIDs();
			PropertyInfo[] infos = Application.PropertyInfos.GetInfos(infoIDs, true);
			for (int index = 0; index < infos.Length; index++)
			{
				info = infos[index];

				if (this.IsModule)
				{
					String moduleID = "Module";
					if (info.CategoryID == moduleID)
					{
						continue;
					}
				}

				//同一カテゴリの処理
				if (string_before != info.Category)
				{
					string_before = info.Category;

					// The null entry keeps listIDs aligned with the header row added below, so a
					// grid row index can be used directly as a listIDs index.
					listIDs.Add(null);

					DataGridViewRow rowSub = new DataGridViewRow();
					rowSub.DefaultCellStyle.BackColor = Color.LightSteelBlue;

					DataGridViewTextBoxCell subcell0 = new DataGridViewTextBoxCell();
					subcell0.Value = info.Category;
					subcell0.Style.Font = fontBold;
					rowSub.Cells.Add(subcell0);
					subcell0.ReadOnly = true;

					DataGridViewTextBoxCell subcell1 = new DataGridViewTextBoxCell();
					rowSub.Cells.Add(subcell1);
					subcell1.ReadOnly = true;

					DataGridViewTextBoxCell subcell2 = new DataGridViewTextBoxCell();
					rowSub.Cells.Add(subcell2);
					subcell2.ReadOnly = true;

					rowSub.Resizable = DataGridViewTriState.False;
					row = dataGridViewLink.Rows.Add(rowSub);
					DataGridViewRow rowAdded = dataGridViewLink.Rows[row];
				}

				listIDs.Add(info.ID);

				rowMain = new DataGridViewRow();

				cell = new DataGridViewTextBoxCell();
				cell.Value = info.Name;
				rowMain.Cells.Add(cell);
				cell.ReadOnly = true;

				cellText = new DataGridViewTextBoxCell();
				rowMain.Cells.Add(cellText);
				cellText.ReadOnly = true;

				{
					// GetValueList returns a filtered copy, or null when the format has no value
					// list. In that case column 2 gets an empty read-only text cell instead of a
					// combo.
					vl = GetValueList(info.FormatID);
					if (vl == null)
					{
						cellText.Value = dbEntity.GetPropertyText(info);

						DataGridViewTextBoxCell cellFormat = new DataGridViewTextBoxCell();
						rowMain.Cells.Add(cellFormat);
						cellFormat.ReadOnly = true;

					}
					else
					{
						// Default value text uses the first item of the filtered list. Combo item
						// i corresponds to vl[i] because both come from the same filtered list in
						// the same order.
						cellText.Value = dbEntity.GetPropertyText(info, vl[0].Name);

						cellCombo = new DataGridViewComboBoxCell();

						for (int i = 0; i < vl.Count; i++)
						{
							cellCombo.Items.Add(this.GetComboBoxItemValue(info, vl[i]));
						}
						// Only the preselected property with a non-empty parameterType starts on
						// that format. Every other row starts on item 0.
						if (this.propertyID == info.ID && parameterType != null && parameterType != "")
						{
							cellText.Value = dbEntity.GetPropertyText(info, parameterType);

							cellCombo.Value = GetComboBoxItemValue(info, parameterType);
						}
						else
						{
							cellCombo.Value = cellCombo.Items[0];
						}

						cellCombo.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
						cellCombo.AutoComplete = true;
						cellCombo.DropDownWidth = 240;
						rowMain.Cells.Add(cellCombo);
					}
				}

				rowMain.Resizable = DataGridViewTriState.False;
				row = dataGridViewLink.Rows.Add(rowMain);
				DataGridViewRow rowAdded2 = dataGridViewLink.Rows[row];

				// For the preselected row, the format cell is selected when column 2 is visible.
				// Otherwise the whole row is selected and scrolled into view.
				if (this.propertyID == info.ID)
				{
					if (dataGridViewLink[2, row].Visible == true)
					{
						dataGridViewLink[2, row].Selected = true;
					}
					else
					{
						dataGridViewLink.Rows[row].Selected = true;
						dataGridViewLink.FirstDisplayedScrollingRowIndex = row;
					}
				}
			}
		}
		/// <summary>
		/// Looks up parameterType by item name in the unfiltered value list, so names removed by
		/// GetValueList are still found here. With no match, it returns the plain property text
		/// instead of a title.
		/// </summary>
		String GetComboBoxItemValue(PropertyInfo info, String parameterType)
		{
			ValueListItem item;
			String formatID = info.FormatID;
			ValueList vl = Application.ValueLists[formatID];
			item = null;
			foreach (ValueListItem vi in vl)
			{
				if (vi.Name == parameterType)
				{
					item = vi;
					break;
				}
			}
			if (item == null)
			{
				return dbEntity.GetPropertyText(info);
			}
			return GetComboBoxItemValue(info, item);
		}
		/// <summary>
		/// Maps an item to its display title by matching names in the value list
		/// "&lt;FormatID&gt;Title". It returns "" if that list is missing or has no item with the
		/// same name.
		/// </summary>
		String GetComboBoxItemValue(PropertyInfo info, ValueListItem item)
		{
			ValueListItem item2;
			const String ch_ = "Title";
			String formatID = info.FormatID;
			ValueList vlt = Application.ValueLists[formatID + ch_];
			item2 = null;
			if (vlt != null)
			{
				foreach (ValueListItem vi in vlt)
				{
					if (item.Name == vi.Name)
					{
						item2 = vi;
						break;
					}
				}
			}
			String st = "";
			if (item2 != null)
			{
				st = item2.Value;
			}
			return st;
		}

		/// <summary>
		/// Restores each saved date-format index, defaulting to 0. This is skipped for the property
		/// that was preselected, so the caller's parameterType takes precedence.
		/// </summary>
		void AcquireParameters()
		{
			int iCurrentDate;
			int iLastWriteDate;

			//現在処理依存データ
			if (this.propertyID != "DocumentSystemInfo.CurrentDateTime")
			{
				String key = "CmdPanel.TextLinkDialog.DocumentSystemInfo.CurrentDateTime";
				iCurrentDate = Application.Parameters.GetInt32(key, 0);
				SelectFormatColumnComboboxItem("DocumentSystemInfo.CurrentDateTime", iCurrentDate);
			}

			//LastFileWriteDateTime
			if (this.propertyID != "DocumentSystemInfo.LastFileWriteDateTime")
			{
				String key = "CmdPanel.TextLinkDialog.DocumentSystemInfo.LastFileWriteDateTime";
				iLastWriteDate = Application.Parameters.GetInt32(key, 0);

				SelectFormatColumnComboboxItem("DocumentSystemInfo.LastFileWriteDateTime", iLastWriteDate);
			}
		}
		/// <summary>
		/// Saves the combo index of each date property; -1, meaning the row or combo was not found,
		/// leaves the stored value untouched.
		/// </summary>
		void UpdateParameters()
		{
			//現在処理依存データ
			int iCurrentDate = GetSelectedFormatColumnComboboxItem("DocumentSystemInfo.CurrentDateTime");
			if (iCurrentDate >= 0)
			{
				String key = "CmdPanel.TextLinkDialog.DocumentSystemInfo.CurrentDateTime";
				Application.Parameters.set_Int32(key, iCurrentDate);
			}

			//LastFileWriteDateTime
			int iLastWriteDate = GetSelectedFormatColumnComboboxItem("DocumentSystemInfo.LastFileWriteDateTime");
			if (iLastWriteDate >= 0)
			{
				String key = "CmdPanel.TextLinkDialog.DocumentSystemInfo.LastFileWriteDateTime";
				Application.Parameters.set_Int32(key, iLastWriteDate);
			}
		}
		/// <summary>
		/// Finds the row through listIDs, applies the format index to the combo and refreshes the
		/// value text in column 1. It returns false if the property is not listed or its row has no
		/// combo.
		/// </summary>
		bool SelectFormatColumnComboboxItem(String propertyID, int index)
		{
			int n = listIDs.IndexOf(propertyID);
			if (n < 0)
			{
				return false;
			}

			DataGridViewComboBoxCell combo = dataGridViewLink[2, n] as DataGridViewComboBoxCell;
			if (combo == null)
			{
				return false;
			}

			PropertyInfo info = Application.PropertyInfos[propertyID];
			ValueList vl = GetValueList(info.FormatID);
			// A saved index within the filtered list (0 to 4 with 5 items) is applied; anything
			// else leaves the combo unchanged and returns false.
			if (index >= 0 && index < vl.Count)
			{
				dataGridViewLink[1, n].Value = dbEntity.GetPropertyText(info, vl[index].Name);
				combo.Value = combo.Items[index];
				return true;
			}
			return false;
		}
		/// <summary>
		/// Returns the position of the first combo item whose text equals the current value. If
		/// several items share the same title text, such as two empty titles, the earlier index is
		/// returned.
		/// </summary>
		int GetSelectedFormatColumnComboboxItem(String propertyID)
		{
			int n = listIDs.IndexOf(propertyID);
			if (n < 0)
			{
				return -1;
			}
			DataGridViewComboBoxCell combo = dataGridViewLink[2, n] as DataGridViewComboBoxCell;
			if (combo == null)
			{
				return -1;
			}
			String comboText = combo.Value.ToString();

			bool found = false;
			int i = 0;
			foreach (object item in combo.Items)
			{
				if (item.ToString() == comboText)
				{
					found = true;
					break;
				}
				i++;
			}

			if (!found)
			{
				return -1;
			}
			return i;
		}
		/// <summary>
		/// Works on a clone so that removing the items named "a" and "ax" does not change the
		/// shared list in Application.ValueLists.
		/// </summary>
		ValueList GetValueList(String formatID)
		{
			ValueList vl = Application.ValueLists[formatID];
			if (vl != null)
			{
				vl = vl.Clone();
				int index = vl.get_IndexOfName("a");
				if (index >= 0)
				{
					vl.RemoveAt(index);
				}
				index = vl.get_IndexOfName("ax");
				if (index >= 0)
				{
					vl.RemoveAt(index);
				}
				return vl;
			}
			else
			{
				return vl;
			}

		}

		void TextLinkDialog_Load(Object sender, EventArgs e)
		{
			// Order matters: listIDs must be new and empty before DataGridViewInit appends to it,
			// and AcquireParameters needs the rows that method creates.
			this.dataGridViewLink.Rows.Clear();
			this.selectParameter = "";
			listIDs = new StringCollection();

			const String kh_ = " ] ";
			String s_tpk = " [ ";
			labelEntity.Text = s_tpk + dbEntity.EntityName + kh_;

			DataGridViewInit();
			AcquireParameters();
		}
		void TextLinkDialog_FormClosed(Object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			// Runs on every close, whether by OK, Cancel or the window button, so format choices
			// are remembered even when nothing is selected.
			UpdateParameters();
		}
		void buttonOK_Click(Object sender, EventArgs e)
		{
			dialogOverByButtonOK();
		}
		void buttonCancel_Click(Object sender, System.EventArgs e)
		{
			Close();
		}
		//データグリッドビューのイベント
		void dataGridViewLink_SelectionChanged(Object sender, EventArgs e)
		{
			// OK starts disabled and is re-enabled only when a property row, rather than a header
			// row, is selected. A selected header row is deselected at once.
			this.buttonOK.Enabled = false;
			DataGridViewRow r;

			if (this.dataGridViewLink.SelectedRows.Count <= 0)
			{
				return;
			}
			r = this.dataGridViewLink.SelectedRows[0];
			int n = r.Index;

			if (listIDs[n] == null)
			{
				this.dataGridViewLink.Rows[n].Selected = false;
				return;
			}
			else
			{
				if (dataGridViewLink[2, n].Visible == true)
				{
					dataGridViewLink[2, n].Selected = true;
				}
				this.buttonOK.Enabled = true;
			}
		}
		/// <summary>
		/// Repeats the selection checks on click, so OK stays correct even when a click does not
		/// change the selection.
		/// </summary>
		void dataGridViewLink_CellClick(Object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			this.buttonOK.Enabled = false;
			if (this.dataGridViewLink.SelectedRows.Count <= 0)
			{
				return;
			}
			DataGridViewRow r = this.dataGridViewLink.SelectedRows[0];
			int n = r.Index;
			if (listIDs[n] == null)
			{
				this.dataGridViewLink.Rows[n].Selected = false;
				return;
			}
			else
			{
				if (dataGridViewLink[2, n].Visible == true)
				{
					dataGridViewLink[2, n].Selected = true;
				}
				this.buttonOK.Enabled = true;
			}
		}
		void dataGridViewLink_CellDoubleClick(Object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			dialogOverByButtonOK();
		}
		private void dataGridViewLink_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			// The cast assumes the editor is a ComboBox; text cells are read-only, so editing here
			// comes from the format combo cells. Removing the handler before adding it prevents
			// duplicate subscriptions when the grid reuses the same editing control.
			ComboBox cbx = (ComboBox)e.Control;
			cbx.SelectedIndexChanged -= new EventHandler(dataGridViewLink_ComboBoxSelectedIndexChanged);
			cbx.SelectedIndexChanged += new EventHandler(dataGridViewLink_ComboBoxSelectedIndexChanged);
		}
		/// <summary>
		/// Updates the value column live as the user picks a format. The combo's SelectedIndex
		/// indexes the same filtered list, so vl[index] is the chosen format.
		/// </summary>
		void dataGridViewLink_ComboBoxSelectedIndexChanged(Object sender, EventArgs e)
		{
			int index = ((ComboBox)sender).SelectedIndex;

			int rowIndex = this.dataGridViewLink.SelectedRows[0].Index;
			StringCollection ids = listIDs;
			String id = ids[rowIndex];
			PropertyInfo info = Application.PropertyInfos[id];
			ValueList vl = GetValueList(info.FormatID);
			this.dataGridViewLink[1, rowIndex].Value = dbEntity.GetPropertyText(info, vl[index].Name);
		}

		/// <summary>
		/// Shared by OK and double-click. It does nothing when no row or a header row is selected.
		/// </summary>
		void dialogOverByButtonOK()
		{
			if (this.dataGridViewLink.SelectedRows.Count <= 0)
			{
				return;
			}
			DataGridViewRow r = this.dataGridViewLink.SelectedRows[0];
			int n = r.Index;
			if (listIDs[n] == null)
			{
				return;
			}

			StringCollection ids = listIDs;
			String id = ids[n];
			PropertyInfo info = Application.PropertyInfos[id];
			selectText = this.dataGridViewLink[1, n].Value.ToString();

			selectParameter = info.ID;
			selectParameterType = "";

			ValueList vl = GetValueList(info.FormatID);
			if (vl != null)
			{
				// Finds the format name by comparing column 2's title text with each item's title.
				// With no loop break, the last matching item wins, and selectParameterType stays
				// "" if nothing matches.
				String s = (String)dataGridViewLink[2, n].Value;
				for (int i = 0; i < vl.Count; i++)
				{
					ValueListItem item = vl[i];
					if (s == GetComboBoxItemValue(info, item))
					{
						selectParameterType = item.Name;
					}
				}
			}

			this.dialogResultIsOK = true;
			this.Close();
		}
    }
}
