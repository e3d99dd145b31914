/*
 * Sizes a socket and reports its connection geometry. It has no Load override, so its fields come
 * from the base class or the Size setter. CorrectSize snaps the stored value to a table size. Both
 * connections sit at Position.Location and face opposite ways along the axis.
 */
namespace ValleLia.Tools
{
	using ValleLia.Math;
	using System;

	public class XMpLantSocket : XMpLantItem
	{
		public double size;

		public override XMpLantItemTypes XMpLantItemType
		{
			get
			{
				return XMpLantItemTypes.Socket;
			}
		}

		public override double Size
		{
			get
			{
				return this.size;
			}
			set
			{
				this.size = value;
			}
		}

		public XMpLantSocket()
		{
		}
		public override void CorrectSize(OutsideSizeTable outsideSizeTable, SizeTable sizeTable, bool useInsulationThickness, bool isPipingInfo)
		{
			// The stored value is rounded, then doubled before the lookup, and the table size
			// replaces it.
			double roundedSize = Calc.Round(this.size);
			this.size = roundedSize;
			this.size = outsideSizeTable.GetSize(roundedSize * 2, 2);
			GC.KeepAlive(this);
		}

		public override Point GetConnetPoint(int id)
		{
			// The point does not depend on id.
			return this.Position.Location;
		}

		public override Point GetConnetVector(int id)
		{
			int connetNo = base.GetConnetNo(id);
			if (connetNo == 0)
			{
				Point axis = -this.Position.Axis;
				GC.KeepAlive(this);
				return axis;
			}
			if (connetNo == 1)
			{
				GC.KeepAlive(this);
				return this.Position.Axis;
			}
			Point empty = Point.Empty;
			GC.KeepAlive(this);
			return empty;
		}

		public override void CorrectVector(double epsAngle, bool correctTilt)
		{
			this.Position.Axis = base.GetCorrectVector(this.Position.Axis, epsAngle, false);
		}
	}
}
