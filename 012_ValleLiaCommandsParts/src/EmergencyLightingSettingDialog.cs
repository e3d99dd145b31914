/*
 * Shows an emergency-lighting table in a grid, merging the original rows with the user's changes,
 * and on OK keeps only the rows that now differ from the original. The caller sets OriginalTable,
 * UpdatedData and CloseOnlyMode, and these are read in the Load handler, so they must be set
 * before the form is shown. Each grid row carries its item in Tag, and OK clones that item,
 * applies the edited distance and disable cells, and compares the result with the original row
 * found by type and height.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using DataGridView = System.Windows.Forms.DataGridView;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// 非常照明の設定ダイアログ（照明器具データパネルが開く）。器具の元の表（OriginalTable）の
	/// 種類・高さごとの距離と無効を一覧にし、利用者の変更（UpdatedData）を重ねて表示します。
	/// OK で、元の表と違う行だけを UpdatedData に返します。CloseOnlyMode では見るだけです。
	/// </summary>
	public class EmergencyLightingSettingDialog : Form
	{
		private readonly DataGridView grid = new DataGridView();
		private readonly Button buttonOK = new Button();
		private readonly Button buttonCancel = new Button();
		private EmergencyLightingItemList originalTable;
		/// <summary>
		/// Both input and output: read when the grid is built, and replaced with only the changed
		/// rows on OK.
		/// </summary>
		private EmergencyLightingItemList updatedData;
		private bool closeOnlyMode;

		public EmergencyLightingSettingDialog()
		{
			this.SuspendLayout();
			this.Text = "非常照明の設定";
			this.FormBorderStyle = FormBorderStyle.Sizable;
			this.MinimizeBox = false;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(520, 400);
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			grid.Location = new System.Drawing.Point(8, 8);
			grid.Size = new Size(504, 346);
			grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			grid.AllowUserToAddRows = false;
			grid.AllowUserToDeleteRows = false;
			grid.RowHeadersVisible = false;
			grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			// Type, height and unit identify a row and are read-only; only distance and disable
			// can be edited.
			grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Type", HeaderText = "種類", ReadOnly = true });
			grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Height", HeaderText = "高さ", ReadOnly = true });
			grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Unit", HeaderText = "単位", ReadOnly = true });
			grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Distance", HeaderText = "距離" });
			grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "Disable", HeaderText = "無効" });
			this.Controls.Add(grid);

			buttonOK.Text = "OK";
			buttonOK.Size = new Size(80, 26);
			buttonOK.Location = new System.Drawing.Point(342, 366);
			buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonOK.Click += new EventHandler(OnOKClick);
			buttonCancel.Text = "キャンセル";
			buttonCancel.Size = new Size(80, 26);
			buttonCancel.Location = new System.Drawing.Point(432, 366);
			buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonCancel.DialogResult = DialogResult.Cancel;
			this.Controls.Add(buttonOK);
			this.Controls.Add(buttonCancel);
			this.AcceptButton = buttonOK;
			this.CancelButton = buttonCancel;
			this.ResumeLayout(false);
			// Rows are built on Load rather than here, so properties set after construction still
			// take effect.
			this.Load += new EventHandler(OnLoad);
		}

		/// <summary>器具の元の表</summary>
		public EmergencyLightingItemList OriginalTable
		{
			set { originalTable = value; }
		}

		/// <summary>元の表からの変更（種類と高さで元の行に重なる）</summary>
		public EmergencyLightingItemList UpdatedData
		{
			get { return updatedData; }
			set { updatedData = value; }
		}

		/// <summary>見るだけ（閉じるボタンのみ）</summary>
		public bool CloseOnlyMode
		{
			set { closeOnlyMode = value; }
		}

		private void OnLoad(object sender, EventArgs e)
		{
			// Builds the rows from copies of the original entries, then Overwrites them with
			// copies of the updates before sorting.
			EmergencyLightingItemList rows = new EmergencyLightingItemList();
			if (originalTable != null)
			{
				foreach (EmergencyLightingItem item in originalTable)
					rows.Add(item.Clone());
			}
			if (updatedData != null)
			{
				foreach (EmergencyLightingItem item in updatedData)
					rows.Overwrite(item.Clone());
			}
			rows.Sort();
			foreach (EmergencyLightingItem item in rows)
			{
				// An unset distance is shown as an empty cell; Tag keeps the item so OK can
				// rebuild it.
				int index = grid.Rows.Add(item.Type, item.Height, item.Unit, item.Unset ? "" : ValleLia.Math.StringConvert.ToString(item.Distance), item.Disable);
				grid.Rows[index].Tag = item;
			}
			// Close-only mode makes the whole grid read-only, hides OK and relabels Cancel as
			// close.
			grid.ReadOnly = closeOnlyMode;
			buttonOK.Visible = !closeOnlyMode;
			buttonCancel.Text = closeOnlyMode ? "閉じる" : "キャンセル";
		}

		private EmergencyLightingItem FindOriginal(EmergencyLightingItem item)
		{
			// Returns the first original row with the same Type and Height, or null when there is
			// no table or no match.
			if (originalTable == null)
				return null;
			foreach (EmergencyLightingItem original in originalTable)
			{
				if (original.Type == item.Type && original.Height == item.Height)
					return original;
			}
			return null;
		}

		private void OnOKClick(object sender, EventArgs e)
		{
			// Commits the cell being edited so its value is read below.
			grid.EndEdit();
			EmergencyLightingItemList changes = new EmergencyLightingItemList();
			foreach (DataGridViewRow row in grid.Rows)
			{
				// Works on a clone, so if validation stops partway the grid's items stay
				// unchanged.
				EmergencyLightingItem item = ((EmergencyLightingItem)row.Tag).Clone();
				string distanceText = Convert.ToString(row.Cells["Distance"].Value);
				double distance;
				if (distanceText.Length == 0)
				{
					// An empty cell marks the row unset and leaves its previous Distance value in
					// place.
					item.Unset = true;
				}
				else if (double.TryParse(distanceText, out distance))
				{
					item.Distance = distance;
					item.Unset = false;
				}
				else
				{
					// The first non-numeric distance stops the whole OK, focuses that cell, and
					// leaves UpdatedData as it was.
					ValleLia.Application.MessageBox.Show("距離には数値を入力してください。", this.Text);
					grid.CurrentCell = row.Cells["Distance"];
					return;
				}
				// A null or non-boolean cell value counts as not disabled.
				item.Disable = row.Cells["Disable"].Value is bool && (bool)row.Cells["Disable"].Value;
				EmergencyLightingItem original = FindOriginal(item);
				// For example, changing one row's distance from 5 to 8 yields a list with that
				// single row; rows with no original match are always kept.
				if (original == null || !original.IsEqual(item))
					changes.Add(item);
			}
			updatedData = changes;
			this.DialogResult = DialogResult.OK;
			Close();
		}
	}
}
