namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Target panel (single / area / all, and the duct types to number) of the duct fabrication
	/// numbering. The same panel as the Y numbering command's: it takes that panel's controls and
	/// settings.
	/// </summary>
	public class FabricateNumberingDuctTargetPanel : YFabricateNumberingDuctTargetPanel
	{
	}
}
