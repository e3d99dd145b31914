using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// The insert length settings dialog as the fabrication option panel opens it: the material
	/// dialog with no joints or pipes checked beforehand and its tree in its first state.
	/// </summary>
	public class PipeInsertLengthSettingsDialog : PipeInsertLengthForMaterialSettingsDialog
	{
		public PipeInsertLengthSettingsDialog(PartsSheets partsSheets, PipeInsertLengthSettings settings,
			string insertTypeName, string insertTypeNameMultiLang, string otherImageKey)
			: base(partsSheets, settings, insertTypeName, insertTypeNameMultiLang, otherImageKey,
				new List<string>(), new List<string>(), new Dictionary<string, bool>(), "")
		{
		}
	}
}
