namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Target panel (single / area / all) of the spiral duct fabrication numbering. The same panel
	/// as the Y numbering command's: it takes that panel's controls and settings.
	/// </summary>
	public class FabricateNumberingSpiralDuctPanel : YFabricateNumberingSpiralDuctPanel
	{
	}
}
