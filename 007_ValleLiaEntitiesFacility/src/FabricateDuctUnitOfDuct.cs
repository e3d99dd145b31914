/*
 * Builds a duct fabrication unit from a Duct, recording its real-line length and a list of its
 * connections expressed relative to the duct's own center and orientation. The constructor copies
 * each chained item and each wedge item into connectList, moves the list so its center sits at the
 * origin, rotates it with a plane matrix from the duct's normal and vector, then sorts it.
 * IsEqualsData adds a tolerant length comparison to the base check.
 */
using System;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using System.Collections.Generic;

namespace ValleLia.Entities.Facility
{
	public class FabricateDuctUnitOfDuct : FabricateDuctUnit
	{
		private double length;
		
		
		public FabricateDuctUnitOfDuct(Duct duct):base(duct, true)
		{
			this.length = duct.LengthRealLines;
			
			this.connectList = new DuctUnitChainedItems();
			
			foreach (var ci in duct.ChainedItems.Dictionary.Values) {
				var p = new ChainedItem();
				p.Copy(ci);
				var duci = new DuctUnitChainedItem(p);
				connectList.Add(duci);
			}
			
			List<ChainedItem> l = new List<ChainedItem>();
			List<FacilityEntity> l1 = new List<FacilityEntity>();
			// l and l1 are filled as parallel lists and read with the same index; a null entity
			// still yields an entry flagged IsWedge, only without a Wedge unit.
			if (duct.GetWedgeEntities(l, l1) > 0) {
				int index;
				for (index = 0; index < l.Count; ++index) {
					var item = l[index];
					var p = new ChainedItem();
					p.Copy(item);
					var duci = new DuctUnitChainedItem(p);
					if (l1[index] != null) {
						duci.Wedge = l1[index].GetFabricateDuctUnit();
					}
					duci.IsWedge = true;
					connectList.Add(duci);
				}
			}
			// Centering before the rotation makes the rotation act about the list's own center, so
			// the result does not depend on where the duct sits.
			var v = -connectList.GetCenter();
			connectList.Move(v);
			
			
			ValleLia.Math.Point p1 = duct.Vector;
			Matrix m = Matrix.ToPlane(duct.Normal, p1);
			connectList.Rotate(m);
			
			
			connectList.Sort();
			
			GC.KeepAlive(this);
		}
		
		public override bool IsEqualsData(FabricateDuctUnit ditem)
		{
			if (!base.IsEqualsData(ditem)) {
				return false;
			}
			FabricateDuctUnitOfDuct p = ditem as FabricateDuctUnitOfDuct;
			if (p != null) {
				// Equal only when the other unit is also a duct and the lengths agree within
				// Calc.IsNearValue tolerance.
				bool ret = Calc.IsNearValue(length, p.length);
				GC.KeepAlive(this);
				return ret;
			}
			GC.KeepAlive(this);

			return false;
		}
		
	}
}
