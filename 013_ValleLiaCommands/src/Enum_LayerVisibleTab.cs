namespace ValleLia.Commands
{
	/// <summary>
	/// The tabs of the layer lists, by number: each shows the layers of one division (general,
	/// facility, architecture), all of them, or the combined list.
	/// </summary>
	public enum Enum_LayerVisibleTab
	{
		GENERAL = 0,
		FACILITY = 1,
		ARCHITECTURE = 2,
		ALL = 3,
		COMBINE_LIST = 4,
	}
}
