/*
 * Builds the fire-compartment geometry items for one wall, each carrying its entity key, material,
 * base floor name and an axis-aligned bounding box. An arc wall yields one arc-plane item. A
 * straight wall with no openings and no depth offset yields one rectangle item. Any other straight
 * wall yields one polyface item per wall polyface. External walls are moved by ExternalBasePoint
 * before their bounds are taken.
 */
namespace ValleLia.Entities.Architecture
{
	using static FireCompartmentPenetrationArgs;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Xml.Schema;
	
	public partial class AWall : ArchitectureEntity
		, ValleLia.Entities.IMove
		, ValleLia.Entities.IRotate
		, ValleLia.Entities.IScale
		, ValleLia.Entities.IReverse
		, ValleLia.Entities.ICreatePrimitiveList
		, ValleLia.Entities.IMeasure
		, ValleLia.Entities.IModifyOnAxis
		, ValleLia.Entities.IModifyAngle
		, ValleLia.Entities.IRoute
		, IRouteInfomation
		, ValleLia.Entities.IFrameRoute
		, ValleLia.Entities.IFrameArcRoute
		, ValleLia.Entities.IBaseFloorName
		, ValleLia.Entities.IOpeningEdit
		, ValleLia.Entities.IFireCompartmentArchitecture
	{
		
		private class AngleComparer : IComparer<double> {
			private ValleLia.Math.Arc baseArc;
			
			public AngleComparer(ValleLia.Math.Arc baseArc)
			{
				this.baseArc = baseArc;
			}

			/// <summary>
			/// Orders values by the difference x - y, rounded with zero digits and cast to int, so
			/// values close together compare equal: for x = 10.2 and y = 10.0, the difference 0.2
			/// rounds to 0.
			/// </summary>
			public virtual int Compare(double x, double y)
			{
				int result = (int)ValleLia.Math.Calc.Round(x - y, 0);
				System.GC.KeepAlive(this);
				return result;
			}

		}
		
		public virtual FireCompartmentPenetrationArgs.ArchitectureItem[] GetFireCompartmentArchitectureItems()
		{
			if (this.IsShapeArc()) {
				ValleLia.Math.Arc srcArc = this.GetArc();
				if (this.IsExternal) {
					ValleLia.Math.Point extPoint = this.ExternalBasePoint;
					srcArc.Move(extPoint);
				}
				ValleLia.Math.PointArray arr = new ValleLia.Math.PointArray();
				ValleLia.Math.Point sp = srcArc.S;
				arr.Add(sp);
				ValleLia.Math.Point ep = srcArc.E;
				arr.Add(ep);
				// Lifting the arc center by Depth along the normal lets the box cover the wall's
				// height as well as its plan.
				ValleLia.Math.Point zp = srcArc.Normal * this.Depth;
				ValleLia.Math.Point sepp = srcArc.Center + zp;
				arr.Add(sepp);
				// For each axis not parallel to the normal, projecting center ± that axis onto the
				// arc adds curve points toward that direction, so the box can reach a bulge beyond
				// the end points. The parallel case is skipped because that axis has no component
				// in the arc's plane.
				if (!ValleLia.Math.Point.IsParallel(srcArc.Normal, ValleLia.Math.Point.XVector)) {
					ValleLia.Math.Point xr = srcArc.Center + ValleLia.Math.Point.XVector;
					ValleLia.Math.Point xrp = srcArc.Project(xr);
					arr.Add(xrp);
					ValleLia.Math.Point xl = srcArc.Center - ValleLia.Math.Point.XVector;
					ValleLia.Math.Point xlp = srcArc.Project(xl);
					arr.Add(xlp);
				}
				if (!ValleLia.Math.Point.IsParallel(srcArc.Normal, ValleLia.Math.Point.YVector)) {
					ValleLia.Math.Point yr = srcArc.Center + ValleLia.Math.Point.YVector;
					ValleLia.Math.Point yrp = srcArc.Project(yr);
					arr.Add(yrp);
					ValleLia.Math.Point yl = srcArc.Center - ValleLia.Math.Point.YVector;
					ValleLia.Math.Point ylp = srcArc.Project(yl);
					arr.Add(ylp);
				}
				if (!ValleLia.Math.Point.IsParallel(srcArc.Normal, ValleLia.Math.Point.ZVector)) {
					ValleLia.Math.Point zr = srcArc.Center + ValleLia.Math.Point.ZVector;
					ValleLia.Math.Point zrp = srcArc.Project(zr);
					arr.Add(zrp);
					ValleLia.Math.Point zl = srcArc.Center - ValleLia.Math.Point.ZVector;
					ValleLia.Math.Point zlp = srcArc.Project(zl);
					arr.Add(zlp);
				}
				ArchitectureArcPlaneItem retItem = new ArchitectureArcPlaneItem();
				retItem.EntityKey = this.EntityKey;
				retItem.ArchitectureType = FireCompartmentArchitectureType.ArcWall;
				retItem.ArchitectureMaterial = this.WallMaterialName;
				retItem.FloorName = this.BaseFloorName;
				retItem.MinimumPoint = arr.Minimum();
				retItem.MaximumPoint = arr.Maximum();
				retItem.Arc = srcArc;
				retItem.Depth = Depth;
				return new ArchitectureItem[] {retItem};
			}
			// Locals are used so the thickness offset below can tilt the extrusion without
			// touching the wall's own properties.
			ValleLia.Math.Point vector = this.Vector;
			ValleLia.Math.Point ydir = this.YVector;
			ValleLia.Math.Point normal = this.Normal;
			double depth = this.Depth;
			// A thickness offset shears the wall, so its height direction becomes normal * depth +
			// ydir * offset. With orthogonal unit vectors, depth 3 and offset 4 give a new depth
			// of 5, and ydir is rebuilt as the cross product to stay perpendicular.
			if (!ValleLia.Math.Calc.IsNearZero(this.OffsetOfThickness)) {
				ValleLia.Math.Point offVec = ydir * this.OffsetOfThickness;
				ValleLia.Math.Point destVec = normal * depth + offVec;
				normal = destVec.UnitVector();
				ydir = ValleLia.Math.Point.Cross(normal, vector);
				depth = destVec.Length();
			}
			// A single rectangle describes the wall only when nothing is cut out of it and its
			// depth is not shifted.
			if (!this.IsExistOpening() && ValleLia.Math.Calc.IsNearZero(this.OffsetOfDepth)) {
				ValleLia.Math.Rectangle rect = new ValleLia.Math.Rectangle();
				// The rectangle spans the wall's run and height, so its plane normal is ydir and
				// its center sits half the depth above BasePoint.
				rect.Normal = ydir;
				rect.Vector = vector;
				ValleLia.Math.Point offNormal = normal * depth / 2;
				ValleLia.Math.Point center = this.BasePoint + offNormal;
				rect.Center = center;
				rect.Width = this.BreadthOfWall;
				rect.Height = depth;
				if (this.IsExternal) {
					ValleLia.Math.Point extPoint = this.ExternalBasePoint;
					rect.Move(extPoint);
				}
				// The box starts at the center and grows to include the four points returned by
				// get_Edge.
				ValleLia.Math.Point minP = rect.Center;
				ValleLia.Math.Point maxP = rect.Center;
				for (int i = 0; i < 4; i++) {
					ValleLia.Math.Point v = rect.get_Edge(i);
					minP.Minimize(v);
					maxP.Maximize(v);
				}
				ArchitecturePlaneItem item = new ArchitecturePlaneItem();
				item.EntityKey = this.EntityKey;
				item.ArchitectureType = FireCompartmentArchitectureType.Wall;
				item.ArchitectureMaterial = this.WallMaterialName;
				item.FloorName = this.BaseFloorName;
				item.MinimumPoint = minP;
				item.MaximumPoint = maxP;
				item.Plane = rect;
				return new ArchitectureItem[] {item};
			}
			else {
				// Each polyface becomes its own item, and all of them share the wall's key,
				// material and floor.
				List<ValleLia.Math.Polyface> wallPolyfaceList = this.GetWallPolyface();
				ArchitecturePolyfaceItem[] wallPlaneItems = new ArchitecturePolyfaceItem[wallPolyfaceList.Count];
				for (int i = 0; i < wallPlaneItems.Length; i++) {
					ValleLia.Math.Polyface polyFace = wallPolyfaceList[i];
					if (this.IsExternal) {
						ValleLia.Math.Point extPoint = this.ExternalBasePoint;
						polyFace.Move(extPoint);
					}
					ValleLia.Math.PointArray parr = polyFace.GetPoints();
					ArchitecturePolyfaceItem item = new ArchitecturePolyfaceItem();
					item.EntityKey = this.EntityKey;
					item.ArchitectureType = FireCompartmentArchitectureType.Wall;
					item.ArchitectureMaterial = this.WallMaterialName;
					item.FloorName = this.BaseFloorName;
					item.MinimumPoint = parr.Minimum();
					item.MaximumPoint = parr.Maximum();
					item.Polyface = polyFace;
					wallPlaneItems[i] = item;
				}
				System.GC.KeepAlive(this);
				return wallPlaneItems;
			}
		}
		
		/// <summary>
		/// Several names share the values 0 and 1, so converting such a value to a string may give
		/// any one of its names.
		/// </summary>
		public enum WallType
			: int {
			Normal = 0,
			ArcType = 1,
			// Other names the files give the straight wall.
			StandardType = Normal,
			FlatType = Normal,
			LineType = Normal,
			PlainWall = Normal,
			Arc = ArcType,
			Deck = 2,
			Line = LineType,
			Lower = 3,
			Single = 4,
			SpecialH = 5,
			WallNormalType = 6,
			WallOfArcType = 7,
		}
	}
}
