namespace ValleLia.Shading
{
	using System.Windows.Forms;

	/// <summary>
	/// The pop-up menu of the markup items in the shading panel; the panel fills it with the
	/// commands for the selection or for the tool in use. While it is open the panel keeps the
	/// item being drawn or moved (the pointer leaving the panel for the menu is no cancel).
	/// </summary>
	public class ShadingMarkupContextForm : ContextMenuStrip
	{
	}
}
