namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Hatch (stamp) style number of a paint area. NonStamp (0) paints the area plainly, with no
	/// hatch pattern; the value converts to the primitive's short HatchStyle.
	/// </summary>
	public struct StampMode
	{
		public static readonly StampMode NonStamp = new StampMode(0);

		private readonly short value;

		public StampMode(short value)
		{
			this.value = value;
		}

		public static implicit operator short(StampMode mode)
		{
			return mode.value;
		}
	}
}
