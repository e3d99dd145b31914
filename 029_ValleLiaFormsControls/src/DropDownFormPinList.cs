/*
 * Shows a list of stored history entries in a tool-window grid, each row carrying a pin image, and
 * persists that list in Application.Parameters under a key prefix. A constructor reads the stored
 * entries with pinned ones first, the user toggles pins in column 1 and picks a row by clicking
 * column 0 or pressing Enter, and Escape cancels. OnClosed saves the list back with the picked
 * unpinned entry moved to the front, then passes the picked text and the pin states to the Closed
 * delegate. The flags escape, selected and closed decide what OnClosed saves and reports. The
 * static AddParameter pushes a name into the same stored list without any form and keeps at most
 * 20 unpinned entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// DropDownFormPinList の概要の説明です。
	/// </summary>
	public class DropDownFormPinList : Form
	{
		/// <summary>
		/// The text is the picked row's column 0 value or empty, and checks holds one pin flag for
		/// each row that has a pin image, in row order, hidden rows included.
		/// </summary>
		public delegate void TextHistoryCloseEventHandler(string text, List<bool> checks);
		/// <summary>
		/// This is a public delegate field, not an event; OnClosed invokes it at most once per
		/// form, even after Escape.
		/// </summary>
		public TextHistoryCloseEventHandler Closed;
		private DataGridView dataGridView1;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private Container components = null;
		private DataGridViewTextBoxColumn Column1;
		private DataGridViewImageColumn Column2;
		private TextBoxWithHeadline textBoxWithHeadline1;

		/// <summary>
		/// ピン止めの数としてリストに表示する項目の総数
		/// </summary>
		private const int MaxNonFixedCount = 20;

		/// <summary>
		/// Set on the first OnClosed pass, so saving and the Closed callback never run twice.
		/// </summary>
		private bool closed;
		/// <summary>
		/// Set by Escape; it stops SaveParameters from running and keeps the reported text empty.
		/// </summary>
		private bool escape;
		/// <summary>
		/// Set by Enter or by a click on column 0; only then does OnClosed report a row and
		/// SaveParameters move it to the front.
		/// </summary>
		private bool selected;
		/// <summary>
		/// When true, CellFormatting replaces the displayed text of column 0.
		/// </summary>
		private bool hasProperty;
		/// <summary>
		/// The prefix of the stored keys: prmKey.Count, prmKey.{i}.Name and prmKey.{i}.Fixed.
		/// </summary>
		private string prmKey;

		/// <summary>
		/// (専用)
		/// </summary>
		public DropDownFormPinList(string prmKey, StringCollection hideItems, bool hasProperty)
		{
			// On any failure the partly built form is disposed, then the exception is rethrown.
			try
			{
				InitializeComponent();
				// Without a key the list stays empty and nothing is saved on close.
				if (!string.IsNullOrEmpty(prmKey))
				{
					this.prmKey = prmKey;
					LoadParameters(hideItems);
				}
				this.hasProperty = hasProperty;
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// (専用)
		/// </summary>
		public DropDownFormPinList(string prmKey, StringCollection hideItems)
		{
			try
			{
				InitializeComponent();
				if (string.IsNullOrEmpty(prmKey)) return;
				this.prmKey = prmKey;
				LoadParameters(hideItems);
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// (専用)
		/// </summary>
		public DropDownFormPinList()
		{
			try
			{
				InitializeComponent();
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		private void DisposeComponents()
		{
			if (components != null) components.Dispose();
			GC.KeepAlive(this);
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DropDownFormPinList));
			this.dataGridView1 = new DataGridView();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewImageColumn();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridView1
			// 
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.AllowUserToResizeColumns = false;
			this.dataGridView1.AllowUserToResizeRows = false;
			this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.dataGridView1.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
			this.dataGridView1.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
			this.dataGridView1.ColumnHeadersVisible = false;
			this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2});
			resources.ApplyResources(this.dataGridView1, "dataGridView1");
			this.dataGridView1.EnableHeadersVisualStyles = false;
			this.dataGridView1.MultiSelect = false;
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.ReadOnly = true;
			this.dataGridView1.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
			this.dataGridView1.RowHeadersVisible = false;
			this.dataGridView1.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView1.ShowCellErrors = false;
			this.dataGridView1.ShowEditingIcon = false;
			this.dataGridView1.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellClick);
			this.dataGridView1.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.DataGridView_CellFormatting);
			this.dataGridView1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridView1_KeyDown);
			this.dataGridView1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.dataGridView1_MouseMove);
			// 
			// Column1
			// 
			this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
			// 
			// Column2
			// 
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			// 
			// DropDownFormPinList
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.dataGridView1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "DropDownFormPinList";
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region データ
		/// <summary>
		/// Counts every row, including rows hidden through hideItems.
		/// </summary>
		public int RowCount
		{
			get
			{
				int r = dataGridView1.Rows.Count;
				GC.KeepAlive(this);
				return r;
			}
		}
		#endregion

		#region メソッド
		/// <summary>
		/// (専用)
		/// </summary>
		public void AddItem(string name, bool keep)
		{
			// The pin state lives only in which image a cell holds; CellClick, SaveParameters and
			// OnClosed read it back by reference comparison with new lookups of the same keys.
			dataGridView1.Rows.Add(name, Application.SmallImages[keep ? "PinON" : "PinOFF"]);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// (専用)
		/// </summary>
		public void AddNoPinItem(string name)
		{
			// Rows with the Transparence image have no pin: a click on column 1 leaves them as
			// they are, SaveParameters skips them and OnClosed leaves them out of checks.
			dataGridView1.Rows.Add(name, Application.SmallImages["Transparence"]);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// (専用)
		/// </summary>
		public void SetBounds(Rectangle cellBounds, bool alignRight)
		{
			// GetDropDownBounds receives the form's current Size; OnShown later changes Height and
			// fits the bounds again.
			Bounds = ControlPaint.GetDropDownBounds(cellBounds, Size, alignRight);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// (専用)
		/// </summary>
		public void SetBounds(Rectangle cellBounds)
		{
			SetBounds(cellBounds, false);
		}

		/// <summary>
		/// (専用)
		/// </summary>
		public void SetBounds(Control control, bool alignRight)
		{
			// Converts the control's client area to screen coordinates before placing the form.
			SetBounds(control.RectangleToScreen(control.ClientRectangle), alignRight);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// (専用)
		/// </summary>
		public void SetBounds(Control control)
		{
			SetBounds(control, false);
		}

		/// <summary>
		/// パラメータ追加する
		/// (専用)
		/// </summary>
		public static void AddParameter(string prmKey, string newName)
		{
			// Edits the stored list directly: pinned entries keep their places, and newName
			// becomes the first unpinned entry unless it is already pinned.
			if (string.IsNullOrEmpty(prmKey)) return;

			List<KeyValuePair<string, bool>> list = new List<KeyValuePair<string, bool>>();
			int insertFixedIndex = -1;
			int fromIndex = -1;
			bool fixedFound = false;
			for (int i = 0, n = Application.Parameters.GetInt32(prmKey + ".Count", 0); i < n; ++i)
			{
				string name = Application.Parameters.GetString(prmKey + "." + i + ".Name", "");
				bool fixed_ = Application.Parameters.GetBoolean(prmKey + "." + i + ".Fixed", false);
				if (!string.IsNullOrEmpty(name))
				{
					list.Add(new KeyValuePair<string, bool>(name, fixed_));
					if (!fixed_)
					{
						// insertFixedIndex is the position of the first unpinned entry and
						// fromIndex the position of the first unpinned copy of newName; entries
						// with empty names are dropped from the list.
						if (insertFixedIndex == -1) insertFixedIndex = list.Count - 1;
						if (name == newName && fromIndex == -1) fromIndex = list.Count - 1;
					}
					else
					{
						if (name == newName) fixedFound = true;
					}
				}
			}
			// If newName is already pinned, the list is only rewritten and nothing moves.
			if (!fixedFound)
			{
				var newKp = new KeyValuePair<string, bool>(newName, false);
				// With no unpinned entries yet, the name is appended at the end.
				if (insertFixedIndex == -1)
				{
					list.Add(newKp);
				}
				else if (insertFixedIndex != fromIndex)
				{
					// fromIndex always lies after insertFixedIndex here, so removing it first
					// leaves the insertion point in place. Example: [A(pinned), B, C, D] with
					// newName D gives insertFixedIndex 1 and fromIndex 3, and the result is [A, D,
					// B, C].
					if (fromIndex != -1) list.RemoveAt(fromIndex);
					list.Insert(insertFixedIndex, newKp);
				}
			}

			// Every key that starts with prmKey is cleared, then the list is written again with
			// consecutive indices from 0.
			Application.Parameters.RemoveStartsWith(prmKey);

			int j = 0;
			int k = 0;
			foreach (var kp in list)
			{
				if (!kp.Value)
				{
					++k;
					// Every pinned entry is kept, but only the first 20 unpinned ones; with 2
					// pinned and 25 unpinned entries, Count becomes 22.
					if (k > MaxNonFixedCount) continue;
				}
				Application.Parameters.set_String(prmKey + "." + j + ".Name", kp.Key);
				Application.Parameters.set_Boolean(prmKey + "." + j + ".Fixed", kp.Value);
				++j;
			}

			Application.Parameters.set_Int32(prmKey + ".Count", j);
		}

		private void LoadParameters(StringCollection hideItems)
		{
			if (string.IsNullOrEmpty(prmKey))
			{
				GC.KeepAlive(this);
				return;
			}

			// Pinned and unpinned names are gathered separately so that all pinned rows appear
			// above the unpinned ones, each group in stored order.
			List<string> pins = new List<string>();
			List<string> nons = new List<string>();
			for (int i = 0, n = Application.Parameters.GetInt32(prmKey + ".Count", 0); i < n; ++i)
			{
				string s = Application.Parameters.GetString(prmKey + "." + i + ".Name", "");
				bool b = Application.Parameters.GetBoolean(prmKey + "." + i + ".Fixed", false);
				if (!string.IsNullOrEmpty(s))
				{
					// A name with this prefix is rebuilt as "[電気属性]" plus '-' plus the text after
					// its first '-', so "[電気器具]A-B" becomes "[電気属性]-B"; a name without '-' stays
					// unchanged.
					if (s.StartsWith("[電気器具]"))
					{
						var split = s.Split(new char[] { '-' }, 2);
						split[0] = "[電気属性]";
						if (split.Length > 1) s = split[0] + "-" + split[1];
					}
					if (b)
						pins.Add(s);
					else
						nons.Add(s);
				}
			}
			foreach (var s in pins)
			{
				AddItem(s, true);
				// Hidden rows are still added, so they keep their order, are saved back and are
				// reported by OnClosed.
				if (hideItems != null && hideItems.Contains(s))
				{
					int id = dataGridView1.Rows.Count - 1;
					dataGridView1.Rows[id].Visible = false;
				}
			}
			foreach (var s in nons)
			{
				AddItem(s, false);
				if (hideItems != null && hideItems.Contains(s))
				{
					int id = dataGridView1.Rows.Count - 1;
					dataGridView1.Rows[id].Visible = false;
				}
			}
			GC.KeepAlive(this);
		}

		private void SaveParameters()
		{
			if (string.IsNullOrEmpty(prmKey))
			{
				GC.KeepAlive(this);
				return;
			}

			int selectIndex = -1;
			// The selected row counts only when the form closed by a pick and not by Escape.
			if (!escape && selected && dataGridView1.SelectedRows.Count > 0)
			{
				selectIndex = dataGridView1.SelectedRows[0].Index;
			}
			List<string> pinnedNames = new List<string>();
			List<string> unpinnedNames = new List<string>();
			foreach (DataGridViewRow row in dataGridView1.Rows)
			{
				if (row.Cells[1].Value == Application.SmallImages["Transparence"]) continue;
				string s = row.Cells[0].Value.ToString();
				bool f = (row.Cells[1].Value == Application.SmallImages["PinON"]);
				if (f)
				{
					pinnedNames.Add(s);
				}
				else if (row.Index == selectIndex)
				{
					// The picked unpinned row moves to the front of the unpinned group, while
					// pinned rows keep their order. Example: rows [P, U1, U2, U3] with U3 picked
					// are saved as [P, U3, U1, U2].
					unpinnedNames.Insert(0, s);
				}
				else
				{
					unpinnedNames.Add(s);
				}
			}
			// Unlike AddParameter, this rewrite does not cap the unpinned entries at 20.
			Application.Parameters.RemoveStartsWith(prmKey);
			int k = 0;
			int m = pinnedNames.Count;
			// j and k advance together; pinned names fill indices 0 to m-1 with Fixed true, and
			// unpinned names follow with Fixed false.
			for (int j = 0, jn = m + unpinnedNames.Count; j < jn; ++j, ++k)
			{
				if (j < m)
				{
					Application.Parameters.set_String(prmKey + "." + k + ".Name", pinnedNames[j]);
					Application.Parameters.set_Boolean(prmKey + "." + k + ".Fixed", true);
				}
				else
				{
					Application.Parameters.set_String(prmKey + "." + k + ".Name", unpinnedNames[j - m]);
					Application.Parameters.set_Boolean(prmKey + "." + k + ".Fixed", false);
				}
			}

			Application.Parameters.set_Int32(prmKey + ".Count", k);
			GC.KeepAlive(this);
		}
		#endregion

		#region オーバーライドメソッド
		/// <summary>
		/// Handles Enter and Escape before the grid sees them; returning true marks the key as
		/// consumed.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Return)
			{
				selected = true;
				Close();
				return true;
			}
			else if (keyData == Keys.Escape)
			{
				escape = true;
				Close();
				return true;
			}
			else
			{
				return base.ProcessDialogKey(keyData);
			}
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// The form is registered with FormManager here and removed again in OnClosed.
			Application.FormManager.AddDropDown(this);
			int rowCount = dataGridView1.RowCount;
			if (rowCount == 0) // 項目が無い
			{
				GC.KeepAlive(this);
				return;
			}
			int rowRows;
			// Caps the visible rows at MaxNonFixedCount.
			if (rowCount <= MaxNonFixedCount)
			{
				rowRows = rowCount;
			}
			else
			{
				rowRows = MaxNonFixedCount;
			}
			rowCount = rowRows;
			int rowHeight = dataGridView1.Rows[0].Height;
			// other is the height of everything except the grid, so only the grid area is sized to
			// the rows. Example: 25 rows of height 22 and other 8 give Height 20 * 22 + 8 = 448.
			int other = Height - dataGridView1.Height;
			Height = rowHeight * rowCount + other;
			// The resized bounds then pass through BoundsInWorkingArea.
			Bounds = ControlPaint.BoundsInWorkingArea(Bounds);
			GC.KeepAlive(this);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			Application.FormManager.Remove(this);
			if (!closed)
			{
				closed = true;
				// Escape leaves the stored list untouched; any other close saves it, even without
				// a pick, so pin changes are kept.
				if (!escape) SaveParameters();
				string text = "";
				if (!escape && selected && dataGridView1.SelectedRows.Count > 0)
				{
					text = dataGridView1.SelectedRows[0].Cells[0].Value.ToString();
				}
				var textImage = Application.SmallImages["PinON"];
				var lockImage = Application.SmallImages["Transparence"];
				var checks = new List<bool>();
				// The rows are walked in grid order and each row's current image is read, so
				// checks shows pins toggled while the form was open.
				for (int j = 0; j < dataGridView1.RowCount; ++j)
				{
					if (dataGridView1[1, j].Value != lockImage)
					{
						var chk = (dataGridView1[1, j].Value == textImage) ? true : false;
						checks.Add(chk);
					}
				}
				// Closed is also invoked after Escape, with empty text.
				if (Closed != null) Closed(text, checks);
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region イベントハンドラ
		// セルクリック処理
		private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.ColumnIndex == 1) // ロックマーク列
			{
				// Only PinON and PinOFF cells toggle; Transparence cells stay as they are.
				if (dataGridView1[e.ColumnIndex, e.RowIndex].Value == Application.SmallImages["PinON"])
				{
					dataGridView1[e.ColumnIndex, e.RowIndex].Value = Application.SmallImages["PinOFF"];
				}
				else if (dataGridView1[e.ColumnIndex, e.RowIndex].Value == Application.SmallImages["PinOFF"])
				{
					dataGridView1[e.ColumnIndex, e.RowIndex].Value = Application.SmallImages["PinON"];
				}
			}
			else if (e.ColumnIndex == 0) // テキスト列
			{
				// A click in the text column picks that row and closes the form.
				selected = true;
				Close();
			}
		}


		private void dataGridView1_MouseMove(object sender, MouseEventArgs e)
		{
			var hit = dataGridView1.HitTest(e.X, e.Y);
			if (hit != null)
			if (hit.RowIndex >= 0)
			{
				// The row under the pointer becomes selected and current, so Enter picks the
				// hovered row; the check avoids resetting a row that is already selected.
				if (!dataGridView1.SelectedRows.Contains(dataGridView1.Rows[hit.RowIndex]))
				{
					dataGridView1.Rows[hit.RowIndex].Selected = true;
					dataGridView1.CurrentCell = dataGridView1[0, hit.RowIndex];
				}
			}
			GC.KeepAlive(this);
		}

		private void dataGridView1_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				selected = true;
				// Setting Handled stops the grid from acting on Enter itself.
				e.Handled = true;
				Close();
			}
		}

		private void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			// Formatting applies only with hasProperty set; otherwise cells show their raw text.
			if (!hasProperty)
			{
				GC.KeepAlive(this);
				return;
			}

			if (e.RowIndex >= 0)
			{
				int rowCount = dataGridView1.RowCount;
				if (e.RowIndex >= rowCount)
				{
					GC.KeepAlive(this);
				}
				else
				{
					if (e.ColumnIndex != 0)
					{
						GC.KeepAlive(this);
					}
					else
					{
						// The shown text joins the Value of each part; setting e.Value changes
						// only the display, so SaveParameters and OnClosed still use the raw cell
						// string. A null or empty result leaves the raw text.
						var dd = StringConvert.DivStringFormat(dataGridView1[e.ColumnIndex, e.RowIndex].Value.ToString());
						if (dd == null || dd.Count == 0)
						{
							GC.KeepAlive(this);
						}
						else
						{
							string t = "";
							foreach (var v in dd)
							{
								t += v.Value;
							}
							e.Value = t;
							GC.KeepAlive(this);
						}
					}
				}
			}
		}
		#endregion

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// DisposeComponents runs first, and the finally still disposes the base form if it
				// throws.
				try { DisposeComponents(); } finally { base.Dispose(true); }
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
