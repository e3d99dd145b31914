/*
 * Shows the systems of one simulation group in a grid. Rows carry their SimulationSystem in Tag,
 * and the rows' check boxes decide what GetSystems returns. Bulk updates set the settingRows flag,
 * so per-cell events stay silent, then raise SystemSelectionChanged once. Link clicks and the
 * delete menu are passed on as events for the owner to handle.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
	/// <summary>
	/// The systems of the selected simulation group as a checked list: name (a link to the
	/// system), total pressure, flow and maximum flow speed (a link to where it occurs), and for
	/// smoke exhaust the fan code of the group above the list.
	/// </summary>
	public class SimulationMainSystemGroupListPanel : UserControl
	{
		/// <summary>
		/// The handler receives the system ID taken from the clicked row's Tag.
		/// </summary>
		public delegate void SystemLinkClickedEventHandler(object sender, uint systemId);

		public event EventHandler SystemSelectionChanged;
		public event SystemLinkClickedEventHandler SystemLinkClicked;
		public event SystemLinkClickedEventHandler MaxFlowSpeedLinkClicked;
		public event EventHandler SystemDeleteClicked;
		public event EventHandler FanCodeChanged;
		public event EventHandler FilterUpdated;

		/// <summary>
		/// These indexes must match the order of the Columns.Add calls in the constructor;
		/// reordering the columns there means updating these values.
		/// </summary>
		private const int CheckColumn = 0, NameColumn = 1, PressureColumn = 2, FlowColumn = 3, SpeedColumn = 4;

		private readonly SimulationClassification classification;
		private readonly DataGridView systemGridView;
		private readonly TextBox fanCodeTextBox;
		/// <summary>
		/// True while code, not the user, writes cells or the fan code; it stops CellValueChanged
		/// and TextChanged from raising events during those writes.
		/// </summary>
		private bool settingRows;

		public SimulationMainSystemGroupListPanel(Document document, string parameterKey, bool showFanCode, SimulationClassification classification)
		{
			this.classification = classification;
			// Pipe classifications use kPa and the pipe flow unit in the headers; all others use
			// Pa and the duct flow unit.
			bool pipe = IsPipe;
			string pressureUnit = pipe ? LanguageText.SimulationMainSystemGroupListPanel.TextKiloPascal : LanguageText.SimulationMainSystemGroupListPanel.TextPascal;
			string flowUnit = pipe ? LanguageText.SimulationMainSystemGroupListPanel.TextPipeFlowVolume : LanguageText.SimulationMainSystemGroupListPanel.TextDuctFlowVolume;
			systemGridView = new DataGridView
			{
				Dock = DockStyle.Fill,
				AllowUserToAddRows = false,
				AllowUserToDeleteRows = false,
				AllowUserToResizeRows = false,
				RowHeadersVisible = false,
				SelectionMode = DataGridViewSelectionMode.FullRowSelect,
				AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
			};
			systemGridView.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = string.Empty, FillWeight = 15 });
			systemGridView.Columns.Add(new DataGridViewLinkColumn { HeaderText = "系統", FillWeight = 60 });
			systemGridView.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = LanguageText.SimulationMainSystemGroupListPanel.Label01 + "(" + pressureUnit.Trim() + ")", ReadOnly = true, FillWeight = 40 });
			systemGridView.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = LanguageText.SimulationMainSystemGroupListPanel.Label02 + "(" + flowUnit.Trim() + ")", ReadOnly = true, FillWeight = 40 });
			systemGridView.Columns.Add(new DataGridViewLinkColumn { HeaderText = LanguageText.SimulationMainSystemGroupListPanel.Label03 + "(" + LanguageText.SimulationMainSystemGroupListPanel.TextFlowSpeed.Trim() + ")", FillWeight = 40 });
			systemGridView.CellContentClick += SystemGridView_CellContentClick;
			// A check box cell otherwise commits only when it loses focus; committing as soon as
			// it becomes dirty makes CellValueChanged fire on each click.
			systemGridView.CurrentCellDirtyStateChanged += (s, e) => { if (systemGridView.IsCurrentCellDirty) systemGridView.CommitEdit(DataGridViewDataErrorContexts.Commit); };
			systemGridView.CellValueChanged += SystemGridView_CellValueChanged;
			var menu = new ContextMenuStrip();
			menu.Items.Add(LanguageText.SimulationMainSystemGroupListPanel.SystemDelete, null, SystemDelete_Click);
			systemGridView.ContextMenuStrip = menu;
			Controls.Add(systemGridView);
			// The fan code box is visible only when requested and when the classification is one
			// of the two smoke exhaust kinds.
			fanCodeTextBox = new TextBox { Dock = DockStyle.Top, Visible = showFanCode && (classification == SimulationClassification.DuctSmokeExhaust || classification == SimulationClassification.SmokeExhaust) };
			fanCodeTextBox.TextChanged += (s, e) => { if (!settingRows) FanCodeChanged?.Invoke(this, e); };
			Controls.Add(fanCodeTextBox);
		}

		/// <summary>
		/// Pipe systems, named as their document names itself or as the database looks it up.
		/// </summary>
		private bool IsPipe
		{
			get { return classification == SimulationClassification.PipeResistance || classification == SimulationClassification.LiftingHeight; }
		}

		/// <summary>
		/// 排煙機記号 of the group shown.
		/// </summary>
		public string FanCode
		{
			get { return fanCodeTextBox.Text; }
			set
			{
				// The flag keeps this programmatic text change from raising FanCodeChanged.
				settingRows = true;
				fanCodeTextBox.Text = value;
				settingRows = false;
			}
		}

		/// <summary>
		/// The systems of the selected rows.
		/// </summary>
		public List<SimulationSystem> SelectedSystems
		{
			get
			{
				var systems = new List<SimulationSystem>();
				// Selection means the highlighted rows, not the checked ones; the order follows
				// the grid's SelectedRows collection.
				foreach (DataGridViewRow row in systemGridView.SelectedRows)
				{
					systems.Add((SimulationSystem)row.Tag);
				}
				return systems;
			}
		}

		/// <summary>
		/// The systems listed; with filterChecked only the checked ones.
		/// </summary>
		public List<SimulationSystem> GetSystems(bool filterChecked)
		{
			var systems = new List<SimulationSystem>();
			foreach (DataGridViewRow row in systemGridView.Rows)
			{
				// Only a boxed true passes this test; a null cell value, as in a row that was
				// never checked, counts as unchecked.
				if (!filterChecked || true.Equals(row.Cells[CheckColumn].Value))
				{
					systems.Add((SimulationSystem)row.Tag);
				}
			}
			return systems;
		}

		public List<SimulationSystem> GetSystems()
		{
			return GetSystems(true);
		}

		/// <summary>
		/// Lists the systems of the document's selected group (none when no group is selected),
		/// keeping the checks of the systems listed before.
		/// </summary>
		public void SetSystemGroup(SimulationDocument simulationDocument)
		{
			// The checked IDs are captured before the rows are cleared. For example, if 3 and 7
			// were checked and the new group holds 7 and 9, then 7 stays checked and 9 starts
			// unchecked.
			var checkedIds = new UInt32Collection();
			foreach (SimulationSystem system in GetSystems(true))
			{
				checkedIds.Add(system.ID);
			}
			settingRows = true;
			systemGridView.Rows.Clear();
			SimulationSystemGroup group = simulationDocument.SelectedSystemGroup;
			if (group != null)
			{
				bool pipe = IsPipe;
				foreach (SimulationSystem system in simulationDocument.GetSystemsInGroup(group.ID))
				{
					// The values go in column order and are formatted as "0.##", so 12.345 shows
					// as "12.35" and 4 shows as "4".
					int index = systemGridView.Rows.Add(checkedIds.Contains(system.ID), system.Name,
						system.TotalPressure.ToString("0.##"), system.get_FixtureFlowVolume(false).ToString("0.##"), system.MaxFlowSpeed.ToString("0.##"));
					systemGridView.Rows[index].Tag = system;
				}
			}
			settingRows = false;
			// Raised once after the rebuild, even if the checked set did not change.
			SystemSelectionChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Checks exactly the systems with these IDs; select: also selects their rows.
		/// </summary>
		public void SetSystemCheckIds(UInt32Collection systemIds, bool select)
		{
			settingRows = true;
			foreach (DataGridViewRow row in systemGridView.Rows)
			{
				// Rows whose ID is not in the collection are unchecked. With select set, the
				// selection is replaced so that it mirrors the checks.
				bool check = systemIds.Contains(((SimulationSystem)row.Tag).ID);
				row.Cells[CheckColumn].Value = check;
				if (select)
				{
					row.Selected = check;
				}
			}
			settingRows = false;
			SystemSelectionChanged?.Invoke(this, EventArgs.Empty);
		}

		private void SystemGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			// Clicks on the header row arrive with a RowIndex of -1.
			if (e.RowIndex < 0)
			{
				return;
			}
			var system = (SimulationSystem)systemGridView.Rows[e.RowIndex].Tag;
			// Only the two link columns raise events here; check box changes arrive through
			// CellValueChanged instead.
			if (e.ColumnIndex == NameColumn)
			{
				SystemLinkClicked?.Invoke(this, system.ID);
			}
			else if (e.ColumnIndex == SpeedColumn)
			{
				MaxFlowSpeedLinkClicked?.Invoke(this, system.ID);
			}
		}

		private void SystemGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (!settingRows && e.ColumnIndex == CheckColumn && e.RowIndex >= 0)
			{
				SystemSelectionChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		private void SystemDelete_Click(object sender, EventArgs e)
		{
			// Confirmation is asked only when rows are selected. The event carries no systems, so
			// handlers read SelectedSystems.
			if (SelectedSystems.Count != 0 && Application.MessageBox.Show(LanguageText.SimulationMainSystemGroupListPanel.MessageSystemDelete, null, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				SystemDeleteClicked?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
