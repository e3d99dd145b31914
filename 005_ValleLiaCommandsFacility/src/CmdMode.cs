/*
 * Internal enumeration of command modes: single add, single auto add, multi add, none.
 */
namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// コマンドモード。
	/// </summary>
	internal enum CmdMode
	{
		SingleAdd = 0,
		SingleAutoAdd = 1,
		MultiAdd = 2,
		None = 3,
	}
}
