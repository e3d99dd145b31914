using System;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
	/// <summary>
	/// 部屋諸元パネル: the classifications of the room specification settings to choose from, and
	/// the grid of their rooms.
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
			public ClassificationData(string name, uint externalID, int index)
			{
				Name = name;
				ExternalID = externalID;
				Index = index;
			}

			public string Name { get; }

			public uint ExternalID { get; }

			public int Index { get; }

			public override string ToString() => Name;
		}

		private readonly ComboBox classificationComboBox;
		private readonly DataGridView roomGridView;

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
			};
			Controls.Add(roomGridView);
			Controls.Add(classificationComboBox);
		}

		/// <summary>
		/// The classification names of the settings.
		/// </summary>
		public string[] Classifications
		{
			get
			{
				var names = new string[classificationComboBox.Items.Count];
				classificationComboBox.Items.CopyTo(names, 0);
				return names;
			}
		}

		/// <summary>
		/// The classification chosen, -1 for none.
		/// </summary>
		public int ClassificationSelectedIndex => classificationComboBox.SelectedIndex;

		/// <summary>
		/// Lists the document's classifications, keeping the choice when it still exists.
		/// </summary>
		public void Initialize(Document document)
		{
			string selected = classificationComboBox.SelectedItem as string;
			classificationComboBox.Items.Clear();
			RoomSpecificationSettings settings = document.RoomSpecificationSettings;
			for (int i = 0; i < settings.Count; i++)
			{
				classificationComboBox.Items.Add(settings[i].Classification);
			}
			int index = selected != null ? classificationComboBox.Items.IndexOf(selected) : -1;
			classificationComboBox.SelectedIndex = index >= 0 ? index : (classificationComboBox.Items.Count > 0 ? 0 : -1);
		}
	}
}
