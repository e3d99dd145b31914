namespace ValleLia.Primitives
{
	/// <summary>
	/// Pen, hatch and colour values a new primitive starts with: zero, as the fields of the
	/// primitives that set no initial value.
	/// </summary>
	internal static class Element
	{
		public const short DefPenWidth = 0;
		public const short DefPenPatrn = 0;
		public const short DefHatchStyle = 0;
		public const float DefHatchPitch = 0.0f;
		public const short DefHatchWidth = 0;
		public const uint DefCGColor = 0;
	}
}
