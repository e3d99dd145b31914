using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// A control placed on a tab page of the parts tree's view tabs (SpotPartsCtrlTree.tabControlView)
	/// that takes part in the tree's selection: it is filled from the selected part, cleared with
	/// the selection and checked before the part is placed.
	/// </summary>
	public interface ISpotPartsCtrlTreeTabPage
	{
		/// <summary>The messages of what is not valid on the page; empty when all is valid.</summary>
		StringCollection IsValid();

		/// <summary>Clears the page when the selection is reset.</summary>
		void SelectedPartsItemReset();

		/// <summary>Fills the page from the selected part.</summary>
		void SetPartsItemData(PartsItem partsItem);
	}
}
