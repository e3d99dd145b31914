/*
 * Sets, for each item of an external file, whether it is a key and which drawing property it is
 * matched against. The property column is a combo list that SetKeys fills on first use, and
 * SetKeys then builds one row per ID from the caller's grid and the current keys; GetKeys writes
 * the ticked rows back. The pick button stores the current row and closes with Abort, and
 * SpuitedProperty, called later on the same instance, fills that row. That is why spuitRowIndex
 * must survive between the two calls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 外部プロパティのキーの設定ダイアログ: 外部ファイルの項目 (ID) ごとに、キーにするかと、
	/// 照合する図面のプロパティ (PropertyID) を決める。[スポイト] は Abort で閉じ、図面の要素から
	/// 取ったプロパティが SpuitedProperty で選んでいた行に入る。
	/// </summary>
	public class ExternalPropertyKeySettingDialog : Form
	{
		/// <summary>
		/// These indexes follow the order of the AddRange call in InitializeComponent.
		/// </summary>
		private const int KeyColumn = 0;
		private const int IdColumn = 1;
		private const int PropertyColumn = 2;

		/// <summary>ゾーンのカテゴリ名 (プロパティの一覧に使う)</summary>
		public System.Collections.Specialized.StringCollection ZoneCategories;
		/// <summary>カスタムプロパティの設定 (プロパティの一覧に使う)</summary>
		public ValleLia.Tools.CustomPropertySettings CustomPropertySettings;
		/// <summary>オブジェクトツリーの設定名</summary>
		public List<string> EntityTreeSettingNames;

		private DataGridView dataGridView;
		private DataGridViewCheckBoxColumn keyColumn;
		private DataGridViewTextBoxColumn idColumn;
		private DataGridViewComboBoxColumn propertyColumn;
		private Button spuitButton;
		private Button okButton;
		private Button cancelButton;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Stays -1 until the pick button is used; SpuitedProperty ignores calls while it is out of
		/// range.
		/// </summary>
		private int spuitRowIndex = -1;

		public ExternalPropertyKeySettingDialog()
		{
			// If setup throws, the partly built form is disposed before the exception is passed
			// on.
			try
			{
				InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.dataGridView = new DataGridView();
			this.keyColumn = new DataGridViewCheckBoxColumn();
			this.idColumn = new DataGridViewTextBoxColumn();
			this.propertyColumn = new DataGridViewComboBoxColumn();
			this.spuitButton = new Button();
			this.okButton = new Button();
			this.cancelButton = new Button();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.SuspendLayout();
			this.keyColumn.HeaderText = "キー";
			this.keyColumn.Width = 40;
			this.idColumn.HeaderText = "項目";
			this.idColumn.ReadOnly = true;
			this.idColumn.Width = 160;
			this.propertyColumn.HeaderText = "図面のプロパティ";
			this.propertyColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			this.propertyColumn.DisplayMember = "Text";
			this.propertyColumn.ValueMember = "Value";
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.dataGridView.Columns.AddRange(new DataGridViewColumn[] { this.keyColumn, this.idColumn, this.propertyColumn });
			this.dataGridView.Location = new System.Drawing.Point(10, 10);
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.Size = new System.Drawing.Size(460, 300);
			this.spuitButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.spuitButton.Location = new System.Drawing.Point(10, 320);
			this.spuitButton.Size = new System.Drawing.Size(120, 26);
			this.spuitButton.Text = "要素から取得";
			this.spuitButton.Click += new EventHandler(this.spuitButton_Click);
			this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(304, 320);
			this.okButton.Size = new System.Drawing.Size(80, 26);
			this.okButton.Text = "OK";
			this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(390, 320);
			this.cancelButton.Size = new System.Drawing.Size(80, 26);
			this.cancelButton.Text = "キャンセル";
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(480, 356);
			this.Controls.Add(this.dataGridView);
			this.Controls.Add(this.spuitButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.MinimizeBox = false;
			this.Name = "ExternalPropertyKeySettingDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "キーの設定";
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// With DisplayMember "Text" and ValueMember "Value", each combo cell's value is a property
		/// ID string, and its display text is "category : name".
		/// </summary>
		private class PropertyItem
		{
			public string Text { get; set; }
			public string Value { get; set; }
		}

		/// <summary>
		/// プロパティの一覧: 空 (照合しない) と、プロパティ情報の全カテゴリ (カスタムプロパティを含む) の項目
		/// </summary>
		private void SetPropertyItems()
		{
			// The empty item comes first, so "" is a valid cell value meaning no property; it also
			// makes Items non-empty after the first call.
			this.propertyColumn.Items.Add(new PropertyItem { Text = "", Value = "" });
			PropertyInfos infos = ValleLia.Application.PropertyInfos;
			if (infos == null)
			{
				return;
			}
			// IDs are de-duplicated across categories, so an ID found in several categories is
			// listed once, under the first category that returns it.
			HashSet<string> ids = new HashSet<string>();
			System.Collections.Specialized.StringCollection categories = this.CustomPropertySettings != null
				? infos.GetCategoryList(this.CustomPropertySettings) : infos.GetCategoryList();
			foreach (string category in categories)
			{
				foreach (PropertyInfo info in infos.GetInfos(category, false))
				{
					if (info != null && !string.IsNullOrEmpty(info.ID) && ids.Add(info.ID))
					{
						this.propertyColumn.Items.Add(new PropertyItem { Text = info.Category + " : " + info.Name, Value = info.ID });
					}
				}
			}
		}

		/// <summary>
		/// 外部ファイルの行 (rows の idColumnIndex 列が項目の ID) と、いまのキーを示す
		/// </summary>
		public void SetKeys(ExternalPropertyKeys keys, DataGridViewRowCollection rows, int idColumnIndex)
		{
			// The list is built only once, because the empty item always makes the count non-zero
			// after the first fill.
			if (this.propertyColumn.Items.Count == 0)
			{
				SetPropertyItems();
			}
			this.dataGridView.Rows.Clear();
			foreach (DataGridViewRow row in rows)
			{
				// Skips the grid's new-row placeholder, rows too short to have the ID column, and
				// cells with no ID.
				if (row.IsNewRow || row.Cells.Count <= idColumnIndex || row.Cells[idColumnIndex].Value == null)
				{
					continue;
				}
				string id = row.Cells[idColumnIndex].Value.ToString();
				ExternalPropertyKey key = keys.Find(id);
				string propertyID = key == null ? "" : key.PropertyID;
				// An ID missing from the list is added before the row uses it, so the combo cell
				// holds a value it lists.
				AddPropertyItem(propertyID);
				// The box is ticked for every ID that already has a key; a null PropertyID is
				// shown as the empty item.
				this.dataGridView.Rows.Add(key != null, id, propertyID ?? "");
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 一覧にないプロパティ ID (外部ファイルのキーや取得したプロパティ) を項目に足す
		/// </summary>
		private void AddPropertyItem(string propertyID)
		{
			if (string.IsNullOrEmpty(propertyID))
			{
				return;
			}
			// A linear search over the items; an ID already listed adds nothing.
			foreach (PropertyItem item in this.propertyColumn.Items)
			{
				if (item.Value == propertyID)
				{
					return;
				}
			}
			this.propertyColumn.Items.Add(new PropertyItem { Text = propertyID, Value = propertyID });
		}

		/// <summary>
		/// キーにした行を keys に書く (keys の内容は置き換わる)
		/// </summary>
		public void GetKeys(ExternalPropertyKeys keys)
		{
			this.dataGridView.EndEdit();
			keys.Clear();
			foreach (DataGridViewRow row in this.dataGridView.Rows)
			{
				// Only a real true counts; an unset or null cell does not make a key.
				if (row.Cells[KeyColumn].Value is bool && (bool)row.Cells[KeyColumn].Value)
				{
					ExternalPropertyKey key = new ExternalPropertyKey();
					key.ID = (string)row.Cells[IdColumn].Value;
					// A row with no property chosen gets "" rather than null.
					key.PropertyID = row.Cells[PropertyColumn].Value as string ?? "";
					keys.Add(key);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 要素から取得したプロパティを、取得を始めた行に入れてキーにする (最初の ID を使う)
		/// </summary>
		public void SpuitedProperty(IEnumerable<string> propertyIDs)
		{
			if (spuitRowIndex < 0 || spuitRowIndex >= this.dataGridView.Rows.Count || propertyIDs == null)
			{
				return;
			}
			// Only the first ID is used because of the break; an empty sequence leaves the row
			// unchanged.
			foreach (string propertyID in propertyIDs)
			{
				AddPropertyItem(propertyID);
				this.dataGridView.Rows[spuitRowIndex].Cells[PropertyColumn].Value = propertyID;
				// Picking a property also turns the row into a key.
				this.dataGridView.Rows[spuitRowIndex].Cells[KeyColumn].Value = true;
				break;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// [要素から取得]: 選んでいる行を覚えて Abort で閉じる (呼び出し側が図面で要素を選ばせる)
		/// </summary>
		private void spuitButton_Click(object sender, EventArgs e)
		{
			// Without a current cell there is no row to fill, so the dialog stays open.
			if (this.dataGridView.CurrentCell == null)
			{
				return;
			}
			spuitRowIndex = this.dataGridView.CurrentCell.RowIndex;
			this.DialogResult = DialogResult.Abort;
			this.Close();
		}
	}
}
