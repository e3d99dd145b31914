using System;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// The bits of a design symbol's diffuser mark type ("DiffuserMarkType"), as DesignSymbolCtrl
	/// writes and reads them: a balloon is 0 or 1 (centred), the other style 2 (outer); bit 1
	/// set means no mark is drawn inside.
	/// </summary>
	[Flags]
	public enum PartsDiffuserMarkDataType
	{
		BallloonCenter = 0,
		NoPointInside = 1,
		BalloonOuter = 2
	}
}
