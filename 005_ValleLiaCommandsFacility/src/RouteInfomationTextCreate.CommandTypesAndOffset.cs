/*
 * Lists the kinds of route text this command creates and lets route text info keep an offset
 * flattened onto a viewport's plane.
 */
using System.Windows.Forms;

using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	public partial class RouteInfomationTextCreate : Command
	{
		public enum CommandTypes
		{
			RouteInfomation,
			Name,
			FabricateNumber,
			CellNumber,
			FabricateNumberDuct,
			CircuitNumber,
			WiringLength,
			SpaceAttribute,
			BlinkPartition,
			FabricateNumberSpiralDuct,
			/// <summary>ケーブル籠番記入 (cable basket numbers): named by the rubber clean-up; no command argument of this part starts it</summary>
			FabricateNumberCell,
		}

		public partial class NumberTypeBaseRouteTextInfo
		{
			public void SetOffset(ValleLia.Drawing.Viewport viewport, Point offset)
			{
				// The offset moves into viewport space, loses Z, then returns through the reverse
				// matrix; with identity matrices (1, 2, 3) becomes (1, 2, 0).
				offset *= viewport.TransformMatrix;
				offset.Z = 0;
				offset *= viewport.TransformReverseMatrix;
				this.offset = offset;
			}
			public Point GetOffset()
			{
				return offset;
			}
		}

	}
}
