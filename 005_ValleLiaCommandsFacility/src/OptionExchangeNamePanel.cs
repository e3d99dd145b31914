using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 品番切り替え (the drawing's exchange name settings, as a page of the settings dialog and
	/// inside ExchangeNameSettingDialog): one table a kind of part (配管, 継手, 弁類, さや管,
	/// さや管部材, 防火区画処理キット, UB貫通キット), a row a part by its full parts ID with the popular
	/// name, name and part number shown for it. Rows can be edited, added and removed; the other
	/// values of a setting are kept as they were.
	/// </summary>
	public class OptionExchangeNamePanel : UserControl, ILocalSettingsPanel
	{
		private static readonly string[] KindNames = { "配管", "継手", "弁類", "さや管", "さや管部材", "防火区画処理キット", "UB貫通キット" };

		private readonly TabControl tabControl;
		private readonly List<DataGridView> grids = new List<DataGridView>();
		private ExchangeNameSettings settings = new ExchangeNameSettings();
		private bool isEdited;
		private bool isFilling;

		public OptionExchangeNamePanel()
		{
			this.tabControl = new TabControl { Dock = DockStyle.Fill };
			foreach (string kindName in KindNames)
			{
				DataGridView grid = new DataGridView
				{
					Dock = DockStyle.Fill,
					AllowUserToAddRows = true,
					AllowUserToDeleteRows = true,
					RowHeadersVisible = false,
					AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
				};
				grid.Columns.Add("PartsID", "部品ID");
				grid.Columns.Add("PopularName", "通称");
				grid.Columns.Add("Name", "名称");
				grid.Columns.Add("PartsName", "品番");
				grid.CellValueChanged += (s, e) => this.MarkEdited();
				grid.UserDeletedRow += (s, e) => this.MarkEdited();
				TabPage page = new TabPage(kindName);
				page.Controls.Add(grid);
				this.tabControl.TabPages.Add(page);
				this.grids.Add(grid);
			}
			this.Controls.Add(this.tabControl);
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		}

		private void MarkEdited()
		{
			if (!this.isFilling)
			{
				this.isEdited = true;
			}
		}

		/// <summary>True once a name was changed, added or removed since the last import.</summary>
		public bool IsEdited
		{
			get { return this.isEdited; }
		}

		private static Dictionary<string, ValleLia.Tools.ExchangeNameSetting>[] Kinds(ExchangeNameSettings s)
		{
			return new[] { s.Pipes, s.Joints, s.Valves, s.SayaKan, s.CeilingCap, s.Fireproof, s.UBpenet };
		}

		/// <summary>Shows the given settings (a copy is edited).</summary>
		public void SetSettings(ExchangeNameSettings source)
		{
			this.settings = (source != null) ? source.Clone() : new ExchangeNameSettings();
			this.isFilling = true;
			Dictionary<string, ValleLia.Tools.ExchangeNameSetting>[] kinds = Kinds(this.settings);
			for (int i = 0; i < kinds.Length; i++)
			{
				DataGridView grid = this.grids[i];
				grid.Rows.Clear();
				foreach (KeyValuePair<string, ValleLia.Tools.ExchangeNameSetting> item in kinds[i])
				{
					int row = grid.Rows.Add(item.Key, item.Value?.PopularName, item.Value?.Name, item.Value?.PartsName);
					grid.Rows[row].Tag = item.Value;
				}
			}
			this.isFilling = false;
			this.isEdited = false;
		}

		/// <summary>The settings as the tables now stand.</summary>
		public ExchangeNameSettings GetCurrentSettings()
		{
			ExchangeNameSettings result = this.settings.Clone();
			Dictionary<string, ValleLia.Tools.ExchangeNameSetting>[] kinds = Kinds(result);
			for (int i = 0; i < kinds.Length; i++)
			{
				kinds[i].Clear();
				foreach (DataGridViewRow row in this.grids[i].Rows)
				{
					string partsID = row.Cells[0].Value as string;
					if (row.IsNewRow || string.IsNullOrEmpty(partsID))
					{
						continue;
					}
					ValleLia.Tools.ExchangeNameSetting setting = (row.Tag is ValleLia.Tools.ExchangeNameSetting original) ? original.Clone() : new ValleLia.Tools.ExchangeNameSetting();
					setting.PopularName = row.Cells[1].Value as string ?? "";
					setting.Name = row.Cells[2].Value as string ?? "";
					setting.PartsName = row.Cells[3].Value as string ?? "";
					kinds[i][partsID] = setting;
				}
			}
			return result;
		}

		/// <summary>True when a listed part lacks its popular name, name or part number.</summary>
		public bool HasEmptyNames()
		{
			foreach (DataGridView grid in this.grids)
			{
				foreach (DataGridViewRow row in grid.Rows)
				{
					if (row.IsNewRow || string.IsNullOrEmpty(row.Cells[0].Value as string))
					{
						continue;
					}
					for (int i = 1; i <= 3; i++)
					{
						if (string.IsNullOrEmpty(row.Cells[i].Value as string))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		public void ImportSettings(SettingsProvider documentSettings)
		{
			ExchangeNameSettings loaded = new ExchangeNameSettings();
			if (documentSettings != null)
			{
				loaded.Load(documentSettings);
			}
			this.SetSettings(loaded);
		}

		public void ExportSettings(SettingsProvider documentSettings)
		{
			if (documentSettings != null)
			{
				this.GetCurrentSettings().Save(documentSettings);
			}
		}

		#region ILocalSettingsPanel

		public virtual void ImportSettings(ValleLia.Application.LocalSettingsData data)
		{
			this.ImportSettings(data.DocumentSettings);
		}

		public virtual void ExportSettings(ValleLia.Application.LocalSettingsData data, LocalSettingsStatus status)
		{
			this.ExportSettings(data.DocumentSettings);
		}

		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
		}

		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}

		#endregion
	}
}
