/*
 * Models a C-shaped steel member as a drawing entity that wraps a single SteelOfCType primitive
 * and exposes its sizes, placement, end cuts and display attributes as entity properties. Most
 * setters round the input, call Backup only when the value really changes, and then write to the
 * primitive, sometimes under another name or with a sign change: the entity Vector is the negated
 * primitive Normal, and ThicknessA is stored in primitive.ThicknessB. Cut edits go through
 * ResetCutLengthLeft/Right and ResetCutAngleLeft/Right, which turn negative values into equivalent
 * positive ones by changing Depth and moving BasePoint by half that change, so the opposite end
 * stays fixed. Geometry queries read fixed slots of primitive.Edges, and GetParameter,
 * CreateSearchPoints, CreateTrackers, ModifyOnAxis and ModifyAngle all refer to the same point and
 * line names. Drawing, hidden-line and export output come from GetPrimitives, which splits the
 * member along its axis where the viewport clip box cuts it.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Shading;


namespace ValleLia.Entities.General
{
	using Type=ValleLia.Primitives.SteelOfCType;
	using StringCollection = System.Collections.Specialized.StringCollection;

	/// <summary>
	/// 対象物の形状を'のC形鋼'で表現するEntityです。
	/// </summary>
	[Serializable]
	public class SteelOfCType:CommonEntity,
		IMove,IRotate,IScale,IReverse,
		ICreatePrimitiveList,
		IMeasure,
		IModifyOnAxis,IModifyAngle,
		IDeleteRange,
		IRoute,IRouteInfomation,IFrameRoute,
		IBaseFloorName,
		IStretch,
		IConvertibleSteel
	{
//■■■フィールド■■■

		private Type primitive;
		/// <summary>
		/// Mass per unit length, held on the entity rather than the primitive. It is written by
		/// UnitWeight and by the four dimension setters through a size-table lookup, and Weight
		/// scales it by Depth/1000.
		/// </summary>
		private Double unitWeight;
		/// <summary>
		/// Stored floor name. When it is null or empty, BaseFloorName works a name out from
		/// BasePoint.Z on every read and never writes that name back to this field.
		/// </summary>
		private String baseFloorName;

	/// <summary>
	/// 表示上のアイテム名に使用する文字列前部文字です。
	/// </summary>
		const String ItemNamePrefix = "[ ";


//■■■コンストラクタ起点処理■■■

		/// <summary>
		/// SteelOfCTypeクラスのインスタンスを初期化します。
		/// </summary>
		public SteelOfCType()
		{
			// Each instance owns its own primitive. Copy later fills this object's contents and
			// does not replace the reference.
			primitive=new Type();
		}


//■■■プロパティ■■■

		#region Normal,Vector,YVector

		public Math.Point Normal
		{
			// The entity Normal is read-only and equals the primitive's YVector with no sign
			// change, while Vector and YVector below are negated primitive axes.
			// SetNormalAndVector therefore sets only those two. GC.KeepAlive(this), which follows
			// most reads in this class, keeps the entity reachable up to that point and does not
			// change the result.
			get
			{
				var result=primitive.YVector;

				GC.KeepAlive(this); 
				return result;
			}
		}

		/// <summary>
		/// Direction along the member length, stored as the negated primitive.Normal. StartPoint
		/// and EndPoint lie at -Vector and +Vector from BasePoint, and the trackers, cut resets,
		/// ModifyOnAxis and Stretch all move BasePoint along this axis.
		/// </summary>
		public Math.Point Vector
		{
			get
			{
				var result=-primitive.Normal;

				GC.KeepAlive(this); 
				return result;
			}
			set
			{
				// An equal value returns at once, so setting the current direction takes no
				// Backup.
				if(Vector==value)
				{
					GC.KeepAlive(this); 
					return;
				}

				Backup();
				// Negates the value back into primitive space, the inverse of the getter, so
				// reading Vector right after a set returns the value that was passed in.
				Math.Point v=-value;
				primitive.Normal=v;

				GC.KeepAlive(this); 
			}
		}

		/// <summary>
		/// Width direction of the section, stored as the negated primitive.Vector. StartPoint,
		/// EndPoint and the MeasureMove rectangle are offset by half of HeightB against this
		/// direction.
		/// </summary>
		public Math.Point YVector
		{
			get
			{
				var result=-primitive.Vector;

				GC.KeepAlive(this); 
				return result;
			}
			set
			{
				if(YVector==value)
				{
					GC.KeepAlive(this); 
					return;
				}

				Backup();
				Math.Point v=-value;
				primitive.Vector=v;

				GC.KeepAlive(this); 
			}
		}

		#endregion


		#region 表示属性
		#region 色;Color
		
		/// <summary>
		/// Display attributes are kept only on the primitive. Each setter compares with the stored
		/// value first and takes a Backup only when the value really changes.
		/// </summary>
		public override Int16 PenColor
		{
			get 
			{
				var result=primitive.PenColor;

				return result;
			}
			set 
			{
				if(primitive.PenColor!=value)
				{
					Backup();
					primitive.PenColor=value;
				}
			}
		}

		#endregion
		#region 線幅;Width

		public override Int16 PenWidth
		{
			get 
			{
				var result=primitive.PenWidth;

				return result;
			}
			set 
			{
				if(primitive.PenWidth!=value)
				{
					Backup();
					primitive.PenWidth=value;
				}
			}
		}

		#endregion
		#region 線種;Pattern

		public override Int16 PenPattern
		{
			get 
			{
				var result=primitive.PenPattern;

				return result;
			}
			set 
			{
				if(primitive.PenPattern!=value)
				{
					Backup();
					primitive.PenPattern=value;
				}
			}
		}

		#endregion
		#region 塗り潰しスタイル;HatchStyle

		public override Int16 HatchStyle
		{
			get 
			{
				var result=primitive.HatchStyle;

				return result;
			}
			set 
			{
				if(primitive.HatchStyle!=value)
				{
					Backup();
					primitive.HatchStyle=value;
					// Changing the hatch style also resets the pitch to that style's default, so
					// any custom pitch set earlier is lost.
					primitive.HatchPitch=Application.HatchStyles.GetHatchPitch(primitive.HatchStyle);

					GC.KeepAlive(this); 
				}
			}
		}

		#endregion
		#region 塗り潰しスタイルタイプ;HatchStyleType

		public override Int16 HatchStyleType
		{
			get 
			{
				// The hatch type is not stored. It is worked out from the current HatchStyle ID on
				// every read.
				var result=Application.HatchStyles.GetHatchStyleType(primitive.HatchStyle);

				GC.KeepAlive(this); 
				return result;
			}
			set 
			{
				// Turns the requested type into a concrete style ID close to the current effective
				// pitch. Because of this, setting the same type again can select a different ID if
				// the pitch has changed since.
				Int16 newHatchStyle=Application.HatchStyles.GetNearID(value,HatchPitch);

				if(primitive.HatchStyle!=newHatchStyle)
				{
					Backup();
					primitive.HatchStyle=newHatchStyle;
					Type p=primitive;
					Int16 t=p.HatchStyle;
					// If the new style is above zero and the stored pitch is below 0.1, the
					// style's default pitch is stored, the same fallback the HatchPitch getter
					// applies on read.
					if(t>0 && p.HatchPitch<0.1f)
					{
						Single s=Application.HatchStyles.GetHatchPitch(t);
						primitive.HatchPitch=s;
					}

					GC.KeepAlive(this); 
				}
			}
		}

		#endregion
		#region 塗り潰しスタイルピッチ得;HatchPitch

		public override Single HatchPitch
		{
			get 
			{
				Single hatchPitch;
				Type p=primitive;

				hatchPitch=p.HatchPitch;
				// A stored pitch below 0.1 counts as unset. On read it is replaced by the style's
				// default, so a stored 0 under a style whose default is 2.5 reads as 2.5. The
				// stored value itself is left unchanged.
				if(hatchPitch<0.1f)
				{
					Int16 hatchStyle=p.HatchStyle;
					hatchPitch=Application.HatchStyles.GetHatchPitch(hatchStyle);
				}

				GC.KeepAlive(this); 
				return hatchPitch;
			}
			set 
			{
				// Values below 0.1 are refused, so the unset marker cannot be written through this
				// setter. After a valid pitch is stored, the style ID is chosen again from the
				// current type and the new pitch.
				if(primitive.HatchPitch!=value && !(value<0.1f))
				{
					Backup();
					primitive.HatchPitch=value;
					primitive.HatchStyle=Application.HatchStyles.GetNearID(HatchStyleType,HatchPitch);

					GC.KeepAlive(this); 
				}
			}
		}

		#endregion
		#region 塗り潰し太さ;HatchWidth

		public override Int16 HatchWidth
		{
			get 
			{
				Int16 hatchWidth=primitive.HatchWidth;
				// A stored width of 0 reads as 1. The setter never stores 0.
				Int16 attribute=((hatchWidth!=0)?(Int16)hatchWidth:(Int16)1);

				return attribute;
			}
			set 
			{
				if(primitive.HatchWidth!=value && value!=0)
				{
					Backup();
					primitive.HatchWidth=value;
				}
			}
		}

		#endregion
		#region 塗りつぶし;Paint

		/// <summary>
		/// 塗りつぶし状態を取得または設定します。
		/// </summary>
		public override PaintFlags Paint
		{
			get
			{
				// Paint is read and written through the Primitive base type.
				var result=((Primitive)primitive).Paint;

				GC.KeepAlive(this); 
				return result;
			}
			set 
			{
				if(((Primitive)primitive).Paint==value)
				{
					GC.KeepAlive(this); 
					return;
				}

				Backup();
				((Primitive)primitive).Paint=value;

				GC.KeepAlive(this); 
			}
		}

		#endregion
		#region シェーディング描画時の色;CGColor

		public override UInt32 CGColor
		{
			get
			{
				var result=primitive.CGColor;

				return result;
			}
			set
			{
				if(primitive.CGColor!=value)
				{
					Backup();
					primitive.CGColor=value;
				}
			}
		}
		#endregion
		#endregion

		#region 長さ;Length

		public Double Depth
		{
			get
			{
				// The length comes from the primitive's bounding box, not from primitive.Depth.
				// The setter below corrects for any difference between the two.
				var result=primitive.GetBoundingBox().Depth;

				GC.KeepAlive(this); 
				return result;
			}
			set
			{
				// The value is rounded with Calc.RoundEntity before the comparison, so a value
				// that rounds to the current length changes nothing.
				value=Calc.RoundEntity(value);

				if(Depth==value)
				{
					return;
				}

				Backup();
				// Writes the requested value first, then measures the box again and adds the gap
				// in one correction pass. For example, with value 1000 and a box that reads 980
				// afterwards, ds is 20 and primitive.Depth ends at 1020.
				primitive.Depth=value;

				Type p=primitive;
				Double ds=value-Depth;
				primitive.Depth=p.Depth+ds;
			}
		}

		#endregion
		#region サイズt1;SizeT1

		public Double ThicknessA
		{
			get
			{
				// The entity's ThicknessA (size t1) is stored in primitive.ThicknessB, and
				// ThicknessB (t2) in primitive.ThicknessA. GetUnitWeight, SteelSize, GetParameter
				// and CheckParameters all use the entity names.
				var result=primitive.ThicknessB;

				GC.KeepAlive(this); 
				return result;
			}
			set
			{
				value=Calc.RoundEntity(value);

				if(primitive.ThicknessB==value)
				{
					GC.KeepAlive(this); 
					return;
				}

				Backup();
				// The unit weight is looked up with the new t1 before it is stored, taking the
				// other three sizes from the current state. The lookup is skipped while the
				// current t1 is zero. If the combination is not in the table, GetUnitWeight
				// returns 0 and UnitWeight becomes 0.
				if(ThicknessA!=0)
				{
					UnitWeight=GetUnitWeight(HeightA,HeightB,value,ThicknessB);
				}

				primitive.ThicknessB=value;

				GC.KeepAlive(this); 
			}
		}

		#endregion
		#region サイズt2;SizeT2

		public Double ThicknessB
		{
			get
			{
				var result=primitive.ThicknessA;

				GC.KeepAlive(this); 
				return result;
			}
			set
			{
				value=Calc.RoundEntity(value);

				if(primitive.ThicknessA==value)
				{
					GC.KeepAlive(this); 
					return;
				}

				Backup();
				// Same lookup as in ThicknessA, with the new t2 passed in the fourth position. It
				// is skipped while the current t2 is zero.
				if(ThicknessB!=0)
				{
					UnitWeight=GetUnitWeight(HeightA,HeightB,ThicknessA,value);
				}

				primitive.ThicknessA=value;

				GC.KeepAlive(this); 
			}
		}

		#endregion
		#region サイズA;SizeA

		public Double HeightA
		{
			get
			{
				var result=primitive.HeightA;

				GC.KeepAlive(this); 
				return result;
			}
			set
			{
				value=Calc.RoundEntity(value);

				if(HeightA==value)
				{
					GC.KeepAlive(this); 
					return;
				}

				Backup();
				// The new size A goes into the table lookup before it is stored. A matching row's
				// Kg replaces UnitWeight; if no row matches, UnitWeight becomes 0.
				if(HeightA!=0)
				{
					UnitWeight=GetUnitWeight(value,HeightB,ThicknessA,ThicknessB);
				}

				primitive.HeightA=value;

				GC.KeepAlive(this); 
			}
		}

		#endregion
		#region サイズB;SizeB

		public Double HeightB
		{
			get
			{
				var result=primitive.HeightB;

				GC.KeepAlive(this); 
				return result;
			}
			set
			{
				value=Calc.RoundEntity(value);

				if(primitive.HeightB==value)
				{
					GC.KeepAlive(this); 
					return;
				}

				Backup();
				// Same lookup for size B. It is skipped while the current HeightB is zero.
				if(HeightB!=0)
				{
					UnitWeight=GetUnitWeight(HeightA,value,ThicknessA,ThicknessB);
				}

				primitive.HeightB=value;

				GC.KeepAlive(this); 
			}
		}

		#endregion
		#region 単位質量(kg/m);UnitWeight

		public Double UnitWeight
		{
			get
			{
				var result=unitWeight;

				return result;
			}
			set
			{
				// Backup runs on every write here, including when the value is unchanged.
				Backup();
				unitWeight=value;
			}
		}

		#endregion
		#region 重さ;Weight

		/// <summary>
		/// 質量を取得します。
		/// </summary>
		public Double Weight
		{
			get
			{
				// Depth times mass per unit length, divided by 1000. For example, Depth 6000 with
				// UnitWeight 9.36 gives 56.16.
				Double result=Depth*UnitWeight/1000;

				return result;
			}
		}

		#endregion
		#region 高さ;Height

		public Double Interval
		{
			get
			{
				// If Vector is neither near 0 nor near 180 degrees from the Z axis, the member is
				// not vertical and its height is the floor-relative top (IntervalFromTop). A
				// vertical member reports the floor-relative Z of BasePoint instead.
				Math.Point e=Math.Point.ZVector;
				Double angle=Math.Point.Angle(Vector,e);

				if(!Calc.IsNearZero(angle)&&!Calc.IsNearValue(angle,180))
				{
					var result=IntervalFromTop;

					GC.KeepAlive(this); 
					return result;
				}
				else
				{
					Math.Point basePoint=BasePoint;
					var result=FloorHeightSetting.GetReviceHeightFromFloor(
						basePoint.Z,BaseFloorName);

					GC.KeepAlive(this); 
					return result;
				}
			}
			set
			{
				// The setter uses the same vertical test as the getter, so the value is written
				// back to the quantity it was read from.
				Backup();

				Math.Point n=Math.Point.ZVector;
				Double angle=Math.Point.Angle(Vector,n);

				if(!Calc.IsNearZero(angle)&&!Calc.IsNearValue(angle,180))
				{
					IntervalFromTop=value;
				}
				else
				{
					// Vertical case: BasePoint.Z is shifted by the difference from the current
					// height. For example, a height of 300 set to 500 raises Z by 200.
					Type p=primitive;
					Double d=value-Interval;
					primitive.BasePoint.Z=p.BasePoint.Z+d;
				}
			}
		}
		#endregion
		#region 上端高さ取得;IntervalFromTop

		public Double IntervalFromTop
		{
			get
			{
				// Takes the highest Z among the eight corners of PointArray, which relies on that
				// array always holding exactly eight points, and converts it into a height above
				// the base floor.
				Math.Point hp=PointArray[0];

				for(Int32 i=1;i<8;i=i+1)
				{
					Math.Point p=PointArray[i];
					if(hp.Z<p.Z)
					{
						hp=PointArray[i];
					}
				}

				var result=FloorHeightSetting.GetReviceHeightFromFloor(
					hp.Z,BaseFloorName);

				GC.KeepAlive(this); 
				return result;
			}
			set
			{
				// Moves the whole member in Z by the difference between the target and the current
				// top, so sizes and cuts are unchanged. The target is rounded first.
				value=Calc.RoundEntity(value);

				Backup();

				Type p=primitive;
				Double diff=value-IntervalFromTop;
				primitive.BasePoint.Z=p.BasePoint.Z+diff;
			}
		}

		#endregion
		#region 下端高さ取得;IntervalFromBottom

		public Double IntervalFromBottom
		{
			get
			{
				// Same as IntervalFromTop, but uses the lowest of the eight corners.
				Math.Point lp=PointArray[0];

				for(Int32 i=1;i<8;i=i+1)
				{
					Math.Point p=PointArray[i];

					if(lp.Z>p.Z)
					{
						lp=PointArray[i];
					}
				}

				var result=FloorHeightSetting.GetReviceHeightFromFloor(
					lp.Z,BaseFloorName);

				GC.KeepAlive(this); 
				return result;
			}
			set
			{
				value=Calc.RoundEntity(value);

				Backup();

				Type p=primitive;
				Double diff=value-IntervalFromBottom;
				primitive.BasePoint.Z=p.BasePoint.Z+diff;
			}
		}

		#endregion
		#region ベース階;BaseFloorName

		/// <summary>
		/// ベース階を取得または設定します。
		/// </summary>
		public virtual String BaseFloorName
		{
			get
			{
				String floorName=baseFloorName;

				// With no stored name, FloorHeightSetting finds the floor that contains
				// BasePoint.Z. floorName is passed by ref and receives that result; revisedHeight
				// is discarded.
				if(String.IsNullOrEmpty(floorName))
				{
					Math.Point p=BasePoint;
					Double revisedHeight=0;

					FloorHeightSetting.GetReviceHeight(
						p.Z,ref floorName,ref revisedHeight);
				}

				GC.KeepAlive(this); 
				return floorName;
			}
			set
			{
				// The comparison is against the raw field, so assigning the derived name when the
				// field is empty still stores it and takes a Backup.
				if(baseFloorName==value)
				{
					GC.KeepAlive(this); 
					return;
				}

				Backup();
				baseFloorName=value;
			}
		}

		#endregion
		#region 型番;SteelSize

		public String SteelSize
		{
			get
			{
				// Builds a size-table item from the four dimensions and UnitWeight, and lets the
				// item format itself into the size string.
				ValleLia.Tools.SteelSizeTable.Item item=new ValleLia.Tools.SteelSizeTable.Item();

				item.H=HeightA;
				item.B=HeightB;
				item.T1=ThicknessA;
				item.T2=ThicknessB;
				item.Kg=UnitWeight;

				String result=item.ToString();

				GC.KeepAlive(this); 
				return result;
			}
			set
			{
				// The parsed sizes are assigned in the order A, B, t1, t2, and each dimension
				// setter may overwrite UnitWeight from the table. UnitWeight is set last so the
				// parsed Kg always wins.
				ValleLia.Tools.SteelSizeTable.Item item=ValleLia.Tools.SteelSizeTable.Item.Parse(value);

				HeightA=item.H;
				HeightB=item.B;
				ThicknessA=item.T1;
				ThicknessB=item.T2;
				UnitWeight=item.Kg;
			}
		}

		#endregion



		public CutTypeFlag CutTypeRight
		{
			set
			{
				// Right-end cut settings are stored in the primitive's "OfLower" members. None
				// clears all three cut lengths and the angle, Individual clears only the angle,
				// and the other basic types change only the type. From Left upward, Left maps to
				// the primitive's Left, Plumb to Right, Level to Top, and any other value,
				// TopCornerRound included, to Bottom.
				if(CutTypeRight!=value)
				{
					Backup();

					if(value==CutTypeFlag.None)
					{
						primitive.CutTypeOfLower=Type.CutTypeFlag.None;
						primitive.CutTopOfLower=0;
						primitive.CutCenterOfLower=0;
						primitive.CutBottomOfLower=0;
						primitive.CutAngleOfLower=0;
					}
					else if(value==CutTypeFlag.Individual)
					{
						primitive.CutTypeOfLower=Type.CutTypeFlag.Individual;
						primitive.CutAngleOfLower=0;
					}
					else if(value==CutTypeFlag.Bottom)
					{
						primitive.CutTypeOfLower=Type.CutTypeFlag.Bottom;
					}
					else if(value==CutTypeFlag.Top)
					{
						primitive.CutTypeOfLower=Type.CutTypeFlag.Top;
					}
					else if(value==CutTypeFlag.Upper)
					{
						primitive.CutTypeOfLower=Type.CutTypeFlag.Upper;
					}
					else if(value==CutTypeFlag.Lower)
					{
						primitive.CutTypeOfLower=Type.CutTypeFlag.Lower;
					}
					else if (value >= CutTypeFlag.Left) // the mitre cuts of SteelCreate, codes 1 to 4: the four sides
						primitive.CutTypeOfLower = value == CutTypeFlag.Left ? Type.CutTypeFlag.Left : value == CutTypeFlag.Plumb ? Type.CutTypeFlag.Right : value == CutTypeFlag.Level ? Type.CutTypeFlag.Top : Type.CutTypeFlag.Bottom;
				}
			}
			get
			{
				// The result starts as None and is set only for the six basic primitive cut types,
				// matched by name.
				CutTypeFlag result=CutTypeFlag.None;

				switch(primitive.CutTypeOfLower)
				{
					case Type.CutTypeFlag.None:
						result=CutTypeFlag.None;
						break;
					case Type.CutTypeFlag.Individual:
						result=CutTypeFlag.Individual;
						break;
					case Type.CutTypeFlag.Bottom:
						result=CutTypeFlag.Bottom;
						break;
					case Type.CutTypeFlag.Top:
						result=CutTypeFlag.Top;
						break;
					case Type.CutTypeFlag.Upper:
						result=CutTypeFlag.Upper;
						break;
					case Type.CutTypeFlag.Lower:
						result=CutTypeFlag.Lower;
						break;
				}

				GC.KeepAlive(this); 
				return result;
			}
		}

		public Double CutAngleRight
		{
			get
			{
				Double result=primitive.CutAngleOfLower;

				GC.KeepAlive(this); 
				return result;
			}
			set
			{
				value=Calc.RoundEntity(value);
				if(primitive.CutAngleOfLower==value)
				{
					GC.KeepAlive(this); 
					return;
				}

				Backup();
				// Stores the angle first; ResetCutAngleRight then turns a negative angle into the
				// equivalent positive one by extending Depth and flipping the cut type.
				primitive.CutAngleOfLower=value;
				ResetCutAngleRight();
			}
		}

		public Double CutRightOfUpper
		{
			get
			{
				// The right end's "upper" cut is the primitive's CutTopOfLower. The Middle and
				// Lower properties below map to CutCenterOfLower and CutBottomOfLower.
				Double result=primitive.CutTopOfLower;

				GC.KeepAlive(this); 
				return result;
			}
			set
			{
				value=Calc.RoundEntity(value);
				if(CutRightOfUpper==value)
				{
					GC.KeepAlive(this); 
					return;
				}

				Backup();
				primitive.CutTopOfLower=value;
				// After each change, ResetCutLengthRight leaves none of the three right cuts
				// negative and at least one of them at zero, changing Depth and BasePoint to keep
				// the geometry.
				ResetCutLengthRight();
			}
		}

		public Double CutRightOfMiddle
		{
			get
			{
				Double result=primitive.CutCenterOfLower;

				GC.KeepAlive(this); 
				return result;
			}
			set
			{
				value=Calc.RoundEntity(value);
				if(CutRightOfMiddle==value)
				{
					GC.KeepAlive(this); 
					return;
				}

				Backup();
				primitive.CutCenterOfLower=value;
				ResetCutLengthRight();
			}
		}

		public Double CutRightOfLower
		{
			get
			{
				Double result=primitive.CutBottomOfLower;

				GC.KeepAlive(this); 
				return result;
			}
			set
			{
				value=Calc.RoundEntity(value);
				if(CutRightOfLower==value)
				{
					GC.KeepAlive(this); 
					return;
				}

				Backup();
				primitive.CutBottomOfLower=value;
				ResetCutLengthRight();
			}
		}


		/// <summary>
		/// Left-end counterpart of CutTypeRight. It writes the primitive's "OfUpper" members and
		/// uses the same clearing rules and the same mapping for the corner cuts.
		/// </summary>
		public CutTypeFlag CutTypeLeft
		{
			set
			{
				if(CutTypeLeft!=value)
				{
					Backup();

					if(value==CutTypeFlag.None)
					{
						primitive.CutTypeOfUpper=Type.CutTypeFlag.None;
						primitive.CutTopOfUpper=0;
						primitive.CutCenterOfUpper=0;
						primitive.CutBottomOfUpper=0;
						primitive.CutAngleOfUpper=0;
					}
					else if(value==CutTypeFlag.Individual)
					{
						primitive.CutTypeOfUpper=Type.CutTypeFlag.Individual;
						primitive.CutAngleOfUpper=0;
					}
					else if(value==CutTypeFlag.Bottom)
					{
						primitive.CutTypeOfUpper=Type.CutTypeFlag.Bottom;
					}
					else if(value==CutTypeFlag.Top)
					{
						primitive.CutTypeOfUpper=Type.CutTypeFlag.Top;
					}
					else if(value==CutTypeFlag.Upper)
					{
						primitive.CutTypeOfUpper=Type.CutTypeFlag.Upper;
					}
					else if(value==CutTypeFlag.Lower)
					{
						primitive.CutTypeOfUpper=Type.CutTypeFlag.Lower;
					}
					else if (value >= CutTypeFlag.Left) // the mitre cuts of SteelCreate, codes 1 to 4: the four sides
						primitive.CutTypeOfUpper = value == CutTypeFlag.Left ? Type.CutTypeFlag.Left : value == CutTypeFlag.Plumb ? Type.CutTypeFlag.Right : value == CutTypeFlag.Level ? Type.CutTypeFlag.Top : Type.CutTypeFlag.Bottom;
				}
			}
			get
			{
				CutTypeFlag result=CutTypeFlag.None;

				switch(primitive.CutTypeOfUpper)
				{
					case Type.CutTypeFlag.None:
						result=CutTypeFlag.None;
						break;
					case Type.CutTypeFlag.Individual:
						result=CutTypeFlag.Individual;
						break;
					case Type.CutTypeFlag.Bottom:
						result=CutTypeFlag.Bottom;
						break;
					case Type.CutTypeFlag.Top:
						result=CutTypeFlag.Top;
						break;
					case Type.CutTypeFlag.Upper:
						result=CutTypeFlag.Upper;
						break;
					case Type.CutTypeFlag.Lower:
						result=CutTypeFlag.Lower;
						break;
				}

				GC.KeepAlive(this); 
				return result;
			}
		}

		public Double CutAngleLeft
		{
			get
			{
				Double result=primitive.CutAngleOfUpper;

				GC.KeepAlive(this); 
				return result;
			}
			set
			{
				value=Calc.RoundEntity(value);
				if(primitive.CutAngleOfUpper==value)
				{
					GC.KeepAlive(this); 
					return;
				}
	
				Backup();
				// ResetCutAngleLeft then makes a negative angle positive.
				primitive.CutAngleOfUpper=value;
				ResetCutAngleLeft();
			}
		}

		public Double CutLeftOfUpper
		{
			get
			{
				// The left end's "upper" cut is CutTopOfUpper. Middle and Lower map to
				// CutCenterOfUpper and CutBottomOfUpper, and each setter ends with
				// ResetCutLengthLeft.
				Double result=primitive.CutTopOfUpper;

				GC.KeepAlive(this); 
				return result;
			}
			set
			{
				value=Calc.RoundEntity(value);
				if(CutLeftOfUpper==value)
				{
					GC.KeepAlive(this); 
					return;
				}

				Backup();
				primitive.CutTopOfUpper=value;
				ResetCutLengthLeft();
			}
		}

		public Double CutLeftOfMiddle
		{
			get
			{
				Double result=primitive.CutCenterOfUpper;

				GC.KeepAlive(this); 
				return result;
			}
			set
			{
				value=Calc.RoundEntity(value);
				if(CutLeftOfMiddle==value)
				{
					GC.KeepAlive(this); 
					return;
				}

				Backup();
				primitive.CutCenterOfUpper=value;
				ResetCutLengthLeft();
			}
		}

		public Double CutLeftOfLower
		{
			get
			{
				Double result=primitive.CutBottomOfUpper;

				GC.KeepAlive(this); 
				return result;
			}
			set
			{
				value=Calc.RoundEntity(value);
				if(CutLeftOfLower==value)
				{
					GC.KeepAlive(this); 
					return;
				}

				Backup();
				primitive.CutBottomOfUpper=value;
				ResetCutLengthLeft();
			}
		}


		#region 途中破線あり;HaveBrokenLine

		public Boolean HaveBrokenLine
		{
			[return:MarshalAs(UnmanagedType.U1)]
			get 
			{
				Boolean haveBrokenLine=primitive.HaveBrokenLine;

				return haveBrokenLine;
			}
			[param:MarshalAs(UnmanagedType.U1)]
			set 
			{
				if(primitive.HaveBrokenLine!=value)
				{
					Backup();
					primitive.HaveBrokenLine=value;
				}
			}
		}

		#endregion

		#region 表示ItemName;FormatedItemName

		public String FormatedItemName
		{
			get
			{
				// Reads a user format from the settings key and falls back to the default link
				// text that starts with "[ ". The format is then filled in from this entity's
				// properties.
				String format="StaticSettings.General.NameFormatCSteel";
				String c=Settings.GetString(format,GetDefaultItemNameLinkText());

				GC.KeepAlive(this); 
				return GetPropertyTextByFormat(c);
			}
		}

		#endregion

		#region 表示Size;FormatedSize

		public String FormatedSize
		{
			get
			{
				String multi="×";
				String B="×";
				String A="×";

				// Joins A, B, t1 and t2 with the same × separator, so 100, 50, 5 and 7.5 give
				// "100×50×5×7.5".
				var result
					=""+HeightA+A+HeightB+B
					+ThicknessA+multi+ThicknessB;

				GC.KeepAlive(this); 
				return result;
			}
		}

		#endregion

		public override Math.Point BasePoint
		{
			get 
			{
				var result=primitive.BasePoint;

				return result;
			}
			set 
			{
				// BasePoint sits at mid-length along Vector. The resets, ModifyOnAxis and Stretch
				// move it by half of any length change so that one end stays where it was.
				if(primitive.BasePoint==value)
				{
					GC.KeepAlive(this); 
					return;
				}

				Backup();
				primitive.BasePoint=value;
			}
		}

		#region 図形を得る座標列;PointArray

		public PointArray PointArray
		{
			get
			{
				// Eight corners in a fixed order: the four named OfLower, then the four named
				// OfUpper. IntervalFromTop and IntervalFromBottom read slots 0 to 7 directly.
				PointArray result=new PointArray();

				Math.Point lt=LeftTopPointOfLower;
				result.Add(lt);
				Math.Point lb=LeftBottomPointOfLower;
				result.Add(lb);
				Math.Point rt=RightTopPointOfLower;
				result.Add(rt);
				Math.Point rb=RightBottomPointOfLower;
				result.Add(rb);

				Math.Point lut=LeftTopPointOfUpper;
				result.Add(lut);
				Math.Point lub=LeftBottomPointOfUpper;
				result.Add(lub);
				Math.Point rut=RightTopPointOfUpper;
				result.Add(rut);
				Math.Point rub=RightBottomPointOfUpper;
				result.Add(rub);

				GC.KeepAlive(this); 
				return result;
			}
		}

		#endregion

		public Math.Point LeftTopPointOfLower
		{
			get
			{
				// The corner properties read fixed primitive.Edges slots. The left-side corners
				// use 8 to 11 and the right-side corners use 0 to 3, the same slots the trackers,
				// GetMinSteelLength and the OnLine names rely on.
				Math.Point result=primitive.Edges[10];

				GC.KeepAlive(this); 
				return result;
			}
		}


		public Math.Point LeftBottomPointOfLower
		{
			get
			{
				Math.Point result=primitive.Edges[11];

				GC.KeepAlive(this); 
				return result;
			}
		}


		public Math.Point RightTopPointOfLower
		{
			get
			{
				Math.Point result=primitive.Edges[2];

				GC.KeepAlive(this); 
				return result;
			}
		}


		public Math.Point RightBottomPointOfLower
		{
			get
			{
				Math.Point result=primitive.Edges[3];

				GC.KeepAlive(this); 
				return result;
			}
		}


		public Math.Point LeftTopPointOfUpper
		{
			get
			{
				Math.Point result=primitive.Edges[9];

				GC.KeepAlive(this); 
				return result;
			}
		}

		public Math.Point LeftBottomPointOfUpper
		{
			get
			{
				Math.Point result=primitive.Edges[8];

				GC.KeepAlive(this); 
				return result;
			}
		}


		public Math.Point RightTopPointOfUpper
		{
			get
			{
				Math.Point result=primitive.Edges[1];

				GC.KeepAlive(this); 
				return result;
			}
		}


		public Math.Point RightBottomPointOfUpper
		{
			get
			{
				Math.Point result=primitive.Edges[0];

				GC.KeepAlive(this); 
				return result;
			}
		}

		public Math.Point BottomPointOfUpper
		{
			get
			{
				Math.Point p1=RightBottomPointOfUpper;
				// Midpoint of two corners. TopPointOfLower is the handle ModifyOnAxis uses to
				// resize HeightA; BottomPointOfUpper and BottomPointOfLower resize HeightB.
				Math.Point result=(LeftBottomPointOfUpper+p1)/2;

				return result;
			}
		}

		public Math.Point TopPointOfLower
		{
			get
			{
				Math.Point p1=RightTopPointOfLower;
				Math.Point result=(LeftTopPointOfLower+p1)/2;

				GC.KeepAlive(this); 
				return result;
			}
		}

		public Math.Point BottomPointOfLower
		{
			get
			{
				Math.Point p1=RightBottomPointOfLower;
				Math.Point result=(LeftBottomPointOfLower+p1)/2;

				GC.KeepAlive(this); 
				return result;
			}
		}

		public Math.Point LeftPoint
		{
			get
			{
				PointArray e=primitive.Edges;
				Math.Point p0=e[10];
				// Midpoint of left-side slots 10 and 8. This is the left length handle that
				// CreateTrackers adds and ModifyOnAxis handles under the name LeftPoint.
				Math.Point result=(e[8]+p0)*0.5;

				GC.KeepAlive(this); 
				return result;
			}
		}

		public Math.Point RightPoint
		{
			get
			{
				PointArray e=primitive.Edges;
				Math.Point p1=e[2];
				// Midpoint of right-side slots 2 and 0, the handle named RightPoint.
				Math.Point result=(e[0]+p1)*0.5;

				GC.KeepAlive(this); 
				return result;
			}
		}


		public Math.Point get_OnLineTopOfLowerPoint(Double interpolater)
		{
			Math.Point right=RightTopPointOfLower;
			// Each get_OnLine… method interpolates by interpolater between two corners with
			// Math.Line.Lerp. The corner pairs are the same slot pairs GetParameter uses for the
			// OnLine names of the same side.
			Math.Point result=Math.Line.Lerp(LeftTopPointOfLower,right,interpolater);

			GC.KeepAlive(this); 
			return result;
		}


		public Math.Point get_OnLineBottomOfLowerPoint(Double interpolater)
		{
			Math.Point right=RightBottomPointOfLower;
			Math.Point result=Math.Line.Lerp(LeftBottomPointOfLower,right,interpolater);

			GC.KeepAlive(this); 
			return result;
		}


		public Math.Point get_OnLineLeftOfLowerPoint(Double interpolater)
		{
			Math.Point bottom=LeftBottomPointOfLower;
			Math.Point result=Math.Line.Lerp(LeftTopPointOfLower,bottom,interpolater);

			GC.KeepAlive(this); 
			return result;
		}


		public Math.Point get_OnLineRightOfLowerPoint(Double interpolater)
		{
			Math.Point bottom=RightBottomPointOfLower;
			Math.Point result=Math.Line.Lerp(RightTopPointOfLower,bottom,interpolater);

			GC.KeepAlive(this); 
			return result;
		}


		public Math.Point get_OnLineTopOfUpperPoint(Double interpolater)
		{
			Math.Point right=RightTopPointOfUpper;
			Math.Point result=Math.Line.Lerp(LeftTopPointOfUpper,right,interpolater);

			GC.KeepAlive(this); 
			return result;
		}


		public Math.Point get_OnLineBottomOfUpperPoint(Double interpolater)
		{
			Math.Point right=RightBottomPointOfUpper;
			Math.Point result=Math.Line.Lerp(LeftBottomPointOfUpper,right,interpolater);

			GC.KeepAlive(this); 
			return result;
		}


		public Math.Point get_OnLineLeftOfUpperPoint(Double interpolater)
		{
			Math.Point bottom=LeftBottomPointOfUpper;
			Math.Point result=Math.Line.Lerp(LeftTopPointOfUpper,bottom,interpolater);

			GC.KeepAlive(this); 
			return result;
		}


		public Math.Point get_OnLineRightOfUpperPoint(Double interpolater)
		{
			Math.Point bottom=RightBottomPointOfUpper;
			Math.Point result=Math.Line.Lerp(RightTopPointOfUpper,bottom,interpolater);

			GC.KeepAlive(this); 
			return result;
		}


		public Math.Point get_OnLineLeftTopPoint(Double interpolater)
		{
			Math.Point bottom=LeftTopPointOfLower;
			// Runs across the section, from the OfUpper left top corner to the OfLower one.
			Math.Point result=Math.Line.Lerp(LeftTopPointOfUpper,bottom,interpolater);

			GC.KeepAlive(this); 
			return result;
		}


		/// <summary>
		/// The IndexerName attribute exposes this indexer as OnLineRightTopPoint. It interpolates
		/// from the OfUpper right top corner to the OfLower one.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("OnLineRightTopPoint")]
		public Math.Point this[Double interpolater]
		{
			get
			{
				Math.Point bottom=RightTopPointOfLower;
				Math.Point result=Math.Line.Lerp(RightTopPointOfUpper,bottom,interpolater);

				GC.KeepAlive(this); 
				return result;
			}
		}

		#region 始点;StartPoint

		public virtual Math.Point StartPoint
		{
			get
			{
				// Offsets BasePoint by half the length against Vector, and by half of HeightB and
				// half of HeightA against YVector and Normal. StartPoint and EndPoint therefore
				// lie on the same corner line, Depth apart.
				Math.Point normal=Normal*HeightA*0.5;
				Math.Point yVector=YVector*HeightB*0.5;
				Math.Point vector=Vector*Depth*0.5;

				var result=BasePoint-vector-yVector-normal;

				GC.KeepAlive(this); 
				return result;
			}
		}

		#endregion

		#region 終点;EndPoint

		/// <summary>
		/// 終点を取得します。
		/// </summary>
		public virtual Math.Point EndPoint
		{
			get
			{
				Math.Point normal=Normal*HeightA*0.5;
				Math.Point yVector=YVector*HeightB*0.5;
				Math.Point vector=Vector*Depth*0.5;

				// Same offsets as StartPoint, except along +Vector. GetAnglePositive180 and
				// Stretch use this pair to tell the two ends apart.
				var result=BasePoint+vector-yVector-normal;

				GC.KeepAlive(this); 
				return result;
			}
		}

		#endregion


		public override ViewportClip.CutTypes ClipCutType
		{
			get
			{
				return ViewportClip.CutTypes.Range;
			}
		}


		#region ResetCutLengthLeft

		protected void ResetCutLengthLeft()
		{
			// Normalizes the left cuts (the primitive's "OfUpper" members). A negative cut is
			// folded into the stock: its size is added to the other two cuts and to Depth,
			// BasePoint moves along Vector by half the cut, and the cut becomes 0. For example,
			// top -10, centre 5 and bottom 5 become 0, 15 and 15, Depth grows by 10 and BasePoint
			// moves 5 against Vector.
			Type p=primitive;
			Double t=p.CutTopOfUpper;
			if(t<0)
			{
				p.CutCenterOfUpper=p.CutCenterOfUpper-t;
				p.CutBottomOfUpper=p.CutBottomOfUpper-p.CutTopOfUpper;
				p.Depth=p.Depth-p.CutTopOfUpper;
				// Moving BasePoint by half the depth change keeps BasePoint+Vector*Depth/2 (the
				// EndPoint side) in place, so only the left end moves. Callers take the Backup;
				// these resets write the primitive directly.
				Math.Point baseP=BasePoint+Vector*primitive.CutTopOfUpper/2;
				BasePoint=baseP;
				primitive.CutTopOfUpper=0;
			}

			Double c=p.CutCenterOfUpper;
			if(c<0)
			{
				p.CutTopOfUpper=p.CutTopOfUpper-c;
				p.CutBottomOfUpper=p.CutBottomOfUpper-p.CutCenterOfUpper;
				p.Depth=p.Depth-p.CutCenterOfUpper;
				Math.Point baseP=BasePoint+Vector*primitive.CutCenterOfUpper/2;
				BasePoint=baseP;
				primitive.CutCenterOfUpper=0;
			}

			Double b=p.CutBottomOfUpper;
			if(b<0)
			{
				p.CutTopOfUpper=p.CutTopOfUpper-b;
				p.CutCenterOfUpper=p.CutCenterOfUpper-p.CutBottomOfUpper;
				p.Depth=p.Depth-p.CutBottomOfUpper;
				Math.Point baseP=BasePoint+Vector*primitive.CutBottomOfUpper/2;
				BasePoint=baseP;
				primitive.CutBottomOfUpper=0;
			}

			// When all three cuts are positive, the smallest is taken off all of them and off
			// Depth. For example, 20, 30 and 40 become 0, 10 and 20, Depth shrinks by 20 and
			// BasePoint moves 10 along Vector. Afterwards none of the three is negative and at
			// least one is zero.
			Double t2=p.CutTopOfUpper;
			if(t2>0)
			{
				Double c2=p.CutCenterOfUpper;
				if(c2>0)
				{
					Double b2=p.CutBottomOfUpper;
					if(b2>0)
					{
						if(t2<=c2 && t2<=b2)
						{
							p.Depth=p.Depth-t2;
							p.CutCenterOfUpper=p.CutCenterOfUpper-p.CutTopOfUpper;
							p.CutBottomOfUpper=p.CutBottomOfUpper-p.CutTopOfUpper;
							Math.Point baseP=BasePoint+Vector*primitive.CutTopOfUpper/2;
							BasePoint=baseP;
							primitive.CutTopOfUpper=0;
						}
						else if(c2<=t2 && c2<=b2)
						{
							p.Depth=p.Depth-c2;
							p.CutTopOfUpper=p.CutTopOfUpper-p.CutCenterOfUpper;
							p.CutBottomOfUpper=p.CutBottomOfUpper-p.CutCenterOfUpper;
							Math.Point baseP=BasePoint+Vector*primitive.CutCenterOfUpper/2;
							BasePoint=baseP;
							primitive.CutCenterOfUpper=0;
						}
						else if(b2<=t2 && b2<=c2)
						{
							p.Depth=p.Depth-b2;
							p.CutTopOfUpper=p.CutTopOfUpper-p.CutBottomOfUpper;
							p.CutCenterOfUpper=p.CutCenterOfUpper-p.CutBottomOfUpper;
							Math.Point baseP=BasePoint+Vector*primitive.CutBottomOfUpper/2;
							BasePoint=baseP;
							primitive.CutBottomOfUpper=0;
						}
					}
				}
			}
		}

		#endregion

		#region ResetCutLengthRight

		protected void ResetCutLengthRight()
		{
			// Mirror of ResetCutLengthLeft for the "OfLower" cuts. BasePoint moves the other way,
			// by minus Vector, which keeps BasePoint-Vector*Depth/2 (the StartPoint side) in
			// place.
			Type p=primitive;
			Double t=p.CutTopOfLower;
			if(t<0)
			{
				p.CutCenterOfLower=p.CutCenterOfLower-t;
				p.CutBottomOfLower=p.CutBottomOfLower-p.CutTopOfLower;
				p.Depth=p.Depth-p.CutTopOfLower;
				Math.Point baseP=BasePoint-Vector*primitive.CutTopOfLower/2;
				BasePoint=baseP;
				primitive.CutTopOfLower=0;
			}

			Double c=p.CutCenterOfLower;
			if(c<0)
			{
				p.CutTopOfLower=p.CutTopOfLower-c;
				p.CutBottomOfLower=p.CutBottomOfLower-p.CutCenterOfLower;
				p.Depth=p.Depth-p.CutCenterOfLower;
				Math.Point baseP=BasePoint-Vector*primitive.CutCenterOfLower/2;
				BasePoint=baseP;
				primitive.CutCenterOfLower=0;
			}

			Double b=p.CutBottomOfLower;
			if(b<0)
			{
				p.CutTopOfLower=p.CutTopOfLower-b;
				p.CutCenterOfLower=p.CutCenterOfLower-p.CutBottomOfLower;
				p.Depth=p.Depth-p.CutBottomOfLower;
				Math.Point baseP=BasePoint-Vector*primitive.CutBottomOfLower/2;
				BasePoint=baseP;
				primitive.CutBottomOfLower=0;
			}

			Double t2=p.CutTopOfLower;
			if(t2>0)
			{
				Double c2=p.CutCenterOfLower;
				if(c2>0)
				{
					Double b2=p.CutBottomOfLower;
					if(b2>0)
					{
						if(t2<=c2 && t2<=b2)
						{
							p.Depth=p.Depth-t2;
							p.CutCenterOfLower=p.CutCenterOfLower-p.CutTopOfLower;
							p.CutBottomOfLower=p.CutBottomOfLower-p.CutTopOfLower;
							Math.Point baseP=BasePoint-Vector*primitive.CutTopOfLower/2;
							BasePoint=baseP;
							primitive.CutTopOfLower=0;
						}
						else if(c2<=t2 && c2<=b2)
						{
							p.Depth=p.Depth-c2;
							p.CutTopOfLower=p.CutTopOfLower-p.CutCenterOfLower;
							p.CutBottomOfLower=p.CutBottomOfLower-p.CutCenterOfLower;
							Math.Point baseP=BasePoint-Vector*primitive.CutCenterOfLower/2;
							BasePoint=baseP;
							primitive.CutCenterOfLower=0;
						}
						else if(b2<=t2 && b2<=c2)
						{
							p.Depth=p.Depth-b2;
							p.CutTopOfLower=p.CutTopOfLower-p.CutBottomOfLower;
							p.CutCenterOfLower=p.CutCenterOfLower-p.CutBottomOfLower;
							Math.Point baseP=BasePoint-Vector*primitive.CutBottomOfLower/2;
							BasePoint=baseP;
							primitive.CutBottomOfLower=0;
						}
					}
				}
			}
		}

		#endregion

		#region ResetCutAngleLeft

		protected void ResetCutAngleLeft()
		{
			// Changes only negative angles. The slant's run along the length is tan(-angle) times
			// HeightA for Lower/Upper cuts, times HeightB for Bottom/Top cuts, and the bare
			// tangent for any other type. For example, HeightA 100 with a Lower cut at -30 degrees
			// gives a run of about 57.7, Depth grows by that much, the type becomes Upper and the
			// angle becomes 30.
			Double angle=primitive.CutAngleOfUpper;
			if(angle<0)
			{
				Double diffLength=System.Math.Tan(Angle.ToRadian(-angle));
				if(CutTypeLeft==CutTypeFlag.Lower || CutTypeLeft==CutTypeFlag.Upper)
				{
					diffLength=HeightA*diffLength;
				}
				if(CutTypeLeft==CutTypeFlag.Bottom || CutTypeLeft==CutTypeFlag.Top)
				{
					diffLength=HeightB*diffLength;
				}

				Type p=primitive;
				p.Depth=p.Depth+diffLength;
				// BasePoint moves by -Vector*run/2 while Depth grows by the run, which keeps the
				// EndPoint side in place.
				Math.Point move=-Vector*diffLength/2;
				Math.Point basePoint=BasePoint+move;
				BasePoint=basePoint;

				// The flip goes through the CutTypeLeft setter, which changes only the type for
				// these four values. The angle is negated after the flip.
				if(CutTypeLeft==CutTypeFlag.Lower)
				{
					CutTypeLeft=CutTypeFlag.Upper;
				}
				else if(CutTypeLeft==CutTypeFlag.Upper)
				{
					CutTypeLeft=CutTypeFlag.Lower;
				}
				else if(CutTypeLeft==CutTypeFlag.Bottom)
				{
					CutTypeLeft=CutTypeFlag.Top;
				}
				else if(CutTypeLeft==CutTypeFlag.Top)
				{
					CutTypeLeft=CutTypeFlag.Bottom;
				}

				Type p2=primitive;
				p2.CutAngleOfUpper=-p2.CutAngleOfUpper;
			}
		}

		#endregion

		#region ResetCutAngleRight

		protected void ResetCutAngleRight()
		{
			// Right-end mirror of ResetCutAngleLeft. BasePoint moves by +Vector*run/2, which keeps
			// the StartPoint side in place.
			Double angle=primitive.CutAngleOfLower;
			if(angle<0)
			{
				Double diffLength=System.Math.Tan(Angle.ToRadian(-angle));
				if(CutTypeRight==CutTypeFlag.Lower || CutTypeRight==CutTypeFlag.Upper)
				{
					diffLength=HeightA*diffLength;
				}
				if(CutTypeRight==CutTypeFlag.Bottom || CutTypeRight==CutTypeFlag.Top)
				{
					diffLength=HeightB*diffLength;
				}

				Type p=primitive;
				p.Depth=p.Depth+diffLength;
				Math.Point move=Vector*diffLength/2;
				Math.Point basePoint=BasePoint+move;
				BasePoint=basePoint;

				if(CutTypeRight==CutTypeFlag.Lower)
				{
					CutTypeRight=CutTypeFlag.Upper;
				}
				else if(CutTypeRight==CutTypeFlag.Upper)
				{
					CutTypeRight=CutTypeFlag.Lower;
				}
				else if(CutTypeRight==CutTypeFlag.Bottom)
				{
					CutTypeRight=CutTypeFlag.Top;
				}
				else if(CutTypeRight==CutTypeFlag.Top)
				{
					CutTypeRight=CutTypeFlag.Bottom;
				}

				Type p2=primitive;
				p2.CutAngleOfLower=-p2.CutAngleOfLower;
			}
		}

		#endregion


		#region GetMinSteelLength

		protected Double GetMinSteelLength()
		{
			// Each pair links a left-side Edges slot in the first array to a right-side slot in
			// the second (for example 8 to 0, or 10 to 2). Each line's length is therefore the
			// steel remaining along it between the two end cuts.
			Int32[] lineLIDM0={ 8,9,10,11,27,24,26,25,27,24,26,25,14,18,13,19 };
			Int32[] lineLIDM1={ 0,1,2,3,23,20,22,21,6,16,5,17,23,20,21,22 };

			Double mlength=Double.MaxValue;
			PointArray pl=primitive.Edges;
			Math.Line l=new Math.Line();

			for(Int32 i=0;i<lineLIDM0.Length;i=i+1)
			{
				Math.Point sp=pl[lineLIDM0[i]];
				l.S=sp;
				Math.Point ep=pl[lineLIDM1[i]];
				l.E=ep;
				Math.Point lVector=l.Vector;
				Math.Point yVector=this.Vector;

				// A line pointing more than 90 degrees away from Vector counts as negative,
				// meaning the two end cuts have crossed along it. The minimum over all 16 lines is
				// returned: lengths 900 and 880 give 880, while a reversed line of length 20 gives
				// -20. Callers use a negative result as the overlap to take back.
				if(yVector.Angle(lVector)>90)
				{
					if(mlength>-l.Length())
					{
						mlength=-l.Length();
					}
				}
				else
				{
					if(mlength>l.Length())
					{
						mlength=l.Length();
					}
				}
			}

			GC.KeepAlive(this); 
			return mlength;
		}

		#endregion

		#region GetEdgeLength

		protected Double GetEdgeLength()
		{
			// Depth minus the shortest remaining line is the length taken up by the cuts, and
			// Stretch will not shorten Depth below it. For example, Depth 1000 with a shortest
			// line of 940 gives 60.
			Double minSteelLength=GetMinSteelLength();
			Double edgeLength=Depth-minSteelLength;

			GC.KeepAlive(this); 
			return edgeLength;
		}

		#endregion

		#region GetSelectLine

		/// <summary>
		/// 部材の中心線を対象とした選択線を取得するメソッドです。
		/// </summary>
		/// <returns>部材の中心線を対象とした選択線</returns>
		private Math.Line GetClipBaseLine()
		{
			Type p=primitive;
			// Member axis through BasePoint, extending half of primitive.Depth each way along the
			// primitive Normal. Because Vector is the negated primitive Normal, S lies at
			// BasePoint+Vector*Depth/2 and E at the opposite end.
			Math.Point pv1=p.Normal*(p.Depth*0.5);
			Math.Point baseP1=primitive.BasePoint+pv1;

			Type p2=primitive;
			Math.Point pv2=p2.Normal*(p2.Depth*0.5);
			Math.Point baseP2=primitive.BasePoint-pv2;

			Math.Line result=new Math.Line(baseP2,baseP1);

			GC.KeepAlive(this); 
			return result;
		}


		#endregion

		#region GetPrimitives(描画クリッピング用)

		private PrimitiveList GetPrimitives(
			IDrawingSurface drawingSurface,
			[MarshalAs(UnmanagedType.U1)]bool clipCheck,ref Boolean clipped)
		{
			// Clips the member axis against the viewport clip box and rebuilds primitives for the
			// parts that remain. An empty result gives an empty list, and a result containing SW 0
			// adds the primitive itself unchanged. Otherwise each clipped segment becomes a cloned
			// primitive and clipped is set.
			clipped=false;
			PrimitiveList pl=new PrimitiveList();

			Math.Line clipBaseLine=GetClipBaseLine();

			ViewportClipBox.ClipLineResultList clipLineResult
				=GetClipLineResult(ClipCutType,IsPrivateViewport,clipBaseLine,drawingSurface,clipCheck,ref clipped);
			
			if(clipLineResult.Count==0)
			{
				GC.KeepAlive(this); 
				return pl;
			}
			else if(clipLineResult.ContainsSW(0))
			{
				pl.Add(primitive);
			}
			else
			{
				PointArray pa=primitive.Edges;

				for(Int32 i=0;i<clipLineResult.Count;i=i+1)
				{
					ViewportClipBox.ClipLineResult clpr=clipLineResult[i];
					Math.Line ln=clpr.Line;

					// Each piece starts as a full clone, so its cut settings are kept unless the
					// checks below clear them.
					Type p=(Type)primitive.Clone();

					Int32 sw=clpr.SW;
					// For SW 1 or 3 the S end is reworked. If any right-side slot projects onto
					// the segment behind S (on the -Vector side), S goes back to the member's own
					// +Vector end and the right cut is kept. Otherwise the "OfLower" cut is
					// cleared and S is moved out to the furthest left-side projection beyond it.
					if(sw==1 || sw==3)
					{
						Boolean se=true;
						Int32[] LIDM={ 0,1,2,3,4,5,6,7,16,17,20,21,22,23 };
						for(Int32 j=0;j<LIDM.Length;j=j+1)
						{
							if(!se)	{ break; }
							if(LIDM[j]<0)	{ continue; }
							Int32 pno=LIDM[j];
							if(pno>=pa.Count)	{ continue; }
							Math.Point sp=pa[pno];

							Math.Point cp=ln.Project(sp);
							Double bl=-primitive.Normal.ComponentsOfVector(cp-ln.S);

							if(bl<0)
							{
								se=false;
								Math.Point ps=primitive.Normal*(primitive.Depth*0.5);
								ln.S=(primitive.BasePoint-ps);
							}
						}

						if(se)
						{
							p.CutTypeOfLower=Type.CutTypeFlag.None;
							p.CutTopOfLower=0;
							p.CutCenterOfLower=0;
							p.CutBottomOfLower=0;
							p.CutAngleOfLower=0;

							Int32[] LIDP={ 8,9,10,11,12,13,14,15,18,19,24,25,26,27 };
							for(Int32 j=0;j<LIDP.Length;j=j+1)
							{
								if(LIDP[j]<0)	{ continue; }
								Int32 pno=LIDP[j];
								if(pno>=pa.Count)	{ continue; }
								Math.Point sp=pa[pno];
								Math.Point cp=ln.Project(sp);
								Math.Point vector=cp-ln.S;
								Double bl=primitive.Normal.ComponentsOfVector(vector);

								if(bl<0)
								{
									ln.S=cp;
								}
							}
						}
					}

					sw=clpr.SW;
					// For SW 2 or 3 the E end gets the same treatment, with the lists swapped, the
					// sign reversed and the "OfUpper" cut cleared.
					if(sw==2 || sw==3)
					{
						Boolean se=true;
						Int32[] LIDM={ 8,9,10,11,12,13,14,15,18,19,24,25,26,27 };
						for(Int32 j=0;j<LIDM.Length;j=j+1)
						{
							if(!se)	{ break; }
							if(LIDM[j]<0)	{ continue; }
							Int32 pno=LIDM[j];
							if(pno>=pa.Count)	{ continue; }
							Math.Point sp=pa[pno];

							Math.Point cp=ln.Project(sp);
							Double bl=primitive.Normal.ComponentsOfVector(cp-ln.E);

							if(bl<0)
							{
								se=false;
								Math.Point ps=primitive.Normal*(primitive.Depth*0.5);
								ln.E=(primitive.BasePoint+ps);
							}
						}

						if(se)
						{
							p.CutTypeOfUpper=Type.CutTypeFlag.None;
							p.CutTopOfUpper=0;
							p.CutCenterOfUpper=0;
							p.CutBottomOfUpper=0;
							p.CutAngleOfUpper=0;

							Int32[] LIDP={ 0,1,2,3,4,5,6,7,16,17,20,21,22,23 };
							for(Int32 j=0;j<LIDP.Length;j=j+1)
							{
								if(LIDP[j]<0)	{ continue; }
								Int32 pno=LIDP[j];
								if(pno>=pa.Count)	{ continue; }
								Math.Point sp=pa[pno];
								Math.Point cp=ln.Project(sp);
								Math.Point vector=cp-ln.E;
								Double bl=-primitive.Normal.ComponentsOfVector(vector);

								if(bl<0)
								{
									ln.E=cp;
								}
							}
						}
					}

					// The piece's depth is the reworked segment length. Its BasePoint is the
					// segment midpoint projected onto the line through the original BasePoint
					// along the primitive Normal.
					p.Depth=ln.Length();
					Math.Point mp=ln.Middle;
					Math.Point basePoint=Math.Line.Project(primitive.BasePoint,primitive.BasePoint+primitive.Normal,mp);
					p.BasePoint=basePoint;

					pl.Add(p);
				}

				clipped=true;
			}

			GC.KeepAlive(this); 
			return pl;
		}

		private PrimitiveList GetPrimitives(
			IDrawingSurface drawingSurface,[MarshalAs(UnmanagedType.U1)]bool clipCheck)
		{
			// Overload for callers that do not need to know whether clipping happened.
			Boolean clipped=false;

			return GetPrimitives(drawingSurface,clipCheck,ref clipped);
		}

		#endregion

		#region 補助メソッド
		#region GetAnglePositive180メソッド
		
		private Double GetAnglePositive180(Math.Point vector)
		{
			// Angle between the given vector and the unit direction from EndPoint to StartPoint
			// (that is, -Vector), passed through Angle.Revise and made non-negative. ModifyOnAxis
			// reads a value below 90 as a drag toward the start side and does nothing when the
			// value is near 90.
			Math.Point n,r;
			Double angle;

			r=EndPoint;
			n=(StartPoint-r).UnitVector(); 
			angle=Math.Point.Angle(vector, n);

			Double result=System.Math.Abs(Angle.Revise(angle));

			GC.KeepAlive(this); 
			return result;
		}

		#endregion
		#endregion


		#region 静的メソッド
		#region GetUnitWeightメソッド

		public static Double GetUnitWeight(Double heightA,Double heightB,Double thicknessA,Double thicknessB)
		{
			// Linear search of the C-type rows that needs exact equality on all four sizes. The
			// first matching row's Kg is returned; 0 means no row matched.
			List<ValleLia.Tools.SteelSizeTable.Item> list=ValleLia.Application.SteelSizeTable.CTypeItems;

			Double a=0;

			for(Int32 i=0;i<list.Count;i=i+1)
			{
				if(heightA==list[i].H && heightB==list[i].B &&
					thicknessA==list[i].T1 && thicknessB==list[i].T2)
				{
					a=list[i].Kg;
					break;
				}
			}

			return a;
		}

		#endregion
		#region GetDefaultItemNameLinkText

		public static String GetDefaultItemNameLinkText()
		{
			// Default name format: the "[ " prefix followed by the link text for "Parts.型番" with
			// the "c0" argument.
			String result=ItemNamePrefix+GetLinkText("Parts.型番","c0");

			return result;
		}

		#endregion
		#endregion


//■■■オーバーライドメソッド■■■

		#region EntityType

		public override String EntityType
		{
			get
			{
				// This key also heads the export-selection item name built in GetExpSelItem and
				// serves as the export group name.
				return "General.SteelOfCType.SteelOfCType";
			}
		}

		#endregion
		#region ToolTipMessage;ツールチップメッセージを返します。

		public override String ToolTipMessage
		{
			get
			{
				// The tooltip shows the formatted Route.Weight property.
				PropertyInfo info=Application.PropertyInfos["Route.Weight"];
				var result=GetPropertyText(info,null);

				return result;
			}
		}

		#endregion
		#region EnableGanreProperty
		
		/// <summary>
		/// 集計分類指定プロパティに集計文字列を提供できるかどうかを返します。
		/// 戻り値がtrueの場合、集計分類指定プロパティで、GetAggregateDataメソッド
		/// から文字列の提供を可能にします。
		/// </summary>
		public override Boolean EnableAggregate
		{
			[return:MarshalAs(UnmanagedType.U1)]
			get
			{
				var result=true;

				return result;
			}
		}

		#endregion
		#region EnableZoneProperty
		
		/// <summary>
		/// ゾーンおよび建物プロパティに集計文字列を提供できるかどうかを返します。
		/// 戻り値がtrueの場合、ゾーンおよび建物プロパティで、GetAggregateCustomPropertyZoneData
		/// メソッドから文字列の提供を可能にします。
		/// </summary>
		public override Boolean EnableZoneProperty
		{
			[return:MarshalAs(UnmanagedType.U1)]
			get
			{
				var result=true;

				return result;
			}
		}

		#endregion

		public override AggregateData[] GetAggregateData(AggregateArg arg,AggregateFile aggregateFile)
		{
			// With an aggregate file, this entity contributes only if the file has the Steel.CType
			// group. With no file, it always contributes.
			if(aggregateFile!=null)
			{
				if(!aggregateFile.ContainsGroupKey("Steel.CType"))
				{
					GC.KeepAlive(this); 
					return null;
				}
			}

			AggregateData[] aggregateDataList=new AggregateData[1];

			AggregateDataSteel edsoeD=new AggregateDataSteel();

			aggregateDataList[0]=edsoeD;
			edsoeD.GroupKey="Steel.CType";
			edsoeD.AssortGroup=GetAggregateGroupName("Steel","Steel.CType");

			Layer layer=FindLayer(LayerID);

			// Layer name is empty when LayerID finds no layer.
			String lname="";
			if(layer!=null)
			{
				lname=layer.Name;
			}
			edsoeD.Layer=lname;
			edsoeD.Floor=BaseFloorName;
			edsoeD.Item="溝形鋼";
			edsoeD.Size=SteelSize;
			// The length is Depth rounded to two decimals, while the aggregated value is the
			// unrounded Weight.
			edsoeD.Length=Calc.Round(Depth,2);

			SetAggregateCustomPropertyZoneData(arg,edsoeD);

			edsoeD.Value=Weight;

			GC.KeepAlive(this); 
			return aggregateDataList;
		}

		public override DbEntity Clone()
		{
			// Creates a new instance with its own primitive, then Copy fills the base data and
			// this class's fields.
			SteelOfCType result=new SteelOfCType();
			((DbEntity)result).Copy(this);

			return result;
		}

		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);

			// The primitive, unit weight and floor name are copied only when the source is a
			// SteelOfCType; any other source gets only the base copy.
			SteelOfCType src=sourceEntity as SteelOfCType;
			if(src!=null)
			{
				primitive.Copy(src.primitive);
				unitWeight=src.unitWeight;
				baseFloorName=src.baseFloorName;
			}
		}

		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);

			// Primitive data is read with an empty key prefix, then the entity's UnitWeight and
			// BaseFloorName keys. Write uses the same keys, so the two methods must be changed
			// together.
			primitive.Read(reader,"");

			reader.ReadDouble("UnitWeight",ref unitWeight);
			reader.ReadString("BaseFloorName",ref baseFloorName);

			GC.KeepAlive(this); 
		}

		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);

			primitive.Write(writer,"");

			writer.WriteDouble("UnitWeight",unitWeight);
			writer.WriteString("BaseFloorName",baseFloorName);

			GC.KeepAlive(this); 
		}
		#region パラメタ制御共通メソッド
		#region GetParameterメソッド

		/// <summary>
		/// 指定した名前のパラメタの値を文字列で返します。
		/// </summary>
		/// <param name="name">取得するパラメタの名前</param>
		/// <param name="value">取得するパラメタの値</param>
		/// <returns>指定した名前のパラメタが有効かどうか</returns>
		[return:MarshalAs(UnmanagedType.U1)]
		public override Boolean GetParameter(String name,ref String value)
		{
			// The base class answers shared names first. Other names are matched after
			// normalization by StringConvert.GetParameterName, and an unknown name returns false.
			if(base.GetParameter(name,ref value))
			{
				return true;
			}

			String parameterName=StringConvert.GetParameterName(name);

			if(parameterName=="Normal")
			{
				Math.Point a=Normal;
				value=a.ToString();
			}
			else if(parameterName=="Vector")
			{
				Math.Point a=Vector;
				value=a.ToString();
			}
			else if(parameterName=="YVector")
			{
				Math.Point a=YVector;
				value=a.ToString();
			}
			else if(parameterName=="PenColor")
			{
				Int16 a=PenColor;
				value=a.ToString();
			}
			else if(parameterName=="PenWidth")
			{
				Int16 a=PenWidth;
				value=a.ToString();
			}
			else if(parameterName=="PenPattern")
			{
				Int16 a=PenPattern;
				value=a.ToString();
			}
			else if(parameterName=="HatchStyleType")
			{
				Int16 a=HatchStyleType;
				value=a.ToString();
			}
			else if(parameterName=="HatchPitch")
			{
				Single a=HatchPitch;
				value=a.ToString();
			}
			else if(parameterName=="HatchWidth")
			{
				Int16 a=HatchWidth;
				value=a.ToString();
			}
			else if(parameterName=="Paint")
			{
				var a=Paint;
				value=a.ToString();
			}
			else if(parameterName=="CGColor")
			{
				UInt32 a=CGColor;
				value=a.ToString();
			}
			else if(parameterName=="Length")
			{
				// Length reports Depth, the bounding-box length.
				Double a=Depth;
				value=a.ToString();
			}
			else if(parameterName=="SizeT1")
			{
				// The parameter names SizeT1, SizeT2, SizeA and SizeB map to ThicknessA,
				// ThicknessB, HeightA and HeightB.
				Double a=ThicknessA;
				value=a.ToString();
			}
			else if(parameterName=="SizeT2")
			{
				Double a=ThicknessB;
				value=a.ToString();
			}
			else if(parameterName=="SizeA")
			{
				Double a=HeightA;
				value=a.ToString();
			}
			else if(parameterName=="SizeB")
			{
				Double a=HeightB;
				value=a.ToString();
			}
			else if(parameterName=="Weight")
			{
				Double a=Weight;
				value=a.ToString();
			}
			else if(parameterName=="Height")
			{
				// Height values are rounded with Calc.RoundEntity before they are formatted.
				Double a=Calc.RoundEntity(Interval);
				value=a.ToString();
			}
			else if(parameterName=="Height_NoCommand")
			{
				Double a=Calc.RoundEntity(Interval);
				value=a.ToString();
			}
			else if(parameterName=="TopHeight")
			{
				Double a=Calc.RoundEntity(IntervalFromTop);
				value=a.ToString();
			}
			else if(parameterName=="BottomHeight")
			{
				Double a=Calc.RoundEntity(IntervalFromBottom);
				value=a.ToString();
			}
			else if(parameterName=="Height_Meter")
			{
				// The _Meter variants scale the rounded value by 0.001, so 2500 gives 2.5.
				Double a=Calc.RoundEntity(Interval)*0.001;
				value=a.ToString();
			}
			else if(parameterName=="TopHeight_Meter")
			{
				Double a=Calc.RoundEntity(IntervalFromTop)*0.001;
				value=a.ToString();
			}
			else if(parameterName=="BottomHeight_Meter")
			{
				Double a=Calc.RoundEntity(IntervalFromBottom)*0.001;
				value=a.ToString();
			}
			else if(parameterName=="BaseFloorName")
			{
				value=BaseFloorName;
			}
			else if(parameterName=="CutTypeRightOfH")
			{
				// Cut types are written as enum names, which SetParameter parses back with ToEnum.
				value=CutTypeRight.ToString();
			}
			else if(parameterName=="CutAngleRight")
			{
				Double a=CutAngleRight;
				value=a.ToString();
			}
			else if(parameterName=="CutRightOfFlange1")
			{
				// The Flange1, Web and Flange2 names map to the Upper, Middle and Lower cut
				// properties of each end.
				Double a=CutRightOfUpper;
				value=a.ToString();
			}
			else if(parameterName=="CutRightOfWeb")
			{
				Double a=CutRightOfMiddle;
				value=a.ToString();
			}
			else if(parameterName=="CutRightOfFlange2")
			{
				Double a=CutRightOfLower;
				value=a.ToString();
			}
			else if(parameterName=="CutTypeLeftOfH")
			{
				value=CutTypeLeft.ToString();
			}
			else if(parameterName=="CutAngleLeft")
			{
				Double a=CutAngleLeft;
				value=a.ToString();
			}
			else if(parameterName=="CutLeftOfFlange1")
			{
				Double a=CutLeftOfUpper;
				value=a.ToString();
			}
			else if(parameterName=="CutLeftOfWeb")
			{
				Double a=CutLeftOfMiddle;
				value=a.ToString();
			}
			else if(parameterName=="CutLeftOfFlange2")
			{
				Double a=CutLeftOfLower;
				value=a.ToString();
			}
			else if(parameterName=="HaveBrokenLine")
			{
				Boolean a=HaveBrokenLine;
				value=a.ToString();
			}
			else if(parameterName=="OldFormatedSize")
			{//互換用
				// OldFormatedSize, FormatedSize, PartsItemName and 型番 all return FormatedSize.
				value=FormatedSize;
			}
			else if(parameterName=="FormatedSize")
			{
				value=FormatedSize;
			}
			else if(parameterName=="PartsItemName")
			{
				value=FormatedSize;
			}
			else if(parameterName=="SteelSizeC")
			{
				value=SteelSize;
			}
			else if(parameterName=="名称")
			{
				value=FormatedItemName;
			}
			else if(parameterName=="型番")
			{
				value=FormatedSize;
			}
			else if(parameterName=="BasePoint")
			{
				Math.Point p=BasePoint;
				value=p.ToString();
			}
			else if(parameterName=="LeftTopPointOfLower")
			{
				Math.Point p=LeftTopPointOfLower;
				value=p.ToString();
			}
			else if(parameterName=="LeftBottomPointOfLower")
			{
				Math.Point p=LeftBottomPointOfLower;
				value=p.ToString();
			}
			else if(parameterName=="RightTopPointOfLower")
			{
				Math.Point p=RightTopPointOfLower;
				value=p.ToString();
			}
			else if(parameterName=="RightBottomPointOfLower")
			{
				Math.Point p=RightBottomPointOfLower;
				value=p.ToString();
			}
			else if(parameterName=="LeftTopPointOfUpper")
			{
				Math.Point p=LeftTopPointOfUpper;
				value=p.ToString();
			}
			else if(parameterName=="LeftBottomPointOfUpper")
			{
				Math.Point p=LeftBottomPointOfUpper;
				value=p.ToString();
			}
			else if(parameterName=="RightTopPointOfUpper")
			{
				Math.Point p=RightTopPointOfUpper;
				value=p.ToString();
			}
			else if(parameterName=="RightBottomPointOfUpper")
			{
				Math.Point p=RightBottomPointOfUpper;
				value=p.ToString();
			}
			else if(parameterName=="BottomPointOfUpper")
			{
				Math.Point p=BottomPointOfUpper;
				value=p.ToString();
			}
			else if(parameterName=="TopPointOfLower")
			{
				Math.Point p=TopPointOfLower;
				value=p.ToString();
			}
			else if(parameterName=="BottomPointOfLower")
			{
				Math.Point p=BottomPointOfLower;
				value=p.ToString();
			}
			else if(parameterName=="LeftPoint")
			{
				Math.Point p=LeftPoint;
				value=p.ToString();
			}
			else if(parameterName=="RightPoint")
			{
				Math.Point p=RightPoint;
				value=p.ToString();
			}
			else
			{
				// The remaining names carry a bracketed ratio, read by GetParameterBracketToDouble
				// with 0 as the default, and interpolate between two fixed Edges slots. The slot
				// pairs match the lines registered in CreateSearchPoints.
				Double ix=StringConvert.GetParameterBracketToDouble(name,0);
				PointArray ed=primitive.Edges;

				if(parameterName=="OnLineLeftOfUpper")
				{
					Math.Point right=ed[8];
					Math.Point p=Math.Line.Lerp(ed[9],right,ix);
					value=p.ToString();
				}
				else if(parameterName=="OnLineLeftOfUpperIn")
				{
					Math.Point right=ed[15];
					Math.Point p=Math.Line.Lerp(ed[18],right,ix);
					value=p.ToString();
				}
				else if(parameterName=="OnLineLeftOfLower")
				{
					Math.Point right=ed[11];
					Math.Point p=Math.Line.Lerp(ed[10],right,ix);
					value=p.ToString();
				}
				else if(parameterName=="OnLineLeftOfLowerIn")
				{
					Math.Point right=ed[12];
					Math.Point p=Math.Line.Lerp(ed[19],right,ix);
					value=p.ToString();
				}
				else if(parameterName=="OnLineRightOfUpper")
				{
					Math.Point right=ed[0];
					Math.Point p=Math.Line.Lerp(ed[1],right,ix);
					value=p.ToString();
				}
				else if(parameterName=="OnLineRightOfUpperIn")
				{
					Math.Point right=ed[7];
					Math.Point p=Math.Line.Lerp(ed[16],right,ix);
					value=p.ToString();
				}
				else if(parameterName=="OnLineRightOfLower")
				{
					Math.Point right=ed[3];
					Math.Point p=Math.Line.Lerp(ed[2],right,ix);
					value=p.ToString();
				}
				else if(parameterName=="OnLineRightOfLowerIn")
				{
					Math.Point right=ed[4];
					Math.Point p=Math.Line.Lerp(ed[17],right,ix);
					value=p.ToString();
				}
				else if(parameterName=="OnLineRightOfMiddleBottom")
				{
					Math.Point right=ed[3];
					Math.Point p=Math.Line.Lerp(ed[0],right,ix);
					value=p.ToString();
				}
				else if(parameterName=="OnLineRightOfMiddleCenterB")
				{
					Math.Point right=ed[22];
					Math.Point p=Math.Line.Lerp(ed[23],right,ix);
					value=p.ToString();
				}
				else if(parameterName=="OnLineRightOfMiddleCenterT")
				{
					Math.Point right=ed[21];
					Math.Point p=Math.Line.Lerp(ed[20],right,ix);
					value=p.ToString();
				}
				else if(parameterName=="OnLineRightOfMiddleTop")
				{
					Math.Point right=ed[2];
					Math.Point p=Math.Line.Lerp(ed[1],right,ix);
					value=p.ToString();
				}
				else if(parameterName=="OnLineLeftOfMiddleBottom")
				{
					Math.Point right=ed[11];
					Math.Point p=Math.Line.Lerp(ed[8],right,ix);
					value=p.ToString();
				}
				else if(parameterName=="OnLineLeftOfMiddleCenterB")
				{
					Math.Point right=ed[26];
					Math.Point p=Math.Line.Lerp(ed[27],right,ix);
					value=p.ToString();
				}
				else if(parameterName=="OnLineLeftOfMiddleCenterT")
				{
					Math.Point right=ed[25];
					Math.Point p=Math.Line.Lerp(ed[24],right,ix);
					value=p.ToString();
				}
				else if(parameterName=="OnLineLeftOfMiddleTop")
				{
					Math.Point right=ed[10];
					Math.Point p=Math.Line.Lerp(ed[9],right,ix);
					value=p.ToString();
				}
				else if(parameterName=="OnLineCenterOfUpperB")
				{
					Math.Point right=ed[23];
					Math.Point p=Math.Line.Lerp(ed[27],right,ix);
					value=p.ToString();
				}
				else if(parameterName=="OnLineCenterOfUpperT")
				{
					Math.Point right=ed[20];
					Math.Point p=Math.Line.Lerp(ed[24],right,ix);
					value=p.ToString();
				}
				else if(parameterName=="OnLineCenterOfLowerB")
				{
					Math.Point right=ed[22];
					Math.Point p=Math.Line.Lerp(ed[26],right,ix);
					value=p.ToString();
				}
				else if(parameterName=="OnLineCenterOfLowerT")
				{
					Math.Point right=ed[21];
					Math.Point p=Math.Line.Lerp(ed[25],right,ix);
					value=p.ToString();
				}
				else if(parameterName=="OnLineBottomOfLower")
				{
					Math.Point right=ed[3];
					Math.Point p=Math.Line.Lerp(ed[11],right,ix);
					value=p.ToString();
				}
				else if(parameterName=="OnLineBottomOfLowerIn")
				{
					Math.Point right=ed[4];
					Math.Point p=Math.Line.Lerp(ed[12],right,ix);
					value=p.ToString();
				}
				else if(parameterName=="OnLineTopOfLower")
				{
					Math.Point right=ed[2];
					Math.Point p=Math.Line.Lerp(ed[10],right,ix);
					value=p.ToString();
				}
				else if(parameterName=="OnLineTopOfLowerIn")
				{
					Math.Point right=ed[17];
					Math.Point p=Math.Line.Lerp(ed[19],right,ix);
					value=p.ToString();
				}
				else if(parameterName=="OnLineBottomOfUpper")
				{
					Math.Point right=ed[0];
					Math.Point p=Math.Line.Lerp(ed[8],right,ix);
					value=p.ToString();
				}
				else if(parameterName=="OnLineBottomOfUpperIn")
				{
					Math.Point right=ed[7];
					Math.Point p=Math.Line.Lerp(ed[15],right,ix);
					value=p.ToString();
				}
				else if(parameterName=="OnLineTopOfUpper")
				{
					Math.Point right=ed[1];
					Math.Point p=Math.Line.Lerp(ed[9],right,ix);
					value=p.ToString();
				}
				else if(parameterName=="OnLineTopOfUpperIn")
				{
					Math.Point right=ed[16];
					Math.Point p=Math.Line.Lerp(ed[18],right,ix);
					value=p.ToString();
				}
				else
				{
					// No name matched, so the parameter is unknown.
					GC.KeepAlive(this); 
					return false;
				}
			}

			return true;
		}

		#endregion
		#region SetParameterメソッド

		/// <summary>
		/// 指定した名前のパラメタに値を文字列で設定します。
		/// </summary>
		/// <param name="name">値を設定するパラメタの名前</param>
		/// <param name="value">値を設定するパラメタの値</param>
		/// <returns>指定したパラメタの名前への値の設定が成功したかどうか</returns>
		[return:MarshalAs(UnmanagedType.U1)]
		public override Boolean SetParameter(String name,String value)
		{
			// Unlike GetParameter, names are compared exactly as given, without GetParameterName
			// normalization. Read-only values such as Normal, Weight and the corner points are not
			// accepted and return false.
			if(base.SetParameter(name,value))
			{
				return true;
			}

			if(name=="Vector")
			{
				Math.Point v=Math.Point.Parse(value);
				Vector=v;
			}
			else if(name=="YVector")
			{
				Math.Point v=Math.Point.Parse(value);
				YVector=v;
			}
			else if(name=="PenColor")
			{
				PenColor=StringConvert.ToInt16(value);
			}
			else if(name=="PenWidth")
			{
				PenWidth=StringConvert.ToInt16(value);
			}
			else if(name=="PenPattern")
			{
				PenPattern=StringConvert.ToInt16(value);
			}
			else if(name=="HatchStyleType")
			{
				HatchStyleType=StringConvert.ToInt16(value);
			}
			else if(name=="HatchPitch")
			{
				HatchPitch=StringConvert.ToSingle(value);
			}
			else if(name=="HatchWidth")
			{
				HatchWidth=StringConvert.ToInt16(value);
			}
			else if(name=="Paint")
			{
				Paint=StringConvert.ToEnum<PaintFlags>(value);
			}
			else if(name=="CGColor")
			{
				CGColor=StringConvert.ToUInt32(value);
			}
			else if(name=="Length")
			{
				// Each value goes through its property setter, so rounding, Backup, the
				// unit-weight lookup and the cut resets apply just as they do for direct edits.
				Depth=StringConvert.ToDouble(value);
			}
			else if(name=="SizeT1")
			{
				ThicknessA=StringConvert.ToDouble(value);
			}
			else if(name=="SizeT2")
			{
				ThicknessB=StringConvert.ToDouble(value);
			}
			else if(name=="SizeA")
			{
				HeightA=StringConvert.ToDouble(value);
			}
			else if(name=="SizeB")
			{
				HeightB=StringConvert.ToDouble(value);
			}
			else if(name=="Height")
			{
				Interval=StringConvert.ToDouble(value);
			}
			else if(name=="Height_NoCommand")
			{
				Interval=StringConvert.ToDouble(value);
			}
			else if(name=="TopHeight")
			{
				IntervalFromTop=StringConvert.ToDouble(value);
			}
			else if(name=="BottomHeight")
			{
				IntervalFromBottom=StringConvert.ToDouble(value);
			}
			else if(name=="BaseFloorName")
			{
				BaseFloorName=value;
			}
			else if(name=="SteelSizeC")
			{
				// SteelSizeC parses a full size string through SteelSize, which sets all four
				// dimensions and then UnitWeight.
				SteelSize=value;
			}
			else if(name=="CutTypeRightOfH")
			{
				CutTypeRight=StringConvert.ToEnum<CutTypeFlag>(value);
			}
			else if(name=="CutAngleRight")
			{
				CutAngleRight=StringConvert.ToDouble(value);
			}
			else if(name=="CutRightOfFlange1")
			{
				CutRightOfUpper=StringConvert.ToDouble(value);
			}
			else if(name=="CutRightOfWeb")
			{
				CutRightOfMiddle=StringConvert.ToDouble(value);
			}
			else if(name=="CutRightOfFlange2")
			{
				CutRightOfLower=StringConvert.ToDouble(value);
			}
			else if(name=="CutTypeLeftOfH")
			{
				CutTypeLeft=StringConvert.ToEnum<CutTypeFlag>(value);
			}
			else if(name=="CutAngleLeft")
			{
				CutAngleLeft=StringConvert.ToDouble(value);
			}
			else if(name=="CutLeftOfFlange1")
			{
				CutLeftOfUpper=StringConvert.ToDouble(value);
			}
			else if(name=="CutLeftOfWeb")
			{
				CutLeftOfMiddle=StringConvert.ToDouble(value);
			}
			else if(name=="CutLeftOfFlange2")
			{
				CutLeftOfLower=StringConvert.ToDouble(value);
			}
			else if(name=="HaveBrokenLine")
			{
				HaveBrokenLine=StringConvert.ToBoolean(value);
			}
			else if(name=="BasePoint")
			{
				Math.Point p=Math.Point.Parse(value);
				BasePoint=p;
			}
			else
			{
				GC.KeepAlive(this); 
				return false;
			}

			return true;
		}

		#endregion
		#region CheckParametersメソッド

		[return:MarshalAs(UnmanagedType.U1)]
		public override Boolean CheckParameters(StringCollection errs)
		{
			//正常設定は'true';異常設定は'false'
			Boolean result=true;

			//長さが'0'の場合、「長さに0以下の数値は指定できません」のエラーメッセージを表示
			if(Depth<0.01)
			{
				// Every check runs, even after one has failed, and each failure adds one message
				// when errs is given. errs may be null when only the result is wanted.
				result=false;
				if(errs!=null)
				{
					errs.Add("長さに0以下の数値は指定できません");
				}
			}

			//サイズt1が'0'の場合、「サイズt1に0以下の数値は指定できません」のエラーメッセージを表示
			if(ThicknessA<0.01)
			{
				result=false;
				if(errs!=null)
				{
					errs.Add("サイズt1に0以下の数値は指定できません");
				}
			}

			//サイズt2が'0'の場合、「サイズt2に0以下の数値は指定できません」のエラーメッセージを表示
			if(ThicknessB<0.01)
			{
				result=false;
				if(errs!=null)
				{
					errs.Add("サイズt2に0以下の数値は指定できません");
				}
			}

			//サイズAが'0'の場合、「サイズAに0以下の数値は指定できません」のエラーメッセージを表示
			if(HeightA<0.01)
			{
				result=false;
				if(errs!=null)
				{
					errs.Add("サイズAに0以下の数値は指定できません");
				}
			}

			//サイズBが'0'の場合、「サイズBに0以下の数値は指定できません」のエラーメッセージを表示
			if(HeightB<0.01)
			{
				result=false;
				if(errs!=null)
				{
					errs.Add("サイズBに0以下の数値は指定できません");
				}
			}


			// Size A must be at least twice t2 and size B at least t1, the same floors that
			// MeasureMove and ModifyOnAxis clamp to. For example, A 10 with t2 6 fails because 10
			// < 12.
			Double ths=ThicknessB*2;
			if(HeightA<ths)
			{
				result=false;
				if(errs!=null)
				{
					errs.Add("サイズAとサイズt2の関係は、サイズAがサイズt2の二倍以上である必要があります");
				}
			}

			if(HeightB<ThicknessA)
			{
				result=false;
				if(errs!=null)
				{
					errs.Add("サイズBとサイズt1の関係は、サイズBがサイズt1以上である必要があります");
				}
			}

			//傾き角度が'75以上'の場合、「傾き角度に75より大きい数値は指定できません」のエラーメッセージを表示
			if(CutAngleLeft>75 || CutAngleRight>75)
			{
				// The 75-degree limit matches the clamp used in ModifyAngle.
				result=false;
				if(errs!=null)
				{
					errs.Add("傾き角度に75より大きい数値は指定できません");
				}
			}

			GC.KeepAlive(this); 
			return result;
		}

		#endregion
		#region GetParameterNamesOfParameterLinkメソッド
		
		/// <summary>
		/// 指定した条件パターンファイルエディターのパラメタ規約名を返します。
		/// </summary>
		/// <returns>パラメタの名前のコレクション</returns>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			// Returns the same Design, Route, EdgeCut, Display and FormatedString IDs as
			// GetPropertyIDs, without Geometry.BasePoint.
			StringCollection result=base.GetParameterNamesOfParameterLink();

			//Design
			result.Add("Design.PenColor");
			result.Add("Design.PenWidth");
			result.Add("Design.PenPattern");
			result.Add("Design.HatchStyleType");
			result.Add("Design.HatchPitch");
			result.Add("Design.HatchWidth");
			result.Add("Design.Paint");
			result.Add("Design.CGColor");

			//Route
			result.Add("Route.Length");
			result.Add("Route.Height_NoCommand");
			result.Add("Route.TopHeight");
			result.Add("Route.BottomHeight");
			result.Add("Route.BaseFloorName");
			result.Add("Route.Weight");
			result.Add("Route.SteelSizeC");

			//EdgeCut
			result.Add("EdgeCut.CutTypeLeftOfH");
			result.Add("EdgeCut.CutAngleLeft");
			result.Add("EdgeCut.CutLeftOfFlange1");
			result.Add("EdgeCut.CutLeftOfWeb");
			result.Add("EdgeCut.CutLeftOfFlange2");
			result.Add("EdgeCut.CutTypeRightOfH");
			result.Add("EdgeCut.CutAngleRight");
			result.Add("EdgeCut.CutRightOfFlange1");
			result.Add("EdgeCut.CutRightOfWeb");
			result.Add("EdgeCut.CutRightOfFlange2");

			//Display
			result.Add("Display.HaveBrokenLine");

			//FormatedString
			result.Add("FormatedString.FormatedSize");

			GC.KeepAlive(this); 
			return result;
		}

		#endregion
		#endregion

		#region GetPropertyIDsメソッド

		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			StringCollection result=base.GetPropertyIDs(arg);

			result.Add("Design.PenColor");
			result.Add("Design.PenWidth");
			result.Add("Design.PenPattern");
			result.Add("Design.HatchStyleType");
			result.Add("Design.HatchPitch");
			result.Add("Design.HatchWidth");
			result.Add("Design.Paint");
			result.Add("Design.CGColor");

			result.Add("Route.Length");
			result.Add("Route.Height_NoCommand");
			result.Add("Route.TopHeight");
			result.Add("Route.BottomHeight");
			result.Add("Route.BaseFloorName");
			result.Add("Route.Weight");
			result.Add("Route.SteelSizeC");

			result.Add("EdgeCut.CutTypeLeftOfH");
			result.Add("EdgeCut.CutAngleLeft");
			result.Add("EdgeCut.CutLeftOfFlange1");
			result.Add("EdgeCut.CutLeftOfWeb");
			result.Add("EdgeCut.CutLeftOfFlange2");
			result.Add("EdgeCut.CutTypeRightOfH");
			result.Add("EdgeCut.CutAngleRight");
			result.Add("EdgeCut.CutRightOfFlange1");
			result.Add("EdgeCut.CutRightOfWeb");
			result.Add("EdgeCut.CutRightOfFlange2");

			result.Add("Display.HaveBrokenLine");

			result.Add("FormatedString.FormatedSize");

			// The property list also exposes BasePoint, which the parameter-link list does not.
			result.Add("Geometry.BasePoint");

			GC.KeepAlive(this); 
			return result;
		}

		#endregion
		#region GetMeasureIDsメソッド

		public override StringCollection GetMeasureIDs(GetMeasureIDsArg arg)
		{
			// Four line names for dimensions; GetParameter resolves each of them with a bracketed
			// ratio.
			StringCollection result=new StringCollection();

			//■長さ「間の寸法」の算出想定位置のID返却
			result.Add("Line."+"OnLineTopOfUpper");//寸法1

			result.Add("Line."+"OnLineBottomOfUpper");//寸法2

			result.Add("Line."+"OnLineTopOfLower");//寸法3

			result.Add("Line."+"OnLineBottomOfLower");//寸法4

			GC.KeepAlive(this); 
			return result;
		}

		#endregion
		#region パーツリスト出力関係

		#region CreateDrawEntity
		
		/// <summary>
		/// 図形エンティティを作成します。
		/// </summary>
		/// <param name="drawingSurface">図形を構成する線などの外観表示を検討する描画面への参照</param>
		/// <returns>3次元図形が作られなかった場合は、'null'</returns>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			DrawEntity entity=CreateBasicDrawEntity(drawingSurface);

			// With no basic entity there is nothing to draw.
			if(entity==null)
			{
				return null;
			}

			// penColor stays the default Color unless CheckMode supplies a check colour based on
			// BasePoint.
			System.Drawing.Color penColor=new System.Drawing.Color();

			if(CheckMode)
			{
				Math.Point bp=BasePoint;
				penColor=GetDisplayCheckColor(bp);
			}

			Boolean clipped=false;
			// Clipping is checked only when the entity is not shown in a temporary colour.
			Boolean clipCheck=(!(entity.TemporaryColor));
			PrimitiveList primitiveList=GetPrimitives(drawingSurface,clipCheck,ref clipped);

			// When clipping removed part of the member and the surface asks for it, a second
			// GetPrimitives call with clipCheck false supplies overlay pieces. These are drawn
			// with HL_NoneHiddenLine and pen colour 1000, before the clipped pieces.
			if(clipped && IsShowClipped(drawingSurface))
			{
				IEnumerator ie=GetPrimitives(drawingSurface,false).GetEnumerator();
				if(ie.MoveNext())
				{
					do
					{
						// The overlay uses clones so that its colour change never reaches the
						// primitives GetPrimitives returned, one of which can be this entity's own
						// primitive.
						Primitive d=((Primitive)ie.Current).Clone();
						d.HL_NoneHiddenLine=true;
						d.SetPenColor((Int16)1000);

						d.AddDrawItemsToDrawEntity(entity,drawingSurface);
					}while(ie.MoveNext());
				}
			}

			IEnumerator ieDrawItems=primitiveList.GetEnumerator();
			Primitive p;
			if(ieDrawItems.MoveNext())
			{
				do
				{
					p=((Primitive)ieDrawItems.Current);

					// Each piece is passed through GetDrawingsComparisonAndCheckModePrimitive with
					// the check colour before its draw items are added.
					Primitive cpDIM=GetDrawingsComparisonAndCheckModePrimitive(p,penColor);
					cpDIM.AddDrawItemsToDrawEntity(entity,drawingSurface);
				}
				while(ieDrawItems.MoveNext());
			}

			GC.KeepAlive(this); 
			return entity;
		}

		#endregion
		#region GetExportPrimitives

		/// <summary>
		/// 出力プリミティブを取得します。
		/// </summary>
		/// <param name="drawingSurface">描画面への参照</param>
		public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface)
		{
			ExportPrimitives exportPrimitives=CreateBasicExportPrimitives(drawingSurface);

			if(exportPrimitives==null)
			{
				return null;
			}

			System.Drawing.Color penColor=new System.Drawing.Color();

			if(CheckMode)
			{
				Math.Point bp=BasePoint;
				penColor=GetDisplayCheckColor(bp);
			}

			// Export always checks clipping. Pieces are cloned so that recolouring in CheckMode
			// never touches this entity's own primitive.
			IEnumerator ieDrawItems=GetPrimitives(drawingSurface,true).GetEnumerator();
			while(ieDrawItems.MoveNext())
			{
				Primitive p=((Primitive)ieDrawItems.Current).Clone();

				if(CheckMode)
				{
					p.SetPenColor(penColor);
				}

				exportPrimitives.Add(p);
			}

			GC.KeepAlive(this); 
			return exportPrimitives;
		}

		#endregion
		#endregion

		#region CreateSearchPoints
		
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			SearchPoints searchPoints=new SearchPoints();

			{//■長さ無しの値を取得するパラメタ(数値)

				// Named snap points. The names match GetParameter keys, so a picked point can
				// later be read back by name.
				searchPoints.AddPoint(
					"RightTopPointOfLower",RightTopPointOfLower,drawingSurface);
				searchPoints.AddPoint(
					"RightBottomPointOfLower",RightBottomPointOfLower,drawingSurface);
				searchPoints.AddPoint(
					"LeftTopPointOfLower",LeftTopPointOfLower,drawingSurface);
				searchPoints.AddPoint(
					"LeftBottomPointOfLower",LeftBottomPointOfLower,drawingSurface);

				searchPoints.AddPoint(
					"RightTopPointOfUpper",RightTopPointOfUpper,drawingSurface);
				searchPoints.AddPoint(
					"RightBottomPointOfUpper",RightBottomPointOfUpper,drawingSurface);
				searchPoints.AddPoint(
					"LeftTopPointOfUpper",LeftTopPointOfUpper,drawingSurface);
				searchPoints.AddPoint(
					"LeftBottomPointOfUpper",LeftBottomPointOfUpper,drawingSurface);

				searchPoints.AddPoint("LeftPoint",LeftPoint,drawingSurface);
				searchPoints.AddPoint("RightPoint",RightPoint,drawingSurface);
			}

			{//■指定座標を得る補間直線(数値)

				PointArray ps=primitive.Edges;

				// The line endpoints use the same Edges slot pairs as the OnLine branch of
				// GetParameter.
				searchPoints.AddOnLine("OnLineRightOfLower",
					new Math.Line(ps[2],ps[3]),drawingSurface);
				searchPoints.AddOnLine("OnLineTopOfLower",
					new Math.Line(ps[10],ps[2]),drawingSurface);
				searchPoints.AddOnLine("OnLineLeftOfLower",
					new Math.Line(ps[10],ps[11]),drawingSurface);
				searchPoints.AddOnLine("OnLineBottomOfLower",
					new Math.Line(ps[11],ps[3]),drawingSurface);

				searchPoints.AddOnLine("OnLineRightOfUpper",
					new Math.Line(ps[1],ps[0]),drawingSurface);
				searchPoints.AddOnLine("OnLineTopOfUpper",
					new Math.Line(ps[9],ps[1]),drawingSurface);
				searchPoints.AddOnLine("OnLineLeftOfUpper",
					new Math.Line(ps[9],ps[8]),drawingSurface);
				searchPoints.AddOnLine("OnLineBottomOfUpper",
					new Math.Line(ps[8],ps[0]),drawingSurface);

				searchPoints.AddOnLine("OnLineRightOfMiddleBottom",
					new Math.Line(ps[0],ps[3]),drawingSurface);
				searchPoints.AddOnLine("OnLineRightOfMiddleTop",
					new Math.Line(ps[1],ps[2]),drawingSurface);
				searchPoints.AddOnLine("OnLineLeftOfMiddleTop",
					new Math.Line(ps[9],ps[10]),drawingSurface);
				searchPoints.AddOnLine("OnLineLeftOfMiddleBottom",
					new Math.Line(ps[8],ps[11]),drawingSurface);

				searchPoints.AddOnLine("OnLineRightOfLowerIn",
					new Math.Line(ps[17],ps[4]),drawingSurface);
				searchPoints.AddOnLine("OnLineTopOfLowerIn",
					new Math.Line(ps[19],ps[17]),drawingSurface);
				searchPoints.AddOnLine("OnLineLeftOfLowerIn",
					new Math.Line(ps[19],ps[12]),drawingSurface);
				searchPoints.AddOnLine("OnLineBottomOfLowerIn",
					new Math.Line(ps[12],ps[4]),drawingSurface);

				searchPoints.AddOnLine("OnLineRightOfUpperIn",
					new Math.Line(ps[16],ps[7]),drawingSurface);
				searchPoints.AddOnLine("OnLineTopOfUpperIn",
					new Math.Line(ps[18],ps[16]),drawingSurface);
				searchPoints.AddOnLine("OnLineLeftOfUpperIn",
					new Math.Line(ps[18],ps[15]),drawingSurface);
				searchPoints.AddOnLine("OnLineBottomOfUpperIn",
					new Math.Line(ps[15],ps[7]),drawingSurface);


				searchPoints.AddOnLine("OnLineCenterOfUpperB",
					new Math.Line(ps[27],ps[23]),drawingSurface);
				searchPoints.AddOnLine("OnLineCenterOfUpperT",
					new Math.Line(ps[24],ps[20]),drawingSurface);
				searchPoints.AddOnLine("OnLineCenterOfLowerB",
					new Math.Line(ps[26],ps[22]),drawingSurface);
				searchPoints.AddOnLine("OnLineCenterOfLowerT",
					new Math.Line(ps[25],ps[21]),drawingSurface);

				searchPoints.AddOnLine("OnLineRightOfMiddleCenterB",
					new Math.Line(ps[23],ps[22]),drawingSurface);
				searchPoints.AddOnLine("OnLineRightOfMiddleCenterT",
					new Math.Line(ps[20],ps[21]),drawingSurface);
				searchPoints.AddOnLine("OnLineLeftOfMiddleCenterB",
					new Math.Line(ps[27],ps[26]),drawingSurface);
				searchPoints.AddOnLine("OnLineLeftOfMiddleCenterT",
					new Math.Line(ps[24],ps[25]),drawingSurface);
			}

			GC.KeepAlive(this); 
			return searchPoints;
		}

		#endregion
		#region CreateTrackersメソッド

		/// <summary>
		/// トラッカーのコレクションを作成します。
		/// </summary>
		/// <param name="drawingSurface">描画面への参照</param>
		/// <returns>トラッカーのコレクション</returns>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			Trackers trackers=new Trackers();
			String angleToolTip="端部の角度を変更します。";

			//■長さ変更
			Math.Point leftVector=Vector*-1;
			trackers.Add(CreateModifyOnAxisTracker(
				drawingSurface,"LeftPoint",LeftPoint,LeftPoint,leftVector));
			trackers.Add(CreateModifyOnAxisTracker(
				drawingSurface,"RightPoint",RightPoint,RightPoint,Vector));

			//■回転・移動
			var rotateAngle=GetRotateTrackerAngle(Normal,Vector,null);
			// Rotation and move handles both sit at BasePoint.
			trackers.Add(CreateRotateTracker(drawingSurface,BasePoint,rotateAngle));
			trackers.Add(CreateMoveTracker(drawingSurface,BasePoint));

			//■端部切断長さ
			PointArray pa=primitive.Edges;
			Math.Point cutPoint;
			Tracker cutTracker;

			// Six cut handles sit at the midpoints of Edges slot pairs. The left ones drag along
			// Vector and the right ones along -Vector, and their names match the cut branches of
			// ModifyOnAxis.
			cutPoint=(pa[12]+pa[10])/2;
			cutTracker=CreateModifyOnAxisTracker(drawingSurface,"CutLeftOfLower",cutPoint,cutPoint,Vector);
			if(cutTracker!=null)
			{
				cutTracker.Mode=TrackerMode.Modify;
				cutTracker.ClientColorNo=SystemColorNo.EdgeCutTracker;
				trackers.Add(cutTracker);
			}

			cutPoint=(pa[8]+pa[18])/2;
			cutTracker=CreateModifyOnAxisTracker(drawingSurface,"CutLeftOfUpper",cutPoint,cutPoint,Vector);
			if(cutTracker!=null)
			{
				cutTracker.Mode=TrackerMode.Modify;
				cutTracker.ClientColorNo=SystemColorNo.EdgeCutTracker;
				trackers.Add(cutTracker);
			}

			cutPoint=(pa[27]+pa[25])/2;
			cutTracker=CreateModifyOnAxisTracker(drawingSurface,"CutLeftOfMiddle",cutPoint,cutPoint,Vector);
			if(cutTracker!=null)
			{
				cutTracker.Mode=TrackerMode.Modify;
				cutTracker.ClientColorNo=SystemColorNo.EdgeCutTracker;
				trackers.Add(cutTracker);
			}

			cutPoint=(pa[4]+pa[2])/2;
			cutTracker=CreateModifyOnAxisTracker(drawingSurface,"CutRightOfLower",cutPoint,cutPoint,-Vector);
			if(cutTracker!=null)
			{
				cutTracker.Mode=TrackerMode.Modify;
				cutTracker.ClientColorNo=SystemColorNo.EdgeCutTracker;
				trackers.Add(cutTracker);
			}

			cutPoint=(pa[0]+pa[16])/2;
			cutTracker=CreateModifyOnAxisTracker(drawingSurface,"CutRightOfUpper",cutPoint,cutPoint,-Vector);
			if(cutTracker!=null)
			{
				cutTracker.Mode=TrackerMode.Modify;
				cutTracker.ClientColorNo=SystemColorNo.EdgeCutTracker;
				trackers.Add(cutTracker);
			}

			cutPoint=(pa[23]+pa[21])/2;
			cutTracker=CreateModifyOnAxisTracker(drawingSurface,"CutRightOfMiddle",cutPoint,cutPoint,-Vector);
			if(cutTracker!=null)
			{
				cutTracker.Mode=TrackerMode.Modify;
				cutTracker.ClientColorNo=SystemColorNo.EdgeCutTracker;
				trackers.Add(cutTracker);
			}

			//■左端部の角度(上下方向)
			if(CutAngleLeft==0 || (CutTypeLeft!=CutTypeFlag.Top && CutTypeLeft!=CutTypeFlag.Bottom))
			{
				Double offset=HeightA*0.25;
				Math.Point direction;
				if(CutTypeLeft==CutTypeFlag.Lower)
				{
					direction=Vector;
				}
				else
				{
					direction=-Vector;
				}
				Double tan=System.Math.Tan(Angle.ToRadian(CutAngleLeft));

				// Each handle starts from the midpoint of two Middle slots, is pushed ThicknessB
				// along Normal, and slides ThicknessB×tan along the slant. A further quarter of
				// HeightA along the same slope places it on the cut line.
				Math.Point lowerPoint=(pa[26]+pa[25])/2-Normal*ThicknessB+direction*ThicknessB*tan;
				Math.Point upperPoint=(pa[27]+pa[24])/2+Normal*ThicknessB-direction*ThicknessB*tan;

				Tracker lowerTracker=CreateModifyAngleTracker(drawingSurface,"CutAngleLeftLower",
					lowerPoint-Normal*offset+direction*offset*tan,upperPoint,-YVector,-Normal,0);
				if(lowerTracker!=null)
				{
					lowerTracker.ToolTipText=angleToolTip;
					lowerTracker.Mode=TrackerMode.Modify;
					trackers.Add(lowerTracker);
				}

				Tracker upperTracker=CreateModifyAngleTracker(drawingSurface,"CutAngleLeftUpper",
					upperPoint+Normal*offset-direction*offset*tan,lowerPoint,YVector,Normal,0);
				if(upperTracker!=null)
				{
					upperTracker.ToolTipText=angleToolTip;
					upperTracker.Mode=TrackerMode.Modify;
					trackers.Add(upperTracker);
				}
			}

			//■左端部の角度(幅方向)
			if(CutAngleLeft==0 || (CutTypeLeft!=CutTypeFlag.Lower && CutTypeLeft!=CutTypeFlag.Upper))
			{
				Double offset=HeightB*0.25;
				Math.Point direction;
				if(CutTypeLeft==CutTypeFlag.Bottom)
				{
					direction=Vector;
				}
				else
				{
					direction=-Vector;
				}
				Double tan=System.Math.Tan(Angle.ToRadian(CutAngleLeft));

				Math.Point bottomPoint;
				Math.Point topPoint;
				// The side used for the width handles depends on which left cut is longer: a
				// longer upper cut uses slots 11 and 10, otherwise slots 8 and 9, each shifted
				// half of HeightA along Normal.
				if(CutLeftOfUpper>CutLeftOfLower)
				{
					bottomPoint=pa[11]+Normal*HeightA/2;
					topPoint=pa[10]+Normal*HeightA/2;
				}
				else
				{
					bottomPoint=pa[8]-Normal*HeightA/2;
					topPoint=pa[9]-Normal*HeightA/2;
				}

				Tracker bottomTracker=CreateModifyAngleTracker(drawingSurface,"CutAngleLeftBottom",
					bottomPoint-YVector*offset+direction*offset*tan,topPoint,Normal,-YVector,0);
				if(bottomTracker!=null)
				{
					bottomTracker.ToolTipText=angleToolTip;
					bottomTracker.Mode=TrackerMode.Modify;
					trackers.Add(bottomTracker);
				}

				Tracker topTracker=CreateModifyAngleTracker(drawingSurface,"CutAngleLeftTop",
					topPoint+YVector*offset-direction*offset*tan,bottomPoint,-Normal,YVector,0);
				if(topTracker!=null)
				{
					topTracker.ToolTipText=angleToolTip;
					topTracker.Mode=TrackerMode.Modify;
					trackers.Add(topTracker);
				}
			}

			//■右端部の角度(上下方向)
			if(CutAngleRight==0 || (CutTypeRight!=CutTypeFlag.Top && CutTypeRight!=CutTypeFlag.Bottom))
			{
				// The right-end handles mirror the left ones, with the slide direction and drag
				// vectors reversed. Their names match the ModifyAngle cases.
				Double offset=HeightA*0.25;
				Math.Point direction;
				if(CutTypeRight==CutTypeFlag.Lower)
				{
					direction=-Vector;
				}
				else
				{
					direction=Vector;
				}
				Double tan=System.Math.Tan(Angle.ToRadian(CutAngleRight));

				Math.Point lowerPoint=(pa[22]+pa[21])/2-Normal*ThicknessB+direction*ThicknessB*tan;
				Math.Point upperPoint=(pa[23]+pa[20])/2+Normal*ThicknessB-direction*ThicknessB*tan;

				Tracker lowerTracker=CreateModifyAngleTracker(drawingSurface,"CutAngleRightLower",
					lowerPoint-Normal*offset+direction*offset*tan,upperPoint,YVector,-Normal,0);
				if(lowerTracker!=null)
				{
					lowerTracker.ToolTipText=angleToolTip;
					lowerTracker.Mode=TrackerMode.Modify;
					trackers.Add(lowerTracker);
				}

				Tracker upperTracker=CreateModifyAngleTracker(drawingSurface,"CutAngleRightUpper",
					upperPoint+Normal*offset-direction*offset*tan,lowerPoint,-YVector,Normal,0);
				if(upperTracker!=null)
				{
					upperTracker.ToolTipText=angleToolTip;
					upperTracker.Mode=TrackerMode.Modify;
					trackers.Add(upperTracker);
				}
			}

			//■右端部の角度(幅方向)
			if(CutAngleRight==0 || (CutTypeRight!=CutTypeFlag.Lower && CutTypeRight!=CutTypeFlag.Upper))
			{
				Double offset=HeightB*0.25;
				Math.Point direction;
				if(CutTypeRight==CutTypeFlag.Bottom)
				{
					direction=-Vector;
				}
				else
				{
					direction=Vector;
				}
				Double tan=System.Math.Tan(Angle.ToRadian(CutAngleRight));

				Math.Point bottomPoint;
				Math.Point topPoint;
				if(CutRightOfUpper>CutRightOfLower)
				{
					bottomPoint=pa[3]+Normal*HeightA/2;
					topPoint=pa[2]+Normal*HeightA/2;
				}
				else
				{
					bottomPoint=pa[0]-Normal*HeightA/2;
					topPoint=pa[1]-Normal*HeightA/2;
				}

				Tracker bottomTracker=CreateModifyAngleTracker(drawingSurface,"CutAngleRightBottom",
					bottomPoint-YVector*offset+direction*offset*tan,topPoint,-Normal,-YVector,0);
				if(bottomTracker!=null)
				{
					bottomTracker.ToolTipText=angleToolTip;
					bottomTracker.Mode=TrackerMode.Modify;
					trackers.Add(bottomTracker);
				}

				Tracker topTracker=CreateModifyAngleTracker(drawingSurface,"CutAngleRightTop",
					topPoint+YVector*offset-direction*offset*tan,bottomPoint,Normal,YVector,0);
				if(topTracker!=null)
				{
					topTracker.ToolTipText=angleToolTip;
					topTracker.Mode=TrackerMode.Modify;
					trackers.Add(topTracker);
				}
			}

			GC.KeepAlive(this); 
			return trackers;
		}

		#endregion
		#region CreateHiddenEntity
		
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface,Single gap)
		{
			HiddenEntity entity=CreateBasicHiddenEntity(drawingSurface,gap);

			if(entity==null)
			{
				return null;
			}

			// Hidden-line items come from the clip-checked pieces only, without the unclipped
			// overlay that CreateDrawEntity adds.
			IEnumerator ieDrawItems=GetPrimitives(drawingSurface,true).GetEnumerator();
			if(ieDrawItems.MoveNext())
			{
				do
				{
					Primitive p=((Primitive)ieDrawItems.Current);
					p.AddHiddenItemsToHiddenEntity(entity,drawingSurface);
				}while(ieDrawItems.MoveNext());
			}

			GC.KeepAlive(this); 
			return entity;
		}

		#endregion
		#region CreateShadingEntity

		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			var se=CreateBasicShadingEntity(shadingDocument);

			if(se==null)
			{
				return null;
			}

			// In check mode a clone recoloured with the check colour is shaded; otherwise the
			// primitive itself is added. Shading is not clipped in either case.
			if(CheckMode)
			{
				Primitive p=primitive.Clone();

				Math.Point bp=BasePoint;
				System.Drawing.Color penColor=GetDisplayCheckColor(bp);

				p.SetCGColor(penColor);
				p.AddShadingItemsToShadingEntity(se,(ShadingCreateSettings)shadingDocument.Settings);
			}
			else
			{
				primitive.AddShadingItemsToShadingEntity(se,(ShadingCreateSettings)shadingDocument.Settings);
			}

			GC.KeepAlive(this); 
			return se;
		}

		#region GetBoundingBox

		public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
		{
			// Only the centre is set, at the midpoint of the OfUpper right-top and left-bottom
			// corners; the size stays at the new Box's default.
			Box boundingBox=new Box();

			Math.Point center=(RightTopPointOfUpper+LeftBottomPointOfUpper)*0.5;
			boundingBox.Center=center;

			GC.KeepAlive(this); 
			return boundingBox;
		}

		#endregion

		public override Box GetBoundingBox()
		{
			var result=primitive.GetBoundingBox();

			GC.KeepAlive(this); 
			return result;
		}

		[return:MarshalAs(UnmanagedType.U1)]
		public override Boolean IntersectsViewportClipBox(ViewportClipBox clipBox)
		{
			// The test uses the axis line, not the full section, and this is the same line
			// GetPrimitives clips.
			Math.Line ln=GetClipBaseLine();
			Boolean result=clipBox.Intersects(ln);

			GC.KeepAlive(this); 
			return result;
		}

		#endregion
		#region 表示属性先取得項目

		/// <summary>
		/// 表示属性を与えるEntityかどうかを返します。
		/// </summary>
		/// <returns>表示属性を与えるEntityの場合は"true"</returns>
		[return:MarshalAs(UnmanagedType.U1)]
		public override Boolean IsExpSelItem()
		{
			return true;
		}

		/// <summary>
		/// 出力選択毎のEntity分類でのフロア名を取得します。
		/// </summary>
		/// <returns>出力選択毎のEntity分類でのフロア名を</returns>
		public override String GetExpSelFloor()
		{
			var result=BaseFloorName;

			return result;
		}

		/// <summary>
		/// 出力選択毎のEntity分類でのグループ名を取得します。
		/// </summary>
		/// <returns>出力選択毎のEntity分類でのグループ名</returns>
		public override String GetExpSelGroup()
		{
			var result=EntityType;

			return result;
		}

		/// <summary>
		/// 出力選択毎のEntity分類でのアイテム名を取得します。
		/// </summary>
		/// <returns>出力選択毎のEntity分類でのアイテム名</returns>
		public override String GetExpSelItem()
		{
			String multi="×";
			String B="×";
			String A="×";
			String backslash="\\";

			String o="";

			// The group key, a backslash and the size, for example
			// General.SteelOfCType.SteelOfCType\100×50×5×7.5.
			o=""+EntityType+backslash+HeightA+A+HeightB+B
				+ThicknessA+multi+ThicknessB;

			GC.KeepAlive(this); 
			return o;
		}

		#endregion

		#region GetInterferenceNormal;干渉チェック用の法線ベクトルを取得します。

		/// <summary>
		/// 干渉チェック用の法線ベクトルを取得します。
		/// </summary>
		/// <returns>干渉チェック用の法線ベクトル</returns>
		public override Math.Point GetInterferenceNormal()
		{
			return Normal;
		}

		#endregion
		#region GetInterferenceVector;干渉チェック用のベクトルを取得します。

		/// <summary>
		/// 干渉チェック用のベクトルを取得します。
		/// </summary>
		/// <returns>干渉チェック用のベクトル</returns>
		public override Math.Point GetInterferenceVector()
		{
			return Vector;
		}

		#endregion

		#region Move;移動をします。

		/// <summary>
		/// 移動をします。
		/// </summary>
		/// <param name="arg">移動情報</param>
		public virtual void Move(MoveArg arg)
		{
			Backup();

			// Moves the primitive in place by the argument's vector.
			primitive.Move(arg.MoveVector);

			GC.KeepAlive(this); 
		}

		#endregion
		#region Rotate;回転をします。

		/// <summary>
		/// 回転をします。
		/// </summary>
		/// <param name="arg">回転情報</param>
		public virtual void Rotate(RotateArg arg)
		{
			Backup();

			// Translates so that arg.BasePoint is at the origin, rotates by the matrix, then
			// translates back, so the member turns about that point.
			Math.Point pv=-arg.BasePoint;
			primitive.Move(pv);
			primitive.Rotate(arg.RotateMatrix);
			primitive.Move(arg.BasePoint);

			GC.KeepAlive(this); 
		}

		#endregion
		#region Scale;拡大縮小をします。

		/// <summary>
		/// 拡大縮小をします。
		/// </summary>
		/// <param name="arg">拡大縮小情報</param>
		public virtual void Scale(ScaleArg arg)
		{
			Backup();

			// Scales about arg.BasePoint using the same translate, transform, translate-back order
			// as Rotate.
			Math.Point pv=-arg.BasePoint;
			primitive.Move(pv);
			primitive.Scale(arg.Scale);
			primitive.Move(arg.BasePoint);

			GC.KeepAlive(this); 
		}

		#endregion
		#region Reverse;反転をします。

		/// <summary>
		/// 反転をします。
		/// </summary>
		/// <param name="arg">反転情報</param>
		public virtual void Reverse(ReverseArg arg)
		{
			Backup();

			// Mirrors about arg.BasePoint on the chosen axes, using the same order as Rotate.
			Math.Point pv=-arg.BasePoint;
			primitive.Move(pv);
			primitive.Reverse(arg.ReverseX,arg.ReverseY,arg.ReverseZ);
			primitive.Move(arg.BasePoint);

			GC.KeepAlive(this); 
		}

		#endregion

		#region MeasureMove;寸法指定点を動かします。

		/// <summary>
		/// 寸法指定点を動かします。
		/// </summary>
		/// <param name="arg">移動情報</param>
		[return:MarshalAs(UnmanagedType.U1)]
		public virtual Boolean MeasureMove(MeasureArg arg)
		{
			// A move point equal to the base point gives nothing to measure. Both names are
			// resolved through GetParameter and must be point-valued; an unknown name returns
			// false after Backup has already run.
			if(arg.BasePointName==arg.MovePointName)
			{
				GC.KeepAlive(this); 
				return false;
			}

			Backup();

			String value;

			value=null;
			if(!GetParameter(arg.BasePointName,ref value))
			{
				GC.KeepAlive(this); 
				return false;
			}
			Math.Point bp=Math.Point.Parse(value);

			if(!GetParameter(arg.MovePointName,ref value))
			{
				GC.KeepAlive(this); 
				return false;
			}
			Math.Point mp=Math.Point.Parse(value);

			Math.Point vector=Vector;
			Math.Point normal=Normal;

			switch(arg.GetAxisType(normal,vector))
			{
				case MeasureArg.AxisTypes.AXIS_3D:
				case MeasureArg.AxisTypes.AXIS_X:
				{
					// For the 3D and X cases the section is flattened to a rectangle with Normal
					// as its normal: Depth wide, HeightB high, centred half of HeightB against
					// YVector from BasePoint.
					Math.Rectangle rect=new Math.Rectangle();

					Math.Point move=-YVector*(HeightB*0.5);
					Math.Point c=BasePoint+move;
					rect.Center=c;
					rect.Width=Depth;
					rect.Height=HeightB;
					Math.Point n=Normal;
					rect.Normal=n;
					Math.Point v=Vector;
					rect.Vector=v;

					if(!(arg.MeasureMoveRectangle(ref rect,bp,mp)))
					{
						GC.KeepAlive(this); 
						return false;
					}

					// A height below ThicknessA is raised to it, keeping size B at least t1 as
					// CheckParameters requires.
					Double height=rect.Height;
					if(height<ThicknessA)
					{
						rect.Height=ThicknessA;
					}

					Depth=rect.Width;
					HeightB=rect.Height;
					// The new BasePoint is the midpoint of rectangle edges 0 and 1.
					Math.Point right=rect.get_Edge(1);
					Math.Point center=(rect.get_Edge(0)+right)/2;
					BasePoint=center;
				}
					break;
				case MeasureArg.AxisTypes.AXIS_Z:
				{
					// Z case: a rectangle in the plane whose normal is YVector, Depth wide and
					// HeightA high, centred half of HeightA against Normal.
					Math.Rectangle rect=new Math.Rectangle();

					Math.Point move=-Normal*(HeightA*0.5);
					Math.Point c=BasePoint+move;
					rect.Center=c;
					rect.Width=Depth;
					rect.Height=HeightA;
					Math.Point n=YVector;
					rect.Normal=n;
					Math.Point v=Vector;
					rect.Vector=v;

					if(!(arg.MeasureMoveRectangle(ref rect,bp,mp)))
					{
						GC.KeepAlive(this); 
						return false;
					}

					Double hp=rect.Height;
					// Size A is floored at twice ThicknessB.
					if(hp<ThicknessB*2)
					{
						hp=ThicknessB*2;
					}

					String ofUpper="OfUpper";
					// For a moved point whose label ends with OfUpper, BasePoint is first shifted
					// against Normal by the height change. For example, HeightA going from 100 to
					// 80 moves it 20 against Normal.
					if(arg.MovePointLabel.EndsWith(ofUpper))
					{
						Math.Point shift=Normal*(HeightA-hp);
						Math.Point basePoint=BasePoint-shift;
						BasePoint=basePoint;
					}

					HeightA=hp;
				}
					break;
				case MeasureArg.AxisTypes.AXIS_Y:
				case MeasureArg.AxisTypes.AXIS_YZ:
				case MeasureArg.AxisTypes.AXIS_XZ:
				case MeasureArg.AxisTypes.AXIS_XY:
				// The other axis types are not supported and return false.
				default:
					GC.KeepAlive(this); 
					return(false);
			}

			return(true);
		}

		#endregion

		#region CreatePrimitiveList;図形の構成要素群となるPrimitiveDataの一覧を作成します。

		/// <summary>
		/// 図形の構成要素群となるPrimitiveDataの一覧を作成します。
		/// </summary>
		/// <returns>図形の構成要素群となるPrimitiveData。</returns>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			// Returns a clone, so callers cannot change this entity's primitive through the list.
			PrimitiveList p=new PrimitiveList();
			p.Add(primitive.Clone());

			GC.KeepAlive(this); 
			return p;
		}

		#endregion

		#region ModifyOnAxis
		
		/// <summary>
		/// 指定位置情報の位置を指定した長さで補正します。
		/// </summary>
		/// <param name="arg">補正情報</param>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			Backup();

			// Backup is taken for every name, including names that change nothing.
			if(arg.Name=="LeftPoint" || arg.Name=="RightPoint")
			{
				// A drag about the centre changes Depth by twice the value, symmetrically about
				// BasePoint. If the cuts would cross, GetMinSteelLength is negative and the
				// overlap is added back. For example, Depth 500 with value -200 gives 100, and an
				// overlap of -20 raises it to 120.
				if(arg.basePointIsCenter)
				{
					Double depdiff=arg.Value*2;
					Double depth=Depth+depdiff;
					primitive.Depth=depth;

					Double cml=GetMinSteelLength();

					if(cml<0)
					{
						depth=depth-cml;
					}

					Depth=depth;
				}
				else
				{
					// One-sided drag: the new length is tried on the primitive, the overlap is
					// measured, the old primitive.Depth is restored, and then the corrected length
					// is applied.
					Double dep=Depth;
					Double depdiff=arg.Value;
					Double depth=Depth+depdiff;
					Type p=primitive;
					Double depthOrg=p.Depth;
					p.Depth=depth;

					Double cml=GetMinSteelLength();

					primitive.Depth=depthOrg;
					if(cml<0)
					{
						depth=depth-cml;
					}

					// The drag direction decides which end moves, and near 90 degrees nothing
					// changes. For example, with Depth 1000 and value 100, diff is -50; for an
					// angle below 90, BasePoint moves 50 against Vector, so the EndPoint side
					// stays and the start side grows by 100.
					Double angle=GetAnglePositive180(arg.Vector);
					if(!Calc.IsNearValue(angle,90))
					{
						Double diff=(dep-depth)*0.5;
						if(angle<90)
						{
							Math.Point d=Vector*diff;
							Math.Point basePoint=BasePoint+d;
							BasePoint=basePoint;
						}
						else
						{
							Math.Point d=Vector*diff;
							Math.Point basePoint=BasePoint-d;
							BasePoint=basePoint;
						}

						Depth=depth;
					}
				}
			}
			// These branches form a separate chain, tested after the length branch.
			// TopPointOfLower resizes HeightA with a floor of twice ThicknessB, and the two Bottom
			// points resize HeightB with a floor of ThicknessA. The new size comes from
			// Calc.GetAboveMinimumValue before the floor is applied.
			if(arg.Name=="TopPointOfLower")
			{
				Double vaue=arg.Value;
				HeightA=Calc.GetAboveMinimumValue(false,HeightA,vaue);

				Double tf2=ThicknessB*2;
				if(HeightA<tf2)
				{
					HeightA=ThicknessB*2;
				}
			}
			else if(arg.Name=="BottomPointOfUpper")
			{
				Double vaue=arg.Value;
				HeightB=Calc.GetAboveMinimumValue(false,HeightB,vaue);
				if(HeightB<ThicknessA)
				{
					HeightB=ThicknessA;
				}
			}
			else if(arg.Name=="BottomPointOfLower")
			{
				Double vaue=arg.Value;
				HeightB=Calc.GetAboveMinimumValue(false,HeightB,vaue);
				if(HeightB<ThicknessA)
				{
					HeightB=ThicknessA;
				}
			}
			else if(arg.Name=="CutLeftOfUpper")
			{
				// For cut handles the name picks the top, centre or bottom cut, while the drag
				// direction picks the end. An angle below 90 edits the right ("OfLower") cut,
				// above 90 the left ("OfUpper") cut, and near 90 nothing. A cut type of None
				// becomes Individual first.
				Double diffAngle=GetAnglePositive180(arg.Vector);
				if(Calc.IsNearValue(diffAngle,90))
				{
					GC.KeepAlive(this); 
				}
				else if(diffAngle<90)
				{
					if(CutTypeRight==CutTypeFlag.None)
					{
						CutTypeRight=CutTypeFlag.Individual;
					}
					Type p=primitive;
					// The drag is added to the cut, the overlap is measured, and a negative
					// overlap is taken back off. For example, a cut of 0 plus 50 with an overlap
					// of -10 ends at 40; ResetCutLengthRight then normalizes all three cuts.
					Double cutLower=p.CutTopOfLower+arg.Value;
					p.CutTopOfLower=cutLower;
					Double cml=GetMinSteelLength();
					if(cml<0)
					{
						cutLower=cml+cutLower;
					}
					primitive.CutTopOfLower=cutLower;
					ResetCutLengthRight();
				}
				else
				{
					if(CutTypeLeft==CutTypeFlag.None)
					{
						CutTypeLeft=CutTypeFlag.Individual;
					}
					Type p=primitive;
					Double cutUpper=p.CutTopOfUpper+arg.Value;
					p.CutTopOfUpper=cutUpper;
					Double cml=GetMinSteelLength();
					if(cml<0)
					{
						cutUpper=cml+cutUpper;
					}
					primitive.CutTopOfUpper=cutUpper;
					ResetCutLengthLeft();
				}
			}
			else if(arg.Name=="CutRightOfUpper")
			{
				// Handled the same way as CutLeftOfUpper; both names edit the top cuts.
				Double diffAngle=GetAnglePositive180(arg.Vector);
				if(Calc.IsNearValue(diffAngle,90))
				{
					GC.KeepAlive(this); 
				}
				else if(diffAngle<90)
				{
					if(CutTypeRight==CutTypeFlag.None)
					{
						CutTypeRight=CutTypeFlag.Individual;
					}
					Type p=primitive;
					Double cutLower=p.CutTopOfLower+arg.Value;
					p.CutTopOfLower=cutLower;
					Double cml=GetMinSteelLength();
					if(cml<0)
					{
						cutLower=cml+cutLower;
					}
					primitive.CutTopOfLower=cutLower;
					ResetCutLengthRight();
				}
				else
				{
					if(CutTypeLeft==CutTypeFlag.None)
					{
						CutTypeLeft=CutTypeFlag.Individual;
					}
					Type p=primitive;
					Double cutUpper=p.CutTopOfUpper+arg.Value;
					p.CutTopOfUpper=cutUpper;
					Double cml=GetMinSteelLength();
					if(cml<0)
					{
						cutUpper=cml+cutUpper;
					}
					primitive.CutTopOfUpper=cutUpper;
					ResetCutLengthLeft();
				}
			}
			else if(arg.Name=="CutLeftOfMiddle")
			{
				// Centre cuts, handled the same way as the top cuts.
				Double diffAngle=GetAnglePositive180(arg.Vector);
				if(Calc.IsNearValue(diffAngle,90))
				{
					GC.KeepAlive(this); 
				}
				else if(diffAngle<90)
				{
					if(CutTypeRight==CutTypeFlag.None)
					{
						CutTypeRight=CutTypeFlag.Individual;
					}
					Type p=primitive;
					Double cutLower=p.CutCenterOfLower+arg.Value;
					p.CutCenterOfLower=cutLower;
					Double cml=GetMinSteelLength();
					if(cml<0)
					{
						cutLower=cml+cutLower;
					}
					primitive.CutCenterOfLower=cutLower;
					ResetCutLengthRight();
				}
				else
				{
					if(CutTypeLeft==CutTypeFlag.None)
					{
						CutTypeLeft=CutTypeFlag.Individual;
					}
					Type p=primitive;
					Double cutUpper=p.CutCenterOfUpper+arg.Value;
					p.CutCenterOfUpper=cutUpper;
					Double cml=GetMinSteelLength();
					if(cml<0)
					{
						cutUpper=cml+cutUpper;
					}
					primitive.CutCenterOfUpper=cutUpper;
					ResetCutLengthLeft();
				}
			}
			else if(arg.Name=="CutRightOfMiddle")
			{
				// Centre cuts again; this name behaves exactly like CutLeftOfMiddle.
				Double diffAngle=GetAnglePositive180(arg.Vector);
				if(Calc.IsNearValue(diffAngle,90))
				{
					GC.KeepAlive(this); 
				}
				else if(diffAngle<90)
				{
					if(CutTypeRight==CutTypeFlag.None)
					{
						CutTypeRight=CutTypeFlag.Individual;
					}
					Type p=primitive;
					Double cutLower=p.CutCenterOfLower+arg.Value;
					p.CutCenterOfLower=cutLower;
					Double cml=GetMinSteelLength();
					if(cml<0)
					{
						cutLower=cml+cutLower;
					}
					primitive.CutCenterOfLower=cutLower;
					ResetCutLengthRight();
				}
				else
				{
					if(CutTypeLeft==CutTypeFlag.None)
					{
						CutTypeLeft=CutTypeFlag.Individual;
					}
					Type p=primitive;
					Double cutUpper=p.CutCenterOfUpper+arg.Value;
					p.CutCenterOfUpper=cutUpper;
					Double cml=GetMinSteelLength();
					if(cml<0)
					{
						cutUpper=cml+cutUpper;
					}
					primitive.CutCenterOfUpper=cutUpper;
					ResetCutLengthLeft();
				}
			}
			else if(arg.Name=="CutLeftOfLower")
			{
				// Bottom cuts, handled the same way as the top cuts.
				Double diffAngle=GetAnglePositive180(arg.Vector);
				if(Calc.IsNearValue(diffAngle,90))
				{
					GC.KeepAlive(this); 
				}
				else if(diffAngle<90)
				{
					if(CutTypeRight==CutTypeFlag.None)
					{
						CutTypeRight=CutTypeFlag.Individual;
					}
					Type p=primitive;
					Double cutLower=p.CutBottomOfLower+arg.Value;
					p.CutBottomOfLower=cutLower;
					Double cml=GetMinSteelLength();
					if(cml<0)
					{
						cutLower=cml+cutLower;
					}
					primitive.CutBottomOfLower=cutLower;
					ResetCutLengthRight();
				}
				else
				{
					if(CutTypeLeft==CutTypeFlag.None)
					{
						CutTypeLeft=CutTypeFlag.Individual;
					}
					Type p=primitive;
					Double cutUpper=p.CutBottomOfUpper+arg.Value;
					p.CutBottomOfUpper=cutUpper;
					Double cml=GetMinSteelLength();
					if(cml<0)
					{
						cutUpper=cml+cutUpper;
					}
					primitive.CutBottomOfUpper=cutUpper;
					ResetCutLengthLeft();
				}
			}
			else if(arg.Name=="CutRightOfLower")
			{
				// Bottom cuts again; this name behaves exactly like CutLeftOfLower.
				Double diffAngle=GetAnglePositive180(arg.Vector);
				if(Calc.IsNearValue(diffAngle,90))
				{
					GC.KeepAlive(this); 
				}
				else if(diffAngle<90)
				{
					if(CutTypeRight==CutTypeFlag.None)
					{
						CutTypeRight=CutTypeFlag.Individual;
					}
					Type p=primitive;
					Double cutLower=p.CutBottomOfLower+arg.Value;
					p.CutBottomOfLower=cutLower;
					Double cml=GetMinSteelLength();
					if(cml<0)
					{
						cutLower=cml+cutLower;
					}
					primitive.CutBottomOfLower=cutLower;
					ResetCutLengthRight();
				}
				else
				{
					if(CutTypeLeft==CutTypeFlag.None)
					{
						CutTypeLeft=CutTypeFlag.Individual;
					}
					Type p=primitive;
					Double cutUpper=p.CutBottomOfUpper+arg.Value;
					p.CutBottomOfUpper=cutUpper;
					Double cml=GetMinSteelLength();
					if(cml<0)
					{
						cutUpper=cml+cutUpper;
					}
					primitive.CutBottomOfUpper=cutUpper;
					ResetCutLengthLeft();
				}
			}

			GC.KeepAlive(this); 
		}

		#endregion
		#region ModifyAngle

		/// <summary>
		/// 指定線分の角度を補正します。
		/// </summary>
		/// <param name="arg">角度補正情報</param>
		public virtual void ModifyAngle(ModifyAngleArg arg)
		{
			Backup();

			// Each case clamps the angle to ±75 degrees, the limit that CheckParameters enforces.
			if(arg.Name=="CutAngleLeftLower")
			{
				Double cangl=arg.Angle;
				if(cangl>75)
				{
					cangl=75;
				}
				else if(cangl<-75)
				{
					cangl=-75;
				}

				// When switching from Upper to Lower, the old slant's length is undone first:
				// Depth shrinks by tan(current angle)×HeightA and BasePoint moves half of that
				// along Vector, keeping the EndPoint side in place.
				if(CutTypeLeft==CutTypeFlag.Upper)
				{
					Double diff=System.Math.Tan(Angle.ToRadian(CutAngleLeft))*HeightA;
					Type p=primitive;
					p.Depth=p.Depth-diff;
					Math.Point move=-Vector*diff/2;
					Math.Point basePoint=BasePoint-move;
					BasePoint=basePoint;
				}

				CutTypeLeft=CutTypeFlag.Lower;
				primitive.CutAngleOfUpper=cangl;
				// The angle is stored on trial and the overlap measured. If the cuts cross, the
				// slant's run is reduced by the overlap. For example, HeightA 100 at 60 degrees
				// gives a run of about 173.2, and an overlap of -30 turns the angle into
				// atan(143.2/100), about 55.1 degrees.
				Double cml=GetMinSteelLength();

				if(cml<0)
				{
					Double diff=System.Math.Tan(Angle.ToRadian(cangl))*HeightA;
					cangl=Angle.ToDegree(System.Math.Atan((diff+cml)/HeightA));
				}

				primitive.CutAngleOfUpper=cangl;
				// ResetCutAngleLeft then turns a negative result into a positive angle with the
				// opposite type.
				ResetCutAngleLeft();
			}
			else if(arg.Name=="CutAngleLeftUpper")
			{
				Double cangl=arg.Angle;
				if(cangl>75)
				{
					cangl=75;
				}
				else if(cangl<-75)
				{
					cangl=-75;
				}

				// Mirror of CutAngleLeftLower, for the Upper type.
				if(CutTypeLeft==CutTypeFlag.Lower)
				{
					Double diff=System.Math.Tan(Angle.ToRadian(CutAngleLeft))*HeightA;
					Type p=primitive;
					p.Depth=p.Depth-diff;
					Math.Point move=-Vector*diff/2;
					Math.Point basePoint=BasePoint-move;
					BasePoint=basePoint;
				}

				CutTypeLeft=CutTypeFlag.Upper;
				primitive.CutAngleOfUpper=cangl;
				Double cml=GetMinSteelLength();

				if(cml<0)
				{
					Double diff=System.Math.Tan(Angle.ToRadian(cangl))*HeightA;
					cangl=Angle.ToDegree(System.Math.Atan((diff+cml)/HeightA));
				}

				primitive.CutAngleOfUpper=cangl;
				ResetCutAngleLeft();
			}
			else if(arg.Name=="CutAngleLeftTop")
			{
				Double cangl=arg.Angle;
				if(cangl>75)
				{
					cangl=75;
				}
				else if(cangl<-75)
				{
					cangl=-75;
				}

				// A width-direction slant also moves the left centre cut. Its offset is
				// tan(angle)×(HeightB−ThicknessA/2), and the change from the old offset to the new
				// one is taken off CutLeftOfMiddle, through its setter, unless all three left cuts
				// are equal.
				Double tAngleHeight=HeightB-(ThicknessA*0.5);
				Double diffOfAngleHeight=System.Math.Tan(Angle.ToRadian(CutAngleLeft))*tAngleHeight;

				if(CutTypeLeft==CutTypeFlag.Bottom)
				{
					Double diff=System.Math.Tan(Angle.ToRadian(CutAngleLeft))*HeightB;
					Type p=primitive;
					p.Depth=p.Depth-diff;
					Math.Point move=-Vector*diff/2;
					Math.Point basePoint=BasePoint-move;
					BasePoint=basePoint;

					// When coming from Bottom, the old offset's sign is flipped before the
					// difference is taken.
					diffOfAngleHeight=-diffOfAngleHeight;
				}

				CutTypeLeft=CutTypeFlag.Top;
				primitive.CutAngleOfUpper=cangl;
				Double cml=GetMinSteelLength();

				if(cml<0)
				{
					Double diff=System.Math.Tan(Angle.ToRadian(cangl))*HeightB;
					cangl=Angle.ToDegree(System.Math.Atan((diff+cml)/HeightB));
				}

				tAngleHeight=HeightB-(ThicknessA*0.5);
				Double diffAngleHeight=System.Math.Tan(Angle.ToRadian(cangl))*tAngleHeight;

				if(CutLeftOfMiddle!=CutLeftOfLower || CutLeftOfMiddle!=CutLeftOfUpper)
				{
					CutLeftOfMiddle=CutLeftOfMiddle-(diffAngleHeight-diffOfAngleHeight);
				}

				primitive.CutAngleOfUpper=cangl;
				ResetCutAngleLeft();
			}
			else if(arg.Name=="CutAngleLeftBottom")
			{
				Double cangl=arg.Angle;
				if(cangl>75)
				{
					cangl=75;
				}
				else if(cangl<-75)
				{
					cangl=-75;
				}

				// Bottom cuts use tan(angle)×ThicknessA/2 as the centre-cut offset.
				Double diffOfAngleHeight=System.Math.Tan(Angle.ToRadian(CutAngleLeft))*ThicknessA*0.5;

				if(CutTypeLeft==CutTypeFlag.Top)
				{
					Double diff=System.Math.Tan(Angle.ToRadian(CutAngleLeft))*HeightB;
					Type p=primitive;
					p.Depth=p.Depth-diff;
					Math.Point move=-Vector*diff/2;
					Math.Point basePoint=BasePoint-move;
					BasePoint=basePoint;

					diffOfAngleHeight=-diffOfAngleHeight;
				}

				CutTypeLeft=CutTypeFlag.Bottom;
				primitive.CutAngleOfUpper=cangl;
				Double cml=GetMinSteelLength();

				if(cml<0)
				{
					Double diff=System.Math.Tan(Angle.ToRadian(cangl))*HeightB;
					cangl=Angle.ToDegree(System.Math.Atan((diff+cml)/HeightB));
				}

				Double diffAngleHeight=System.Math.Tan(Angle.ToRadian(cangl))*ThicknessA*0.5;

				if(CutLeftOfMiddle!=CutLeftOfLower || CutLeftOfMiddle!=CutLeftOfUpper)
				{
					CutLeftOfMiddle=CutLeftOfMiddle-(diffAngleHeight-diffOfAngleHeight);
				}

				primitive.CutAngleOfUpper=cangl;
				ResetCutAngleLeft();
			}
			else if(arg.Name=="CutAngleRightLower")
			{
				Double cangl=arg.Angle;
				if(cangl>75)
				{
					cangl=75;
				}
				else if(cangl<-75)
				{
					cangl=-75;
				}

				// The right-end cases mirror the left ones on the "OfLower" angle. BasePoint moves
				// against Vector, which keeps the StartPoint side in place.
				if(CutTypeRight==CutTypeFlag.Upper)
				{
					Double diff=System.Math.Tan(Angle.ToRadian(CutAngleRight))*HeightA;
					Type p=primitive;
					p.Depth=p.Depth-diff;
					Math.Point move=Vector*diff/2;
					Math.Point basePoint=BasePoint-move;
					BasePoint=basePoint;
				}

				CutTypeRight=CutTypeFlag.Lower;
				primitive.CutAngleOfLower=cangl;
				Double cml=GetMinSteelLength();

				if(cml<0)
				{
					Double diff=System.Math.Tan(Angle.ToRadian(cangl))*HeightA;
					cangl=Angle.ToDegree(System.Math.Atan((diff+cml)/HeightA));
				}

				primitive.CutAngleOfLower=cangl;
				ResetCutAngleRight();
			}
			else if(arg.Name=="CutAngleRightUpper")
			{
				Double cangl=arg.Angle;
				if(cangl>75)
				{
					cangl=75;
				}
				else if(cangl<-75)
				{
					cangl=-75;
				}

				if(CutTypeRight==CutTypeFlag.Lower)
				{
					Double diff=System.Math.Tan(Angle.ToRadian(CutAngleRight))*HeightA;
					Type p=primitive;
					p.Depth=p.Depth-diff;
					Math.Point move=Vector*diff/2;
					Math.Point basePoint=BasePoint-move;
					BasePoint=basePoint;
				}

				CutTypeRight=CutTypeFlag.Upper;
				primitive.CutAngleOfLower=cangl;
				Double cml=GetMinSteelLength();

				if(cml<0)
				{
					Double diff=System.Math.Tan(Angle.ToRadian(cangl))*HeightA;
					cangl=Angle.ToDegree(System.Math.Atan((diff+cml)/HeightA));
				}

				primitive.CutAngleOfLower=cangl;
				ResetCutAngleRight();
			}
			else if(arg.Name=="CutAngleRightTop")
			{
				Double cangl=arg.Angle;
				if(cangl>75)
				{
					cangl=75;
				}
				else if(cangl<-75)
				{
					cangl=-75;
				}

				Double tAngleHeight=HeightB-(ThicknessA*0.5);
				Double diffOfAngleHeight=System.Math.Tan(Angle.ToRadian(CutAngleRight))*tAngleHeight;

				if(CutTypeRight==CutTypeFlag.Bottom)
				{
					Double diff=System.Math.Tan(Angle.ToRadian(CutAngleRight))*HeightB;
					Type p=primitive;
					p.Depth=p.Depth-diff;
					Math.Point move=Vector*diff/2;
					Math.Point basePoint=BasePoint-move;
					BasePoint=basePoint;

					diffOfAngleHeight=-diffOfAngleHeight;
				}

				CutTypeRight=CutTypeFlag.Top;
				primitive.CutAngleOfLower=cangl;
				Double cml=GetMinSteelLength();

				if(cml<0)
				{
					Double diff=System.Math.Tan(Angle.ToRadian(cangl))*HeightB;
					cangl=Angle.ToDegree(System.Math.Atan((diff+cml)/HeightB));
				}

				tAngleHeight=HeightB-(ThicknessA*0.5);
				Double diffAngleHeight=System.Math.Tan(Angle.ToRadian(cangl))*tAngleHeight;

				if(CutRightOfMiddle!=CutRightOfLower || CutRightOfMiddle!=CutRightOfUpper)
				{
					CutRightOfMiddle=CutRightOfMiddle-(diffAngleHeight-diffOfAngleHeight);
				}

				primitive.CutAngleOfLower=cangl;
				ResetCutAngleRight();
			}
			else if(arg.Name=="CutAngleRightBottom")
			{
				Double cangl=arg.Angle;
				if(cangl>75)
				{
					cangl=75;
				}
				else if(cangl<-75)
				{
					cangl=-75;
				}

				Double diffOfAngleHeight=System.Math.Tan(Angle.ToRadian(CutAngleRight))*ThicknessA*0.5;

				if(CutTypeRight==CutTypeFlag.Top)
				{
					Double diff=System.Math.Tan(Angle.ToRadian(CutAngleRight))*HeightB;
					Type p=primitive;
					p.Depth=p.Depth-diff;
					Math.Point move=Vector*diff/2;
					Math.Point basePoint=BasePoint-move;
					BasePoint=basePoint;

					diffOfAngleHeight=-diffOfAngleHeight;
				}

				CutTypeRight=CutTypeFlag.Bottom;
				primitive.CutAngleOfLower=cangl;
				Double cml=GetMinSteelLength();

				if(cml<0)
				{
					Double diff=System.Math.Tan(Angle.ToRadian(cangl))*HeightB;
					cangl=Angle.ToDegree(System.Math.Atan((diff+cml)/HeightB));
				}

				Double diffAngleHeight=System.Math.Tan(Angle.ToRadian(cangl))*ThicknessA*0.5;

				if(CutRightOfMiddle!=CutRightOfLower || CutRightOfMiddle!=CutRightOfUpper)
				{
					CutRightOfMiddle=CutRightOfMiddle-(diffAngleHeight-diffOfAngleHeight);
				}

				primitive.CutAngleOfLower=cangl;
				ResetCutAngleRight();
			}
		}

		#endregion

		#region GetRouteInfomationBasePoint;引出先の基準点を取得します。

		/// <summary>
		/// 引出線の引出基準点を中心にするかどうか
		/// </summary>
		/// <param name="connectCenter">引出線の引出基準点を中心にするかどうか</param>
		/// <returns>引出先の基準点</returns>
		public virtual Math.Point GetRouteInfomationBasePoint([MarshalAs(UnmanagedType.U1)]Boolean connectCenter)
		{
			Math.Point e=EndPoint;
			// Midpoint of StartPoint and EndPoint, which is BasePoint offset half of HeightB
			// against YVector and half of HeightA against Normal.
			var result=(StartPoint+e)*0.5;

			GC.KeepAlive(this); 
			return result;
		}

		#endregion
		#region GetFrameRouteVector;枠線用のベクトルを取得する

		/// <summary>
		/// 枠線用のベクトルを取得する
		/// </summary>
		/// <returns>枠線用のベクトル</returns>
		public virtual Math.Point GetFrameRouteVector()
		{
			var result=Vector;

			return result;
		}

		#endregion
		#region GetFrameRouteNormal;枠線用の法線を取得する

		/// <summary>
		/// 枠線用の法線を取得する
		/// </summary>
		/// <returns>枠線用の法線</returns>
		public virtual Math.Point GetFrameRouteNormal()
		{
			var result=Normal;

			return result;
		}

		#endregion
		#region GetFrameShapeWidth;枠線用の幅を取得する

		/// <summary>
		/// 枠線用の幅を取得する
		/// </summary>
		/// <returns>枠線用の幅</returns>
		public virtual Double GetFrameShapeWidth()
		{
			// The frame size uses HeightB as its width and HeightA as its height.
			var result=HeightB;

			return result;
		}

		#endregion
		#region GetFrameShapeHeight;枠線用の高さを取得する

		/// <summary>
		/// 枠線用の高さを取得する
		/// </summary>
		/// <returns>枠線用の高さ</returns>
		public virtual Double GetFrameShapeHeight()
		{
			var result=HeightA;

			return result;
		}

		#endregion
		#region GetFrameRouteInfomationTextAlignment;枠線用の引出線の引出文字の引出線への表示位置等を取得する

		/// <summary>
		/// 枠線用の引出線の引出文字の引出線への表示位置等を取得する
		/// </summary>
		/// <returns>枠線用の引出線の引出文字の引出線への表示位置等</returns>
		public virtual ValleLia.Drawing.Text.Alignment GetFrameRouteInfomationTextAlignment()
		{
			var result=ValleLia.Drawing.Text.Alignment.Center;

			return result;
		}

		#endregion

		#region Stretch;外観を変更します。

		/// <summary>
		/// 外観を変更します。
		/// </summary>
		/// <param name="arg">外観を変更する方向と変更内容</param>
		public virtual void Stretch(StretchArg arg)
		{
			Double value;
			Math.Point v;
			Double baseValue;
			Boolean start=false;
			Math.Point bv,sbp;
			Math.Point ep=EndPoint;
			Math.Point sp=StartPoint;

			// Acts only when the selection range reports that one end is stretched; start tells
			// which end.
			if(arg.SelectRange.StretchDirection(sp,ep,ref start))
			{
				sbp=StartPoint;
				bv=(EndPoint-sbp).UnitVector();
				Math.Point mv=arg.MoveVector;

				// Takes the move's component along Start→End. For the start end the sign is
				// reversed, so dragging either end outward lengthens the member.
				baseValue=mv.ComponentsOfVector(bv);

				if(start)
				{
					//(始点側移動は、値が反対)
					value=-baseValue;
				}
				else
				{
					value=baseValue;
				}

				Double depth=Depth+value;
				// The length cannot drop below the part taken up by cuts. If it still ends below
				// 0.01, the entity is deleted instead.
				Double minLength=GetEdgeLength();
				if(depth<minLength)
				{
					depth=minLength;
				}

				if(depth<0.01)
				{
					Delete();
				}
				else
				{
					// BasePoint moves half the change toward the stretched end. For example, Depth
					// 1000 stretched 200 at the end side moves BasePoint 100 along Vector, and
					// StartPoint stays where it was.
					Math.Point move=Vector*((Depth-depth)*0.5);
					if(start)
					{
						v=move;
					}
					else
					{
						v=-move;
					}
					Math.Point bp=BasePoint+v;
					BasePoint=bp;
					Depth=depth;
				}
			}
		}

		#endregion

		#region 干渉チェック;IsNearShape

		/// <summary>
		/// 干渉チェックをします。
		/// </summary>
		/// <returns>干渉チェックの結果</returns>
		[return:MarshalAs(UnmanagedType.U1)]
		public override Boolean IsNearShape(Entity entity)
		{
			// Only another SteelOfCType with a near-equal unit weight can match. External entities
			// are compared on clones moved by their ExternalBasePoint, and the primitives must
			// then agree within 0.001.
			SteelOfCType ht=entity as SteelOfCType;

			if(ht==null)
			{
				return false;
			}

			if(!(Calc.IsNearValue(UnitWeight,ht.UnitWeight)))
			{
				GC.KeepAlive(this); 
				return false;
			}

			Type p=primitive;
			Type po=ht.primitive;

			if(IsExternal)
			{
				p=(Type)p.Clone();
				Math.Point ebp=ExternalBasePoint;
				p.Move(ebp);
			}

			if(ht.IsExternal)
			{
				po=(Type)po.Clone();
				Math.Point ebp=ht.ExternalBasePoint;
				po.Move(ebp);
			}

			if(!(p.IsNear(po,0.001)))
			{
				GC.KeepAlive(this); 
				return false;
			}

			return true;
		}

		#endregion


		#region GetNormalメソッド
		
		public Math.Point GetNormal()
		{
			return(Normal);
		}

		#endregion
		#region GetVectorメソッド

		public Math.Point GetVector()
		{
			return(Vector);
		}

		#endregion
		#region SetNormalAndVectorメソッド

		public void SetNormalAndVector(Math.Point normal,Math.Point vector)
		{
			// Vector is set first, then YVector as cross(normal, vector). The normal argument
			// itself is not stored.
			Vector=vector;
			Math.Point yVector=Math.Point.Cross(normal,vector);
			YVector=yVector;

			GC.KeepAlive(this); 
		}

		#endregion


		#region GetBasePointメソッド
		
		public Math.Point GetBasePoint()
		{
			return(BasePoint);
		}

		#endregion
		#region SetBasePointメソッド

		public void SetBasePoint(Math.Point value)
		{
			BasePoint=value;
		}

		#endregion
		#region GetDepthメソッド
		
		public Double GetDepth()
		{
			return(Depth);
		}

		#endregion
		#region SetDepthメソッド

		public void SetDepth(Double value)
		{
			Depth=value;
		}

		#endregion

		#region GetBaseFloorNameメソッド

		public String GetBaseFloorName()
		{
			return BaseFloorName;
		}

		#endregion
		#region SetBaseFloorNameメソッド

		public void SetBaseFloorName(String value)
		{
			BaseFloorName=value;
		}

		#endregion

		#region GetHaveBrokenLine
		
		[return:MarshalAs(UnmanagedType.U1)]
		public Boolean GetHaveBrokenLine()
		{
			return(HaveBrokenLine);
		}
		#endregion
		#region SetHaveBrokenLine

		public void SetHaveBrokenLine([MarshalAs(UnmanagedType.U1)]Boolean value)
		{
			HaveBrokenLine=value;
		}
		#endregion


		public void SetHeightA(Double value)
		{
			HeightA=value;
		}
		public void SetHeightB(Double value)
		{
			HeightB=value;
		}
		/// <summary>
		/// SetDepthC and SetDepthD set the thicknesses t1 and t2, not the length.
		/// </summary>
		public void SetDepthC(Double value)
		{
			ThicknessA=value;
		}
		public void SetDepthD(Double value)
		{
			ThicknessB=value;
		}
		public void SetUnitWeight(Double value)
		{
			UnitWeight=value;
		}


		#region GetSteelSizeTableItemメソッド

		public ValleLia.Tools.SteelSizeTable.Item GetSteelSizeTableItem()
		{
			// Parses the formatted SteelSize string instead of reading the fields directly.
			ValleLia.Tools.SteelSizeTable.Item item=ValleLia.Tools.SteelSizeTable.Item.Parse(SteelSize);

			GC.KeepAlive(this); 
			return item;
		}

		#endregion
		#region GetPrimitiveメソッド

		public IPrimitive GetPrimitive()
		{
			// Returns the live primitive, whereas CreatePrimitiveList returns a clone.
			return primitive;
		}

		#endregion


//■■■列挙型■■■

		#region CutTypeFlag

		public enum CutTypeFlag:int
		{
			/// <summary>
			/// Values run from None at 0 to Level at 9, so Left through Level are 6 to 9. The
			/// cut-type setters treat every value from Left upward as a corner cut.
			/// </summary>
			None,
			Individual,
			Bottom,
			Top,
			Upper,
			Lower,
			// the mitre cuts at a corner (SteelCreate's codes 1 to 4)
			Left, TopCornerRound, Plumb, Level,
		};

		#endregion
	}
}
