/*
 * Models a facility entity made of a cylindrical body raised Height along Normal above BasePoint,
 * with a double flange at each end, legs on base plates, and numbered tappings on its upper,
 * lower, front and back sides. Geometry is worked out when needed from BasePoint, Normal, YVector
 * and DispVector, so only sizes, leg distances and tapping records are stored. GetPrimitives draws
 * one of three things: a single-line symbol, a 3D solid, or a 2D outline view chosen by which
 * local axis lies along the view direction. GetPrimitivesCEQ chooses by view mask instead. Tapping
 * numbers double as chained-item numbers, and AddTapping and the TappingLength indexer keep the
 * two in step.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Entities.FacilityItems;
using Circle = ValleLia.Primitives.Circle;
using EllipseArc = ValleLia.Primitives.EllipseArc;
using Line = ValleLia.Primitives.Line;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Primitives.Rectangle;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
	[Serializable]
	public class Header : FacilityEntity, IUseSymbolRatioByViewScale
	{
		#region フィールド

		/// <summary>
		/// Body and flange dimensions. BodySize and FlangeSize are diameters, and the drawing code
		/// halves them wherever it needs a radius. BodyLength runs along DispVector, and Height is
		/// how far the body axis sits along Normal from BasePoint.
		/// </summary>
		private string name;
		private double bodyLength;
		private double bodySize;
		private double height;
		private double flangeSize;
		private double flangeDepth;

		/// <summary>
		/// Created lazily by the Legs getter. Besides the legs it holds LegSize, PlateSize and
		/// PlateDepth, and the Header properties with those names forward to it.
		/// </summary>
		private LegDic legs;
		/// <summary>
		/// One dictionary per side, keyed by tapping number. Each one is created on first access
		/// through its property, and Read and Copy replace all four.
		/// </summary>
		private TappingDic tappingsUpper;
		private TappingDic tappingsLower;
		private TappingDic tappingsFront;
		private TappingDic tappingsBack;

		// SymbolRatioByViewScale
		private SymbolRatioByViewScale symbolRatioByViewScale = 
			new SymbolRatioByViewScale();

		// SymbolRatioByViewScaleH
		private SymbolRatioByViewScale symbolRatioByViewScaleH;
		#endregion

		#region コンストラクタ

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public Header()
		{
		}
		#endregion
		#region プロパティ

		/// <summary>
		/// Every setter in this region returns early when the value is equal and calls Backup
		/// before assigning, so Backup runs only for real changes. Doubles are compared with exact
		/// equality, so a value that differs only by rounding still counts as a change.
		/// </summary>
		public string Name
		{
			get { return name; }
			set
			{
				if (name == value)
				{
					return;
				}
				Backup();
				name = value;
			}
		}

		public double BodyLength
		{
			get { return bodyLength; }
			set
			{
				if (bodyLength == value)
				{
					return;
				}
				Backup();
				bodyLength = value;
			}
		}

		public double BodySize
		{
			get { return bodySize; }
			set
			{
				if (bodySize == value)
				{
					return;
				}
				Backup();
				bodySize = value;
			}
		}

		public double Height
		{
			get { return height; }
			set
			{
				if (height == value)
				{
					return;
				}
				Backup();
				height = value;
			}
		}

		public double FlangeSize
		{
			get { return flangeSize; }
			set
			{
				if (flangeSize == value)
				{
					return;
				}
				Backup();
				flangeSize = value;
			}
		}

		public double FlangeDepth
		{
			get { return flangeDepth; }
			set
			{
				if (flangeDepth == value)
				{
					return;
				}
				Backup();
				flangeDepth = value;
			}
		}

		/// <summary>
		/// The getter never returns null; it creates an empty LegDic when needed. The setter
		/// replaces the whole dictionary, and with it LegSize, PlateSize and PlateDepth, which live
		/// on the LegDic.
		/// </summary>
		public LegDic Legs
		{
			get
			{
				if (legs == null)
				{
					legs = new LegDic();
				}
				return legs;
			}
			set
			{
				if (legs == value)
				{
					return;
				}
				Backup();
				legs = value;
			}
		}

		/// <summary>
		/// LegSize, PlateSize and PlateDepth are stored on the LegDic, not on the header, so
		/// assigning Legs also replaces them. The equality check reads through the property, which
		/// creates Legs first if it is still null.
		/// </summary>
		public double LegSize
		{
			get { return Legs.LegSize; }
			set
			{
				if (LegSize == value)
				{
					return;
				}
				Backup();
				Legs.LegSize = value;
			}
		}

		public double PlateDepth
		{
			get { return Legs.PlateDepth; }
			set
			{
				if (PlateDepth == value)
				{
					return;
				}
				Backup();
				Legs.PlateDepth = value;
			}
		}

		public double PlateSize
		{
			get { return Legs.PlateSize; }
			set
			{
				if (PlateSize == value)
				{
					return;
				}
				Backup();
				Legs.PlateSize = value;
			}
		}

		/// <summary>
		/// Same lazy-create pattern as Legs: reading a side never yields null, and the setter swaps
		/// that side's whole dictionary after Backup.
		/// </summary>
		public TappingDic TappingsUpper
		{
			get
			{
				if (tappingsUpper == null)
				{
					tappingsUpper = new TappingDic();
				}
				return tappingsUpper;
			}
			set
			{
				if (tappingsUpper == value)
				{
					return;
				}
				Backup();
				tappingsUpper = value;
			}
		}

		public TappingDic TappingsLower
		{
			get
			{
				if (tappingsLower == null)
				{
					tappingsLower = new TappingDic();
				}
				return tappingsLower;
			}
			set
			{
				if (tappingsLower == value)
				{
					return;
				}
				Backup();
				tappingsLower = value;
			}
		}

		public TappingDic TappingsFront
		{
			get
			{
				if (tappingsFront == null)
				{
					tappingsFront = new TappingDic();
				}
				return tappingsFront;
			}
			set
			{
				if (tappingsFront == value)
				{
					return;
				}
				Backup();
				tappingsFront = value;
			}
		}

		public TappingDic TappingsBack
		{
			get
			{
				if (tappingsBack == null)
				{
					tappingsBack = new TappingDic();
				}
				return tappingsBack;
			}
			set
			{
				if (tappingsBack == value)
				{
					return;
				}
				Backup();
				tappingsBack = value;
			}
		}

		/// <summary>
		/// Left end of the body axis: BasePoint raised Height along Normal. With BasePoint (0,0,0),
		/// Normal (0,0,1) and Height 800 this is (0,0,800). The flange, tapping and body geometry
		/// is measured from this point.
		/// </summary>
		public Point BodyLeftPoint
		{
			get
			{
				Point n = Normal*Height;
				return BasePoint + n;
			}
		}

		/// <summary>
		/// Right end of the body axis, BodyLength further along DispVector. Continuing the example
		/// with DispVector (1,0,0) and BodyLength 2000 gives (2000,0,800).
		/// </summary>
		public Point BodyRightPoint
		{
			get
			{
				Point p0 = DispVector*BodyLength;
				Point n = Normal*Height;
				return BasePoint + n + p0;
			}
		}

		/// <summary>
		/// Floor-level point of a leg: BasePoint plus DispVector times the leg's Distance, not
		/// raised to the body. An unknown leg number gives Point.Empty.
		/// </summary>
		public Point get_LegPoint(short no)
		{
			if (Legs.ContainsKey(no))
			{
				Point p0 = DispVector*Legs[no].Distance;
				return BasePoint + p0;
			}
			return Point.Empty;
		}

		/// <summary>
		/// Bolts per flange ring, stepped on FlangeSize. FlangeSize 400 fails every test down to
		/// 305 and gives 12. Anything under 305, including zero or a negative size, gives 8.
		/// </summary>
		public int BoltCount
		{
			get
			{
				int ret;
				if (FlangeSize >= 1795)
				{
					ret = 40;
				}
				else if (FlangeSize >= 1630)
				{
					ret = 36;
				}
				else if (FlangeSize >= 1465)
				{
					ret = 32;
				}
				else if (FlangeSize >= 1020)
				{
					ret = 28;
				}
				else if (FlangeSize >= 795)
				{
					ret = 24;
				}
				else if (FlangeSize >= 620)
				{
					ret = 20;
				}
				else if (FlangeSize >= 445)
				{
					ret = 16;
				}
				else if (FlangeSize >= 305)
				{
					ret = 12;
				}
				else
				{
					ret = 8;
				}
				return ret;
			}
		}

		/// <summary>
		/// Bolt head size used as the hex's incircle diameter: the bolt builders halve it and
		/// GetHex doubles it back. FlangeSize 400 gives 34, and anything under 400 gives 30.
		/// </summary>
		public double BoltInnerSize
		{
			get
			{
				double ret;
				if (FlangeSize >= 1630)
				{
					ret = 65;
				}
				else if (FlangeSize >= 1235)
				{
					ret = 55;
				}
				else if (FlangeSize >= 745)
				{
					ret = 46;
				}
				else if (FlangeSize >= 560)
				{
					ret = 36;
				}
				else if (FlangeSize >= 400)
				{
					ret = 34;
				}
				else
				{
					ret = 30;
				}
				return ret;
			}
		}

		/// <summary>
		/// Reads a tapping's Length by number. It searches upper, lower, front and then back, and
		/// takes the first match. An unknown number reads as 0.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("TappingLength")]
		public double this[short chainNo]
		{
			get
			{
				Tapping t = null;
				if (TappingsUpper.TryGetValue(chainNo, out t))
				{
					return t.Length;
				}
				if (TappingsLower.TryGetValue(chainNo, out t))
				{
					return t.Length;
				}
				if (TappingsFront.TryGetValue(chainNo, out t))
				{
					return t.Length;
				}
				if (TappingsBack.TryGetValue(chainNo, out t))
				{
					return t.Length;
				}
				return 0;
			}
			// Writes Length into the first matching tapping. It then moves the chained item with
			// that number to BodyLeftPoint + DispVector*Distance + the item's Vector*Length, so
			// the connection point follows the new length. Backup runs before the search is made.
			// When no side has the number, the setter returns without touching any chained item.
			set
			{
				Backup();
				Tapping t = null;
				if (TappingsUpper.TryGetValue(chainNo, out t))
				{
					t.Length = value;
				}
				else if (TappingsLower.TryGetValue(chainNo, out t))
				{
					t.Length = value;
				}
				else if (TappingsFront.TryGetValue(chainNo, out t))
				{
					t.Length = value;
				}
				else if (TappingsBack.TryGetValue(chainNo, out t))
				{
					t.Length = value;
				}
				else
				{ //1つもなかった場合
					return;
				}

				// The point is rebuilt from the body axis using the chained item's own Vector, so
				// the item keeps its direction and only its distance from the axis changes.
				double dist = t.Length;
				Point dvp0 = get_ChainedItem(t.No).Vector*dist;
				Point dvp1 = DispVector*t.Distance;
				Point pt0 = BodyLeftPoint + dvp1 + dvp0;
				get_ChainedItem(t.No).Point = pt0;
			}
		}

		public override bool Is3DPartsOnly
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return false; }
		}

		/// <summary>
		/// Body direction: Vector, or its negation when the alignment's ReverseX is set. Every
		/// length along the body, whether for legs, tappings or flanges, is measured along this
		/// rather than along Vector.
		/// </summary>
		public Point DispVector
		{
			get
			{
				PartsAlignmentInfo pai = PartsAlignmentInfo;
				if (pai.ReverseX)
				{
					return -Vector;
				}
				return Vector;
			}
		}

		/// <summary>
		/// Backed by a field that is created with the header and never replaced. The setter
		/// compares with Equals and calls Copy on the existing instance, so the getter keeps
		/// returning the same object.
		/// </summary>
		public virtual SymbolRatioByViewScale SymbolRatioByViewScale
		{
			get { return symbolRatioByViewScale; }
			set
			{
				if (symbolRatioByViewScale.Equals(value))
				{
					return;
				}
				Backup();
				symbolRatioByViewScale.Copy(value);
			}
		}

		/// <summary>
		/// W is only an alias for the main ratio; H is the only one with separate storage.
		/// </summary>
		public virtual SymbolRatioByViewScale SymbolRatioByViewScaleW
		{
			get { return SymbolRatioByViewScale; }
			set { SymbolRatioByViewScale = value; }
		}

		/// <summary>
		/// The backing field stays null until it is set or read. While it is null, the getter
		/// returns a fresh default instance on each call and does not store it, so edits to that
		/// instance are not kept. The first set creates the field and then copies the value into
		/// it.
		/// </summary>
		public virtual SymbolRatioByViewScale SymbolRatioByViewScaleH
		{
			get
			{
				if (symbolRatioByViewScaleH != null)
				{
					return symbolRatioByViewScaleH;
				}
				return new SymbolRatioByViewScale();
			}
			set
			{
				if ((symbolRatioByViewScaleH != null) &&
					(symbolRatioByViewScaleH.Equals(value)))
				{
					return;
				}
				Backup();
				if (symbolRatioByViewScaleH == null)
				{
					symbolRatioByViewScaleH = new SymbolRatioByViewScale();
				}
				symbolRatioByViewScaleH.Copy(value);
			}
		}
		#endregion

		#region インスタンス メソッド

		/// <summary>
		/// Gives the new leg the lowest unused number from 1 to 99 and returns that number. With
		/// legs 1 and 3 present, the new leg gets 2. When all 99 are taken it returns 0 and adds
		/// nothing. No Backup is called here.
		/// </summary>
		public short AddLeg(double distance)
		{
			short i = 1;
			do
			{
				if (!Legs.ContainsKey(i))
				{
					break;
				}
				i++;
			} while (i < 100);
			if (i == 100)
			{
				return 0;
			}

			Leg leg = new Leg();
			leg.Distance = distance;
			leg.No = i;

			Legs.Add(i, leg);

			return i;
		}

		/// <summary>
		/// Adds a tapping to the given side. When the tapping's part can be found and has at least
		/// two chained items, it also creates a chained item with the same number, placed on the
		/// tapping's axis. Numbers start at 1 and skip any number already used in ChainedItems or
		/// in this side's dictionary. Once 100 is reached it returns 0 and adds nothing.
		/// </summary>
		public short AddTapping(TappingDic tappings, double distance, double length, double size, string purpose, PartsID partsID, Point normal)
		{
			short i = 1;
			while ((ChainedItems.ContainsKey(i)) || (tappings.ContainsKey(i)))
			{
				i++;
				if (i == 100)
				{
					return 0;
				}
			}
			Tapping t = new Tapping();
			t.Distance = distance;
			t.No = i;
			if (partsID != null)
			{
				t.PartsID = partsID.Clone();
			}
			t.Size = size;
			t.Length = length;
			tappings.Add(i, t);
			// The part's own length is the distance between its first two chained-item points. For
			// a flange it is subtracted from Length when the part is placed.
			PartsItem tapppi = GetPartsItem(t.PartsID);
			if (tapppi != null)
			{
				if ((tapppi.ChainedItems != null) && (tapppi.ChainedItems.Count > 1))
				{
					Point tappsp = new Point();
					Point tappep = new Point();
					tappsp = tapppi.ChainedItems[0].Point;
					tappep = tapppi.ChainedItems[1].Point;
					double tapplength = tappsp.Distance(tappep);

					//ChainedItem追加
					PartsAlignmentInfo pai = new PartsAlignmentInfo();
					pai.Normal = DispVector;
					pai.Vector = normal;
					// Flange tapping: the part is placed Length minus the part's length out from
					// the body axis, along the side's normal.
					if (IsFlange(t))
					{
						Point cip0 = normal*(t.Length - tapplength);
						Point cip1 = Normal*Height;
						Point cip2 = DispVector*t.Distance;
						Point cip = BasePoint + cip2 + cip1 + cip0;
						pai.Point = cip;
					}
					else
					{
						// Other tappings sit on the body surface. The offset is sqrt(R² − r²),
						// with R half of BodySize and r half of the part's 外径, read with "15.0" as
						// the fallback. With BodySize 300 and 外径 15 this is sqrt(150² − 7.5²) ≈
						// 149.81. If r ≥ R the offset stays 0, at the axis. The parameter length
						// is reused here, after t.Length has already taken the caller's value.
						double mightersize = StringConvert.ToDouble(tapppi.GetPropertyValue("外径", "15.0"))*0.5;
						double bodyrsize = BodySize*0.5;
						length = 0;
						if (bodyrsize > mightersize)
						{
							length = System.Math.Sqrt(bodyrsize*bodyrsize - mightersize*mightersize);
						}

						Point cip0 = normal*length;
						Point cip1 = Normal*Height;
						Point cip2 = DispVector*t.Distance;
						Point cip = BasePoint + cip2 + cip1 + cip0;
						pai.Point = cip;
					}
					// The new chained item takes the tapping number, the purpose name and a zero
					// length, and is then written back through items.Update. If GetChainedItem
					// returns null, the tapping is still kept and its number is still returned.
					ChainedItem ci = GetChainedItem(2, tapppi, ValueParameter, null, pai);
					if (ci != null)
					{
						ci.No = i;
						ci.PurposeName = purpose;
						ci.Length = 0;
						items.Update(ci);
					}
				}
			}
			return i;
		}

		/// <summary>
		/// Uses the same upper, lower, front, back search order as the TappingLength indexer.
		/// Returns null when no side has the number.
		/// </summary>
		public Tapping GetTapping(short chainNo)
		{
			if (TappingsUpper.ContainsKey(chainNo))
			{
				return TappingsUpper[chainNo];
			}
			if (TappingsLower.ContainsKey(chainNo))
			{
				return TappingsLower[chainNo];
			}
			if (TappingsFront.ContainsKey(chainNo))
			{
				return TappingsFront[chainNo];
			}
			if (TappingsBack.ContainsKey(chainNo))
			{
				return TappingsBack[chainNo];
			}
			return null;
		}

		/// <summary>
		/// Outside diameter of a tapping. It is the part's 外径 property, with the tapping's Size as
		/// fallback text. It is Size itself when the part isn't found, and 0 when there is no
		/// tapping, no Database or no parts sheet.
		/// </summary>
		public double GetTappingOutsideSize(Tapping tapping)
		{
			if ((tapping != null) && (Database != null) &&
				(GetPartsSheets() != null))
			{
				PartsItem partsItem = GetPartsSheets().GetPartsItem(tapping.PartsID);
				if (partsItem != null)
				{
					return StringConvert.ToDouble(partsItem.GetPropertyValue("外径", tapping.Size.ToString()));
				}
				return tapping.Size;
			}
			return 0;
		}

		/// <summary>
		/// Builds the full 3D model. The body and its end flanges are laid out along DispVector
		/// from BodyLeftPoint. With BodyLength 2000 and FlangeDepth 20, the body cylinder spans 20
		/// to 1980. Flange discs of thickness 20 span −20 to 0, 0 to 20, 1980 to 2000 and 2000 to
		/// 2020, so each end carries two discs meeting at the body end.
		/// </summary>
		private Primitives.Primitives GetPrimitives3D(IDrawingSurface drawingSurface)
		{
			Primitives.Primitives prims = new Primitives.Primitives();

			//Body + Flange
			Point bp = BodyLeftPoint;
			Point bvec0 = DispVector*flangeDepth;
			Point bodys = bp + bvec0;
			prims.Add("Body", GetPrimitives3DBodyCylinder(bodys, bodySize*0.5, bodyLength - (flangeDepth*2)));
			Point flangevec = DispVector*-flangeDepth;
			Point flanges = bp + flangevec;
			prims.Add("FlangeS1", GetPrimitives3DBodyCylinder(flanges, flangeSize*0.5, flangeDepth));
			prims.Add("FlangeS2", GetPrimitives3DBodyCylinder(bp, flangeSize*0.5, flangeDepth));
			Point flangevec0 = DispVector*(bodyLength - flangeDepth);
			Point flange0 = bp + flangevec0;
			prims.Add("FlangeE2", GetPrimitives3DBodyCylinder(flange0, flangeSize*0.5, flangeDepth));
			Point flangevec1 = DispVector*bodyLength;
			Point flange1 = bp + flangevec1;
			prims.Add("FlangeE1", GetPrimitives3DBodyCylinder(flange1, flangeSize*0.5, flangeDepth));

			//CenterLine
			if ((drawingSurface.Type == DrawingSurfaceType.Screen) ||
				(drawingSurface.Type == DrawingSurfaceType.Preview) ||
				(drawingSurface.Type == DrawingSurfaceType.Printer))
			{
				// Center lines are added only for screen, preview and printer surfaces. They
				// extend past the body by FlangeDepth at each end, reaching the outer faces of the
				// flanges.
				Point ep = bp + DispVector*(BodyLength + flangeDepth);
				Point sp = bp - DispVector*flangeDepth;
				prims.Add("BodyCenter", GetCenterLine(sp, ep));
			}

			//Bolt
			Point bolvector0 = DispVector*FlangeDepth;
			// Bolt rings sit FlangeDepth to either side of each body end, which is on the outward
			// faces of each flange pair. The LO, LI, RI and RO keywords keep the names of the four
			// rings' primitives apart.
			Point boltvector1 = DispVector*FlangeDepth;
			Point boltvector2 = DispVector*FlangeDepth;
			Point boltvector3 = DispVector*FlangeDepth;
			Point bolt0 = BodyLeftPoint - bolvector0;
			Point bolt1 = BodyLeftPoint + boltvector1;
			Point bolt2 = BodyRightPoint - boltvector2;
			Point bolt3 = BodyRightPoint + boltvector3;
			GetPrimitives3DBolt(bolt0, "LO", prims);
			GetPrimitives3DBolt(bolt1, "LI", prims);
			GetPrimitives3DBolt(bolt2, "RI", prims);
			GetPrimitives3DBolt(bolt3, "RO", prims);

			//Legs
			if (Legs.Count > 0)
			{
				foreach (Leg leg in Legs.Values)
				{
					GetPrimitives3DLeg(leg, drawingSurface, prims);
				}
			}

			//Tapping
			if (TappingsUpper.Count > 0)
			{
				// Each side's tappings take their outward direction from the entity axes: upper
				// +Normal, lower −Normal, front −YVector, back +YVector. The one-letter keyword
				// goes into every primitive name, because names are otherwise built only from the
				// tapping number.
				foreach (Tapping tap in TappingsUpper.Values)
				{
					Point normal = Normal;
					Point vector = DispVector;
					GetPrimitives3DTapping(tap, vector, normal, "U", drawingSurface, prims);
				}
			}
			if (TappingsLower.Count > 0)
			{
				foreach (Tapping tap in TappingsLower.Values)
				{
					Point normal = -Normal;
					Point vector = DispVector;
					GetPrimitives3DTapping(tap, vector, normal, "D", drawingSurface, prims);
				}
			}
			if (TappingsFront.Count > 0)
			{
				foreach (Tapping tap in TappingsFront.Values)
				{
					Point normal = -YVector;
					Point vector = DispVector;
					GetPrimitives3DTapping(tap, vector, normal, "F", drawingSurface, prims);
				}
			}
			if (TappingsBack.Count > 0)
			{
				foreach (Tapping tap in TappingsBack.Values)
				{
					Point normal = YVector;
					Point vector = DispVector;
					GetPrimitives3DTapping(tap, vector, normal, "B", drawingSurface, prims);
				}
			}

			return prims;
		}

		/// <summary>
		/// Cylinder whose base circle faces DispVector, so Depth extends along the body. Normal
		/// only sets the circle's reference direction.
		/// </summary>
		private Primitive GetPrimitives3DBodyCylinder(Point point, double radius, double length)
		{
			Cylinder cy = new Cylinder();
			cy.PenColor = PenColor;
			cy.PenPattern = PenPattern;
			cy.PenWidth = PenWidth;
			cy.ShapeOfLower.Normal = DispVector;
			cy.ShapeOfLower.Vector = Normal;
			cy.ShapeOfLower.Center = point;
			cy.ShapeOfLower.Radius = radius;
			cy.Depth = length;
			return cy;
		}

		/// <summary>
		/// Draws one leg in 3D. It has a square plate PlateSize wide and PlateDepth thick at floor
		/// level, and a round leg of diameter LegSize rising from the plate top to the body axis
		/// (depth Height − PlateDepth). When the plate is wider than the leg, four triangular
		/// gussets are added.
		/// </summary>
		private void GetPrimitives3DLeg(Leg leg, IDrawingSurface drawingSurface, Primitives.Primitives prims)
		{
			Cube bc = new Cube();
			bc.PenColor = PenColor;
			bc.PenPattern = PenPattern;
			bc.PenWidth = PenWidth;
			bc.ShapeOfLower.Normal = Normal;
			bc.ShapeOfLower.Vector = DispVector;
			Point bcvec = DispVector*leg.Distance;
			Point bp = BasePoint + bcvec;
			bc.ShapeOfLower.Center = bp;
			bc.ShapeOfLower.Width = PlateSize;
			bc.ShapeOfLower.Height = PlateSize;
			bc.Depth = PlateDepth;
			prims.Add("BasePlate" + leg.No, bc);

			Cylinder cy = new Cylinder();
			cy.PenColor = PenColor;
			cy.PenPattern = PenPattern;
			cy.PenWidth = PenWidth;
			cy.ShapeOfLower.Normal = Normal;
			cy.ShapeOfLower.Vector = DispVector;
			Point cyvec = DispVector*leg.Distance;
			Point cybp = Normal*PlateDepth;
			Point cylbp = BasePoint + cyvec + cybp;
			cy.ShapeOfLower.Center = cylbp;
			cy.ShapeOfLower.Radius = LegSize*0.5;
			cy.Depth = height - PlateDepth;
			prims.Add("Leg" + leg.No, cy);

			//CenterLine
			if ((drawingSurface.Type == DrawingSurfaceType.Screen) ||
				(drawingSurface.Type == DrawingSurfaceType.Preview) ||
				(drawingSurface.Type == DrawingSurfaceType.Printer))
			{
				// The leg center line runs from the plate top to a quarter of BodySize above the
				// body axis.
				Point cybp0 = BasePoint + cyvec + Normal*PlateDepth;
				Point cybp1 = BasePoint + cyvec + Normal*(Height + BodySize*0.25);
				prims.Add("LegCenter" + leg.No, GetCenterLine(cybp0, cybp1));
			}

			if (LegSize < PlateSize)
			{
				// Gusset size is 0.55 times the difference between plate and leg sizes. PlateSize
				// 300 and LegSize 200 give s = 55. Each prism is PlateDepth thick and centered on
				// the leg's axis plane by the half-thickness shift. Its base point lies
				// PlateSize/2 − s, here 95, out from the leg center.
				double s = (PlateSize - LegSize)*0.55;

				// The first two gussets lie along DispVector on either side of the leg; the last
				// two lie along YVector.
				TrianglePrism t0 = new TrianglePrism();
				t0.PenColor = PenColor;
				t0.PenPattern = PenPattern;
				t0.PenWidth = PenWidth;
				t0.ShapeOfLower.Normal = YVector;
				t0.ShapeOfLower.Vector = DispVector;
				Point t0vec0 = YVector*PlateDepth*0.5;
				Point t0vec1 = DispVector*(PlateSize*0.5 - s);
				Point t0bp = cy.ShapeOfLower.Center + t0vec1 - t0vec0;
				t0.ShapeOfLower.BasePoint = t0bp;
				t0.ShapeOfLower.OffsetX2 = s;
				t0.ShapeOfLower.OffsetY3 = -s;
				t0.Depth = PlateDepth;
				prims.Add("LegRR" + leg.No, t0);

				TrianglePrism t1 = new TrianglePrism();
				t1.PenColor = PenColor;
				t1.PenPattern = PenPattern;
				t1.PenWidth = PenWidth;
				t1.ShapeOfLower.Normal = YVector;
				t1.ShapeOfLower.Vector = -DispVector;
				Point t1vec0 = YVector*PlateDepth*0.5;
				Point t1vec1 = DispVector*(PlateSize*0.5 - s);
				Point t1bp = cy.ShapeOfLower.Center - t1vec1 - t1vec0;
				t1.ShapeOfLower.BasePoint = t1bp;
				t1.ShapeOfLower.OffsetX2 = s;
				t1.ShapeOfLower.OffsetY3 = s;
				t1.Depth = PlateDepth;
				prims.Add("LegRL" + leg.No, t1);
				
				TrianglePrism t2 = new TrianglePrism();
				t2.PenColor = PenColor;
				t2.PenPattern = PenPattern;
				t2.PenWidth = PenWidth;
				t2.ShapeOfLower.Normal = DispVector;
				t2.ShapeOfLower.Vector = YVector;
				Point t2vec0 = DispVector*PlateDepth*0.5;
				Point t2vec1 = YVector*(PlateSize*0.5 - s);
				Point t2bp = cy.ShapeOfLower.Center + t2vec1 - t2vec0;
				t2.ShapeOfLower.BasePoint = t2bp;
				t2.ShapeOfLower.OffsetX2 = s;
				t2.ShapeOfLower.OffsetY3 = s;
				t2.Depth = PlateDepth;
				prims.Add("LegRU" + leg.No, t2);

				TrianglePrism t3 = new TrianglePrism();
				t3.PenColor = PenColor;
				t3.PenPattern = PenPattern;
				t3.PenWidth = PenWidth;
				t3.ShapeOfLower.Normal = DispVector;
				t3.ShapeOfLower.Vector = -YVector;
				Point t3vec0 = DispVector*PlateDepth*0.5;
				Point t3vec1 = YVector*(PlateSize*0.5 - s);
				Point t3bp = cy.ShapeOfLower.Center - t3vec1 - t3vec0;
				t3.ShapeOfLower.BasePoint = t3bp;
				t3.ShapeOfLower.OffsetX2 = s;
				t3.ShapeOfLower.OffsetY3 = -s;
				t3.Depth = PlateDepth;
				prims.Add("LegRD" + leg.No, t3);
			}
		}

		/// <summary>
		/// Draws one tapping in 3D along normal. When the tapping's part has at least two chained
		/// items, the part's primitives are placed just as AddTapping places the chained item. They
		/// are merged under names prefixed with f, the keyword and the number. Flange tappings also
		/// get a cylinder from the body axis whose depth is Length minus the part length, so the
		/// cylinder plus the part together reach Length.
		/// </summary>
		private void GetPrimitives3DTapping(Tapping tapping, Point vector, Point normal, string keyword, IDrawingSurface drawingSurface, Primitives.Primitives prims)
		{
			double faucetlength = 0;
			double mightlength = 0;
			PartsItem tapppi = GetPartsItem(tapping.PartsID);
			if (tapppi != null)
			{
				if ((tapppi.ChainedItems != null) && (tapppi.ChainedItems.Count > 1))
				{
					Point tappsp = new Point();
					Point tappep = new Point();
					tappsp = tapppi.ChainedItems[0].Point;
					tappep = tapppi.ChainedItems[1].Point;
					faucetlength = tappsp.Distance(tappep);

					PartsAlignmentInfo pai = new PartsAlignmentInfo();
					pai.Normal = vector;
					pai.Vector = normal;
					if (IsFlange(tapping))
					{
						Point bpf0 = normal*(tapping.Length - faucetlength);
						Point bpf1 = DispVector*tapping.Distance;
						Point bpf = BodyLeftPoint + bpf1 + bpf0;
						pai.Point = bpf;
					}
					else
					{
						double mightersize = StringConvert.ToDouble(tapppi.GetPropertyValue("外径", "15.0"))*0.5;
						double fesize = BodySize*0.5;
						mightlength = 0;
						if (fesize > mightersize)
						{
							mightlength = System.Math.Sqrt(fesize*fesize - mightersize*mightersize);
						}

						Point bp0 = normal*mightlength;
						Point bp1 = DispVector*tapping.Distance;
						Point bp = BodyLeftPoint + bp1 + bp0;
						pai.Point = bp;
					}
					Primitives.Primitives tapprims = tapppi.GetPrimitives(pai, drawingSurface);
					if (tapprims != null)
					{
						foreach (string tapprimname in tapprims.Keys)
						{
							prims.Add("f" + keyword + tapping.No + tapprimname, tapprims[tapprimname]);
						}
					}
				}
			}

			// faucetlength stays 0 when the part or its chained items are missing. In that case
			// the cylinder alone spans the whole Length.
			if (IsFlange(tapping))
			{
				Cylinder cy = new Cylinder();
				cy.PenColor = PenColor;
				cy.PenPattern = PenPattern;
				cy.PenWidth = PenWidth;
				cy.ShapeOfLower.Normal = normal;
				cy.ShapeOfLower.Vector = vector;
				Point bp0 = DispVector*tapping.Distance;
				Point bp = BodyLeftPoint + bp0;
				cy.ShapeOfLower.Center = bp;
				cy.ShapeOfLower.Radius = GetTappingOutsideSize(tapping)*0.5;
				cy.Depth = tapping.Length - faucetlength;
				prims.Add("Tapping" + keyword + tapping.No, cy);
			}

			//CenterLine
			if ((drawingSurface.Type == DrawingSurfaceType.Screen) ||
				(drawingSurface.Type == DrawingSurfaceType.Preview) ||
				(drawingSurface.Type == DrawingSurfaceType.Printer))
			{
				// The center line starts a quarter of BodySize behind the axis. For flanges it
				// ends at Length; for other tappings it ends at the surface offset plus the part
				// length.
				double opfs = BodySize*0.25;
				if (IsFlange(tapping))
				{
					Point tap0vec0 = normal*tapping.Length;
					Point tap0bp = BodyLeftPoint + DispVector*tapping.Distance + tap0vec0;
					Point tap1vec0 = normal*opfs;
					Point tap1bp = BodyLeftPoint + DispVector*tapping.Distance - tap1vec0;
					prims.Add("TapCenter" + keyword + tapping.No, GetCenterLine(tap1bp, tap0bp));
				}
				else
				{
					Point tap0vec0 = normal*(mightlength + faucetlength);
					Point tap0bp = BodyLeftPoint + DispVector*tapping.Distance + tap0vec0;
					Point tap1vec0 = normal*opfs;
					Point tap1bp = BodyLeftPoint + DispVector*tapping.Distance - tap1vec0;
					prims.Add("TapCenter" + keyword + tapping.No, GetCenterLine(tap1bp, tap0bp));
				}
			}
		}

		/// <summary>
		/// Places BoltCount hexes evenly around the body axis, in the plane through center. The
		/// ring radius is (BodySize + (FlangeSize − BodySize)/2)/2, halfway between the body and
		/// flange radii. BodySize 300 and FlangeSize 400 give a radius of 175 and 12 bolts 30
		/// degrees apart, each with incircle diameter 34.
		/// </summary>
		private void GetPrimitives3DBolt(Point center, string keyword, Primitives.Primitives prims)
		{
			int boltc = BoltCount;
			double boltr = BoltInnerSize*0.5;
			double dig = 360.0/boltc;
			double hh = (FlangeSize - BodySize)*0.5;
			double arert = (BodySize + hh)*0.5;
			for (int i = 0; i < boltc; i++)
			{
				// Each bolt direction is YVector rotated about the body axis by i times the step.
				// The same direction also sets the hex's orientation.
				Matrix mat = Matrix.RotationV(DispVector, i*dig);
				Point vector = YVector*mat;
				Point vec = vector*arert;
				Point pt = center + vec;
				prims.Add("Bolt" + keyword + i, GetHex(pt, vector, DispVector, boltr));
			}
		}

		/// <summary>
		/// Outline view used when YVector is parallel to the view direction and the parallel flag
		/// is true. The top edge of the body is broken where upper tappings meet it. The bottom
		/// edge is broken where lower tappings and legs meet it, since the legs are appended to the
		/// lower list. With mask Front, directions come from the surface's reverse transform
		/// instead of the entity axes.
		/// </summary>
		private Primitives.Primitives GetPrimitivesFront(IDrawingSurface drawingSurface, Part.ViewMaskFlags mask)
		{
			//フランジまわりと胴体を描画する。
			Primitives.Primitives prims = new Primitives.Primitives();
			GetPrimitives2DFlangeSide(drawingSurface, prims, mask);

			AttachAreaList uppers = GetAttachAreaList(TappingsUpper);

			AttachAreaList lowers = GetAttachAreaList(TappingsLower);

			AttachAreaList legs = Legs.GetAttachAreaList();
			lowers.AddRange(legs);

			Point n = Normal;
			if(mask == Part.ViewMaskFlags.Front)
			{
				Matrix m =  drawingSurface.TransformReverseMatrix;
				n = Point.YVector * m;
			}

			GetPrimitives2DBodySide(uppers, lowers, n, drawingSurface, prims,mask);

			//脚を描画する。
			GetPrimitives2DLegsSide(drawingSurface, prims, mask);

			// Upper tappings point along +bodyside and lower tappings along −bodyside. Front
			// tappings point along −bodyset, which is −YVector with no mask. Back tappings are not
			// drawn in this view.
			Point bodyside = new Point();
			Point bodyset = new Point();
			if(mask == Part.ViewMaskFlags.Front)
			{
				Matrix m = drawingSurface.TransformReverseMatrix;
				bodyside = Point.YVector * m;
				Matrix m1 = drawingSurface.TransformReverseMatrix;
				bodyset = -Point.ZVector * m1;
			}
			else
			{
				bodyside = Normal;
				bodyset = YVector;
			}

			GetPrimitives2DTappings(TappingsUpper, bodyside, "Upper", drawingSurface, prims,mask);
			Point vector0 = -bodyside;
			GetPrimitives2DTappings(TappingsLower, vector0, "Lower", drawingSurface, prims,mask);
			Point vector1 = -bodyset;
			GetPrimitives2DTappings(TappingsFront, vector1, "Flont", drawingSurface, prims,mask);

			return prims;
		}
		/// <summary>
		/// The overloads without a mask pass ViewMaskFlags.None, which keeps every direction on the
		/// entity's own axes.
		/// </summary>
		private Primitives.Primitives GetPrimitivesFront(IDrawingSurface drawingSurface)
		{
			return GetPrimitivesFront(drawingSurface, Part.ViewMaskFlags.None);
		}

		/// <summary>
		/// Mirror of the front view for the back side. The body and leg outline are the same, but
		/// back tappings replace front ones. Under mask Back, bodyset uses +ZVector where the front
		/// view uses −ZVector.
		/// </summary>
		private Primitives.Primitives GetPrimitivesBack(IDrawingSurface drawingSurface, Part.ViewMaskFlags mask)
		{
			//フランジまわりと胴体を描画する。
			Primitives.Primitives prims = new Primitives.Primitives();
			GetPrimitives2DFlangeSide(drawingSurface, prims, mask);

			AttachAreaList uppers = GetAttachAreaList(TappingsUpper);

			AttachAreaList lowers = GetAttachAreaList(TappingsLower);

			AttachAreaList legs = Legs.GetAttachAreaList();
			lowers.AddRange(legs);

			Point n = Normal;
			if(mask == Part.ViewMaskFlags.Back)
			{
				Matrix m = drawingSurface.TransformReverseMatrix;
				n = Point.YVector * m;
			}
			GetPrimitives2DBodySide(uppers, lowers, n, drawingSurface, prims,mask);

			//脚を描画する。
			GetPrimitives2DLegsSide(drawingSurface, prims, mask);

			Point bodyside = new Point();
			Point bodyset = new Point();
			if(mask == Part.ViewMaskFlags.Back)
			{
				Matrix m = drawingSurface.TransformReverseMatrix;
				bodyside = Point.YVector * m;
				Matrix m1 = drawingSurface.TransformReverseMatrix;
				bodyset = Point.ZVector * m1;
			}
			else
			{
				bodyside = Normal;
				bodyset = YVector;
			}


			GetPrimitives2DTappings(TappingsUpper, bodyside, "Upper", drawingSurface, prims,mask);
			Point vector0 = -bodyside;
			GetPrimitives2DTappings(TappingsLower, vector0, "Lower", drawingSurface, prims,mask);
			GetPrimitives2DTappings(TappingsBack, bodyset, "Back", drawingSurface, prims,mask);

			return prims;
		}
		private Primitives.Primitives GetPrimitivesBack(IDrawingSurface drawingSurface)
		{
			return GetPrimitivesBack(drawingSurface, Part.ViewMaskFlags.None);
		}

		/// <summary>
		/// Outline looking along Normal, which GetPrimitives picks when the parallel flag is false.
		/// The body edges lie along ±YVector, so back tappings break one edge and front tappings
		/// the other. Legs are not drawn. Upper tappings are passed along vectorset, and
		/// GetPrimitives2DTappings draws or skips them. Any mask other than None switches to
		/// directions derived from the view.
		/// </summary>
		private Primitives.Primitives GetPrimitivesFlat(IDrawingSurface drawingSurface, Part.ViewMaskFlags mask)
		{
			//フランジまわりと胴体を描画する。
			Primitives.Primitives prims = new Primitives.Primitives();
			GetPrimitives2DFlangeSide(drawingSurface, prims, mask);

			AttachAreaList uppers = GetAttachAreaList(TappingsBack);

			AttachAreaList lowers = GetAttachAreaList(TappingsFront);

			Point vector = YVector;

			if(mask != Part.ViewMaskFlags.None)
			{
				Matrix m = drawingSurface.TransformReverseMatrix;
				vector = Point.YVector * m;
			}
			GetPrimitives2DBodySide(uppers, lowers, vector, drawingSurface, prims,mask);

			Point vectorset = new Point();
			Point vectorflat = new Point();

			if(mask != Part.ViewMaskFlags.None)
			{
				Matrix m = drawingSurface.TransformReverseMatrix;
				vectorset = Point.ZVector * m;
				Matrix m0 = drawingSurface.TransformReverseMatrix;
				vectorflat = Point.YVector * m0;
			}
			else
			{
				vectorset = Normal;
				vectorflat = YVector;
			}

			Point vector0 = -vectorflat;
			GetPrimitives2DTappings(TappingsBack, vectorflat, "Back", drawingSurface, prims,mask);
			GetPrimitives2DTappings(TappingsFront, vector0, "Front", drawingSurface, prims,mask);
			GetPrimitives2DTappings(TappingsUpper, vectorset, "Upper", drawingSurface, prims,mask);

			return prims;
		}
		private Primitives.Primitives GetPrimitivesFlat(IDrawingSurface drawingSurface)
		{
			return GetPrimitivesFlat(drawingSurface, Part.ViewMaskFlags.None);
		}

		/// <summary>
		/// Counterpart of the flat view, chosen when the flag is true. Back and front tappings
		/// break the outline, lower tappings point along −bodyset, and GetPrimitives2DLegsBottom
		/// adds the leg plates. Unlike the front and back views, any mask other than None switches
		/// to directions derived from the view.
		/// </summary>
		private Primitives.Primitives GetPrimitivesBottom(IDrawingSurface drawingSurface, Part.ViewMaskFlags mask)
		{
			//フランジまわりと胴体を描画する。
			Primitives.Primitives prims = new Primitives.Primitives();
			GetPrimitives2DFlangeSide(drawingSurface, prims, mask);

			AttachAreaList uppers = GetAttachAreaList(TappingsBack);

			AttachAreaList lowers = GetAttachAreaList(TappingsFront);

			Point n = YVector;
			if(mask != Part.ViewMaskFlags.None)
			{
				Matrix m = drawingSurface.TransformReverseMatrix;
				n = Point.YVector * m;
			}
			GetPrimitives2DBodySide(uppers, lowers, n, drawingSurface, prims,mask);

			Point bodyset = new Point();
			Point bodyside = new Point();
			if(mask != Part.ViewMaskFlags.None)
			{
				Matrix m = drawingSurface.TransformReverseMatrix;
				bodyset = Point.ZVector * m;
				Matrix m0 = drawingSurface.TransformReverseMatrix;
				bodyside = Point.YVector * m0;
			}
			else
			{
				bodyset = Normal;
				bodyside = YVector;
			}

			GetPrimitives2DTappings(TappingsBack, bodyside, "Back", drawingSurface, prims,mask);
			Point vector1 = -bodyside;
			GetPrimitives2DTappings(TappingsFront, vector1, "Front", drawingSurface, prims,mask);
			Point n0 = -bodyset;
			GetPrimitives2DTappings(TappingsLower, n0, "Lower", drawingSurface, prims,mask);

			GetPrimitives2DLegsBottom(drawingSurface, prims,mask);

			return prims;
		}
		private Primitives.Primitives GetPrimitivesBottom(IDrawingSurface drawingSurface)
		{
			return GetPrimitivesBottom(drawingSurface, Part.ViewMaskFlags.None);
		}

		/// <summary>
		/// End-on view along the body axis. It draws a painted circle of flange radius at the
		/// body's left end, the bolt ring, one leg and all four tapping sides. The paint area
		/// follows the circle's divided points as spline segments.
		/// </summary>
		private Primitives.Primitives GetPrimitivesLR(IDrawingSurface drawingSurface, Part.ViewMaskFlags mask)
		{
			//フランジまわりと胴体を描画する。
			Primitives.Primitives prims = new Primitives.Primitives();

			Point norm = new Point();
			if(mask != Part.ViewMaskFlags.None)
			{
				Matrix m = drawingSurface.TransformReverseMatrix;
				norm = -Point.ZVector * m;
			}
			else
			{
				norm = DispVector;
			}
			Point bp = BodyLeftPoint;
			// For side masks the center is rebuilt from the view's Y axis at Height, so the circle
			// sits on the view's vertical rather than on Normal.
			if(mask == Part.ViewMaskFlags.LeftSide || mask == Part.ViewMaskFlags.RightSide)
			{
				Matrix m1 = drawingSurface.TransformReverseMatrix;
				Point p1 = Point.YVector*m1*Height;
				bp = BasePoint + p1;
			}
			Primitive primFR = GetCircle(bp, norm, FlangeSize*0.5);
			prims.Add("Body", primFR);
			PaintArea paia = new PaintArea();
			paia.PenColor = PenColor;
			paia.PenPattern = PenPattern;
			paia.PenWidth = PenWidth;
			foreach (Point pti in ((Circle)primFR).Shape.Divide())
			{
				paia.Points.Add(pti);
				paia.IsSplines.Add(true);
			}

			prims.Add("BodyPaint", paia);

			GetPrimitives2DBoltLR(drawingSurface, prims,mask);

			GetPrimitives2DLegLR(drawingSurface, prims,mask);

			GetPrimitives2DTappingsLR(drawingSurface, prims,mask);
			return prims;
		}
		private Primitives.Primitives GetPrimitivesLR(IDrawingSurface drawingSurface)
		{
			return GetPrimitivesLR(drawingSurface, Part.ViewMaskFlags.None);
		}

		/// <summary>
		/// Draws both flange pairs in side view as rectangles FlangeSize tall and 2×FlangeDepth
		/// wide. Each is centered on a body end, so it spans FlangeDepth to either side and matches
		/// the disc pairs of the 3D model. A line across each rectangle's middle, perpendicular to
		/// vec in the view plane, marks where the two discs meet. Each rectangle is filled from its
		/// four edges.
		/// </summary>
		private void GetPrimitives2DFlangeSide(IDrawingSurface drawingSurface, Primitives.Primitives prims, Part.ViewMaskFlags mask)
		{
			Matrix m = drawingSurface.TransformReverseMatrix;
			Point norm = Point.ZVector*m;
			Point vec = DispVector;
			// Each mask picks the body direction from the view's X axis, negated for Back and
			// RightSide. With None it stays DispVector.
			if(mask == Part.ViewMaskFlags.Front)
			{
				Matrix m1 = drawingSurface.TransformReverseMatrix;
				vec = Point.XVector*m1;
			}
			else if(mask == Part.ViewMaskFlags.Back)
			{
				Matrix m1 = drawingSurface.TransformReverseMatrix;
				vec = -Point.XVector*m1;
			}
			else if(mask == Part.ViewMaskFlags.LeftSide)
			{
				Matrix m1 = drawingSurface.TransformReverseMatrix;
				vec = Point.XVector*m1;
			}
			else if(mask == Part.ViewMaskFlags.RightSide)
			{
				Matrix m1 = drawingSurface.TransformReverseMatrix;
				vec = -Point.XVector*m1;
			}
			else if(mask == Part.ViewMaskFlags.Top)
			{
				Matrix m1 = drawingSurface.TransformReverseMatrix;
				vec = Point.XVector*m1;
			}
			else if(mask == Part.ViewMaskFlags.Bottom)
			{
				Matrix m1 = drawingSurface.TransformReverseMatrix;
				vec = Point.XVector*m1;
			}

			Point bp = BodyLeftPoint;

			// Under a mask the left body end is recomputed from the view axes as well: the Y axis
			// for front, back and side views, and the Z axis for top and bottom.
			switch(mask)
			{
				case Part.ViewMaskFlags.Front:
				case Part.ViewMaskFlags.Back:
					Matrix m2 = drawingSurface.TransformReverseMatrix;
					Point p2 = Point.YVector*m2*Height;
					bp = BasePoint + p2;
					break;
				case Part.ViewMaskFlags.LeftSide:
				case Part.ViewMaskFlags.RightSide:
					Matrix m3 = drawingSurface.TransformReverseMatrix;
					Point p3 = Point.YVector*m3*Height;
					bp = BasePoint + p3;
					break;
				case Part.ViewMaskFlags.Top:
				case Part.ViewMaskFlags.Bottom:
					Matrix m4 = drawingSurface.TransformReverseMatrix;
					Point p4 = Point.ZVector*m4*Height;
					bp = BasePoint + p4;
					break;
			}

            Rectangle f1 = new Rectangle();
			f1.PenColor = PenColor;
			f1.PenPattern = PenPattern;
			f1.PenWidth = PenWidth;
			f1.Shape.Normal = norm;
			f1.Shape.Vector = vec;
			f1.Shape.Center = bp;
			f1.Shape.Height = FlangeSize;
			f1.Shape.Width = FlangeDepth*2;
			prims.Add("Flange1Rect", f1);

			// vc is half of FlangeSize across the body, found by rotating vec 90 degrees about the
			// view normal. It is reused for the second flange's line.
			Matrix mm = Matrix.RotationV(f1.Shape.Normal, 90);
			Point vc = vec*mm;
			vc *= FlangeSize*0.5;
			Point pts = f1.Shape.Center - vc;
			Point pte = f1.Shape.Center + vc;
			prims.Add("Flange1Line", GetLine(pte, pts));

			PaintArea pa1 = new PaintArea();
			pa1.PenColor = PenColor;
			pa1.PenPattern = PenPattern;
			pa1.PenWidth = PenWidth;
			pa1.Points.Add(f1.Shape.Edges);
			pa1.IsSplines.Add(false);
			pa1.IsSplines.Add(false);
			pa1.IsSplines.Add(false);
			pa1.IsSplines.Add(false);
			prims.Add("Flange1Paint", pa1);

			Rectangle f2 = new Rectangle();
			f2.PenColor = PenColor;
			f2.PenPattern = PenPattern;
			f2.PenWidth = PenWidth;
			f2.Shape.Normal = norm;
			f2.Shape.Vector = vec;
			Point fvp = vec*BodyLength;
			Point f2p = bp + fvp;
			f2.Shape.Center = f2p;
			f2.Shape.Height = FlangeSize;
			f2.Shape.Width = FlangeDepth*2;
			prims.Add("Flange2Rect", f2);

			Point vec1 = f2.Shape.Center - vc;
			Point vec2 = f2.Shape.Center + vc;
			prims.Add("Flange2Line", GetLine(vec2, vec1));

			PaintArea pa2 = new PaintArea();
			pa2.PenColor = PenColor;
			pa2.PenPattern = PenPattern;
			pa2.PenWidth = PenWidth;
			pa2.Points.Add(f2.Shape.Edges);
			pa2.IsSplines.Add(false);
			pa2.IsSplines.Add(false);
			pa2.IsSplines.Add(false);
			pa2.IsSplines.Add(false);
			prims.Add("Flange2Paint", pa2);
		}
		private void GetPrimitives2DFlangeSide(IDrawingSurface drawingSurface, Primitives.Primitives prims)
		{
			GetPrimitives2DFlangeSide(drawingSurface, prims, Part.ViewMaskFlags.None);
		}

		/// <summary>
		/// Draws the two long edges of the body as lines offset ±BodySize/2 along normal, broken
		/// wherever an attachment meets that edge. It then adds the center line and a filled
		/// rectangle between the flanges. The first pass walks upperAreas on the +normal edge and
		/// the second walks lowerAreas on the −normal edge. Both lists are sorted in place by
		/// Distance.
		/// </summary>
		private void GetPrimitives2DBodySide(AttachAreaList upperAreas, AttachAreaList lowerAreas, Point normal, IDrawingSurface drawingSurface, Primitives.Primitives prims, Part.ViewMaskFlags mask)
		{
			Matrix m = drawingSurface.TransformReverseMatrix;

            // upVec, vector and substituteVector are each chosen per mask from the view axes; with
            // mask None they are view Z, DispVector and YVector. Only vector sets the geometry.
            // The other two are used only to choose the paint order.
            Point upVec = Point.ZVector * m;

			if(mask == Part.ViewMaskFlags.Front)
			{
				Matrix m1 = drawingSurface.TransformReverseMatrix;
				upVec = Point.ZVector*m1;
			}
			else if(mask == Part.ViewMaskFlags.Back)
			{
				Matrix m2 = drawingSurface.TransformReverseMatrix;
				upVec = -Point.ZVector*m2;
			}
			else if(mask == Part.ViewMaskFlags.LeftSide)
			{
				Matrix m3 = drawingSurface.TransformReverseMatrix;
				upVec = Point.ZVector*m3;
			}
			else if(mask == Part.ViewMaskFlags.RightSide)
			{
				Matrix m4 = drawingSurface.TransformReverseMatrix;
				upVec = Point.ZVector*m4;
			}
			else if(mask == Part.ViewMaskFlags.Top)
			{
				Matrix m4 = drawingSurface.TransformReverseMatrix;
				upVec = Point.ZVector*m4;
			}
			else if(mask == Part.ViewMaskFlags.Bottom)
			{
				Matrix m4 = drawingSurface.TransformReverseMatrix;
				upVec = Point.ZVector*m4;
			}

			Point vector = DispVector;

			if(mask == Part.ViewMaskFlags.Front)
			{
				Matrix m5 = drawingSurface.TransformReverseMatrix;
				vector = Point.XVector*m5;
			}
			else if(mask == Part.ViewMaskFlags.Back)
			{
				Matrix m6 = drawingSurface.TransformReverseMatrix;
				vector = -Point.XVector*m6;
			}
			else if(mask == Part.ViewMaskFlags.LeftSide)
			{
				Matrix m7 = drawingSurface.TransformReverseMatrix;
				vector = Point.XVector*m7;
			}
			else if(mask == Part.ViewMaskFlags.RightSide)
			{
				Matrix m8 = drawingSurface.TransformReverseMatrix;
				vector = -Point.XVector*m8;
			}
			else if(mask == Part.ViewMaskFlags.Top)
			{
				Matrix m9 = drawingSurface.TransformReverseMatrix;
				vector = Point.XVector*m9;
			}
			else if(mask == Part.ViewMaskFlags.Bottom)
			{
				Matrix ma = drawingSurface.TransformReverseMatrix;
				vector = Point.XVector*ma;
			}

			Point substituteVector = YVector;

			if(mask == Part.ViewMaskFlags.Front)
			{
				Matrix mb = drawingSurface.TransformReverseMatrix;
				substituteVector = Point.YVector*mb;
			}
			else if(mask == Part.ViewMaskFlags.Back)
			{
				Matrix mc = drawingSurface.TransformReverseMatrix;
				substituteVector = -Point.YVector*mc;
			}
			else if(mask == Part.ViewMaskFlags.LeftSide)
			{
				Matrix md = drawingSurface.TransformReverseMatrix;
				substituteVector = Point.ZVector*md;
			}
			else if(mask == Part.ViewMaskFlags.RightSide)
			{
				Matrix me = drawingSurface.TransformReverseMatrix;
				substituteVector = -Point.ZVector*me;
			}
			else if(mask == Part.ViewMaskFlags.Top)
			{
				Matrix mf = drawingSurface.TransformReverseMatrix;
				substituteVector = Point.ZVector*mf;
			}
			else if(mask == Part.ViewMaskFlags.Bottom)
			{
				Matrix mg = drawingSurface.TransformReverseMatrix;
				substituteVector = -Point.ZVector*mg;
			}

			// tmpN is the half-diameter offset from the axis to an edge. bfe is the left end of
			// the edge being drawn, and it moves to the opposite edge for the second pass.
			Point tmpN = normal;
			tmpN *= BodySize*0.5;
			AttachAreaList areaList = upperAreas;

			Point bfl = BodyLeftPoint;
			switch(mask)
			{
				case Part.ViewMaskFlags.None:
					bfl = BodyLeftPoint;
					break;
				case Part.ViewMaskFlags.Front:
				case Part.ViewMaskFlags.Back:
					Matrix ms = drawingSurface.TransformReverseMatrix;
					Point ps = Point.YVector*ms*Height;
					bfl = BasePoint + ps;
					break;
				case Part.ViewMaskFlags.LeftSide:
				case Part.ViewMaskFlags.RightSide:
					Matrix mls = drawingSurface.TransformReverseMatrix;
					Point pls = Point.YVector*mls*Height;
					bfl = BasePoint + pls;
					break;
				case Part.ViewMaskFlags.Top:
				case Part.ViewMaskFlags.Bottom:
					Matrix my = drawingSurface.TransformReverseMatrix;
					Point py = Point.ZVector*my*Height;
					bfl = BasePoint + py;
					break;
			}
			Point bfe = bfl + tmpN;
			int lineNo = 0;
			// Each pass draws edge segments between attachments. It starts past the left flange at
			// FlangeDepth and ends before the right flange at BodyLength − FlangeDepth. With
			// BodyLength 2000, FlangeDepth 20 and one area at Distance 1000 of Size 100, the
			// segments are 20 to 950 and 1050 to 1980. No segment is drawn when an area starts at
			// or before the current position, and the walk stops once an area reaches past the
			// right flange.
			for (int k = 0; k < 2; k++)
			{
				double baseLength = FlangeDepth;
				areaList.Sort();
				int i;
				for (i = 0; i < areaList.Count; i++)
				{
					if (areaList[i].Distance - (areaList[i].Size*0.5) > baseLength)
					{
						Point vec1 = vector*(areaList[i].Distance - (areaList[i].Size*0.5));
						Point end0 = bfe + vec1;
						Point vec0 = vector*baseLength;
						Point start0 = bfe + vec0;
						prims.Add("BaseLine" + lineNo, GetLine(start0, end0));
						lineNo++;
					}
					baseLength = areaList[i].Size*0.5 + areaList[i].Distance;
					if (baseLength > (BodyLength - FlangeDepth))
					{
						break;
					}
				}
				// The tail segment up to the right flange is drawn only if the last area ended
				// short of it. With no areas at all, this draws the full edge from FlangeDepth.
				if (baseLength < (BodyLength - FlangeDepth))
				{
					Point end1 = vector*(BodyLength - FlangeDepth);
					Point end10 = bfe + end1;
					Point st1 = vector*baseLength;
					Point start1 = bfe + st1;
					prims.Add("BaseLine" + lineNo, GetLine(start1, end10));
					lineNo++;
				}
				areaList = lowerAreas;
				bfe = bfl - tmpN;
			}

			// The center line extends past the body by FlangeDepth at each end, matching the
			// flanges' outer faces.
			Point ep0 = vector*(BodyLength + FlangeDepth);
			Point ep = bfl + ep0;
			Point vec = vector*FlangeDepth;
			Point bv0 = bfl - vec;
			prims.Add("BodyCenter", GetCenterLine(bv0, ep));

			PaintArea pa = new PaintArea();
			pa.PenColor = PenColor;
			pa.PenPattern = PenPattern;
			pa.PenWidth = PenWidth;

			// Both branches fill the same four corners between the flanges, listed in opposite
			// order. Which order is used depends on whether substituteVector is parallel to upVec
			// with the flag false.
			bool sameDirection = false;
			if (substituteVector.IsParallel(upVec, ref sameDirection) && !sameDirection)
			{
				Point vec13 = vector*(BodyLength - FlangeDepth);
				pa.Points.Add(bfl + tmpN + vec13);

				Point vec12 = vector*(BodyLength - FlangeDepth);
				pa.Points.Add(bfl - tmpN + vec12);

				Point vec11 = vector*FlangeDepth;
				pa.Points.Add(bfl - tmpN + vec11);

				Point vec10 = vector*FlangeDepth;
				pa.Points.Add(bfl + tmpN + vec10);
			}
			else
			{
				Point vec30 = vector*FlangeDepth;
				pa.Points.Add(bfl + tmpN + vec30);

				Point vec3 = vector*FlangeDepth;
				pa.Points.Add(bfl - tmpN + vec3);

				Point vec2 = vector*(BodyLength - FlangeDepth);
				pa.Points.Add(bfl - tmpN + vec2);

				Point vec1 = vector*(BodyLength - FlangeDepth);
				pa.Points.Add(bfl + tmpN + vec1);
			}

			pa.IsSplines.Add(false);
			pa.IsSplines.Add(false);
			pa.IsSplines.Add(false);
			pa.IsSplines.Add(false);
			prims.Add("BodyPaint", pa);
		}
		private void GetPrimitives2DBodySide(AttachAreaList upperAreas, AttachAreaList lowerAreas, Point normal, IDrawingSurface drawingSurface, Primitives.Primitives prims)
		{
			GetPrimitives2DBodySide(upperAreas, lowerAreas, normal, drawingSurface, prims, Part.ViewMaskFlags.None);
		}

		/// <summary>
		/// Draws every leg in side view against the body radius, with the head arc shown.
		/// </summary>
		private void GetPrimitives2DLegsSide(IDrawingSurface drawingSurface, Primitives.Primitives prims, Part.ViewMaskFlags mask)
		{
			Matrix m = drawingSurface.TransformReverseMatrix;
			Point viewNormal = Point.ZVector*m;
			double r = BodySize*0.5;

			foreach(short n in Legs.Keys)
			{
				GetPrimitives2DLeg(drawingSurface,r, Legs[n], false, viewNormal, prims,mask);
			}
		}
		private void GetPrimitives2DLegsSide(IDrawingSurface drawingSurface, Primitives.Primitives prims)
		{
			GetPrimitives2DLegsSide(drawingSurface, prims, Part.ViewMaskFlags.None);
		}

		/// <summary>
		/// Draws one side's tappings in an outline view. The whole side is skipped when its
		/// direction is parallel to the view normal and the flag comes back true. Otherwise flange
		/// tappings go to GetPrimitives2DTapping and the rest to GetPrimitives2DFeSocket, with the
		/// body radius as bodyR and heads shown.
		/// </summary>
		private void GetPrimitives2DTappings(TappingDic tappings, Point vector, string keyword, IDrawingSurface drawingSurface, Primitives.Primitives prims, Part.ViewMaskFlags mask)
		{
			Matrix m = drawingSurface.TransformReverseMatrix;
            Point viewNormal = Point.ZVector * m;

            bool ret = false;
			if (vector.IsParallel(viewNormal, ref ret) && ret)
			{
				return;
			}

			double r = BodySize*0.5;
			foreach(short n in tappings.Keys)
			{
				if(IsFlange(tappings[n]))
				{
					GetPrimitives2DTapping(tappings[n], vector, keyword, r, false, viewNormal, drawingSurface, prims,mask);
				}
				else
				{
					GetPrimitives2DFeSocket(tappings[n], vector, keyword, r, false, viewNormal, drawingSurface, prims,mask);
				}
			}
		}

		private void GetPrimitives2DTappings(TappingDic tappings, Point vector, string keyword, IDrawingSurface drawingSurface, Primitives.Primitives prims)
		{
			GetPrimitives2DTappings(tappings, vector, keyword, drawingSurface, prims, Part.ViewMaskFlags.None);
		}

		/// <summary>
		/// The end-on view draws only one leg. front is true when ComponentsOfVector of the body
		/// direction along the view normal is negative. In that case the leg with the smallest
		/// Distance is drawn, otherwise the one with the largest. The leg is drawn against the
		/// flange radius with its head hidden.
		/// </summary>
		private void GetPrimitives2DLegLR(IDrawingSurface drawingSurface, Primitives.Primitives prims, Part.ViewMaskFlags mask)
		{
			if (Legs.Count == 0)
			{
				return;
			}
			Matrix m = drawingSurface.TransformReverseMatrix;
			Point viewNormal = Point.ZVector*m;
			Point bodyVector = new Point();

			if(mask != Part.ViewMaskFlags.None)
			{
				Matrix m1 = drawingSurface.TransformReverseMatrix;
				bodyVector = Point.YVector*m1;
			}
			else
			{
				bodyVector = DispVector;
			}
			Leg targetLeg = null;
			bool front = (bodyVector.ComponentsOfVector(viewNormal) < 0);
			foreach(Leg leg in Legs.Values)
			{
				if (targetLeg == null)
				{
					targetLeg = leg;
					continue;
				}
				if (front)
				{
					if (targetLeg.Distance > leg.Distance)
					{
						targetLeg = leg;
					}
				}
				else
				{
					if (targetLeg.Distance < leg.Distance)
					{
						targetLeg = leg;
					}
				}
			}
			GetPrimitives2DLeg(drawingSurface, FlangeSize*0.5, targetLeg, true, viewNormal, prims,mask);
		}
		private void GetPrimitives2DLegLR(IDrawingSurface drawingSurface, Primitives.Primitives prims)
		{
			GetPrimitives2DLegLR(drawingSurface, prims, Part.ViewMaskFlags.None);
		}

		/// <summary>
		/// Draws one leg in an outline view. up is normal rotated 90 degrees about the view normal,
		/// which gives the leg's sideways direction in the drawing. The leg's sides run from the
		/// plate top up to the body's lower edge at Height − bodyR, raised by r when hideHead is
		/// set. Otherwise a half ellipse of half-width legR and depth r marks where the leg meets
		/// the body.
		/// </summary>
		private void GetPrimitives2DLeg(IDrawingSurface drawingSurface,double bodyR, Leg leg, [MarshalAs(UnmanagedType.U1)] bool hideHead, Point viewNormal, Primitives.Primitives prims, Part.ViewMaskFlags mask)
		{
            Point vector = DispVector;
            Point normal =  Normal;
			if(drawingSurface != null)
			{
				if(mask == Part.ViewMaskFlags.Front)
				{
					Matrix m1 = drawingSurface.TransformReverseMatrix;
					vector = Point.XVector*m1;
					Matrix m = drawingSurface.TransformReverseMatrix;
					normal = Point.YVector*m;
				}
				else if(mask == Part.ViewMaskFlags.Back)
				{
					Matrix m2 = drawingSurface.TransformReverseMatrix;
					vector = -Point.XVector*m2;
					Matrix m0 = drawingSurface.TransformReverseMatrix;
					normal = Point.YVector*m0;
				}
				else if(mask == Part.ViewMaskFlags.LeftSide)
				{
					Matrix m3 = drawingSurface.TransformReverseMatrix;
					vector = Point.ZVector*m3;
					Matrix m4 = drawingSurface.TransformReverseMatrix;
					normal = Point.YVector*m4;
				}
				else if(mask == Part.ViewMaskFlags.RightSide)
				{
					Matrix m5 = drawingSurface.TransformReverseMatrix;
					vector = Point.ZVector*m5;
					Matrix m6 = drawingSurface.TransformReverseMatrix;
					normal = Point.YVector*m6;
				}
				else if(mask == Part.ViewMaskFlags.Top)
				{
					Matrix m7 = drawingSurface.TransformReverseMatrix;
					vector = -Point.XVector*m7;
					Matrix m8 = drawingSurface.TransformReverseMatrix;
					normal = Point.YVector*m8;
				}
				else if(mask == Part.ViewMaskFlags.Bottom)
				{
					Matrix m9 = drawingSurface.TransformReverseMatrix;
					vector = -Point.XVector*m9;
					Matrix ma = drawingSurface.TransformReverseMatrix;
					normal = Point.YVector*ma;
				}
			}
			Matrix mat0 = Matrix.RotationV(viewNormal, 90);
			Point up = normal*mat0;
			double legR = LegSize*0.5;
			// r is the height above the body's lowest line at which the leg's outer edges meet the
			// body surface: bodyR − sqrt(bodyR² − legR²). bodyR 150 and LegSize 200 give 150 −
			// sqrt(22500 − 10000) ≈ 38.2. If the leg is at least as wide as the body, r stays
			// bodyR.
			double r = bodyR;
			if (bodyR > legR)
			{
				r = bodyR - System.Math.Sqrt(bodyR*bodyR - legR*legR);
			}
			// dev is how far the plate extends beyond the leg on each side. When it is positive,
			// sloped gusset lines, a middle gusset rectangle and a longer paint outline are drawn.
			double dev = (PlateSize - LegSize)*0.5;
            Rectangle pla = new Rectangle();
			pla.PenColor = PenColor;
			pla.PenPattern = PenPattern;
			pla.PenWidth = PenWidth;
			pla.Shape.Normal = viewNormal;
			pla.Shape.Vector = up;
			Point up0 = vector*leg.Distance;
			Point up1 = normal*PlateDepth*0.5;
			// The plate rectangle is centered half its thickness above BasePoint, so it spans from
			// the floor to the plate top.
			Point plaP = BasePoint + up1 + up0;
			pla.Shape.Center = plaP;
			pla.Shape.Height = PlateDepth;
			pla.Shape.Width = PlateSize;
			prims.Add("Plate" + leg.No, pla);

			double y = hideHead ? r : 0;
			Point hlp0 = normal*(Height - bodyR + y);
			Point hlp1 = up*legR;
			Point hlp2 = vector*leg.Distance;
			Point hlp = BasePoint + hlp2 - hlp1 + hlp0;
			Point bl0 = normal*PlateDepth;
			Point bl1 = up*legR;
			Point bl2 = vector*leg.Distance;
			Point bl = BasePoint + bl2 - bl1 + bl0;
			prims.Add("LegL" + leg.No, GetLine(bl, hlp));

			double x = hideHead ? r : 0;
			Point hrp0 = normal*(Height - bodyR + x);
			Point hrp1 = up*legR;
			Point hrp2 = vector*leg.Distance;
			Point hrp = BasePoint + hrp2 + hrp1 + hrp0;
			Point br0 = normal*PlateDepth;
			Point br1 = up*legR;
			Point br2 = vector*leg.Distance;
			Point br = BasePoint + br2 + br1 + br0;
			prims.Add("LegR" + leg.No, GetLine(br, hrp));

			if (!hideHead)
			{
                EllipseArc ea = new EllipseArc();
				ea.PenColor = PenColor;
				ea.PenPattern = PenPattern;
				ea.PenWidth = PenWidth;
				ea.Shape.StartAngle = 0;
				ea.Shape.SweepAngle = 180;
				ea.Shape.Normal = viewNormal;
				Point vc0 = -up;
				ea.Shape.Vector = vc0;
				Point ec0 = normal*(Height - bodyR);
				Point ec1 = vector*leg.Distance;
				Point ec = BasePoint + ec1 + ec0;
				ea.Shape.Center = ec;
				ea.Shape.XRadius = legR;
				ea.Shape.YRadius = r;
				prims.Add("LegHead" + leg.No, ea);
			}

			if (dev > 0)
			{
				// Gusset lines run from the plate's outer corner at its top up to the leg side at
				// PlateDepth + dev. Both legs of the slope are dev long, so the slope is 45
				// degrees; PlateSize 300 and LegSize 200 give dev 50.
				Point vecp0 = normal*(PlateDepth + dev);
				Point vecp1 = up*legR;
				Point vecp2 = vector*leg.Distance;
				Point ptp = BasePoint + vecp2 - vecp1 + vecp0;
				Point plvec0 = normal*PlateDepth;
				Point plvec1 = up*(PlateSize*0.5);
				Point plvec2 = vector*leg.Distance;
				Point plp = BasePoint + plvec2 - plvec1 + plvec0;
				prims.Add("LegReL" + leg.No, GetLine(plp, ptp));

				Point lptp0 = normal*(PlateDepth + dev);
				Point lptp1 = up*legR;
				Point lptp2 = vector*leg.Distance;
				Point lptp = BasePoint + lptp2 + lptp1 + lptp0;
				Point prp0 = normal*PlateDepth;
				Point prp1 = up*(PlateSize*0.5);
				Point prp2 = vector*leg.Distance;
				Point prp = BasePoint + prp2 + prp1 + prp0;
				prims.Add("LegReR" + leg.No, GetLine(prp, lptp));

               // The middle rectangle is PlateDepth wide and dev tall, and sits on the plate top
               // at the leg's center.
               Rectangle pla2 = new Rectangle();
				pla2.PenColor = PenColor;
				pla2.PenPattern = PenPattern;
				pla2.PenWidth = PenWidth;
				pla2.Shape.Normal = viewNormal;
				pla2.Shape.Vector = up;
				Point pla20 = normal*(PlateDepth + dev*0.5);
				Point pla21 = vector*leg.Distance;
				Point pla2p = BasePoint + pla21 + pla20;
				pla2.Shape.Center = pla2p;
				pla2.Shape.Height = dev;
				pla2.Shape.Width = PlateDepth;
				prims.Add("LegReM" + leg.No, pla2);
			}

			// The leg center line runs from BasePoint up to a quarter of BodySize above the body
			// axis.
			double opfs = BodySize*0.25;
			Point cybp0 = normal*(Height + opfs);
			Point cybp1 = vector*leg.Distance;
			Point cylbp = BasePoint + cybp1 + cybp0;
			Point cyvec = vector*leg.Distance;
			Point cylbp2 = BasePoint + cyvec;
			prims.Add("LegCenter" + leg.No, GetCenterLine(cylbp2, cylbp));

            // Paint outline. It starts with the two points at the top of the leg. With gussets it
            // then follows the gusseted profile down to the plate and across the plate's bottom;
            // without them it goes straight down the leg sides to floor level. IsSplines gets one
            // false per point added.
            PaintArea pa = new PaintArea();
			pa.PenColor = PenColor;
			pa.PenPattern = PenPattern;
			pa.PenWidth = PenWidth;

			double y0 = hideHead ? r : 0;
			Point pap0 = normal*(Height - bodyR + y0);
			Point pap1 = up*legR;
			Point pap2 = vector*leg.Distance;
			Point pap = BasePoint + pap2 - pap1 + pap0;
			pa.Points.Add(pap);

			double x0 = hideHead ? r : 0;
			Point pall0 = normal*(Height - bodyR + x0);
			Point pall1 = up*legR;
			Point pall2 = vector*leg.Distance;
			Point pall = BasePoint + pall2 + pall1 + pall0;
			pa.Points.Add(pall);
			pa.IsSplines.Add(false);
			pa.IsSplines.Add(false);

			if (dev > 0)
			{
				Point papp0 = normal*(PlateDepth + dev);
				Point papp1 = up*legR;
				Point papp2 = vector*leg.Distance;
				Point papp = BasePoint + papp2 + papp1 + papp0;
				pa.Points.Add(papp);

				Point papl0 = normal*PlateDepth;
				Point papl1 = up*(PlateSize*0.5);
				Point papl2 = vector*leg.Distance;
				Point papl = BasePoint + papl2 + papl1 + papl0;
				pa.Points.Add(papl);

				Point papr0 = up*(PlateSize*0.5);
				Point papr1 = vector*leg.Distance;
				Point papr = BasePoint + papr1 + papr0;
				pa.Points.Add(papr);

				Point pabr0 = up*(PlateSize*0.5);
				Point pabr1 = vector*leg.Distance;
				Point pabr = BasePoint + pabr1 - pabr0;
				pa.Points.Add(pabr);

				Point pabl0 = normal*PlateDepth;
				Point pabl1 = up*(PlateSize*0.5);
				Point pabl2 = vector*leg.Distance;
				Point pabl = BasePoint + pabl2 - pabl1 + pabl0;
				pa.Points.Add(pabl);

				Point pabp0 = normal*(PlateDepth + dev);
				Point pabp1 = up*legR;
				Point pabp2 = vector*leg.Distance;
				Point pabp = BasePoint + pabp2 - pabp1 + pabp0;
				pa.Points.Add(pabp);

				pa.IsSplines.Add(false);
				pa.IsSplines.Add(false);
				pa.IsSplines.Add(false);
				pa.IsSplines.Add(false);
				pa.IsSplines.Add(false);
				pa.IsSplines.Add(false);
			}
			else
			{
				Point pal0 = up*legR;
				Point pal1 = vector*leg.Distance;
				Point pal = BasePoint + pal1 + pal0;
				pa.Points.Add(pal);

				Point pabl0 = up*legR;
				Point pabl1 = vector*leg.Distance;
				Point pabl = BasePoint + pabl1 - pabl0;
				pa.Points.Add(pabl);
				pa.IsSplines.Add(false);
				pa.IsSplines.Add(false);
			}

			prims.Add("LegPaint" + leg.No, pa);
		}

		private void GetPrimitives2DLeg(double bodyR, Leg leg, [MarshalAs(UnmanagedType.U1)] bool hideHead, Point viewNormal, Primitives.Primitives prims)
		{
			GetPrimitives2DLeg(null, bodyR, leg, hideHead, viewNormal, prims, Part.ViewMaskFlags.None);
		}

		/// <summary>
		/// End-on view of all four tapping sides. Upper and lower point along ±sideVector, front
		/// along −vector and back along +vector. Each side is drawn against the flange radius with
		/// heads hidden. The lower side uses the keyword Bottom.
		/// </summary>
		private void GetPrimitives2DTappingsLR(IDrawingSurface drawingSurface, Primitives.Primitives prims, Part.ViewMaskFlags mask)
		{
			Point sideVector = new Point();
			Point vector = new Point();

			if(mask != Part.ViewMaskFlags.None)
			{
				Matrix m = drawingSurface.TransformReverseMatrix;
				sideVector = Point.YVector*m;
				Matrix m1 = drawingSurface.TransformReverseMatrix;
				vector = Point.XVector*m1;
			}
			else
			{
				sideVector = Normal;
				vector = YVector;
			}

			GetPrimitives2DTappingLR(TappingsUpper, sideVector, "Upper", drawingSurface, prims,mask);
			Point vector0 = -vector;
			GetPrimitives2DTappingLR(TappingsFront, vector0, "Front", drawingSurface, prims,mask);
			GetPrimitives2DTappingLR(TappingsBack, vector, "Back", drawingSurface, prims,mask);
			Point vector1 = -sideVector;
			GetPrimitives2DTappingLR(TappingsLower, vector1, "Bottom", drawingSurface, prims,mask);
		}
		private void GetPrimitives2DTappingsLR(IDrawingSurface drawingSurface, Primitives.Primitives prims)
		{
			GetPrimitives2DTappingsLR(drawingSurface, prims, Part.ViewMaskFlags.None);
		}

		/// <summary>
		/// Sides with no tappings are skipped before any matrix work. The rest are dispatched as in
		/// GetPrimitives2DTappings, but without the parallel check.
		/// </summary>
		private void GetPrimitives2DTappingLR(TappingDic tappings, Point vector, string keyword, IDrawingSurface drawingSurface, Primitives.Primitives prims, Part.ViewMaskFlags mask)
		{
			if (tappings.Count == 0)
			{
				return;
			}
			Matrix m = drawingSurface.TransformReverseMatrix;
			Point viewNormal = Point.ZVector*m;
			double r = FlangeSize*0.5;
			foreach(short n in tappings.Keys)
			{
				if(IsFlange(tappings[n]))
				{
					GetPrimitives2DTapping(tappings[n], vector, keyword, r, true, viewNormal, drawingSurface, prims,mask);
				}
				else
				{
					GetPrimitives2DFeSocket(tappings[n], vector, keyword, r, true, viewNormal, drawingSurface, prims,mask);
				}
			}
		}
		private void GetPrimitives2DTappingLR(TappingDic tappings, Point vector, string keyword, IDrawingSurface drawingSurface, Primitives.Primitives prims)
		{
			GetPrimitives2DTappingLR(tappings, vector, keyword, drawingSurface, prims,Part.ViewMaskFlags.None);
		}

		/// <summary>
		/// End-on bolt ring: BoltCount hexes on the same mid radius as the 3D bolts. They are
		/// rotated about the view normal, starting from the view's Y axis, or from YVector with no
		/// mask. Keys carry only the index because just one ring is drawn.
		/// </summary>
		private void GetPrimitives2DBoltLR(IDrawingSurface drawingSurface, Primitives.Primitives prims, Part.ViewMaskFlags mask)
		{
			Point viewVector = new Point();
			if(mask != Part.ViewMaskFlags.None)
			{
				Matrix m = drawingSurface.TransformReverseMatrix;
				viewVector = Point.YVector*m;
			}
			else
			{
				viewVector = YVector;
			}
			
			Matrix n = drawingSurface.TransformReverseMatrix;
			Point viewNormal = Point.ZVector*n;
			int boltc = BoltCount;
			double boltr = BoltInnerSize*0.5;
			double dig = 360.0/boltc;
			Point pointBP = BodyLeftPoint;
			
			if(mask == Part.ViewMaskFlags.LeftSide || mask == Part.ViewMaskFlags.RightSide)
			{
				Matrix m1 = drawingSurface.TransformReverseMatrix;
				Point p1 = Point.YVector*m1*Height;
				pointBP = BasePoint + p1;
			}

			double hh = (FlangeSize - BodySize)*0.5;
			double arert = (BodySize + hh)*0.5;
			for (int i = 0; i < boltc; i++)
			{
				Matrix mat = Matrix.RotationV(viewNormal, i*dig);
				Point vector = viewVector*mat;
				Point vec = vector*arert;
				Point pt = pointBP + vec;
				prims.Add("Bolt" + i, GetHex(pt, vector, viewNormal, boltr));
			}
		}
		private void GetPrimitives2DBoltLR(IDrawingSurface drawingSurface, Primitives.Primitives prims)
		{
			GetPrimitives2DBoltLR(drawingSurface, prims, Part.ViewMaskFlags.None);
		}

		/// <summary>
		/// Bottom view of the leg plates: a PlateSize square per leg at floor level, facing −norm.
		/// Each is filled by walking its edges from index 3 down to 0.
		/// </summary>
		private void GetPrimitives2DLegsBottom(IDrawingSurface drawingSurface, Primitives.Primitives prims, Part.ViewMaskFlags mask)
		{
			Point vector = new Point();
			Point norm = new Point();
			if(mask != Part.ViewMaskFlags.None)
			{
				Matrix m = drawingSurface.TransformReverseMatrix;
				vector = Point.XVector*m;
				Matrix m1 = drawingSurface.TransformReverseMatrix;
				norm = Point.ZVector*m1;
			}
			else
			{
				vector = DispVector;
				norm = Normal;
			}
			foreach(short n in Legs.Keys)
			{
                Rectangle pla = new Rectangle();
				pla.PenColor = PenColor;
				pla.PenPattern = PenPattern;
				pla.PenWidth = PenWidth;
				pla.Paint = PaintFlags.None;
				Point vec0 = -norm;
				pla.Shape.Normal = vec0;
				pla.Shape.Vector = vector;
				Point vecp0 = vector*Legs[n].Distance;
				Point plaP = BasePoint + vecp0;
				pla.Shape.Center = plaP;
				pla.Shape.Height = PlateSize;
				pla.Shape.Width = PlateSize;
				prims.Add("Plate" + n, pla);

                PaintArea pa = new PaintArea();
				pa.PenColor = PenColor;
				pa.PenPattern = PenPattern;
				pa.PenWidth = PenWidth;

				for (int i = 3; i >= 0; i--)
				{
					Point vv = pla.Shape.get_Edge(i);
					pa.Points.Add(vv);
				}

				pa.IsSplines.Add(false);
				pa.IsSplines.Add(false);
				pa.IsSplines.Add(false);
				pa.IsSplines.Add(false);
				prims.Add("LegPaint" + n, pa);
			}
		}
		private void GetPrimitives2DLegsBottom(IDrawingSurface drawingSurface, Primitives.Primitives prims)
		{
			GetPrimitives2DLegsBottom(drawingSurface, prims, Part.ViewMaskFlags.None);
		}

		/// <summary>
		/// Draws a flange tapping in an outline view. The part's primitives are placed as in the 3D
		/// model and added in every case. When the tapping points along the view normal, only a
		/// cross center line through the body axis follows. Otherwise it adds two side lines from
		/// the body out to where the part starts, Length minus the part length, plus a head arc, a
		/// center line and a filled quad for the visible pipe.
		/// </summary>
		private void GetPrimitives2DTapping(Tapping tapping, Point vector, string keyword, double bodyR, [MarshalAs(UnmanagedType.U1)] bool hideHead, Point viewNormal, IDrawingSurface drawingSurface, Primitives.Primitives prims, Part.ViewMaskFlags mask)
		{
			Point vecForSide = DispVector;
            Point normForSide = Normal;
			if(mask == Part.ViewMaskFlags.Front)
			{
				Matrix m = drawingSurface.TransformReverseMatrix;
				vecForSide = Point.XVector*m;
				Matrix m1 = drawingSurface.TransformReverseMatrix;
				normForSide = Point.YVector*m1;
			}
			else if(mask == Part.ViewMaskFlags.Back)
			{
				Matrix m2 = drawingSurface.TransformReverseMatrix;
				vecForSide = -Point.XVector*m2;
				Matrix m3 = drawingSurface.TransformReverseMatrix;
				normForSide = Point.YVector*m3;
			}
			else if(mask == Part.ViewMaskFlags.LeftSide)
			{
				Matrix m4 = drawingSurface.TransformReverseMatrix;
				vecForSide = -Point.ZVector*m4;
				Matrix m5 = drawingSurface.TransformReverseMatrix;
				normForSide = Point.YVector*m5;
			}
			else if(mask == Part.ViewMaskFlags.RightSide)
			{
				Matrix m6 = drawingSurface.TransformReverseMatrix;
				vecForSide = Point.ZVector*m6;
				Matrix m7 = drawingSurface.TransformReverseMatrix;
				normForSide = Point.YVector*m7;
			}
			else if(mask == Part.ViewMaskFlags.Top)
			{
				Matrix m8 = drawingSurface.TransformReverseMatrix;
				vecForSide = Point.XVector*m8;
				Matrix m9 = drawingSurface.TransformReverseMatrix;
				normForSide = Point.ZVector*m9;
			}
			else if(mask == Part.ViewMaskFlags.Bottom)
			{
				Matrix ma = drawingSurface.TransformReverseMatrix;
				vecForSide = Point.XVector*ma;
				Matrix mb = drawingSurface.TransformReverseMatrix;
				normForSide = -Point.ZVector*mb;
			}

			// ret is true when IsParallel reports the tapping axis parallel to the view normal.
			// viewRight is the tapping axis turned 90 degrees about the view normal, which gives
			// the direction of the pipe's half-width.
			bool ret = vector.IsParallel(viewNormal);
			Matrix n = Matrix.RotationV(viewNormal, 90);
			Point viewRight = vector*n;
			double length = 0;
			double mightersize = 0;
			double legr = 0;
			double mightlength = 0;
			PartsItem tapppi = GetPartsItem(tapping.PartsID);
			if (tapppi != null)
			{
				if ((tapppi.ChainedItems != null) && (tapppi.ChainedItems.Count > 1))
				{
					Point tappsp = new Point();
					Point tappep = new Point();
					tappsp = tapppi.ChainedItems[0].Point;
					tappep = tapppi.ChainedItems[1].Point;
					length = tappsp.Distance(tappep);

					PartsAlignmentInfo pai = new PartsAlignmentInfo();
					pai.Normal = vecForSide;
					pai.Vector = vector;
					if (IsFlange(tapping))
					{
						Point bp0 = vector*(tapping.Length - length);
						Point bp1 = normForSide*Height;
						Point bp2 = vecForSide*tapping.Distance;
						Point bp = BasePoint + bp2 + bp1 + bp0;
						pai.Point = bp;
					}
					else
					{
						mightersize = StringConvert.ToDouble(tapppi.GetPropertyValue("外径", "15.0"))*0.5;
						legr = BodySize*0.5;
						mightlength = 0;
						if (legr > mightersize)
						{
							mightlength = System.Math.Sqrt(legr*legr - mightersize*mightersize);
						}

						Point bp0 = vector*mightlength;
						Point bp1 = normForSide*Height;
						Point bp2 = vecForSide*tapping.Distance;
						Point bp = BasePoint + bp2 + bp1 + bp0;
						pai.Point = bp;
					}
					Primitives.Primitives tapprims = tapppi.GetPrimitives(pai, drawingSurface);
					if (tapprims != null)
					{
						foreach (string tapprimname in tapprims.Keys)
						{
							prims.Add("f" + keyword + tapping.No + tapprimname, tapprims[tapprimname]);
						}
					}
				}
			}

			Point bfl = BodyLeftPoint;
			switch(mask)
			{
				case Part.ViewMaskFlags.Front:
				case Part.ViewMaskFlags.Back:
					Matrix m4 = drawingSurface.TransformReverseMatrix;
					Point p4 = Point.YVector*m4*Height;
					bfl = BasePoint + p4;
					break;
				case Part.ViewMaskFlags.LeftSide:
				case Part.ViewMaskFlags.RightSide:
					Matrix m5 = drawingSurface.TransformReverseMatrix;
					Point p5 = Point.YVector*m5*Height;
					bfl = BasePoint + p5;
					break;
				case Part.ViewMaskFlags.Top:
				case Part.ViewMaskFlags.Bottom:
					Matrix m6 = drawingSurface.TransformReverseMatrix;
					Point p6 = Point.ZVector*m6*Height;
					bfl = BasePoint + p6;
					break;
			}
			if (!ret)
			{
				// rsize is bodyR − sqrt(bodyR² − r²). With hideHead set, the side lines start at
				// sqrt(bodyR² − r²), the point where the pipe's edge meets the body. Without it
				// they start at bodyR, and rsize becomes the depth of the head arc.
				double r = GetTappingOutsideSize(tapping)*0.5;
				double rsize = bodyR;
				if (bodyR > r)
				{
					rsize = bodyR - System.Math.Sqrt(bodyR*bodyR - r*r);
				}

				Point fantIp0 = vector*(tapping.Length - length);
				Point fantIp1 = viewRight*r;
				Point fantIp2 = vecForSide*tapping.Distance;
				Point fantIp = bfl + fantIp2 - fantIp1 + fantIp0;
				double y = hideHead ? rsize : 0;
				Point farIp0 = vector*(bodyR - y);
				Point farIp1 = viewRight*r;
				Point farIp2 = vecForSide*tapping.Distance;
				Point farIp = bfl + farIp2 - farIp1 + farIp0;

				// A side line is kept only when ComponentsOfVector of its Shape.Vector along
				// vector is positive. With bodyR 150, Length 225 and a part length of 50, the left
				// line runs from 150 out to 175 and is kept. A Length under 200 would reverse it,
				// and it would be dropped.
				Line farPlp1 = GetLine(farIp, fantIp);
					Point returnVec1 = farPlp1.Shape.Vector;
					if(returnVec1.ComponentsOfVector(vector) > 0)
					{
				prims.Add("LineL" + keyword + tapping.No, farPlp1);
					}
				Point faneP0 = vector*(tapping.Length - length);
				Point faneP1 = viewRight*r;
				Point faneP2 = vecForSide*tapping.Distance;
				Point faneP = bfl + faneP2 + faneP1 + faneP0;
				double x = hideHead ? rsize : 0;
				Point fareP0 = vector*(bodyR - x);
				Point fareP1 = viewRight*r;
				Point fareP2 = vecForSide*tapping.Distance;
				Point fareP = bfl + fareP2 + fareP1 + fareP0;
				Line farPlp2 = GetLine(fareP, faneP);
					Point returnVec2 = farPlp2.Shape.Vector;
					if(returnVec2.ComponentsOfVector(vector) > 0)
					{
				prims.Add("LineR" + keyword + tapping.No, farPlp2);
					}

				if (IsFlange(tapping))
				{
					if (!hideHead)
					{
                        EllipseArc ea1 = new EllipseArc();
						ea1.PenColor = PenColor;
						ea1.PenPattern = PenPattern;
						ea1.PenWidth = PenWidth;
						ea1.Shape.StartAngle = 0;
						ea1.Shape.SweepAngle = 180;
						ea1.Shape.Normal = viewNormal;
						ea1.Shape.Vector = viewRight;
						// The head arc is centered on the body surface, BodySize/2 out along the
						// tapping axis, with half-width r and depth rsize.
						Point ec0 = vector*BodySize*0.5;
						Point ec1 = normForSide*Height;
						Point ec2 = vecForSide*tapping.Distance;
						Point ec = BasePoint + ec2 + ec1 + ec0;
						ea1.Shape.Center = ec;
						ea1.Shape.XRadius = r;
						ea1.Shape.YRadius = rsize;
						prims.Add("TapHead" + keyword + tapping.No, ea1);
					}

					// Flange center lines run from a quarter of BodySize behind the axis out to
					// the full Length.
					double opfs = BodySize*0.25;
					Point tap0p0 = vector*tapping.Length;
					Point tap0p2 = vecForSide*tapping.Distance;
					Point tap0p = bfl + tap0p2 + tap0p0;
					Point tap1p0 = vector*opfs;
					Point tap1p2 = vecForSide*tapping.Distance;
					Point tap1p = bfl + tap1p2 - tap1p0;
					prims.Add("TapCenter" + keyword + tapping.No, GetCenterLine(tap1p, tap0p));

                    // The filled quad covers the visible pipe. It runs from where the part starts
                    // back to the body edge, or back to the intersection point when hideHead is
                    // set.
                    PaintArea paia = new PaintArea();
					paia.PenColor = PenColor;
					paia.PenPattern = PenPattern;
					paia.PenWidth = PenWidth;
					Point papp0 = vector*(tapping.Length - length);
					Point papp1 = viewRight*r;
					Point papp2 = vecForSide*tapping.Distance;
					Point papp = bfl + papp2 - papp1 + papp0;
					paia.Points.Add(papp);
					Point papa0 = vector*(tapping.Length - length);
					Point papa1 = viewRight*r;
					Point papa2 = vecForSide*tapping.Distance;
					Point papa = bfl + papa2 + papa1 + papa0;
					paia.Points.Add(papa);
					double y0 = hideHead ? rsize : 0;
					Point papl0 = vector*(bodyR - y0);
					Point papl1 = viewRight*r;
					Point papl2 = vecForSide*tapping.Distance;
					Point papl = bfl + papl2 + papl1 + papl0;
					paia.Points.Add(papl);
					double x0 = hideHead ? rsize : 0;
					Point papr0 = vector*(bodyR - x0);
					Point papr1 = viewRight*r;
					Point papr2 = vecForSide*tapping.Distance;
					Point papr = bfl + papr2 - papr1 + papr0;
					paia.Points.Add(papr);
					paia.IsSplines.Add(false);
					paia.IsSplines.Add(false);
					paia.IsSplines.Add(false);
					paia.IsSplines.Add(false);
					prims.Add("TapPaint" + keyword + tapping.No, paia);
				}
				else
				{
					double opfs = BodySize*0.25;
					Point tap0p0 = vector*(mightlength + length);
					Point tap0p2 = vecForSide*tapping.Distance;
					Point tap0p = bfl + tap0p2 + tap0p0;
					Point tap1p0 = vector*opfs;
					Point tap1p2 = vecForSide*tapping.Distance;
					Point tap1p = bfl + tap1p2 - tap1p0;
					prims.Add("TapCenter" + keyword + tapping.No, GetCenterLine(tap1p, tap0p));
				}
			}
			else
			{
				// End-on tapping: a short center line across the body axis, BodySize/4 each way
				// along the view's Y axis.
				Matrix m7 = drawingSurface.TransformReverseMatrix;
				Point viewVector0 = Point.YVector*m7;
				double opfs = BodySize*0.25;
				Point tap0p0 = viewVector0*opfs;
				Point tap0p1 = vecForSide*tapping.Distance;
				Point tap0p = bfl + tap0p1 - tap0p0;
				Point tap1p0 = viewVector0*opfs;
				Point tap1p1 = vecForSide*tapping.Distance;
				Point tap1p = bfl + tap1p1 + tap1p0;
				prims.Add("TapCenterY" + keyword + tapping.No, GetCenterLine(tap1p, tap0p));
			}
		}
		private void GetPrimitives2DTapping(Tapping tapping, Point vector, string keyword, double bodyR, [MarshalAs(UnmanagedType.U1)] bool hideHead, Point viewNormal, IDrawingSurface drawingSurface, Primitives.Primitives prims)
		{
			GetPrimitives2DTapping(tapping, vector, keyword, bodyR, hideHead, viewNormal, drawingSurface, prims,Part.ViewMaskFlags.None);
		}

		/// <summary>
		/// Non-flange counterpart of GetPrimitives2DTapping. The part's own primitives are drawn
		/// only when the tapping points along the view normal. Otherwise the socket is outlined as
		/// a band as wide as the part's 外径, reaching from the body out to rt, with side lines, a
		/// top line, a head arc, a center line and a fill. When the part or its chained items are
		/// missing, mightersize, mightlength and length all stay 0.
		/// </summary>
		private void GetPrimitives2DFeSocket(Tapping tapping, Point vector, string keyword, double bodyR, [MarshalAs(UnmanagedType.U1)] bool hideHead, Point viewNormal, IDrawingSurface drawingSurface, Primitives.Primitives prims, Part.ViewMaskFlags mask)
		{
			Point vecForSide = DispVector;
            Point normForSide = Normal;
			if(mask == Part.ViewMaskFlags.Front)
			{
				Matrix m = drawingSurface.TransformReverseMatrix;
				vecForSide = Point.XVector*m;
				Matrix m1 = drawingSurface.TransformReverseMatrix;
				normForSide = Point.YVector*m1;
			}
			else if(mask == Part.ViewMaskFlags.Back)
			{
				Matrix m2 = drawingSurface.TransformReverseMatrix;
				vecForSide = -Point.XVector*m2;
				Matrix m3 = drawingSurface.TransformReverseMatrix;
				normForSide = Point.YVector*m3;
			}
			else if(mask == Part.ViewMaskFlags.LeftSide)
			{
				Matrix m4 = drawingSurface.TransformReverseMatrix;
				vecForSide = Point.ZVector*m4;
				Matrix m5 = drawingSurface.TransformReverseMatrix;
				normForSide = Point.YVector*m5;
			}
			else if(mask == Part.ViewMaskFlags.RightSide)
			{
				Matrix m6 = drawingSurface.TransformReverseMatrix;
				vecForSide = Point.ZVector*m6;
				Matrix m7 = drawingSurface.TransformReverseMatrix;
				normForSide = Point.YVector*m7;
			}
			else if(mask == Part.ViewMaskFlags.Top)
			{
				Matrix m8 = drawingSurface.TransformReverseMatrix;
				vecForSide = Point.XVector*m8;
				Matrix m9 = drawingSurface.TransformReverseMatrix;
				normForSide = Point.ZVector*m9;
			}
			else if(mask == Part.ViewMaskFlags.Bottom)
			{
				Matrix ma = drawingSurface.TransformReverseMatrix;
				vecForSide = Point.XVector*ma;
				Matrix mb = drawingSurface.TransformReverseMatrix;
				normForSide = -Point.ZVector*mb;
			}

			bool ret = vector.IsParallel(viewNormal);
			Matrix n = Matrix.RotationV(viewNormal, 90);
			Point viewRight = vector*n;
			double length = 0;
			double mightersize = 0, rsize;
			double legr = 0;
			double mightlength = 0;
			PartsItem tapppi = GetPartsItem(tapping.PartsID);
			if (tapppi != null)
			{
				if ((tapppi.ChainedItems != null) && (tapppi.ChainedItems.Count > 1))
				{
					Point tappsp = new Point();
					Point tappep = new Point();
					tappsp = tapppi.ChainedItems[0].Point;
					tappep = tapppi.ChainedItems[1].Point;
					length = tappsp.Distance(tappep);

					PartsAlignmentInfo pai = new PartsAlignmentInfo();
					pai.Normal = vecForSide;
					pai.Vector = vector;
					mightersize = StringConvert.ToDouble(tapppi.GetPropertyValue("外径", "15.0"))*0.5;
					legr = BodySize*0.5;
					mightlength = 0;
					if (legr > mightersize)
					{
						mightlength = System.Math.Sqrt(legr*legr - mightersize*mightersize);
					}

					Point bp0 = vector*mightlength;
					Point bp1 = normForSide*Height;
					Point bp2 = vecForSide*tapping.Distance;
					Point bp = BasePoint + bp2 + bp1 + bp0;
					pai.Point = bp;
					if (ret)
					{
						Primitives.Primitives tapprims = tapppi.GetPrimitives(pai, drawingSurface);
						if (tapprims != null)
						{
							foreach (string tapprimname in tapprims.Keys)
							{
								prims.Add("f" + keyword + tapping.No + tapprimname, tapprims[tapprimname]);
							}
						}
					}
				}
			}

			// rsize is worked out as in GetPrimitives2DTapping, but with the part radius. rt is
			// how far the socket's outer end sits from the body axis. With BodySize 300, 外径 15 and
			// a part length of 40, rt ≈ 149.81 + 40 = 189.81.
			if (!ret)
			{
				rsize = bodyR;
				if (bodyR > mightersize)
				{
					rsize = bodyR - System.Math.Sqrt(bodyR*bodyR - mightersize*mightersize);
				}

				bool leftAdded = false;
				double rt = mightlength + length;

				Point otIp0 = viewRight*mightersize;
				Point otIp1 = vector*rt;
				Point otIp2 = normForSide*Height;
				Point otIp3 = vecForSide*tapping.Distance;
				Point otIp = BasePoint + otIp3 - otIp0 + otIp2 + otIp1;
				Point obIp0 = viewRight*mightersize;
				double y = hideHead ? rsize : 0;
				Point obIp1 = vector*(bodyR - y);
				Point obIp2 = normForSide*Height;
				Point obIp3 = vecForSide*tapping.Distance;
				Point obIp = BasePoint + obIp3 - obIp0 + obIp2 + obIp1;
				Line obPlp1 = GetLine(obIp, otIp);
                Point returnVec = obPlp1.Shape.Vector;
				if(returnVec.ComponentsOfVector(vector) > 0)
				{
					prims.Add("LineL" + keyword + tapping.No, obPlp1);
					leftAdded = true;
				}

				Point oteIp0 = viewRight*mightersize;
				Point oteIp1 = vector*rt;
				Point oteIp2 = normForSide*Height;
				Point oteIp3 = vecForSide*tapping.Distance;
				Point oteIp = BasePoint + oteIp3 + oteIp0 + oteIp2 + oteIp1;
				Point obeIp0 = viewRight*mightersize;
				double obeIp11 = hideHead ? rsize : 0;
				Point obeIp1 = vector*(bodyR - obeIp11);
				Point obeIp2 = normForSide*Height;
				Point obeIp3 = vecForSide*tapping.Distance;
				Point obeIp = BasePoint + obeIp3 + obeIp0 + obeIp2 + obeIp1;
				Line obePlp2 = GetLine(obeIp, oteIp);
				Point returnVec1 = obePlp2.Shape.Vector;
				if(returnVec1.ComponentsOfVector(vector) > 0)
				{
					prims.Add("LineR" + keyword + tapping.No, obePlp2);
				}

				Point oprp0 = viewRight*mightersize;
				Point oprp1 = vector*rt;
				Point oprp2 = normForSide*Height;
				Point oprp3 = vecForSide*tapping.Distance;
				Point oprp = BasePoint + oprp3 + oprp0 + oprp2 + oprp1;
				Point odrp0 = viewRight*mightersize;
				Point odrp1 = vector*rt;
				Point odrp2 = normForSide*Height;
				Point odrp3 = vecForSide*tapping.Distance;
				Point odrp = BasePoint + odrp3 - odrp0 + odrp2 + odrp1;
				Line odrpLine = GetLine(odrp, oprp);
				// The top line is added only when the left side line was kept, so a socket whose
				// left line was dropped gets no cap.
				if(leftAdded)
				{
					prims.Add("LineT" + keyword + tapping.No, odrpLine);
				}
				if (!hideHead)
				{
                    EllipseArc iep = new EllipseArc();
					iep.PenColor = PenColor;
					iep.PenPattern = PenPattern;
					iep.PenWidth = PenWidth;
					iep.Shape.StartAngle = 0;
					iep.Shape.SweepAngle = 180;
					iep.Shape.Normal = viewNormal;
					iep.Shape.Vector = viewRight;
					Point iepP0 = vector*BodySize*0.5;
					Point iepP1 = normForSide*Height;
					Point iepP2 = vecForSide*tapping.Distance;
					Point iepP = BasePoint + iepP2 + iepP1 + iepP0;
					iep.Shape.Center = iepP;
					iep.Shape.XRadius = mightersize;
					iep.Shape.YRadius = rsize;
					prims.Add("TapHead" + keyword + tapping.No, iep);
				}

				double opfs = BodySize*0.25;
				Point pcf1 = vector*rt;
				Point pcf11 = normForSide*Height;
				Point pcf12 = vecForSide*tapping.Distance;
				Point pcf13 = BasePoint + pcf12 + pcf11 + pcf1;
				Point pcf2 = vector*opfs;
				Point pcf20 = normForSide*Height;
				Point pcf21 = vecForSide*tapping.Distance;
				Point pcf22 = BasePoint + pcf21 + pcf20 - pcf2;
				prims.Add("TapCenter" + keyword + tapping.No, GetCenterLine(pcf22, pcf13));

                PaintArea paia = new PaintArea();
				paia.PenColor = PenColor;
				paia.PenPattern = PenPattern;
				paia.PenWidth = PenWidth;

				Point pbp0 = vector*rt;
				Point pbp1 = normForSide*Height;
				Point pbp2 = viewRight*mightersize;
				Point pbp3 = vecForSide*tapping.Distance;
				Point pbp = BasePoint + pbp3 - pbp2 + pbp1 + pbp0;
				paia.Points.Add(pbp);

				Point pap0 = vector*rt;
				Point pap1 = normForSide*Height;
				Point pap2 = viewRight*mightersize;
				Point pap3 = vecForSide*tapping.Distance;
				Point pap = BasePoint + pap3 + pap2 + pap1 + pap0;
				paia.Points.Add(pap);

				double pvec01 = hideHead ? rsize : 0;
				Point pec1 = vector*(bodyR - pvec01);
				Point pec11 = normForSide*Height;
				Point pec12 = viewRight*mightersize;
				Point pec13 = vecForSide*tapping.Distance;
				Point pec = BasePoint + pec13 + pec12 + pec11 + pec1;
				paia.Points.Add(pec);
				double pg0 = hideHead ? rsize : 0;
				Point pg10 = vector*(bodyR - pg0);
				Point pg1 = normForSide*Height;
				Point pg2 = viewRight*mightersize;
				Point pg3 = vecForSide*tapping.Distance;
				Point pg = BasePoint + pg3 - pg2 + pg1 + pg10;
				paia.Points.Add(pg);
				paia.IsSplines.Add(false);
				paia.IsSplines.Add(false);
				paia.IsSplines.Add(false);
				paia.IsSplines.Add(false);
				prims.Add("TapPaint" + keyword + tapping.No, paia);
			}
			else
			{
				// End-on socket: the same cross center line as an end-on flange tapping, centered
				// on the tapping's point on the body axis.
				Matrix s = drawingSurface.TransformReverseMatrix;
				Point x = Point.YVector*s;
                double opp = BodySize*0.25;
				Point p0 = x*opp;
				Point p1 = vecForSide*tapping.Distance;
				Point p2 = normForSide*Height;
                Point tep = BasePoint + p1 + p2 - p0;
                Point t0 = x*opp;
				Point t1 = vecForSide*tapping.Distance;
				Point t2 = normForSide*Height;
                Point tbp = BasePoint + t1 + t2 + t0;
                prims.Add("TapCenterY" + keyword + tapping.No, GetCenterLine(tbp, tep));
			}
		}
		private void GetPrimitives2DFeSocket(Tapping tapping, Point vector, string keyword, double bodyR, [MarshalAs(UnmanagedType.U1)] bool hideHead, Point viewNormal, IDrawingSurface drawingSurface, Primitives.Primitives prims)
		{
			GetPrimitives2DFeSocket(tapping, vector, keyword, bodyR, hideHead, viewNormal, drawingSurface, prims, Part.ViewMaskFlags.None);
		}

		/// <summary>
		/// Single-line symbol drawing. With a symbol part, the part draws itself using the
		/// alignment info, rescaled for the viewport's single scale and, in paper mode, by the
		/// view-scale ratio. That ratio is either one uniform value or a value per axis, in which
		/// case the chip scale is reset to 1. Without a symbol part, the body, tappings and legs
		/// are drawn as lines and circles.
		/// </summary>
		private Primitives.Primitives GetPrimitivesSingle(IDrawingSurface drawingSurface)
		{
			Primitives.Primitives prims = new Primitives.Primitives();

			PartsItem pi = GetSymbolPartsItem();
			if (pi != null)
			{
				// scale combines the viewport's single scale with the entity's own SingleScale.
				double scale = get_SingleScale(drawingSurface.ViewportID)*SingleScale;
				PartsAlignmentInfo pai = PartsAlignmentInfo;
				double baseChipScale = pai.Scale;
				double baseScaleRatioX = 1.0;
				double baseScaleRatioY = 1.0;
				double baseScaleRatioZ = 1.0;
				if (SinglePaperMode)
				{
					double viewScale = 1/drawingSurface.TransformScale;
					if (EnablePropertySingleSizeAxis)
					{
						baseScaleRatioX = GetSymbolRatioByViewScaleX(viewScale);
						baseScaleRatioY = GetSymbolRatioByViewScaleY(viewScale);
						baseScaleRatioZ = GetSymbolRatioByViewScaleZ(viewScale);
						baseChipScale = 1;
					}
					else
					{
						baseChipScale = GetSymbolRatioByViewScale(viewScale);
					}
				}
				pai.Scale = baseChipScale*scale;
				pai.ScaleX = SingleScaleX*baseScaleRatioX;
				pai.ScaleY = SingleScaleY*baseScaleRatioY;
				pai.ScaleZ = SingleScaleZ*baseScaleRatioZ;
				// In paper mode the scale is also multiplied by SingleBaseScale / TransformScale.
				// For example, SingleBaseScale 1 and TransformScale 0.01 multiply it by 100.
				if (SinglePaperMode)
				{
					pai.Scale = SingleBaseScale/drawingSurface.TransformScale*pai.Scale;
				}
				prims = pi.GetPrimitives(pai, ValueParameter, drawingSurface);
			}
			else
			{
				GetPrimitivesSingleBody(drawingSurface, prims);
				GetPrimitivesSingleTapping(drawingSurface, prims);
				GetPrimitivesSingleLeg(drawingSurface, prims);
			}
			return prims;
		}

		/// <summary>
		/// Three cases, depending on how the body axis meets the view direction. End-on gives one
		/// flange circle at the left end. Perpendicular gives two flange lines across the ends and
		/// a body rectangle. Any other angle gives flange circles at both ends and a body cylinder.
		/// </summary>
		private void GetPrimitivesSingleBody(IDrawingSurface drawingSurface, Primitives.Primitives prims)
		{
			Matrix m = drawingSurface.TransformReverseMatrix;
            Point viewVector = Point.ZVector * m;
            if (DispVector.IsParallel(viewVector))
			{
				prims.Add("Flange", GetSingleCircle(BodyLeftPoint, DispVector, FlangeSize*0.5));
			}
			else
			{
				if (DispVector.IsVertical(viewVector))
				{
					Matrix dvec = Matrix.RotationV(viewVector, 90);
					Point vec = DispVector*dvec;
					Point fl10 = vec*FlangeSize*0.5;
					Point hl0 = BodyLeftPoint - fl10;
					Point fl0 = vec*FlangeSize*0.5;
					Point hl1 = BodyLeftPoint + fl0;
					prims.Add("FlangeL", GetSingleLine(hl1, hl0));

					Point fl01 = vec*FlangeSize*0.5;
					Point fl00 = DispVector*BodyLength;
					Point hl00 = BodyLeftPoint + fl00 - fl01;
					Point fl11 = vec*FlangeSize*0.5;
					Point fl1 = DispVector*BodyLength;
					Point hr1 = BodyLeftPoint + fl1 + fl11;
					prims.Add("FlangeR", GetSingleLine(hr1, hl00));

					Rectangle body = new Rectangle();
					body.PenColor = PenColor;
					body.PenPattern = SinglePenPattern;
					body.PenWidth = SinglePenWidth;
					body.Shape.Normal = viewVector;
					Point bvec = DispVector;
					body.Shape.Vector = bvec;
					Point bp1 = Normal*Height;
					Point bp0 = DispVector*BodyLength*0.5;
					Point bbp = BasePoint + bp0 + bp1;
					body.Shape.Center = bbp;
					body.Shape.Height = BodySize;
					body.Shape.Width = BodyLength;
					prims.Add("Body", body);
				}
				else
				{
					Point bvec = DispVector;
					Point bp = BodyLeftPoint;
					prims.Add("FlangeL", GetSingleCircle(bp, bvec, FlangeSize*0.5));
					Point bvec0 = DispVector;
					Point bbp = BodyRightPoint;
					prims.Add("FlangeR", GetSingleCircle(bbp, bvec0, FlangeSize*0.5));
                    Cylinder bodyC = new Cylinder();
					bodyC.PenColor = PenColor;
					bodyC.PenPattern = SinglePenPattern;
					bodyC.PenWidth = SinglePenWidth;
					Point bvec1 = DispVector;
					bodyC.ShapeOfLower.Normal = bvec1;
					Point bv = Normal;
					bodyC.ShapeOfLower.Vector = bv;
					Point bcp = BodyLeftPoint;
					bodyC.ShapeOfLower.Center = bcp;
					bodyC.ShapeOfLower.Radius = BodySize*0.5;
					bodyC.Depth = BodyLength;
					prims.Add("Body", bodyC);
				}
			}
		}

		/// <summary>
		/// Single-line tappings. The side normals match the 3D model: upper +Normal, lower −Normal,
		/// front −YVector, back +YVector. tpScale is 1/TransformScale, so marks scale inversely
		/// with the view; TransformScale 0.01 gives 100.
		/// </summary>
		private void GetPrimitivesSingleTapping(IDrawingSurface drawingSurface, Primitives.Primitives prims)
		{
			Matrix vm = drawingSurface.TransformReverseMatrix;
            Point viewVector = Point.ZVector * vm;
            TappingDic[] dict = new TappingDic[4];
			dict[0] = TappingsUpper;
			dict[1] = TappingsLower;
			dict[2] = TappingsFront;
			dict[3] = TappingsBack;
			Point[] norms = new Point[4];
            Point tvec = Normal;
            norms[0] = tvec;
			Point vec1 = -Normal;
			norms[1] = vec1;
			Point vec2 = -YVector;
			norms[2] = vec2;
			Point vec3 = YVector;
			norms[3] = vec3;
			double tpScale = 1/drawingSurface.TransformScale;

			double outdiseSize = 0;
			double partsLength = 0;
			bool ret = false;
			// End-on: each non-empty side shows just one tapping, the nearest by Distance when the
			// parallel flag is true and the farthest otherwise. It is drawn as a line from the
			// flange radius out to its length. Flanges also get a crossing tick 2×tpScale long.
			if (DispVector.IsParallel(viewVector, ref ret))
			{
				double r = FlangeSize*0.5;
				for (int i = 0; i < 4; i++)
				{
					if (dict[i].Count == 0)
					{
						continue;
					}
					Matrix mat = Matrix.RotationV(viewVector, 90);
					Point vec = norms[i]*mat*tpScale;
					Tapping tfs;
                    if (ret)
                    {
                        tfs = dict[i].GetNearSide();
                    }
                    else
                    {
                        tfs = dict[i].GetFarSide();
                    }
                    double length = tfs.Length;
					// Non-flange length is the socket's offset from the axis plus the part length,
					// sqrt(R² − r²) + partsLength. When the part is at least as wide as the body
					// it is partsLength alone.
					if (!IsFlange(tfs))
					{
                        GetTappingFeSocketData(tfs, ref outdiseSize, ref partsLength);
                        double r2 = BodySize*0.5;
						double tr = outdiseSize*0.5;
						length = partsLength;
						if (r2 > tr)
						{
							length = (System.Math.Sqrt(r2*r2 - tr*tr) + partsLength);
						}
					}
					Point st0 = norms[i]*length;
					Point st = BodyLeftPoint + st0;
					Point et0 = norms[i]*r;
					Point et = BodyLeftPoint + et0;
					prims.Add("Tap" + i + "." + tfs.No, GetSingleLine(et, st));
					if (IsFlange(tfs))
					{
						Point pb0 = norms[i]*length;
						Point pb = BodyLeftPoint + pb0 - vec;
						Point pe0 = norms[i]*length;
						Point pe = BodyLeftPoint + pe0 + vec;
						prims.Add("TapF" + i + "." + tfs.No, GetSingleLine(pe, pb));
					}
				}
			}
			else
			{
				// At other angles, sides pointing along the view with the flag true are skipped.
				// Flanges always get a tpScale circle at the tip. A line from the body surface out
				// to the tip is then added when the side isn't parallel to the view. When the side
				// is parallel, non-flange tappings get a circle of 0.8/TransformScale at the tip
				// instead.
				double r = BodySize*0.5;
				for (int k = 0; k < 4; k++)
				{
					if (dict[k].Count == 0)
					{
						continue;
					}
                    if (norms[k].IsParallel(viewVector, ref ret) && ret)
                    {
                        continue;
                    }
					foreach (Tapping tfs in dict[k].Values)
					{
						double length = tfs.Length;
						if (!IsFlange(tfs))
						{
                            GetTappingFeSocketData(tfs, ref outdiseSize, ref partsLength);
                            double r2 = BodySize*0.5;
							double tr = outdiseSize*0.5;
							length = partsLength;
							if (r2 > tr)
							{
								length = (System.Math.Sqrt(r2*r2 - tr*tr) + partsLength);
							}
						}
						if (IsFlange(tfs))
						{
							Point pbc0 = norms[k]*length;
							Point pbv1 = DispVector*tfs.Distance;
							Point pbc = BodyLeftPoint + pbv1 + pbc0;
							prims.Add("TapF" + k + "." + tfs.No, GetSingleCircle(pbc, norms[k], tpScale));
						}
						if (!norms[k].IsParallel(viewVector))
						{
							Point pev0 = norms[k]*length;
							Point pev1 = DispVector*tfs.Distance;
							Point pe = BodyLeftPoint + pev1 + pev0;
							Point sv0 = norms[k]*r;
							Point sv1 = DispVector*tfs.Distance;
							Point s = BodyLeftPoint + sv1 + sv0;
							prims.Add("Tap" + k + "." + tfs.No, GetSingleLine(s, pe));
						}
						else if (!IsFlange(tfs))
						{
							Point ft0 = norms[k]*length;
							Point ft1 = DispVector*tfs.Distance;
							Point ft = BodyLeftPoint + ft1 + ft0;
							double feFanije = 0.8 / drawingSurface.TransformScale;
							prims.Add("TapF" + k + "." + tfs.No, GetSingleCircle(ft, norms[k],feFanije));
						}
					}
				}
			}
		}

		/// <summary>
		/// Single-line legs. End-on, one line from the flange's lower rim down to BasePoint stands
		/// for all the legs. Looking along Normal, nothing is drawn. Otherwise each leg is a line
		/// from the body's lower surface down to its floor point.
		/// </summary>
		private void GetPrimitivesSingleLeg(IDrawingSurface drawingSurface, Primitives.Primitives prims)
		{
			Matrix m = drawingSurface.TransformReverseMatrix;
            Point viewVector = Point.ZVector * m;
            if (DispVector.IsParallel(viewVector))
			{
				double singlex = FlangeSize*0.5;
				Point vec = Normal*Height;
				Point vtp = BodyLeftPoint - vec;
				Point vec3 = Normal*singlex;
				Point vbp = BodyLeftPoint - vec3;
				prims.Add("Leg", GetSingleLine(vbp, vtp));
				return;
			}
			Point svec = Normal;
			if (viewVector.IsParallel(svec))
			{
				return;
			}
			foreach (Leg leg in Legs.Values)
			{
				double r = BodySize*0.5;
				Point legp0 = Normal*Height;
				Point legp1 = DispVector*leg.Distance;
				Point legp = BodyLeftPoint + legp1 - legp0;
				Point svec2 = Normal*r;
				Point svec3 = DispVector*leg.Distance;
				Point svec4 = BodyLeftPoint + svec3 - svec2;
				prims.Add("Leg" + leg.No, GetSingleLine(svec4, legp));
			}
		}

		private Line GetLine(Point s, Point e)
		{
			Line line = new Line();
			line.PenColor = PenColor;
			line.PenPattern = PenPattern;
			line.PenWidth = PenWidth;
			line.Shape.S = s;
			line.Shape.E = e;
			return line;
		}

		/// <summary>
		/// Center lines take their pen width, pattern and color from the database's PipeCenterLine
		/// settings rather than from the entity's pen, and they set HL_NoneHiddenLine.
		/// </summary>
		private Line GetCenterLine(Point s, Point e)
		{
			Line line;
			short factor = Database.PipeCenterLine.PenWidth;
			short gap = Database.PipeCenterLine.PenPattern;
			short color = Database.PipeCenterLine.PenColor;
			line = new Line();
			line.PenColor = color;
			line.PenPattern = gap;
			line.PenWidth = factor;
			line.Shape.S = s;
			line.Shape.E = e;
			line.HL_NoneHiddenLine = true;
			return line;
		}

		private Line GetSingleLine(Point s, Point e)
		{
			Line line = new Line();
			line.PenColor = PenColor;
			line.PenPattern = SinglePenPattern;
			line.PenWidth = SinglePenWidth;
			line.Shape.S = s;
			line.Shape.E = e;
			return line;
		}

		/// <summary>
		/// The circle's reference Vector comes from normal.Vertical(), so callers only supply a
		/// center, a normal and a radius.
		/// </summary>
		private Primitive GetCircle(Point center, Point normal, double radius)
		{
			Circle circle = new Circle();
			circle.PenColor = PenColor;
			circle.PenPattern = PenPattern;
			circle.PenWidth = PenWidth;
			circle.Shape.Center = center;
			circle.Shape.Normal = normal;
            Point v = normal.Vertical();
            circle.Shape.Vector = v;
			circle.Shape.Radius = radius;
			return circle;
		}

		/// <summary>
		/// Hexagon whose incircle diameter is twice innerRadius. The bolt callers pass half of
		/// BoltInnerSize, so the incircle equals BoltInnerSize.
		/// </summary>
		private Primitive GetHex(Point center, Point vector, Point normal, double innerRadius)
		{
			RegularPolygon ret = new RegularPolygon();
			ret.PenColor = PenColor;
			ret.PenPattern = PenPattern;
			ret.PenWidth = PenWidth;
			ret.Shape.Center = center;
			ret.Shape.Corners = 6;
			ret.Shape.Normal = normal;
			ret.Shape.Vector = vector;
			ret.Shape.IncircleDiameter = innerRadius*2;
			return ret;
		}

		private Primitive GetSingleCircle(Point center, Point normal, double radius)
		{
			Circle circle = new Circle();
			circle.PenColor = PenColor;
			circle.PenPattern = SinglePenPattern;
			circle.PenWidth = SinglePenWidth;
			circle.Shape.Center = center;
			circle.Shape.Normal = normal;
            Point v = normal.Vertical();
            circle.Shape.Vector = v;
			circle.Shape.Radius = radius;
			return circle;
		}

		/// <summary>
		/// Sets outdiseSize to the part's 外径 (fallback "15.0") and partsLength to the distance
		/// between its first two chained-item points. Returns false and leaves both untouched when
		/// the part or those points are missing.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool GetTappingFeSocketData(Tapping tapping, ref double outdiseSize, ref double partsLength)
		{
			PartsItem tapppi = GetPartsItem(tapping.PartsID);
			if (tapppi != null)
			{
				if ((tapppi.ChainedItems != null) && (tapppi.ChainedItems.Count > 1))
				{
					Point tappsp = new Point();
					tappsp = tapppi.ChainedItems[0].Point;
					Point tappep = new Point();
					tappep = tapppi.ChainedItems[1].Point;
					partsLength = tappsp.Distance(tappep);
					outdiseSize = StringConvert.ToDouble(tapppi.GetPropertyValue("外径", "15.0"));
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Builds the trim tracker for a flange tapping. Its info string carries the layout,
		/// viewport, chained item number, display point, vector and base point, separated by |, and
		/// it is created with the TrimTapping command. Returns null when the base tracker can't be
		/// created.
		/// </summary>
		private Tracker CreateTappingTrimTracker(IDrawingSurface drawingSurface, short chaindItemNo, Point disppoint, Point vector, Point basePoint)
		{
			String trackerinfoString = String.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}|{5}",
				drawingSurface.LayoutID,
				drawingSurface.ViewportID,
				chaindItemNo,
				disppoint,
				vector,
				basePoint);
			Tracker tracker = CreateBasicTracker(drawingSurface, disppoint, "Cmd.Facility.TrimTapping", trackerinfoString);
            if (tracker == null)
            {
                return null;
            }
            tracker.ClientColorNo = SystemColorNo.Tracker;
            tracker.Type = TrackerType.Translate;
            tracker.CursorName = "Move";
			tracker.Mode = TrackerMode.Disp;
			return tracker;
		}

		/// <summary>
		/// Turns a side's tappings into gaps for the body outline, each centered on its Distance.
		/// Flanges use their outside size and other tappings use the part's full 外径. A non-flange
		/// tapping whose part isn't found adds no gap.
		/// </summary>
		private AttachAreaList GetAttachAreaList(TappingDic tappings)
		{
            AttachAreaList returnList = new AttachAreaList();
			foreach (short key in tappings.Keys)
			{
				if (IsFlange(tappings[key]))
				{
					double dist = tappings[key].Distance;
					returnList.Add(new AttachArea(dist, GetTappingOutsideSize(tappings[key])));
					continue;
				}
				else
				{
					PartsItem tapppi = GetPartsItem(tappings[key].PartsID);
					if (tapppi != null)
					{
						double mightersize = StringConvert.ToDouble(tapppi.GetPropertyValue("外径", "15.0"));
						returnList.Add(new AttachArea(tappings[key].Distance, mightersize));
					}
				}
			}
			return returnList;
		}

		/// <summary>
		/// A tapping is a flange when its part's 分岐タイプ property equals "F". A missing part counts
		/// as not a flange, which sends its drawing to the socket code.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool IsFlange(Tapping tapping)
		{
			PartsItem tapppi = GetPartsItem(tapping.PartsID);
			if (tapppi == null)
			{
				return false;
			}
			String flangeString = "F";
			return (tapppi.GetPropertyValue("分岐タイプ") == flangeString);
		}
		#endregion

		#region オーバーライド インスタンスメソッド

		public override bool EnablePropertyPurpose
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return false; }
		}

		public override bool EnablePropertyPartsSubSet
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return false; }
		}

		/// <summary>
		/// Single chained-item points are allowed only when a symbol part path is set.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool CanSingleChainedItemPoint()
		{
			bool ret = !string.IsNullOrEmpty(GetSymbolPartsPath());
			return ret;
		}

		public override short FindAndCreateChainedItem(Point point, Point vector)
		{
			return UpdateExtendChainedItem(point, vector);
		}

		/// <summary>
		/// Same scale calculation as GetPrimitivesSingle, but the result is returned instead of
		/// drawn. On plotters and printers, a dispScale other than −1 replaces the view scale with
		/// 1/dispScale: 50 gives 0.02, so the paper-mode ratios are looked up at 50. The final
		/// paper-mode factor still divides by the surface's TransformScale.
		/// </summary>
		public override PartsAlignmentInfo GetSinglePartsAlignmentInfo(IDrawingSurface drawingSurface, double dispScale)
		{
			double viewScale = drawingSurface.TransformScale;
			if ((drawingSurface.Type == DrawingSurfaceType.Plotter) ||
				(drawingSurface.Type == DrawingSurfaceType.Printer))
			{
				if (dispScale != -1)
				{
					viewScale = 1/dispScale;
				}
			}
			double scale = get_SingleScale(drawingSurface.ViewportID)*SingleScale;
			PartsAlignmentInfo pai = PartsAlignmentInfo;
			double baseChipScale = pai.Scale;
			double scaleRatioZ = 1.0;
			double scaleRatioY = 1.0;
			double scaleRatioX = 1.0;
			if (SinglePaperMode)
			{
				double baseScale = 1/viewScale;
				double s = baseScale;
				if (EnablePropertySingleSizeAxis)
				{
					scaleRatioX = GetSymbolRatioByViewScaleX(s);
					scaleRatioY = GetSymbolRatioByViewScaleY(s);
					scaleRatioZ = GetSymbolRatioByViewScaleZ(s);
					baseChipScale = 1;
				}
				else
				{
					baseChipScale = GetSymbolRatioByViewScale(baseScale);
				}
			}
			pai.Scale = baseChipScale*scale;
			pai.ScaleX = SingleScaleX*scaleRatioX;
			pai.ScaleY = SingleScaleY*scaleRatioY;
			pai.ScaleZ = SingleScaleZ*scaleRatioZ;
			if (SinglePaperMode)
			{
				pai.Scale = SingleBaseScale/drawingSurface.TransformScale*pai.Scale;
			}
			return pai;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool CanExtendChainedItem()
		{
			return true;
		}

		/// <summary>
		/// With no surface, extension is allowed. Otherwise it is allowed only in viewports drawn
		/// in single mode.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool CanExtendChainedItem(IDrawingSurface drawingSurface)
		{
			if (drawingSurface == null)
			{
				return true;
			}
			return IsSingle(drawingSurface.ViewportID);
		}

		/// <summary>
		/// The base symbol size on every axis comes from the symbol parts item.
		/// </summary>
		public override double GetSymbolBaseSize()
		{
			return GetSymbolSizeBaseBySymbolPartsItem();
		}

		public override double GetSymbolBaseSizeX()
		{
			return GetSymbolSizeBaseBySymbolPartsItemX();
		}

		public override double GetSymbolBaseSizeY()
		{
			return GetSymbolSizeBaseBySymbolPartsItemY();
		}

		public override double GetSymbolBaseSizeZ()
		{
			return GetSymbolSizeBaseBySymbolPartsItemZ();
		}

		/// <summary>
		/// The main ratio is looked up in the stored instance, and W reuses it.
		/// </summary>
		public override double GetSymbolRatioByViewScale(double viewScale)
		{
            double ret = symbolRatioByViewScale.GetSymbolRatio(viewScale);
            return ret;
        }

		public override double GetSymbolRatioByViewScaleW(double viewScale)
		{
			return GetSymbolRatioByViewScale(viewScale);
		}

		/// <summary>
		/// Falls back to the static default ratio when no separate H ratio has been set or read.
		/// </summary>
		public override double GetSymbolRatioByViewScaleH(double viewScale)
		{
			double ret;
			SymbolRatioByViewScale s = symbolRatioByViewScaleH;
			if (s != null)
			{
				ret = s.GetSymbolRatio(viewScale);
			}
			else
			{
				ret = SymbolRatioByViewScale.GetDefaultSymbolRatio(viewScale);
			}
			return ret;
		}

		public override string GetSymbolScaleKey()
		{
			return "機器";
		}

		public override string EntityType
		{
		    get { return "Facility.Header"; }
		}

		public override bool EnableAggregate
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return true; }
		}

		public override string AggregateBunruiKey
		{
			get { return "Machine"; }
		}

		/// <summary>
		/// Produces one counting record per header, with Value 1, in the Header group. Returns null
		/// when an aggregate file is given that has no Header group. Placeholder text for a missing
		/// parts code, circuit number or blink partition is filled in only when an aggregate file
		/// is given.
		/// </summary>
		public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
        {
			if ((aggregateFile != null) && (!aggregateFile.ContainsGroupKey("Header")))
			{
			    return null;
			}

			AggregateData[] dataAry = new AggregateData[1];

			var data = new AggregateDataMachine();
			dataAry[0] = data;

			data.GroupKey = "Header";
			data.AssortGroup = GetAggregateGroupName(AggregateBunruiKey, AggregateGroupKey);

			Layer layer = FindLayer(LayerID);
            String l1 = "";
			if (layer != null)
			{
				l1 = layer.Name;
			}
            data.Layer = l1;

            data.Floor = BaseFloorAggregate;

			if (GetPartsItem() != null)
			{
				data.Group1 = AggregateGroup1;
				data.Group2 = AggregateGroup2;
				data.Group3 = AggregateGroup3;
			}

			// Design symbols report their symbol name and an empty model number. Other headers use
			// the 名称 property and Name.
			if (!IsDesignSymbol())
			{
				data.MachineName = GetPropertyValue("名称");
				data.ModelNumber = Name;
			}
			else
			{
				data.MachineName = DesignSymbolName;
				data.ModelNumber = "";
			}
			data.PartsCode = PartsCode;

			if ((aggregateFile != null) && (string.IsNullOrWhiteSpace(PartsCode)))
			{
				data.PartsCode = "[機器番号未設定]";
			}

			data.CircuitNumber = ElCircuitNumberName;

			if ((aggregateFile != null) && (string.IsNullOrWhiteSpace(ElCircuitNumberName)))
			{
				data.CircuitNumber = "[回路番号未設定]";
			}

            String l = "";
			if (IsBlinkPartitionEntity())
			{
				l = GetPropertyValue("ElAppliances.BlinkPartition", "");
			}

			if (aggregateFile != null)
			{
				if (!string.IsNullOrWhiteSpace(l))
				{
					data.BlinkPartition = l;
				}
				else
				{
					data.BlinkPartition = "[点滅区分未設定]";
				}
			}

			SetAggregateCustomPropertyZoneData(arg, data);

			if (IsMachineAggregate())
            {
                SetAggregatePartsInformationData(arg, data);
            }

			data.Value = 1;

			return dataAry;
		}

		/// <summary>
		/// Chooses the drawing. Non-screen surfaces and screens that create hidden entities get the
		/// 3D model. Screens with single depiction get the single symbol. Otherwise the first local
		/// axis found parallel to the view picks an outline: YVector gives front or back by the
		/// flag, Normal gives flat (flag false) or bottom, and DispVector gives the end view. Any
		/// oblique view falls back to 3D.
		/// </summary>
		public override Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
		{
			Primitives.Primitives prims;
            Matrix m = drawingSurface.TransformReverseMatrix;
            Point viewVector = Point.ZVector * m;
            if (drawingSurface.Type == DrawingSurfaceType.Screen)
			{
				if (!canSingleDepiction(drawingSurface))
				{
					if (drawingSurface.IsCreateHiddenEntity)
					{
						prims = GetPrimitives3D(drawingSurface);
					}
					else
					{
						Point yv = YVector;
                        bool ret = false;
                        if (yv.IsParallel(viewVector, ref ret))
						{
							if (ret)
							{
								prims = GetPrimitivesFront(drawingSurface);
							}
							else
							{
								prims = GetPrimitivesBack(drawingSurface);
							}
						}
						else
						{
							Point vector = Normal;
							if (vector.IsParallel(viewVector, ref ret))
							{
								if (!ret)
								{
									prims = GetPrimitivesFlat(drawingSurface);
								}
								else
								{
									prims = GetPrimitivesBottom(drawingSurface);
								}
							}
							else
							{
								Point p2 = DispVector;
                                if (p2.IsParallel(viewVector, ref ret))
								{
									prims = GetPrimitivesLR(drawingSurface);
								}
								else
								{
									prims = GetPrimitives3D(drawingSurface);
								}
							}
						}
					}
				}
				else
				{
					prims = GetPrimitivesSingle(drawingSurface);
				}
			}
			else
			{
				prims = GetPrimitives3D(drawingSurface);
			}

			//電線引出エリアの設定
			if (IsElectricWireHideArea(drawingSurface))
			{
				// Hide-area mode is applied to whichever primitives were built, whenever
				// IsElectricWireHideArea reports true.
				SetHideAreaMode(prims);
			}

			return prims;
		}

		/// <summary>
		/// Variant driven by the view mask. Each named mask calls its view builder with that mask,
		/// so directions come from the view transform. None or any other mask gives the 3D model,
		/// and single depiction still takes priority over the mask.
		/// </summary>
		public Primitives.Primitives GetPrimitivesCEQ(IDrawingSurface drawingSurface, Part.ViewMaskFlags mask)
		{
			Primitives.Primitives prims;
			if (!canSingleDepiction(drawingSurface))
			{
				if (mask == Part.ViewMaskFlags.Top)
				{
					prims = GetPrimitivesFlat(drawingSurface, Part.ViewMaskFlags.Top);
				}
				else
				{
					if (mask == Part.ViewMaskFlags.Front)
					{
						prims = GetPrimitivesFront(drawingSurface, Part.ViewMaskFlags.Front);
					}
					else
					{
						if (mask == Part.ViewMaskFlags.LeftSide)
						{
							prims = GetPrimitivesLR(drawingSurface, Part.ViewMaskFlags.LeftSide);
						}
						else
						{
							if (mask == Part.ViewMaskFlags.RightSide)
							{
								prims = GetPrimitivesLR(drawingSurface, Part.ViewMaskFlags.RightSide);
							}
							else
							{
								if (mask == Part.ViewMaskFlags.Back)
								{
									prims = GetPrimitivesBack(drawingSurface, Part.ViewMaskFlags.Back);
								}
								else
								{
									if (mask == Part.ViewMaskFlags.Bottom)
									{
										prims = GetPrimitivesBottom(drawingSurface, Part.ViewMaskFlags.Bottom);
									}
									else
									{
										prims = GetPrimitives3D(drawingSurface);
									}
								}
							}
						}
					}
				}
			}
			else
			{
				prims = GetPrimitivesSingle(drawingSurface);
			}

			//電線引出エリアの設定
			if (IsElectricWireHideArea(drawingSurface))
			{
				SetHideAreaMode(prims);
			}

			return prims;
		}

		/// <summary>
		/// A new Header filled through Copy, so Clone and Copy stay consistent with each other.
		/// </summary>
		public override DbEntity Clone()
		{
            Header f = new Header();
			f.Copy(this);
			return f;
		}

		/// <summary>
		/// Deep copy. Legs and all four tapping sides are rebuilt and filled through their Copy
		/// methods, which clone each entry, so the two headers share no leg or tapping objects. The
		/// main ratio is copied into this header's own instance, and H is cloned or cleared.
		/// </summary>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
            Header f = sourceEntity as Header;
			if (f != null)
			{
				name = f.name;
				bodyLength = f.bodyLength;
				bodySize = f.bodySize;
				height = f.height;
				flangeSize = f.flangeSize;
				flangeDepth = f.flangeDepth;
				legs = new LegDic();
				legs.Copy(f.legs);
				tappingsUpper = new TappingDic();
				tappingsLower = new TappingDic();
				tappingsFront = new TappingDic();
				tappingsBack = new TappingDic();
				tappingsUpper.Copy(f.tappingsUpper);
				tappingsLower.Copy(f.tappingsLower);
				tappingsFront.Copy(f.tappingsFront);
				tappingsBack.Copy(f.tappingsBack);
				symbolRatioByViewScale.Copy(f.symbolRatioByViewScale);
				SymbolRatioByViewScale s = f.symbolRatioByViewScaleH;
				if (s != null)
				{
					symbolRatioByViewScaleH = s.Clone();
				}
				else
				{
					symbolRatioByViewScaleH = null;
				}
			}
		}

		/// <summary>
		/// Read replaces the legs and all four tapping sides. The prefixes tapU., tapD., tapF. and
		/// tapB. must match Write. H is read into a scratch instance and adopted only when its Read
		/// reports success; otherwise the field keeps whatever it already held.
		/// </summary>
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);
			reader.ReadString("Name", ref name);
			reader.ReadDouble("BodyLength", ref bodyLength);
			reader.ReadDouble("BodySize", ref bodySize);
			reader.ReadDouble("Height", ref height);
			reader.ReadDouble("FlangeSize", ref flangeSize);
			reader.ReadDouble("FlangeDepth", ref flangeDepth);
			legs = new LegDic();
			legs.Read(reader);
			tappingsUpper = new TappingDic();
			tappingsLower = new TappingDic();
			tappingsFront = new TappingDic();
			tappingsBack = new TappingDic();
			tappingsUpper.Read(reader, "tapU.");
			tappingsLower.Read(reader, "tapD.");
			tappingsFront.Read(reader, "tapF.");
			tappingsBack.Read(reader, "tapB.");
			symbolRatioByViewScale.Read(reader, "SymbolRatioByViewScale.");
            SymbolRatioByViewScale symbolRatioByViewScaleH2 =
			    new SymbolRatioByViewScale();
			if (symbolRatioByViewScaleH2.Read(reader, "SymbolRatioByViewScaleH."))
			{
				symbolRatioByViewScaleH = symbolRatioByViewScaleH2;
			}
		}

		/// <summary>
		/// Leg sizes and leg entries are written with unprefixed keys by LegDic.Write. The H ratio
		/// is saved only when per-axis single sizing is enabled and H exists.
		/// </summary>
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);
			writer.WriteString("Name", name);
			writer.WriteDouble("BodyLength", bodyLength);
			writer.WriteDouble("BodySize", bodySize);
			writer.WriteDouble("Height", height);
			writer.WriteDouble("FlangeSize", flangeSize);
			writer.WriteDouble("FlangeDepth", flangeDepth);
			legs.Write(writer);
			tappingsUpper.Write(writer, "tapU.");
			tappingsLower.Write(writer, "tapD.");
			tappingsFront.Write(writer, "tapF.");
			tappingsBack.Write(writer, "tapB.");
			symbolRatioByViewScale.Write(writer, "SymbolRatioByViewScale.");
			if (EnablePropertySingleSizeAxis)
			{
				SymbolRatioByViewScale s = symbolRatioByViewScaleH;
				if (s != null)
				{
					s.Write(writer, "SymbolRatioByViewScaleH.");
				}
			}
		}

		/// <summary>
		/// 名称 is answered before the base class, and every other name is tried only after it, so
		/// base parameters take priority. LegPoint(n) parses n from inside the parentheses, and an
		/// unknown leg yields the text of Point.Empty.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
        public override bool GetParameter(string name, ref string value)
		{
			if (name == "名称")
			{
				value = Name;
				return true;
			}
			if (base.GetParameter(name, ref value))
			{
				return true;
			}
			bool ret = false;
			String keyword = StringConvert.GetParameterName(name);
            if (name == "BodyLeftPoint")
			{
				ret = true;
				Point v = BodyLeftPoint;
				value = v.ToString();
			}
			else if (name == "BodyRightPoint")
			{
				ret = true;
				Point v = BodyRightPoint;
				value = v.ToString();
			}
            else if (name == "HeaderLength")
			{
                ret = true;
				double v = BodyLength;
				value = v.ToString();
			}
            else if (name == "HeaderHeight")
			{
				ret = true;
				double v = Height;
				value = v.ToString();
			}
			else if (name == "HeaderSize")
			{
                ret = true;
				double v = BodySize;
				value = v.ToString();
			}
			else if (name == "LegSize")
			{
                ret = true;
				double v = LegSize;
				value = v.ToString();
			}
			else if (name == "PlateSize")
			{
                ret = true;
				double v = PlateSize;
				value = v.ToString();
			}
			else if (name == "PlateDepth")
			{
                ret = true;
				double v = PlateDepth;
				value = v.ToString();
			}
			else if (name == "FlangeSize")
			{
                ret = true;
				double v = FlangeSize;
				value = v.ToString();
			}
			else if (name == "FlangeDepth")
			{
                ret = true;
				double v = FlangeDepth;
				value = v.ToString();
			}
			else if (name == "PartsReverse")
			{
				PartsAlignmentInfo pai = PartsAlignmentInfo;
                bool v = pai.ReverseX;
				value = v.ToString();
				ret = true;
			}
            else if (name == "BasePoint")
			{
				Point v = BasePoint;
				value = v.ToString();
				ret = true;
			}
			else if (keyword == "LegPoint")
			{
				ret = true;
				short no = StringConvert.ToInt16(StringConvert.GetParameterParenthesis(name, 0));
                Point v = get_LegPoint(no);
				value = v.ToString();
			}
			return ret;
		}

		/// <summary>
		/// Values go through the properties, so each real change triggers Backup. PartsReverse
		/// reads the alignment info, sets ReverseX and assigns the info back, which flips
		/// DispVector.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
        public override bool SetParameter(string name, string value)
		{
			if (name == "名称")
			{
				Name = value;
				return true;
			}
			if (base.SetParameter(name, value))
			{
				return true;
			}
			bool ret = false;
			if (name == "Name")
			{
				ret = true;
				Name = value;
			}
			else if (name == "HeaderLength")
			{
				ret = true;
				BodyLength = StringConvert.ToDouble(value);
			}
			else if (name == "HeaderHeight")
			{
				ret = true;
				Height = StringConvert.ToDouble(value);
			}
			else if (name == "HeaderSize")
			{
				ret = true;
				BodySize = StringConvert.ToDouble(value);
			}
			else if (name == "LegSize")
			{
				ret = true;
				LegSize = StringConvert.ToDouble(value);
			}
			else if (name == "PlateSize")
			{
				ret = true;
				PlateSize = StringConvert.ToDouble(value);
			}
			else if (name == "PlateDepth")
			{
				ret = true;
				PlateDepth = StringConvert.ToDouble(value);
			}
			else if (name == "FlangeSize")
			{
				ret = true;
				FlangeSize = StringConvert.ToDouble(value);
			}
			else if (name == "FlangeDepth")
			{
				ret = true;
				FlangeDepth = StringConvert.ToDouble(value);
			}
			else if (name == "PartsReverse")
			{
				PartsAlignmentInfo pai = PartsAlignmentInfo;
				pai.ReverseX = StringConvert.ToBoolean(value);
				PartsAlignmentInfo = pai;
				ret = true;
			}
			else
			{
				Point pt;
				if (name == "BasePoint")
				{
					pt = Point.Parse(value);
					BasePoint = pt;
					ret = true;
				}
			}
			return ret;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool CheckParameters(StringCollection errs)
		{
			return base.CheckParameters(errs);
		}

		/// <summary>
		/// Adds the header's size properties under Route. It removes the purpose mark and single
		/// scale entries and adds PartsReverse and the symbol ratio entries: W and H when per-axis
		/// sizing is on, one ratio otherwise. Finally it merges in the external parts properties.
		/// </summary>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			StringCollection ret = base.GetPropertyIDs(arg);
			ret.Add("Route.HeaderLength");
			ret.Add("Route.HeaderHeight");
			ret.Add("Route.HeaderSize");
			ret.Add("Route.LegSize");
			ret.Add("Route.PlateSize");
			ret.Add("Route.PlateDepth");
			ret.Add("Route.FlangeSize");
			ret.Add("Route.FlangeDepth");
			ret.Remove("Purpose.PurposeMark");
			ret.Add("Geometry.PartsReverse");
			ret.Remove("SingleMark.SingleScale");
			if (EnablePropertySingleScale)
			{
				if (EnablePropertySingleSizeAxis)
				{
					ret.Add("SingleMark.SymbolRatioW");
					ret.Add("SingleMark.SymbolRatioH");
				}
				else
				{
					ret.Add("SingleMark.SymbolRatio");
				}
			}
			return UnionExternalPartsPropertyIDs(ret);
		}

		/// <summary>
		/// Adds BasePoint, transformed and scaled into display space, to the search range, so the
		/// range covers the floor-level base point as well as the drawn shape.
		/// </summary>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
            DrawEntity de = base.CreateDrawEntity(drawingSurface);
            if (de == null)
            {
                return null;
            }
            Point point = BasePoint;
            if (drawingSurface != null)
            {
                Matrix m = drawingSurface.TransformMatrix;
                point *= m;
                point *= drawingSurface.TransformScale;
            }
            System.Drawing.PointF pointF = (System.Drawing.PointF)point;
			de.AddSearchRange(pointF);
			return de;
		}

		/// <summary>
		/// Returns null when CheckParameters fails. Body ends and leg floor points become named
		/// snap points unless the header is drawn as a shown single mark.
		/// </summary>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
            var check = CheckParameters(null);
			if (!check)
			{
				return null;
			}
			var ret = base.CreateSearchPoints(drawingSurface);
			if (!canSingleDepiction(drawingSurface) || !IsShowSingleMark())
			{
				Point p1 = BodyLeftPoint;
				ret.AddPoint("BodyLeftPoint", p1, drawingSurface);
				Point p2 = BodyRightPoint;
                ret.AddPoint("BodyRightPoint", p2, drawingSurface);
				foreach (Leg leg in Legs.Values)
				{
                    Point plp = get_LegPoint(leg.No);
					ret.AddPoint("LegPoint(" + leg.No + ")", plp, drawingSurface);
				}
			}
			return ret;
		}

		/// <summary>
		/// Base trackers whose command starts with Cmd.Facility.PipingCreate switch to object snap.
		/// Each flange tapping whose chained item isn't parallel to the view gets a trim tracker.
		/// Its base is the item's point moved back Length along the item's vector, which for a
		/// point set by the TappingLength setter is the tapping's spot on the body axis. The
		/// tracker's mode is None unless the item's ConnectEnd is set.
		/// </summary>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
            var check = CheckParameters(null);
			if (!check)
			{
				return null;
			}
			Trackers trackers = base.CreateTrackers(drawingSurface);
			if (trackers != null)
			{
				foreach (Tracker chipTracker in trackers.List)
				{
					if (chipTracker.Command.StartsWith("Cmd.Facility.PipingCreate"))
					{
						chipTracker.Mode = TrackerMode.ObjSnap;
					}
				}
				Matrix m = drawingSurface.TransformReverseMatrix;
				Point viewVector = Point.ZVector*m;
				if ((ChainedItems != null) && (ChainedItems.Dictionary != null))
				{
					foreach (short chainItemNo in ChainedItems.Dictionary.Keys)
					{
						if (!ChainedItems[chainItemNo].Vector.IsParallel(viewVector))
						{
							Tapping t = GetTapping(chainItemNo);
							if ((t != null) && IsFlange(t))
							{
								Point tvec1 = ChainedItems[chainItemNo].Vector*this[chainItemNo];
								Point tp = ChainedItems[chainItemNo].Point - tvec1;
								Point chipVector = ChainedItems[chainItemNo].Vector;
								Point tbp = ChainedItems[chainItemNo].Point;
								Tracker tiptracker = CreateTappingTrimTracker(drawingSurface, chainItemNo, tbp, chipVector, tp);
								if (!ChainedItems[chainItemNo].ConnectEnd)
								{
									tiptracker.Mode = TrackerMode.None;
								}
								trackers.Add(tiptracker);
							}
						}
					}
				}
			}
			return trackers;
		}

		/// <summary>
		/// Rebuilds the header from parameter defaults. Sizes come first, then legs, then tappings,
		/// since leg and tapping positions are computed from BodyLength and BodySize. Legs and each
		/// tapping side are cleared before refilling, and items is cleared before any tapping is
		/// added.
		/// </summary>
		public override void SetSpotPartsParameters(SettingsProvider @params, [MarshalAs(UnmanagedType.U1)] bool isSetSize)
		{
			//デフォルト値をパラメータで取得。
			Name = @params.GetString("名称", "ヘッダ");
			BodyLength = @params.GetDouble("ヘッダの幅", 2000);
			BodySize = @params.GetDouble("ヘッダのサイズ", 300);
			Height = @params.GetDouble("ヘッダの高さ", 800);
			FlangeSize = @params.GetDouble("ヘッダのフランジサイズ", 400);
			FlangeDepth = @params.GetDouble("ヘッダのフランジ厚", 20);
			LegSize = @params.GetDouble("脚のサイズ", 200);
			PlateSize = @params.GetDouble("ベースプレートのサイズ", 300);
			PlateDepth = @params.GetDouble("ベースプレートの厚み", 20);

			Legs.Clear();
			short legN = @params.GetInt16("脚の数", 2);
			short legi = 0;
			if (legi < legN)
			{
				do
				{
					double ld;
					if (legN == 1)
					{
						ld = BodyLength*0.5;
						ld = @params.GetDouble("脚の位置" + legi, ld);
					}
					else
					{
						// Default leg positions spread over the middle 70% of the body: 0.15·L +
						// 0.7·L/(n − 1)·i. With BodyLength 2000 and 3 legs this gives 300, 1000
						// and 1700. A single leg defaults to the middle, at 1000. Each default can
						// be overridden per index.
						ld = BodyLength*0.7/(legN - 1)*legi;
						ld = BodyLength*0.15 + ld;
						ld = @params.GetDouble("脚の位置" + legi, ld);
					}
					AddLeg(ld);
					legi++;
				} while (legi < legN);
			}

			string[] locateS = new string[4];
			locateS[0] = "(上)";
			locateS[1] = "(下)";
			locateS[2] = "(前)";
			locateS[3] = "(後)";
			TappingDic[] dict = new TappingDic[4];
			dict[0] = TappingsUpper;
			dict[1] = TappingsLower;
			dict[2] = TappingsFront;
			dict[3] = TappingsBack;
			Point[] normals = new Point[4];
            Point tvec = Normal;
            normals[0] = tvec;
            Point vec1 = -Normal;
			normals[1] = vec1;
            Point vec2 = -YVector;
			normals[2] = vec2;
            Point vec3 = YVector;
			normals[3] = vec3;
			items.Clear();
			String s = @params.GetString("用途", "未設定の配管");
			for (int i = 0; i < 4; i++)
			{
				dict[i].Clear();
				short tapN = @params.GetInt16("タッピングの数" + locateS[i], 0);
				short tapi = 0;
				if (tapi < tapN)
				{
					double td;
					do
					{
						td = BodyLength*0.5;
						td = @params.GetDouble("タッピングの位置" + locateS[i] + tapi, td);
						String tpn = "";
						tpn = @params.GetString("タッピングの種類" + locateS[i] + tapi, tpn);
						// An empty type falls back to the GetWeldF10KFolderPartsID folder ID, so
						// tpn is never empty when its last character is read. The part ID is then
						// built from the folder, a trailing backslash if one is missing, and
						// size×size: size 100 gives folder\100×100.
						if (string.IsNullOrEmpty(tpn))
						{
							tpn = PartsID.GetWeldF10KFolderPartsID().FolderFullID;
						}
						double twf;
                        twf = @params.GetDouble("タッピングのサイズ" + locateS[i] + tapi, 100);
						if (tpn[tpn.Length - 1] != '\\')
						{
							tpn = tpn + "\\";
						}
                        double tpn2 = twf;
                        double tpn1 = twf;
                        String s5 = "×";
                        tpn = tpn + tpn1.ToString() + s5 + tpn2.ToString();
						double tl;
                        // Default tapping length is 0.75 × BodySize, which is 1.5 body radii: 225
                        // for BodySize 300.
                        tl = BodySize*0.5*1.5;
						tl = @params.GetDouble("タッピングの長さ" + locateS[i] + tapi, tl);
						TappingDic dic = dict[i];
						AddTapping(dic, td, tl, twf, s, new PartsID(tpn), normals[i]);
						tapi++;
					} while (tapi < tapN);
				}
			}
			// The purpose given to every tapping is also stored as the system-only PurposeType
			// property.
			SetPropertyValue("PurposeType", s, "", PartsDataTypes.SystemOnly);
		}

		/// <summary>
		/// Adds each tapping part's FullID to partsNames once, skipping tappings without a part ID.
		/// </summary>
		public override void UseParts(StringCollection partsNames)
		{
			base.UseParts(partsNames);
			TappingDic top = tappingsUpper;
			if (top != null)
			{
				if (top.Count > 0)
				{
					foreach (Tapping tap in tappingsUpper.Values)
					{
						if (tap.PartsID != null)
						{
							if (!partsNames.Contains(tap.PartsID.FullID))
							{
								partsNames.Add(tap.PartsID.FullID);
							}
						}
					}
				}
			}
			TappingDic ttl = tappingsLower;
			if (ttl != null)
			{
				if (ttl.Count > 0)
				{
					foreach (Tapping tat in tappingsLower.Values)
					{
						if (tat.PartsID != null)
						{
							if (!partsNames.Contains(tat.PartsID.FullID))
							{
								partsNames.Add(tat.PartsID.FullID);
							}
						}
					}
				}
			}
			TappingDic tp = tappingsFront;
			if (tp != null)
			{
				if (tp.Count > 0)
				{
					foreach (Tapping tpf in tappingsFront.Values)
					{
						if (tpf.PartsID != null)
						{
							if (!partsNames.Contains(tpf.PartsID.FullID))
							{
								partsNames.Add(tpf.PartsID.FullID);
							}
						}
					}
				}
			}
			TappingDic td = tappingsBack;
			if (td != null)
			{
				if (td.Count > 0)
				{
					foreach (Tapping tdpf in tappingsBack.Values)
					{
						if (tdpf.PartsID != null)
						{
							if (!partsNames.Contains(tdpf.PartsID.FullID))
							{
								partsNames.Add(tdpf.PartsID.FullID);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// For every tapping that still carries a PartsPath, converts it to the language's folder
		/// ID, stores that as PartsID and clears PartsPath. A tapping that has been converted is
		/// therefore not converted again.
		/// </summary>
		public override void ConvertParts(SpotPartsTreeLanguage language)
		{
			base.ConvertParts(language);
			TappingDic top = tappingsUpper;
			if (top != null)
			{
				if (top.Count > 0)
				{
					foreach (Tapping tap in tappingsUpper.Values)
					{
						if (!string.IsNullOrEmpty(tap.PartsPath))
						{
                            String s1 = new PartsID(tap.PartsPath).GetPartsIDByLanguage(language).FolderFullID;
							tap.PartsPath = s1;
							tap.PartsID = new PartsID(s1);
							tap.PartsPath = "";
						}
					}
				}
			}

			TappingDic ttl = tappingsLower;
			if (ttl != null)
			{
				if (ttl.Count > 0)
				{
					foreach (Tapping tat in tappingsLower.Values)
					{
						if (!string.IsNullOrEmpty(tat.PartsPath))
						{
                            String s1 = new PartsID(tat.PartsPath).GetPartsIDByLanguage(language).FolderFullID;
							tat.PartsPath = s1;
							tat.PartsID = new PartsID(s1);
							tat.PartsPath = "";
						}
					}
				}
			}

			TappingDic tp = tappingsFront;
			if (tp != null)
			{
				if (tp.Count > 0)
				{
					foreach (Tapping tpf in tappingsFront.Values)
					{
						if (!string.IsNullOrEmpty(tpf.PartsPath))
						{
							String s1 = new PartsID(tpf.PartsPath).GetPartsIDByLanguage(language).FolderFullID;
							tpf.PartsPath = s1;
							tpf.PartsID = new PartsID(s1);
							tpf.PartsPath = "";
						}
					}
				}
			}

			TappingDic td = tappingsBack;
			if (td != null)
			{
				if (td.Count <= 0)
				{
					return;
				}
				foreach (Tapping tdpf in tappingsBack.Values)
				{
					if (!string.IsNullOrEmpty(tdpf.PartsPath))
					{
                        String s1 = new PartsID(tdpf.PartsPath).GetPartsIDByLanguage(language).FolderFullID;
						tdpf.PartsPath = s1;
						tdpf.PartsID = new PartsID(s1);
						tdpf.PartsPath = "";
					}
				}
			}
		}

		/// <summary>
		/// Same migration as the language overload, except that the path is mapped through
		/// infos.Convert.
		/// </summary>
		public override void ConvertParts(PathConvertInfos infos)
		{
			base.ConvertParts(infos);
			TappingDic top = tappingsUpper;
			if (top != null)
			{
				if (top.Count > 0)
				{
					foreach (Tapping tap in tappingsUpper.Values)
					{
						if (!string.IsNullOrEmpty(tap.PartsPath))
						{
                            String s1 = infos.Convert(tap.PartsPath);
							tap.PartsPath = s1;
							tap.PartsID = new PartsID(s1);
							tap.PartsPath = "";
						}
					}
				}
			}
			TappingDic ttl = tappingsLower;
			if (ttl != null)
			{
				if (ttl.Count > 0)
				{
					foreach (Tapping tat in tappingsLower.Values)
					{
						if (!string.IsNullOrEmpty(tat.PartsPath))
						{
                            String s1 = infos.Convert(tat.PartsPath);
							tat.PartsPath = s1;
							tat.PartsID = new PartsID(s1);
							tat.PartsPath = "";
						}
					}
				}
			}
			TappingDic tp = tappingsFront;
			if (tp != null)
			{
				if (tp.Count > 0)
				{
					foreach (Tapping tpf in tappingsFront.Values)
					{
						if (!string.IsNullOrEmpty(tpf.PartsPath))
						{
                            String s1 = infos.Convert(tpf.PartsPath);
							tpf.PartsPath = s1;
							tpf.PartsID = new PartsID(s1);
							tpf.PartsPath = "";
						}
					}
				}
			}
			TappingDic td = tappingsBack;
			if (td != null)
			{
				if (td.Count <= 0)
				{
					return;
				}
				foreach (Tapping tdpf in tappingsBack.Values)
				{
					if (!string.IsNullOrEmpty(tdpf.PartsPath))
					{
                        String s1 = infos.Convert(tdpf.PartsPath);
						tdpf.PartsPath = s1;
						tdpf.PartsID = new PartsID(s1);
						tdpf.PartsPath = "";
					}
				}
			}
		}

		/// <summary>
		/// BasePoint is added to the base box, so the floor point under the body is always inside
		/// it.
		/// </summary>
		public override Box GetBoundingBox(IDrawingSurface drawingSurface)
		{
			Box ret = base.GetBoundingBox(drawingSurface);
			Point p = BasePoint;
			ret.ExpandArea(p);
			return ret;
		}

		public override String[] GetCEQFormat(CEQExportFile ceqFile)
		{
			return GetCEQFormatMachine(ceqFile);
		}

		/// <summary>
		/// Two headers count as near in shape only if several checks pass. The base check must
		/// pass, and every size must match within Calc.IsNearValue. Legs must match in count and in
		/// Distance, compared pairwise for keys 1 to Count. Each side must have the same tapping
		/// numbers, with matching Distance, part FullID, Size and Length.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNearShape(Entity entity)
		{
			Header h = entity as Header;
			if (h == null)
			{
				return false;
			}
			if (!base.IsNearShape(entity))
			{
				return false;
			}
			if (!Calc.IsNearValue(BodyLength, h.BodyLength))
			{
				return false;
			}
			if (!Calc.IsNearValue(Height, h.Height))
			{
				return false;
			}
			if (!Calc.IsNearValue(BodySize, h.BodySize))
			{
				return false;
			}
			if (!Calc.IsNearValue(FlangeSize, h.FlangeSize))
			{
				return false;
			}
			if (!Calc.IsNearValue(FlangeDepth, h.FlangeDepth))
			{
				return false;
			}
			if (!Calc.IsNearValue(LegSize, h.LegSize))
			{
				return false;
			}
			if (!Calc.IsNearValue(PlateSize, h.PlateSize))
			{
				return false;
			}
			if (!Calc.IsNearValue(PlateDepth, h.PlateDepth))
			{
				return false;
			}
			if (Legs.Count != h.Legs.Count)
			{
				return false;
			}
			if (0 < Legs.Count)
			{
				for (short i = 1; i <= Legs.Count; i++)
				{
					double s = h.Legs[i].Distance;
					if (!Calc.IsNearValue(Legs[i].Distance, s))
					{
						return false;
					}
				}
			}
            TappingDic[] m1 = new TappingDic[4];
			m1[0] = TappingsUpper;
			m1[1] = TappingsLower;
			m1[2] = TappingsFront;
			m1[3] = TappingsBack;
            TappingDic[] d = new TappingDic[4];
			d[0] = h.TappingsUpper;
			d[1] = h.TappingsLower;
			d[2] = h.TappingsFront;
			d[3] = h.TappingsBack;
            for (int t = 0; t < 4; t++)
            {
                int count = d[t].Count;
                if (m1[t].Count != count)
                {
                    return false;
                }
                TappingDic td0 = m1[t];
                TappingDic td1 = d[t];
                foreach (short key in td0.Keys)
                {
                    if (!td1.ContainsKey(key))
                    {
                        return false;
                    }
                    double v = td1[key].Distance;
                    if (!Calc.IsNearValue(td0[key].Distance, v))
                    {
                        return false;
                    }
                    if (td0[key].PartsID.FullID != td1[key].PartsID.FullID)
                    {
                        return false;
                    }
                    v = td1[key].Size;
                    if (!Calc.IsNearValue(td0[key].Size, v))
                    {
                        return false;
                    }
                    v = td1[key].Length;
                    if (!Calc.IsNearValue(td0[key].Length, v))
                    {
                        return false;
                    }
                }
            }
			return true;
		}

		/// <summary>
		/// Subtracts arg.BasePoint from BasePoint, mirrors the alignment info's Point on the chosen
		/// axes and stores the info back, then adds arg.BasePoint to BasePoint again. With
		/// PartsReverse, each mirrored axis toggles ReverseX once, so mirroring on two axes leaves
		/// it unchanged. The matrix from the last chosen axis is then applied to Vector and Normal.
		/// </summary>
		public override void Reverse(ReverseArg arg)
		{
			base.Backup();
			Point bbp0 = BasePoint - arg.BasePoint;
			BasePoint = bbp0;
			PartsAlignmentInfo p = PartsAlignmentInfo;
			p.Point.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			PartsAlignmentInfo = p;
			Point bbp = BasePoint + arg.BasePoint;
			BasePoint = bbp;
			if (arg.PartsReverse)
			{
				Matrix n = Matrix.Identity;
				PartsAlignmentInfo pa = PartsAlignmentInfo;
				if (arg.ReverseX)
				{
					bool rx = !pa.ReverseX;
					pa.ReverseX = rx;
					Point vec = pa.YVector;
					n = pa.GetReverseMatrix(vec, pa.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
				}
				if (arg.ReverseY)
				{
					bool rx = !pa.ReverseX;
					pa.ReverseX = rx;
					Point vec = pa.YVector;
					n = pa.GetReverseMatrix(vec, pa.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
				}
				if (arg.ReverseZ)
				{
					bool rx = !pa.ReverseX;
					pa.ReverseX = rx;
					Point vec = pa.YVector;
					n = pa.GetReverseMatrix(vec, pa.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
				}
				Point vector = pa.Vector;
				vector *= n;
				pa.Vector = vector;
				Point normal = pa.Normal;
				normal *= n;
				pa.Normal = normal;
				PartsAlignmentInfo = pa;
			}
		}

		#endregion

		#region Serializable Class AttachArea : IComparable

		/// <summary>
		/// A stretch of the body edge taken up by an attachment, centered at Distance with width
		/// Size. S and E are its ends: Distance 1000 and Size 100 give 950 and 1050. Sorting orders
		/// by Distance only, and an instance sorts before any object that is not an AttachArea.
		/// </summary>
		[Serializable]
		public class AttachArea : IComparable
		{
			public double Distance;
			public double Size;

			public AttachArea(double distance, double size)
			{
				Distance = distance;
				Size = size;
			}

			public double S
			{
				get { return Distance - (Size*0.5); }
			}

			public double E
			{
				get { return (Size*0.5) + Distance; }
			}

			public virtual int CompareTo(object obj)
			{
                AttachArea aa = obj as AttachArea;
				if (aa != null)
				{
					return Distance.CompareTo(aa.Distance);
				}
				return -1;
			}
		}

		#endregion

		#region Serializable Class AttachAreaList : List<AttachArea>

		/// <summary>
		/// List of AttachArea that GetPrimitives2DBodySide sorts in place.
		/// </summary>
		[Serializable]
		[DefaultMember("Item")]
		public class AttachAreaList : List<AttachArea>
		{

		}

        #endregion

        #region Serializable Class Leg

        /// <summary>
        /// A leg's number and its Distance along the body from BasePoint. Read and Write use the
        /// key prefix the caller passes in.
        /// </summary>
        [Serializable]
		public class Leg
		{
			public short No;
			public double Distance;

			public Leg Clone()
			{
                Leg clone = new Leg();
				clone.No = No;
				clone.Distance = Distance;
				return clone;
			}

			public void Read(DictionaryReader reader, String keyword)
			{
				reader.ReadInt16(keyword + "No", ref No);
				reader.ReadDouble(keyword + "Distance", ref Distance);
			}

			public void Write(DictionaryWriter writer, String keyword)
			{
                short s = No;
				writer.WriteInt16(keyword + "No", s);
                double d = Distance;
				writer.WriteDouble(keyword + "Distance", d);
			}
		}

		#endregion

		#region Serializable Class Tapping

		/// <summary>
		/// A tapping record. Its number is shared with its chained item. Length is measured out
		/// from the body axis, Size is the nominal size, and Distance is along the body. The part
		/// is held as a PartsID, or as a PartsPath that ConvertParts turns into a PartsID.
		/// </summary>
		[Serializable]
		public class Tapping
		{
			public short No;
			public double Length;
			public double Size;
			public double Distance;
			public String PartsPath;
			private PartsID partsID;

            public Tapping()
            {
                partsID = new PartsID();
            }

			/// <summary>
			/// The getter hands out partsID.Clone(), not the stored object, so to change the part,
			/// assign the property. With no stored ID it builds one from PartsPath, or returns null
			/// when that is empty too.
			/// </summary>
			public PartsID PartsID
			{
				get
				{
					if (partsID == null)
					{
						if (!string.IsNullOrEmpty(PartsPath))
						{
							return new PartsID(PartsPath);
						}
						return null;
					}
					return partsID.Clone();
				}
				set
				{
					if (value == null)
					{
						partsID = null;
						return;
					}
					partsID = value.Clone();
				}
			}

			public Tapping Clone()
			{
                Tapping clone = new Tapping();
                clone.No = No;
                clone.Length = Length;
                clone.Size = Size;
                clone.PartsPath = PartsPath;
                clone.Distance = Distance;
                if (partsID != null)
                {
                    clone.partsID = partsID.Clone();
                }
                return clone;
			}

			/// <summary>
			/// partsID is recreated if it is null, before its SheetID, FolderID and ItemID fields
			/// are read by ref.
			/// </summary>
			public void Read(DictionaryReader reader, String keyword)
			{
				reader.ReadInt16(keyword + "No", ref No);
				reader.ReadDouble(keyword + "Size", ref Size);
				reader.ReadDouble(keyword + "Length", ref Length);
				reader.ReadDouble(keyword + "Distance", ref Distance);
				reader.ReadString(keyword + "PartsPath", ref PartsPath);
				if (partsID == null)
				{
					partsID = new PartsID();
				}
				reader.ReadString(keyword + "SheetID", ref partsID.SheetID);
				reader.ReadString(keyword + "FolderID", ref partsID.FolderID);
				reader.ReadString(keyword + "ItemID", ref partsID.ItemID);
			}

			/// <summary>
			/// The three ID fields are written only when partsID is set; otherwise no ID keys are
			/// written for the reader to find.
			/// </summary>
			public void Write(DictionaryWriter writer, String keyword)
			{
				short s = No;
				writer.WriteInt16(keyword + "No", s);
				double d = Size;
				writer.WriteDouble(keyword + "Size", d);
				double d2 = Length;
				writer.WriteDouble(keyword + "Length", d2);
				double d3 = Distance;
				writer.WriteDouble(keyword + "Distance", d3);
				String s2 = PartsPath;
				writer.WriteString(keyword + "PartsPath", s2);
				if (partsID != null)
				{
					String s3 = partsID.SheetID;
					writer.WriteString(keyword + "SheetID", s3);
					String s4 = partsID.FolderID;
					writer.WriteString(keyword + "FolderID", s4);
					String s5 = partsID.ItemID;
					writer.WriteString(keyword + "ItemID", s5);
				}
			}
		}

		#endregion

		#region Serializable Class LegDic

		/// <summary>
		/// Legs keyed by number, plus the leg size, plate size and plate depth shared by every leg.
		/// The dictionary is created on first use.
		/// </summary>
		[Serializable]
		public class LegDic
		{
			private Dictionary<short, Leg> legsDictionary;
			public double LegSize;
			public double PlateSize;
			public double PlateDepth;

            public LegDic()
            {

            }

			public Dictionary<short, Leg> Dictionary
			{
				get
				{
					if (legsDictionary == null)
					{
						legsDictionary = new Dictionary<short, Leg>();
					}
					return legsDictionary;
				}
			}

			public Dictionary<short, Leg>.KeyCollection Keys
			{
				get { return Dictionary.Keys; }
			}

			public Dictionary<short, Leg>.ValueCollection Values
			{
				get { return Dictionary.Values; }
			}

			public Leg this[short key]
			{
				get { return Dictionary[key]; }
				set { Dictionary[key] = value; }
			}

			public int Count
			{
				get { return Dictionary.Count; }
			}

			/// <summary>
			/// Clears the legs, then clones each source leg under its key. Sizes are copied only
			/// when a source is given, so a null source empties the legs but keeps the sizes.
			/// </summary>
			public void Copy(LegDic source)
			{
				Dictionary.Clear();
				if (source != null)
				{
					foreach (short key in source.Dictionary.Keys)
					{
                        Leg l = source.Dictionary[key];
						Leg l2 = l.Clone();
						Dictionary[key] = l2;
					}
				}
				if (source != null)
				{
					LegSize = source.LegSize;
					PlateSize = source.PlateSize;
					PlateDepth = source.PlateDepth;
				}
			}

			/// <summary>
			/// Replaces the dictionary and reads the sizes, then reads LegCount entries. An entry
			/// whose LegKey can't be read is skipped. Keys number the entries by position, not by
			/// leg number.
			/// </summary>
			public void Read(DictionaryReader reader)
			{
				legsDictionary = new Dictionary<short, Leg>();
				reader.ReadDouble("LegSize", ref LegSize);
				reader.ReadDouble("PlateSize", ref PlateSize);
				reader.ReadDouble("PlateDepth", ref PlateDepth);
                
                int count = 0;
                short key = 0;
                if (reader.ReadInt32("LegCount", ref count))
                {
                    for (int i = 0; i < count; i++)
                    {
                        if (reader.ReadInt16("LegKey" + i, ref key))
                        {
                            Leg leg = new Leg();
                            leg.Read(reader, "Leg" + i + ".");
                            legsDictionary[key] = leg;
                        }
                    }
                }
			}

			/// <summary>
			/// Entries are written by enumeration position i, with the leg number stored under
			/// LegKey i, matching what Read expects.
			/// </summary>
			public void Write(DictionaryWriter writer)
			{
				writer.WriteDouble("LegSize", LegSize);
				writer.WriteDouble("PlateSize", PlateSize);
				writer.WriteDouble("PlateDepth", PlateDepth);
				int c = Dictionary.Count;
				writer.WriteInt32("LegCount", c);
				int i = 0;
				foreach (short key in Dictionary.Keys)
				{
					writer.WriteInt16("LegKey" + i, key);
                    Leg l = Dictionary[key];
					l.Write(writer, "Leg" + i + ".");
					i++;
				}
			}

			public void Clear()
			{
				Dictionary.Clear();
			}

			[return: MarshalAs(UnmanagedType.U1)]
			public bool ContainsKey(short key)
			{
				return Dictionary.ContainsKey(key);
			}

			public void Add(short key, Leg value)
			{
				Dictionary.Add(key, value);
			}

			/// <summary>
			/// Each leg becomes a gap of width LegSize at its Distance, used to break the lower
			/// edge of the body.
			/// </summary>
			public AttachAreaList GetAttachAreaList()
			{
                AttachAreaList attachList = new AttachAreaList();
                foreach (short key in Dictionary.Keys)
				{
                    Leg l = Dictionary[key];
					attachList.Add(new AttachArea(l.Distance, LegSize));
				}
				return attachList;
			}
		}

		#endregion

		#region Serializable Class TappingDic : Dictionary<short, Tapping>

		/// <summary>
		/// One side's tappings, keyed by number. The protected constructor lets the Dictionary
		/// serialization constructor rebuild it.
		/// </summary>
		[Serializable]
		[DefaultMember("Item")]
		public class TappingDic : Dictionary<short, Tapping>
		{
			protected TappingDic(SerializationInfo info, StreamingContext context)
				: base(info, context)
			{
			}

            public TappingDic()
            {
                
            }
            
            /// <summary>
            /// Clears, then stores a clone of each source tapping under its key. A null source
            /// leaves it empty.
            /// </summary>
            public void Copy(TappingDic source)
			{
				Clear();
				if (source != null)
				{
					foreach (short key in source.Keys)
					{
						this[key] = source[key].Clone();
					}
				}
			}

			/// <summary>
			/// Clears, then reads TapCount entries under the given prefix. Entries whose key can't
			/// be read are skipped.
			/// </summary>
			public void Read(DictionaryReader reader, String keyword)
			{
				Clear();

                int count = 0;
                short key = 0;
                if (reader.ReadInt32(keyword + "TapCount", ref count))
                {
                    for (int i = 0; i < count; i++)
                    {
                        if (reader.ReadInt16(keyword + "TapKey" + i, ref key))
                        {
                            Tapping tap = new Tapping();
                            tap.Read(reader, keyword + "Tap" + i + ".");
                            this[key] = tap;
                        }
                    }
                }
			}

			public void Write(DictionaryWriter writer, String keyword)
			{
				writer.WriteInt32(keyword + "TapCount", Count);
				int i = 0;
				foreach (short key in Keys)
				{
					writer.WriteInt16(keyword + "TapKey" + i, key);
					this[key].Write(writer, keyword + "Tap" + i + ".");
					i++;
				}
			}

			/// <summary>
			/// Returns the tapping with the smallest Distance, keeping the first one found on ties,
			/// or null when the side is empty. GetFarSide below works the same way but takes the
			/// largest.
			/// </summary>
			public Tapping GetNearSide()
			{
                Tapping tf = null;
				foreach (Tapping tap in Values)
				{
					if (tf == null)
					{
						tf = tap;
						continue;
					}
					if (tf.Distance > tap.Distance)
					{
						tf = tap;
					}
				}
				return tf;
			}

			public Tapping GetFarSide()
			{
                Tapping tf = null;
				foreach (Tapping tap in Values)
				{
					if (tf == null)
					{
						tf = tap;
						continue;
					}
					if (tf.Distance < tap.Distance)
					{
						tf = tap;
					}
				}
				return tf;
			}
		}

		#endregion

	}
}
