namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The smoke exhaust connection's room name list drop-down (passage and avoidance rooms): the
	/// generic connection's room list drop-down, which edits a list of room names the same way.
	/// </summary>
	public class AutomaticConnectionSmokeExhaustRoomSettingDropDown : AutomaticConnectionGenericRoomSettingDropDown
	{
	}
}
