/*
 * Shows excluded elements in a grid with one checkbox per row. The caller adds rows with
 * AddExclude before showing the dialog, then after OK reads GetExcludeEntityKeys for the pairs
 * that stay excluded. The keys list and the grid rows are filled together, so row i always stands
 * for keys[i], and users cannot add or delete rows.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 端部チェックで除外している要素の一覧ダイアログ: 組 (要素1 と要素2) または未接続の端部の要素 1 つ。
	/// チェックを外した行は OK で除外から外れる。
	/// </summary>
	public class ConnectInspectExcludeEntityDialog : Form
	{
		private DataGridView dataGridView;
		private DataGridViewCheckBoxColumn excludeColumn;
		private DataGridViewTextBoxColumn name1Column;
		private DataGridViewTextBoxColumn name2Column;
		private Button okButton;
		private Button cancelButton;
		private System.ComponentModel.Container components = null;
		private List<EntityKeyPair> keys = new List<EntityKeyPair>();

		public ConnectInspectExcludeEntityDialog()
		{
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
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
			this.excludeColumn = new DataGridViewCheckBoxColumn();
			this.name1Column = new DataGridViewTextBoxColumn();
			this.name2Column = new DataGridViewTextBoxColumn();
			this.okButton = new Button();
			this.cancelButton = new Button();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.SuspendLayout();
			this.excludeColumn.HeaderText = "除外";
			this.excludeColumn.Width = 40;
			this.name1Column.HeaderText = "要素1";
			this.name1Column.ReadOnly = true;
			this.name1Column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			this.name2Column.HeaderText = "要素2";
			this.name2Column.ReadOnly = true;
			this.name2Column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.dataGridView.Columns.AddRange(new DataGridViewColumn[] { this.excludeColumn, this.name1Column, this.name2Column });
			this.dataGridView.Location = new System.Drawing.Point(10, 10);
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.Size = new System.Drawing.Size(460, 280);
			this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(304, 300);
			this.okButton.Size = new System.Drawing.Size(80, 26);
			this.okButton.Text = "OK";
			this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(390, 300);
			this.cancelButton.Size = new System.Drawing.Size(80, 26);
			this.cancelButton.Text = "キャンセル";
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(480, 336);
			this.Controls.Add(this.dataGridView);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.MinimizeBox = false;
			this.Name = "ConnectInspectExcludeEntityDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "除外する要素";
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// 除外している組を一行足す
		/// </summary>
		public void AddExclude(EntityKey key1, string name1, EntityKey key2, string name2)
		{
			keys.Add(new EntityKeyPair(key1, key2));
			this.dataGridView.Rows.Add(true, name1, name2);
		}

		/// <summary>
		/// 除外している未接続の端部の要素を一行足す (組の相手は空のキー)
		/// </summary>
		public void AddExclude(EntityKey key, string name)
		{
			// A default-constructed EntityKey fills the second slot so single elements fit the
			// same pair list.
			keys.Add(new EntityKeyPair(key, new EntityKey()));
			this.dataGridView.Rows.Add(true, name, "");
		}

		/// <summary>
		/// チェックが付いたままの行の組
		/// </summary>
		public IEnumerable<EntityKeyPair> GetExcludeEntityKeys()
		{
			// Commits a checkbox edit still in progress; otherwise the last clicked cell could
			// still hold its old value.
			this.dataGridView.EndEdit();
			List<EntityKeyPair> result = new List<EntityKeyPair>();
			for (int i = 0; i < keys.Count && i < this.dataGridView.Rows.Count; i++)
			{
				object check = this.dataGridView.Rows[i].Cells[0].Value;
				// A null or non-bool value counts as unchecked, so that row is left out.
				if (check is bool && (bool)check)
				{
					result.Add(keys[i]);
				}
			}
			return result;
		}
	}
}
