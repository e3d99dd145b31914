namespace ValleLia.Commands.JWWdirect
{
	/// <summary>Which layers a layer list shows, numbered as the layer tabs are (Enum_LayerVisibleTab).</summary>
	public class LayerItemType
	{
		public enum Type : uint
		{
			general = 0,
			facility = 1,
			architecture = 2,
			/// <summary>Every layer the drawing uses.</summary>
			use = 3,
		}
	}
}
