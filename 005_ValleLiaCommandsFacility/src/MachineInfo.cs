/*
 * Value pair tying a machine's point to its numeric ID.
 */
using System;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 機器情報。
	/// </summary>
	public struct MachineInfo
	{
		public ValleLia.Math.Point Point;
		public uint ID;
	}
}
