using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;
using Label = System.Windows.Forms.Label;
using ListBox = System.Windows.Forms.ListBox;
using DataGridView = System.Windows.Forms.DataGridView;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// Lists the part numbers of an arrangement file that no delivered parts set holds, with the
	/// maker whose catalogue has them and a link to it.
	/// </summary>
	public class NorleTiaPartsArrangementNotFoundDialog : Form
	{
		private readonly Label makerLabel = new Label();
		private readonly ListBox partsListBox = new ListBox();
		private readonly LinkLabel urlLinkLabel = new LinkLabel();
		private readonly Button okButton = new Button();

		public NorleTiaPartsArrangementNotFoundDialog()
		{
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new System.Drawing.Size(360, 300);
			this.makerLabel.SetBounds(8, 8, 344, 32);
			this.partsListBox.SetBounds(8, 44, 344, 180);
			this.urlLinkLabel.SetBounds(8, 230, 344, 20);
			this.urlLinkLabel.LinkClicked += (sender, e) => Application.OpenHyperLink(this.Url);
			this.okButton.SetBounds(272, 262, 80, 28);
			this.okButton.Text = "OK";
			this.okButton.DialogResult = DialogResult.OK;
			this.AcceptButton = this.okButton;
			this.Controls.AddRange(new Control[] { this.makerLabel, this.partsListBox, this.urlLinkLabel, this.okButton });
			Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>The part numbers not found.</summary>
		public string[] NotFoundPartsArray
		{
			set
			{
				this.partsListBox.Items.Clear();
				this.partsListBox.Items.AddRange(value ?? new string[0]);
			}
		}

		/// <summary>The maker whose parts these are.</summary>
		public string MakerName
		{
			set { this.makerLabel.Text = string.Format("次の部品は{0}の部品データにありません。", value); }
		}

		/// <summary>Where the maker's parts data can be had.</summary>
		public string Url
		{
			get { return this.urlLinkLabel.Text; }
			set { this.urlLinkLabel.Text = value; }
		}
	}

	/// <summary>
	/// The rows of an arrangement file before they are placed: system, part number, name, floor,
	/// room and count of each row. Floor, room and count may be changed, and a row may be left
	/// out; rows whose part number was not found cannot be placed. On OK, Infos holds the rows to
	/// place with the values chosen.
	/// </summary>
	public class NorleTiaPartsArrangementSelectDialog : Form
	{
		private const int ColumnPlace = 0, ColumnSystem = 1, ColumnNumber = 2, ColumnName = 3, ColumnFloor = 4, ColumnRoom = 5, ColumnCount = 6;

		private readonly DataGridView grid = new DataGridView();
		private readonly Button okButton = new Button();
		private readonly Button cancelButton = new Button();
		private readonly DataGridViewComboBoxColumn floorColumn = new DataGridViewComboBoxColumn();
		private PartsArrangementInfos infos = new PartsArrangementInfos();

		public NorleTiaPartsArrangementSelectDialog()
		{
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new System.Drawing.Size(720, 420);
			this.grid.SetBounds(8, 8, 704, 366);
			this.grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.grid.AllowUserToAddRows = false;
			this.grid.AllowUserToDeleteRows = false;
			this.grid.RowHeadersVisible = false;
			this.grid.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = "配置", Width = 40 });
			this.grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "系統", ReadOnly = true });
			this.grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "部品番号", ReadOnly = true, Width = 140 });
			this.grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "名称", ReadOnly = true, Width = 160 });
			this.floorColumn.HeaderText = "階";
			this.grid.Columns.Add(this.floorColumn);
			this.grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "室" });
			this.grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "台数", Width = 60 });
			this.okButton.SetBounds(544, 382, 80, 28);
			this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.okButton.Text = "OK";
			this.okButton.Click += this.OkButton_Click;
			this.cancelButton.SetBounds(632, 382, 80, 28);
			this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cancelButton.Text = "キャンセル";
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.CancelButton = this.cancelButton;
			this.Controls.AddRange(new Control[] { this.grid, this.okButton, this.cancelButton });
			Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>Whether the rows come from the DradaVan import (its rows are named by system).</summary>
		public bool IsDradaVan { get; set; }

		/// <summary>The system name of each row of Infos, by index.</summary>
		public IList<string> SystemNames { get; set; }

		/// <summary>The part numbers that no parts set holds: their rows are not placed.</summary>
		public IList<string> NotFoundPartsNumbers { get; set; }

		/// <summary>The rows: set before showing; after OK, the rows to place.</summary>
		public PartsArrangementInfos Infos
		{
			get { return this.infos; }
			set { this.infos = value ?? new PartsArrangementInfos(); }
		}

		/// <summary>The drawing's floors become the floor column's choices.</summary>
		public void SetFloorAndRooms(Command command)
		{
			this.floorColumn.Items.Clear();
			this.floorColumn.Items.AddRange(command.FloorHeightSetting.GetNamesArray());
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			this.grid.Rows.Clear();
			for (int i = 0; i < this.infos.Count; i++)
			{
				PartsArrangementInfo info = this.infos[i];
				bool found = this.NotFoundPartsNumbers == null || !this.NotFoundPartsNumbers.Contains(info.PartsNumber);
				string systemName = (this.SystemNames != null && i < this.SystemNames.Count) ? this.SystemNames[i] : "";
				if (!string.IsNullOrEmpty(info.BaseFloorName) && !this.floorColumn.Items.Contains(info.BaseFloorName))
				{
					this.floorColumn.Items.Add(info.BaseFloorName);
				}
				int row = this.grid.Rows.Add(found, systemName, info.PartsNumber, info.PartsName,
					string.IsNullOrEmpty(info.BaseFloorName) ? null : info.BaseFloorName, info.RoomName, info.Count.ToString());
				this.grid.Rows[row].Cells[ColumnPlace].ReadOnly = !found;
			}
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			this.grid.EndEdit();
			var result = new PartsArrangementInfos();
			for (int i = 0; i < this.infos.Count && i < this.grid.Rows.Count; i++)
			{
				DataGridViewRow row = this.grid.Rows[i];
				if (!(row.Cells[ColumnPlace].Value is bool place) || !place)
				{
					continue;
				}
				int count;
				if (!int.TryParse(Convert.ToString(row.Cells[ColumnCount].Value), out count) || count <= 0)
				{
					continue;
				}
				PartsArrangementInfo info = this.infos[i];
				info.BaseFloorName = Convert.ToString(row.Cells[ColumnFloor].Value);
				info.RoomName = Convert.ToString(row.Cells[ColumnRoom].Value);
				info.Count = count;
				result.Add(info);
			}
			this.infos = result;
			this.DialogResult = DialogResult.OK;
		}
	}
}
