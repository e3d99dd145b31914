namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Joint options panel of the fabrication numbering command (number the joint before / after).
	/// The same panel as the Y numbering command's: it takes that panel's controls and settings.
	/// </summary>
	public class FabricateNumberingPanel3 : YFabricateNumberingPanel3
	{
		public FabricateNumberingPanel3(bool isPipeFabricate) : base(isPipeFabricate)
		{
		}
	}
}
