using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands
{
	/// <summary>
	/// Debug panel "SupportSelectionTable": shows which support selection table the selected
	/// supports were chosen from. The property command calls SelectSupport with the table name
	/// of the selection ("Multiple" when the supports name different tables); the panel lists
	/// every table name it has been given and highlights the current one.
	/// </summary>
	public class SupportSelectionTablePanel : UserControl
	{
		private readonly Label labelCurrent;
		private readonly ListBox listBoxTables;

		public SupportSelectionTablePanel()
		{
			labelCurrent = new Label { Dock = DockStyle.Top, Height = 20, TextAlign = ContentAlignment.MiddleLeft, Text = "選定表:" };
			listBoxTables = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false, Sorted = true };
			Controls.Add(listBoxTables);
			Controls.Add(labelCurrent);
			Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>The table name last given to SelectSupport; null before any.</summary>
		public string SelectedTable { get; private set; }

		/// <summary>
		/// Shows item as the selection table of the selected supports: it is added to the list
		/// when new and becomes the highlighted entry.
		/// </summary>
		public void SelectSupport(string item)
		{
			if (string.IsNullOrEmpty(item))
			{
				return;
			}
			SelectedTable = item;
			labelCurrent.Text = "選定表: " + item;
			int index = listBoxTables.Items.IndexOf(item);
			if (index < 0)
			{
				index = listBoxTables.Items.Add(item);
			}
			listBoxTables.SelectedIndex = index;
		}
	}
}
