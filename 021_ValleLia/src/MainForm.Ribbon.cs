using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Forms;

namespace ValleLia {
	/// <summary>
	/// The ribbon's fixed pages, built from the ribbon panels of the program: home, display,
	/// architecture, duct, fabrication and the beta commands; the worksharing page is kept aside
	/// and shown while a worksharing drawing is active (VisibleRibbonWorksharingPage).
	/// </summary>
	public partial class MainForm {
		// The fixed pages of the ribbon, taken off again when the mode changes.
		private readonly List<RibbonPage> fixedRibbonPages = new List<RibbonPage>();

		/// <summary>
		/// Puts the fixed pages on the ribbon (after Load, before the custom ones), for the mode in
		/// force: the electric mode has no fabrication page.
		/// </summary>
		private void InitializeRibbon() {
			foreach (RibbonPage page in fixedRibbonPages) {
				ribbon.Remove(page.Name);
				page.Dispose();
			}
			fixedRibbonPages.Clear();

			AddRibbonPage("Home", "ホーム", new RibbonViewerHomeToolWindowPanel(), new RibbonViewerHomeConfirmationPanel());
			AddRibbonPage("Display", "表示", new RibbonDisplayWindowPanel(), new RibbonDisplayShadingPanel());
			AddRibbonPage("Architecture", "建築", new RibbonArchitectureFloorPanel());
			AddRibbonPage("Duct", "ダクト", new RibbonDuctTracePanel());
			if (!Application.ElectricMode)
				AddRibbonPage("Fabricate", "加工", new RibbonYFabricatePipePanel(), new RibbonYFabricateDuctPanel(), new RibbonYFabricateSpiralDuctPanel(), new RibbonYFabricateDuctForRentalPanel());
			if (Application.Debug)
				AddRibbonPage("Beta", "ベータ", new RibbonBetaAutomaticConnectionPanel(), new RibbonBetaAutomaticRoutePanel());

			if (ribbonWorksharingPage == null) {
				ribbonWorksharingPage = new RibbonPage();
				ribbonWorksharingPage.Name = "Worksharing";
				ribbonWorksharingPage.Text = "共同作業";
				ribbonWorksharingPage.AddToLeft(new RibbonWorksharingFilePanel());
			}
		}

		private void AddRibbonPage(string name, string text, params Control[] panels) {
			RibbonPage page = new RibbonPage();
			page.Name = name;
			page.Text = text;
			foreach (Control panel in panels)
				page.AddToLeft(panel);
			ribbon.Add(page);
			fixedRibbonPages.Add(page);
		}
	}
}
