using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// A page of the diffuser-with-box edit: filled from the selected diffusers, checked, and read
	/// back as the parts parameters of each diffuser.
	/// </summary>
	public interface IDiffuserWithBoxEditPanel
	{
		/// <summary>Fills the page from the diffusers; false, with the message, when it cannot.</summary>
		bool InitializePanel(Database database, List<DiffuserWithBoxEditItem> diffuserItems, string previousKey, ref string errorMessage);

		/// <summary>False, with the messages, when an entry of the page is not valid.</summary>
		bool IsValid(ref string[] invalidMessages);

		/// <summary>The parameters the page sets on the diffuser.</summary>
		SettingsProvider GetSpotPartsParameters(DiffuserWithBoxEditItem diffuserItem);
	}

	/// <summary>A page that chooses a part: the part chosen.</summary>
	public interface IDiffuserWithBoxEditPanelPartsItem
	{
		PartsItem GetPartsItem();
	}

	/// <summary>A page with a guide image of its parameters: the image key in the language given.</summary>
	public interface IDiffuserWithBoxEditPanelGuideImage
	{
		string GetParameterGuideImageKey(ref SpotPartsTreeLanguage language);
	}
}
