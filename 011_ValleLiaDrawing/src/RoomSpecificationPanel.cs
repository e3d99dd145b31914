using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
	/// <summary>
	/// 部屋諸元パネル: the classifications of the room specification settings to choose from, and
	/// the grid of their rooms (a row per room, or per equipment of the room, and a subtotal row
	/// after each group).
	/// </summary>
	public class RoomSpecificationPanel : UserControl
	{
		/// <summary>
		/// A classification as the document lists them (own settings and those of the external
		/// references): its shown name, the external ID (0 for the document's own) and its index in
		/// that document's settings.
		/// </summary>
		public class ClassificationData
		{
			public ClassificationData(string name, uint externalId, int roomSpecificationSettingsIndex)
			{
				Name = name;
				ExternalId = externalId;
				RoomSpecificationSettingsIndex = roomSpecificationSettingsIndex;
			}

			public string Name { get; }

			public uint ExternalId { get; }

			public int RoomSpecificationSettingsIndex { get; }

			public override string ToString() => Name;
		}

		private readonly ComboBox classificationComboBox;
		private readonly DataGridView roomGridView;
		private readonly Document document;

		/// <summary>
		/// The filter text of each classification (by classification name), applied to every
		/// column of the rows.
		/// </summary>
		private readonly Dictionary<string, string> filters = new Dictionary<string, string>();

		private FloorAndRoomValueList shownList;

		public RoomSpecificationPanel()
		{
			classificationComboBox = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
			roomGridView = new DataGridView
			{
				Dock = DockStyle.Fill,
				AllowUserToAddRows = false,
				AllowUserToDeleteRows = false,
				ReadOnly = true,
				RowHeadersVisible = false,
				SelectionMode = DataGridViewSelectionMode.FullRowSelect,
			};
			Controls.Add(roomGridView);
			Controls.Add(classificationComboBox);
			classificationComboBox.SelectedIndexChanged += (sender, e) =>
			{
				InitializeDataGridView();
				UpdateDataGridView();
			};
		}

		/// <summary>
		/// The panel of a document: the column settings of the classifications are the document's.
		/// </summary>
		public RoomSpecificationPanel(Document document) : this()
		{
			this.document = document;
		}

		/// <summary>
		/// Makes the values of the selected classification anew for UpdateDataGridView(); the
		/// owner of the panel sets it (the document's CreateRoomSpecificationValueList()).
		/// Without it the last list given is shown again.
		/// </summary>
		public Func<FloorAndRoomValueList> ValueListCreator { get; set; }

		/// <summary>
		/// The classifications listed.
		/// </summary>
		public ClassificationData[] Classifications
		{
			get
			{
				var items = new ClassificationData[classificationComboBox.Items.Count];
				classificationComboBox.Items.CopyTo(items, 0);
				return items;
			}
		}

		/// <summary>
		/// The classification chosen, -1 for none.
		/// </summary>
		public int ClassificationSelectedIndex => classificationComboBox.SelectedIndex;

		private ClassificationData SelectedClassification => classificationComboBox.SelectedItem as ClassificationData;

		/// <summary>
		/// Lists the classifications and chooses the one at selectedIndex; with -1 (or an index out
		/// of the list) the one of the name chosen before, else the first.
		/// </summary>
		public void Initialize(ClassificationData[] classifications, int selectedIndex = -1)
		{
			string selected = SelectedClassification?.Name;
			classificationComboBox.BeginUpdate();
			classificationComboBox.Items.Clear();
			classificationComboBox.Items.AddRange(classifications);
			classificationComboBox.EndUpdate();
			int index = selectedIndex;
			if (index < 0 || index >= classifications.Length)
			{
				index = Array.FindIndex(classifications, c => c.Name == selected);
			}
			if (index < 0 && classifications.Length > 0)
			{
				index = 0;
			}
			classificationComboBox.SelectedIndex = index;
			if (index < 0)
			{
				InitializeDataGridView();
			}
		}

		/// <summary>
		/// Lists the document's own classifications, keeping the choice when it still exists.
		/// </summary>
		public void Initialize(Document document)
		{
			RoomSpecificationSettings settings = document.RoomSpecificationSettings;
			var classifications = new ClassificationData[settings.Count];
			for (int i = 0; i < settings.Count; i++)
			{
				classifications[i] = new ClassificationData(settings[i].Classification, 0, i);
			}
			Initialize(classifications);
		}

		private RoomSpecificationSetting SelectedSetting
		{
			get
			{
				ClassificationData classification = SelectedClassification;
				return classification == null || document == null ? null
					: document.GetRoomSpecificationSettingWithExternal(classification.ExternalId, classification.RoomSpecificationSettingsIndex);
			}
		}

		private RoomSpecificationDataGridViewSetting SelectedGridSetting
		{
			get
			{
				ClassificationData classification = SelectedClassification;
				RoomSpecificationSetting setting = SelectedSetting;
				return setting == null ? null
					: document.GetRoomSpecificationDataGridViewSettingWithExternal(classification.ExternalId, setting.Classification);
			}
		}

		/// <summary>
		/// Makes the columns of the chosen classification (one per title, the widths as saved) and
		/// empties the rows.
		/// </summary>
		public void InitializeDataGridView()
		{
			roomGridView.Rows.Clear();
			roomGridView.Columns.Clear();
			shownList = null;
			RoomSpecificationSetting setting = SelectedSetting;
			if (setting == null)
			{
				return;
			}
			Dictionary<string, int> widths = SelectedGridSetting?.ColumnWidthDict;
			foreach (string title in setting.GetAllTitles())
			{
				int index = roomGridView.Columns.Add(title, title);
				if (widths != null && widths.TryGetValue(title, out int width) && width > 0)
				{
					roomGridView.Columns[index].Width = width;
				}
			}
		}

		/// <summary>
		/// Shows the values made anew for the chosen classification (see ValueListCreator).
		/// </summary>
		public void UpdateDataGridView()
		{
			FloorAndRoomValueList list = ValueListCreator?.Invoke() ?? shownList;
			if (list != null)
			{
				UpdateDataGridView(list);
			}
		}

		/// <summary>
		/// Shows the values: a row per room, one more per equipment beyond the first, and a
		/// subtotal row where the group changes (the list comes sorted by group). Rows the filter
		/// of the classification does not find are left out.
		/// </summary>
		public void UpdateDataGridView(FloorAndRoomValueList list)
		{
			shownList = list;
			roomGridView.Rows.Clear();
			if (roomGridView.Columns.Count == 0)
			{
				return;
			}
			string filter = GetFilter();
			for (int i = 0; i < list.Count; i++)
			{
				FloorAndRoomValue value = list[i];
				int rowCount = System.Math.Max(1, value.EquipmentCount);
				for (int row = 0; row < rowCount; row++)
				{
					var cells = new object[roomGridView.Columns.Count];
					bool found = string.IsNullOrEmpty(filter);
					for (int c = 0; c < cells.Length; c++)
					{
						string title = roomGridView.Columns[c].Name;
						string text = string.Empty;
						if (!value.TryGetEquipmentValue(title, row, ref text))
						{
							value.TryGetRoomValue(title, ref text);
						}
						cells[c] = text;
						found |= !string.IsNullOrEmpty(text) && text.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0;
					}
					if (found)
					{
						int index = roomGridView.Rows.Add(cells);
						roomGridView.Rows[index].Tag = value.KeyPair;
					}
				}
				if (i == list.Count - 1 || value.Group != list[i + 1].Group)
				{
					int index = roomGridView.Rows.Add();
					roomGridView.Rows[index].Cells[0].Value = value.Group + LanguageText.RoomSpecificationPanel.Text02;
				}
			}
		}

		private string GetFilter()
		{
			ClassificationData classification = SelectedClassification;
			return classification != null && filters.TryGetValue(classification.Name, out string filter) ? filter : null;
		}

		/// <summary>
		/// The filter text of the chosen classification.
		/// </summary>
		public string FilterText
		{
			get => GetFilter() ?? string.Empty;
			set
			{
				ClassificationData classification = SelectedClassification;
				if (classification != null)
				{
					filters[classification.Name] = value;
					UpdateDataGridView();
				}
			}
		}

		/// <summary>
		/// Gives the classification target the filter of source (a copied classification).
		/// </summary>
		public void CopyFilterSettings(string source, string target)
		{
			if (filters.TryGetValue(source, out string filter))
			{
				filters[target] = filter;
			}
			else
			{
				filters.Remove(target);
			}
		}

		/// <summary>
		/// The classification was renamed: its filter goes with it.
		/// </summary>
		public void ChangeClassificationOfFilterSettings(string oldClassification, string newClassification)
		{
			if (filters.TryGetValue(oldClassification, out string filter))
			{
				filters.Remove(oldClassification);
				filters[newClassification] = filter;
			}
		}

		/// <summary>
		/// Stores the column widths shown into the grid setting of the chosen classification.
		/// </summary>
		public void SaveDataGridViewColumnWidth()
		{
			RoomSpecificationDataGridViewSetting setting = SelectedGridSetting;
			if (setting != null)
			{
				SaveDataGridViewColumnWidth(setting);
			}
		}

		/// <summary>
		/// Stores the column widths shown into setting.
		/// </summary>
		public void SaveDataGridViewColumnWidth(RoomSpecificationDataGridViewSetting setting)
		{
			foreach (DataGridViewColumn column in roomGridView.Columns)
			{
				setting.ColumnWidthDict[column.Name] = column.Width;
			}
		}

		/// <summary>
		/// The floor and room of each selected row, each once.
		/// </summary>
		public FloorAndRoomKeyPair[] GetSelectedRooms()
		{
			var rooms = new List<FloorAndRoomKeyPair>();
			foreach (DataGridViewRow row in roomGridView.SelectedRows)
			{
				if (row.Tag is FloorAndRoomKeyPair pair && !rooms.Exists(r => r.Floor == pair.Floor && r.Room == pair.Room))
				{
					rooms.Add(pair);
				}
			}
			return rooms.ToArray();
		}
	}
}
