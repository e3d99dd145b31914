/*
 * Holds three display and check flags for creating fire compartments. The flags are kept in static
 * fields, so every instance of the panel reads and writes the same values. A setter that changes a
 * value raises CheckedChanged, but only on the instance it was called on.
 */
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 防火区画作成の表示設定: DivisionDisplay colours the walls and floors that can bound a
	/// compartment; CheckFireProtect / CheckSemiFireProtect are the fire-protection checks.
	/// CheckedChanged follows every change.
	/// </summary>
	public class FireCompartmentInfoPanel : UserControl
	{
		/// <summary>
		/// Because these fields are static, a newly built panel starts with whatever values were
		/// last set on any panel.
		/// </summary>
		private static bool divisionDisplayBackup = false;
		private static bool checkFireProtectBackup = false;
		private static bool checkSemiFireProtectBackup = false;

		public event EventHandler CheckedChanged;

		public FireCompartmentInfoPanel()
		{
			Text = "Display";
		}

		public bool DivisionDisplay
		{
			get { return divisionDisplayBackup; }
			// Setting the value it already holds raises no event.
			set { if (divisionDisplayBackup != value) { divisionDisplayBackup = value; RaiseCheckedChanged(); } }
		}

		public bool CheckFireProtect
		{
			get { return checkFireProtectBackup; }
			set { if (checkFireProtectBackup != value) { checkFireProtectBackup = value; RaiseCheckedChanged(); } }
		}

		public bool CheckSemiFireProtect
		{
			get { return checkSemiFireProtectBackup; }
			set { if (checkSemiFireProtectBackup != value) { checkSemiFireProtectBackup = value; RaiseCheckedChanged(); } }
		}

		private void RaiseCheckedChanged()
		{
			if (CheckedChanged != null)
				CheckedChanged(this, EventArgs.Empty);
		}
	}
}
