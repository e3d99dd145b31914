namespace ValleLia.Drawing
{
	/// <summary>
	/// The three states of a layer's display and search check: off, mixed (some of a folder's
	/// layers on), on. The values are the Display and Search numbers of LayersPanelDatabase items.
	/// </summary>
	public class TriStateImageList
	{
		public enum Index
		{
			None = 0,
			Gray = 1,
			Checked = 2
		}
	}
}
