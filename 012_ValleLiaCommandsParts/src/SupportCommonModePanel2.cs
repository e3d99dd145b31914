using static ValleLia.Application;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// The drawing mode panel of the support creation command: the mode panel of the support
	/// commands (re-selection of the neighbouring supports), with neither the allowed distance of
	/// the link command nor the automatic creation of the edit command, and the two choices the
	/// parts dialog of support creation (SupportCreatePartsDialog) saves: draw an insert, draw
	/// U-bolts.
	/// </summary>
	public class SupportCommonModePanel2 : SupportCommonModePanel
	{
		public SupportCommonModePanel2(string key)
			: base(key, false, false)
		{
		}

		/// <summary>An insert is drawn with each support (the parts dialog's insert button).</summary>
		public bool InsertChecked
		{
			get { return Parameters.GetBoolean("Cmd.Parts.SupportCreatePartsPanel.InsertButtonChecked", false); }
		}

		/// <summary>U-bolts are drawn with each support (the parts dialog's U-bolt button).</summary>
		public bool UBoltChecked
		{
			get { return Parameters.GetBoolean("Cmd.Parts.SupportCreatePartsPanel.UBoltButtonChecked", false); }
		}
	}
}
