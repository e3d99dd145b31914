/*
 * Wraps a T-section steel shape primitive as an editable drawing entity. On top of the shape it
 * adds undo backups, floor-relative heights, unit-weight lookup, access to values by parameter
 * name, and hooks for drawing, export, snapping and editing. Nearly every property reads or writes
 * the private primitive, and each setter that changes a value calls Backup first so the earlier
 * state is recorded. Corner and edge points are worked out on demand from BasePoint, the three
 * direction vectors and the four section sizes. Snap, measure and axis-edit code pass point names
 * such as "LeftPoint" or "OnLineTopOfUpper", which GetParameter turns back into coordinates.
 * Drawing, export and hidden-line output go through GetPrimitives, which may split the member into
 * clipped pieces.
 */
using System;
using System.Collections.Specialized;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;

using PropertyInfo = ValleLia.Tools.PropertyInfo;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
	/// <summary>
	/// T形鋼図形配置
	/// </summary>
	[Serializable]
	public class SteelOfTType : CommonEntity , IMove , IRotate , IScale , IReverse , ICreatePrimitiveList , IMeasure , IModifyOnAxis , IDeleteRange , IRoute , IRouteInfomation , IFrameRoute
	, IBaseFloorName , IStretch , IConvertibleSteel
	{
		/// <summary>
		/// The shape this entity draws and edits. It is created in the constructor and assigned
		/// nowhere else, so Copy and Read fill it in place. Most properties read and write its
		/// fields directly, some under other names: ThicknessA maps to its ThicknessB, and Vector
		/// to its negated Normal.
		/// </summary>
		private ValleLia.Primitives.SteelOfTType primitive;
		/// <summary>
		/// Held here rather than on the primitive and multiplied by Depth/1000 in Weight. It is
		/// refreshed from the steel size table when a section size changes, can also be set
		/// directly, and is saved under the "UnitWeight" key.
		/// </summary>
		private double unitWeight;
		/// <summary>
		/// Floor name set explicitly. When it is null or empty, BaseFloorName works one out from
		/// the base point height instead. Copy, Read and Write handle this raw value, not the
		/// worked-out one.
		/// </summary>
		private string baseFloorName;
		/// <summary>
		/// Prefix for the default item-name format built in GetDefaultItemNameLinkText.
		/// </summary>
		private const string ItemNamePrefix = "T ";

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SteelOfTType()
		{
			// The primitive must exist before Copy or Read run, since both write into it rather
			// than replacing it.
			this.primitive = new ValleLia.Primitives.SteelOfTType();
		}

		/// <summary>
		/// Read from the primitive's YVector, and there is no setter here. The geometry below puts
		/// the lower part HeightA along -Normal from the base point.
		/// </summary>
		public ValleLia.Math.Point Normal
		{
			get
			{
				ValleLia.Math.Point normal = this.primitive.YVector;

				// GC.KeepAlive(this) keeps this instance reachable up to this call; the same call
				// comes before the returns throughout the class.
				GC.KeepAlive(this);
				return normal;
			}
		}

		/// <summary>
		/// ベクトル
		/// </summary>
		public ValleLia.Math.Point Vector
		{
			get
			{
				// Vector is the negation of the primitive's Normal, and the setter stores the
				// negation back, so a value written reads back unchanged. It is the member's
				// length direction: left points lie Depth/2 along -Vector from the base point and
				// right points along +Vector.
				ValleLia.Math.Point vector = -this.primitive.Normal;

				GC.KeepAlive(this);
				return vector;
			}
			// The comparison goes through the getter, so assigning an equal value returns without
			// calling Backup and records no undo step.
			set
			{
				// 変更の必要なし
				if ( this.Vector == value )
				{
					GC.KeepAlive(this);
					return;
				}

				// 状態を保存し値を変更します
				this.Backup();

				ValleLia.Math.Point negVector = - value;
				this.primitive.Normal = negVector;

				GC.KeepAlive(this);
				return;
			}
		}

		/// <summary>
		/// Negation of the primitive's Vector; the setter stores the negation back. It gives the
		/// width direction of the upper part: top corners lie HeightB/2 along +YVector from the
		/// centre line and bottom corners along -YVector.
		/// </summary>
		public ValleLia.Math.Point YVector
		{
			get
			{
				ValleLia.Math.Point negVector = -this.primitive.Vector;

				GC.KeepAlive(this);
				return negVector;
			}
			set
			{
				// 変更の必要なし
				if ( this.YVector == value )
				{
					GC.KeepAlive(this);
					return;
				}

				// 状態を保存し値を変更します
				this.Backup();

				ValleLia.Math.Point negYVector = -value;
				this.primitive.Vector = negYVector;

				GC.KeepAlive(this);
				return;
			}
		}

		/// <summary>
		/// ペン色 (0～999)
		/// </summary>
		public override short PenColor
		{
			get
			{
				return this.primitive.PenColor;
			}
			set
			{
				// Backup runs only when the stored value really changes. PenWidth, PenPattern,
				// CGColor and HaveBrokenLine follow the same pattern.
				if ( this.primitive.PenColor != value )
				{
					this.Backup();

					this.primitive.PenColor = value;
				}
			}
		}

		/// <summary>
		/// ペン太さ (1～99)
		/// </summary>
		public override short PenWidth
		{
			get
			{
				return this.primitive.PenWidth;
			}
			set
			{
				if ( this.primitive.PenWidth != value )
				{
					this.Backup();

					this.primitive.PenWidth = value;
				}
			}
		}

		/// <summary>
		/// ペンパターン
		/// </summary>
		public override short PenPattern
		{
			get
			{
				return this.primitive.PenPattern;
			}
			set
			{
				if ( this.primitive.PenPattern != value )
				{
					this.Backup();

					this.primitive.PenPattern = value;
				}
			}
		}

		/// <summary>
		/// ハッチングスタイル
		/// </summary>
		public override short HatchStyle
		{
			get
			{
				return this.primitive.HatchStyle;
			}
			set
			{
				if ( this.primitive.HatchStyle != value )
				{
					this.Backup();

					// Changing the style also resets the pitch to that style's default from
					// HatchStyles, replacing any custom pitch.
					this.primitive.HatchStyle = value;

					// ハッチピッチを更新します
					this.primitive.HatchPitch = ValleLia.Application.HatchStyles.GetHatchPitch( this.primitive.HatchStyle );

					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// ハッチングスタイルタイプ (1:パターン, 2:ハッチ)
		/// </summary>
		public override short HatchStyleType
		{
			get
			{
				// The type is not stored; it is looked up from the current style each time, so it
				// follows every HatchStyle change.
				short hatchStyleType = ValleLia.Application.HatchStyles.GetHatchStyleType( this.primitive.HatchStyle );

				GC.KeepAlive(this);
				return hatchStyleType;
			}
			set
			{
				// Picks the style ID of the requested type nearest the current pitch. When that ID
				// equals the current style, nothing is backed up or changed.
				short id = ValleLia.Application.HatchStyles.GetNearID( value, this.HatchPitch );
				if ( this.primitive.HatchStyle != id )
				{
					this.Backup();

					this.primitive.HatchStyle = id;

					ValleLia.Primitives.SteelOfTType primitive = this.primitive;
					short hatchStyle = primitive.HatchStyle;
					// A positive style whose stored pitch is below 0.1 (treated as unset) is given
					// that style's default pitch, so later reads and lookups see a real value.
					if ( (hatchStyle > (short)0) && (primitive.HatchPitch < 0.1f) )
					{
						float defHatchPitch = ValleLia.Application.HatchStyles.GetHatchPitch( hatchStyle );
						this.primitive.HatchPitch = defHatchPitch;
					}

					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// ハッチ間隔 (パターンは0)
		/// </summary>
		public override float HatchPitch
		{
			get
			{
				float hatchPitch;
				ValleLia.Primitives.SteelOfTType primitive = this.primitive;

				hatchPitch = primitive.HatchPitch;
				// A stored pitch below 0.1 counts as unset and the style's default is returned
				// instead, so a zero pitch reads back as the style default.
				if ( hatchPitch < 0.1f )
				{
					short hatchStyle = primitive.HatchStyle;
					hatchPitch = ValleLia.Application.HatchStyles.GetHatchPitch(hatchStyle );
				}

				GC.KeepAlive(this);
				return hatchPitch;
			}
			set
			{
				// Values below 0.1 are ignored, matching the getter's unset threshold. After
				// storing, the style is chosen again as the nearest ID of the current type for the
				// new pitch. this.HatchPitch already returns the new value here because it is at
				// least 0.1.
				if ( (this.primitive.HatchPitch != value) && (value >= 0.1f) )
				{
					this.Backup();

					this.primitive.HatchPitch = value;
					this.primitive.HatchStyle = ValleLia.Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch );
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// ハッチ太さ (オプションなので初期化状態は省略、太さは1)
		/// </summary>
		public override short HatchWidth
		{
			get
			{
				short hatchWidth = this.primitive.HatchWidth;

				// Zero marks an unset width and reads back as 1. The setter refuses 0, so an
				// explicit width cannot go back to the unset state.
				if ( hatchWidth == 0 )
				{
					return 1;
				}

				return hatchWidth;
			}
			set
			{
				if ( (this.primitive.HatchWidth != value) && (value != 0) )
				{
					this.Backup();

					this.primitive.HatchWidth = value;
				}
			}
		}

		/// <summary>
		/// 塗りつぶし
		/// </summary>
		public override PaintFlags Paint
		{
			get
			{
				PaintFlags ret = this.primitive.Paint;

				GC.KeepAlive(this);
				return ret;
			}
			set
			{
				if ( this.primitive.Paint == value )
				{
					GC.KeepAlive(this);
					return;
				}

				this.Backup();

				this.primitive.Paint = value;

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 陰線時色 (RGB)
		/// </summary>
		public override uint CGColor
		{
			get
			{
				return this.primitive.CGColor;
			}
			set
			{
				if ( this.primitive.CGColor != value )
				{
					this.Backup();

					this.primitive.CGColor = value;
				}
			}
		}

		#region T形鋼
		/// <summary>
		/// 長さ
		/// </summary>
		public double Depth
		{
			get
			{
				return this.primitive.Depth;
			}
			set
			{
				// The value is rounded with RoundEntity before comparing, so an input that rounds
				// to the current Depth causes no Backup. The section size setters below round the
				// same way.
				value = ValleLia.Math.Calc.RoundEntity( value );
				if ( this.primitive.Depth != value )
				{
					this.Backup();

					this.primitive.Depth = value;
				}
			}
		}

		/// <summary>
		/// サイズT1属性:サイズt1
		/// </summary>
		public double ThicknessA
		{
			// ThicknessA reads and writes the primitive's ThicknessB field, and ThicknessB mirrors
			// this. The parameter names "SizeT1" and "SizeT2" go to ThicknessA and ThicknessB.
			get
			{
				return this.primitive.ThicknessB;
			}
			set
			{
				value = ValleLia.Math.Calc.RoundEntity( value );
				if ( this.primitive.ThicknessB != value )
				{
					this.Backup();
					// When the current ThicknessA is nonzero, UnitWeight is refreshed from the
					// size table, with the new value in the T1 slot and the current ThicknessB in
					// T2. This runs before the primitive is updated, so the other arguments are
					// the existing sizes. If no table row matches, UnitWeight becomes 0; if the
					// current value is 0, the lookup is skipped and UnitWeight keeps its value.
					if (this.ThicknessA != 0)
					{
						this.UnitWeight = GetUnitWeight(this.HeightA, this.HeightB, value, this.ThicknessB);
					}
					this.primitive.ThicknessB = value;
				}
			}
		}

		/// <summary>
		/// サイズT2属性:サイズt2
		/// </summary>
		public double ThicknessB
		{
			get
			{
				return this.primitive.ThicknessA;
			}
			set
			{
				value = ValleLia.Math.Calc.RoundEntity( value );
				if ( this.primitive.ThicknessA != value )
				{
					this.Backup();
					// Same lookup as ThicknessA, but with the current ThicknessA in the T1 slot
					// and the new value in T2. It only runs while the current ThicknessB is
					// nonzero.
					if (this.ThicknessB != 0)
					{
						this.UnitWeight = GetUnitWeight(this.HeightA, this.HeightB,this.ThicknessA,value);
					}
					this.primitive.ThicknessA = value;
				}
			}
		}

		/// <summary>
		/// サイズH
		/// </summary>
		public double HeightA
		{
			get
			{
				return this.primitive.HeightA;
			}
			set
			{
				value = ValleLia.Math.Calc.RoundEntity( value );
				if ( this.HeightA != value )
				{
					this.Backup();
		
					// The new height goes into the H slot of the lookup, which only runs while the
					// current HeightA is nonzero. HeightB below does the same with its own value
					// in the B slot.
					if (this.HeightA != 0)
					{
						this.UnitWeight = GetUnitWeight(value,this.HeightB,this.ThicknessA,this.ThicknessB);
					}
					this.primitive.HeightA = value;
				}
			}
		}

		/// <summary>
		/// サイズB
		/// </summary>
		public double HeightB
		{
			get
			{
				return this.primitive.HeightB;
			}
			set
			{
				value = ValleLia.Math.Calc.RoundEntity( value );
				if ( this.primitive.HeightB != value )
				{
					this.Backup();
		
					if (this.HeightB != 0)
					{
						this.UnitWeight = GetUnitWeight(this.HeightA, value,this.ThicknessA,this.ThicknessB);
					}
					this.primitive.HeightB = value;
				}
			}
		}
	
		/// <summary>
		/// 単位重量
		/// </summary>
		public double UnitWeight
		{
			get
			{
				return this.unitWeight;
			}
			set
			{
				// Backup runs on every assignment, even of an unchanged value. The size setters
				// assign here in the middle of their own change, so one size edit backs up twice.
				this.Backup();

				this.unitWeight = value;
			}
		}
	
		/// <summary>
		/// 重量
		/// </summary>
		public double Weight
		{
			get
			{
				// Example: Depth 6000 and UnitWeight 12.5 give 6000 × 12.5 / 1000 = 75. There is
				// no setter, so it follows any change to Depth or UnitWeight.
				return this.Depth * this.UnitWeight / 1000;
			}
		}
	
		/// <summary>
		/// 高さ
		/// </summary>
		public double Interval
		{
			get
			{
				// 線分の法線がZ軸と等しい(からZ軸と平行など)かを検査します
				ValleLia.Math.Point zNormal = ValleLia.Math.Point.ZVector;
				double angle = ValleLia.Math.Point.Angle( this.Vector, zNormal );

				// Z軸と平行でない線分では上限高さを返します
				if ( ! ValleLia.Math.Calc.IsNearZero( angle ) && ! ValleLia.Math.Calc.IsNearValue( angle, 180 ) )
				{
					GC.KeepAlive(this);
					// A member that is not vertical reports the same value as TopHeight: the
					// floor-relative height of its highest corner.
					return this.IntervalFromTop;
				}

				ValleLia.Math.Point points = this.BasePoint;
				// For a vertical member, the base point's Z is turned into a height relative to
				// the floor named by BaseFloorName.
				double height = this.FloorHeightSetting.GetReviceHeightFromFloor( points.Z, this.BaseFloorName );

				GC.KeepAlive(this);
				return height;
			}
			set
			{
				// 状態を保存し値を変更します
				this.Backup();

				// 線分の法線がZ軸と等しい(からZ軸と平行など)かを検査します
				ValleLia.Math.Point zNormal = ValleLia.Math.Point.ZVector;
				double angle = ValleLia.Math.Point.Angle( this.Vector, zNormal );

				// Z軸と平行でない線分では上限高さを設定します
				if ( ! ValleLia.Math.Calc.IsNearZero( angle ) && ! ValleLia.Math.Calc.IsNearValue( angle, 180 ) )
				{
					// IntervalFromTop rounds the value and calls Backup again.
					this.IntervalFromTop = value;
				}
				else
				{
					ValleLia.Primitives.SteelOfTType primitive = this.primitive;

					// The difference between the requested and current height is added to the base
					// point Z. Example: current height 3000 and value 3500 give diffZ 500, which
					// raises the member by 500.
					double diffZ = value - this.Interval;
					this.primitive.BasePoint.Z = primitive.BasePoint.Z + diffZ;
				}
			}
		}
		#endregion

		/// <summary>
		/// 上限高さ
		/// </summary>
		public double IntervalFromTop
		{
			get
			{
				// 6点のうちもっとも高い点を探します
				ValleLia.Math.Point maxPoint = this.PointArray[0];
				// Scans the six corners from PointArray. Each this.PointArray access rebuilds that
				// six-point list, so indices 0 to 5 are always present.
				for ( int i=1 ; i<6 ; i++ )
				{
					if ( maxPoint.Z < this.PointArray[i].Z )
					{
						maxPoint = this.PointArray[i];
					}
				}

				// 上限高さを返します
				double maxHeight = this.FloorHeightSetting.GetReviceHeightFromFloor( maxPoint.Z, this.BaseFloorName );

				GC.KeepAlive(this);
				return maxHeight;
			}
			set
			{
				value = Calc.RoundEntity( value );
				// 状態を保存し値を変更します
				this.Backup();

				ValleLia.Primitives.SteelOfTType primitive = this.primitive;

				// 上限高さを設定します
				double diffZ = value - this.IntervalFromTop;
				// Shifting the base point by diffZ moves every corner by the same amount, so the
				// highest corner lands on the requested height. Example: with the top at 2800, a
				// value of 3000 raises the base point by 200.
				this.primitive.BasePoint.Z = primitive.BasePoint.Z + diffZ;
			}
		}

		/// <summary>
		/// 下限高さ
		/// </summary>
		public double IntervalFromBottom
		{
			get
			{
				// 6点のうちもっとも低い点を探します
				ValleLia.Math.Point minPoint = this.PointArray[0];
				for ( int i=1 ; i<6 ; i++ )
				{
					if ( minPoint.Z > this.PointArray[i].Z )
					{
						minPoint = this.PointArray[i];
					}
				}

				// 下限高さを返します
				double minHeight = this.FloorHeightSetting.GetReviceHeightFromFloor( minPoint.Z, this.BaseFloorName );

				GC.KeepAlive(this);
				return minHeight;
			}
			set
			{
				value = Calc.RoundEntity( value );
				// 状態を保存し値を変更します
				this.Backup();

				ValleLia.Primitives.SteelOfTType primitive = this.primitive;

				// 下限高さを設定します
				double diffZ = value - this.IntervalFromBottom;
				// Same shift as IntervalFromTop, but measured from the lowest of the six corners.
				this.primitive.BasePoint.Z = primitive.BasePoint.Z + diffZ;
			}
		}

		/// <summary>
		/// 階名
		/// </summary>
		public virtual string BaseFloorName
		{
			get
			{
				// 階が指定されていない時に高さから求めます
				string floorName = this.baseFloorName;
				// With no stored name, the floor is found from the base point Z through
				// FloorHeightSetting. The result is returned but not stored, so it follows the
				// member when it moves; the reviseHeight output is discarded.
				if ( string.IsNullOrEmpty( floorName ) )
				{
					ValleLia.Math.Point bpoint = this.BasePoint;
					double reviseHeight = 0;
					this.FloorHeightSetting.GetReviceHeight( bpoint.Z, ref floorName, ref reviseHeight );
				}

				GC.KeepAlive(this);
				return floorName;
			}
			set
			{
				// Compares against the raw field. Assigning the worked-out name to an entity with
				// no stored name therefore stores it and calls Backup.
				if ( baseFloorName == value )
				{
					GC.KeepAlive(this);
					return;
				}

				// 状態を保存し値を変更します
				this.Backup();

				this.baseFloorName = value;
			}
		}

		/// <summary>
		/// サイズT属性
		/// </summary>
		public string SteelSize
		{
			get
			{
				// 型鋼サイズテーブルの項目を生成します
				ValleLia.Tools.SteelSizeTable.Item item = new ValleLia.Tools.SteelSizeTable.Item();
				// Packs the current sizes and UnitWeight into a table item and uses its ToString
				// as the text form; the setter parses the same format.
				item.H = this.HeightA;
				item.B = this.HeightB;
				item.T1 = this.ThicknessA;
				item.T2 = this.ThicknessB;
				item.Kg = this.UnitWeight;

				string ret = item.ToString();

				GC.KeepAlive(this);
				return ret;
			}
			set
			{
				// 型鋼サイズテーブル項目の書式の文字列から値を設定します
				ValleLia.Tools.SteelSizeTable.Item item = ValleLia.Tools.SteelSizeTable.Item.Parse( value );
				// Each size setter may look up a new UnitWeight. Assigning item.Kg last makes the
				// parsed weight win over those lookups.
				this.HeightA = item.H;
				this.HeightB = item.B;
				this.ThicknessA = item.T1;
				this.ThicknessB = item.T2;
				this.UnitWeight = item.Kg;
			}
		}

		/// <summary>
		/// 中折 属性
		/// </summary>
		public bool HaveBrokenLine
		{			
			get
			{
				return this.primitive.HaveBrokenLine;
			}			
			set
			{
				if ( this.primitive.HaveBrokenLine != value )
				{
					this.Backup();

					this.primitive.HaveBrokenLine = value;
				}
			}
		}

		/// <summary>
		/// 部材品名 属性
		/// </summary>
		public string FormatedItemName
		{
			get
			{
				// The format comes from the "StaticSettings.General.NameFormatTSteel" setting,
				// falls back to the default link text, and is expanded against this entity's
				// properties.
				string format = ValleLia.Application.Settings.GetString( "StaticSettings.General.NameFormatTSteel", ValleLia.Entities.General.SteelOfTType.GetDefaultItemNameLinkText());

				GC.KeepAlive(this);
				return this.GetPropertyTextByFormat( format );
			}
		}

		/// <summary>
		/// 部材型番(サイズ)属性
		/// </summary>
		public string FormatedSize
		{
			get
			{
				const string memberSep = "×";
				string sep1 ="×";
				string sep2 = "×";
				// Example: HeightA 150, HeightB 300, ThicknessA 6.5 and ThicknessB 9 give
				// "150×300×6.5×9", using default double formatting.
				string size = HeightA + sep1 + HeightB + sep2 + ThicknessA + memberSep + ThicknessB;

				GC.KeepAlive(this);
				return size;
			}
		}
		
		/// <summary>
		/// 基点
		/// </summary>
		public override ValleLia.Math.Point BasePoint
		{
			get
			{
				return this.primitive.BasePoint;
			}
			set
			{
				// An equal point returns early, so no undo step is recorded.
				if ( this.primitive.BasePoint == value )
				{
					GC.KeepAlive(this);
					return;
				}

				// 値を変更します
				this.Backup();

				this.primitive.BasePoint = value;
			}
		}

		/// <summary>
		/// 頂点一覧
		/// </summary>
		public ValleLia.Math.PointArray PointArray
		{
			get
			{
	  			// Fixed order: 0 lower-left, 1 lower-right, 2 upper left-bottom, 3 upper left-top,
	  			// 4 upper right-bottom, 5 upper right-top. IntervalFromTop and IntervalFromBottom
	  			// index 0 to 5 of this list.
	  			ValleLia.Math.PointArray points = new ValleLia.Math.PointArray();

				ValleLia.Math.Point leftCenterPointOfLower = this.LeftCenterPointOfLower;
				points.Add( leftCenterPointOfLower );

				ValleLia.Math.Point rightCenterPointOfLower = this.RightCenterPointOfLower;
				points.Add( rightCenterPointOfLower );

				ValleLia.Math.Point leftBottomPointOfUpper = this.LeftBottomPointOfUpper;
				points.Add( leftBottomPointOfUpper );

				ValleLia.Math.Point leftTopPointOfUpper = this.LeftTopPointOfUpper;
				points.Add( leftTopPointOfUpper );

				ValleLia.Math.Point rightBottomPointOfUpper = this.RightBottomPointOfUpper;
				points.Add( rightBottomPointOfUpper );

				ValleLia.Math.Point rightTopPointOfUpper = this.RightTopPointOfUpper;
				points.Add( rightTopPointOfUpper );

				GC.KeepAlive(this);	
				return points;
			}
		}

		/// <summary>
		/// 下部の 左中央の点
		/// </summary>
		public ValleLia.Math.Point LeftCenterPointOfLower
		{
			get
			{
				// The base point sits at the centre of the upper part. The lower part lies HeightA
				// along -Normal, with its ends Depth/2 along -Vector and +Vector. Example: with
				// base (0,0,0), Vector (1,0,0), Normal (0,0,1), Depth 1000 and HeightA 150, this
				// point is (-500,0,-150).
				ValleLia.Math.Point vVec = this.Vector * this.Depth / 2;
				ValleLia.Math.Point diffVec = this.Normal * this.HeightA + vVec;

				ValleLia.Math.Point point = this.BasePoint - diffVec;

				GC.KeepAlive(this);
				return point;
			}
		}

		/// <summary>
		/// 下部の 右中央の点
		/// </summary>
		public ValleLia.Math.Point RightCenterPointOfLower
		{
			get
			{
				ValleLia.Math.Point vVec = this.Vector * this.Depth / 2;
				// Same as the left point with the Vector term reversed, giving (500,0,-150) in the
				// earlier example.
				ValleLia.Math.Point diffVec = this.Normal * this.HeightA - vVec;

				ValleLia.Math.Point point = this.BasePoint - diffVec;

				GC.KeepAlive(this);
				return point;
			}
		}

		/// <summary>
		/// 上部の 左下の点
		/// </summary>
		public ValleLia.Math.Point LeftBottomPointOfUpper
		{
			get
			{
				// Each upper corner is the base point plus or minus half of Depth·Vector, plus or
				// minus half of HeightB·YVector, with top on +YVector. Example: base at the
				// origin, Vector (1,0,0), YVector (0,1,0), Depth 1000 and HeightB 200. This corner
				// is (-500,-100,0); left-top is (-500,100,0), right-bottom (500,-100,0) and
				// right-top (500,100,0).
				ValleLia.Math.Point yVec = this.YVector * this.HeightB;
				ValleLia.Math.Point vVec = this.Vector * this.Depth;
				ValleLia.Math.Point diffVec = ( vVec + yVec ) / 2;

				ValleLia.Math.Point point = this.BasePoint - diffVec;

				GC.KeepAlive(this);
				return point;
			}
		}

		/// <summary>
		/// 上部の 左上の点
		/// </summary>
		public ValleLia.Math.Point LeftTopPointOfUpper
		{
			get
			{
				ValleLia.Math.Point yVec = this.YVector * this.HeightB;
				ValleLia.Math.Point vVec = this.Vector * this.Depth;
				ValleLia.Math.Point diffVec = ( vVec - yVec ) / 2;

				ValleLia.Math.Point point = this.BasePoint - diffVec;

				GC.KeepAlive(this);
				return point;
			}
		}

		/// <summary>
		/// 上部の 右下の点
		/// </summary>
		public ValleLia.Math.Point RightBottomPointOfUpper
		{
			get
			{
				ValleLia.Math.Point yVec = this.YVector * this.HeightB;
				ValleLia.Math.Point vVec = this.Vector * this.Depth;
				ValleLia.Math.Point diffVec = ( yVec - vVec ) / 2;

				ValleLia.Math.Point point = this.BasePoint - diffVec;

				GC.KeepAlive(this);
				return point;
			}
		}

		/// <summary>
		/// 上部の 右上の点
		/// </summary>
		public ValleLia.Math.Point RightTopPointOfUpper
		{
			get
			{
				ValleLia.Math.Point yVec = this.YVector * this.HeightB;
				ValleLia.Math.Point vVec = this.Vector * this.Depth;
				ValleLia.Math.Point diffVec = ( yVec + vVec ) / 2;

				ValleLia.Math.Point point = this.BasePoint + diffVec;

				GC.KeepAlive(this);
				return point;
			}
		}

		/// <summary>
		/// 上部の 左中央の点
		/// </summary>
		public ValleLia.Math.Point LeftCenterPointOfUpper
		{
			get
			{
				ValleLia.Math.Point lb = this.LeftBottomPointOfUpper;
				ValleLia.Math.Point lt = this.LeftTopPointOfUpper;
				// The midpoint of the upper part's left edge works out to base - Vector·Depth/2,
				// which is (-500,0,0) in the example.
				ValleLia.Math.Point point = ( lt + lb ) / 2;

				GC.KeepAlive(this);
				return point;
			}
		}

		/// <summary>
		/// 上部の 右中央の点
		/// </summary>
		public ValleLia.Math.Point RightCenterPointOfUpper
		{
			get
			{
				ValleLia.Math.Point rb = this.RightBottomPointOfUpper;
				ValleLia.Math.Point rt = this.RightTopPointOfUpper;
				ValleLia.Math.Point point = ( rt + rb ) / 2;

				GC.KeepAlive(this);
				return point;
			}
		}

		/// <summary>
		/// 上部の 下辺の点
		/// </summary>
		public ValleLia.Math.Point BottomPointOfUpper
		{
			get
			{
				ValleLia.Math.Point rb = this.RightBottomPointOfUpper;
				ValleLia.Math.Point lb = this.LeftBottomPointOfUpper;
				ValleLia.Math.Point point = ( lb + rb ) / 2;

				GC.KeepAlive(this);
				return point;
			}
		}

		/// <summary>
		/// 上部の 上辺の点
		/// </summary>
		public ValleLia.Math.Point TopPointOfUpper
		{
			get
			{
				ValleLia.Math.Point rt = this.RightTopPointOfUpper;
				ValleLia.Math.Point lt = this.LeftTopPointOfUpper;
				ValleLia.Math.Point point = ( lt + rt ) / 2;

				GC.KeepAlive(this);
				return point;
			}
		}

		/// <summary>
		/// 下部の 中央の点
		/// </summary>
		public ValleLia.Math.Point CenterPointOfLower
		{
			get
			{
				// The offset is along -Normal only, giving the lower part's centre: (0,0,-150) in
				// the example.
				ValleLia.Math.Point vVec = this.Normal * this.HeightA;

				ValleLia.Math.Point centerPointOfLower = this.BasePoint - vVec;

				GC.KeepAlive(this);
				return centerPointOfLower;
			}
		}

		/// <summary>
		/// 左中央の点
		/// </summary>
		public ValleLia.Math.Point LeftPoint
		{
			get
			{
				ValleLia.Math.Point lc = this.LeftCenterPointOfLower;
				ValleLia.Math.Point rc = this.LeftCenterPointOfUpper;
				// Averaging the lower and upper left centres gives base - Vector·Depth/2 -
				// Normal·HeightA/2, the same point as StartPoint; RightPoint likewise equals
				// EndPoint. Example: (-500,0,-75).
				ValleLia.Math.Point point = ( rc + lc ) / 2;

				GC.KeepAlive(this);
				return point;
			}
		}

		/// <summary>
		/// 右中央の点
		/// </summary>
		public ValleLia.Math.Point RightPoint
		{
			get
			{
				ValleLia.Math.Point lc = this.RightCenterPointOfLower;
				ValleLia.Math.Point rc = this.RightCenterPointOfUpper;
				ValleLia.Math.Point point = ( rc + lc ) / 2;

				GC.KeepAlive(this);
				return point;
			}
		}

		/// <summary>
		/// Each get_OnLine method blends between two corner or centre points with Line.Lerp using
		/// interpolater. This one runs from the upper part's left centre to its right centre.
		/// </summary>
		public ValleLia.Math.Point get_OnLineCenterOfUpperPoint(double interpolater)
		{
			ValleLia.Math.Point right = this.RightCenterPointOfUpper;
			ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(this.LeftCenterPointOfUpper, right, interpolater);
			GC.KeepAlive(this);
			return point;
		}
		public ValleLia.Math.Point get_OnLineTopOfUpperPoint(double interpolater)
		{
			ValleLia.Math.Point right = this.RightTopPointOfUpper;
			ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(LeftTopPointOfUpper, right, interpolater);
			GC.KeepAlive(this);
			return point;
		}
		public ValleLia.Math.Point get_OnLineBottomOfUpperPoint(double interpolater)
		{
			ValleLia.Math.Point right = this.RightBottomPointOfUpper;
			ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(LeftBottomPointOfUpper, right, interpolater);
			GC.KeepAlive(this);
			return point;
		}
		public ValleLia.Math.Point get_OnLineCenterOfLowerPoint(double interpolater)
		{
			ValleLia.Math.Point right = this.RightCenterPointOfLower;
			ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(LeftCenterPointOfLower, right, interpolater);
			GC.KeepAlive(this);
			return point;
		}
		/// <summary>
		/// Runs from the upper-left top corner to the upper-left bottom corner, following the left
		/// end edge of the upper part.
		/// </summary>
		public ValleLia.Math.Point get_OnLineLeftOfUpperPoint(double interpolater)//interpolater = 0~1
		{
			ValleLia.Math.Point bottom = this.LeftBottomPointOfUpper;
			ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(LeftTopPointOfUpper, bottom, interpolater);
			GC.KeepAlive(this);
			return point;
		}
		public ValleLia.Math.Point get_OnLineRightOfUpperPoint(double interpolater)//interpolater = 0~1
		{
			ValleLia.Math.Point right = this.RightBottomPointOfUpper;
			ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(RightTopPointOfUpper, right, interpolater);
			GC.KeepAlive(this);
			return point;
		}
		public ValleLia.Math.Point get_OnLineLeftCenterPoint(double interpolater)
		{
			ValleLia.Math.Point right = this.LeftCenterPointOfLower;
			ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(LeftCenterPointOfUpper, right, interpolater);
			GC.KeepAlive(this);
			return point;
		}
		/// <summary>
		/// IndexerName makes this indexer appear under the name OnLineRightCenterPoint instead of
		/// Item. It blends from the upper right centre to the lower right centre, the counterpart
		/// of get_OnLineLeftCenterPoint.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("OnLineRightCenterPoint")]
		public ValleLia.Math.Point this[double interpolater]
		{
			get
			{
				ValleLia.Math.Point right = this.RightCenterPointOfLower;
				ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(RightCenterPointOfUpper, right, interpolater);
				GC.KeepAlive(this);
				return point;
			}
		}

		/// <summary>
		/// 形仕上げ線基点
		/// </summary>
		/// <remarks>フレームルート情報の基点とデータのルート線基点として使われます</remarks>
		public virtual ValleLia.Math.Point StartPoint
		{
			get
			{
				// 頂点を返します
				ValleLia.Math.Point zVec = this.Normal * this.HeightA * ( 1.0 / 2 );
				ValleLia.Math.Point vVec = this.Vector * this.Depth * ( 1.0 / 2 );

				// The start lies at the -Vector end, halfway between the upper and lower centre
				// lines; it is (-500,0,-75) in the earlier example, and EndPoint is (500,0,-75).
				// Route, stretch and axis-edit code measure the member between these two points.
				ValleLia.Math.Point point = this.BasePoint - vVec - zVec;

				GC.KeepAlive(this);
				return point;
			}
		}

		/// <summary>
		/// 形仕上げ線終点
		/// </summary>
		/// <remarks>フレームルート情報の終点とデータのルート線終点として使われます</remarks>
		public virtual ValleLia.Math.Point EndPoint
		{
			get
			{
				// 頂点を返します
				ValleLia.Math.Point zVec = this.Normal * this.HeightA * ( 1.0 / 2 );
				ValleLia.Math.Point vVec = this.Vector * this.Depth * ( 1.0 / 2 );

				ValleLia.Math.Point point = this.BasePoint + vVec - zVec;

				GC.KeepAlive(this);
				return point;
			}
		}

		/// <summary>
		/// 陰線クリップ時の扱い
		/// </summary>
		public override ViewportClip.CutTypes ClipCutType
		{
			get
			{
				// Clipping treats the member as a line, which matches the single segment built by
				// GetClipBaseLine.
				return ViewportClip.CutTypes.OnLine;
			}
		}

		#region プロパティ
		/// <summary>
		/// 陰線削除用 直線取得(断面・展開図用)
		/// </summary>
		private ValleLia.Math.Line GetClipBaseLine()
		{
			// 陰線クリップ用直線作成
			ValleLia.Primitives.SteelOfTType primitive = this.primitive;
			// primitive.Normal is -Vector, so this line spans the member's length through the base
			// point, from base + Vector·Depth/2 (pv4) to base - Vector·Depth/2 (pv2). Its length
			// equals Depth, which GetPrimitives relies on when turning clipped segments back into
			// pieces.
			ValleLia.Math.Point pV1 = primitive.Normal * ( primitive.Depth * ( 1.0 / 2 ) );
			ValleLia.Math.Point pv2 = this.primitive.BasePoint + pV1;
			ValleLia.Primitives.SteelOfTType primitive1 = this.primitive;
			ValleLia.Math.Point pV3 = primitive1.Normal * ( primitive1.Depth * ( 1.0 / 2 ) );
			ValleLia.Math.Point pv4 = this.primitive.BasePoint - pV3;
			ValleLia.Math.Line clipBaseLine = new ValleLia.Math.Line( pv4, pv2 );

			GC.KeepAlive(this);
			return clipBaseLine;
		}
		#endregion

		#region アウトラインプロセッサ用の図形生成メソッド
		/// <summary>
		/// ValleLia.Primitives.Primitiveリスト取得(アウトラインプロセッサ用)
		/// </summary>
		/// <param name="drawingSurface">表示面</param>
		/// <returns>ValleLia.Primitives.Primitiveリスト</returns>
		/// <param name="clipCheck">制限チェック</param>
		/// <param name="clipped">クリップ状態</param>
		private PrimitiveList GetPrimitives( IDrawingSurface drawingSurface, bool clipCheck, ref bool clipped )
		{
			// clipped is reset first, so a caller's earlier value never survives when nothing is
			// cut.
			clipped = false;
			ViewportClipBox.ClipLineResultList drawLines = this.GetClipLineResult( 
				this.ClipCutType, this.IsPrivateViewport, this.GetClipBaseLine(), drawingSurface, clipCheck, ref clipped );

			PrimitiveList primitives = new PrimitiveList();
			// No surviving segments means the member is clipped away entirely, and an empty list
			// comes back.
			if ( drawLines.Count == 0 )
			{
				GC.KeepAlive(this);
				return primitives;
			}

			// 陰線削除を利用しない場合はこの線ひとつ
			if ( drawLines.ContainsSW(0) )
			{
				// With no hidden-line cutting, the entity's own primitive goes into the list, not
				// a copy. Callers that alter primitives clone them first, as GetExportPrimitives
				// and the redraw pass in CreateDrawEntity do.
				primitives.Add( this.primitive );
			}
			else
			{
				for ( int i=0 ; i<drawLines.Count ; i++ )
				{
					ValleLia.Math.Line drawLine = drawLines[i].Line;

					// 表示用データを作る(陰線消しの有無に関係無い)
					ValleLia.Primitives.SteelOfTType drawPrimitive = (ValleLia.Primitives.SteelOfTType)this.primitive.Clone();
					// Each visible segment becomes a clone whose Depth is the segment length. Its
					// base point is the segment middle projected onto the axis through the
					// original base point. Example: Depth 1000 with a 300-long stretch hidden in
					// the middle gives two 350-long pieces, each centred on its own segment.
					drawPrimitive.Depth = drawLine.Length();

					ValleLia.Math.Point linePoint = drawLine.Middle;

					ValleLia.Primitives.SteelOfTType primitive = this.primitive;
					ValleLia.Math.Point point = primitive.BasePoint + primitive.Normal;

					ValleLia.Math.Point basePoint = ValleLia.Math.Line.Project( this.primitive.BasePoint, point, linePoint );
					drawPrimitive.BasePoint = basePoint;

					// 図形一覧に格納する
					primitives.Add( drawPrimitive );
				}

				// 切り出されていることを記録
				clipped = true;
			}

			GC.KeepAlive(this);
			return primitives;
		}

		/// <summary>
		/// ValleLia.Primitives.Primitiveリスト取得(アウトラインプロセッサ用)
		/// </summary>
		/// <param name="drawingSurface">表示面</param>
		/// <returns>ValleLia.Primitives.Primitiveリスト</returns>
		/// <param name="clipCheck">制限チェック</param>
		private PrimitiveList GetPrimitives( IDrawingSurface drawingSurface, bool clipCheck )
		{
			// 切り出されているか？
			bool clipped = false;
			// Overload for callers that do not need to know whether clipping happened.
			return this.GetPrimitives( drawingSurface, clipCheck, ref clipped );
		}
		#endregion

		#region 静的(Shared)メソッド
		/// <summary>
		/// Scans the T-section table for a row where all four sizes match exactly, comparing the
		/// third argument with the item's T1 and the fourth with T2. The first match's Kg is
		/// returned, or 0 when no row matches.
		/// </summary>
		public static double GetUnitWeight(double heightA, double heightB, double thicknessB, double thicknessA)
		{
			System.Collections.Generic.List<ValleLia.Tools.SteelSizeTable.Item> items = ValleLia.Application.SteelSizeTable.TTypeItems;
			double unitWeight = 0;
			for ( int i=0 ; i<items.Count ; i++ )
			{
				if (heightA == items[i].H & heightB == items[i].B & thicknessB == items[i].T1 & thicknessA == items[i].T2)
				{
					unitWeight = items[i].Kg;
					break;
				}
			}
			return unitWeight;
		}

		/// <summary>
		/// 部材品名のデフォルトのリンク先を返します
		/// </summary>
		/// <returns></returns>
		public static string GetDefaultItemNameLinkText()
		{
			// Produces "T " followed by a link to the Parts.型番 property with the "c0" option;
			// FormatedItemName uses this when the setting is absent.
			return SteelOfTType.ItemNamePrefix + CommonEntity.GetLinkText( "Parts.型番", "c0" );
		}
		#endregion

		#region Entity メンバ
		// 図形種
		public override string EntityType
		{
			get
			{
				// Type key for this entity; the GetExpSel methods also use it as the group and as
				// the item prefix.
				return "General.SteelOfTType.SteelOfTType";
			}
		}

		public override string ToolTipMessage
		{
			get
			{
				// The tooltip shows the text of the Route.Weight property.
				PropertyInfo info = ValleLia.Application.PropertyInfos["Route.Weight"];
				return this.GetPropertyText( info, null );
			}
		}

		public override bool EnableAggregate
		{
			get
			{
				return true;
			}
		}

		public override bool EnableZoneProperty
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// 集計時に使用するプロパティ
		/// </summary>
		/// <param name="arg"></param>
		/// <returns></returns>
		public override AggregateData[] GetAggregateData(AggregateArg arg, ValleLia.Tools.AggregateFile aggregateFile)
		{
			// A given aggregate file without the "Steel.TType" group means this entity is not
			// collected; a null file means it is always collected.
			if ( aggregateFile != null && ! aggregateFile.ContainsGroupKey("Steel.TType") )
			{
				GC.KeepAlive(this);
				return null;
			}
			AggregateData[] ret = new AggregateData[1];

			// 部材
			AggregateDataSteel dataSteel = new AggregateDataSteel();
			ret[0] = dataSteel;

			dataSteel.GroupKey = "Steel.TType";
			dataSteel.AssortGroup = this.GetAggregateGroupName( "Steel", "Steel.TType" );
			Layer layer = this.FindLayer( this.LayerID );
			// The layer name falls back to empty when the layer ID is not found.
			string layerName = "";
			if (layer != null)
			{
				layerName = layer.Name;
			}
			dataSteel.Layer = layerName;
			dataSteel.Floor = this.BaseFloorName;
			dataSteel.Item = "T形鋼";
			dataSteel.Size = this.SteelSize;
			// Length is Depth rounded to two decimals, while Value carries the unrounded Weight.
			dataSteel.Length = Calc.Round(this.Depth,2);
			this.SetAggregateCustomPropertyZoneData( arg, dataSteel );
			dataSteel.Value = this.Weight;

			GC.KeepAlive(this);
			return ret;
		}
		#endregion

		#region ICloneable メンバ
		/// <summary>
		/// クローン作成
		/// </summary>
		/// <returns>生成した図形の複製</returns>
		public override DbEntity Clone()
		{
			// Clone relies entirely on Copy, so anything Copy skips is also missing from clones.
			SteelOfTType entity = new SteelOfTType();
			entity.Copy( this );
			return entity;
		}
		#endregion

		#region IDataIO メンバ		
		public override void Copy( DbEntity sourceEntity )
		{
			// 基本項目をコピー
			base.Copy( sourceEntity );

			// Only a SteelOfTType source supplies the shape, unit weight and raw floor name; other
			// sources copy just the base items. The raw field is copied so that an empty floor
			// name stays worked out from height.
			SteelOfTType source = sourceEntity as SteelOfTType;
			if ( source != null )
			{
				// 図形をコピー
				this.primitive.Copy( source.primitive );

				this.unitWeight = source.unitWeight;

				this.baseFloorName = source.baseFloorName;
			}
		}

		public override void Read( DictionaryReader reader )
		{
			// 基本項目を読み込み
			base.Read( reader );

			// 図形を読み込み
			this.primitive.Read( reader, "" );
			// Keys and order match Write: base items, the primitive with an empty prefix,
			// "UnitWeight", then "BaseFloorName". Changing a key in one place needs the same
			// change in the other for saved data to load.
			reader.ReadDouble("UnitWeight", ref this.unitWeight);

			reader.ReadString("BaseFloorName", ref this.baseFloorName);

			GC.KeepAlive(this);
		}
		
		public override void Write( DictionaryWriter writer )
		{
			// 基本項目を書き込み
			base.Write( writer );

			// 図形を書き込み
			this.primitive.Write( writer, "" );

			writer.WriteDouble( "UnitWeight", this.unitWeight );

			writer.WriteString("BaseFloorName", this.baseFloorName);

			GC.KeepAlive(this);
		}
		#endregion

		#region パラメータまわり

		public override bool GetParameter(string name, ref string value)
		{
			//基本処理
			if ( base.GetParameter( name, ref value ) )
			{
				return true;
			}
			//名前を割った値
			string paramName = ValleLia.Math.StringConvert.GetParameterName( name );

			// Names are reduced by GetParameterName before matching, while SetParameter compares
			// the full name as given. Names not listed here fall into the on-line branch, which
			// returns false when nothing there matches either.
			if ( paramName == "Normal" )
			{
				ValleLia.Math.Point normal = this.Normal;
				value = normal.ToString();
			}
			else if ( paramName == "Vector" )
			{
				ValleLia.Math.Point vector = this.Vector;
				value = vector.ToString();
			}
			else if ( paramName == "YVector" )
			{
				ValleLia.Math.Point normal = this.YVector;
				value = normal.ToString();
			}
			else if ( paramName == "PenColor" )
			{
				short penColor = this.PenColor;
				value = penColor.ToString();
			}
			else if ( paramName == "PenWidth" )
			{
				short penWidth = this.PenWidth;
				value = penWidth.ToString();
			}
			else if ( paramName == "PenPattern" )
			{
				short penLineTypeID = this.PenPattern;
				value = penLineTypeID.ToString();
			}
			else if ( paramName == "HatchStyleType" )
			{
				short hatchStyleType = this.HatchStyleType;
				value = hatchStyleType.ToString();
			}
			else if ( paramName == "HatchPitch" )
			{
				float pitch = this.HatchPitch;
				value = pitch.ToString();
			}
			else if ( paramName == "HatchWidth" )
			{
				short hatchWidth = this.HatchWidth;
				value = hatchWidth.ToString();
			}
			else if ( paramName == "Paint" )
			{
				PaintFlags paint = this.Paint;
				value = paint.ToString();
			}
			else if ( paramName == "CGColor" )
			{
				uint color = this.CGColor;
				value = color.ToString();
			}
			else if ( paramName == "Length" )
			{
				double length = this.Depth;
				value = length.ToString();
			}
			else if ( paramName == "SizeT1" )
			{
				// "SizeT1" reports ThicknessA, which is the primitive's ThicknessB field.
				double thicknessA = this.ThicknessA;
				value = thicknessA.ToString();
			}
			else if ( paramName == "SizeT2" )
			{
				double thicknessB = this.ThicknessB;
				value = thicknessB.ToString();
			}
			else if ( paramName == "SizeH" )
			{
				double heightA = this.HeightA;
				value = heightA.ToString();
			}
			else if ( paramName == "SizeB" )
			{
				double heightB = this.HeightB;
				value = heightB.ToString();
			}
			else if ( paramName == "Weight" )
			{
				double weight = this.Weight;
				value = weight.ToString();
			}
			else if ( paramName == "Height" )
			{
				// Heights are rounded with RoundEntity before formatting; "Height_NoCommand"
				// returns the same value as "Height".
				double height = Calc.RoundEntity(this.Interval);
				value = height.ToString();
			}
			else if ( paramName == "Height_NoCommand" )
			{
				double heightN = Calc.RoundEntity(this.Interval);
				value = heightN.ToString();
			}
			else if ( paramName == "TopHeight" )
			{
				double heightToped = Calc.RoundEntity(this.IntervalFromTop);
				value = heightToped.ToString();
			}
			else if ( paramName == "BottomHeight" )
			{
				double heightBottomed = Calc.RoundEntity(this.IntervalFromBottom);
				value = heightBottomed.ToString();
			}
			else if ( paramName == "Height_Meter" )
			{
				// mm => m
				double heightM =  Calc.RoundEntity(this.Interval) * 0.001;
				// Example: an Interval of 3200 gives "3.2".
				value = heightM.ToString();
			}
			else if ( paramName == "TopHeight_Meter" )
			{
				// mm => m
				double heightToped =  Calc.RoundEntity(this.IntervalFromTop) * 0.001;
				value = heightToped.ToString();
			}
			else if ( paramName == "BottomHeight_Meter" )
			{
				// mm => m
				double heightBottomed =  Calc.RoundEntity(this.IntervalFromBottom) * 0.001;
				value = heightBottomed.ToString();
			}
			else if ( paramName == "BaseFloorName" )
			{
				value = this.BaseFloorName;
			}
			else if ( paramName == "SteelSizeT" )
			{
				value = this.SteelSize;
			}
			else if ( paramName == "HaveBrokenLine" )
			{
				bool middlefolded = this.HaveBrokenLine;
				value = middlefolded.ToString();
			}
			else if ( paramName == "OldFormatedSize" )
			{
				// Four names ("OldFormatedSize", "FormatedSize", "PartsItemName" and "型番") all
				// return FormatedSize.
				value = this.FormatedSize;
			}
			else if ( paramName == "FormatedSize" )
			{
				value = this.FormatedSize;
			}
			else if ( paramName == "PartsItemName" )
			{
				value = this.FormatedSize;
			}
			else if ( paramName == "名称" )   //単品情報画面を表示するための名前
			{
				value = this.FormatedItemName;
			}
			else if ( paramName == "型番" )   //単品情報画面を表示するための型番
			{
				value = this.FormatedSize;
			}
			else if ( paramName == "BasePoint" )
			{
				ValleLia.Math.Point basePoint = this.BasePoint;
				value = basePoint.ToString();
			}
			else if ( paramName == "LeftCenterPointOfLower" )
			{
				ValleLia.Math.Point point = this.LeftCenterPointOfLower;
				value = point.ToString();
			}
			else if ( paramName == "RightCenterPointOfLower" )
			{
				ValleLia.Math.Point point = this.RightCenterPointOfLower;
				value = point.ToString();
			}
			else if ( paramName == "LeftBottomPointOfUpper" )
			{
				ValleLia.Math.Point point = this.LeftBottomPointOfUpper;
				value = point.ToString();
			}
			else if ( paramName == "LeftTopPointOfUpper" )
			{
				ValleLia.Math.Point point = this.LeftTopPointOfUpper;
				value = point.ToString();
			}
			else if ( paramName == "RightBottomPointOfUpper" )
			{
				ValleLia.Math.Point point = this.RightBottomPointOfUpper;
				value = point.ToString();
			}
			else if ( paramName == "RightTopPointOfUpper" )
			{
				ValleLia.Math.Point point = this.RightTopPointOfUpper;
				value = point.ToString();
			}
			else if ( paramName == "LeftCenterPointOfUpper" )
			{
				ValleLia.Math.Point point = this.LeftCenterPointOfUpper;
				value = point.ToString();
			}
			else if ( paramName == "RightCenterPointOfUpper" )
			{
				ValleLia.Math.Point point = this.RightCenterPointOfUpper;
				value = point.ToString();
			}
			else if ( paramName == "BottomPointOfUpper" )
			{
				ValleLia.Math.Point point = this.BottomPointOfUpper;
				value = point.ToString();
			}
			else if ( paramName == "TopPointOfUpper" )
			{
				ValleLia.Math.Point point = this.TopPointOfUpper;
				value = point.ToString();
			}
			else if ( paramName == "CenterPointOfLower" )
			{
				ValleLia.Math.Point point = this.CenterPointOfLower;
				value = point.ToString();
			}
			else if ( paramName == "LeftPoint" )
			{
				ValleLia.Math.Point point = this.LeftPoint;
				value = point.ToString();
			}
			else if ( paramName == "RightPoint" )
			{
				ValleLia.Math.Point point = this.RightPoint;
				value = point.ToString();
			}
			else
			{
				// 線上の点
				double points = ValleLia.Math.StringConvert.GetParameterBracketToDouble(name, 0);
				// Point-on-edge names carry a fraction in brackets, read with a default of 0. The
				// fraction blends between two points of the primitive's Edges list, and these
				// indices need that list to hold at least 16 points. For each name, the endpoint
				// order matches the segment CreateSearchPoints builds for the same name.
				ValleLia.Math.PointArray thisPoints = this.primitive.Edges;

				if (paramName == "OnLineRightOfUpper")
				{
					ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(thisPoints[1], thisPoints[0], points);
					value = point.ToString();
				}
				else if (paramName == "OnLineRightOfUpperIn")
				{
					ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(thisPoints[2], thisPoints[7], points);
					value = point.ToString();
				}
				else if (paramName == "OnLineRightOfMiddleCenterB")
				{
					ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(thisPoints[6], thisPoints[5], points);
					value = point.ToString();
				}
				else if (paramName == "OnLineRightOfMiddleCenterT")
				{
					ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(thisPoints[3], thisPoints[4], points);
					value = point.ToString();
				}
				else if (paramName == "OnLineRightOfLower")
				{
					ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(thisPoints[4], thisPoints[5], points);
					value = point.ToString();
				}
				else if (paramName == "OnLineRightTop")
				{
					ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(thisPoints[1], thisPoints[2], points);
					value = point.ToString();
				}
				else if (paramName == "OnLineRightBottom")
				{
					ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(thisPoints[0], thisPoints[7], points);
					value = point.ToString();
				}
				else if (paramName == "OnLineLeftOfUpper")
				{
					ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(thisPoints[9], thisPoints[8], points);
					value = point.ToString();
				}
				else if (paramName == "OnLineLeftOfUpperIn")
				{
					ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(thisPoints[10], thisPoints[15], points);
					value = point.ToString();
				}
				else if (paramName == "OnLineLeftOfMiddleCenterB")
				{
					ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(thisPoints[14], thisPoints[13], points);
					value = point.ToString();
				}
				else if (paramName == "OnLineLeftOfMiddleCenterT")
				{
					ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(thisPoints[11], thisPoints[12], points);
					value = point.ToString();
				}
				else if (paramName == "OnLineLeftOfLower")
				{
					ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(thisPoints[12], thisPoints[13], points);
					value = point.ToString();
				}
				else if (paramName == "OnLineLeftTop")
				{
					ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(thisPoints[9], thisPoints[10], points);
					value = point.ToString();
				}
				else if (paramName == "OnLineLeftBottom")
				{
					ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(thisPoints[8], thisPoints[15], points);
					value = point.ToString();
				}
				else if (paramName == "OnLineBottomOfUpper")
				{
					ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(thisPoints[8], thisPoints[0], points);
					value = point.ToString();
				}
				else if (paramName == "OnLineBottomOfUpperIn")
				{
					ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(thisPoints[15], thisPoints[7], points);
					value = point.ToString();
				}
				else if (paramName == "OnLineTopOfUpper")
				{
					ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(thisPoints[9], thisPoints[1], points);
					value = point.ToString();
				}
				else if (paramName == "OnLineTopOfUpperIn")
				{
					ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(thisPoints[10], thisPoints[2], points);
					value = point.ToString();
				}
				else if (paramName == "OnLineCenterOfLowerB")
				{
					ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(thisPoints[13], thisPoints[5], points);
					value = point.ToString();
				}
				else if (paramName == "OnLineCenterOfUpperB")
				{
					ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(thisPoints[14], thisPoints[6], points);
					value = point.ToString();
				}
				else if (paramName == "OnLineCenterOfLowerT")
				{
					ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(thisPoints[12], thisPoints[4], points);
					value = point.ToString();
				}
				else if (paramName == "OnLineCenterOfUpperT")
				{
					ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(thisPoints[11], thisPoints[3], points);
					value = point.ToString();
				}
				else if (paramName == "OnLineCenterOfUpper")
				{
					// Centre-line variants first average two edge points at each end, then blend
					// from the midpoint of points 11 and 14 to the midpoint of points 3 and 6.
					ValleLia.Math.Point vUpperCenter = (thisPoints[3]+thisPoints[6])/2;
					//lower
					ValleLia.Math.Point vLowerCenter = (thisPoints[11]+thisPoints[14])/2;
					ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(vLowerCenter,vUpperCenter,points);
				
					value = point.ToString();
				}
				else if (paramName == "OnLineCenterOfLower")
				{
					ValleLia.Math.Point vUpperCenter = (thisPoints[12] + thisPoints[13]) / 2;
					//lower
					ValleLia.Math.Point vLowerCenter = (thisPoints[4] + thisPoints[5])/2;
					ValleLia.Math.Point point = ValleLia.Math.Line.Lerp(vUpperCenter,vLowerCenter,points);

					value = point.ToString();
				}
				else
				{
					// An unknown name returns false, and MeasureMove treats that as a point it
					// cannot resolve.
					GC.KeepAlive(this);
					return false;
				}
			}
			return true;
		}
		
		public override bool SetParameter(string name, string value)
		{
			//基本処理
			if ( base.SetParameter( name, value ) )
			{
				return true;
			}
			// Normal and the derived values (Weight, FormatedSize, corner points) have no case
			// here. They cannot be set by name and fall through to false.
			if ( name == "Vector" )
			{
				ValleLia.Math.Point vector = ValleLia.Math.Point.Parse( value );
				this.Vector = vector;
			}
			else if ( name == "YVector" )
			{
				ValleLia.Math.Point normal = ValleLia.Math.Point.Parse( value );
				this.YVector = normal;
			}
			else if ( name == "PenColor" )
			{
				this.PenColor = ValleLia.Math.StringConvert.ToInt16( value );
			}
			else if ( name == "PenWidth" )
			{
				this.PenWidth = ValleLia.Math.StringConvert.ToInt16( value );
			}
			else if ( name == "PenPattern" )
			{
				this.PenPattern = ValleLia.Math.StringConvert.ToInt16( value );
			}
			else if ( name == "HatchStyleType" )
			{
				this.HatchStyleType = ValleLia.Math.StringConvert.ToInt16( value );
			}
			else if ( name == "HatchPitch" )
			{
				this.HatchPitch = ValleLia.Math.StringConvert.ToSingle( value );
			}
			else if ( name == "HatchWidth" )
			{
				this.HatchWidth = ValleLia.Math.StringConvert.ToInt16( value );
			}
			else if ( name == "Paint" )
			{
				this.Paint = ValleLia.Math.StringConvert.ToEnum<PaintFlags>( value );
			}
			else if ( name == "CGColor" )
			{
				this.CGColor = ValleLia.Math.StringConvert.ToUInt32( value );
			}
			else if ( name == "Length" )
			{
				this.Depth = ValleLia.Math.StringConvert.ToDouble( value );
			}
			else if ( name == "SizeT1" )
			{
				this.ThicknessA = ValleLia.Math.StringConvert.ToDouble( value );
			}
			else if ( name == "SizeT2" )
			{
				this.ThicknessB = ValleLia.Math.StringConvert.ToDouble( value );
			}
			else if ( name == "SizeH" )
			{
				this.HeightA = ValleLia.Math.StringConvert.ToDouble( value );
			}
			else if ( name == "SizeB" )
			{
				this.HeightB = ValleLia.Math.StringConvert.ToDouble( value );
			}
			else if ( name == "Height" )
			{
				// Both "Height" and "Height_NoCommand" set Interval, whose effect depends on
				// whether the member is vertical.
				this.Interval = ValleLia.Math.StringConvert.ToDouble( value );
			}
			else if ( name == "Height_NoCommand" )
			{
				this.Interval = ValleLia.Math.StringConvert.ToDouble( value );
			}
			else if ( name == "TopHeight" )
			{
				this.IntervalFromTop = ValleLia.Math.StringConvert.ToDouble( value );
			}
			else if ( name == "BottomHeight" )
			{
				this.IntervalFromBottom = ValleLia.Math.StringConvert.ToDouble( value );
			}
			else if ( name == "BaseFloorName" )
			{
				this.BaseFloorName = value;
			}
			else if ( name == "SteelSizeT" )
			{
				// Goes through SteelSize, so all four sizes and UnitWeight change together.
				this.SteelSize = value;
			}
			else if ( name == "HaveBrokenLine" )
			{
				this.HaveBrokenLine = ValleLia.Math.StringConvert.ToBoolean( value );
			}
			else if ( name == "BasePoint" )
			{
				ValleLia.Math.Point basePoint = ValleLia.Math.Point.Parse( value );
				this.BasePoint = basePoint;
			}
			else 
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}
		
		public override bool CheckParameters( StringCollection errs )
		{
			bool result = true;

			// Every check runs even after one fails, so errs can collect several messages at once;
			// a null errs still gets the boolean result. 0.01 is the smallest size accepted.
			if ( this.Depth < 0.01 )
			{
				result = false;
				if ( errs != null )
				{
					errs.Add( "長さに0以下の数値は指定できません" );
				}
			}
			if ( this.ThicknessA < 0.01 )
			{
				result = false;
				if ( errs != null )
				{
					errs.Add( "サイズt1に0以下の数値は指定できません" );
				}
			}
			if ( this.ThicknessB < 0.01 )
			{
				result = false;
				if ( errs != null )
				{
					errs.Add( "サイズt2に0以下の数値は指定できません" );
				}
			}
			if ( this.HeightA < 0.01 )
			{
				result = false;
				if ( errs != null )
				{
					errs.Add( "サイズHに0以下の数値は指定できません" );
				}
			}
			if ( this.HeightB < 0.01 )
			{
				result = false;
				if ( errs != null )
				{
					errs.Add( "サイズBに0以下の数値は指定できません" );
				}
			}
			// These two checks compare HeightA with ThicknessA and HeightB with ThicknessB.
			if ( this.HeightA < this.ThicknessA )
			{
				result = false;
				if ( errs != null )
				{
					errs.Add( "サイズHとサイズt2の関係は、サイズHがサイズt2の二倍以上である必要があります" );
				}
			}
			if ( this.HeightB < this.ThicknessB )
			{
				result = false;
				if ( errs != null )
				{
					errs.Add( "サイズBとサイズt1の関係は、サイズBがサイズt1以上である必要があります" );
				}
			}

			GC.KeepAlive(this);
			return result;
		}

		public override StringCollection GetParameterNamesOfParameterLink()
		{
			StringCollection result = base.GetParameterNamesOfParameterLink();

			// Same IDs as GetPropertyIDs except Geometry.BasePoint; each ID needs a matching case
			// in GetPropertyState.
			result.Add( "Design.PenColor" );
			result.Add( "Design.PenWidth" );
			result.Add( "Design.PenPattern" );
			result.Add( "Design.HatchStyleType" );
			result.Add( "Design.HatchPitch" );
			result.Add( "Design.HatchWidth" );
			result.Add( "Design.Paint" );
			result.Add( "Design.CGColor" );
			result.Add( "Route.Length" );
			result.Add( "Route.Height_NoCommand" );
			result.Add( "Route.TopHeight" );
			result.Add( "Route.BottomHeight" );
			result.Add( "Route.BaseFloorName" );
			result.Add( "Route.Weight" );
			result.Add( "Route.SteelSizeT" );
			result.Add( "Display.HaveBrokenLine" );
			result.Add( "FormatedString.FormatedSize" );

			GC.KeepAlive(this);
			return result;
		}

		public override StringCollection GetPropertyIDs( GetPropertyIDsArg arg )
		{
			// 基本属性の取得
			StringCollection ids = base.GetPropertyIDs( arg );

			ids.Add( "Design.PenColor" );
			ids.Add( "Design.PenWidth" );
			ids.Add( "Design.PenPattern" );
			ids.Add( "Design.HatchStyleType" );
			ids.Add( "Design.HatchPitch" );
			ids.Add( "Design.HatchWidth" );
			ids.Add( "Design.Paint" );
			ids.Add( "Design.CGColor" );
			ids.Add( "Route.Length" );
			ids.Add( "Route.Height_NoCommand" );
			ids.Add( "Route.TopHeight" );
			ids.Add( "Route.BottomHeight" );
			ids.Add( "Route.BaseFloorName" );
			ids.Add( "Route.Weight" );
			ids.Add( "Route.SteelSizeT" );
			ids.Add( "Display.HaveBrokenLine" );
			ids.Add( "FormatedString.FormatedSize" );
			ids.Add( "Geometry.BasePoint" );

			GC.KeepAlive(this);
			return ids;
		}

		public override DbEntity.PropertyState GetPropertyState( string propertyID )
		{
			DbEntity.PropertyState state = base.GetPropertyState( propertyID );
			
			// A state already decided by the base class takes priority over the cases below.
			if ( state != DbEntity.PropertyState.None )
			{
				//最初に見つかった状態を返す
				GC.KeepAlive(this);
				return state;
			}

			if ( propertyID == "Design.PenColor" )
			{
				state = DbEntity.PropertyState.Normal;
			}
			else if ( propertyID == "Design.PenWidth" )
			{
				state = DbEntity.PropertyState.Normal;
			}
			else if ( propertyID == "Design.PenPattern" )
			{
				state = DbEntity.PropertyState.Normal;
			}
			else if ( propertyID == "Design.HatchStyleType" )
			{
				state = DbEntity.PropertyState.Normal;
			}
			else if ( propertyID == "Design.HatchPitch" )
			{
				// Pitch and width are read-only while HatchStyleType is 0 or below.
				state = (this.HatchStyleType <= 0 ? DbEntity.PropertyState.ReadOnly : DbEntity.PropertyState.Normal);
			}
			else if ( propertyID == "Design.HatchWidth" )
			{
				state = (this.HatchStyleType <= 0 ? DbEntity.PropertyState.ReadOnly : DbEntity.PropertyState.Normal);
			}
			else if ( propertyID == "Design.Paint" )
			{
				state = DbEntity.PropertyState.Normal;
			}
			else if ( propertyID == "Design.CGColor" )
			{
				state = DbEntity.PropertyState.Normal;
			}
			else if ( propertyID == "Route.Length" )
			{
				state = DbEntity.PropertyState.Normal;
			}
			else if ( propertyID == "Route.Height_NoCommand" )
			{
				state = DbEntity.PropertyState.Normal;
			}
			else if ( propertyID == "Route.TopHeight" )
			{
				state = DbEntity.PropertyState.Normal;
			}
			else if ( propertyID == "Route.BottomHeight" )
			{
				state = DbEntity.PropertyState.Normal;
			}
			else if ( propertyID == "Route.BaseFloorName" )
			{
				state = DbEntity.PropertyState.Normal;
			}
			else if ( propertyID == "Route.Weight" )
			{
				// Weight is derived from Depth and UnitWeight, so it is shown but never edited;
				// FormatedSize is read-only for the same reason.
				state = DbEntity.PropertyState.ReadOnly;
			}
			else if ( propertyID == "Route.SteelSizeT" )
			{
				state = DbEntity.PropertyState.Normal;
			}
			else if ( propertyID == "Display.HaveBrokenLine" )
			{
				state = DbEntity.PropertyState.Normal;
			}
			else if ( propertyID == "FormatedString.FormatedSize" )
			{
				state = DbEntity.PropertyState.ReadOnly;
			}
			else if ( propertyID == "Geometry.BasePoint" )
			{
				state = DbEntity.PropertyState.Normal;
			}
			GC.KeepAlive(this);
			return state;
		}
		#endregion

		#region IMeasure

		#region プロパティ
		public override StringCollection GetMeasureIDs( GetMeasureIDsArg arg )
		{
			StringCollection ret = new StringCollection();

			// Only the upper part's top and bottom edges are offered for measuring.
			ret.Add( "Line.OnLineTopOfUpper" );
			ret.Add( "Line.OnLineBottomOfUpper" );

			GC.KeepAlive(this);
			return ret;
		}
		#endregion
		#endregion

		#region IDrawEntity メンバ
		public override DrawEntity CreateDrawEntity( IDrawingSurface drawingSurface )
		{
			// Returns null before any clipping work when the basic draw entity cannot be made.
			DrawEntity drawEntity = this.CreateBasicDrawEntity( drawingSurface );
			if ( drawEntity == null )
			{
				return null;
			}

			bool temporaryColor = false;
			// Clipping is checked only when the draw entity is not in a temporary colour. The
			// temporaryColor variable receives GetPrimitives' clipped flag, not a colour.
			byte clipCheck = ( drawEntity.TemporaryColor ? (byte)0 : (byte)1 );
			ValleLia.Primitives.PrimitiveList primitives = this.GetPrimitives( drawingSurface, clipCheck != 0, ref temporaryColor );

			//クリップ処理有りのOn時に何か陰線が削除されていたら、点線としたものを描画する
			if ( temporaryColor && this.IsShowClipped( drawingSurface ) )
			{
				// When something was cut and the surface shows clipped parts, the full unclipped
				// shape is drawn again. These are clones marked HL_NoneHiddenLine with pen colour
				// 1000, so the entity's own primitive is left as it is.
				foreach ( ValleLia.Primitives.Primitive primitive in this.GetPrimitives( drawingSurface, false ) )
				{
					ValleLia.Primitives.Primitive clipPrimitive = primitive.Clone();
					clipPrimitive.HL_NoneHiddenLine = true;
					clipPrimitive.SetPenColor( 1000 );
					clipPrimitive.AddDrawItemsToDrawEntity( drawEntity, drawingSurface );
				}
			}

			//部材情報
			System.Drawing.Color memberDisplayCheckColor = new System.Drawing.Color();
			// Outside check mode, the colour stays the default Color value.
			if ( this.CheckMode )
			{
				
				ValleLia.Math.Point point = this.BasePoint;
				memberDisplayCheckColor = this.GetDisplayCheckColor( point );
			}

			foreach ( ValleLia.Primitives.Primitive primitive in primitives )
			{
				// Each visible piece is passed through GetDrawingsComparisonAndCheckModePrimitive
				// with the check colour before it is added.
				this.GetDrawingsComparisonAndCheckModePrimitive( primitive, memberDisplayCheckColor ).AddDrawItemsToDrawEntity( 
					drawEntity, drawingSurface );
			}

			GC.KeepAlive(this);
			return drawEntity;
		}
		#endregion

		#region IExportEntity メンバ
		public override ValleLia.Primitives.ExportPrimitives GetExportPrimitives( IDrawingSurface drawingSurface )
		{
			System.Drawing.Color memberDisplayCheckColor = new System.Drawing.Color();
			//部材情報
			if ( this.CheckMode )
			{
				ValleLia.Math.Point point = this.BasePoint;
				memberDisplayCheckColor = this.GetDisplayCheckColor( point );
			}

			// 図形リストを作る
			ValleLia.Primitives.ExportPrimitives primitives = this.CreateBasicExportPrimitives( drawingSurface );
			if ( primitives == null )
			{
				return null;
			}

			// Export always clips and works on clones, so recolouring for check mode leaves the
			// entity's own primitive untouched.
			foreach ( ValleLia.Primitives.Primitive primitive in this.GetPrimitives( drawingSurface, true ) )
			{
				ValleLia.Primitives.Primitive workPrimitive = primitive.Clone();
				if ( this.CheckMode )
				{
					workPrimitive.SetPenColor( memberDisplayCheckColor );
				}

				// 図形リストに格納する
				primitives.Add( workPrimitive );
			}

			GC.KeepAlive(this);
			return primitives;
		}
		#endregion

		#region IPoints メンバ
		public override SearchPoints CreateSearchPoints( IDrawingSurface drawingSurface )
		{
			// 捕捉点集合を作る
			SearchPoints result = new SearchPoints();
			ValleLia.Math.Point p;

			// 頂点をセットする
			p = this.RightCenterPointOfLower;
			// Vertex snaps use these eight named points. Each name is one that GetParameter
			// accepts, so a snapped point can be found again by name.
			result.AddPoint( "RightCenterPointOfLower", p, drawingSurface );

			p = this.LeftCenterPointOfLower;
			result.AddPoint( "LeftCenterPointOfLower", p, drawingSurface );

			p = this.RightTopPointOfUpper;
			result.AddPoint( "RightTopPointOfUpper", p, drawingSurface );

			p = this.RightBottomPointOfUpper;
			result.AddPoint( "RightBottomPointOfUpper", p, drawingSurface );

			p = this.RightCenterPointOfUpper;
			result.AddPoint( "RightCenterPointOfUpper", p, drawingSurface );

			p = this.LeftTopPointOfUpper;
			result.AddPoint( "LeftTopPointOfUpper", p, drawingSurface );

			p = this.LeftBottomPointOfUpper;
			result.AddPoint( "LeftBottomPointOfUpper", p, drawingSurface );

			p = this.LeftCenterPointOfUpper;
			result.AddPoint( "LeftCenterPointOfUpper", p, drawingSurface );

			// 線上の点をセットする
			ValleLia.Math.PointArray pointArray = this.primitive.Edges;
			// On-line snaps use the primitive's Edges points. Each Line runs from its first point
			// to its second, in the same order GetParameter blends for that name, so a fraction
			// along the snapped line maps back to the same spot.
			ValleLia.Math.Point point = pointArray[0];
			ValleLia.Math.Point point1 =pointArray[1];
			result.AddOnLine( "OnLineRightOfUpper", new ValleLia.Math.Line( point1, point ), drawingSurface );

			point = pointArray[1];
			point1 = pointArray[9];
			result.AddOnLine( "OnLineTopOfUpper", new ValleLia.Math.Line( point1, point ), drawingSurface );

			point = pointArray[8];
			point1 = pointArray[9];
			result.AddOnLine( "OnLineLeftOfUpper", new ValleLia.Math.Line( point1, point ), drawingSurface );

			point = pointArray[0];
			point1 = pointArray[8];
			result.AddOnLine( "OnLineBottomOfUpper", new ValleLia.Math.Line( point1, point ), drawingSurface );

			point = pointArray[5];
			point1 = pointArray[4];
			result.AddOnLine( "OnLineRightOfLower", new ValleLia.Math.Line( point1, point ), drawingSurface );

			point = pointArray[13];
			point1 = pointArray[12];
			result.AddOnLine( "OnLineLeftOfLower", new ValleLia.Math.Line( point1, point ), drawingSurface );

			point = pointArray[7];
			point1 = pointArray[0];
			result.AddOnLine( "OnLineRightBottom", new ValleLia.Math.Line( point1, point ), drawingSurface );

			point = pointArray[2];
			point1 = pointArray[1];
			result.AddOnLine( "OnLineRightTop", new ValleLia.Math.Line( point1, point ), drawingSurface );

			point = pointArray[10];
			point1 = pointArray[9];
			result.AddOnLine( "OnLineLeftTop", new ValleLia.Math.Line( point1, point ), drawingSurface );

			point = pointArray[15];
			point1 = pointArray[8];
			result.AddOnLine( "OnLineLeftBottom", new ValleLia.Math.Line( point1, point ), drawingSurface );

			point = (pointArray[3]+pointArray[6])/2;
			point1 = (pointArray[11]+pointArray[14])/2;
			result.AddOnLine( "OnLineCenterOfUpper", new ValleLia.Math.Line( point1, point ), drawingSurface );

			point = (pointArray[4]+pointArray[5])/2;
			point1 = (pointArray[12]+pointArray[13])/2;
			result.AddOnLine( "OnLineCenterOfLower", new ValleLia.Math.Line( point1, point ), drawingSurface );

			point = pointArray[7];
			point1 = pointArray[2];
			result.AddOnLine( "OnLineRightOfUpperIn", new ValleLia.Math.Line( point1, point ), drawingSurface );

			point = pointArray[2];
			point1 = pointArray[10];
			result.AddOnLine( "OnLineTopOfUpperIn", new ValleLia.Math.Line( point1, point ), drawingSurface );

			point = pointArray[15];
			point1 = pointArray[10];
			result.AddOnLine( "OnLineLeftOfUpperIn", new ValleLia.Math.Line( point1, point ), drawingSurface );

			point = pointArray[7];
			point1 = pointArray[15];
			result.AddOnLine( "OnLineBottomOfUpperIn", new ValleLia.Math.Line( point1, point ), drawingSurface );

			point = pointArray[5];
			point1 = pointArray[13];
			result.AddOnLine( "OnLineCenterOfLowerB", new ValleLia.Math.Line( point1, point ), drawingSurface );

			point = pointArray[6];
			point1 = pointArray[14];
			result.AddOnLine( "OnLineCenterOfUpperB", new ValleLia.Math.Line( point1, point ), drawingSurface );

			point = pointArray[4];
			point1 = pointArray[12];
			result.AddOnLine( "OnLineCenterOfLowerT", new ValleLia.Math.Line( point1, point ), drawingSurface );

			point = pointArray[3];
			point1 = pointArray[11];
			result.AddOnLine( "OnLineCenterOfUpperT", new ValleLia.Math.Line( point1, point ), drawingSurface );

			point = pointArray[5];
			point1 = pointArray[6];
			result.AddOnLine( "OnLineRightOfMiddleCenterB", new ValleLia.Math.Line( point1, point ), drawingSurface );

			point = pointArray[4];
			point1 = pointArray[3];
			result.AddOnLine( "OnLineRightOfMiddleCenterT", new ValleLia.Math.Line( point1, point ), drawingSurface );

			point = pointArray[13];
			point1 = pointArray[14];
			result.AddOnLine( "OnLineLeftOfMiddleCenterB", new ValleLia.Math.Line( point1, point ), drawingSurface );

			point = pointArray[12];
			point1 = pointArray[11];
			result.AddOnLine( "OnLineLeftOfMiddleCenterT", new ValleLia.Math.Line( point1, point ), drawingSurface );

			GC.KeepAlive(this);
			return result;
		}
		#endregion

		#region ITrackable メンバ
		public override Trackers CreateTrackers( IDrawingSurface drawingSurface )
		{
			// 操作線を作る
			Trackers result = new Trackers();

			// 操作線をセットする
			ValleLia.Math.Point point = this.LeftPoint;
			// LeftPoint drags along -Vector and RightPoint along +Vector; these names are the
			// cases ModifyOnAxis handles.
			ValleLia.Math.Point axis = this.Vector * (-1.0);
			Tracker tLeftMid = this.CreateModifyOnAxisTracker( drawingSurface, "LeftPoint", point, point, axis );
			result.Add( tLeftMid );

			point = this.RightPoint;
			axis = this.Vector;
			Tracker tRightMid = this.CreateModifyOnAxisTracker( drawingSurface, "RightPoint", point, point, axis );
			result.Add( tRightMid );

			point = this.BasePoint;
			axis = this.Vector;
			ValleLia.Math.Point normal = this.Normal;
			// The rotate tracker sits on the base point, with its angle taken from Normal and
			// Vector.
			double angle = this.GetRotateTrackerAngle( normal, axis, null );
			Tracker t = this.CreateRotateTracker( drawingSurface, point, angle );
			result.Add( t );

			// 操作線をセットする
			point = this.BasePoint;
			Tracker tt = this.CreateMoveTracker( drawingSurface, point );
			result.Add( tt );

			GC.KeepAlive(this);
			return result;
		}
		#endregion

		#region IHiddenEntity メンバ
		public override HiddenEntity CreateHiddenEntity( IDrawingSurface drawingSurface, float gap )
		{
			HiddenEntity hiddenEntity = this.CreateBasicHiddenEntity( drawingSurface, gap );
			if ( hiddenEntity == null )
			{
				return null;
			}

			// Hidden-line data uses the clipped pieces, just as drawing and export do.
			foreach ( ValleLia.Primitives.Primitive primitive in this.GetPrimitives( drawingSurface, true ) )
			{
				primitive.AddHiddenItemsToHiddenEntity( hiddenEntity, drawingSurface );
			}

			GC.KeepAlive(this);
			return hiddenEntity;
		}
		#endregion

		#region IShadingEntity メンバ
		public override ShadingEntity CreateShadingEntity( ShadingDocument shadingDocument )
		{
			ShadingEntity shadeEntity = this.CreateBasicShadingEntity( shadingDocument );
			if ( shadeEntity == null )
			{
				return null;
			}

			// Shading uses the whole primitive without clipping. In check mode a clone gets the
			// check colour, so the stored colour is unchanged.
			if ( this.CheckMode )
			{
				ValleLia.Primitives.Primitive workPrimitive = this.primitive.Clone();
				System.Drawing.Color memberDisplayCheckColor = new System.Drawing.Color();
				// 部材情報
				ValleLia.Math.Point point = this.BasePoint;
				memberDisplayCheckColor = this.GetDisplayCheckColor( point );
				workPrimitive.SetCGColor( memberDisplayCheckColor );

				workPrimitive.AddShadingItemsToShadingEntity( shadeEntity, shadingDocument.Settings );
			}
			else 
			{
				this.primitive.AddShadingItemsToShadingEntity( shadeEntity, shadingDocument.Settings );
			}

			GC.KeepAlive(this);
			return shadeEntity;
		}
		#endregion

		#region IBoundingBox メンバ
		public virtual Box GetBoundingBox( IDrawingSurface drawingSurface )
		{
			// This overload returns a box with only its Center set to the base point; the
			// parameterless overload asks the primitive for its extent.
			Box boundingBox = new Box();
			ValleLia.Math.Point basePoint = this.BasePoint;
			boundingBox.Center = basePoint;

			return boundingBox;
		}
		public override Box GetBoundingBox()
		{
			Box boundingBox = this.primitive.GetBoundingBox();

			GC.KeepAlive(this);
			return boundingBox;
		}
		#endregion

		#region IClipEntity メンバ
		public override bool IntersectsViewportClipBox( ViewportClipBox clipBox )
		{
			// Intersection is tested against the axis segment from GetClipBaseLine, not against
			// the full section.
			bool result = clipBox.Intersects( this.GetClipBaseLine() );

			GC.KeepAlive(this);
			return result;
		}
		#endregion

		#region IInterferenceCheckEntity メンバ
		/// <summary>
		/// 干渉チェック用の法線を返します
		/// </summary>
		/// <returns>法線</returns>
		public override ValleLia.Math.Point GetInterferenceNormal()
		{
			return this.Normal;
		}

		/// <summary>
		/// 干渉チェック用のベクトルを返します
		/// </summary>
		/// <returns>ベクトル</returns>
		public override ValleLia.Math.Point GetInterferenceVector()
		{
			return this.Vector;
		}
		#endregion

		#region IMove メンバ
		/// <summary>
		/// 移動処理
		/// </summary>
		/// <param name="arg"></param>
		public virtual void Move( MoveArg arg )
		{
			// 状態を記録する
			this.Backup();

			// Backup comes before the change so that undo restores the earlier state.
			this.primitive.Move( arg.MoveVector );

			GC.KeepAlive(this);
		}
		#endregion

		#region IRotate メンバ
		/// <summary>
		/// 回転処理
		/// </summary>
		/// <param name="arg"></param>
		public virtual void Rotate( RotateArg arg )
		{
			// 状態を記録する
			this.Backup();

			// 回転を行う
			ValleLia.Math.Point negativeBasePoint = -arg.BasePoint;
			// Moving by -BasePoint, transforming, then moving back makes arg.BasePoint the fixed
			// point, given that the primitive rotates about the origin. Scale and Reverse use the
			// same three steps.
			this.primitive.Move( negativeBasePoint );
			this.primitive.Rotate( arg.RotateMatrix );
			this.primitive.Move( arg.BasePoint );

			GC.KeepAlive(this);
		}
		#endregion

		#region IScale メンバ
		/// <summary>
		/// 拡大処理
		/// </summary>
		/// <param name="arg"></param>
		public virtual void Scale( ScaleArg arg )
		{
			// 状態を記録する
			this.Backup();

			// 拡大を行う
			ValleLia.Math.Point negativeBasePoint = -arg.BasePoint;
			this.primitive.Move( negativeBasePoint );
			this.primitive.Scale( arg.Scale );
			this.primitive.Move( arg.BasePoint );

			GC.KeepAlive(this);
		}
		#endregion

		#region IReverse メンバ
		/// <summary>
		/// 反転処理
		/// </summary>
		/// <param name="arg"></param>
		public virtual void Reverse( ReverseArg arg )
		{
			// 状態を記録する
			this.Backup();

			// 反転を行う
			ValleLia.Math.Point negativeBasePoint = -arg.BasePoint;
			this.primitive.Move( negativeBasePoint );
			this.primitive.Reverse( arg.ReverseX, arg.ReverseY, arg.ReverseZ );
			this.primitive.Move( arg.BasePoint );

			GC.KeepAlive(this);
		}
		#endregion

		#region IMeasure メンバ
		/// <summary>
		/// 寸法処理
		/// </summary>
		/// <param name="arg"></param>
		/// <returns></returns>
		public virtual bool MeasureMove( MeasureArg arg )
		{
			double height;
			string strYLine ="";

			//基点座標格納用
			string strBasePoint = null;
			
			// 基点とその対象が同じ場合には処理は行わない
			if ( arg.BasePointName == arg.MovePointName )
			{
				// Same base and move names leave nothing to measure, and this return happens
				// before Backup.
				GC.KeepAlive(this);
				return false;
			}

			// 状態を保存する
			this.Backup();

			//基点座標獲得
			strBasePoint = null;
			// Both names are turned into coordinates through GetParameter; a name it does not know
			// ends the measure with false.
			if (!this.GetParameter(arg.BasePointName, ref strBasePoint))
			{
				GC.KeepAlive(this);
				return false;
			}
			// Point.Parse reads back the text GetParameter produced with Point.ToString.
			ValleLia.Math.Point basePointPointA = ValleLia.Math.Point.Parse(strBasePoint);

			//移動点座標獲得
			if (!this.GetParameter(arg.MovePointName, ref strBasePoint))
			{
				GC.KeepAlive(this);
				return false;
			}

			ValleLia.Math.Point basePointPointB = ValleLia.Math.Point.Parse(strBasePoint);

			switch ( arg.GetAxisType(this.Normal, this.Vector) )
			{
				case MeasureArg.AxisTypes.AXIS_X:
				case MeasureArg.AxisTypes.AXIS_Y:
				{
					// 寸法を取る場合には方向が変わらないので三次元矩形を探す
					ValleLia.Math.Rectangle rectangle = new ValleLia.Math.Rectangle();
					// For X or Y measures, the upper part is treated as a Depth by HeightB
					// rectangle around the base point. After the move its height is kept at least
					// ThicknessA, and Depth, HeightB and the base point are taken from it.
					rectangle.Center = this.BasePoint;
					rectangle.Width = this.Depth;
					rectangle.Height = this.HeightB;
					rectangle.Normal = this.Normal;
					rectangle.Vector = this.Vector;

					if ( ! arg.MeasureMoveRectangle( ref rectangle, basePointPointA, basePointPointB ) )
					{
						GC.KeepAlive(this);
						return false;
					}

					height = rectangle.Height;
					if ( height < this.ThicknessA )
					{
						rectangle.Height = this.ThicknessA;
					}
					this.Depth = rectangle.Width;
					this.HeightB = rectangle.Height;
					this.BasePoint = rectangle.Center;
					break;
				}
				case MeasureArg.AxisTypes.AXIS_Z:
				{
					ValleLia.Math.Rectangle rectangle = new ValleLia.Math.Rectangle();
					// For Z measures, the rectangle is centred HeightA/2 along -Normal from the
					// base point, HeightA tall and Depth wide, with YVector as its normal.
					ValleLia.Math.Point diffVec = -this.Normal * ( this.HeightA /2 );
					ValleLia.Math.Point basePoint = this.BasePoint + diffVec;

					rectangle.Center = basePoint;
					rectangle.Width = this.Depth;
					rectangle.Height = this.HeightA;
					rectangle.Normal = this.YVector;
					rectangle.Vector = this.Vector;

					if ( ! arg.MeasureMoveRectangle( ref rectangle, basePointPointA, basePointPointB ) )
					{
						GC.KeepAlive(this);
						return false;
					}

					height = rectangle.Height;
					if ( height < this.ThicknessB )
					{
						height = this.ThicknessB;
					}

					strYLine = "OfUpper";
					// When the moved point belongs to the upper part, the base point shifts by
					// HeightA - height along -Normal, which keeps the lower edge fixed. Otherwise
					// the base point stays and the lower edge moves. Example: HeightA 150 measured
					// to 120 moves the base point 30 along -Normal.
					if (arg.MovePointLabel.EndsWith(strYLine))//TopPointOfUpper BottomPointOfUpper
					{
						ValleLia.Math.Point point;
						point = this.BasePoint - this.Normal * (this.HeightA - height);

						this.BasePoint = point;
					}
					
					this.HeightA = height;
					break;
				}
				default:
					// その他の寸法では移動は行わない
					GC.KeepAlive(this);
					return false;
			}

			GC.KeepAlive(this);
			return true;
		}
		#endregion

		#region ICreatePrimitiveList メンバ
		/// <summary>
		/// ValleLia.Primitives.Primitiveリストの作成
		/// </summary>
		/// <returns></returns>
		public virtual ValleLia.Primitives.PrimitiveList CreatePrimitiveList()
		{
			ValleLia.Primitives.PrimitiveList primitives = new ValleLia.Primitives.PrimitiveList();
			primitives.Add( this.primitive.Clone() );

			GC.KeepAlive(this);
			return primitives;
		}
		#endregion

		#region IModifyOnAxis メンバ
		/// <summary>
		/// 操作線以外での調整
		/// </summary>
		/// <param name="arg"></param>
		public virtual void ModifyOnAxis( ModifyOnAxisArg arg )
		{
			// 状態を保存する
			this.Backup();

			switch ( arg.Name )
			{
				case "LeftPoint":
				case "RightPoint":
				{
					// 中心点調整時には2倍の長さにする
					if ( arg.basePointIsCenter )
					{
						// With a centred base point, the value is half the length, so it is
						// doubled.
						double doubleLength = arg.Value * 2;
						this.Depth = Calc.GetAboveMinimumValue( false, this.Depth, doubleLength );
					}
					else
					{
						double length = arg.Value;
						double oldLength = this.Depth;
						double newLength = Calc.GetAboveMinimumValue( false, this.Depth, length );

						ValleLia.Math.Point stPoint = this.StartPoint;
						ValleLia.Math.Point endPoint = this.EndPoint;
						ValleLia.Math.Point workVectorA = stPoint - endPoint;
						ValleLia.Math.Point nVector = workVectorA.UnitVector();
						// The drag direction is compared with the start-minus-end direction, which
						// is -Vector. An angle near 90 means the drag runs across the member, and
						// nothing changes.
						double angle = ValleLia.Math.Point.Angle( arg.Vector, nVector );
						angle = System.Math.Abs( ValleLia.Math.Angle.Revise( angle ) );
						if ( ! Calc.IsNearValue( angle, 90 ) )
						{
							double diffLength = (double)((oldLength - newLength)*0.5);
							// The base point shifts by half the length change so that the end
							// opposite the drag stays put. Example: Depth 1000 dragged to 1200
							// toward +Vector gives diffLength -100, so the base point moves 100
							// along Vector and the left end stays where it was.
							if ( angle < 90 )
							{
								ValleLia.Math.Point work1 = this.Vector * diffLength;
								ValleLia.Math.Point basePoint = this.BasePoint + work1;
								this.BasePoint = basePoint;
							}
							else
							{
								ValleLia.Math.Point work1 = this.Vector * diffLength;
								ValleLia.Math.Point basePoint = this.BasePoint - work1;
								this.BasePoint = basePoint;
							}
							this.Depth = newLength;
						}
					}
					break;
				}
				case "TopPointOfUpper":
				case "BottomPointOfUpper":
				{
					// The width is symmetric about the axis, so the value is half of HeightB; the
					// result is kept at least ThicknessA.
					double height = arg.Value * 2;
					this.HeightB = Calc.GetAboveMinimumValue( false, this.HeightB, height );
					if ( this.HeightB < this.ThicknessA )
					{
						this.HeightB = this.ThicknessA;
					}
					break;
				}
				case "CenterPointOfLower":
				{
					// HeightA takes the value directly and is kept at least ThicknessB. The base
					// point does not move, so the lower part moves.
					double height = arg.Value;
					this.HeightA = Calc.GetAboveMinimumValue( false, this.HeightA, height );
					if ( this.HeightA < this.ThicknessB )
					{
						this.HeightA = this.ThicknessB;
					}
					break;
				}
			}

			GC.KeepAlive(this);
		}
		#endregion

		#region IRouteInfomation メンバ

		#region IRoute メンバ
		public virtual ValleLia.Math.Point GetRouteInfomationBasePoint( bool connectCenter )
		{
			ValleLia.Math.Point endPoint = this.EndPoint;
			ValleLia.Math.Point startPoint = this.StartPoint;
			// The midpoint of StartPoint and EndPoint, which is the base point moved HeightA/2
			// along -Normal.
			ValleLia.Math.Point basePoint = ( startPoint + endPoint ) * 0.5;

			GC.KeepAlive(this);
			return basePoint;
		}
		#endregion

		#endregion

		#region IFrameRoute メンバ
		/// <summary>
		/// フレームルート情報のベクトル
		/// </summary>
		/// <returns>フレームルート情報のベクトル</returns>
		public virtual ValleLia.Math.Point GetFrameRouteVector()
		{
			return this.Vector;
		}
		
		/// <summary>
		/// フレームルート情報の法線
		/// </summary>
		/// <returns>フレームルート情報の法線</returns>
		public virtual ValleLia.Math.Point GetFrameRouteNormal()
		{
			return this.Normal;
		}

		/// <summary>
		/// 形の表面線幅
		/// </summary>
		/// <returns>形の表面線幅</returns>
		public virtual double GetFrameShapeWidth()
		{
			// The frame shape reports HeightB as its width and HeightA as its height.
			return this.HeightB;
		}
		
		/// <summary>
		/// 形の表面線高さ
		/// </summary>
		/// <returns>形の表面線高さ</returns>
		public virtual double GetFrameShapeHeight()
		{
			return this.HeightA;
		}
		
		/// <summary>
		/// フレームルート情報の文字位置
		/// </summary>
		/// <returns>フレームルート情報の文字位置</returns>
		public virtual ValleLia.Drawing.Text.Alignment GetFrameRouteInfomationTextAlignment()
		{
			return ValleLia.Drawing.Text.Alignment.Right;
		}
		#endregion

		#region IConvertibleSteel メンバ

		public override bool IsExpSelItem()
		{
			return true;
		}

		public override string GetExpSelFloor()
		{
			return this.BaseFloorName;
		}

		public override string GetExpSelGroup()
		{
			return this.EntityType;
		}

		public override string GetExpSelItem()
		{
			const string sep1 = "×";
			const string sep2 = "×";
			const string sp = "\\";
			// Example: "General.SteelOfTType.SteelOfTType\150×300×6.5×9" for the sizes used
			// earlier; sp is a single backslash.
			string item = this.EntityType + sp + this.HeightA + sep1 + this.HeightB + sep2 + this.ThicknessA + sep2 + this.ThicknessB;

			GC.KeepAlive(this);
			return item;
		}

		#endregion

		#region IStretch メンバ
		public virtual void Stretch( StretchArg arg )
		{
			double stretchLength;
			double sign;
			bool zero = false;
			// StretchDirection decides whether this member is affected, and sets zero when the
			// start end is the one being moved.
			if ( ! arg.SelectRange.StretchDirection( this.StartPoint, this.EndPoint, ref zero ) )
			{
				return;
			}

			ValleLia.Math.Point eP = this.EndPoint;
			ValleLia.Math.Point sP = this.StartPoint;
			ValleLia.Math.Point difEPSP = eP - sP;
			ValleLia.Math.Point uEPSP = difEPSP.UnitVector();
			// 移動量を取得します
			stretchLength = arg.MoveVector.ComponentsOfVector( uEPSP );
			// The move is projected onto the start-to-end unit vector. Moving the start end flips
			// the sign, since moving it toward the end shortens the member.
			if ( zero )
			{
				sign = - stretchLength;
			}
			else 
			{
				sign = stretchLength;
			}

			double stretchValue = this.Depth + sign;
			// A resulting length under 0.01 deletes the member instead of leaving a shape with no
			// length.
			if ( stretchValue < 0.01 )
			{
				// 始点と終点が同点になるようであれば対象部材を削除します
				this.Delete();
			}
			else
			{
				// 伸縮後の長さを設定します
				ValleLia.Math.Point work1 = this.Vector * (double)(( this.Depth - stretchValue ) * 0.5);
				ValleLia.Math.Point basePoint;
				// The base point shifts by half the change so that only the moved end travels.
				// Example: Depth 1000 with the end side moved 200 outward gives length 1200 and
				// work1 = -100·Vector, so the base point moves 100 along Vector and the start end
				// stays. Moving the start end 200 outward gives the same length, with the base
				// point moving 100 against Vector.
				if ( zero )
				{
					//始点方向				
					basePoint = this.BasePoint + work1;
				}
				else
				{
					//終点方向
					basePoint = this.BasePoint - work1;
				}
				this.BasePoint = basePoint;
				this.Depth = stretchValue;
			}

			GC.KeepAlive(this);
		}
		#endregion

		#region IsNearShape

		public override bool IsNearShape( ValleLia.Entities.Entity entity )
		{
			SteelOfTType workEntity = entity as SteelOfTType;
			if ( workEntity == null )
			{
				return false;
			}

			// 同じ単位重量かどうか？
			if ( ! Calc.IsNearValue( this.UnitWeight, workEntity.UnitWeight ) )
			{
				GC.KeepAlive(this);
				return false;
			}

			ValleLia.Primitives.SteelOfTType primitive = this.primitive;
			ValleLia.Primitives.SteelOfTType primitive1 = workEntity.primitive;
			// External entities are compared in shifted coordinates. Each such primitive is cloned
			// and moved by its ExternalBasePoint, leaving the stored shapes untouched; the
			// unit-weight test above rejects mismatches before any cloning.
			if ( this.IsExternal )
			{
				primitive = (ValleLia.Primitives.SteelOfTType)this.primitive.Clone();
				ValleLia.Math.Point point = this.ExternalBasePoint;
				primitive.Move( point );
			}
			if ( workEntity.IsExternal )
			{
				primitive1 = (ValleLia.Primitives.SteelOfTType)primitive1.Clone();
				ValleLia.Math.Point point = workEntity.ExternalBasePoint;
				primitive1.Move( point );
			}

			// 図形の形状でチェックする
			if ( ! primitive.IsNear( primitive1, 0.001 ) )
			{
				GC.KeepAlive(this);
				return false;
			}

			GC.KeepAlive(this);
			return true;
		}

		#endregion
		#region メソッド

		/// <summary>
		/// Normalプロパティ
		/// </summary>
		/// <returns>ValleLia.Math.Point</returns>
		public ValleLia.Math.Point GetNormal()
		{
			return this.Normal;
		}

		/// <summary>
		/// Vectorプロパティ
		/// </summary>
		/// <returns>ValleLia.Math.Point</returns>
		public ValleLia.Math.Point GetVector()
		{
			return this.Vector;
		}

		/// <summary>
		/// プロパティの設定
		/// </summary>
		/// <param name="normal"></param>
		/// <param name="vector"></param>
		public void SetNormalAndVector(ValleLia.Math.Point normal,ValleLia.Math.Point vector)
		{
			// normal is used only to form the cross product. The result becomes YVector and vector
			// becomes Vector, each through its setter, so any change is backed up.
			ValleLia.Math.Point yVector = ValleLia.Math.Point.Cross( normal , vector );
			this.YVector = yVector;
			this.Vector = vector;			
		}

		/// <summary>
		/// BasePointプロパティ
		/// </summary>
		/// <returns>ValleLia.Math.Point</returns>
		public ValleLia.Math.Point GetBasePoint()
		{
			return this.BasePoint;
		}
		
		/// <summary>
		/// BasePointプロパティ設定Methods
		/// </summary>
		/// <param name="value"></param>
		public void SetBasePoint(ValleLia.Math.Point value)
		{
			this.BasePoint = value;
		}

		/// <summary>
		/// Depthプロパテ－
		/// </summary>
		/// <returns>double</returns>
		public double GetDepth()
		{
			return this.Depth;
		}

		/// <summary>
		/// Depthプロパテ－設定Methods
		/// </summary>
		/// <param name="value"></param>
		public void SetDepth(double value)
		{
			this.Depth = value;
		}

		/// <summary>
		/// BaseFloorNameプロパテ－
		/// </summary>
		/// <returns>string</returns>
		public string GetBaseFloorName()
		{
			return this.BaseFloorName;
		}

		/// <summary>
		/// BaseFloorNameプロパテ－設定Methods
		/// </summary>
		/// <param name="value"></param>
		public void SetBaseFloorName(string value)
		{
			this.BaseFloorName = value;
		}

		/// <summary>
		/// HaveBrokenLineプロパテ－
		/// </summary>
		/// <returns>bool</returns>
		public bool GetHaveBrokenLine()
		{
			return this.HaveBrokenLine;
		}

		/// <summary>
		/// HaveBrokenLineプロパテ－設定Methods
		/// </summary>
		/// <param name="value"></param>
		public void SetHaveBrokenLine(bool value)
		{
			this.HaveBrokenLine = value;
		}
		
		/// <summary>
		/// HeightAプロパティ－設定Methods
		/// </summary>
		/// <param name="value"></param>
		public void SetHeightA(double value)
		{
			this.HeightA = value;
		}

		/// <summary>
		/// HeightBプロパティ－設定Methods
		/// </summary>
		/// <param name="value"></param>
		public void SetHeightB(double value)
		{
			this.HeightB = value;
		}

		/// <summary>
		/// DepthCプロパティ－設定Methods
		/// </summary>
		/// <param name="value"></param>
		public void SetDepthC(double value)
		{
			// SetDepthC sets ThicknessA, and SetDepthD below sets ThicknessB.
			this.ThicknessA = value;
		}

		/// <summary>
		/// DepthDプロパティ－設定Methods
		/// </summary>
		/// <param name="value"></param>
		public void SetDepthD(double value)
		{
			this.ThicknessB = value;
		}

		/// <summary>
		/// UnitWeightプロパティ－設定Methods
		/// </summary>
		/// <param name="value"></param>
		public void SetUnitWeight(double value)
		{
			this.UnitWeight = value;
		}

		/// <summary>
		/// SteelSizeプロパティより構造体メンバ取得
		/// </summary>
		/// <returns>ValleLia.Tools.SteelSizeTable.Item</returns>
		public ValleLia.Tools.SteelSizeTable.Item GetSteelSizeTableItem()
		{
			// Goes through the SteelSize text, so the item carries the current sizes and
			// UnitWeight.
			ValleLia.Tools.SteelSizeTable.Item item = ValleLia.Tools.SteelSizeTable.Item.Parse( this.SteelSize );

			GC.KeepAlive(this);
			return item;
		}

		#region IPrimitive メンバ
		/// <summary>
		/// PrimitiveオブジェクトをIPrimitive型で取得
		/// </summary>
		/// <returns></returns>
		public ValleLia.Drawing.IPrimitive GetPrimitive()
		{
			// Returns the entity's own primitive rather than a clone, unlike CreatePrimitiveList.
			// Changes made through it do not call this entity's Backup.
			return this.primitive;
		}
		#endregion
		#endregion
	}
}
