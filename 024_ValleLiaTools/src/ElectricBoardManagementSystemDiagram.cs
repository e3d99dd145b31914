/*
 * Defines the named line shapes of a system diagram as combinations of
 * ElectricBoardManagementSystemDiagramShape flags, and turns shapes into text. ToString masks a
 * shape with Pure, matches the result against the named combinations and returns a box-drawing
 * character or a full-width B. A sequence overload joins the characters of many shapes into one
 * string. GetPureShape and ContainsShape are plain bit tests on the same flags.
 */
using System.Collections.Generic;

namespace ValleLia.Tools
{
	//系統図
	public class ElectricBoardManagementSystemDiagram
	{
		public static ElectricBoardManagementSystemDiagramShape None = ElectricBoardManagementSystemDiagramShape.None;

		/// <summary>
		/// Each combination names the directions its line runs in, matching the characters ToString
		/// returns: Corner1 is Left with Down, drawn as "┐". The WithBMark and WithConnectMark
		/// variants add one mark flag to a base shape.
		/// </summary>
		public static ElectricBoardManagementSystemDiagramShape Horizontal = ElectricBoardManagementSystemDiagramShape.Left | ElectricBoardManagementSystemDiagramShape.Right;
		public static ElectricBoardManagementSystemDiagramShape Vertical = ElectricBoardManagementSystemDiagramShape.Up | ElectricBoardManagementSystemDiagramShape.Down;
		public static ElectricBoardManagementSystemDiagramShape Branch = ElectricBoardManagementSystemDiagramShape.Right | ElectricBoardManagementSystemDiagramShape.Up | ElectricBoardManagementSystemDiagramShape.Down;
		public static ElectricBoardManagementSystemDiagramShape BranchWithBMark = ElectricBoardManagementSystemDiagramShape.Right | ElectricBoardManagementSystemDiagramShape.Up | ElectricBoardManagementSystemDiagramShape.Down | ElectricBoardManagementSystemDiagramShape.BMark;
		public static ElectricBoardManagementSystemDiagramShape Corner1 = ElectricBoardManagementSystemDiagramShape.Left | ElectricBoardManagementSystemDiagramShape.Down;
		public static ElectricBoardManagementSystemDiagramShape Corner1WithBMark = ElectricBoardManagementSystemDiagramShape.Left | ElectricBoardManagementSystemDiagramShape.Down | ElectricBoardManagementSystemDiagramShape.BMark;
		public static ElectricBoardManagementSystemDiagramShape Corner2 = ElectricBoardManagementSystemDiagramShape.Right | ElectricBoardManagementSystemDiagramShape.Up;
		public static ElectricBoardManagementSystemDiagramShape Corner2WithBMark = ElectricBoardManagementSystemDiagramShape.Right | ElectricBoardManagementSystemDiagramShape.Up | ElectricBoardManagementSystemDiagramShape.BMark;
		public static ElectricBoardManagementSystemDiagramShape Corner2WithConnectMark = ElectricBoardManagementSystemDiagramShape.Right | ElectricBoardManagementSystemDiagramShape.Up | ElectricBoardManagementSystemDiagramShape.ConnectMark;
		public static ElectricBoardManagementSystemDiagramShape Corner3 = ElectricBoardManagementSystemDiagramShape.Right | ElectricBoardManagementSystemDiagramShape.Down;

		/// <summary>
		/// Static initializers run in declaration order, so Parts must stay below the fields it
		/// lists; moved above them, it would capture their default values instead. It holds the
		/// eleven named shapes, with None first.
		/// </summary>
		public static ElectricBoardManagementSystemDiagramShape[] Parts =
		{
			None,
			Horizontal,
			Vertical,
			Branch,
			Corner1,
			Corner2,
			Corner2WithConnectMark,
			Corner3,
			BranchWithBMark,
			Corner1WithBMark,
			Corner2WithBMark,
		};

		public static string ToString(IEnumerable<ElectricBoardManagementSystemDiagramShape> shapes, bool noneToSpace)
		{
			List<string> lines = new List<string>();
			foreach (ElectricBoardManagementSystemDiagramShape shape in shapes)
			{
				lines.Add(ToString(shape, noneToSpace));
			}

			return string.Join("", lines);
		}

		public static string ToString(IEnumerable<ElectricBoardManagementSystemDiagramShape> shapes)
		{
			return ToString(shapes, false);
		}

		public static string ToString(ElectricBoardManagementSystemDiagramShape shape, bool noneToSpace)
		{
			// Bits outside Pure are dropped before any comparison, so they never change the
			// result.
			ElectricBoardManagementSystemDiagramShape pureShape = shape & ElectricBoardManagementSystemDiagramShape.Pure;
			// Checked in order and by exact equality: a value equal to Branch returns "├", and all
			// three B-mark shapes return the same full-width "Ｂ".
			if (pureShape == Horizontal) { return "─"; }
			else if (pureShape == Vertical) { return "│"; }
			else if (pureShape == Branch) { return "├"; }
			else if (pureShape == Corner1) { return "┐"; }
			else if (pureShape == Corner2) { return "└"; }
			else if (pureShape == Corner3) { return "┌"; }
			else if (pureShape == BranchWithBMark) { return "Ｂ"; }
			else if (pureShape == Corner1WithBMark) { return "Ｂ"; }
			else if (pureShape == Corner2WithBMark) { return "Ｂ"; }
			else if (noneToSpace) { return "　"; }

			// Reached for anything unmatched when noneToSpace is false; when it is true, a
			// full-width space is returned instead.
			return "";
		}

		public static string ToString(ElectricBoardManagementSystemDiagramShape shape)
		{
			return ToString(shape, false);
		}

		public static ElectricBoardManagementSystemDiagramShape GetPureShape(ElectricBoardManagementSystemDiagramShape shape)
		{
			// Clears every Mark bit and keeps all others, unlike ToString, which keeps only the
			// Pure bits.
			return shape & ~ElectricBoardManagementSystemDiagramShape.Mark;
		}

		public static bool ContainsShape(ElectricBoardManagementSystemDiagramShape shape, ElectricBoardManagementSystemDiagramShape checkShape)
		{
			// True only when every bit of checkShape is set in shape; ContainsShape(Branch,
			// Vertical) is true because Branch is built from Up, Down and Right.
			return ((shape & checkShape) == checkShape);
		}
	}
}
