/*
 * Collects a system name and a group name for a new system or for systems being edited.
 * IsValidInput rejects empty names and names already used in the same group.
 * IsChangeSystemGroupName compares the group text with the first value set after the last reset.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
	/// <summary>
	/// The name and group of a new system, or of the systems being edited (with several, only
	/// the group can change). A new group name makes a new group.
	/// </summary>
	public class SimulationMainSystemNameDialog : InputDialogBase
	{
		private readonly SimulationDocument document;
		private readonly TextBox nameBox;
		private readonly ComboBox groupBox;
		private SimulationSystem editSystem;
		/// <summary>
		/// Null until SystemGroupName is first assigned after construction or after a SetEditMode
		/// reset; that first value becomes the baseline.
		/// </summary>
		private string originalGroupName;

		public SimulationMainSystemNameDialog(SimulationDocument document)
			: base(LanguageText.SimulationMainSystemNameDialog.Text01)
		{
			this.document = document;
			nameBox = AddTextRow("系統名", string.Empty, false);
			groupBox = AddRow("グループ", new ComboBox { DropDownStyle = ComboBoxStyle.DropDown });
			foreach (SimulationSystemGroup group in document.GetSortedSystemGroups(true))
			{
				groupBox.Items.Add(group.Name);
			}
		}

		public string SystemName
		{
			get { return nameBox.Text; }
			set { nameBox.Text = value; }
		}

		public string SystemGroupName
		{
			get { return groupBox.Text; }
			// The ?? keeps only the first assigned value as the original; later assignments change
			// just the text.
			set { groupBox.Text = value; originalGroupName = originalGroupName ?? value; }
		}

		/// <summary>
		/// Whether the group name is not the one the dialog started with.
		/// </summary>
		public bool IsChangeSystemGroupName => SystemGroupName != originalGroupName;

		public void SetEditMode(SimulationSystem system)
		{
			Text = LanguageText.SimulationMainSystemNameDialog.Text02;
			editSystem = system;
			SystemName = system.Name;
			// Cleared so that the group loaded on the next line becomes the baseline and not an
			// earlier value.
			originalGroupName = null;
			SystemGroupName = document.get_SystemGroup(system.GroupID).Name;
		}

		public void SetEditMode(HashSet<SimulationSystem> systems)
		{
			Text = LanguageText.SimulationMainSystemNameDialog.Text02;
			nameBox.Enabled = false;
			originalGroupName = null;
			// Takes the group of whichever system the set enumerates first. With an empty set the
			// original stays null while the text reads "", so IsChangeSystemGroupName is true.
			foreach (SimulationSystem system in systems)
			{
				SystemGroupName = document.get_SystemGroup(system.GroupID).Name;
				break;
			}
		}

		protected override bool IsValidInput()
		{
			// A disabled name box marks the several-systems mode, so no checks are made at all.
			if (!nameBox.Enabled)
			{
				return true;
			}
			if (string.IsNullOrWhiteSpace(SystemName))
			{
				Application.MessageBox.Show(LanguageText.SimulationMainSystemNameDialog.Message02, null, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			SimulationSystemGroup group = null;
			SimulationSystem existing = null;
			// A group name not found skips the duplicate check. Keeping the edited system's own
			// name passes, because the system found is editSystem itself.
			if (document.TryGetSystemGroup(SystemGroupName, ref group) && document.TryGetSystem(group.ID, SystemName, ref existing) && existing != editSystem)
			{
				Application.MessageBox.Show(string.Format(LanguageText.SimulationMainSystemNameDialog.Message01, SystemName, SystemGroupName), null, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			return true;
		}
	}
}
