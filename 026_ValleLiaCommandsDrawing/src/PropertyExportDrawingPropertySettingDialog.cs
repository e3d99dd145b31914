/*
 * Edits a list of drawing-information rows in a three-column grid; each row has a display name and
 * either a document-settings property or fixed text. The DocumentSettings setter fills the
 * property combo column and a parallel propertyIDs list. DrawingPropertyInfos should be filled
 * before showing, because OnShown loads the grid from it, and OK rebuilds it from the grid in row
 * order. Only OK writes to it, so Cancel leaves it unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;
using Button = System.Windows.Forms.Button;
using DataGridView = System.Windows.Forms.DataGridView;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// The drawing information written with a property export: one row an item, its display
	/// name and either a property of the drawing's document settings or a fixed text ("(固定文字)").
	/// Rows can be added, deleted and moved; OK writes them to DrawingPropertyInfos in their order.
	/// </summary>
	public class PropertyExportDrawingPropertySettingDialog : Form
	{
		private const string StaticTextItem = "(固定文字)";

		private DataGridView grid;
		private DataGridViewTextBoxColumn nameColumn;
		private DataGridViewComboBoxColumn propertyColumn;
		private DataGridViewTextBoxColumn staticColumn;
		/// <summary>
		/// Entry i here matches propertyColumn.Items[i + 1], because item 0 is always
		/// StaticTextItem.
		/// </summary>
		private readonly List<string> propertyIDs = new List<string>();
		private readonly PropertyExportDrawingPropertyInfos drawingPropertyInfos = new PropertyExportDrawingPropertyInfos();
		private ValleLia.Entities.Drawing.DocumentSettings documentSettings;

		public PropertyExportDrawingPropertySettingDialog()
		{
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>図面情報のプロパティを持つ文書設定</summary>
		public ValleLia.Entities.Drawing.DocumentSettings DocumentSettings
		{
			get { return this.documentSettings; }
			set
			{
				this.documentSettings = value;
				this.propertyIDs.Clear();
				this.propertyColumn.Items.Clear();
				this.propertyColumn.Items.Add(StaticTextItem);
				if (value != null)
				{
					foreach (string id in value.GetPropertyIDs(new ValleLia.Databases.GetPropertyIDsArg()))
					{
						PropertyInfo info = ValleLia.Application.PropertyInfos.GetInfo(id);
						string name = info != null ? info.Category + "." + info.Name : id;
						// Names show as Category.Name, or as the raw ID when no info is
						// registered. A second ID with the same display name is skipped so the two
						// lists stay aligned.
						if (!this.propertyColumn.Items.Contains(name))
						{
							this.propertyIDs.Add(id);
							this.propertyColumn.Items.Add(name);
						}
					}
				}
			}
		}

		/// <summary>出力する図面情報 (表示の前に入れ、OK のあとに読む)</summary>
		public PropertyExportDrawingPropertyInfos DrawingPropertyInfos
		{
			get { return this.drawingPropertyInfos; }
		}

		protected override void OnShown(EventArgs e)
		{
			this.grid.Rows.Clear();
			foreach (PropertyExportDrawingPropertyInfo info in this.drawingPropertyInfos)
			{
				// A property ID no longer offered shows as fixed text, with an empty fixed-text
				// cell.
				int index = info.IsStaticText ? -1 : this.propertyIDs.IndexOf(info.PropertyID);
				string item = index < 0 ? StaticTextItem : (string)this.propertyColumn.Items[index + 1];
				this.grid.Rows.Add(info.DisplayName, item, info.IsStaticText ? info.StaticValue : "");
			}
			base.OnShown(e);
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			// Commits the cell being edited so its value is read below.
			this.grid.EndEdit();
			PropertyExportDrawingPropertyInfos infos = new PropertyExportDrawingPropertyInfos();
			foreach (DataGridViewRow row in this.grid.Rows)
			{
				if (row.IsNewRow)
				{
					continue;
				}
				PropertyExportDrawingPropertyInfo info = new PropertyExportDrawingPropertyInfo();
				info.DisplayName = (string)row.Cells[0].Value ?? "";
				// Subtracting 1 maps the combo item to propertyIDs. StaticTextItem gives -1 and an
				// unknown value gives -2, and both are taken as fixed text.
				int index = this.propertyColumn.Items.IndexOf(row.Cells[1].Value) - 1;
				if (index >= 0)
				{
					info.PropertyID = this.propertyIDs[index];
					info.StaticValue = "";
				}
				else
				{
					info.PropertyID = "";
					info.StaticValue = (string)row.Cells[2].Value ?? "";
				}
				infos.Add(info);
			}
			// Copied into the existing object, so a caller holding DrawingPropertyInfos sees the
			// result.
			this.drawingPropertyInfos.Copy(infos);
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void AddButton_Click(object sender, EventArgs e)
		{
			int index = this.grid.Rows.Add("", StaticTextItem, "");
			this.grid.CurrentCell = this.grid.Rows[index].Cells[0];
		}

		private void DeleteButton_Click(object sender, EventArgs e)
		{
			if (this.grid.CurrentRow != null && !this.grid.CurrentRow.IsNewRow)
			{
				this.grid.Rows.Remove(this.grid.CurrentRow);
			}
		}

		private void Move(int offset)
		{
			DataGridViewRow row = this.grid.CurrentRow;
			if (row == null || row.IsNewRow)
			{
				return;
			}
			int index = row.Index + offset;
			// The upper bound leaves out the new-row placeholder when the grid allows adding rows.
			if (index < 0 || index >= this.grid.Rows.Count - (this.grid.AllowUserToAddRows ? 1 : 0))
			{
				return;
			}
			int column = this.grid.CurrentCell.ColumnIndex;
			// Remove and Insert keep the same row object, so the current cell can be set back to
			// the same column.
			this.grid.Rows.Remove(row);
			this.grid.Rows.Insert(index, row);
			this.grid.CurrentCell = row.Cells[column];
		}

		private Button AddButton(string text, int left, EventHandler handler)
		{
			Button button = new Button();
			button.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			// All buttons share one row near the bottom, and Anchor keeps them there when the form
			// is resized.
			button.Location = new System.Drawing.Point(left, 270);
			button.Size = new System.Drawing.Size(70, 26);
			button.Text = text;
			button.Click += handler;
			this.Controls.Add(button);
			return button;
		}

		private void InitializeComponent()
		{
			this.grid = new DataGridView();
			this.nameColumn = new DataGridViewTextBoxColumn();
			this.propertyColumn = new DataGridViewComboBoxColumn();
			this.staticColumn = new DataGridViewTextBoxColumn();
			this.SuspendLayout();
			this.nameColumn.HeaderText = "表示名";
			this.nameColumn.Width = 130;
			this.propertyColumn.HeaderText = "プロパティ";
			this.propertyColumn.Width = 190;
			this.propertyColumn.Items.Add(StaticTextItem);
			this.staticColumn.HeaderText = "固定文字";
			this.staticColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			this.grid.AllowUserToAddRows = false;
			this.grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.grid.Columns.AddRange(new DataGridViewColumn[] { this.nameColumn, this.propertyColumn, this.staticColumn });
			this.grid.Location = new System.Drawing.Point(10, 10);
			this.grid.RowHeadersVisible = false;
			this.grid.Size = new System.Drawing.Size(500, 250);
			this.Controls.Add(this.grid);
			this.AddButton("追加", 10, this.AddButton_Click);
			this.AddButton("削除", 85, this.DeleteButton_Click);
			this.AddButton("↑", 160, (s, e) => this.Move(-1));
			this.AddButton("↓", 235, (s, e) => this.Move(1));
			Button okButton = this.AddButton("OK", 354, this.OkButton_Click);
			okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			Button cancelButton = this.AddButton("キャンセル", 440, null);
			cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			cancelButton.DialogResult = DialogResult.Cancel;
			this.CancelButton = cancelButton;
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(520, 306);
			this.MinimizeBox = false;
			this.Name = "PropertyExportDrawingPropertySettingDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "図面情報の設定";
			this.ResumeLayout(false);
		}
	}
}
