using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
	/// <summary>
	/// 換気・圧力損失シミュレーションパネル: a page for the pipe systems, one for the duct systems
	/// (SimulationMainSystemPanel each) and one for the smoke exhaust system groups
	/// (SimulationMainSystemGroupPanel). It also holds the cell that waits for a name picked from
	/// the drawing (the spuit command).
	/// </summary>
	public class SimulationPanel : UserControl
	{
		private readonly TabControl tabControl;
		private DataGridViewCell spuitCell;

		public SimulationPanel()
		{
			tabControl = new TabControl { Dock = DockStyle.Fill };
			Controls.Add(tabControl);
		}

		/// <summary>
		/// Whether Initialize has built the pages; the sub panels do nothing before.
		/// </summary>
		public bool IsInitializedPanel { get; private set; }

		public void Initialize(Document document)
		{
			tabControl.TabPages.Clear();
			AddPage("配管", SimulationClassification.PipeResistance, new SimulationMainSystemPanel(document, document.get_SimulationDocument(SimulationClassification.PipeResistance), this));
			AddPage("ダクト", SimulationClassification.DuctPressureLoss, new SimulationMainSystemPanel(document, document.get_SimulationDocument(SimulationClassification.DuctPressureLoss), this));
			AddPage("排煙", SimulationClassification.SmokeExhaust, new SimulationMainSystemGroupPanel(document, this, SimulationClassification.SmokeExhaust));
			IsInitializedPanel = true;
		}

		private void AddPage(string text, SimulationClassification classification, Control panel)
		{
			var page = new TabPage(text) { Tag = classification };
			panel.Dock = DockStyle.Fill;
			page.Controls.Add(panel);
			tabControl.TabPages.Add(page);
		}

		/// <summary>
		/// The classification of the page shown (Unknown before Initialize).
		/// </summary>
		public SimulationClassification SelectedSimulationClassification
		{
			get
			{
				TabPage page = tabControl.SelectedTab;
				return page != null ? (SimulationClassification)page.Tag : SimulationClassification.Unknown;
			}
		}

		/// <summary>
		/// The cell that takes the name the spuit command picks next.
		/// </summary>
		public void SimulationSetSpuitCell(DataGridViewCell cell)
		{
			spuitCell = cell;
		}

		/// <summary>
		/// Writes the picked name into the waiting cell (once).
		/// </summary>
		public void SimulationSetSpuitData(string value)
		{
			if (spuitCell != null && spuitCell.DataGridView != null)
			{
				spuitCell.Value = value;
			}
			spuitCell = null;
		}

		/// <summary>
		/// The pages are locked while the spuit command picks from the drawing.
		/// </summary>
		public void SimulationLockBySpuit()
		{
			tabControl.Enabled = false;
		}

		public void SimulationUnlockBySpuit()
		{
			tabControl.Enabled = true;
		}
	}
}
