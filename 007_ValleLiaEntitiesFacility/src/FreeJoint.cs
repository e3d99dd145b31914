/*
 * Models a free-form pipe or duct joint whose shape comes from how many chained items (ports) it
 * has: one port is a cap, two parallel ports a reducer, two non-parallel ports an elbow, three a T
 * and four a cross. SetChainedItem and SetSingleLength pick that shape and work out per-port
 * single-line lengths from the symbol scale key and the port angles, storing them on the chained
 * items. The GetPrimitives family later reads those lengths to build 3D solids or single-line
 * symbols for a drawing surface. Size, parameter and property accessors read and write the sizes
 * on ports 1 and 2, calling Backup before a change. Aggregation, tooltip and CEQ helpers pass the
 * joint's data to reports and export.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// Joint whose geometry and symbol follow from its chained items, keyed by port number from 1
	/// upward. Many members end with GC.KeepAlive(this), which keeps the instance reachable up to
	/// that point of the call.
	/// </summary>
	[Serializable]
	public class FreeJoint : DuctParts
	{
		/// <summary>
		/// Only runs the base constructor; the ports are supplied later through SetChainedItem.
		/// </summary>
		public FreeJoint() : base()
		{
		}

		/// <summary>
		/// Returns the same value as BendRadius.
		/// </summary>
		public double MaxBendRadius { get => this.BendRadius; }

		/// <summary>
		/// Half the Width of port 1's size, or 0 when port 1 is absent. For example, a port width
		/// of 100 gives a bend radius of 50. BendArc, IsQuestionParts and the elbow length
		/// adjustment in SetChainedItem all depend on this value.
		/// </summary>
		public double BendRadius
		{
			get
			{
				if (this.get_ChainedItem(1) != null)
				{
					double value = this.get_ChainedItem(1).Size.Width * 0.5;
					GC.KeepAlive(this);
					return value;
				}
				GC.KeepAlive(this);
				return 0;
			}
		}

		/// <summary>
		/// Gas-side inside size shared by ports 1 and 2. The getter returns it only when both ports
		/// hold exactly the same value, and reports 0 when there are fewer than two ports or the
		/// two values differ.
		/// </summary>
		public double PipeGas
		{
			get
			{
				if (this.ChainedItems != null && this.ChainedItems.Count >= 2)
				{
					ChainedItem item1 = this.get_ChainedItem(1);
					double gasInside = item1.Size.GasInside;
					ChainedItem item2 = this.get_ChainedItem(2);
					if (gasInside == item2.Size.GasInside)
					{
						double value = this.get_ChainedItem(1).Size.GasInside;
						GC.KeepAlive(this);
						return value;
					}
				}
				GC.KeepAlive(this);
				return 0;
			}

			// The setter compares against the getter, so when the two ports disagree (getter reads
			// 0) any non-zero value is written to both of them. Backup runs before the ports
			// change and ReSetChainedItem runs after. With fewer than two ports nothing is
			// changed.
			set
			{
				if (this.PipeGas != value && this.ChainedItems != null && this.ChainedItems.Count >= 2)
				{
					this.Backup();
					this.get_ChainedItem(1).Size.GasInside = value;
					this.get_ChainedItem(2).Size.GasInside = value;
					this.ReSetChainedItem();
				}
				else
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Liquid-side counterpart of PipeGas, with the same rules: a value only when ports 1 and 2
		/// agree, otherwise 0.
		/// </summary>
		public double PipeLiquid
		{
			get
			{
				if (this.ChainedItems != null && this.ChainedItems.Count >= 2)
				{
					ChainedItem item1 = this.get_ChainedItem(1);
					double liquidInside = item1.Size.LiquidInside;
					ChainedItem item2 = this.get_ChainedItem(2);
					if (liquidInside == item2.Size.LiquidInside)
					{
						double value = this.get_ChainedItem(1).Size.LiquidInside;
						GC.KeepAlive(this);
						return value;
					}
				}
				GC.KeepAlive(this);
				return 0;
			}

			// Writes the same value to both ports, wrapped in Backup and ReSetChainedItem, and
			// skips the write when the value is unchanged or fewer than two ports exist.
			set
			{
				if (this.PipeLiquid != value && this.ChainedItems != null && this.ChainedItems.Count >= 2)
				{
					this.Backup();
					this.get_ChainedItem(1).Size.LiquidInside = value;
					this.get_ChainedItem(2).Size.LiquidInside = value;
					this.ReSetChainedItem();
				}
				else
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Reads Value1 from port 1 only, and only when at least two ports exist; otherwise 0.
		/// </summary>
		public double PipeSize
		{
			get
			{
				if (this.ChainedItems != null && this.ChainedItems.Count >= 2)
				{
					double value = this.get_ChainedItem(1).Size.Value1;
					GC.KeepAlive(this);
					return value;
				}
				GC.KeepAlive(this);
				return 0;
			}

			set
			{
				// Only port 1's Value1 is written here, and port 2 keeps its own size. The change
				// is skipped when the value already matches or fewer than two ports exist.
				if (this.PipeSize != value && this.ChainedItems != null && this.ChainedItems.Count >= 2)
				{
					this.Backup();
					// When IsSizeSwap holds, the base point moves along Z by half the size change.
					// For example, going from 50 to 80 shifts BasePoint by +15 in Z, and going
					// from 80 to 50 shifts it by -15.
					if (this.IsSizeSwap())
					{
						Point vector = new Point(0, 0, (value - this.get_ChainedItem(1).Size.Value1) * 0.5);
						Point basePoint = this.BasePoint + vector;
						this.BasePoint = basePoint;
					}
					ChainedItem item1 = this.get_ChainedItem(1);
					item1.Size.Value1 = value;
					this.ReSetChainedItem();
				}
				else
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Length of BendArc. When port 1 is missing, BendArc is a default arc, so this is whatever
		/// Length gives for that default value.
		/// </summary>
		public double Length
		{
			get
			{
				ValleLia.Math.Arc arc = this.BendArc;
				double result = arc.Length();
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Uses port 1's size, or the nearby route's size through GetSize, and returns 0 when
		/// neither exists.
		/// </summary>
		public double OutDiameter
		{
			get
			{
				Size size = this.GetSize();
				if (size == null)
				{
					return 0;
				}
				double value = size.OutDiameter;
				GC.KeepAlive(this);
				return value;
			}
		}

		/// <summary>
		/// Arc in the plane of Normal. Its center lies BendRadius along YVector from port 1's
		/// point, its Vector is -YVector, it starts at 0 and sweeps SweepAngle with radius
		/// BendRadius. It reads this.items directly and stays default when port 1 is absent.
		/// </summary>
		public ValleLia.Math.Arc BendArc
		{
			get
			{
				ValleLia.Math.Arc result = default(ValleLia.Math.Arc);
				if (this.items[1] != null)
				{
					result.Normal = this.Normal;
					result.Vector = this.YVector * -1;
					Point vector = this.YVector * this.BendRadius;
					Point center = this.items[1].Point + vector;
					result.Center = center;
					result.StartAngle = 0;
					result.SweepAngle = this.SweepAngle;
					result.Radius = this.BendRadius;
				}
				return result;
			}
		}

		/// <summary>
		/// 180 minus the angle between the port 1 and port 2 vectors, and 90 when either port is
		/// missing. For example, port vectors 90° apart give 90, vectors 120° apart give 60, and
		/// opposite (straight-through) vectors give 0.
		/// </summary>
		public double SweepAngle
		{
			get
			{
				double value = 90;
				ChainedItem item1 = this.get_ChainedItem(1);
				ChainedItem item2 = this.get_ChainedItem(2);
				if (item1 != null && item2 != null)
				{
					value = 180 - Point.Angle(item1.Vector, item2.Vector);
				}
				GC.KeepAlive(this);
				return value;
			}
		}

		#region property プロパティ
		/// <summary>
		/// Value of the "通称" property.
		/// </summary>
		public string FormatedSize { get => this.GetPropertyValue("通称"); }

		/// <summary>
		/// Prefers the "略号" property of the route entity when that entity is a Pipe, and otherwise
		/// uses this joint's own "略号".
		/// </summary>
		public string PartsSubSetCode
		{
			get
			{
				if (this.GetRouteEntity() is Pipe pipe)
				{
					string result = pipe.GetPropertyValue("略号");
					GC.KeepAlive(this);
					return result;
				}
				GC.KeepAlive(this);
				return this.GetPropertyValue("略号");
			}
		}

		/// <summary>
		/// Size of port 1 when present; otherwise the size of the nearby route entity, which may be
		/// null.
		/// </summary>
		private Size GetSize()
		{
			ChainedItem item1 = this.get_ChainedItem(1);
			if (item1 != null)
			{
				Size size = item1.Size;
				if (size != null)
				{
					return size;
				}
			}
			return this.GetNearRouteSize();
		}

		/// <summary>
		/// Current size as text. On a wedge container node that has port 2, the size comes from
		/// port 2, otherwise from port 1. It is "" when there is no port 1. SetParameter uses it to
		/// find which ports carry the current size.
		/// </summary>
		private string GetPropertySize()
		{
			ContainerNode node = this.GetContainerNode();
			if (this.ChainedItems != null && this.ChainedItems.ContainsKey(1))
			{
				if (node != null && node.IsWedgeNode() && this.ChainedItems.ContainsKey(2))
				{
					string value2 = this.get_ChainedItem(2).Size.Value1.ToString();
					GC.KeepAlive(this);
					return value2;
				}
				string value = this.get_ChainedItem(1).Size.Value1.ToString();
				GC.KeepAlive(this);
				return value;
			}
			GC.KeepAlive(this);
			return "";
		}

		/// <summary>
		/// Reads "単線距離①" from the cap parts item found through GetCapPath. If no parts item is
		/// found, SingleLength keeps its previous value.
		/// </summary>
		private void SetSingleLengthCap(ChainedItem item1)
		{
			PartsItem parts = this.GetPartsItem(GetCapPath());
			if (parts != null)
			{
				item1.SingleLength = StringConvert.ToDouble(parts.GetPropertyValue("単線距離①"));
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Reads "単線距離①" for port 1 and "単線距離②" for port 2 from the reducer parts item given by
		/// GetReducerPath. Nothing changes when that item is missing.
		/// </summary>
		private void SetSingleLengthReducer(ChainedItem item1, ChainedItem item2)
		{
			PartsItem parts = this.GetPartsItem(GetReducerPath());
			if (parts != null)
			{
				item1.SingleLength = StringConvert.ToDouble(parts.GetPropertyValue("単線距離①"));
				item2.SingleLength = StringConvert.ToDouble(parts.GetPropertyValue("単線距離②"));
			}
			GC.KeepAlive(this);
		}

		private void SetSingleLengthElbow(ChainedItem item1, ChainedItem item2)
		{
			// Base length is 1.4, 2.5 for "汚水", and 2.0 for the listed spiral and "冷媒" keys. The
			// key comes from this class's GetSymbolScaleKey override.
			string key = this.GetSymbolScaleKey();
			double size = 1.4;
			if (key == "汚水")
			{
				size = 2.5;
			}
			else if (key == "冷媒" || key == "スパイラル1" || key == "スパイラル3" || key == "スパイラル2" || key == "スパイラル")
			{
				size = 2.0;
			}
			// The angle is clamped to at least 45 and is used only for "汚水", where SingleLength =
			// sin(angle) × 2.5. For example, ports 90° apart give 2.5, and ports 150° apart give
			// 30, clamped to 45, which gives about 1.77. Port 2 always copies port 1's value.
			double angle = 180 - Point.Angle(item1.Vector, item2.Vector);
			if (angle < 45)
			{
				angle = 45;
			}
			if (key == "汚水")
			{
				item1.SingleLength = System.Math.Sin(Angle.ToRadian(angle)) * size;
			}
			else
			{
				item1.SingleLength = size;
			}
			item2.SingleLength = item1.SingleLength;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// T joint lengths: port 1 and 2 share the run, and port 3's angle to port 1 drives the
		/// sizes. Keys not matched below keep 1.4 on every port.
		/// </summary>
		private void SetSingleLengthT(ChainedItem item1, ChainedItem item2, ChainedItem item3)
		{
			string key = this.GetSymbolScaleKey();
			double size1 = 1.4;
			double size2 = 1.4;
			double size3 = 1.4;
			if (key == "汚水")
			{
				// For "汚水", size2 = 2cos(a)+1 and size3 = cos(a)+2 use the angle before clamping,
				// while size1 = 2sin(a) uses the angle clamped to at least 45. For example, a = 90
				// gives 2, 1 and 2; a = 60 gives about 1.73, 2 and 2.5.
				double agl = 180 - Point.Angle(item1.Vector, item3.Vector);
				size2 = System.Math.Cos(Angle.ToRadian(agl)) * 2 + 1;
				size3 = System.Math.Cos(Angle.ToRadian(agl)) + 2;
				if (agl < 45)
				{
					agl = 45;
				}
				size1 = System.Math.Sin(Angle.ToRadian(agl)) * 2;
			}
			else if (key == "排水" || key == "排水2" || key == "排水3")
			{
				// For the drainage keys, size1 starts at 0.7 and becomes 2.1 when the branch angle
				// lies within TiltMax + 0.001 of 90 or 270 (TiltMax defaults to 2 when the setting
				// is absent). It is then multiplied by sin of the clamped angle. For example, a =
				// 90 gives 2.1, and a = 60 gives about 0.61, with size2 = 2 and size3 = 2.5.
				size1 = 0.7;
				double angle = 180 - Point.Angle(item1.Vector, item3.Vector);
				string name = "StaticSettings.Facility.TiltMax";
				double dbl = Application.Settings.GetDouble(name, 2);
				double minute = dbl + 0.001;
				if (Calc.IsNearValue(angle, 90, minute) || Calc.IsNearValue(angle, 270, minute))
				{
					size1 = 2.1;
				}
				angle = 180 - Point.Angle(item1.Vector, item3.Vector);
				size2 = System.Math.Cos(Angle.ToRadian(angle)) * 2 + 1;
				size3 = System.Math.Cos(Angle.ToRadian(angle)) + 2;
				if (angle < 45)
				{
					angle = 45;
				}
				size1 = System.Math.Sin(Angle.ToRadian(angle)) * size1;
			}
			else if (key == "冷媒" || key == "スパイラル1" || key == "スパイラル3" || key == "スパイラル2" || key == "スパイラル")
			{
				// Spiral and "冷媒" keys use 2.0 on all three ports.
				size1 = 2.0;
				size2 = 2.0;
				size3 = 2.0;
			}
			item1.SingleLength = size1;
			item2.SingleLength = size2;
			item3.SingleLength = size3;
			// Stores an extended single length for port 2 ("2" for "汚水", "1.5" for drainage keys).
			// GetPrimitivesT uses it when the branch faces the viewer. Callers reset this property
			// beforehand, so other keys leave it empty.
			if (key == "汚水")
			{
				this.SetPropertySystemValue("拡張単線距離②", "2");
			}
			else if (key == "排水" || key == "排水2" || key == "排水3")
			{
				this.SetPropertySystemValue("拡張単線距離②", "1.5");
			}
		}

		/// <summary>
		/// Cross joint lengths. The sizing follows the T rules, but uses the smaller of the port 3
		/// and port 4 branch angles. For example, branches at 90 and 60 give agl = 60.
		/// </summary>
		private void SetSingleLengthCross(ChainedItem item1, ChainedItem item2, ChainedItem item3, ChainedItem item4)
		{
			string key = this.GetSymbolScaleKey();
			double size1 = 1.4;
			double agl;
			double size2 = 1.4;
			double size3 = 1.4;
			if (key == "汚水")
			{
				double agl1 = 180 - Point.Angle(item1.Vector, item4.Vector);
				double agl2 = 180 - Point.Angle(item1.Vector, item3.Vector);
				agl = System.Math.Min(agl2, agl1);
				size2 = System.Math.Cos(Angle.ToRadian(agl)) * 2 + 1;
				size3 = System.Math.Cos(Angle.ToRadian(agl)) + 2;
				if (agl < 45)
				{
					agl = 45;
				}
				size1 = System.Math.Sin(Angle.ToRadian(agl)) * 2;
			}
			else if (key == "排水" || key == "排水2" || key == "排水3")
			{
				size1 = 0.7;
				double aglItem3 = 180 - Point.Angle(item1.Vector, item3.Vector);
				double aglItem4 = 180 - Point.Angle(item1.Vector, item4.Vector);
				string name = "StaticSettings.Facility.TiltMax";
				double dbl = Application.Settings.GetDouble(name, 2);
				// In the drainage case, size1 becomes 2.1 when either branch angle is within
				// TiltMax + 0.001 of 90.
				double minute = dbl + 0.001;
				if (Calc.IsNearValue(aglItem3, 90, minute) || Calc.IsNearValue(aglItem4, 90, minute))
				{
					size1 = 2.1;
				}
				agl = 180 - Point.Angle(item1.Vector, item4.Vector);
				double agl2 = 180 - Point.Angle(item1.Vector, item3.Vector);
				agl = System.Math.Min(agl2, agl);
				size2 = System.Math.Cos(Angle.ToRadian(agl)) * 2 + 1;
				size3 = System.Math.Cos(Angle.ToRadian(agl)) + 2;
				if (agl < 45)
				{
					agl = 45;
				}
				size1 = System.Math.Sin(Angle.ToRadian(agl)) * size1;
			}
			else if (key == "冷媒" || key == "スパイラル1" || key == "スパイラル3" || key == "スパイラル2" || key == "スパイラル")
			{
				size1 = 2.0;
				size2 = 2.0;
				size3 = 2.0;
			}
			// Port 4 gets size3 like port 3. Next, all four lengths are zeroed if the cross is
			// malformed: ports 1 and 2 not parallel, a branch parallel to port 1, or ports 3 and 4
			// on the same side of port 1.
			bool setNull = false;
			item1.SingleLength = size1;
			item2.SingleLength = size2;
			item3.SingleLength = size3;
			item4.SingleLength = size3;
			if (item1 == null || item2 == null || item3 == null || item4 == null || !item1.Vector.IsParallel(item2.Vector))
			{
				setNull = true;
			}
			if (item1.Vector.IsParallel(item3.Vector) || item1.Vector.IsParallel(item4.Vector))
			{
				setNull = true;
			}
			// The side test maps the vectors into the joint plane with Matrix.ToPlane(Normal,
			// Vector) and compares IsLeftVectorXY for each branch. GetPrimitivesCross applies the
			// same test. The extended length for port 2 is stored only when the shape passes it.
			Point zVector = this.Vector;
			Matrix mat2Sence = Matrix.ToPlane(this.Normal, zVector);
			Point v1 = item1.Vector * mat2Sence;
			Point v3 = item3.Vector * mat2Sence;
			Point v4 = item4.Vector * mat2Sence;
			if (v1.IsLeftVectorXY(v3) == v1.IsLeftVectorXY(v4) || setNull)
			{
				item1.SingleLength = 0;
				item2.SingleLength = 0;
				item3.SingleLength = 0;
				item4.SingleLength = 0;
			}
			else if (key == "汚水")
			{
				this.SetPropertySystemValue("拡張単線距離②", "2");
			}
			else if (key == "排水" || key == "排水2" || key == "排水3")
			{
				this.SetPropertySystemValue("拡張単線距離②", "1.5");
			}
		}
		#endregion

		#region override over ride
		/// <summary>
		/// True only for exactly two ports whose vectors are parallel. Three or more ports never
		/// count as a reducer.
		/// </summary>
		public bool IsReducer()
		{
			if (this.ChainedItems != null && this.ChainedItems.Count == 2)
			{
				ChainedItem item1 = this.get_ChainedItem(1);
				ChainedItem item2 = this.get_ChainedItem(2);
				if (item1.Vector.IsParallel(item2.Vector))
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		protected override bool IsReviceConnctType()
		{
			return true;
		}

		/// <summary>
		/// Builds the drawing primitives. Question parts get question primitives. In single-line
		/// views, a viewport with SingleHide set gets only a dummy point. Otherwise the port count
		/// selects the builder, and counts outside 1 to 4 fall back to question primitives.
		/// </summary>
		public override ValleLia.Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface, ref ContainerNode thisNode)
		{
			if (this.IsQuestionParts())
			{
				return this.GetQuestionPrimitives(drawingSurface);
			}
			else
			{
				ValleLia.Primitives.Primitives prims, prims2;
				string key, key2;
				PartsAlignmentInfo partsAlignmentInfo = this.PartsAlignmentInfo;
				bool singleHide;
				if (drawingSurface != null && this.canSingleDepiction(drawingSurface))
				{
					singleHide = this.get_SingleHide(drawingSurface.ViewportID);
				}
				else
				{
					singleHide = false;
				}
				if (singleHide)
				{
					GC.KeepAlive(this);
					return this.GetPrimitivesDummyPoint();
				}
				if (this.ChainedItems.Count == 1)
				{
					prims = this.GetPrimitivesC(drawingSurface, ref partsAlignmentInfo);
				}
				else if (this.ChainedItems.Count == 2)
				{
					ChainedItem item1 = this.get_ChainedItem(1);
					ChainedItem item2 = this.get_ChainedItem(2);
					// Two ports: parallel vectors mean a reducer symbol, and any other pair means
					// an elbow.
					if (item1.Vector.IsParallel(item2.Vector))
					{
						prims = this.GetPrimitivesReducer(drawingSurface);
					}
					else
					{
						prims = this.GetPrimitivesElbow(drawingSurface);
					}
				}
				else if (this.ChainedItems.Count == 3)
				{
					prims = this.GetPrimitivesT(drawingSurface);
				}
				else if (this.ChainedItems.Count == 4)
				{
					prims = this.GetPrimitivesCross(drawingSurface);
				}
				else
				{
					return this.GetQuestionPrimitives(drawingSurface);
				}
				// In single-line depiction the symbol is corrected against vertical pipes before
				// question marks are merged.
				if (this.canSingleDepiction(drawingSurface))
				{
					this.CorrectSymbolByVerticalPipe(prims, drawingSurface, false);
				}
				prims2 = null;
				// Question primitives are added to a non-empty result only outside single-line
				// depiction or outside plan mode. An empty or null result always gets them, so
				// something is drawn even when a builder returned nothing.
				if (prims != null && prims.Count != 0)
				{
					if (this.canSingleDepiction(drawingSurface) == false || Application.PlanMode == false)
					{
						prims2 = this.GetQuestionPrimitives(drawingSurface, partsAlignmentInfo);
					}
				}
				else
				{
					prims2 = this.GetQuestionPrimitives(drawingSurface);
				}
				if (prims2 != null && prims2.Count > 0)
				{
					if (prims == null)
					{
						prims = new ValleLia.Primitives.Primitives();
					}
					foreach (string key_loopVariable in prims2.Keys)
					{
						key = key_loopVariable;
						prims.Add(key, prims2[key]);
					}
				}
				// When T16 is set, every resulting primitive gets the T16 hatch.
				if (this.T16 && prims != null)
				{
					foreach (string key2_loopVariable in prims.Keys)
					{
						key2 = key2_loopVariable;
						this.SetT16Hatch(prims[key2]);
					}
				}
				GC.KeepAlive(this);
				return prims;
			}
		}

		/// <summary>
		/// Overload that passes a null container node to the full version.
		/// </summary>
		public override ValleLia.Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
		{
			ContainerNode nil = null;
			return this.GetPrimitives(drawingSurface, ref nil);
		}

		/// <summary>
		/// Intentionally empty; the joint keeps no extra data to initialize.
		/// </summary>
		public override void InitializeData()
		{
		}

		/// <summary>
		/// True when both Normal and YVector lie horizontal (Z near zero), otherwise when Normal's
		/// Z part is smaller than YVector's. For example, Normal (0,0,1) with YVector (1,0,0) gives
		/// false, and Normal (1,0,0) with YVector (0,0,1) gives true. The PipeSize setter uses it
		/// to decide whether to shift BasePoint.
		/// </summary>
		public override bool IsSizeSwap()
		{
			Point normal = this.Normal;
			double absNormalZ = System.Math.Abs(normal.Z);
			Point yVector = this.YVector;
			double absYVectorZ = System.Math.Abs(yVector.Z);
			if (Calc.IsNearZero(absNormalZ) && Calc.IsNearZero(absYVectorZ))
			{
				return true;
			}
			GC.KeepAlive(this);
			return absNormalZ < absYVectorZ;
		}

		/// <summary>
		/// Taken from the nearby route entity when it is a Pipe, and false otherwise.
		/// </summary>
		public override bool EnablePropertyInsulation
		{
			get
			{
				return this.GetNearRouteEnablePropertyInsulation();
			}
		}

		/// <summary>
		/// The inverse of IsQuestionParts.
		/// </summary>
		public override bool IsShowSingleMark()
		{
			if (this.IsQuestionParts() == false)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Cap symbol path for one port, reducer symbol path for two parallel ports, and "" for
		/// elbows, T and cross joints.
		/// </summary>
		public override string GetSymbolPartsPath()
		{
			if (this.ChainedItems.Count == 1)
			{
				GC.KeepAlive(this);
				return this.GetPartsLanguageSymbolPartsPath(GetCapPath());
			}
			if (this.ChainedItems.Count == 2)
			{
				ChainedItem item1 = this.get_ChainedItem(1);
				ChainedItem item2 = this.get_ChainedItem(2);
				if (item1.Vector.IsParallel(item2.Vector))
				{
					GC.KeepAlive(this);
					return this.GetPartsLanguageSymbolPartsPath(GetReducerPath());
				}
			}
			return "";
		}

		/// <summary>
		/// Returns the base class flag for the given name.
		/// </summary>
		public override ContainerNode.WorkFlag GetContainerNodeWorkFlag(string name)
		{
			ContainerNode.WorkFlag retFlag = base.GetContainerNodeWorkFlag(name);
			if (retFlag == ContainerNode.WorkFlag.RemakeUnconditional)
			{
				return ContainerNode.WorkFlag.RemakeUnconditional;
			}
			return retFlag;
		}

		public override bool IsBendRouteParameter(string parameter)
		{
			return false;
		}

		/// <summary>
		/// No CEQ format rows are produced for this joint.
		/// </summary>
		public override string[] GetCEQFormat(CEQExportFile ceqFile, CEQExportItem expItem)
		{
			string[] format = null;
			return format;
		}

		/// <summary>
		/// No CEQ nodes are reported for this joint.
		/// </summary>
		public override ContainerNode[] GetCEQNodes(ContainerNode node, bool isParent, ContainerNode nodeBefore, ref bool reverse)
		{
			ContainerNode[] nodes = null;
			return nodes;
		}

		/// <summary>
		/// A joint counts as a question part unless port 1 exists and BendRadius is not negative.
		/// When more than one port is registered, port 2 must exist too. A joint with no port 1 is
		/// always a question part.
		/// </summary>
		public override bool IsQuestionParts()
		{
			if (this.get_ChainedItem(1) != null)
			{
				if (this.ChainedItems.Count > 1)
				{
					if (this.get_ChainedItem(2) != null)
					{
						if (this.BendRadius >= 0)
						{
							return false;
						}
					}
				}
				else if (this.BendRadius >= 0)
				{
					return false;
				}
			}
			return true;
		}

		public override double GetBaseHeight(int heightBase, double height)
		{
			return height;
		}

		public override bool IsAutoInterpolateMark()
		{
			return true;
		}

		public override bool IsRemoveAreaByExchangeBarb(IDrawingSurface drawingSurface)
		{
			return true;
		}

		/// <summary>
		/// Reports "冷媒" as "一般". Every in-class caller, including the single-length and branch
		/// builders, gets the mapped key.
		/// </summary>
		public override string GetSymbolScaleKey()
		{
			string scaleKey = base.GetSymbolScaleKey();
			if (scaleKey == "冷媒")
			{
				GC.KeepAlive(this);
				return "一般";
			}
			return scaleKey;
		}

		public override string EntityType
		{
			get
			{
				return EntityTypeName;
			}
		}

		/// <summary>
		/// Outside plan mode, the text is the floor name text followed by the design height with
		/// "mm" removed. Non-negative heights get a leading "+": "2500mm" becomes "+2500", while
		/// "-300mm" stays "-300". Extra tooltip text always follows, and debug text is added when
		/// ExtendedInfoToolTip is on.
		/// </summary>
		public override string ToolTipMessage
		{
			get
			{
				string toolTipMess = "";
				if (Application.PlanMode == false)
				{
					string floorName = "Route.BaseFloorName";
					PropertyInfo pi = Application.PropertyInfos[floorName];
					toolTipMess = this.GetPropertyText(pi);
					string designMmHeight = "Route.Height";
					pi = Application.PropertyInfos[designMmHeight];
					string designHeight = this.GetPropertyText(pi, "a");
					string strMm = "mm";
					string strStr = "";
					designHeight = designHeight.Replace(strMm, strStr);
					double heightVal = StringConvert.ToDouble(designHeight);
					if (heightVal >= 0)
					{
						toolTipMess += "+" + designHeight;
					}
					else
					{
						toolTipMess += designHeight;
					}
				}
				toolTipMess += this.GetAddToolTipMessage();
				if (Application.PartsOptionSettings.ExtendedInfoToolTip == true)
				{
					toolTipMess += this.GetDebugToolTipMessage();
				}
				GC.KeepAlive(this);
				return toolTipMess;
			}
		}

		/// <summary>
		/// The appellation is hidden exactly while the application is in plan mode.
		/// </summary>
		public override bool HideAppellationInToolTipText
		{
			get
			{
				bool playMode = Application.PlanMode;
				GC.KeepAlive(this);
				return playMode;
			}
		}

		public override bool EnableAggregate
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Duct joints group as "SpiralDuctJoint", or as "PipeDuctJoint" when the route entity's
		/// type is "Facility.Pipe.PipeDuct". Non-duct joints group as "Joint".
		/// </summary>
		public override string AggregateGroupKey
		{
			get
			{
				string str;
				if (this.IsDuct())
				{
					str = "SpiralDuctJoint";
					DbEntity route = this.GetRouteEntity();
					if (route != null)
					{
						string pipeDuctType = "Facility.Pipe.PipeDuct";
						if (route.EntityType == pipeDuctType)
						{
							str = "PipeDuctJoint";
						}
					}
				}
				else
				{
					str = "Joint";
				}
				GC.KeepAlive(this);
				return str;
			}
		}

		/// <summary>
		/// Returns one aggregate record counting this joint once, or null when the aggregate file
		/// does not list this group key. A null aggregate file counts as containing every key.
		/// </summary>
		public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
		{
			string bunruiKey = this.AggregateGroupKey;
			bool containGroupKey;
			if (aggregateFile == null)
			{
				containGroupKey = true;
			}
			else
			{
				containGroupKey = aggregateFile.ContainsGroupKey(bunruiKey);
			}
			if (containGroupKey == false)
			{
				GC.KeepAlive(this);
				return null;
			}
			AggregateData[] datas = new AggregateData[1];
			AggregateDataPipeDuct pipeData = new AggregateDataPipeDuct();
			datas[0] = pipeData;
			pipeData.GroupKey = bunruiKey;
			pipeData.AssortGroup = this.GetAggregateGroupName(this.AggregateBunruiKey, this.AggregateGroupKey);
			Layer layer = this.FindLayer(this.LayerID);
			string layerName = "";
			if (layer != null)
			{
				layerName = layer.Name;
			}
			pipeData.Layer = layerName;
			pipeData.Floor = this.BaseFloorAggregate;
			// Without a purpose, the display type and name fall back to "未設定", the key to "" and
			// the order to 0. With a purpose, the key is "Category|PurposeType" and the order
			// comes from the application purpose list.
			Purpose purpose = this.GetPurpose();
			string c;
			if (purpose == null)
			{
				c = "未設定";
			}
			else
			{
				c = purpose.DisplayPurposeType;
			}
			pipeData.SystemPurpose = c;
			string purName;
			if (purpose == null)
			{
				purName = "未設定";
			}
			else
			{
				purName = purpose.Name;
			}
			pipeData.Purpose = purName;
			string purKey;
			if (purpose == null)
			{
				purKey = "";
			}
			else
			{
				purKey = purpose.Category + "|" + purpose.PurposeType;
			}
			pipeData.PurposeKey = purKey;
			int purOrder;
			if (purpose == null)
			{
				purOrder = 0;
			}
			else
			{
				purOrder = Application.PurposeList.GetOrderIndex(purpose.Category, purpose.PurposeType);
			}
			pipeData.PurposeOrder = purOrder;
			pipeData.Item = this.GetPropertyValue("通称");
			pipeData.ModelNumber = this.GetPropertyValue("略号");
			// Size is left empty for joints. UnitWeight is filled only when GetWeight returns a
			// value.
			pipeData.Size = "";
			this.SetAggregateCustomPropertyZoneData(arg, pipeData);
			pipeData.FullID = this.PartsID.FullID;
			pipeData.Insulation = this.GetAggregateInsulation();
			double? weightDouble = this.GetWeight();
			if (weightDouble.HasValue)
			{
				double weightValue = weightDouble.Value;
				pipeData.UnitWeight = weightValue.ToString();
			}
			pipeData.Value = 1;
			GC.KeepAlive(this);
			return datas;
		}

		/// <summary>
		/// Creates a fresh FreeJoint and copies this one into it through Copy.
		/// </summary>
		public override DbEntity Clone()
		{
			FreeJoint entity = new FreeJoint();
			entity.Copy(this);
			return entity;
		}

		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
		}

		/// <summary>
		/// The base class handles a name first. The names below are answered only when the base did
		/// not handle them.
		/// </summary>
		public override bool GetParameter(string name, ref string value)
		{
			if (base.GetParameter(name, ref value))
			{
				return true;
			}
			bool ret = false;
			// メイン記号サブ記号名
			if (name == "PartsSubSetCode")
			{
				ret = true;
				value = this.PartsSubSetCode;
			}
			// Ｔ１６
			else if (name == "T16")
			{
				// "T16" is answered only when IsUseT16 is true; otherwise the method returns
				// false.
				if (this.IsUseT16())
				{
					bool value1 = this.T16;
					value = value1.ToString();
					ret = true;
				}
			}
			// パイプチョイスパラメータ
			else if (name == "PipeSize" || Application.SizeTable.ContainsPropertyName(name))
			{
				// For "PipeSize" or any size-table property, an unfixed size reports
				// UnfixedSizeText. Otherwise the value uses the same wedge-node rule as
				// GetPropertySize (port 2 on a wedge node, else port 1), and "" without port 1.
				ret = true;
				// ルート配管のサイズが定まらないとき
				if (this.UnfixedSize)
				{
					value = UnfixedSizeText;
				}
				else
				{
					ContainerNode node = this.GetContainerNode();
					if (this.ChainedItems != null && this.ChainedItems.ContainsKey(1))
					{
						if (node != null && node.IsWedgeNode() && this.ChainedItems.ContainsKey(2))
						{
							double dbl = this.get_ChainedItem(2).Size.Value1;
							value = dbl.ToString();
						}
						else
						{
							double dbl = this.get_ChainedItem(1).Size.Value1;
							value = dbl.ToString();
						}
					}
					else
					{
						value = "";
					}
				}
			}
			// 継ぎ手
			else if (name == "Joint")
			{
				ret = true;
				value = this.get_PartsSystemData("名称");
			}
			// 旧通称サイズ
			else if (name == "OldFormatedSize")
			{
				ret = true;
				value = this.FormatedSize;
			}
			// 通称サイズ
			else if (name == "FormatedSize")
			{
				ret = true;
				value = this.FormatedSize;
			}
			// 寸法
			else if (name == "Length")
			{
				// "Length" returns the bend arc length as text.
				double dbl = this.Length;
				value = dbl.ToString();
				GC.KeepAlive(this);
				return true;
			}
			else if (name == "PipePartsName")
			{
				// "PipePartsName" asks the route entity for "名称" first, and falls back to this
				// joint's own "名称" property.
				if (this.GetRouteEntity() is FacilityEntity pipe)
				{
					if (pipe.GetParameter("名称", ref value))
					{
						GC.KeepAlive(this);
						return true;
					}
				}
				value = this.GetPropertyValue("名称");
				ret = true;
			}
			return ret;
		}

		/// <summary>
		/// The base class gets the first chance. Size names then go through the port rewrite below,
		/// and "Joint" goes to the container through SetContainerParameter.
		/// </summary>
		public override bool SetParameter(string name, string value)
		{
			// 基本設定
			if (base.SetParameter(name, value) == true)
			{
				return true;
			}
			bool ret = false;
			// メイン記号サブ記号名
			if (name == "PartsSubSetCode")
			{
				ret = true;
				this.SetPropertyValue("略号", value);
			}
			// Ｔ１６
			else if (name == "T16")
			{
				if (this.IsUseT16())
				{
					this.T16 = StringConvert.ToBoolean(value);
					ret = true;
				}
			}
			// パイプチョイスパラメータ
			else if (name == "PipeSize" || Application.SizeTable.ContainsPropertyName(name))
			{
				// A size that parses to 0 is accepted without change, except that plan mode marks
				// the size as unfixed.
				double size = StringConvert.ToDoubleFacilitySize(value);
				if (size == 0)
				{
					if (Application.PlanMode)
					{
						this.UnfixedSize = true;
					}
					return true;
				}
				if (this.ChainedItems != null && this.ChainedItems.Count != 0)
				{
					// The current size text picks which ports to resize. Missing ports, an empty
					// size text or a zero current size end the call with true and change nothing.
					string str = this.GetPropertySize();
					if (string.IsNullOrEmpty(str) == false)
					{
						double dia = StringConvert.ToDouble(str);
						if (dia != 0)
						{
							// Works on a copy of the chained items. Ports that do not match the
							// shape type are dropped. Ports whose Value1 equals the current size
							// are set to the new size, each port number only once. For example,
							// ports 1 and 2 at 50 and port 3 at 25 becomes 65, 65 and 25 when set
							// to 65, with changeKeys [1, 2].
							ChainedItems chs = new ChainedItems();
							chs.Copy(this.ChainedItems);
							string shapeType = this.PartsShapeType;
							List<short> removeKeys = new List<short>();
							List<short> changeKeys = new List<short>();
							foreach (ChainedItem val in chs.Dictionary.Values)
							{
								if (string.IsNullOrEmpty(shapeType) == false && Movement.IsMatchPortNoForShapeType(shapeType, val.No) == false)
								{
									removeKeys.Add(val.No);
									continue;
								}
								Size currSize = val.Size;
								if (currSize != null)
								{
									if (currSize.Value1 == dia)
									{
										if (changeKeys.Contains(val.No) == false)
										{
											changeKeys.Add(val.No);
											val.Size.Value1 = size;
										}
									}
								}
							}
							foreach (short key in removeKeys)
							{
								chs.Remove(key);
							}
							// SetChainedItem rebuilds the ports and their single lengths from the
							// edited copy. The parts ID is then looked up for the new sizes, and
							// is replaced only when a non-empty ID with an ItemID is found.
							this.SetChainedItem(chs);
							PartsID partsID = PartsSubSet.FindByPath(Size.GetSizeTable(this.DocumentSettings), this.PartsID, chs, this.GetPartsSheets());
							if (partsID != null)
							{
								if (partsID.IsEmpty() == false)
								{
									ret = true;
									if (string.IsNullOrEmpty(partsID.ItemID) == false)
									{
										this.PartsID = partsID;
										// A joint outside any container (ContainerID 0) with a
										// resolved parts ID no longer has an unfixed size.
										if (this.ContainerID == 0)
										{
											this.UnfixedSize = false;
										}
									}
								}
							}
							// When the joint sits in a container, the container is told which
							// ports changed so it can resize the connected route.
							Container container = this.FindEntity(this.ContainerID) as Container;
							if (container != null)
							{
								container.ChangeRouteSizeContainer(this, name, value, changeKeys.ToArray());
								ret = true;
							}
						}
						else
						{
							GC.KeepAlive(this);
							return true;
						}
					}
					else
					{
						GC.KeepAlive(this);
						return true;
					}
				}
				else
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			else if (this.SetContainerParameter(name, value))
			{
				return true;
			}
			return ret;
		}

		public override bool CheckParameters(StringCollection errs)
		{
			return base.CheckParameters(errs);
		}

		/// <summary>
		/// Adds the container joint property inside a container and the route size property named
		/// by the size list of the joint's category, falling back to "Route.PipeSize". Insulation
		/// thickness is added when insulated, and air volume or flow volume depends on duct or
		/// pipe.
		/// </summary>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			StringCollection ret = base.GetPropertyIDs(arg);
			if (this.ContainerID > 0)
			{
				ret.Add("PartsSubSet.Joint");
			}
			string cat = this.GetSizeCategory();
			SizeList sizeList = null;
			if (string.IsNullOrEmpty(cat) == false)
			{
				sizeList = Application.SizeTable.get_SizeLists(cat);
			}
			if (sizeList != null)
			{
				string root = "Route.";
				ret.Add(root + sizeList.PropertyName1);
			}
			else
			{
				ret.Add("Route.PipeSize");
			}
			if (this.InsulationFlag)
			{
				ret.Add("Insulation.InsulationThickness");
			}
			if (this.IsDuct())
			{
				ret.Add("Calculation.AirVolume");
				ret.Add("Calculation.FlowVolumeDistribution");
			}
			else if (this.IsPipe())
			{
				ret.Add("Calculation.FlowVolume");
				ret.Add("Calculation.FlowVolumeDistribution");
			}
			GC.KeepAlive(this);
			return this.UnionExternalPartsPropertyIDs(ret);
		}

		/// <summary>
		/// Changes the state only where the base class reports None. The size property, joint,
		/// distribution and the diameter routes become read-only, and insulation thickness becomes
		/// read-only only for insulated IsNewhope joints.
		/// </summary>
		public override PropertyState GetPropertyState(string propertyID)
		{
			PropertyState state = base.GetPropertyState(propertyID);
			if (state == PropertyState.None)
			{
				string sizeName;
				string cat = this.GetSizeCategory();
				SizeList sizeList = null;
				if (string.IsNullOrEmpty(cat) == false)
				{
					sizeList = Application.SizeTable.get_SizeLists(cat);
				}
				if (sizeList != null)
				{
					sizeName = "Route." + sizeList.PropertyName1;
				}
				else
				{
					sizeName = "Route.PipeSize";
				}
				if (propertyID == sizeName)
				{
					state = PropertyState.ReadOnly;
				}
				else if (propertyID == "FormatedString.FormatedSize")
				{
					state = PropertyState.None;
				}
				else if (propertyID == "PartsSubSet.Joint")
				{
					state = PropertyState.ReadOnly;
				}
				else if (propertyID == "Insulation.InsulationThickness" && this.InsulationFlag && this.IsNewhope())
				{
					state = PropertyState.ReadOnly;
				}
				else if (propertyID == "Calculation.FlowVolume")
				{
					state = PropertyState.None;
				}
				else if (propertyID == "Calculation.AirVolume")
				{
					state = PropertyState.None;
				}
				else if (propertyID == "Calculation.FlowVolumeDistribution")
				{
					state = PropertyState.ReadOnly;
				}
				else if (propertyID == "Route.PipeDefaultDiameter")
				{
					state = PropertyState.ReadOnly;
				}
				else if (propertyID == "Route.Pipe_1Diameter")
				{
					state = PropertyState.ReadOnly;
				}
			}
			// A read-only "Parts." property may still be opened up by the external parts state.
			if (state == PropertyState.ReadOnly && propertyID.StartsWith("Parts."))
			{
				state = this.GetExternalPartsPropertyState(propertyID, PropertyState.ReadOnly);
			}
			return state;
		}

		/// <summary>
		/// Groups by the folder part of the parts ID.
		/// </summary>
		public override string GetExpSelGroup()
		{
			string cat = this.PartsID.FolderFullID;
			GC.KeepAlive(this);
			return cat;
		}

		/// <summary>
		/// Appends the size to the parts ID's FullID by size type: Value1 by default, gas and
		/// liquid for refrigerant pipe, Value1 and Value2 for rectangular duct, and three values
		/// for three-pipe refrigerant, joined with "×". For example, gas 12.7 and liquid 6.35
		/// append "12.7×6.35". No size appends nothing.
		/// </summary>
		public override string GetExpSelItem()
		{
			string item;
			Size size = this.GetSize();
			item = this.PartsID.FullID;
			if (size != null)
			{
				switch (size.Type)
				{
					default:
						{
							double dbl = size.Value1;
							item += dbl.ToString();
							break;
						}
					case SizeType.RefrigerantPipe:
						{
							string tmp = "";
							tmp += size.GasInside;
							tmp += "×";
							tmp += size.LiquidInside;
							item += tmp;
							break;
						}
					case SizeType.RectDuct:
						{
							string tmp = "";
							tmp += size.Value1;
							tmp += "×";
							tmp += size.Value2;
							item += tmp;
							break;
						}
					case SizeType.RefrigerantPipe3:
						{
							string tmp = "";
							tmp += size.GasInside;
							tmp += "×";
							tmp += size.Gas2Inside;
							tmp += "×";
							tmp += size.LiquidInside;
							item += tmp;
							break;
						}
				}
			}
			GC.KeepAlive(this);
			return item;
		}

		public override ValleLia.Drawing.SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			return base.CreateSearchPoints(drawingSurface);
		}

		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			return base.CreateTrackers(drawingSurface);
		}
		#endregion

		#region method メソッド
		/// <summary>
		/// Recomputes the single-line length of every port from the current shape, then writes each
		/// port back with UpdateChainedItem. The extended port 2 length is reset first so only the
		/// T or cross rules can set it again.
		/// </summary>
		public override void SetSingleLength()
		{
			this.Backup();
			this.ResetPropertyValue("拡張単線距離②");
			if (this.ChainedItems.Count == 1)
			{
				ChainedItem item1 = this.GetChainedItem(1);
				if (item1 != null)
				{
					this.SetSingleLengthCap(item1);
					this.UpdateChainedItem(item1);
					GC.KeepAlive(this);
					return;
				}
			}
			else if (this.ChainedItems.Count == 2)
			{
				ChainedItem item1 = this.GetChainedItem(1);
				ChainedItem item2 = this.GetChainedItem(2);
				if (item1 != null && item2 != null)
				{
					if (item1.Vector.IsParallel(item2.Vector) == true)
					{
						this.SetSingleLengthReducer(item1, item2);
					}
					else
					{
						this.SetSingleLengthElbow(item1, item2);
					}
					this.UpdateChainedItem(item1);
					this.UpdateChainedItem(item2);
					GC.KeepAlive(this);
					return;
				}
			}
			else if (this.ChainedItems.Count == 3)
			{
				ChainedItem item1 = this.GetChainedItem(1);
				ChainedItem item2 = this.GetChainedItem(2);
				ChainedItem item3 = this.GetChainedItem(3);
				if (item1 != null && item2 != null && item3 != null)
				{
					this.SetSingleLengthT(item1, item2, item3);
					this.UpdateChainedItem(item1);
					this.UpdateChainedItem(item2);
					this.UpdateChainedItem(item3);
					GC.KeepAlive(this);
					return;
				}
			}
			else if (this.ChainedItems.Count == 4)
			{
				ChainedItem item1 = this.GetChainedItem(1);
				ChainedItem item2 = this.GetChainedItem(2);
				ChainedItem item3 = this.GetChainedItem(3);
				ChainedItem item4 = this.GetChainedItem(4);
				if (item1 != null && item2 != null && item3 != null && item4 != null)
				{
					this.SetSingleLengthCross(item1, item2, item3, item4);
					this.UpdateChainedItem(item1);
					this.UpdateChainedItem(item2);
					this.UpdateChainedItem(item3);
					this.UpdateChainedItem(item4);
					GC.KeepAlive(this);
					return;
				}
			}
			// Port counts outside 1 to 4, or a missing port, zero the single length of every
			// stored port.
			this.Backup();
			ChainedItems chainedItems = this.items;
			if (chainedItems != null && chainedItems.Count > 0)
			{
				foreach (ChainedItem item in this.items.Dictionary.Values)
				{
					item.SingleLength = 0;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Only another FreeJoint that also passes the base check can match. External joints are
		/// compared after their external base point offset is added to the alignment point.
		/// </summary>
		public override bool IsNearShape(Entity entity)
		{
			if (!(entity is FreeJoint free))
			{
				return false;
			}
			if (!base.IsNearShape(entity))
			{
				return false;
			}
			PartsAlignmentInfo partsInfo1 = this.PartsAlignmentInfo;
			if (this.IsExternal == true)
			{
				Point basePoint = this.ExternalBasePoint;
				partsInfo1.Point += basePoint;
			}
			PartsAlignmentInfo partsInfo2;
			partsInfo2 = free.PartsAlignmentInfo;
			if (free.IsExternal == true)
			{
				Point basePoint = free.ExternalBasePoint;
				partsInfo2.Point += basePoint;
			}
			// When the alignments differ, the points still have to be near, and the chained items
			// must match in shape. External joints' items are cloned before moving, so the stored
			// items are not shifted.
			if (partsInfo1.IsNearEqual(partsInfo2) == false)
			{
				if (partsInfo1.Point.IsNear(partsInfo2.Point) == false)
				{
					GC.KeepAlive(this);
					return false;
				}
				ChainedItems chs1;
				ChainedItems chs2;
				chs1 = this.ChainedItems;
				if (this.IsExternal == true)
				{
					chs1 = chs1.Clone();
					Point vector = this.ExternalBasePoint;
					chs1.Move(vector);
				}
				chs2 = free.ChainedItems;
				if (free.IsExternal == true)
				{
					chs2 = chs2.Clone();
					Point vector = free.ExternalBasePoint;
					chs2.Move(vector);
				}
				if (chs1.IsNearShapeJointChainedItems(chs2) == false)
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			return true;
		}
		#endregion

		/// <summary>
		/// Replaces the ports with new items built from the given chains, and sets single lengths
		/// according to the port count. Backup runs first and the extended port 2 length is reset.
		/// </summary>
		public override void SetChainedItem(ChainedItems chains)
		{
			this.Backup();
			this.items = new ChainedItems();
			this.ResetPropertyValue("拡張単線距離②");
			if (chains.Count == 1)
			{
				ChainedItem item1 = this.MakeChainedItem(1, chains[1]);
				this.SetSingleLengthCap(item1);
				this.items.Add(item1);
			}
			else if (chains.Count == 2)
			{
				ChainedItem item1 = this.MakeChainedItem(1, chains[1]);
				ChainedItem item2 = this.MakeChainedItem(2, chains[2]);
				if (item1.Vector.IsParallel(item2.Vector) == true)
				{
					this.SetSingleLengthReducer(item1, item2);
				}
				else
				{
					// Elbow ports show pipe ends ("管端表示") and have their insert type cleared.
					this.SetSingleLengthElbow(item1, item2);
					item1.ConnectTypeName = "管端表示";
					item2.ConnectTypeName = "管端表示";
					item1.InsertTypeName = "";
					item2.InsertTypeName = "";
					// 長さ調整
					double interval = 180 - Point.Angle(item1.Vector, item2.Vector);
					// Each elbow port is pushed outward along its vector by tan(interval / 2) ×
					// radius. The radius is half port 1's width, falling back to BendRadius and
					// clamped at 0. For example, a 90° elbow with width 100 moves each port 50
					// out, and a 45° turn moves it about 20.7.
					double size = item1.Size.Width * 0.5;
					if (size == 0)
					{
						size = this.BendRadius;
					}
					if (size < 0)
					{
						size = 0;
					}
					double dis = System.Math.Tan(Angle.ToRadian(interval * 0.5)) * size;
					item1.Length = dis;
					item2.Length = dis;
					Point v = item1.Vector * dis;
					item1.Point += v;
					v = item2.Vector * dis;
					item2.Point += v;
				}
				this.items.Add(item1);
				this.items.Add(item2);
			}
			else if (chains.Count == 3)
			{
				ChainedItem item1 = this.MakeChainedItem(1, chains[1]);
				ChainedItem item2 = this.MakeChainedItem(2, chains[2]);
				ChainedItem item3 = this.MakeChainedItem(3, chains[3]);
				this.SetSingleLengthT(item1, item2, item3);
				// T ports all show pipe ends. Their insert types are kept.
				item1.ConnectTypeName = "管端表示";
				item2.ConnectTypeName = "管端表示";
				item3.ConnectTypeName = "管端表示";
				this.items.Add(item1);
				this.items.Add(item2);
				this.items.Add(item3);
			}
			else if (chains.Count == 4)
			{
				ChainedItem item1 = this.MakeChainedItem(1, chains[1]);
				ChainedItem item2 = this.MakeChainedItem(2, chains[2]);
				ChainedItem item3 = this.MakeChainedItem(3, chains[3]);
				ChainedItem item4 = this.MakeChainedItem(4, chains[4]);
				this.SetSingleLengthCross(item1, item2, item3, item4);
				item1.ConnectTypeName = "管端表示";
				item2.ConnectTypeName = "管端表示";
				item3.ConnectTypeName = "管端表示";
				item4.ConnectTypeName = "管端表示";
				this.items.Add(item1);
				this.items.Add(item2);
				this.items.Add(item3);
				this.items.Add(item4);
			}
			else
			{
				// Other port counts leave the item list empty and only log a debug message.
				Application.Message.Debug("FreeJointのチェインアイテム設定がおかしい");
			}
			GC.KeepAlive(this);
		}

		#region private functions 内部処理関数
		/// <summary>
		/// Handles "Joint", whose value is a '|'-separated list. Its first part is a parts folder
		/// path whose "形状タイプ" property becomes the shape type passed to the container's
		/// SetWorkPath. It returns true for "Joint" even when no container or path is found, and
		/// false for every other name.
		/// </summary>
		private bool SetContainerParameter(string name, string value)
		{
			// フリーフォールジョイントの記号を設定する
			// ChangeFacility で使われるコマンド
			Container cont = this.FindEntity(this.ContainerID) as Container;
			if (name == "Joint")
			{
				if (cont != null)
				{
					string[] vs = value.Split('|');
					if (vs != null && vs.Length > 0 && string.IsNullOrEmpty(vs[0]) == false)
					{
						if (this.Database != null && this.GetPartsSheets() != null)
						{
							string shapeType = "";
							string path = vs[0];
							PartsFolder folder = this.GetPartsSheets().GetPartsFolder(path);
							if (folder != null)
							{
								shapeType = folder.GetPropertyValue("形状タイプ");
							}
							cont.SetWorkPath(vs[0], shapeType, this.ID);
						}
					}
				}
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		private string GetNearRouteSizeKind()
		{
			FacilityEntity facilityEntity = null;
			return GetNearRouteSizeKind(facilityEntity);
		}

		/// <summary>
		/// Reads "サイズ種類" from the given entity, or from the route entity when none is given.
		/// Returns null when neither is a FacilityEntity.
		/// </summary>
		private string GetNearRouteSizeKind(FacilityEntity facilityEntity)
		{
			if (facilityEntity == null)
			{
				if (this.GetRouteEntity() is FacilityEntity fa)
				{
					facilityEntity = fa;
				}
				else
				{
					GC.KeepAlive(this);
					return null;
				}
			}
			string sizeKind = facilityEntity.GetPropertyValue("サイズ種類");
			GC.KeepAlive(this);
			return sizeKind;
		}

		/// <summary>
		/// Size of the route entity when it is a FacilityEntity, and null otherwise.
		/// </summary>
		private Size GetNearRouteSize()
		{
			if (this.GetRouteEntity() is FacilityEntity facilityEntity)
			{
				Size size = facilityEntity.Size;
				GC.KeepAlive(this);
				return size;
			}
			GC.KeepAlive(this);
			return null;
		}

		private bool GetNearRouteInsulationFlag()
		{
			if (this.GetRouteEntity() is Pipe pipe)
			{
				bool insulationFlag = pipe.InsulationFlag;
				GC.KeepAlive(this);
				return insulationFlag;
			}
			GC.KeepAlive(this);
			return false;
		}

		private bool GetNearRouteEnablePropertyInsulation()
		{
			if (this.GetRouteEntity() is Pipe pipe)
			{
				bool thickness = pipe.EnablePropertyInsulation;
				GC.KeepAlive(this);
				return thickness;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Insulation thickness of the given or route entity, and 0 when there is no entity or it
		/// is not insulated.
		/// </summary>
		private double GetNearRouteInsulationThickness(FacilityEntity facilityEntity)
		{
			if (facilityEntity == null)
			{
				if (this.GetRouteEntity() is FacilityEntity fa)
				{
					facilityEntity = fa;
				}
				else
				{
					GC.KeepAlive(this);
					return 0;
				}
			}
			if (facilityEntity.InsulationFlag)
			{
				double dbl = facilityEntity.InsulationThickness;
				GC.KeepAlive(this);
				return dbl;
			}
			GC.KeepAlive(this);
			return 0;
		}

		private bool IsNearRouteFlexibleDuct()
		{
			FacilityEntity facilityEntity = null;
			return IsNearRouteFlexibleDuct(facilityEntity);
		}

		/// <summary>
		/// True only when the given or route entity reports IsFlexibleDuct.
		/// </summary>
		private bool IsNearRouteFlexibleDuct(FacilityEntity facilityEntity)
		{
			if (facilityEntity == null)
			{
				if (this.GetRouteEntity() is FacilityEntity fa)
				{
					facilityEntity = fa;
				}
				else
				{
					return false;
				}
			}
			if (facilityEntity.IsFlexibleDuct())
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Decides whether the end of port `no` is drawn hidden. In unit charts a port is hidden
		/// exactly when it is not connected at its end, and ports that show their edge connect type
		/// are never hidden.
		/// </summary>
		private bool IsEdgeHide(short no, IDrawingSurface drawingSurface)
		{
			bool edgeChk = false;
			ContainerNode cNode;
			DbEntity ent;
			bool dummyEnd;
			bool checkDraw = false;
			ChainedItem item = this.items[no];
			if (item != null)
			{
				if (this.IsUnitChart())
				{
					return item.ConnectEnd == false;
				}
				if (item.IsShowEdgeConnectType())
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			cNode = null;
			if (item != null)
			{
				if (item.ConnectEnd == false)
				{
					// For an unconnected end, the neighbour comes from the CEQ port node. A
					// flexible neighbour hides the end. A route pipe hides it when the pipe is not
					// inverted and longer than 0.001; otherwise it hides it only when neither pipe
					// end is connected.
					cNode = this.GetCEQPortNode(no);
				}
			}
			dummyEnd = false;
			Pipe pipe = null;
			if (cNode != null)
			{
				if (cNode.Movement.IsRoute())
				{
					pipe = this.FindEntity(cNode.ID) as Pipe;
				}
				else if (cNode.Movement.IsFlexible())
				{
					dummyEnd = true;
					checkDraw = true;
				}
			}
			if (pipe != null)
			{
				if (pipe.IsInversionRoute() == false && 0.001 < pipe.LengthChainedItems)
				{
					dummyEnd = true;
				}
				else
				{
					dummyEnd = pipe.get_ChainedItem(1).ConnectEnd == false && pipe.get_ChainedItem(2).ConnectEnd == false;
				}
				checkDraw = dummyEnd;
			}
			// Even then, the end is shown when the port points along the view direction
			// (IsParallel true with edgeChk false) and the neighbour entity is not drawn on this
			// surface.
			if (checkDraw && cNode != null && cNode.ID != 0 && item != null)
			{
				Matrix matrix = drawingSurface.TransformReverseMatrix;
				Point normal = Point.ZVector * matrix;
				Point normalu = item.Vector;
				if (normalu.IsParallel(normal, ref edgeChk) == true && edgeChk == false)
				{
					ent = this.FindEntity(cNode.ID);
					if (ent != null)
					{
						if (ent.IsDraw(drawingSurface) == false)
						{
							dummyEnd = false;
						}
					}
				}
			}
			GC.KeepAlive(this);
			return dummyEnd;
		}

		/// <summary>
		/// Fills slots 4 to 36 of the given pipe CEQ format array, so the caller must supply at
		/// least 37 entries. The BE side codes, single-line code, vectors, placement point, purpose
		/// and flow volume are computed, and the remaining slots get fixed placeholder values.
		/// </summary>
		private string[] GetCEQFormatPipeOther(string[] format, CEQExportFile ceqFile)
		{
			string[] beString = this.GetCEQBeCode(ceqFile);
			format[4] = beString[0]; // ＢＥ側ノード種類
			format[5] = beString[1]; // ＢＥ側接続ポート番号
			format[6] = beString[2]; // ＢＥ側設備ＩＤ
			string csString;
			uint viewportID = ceqFile.ViewportID;
			csString = this.GetCEQSingleCode(ceqFile.FileVersion, viewportID);
			format[7] = csString; // 単線記号
			format[8] = "0"; // 水角１
			format[9] = "0"; // 水角２
			format[10] = "0"; // 計画高さ
			format[11] = "0"; // 貫通高さ
			format[12] = "0"; // 貫通しないフラグ→１貫通しない、０貫通する
			format[13] = "0"; // 壁中心から
			format[14] = "0"; // スリーブ指示なし→１指示する、０指示しない
			format[15] = "0"; // 一般シリンダ径→スリーブ指示ありの場合に必要
			format[16] = "0"; // 一般シリンダ厚→スリーブ指示ありの場合に必要
			format[17] = "0"; // 一般シリンダ長→スリーブ指示ありの場合に必要
			format[18] = "0"; // フランジ長→ＣＥ側
			format[19] = "0"; // フランジ長→ＣＳ側
			format[20] = "0"; // Ｕベンド並列長→ＣＥ側
			format[21] = "0"; // Ｕベンド並列長→ＣＳ側
			format[22] = "0"; // Ｕベンド並列距離
			format[23] = "0"; // Ｕベンド保温ありの時→フラットデプス
			format[24] = "0"; // 納まり点で指示（ＮＧ）、配管の中心線で指示（ＯＫ）
			ValleLia.Math.Point vector3d;
			ValleLia.Math.Point zVector = this.Vector;
			format[25] = zVector.ToCEQString(); // 立面方向ベクトル
			ValleLia.Math.Point yVector = this.YVector;
			format[26] = yVector.ToCEQString(); // 平面方向ベクトル
			vector3d = this.BasePoint;
			format[27] = this.GetCEQPoint(ceqFile, vector3d); // 配置点
			format[28] = "0"; // 途中に折り曲げ点有りの場合のリユ-ス
			format[29] = "0"; // ＩＤ
			format[30] = "0"; // 機器納まり面での指示
			format[31] = "0"; // 制約拘束
			format[32] = "-1,-1,-1,-1";
			format[33] = "0"; // 貫通角度を固定する
			format[34] = this.GetCEQPurposeCode(ceqFile); // 目的
			format[35] = this.GetCEQFlowVolume(); // 流量
			format[36] = "0"; // 補足拘束
			return format;
		}

		/// <summary>
		/// Duct counterpart of the pipe CEQ filler. It writes fixed values into slots 4 to 36,
		/// except for the single-line code, the placement point, the two direction vectors, the
		/// purpose and the air volume.
		/// </summary>
		private string[] GetCEQFormatDuctOther(string[] format, CEQExportFile ceqFile)
		{
			format[4] = "18"; // キャップ
			format[5] = "0"; // ダミーポートナンバー
			format[6] = "0"; // ダミー接続機器ＩＤ
			format[7] = "0"; // ダミー機器ポート番号
			format[8] = "0"; // 水角１
			format[9] = "0"; // 水角２
			format[10] = "0"; // 計画高さ
			format[11] = "0"; // 貫通高さ
			format[12] = "0"; // 貫通しないフラグ→１貫通しない、０貫通する
			format[13] = "0"; // 壁中心から
			format[14] = "0"; // スリーブ指示なし→１指示する、０指示しない
			format[15] = "0"; // 一般シリンダ径→スリーブ指示ありの場合に必要
			format[16] = "0"; // 一般シリンダ厚→スリーブ指示ありの場合に必要
			format[17] = "0"; // 一般シリンダ長→スリーブ指示ありの場合に必要
			format[18] = "0"; // FH面レベル
			format[19] = "0"; // FH寸法
			format[20] = "0"; // FL寸法
			format[21] = "0"; // キャップ基準ポート長
			format[22] = "0"; // ラインフラグ
			format[23] = "0"; // フラットデプス
			format[24] = ""; // グラフィッグ表示
			string beString;
			uint viewportID = ceqFile.ViewportID;
			beString = this.GetCEQSingleCode(ceqFile.FileVersion, viewportID); // グラフィッグ表示
			format[25] = beString;
			ValleLia.Math.Point vector3d;
			vector3d = this.BasePoint;
			format[26] = this.GetCEQPoint(ceqFile, vector3d); // 設置基点
			format[27] = "0"; // 途中に折り曲げ点有りの場合のリユ-ス
			format[28] = "0"; // ＩＤ
			format[29] = "0"; // 機器納まり面での指示
			format[30] = "0"; // 制約拘束
			ValleLia.Math.Point zVector = this.Vector;
			format[31] = zVector.ToCEQString(); // 立面方向ベクトル
			ValleLia.Math.Point yVector = this.YVector;
			format[32] = yVector.ToCEQString(); // 平面方向ベクトル
			format[33] = this.GetCEQPurposeCode(ceqFile); // 目的
			format[34] = this.GetCEQAirVolume();
			format[35] = "-1,-1,-1,-1";
			format[36] = "0,0,0"; // 補足拘束
			return format;
		}
		#endregion

		#region GetPrimitivers
		/// <summary>
		/// Elbow primitives. Returns null when either port is missing or the ports are parallel.
		/// </summary>
		protected ValleLia.Primitives.Primitives GetPrimitivesElbow(IDrawingSurface drawingSurface)
		{
			Container cont = null;
			ContainerNode container = null;
			ChainedItem selectItem = null;
			ChainedItem chdItem1 = this.items[1];
			ChainedItem chdItem2 = this.items[2];
			if (chdItem1 == null || chdItem2 == null || chdItem1.Vector.IsParallel(chdItem2.Vector))
			{
				GC.KeepAlive(this);
				return null;
			}
			ValleLia.Primitives.Primitives prims = new ValleLia.Primitives.Primitives();
			ValleLia.Math.Arc arc = this.BendArc;
			cont = null;
			container = this.GetContainerNode(ref cont);
			FacilityEntity entityPipe = null;
			if (container != null)
			{
				bool DrawFlexiable = false;
				// Walks the two route nodes of the container, checking first against port 2's
				// point and then against port 1's. The first route entity found is used for
				// insulation thickness and the flexible-duct check.
				Point otherVector = chdItem2.Point;
				// 曲りの先のどっちが面間の管路に接続している？
				for (int loop = 0; loop < 2 && DrawFlexiable == false; loop++)
				{
					ContainerNode pubNode = container.GetRouteNode(loop);
					if (pubNode != null)
					{
						if (entityPipe == null)
						{
							entityPipe = this.FindEntity(pubNode.ID) as FacilityEntity;
						}
						if (pubNode.Movement.GetLine().IsOnLine(otherVector) == false && pubNode.Movement.GetLine().S.IsNear(otherVector) == false && pubNode.Movement.GetLine().E.IsNear(otherVector) == false)
						{
							ContainerNode pContainer = pubNode.GetNodeToBranchingNodeOfOtherNodeSide(container);
							if (pContainer != null)
							{
								if ((pContainer.ParentNodeCount + pContainer.BranchNodeCount) == 1 && pContainer.ID == 0 || pContainer.IsBendNode())
								{
									DrawFlexiable = true;
								}
							}
						}
					}
					otherVector = chdItem1.Point;
				}
			}
			// Outside single-line depiction the elbow is drawn as a solid. Two- and three-pipe
			// refrigerant sizes get a rounded rectangle bend, and other sizes a cylinder bend.
			if (this.canSingleDepiction(drawingSurface) == false)
			{
				Size iSize = chdItem1.Size;
				if (iSize != null && (iSize.IsRefrigerantPipe2Type() || chdItem1.Size.IsRefrigerantPipe3Type()))
				{
					ValleLia.Primitives.RoundedRectangleSolid rndRSolid = new ValleLia.Primitives.RoundedRectangleSolid();
					rndRSolid.SolidType = ValleLia.Primitives.RoundedRectangleSolid.SolidTypeFlag.SpaceType_2Y;
					// An end hidden by IsEdgeHide also gets a straight run of 2.0 on that side.
					byte edgeHideByte = (byte)(this.IsEdgeHide(1, drawingSurface) ? 1 : 0);
					rndRSolid.HideShapeOfLower = edgeHideByte != 0;
					if (edgeHideByte != 0)
					{
						rndRSolid.StraightOfLower = 2.0;
					}
					edgeHideByte = (byte)(this.IsEdgeHide(2, drawingSurface) ? 1 : 0);
					rndRSolid.HideShapeOfUpper = edgeHideByte != 0;
					if (edgeHideByte != 0)
					{
						rndRSolid.StraightOfUpper = 2.0;
					}
					// Corner rounding is 45% of the smaller outside size.
					double rouBase = chdItem1.Size.MinOutsideSize * 0.45;
					rndRSolid.RoundOfLower = rouBase;
					rndRSolid.RoundOfUpper = rouBase;
					rndRSolid.ShapeOfLower.Center = chdItem1.Point;
					rndRSolid.ShapeOfLower.Normal = -chdItem1.Vector;
					rndRSolid.ShapeOfUpper.Center = chdItem2.Point;
					rndRSolid.ShapeOfUpper.Normal = chdItem2.Vector;
					// Width and height are swapped when the joint Normal lines up more with port
					// 1's YVector than with its Normal, so the section keeps its orientation
					// through the bend.
					double dirChk1 = this.Normal.ComponentsOfVector(chdItem1.Normal);
					double dirChk2 = this.Normal.ComponentsOfVector(chdItem1.YVector);
					if (System.Math.Abs(dirChk1) >= System.Math.Abs(dirChk2))
					{
						rndRSolid.ShapeOfLower.Width = chdItem1.Size.Width;
						rndRSolid.ShapeOfLower.Height = chdItem1.Size.Height;
						rndRSolid.ShapeOfUpper.Width = chdItem2.Size.Width;
						rndRSolid.ShapeOfUpper.Height = chdItem2.Size.Height;
						rndRSolid.ShapeOfLower.Vector = chdItem1.YVector;
						rndRSolid.ShapeOfUpper.Vector = chdItem2.YVector;
					}
					else
					{
						rndRSolid.ShapeOfLower.Width = chdItem1.Size.Height;
						rndRSolid.ShapeOfLower.Height = chdItem1.Size.Width;
						rndRSolid.ShapeOfUpper.Width = chdItem2.Size.Height;
						rndRSolid.ShapeOfUpper.Height = chdItem2.Size.Width;
						rndRSolid.ShapeOfLower.Vector = chdItem1.Normal;
						rndRSolid.ShapeOfUpper.Vector = chdItem2.Normal;
					}
					// The section vectors are flipped where needed so both point from the arc
					// middle toward its center.
					Point vector = arc.Center - arc.Middle;
					Point otherCenter = vector.UnitVector();
					if (otherCenter.ComponentsOfVector(rndRSolid.ShapeOfLower.Vector) < 0)
					{
						rndRSolid.ShapeOfLower.Vector = -rndRSolid.ShapeOfLower.Vector;
					}
					if (otherCenter.ComponentsOfVector(rndRSolid.ShapeOfUpper.Vector) < 0)
					{
						rndRSolid.ShapeOfUpper.Vector = -rndRSolid.ShapeOfUpper.Vector;
					}
					rndRSolid.HL_NoneCrossLineMesh = true;
					prims.Add("roundedRectangleSolid", rndRSolid);
				}
				else
				{
					ValleLia.Primitives.CylinderBend cyndBend = new ValleLia.Primitives.CylinderBend();
					cyndBend.ShapeOfLower.Normal = this.Vector;
					cyndBend.ShapeOfLower.Vector = -this.YVector;
					cyndBend.Theta = arc.SweepAngle;
					cyndBend.ShapeOfLower.Center = chdItem1.Point;
					// Cylinder radius is half the outer diameter plus the route insulation
					// thickness, and the bend deflection is the arc radius.
					double canwidth = this.OutDiameter * 0.5;
					cyndBend.ShapeOfLower.Radius = this.GetNearRouteInsulationThickness(entityPipe) + canwidth;
					cyndBend.Deflection = arc.Radius;
					cyndBend.HideShapeOfLower = this.IsEdgeHide(1, drawingSurface);
					cyndBend.HideShapeOfUpper = this.IsEdgeHide(2, drawingSurface);
					cyndBend.HL_NoneCrossLineMesh = true;
					prims.Add("cylinderBend", cyndBend);
				}
				// Back-model, front-elevation and section-back surfaces also get the centre line
				// arc drawn with the database pipe centre line pen.
				if (drawingSurface.Type == DrawingSurfaceType.ModelBack || drawingSurface.Type == DrawingSurfaceType.FrontElevation || drawingSurface.Type == DrawingSurfaceType.SectionBack)
				{
					ValleLia.Primitives.Arc centerarc = new ValleLia.Primitives.Arc();
					centerarc.Shape = arc;
					centerarc.PenWidth = this.Database.PipeCenterLine.PenWidth;
					centerarc.PenPattern = this.Database.PipeCenterLine.PenPattern;
					centerarc.PenColor = this.Database.PipeCenterLine.PenColor;
					this.SetRouteCenterLineHLAttribute(centerarc);
					prims.Add("centerarc", centerarc);
				}
			}
			else
			{
				if (this.get_SingleHide(drawingSurface.ViewportID))
				{
					GC.KeepAlive(this);
					return this.GetPrimitivesDummyPoint();
				}
				bool edge1ConectDuctHide = false;
				string scaleKey = this.GetSymbolScaleKey();
				if (scaleKey == "汚水")
				{
					edge1ConectDuctHide = true;
				}
				selectItem = null;
				bool flListFlg = false;
				bool lineHide = false;
				// GetFreeJointElbowType chooses the single-line form: no selected port gives the
				// slope elbow symbol, lineHide gives the down symbol, and otherwise the up symbol
				// is drawn. A nearby flexible duct replaces the symbol with a point or arc.
				this.GetFreeJointElbowType(drawingSurface, chdItem1, chdItem2, ref selectItem, ref lineHide, ref flListFlg);
				bool flexibleDuct = this.IsNearRouteFlexibleDuct(entityPipe);
				if (selectItem == null)
				{
					if (flexibleDuct)
					{
						string pointKey = "point";
						prims.Add(pointKey, this.GetDummyPointPrimitive(this.PartsAlignmentInfo.Point));
					}
					else
					{
						double litu = this.GetMarkInterpolater(drawingSurface, ref cont, ref container);
						if (this.IsHideMarkScale(drawingSurface, litu))
						{
							return this.GetPrimitivesDummyPoint();
						}
						// Barbs are dropped based on the viewport single scale × interpolater ×
						// 100, the same test every builder here uses.
						bool deleteBarb = this.SingleLineSetting.IsDeleteBarb(this.get_SingleScale(drawingSurface.ViewportID) * litu * 100);
						Point nml = Point.ZVector * drawingSurface.TransformReverseMatrix;
						bool normalVertical = this.Normal.IsVertical(nml);
						prims = this.GetFreeJointSlopeElbowSinglePrimitives(drawingSurface, chdItem1, chdItem2, edge1ConectDuctHide, this.IsDuct(), deleteBarb, litu, normalVertical);
						// When the joint Normal is not vertical to the view direction, branch
						// polylines for both ports are added under keys "branch1", "branch2", and
						// so on.
						if (normalVertical == false)
						{
							double singleLength1 = 0;
							double singleLength2 = 0;
							this.GetUpDnAndSingleLength(drawingSurface, chdItem1, edge1ConectDuctHide, litu, ref singleLength1);
							this.GetUpDnAndSingleLength(drawingSurface, chdItem2, edge1ConectDuctHide, litu, ref singleLength2);
							ValleLia.Primitives.Primitives branchprim = this.GetPrimitivesBranch(scaleKey, chdItem1.Vector, chdItem2.Vector, singleLength1, singleLength2, true);
							int branchNumber = 1;
							foreach (Primitive primitive in branchprim.Values)
							{
								prims.Add("branch" + branchNumber, primitive);
								branchNumber++;
							}
						}
						this.SetUseSolidLineJointBarb(prims, drawingSurface, deleteBarb);
					}
				}
				else if (lineHide == true)
				{
					double singleLength = this.GetMarkInterpolater(drawingSurface, ref cont, ref container);
					if (this.IsHideMarkScale(drawingSurface, singleLength))
					{
						return this.GetPrimitivesDummyPoint();
					}
					bool deleteBarb = this.SingleLineSetting.IsDeleteBarb(this.get_SingleScale(drawingSurface.ViewportID) * singleLength * 100);
					if (flexibleDuct)
					{
						ValleLia.Primitives.Arc primArc = this.GetPrimitiveDnArc(drawingSurface, selectItem, singleLength);
						prims.Add("Barb2_Arc", primArc);
					}
					else
					{
						prims = this.GetFreeJointDnElbowSinglePrimitives(drawingSurface, selectItem, edge1ConectDuctHide, this.IsDuct(), deleteBarb, singleLength);
					}
					this.SetUseSolidLineJointBarb(prims, drawingSurface, deleteBarb);
				}
				else
				{
					double litu = this.GetMarkInterpolater(drawingSurface, ref cont, ref container);
					if (this.IsHideMarkScale(drawingSurface, litu))
					{
						return this.GetPrimitivesDummyPoint();
					}
					bool deleteBarb = this.SingleLineSetting.IsDeleteBarb(this.get_SingleScale(drawingSurface.ViewportID) * litu * 100);
					// The up symbol is shifted by the vertical offset vector after all its parts
					// are built.
					Point v = this.GetVerticalSymbolOffsetVector(drawingSurface, cont, container, litu);
					if (flexibleDuct)
					{
						if (flListFlg == false)
						{
							string pointKey = "point";
							prims.Add(pointKey, this.GetDummyPointPrimitive(this.PartsAlignmentInfo.Point));
						}
					}
					else
					{
						prims = this.GetFreeJointUpElbowSinglePrimitives(drawingSurface, selectItem, edge1ConectDuctHide, this.IsDuct(), deleteBarb, litu);
					}
					if (flListFlg)
					{
						string circleKey = "Pipe_Circle";
						prims.Add(circleKey, this.GetPrimitiveUpCircle(drawingSurface, selectItem, litu));
					}
					if (v.IsEmpty() == false)
					{
						prims.Move(v);
					}
					this.SetUseSolidLineJointBarb(prims, drawingSurface, deleteBarb);
				}
			}
			return prims;
		}

		/// <summary>
		/// T primitives. Returns null unless ports 1 and 2 are parallel and port 3 is not parallel
		/// to them.
		/// </summary>
		protected ValleLia.Primitives.Primitives GetPrimitivesT(IDrawingSurface drawingSurface)
		{
			bool edgeChk = false;
			Container cont = null;
			ContainerNode container = null;
			ChainedItem chdItem1 = this.items[1];
			ChainedItem chdItem2 = this.items[2];
			ChainedItem chdItem3 = this.items[3];
			if (chdItem1 == null || chdItem2 == null || chdItem3 == null || chdItem1.Vector.IsParallel(chdItem2.Vector) == false)
			{
				GC.KeepAlive(this);
				return null;
			}
			if (chdItem1.Vector.IsParallel(chdItem3.Vector))
			{
				GC.KeepAlive(this);
				return null;
			}
			ValleLia.Primitives.Primitives prims = new ValleLia.Primitives.Primitives();
			// Ｔ継手
			Point zVector = Point.ZVector;
			// The surface's Z axis mapped back into model space, used to find which ports point at
			// the viewer.
			Matrix mat2Cam = drawingSurface.TransformReverseMatrix;
			zVector *= mat2Cam;
			// Outside single-line depiction the T is only a dummy point at the base point.
			if (this.canSingleDepiction(drawingSurface) == false)
			{
				string dummyKey = "DummyPoint";
				prims.Add(dummyKey, this.GetDummyPointPrimitive(this.BasePoint));
			}
			else
			{
				double singoLength = this.GetMarkInterpolater(drawingSurface, ref cont, ref container);
				if (this.IsHideMarkScale(drawingSurface, singoLength))
				{
					string dummyKey = "DummyPoint";
					prims.Add(dummyKey, this.GetDummyPointPrimitive(this.BasePoint));
					GC.KeepAlive(this);
					return prims;
				}
				bool deleteBarb = this.SingleLineSetting.IsDeleteBarb(this.get_SingleScale(drawingSurface.ViewportID) * singoLength * 100);
				bool edge1ConectDuctHide = false;
				bool mainVertical = false;
				bool branchVertical = false;
				string scaleKey = this.GetSymbolScaleKey();
				if (scaleKey == "汚水")
				{
					edge1ConectDuctHide = true;
				}
				// 分流するチェインのベクトルと管の法線ベクトルが並行になる場合
				if (zVector.IsParallel(chdItem3.Vector))
				{
					// When the branch points at the viewer, port 2 is replaced by a copy carrying
					// the stored extended length, so the real chained item is not modified.
					ChainedItem tmpItem = new ChainedItem();
					tmpItem.Copy(chdItem2);
					chdItem2 = tmpItem;
					string expendKey = this.GetPropertyValue("拡張単線距離②");
					if (string.IsNullOrEmpty(expendKey) == false)
					{
						double expend = StringConvert.ToDouble(expendKey);
						if (Calc.IsNearZero(expend) == false)
						{
							tmpItem.SingleLength = expend;
						}
					}
				}
				double length1, length2, length3;
				// For "汚水", every length is shortened by 0.65 before scaling. The value left off
				// is the barb arc radius added further down.
				if (edge1ConectDuctHide)
				{
					length1 = this.GetSingleLength(chdItem1.SingleLength - 0.65, drawingSurface) * singoLength;
					length2 = this.GetSingleLength(chdItem2.SingleLength - 0.65, drawingSurface) * singoLength;
					length3 = this.GetSingleLength(chdItem3.SingleLength - 0.65, drawingSurface) * singoLength;
				}
				else
				{
					length1 = this.GetSingleLength(chdItem1.SingleLength, drawingSurface) * singoLength;
					length2 = this.GetSingleLength(chdItem2.SingleLength, drawingSurface) * singoLength;
					length3 = this.GetSingleLength(chdItem3.SingleLength, drawingSurface) * singoLength;
				}
				Point branchPoint = Point.Empty;
				// Main run along the view direction: the branch line starts at the 0.8 barb
				// radius, a circle of that radius marks the run, and the whole set is shifted by
				// the vertical offset at the end.
				if (zVector.IsParallel(chdItem1.Vector) && zVector.IsParallel(chdItem2.Vector))
				{
					mainVertical = true;
					branchPoint = this.GetVerticalSymbolOffsetVector(drawingSurface, cont, container, singoLength);
					double barbLength = this.GetSingleLength(0.8, drawingSurface) * singoLength;
					ValleLia.Primitives.Line singoLine = new ValleLia.Primitives.Line();
					singoLine.Shape.S = this.BasePoint + chdItem3.Vector * barbLength;
					singoLine.Shape.E = this.BasePoint + chdItem3.Vector * length3;
					prims.Add("line1", singoLine);
					ValleLia.Primitives.Circle cirl = new ValleLia.Primitives.Circle();
					cirl.Shape.Center = this.PartsAlignmentInfo.Point;
					cirl.Shape.Normal = zVector;
					cirl.Shape.Vector = chdItem3.Vector * drawingSurface.TransformMatrix;
					cirl.Shape.Vector.Z = 0;
					cirl.Shape.Vector = cirl.Shape.Vector * drawingSurface.TransformReverseMatrix;
					cirl.Shape.Vector = cirl.Shape.Vector.UnitVector();
					cirl.Shape.Radius = barbLength;
					prims.Add("Pipe_Circle", cirl);
				}
				else if (zVector.IsParallel(chdItem3.Vector, ref edgeChk))
				{
					branchVertical = true;
					double barbLength = this.GetSingleLength(0.8, drawingSurface) * singoLength;
					// Branch along the view direction: when edgeChk stays false, two run lines and
					// a circle are drawn. Otherwise a straight run plus two 120° arcs starting at
					// 30° on opposite sides of port 1 are drawn.
					if (edgeChk == false)
					{
						ValleLia.Primitives.Line singoLine = new ValleLia.Primitives.Line();
						singoLine.Shape.S = this.BasePoint + chdItem1.Vector * barbLength;
						singoLine.Shape.E = this.BasePoint + chdItem1.Vector * length1;
						prims.Add("line1", singoLine);
						singoLine = new ValleLia.Primitives.Line();
						singoLine.Shape.S = this.BasePoint + chdItem2.Vector * barbLength;
						singoLine.Shape.E = this.BasePoint + chdItem2.Vector * length2;
						prims.Add("line2", singoLine);
						ValleLia.Primitives.Circle cirl = new ValleLia.Primitives.Circle();
						cirl.Shape.Center = this.PartsAlignmentInfo.Point;
						cirl.Shape.Normal = zVector;
						cirl.Shape.Vector = chdItem1.Vector * drawingSurface.TransformMatrix;
						cirl.Shape.Vector.Z = 0;
						cirl.Shape.Vector = cirl.Shape.Vector * drawingSurface.TransformReverseMatrix;
						cirl.Shape.Vector = cirl.Shape.Vector.UnitVector();
						cirl.Shape.Radius = barbLength;
						prims.Add("Pipe_Circle", cirl);
					}
					else
					{
						ValleLia.Primitives.Line singoLengthLine = new ValleLia.Primitives.Line();
						singoLengthLine.Shape.S = this.BasePoint + chdItem1.Vector * length1;
						singoLengthLine.Shape.E = this.BasePoint + chdItem2.Vector * length2;
						prims.Add("line1", singoLengthLine);
						ValleLia.Primitives.Arc arc1 = new ValleLia.Primitives.Arc();
						arc1.Shape.Center = this.PartsAlignmentInfo.Point;
						arc1.Shape.StartAngle = 30;
						arc1.Shape.SweepAngle = 120;
						arc1.Shape.Normal = zVector;
						arc1.Shape.Vector = chdItem1.Vector * drawingSurface.TransformMatrix;
						arc1.Shape.Vector.Z = 0;
						arc1.Shape.Vector = arc1.Shape.Vector * drawingSurface.TransformReverseMatrix;
						arc1.Shape.Vector = arc1.Shape.Vector.UnitVector();
						arc1.Shape.Radius = barbLength;
						prims.Add("Barb2_Arc1", arc1);
						ValleLia.Primitives.Arc arc2 = new ValleLia.Primitives.Arc();
						arc2.Shape.Center = this.PartsAlignmentInfo.Point;
						arc2.Shape.StartAngle = 30;
						arc2.Shape.SweepAngle = 120;
						arc2.Shape.Normal = zVector;
						arc2.Shape.Vector = -chdItem1.Vector * drawingSurface.TransformMatrix;
						arc2.Shape.Vector.Z = 0;
						arc2.Shape.Vector = arc2.Shape.Vector * drawingSurface.TransformReverseMatrix;
						arc2.Shape.Vector = arc2.Shape.Vector.UnitVector();
						arc2.Shape.Radius = barbLength;
						prims.Add("Barb2_Arc2", arc2);
					}
				}
				else if (string.IsNullOrEmpty(this.GetPropertyValue("CheeseSubSymbol")) == false)
				{
					// With a "CheeseSubSymbol" value, the branch is drawn as two elbow-style
					// curves from port 3 to each run port, instead of a straight run plus one
					// branch.
					int branchNumber = 1;
					ValleLia.Primitives.Primitives selevtPrims = this.GetPrimitivesBranch(scaleKey, chdItem3.Vector, chdItem1.Vector, length3, length1, true);
					foreach (Primitive primitive in selevtPrims.Values)
					{
						prims.Add("branch" + branchNumber, primitive);
						branchNumber++;
					}
					selevtPrims = this.GetPrimitivesBranch(scaleKey, chdItem3.Vector, chdItem2.Vector, length3, length2, false);
					foreach (Primitive primitive in selevtPrims.Values)
					{
						prims.Add("branch" + branchNumber, primitive);
						branchNumber++;
					}
				}
				else
				{
					ValleLia.Primitives.Line singoLengthLine = new ValleLia.Primitives.Line();
					singoLengthLine.Shape.S = this.BasePoint + chdItem1.Vector * length1;
					singoLengthLine.Shape.E = this.BasePoint + chdItem2.Vector * length2;
					prims.Add("line1", singoLengthLine);
					// 分岐管の部品配置
					ValleLia.Primitives.Primitives selevtPrims = this.GetPrimitivesBranch(scaleKey, chdItem1.Vector, chdItem3.Vector, length1, length3, false);
					int branchNumber = 1;
					foreach (Primitive primitive in selevtPrims.Values)
					{
						prims.Add("branch" + branchNumber, primitive);
						branchNumber++;
					}
				}
				// バーブ用単線
				if (this.IsDuct() == false)
				{
					// Only pipes get barbs: arcs at the port ends for "汚水", short lines otherwise
					// unless barbs are deleted. Ports pointing at the viewer get none.
					if (edge1ConectDuctHide)
					{
						double shortCircl = this.GetSingleLength(0.65, drawingSurface) * singoLength;
						if (mainVertical == false)
						{
							Point v = chdItem1.Vector * this.GetSingleLength(chdItem1.SingleLength - 0.65, drawingSurface) * singoLength;
							prims.Add("Barb2_Chained1", this.GetPrimitiveBarbArc(shortCircl, -chdItem1.Vector, this.Normal, this.BasePoint + v));
							v = chdItem2.Vector * this.GetSingleLength(chdItem2.SingleLength, drawingSurface) * singoLength;
							prims.Add("Barb2_Chained2", this.GetPrimitiveBarbArc(shortCircl, chdItem2.Vector, this.Normal, this.BasePoint + v));
						}
						if (branchVertical == false)
						{
							Point v = chdItem3.Vector * this.GetSingleLength(chdItem3.SingleLength, drawingSurface) * singoLength;
							prims.Add("Barb2_Chained3", this.GetPrimitiveBarbArc(shortCircl, chdItem3.Vector, this.Normal, this.BasePoint + v));
						}
					}
					else if (deleteBarb == false)
					{
						double barbLength = this.GetSingleLength(0.6, drawingSurface) * singoLength;
						if (mainVertical == false)
						{
							Point v = chdItem1.Vector * this.GetSingleLength(chdItem1.SingleLength, drawingSurface) * singoLength;
							prims.Add("Barb_Chained1", this.GetPrimitiveBarbLine(barbLength, this.YVector, this.BasePoint + v));
							v = chdItem2.Vector * this.GetSingleLength(chdItem2.SingleLength, drawingSurface) * singoLength;
							Point otherNormal = Point.Cross(chdItem2.Vector, this.Normal);
							prims.Add("Barb_Chained2", this.GetPrimitiveBarbLine(barbLength, otherNormal, this.BasePoint + v));
						}
						if (branchVertical == false)
						{
							Point v = chdItem3.Vector * this.GetSingleLength(chdItem3.SingleLength, drawingSurface) * singoLength;
							Point otherNormal = Point.Cross(chdItem3.Vector, this.Normal);
							prims.Add("Barb_Chained3", this.GetPrimitiveBarbLine(barbLength, otherNormal, this.BasePoint + v));
						}
					}
				}
				// 垂直のマーク作成
				if (branchPoint.IsEmpty() == false)
				{
					prims.Move(branchPoint);
				}
				this.SetUseSolidLineJointBarb(prims, drawingSurface, deleteBarb);
			}
			return prims;
		}

		/// <summary>
		/// Cross primitives. Returns null for the same malformed shapes that SetSingleLengthCross
		/// zeroes.
		/// </summary>
		protected ValleLia.Primitives.Primitives GetPrimitivesCross(IDrawingSurface drawingSurface)
		{
			ChainedItem chdItem1 = this.items[1];
			ChainedItem chdItem2 = this.items[2];
			ChainedItem chdItem3 = this.items[3];
			ChainedItem chdItem4 = this.items[4];
			if (chdItem1 == null || chdItem2 == null || chdItem3 == null || chdItem4 == null || chdItem1.Vector.IsParallel(chdItem2.Vector) == false)
			{
				GC.KeepAlive(this);
				return null;
			}
			if (chdItem1.Vector.IsParallel(chdItem3.Vector) || chdItem1.Vector.IsParallel(chdItem4.Vector))
			{
				GC.KeepAlive(this);
				return null;
			}
			Point itemVector = this.Vector;
			Matrix mat2Scene = Matrix.ToPlane(this.Normal, itemVector);
			Point v1 = chdItem1.Vector * mat2Scene;
			Point v3 = chdItem3.Vector * mat2Scene;
			Point v4 = chdItem4.Vector * mat2Scene;
			if (v1.IsLeftVectorXY(v3) == v1.IsLeftVectorXY(v4))
			{
				GC.KeepAlive(this);
				return null;
			}
			ValleLia.Primitives.Primitives prims = new ValleLia.Primitives.Primitives();
			// 十継手
			Point zVector = Point.ZVector;
			Matrix mat2Event = drawingSurface.TransformReverseMatrix;
			zVector *= mat2Event;
			if (this.canSingleDepiction(drawingSurface) == false)
			{
				string dummyKey = "DummyPoint";
				prims.Add(dummyKey, this.GetDummyPointPrimitive(this.BasePoint));
			}
			else
			{
				// Unlike the T, the interpolater is taken without the container node arguments.
				double singoLength = this.GetMarkInterpolater(drawingSurface);
				if (this.IsHideMarkScale(drawingSurface, singoLength))
				{
					string dummyKey = "DummyPoint";
					prims.Add(dummyKey, this.GetDummyPointPrimitive(this.BasePoint));
					GC.KeepAlive(this);
					return prims;
				}
				bool deleteBarb = this.SingleLineSetting.IsDeleteBarb(this.get_SingleScale(drawingSurface.ViewportID) * singoLength * 100);
				bool edge1ConectDuctHide = false;
				bool mainVertical = false;
				bool branchVertical = false;
				string scaleKey = this.GetSymbolScaleKey();
				if (scaleKey == "汚水")
				{
					edge1ConectDuctHide = true;
				}
				// 分流するチェインのベクトルと管の法線ベクトルが並行になる場合
				if (zVector.IsParallel(chdItem3.Vector) && zVector.IsParallel(chdItem4.Vector))
				{
					// The extended port 2 length is used only when both branches point at the
					// viewer.
					ChainedItem tmpItem = new ChainedItem();
					tmpItem.Copy(chdItem2);
					chdItem2 = tmpItem;
					string expendKey = this.GetPropertyValue("拡張単線距離②");
					if (string.IsNullOrEmpty(expendKey) == false)
					{
						double expend = StringConvert.ToDouble(expendKey);
						if (Calc.IsNearZero(expend) == false)
						{
							tmpItem.SingleLength = expend;
						}
					}
				}
				double length1, length2, length3, length4;
				if (edge1ConectDuctHide)
				{
					length1 = this.GetSingleLength(chdItem1.SingleLength - 0.65, drawingSurface) * singoLength;
					length2 = this.GetSingleLength(chdItem2.SingleLength - 0.65, drawingSurface) * singoLength;
					length3 = this.GetSingleLength(chdItem3.SingleLength - 0.65, drawingSurface) * singoLength;
					length4 = this.GetSingleLength(chdItem4.SingleLength - 0.65, drawingSurface) * singoLength;
				}
				else
				{
					length1 = this.GetSingleLength(chdItem1.SingleLength, drawingSurface) * singoLength;
					length2 = this.GetSingleLength(chdItem2.SingleLength, drawingSurface) * singoLength;
					length3 = this.GetSingleLength(chdItem3.SingleLength, drawingSurface) * singoLength;
					length4 = this.GetSingleLength(chdItem4.SingleLength, drawingSurface) * singoLength;
				}
				// Main run toward the viewer: two branch lines and one circle. Both branches
				// toward the viewer: two run lines and one circle.
				if (zVector.IsParallel(chdItem1.Vector))
				{
					mainVertical = true;
					double barbLength = this.GetSingleLength(0.8, drawingSurface) * singoLength;
					ValleLia.Primitives.Line singoLine = new ValleLia.Primitives.Line();
					singoLine.Shape.S = this.BasePoint + chdItem3.Vector * barbLength;
					singoLine.Shape.E = this.BasePoint + chdItem3.Vector * length3;
					prims.Add("line1", singoLine);
					singoLine = new ValleLia.Primitives.Line();
					singoLine.Shape.S = this.BasePoint + chdItem4.Vector * barbLength;
					singoLine.Shape.E = this.BasePoint + chdItem4.Vector * length4;
					prims.Add("line2", singoLine);
					ValleLia.Primitives.Circle cirl = new ValleLia.Primitives.Circle();
					cirl.Shape.Center = this.PartsAlignmentInfo.Point;
					cirl.Shape.Normal = zVector;
					cirl.Shape.Vector = chdItem3.Vector * drawingSurface.TransformMatrix;
					cirl.Shape.Vector.Z = 0;
					cirl.Shape.Vector = cirl.Shape.Vector * drawingSurface.TransformReverseMatrix;
					cirl.Shape.Vector = cirl.Shape.Vector.UnitVector();
					cirl.Shape.Radius = barbLength;
					prims.Add("Pipe_Circle", cirl);
				}
				else if (zVector.IsParallel(chdItem3.Vector) && zVector.IsParallel(chdItem4.Vector))
				{
					branchVertical = true;
					double barbLength = this.GetSingleLength(0.8, drawingSurface) * singoLength;
					ValleLia.Primitives.Line singoLine = new ValleLia.Primitives.Line();
					singoLine.Shape.S = this.BasePoint + chdItem1.Vector * barbLength;
					singoLine.Shape.E = this.BasePoint + chdItem1.Vector * length1;
					prims.Add("line1", singoLine);
					singoLine = new ValleLia.Primitives.Line();
					singoLine.Shape.S = this.BasePoint + chdItem2.Vector * barbLength;
					singoLine.Shape.E = this.BasePoint + chdItem2.Vector * length2;
					prims.Add("line2", singoLine);
					ValleLia.Primitives.Circle cirl = new ValleLia.Primitives.Circle();
					cirl.Shape.Center = this.PartsAlignmentInfo.Point;
					cirl.Shape.Normal = zVector;
					cirl.Shape.Vector = chdItem1.Vector * drawingSurface.TransformMatrix;
					cirl.Shape.Vector.Z = 0;
					cirl.Shape.Vector = cirl.Shape.Vector * drawingSurface.TransformReverseMatrix;
					cirl.Shape.Vector = cirl.Shape.Vector.UnitVector();
					cirl.Shape.Radius = barbLength;
					prims.Add("Pipe_Circle", cirl);
				}
				else
				{
					ValleLia.Primitives.Line singoLengthLine = new ValleLia.Primitives.Line();
					singoLengthLine.Shape.S = this.BasePoint + chdItem1.Vector * length1;
					singoLengthLine.Shape.E = this.BasePoint + chdItem2.Vector * length2;
					prims.Add("line1", singoLengthLine);
					// 分岐管の部品配置
					ValleLia.Primitives.Primitives resultPrims = this.GetPrimitivesBranch(scaleKey, chdItem1.Vector, chdItem3.Vector, length1, length3, false);
					int branchNumber = 1;
					foreach (Primitive primitive in resultPrims.Values)
					{
						prims.Add("branch1" + branchNumber, primitive);
						branchNumber++;
					}
					// For "排水3" and "汚水", the second branch is built as an elbow curve from port 4
					// back to port 1. Other keys draw both branches the same way.
					if (scaleKey == "排水3" || scaleKey == "汚水")
					{
						resultPrims = this.GetPrimitivesBranch(scaleKey, chdItem4.Vector, chdItem1.Vector, length4, length1, true);
					}
					else
					{
						resultPrims = this.GetPrimitivesBranch(scaleKey, chdItem1.Vector, chdItem4.Vector, length1, length4, false);
					}
					branchNumber = 1;
					foreach (Primitive primitive in resultPrims.Values)
					{
						prims.Add("branch2" + branchNumber, primitive);
						branchNumber++;
					}
				}
				// バーブ用単線
				if (this.IsDuct() == false)
				{
					if (edge1ConectDuctHide)
					{
						double barbRadius = this.GetSingleLength(0.65, drawingSurface) * singoLength;
						if (mainVertical == false)
						{
							Point v = chdItem1.Vector * this.GetSingleLength(chdItem1.SingleLength - 0.65, drawingSurface) * singoLength;
							prims.Add("Barb2_Chained1", this.GetPrimitiveBarbArc(barbRadius, -chdItem1.Vector, this.Normal, this.BasePoint + v));
							v = chdItem2.Vector * this.GetSingleLength(chdItem2.SingleLength, drawingSurface) * singoLength;
							prims.Add("Barb2_Chained2", this.GetPrimitiveBarbArc(barbRadius, chdItem2.Vector, this.Normal, this.BasePoint + v));
						}
						if (branchVertical == false)
						{
							Point v = chdItem3.Vector * this.GetSingleLength(chdItem3.SingleLength, drawingSurface) * singoLength;
							prims.Add("Barb2_Chained3", this.GetPrimitiveBarbArc(barbRadius, chdItem3.Vector, this.Normal, this.BasePoint + v));
							v = chdItem4.Vector * this.GetSingleLength(chdItem4.SingleLength, drawingSurface) * singoLength;
							prims.Add("Barb2_Chained4", this.GetPrimitiveBarbArc(barbRadius, chdItem4.Vector, this.Normal, this.BasePoint + v));
						}
					}
					else if (deleteBarb == false)
					{
						double barbLength = this.GetSingleLength(0.6, drawingSurface) * singoLength;
						if (mainVertical == false)
						{
							Point v = chdItem1.Vector * this.GetSingleLength(chdItem1.SingleLength, drawingSurface) * singoLength;
							prims.Add("Barb_Chained1", this.GetPrimitiveBarbLine(barbLength, this.YVector, this.BasePoint + v));
							v = chdItem2.Vector * this.GetSingleLength(chdItem2.SingleLength, drawingSurface) * singoLength;
							Point otherNormal = Point.Cross(chdItem2.Vector, this.Normal);
							prims.Add("Barb_Chained2", this.GetPrimitiveBarbLine(barbLength, otherNormal, this.BasePoint + v));
						}
						if (branchVertical == false)
						{
							Point v = chdItem3.Vector * this.GetSingleLength(chdItem3.SingleLength, drawingSurface) * singoLength;
							Point otherNormal = Point.Cross(chdItem3.Vector, this.Normal);
							prims.Add("Barb_Chained3", this.GetPrimitiveBarbLine(barbLength, otherNormal, this.BasePoint + v));
							v = chdItem4.Vector * this.GetSingleLength(chdItem4.SingleLength, drawingSurface) * singoLength;
							otherNormal = Point.Cross(chdItem4.Vector, this.Normal);
							prims.Add("Barb_Chained4", this.GetPrimitiveBarbLine(barbLength, otherNormal, this.BasePoint + v));
						}
					}
				}
				this.SetUseSolidLineJointBarb(prims, drawingSurface, deleteBarb);
			}
			return prims;
		}

		/// <summary>
		/// Reducer symbol taken from the reducer parts item. Outside single-line depiction it is a
		/// dummy point, and it is null when the parts item is missing.
		/// </summary>
		protected ValleLia.Primitives.Primitives GetPrimitivesReducer(IDrawingSurface drawingSurface)
		{
			if (this.canSingleDepiction(drawingSurface) == false)
			{
				return this.GetPrimitivesDummyPoint();
			}
			string path = this.GetReducerPath();
			ValleLia.Databases.PartsItem parts = this.GetPartsItem(path);
			if (parts != null)
			{
				Container cont = null;
				ContainerNode container = null;
				bool edge1ConectDuctHide = false;
				PartsAlignmentInfo partsAlignment = this.PartsAlignmentInfo;
				Point position = this.GetMarkPoint(drawingSurface, ref cont, ref container, ref edge1ConectDuctHide);
				partsAlignment.Point = position;
				// The symbol is reversed when port 1 is smaller than port 2 according to the
				// document size table.
				if (this.get_ChainedItem(1) != null)
				{
					if (this.get_ChainedItem(2) != null)
					{
						Size size = this.get_ChainedItem(2).Size;
						if (Size.IsLess(this.get_ChainedItem(1).Size, size, Size.GetSizeTable(this.DocumentSettings)))
						{
							partsAlignment.Vector *= -1;
						}
					}
				}
				// A hidden connected edge keeps the interpolater at 1 and skips the hide-by-scale
				// check.
				double singoLength = 1;
				if (edge1ConectDuctHide == false)
				{
					singoLength = this.GetMarkInterpolater(drawingSurface, ref cont, ref container);
					if (this.IsHideMarkScale(drawingSurface, singoLength))
					{
						ValleLia.Primitives.Primitives prims = new ValleLia.Primitives.Primitives();
						string dummyKey = "DummyPoint";
						prims.Add(dummyKey, this.GetDummyPointPrimitive(partsAlignment.Point));
						GC.KeepAlive(this);
						return prims;
					}
				}
				double length = singoLength * 2;
				double sLitu = this.get_SingleScale(drawingSurface.ViewportID) * singoLength * 100;
				bool deleteBarb = this.SingleLineSetting.IsDeleteBarb(sLitu);
				// Symbol scale is mark scale ÷ surface TransformScale × interpolater. For example,
				// mark scale 1, TransformScale 2 and interpolater 1 give 0.5.
				double texZure = 1.0 / drawingSurface.TransformScale;
				partsAlignment.Scale = this.GetMarkScale(drawingSurface) * texZure * singoLength;
				partsAlignment.ScaleX = this.SingleScaleX;
				partsAlignment.ScaleY = this.SingleScaleY;
				partsAlignment.ScaleZ = this.SingleScaleZ;
				ValleLia.Primitives.Primitives selesctprims = parts.GetPrimitives(partsAlignment, this.ValueParameter, drawingSurface);
				if (selesctprims != null)
				{
					// All barbs become solid for sewage joint marks. Otherwise reducer types 2 to
					// 4 keep their pattern, and other types go solid only when barbs are neither
					// hidden at this scale nor deleted. Polylines always go solid while the
					// setting is on.
					bool useSolidLineBarb = false;
					if (this.SingleLineSetting.UseSolidLineJointBarb)
					{
						if (IsPurposeJointMarkSewage())
						{
							useSolidLineBarb = true;
						}
						else
						{
							int type = this.SingleLineSetting.ReducerSingleType;
							switch (type)
							{
								case 2:
								case 3:
								case 4:
									useSolidLineBarb = false;
									break;
								default:
									if (this.IsHideBarb(drawingSurface.TransformScale) == false)
									{
										if (!deleteBarb)
										{
											useSolidLineBarb = true;
										}
									}
									break;
							}
						}
					}
					// With flange display on, barbs on ports with a flange connect type are turned
					// into flange lines of length GetSingleLength(2 × interpolater). Flange
					// display is dropped when no port has that type.
					bool frange = this.SingleLineSetting.FlangeDisplay;
					List<short> keys = null;
					if (frange && this.ChainedItems != null)
					{
						length = GetSingleLength(length, drawingSurface);
						keys = this.ChainedItems.GetNumbers_forFlangeConnectType();
						if (keys == null || keys.Count == 0)
						{
							frange = false;
						}
					}
					ValleLia.Primitives.Primitives prims = new ValleLia.Primitives.Primitives();
					bool isPipe = true;
					foreach (string key in selesctprims.Keys)
					{
						Primitive prim = selesctprims[key];
						if (useSolidLineBarb || (this.SingleLineSetting.UseSolidLineJointBarb && prim.GetType() == typeof(ValleLia.Primitives.Polyline)))
						{
							prim.SetPenPattern(1);
						}
						// Keys of five characters or fewer are always kept. Longer keys starting
						// with "Barb_" are skipped when barbs are deleted and no flange applies.
						if (key.Length > 5)
						{
							string keyHead = key.Substring(0, 5);
							if (deleteBarb)
							{
								if (frange)
								{
									short chNo = this.GetBarbChainedItemNo(key);
									if (keys.Contains(chNo))
									{
										this.ExchangeBarbLineToFlangeLength(prim, length);
									}
								}
								else
								{
									if (keyHead.Equals("Barb_"))
									{
										continue;
									}
								}
							}
							else
							{
								if (frange)
								{
									short chNo = this.GetBarbChainedItemNo(key);
									if (keys.Contains(chNo))
									{
										this.ExchangeBarbLineToFlangeLength(prim, length);
									}
								}
							}
							prims.Add(key, prim);
							if (keyHead.Equals("Pipe_") == false)
							{
								isPipe = false;
							}
						}
						else
						{
							Primitive selectPrim = selesctprims[key];
							prims.Add(key, selectPrim);
							isPipe = false;
						}
					}
					// When every kept key starts with "Pipe_", or nothing was kept, a point at the
					// base point is added so the joint can still be picked.
					if (isPipe)
					{
						Point point = this.BasePoint;
						string dummyKey = "point";
						prims.Add(dummyKey, this.GetDummyPointPrimitive(point));
					}
					GC.KeepAlive(this);
					return prims;
				}
			}
			return null;
		}

		/// <summary>
		/// Cap symbol for single-line views. It returns a dummy point when not drawn or when the
		/// cap parts item is missing. partsInfo returns the alignment used, with its Scale put back
		/// to the joint's own scale after drawing.
		/// </summary>
		protected ValleLia.Primitives.Primitives GetPrimitivesC(IDrawingSurface drawingSurface, ref PartsAlignmentInfo partsInfo)
		{
			if (canSingleDepiction(drawingSurface) && get_SingleHide(drawingSurface.ViewportID) == false)
			{
				ValleLia.Databases.PartsItem parts = this.GetPartsItem(GetCapPath());
				if (parts == null)
				{
					return GetPrimitivesDummyPoint();
				}
				partsInfo = PartsAlignmentInfo;
				Container cont = null;
				ContainerNode container = null;
				bool edge1ConectDuctHide = false;
				partsInfo.Point = GetMarkPoint(drawingSurface, ref cont, ref container, ref edge1ConectDuctHide);
				double singoLength = 1;
				if (edge1ConectDuctHide == false)
				{
					singoLength = GetMarkInterpolater(drawingSurface, ref cont, ref container);
					// The mark point is adjusted by the notch offset before the hide-by-scale
					// check.
					partsInfo.Point = GetNochMarkPoint(drawingSurface, cont, container, partsInfo.Point, singoLength);
					if (IsHideMarkScale(drawingSurface, singoLength))
					{
						ValleLia.Primitives.Primitives dummyPrims = new ValleLia.Primitives.Primitives();
						string dummyKey = "DummyPoint";
						dummyPrims.Add(dummyKey, this.GetDummyPointPrimitive(partsInfo.Point));
						GC.KeepAlive(this);
						return dummyPrims;
					}
				}
				double singoScale = 1 / drawingSurface.TransformScale;
				partsInfo.Scale = GetMarkScale(drawingSurface) * singoScale * singoLength;
				ValleLia.Primitives.Primitives prims = parts.GetPrimitives(partsInfo, ValueParameter, drawingSurface);
				partsInfo.Scale = PartsAlignmentInfo.Scale;
				SetUseSolidLineJointBarb(prims, drawingSurface, false);
				return prims;
			}
			GC.KeepAlive(this);
			return this.GetPrimitivesDummyPoint();
		}

		// レジューサパス
		protected string GetReducerPath()
		{
			// Ducts use the reducer or no-mark name from DuctReducerSingleType. Pipes map
			// ReducerSingleType 0, 2, 3 and 4 to their names, and any other value (including 1) to
			// "レジューサヒゲ付き大".
			string path;
			int type = this.SingleLineSetting.ReducerSingleType;
			if (this.IsDuct())
			{
				if (this.SingleLineSetting.DuctReducerSingleType == 1)
				{
					path = "レジューサ記号なし";
				}
				else
				{
					path = "レジューサ";
				}
			}
			else
			{
				switch (type)
				{
					case 0:
						{
							path = "レジューサヒゲ付き小";
							break;
						}
					case 2:
						{
							path = "レジューサ三角のみ小";
							break;
						}
					case 3:
						{
							path = "レジューサ三角のみ大";
							break;
						}
					case 4:
						{
							path = "レジューサ記号なし";
							break;
						}
					default:
						{
							path = "レジューサヒゲ付き大";
							break;
						}
				}
			}
			// Folder prefix priority: the purpose's joint mark folder, then the duct folder for
			// spiral or circle duct sizes on port 1, the joint folder for other port 1 sizes, and
			// finally IsDuct when port 1 has no size.
			Purpose pur = this.GetPurpose();
			if (pur != null && string.IsNullOrEmpty(pur.JointMarkSubSetFolderFullID) == false)
			{
				path = pur.JointMarkSubSetFolderFullID + "\\" + path;
			}
			else if (this.ChainedItems != null && this.ChainedItems.Count > 0 && this.get_ChainedItem(1) != null && this.get_ChainedItem(1).Size != null)
			{
				if (this.get_ChainedItem(1).Size.IsSpiralDuctCategory() || this.get_ChainedItem(1).Size.IsCircleDuctCategory())
				{
					path = PartsID.GetDuctJointSymbolFolderPartsID().FolderFullID + "\\" + path;
				}
				else
				{
					path = PartsID.GetJoint0SymbolFolderPartsID().FolderFullID + "\\" + path;
				}
			}
			else if (this.IsDuct())
			{
				path = PartsID.GetDuctJointSymbolFolderPartsID().FolderFullID + "\\" + path;
			}
			else
			{
				path = PartsID.GetJoint0SymbolFolderPartsID().FolderFullID + "\\" + path;
			}
			GC.KeepAlive(this);
			return path;
		}

		// キャップパス
		protected string GetCapPath()
		{
			// Same folder priority as GetReducerPath, applied to the fixed name "キャップ".
			string path = "キャップ";
			Purpose pur = this.GetPurpose();
			if (pur != null && string.IsNullOrEmpty(pur.JointMarkSubSetFolderFullID) == false)
			{
				path = pur.JointMarkSubSetFolderFullID + "\\" + path;
				GC.KeepAlive(this);
				return path;
			}
			else if (this.ChainedItems != null && this.ChainedItems.Count > 0 && this.get_ChainedItem(1) != null && this.get_ChainedItem(1).Size != null)
			{
				if (this.get_ChainedItem(1).Size.IsSpiralDuctCategory() || this.get_ChainedItem(1).Size.IsCircleDuctCategory())
				{
					path = PartsID.GetDuctJointSymbolFolderPartsID().FolderFullID + "\\" + path;
				}
				else
				{
					path = PartsID.GetJoint0SymbolFolderPartsID().FolderFullID + "\\" + path;
				}
			}
			else if (this.IsDuct())
			{
				path = PartsID.GetDuctJointSymbolFolderPartsID().FolderFullID + "\\" + path;
			}
			else
			{
				path = PartsID.GetJoint0SymbolFolderPartsID().FolderFullID + "\\" + path;
			}
			GC.KeepAlive(this);
			return path;
		}

		/// <summary>
		/// Builds the polyline or curve from the joint point along vector1 to vector2. When elbow
		/// is true the line also starts at the far end of vector1.
		/// </summary>
		protected ValleLia.Primitives.Primitives GetPrimitivesBranch(string key, Point vector1, Point vector2, double length1, double length2, bool elbow)
		{
			ValleLia.Primitives.Primitives branchPrims = new ValleLia.Primitives.Primitives();
			double litude;
			double agl = 180 - Point.Angle(vector1, vector2);
			string angleKey = "StaticSettings.Facility.TiltMax";
			double pipeAngle = Application.Settings.GetDouble(angleKey, 2);
			// For a non-elbow branch on "排水" or "排水2", the plain "一般" form is used unless the
			// angle is within TiltMax + 0.001 of 90 or 270.
			if (elbow == false)
			{
				// 排水の特定の傾きが出た場合のみプリミティブ表現を変更する
				if (key == "排水" || key == "排水2")
				{
					litude = pipeAngle + 0.001;
					if (Calc.IsNearValue(agl, 90, litude) == false && Calc.IsNearValue(agl, 270, litude) == false)
					{
						key = "一般";
					}
				}
			}
			// Plain form: joint point to the vector2 end, with a vector1 end in front for elbows.
			// "スパイラル3" uses it only with more than two ports, and a two-port "スパイラル3" falls
			// through to the curve.
			if (key == "一般" || (elbow == true && key == "排水") || key == "スパイラル2" || (key == "スパイラル3" && this.ChainedItems.Count > 2))
			{
				ValleLia.Primitives.Polyline polyLine = new ValleLia.Primitives.Polyline();
				if (elbow)
				{
					Point diVec = vector1 * length1;
					polyLine.Points.Add(this.PartsAlignmentInfo.Point + diVec);
				}
				polyLine.Points.Add(this.PartsAlignmentInfo.Point);
				Point dir3Vec = vector2 * length2;
				polyLine.Points.Add(this.PartsAlignmentInfo.Point + dir3Vec);
				branchPrims.Add("Polyline1", polyLine);
			}
			else if (key == "排水3" || key == "汚水" || key == "スパイラル1" || key == "スパイラル" || key == "スパイラル3")
			{
				branchPrims = this.GetPrimitivesSingleCurve(vector1, vector2, length1, length2, elbow);
			}
			else
			{
				// Other keys cut the corner at half the shorter length. For example, lengths 4 and
				// 6 give points P+2·v1, P+2·v2 and P+6·v2, with P+4·v1 first for elbows.
				litude = System.Math.Min(length1, length2) * 0.5;
				ValleLia.Primitives.Polyline polyLine = new ValleLia.Primitives.Polyline();
				if (elbow)
				{
					Point diVec = vector1 * length1;
					polyLine.Points.Add(this.PartsAlignmentInfo.Point + diVec);
				}
				Point dir1Vec = vector1 * litude;
				polyLine.Points.Add(this.PartsAlignmentInfo.Point + dir1Vec);
				Point dir2Vec = vector2 * litude;
				polyLine.Points.Add(this.PartsAlignmentInfo.Point + dir2Vec);
				Point dir3Vec = vector2 * length2;
				polyLine.Points.Add(this.PartsAlignmentInfo.Point + dir3Vec);
				branchPrims.Add("Polyline1", polyLine);
			}
			GC.KeepAlive(this);
			return branchPrims;
		}

		/// <summary>
		/// Sets pen pattern 1 on every primitive when solid joint barbs are enabled and either the
		/// purpose uses sewage joint marks or the joint is a non-duct whose barbs are neither
		/// hidden at this scale nor deleted.
		/// </summary>
		protected void SetUseSolidLineJointBarb(ValleLia.Primitives.Primitives prims, IDrawingSurface drawingSurface, bool delBarb)
		{
			if (prims != null && prims.Count > 0 && this.SingleLineSetting.UseSolidLineJointBarb)
			{
				if (IsPurposeJointMarkSewage() || (IsDuct() == false && this.IsHideBarb(drawingSurface.TransformScale) == false && delBarb == false))
				{
					foreach (Primitive primitive in prims.Values)
					{
						primitive.SetPenPattern(1);
					}
				}
			}
			GC.KeepAlive(this);
		}
		#endregion
	}
}
