/*
 * Byte-sized codes telling what kind of content a management-table cell holds.
 */
using System;

namespace ValleLia.Tools
{
	public enum ElectricBoardManagementTableCellType : byte
	{
		None = 0,
		Text = 1,
		Double = 2,
		BoardItem = 3,
		MainLineItem = 4,
		CircuitItem = 5,
		OldPhaseType = 6,
		CircuitType = 7
		,
		// 呼び出し側が使う項目
		PhaseType = 8,
	}
}
