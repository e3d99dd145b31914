/*
 * Captures an air-volume item's box, connection and control-device dimensions in a fabrication
 * unit that can be compared with, copied from and cloned into other units. The public constructor
 * reads the values through SetParameter and then normalizes rectangle orientation. IsEquals first
 * defers to the base IsEqualsData, then requires the same concrete class and compares every
 * captured field, using Calc.IsNearValue for the doubles. Clone builds an empty instance with the
 * private constructor and fills it through Copy, which copies base state before these fields.
 */
using System;
using ValleLia.Entities.FacilityItems;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using Circle = ValleLia.Math.Circle;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Facility
{
	public partial class FabricateDuctUnitOfAirVolume : FabricateDuctUnit
	{
		/// <summary>
		/// An empty unit for Clone, which fills it by Copy.
		/// </summary>
		FabricateDuctUnitOfAirVolume()
		{
		}

		/// <summary>
		/// Rectangle only when connections 1 and 2 are both rectangular, otherwise Circle; it
		/// decides whether width and height or radius carries the connection size.
		/// </summary>
		private FabricateDuctUnitOfAirVolume.Type type;
		
		private double boxWidth;
		private double boxHeight;
		private double boxLength;
		
		private double width;
		private double height;
		private double radius;
		private bool isSpiralDuctCircleType;
		
		/// <summary>
		/// When false, the three control-device sizes stay zero, so units without a control device
		/// still compare equal on those fields.
		/// </summary>
		private bool isControlDeviceSize;
		private double controlDeviceW;
		private double controlDeviceH;
		private double controlDeviceL;
		

		public FabricateDuctUnitOfAirVolume(AirVolume airVolume):base(airVolume, true)
		{
			SetParameter(airVolume);
			
			NormarizationHeightWidth();
		}
		
		#region override
		public override bool IsEquals(FabricateDuctUnit unit)
		{
			if (!IsEqualsData(unit)) {
				return false;
			}
			
			FabricateDuctUnitOfAirVolume ita = unit as FabricateDuctUnitOfAirVolume;
			if (ita == null) {
				return false;
			}
			
			if (type == ita.type) {
				if (Calc.IsNearValue(boxWidth, ita.boxWidth) && Calc.IsNearValue(boxHeight, ita.boxHeight) &&Calc.IsNearValue(boxLength, ita.boxLength)) {
					if (Calc.IsNearValue(width, ita.width) && Calc.IsNearValue(height, ita.height) && Calc.IsNearValue(radius, ita.radius) && isSpiralDuctCircleType == ita.isSpiralDuctCircleType) {
						if (isControlDeviceSize == ita.isControlDeviceSize && Calc.IsNearValue(controlDeviceW, ita.controlDeviceW) && Calc.IsNearValue(controlDeviceH, ita.controlDeviceH) && Calc.IsNearValue(controlDeviceL, ita.controlDeviceL)) {
							return true;
						}
					}
				}
			}
			GC.KeepAlive(this);
			return false;
		}
		
		public override void Copy(FabricateDuctUnit ditem)
		{
			base.Copy(ditem);
			
			FabricateDuctUnitOfAirVolume ita = ditem as FabricateDuctUnitOfAirVolume;
			// If ditem is another unit type, only the base state is copied and these fields keep
			// their current values.
			if (ita != null) {
				type = ita.type;
				boxWidth = ita.boxWidth;
				boxHeight = ita.boxHeight;
				boxLength = ita.boxLength;
				width = ita.width;
				height = ita.height;
				radius = ita.radius;
				isSpiralDuctCircleType = ita.isSpiralDuctCircleType;
				controlDeviceW = ita.controlDeviceW;
				controlDeviceH = ita.controlDeviceH;
				controlDeviceL = ita.controlDeviceL;
				isControlDeviceSize = ita.isControlDeviceSize;
			}
		}
		
		public override FabricateDuctUnit Clone()
		{
			FabricateDuctUnitOfAirVolume ditem = new FabricateDuctUnitOfAirVolume();
			ditem.Copy(this);
			return ditem;
		}
		#endregion
		
		private void SetParameter(AirVolume airVolume)
		{
			boxWidth = (double)airVolume.get_Data(1);
			boxHeight = (double)airVolume.get_Data(2);
			boxLength = (double)airVolume.get_Data(0);
			
			// The assignment stores the flag and tests it in one step; the Data indices 3 to 5 are
			// read only when it is set.
			if ((isControlDeviceSize = airVolume.IsControlDeviceSize) == true) {
				controlDeviceW = (double)airVolume.get_Data(3);
				controlDeviceH = (double)airVolume.get_Data(4);
				controlDeviceL = (double)airVolume.get_Data(5);
			} else {
				controlDeviceW = 0;
				controlDeviceH = 0;
				controlDeviceL = 0;
			}
			
			// A single round connection is enough to make the unit a Circle; its radius is then
			// taken from connection 1.
			if (airVolume.get_ChainedItem(1).Size.IsRectDuctType() && airVolume.get_ChainedItem(2).Size.IsRectDuctType()) {
				type = FabricateDuctUnitOfAirVolume.Type.Rectangle;
				Rectangle r = airVolume.get_ChainedItem(1).GetRectangle();
				width = r.Width;
				height = r.Height;
				
				radius = 0;
				isSpiralDuctCircleType = false;
			} else {
				type = FabricateDuctUnitOfAirVolume.Type.Circle;
				Circle c = airVolume.get_ChainedItem(1).GetCircle();
				width = 0;
				height = 0;
				radius = c.Radius;
				isSpiralDuctCircleType = airVolume.IsSpiralDuctCircleType;
			}
			GC.KeepAlive(this);
		}
		
		private void Normarization()
		{
			NormarizationHeightWidth();
		}
		
		private void NormarizationHeightWidth()
		{
			// For example, a box of 200 by 300 becomes 300 by 200, and the connection width and
			// height are swapped with it so they keep matching the box; circles are left alone.
			if (type == Type.Rectangle) {
				if (boxWidth < boxHeight ) {
					Calc.Swap(ref boxWidth, ref boxHeight);
					Calc.Swap(ref width, ref height);
				}
			}
			GC.KeepAlive(this);
		}
		
		enum Type {
			Rectangle,
			Circle
		}
		
		
	}
}
