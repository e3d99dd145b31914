namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// Layer list orders, as the tab numbers Document.GetLayerComparer takes.
	/// </summary>
	public static class LayerOrder
	{
		public static class Key
		{
			/// <summary>
			/// The facility layer list's order (tab 3, the one every layer list of the commands
			/// uses; layer name order until the layer settings save another).
			/// </summary>
			public const int NameValue = 3;
		}
	}
}
