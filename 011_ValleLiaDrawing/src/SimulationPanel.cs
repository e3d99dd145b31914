using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
	/// <summary>
	/// 換気・圧力損失シミュレーションパネル: a page for the pipe systems, one for the duct systems and
	/// one for the smoke exhaust systems, each showing the system (SimulationMainSystemPanel) or the
	/// group (SimulationMainSystemGroupPanel) its document has selected, and a page for the smoke
	/// exhaust areas. It also holds the cell that waits for a name picked from the drawing (the
	/// spuit command).
	/// </summary>
	public class SimulationPanel : UserControl
	{
		/// <summary>
		/// The system selector was clicked (a route selection in progress ends).
		/// </summary>
		public event EventHandler SimulationSelectButtonClicked;

		/// <summary>
		/// Another page was shown: the route selection of the page left ends.
		/// </summary>
		public event EventHandler SimulationSelRouteCommandEnd;

		/// <summary>
		/// A checked system add button (single or multi) was clicked again.
		/// </summary>
		public event EventHandler SimulationSystemAddButtonCheckOff;

		/// <summary>
		/// A checked interval text button was clicked again.
		/// </summary>
		public event EventHandler SimulationTextButtonClicked;

		/// <summary>
		/// One classification: its document, the selector showing the selected system or group,
		/// and the panel of a system or of a group, whichever is selected.
		/// </summary>
		private class Page
		{
			public SimulationClassification Classification;
			public SimulationDocument Document;
			public Button ComboBox;
			public SimulationMainSystemPanel SystemPanel;
			public SimulationMainSystemGroupPanel GroupPanel;
		}

		private readonly TabControl tabControl;
		private readonly List<Page> pages = new List<Page>();
		private SimulationMainSmokeExhaustAreaSettingPanel areaSettingPanel;
		private Document document;
		private DataGridViewCell spuitCell;

		public SimulationPanel()
		{
			tabControl = new TabControl { Dock = DockStyle.Fill };
			tabControl.SelectedIndexChanged += TabControl_SelectedIndexChanged;
			Controls.Add(tabControl);
		}

		/// <summary>
		/// Whether Initialize has built the pages; the sub panels do nothing before.
		/// </summary>
		public bool IsInitializedPanel { get; private set; }

		/// <summary>
		/// A page for each classification, by the names the database gives its documents under,
		/// and one for the smoke exhaust areas.
		/// </summary>
		public void Initialize(Document document)
		{
			this.document = document;
			IsInitializedPanel = false;
			tabControl.TabPages.Clear();
			pages.Clear();
			AddPage("配管", SimulationClassification.LiftingHeight);
			AddPage("ダクト", SimulationClassification.StaticPressure);
			AddPage("排煙", SimulationClassification.SmokeExhaust);
			areaSettingPanel = new SimulationMainSmokeExhaustAreaSettingPanel(document) { Dock = DockStyle.Fill };
			var areaPage = new TabPage("排煙区画");
			areaPage.Controls.Add(areaSettingPanel);
			tabControl.TabPages.Add(areaPage);
			IsInitializedPanel = true;
			SimulationUpdatePanel();
		}

		private void AddPage(string text, SimulationClassification classification)
		{
			var page = new Page { Classification = classification, Document = document.get_SimulationDocument(classification) };
			page.SystemPanel = new SimulationMainSystemPanel(document, page.Document, this) { Dock = DockStyle.Fill };
			page.SystemPanel.AcquireParameters();
			page.SystemPanel.SystemAddButtonCheckOff += (s, e) => SimulationSystemAddButtonCheckOff?.Invoke(s, e);
			page.SystemPanel.SimulationTextButtonClicked += (s, e) => SimulationTextButtonClicked?.Invoke(s, e);
			page.GroupPanel = new SimulationMainSystemGroupPanel(document, this, classification) { Dock = DockStyle.Fill };
			page.GroupPanel.SystemMultiAddButtonCheckOff += (s, e) => SimulationSystemAddButtonCheckOff?.Invoke(s, e);
			page.GroupPanel.SystemMultiAddButtonClicked += (s, e) =>
			{
				page.GroupPanel.SimulationSetSelRouteButtonChecked(true);
				document.OnCommand("Cmd.Facility.SimulationSystemAdd|" + classification.ToString() + "|Multi");
			};
			page.GroupPanel.SystemLinkClicked += (s, systemId) =>
			{
				page.Document.SelectedID = systemId;
				ShowSelection(page);
			};
			page.GroupPanel.SystemDeleteButtonClicked += (s, e) =>
			{
				page.GroupPanel.ClearRubbers();
				foreach (SimulationSystem system in page.GroupPanel.SelectedSystems)
				{
					page.Document.RemoveSystem(system.ID);
				}
				document.SetDirtyOfCalculations();
				UpdateList(page, false);
			};
			page.ComboBox = new Button { Dock = DockStyle.Top, TextAlign = ContentAlignment.MiddleLeft };
			page.ComboBox.Click += (s, e) => ShowDropDown(page);
			var tabPage = new TabPage(text) { Tag = page };
			tabPage.Controls.Add(page.SystemPanel);
			tabPage.Controls.Add(page.GroupPanel);
			tabPage.Controls.Add(page.ComboBox);
			tabControl.TabPages.Add(tabPage);
			pages.Add(page);
		}

		/// <summary>
		/// The page shown when it is a classification's (null on the smoke exhaust area page).
		/// </summary>
		private Page SelectedPage
		{
			get
			{
				TabPage page = tabControl.SelectedTab;
				return page != null ? page.Tag as Page : null;
			}
		}

		/// <summary>
		/// The classification of the page shown (Unknown before Initialize and on the area page).
		/// </summary>
		public SimulationClassification SelectedSimulationClassification
		{
			get { return SelectedPage != null ? SelectedPage.Classification : SimulationClassification.Unknown; }
		}

		/// <summary>
		/// The document of the page shown (null before Initialize and on the area page).
		/// </summary>
		public SimulationDocument SelectedSimulationDocument
		{
			get { return SelectedPage != null ? SelectedPage.Document : null; }
		}

		/// <summary>
		/// Whether the shown system's intervals sum up the same parts in one row.
		/// </summary>
		public bool IsSumSameParts
		{
			get { return SelectedPage == null || SelectedPage.SystemPanel.IsSumSameParts; }
		}

		/// <summary>
		/// The systems listed for the shown group; filterChecked: only the checked ones.
		/// </summary>
		public List<SimulationSystem> GetSelectedSystems(bool filterChecked)
		{
			return SelectedPage != null ? SelectedPage.GroupPanel.GetSystems(filterChecked) : new List<SimulationSystem>();
		}

		/// <summary>
		/// Checks these systems in the list of the group that holds them all, and shows that page.
		/// </summary>
		public void SetSystemCheckIds(UInt32Collection systemIds)
		{
			foreach (Page page in pages)
			{
				SimulationSystemGroup group = page.Document.SelectedSystemGroup;
				List<SimulationSystem> systems = group != null && page.Document.SelectedSystem == null ? page.Document.GetSystemsInGroup(group.ID) : null;
				if (systems != null && systemIds.All(id => systems.Exists(system => system.ID == id)))
				{
					tabControl.SelectedIndex = pages.IndexOf(page);
					page.GroupPanel.SetSystemCheckIds(systemIds);
					return;
				}
			}
		}

		/// <summary>
		/// Shows on every page what its document has selected, a system or a group.
		/// </summary>
		public void SimulationUpdatePanel()
		{
			foreach (Page page in pages)
			{
				ShowSelection(page);
			}
		}

		private void ShowSelection(Page page)
		{
			bool group = page.Document.SelectedSystem == null;
			page.SystemPanel.ClearRubbers();
			page.GroupPanel.ClearRubbers();
			page.SystemPanel.Visible = !group;
			page.GroupPanel.Visible = group;
			SetComboBox(page);
			UpdateList(page, false);
		}

		/// <summary>
		/// Lists again the shown system's intervals or the shown group's systems, and their rubbers
		/// (intervalOnly: the selected rows' circles are kept).
		/// </summary>
		public void SimulationUpdateList(bool intervalOnly = false)
		{
			if (SelectedPage != null)
			{
				UpdateList(SelectedPage, intervalOnly);
			}
		}

		private void UpdateList(Page page, bool intervalOnly)
		{
			if (page.Document.SelectedSystem != null)
			{
				page.SystemPanel.SetSystem(page.Document.SelectedID);
				page.SystemPanel.UpdateRubbers(intervalOnly);
			}
			else
			{
				page.GroupPanel.SetSystemGroup(page.Document);
				page.GroupPanel.UpdateAllRubbers();
			}
		}

		/// <summary>
		/// Draws again the rubbers of the shown system or group.
		/// </summary>
		public void SimulationUpdateRubber()
		{
			if (SelectedPage != null && SelectedPage.Document.SelectedSystem != null)
			{
				SelectedPage.SystemPanel.UpdateAllRubbers();
			}
			else if (SelectedPage != null)
			{
				SelectedPage.GroupPanel.UpdateAllRubbers();
			}
		}

		/// <summary>
		/// Takes away the rubbers and fixed colours of the shown system or group.
		/// </summary>
		public void SimulationClearRubber()
		{
			if (SelectedPage != null)
			{
				SelectedPage.SystemPanel.ClearRubbers();
				SelectedPage.GroupPanel.ClearRubbers();
			}
		}

		/// <summary>
		/// Writes the selected system's or group's name on each page's selector.
		/// </summary>
		public void SimulationSetComboBox()
		{
			foreach (Page page in pages)
			{
				SetComboBox(page);
			}
		}

		private static void SetComboBox(Page page)
		{
			SimulationSystem system = page.Document.SelectedSystem;
			SimulationSystemGroup group = page.Document.SelectedSystemGroup;
			page.ComboBox.Text = system != null ? system.Name : (group != null ? group.Name : string.Empty);
		}

		private void ShowDropDown(Page page)
		{
			SimulationSelectButtonClicked?.Invoke(this, EventArgs.Empty);
			var dropDown = new SimulationMainSystemDropDown(page.Document);
			dropDown.CalcBounds(page.ComboBox.RectangleToScreen(page.ComboBox.ClientRectangle));
			dropDown.ItemSelected += (s, id) =>
			{
				page.Document.SelectedID = id;
				ShowSelection(page);
			};
			dropDown.Show(this);
		}

		private void TabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			SimulationSelRouteCommandEnd?.Invoke(this, EventArgs.Empty);
			foreach (Page page in pages)
			{
				page.SystemPanel.ClearRubbers();
				page.GroupPanel.ClearRubbers();
			}
			SimulationUpdateList();
		}

		public void SimulationSetSelRouteButtonChecked(bool value)
		{
			foreach (Page page in pages)
			{
				page.SystemPanel.SimulationSetSelRouteButtonChecked(value);
				page.GroupPanel.SimulationSetSelRouteButtonChecked(value);
			}
		}

		public void SimulationSetTextButtonChecked(bool value)
		{
			foreach (Page page in pages)
			{
				page.SystemPanel.SimulationSetTextButtonChecked(value);
			}
		}

		/// <summary>
		/// Whether the pipe (lifting height) page is shown.
		/// </summary>
		public bool SimulationIsLiftingHeightMode()
		{
			return SelectedSimulationClassification == SimulationClassification.LiftingHeight;
		}

		/// <summary>
		/// Whether the duct (static pressure) page is shown.
		/// </summary>
		public bool SimulationIsStaticPressureMode()
		{
			return SelectedSimulationClassification == SimulationClassification.StaticPressure;
		}

		/// <summary>
		/// Takes away the highlight of the smoke exhaust area page's selected outlet and areas.
		/// </summary>
		public void SimulationSmokeExhaustClearRubber()
		{
			areaSettingPanel.HideSelectRubber();
		}

		/// <summary>
		/// Highlights an outlet, its area and the adjacent areas as the smoke exhaust area page does.
		/// </summary>
		public void SimulationSmokeExhaustShowRubber(EntityKey rubberEntity, uint smokeExhaustAreaId, List<uint> adjacentAreaIds, bool isLookAt)
		{
			areaSettingPanel.ShowSelectRubber(rubberEntity, smokeExhaustAreaId, adjacentAreaIds, isLookAt);
		}

		/// <summary>
		/// Shows the smoke exhaust area page with the row of that area selected.
		/// </summary>
		public void SimulationSetSelectedSmokeExhaustAreaID(uint smokeExhaustAreaId, bool isEnabledLookAt)
		{
			tabControl.SelectedIndex = pages.Count;
			areaSettingPanel.SetSelectedSmokeExhaustAreaID(smokeExhaustAreaId, isEnabledLookAt);
		}

		/// <summary>
		/// Shows the smoke exhaust area page with the row of that outlet selected.
		/// </summary>
		public void SimulationSetSelectedDiffuserEntityKey(EntityKey entityKey, bool isEnabledLookAt)
		{
			tabControl.SelectedIndex = pages.Count;
			areaSettingPanel.SetSelectedDiffuserEntityKey(entityKey, isEnabledLookAt);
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
