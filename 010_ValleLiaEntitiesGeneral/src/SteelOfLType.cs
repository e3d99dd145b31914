/*
 * Models an L-shaped steel member as an editable drawing entity. It wraps one
 * Primitives.SteelOfLType and keeps the unit weight and base floor name beside it. Its size, end
 * cuts, heights and axes are exposed as properties, which mostly forward to the primitive,
 * sometimes under crossed names or negated vectors. The setters call Backup before writing, and
 * the size setters look the new section up in the application's L-type steel table to refresh the
 * unit weight that Weight uses. Handle drags, measuring, stretching and angle edits change the
 * primitive's length, cut offsets and base point together, then call the ResetCut helpers to fold
 * overhangs into the length. Drawing, export and hidden-line output go through GetPrimitives,
 * which trims or splits the primitive against viewport clips along its axis line.
 */
using System;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Entities;

namespace ValleLia.Entities.General
{
	/// <summary>
	/// L形鋼クラス
	/// </summary>
	[Serializable]
	public class SteelOfLType : CommonEntity
	,Entities.IMove
	,Entities.IRotate
	,Entities.IScale
	,Entities.IReverse
	,ICreatePrimitiveList
	,IMeasure
	,IModifyOnAxis
	,IModifyAngle
	,IDeleteRange
	,IRoute
	,IRouteInfomation
	,IFrameRoute
	,IBaseFloorName
	,IStretch
	,IConvertibleSteel
	{
		#region public定数

		/// <summary>
		/// 切断タイプフラグ
		/// </summary>
		public enum CutTypeFlag
		{
			/// <summary>
			/// The CutTypeRight and CutTypeLeft getters convert the primitive's cut type to this
			/// enum by numeric cast, so the getter result is the member at the same position. The
			/// setters instead translate by member name.
			/// </summary>
			None,        //切断なし
			Individual,  //個別指定
			Bottom,      //下側
			Top,         //上側
			Upper,       //A（山側）
			Lower,       //B（谷側）
			/// <summary>
			/// The setters translate these members as follows: Left to the primitive's Left, Plumb
			/// to Right, Level to Top and TopCornerRound to Bottom.
			/// </summary>
			Left, TopCornerRound, Plumb, Level, //留め切り (SteelCreate の角の切断コード 1 から 4)

		}
		#endregion

		#region private変数

		/// <summary>
		/// プリミティブ
		/// </summary>
		private Primitives.SteelOfLType primitive;
		/// <summary>
		/// 単位重量
		/// </summary>
		private double unitWeight;
		/// <summary>
		/// ベース階名
		/// </summary>
		private string baseFloorName;

		#endregion

		#region 定数
		/// <summary>
		/// GetDefaultItemNameLinkText puts this text in front of the link text for Parts.型番.
		/// </summary>
		const string ItemNamePrefix = "L ";
		#endregion

		#region 初期化

		/// <summary>
		/// 生成
		/// </summary>
		public SteelOfLType()
		{
			// The entity always owns exactly one primitive. Copy and Read fill this object in
			// place rather than replacing it.
			primitive = new Primitives.SteelOfLType();
		}
		#endregion

		#region プロパティー

		/// <summary>
		/// 法線ベクトル
		/// </summary>
		public Math.Point Normal
		{
			// The entity's axes are a relabelling of the primitive's. Normal is the primitive's
			// YVector, Vector is the negated primitive Normal, and YVector is the negated
			// primitive Vector.
			get { return primitive.YVector; }
		}
		/// <summary>
		/// 線分ベクトル
		/// </summary>
		public Math.Point Vector
		{
			get { return -primitive.Normal; }
			set 
			{ 
				// The comparison uses the entity-side value, so assigning the current vector
				// records no undo step.
				if (Vector == value) return;
				Backup();
				// The value is stored negated because the getter negates primitive.Normal again,
				// so reading Vector returns what was set.
				Math.Point vector = -value;
				primitive.Normal = vector;
			}
		}
		/// <summary>
		/// 線分Yベクトル
		/// </summary>
		public Math.Point YVector
		{
			get { return -primitive.Vector; }
			set 
			{
				// Same pattern as Vector. The primitive's Vector holds the negation of the
				// entity's YVector.
				if (YVector == value) return;
				Backup();
				Math.Point vector = -value;
				primitive.Vector = vector;
			}
		}
		/// <summary>
		/// ペン色
		/// </summary>
		public override short PenColor
		{
			get { return primitive.PenColor; }
			set 
			{
				// An equal value returns before Backup, so assigning the same colour again adds no
				// undo step. The other pen and paint setters below follow the same rule.
				if (primitive.PenColor == value) return;
				Backup();
				primitive.PenColor = value;
			}
		}
		/// <summary>
		/// ペン太さ
		/// </summary>
		public override short PenWidth
		{
			get 
			{
				return primitive.PenWidth; 
			}
			set
			{
				if (primitive.PenWidth == value) return;
				Backup();
				primitive.PenWidth = value;
			}
		}
		/// <summary>
		/// ペンパターン
		/// </summary>
		public override short PenPattern
		{
			get 
			{
				return primitive.PenPattern; 
			}

			set
			{
				if (primitive.PenPattern == value) return;
				Backup();
				primitive.PenPattern = value;
			}
		}
		/// <summary>
		/// ハッチスタイル
		/// </summary>
		public override short HatchStyle
		{
			get 
			{
				return primitive.HatchStyle;
			}
			set
			{
				// The equality check is made on the raw style ID, before the pitch is refreshed.
				if (primitive.HatchStyle == value) return;
				Backup();
				primitive.HatchStyle = value;
				// A new style also takes that style's pitch from the hatch-style table, which
				// replaces any custom pitch set earlier.
				float pitch = Application.HatchStyles.GetHatchPitch(primitive.HatchStyle);
				primitive.HatchPitch = pitch;
			}
		}
		/// <summary>
		/// ハッチスタイルタイプ
		/// </summary>
		public override short HatchStyleType
		{
			get
			{
				// The type is not stored. It is derived from the current style ID on every read.
				return Application.HatchStyles.GetHatchStyleType(primitive.HatchStyle);
			}
			set
			{
				// The requested type is turned into the style ID nearest to the current effective
				// pitch. If that is already the stored style, nothing changes and no Backup is
				// taken.
				short hatchStyle = Application.HatchStyles.GetNearID(value, this.HatchPitch);
				if (primitive.HatchStyle == hatchStyle) return;
				
				Backup();
				primitive.HatchStyle = hatchStyle;

				Primitives.SteelOfLType p = primitive;
				short ht = p.HatchStyle;
				// Only a non-zero style whose stored pitch is under 0.1 has its pitch filled in
				// from the table. A style of 0 keeps whatever pitch it had.
				if (0 < ht && p.HatchPitch < 0.1f)	//ハッチピッチの補正
				{
					float hatchPitch = Application.HatchStyles.GetHatchPitch(ht);
					primitive.HatchPitch = hatchPitch;
				}
			}
		}
		/// <summary>
		/// ハッチピッチ
		/// </summary>
		public override float HatchPitch
		{
			get 
			{
				Primitives.SteelOfLType p = primitive;
				float ht = p.HatchPitch;
				// A stored pitch under 0.1 counts as unset, and the style's table pitch is
				// reported instead. The stored value itself is not changed by reading.
				if (ht < 0.1f)	//ハッチピッチの補正
				{
					short hstyle = p.HatchStyle;
					ht = Application.HatchStyles.GetHatchPitch(hstyle);
				}
				return ht;
			}
			set 
			{
				// Values under 0.1 are ignored, because the getter would treat such a pitch as
				// unset anyway.
				if (primitive.HatchPitch == value || value < 0.1f) return;
				Backup();
				primitive.HatchPitch = value;
				// After the pitch changes, the style is chosen again from the current type and the
				// new pitch; the getter now returns the stored value. This keeps style ID and
				// pitch consistent.
				primitive.HatchStyle = Application.HatchStyles.GetNearID(HatchStyleType, HatchPitch);
			}
		}
		/// <summary>
		/// ハッチ線幅
		/// </summary>
		public override short HatchWidth 
		{
			get
			{
				short hatchLineWidth = primitive.HatchWidth;
				// A stored width of 0 reads as 1, and the setter refuses 0, so callers never see
				// or write a zero hatch line width.
				if(hatchLineWidth == 0) return 1;
				
				return hatchLineWidth;
			}
			set
			{
				if (primitive.HatchWidth == value) return;
				if (value == 0) return;

				Backup();
				primitive.HatchWidth = value;
			}
		}
		/// <summary>
		/// ペイントフラグ
		/// </summary>
		public override PaintFlags Paint
		{
			get { return primitive.Paint; }
			set 
			{ 
				if (primitive.Paint == value) return;
				Backup();
				primitive.Paint = value;
			}
		}
		/// <summary>
		/// CGカラー
		/// </summary>
		public override uint CGColor
		{
			get 
			{
				return primitive.CGColor; 
			}
			set
			{
				if (primitive.CGColor == value) return;
				Backup();
				primitive.CGColor = value;
			}
		}
		/// <summary>
		/// 長さ
		/// </summary>
		public double Depth
		{
			get 
			{
				// The length is read from the depth of the primitive's bounding box, not from
				// primitive.Depth.
				Box box = primitive.GetBoundingBox();
				return box.Depth; 
			}
			set
			{
                // Rounding with Calc.RoundEntity happens before the equality check. A value that
                // rounds to the current length is therefore a no-op without Backup.
                value = Calc.RoundEntity(value); 
				if (Depth == value) return;

				Backup();
				primitive.Depth = value;

				// The difference between the requested value and the bounding-box length now
				// reported is added onto primitive.Depth. When the box already matches, delta is 0
				// and this step changes nothing.
				double delta = value - Depth;
				primitive.Depth = primitive.Depth + delta;
			}
		}
		/// <summary>
		/// サイズt1
		/// </summary>
		public double ThicknessA
		{
			get 
			{ 
				// Entity ThicknessA (t1) is kept in the primitive's ThicknessB, and entity
				// ThicknessB (t2) in the primitive's ThicknessA. GetUnitWeight always receives
				// them in entity order.
				return primitive.ThicknessB; 
			}
			set 
			{
                value = Calc.RoundEntity(value);
				if (primitive.ThicknessB == value) return;

				Backup();

				// The old value is tested. A member whose t1 was 0 keeps its unit weight.
				// Otherwise the weight is looked up with the new t1 and the current A, B and t2,
				// and it becomes 0 when the table has no exact row.
				if(ThicknessA != 0)
				{
					UnitWeight = GetUnitWeight(HeightA, HeightB, value, ThicknessB);
				}

				//入力値を保存
				primitive.ThicknessB = value;
				
			}
		}
		/// <summary>
		/// サイズt2
		/// </summary>
		public double ThicknessB
		{
			get 
			{ 
				// Crossed storage, as described for ThicknessA.
				return primitive.ThicknessA; 
			}
			set
			{
                value = Calc.RoundEntity(value);
				if (primitive.ThicknessA == value) return;

				Backup();

				// Same rule as ThicknessA. A previous t2 of 0 leaves UnitWeight untouched, any
				// other previous value triggers an exact table lookup.
				if(ThicknessB != 0)
				{
					UnitWeight = GetUnitWeight(HeightA, HeightB, ThicknessA, value);	
				}

				//入力値を保存
				primitive.ThicknessA = value;
			}
		}
		/// <summary>
		/// サイズA
		/// </summary>
		public double HeightA
		{
			get 
			{ 
				return primitive.HeightA; 
			}
			set
			{
                value = Calc.RoundEntity(value);
				if (HeightA == value) return;

				Backup();

				// A non-zero previous HeightA triggers a table lookup. For example, changing 65 to
				// 75 with HeightB 65, t1 6 and t2 6 takes the Kg of a 75, 65, 6, 6 row, or 0 if
				// none exists.
				if(HeightA != 0)
				{
					UnitWeight = GetUnitWeight(value, HeightB, ThicknessA, ThicknessB);
				}

				//入力値を保存
				primitive.HeightA = value;
				
			}
		}
		/// <summary>
		/// サイズB
		/// </summary>
		public double HeightB
		{
			get 
			{ 
				return primitive.HeightB; 
			}
			set
			{
                value = Calc.RoundEntity(value);
				if (primitive.HeightB == value) return;

				Backup();

				if(HeightB != 0)
				{
					// Lookup with the new HeightB and the other three current dimensions.
					UnitWeight = GetUnitWeight(HeightA, value, ThicknessA, ThicknessB);
				}

				//入力値を保存
				primitive.HeightB = value;
			}
		}
		/// <summary>
		/// 単位重量
		/// </summary>
		public double UnitWeight
		{
			get
            {
                return unitWeight;
            }
			set
			{
                // There is no equality check here, so every assignment calls Backup. That includes
                // the ones made by the four size setters and by SteelSize.
                Backup();
				unitWeight = value;
			}
		}
		/// <summary>
		/// 重量
		/// </summary>
		public double Weight
		{
			get 
			{ 
				//算出単位をミリから単位にする
				return (Depth * UnitWeight) / 1000.0; 
			}
		}
		/// <summary>
		///高さ	
		/// </summary>
		public double Interval
		{
			get
			{
				double angle, height;
				Math.Point vector = Math.Point.ZVector;
				// The angle between the member axis and world Z selects the reference point. A
				// member that is not vertical (angle neither near 0 nor near 180) reports the
				// height of its highest corner, and a vertical one reports the height of its base
				// point.
				angle = Math.Point.Angle(Vector, vector);

				if (!Calc.IsNearZero(angle) && !Calc.IsNearValue(angle, 180.0))
				{
					height = IntervalFromTop;
				}
				else
				{
					Math.Point bpnt = BasePoint;
					// The base point's Z is converted through FloorHeightSetting with
					// BaseFloorName, the same conversion IntervalFromTop applies to the highest
					// corner.
					height = FloorHeightSetting.GetReviceHeightFromFloor(bpnt.Z, BaseFloorName);
				}

				//返却値
				return height;
			}
			set
			{
                // Backup is taken here, and again inside IntervalFromTop when the non-vertical
                // branch runs.
                Backup();

                double angle;
				Math.Point vector = Math.Point.ZVector;
				angle = Math.Point.Angle(Vector, vector);

				if(!Calc.IsNearZero(angle) && !Calc.IsNearValue(angle, 180.0))
				{
					IntervalFromTop = value;
				}
				else
				{
					// A vertical member is shifted in Z by the requested height minus the current
					// one. For example, 2500 requested while 2400 is reported moves the base point
					// up by 100.
					primitive.BasePoint.Z = primitive.BasePoint.Z + (value - Interval);
				}
			}
		}
		/// <summary>
		/// 天端から高さ
		/// </summary>
		public double IntervalFromTop
		{
			get
			{
				//基準点を一番高いところにする
				Math.Point maxPnt = PointArray[0];
				// Scans the six corners built by PointArray for the largest Z. Among equal maxima,
				// the first found is kept.
				for(int i = 1 ; i < 6 ; i++)
				{
					Math.Point targetPnt = PointArray[i];
					if(maxPnt.Z < targetPnt.Z)	maxPnt = PointArray[i];
				}
				double height = FloorHeightSetting.GetReviceHeightFromFloor(maxPnt.Z, BaseFloorName);

				return height;
			}
			set
			{
				value = Calc.RoundEntity(value); 
				Backup();

				// The whole member moves in Z by the difference, so that its highest corner
				// reaches the requested height. Only the Z of the base point is changed.
				primitive.BasePoint.Z = primitive.BasePoint.Z + (value - IntervalFromTop);
			}
		}
		/// <summary>
		/// 足下から高さ
		/// </summary>
		public double IntervalFromBottom
		{
			get
			{
				//基準点を一番低いところにする
				Math.Point minPnt = PointArray[0];
				// Same scan as IntervalFromTop, keeping the lowest of the six corners.
				for(int i = 1 ; i < 6 ; i++)
				{
					Math.Point targetPnt = PointArray[i];
					if(minPnt.Z > targetPnt.Z)	minPnt = PointArray[i];
				}
				double height = FloorHeightSetting.GetReviceHeightFromFloor(minPnt.Z, BaseFloorName);

				return height;
			}
			set
			{
				value = Calc.RoundEntity(value); 
				Backup();

				// Moves the member so that its lowest corner reaches the requested height, for
				// example from 300 to 350 lifts the base point by 50.
				primitive.BasePoint.Z = primitive.BasePoint.Z + (value - IntervalFromBottom);
			}
		}
		/// <summary>
		/// 基準階
		/// </summary>
		public virtual string BaseFloorName
		{
			get
			{
				string floorName = baseFloorName;
				// When no name is stored, it is derived from the base point's Z through
				// FloorHeightSetting on every read. The derived name is returned but not saved, so
				// the field stays empty and a later move can change the answer.
				if (String.IsNullOrEmpty(floorName))
				{
					Math.Point basePoint = BasePoint;

					double height = 0.0;	
					FloorHeightSetting.GetReviceHeight(basePoint.Z, ref floorName, ref height);
				}

				return floorName;
			}
			set
			{
				// The comparison is against the stored field. Assigning the currently derived name
				// to an entity with an empty field therefore stores it and takes a Backup.
				if (baseFloorName == value) return;

				Backup();
				baseFloorName = value;
			}
		}
		/// <summary>
		/// 鋼材サイズ
		/// </summary>
		public string SteelSize
		{
			get
			{
				// Builds a table item from the current dimensions and unit weight, so the text
				// layout is whatever the item's ToString produces.
				ValleLia.Tools.SteelSizeTable.Item item = new ValleLia.Tools.SteelSizeTable.Item();
				item.H = HeightA;
				item.B = HeightB;
				item.T1 = ThicknessA;
				item.T2 = ThicknessB;
				item.Kg = UnitWeight;

				return item.ToString();
			}
			set
			{
                // Each dimension setter may overwrite UnitWeight from the table. UnitWeight is
                // assigned last, so the Kg parsed from the text is the value that remains.
                ValleLia.Tools.SteelSizeTable.Item item = ValleLia.Tools.SteelSizeTable.Item.Parse(value);
				HeightA = item.H;
				HeightB = item.B;
				ThicknessA = item.T1;
				ThicknessB = item.T2;
				UnitWeight = item.Kg;
			}
		}
		/// <summary>
		///方端切断タイプ
		/// </summary>
		public CutTypeFlag CutTypeRight
		{
			// Right-end cut data lives in the primitive's OfLower fields: type, top offset, centre
			// offset and angle.
			get { return (CutTypeFlag)primitive.CutTypeOfLower; }
			set
			{
				// An unchanged type returns before Backup. The comparison uses the cast value read
				// back from the primitive.
				if (CutTypeRight == value) 
					return;

				Backup();

				// None also clears both offsets and the angle of this end, so switching back later
				// starts from a plain end.
				if(value == CutTypeFlag.None)
				{
					primitive.CutTypeOfLower = ValleLia.Primitives.SteelOfLType.CutTypeFlag.None;

					primitive.CutTopOfLower = 0;
					primitive.CutCenterOfLower = 0;
					primitive.CutAngleOfLower = 0;
				}
				else if (value == CutTypeFlag.Individual)
				{
                    // Individual keeps the two offsets but zeroes the angle.
                    primitive.CutTypeOfLower = ValleLia.Primitives.SteelOfLType.CutTypeFlag.Individual;

					primitive.CutAngleOfLower = 0;
				}
				else if (value == CutTypeFlag.Bottom)
				{
					// Bottom, Top, Upper and Lower change only the type. Offsets and angle are
					// kept, which lets ResetCutAngle swap sides without losing the slope.
					primitive.CutTypeOfLower = ValleLia.Primitives.SteelOfLType.CutTypeFlag.Bottom;
				}
				else if (value == CutTypeFlag.Top)
				{
					primitive.CutTypeOfLower = ValleLia.Primitives.SteelOfLType.CutTypeFlag.Top;
				}
				else if (value == CutTypeFlag.Upper)
				{
					primitive.CutTypeOfLower = ValleLia.Primitives.SteelOfLType.CutTypeFlag.Upper;
				}
				else if (value == CutTypeFlag.Lower)
				{
					primitive.CutTypeOfLower = ValleLia.Primitives.SteelOfLType.CutTypeFlag.Lower;
				}
				else if (value >= CutTypeFlag.Left) // the mitre cuts of SteelCreate, codes 1 to 4: the four sides
					primitive.CutTypeOfLower = value == CutTypeFlag.Left ? ValleLia.Primitives.SteelOfLType.CutTypeFlag.Left : value == CutTypeFlag.Plumb ? ValleLia.Primitives.SteelOfLType.CutTypeFlag.Right : value == CutTypeFlag.Level ? ValleLia.Primitives.SteelOfLType.CutTypeFlag.Top : ValleLia.Primitives.SteelOfLType.CutTypeFlag.Bottom;
			}
		}
		/// <summary>
		/// 方端切断角度
		/// </summary>
		public double CutAngleRight
		{
			get { return primitive.CutAngleOfLower; }
			set 
			{
                value = Calc.RoundEntity(value);
                if (primitive.CutAngleOfLower == value) return;

				Backup();

				primitive.CutAngleOfLower = value;
				// ResetCutAngleRight turns a negative angle into the equivalent positive slope on
				// the other side, changing length and cut type. After this setter, CutAngleRight
				// is never below 0.
				ResetCutAngleRight();
			}
		}
		/// <summary>
		/// 方端切断位置上
		/// </summary>
		public double CutRightOfUpper
		{
			// CutRightOfUpper maps to the primitive's CutTopOfLower, and CutRightOfLower to
			// CutCenterOfLower. GetParameter exposes them as PlateB and PlateA.
			get { return primitive.CutTopOfLower; }
			set 
			{
                value = Calc.RoundEntity(value);
                if (CutRightOfUpper == value) return;

				Backup();

				primitive.CutTopOfLower = value;
				// ResetCutLengthRight folds a negative offset, or the amount shared by both
				// offsets, into the member length. The stored offset can therefore differ from the
				// value just set.
				ResetCutLengthRight();
			}
		}
		/// <summary>
		/// 方端切断位置下
		/// </summary>
		public double CutRightOfLower
		{
			get { return primitive.CutCenterOfLower; }
			set 
			{
                value = Calc.RoundEntity(value);
                if (CutRightOfLower == value) return;

				Backup();

				primitive.CutCenterOfLower = value;
				// Same normalisation as for the top offset.
				ResetCutLengthRight();
			}
		}
		/// <summary>
		///自端切断タイプ
		/// </summary>
		public CutTypeFlag CutTypeLeft
		{
            // Left-end cut data lives in the primitive's OfUpper fields, mirroring CutTypeRight.
            get { return (CutTypeFlag)primitive.CutTypeOfUpper; }
			set
			{
				if (CutTypeLeft == value) return;

				Backup();

				// Same branches as CutTypeRight, applied to the left end's fields.
				if(value == CutTypeFlag.None)
				{
					primitive.CutTypeOfUpper = ValleLia.Primitives.SteelOfLType.CutTypeFlag.None;

					primitive.CutTopOfUpper = 0;
					primitive.CutCenterOfUpper = 0;
					primitive.CutAngleOfUpper = 0;
				}
				else if (value == CutTypeFlag.Individual)
				{
					primitive.CutTypeOfUpper = ValleLia.Primitives.SteelOfLType.CutTypeFlag.Individual;

					primitive.CutAngleOfUpper = 0;
				}
				else if (value == CutTypeFlag.Bottom)
				{
					primitive.CutTypeOfUpper = ValleLia.Primitives.SteelOfLType.CutTypeFlag.Bottom;
				}
				else if (value == CutTypeFlag.Top)
				{
					primitive.CutTypeOfUpper = ValleLia.Primitives.SteelOfLType.CutTypeFlag.Top;
				}
				else if (value == CutTypeFlag.Upper)
				{
					primitive.CutTypeOfUpper = ValleLia.Primitives.SteelOfLType.CutTypeFlag.Upper;
				}
				else if (value == CutTypeFlag.Lower)
				{
					primitive.CutTypeOfUpper = ValleLia.Primitives.SteelOfLType.CutTypeFlag.Lower;
				}
				else if (value >= CutTypeFlag.Left) // the mitre cuts of SteelCreate, codes 1 to 4: the four sides
					primitive.CutTypeOfUpper = value == CutTypeFlag.Left ? ValleLia.Primitives.SteelOfLType.CutTypeFlag.Left : value == CutTypeFlag.Plumb ? ValleLia.Primitives.SteelOfLType.CutTypeFlag.Right : value == CutTypeFlag.Level ? ValleLia.Primitives.SteelOfLType.CutTypeFlag.Top : ValleLia.Primitives.SteelOfLType.CutTypeFlag.Bottom;
			}
		}
		/// <summary>
		/// 自端切断角度
		/// </summary>
		public double CutAngleLeft
		{
			get { return primitive.CutAngleOfUpper; }
			set 
			{
                value = Calc.RoundEntity(value);
				if (primitive.CutAngleOfUpper == value) return;

				Backup();

				primitive.CutAngleOfUpper = value;
				// Same as CutAngleRight: a negative left angle is turned into a positive slope on
				// the opposite corner.
				ResetCutAngleLeft();
			}
		}
		/// <summary>
		/// 自端切断位置上
		/// </summary>
		public double CutLeftOfUpper
		{
			// CutLeftOfUpper maps to CutTopOfUpper, and CutLeftOfLower to CutCenterOfUpper.
			get { return primitive.CutTopOfUpper; }
			set 
			{
                value = Calc.RoundEntity(value);
                if (primitive.CutTopOfUpper == value) return;

				Backup();

				primitive.CutTopOfUpper = value;
				// ResetCutLengthLeft may move part of the value into the length and shift the base
				// point.
				ResetCutLengthLeft();
			}
		}
		/// <summary>
		/// 自端切断位置下
		/// </summary>
		public double CutLeftOfLower
		{
			get { return primitive.CutCenterOfUpper; }
			set 
			{
                value = Calc.RoundEntity(value);
                if (CutLeftOfLower == value) return;

				Backup();

				primitive.CutCenterOfUpper = value;
				ResetCutLengthLeft();
			}
		}

		/// <summary>
		/// 破線表示
		/// </summary>
		public bool HaveBrokenLine
		{
			get { return primitive.HaveBrokenLine; }
			set
			{
				if (primitive.HaveBrokenLine == value) return;

				Backup();
				primitive.HaveBrokenLine = value;
			}
		}

		/// <summary>
		/// フォーマットされた品名
		/// </summary>
		public string FormatedItemName
		{
			get
			{
				// The format comes from the setting StaticSettings.General.NameFormatLSteel. When
				// that setting is absent, the default link text built from ItemNamePrefix is used.
				string format = Application.Settings.GetString("StaticSettings.General.NameFormatLSteel", GetDefaultItemNameLinkText());
				return GetPropertyTextByFormat(format);
			}
		}
		/// <summary>
		/// フォーマットされたサイズ
		/// </summary>
		public string FormatedSize
		{
			get
			{
				// All three separators are the same sign. For HeightA 65, HeightB 65, ThicknessA 6
				// and ThicknessB 8 the result is 65×65×6×8, with default number formatting.
				string unit = "×";
				string division = "×";
				string multiplication = "×";

				string size = HeightA + multiplication
							+ HeightB + division
							+ ThicknessA + unit
							+ ThicknessB;

				return size;
			}
		}
		#endregion

		#region public関数

		#region プロパティー系の関数
		/// <summary>
		/// 基準点
		/// </summary>
		public override Math.Point BasePoint
		{
            get { return primitive.BasePoint; }

			set
			{
				// Equal points skip Backup. The ResetCut, ModifyAngle and Stretch code moves the
				// member through this setter, so each of those shifts is recorded.
				if (primitive.BasePoint == value)	return;

				Backup();
				primitive.BasePoint = value;
			}
		}

        /// <summary>
        /// ポイントアレイ
        /// </summary>
        public PointArray PointArray
        {
            get
            {
                // The six corners are added in a fixed order, and IntervalFromTop and
                // IntervalFromBottom scan exactly these six.
                PointArray pntArray = new PointArray();

                pntArray.Add(LeftTopPointOfLower);
                pntArray.Add(RightTopPointOfLower);
                pntArray.Add(LeftBottomPointOfUpper);
                pntArray.Add(LeftTopPointOfUpper);
                pntArray.Add(RightBottomPointOfUpper);
                pntArray.Add(RightTopPointOfUpper);

                return pntArray;
            }
        }

		/// <summary>
		/// 右エッジの中点
		/// </summary>
		public Math.Point RightPoint
		{
			get
			{
				// Edges is the primitive's outline point list. RightPoint is the midpoint of its
				// points 0 and 2, and LeftPoint below uses points 6 and 8; CreateTrackers puts the
				// length handles there.
				PointArray pa = primitive.Edges;
				Math.Point p = pa[2];
				return (pa[0] + p) * 0.5;
			}
		}
		/// <summary>
		/// 左エッジの中点
		/// </summary>
		public Math.Point LeftPoint
		{
			get
			{
				PointArray pa = primitive.Edges;
				Math.Point p = pa[8];
				return (pa[6] + p) * 0.5;
			}
		}
		/// <summary>
		/// 右端の左上隅
		/// </summary>
		public Math.Point RightTopPointOfLower
		{
			get
			{
				// The corner properties only pick Edges indices. The same indices are used in
				// GetParameter, CreateSearchPoints, CreateTrackers and GetPrimitives, so they must
				// stay consistent across those members.
				return primitive.Edges[2];
			}
		}
		/// <summary>
		/// 下部左端の上端
		/// </summary>
		public Math.Point TopPointOfLower
		{
			get
			{
				// Built from the axes rather than from Edges: the base point plus half of HeightB
				// along YVector, minus the full HeightA along Normal.
				Math.Point normal = this.Normal * HeightA;
				Math.Point yVector = this.YVector * HeightB * 0.5;

				return this.BasePoint + yVector - normal;
			}
		}
		/// <summary>
		/// 下部左端の左上隅
		/// </summary>
		public Math.Point LeftTopPointOfLower
		{
			get
			{
				return primitive.Edges[8];
			}
		}
		/// <summary>
		/// 上部右端の右上隅
		/// </summary>
		public Math.Point RightTopPointOfUpper
		{
			get
			{
				return primitive.Edges[1];
			}
		}
		/// <summary>
		/// 上部左端の上端
		/// </summary>
		public Math.Point TopPointOfUpper
		{
			get
			{
				// The base point plus half of HeightB along YVector. BottomPointOfUpper below
				// subtracts the same offset instead.
				Math.Point yVector = this.YVector * HeightB * 0.5;

				return this.BasePoint + yVector;
			}
		}
		/// <summary>
		/// 上部左端の左上隅
		/// </summary>
		public Math.Point LeftTopPointOfUpper
		{
			get
			{
				return primitive.Edges[7];
			}
		}
		/// <summary>
		/// 上部左端の左下隅
		/// </summary>
		public Math.Point LeftBottomPointOfUpper
		{
			get
			{
				return primitive.Edges[6];
			}
		}
		/// <summary>
		/// 上部左端の下端
		/// </summary>
		public Math.Point BottomPointOfUpper
		{
			get
			{
				Math.Point yVector = this.YVector * HeightB * 0.5;

				return this.BasePoint - yVector;
			}
		}
		/// <summary>
		/// 上部右端の右下隅
		/// </summary>
		public Math.Point RightBottomPointOfUpper
		{
			get
			{
				return primitive.Edges[0];
			}
		}

		/// <summary>
		/// 上部右端の右上隅を返します。
		/// </summary>
		/// <param name="interpolater"> 線分上の位置を0から1の範囲で指定する変数。</param>
		/// <returns> 上部右端の右上隅。</returns>
		[System.Runtime.CompilerServices.IndexerName("OnLineRightTopPoint")]
		public Math.Point this[double interpolater]
		{
			get
			{
				Math.Point p1 = this.RightTopPointOfUpper;
				Math.Point p2 = this.RightTopPointOfUpper;
				return Math.Line.Lerp(p2, p1, interpolater);
			}
		}
		/// <summary>
		/// 下部左端の左上隅と下部右端の左上隅を結ぶ線分上の点を返します。
		/// </summary>
		/// <param name="interpolater">線分上の位置を0から1の範囲で指定する変数。</param>
		/// <returns>下部左端の左上隅と下部右端の左上隅を結ぶ線分上の点。</returns>
		public Math.Point get_OnLineTopOfLowerPoint(double interpolater)
		{
			// These helpers differ only in which pair of corners goes to Math.Line.Lerp, always
			// passing p2 as the first point and p1 as the second.
			Math.Point p1 = this.RightTopPointOfLower;
			Math.Point p2 = this.LeftTopPointOfLower;
			return Math.Line.Lerp(p2, p1, interpolater);
		}
		/// <summary>
		/// 上部左端の左上隅と下部左端の左上隅を結ぶ線分上の点を返します。
		/// </summary>
		/// <param name="interpolater">線分上の位置を0から1の範囲で指定する変数。</param>
		/// <returns>上部左端の左上隅と下部左端の左上隅を結ぶ線分上の点。</returns>
		public Math.Point get_OnLineLeftTopPoint(double interpolater)
		{
			Math.Point p1 = this.LeftTopPointOfLower;
			Math.Point p2 = this.LeftTopPointOfUpper;
			return Math.Line.Lerp(p2, p1, interpolater);
		}
		/// <summary>
		/// 上部右端の右上隅と上部右端の右下隅を結ぶ線分上の点を返します。
		/// </summary>
		/// <param name="interpolater">線分上の位置を0から1の範囲で指定する変数。</param>
		/// <returns>上部右端の右上隅と上部右端の右下隅を結ぶ線分上の点。</returns>
		public Math.Point get_OnLineRightOfUpperPoint(double interpolater)
		{
			Math.Point p1 = this.RightBottomPointOfUpper;
			Math.Point p2 = this.RightTopPointOfUpper;
			return Math.Line.Lerp(p2, p1, interpolater);
		}
		/// <summary>
		/// 上部左端の左上隅と上部左端の左下隅を結ぶ線分上の点を返します。
		/// </summary>
		/// <param name="interpolater">線分上の位置を0から1の範囲で指定する変数。</param>
		/// <returns>上部左端の左上隅と上部左端の左下隅を結ぶ線分上の点。</returns>
		public Math.Point get_OnLineLeftOfUpperPoint(double interpolater)
		{
			Math.Point p1 = this.LeftBottomPointOfUpper;
			Math.Point p2 = this.LeftTopPointOfUpper;
			return Math.Line.Lerp(p2, p1, interpolater);
		}
		/// <summary>
		/// 上部左端の左下隅と上部右端の右下隅を結ぶ線分上の点を返します。
		/// </summary>
		/// <param name="interpolater">線分上の位置を0から1の範囲で指定する変数。</param>
		/// <returns>上部左端の左下隅と上部右端の右下隅を結ぶ線分上の点。</returns>
		public Math.Point get_OnLineBottomOfUpperPoint(double interpolater)
		{
			Math.Point p1 = this.RightBottomPointOfUpper;
			Math.Point p2 = this.LeftBottomPointOfUpper;
			return Math.Line.Lerp(p2, p1, interpolater);
		}
		/// <summary>
		/// 上部左端の左上隅と上部右端の右上隅を結ぶ線分上の点を返します。
		/// </summary>
		/// <param name="interpolater">線分上の位置を0から1の範囲で指定する変数。</param>
		/// <returns>上部左端の左上隅と上部右端の右上隅を結ぶ線分上の点。</returns>
		public Math.Point get_OnLineTopOfUpperPoint(double interpolater)
		{
			Math.Point p1 = this.RightTopPointOfUpper;
			Math.Point p2 = this.LeftTopPointOfUpper;
			return Math.Line.Lerp(p2, p1, interpolater);
		}
		/// <summary>
		/// 始点
		/// </summary>
		public virtual Math.Point StartPoint
		{
			get
			{
				// Start and end lie off the base point by half of HeightA against Normal and half
				// of HeightB against YVector, and half the length back or forward along Vector.
				Math.Point normal = Normal * HeightA * 0.5;
				Math.Point yVector = YVector * HeightB * 0.5;
				Math.Point vector = Vector * Depth * 0.5;

				return BasePoint - vector - yVector - normal;
			}
		}
		/// <summary>
		/// 終点
		/// </summary>
		public virtual Math.Point EndPoint
		{
			get
			{
				Math.Point normal = Normal * HeightA * 0.5;
				Math.Point yVector = YVector * HeightB * 0.5;
				Math.Point vector = Vector * Depth * 0.5;

				// Mirrors StartPoint with the length term added, so EndPoint minus StartPoint
				// equals Vector times Depth. For Depth 1000 the two points are 1000 apart along
				// Vector.
				return BasePoint + vector - yVector - normal;
			}
		}
		/// <summary>
		/// ビューポートクリップの切断タイプ
		/// </summary>
		public override ValleLia.Drawing.ViewportClip.CutTypes ClipCutType
		{
			// Clipping treats the member as a line, which is the line GetClipBaseLine builds for
			// GetPrimitives and IntersectsViewportClipBox.
			get { return ValleLia.Drawing.ViewportClip.CutTypes.Line; }
		}
		#endregion

		#region 編集系の関数
		/// <summary>
		/// 自端の切断長さの補正
		/// </summary>
		protected void ResetCutLengthLeft()
		{
			// Normalises the left-end offsets so that both are non-negative and at least one is 0.
			// Any amount common to both moves into the member length while the right end stays
			// where it is.
			double top = primitive.CutTopOfUpper;
			if (top < 0)
			{
				// A negative top offset is moved into the centre offset and the length, and the
				// base point shifts by half of it toward the left end. Example: top −10, centre 5,
				// depth 1000 give top 0, centre 15, depth 1010 and a shift of 5 along −Vector.
				primitive.CutCenterOfUpper = primitive.CutCenterOfUpper - top;
				primitive.Depth = primitive.Depth - primitive.CutTopOfUpper;
				BasePoint = BasePoint + Vector * primitive.CutTopOfUpper / 2;
				// Zeroed last, because the lines above still read the negative value.
				primitive.CutTopOfUpper = 0;
			}

			double center = primitive.CutCenterOfUpper;
			if (center < 0)
			{
				// The same transfer applies to a negative centre offset, which moves into the top
				// offset.
				primitive.CutTopOfUpper = primitive.CutTopOfUpper - center;
				primitive.Depth = primitive.Depth - primitive.CutCenterOfUpper;
				BasePoint = BasePoint + Vector * primitive.CutCenterOfUpper / 2;
				primitive.CutCenterOfUpper = 0;
			}

			top = primitive.CutTopOfUpper;
			if (top > 0)
			{
				center = primitive.CutCenterOfUpper;
				if (center > 0)
				{
					// With both offsets positive, the smaller one is cut off the length. Example:
					// top 20 and centre 30 give depth −20, centre 10, top 0 and a base shift of 10
					// along Vector, so the right end stays put.
					if (top <= center)
					{
						primitive.Depth = primitive.Depth - top;
						primitive.CutCenterOfUpper = primitive.CutCenterOfUpper - primitive.CutTopOfUpper;
						BasePoint = BasePoint + Vector * primitive.CutTopOfUpper / 2;
						primitive.CutTopOfUpper = 0;
					}
					else
					{
						// Here the centre offset is the smaller one and becomes 0, with the top
						// keeping the remainder.
						primitive.Depth = primitive.Depth - center;
						primitive.CutTopOfUpper = primitive.CutTopOfUpper - primitive.CutCenterOfUpper;
						BasePoint = BasePoint + Vector * primitive.CutCenterOfUpper / 2;
						primitive.CutCenterOfUpper = 0;
					}
				}
			}
		}

		/// <summary>
		/// 方端の切断長さの補正
		/// </summary>
		protected void ResetCutLengthRight()
		{
			// Mirror of ResetCutLengthLeft for the right-end fields. The base point moves with the
			// opposite sign, so the left end stays in place.
			double top = primitive.CutTopOfLower;
			if (top < 0)
			{
				primitive.CutCenterOfLower = primitive.CutCenterOfLower - top;
				primitive.Depth = primitive.Depth - primitive.CutTopOfLower;
				BasePoint = BasePoint - Vector * primitive.CutTopOfLower / 2;
				primitive.CutTopOfLower = 0;
			}

			double center = primitive.CutCenterOfLower;
			if (center < 0)
			{
				primitive.CutTopOfLower = primitive.CutTopOfLower - center;
				primitive.Depth = primitive.Depth - primitive.CutCenterOfLower;
				BasePoint = BasePoint - Vector * primitive.CutCenterOfLower / 2;
				primitive.CutCenterOfLower = 0;
			}

			top = primitive.CutTopOfLower;
			if (top > 0)
			{
				center = primitive.CutCenterOfLower;
				if (center > 0)
				{
					if (top <= center)
					{
						primitive.Depth = primitive.Depth - top;
						primitive.CutCenterOfLower = primitive.CutCenterOfLower - primitive.CutTopOfLower;
						BasePoint = BasePoint - Vector * primitive.CutTopOfLower / 2;
						primitive.CutTopOfLower = 0;
					}
					else
					{
						primitive.Depth = primitive.Depth - center;
						primitive.CutTopOfLower = primitive.CutTopOfLower - primitive.CutCenterOfLower;
						BasePoint = BasePoint - Vector * primitive.CutCenterOfLower / 2;
						primitive.CutCenterOfLower = 0;
					}
				}
			}
		}

		/// <summary>
		/// 自端の切断角度の補正
		/// </summary>
		protected void ResetCutAngleLeft()
		{
			// Replaces a negative left cut angle by the positive angle on the opposite corner. The
			// member is lengthened by the run of the slope and the base point is shifted, so the
			// right end does not move.
			double angle = primitive.CutAngleOfUpper;
			if (angle < 0)
			{
				// The run is the tangent of the angle times the leg the cut crosses: HeightA for
				// Upper and Lower, HeightB for Top and Bottom. For any other type the bare tangent
				// is used. Example: −30° on a Lower cut with HeightA 50 gives about 28.87.
				double length = System.Math.Tan(Angle.ToRadian(-angle));
				if (CutTypeLeft == CutTypeFlag.Lower || CutTypeLeft == CutTypeFlag.Upper)
				{
					length = HeightA * length;
				}
				if (CutTypeLeft == CutTypeFlag.Bottom || CutTypeLeft == CutTypeFlag.Top)
				{
					length = HeightB * length;
				}

				primitive.Depth = primitive.Depth + length;
				// Half the added length moves the base point along −Vector, so the whole extension
				// appears at the left end.
				BasePoint = BasePoint + (-Vector * length / 2);

				// The type is swapped through the CutTypeLeft setter, which keeps offsets and
				// angle for these four types. The stored angle is negated only after that.
				if (CutTypeLeft == CutTypeFlag.Lower)
				{
					CutTypeLeft = CutTypeFlag.Upper;
				}
				else if (CutTypeLeft == CutTypeFlag.Upper)
				{
					CutTypeLeft = CutTypeFlag.Lower;
				}
				else if (CutTypeLeft == CutTypeFlag.Bottom)
				{
					CutTypeLeft = CutTypeFlag.Top;
				}
				else if (CutTypeLeft == CutTypeFlag.Top)
				{
					CutTypeLeft = CutTypeFlag.Bottom;
				}

				primitive.CutAngleOfUpper = -primitive.CutAngleOfUpper;
			}
		}

		/// <summary>
		/// 方端の切断角度の補正
		/// </summary>
		protected void ResetCutAngleRight()
		{
			// Mirror for the right end. Here the base point moves along +Vector, so the left end
			// stays fixed.
			double angle = primitive.CutAngleOfLower;
			if (angle < 0)
			{
				double length = System.Math.Tan(Angle.ToRadian(-angle));
				if (CutTypeRight == CutTypeFlag.Lower || CutTypeRight == CutTypeFlag.Upper)
				{
					length = HeightA * length;
				}
				if (CutTypeRight == CutTypeFlag.Bottom || CutTypeRight == CutTypeFlag.Top)
				{
					length = HeightB * length;
				}

				primitive.Depth = primitive.Depth + length;
				BasePoint = BasePoint + (Vector * length / 2);

				if (CutTypeRight == CutTypeFlag.Lower)
				{
					CutTypeRight = CutTypeFlag.Upper;
				}
				else if (CutTypeRight == CutTypeFlag.Upper)
				{
					CutTypeRight = CutTypeFlag.Lower;
				}
				else if (CutTypeRight == CutTypeFlag.Bottom)
				{
					CutTypeRight = CutTypeFlag.Top;
				}
				else if (CutTypeRight == CutTypeFlag.Top)
				{
					CutTypeRight = CutTypeFlag.Bottom;
				}

				primitive.CutAngleOfLower = -primitive.CutAngleOfLower;
			}
		}

		/// <summary>
		/// 厚みの下限調整
		/// </summary>
		/// <returns></returns>
		protected double GetMinSteelLength()
		{
			// The two tables pair outline points. For each i, a line runs from Edges[vecEdges[i]]
			// to Edges[baseIndeces[i]], and all ten pairs are measured.
			int[] vecEdges = new int[] 
			{6, 7, 9, 8, 16, 17, 16, 17, 10, 13};
			int[] baseIndeces = new int[] 
			{0, 1, 3, 2, 14, 15, 4, 12, 14, 15};
			
			// Starts at Double.MaxValue; with ten pairs the value is always replaced.
			double minVal = Double.MaxValue;
			PointArray pa = primitive.Edges;
			for(int i = 0 ; i < vecEdges.Length ; i++)
			{
				Math.Point bPnt = pa[vecEdges[i]];
				Math.Line vecLi = new Math.Line();
				vecLi.S = bPnt;
				Math.Point edgePnt = pa[baseIndeces[i]];
				vecLi.E = edgePnt;
				Math.Point v = vecLi.Vector;
				Math.Point vc = Vector;

				// A pair pointing against Vector (angle over 90°) counts with a negative length.
				// The result is the smallest signed distance between paired points along the
				// member, and callers treat a value below 0 as the amount by which their change
				// went too far.
				if (vc.Angle(v) > 90)
				{
					if (minVal > -vecLi.Length())	minVal = -vecLi.Length();
				}
				else
				{
					if (minVal > vecLi.Length())	minVal = vecLi.Length();
				}
			}
			return minVal;
		}

		/// <summary>
		/// 長さの下限調整
		/// </summary>
		/// <returns></returns>
		protected double GetEdgeLength()
		{
			//法線方向に少なくとも厚み分は長さがなければいけない。
			return Depth - GetMinSteelLength();
		}


		#region プリミティブ取得系の関数
		/// <summary>
		/// クリップベースラインの取得
		/// </summary>
		/// <returns>クリップベースライン</returns>
		private Math.Line GetClipBaseLine()
		{
			// primitive.Normal is the reverse of the entity Vector. The line therefore runs from
			// the base point plus half of primitive.Depth along Vector (S, right end) to the same
			// distance back (E, left end), and GetPrimitives relies on that orientation.
			Math.Point ep = primitive.Normal * (primitive.Depth * 0.5);
			Math.Point spnt = primitive.BasePoint + ep;
			Math.Point vec = (-primitive.Normal) * (primitive.Depth * 0.5);
			Math.Point spn = primitive.BasePoint + vec;
			Math.Line baseLine = new Math.Line(spn, spnt);

			return baseLine;
		}
	
		/// <summary>
		/// プリミティブリストの取得
		/// </summary>
		/// <param name="drawingSurface">出力デバイス</param>
		/// <param name="clipCheck">表示クリップをチェックするかどうか</param>
		/// <param name="clipped">表示クリップされたかどうか</param>
		/// <returns>プリミティブリスト</returns>
		private PrimitiveList GetPrimitives(ValleLia.Drawing.IDrawingSurface drawingSurface, bool clipCheck, ref bool clipped)
		{
			// clipped tells the caller whether the list holds pieces cut by the viewport clip
			// rather than the stored primitive.
			clipped = false;

			PrimitiveList primitives = new PrimitiveList();

			//クリップリストの作成
			Math.Line baseLine = GetClipBaseLine();
			// Clips the axis line against the viewport. Each result carries the surviving segment
			// and an SW code that GetPrimitives branches on.
			ValleLia.Drawing.ViewportClipBox.ClipLineResultList clipResults = GetClipLineResult(ClipCutType, IsPrivateViewport, baseLine, drawingSurface, clipCheck, ref clipped);

			// No segments means nothing of the member is visible, and an empty list is returned.
			if (clipResults.Count == 0) return primitives;

			bool allFlag;

			// When any result has SW 0, the stored primitive itself is returned as the only item,
			// and clipped stays false.
			if(clipResults.ContainsSW(0))
			{
				primitives.Add(primitive);
				return primitives;
			}
			else
			{
				// Outline points of the unclipped member, used to compare each segment against the
				// end faces.
				PointArray primitiveEdges = primitive.Edges;

				for(int i = 0 ; i < clipResults.Count ; i++)
				{													
					ValleLia.Drawing.ViewportClipBox.ClipLineResult res = clipResults[i];
					Math.Line li = res.Line;

					// Each segment gets its own clone, which afterwards receives the segment's
					// length and base point, so the stored primitive is never changed.
					Primitives.SteelOfLType primi = (Primitives.SteelOfLType)primitive.Clone();

					// For SW 1 or 3 the code treats the segment's S end as clipped and checks it
					// against the right-end outline points.
					if(res.SW == 1 || res.SW == 3 )
					{							
						allFlag= true;
						int[] vecEdges = new int[] 
							{0, 1, 2, 3, 4, 5, 12, 14, 15};
						for(int j = 0 ; j < vecEdges.Length ; j++)
						{
							if(!allFlag)
							{
								break;
							}
							else
							{
								if(vecEdges[j] >= 0)
								{
									int edgeIndex = vecEdges[j];
									// Indices beyond the outline's point count are skipped rather
									// than read.
									if(edgeIndex < primitiveEdges.Count)
									{
										Math.Point fPnt = primitiveEdges[edgeIndex];

										Math.Point pp = li.Project(fPnt);
										Math.Point vec = pp - li.S;
										// A right-end point whose projection lies behind S along
										// Vector means the clip falls inside the right end's cut
										// zone. S is then reset to the full right end, the cut is
										// kept, and the scan stops.
										if(-primitive.Normal.ComponentsOfVector(vec) < 0)
										{
											Math.Point ep = primitive.Normal * (primitive.Depth * 0.5);
											Math.Point spnt = primitive.BasePoint - ep;
											li.S = spnt;
											allFlag = false;
										}
									}
								}
							}
						}						
						
						// When every right-end point lies beyond S, the clip passes through the
						// plain body. The clone loses its right-end cut so the piece ends square.
						if (allFlag)
						{
							primi.CutTypeOfLower	= ValleLia.Primitives.SteelOfLType.CutTypeFlag.None;
							primi.CutTopOfLower		= 0;
							primi.CutCenterOfLower	= 0;
							primi.CutAngleOfLower	= 0;

							int[] eVecEdges = new int[] 
								{6, 7, 8, 9, 10, 11, 13, 16, 17};
							for(int j = 0 ; j < eVecEdges.Length ; j++)
							{
								if(eVecEdges[j] >= 0)
								{
									int edgeIndex = eVecEdges[j];
									if(edgeIndex < primitiveEdges.Count)
									{
										Math.Point fPnt = primitiveEdges[edgeIndex];
										Math.Point pp  = li.Project(fPnt);
										Math.Point vec = pp - li.S;
										// Any left-end point projecting ahead of S along Vector
										// pulls S out to that projection.
										if(primitive.Normal.ComponentsOfVector(vec) < 0)
										{
											li.S = pp;
										}
									}
								}							
							}
						}
					}	
				
					// SW 2 or 3 does the same for the E (left) end, with the two point lists
					// swapped and the clone's left-end cut cleared.
					if(res.SW == 2 || res.SW == 3 )
					{
						allFlag = true;
						int[] vecEdges = new int[] 
							{6, 7, 8, 9, 10, 11, 13, 16, 17};
						for(int j = 0 ; j < vecEdges.Length ; j++)
						{
							if(!allFlag)
							{
								break;
							}
							else
							{
								if(vecEdges[j] >= 0)
								{
									int edgeIndex = vecEdges[j];
									if(edgeIndex < primitiveEdges.Count)
									{
										Math.Point fPnt = primitiveEdges[edgeIndex];

										Math.Point pp = li.Project(fPnt);
										Math.Point vec = pp - li.E;
										if(primitive.Normal.ComponentsOfVector(vec) < 0)
										{
											Math.Point ep = primitive.Normal * (primitive.Depth * 0.5);
											Math.Point spnt = primitive.BasePoint + ep;
											li.E = spnt;
											allFlag = false;
										}
									}
								}
							}
						}
						
						if (allFlag)
						{
							primi.CutTypeOfUpper	= ValleLia.Primitives.SteelOfLType.CutTypeFlag.None;
							primi.CutTopOfUpper		= 0;
							primi.CutCenterOfUpper	= 0;
							primi.CutAngleOfUpper	= 0;

							int[] eVecEdges = new int[] 
								{0, 1, 2, 3, 4, 5, 12, 14, 15};
							for(int j = 0 ; j < eVecEdges.Length ; j++)
							{
								if(eVecEdges[j] >= 0)
								{
									int edgeIndex = eVecEdges[j];
									if(edgeIndex < primitiveEdges.Count)
									{
										Math.Point fPnt = primitiveEdges[edgeIndex];

										Math.Point pp  = li.Project(fPnt);
										Math.Point vec = pp - li.E;
										if(-primitive.Normal.ComponentsOfVector(vec) < 0)
										{
											li.E = pp;
										}
									}
								}							
							}
						}
					}

					// The clone's length is the final segment length. Its base point is the
					// segment middle projected onto the member axis through the original base
					// point; a segment covering 0 to 400 of the axis gives depth 400 with its base
					// point at 200.
					primi.Depth = li.Length();	
					Math.Point i1 = li.Middle;
					Math.Point yLine = primitive.BasePoint + primitive.Normal;
					Math.Point bsPnt = Math.Line.Project(primitive.BasePoint, yLine, i1);					
					primi.BasePoint = bsPnt;
						
					primitives.Add(primi);
				}
				// Only reached with at least one clip result, so clipped true always comes with a
				// non-empty list.
				clipped = true;
			}
	
			return primitives;
            
		}
		
		/// <summary>
		/// プリミティブリストの取得
		/// </summary>
		/// <param name="drawingSurface">出力デバイス</param>
		/// <param name="clipCheck">表示クリップをチェックするかどうか</param>
		/// <returns>プリミティブリスト</returns>
		private PrimitiveList GetPrimitives(ValleLia.Drawing.IDrawingSurface drawingSurface, bool clipCheck)
		{
			// Overload for callers that do not need the clipped flag.
			bool dummy = false;
			return GetPrimitives(drawingSurface, clipCheck, ref dummy);
		}
		#endregion

		/// <summary>
		/// 指定した方向ベクトルから逆向きのL形鋼線分ベクトルとのなす角を求める。
		/// </summary>
		/// <param name="vector">方向ベクトル</param>
		/// <returns>指定した方向ベクトルから逆向きのL形鋼線分ベクトルとのなす角</returns>
		private double GetAnglePositive180(Math.Point vector)
		{
			double angle;
			// Start minus End is the member axis reversed. The result is near 0 when vector points
			// toward the start (left) end and near 180 toward the end, and the handle code uses
			// below or above 90 to tell the ends apart.
			Math.Point v = StartPoint - EndPoint;
			Math.Point startEndVector = v.UnitVector();
			angle = Math.Point.Angle(vector, startEndVector);

			double angle1 = System.Math.Abs(Angle.Revise(angle));

			return angle1;
		}
		#endregion

		#region 静的プロパティー
		/// <summary>
		/// 指定の形状より単位重量の取得。
		/// </summary>
		/// <param name="heightA"></param>
		/// <param name="heightB"></param>
		/// <param name="thicknessA"></param>
		/// <param name="thicknessB"></param>
		/// <returns>単位重量</returns>
		public static double GetUnitWeight(double heightA, double heightB, double thicknessA, double thicknessB)
		{
			// Searches the application's L-type table for a row whose four dimensions equal the
			// arguments exactly. The first match wins; with no match the result is 0, so a size
			// missing from the table gets unit weight 0.
			System.Collections.Generic.List<ValleLia.Tools.SteelSizeTable.Item> items = Application.SteelSizeTable.LTypeItems;

			double uw = 0;
			for(int i = 0; i < items.Count; i++)
			{
				if(heightA != items[i].H) continue;
				if(heightB != items[i].B) continue;
				if(thicknessA != items[i].T1) continue;
				if(thicknessB != items[i].T2) continue;

				uw = items[i].Kg;
				break;
			}

			return uw;
		}

		public static string GetDefaultItemNameLinkText()
		{
			// For example, this gives the text "L " followed by the link text of Parts.型番, which
			// FormatedItemName uses as its fallback format.
			return ItemNamePrefix + GetLinkText("Parts.型番", "c0");
		}
		#endregion

		#region オーバーライド

		#region EntityBase削除可能で定義したものをオーバーライド
		/// <summary>
		/// エンティティタイプ
		/// </summary>
		public override string EntityType
		{
			// This string is also the group key returned by GetExpSelGroup and the prefix of
			// GetExpSelItem.
			get { return "General.SteelOfLType.SteelOfLType"; }
		}
		/// <summary>
		/// 作図ツールチップメッセージ
		/// </summary>
		public override string ToolTipMessage
		{
			get
			{
                // The tooltip shows the property text of Route.Weight.
                ValleLia.Tools.PropertyInfo name = Application.PropertyInfos["Route.Weight"];
				return GetPropertyText(name, null);
			}
		}
		/// <summary>
		/// 集計可能かどうか
		/// </summary>
		public override bool EnableAggregate
		{
			get { return true; }
		}
		/// <summary>
		/// ゾーンプロパティ対象
		/// </summary>
		public override bool EnableZoneProperty
		{
			get	{ return true; }
		}

		/// <summary>
		/// 集計データの取得
		/// </summary>
		/// <param name="arg">集計条件</param>
		/// <param name="aggregateFile">集計ファイル</param>
		/// <returns>集計データ</returns>
		public override ValleLia.Tools.AggregateData[] GetAggregateData(ValleLia.Tools.AggregateArg arg, ValleLia.Tools.AggregateFile aggregateFile)
		{
			// A given aggregate file without the Steel.LType group excludes this member by
			// returning null. A null file does not exclude it.
			if (aggregateFile != null && !aggregateFile.ContainsGroupKey("Steel.LType"))
            {
                return null;
            }

			ValleLia.Tools.AggregateData[] datas = new ValleLia.Tools.AggregateData[] { new ValleLia.Tools.AggregateDataSteel() };
			ValleLia.Tools.AggregateDataSteel data = (ValleLia.Tools.AggregateDataSteel)datas[0];
			data.GroupKey = "Steel.LType";
			data.AssortGroup = GetAggregateGroupName("Steel", data.GroupKey);

            //データ作成
			ValleLia.Drawing.Layer layer = FindLayer(LayerID);
            // The layer name stays empty when the layer is not found.
            string lName = "";
            if (layer != null)
            {
                lName = layer.Name;
            }
            data.Layer = lName;
			data.Floor = BaseFloorName;
			data.Item = "山形鋼";
			data.Size = SteelSize;
			// The length is rounded to two decimals, while Value carries the unrounded Weight.
			data.Length = Calc.Round(Depth, 2);
			SetAggregateCustomPropertyZoneData(arg, data);
			data.Value = Weight;

			return datas;
		}

		/// <summary>
		/// 形状情報を複製する。複製した形状を返す。
		/// </summary>
		/// <returns>複製した形状</returns>
		public override DbEntity Clone()
		{
			// Copy does all the field work; Clone only supplies a fresh instance with its own
			// primitive.
			SteelOfLType entity = new SteelOfLType();

			entity.Copy(this);

			return entity;
		}
		/// <summary>
		/// 形状情報をコピーする。
		/// </summary>
		/// <param name="sourceEntity">コピー対象の形状</param>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);

			// When the source is another kind of entity, only the base part is copied. Primitive,
			// unit weight and floor name then keep their current values.
			SteelOfLType entity = sourceEntity as SteelOfLType;
			if (entity != null)
			{
				// Copied into this entity's existing primitive, so the clone never shares the
				// source's primitive object.
				primitive.Copy(entity.primitive);
				unitWeight = entity.unitWeight;
				baseFloorName = entity.baseFloorName;				
			}
		}
		/// <summary>
		/// 形状情報をストリームから読み込む。
		/// </summary>
		/// <param name="reader">ストリーム</param>
		public override void Read(Tools.DictionaryReader reader)
		{
			base.Read(reader);

			// Read and Write must keep the same order and keys: base data, then the primitive with
			// an empty key prefix, then UnitWeight and BaseFloorName.
			primitive.Read(reader, "");
			reader.ReadDouble("UnitWeight", ref unitWeight);
			reader.ReadString("BaseFloorName", ref baseFloorName);
		}
		/// <summary>
		/// 形状情報をストリームに書き込む。
		/// </summary>
		/// <param name="writer">ストリーム</param>
		public override void Write(Tools.DictionaryWriter writer)
		{
			base.Write(writer);

			primitive.Write(writer, "");
			writer.WriteDouble("UnitWeight", unitWeight);
			// The raw floor-name field is written, not the derived BaseFloorName, so an empty
			// field stays empty in the stream.
			writer.WriteString("BaseFloorName", baseFloorName);
		}

		/// <summary>
		/// 名前に対する値を取得する。
		/// </summary>
		/// <param name="name">名前</param>
		/// <param name="value">値</param>
		/// <returns>真：成功、偽：失敗。</returns>
		public override bool GetParameter(string name, ref string value)
		{
			// Base-class names are tried first. For the rest, GetParameterName reduces the
			// incoming name before it is compared.
			if (base.GetParameter(name, ref value)) return true;

			string pName = StringConvert.GetParameterName(name);

			// Height and Height_NoCommand both return Interval. The _Meter variants scale the
			// rounded value by 0.001, so 2400 becomes 2.4. PlateA names return the centre offset
			// and PlateB names the top offset. Several size names all return FormatedSize.
			if (pName == "Normal")							value = Normal.ToString();
			else if (pName == "Vector")						value = Vector.ToString();
			else if (pName == "YVector")					value = YVector.ToString();
			else if (pName == "PenColor")					value = this.PenColor.ToString();
			else if (pName == "PenWidth")					value = this.PenWidth.ToString();
			else if (pName == "PenPattern")					value = this.PenPattern.ToString();
			else if (pName == "HatchStyleType")				value = this.HatchStyleType.ToString();
			else if (pName == "HatchPitch")					value = this.HatchPitch.ToString();
			else if (pName == "HatchWidth")					value = this.HatchWidth.ToString();
			else if (pName == "Paint")						value = this.Paint.ToString();
			else if (pName == "CGColor")					value = this.CGColor.ToString();
			else if (pName == "Length")						value = Depth.ToString();
			else if (pName == "SizeT1")						value = ThicknessA.ToString();
			else if (pName == "SizeT2")						value = ThicknessB.ToString();
			else if (pName == "SizeA")						value = HeightA.ToString();
			else if (pName == "SizeB")						value = HeightB.ToString();
			else if (pName == "Weight")						value = this.Weight.ToString();
			else if (pName == "Height")						value = Calc.RoundEntity(Interval).ToString();
			else if (pName == "Height_NoCommand")			value = Calc.RoundEntity(Interval).ToString();
			else if (pName == "TopHeight")					value = Calc.RoundEntity(IntervalFromTop).ToString();
			else if (pName == "BottomHeight")				value = Calc.RoundEntity(IntervalFromBottom).ToString();
			else if (pName == "Height_Meter")				value = (Calc.RoundEntity(Interval) * 0.001).ToString();
			else if (pName == "TopHeight_Meter")			value = (Calc.RoundEntity(IntervalFromTop) * 0.001).ToString();
			else if (pName == "BottomHeight_Meter")			value = (Calc.RoundEntity(IntervalFromBottom) * 0.001).ToString();
			else if (pName == "BaseFloorName")				value = BaseFloorName;
			else if (pName == "SteelSizeL")		            value = SteelSize;
			else if (pName == "CutTypeRightOfL")			value = this.CutTypeRight.ToString();			
			else if (pName == "CutAngleRight")				value = CutAngleRight.ToString();
			else if (pName == "CutRightOfPlateA")			value = CutRightOfLower.ToString();
			else if (pName == "CutRightOfPlateB")			value = CutRightOfUpper.ToString();
			else if (pName == "CutTypeLeftOfL")				value = this.CutTypeLeft.ToString();			
			else if (pName == "CutAngleLeft")				value = CutAngleLeft.ToString();
			else if (pName == "CutLeftOfPlateA")			value = CutLeftOfLower.ToString();
			else if (pName == "CutLeftOfPlateB")			value = CutLeftOfUpper.ToString();
			else if (pName == "HaveBrokenLine")				value = HaveBrokenLine.ToString();
			else if (pName == "OldFormatedSize")			value = FormatedSize;
			else if (pName == "FormatedSize")				value = FormatedSize;
			else if (pName == "PartsItemName")				value = FormatedSize;
			else if (pName == "名称")						value = FormatedItemName;
			else if (pName == "型番")						value = FormatedSize;

			else if (pName == "BasePoint")					value = BasePoint.ToString();			
			else if (pName == "LeftTopPointOfLower")		value = LeftTopPointOfLower.ToString();
			else if (pName == "RightTopPointOfLower")		value = RightTopPointOfLower.ToString();
			else if (pName == "LeftBottomPointOfUpper")		value = LeftBottomPointOfUpper.ToString();
			else if (pName == "LeftTopPointOfUpper")		value = LeftTopPointOfUpper.ToString();
			else if (pName == "RightBottomPointOfUpper")	value = RightBottomPointOfUpper.ToString();
			else if (pName == "RightTopPointOfUpper")		value = RightTopPointOfUpper.ToString();
			
			else if (pName == "BottomPointOfUpper")			value = BottomPointOfUpper.ToString();
			else if (pName == "TopPointOfLower")			value = TopPointOfLower.ToString();
			else if (pName == "LeftPoint")					value = LeftPoint.ToString();
			else if (pName == "RightPoint")					value = RightPoint.ToString();
			else
			{
				// Remaining names are points on outline segments. The bracketed number in name, 0
				// when absent, is the position passed to Math.Line.Lerp between two Edges points;
				// a name matching none of these returns false.
				double val = StringConvert.GetParameterBracketToDouble(name, 0);
				PointArray ps = primitive.Edges;

				if (pName == "OnLineLeftOfUpper")				value = Math.Line.Lerp(ps[7], ps[6], val).ToString();
				else if (pName == "OnLineLeftOfUpperIn")		value = Math.Line.Lerp(ps[13], ps[11], val).ToString();
				else if (pName == "OnLineLeftOfLower")			value = Math.Line.Lerp(ps[17], ps[8], val).ToString();
				else if (pName == "OnLineLeftOfLowerIn")		value = Math.Line.Lerp(ps[16], ps[9], val).ToString();
				else if (pName == "OnLineRightOfUpper")			value = Math.Line.Lerp(ps[1], ps[0], val).ToString();
				else if (pName == "OnLineRightOfUpperIn")		value = Math.Line.Lerp(ps[12], ps[5], val).ToString();
				else if (pName == "OnLineRightOfLower")			value = Math.Line.Lerp(ps[15], ps[2], val).ToString();
				else if (pName == "OnLineRightOfLowerIn")		value = Math.Line.Lerp(ps[14], ps[3], val).ToString();
				

				else if (pName == "OnLineCenterOfLowerB")		value = Math.Line.Lerp(ps[9], ps[3], val).ToString();
				else if (pName == "OnLineCenterOfLowerT")		value = Math.Line.Lerp(ps[8], ps[2], val).ToString();
				else if (pName == "OnLineCenterOfUpperB")		value = Math.Line.Lerp(ps[16], ps[14], val).ToString();
				else if (pName == "OnLineCenterOfUpperT")		value = Math.Line.Lerp(ps[17], ps[15], val).ToString();
				
				else if (pName == "OnLineBottomOfUpper")		value = Math.Line.Lerp(ps[6], ps[0], val).ToString();
				else if (pName == "OnLineTopOfUpper")			value = Math.Line.Lerp(ps[7], ps[1], val).ToString();
				else if (pName == "OnLineBottomOfUpperIn")		value = Math.Line.Lerp(ps[11], ps[5], val).ToString();
				else if (pName == "OnLineTopOfUpperIn")			value = Math.Line.Lerp(ps[13], ps[12], val).ToString();
				else return false;
			}

			return true;
		}
		/// <summary>
		/// 名前に対する値を設定する。
		/// </summary>
		/// <param name="name">名前</param>
		/// <param name="value">値</param>
		/// <returns>真：成功、偽：失敗。</returns>
		public override bool SetParameter(string name, string value)
		{
			// Unlike GetParameter, names here are matched as given, without GetParameterName.
			// Read-only values such as Normal, Weight and the point names return false. Every
			// assignment goes through a property setter, so it is rounded, backed up and
			// normalised like a user edit.
			if (base.SetParameter(name, value)) return true;

			if (name == "Vector")								Vector				= Math.Point.Parse(value);
			else if (name == "YVector")							YVector				= Math.Point.Parse(value);
			else if (name == "PenColor")						PenColor			= StringConvert.ToInt16(value);
			else if (name == "PenWidth")						PenWidth			= StringConvert.ToInt16(value);
			else if (name == "PenPattern")						PenPattern			= StringConvert.ToInt16(value);
			else if (name == "HatchStyleType")					HatchStyleType		= StringConvert.ToInt16(value);
			else if (name == "HatchPitch")						HatchPitch			= StringConvert.ToSingle(value);
			else if (name == "HatchWidth")						HatchWidth			= StringConvert.ToInt16(value);
			else if (name == "Paint")							Paint				= StringConvert.ToEnum<PaintFlags>(value);
			else if (name == "CGColor")							CGColor				= StringConvert.ToUInt32(value);
			else if (name == "Length")							Depth				= StringConvert.ToDouble(value);
			else if (name == "SizeT1")							ThicknessA			= StringConvert.ToDouble(value);
			else if (name == "SizeT2")							ThicknessB			= StringConvert.ToDouble(value);
			else if (name == "SizeA")							HeightA				= StringConvert.ToDouble(value);
			else if (name == "SizeB")							HeightB				= StringConvert.ToDouble(value);
			else if (name == "Height")							Interval			= StringConvert.ToDouble(value);
			else if (name == "Height_NoCommand")				Interval			= StringConvert.ToDouble(value);
			else if (name == "TopHeight")						IntervalFromTop		= StringConvert.ToDouble(value);
			else if (name == "BottomHeight")					IntervalFromBottom	= StringConvert.ToDouble(value);
			else if (name == "BaseFloorName")					BaseFloorName		= value;
			else if (name == "SteelSizeL")						SteelSize			= value;
			else if (name == "CutTypeRightOfL")					CutTypeRight		= StringConvert.ToEnum<CutTypeFlag>(value);
			else if (name == "CutAngleRight")                   CutAngleRight		= StringConvert.ToDouble(value);					
			else if (name == "CutRightOfPlateA")				CutRightOfLower		= StringConvert.ToDouble(value);
			else if (name == "CutRightOfPlateB")				CutRightOfUpper		= StringConvert.ToDouble(value);
			else if (name == "CutTypeLeftOfL")					CutTypeLeft			= StringConvert.ToEnum<CutTypeFlag>(value);
			else if (name == "CutAngleLeft")                    CutAngleLeft		= StringConvert.ToDouble(value);					
			else if (name == "CutLeftOfPlateA")					CutLeftOfLower		= StringConvert.ToDouble(value);
			else if (name == "CutLeftOfPlateB")					CutLeftOfUpper		= StringConvert.ToDouble(value);
			else if (name == "HaveBrokenLine")					HaveBrokenLine		= StringConvert.ToBoolean(value);
			else if (name == "BasePoint")						BasePoint			= Math.Point.Parse(value);
			else return false;

			return true;
		}

		/// <summary>
		/// パラメータを検査する。
		/// </summary>
		/// <param name="errs">エラーメッセージ</param>
		/// <returns>真：検査成功。偽：検査失敗。</returns>
		public override bool CheckParameters(System.Collections.Specialized.StringCollection errs)
		{
			// All checks run, so errs can collect several messages, and a null errs still yields
			// the result. Length and the four sizes must reach 0.01, HeightA must not be below
			// ThicknessA nor HeightB below ThicknessB, and neither cut angle may exceed 75.
			bool ret = true;

			if (Depth < 0.01)
			{
				ret = false;
				if (errs != null) errs.Add("長さに0以下の数値は指定できません");
			}

			if (ThicknessA < 0.01)
			{
				ret = false;
				if (errs != null) errs.Add("サイズt1に0以下の数値は指定できません");
			}

			if (ThicknessB < 0.01)
			{
				ret = false;
				if (errs != null) errs.Add("サイズt2に0以下の数値は指定できません");
			}
			
			if (HeightA < 0.01)
			{
				ret = false;
				if (errs != null) errs.Add("サイズAに0以下の数値は指定できません");
			}

			if (HeightB < 0.01)
			{
				ret = false;
				if (errs != null) errs.Add("サイズBに0以下の数値は指定できません");
			}
			
			if (HeightA < ThicknessA)
			{
				ret = false;
				if (errs != null) errs.Add("サイズAとサイズt2の関係は、サイズAがサイズt2の二倍以上である必要があります");
			}

			if (HeightB < ThicknessB)
			{
				ret = false;
				if (errs != null) errs.Add("サイズBとサイズt1の関係は、サイズBがサイズt1以上である必要があります");
			}
			
			if (CutAngleLeft > 75 ||
				CutAngleRight > 75)
			{
				ret = false;
				if (errs != null) errs.Add("傾き角度に75より大きい数値は指定できません");
			}
			
					
			return ret;
		}

		/// <summary>
		/// 対応するパラメータリンクの登録成分のParameter名の一覧
		/// </summary>
		/// <returns></returns>
		public override System.Collections.Specialized.StringCollection GetParameterNamesOfParameterLink()
		{
			// Same list as GetPropertyIDs, except Geometry.BasePoint, which only GetPropertyIDs
			// adds.
			System.Collections.Specialized.StringCollection ss = base.GetParameterNamesOfParameterLink();

			ss.Add("Design.PenColor");
			ss.Add("Design.PenWidth");
			ss.Add("Design.PenPattern");
			ss.Add("Design.HatchStyleType");
			ss.Add("Design.HatchPitch");
			ss.Add("Design.HatchWidth");
			ss.Add("Design.Paint");
			ss.Add("Design.CGColor");

			ss.Add("Route.Length");
			ss.Add("Route.Height_NoCommand");
			ss.Add("Route.TopHeight");
			ss.Add("Route.BottomHeight");
			ss.Add("Route.BaseFloorName");
			ss.Add("Route.Weight");
			ss.Add("Route.SteelSizeL");

			ss.Add("EdgeCut.CutTypeLeftOfL");
			ss.Add("EdgeCut.CutAngleLeft");
			ss.Add("EdgeCut.CutLeftOfPlateA");
			ss.Add("EdgeCut.CutLeftOfPlateB");
			ss.Add("EdgeCut.CutTypeRightOfL");
			ss.Add("EdgeCut.CutAngleRight");
			ss.Add("EdgeCut.CutRightOfPlateA");
			ss.Add("EdgeCut.CutRightOfPlateB");

			ss.Add("Display.HaveBrokenLine");
			ss.Add("FormatedString.FormatedSize");

			return ss;
		}
		/// <summary>
		/// プロパティ成分のPropertyID一覧
		/// </summary>
		/// <returns>プロパティ成分のPropertyID一覧</returns>
		public override System.Collections.Specialized.StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// The group prefixes Design, Route, EdgeCut, Display, FormatedString and Geometry come
			// before the names GetParameter and SetParameter understand.
			System.Collections.Specialized.StringCollection ss = base.GetPropertyIDs(arg);
		
			ss.Add("Design.PenColor");
			ss.Add("Design.PenWidth");
			ss.Add("Design.PenPattern");
			ss.Add("Design.HatchStyleType");
			ss.Add("Design.HatchPitch");
			ss.Add("Design.HatchWidth");
			ss.Add("Design.Paint");
			ss.Add("Design.CGColor");

			ss.Add("Route.Length");
			ss.Add("Route.Height_NoCommand");
			ss.Add("Route.TopHeight");
			ss.Add("Route.BottomHeight");
			ss.Add("Route.BaseFloorName");
			ss.Add("Route.Weight");
            ss.Add("Route.SteelSizeL");

			ss.Add("EdgeCut.CutTypeLeftOfL");
			ss.Add("EdgeCut.CutAngleLeft");
			ss.Add("EdgeCut.CutLeftOfPlateA");
			ss.Add("EdgeCut.CutLeftOfPlateB");
			ss.Add("EdgeCut.CutTypeRightOfL");
			ss.Add("EdgeCut.CutAngleRight");
			ss.Add("EdgeCut.CutRightOfPlateA");
			ss.Add("EdgeCut.CutRightOfPlateB");

			ss.Add("Display.HaveBrokenLine");
			ss.Add("FormatedString.FormatedSize");
			ss.Add("Geometry.BasePoint");

			return ss;
		}
		/// <summary>
		/// 寸法線の追加候補のMeasureID一覧
		/// </summary>
		/// <returns>寸法線の追加候補のMeasureID一覧</returns>
		public override System.Collections.Specialized.StringCollection GetMeasureIDs(GetMeasureIDsArg arg)
		{
			// Offers three outline lines as measure candidates. Their names are OnLine parameters
			// that GetParameter resolves.
			System.Collections.Specialized.StringCollection mIDs = new System.Collections.Specialized.StringCollection();
        
			mIDs.Add("Line." + "OnLineTopOfUpper");
			mIDs.Add("Line." + "OnLineCenterOfLowerT");
			mIDs.Add("Line." + "OnLineBottomOfUpper");
			
			return mIDs;
		}
		/// <summary>
		/// 描画形状を作る
		/// </summary>
		/// <param name="drawingSurface">出力デバイス</param>
		/// <returns>描画形状</returns>
		public override ValleLia.Drawing.DrawEntity CreateDrawEntity(ValleLia.Drawing.IDrawingSurface drawingSurface) 
		{
			ValleLia.Drawing.DrawEntity ret = CreateBasicDrawEntity(drawingSurface);
			// A null base draw entity ends drawing with null.
			if (ret == null) return null;
            
			System.Drawing.Color checkColor	= new System.Drawing.Color();
			// The check colour is computed only in check mode. Otherwise a default Color is passed
			// on.
			if (CheckMode)
			{
				Math.Point basePnt = BasePoint;
				checkColor		= GetDisplayCheckColor(basePnt);
			}

			bool clipped = false;
			// Drawing in a temporary colour skips the clip check, so a preview shows the whole
			// member.
			bool clipCheck = !ret.TemporaryColor;
			PrimitiveList ps = GetPrimitives(drawingSurface, clipCheck, ref clipped);
			
			// When the member was clipped and the surface asks for it, the unclipped member is
			// drawn first in pen colour 1000 without hidden-line treatment. The clipped pieces are
			// then drawn over it.
			if (clipped && IsShowClipped(drawingSurface))
			{
				foreach (Primitive p in GetPrimitives(drawingSurface, false))
				{
					// Cloned because GetPrimitives can hand back the stored primitive itself,
					// which must keep its pen colour.
					Primitive primi = p.Clone();
					primi.HL_NoneHiddenLine = true;
					primi.SetPenColor((short)1000);
					
					primi.AddDrawItemsToDrawEntity(ret, drawingSurface);
				}
			}

			foreach( var p in ps)
			{
				GetDrawingsComparisonAndCheckModePrimitive(p, checkColor)
					.AddDrawItemsToDrawEntity(ret, drawingSurface);
			}
			
			return ret;
		}		
		/// <summary>
		/// エクスポート図形の取得
		/// </summary>
		/// <param name="drawingSurface">出力デバイス</param>
		/// <returns>エクスポート図形</returns>
		public override ValleLia.Primitives.ExportPrimitives GetExportPrimitives(ValleLia.Drawing.IDrawingSurface drawingSurface) 
		{
			ValleLia.Primitives.ExportPrimitives ret = CreateBasicExportPrimitives(drawingSurface);
			if (ret == null) return null;

			System.Drawing.Color checkColor = new System.Drawing.Color();
			if (CheckMode)
			{
				Math.Point basePnt = BasePoint;
				checkColor = GetDisplayCheckColor(basePnt);
			}

			// Export always applies the clip. Each piece is cloned before recolouring for the same
			// reason as in CreateDrawEntity.
			foreach(Primitive p in GetPrimitives(drawingSurface, true))
			{
				Primitive primi = p.Clone();

				if (CheckMode)
				{
					primi.SetPenColor(checkColor);
				}

				ret.Add(primi);
			}
			
			return ret;
		}
		/// <summary>
		/// サーチポイントの取得
		/// </summary>
		/// <param name="drawingSurface">デバイス</param>
		/// <returns>サーチポイント</returns>
		public override ValleLia.Drawing.SearchPoints CreateSearchPoints(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			ValleLia.Drawing.SearchPoints sps = new ValleLia.Drawing.SearchPoints();
			
			// The six corner snaps and sixteen edge lines use the same names as GetParameter, so
			// each snap name has a matching parameter entry.
			PointArray pnts = primitive.Edges;

			sps.AddPoint("RightTopPointOfLower", RightTopPointOfLower, drawingSurface);	
			sps.AddPoint("LeftTopPointOfLower", LeftTopPointOfLower, drawingSurface);
			sps.AddPoint("RightTopPointOfUpper", RightTopPointOfUpper, drawingSurface);	
			sps.AddPoint("RightBottomPointOfUpper", RightBottomPointOfUpper, drawingSurface);
			sps.AddPoint("LeftTopPointOfUpper", LeftTopPointOfUpper, drawingSurface);	
			sps.AddPoint("LeftBottomPointOfUpper", LeftBottomPointOfUpper, drawingSurface);			
			
			Math.Line li;
			li = new Math.Line(pnts[7], pnts[6]);
			sps.AddOnLine("OnLineLeftOfUpper", li, drawingSurface);
			li = new Math.Line(pnts[1], pnts[0]);
			sps.AddOnLine("OnLineRightOfUpper", li, drawingSurface);
			li = new Math.Line(pnts[6], pnts[0]);
			sps.AddOnLine("OnLineBottomOfUpper", li, drawingSurface);
			li = new Math.Line(pnts[7], pnts[1]);
			sps.AddOnLine("OnLineTopOfUpper", li, drawingSurface);
			li = new Math.Line(pnts[17], pnts[8]);
			sps.AddOnLine("OnLineLeftOfLower", li, drawingSurface);
			li = new Math.Line(pnts[15], pnts[2]);
			sps.AddOnLine("OnLineRightOfLower", li, drawingSurface);
			li = new Math.Line(pnts[16], pnts[9]);
			sps.AddOnLine("OnLineLeftOfLowerIn", li, drawingSurface);
			li = new Math.Line(pnts[13], pnts[11]);
			sps.AddOnLine("OnLineLeftOfUpperIn", li, drawingSurface);			
			li = new Math.Line(pnts[12], pnts[5]);
			sps.AddOnLine("OnLineRightOfUpperIn", li, drawingSurface);
			li = new Math.Line(pnts[14], pnts[3]);
			sps.AddOnLine("OnLineRightOfLowerIn", li, drawingSurface);
			li = new Math.Line(pnts[9], pnts[3]);
			sps.AddOnLine("OnLineCenterOfLowerB", li, drawingSurface);
			li = new Math.Line(pnts[8], pnts[2]);
			sps.AddOnLine("OnLineCenterOfLowerT", li, drawingSurface);
			li = new Math.Line(pnts[16], pnts[14]);
			sps.AddOnLine("OnLineCenterOfUpperB", li, drawingSurface);
			li = new Math.Line(pnts[17], pnts[15]);
			sps.AddOnLine("OnLineCenterOfUpperT", li, drawingSurface);
			li = new Math.Line(pnts[11], pnts[5]);
			sps.AddOnLine("OnLineBottomOfUpperIn", li, drawingSurface);
			li = new Math.Line(pnts[13], pnts[12]);
			sps.AddOnLine("OnLineTopOfUpperIn", li, drawingSurface);
			
			return sps;
		}
		/// <summary>
		/// トラッカーの取得
		/// </summary>
		/// <param name="drawingSurface">出力デバイス</param>
		/// <returns>トラッカー</returns>
		public override ValleLia.Drawing.Trackers CreateTrackers(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			ValleLia.Drawing.Trackers ret = new ValleLia.Drawing.Trackers();

			// Length handles sit at the end-face midpoints and drag along −Vector on the left and
			// +Vector on the right. ModifyOnAxis tells them apart by that direction.
			ret.Add(CreateModifyOnAxisTracker(drawingSurface, "LeftPoint", LeftPoint, LeftPoint, -Vector));
			ret.Add(CreateModifyOnAxisTracker(drawingSurface, "RightPoint", RightPoint, RightPoint, Vector));
			ret.Add(CreateRotateTracker(drawingSurface, BasePoint, GetRotateTrackerAngle(Normal, Vector, null)));
			ret.Add(CreateMoveTracker(drawingSurface, BasePoint));

			{
				// Four cut-offset handles sit at midpoints of outline point pairs. The left ones
				// drag along Vector and the right ones along −Vector, the reverse of the length
				// handles, and ModifyOnAxis picks the end from that direction.
				PointArray pnts = primitive.Edges;
				Math.Point pnt = new Math.Point();
				pnt = (pnts[6] + pnts[13]) / 2;
				ValleLia.Drawing.Tracker t;
				t = CreateModifyOnAxisTracker(drawingSurface, "CutLeftOfPlateB", pnt, pnt, Vector);
				if(t != null)
				{
					// Offset handles are selected by click and coloured like hidden lines; a null
					// tracker is skipped.
					t.Mode = TrackerMode.Select;
					t.ClientColorNo = Tools.SystemColorNo.HiddenLine;
					ret.Add(t);
				}
				
				pnt = (pnts[8] + pnts[16]) / 2;
				t = CreateModifyOnAxisTracker(drawingSurface, "CutLeftOfPlateA", pnt, pnt, Vector);
				if(t != null)
				{
					t.Mode = TrackerMode.Select;
					t.ClientColorNo = Tools.SystemColorNo.HiddenLine;
					ret.Add(t);
				}

				pnt = (pnts[0] + pnts[12]) / 2;
				t = CreateModifyOnAxisTracker(drawingSurface, "CutRightOfPlateB", pnt, pnt, -Vector);
				if(t != null)
				{
					t.Mode = TrackerMode.Select;
					t.ClientColorNo = Tools.SystemColorNo.HiddenLine;
					ret.Add(t);
				}

				pnt = (pnts[2] + pnts[14]) / 2;
				t = CreateModifyOnAxisTracker(drawingSurface, "CutRightOfPlateA", pnt, pnt, -Vector);
				if(t != null)
				{
					t.Mode = TrackerMode.Select;
					t.ClientColorNo = Tools.SystemColorNo.HiddenLine;
					ret.Add(t);
				}
			}	
			
			//自端角度ハンドル
			if (CutAngleLeft == 0 || (CutTypeLeft != CutTypeFlag.Top && CutTypeLeft != CutTypeFlag.Bottom))
			{	
				
				// The HeightA-leg angle handles appear when the left end has no angle or its cut
				// is not Top or Bottom. A slope on the HeightB leg therefore hides them.
				double cutVal = HeightA * 0.25;

				Math.Point dirVector;
				// dirVector follows the sloped side. Each handle is offset along it by cutVal
				// times the tangent of the angle, so it sits on the sloped face; with HeightA 60
				// and 30° the offset is 15 × 0.577 ≈ 8.66.
				if(CutTypeLeft == CutTypeFlag.Lower)
				{
					dirVector = Vector;
				}
				else
				{
					dirVector = -Vector;
				}
				
				//下ハンドル
				Math.Point pvt, sVal, eVal;
				{
					PointArray psArray = primitive.Edges;
					
                    pvt = (psArray[8] + psArray[9]) / 2;
					Math.Point so = dirVector * ThicknessB * System.Math.Tan(Angle.ToRadian(CutAngleLeft));
					Math.Point eo = Normal * ThicknessB;
					Math.Point to = psArray[17];
					// eVal is the far point passed with the lower handle and the base for the
					// upper handle's position.
					eVal = ((psArray[16] + to) / 2) + eo - so;
					
					Math.Point v = -Normal;
					Math.Point ev = -this.YVector;
					sVal = dirVector * cutVal * System.Math.Tan(Angle.ToRadian(CutAngleLeft));
					Math.Point vs = Normal * cutVal;
					Math.Point pp = pvt - vs + sVal;
					ValleLia.Drawing.Tracker t;
					t = CreateModifyAngleTracker(drawingSurface, 
												"CutAngleLeftLower", 
												pp, 
												eVal, 
												ev, 
												v, 
												0.0
					);
					if(t != null)
					{
						t.ToolTipText = "端部の角度を変更します。";
						t.Mode = TrackerMode.Select;
						ret.Add(t);
					}
				}
	
				//上ハンドル
				{	
					Math.Point n = Normal;
					Math.Point evt = this.YVector;
					Math.Point so = dirVector * cutVal * System.Math.Tan(Angle.ToRadian(CutAngleLeft));
					Math.Point eo = Normal * cutVal;
					Math.Point pp = eVal + eo - so;
                    ValleLia.Drawing.Tracker t;
					t = CreateModifyAngleTracker(drawingSurface, 
						"CutAngleLeftUpper", 
						pp, 
						pvt, 
						evt, 
						n, 
						0.0
					);
					if(t != null)
					{
						t.ToolTipText = "端部の角度を変更します。";
						t.Mode = TrackerMode.Select;
						ret.Add(t);
					}
				}
			}

			if (CutAngleLeft == 0 || (CutTypeLeft != CutTypeFlag.Lower && CutTypeLeft != CutTypeFlag.Upper))
			{
				// HeightB-leg handles, shown when the angle is 0 or the cut is not Lower or Upper.
				// A quarter of HeightB sets their distance along YVector.
				double cutVal = HeightB * 0.25;

				Math.Point dirVector;
				if(CutTypeLeft == CutTypeFlag.Bottom)
				{
					dirVector = Vector;
				}
				else
				{
					dirVector = -Vector;
				}
				
				//下ハンドル
				Math.Point pvt, sVal;
				{
					PointArray psArray = primitive.Edges;
					// The pivot lies half of HeightA back along Normal from outline point 6. The
					// top handle below uses point 7 instead.
					pvt = psArray[6] - Normal * HeightA / 2;
					
					Math.Point v = -this.YVector;
					Math.Point n = Normal;
					sVal = dirVector * cutVal * System.Math.Tan(Angle.ToRadian(CutAngleLeft));
					Math.Point vs = YVector * cutVal;
					Math.Point pp = pvt - vs + sVal;
					ValleLia.Drawing.Tracker t;
					t = CreateModifyAngleTracker(drawingSurface, 
						"CutAngleLeftBottom", 
						pp, 
						(psArray[7] - Normal * HeightA / 2), 
						n, 
						v, 
						0.0
					);
					if(t != null)
					{
						t.ToolTipText = "端部の角度を変更します。";
						t.Mode = TrackerMode.Select;
						ret.Add(t);
					}
				}
	
				//上ハンドル
				{	
					pvt = primitive.Edges[7] - Normal * HeightA / 2;
					Math.Point n = this.YVector;
					Math.Point v = -Normal;
					sVal = dirVector * cutVal * System.Math.Tan(Angle.ToRadian(CutAngleLeft));
					Math.Point vs = YVector * cutVal;
					Math.Point pp = pvt + vs - sVal;
					ValleLia.Drawing.Tracker t;
					t = CreateModifyAngleTracker(drawingSurface, 
						"CutAngleLeftTop", 
						pp, 
						(primitive.Edges[6] - Normal * HeightA / 2),
						v,
						n, 
						0.0
					);
					if(t != null)
					{
						t.ToolTipText = "端部の角度を変更します。";
						t.Mode = TrackerMode.Select;
						ret.Add(t);
					}
				}
			}

			//方端角度ハンドル
			if (CutAngleRight == 0 || 
				(CutTypeRight != CutTypeFlag.Top && 
				 CutTypeRight != CutTypeFlag.Bottom))
			{
				
				// The right end mirrors the left end, with the dirVector signs reversed and
				// outline points 2, 3, 14 and 15 in place of 8, 9, 16 and 17.
				double cutVal = HeightA * 0.25;

				Math.Point dirVector;
				if(CutTypeRight == CutTypeFlag.Lower)
				{
					dirVector = -Vector;
				}
				else
				{
					dirVector = Vector;
				}
				
                //下ハンドル
				Math.Point pvt, sVal, eVal;
				{
					PointArray psArray = primitive.Edges;
					
                    pvt = (psArray[2] + psArray[3]) / 2;
					Math.Point so = dirVector * ThicknessB * System.Math.Tan(Angle.ToRadian(CutAngleRight));
					Math.Point eo = Normal * ThicknessB;
					Math.Point to = psArray[15];
					eVal = ((psArray[14] + to) / 2) + eo - so;
					
					Math.Point v = -Normal;
					Math.Point ev = YVector;
					sVal = dirVector * cutVal * System.Math.Tan(Angle.ToRadian(CutAngleRight));
					Math.Point vs = Normal * cutVal;
					Math.Point pp = pvt - vs + sVal;
					ValleLia.Drawing.Tracker t;
					t = CreateModifyAngleTracker(drawingSurface, 
						"CutAngleRightLower", 
						pp, 
						eVal, 
						ev, 
						v, 
						0.0
					);
					if(t != null)
					{
						t.ToolTipText = "端部の角度を変更します。";
						t.Mode = TrackerMode.Select;
						ret.Add(t);
					}
				}

				//上ハンドル
				{	
					Math.Point n = Normal;
					Math.Point evt = -this.YVector;
					Math.Point so = dirVector * cutVal * System.Math.Tan(Angle.ToRadian(CutAngleRight));
					Math.Point eo = Normal * cutVal;
					Math.Point pp = eVal + eo - so;
                    ValleLia.Drawing.Tracker t;
					t = CreateModifyAngleTracker(drawingSurface, 
						"CutAngleRightUpper", 
						pp, 
						pvt, 
						evt, 
						n, 
						0.0
					);
					if(t != null)
					{
						t.ToolTipText = "端部の角度を変更します。";
						t.Mode = TrackerMode.Select;
						ret.Add(t);
					}
				}
			}

			if (CutAngleRight == 0 || 
				(CutTypeRight != CutTypeFlag.Lower &&
				 CutTypeRight != CutTypeFlag.Upper))
			{
				// HeightB-leg handles of the right end, built on outline points 0 and 1.
				double cutVal = HeightB * 0.25;

				Math.Point dirVector;
				if(CutTypeRight == CutTypeFlag.Bottom)
				{
					dirVector = -Vector;
				}
				else
				{
					dirVector = Vector;
				}
				
                PointArray psArray = primitive.Edges;

				//下ハンドル
				Math.Point pvt, sVal;
				{
					pvt = psArray[0] - Normal * HeightA / 2;
					
					Math.Point v = -this.YVector;
					Math.Point n = -Normal;
					sVal = dirVector * cutVal * System.Math.Tan(Angle.ToRadian(CutAngleRight));
					Math.Point vs = YVector * cutVal;
					Math.Point pp = pvt - vs + sVal;
                    ValleLia.Drawing.Tracker t;
					t = CreateModifyAngleTracker(drawingSurface, 
						"CutAngleRightBottom", 
						pp, 
						psArray[1] - Normal * HeightA / 2, 
						n, 
						v, 
						0.0
					);
					if(t != null)
					{
						t.ToolTipText = "端部の角度を変更します。";
						t.Mode = TrackerMode.Select;
						ret.Add(t);
					}
				}
	
				//上ハンドル
                ValleLia.Drawing.Tracker t2;
                {	
					pvt = psArray[1] - Normal * HeightA / 2;

					Math.Point n = this.YVector;
					Math.Point v = Normal;
					sVal = dirVector * cutVal * System.Math.Tan(Angle.ToRadian(CutAngleRight));
					Math.Point vs = YVector * cutVal;
					Math.Point pp = pvt + vs - sVal;
					t2 = CreateModifyAngleTracker(drawingSurface, 
						"CutAngleRightTop", 
						pp, 
						(psArray[0] - Normal * HeightA / 2), 
						v, 
						n, 
						0.0
					);
					if(t2 != null)
					{
						t2.ToolTipText = "端部の角度を変更します。";
						t2.Mode = TrackerMode.Select;
						ret.Add(t2);
					}
				}
			}	

			return ret;
		}
		/// <summary>
		/// 隠線を作成する。
		/// </summary>
		/// <param name="drawingSurface">出力デバイス</param>	
		/// <param name="gap">隠線のクリーニングに使用する長さ。</param>
		/// <returns>隠線成分。</returns>
		public override HiddenEntity CreateHiddenEntity(ValleLia.Drawing.IDrawingSurface drawingSurface, float gap)
		{
			HiddenEntity ret = CreateBasicHiddenEntity(drawingSurface, gap);
			if (ret == null) return null;

			// Hidden lines are built from the clipped pieces only.
			foreach(Primitive p in GetPrimitives(drawingSurface, true))
			{
				p.AddHiddenItemsToHiddenEntity(ret, drawingSurface);
			}

			return ret;
		}
		/// <summary>
		/// シェーディング形状の取得
		/// </summary>
		/// <param name="shadingDocument">対象データ</param>
		/// <returns>シェーディング形状</returns>
		public override ValleLia.Shading.ShadingEntity CreateShadingEntity(ValleLia.Shading.ShadingDocument shadingDocument)
		{
			ValleLia.Shading.ShadingEntity ret = CreateBasicShadingEntity(shadingDocument);
			if (ret == null) return null;				

			// Shading ignores viewport clips and uses the whole stored primitive. Check mode
			// colours a clone, so the stored CG colour is left untouched.
			if (CheckMode)
			{
				Primitive primiClone = primitive.Clone();
				System.Drawing.Color checkColor;
				Math.Point basePnt = BasePoint;
				checkColor = GetDisplayCheckColor(basePnt);
				
				primiClone.SetCGColor(checkColor);
				primiClone.AddShadingItemsToShadingEntity(ret, shadingDocument.Settings);
			}
			else
			{
				primitive.AddShadingItemsToShadingEntity(ret, shadingDocument.Settings);
			}

			return ret;
		}
		/// <summary>
		/// 2D矩形枠を返す
		/// </summary>
		/// <param name="drawingSurface">デバイス</param>
		/// <returns>矩形枠</returns>
		public virtual ValleLia.Math.Box GetBoundingBox(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			// This overload sets only the box centre, at the base point. The size keeps Box's
			// default.
			Box box = new Box();

			Math.Point pnt = BasePoint;
			box.Center = pnt;

			return box;
		}
		/// <summary>
		/// 矩形枠を返す
		/// </summary>
		/// <returns></returns>
		public override Box GetBoundingBox()
		{
			Box box = primitive.GetBoundingBox();
			return box;
		}
		/// <summary>
		/// ビューポートクリップ枠に交差しているかどうかを返す。
		/// </summary>
		/// <param name="clipBox">ビューポートクリップ枠</param>
		/// <returns>交差しているかどうか。</returns>
		public override bool IntersectsViewportClipBox(ValleLia.Drawing.ViewportClipBox clipBox)
		{
			// Tested with the same axis line that GetPrimitives clips, so both agree on
			// visibility.
			Math.Line baseLine = GetClipBaseLine();
			bool intersects = clipBox.Intersects(baseLine);

			return intersects;
		}
		/// <summary>
		/// 干渉チェック用の法線を返す。
		/// </summary>
		/// <returns>干渉チェック用の法線。</returns>
		public override Math.Point GetInterferenceNormal()
		{
			return this.Normal;
		}
		/// <summary>
		/// 干渉チェック用の線分ベクトルを返す。
		/// </summary>
		/// <returns>干渉チェック用の線分ベクトル。</returns>
		public override Math.Point GetInterferenceVector()
		{
			return Vector;
		}
		#endregion

		#region Entities.IMove
		/// <summary>
		/// 移動
		/// </summary>
		/// <param name="arg"></param>
		public virtual void Move(MoveArg arg)
		{
			// Backup precedes each transform so that it can be undone as one step.
			Backup();

			primitive.Move(arg.MoveVector);
		}
		#endregion

		#region Entities.IRotate
		/// <summary>
		/// 回転
		/// </summary>
		/// <param name="arg"></param>
		public virtual void Rotate(RotateArg arg)
		{
			Backup();

			// Rotation, scaling and reversal work about arg.BasePoint: the primitive is moved so
			// that this point is at the origin, transformed, and moved back.
			Math.Point moveBase = -arg.BasePoint;
			this.primitive.Move(moveBase);			
			this.primitive.Rotate(arg.RotateMatrix);
			this.primitive.Move(arg.BasePoint);
		}
		#endregion

		#region Entities.IScale
		/// <summary>
		/// 拡大縮小
		/// </summary>
		/// <param name="arg"></param>
		public virtual void Scale(ScaleArg arg)
		{
			Backup();

			Math.Point moveBase = -arg.BasePoint;
			this.primitive.Move(moveBase);
			this.primitive.Scale(arg.Scale);
			this.primitive.Move(arg.BasePoint);
		}
		#endregion

		#region Entities.IReverse
		/// <summary>
		/// 反転
		/// </summary>
		/// <param name="arg"></param>
		public virtual void Reverse(ReverseArg arg)
		{
			Backup();

			Math.Point moveBase = -arg.BasePoint;
			this.primitive.Move(moveBase);
			this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			this.primitive.Move(arg.BasePoint);
		}
		#endregion

		#region IMeasure
		/// <summary>
		/// 寸法移動処理
		/// </summary>
		/// <param name="arg">寸法移動処理引数</param>
		/// <returns>処理を適用したならば、真。適用できなかったならば、偽。</returns>
		public virtual bool MeasureMove(MeasureArg arg)
		{
            
			double v;
			string keyValue = null;
			
			// A move onto its own reference point is refused before any Backup.
			if (arg.BasePointName == arg.MovePointName) return false;
			
			Backup();

			keyValue = null;

			// Both named points are resolved through GetParameter and parsed. A name that
			// GetParameter does not answer makes the move fail.
			if (!GetParameter(arg.BasePointName, ref keyValue)) return false;

			Math.Point bp		= Math.Point.Parse(keyValue);

			if (!GetParameter(arg.MovePointName, ref keyValue)) return false;

			Math.Point mp = Math.Point.Parse(keyValue);

            Math.Point yVector = Vector;
			Math.Point xyVector = this.Normal;

			// The axis type comes from Normal and Vector. X or Y edits length and HeightB, Z edits
			// HeightA, and any other result returns false.
			switch (arg.GetAxisType(xyVector, yVector))
			{
			case MeasureArg.AxisTypes.AXIS_X:
			case MeasureArg.AxisTypes.AXIS_Y:
				Math.Rectangle rectA = new Math.Rectangle();
				// Rectangle centred half of HeightB back along YVector from the base point, with
				// width equal to the length and height equal to HeightB, oriented by Normal and
				// Vector.
				rectA.Center = BasePoint - this.YVector * (HeightB * 0.5);
				rectA.Width = Depth;
				rectA.Height = HeightB;
				rectA.Normal = Normal;
				rectA.Vector = Vector;
				if (!arg.MeasureMoveRectangle(ref rectA, bp, mp)) return false;
				
				v = rectA.Height;
				//厚み以下の値にはさせない
				if (v < this.ThicknessA)
				{
					// A height below ThicknessA is raised to it, so this leg cannot become shorter
					// than that thickness.
					rectA.Height = this.ThicknessA;
				}

				this.Depth = rectA.Width;
				this.HeightB = rectA.Height;

				Math.Point p2 = rectA.get_Edge(1);
                // The new base point is the midpoint of the rectangle's edges 0 and 1.
                BasePoint = (rectA.get_Edge(0) + p2) * 0.5;	
			
				return true;
			
			case MeasureArg.AxisTypes.AXIS_Z:
			{
				Math.Rectangle rectB = new Math.Rectangle();
				rectB.Center = BasePoint - Normal * (HeightA * 0.5);
				rectB.Width = Depth;
				rectB.Height = HeightA;
				rectB.Normal = YVector;
				rectB.Vector = Vector;
				if (!arg.MeasureMoveRectangle(ref rectB, bp, mp)) return false;
				
				// Clamped from below by ThicknessB in the same way.
				v = rectB.Height;
				//厚み以下の値にはさせない
				if (v < this.ThicknessB) v = this.ThicknessB;

				string lowValue = "OfUpper";
				// When the moved point's label ends in OfUpper, the base point shifts along
				// −Normal by the change. Reducing HeightA from 65 to 50 moves it by 15.
				if (arg.MovePointLabel.EndsWith(lowValue))
				{
					Math.Point aaa = Normal * (HeightA - v);
					BasePoint = BasePoint - aaa;
				}

				this.HeightA = v;
			}
			return true;

			case MeasureArg.AxisTypes.AXIS_XY:
			case MeasureArg.AxisTypes.AXIS_XZ:
			case MeasureArg.AxisTypes.AXIS_YZ:
			default:
				break;
			}

			return false;
		}
		#endregion

        #region ICreatePrimitiveList
        public virtual PrimitiveList CreatePrimitiveList()
		{
			PrimitiveList ps = new PrimitiveList();

			// A clone is handed out, so callers cannot change the stored primitive.
			ps.Add(primitive.Clone());

			return ps;
		}
		#endregion

		#region IModifyOnAxis
		/// <summary>
		/// デザインハンドルドラッグ時の移動処理
		/// </summary>
		/// <param name="arg">移動処理箇所と移動量</param>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			double p;
			// One Backup covers the whole drag step; the setters called below add their own.
			Backup();

			if (arg.Name == "LeftPoint" ||
				arg.Name == "RightPoint")
			{
				if (arg.basePointIsCenter)
				{
					// A centre-based drag grows both ends, so the length changes by twice
					// arg.Value: 1000 with a value of 50 becomes 1100.
					p = Depth + (arg.Value * 2);

					// primitive.Depth is set first so that GetMinSteelLength measures the trial
					// length. A negative result lengthens p by that amount before Depth applies
					// it.
					primitive.Depth = p;
					double d = GetMinSteelLength();
					if (d < 0) p = p - d;
					Depth = p;
				}
				else
				{
					double oldDepth = Depth;
					double depthDelta = arg.Value;
					
					double val = Depth + depthDelta;
					
					Primitives.SteelOfLType primi = primitive;
					// The trial length is tested and then restored, because the final length goes
					// through the Depth setter afterwards.
					double saveDepth = primi.Depth;
					primitive.Depth = val;
					double d = GetMinSteelLength();
					primitive.Depth = saveDepth;
					if (d < 0) val = val - d;

					// Below 90 means arg.Vector points toward the start, which is the left handle;
					// the base point moves by half the change so the other end stays. Example:
					// right handle, old 1000, value 100 gives val 1100, zmen −50, and a base shift
					// of 50 along Vector. A direction near 90 changes nothing.
					double deffVal = GetAnglePositive180(arg.Vector);
					if (!Calc.IsNearValue(deffVal, 90))
					{
						double zmen = (oldDepth - val) * 0.5;

						if (deffVal < 90)
						{
							BasePoint = BasePoint + (Vector * zmen);
						}
						else
						{
							BasePoint = BasePoint - (Vector * zmen);
						}

						Depth = val;
					}
				}
			}
			else if (arg.Name == "CutLeftOfPlateA" ||
					arg.Name == "CutRightOfPlateA")
			{
				double dv;
				// The handle direction picks the end. Below 90, as with trackers built on −Vector,
				// is the right end; above 90 is the left. A direction near 90 is ignored.
				dv = GetAnglePositive180(arg.Vector);

				//イレギュラー値は処理しない
				if (Calc.IsNearValue(dv, 90.0)) return;

				if (dv < 90)
				{
					// An end with no cut becomes Individual before its offset is edited.
					if (CutTypeRight == CutTypeFlag.None)
					{
						CutTypeRight = CutTypeFlag.Individual;
					}

					// Written straight to the primitive, so there is no rounding. A negative
					// GetMinSteelLength result is added back, and then ResetCutLengthRight
					// normalises the two offsets.
					primitive.CutCenterOfLower = primitive.CutCenterOfLower + arg.Value;

					double minVal = GetMinSteelLength();
					if(minVal < 0)
					{
						primitive.CutCenterOfLower = minVal + primitive.CutCenterOfLower;
					}
					ResetCutLengthRight();
				}
				else
				{
					if (CutTypeLeft == CutTypeFlag.None)
					{
						CutTypeLeft = CutTypeFlag.Individual;
					}

					primitive.CutCenterOfUpper = primitive.CutCenterOfUpper + arg.Value;

					double minVal = GetMinSteelLength();
					if(minVal < 0)
					{
						primitive.CutCenterOfUpper = minVal + primitive.CutCenterOfUpper;
					}
					ResetCutLengthLeft();
				}
			}
			else if (arg.Name == "CutLeftOfPlateB" ||
					arg.Name == "CutRightOfPlateB")
			{
				double dv;
				dv = GetAnglePositive180(arg.Vector);

				//イレギュラー値は処理しない
				if (Calc.IsNearValue(dv, 90.0)) return;

				if (dv < 90)
				{
					if (CutTypeRight == CutTypeFlag.None)
					{
						CutTypeRight = CutTypeFlag.Individual;
					}

					// Same as the PlateA branch, applied to the top offsets.
					primitive.CutTopOfLower = primitive.CutTopOfLower + arg.Value;

					double minVal = GetMinSteelLength();
					if(minVal < 0)
					{
						primitive.CutTopOfLower = minVal + primitive.CutTopOfLower;
					}
					ResetCutLengthRight();
				}
				else
				{
					if (CutTypeLeft == CutTypeFlag.None)
					{
						CutTypeLeft = CutTypeFlag.Individual;
					}

					primitive.CutTopOfUpper = primitive.CutTopOfUpper + arg.Value;

					double minVal = GetMinSteelLength();
					if(minVal < 0)
					{
						primitive.CutTopOfUpper = minVal + primitive.CutTopOfUpper;
					}
					ResetCutLengthLeft();
				}
			}
		}
		#endregion

		#region IModifyAngle
		/// <summary>
		/// デザインハンドルドラッグ時の傾き処理
		/// </summary>
		/// <param name="arg">傾き処理箇所と傾き角度</param>
		public virtual void ModifyAngle(ModifyAngleArg arg)
		{
			Backup();

			if (arg.Name == "CutAngleLeftLower")
			{
				// Drag angles are clamped to ±75, the same limit CheckParameters enforces.
				double val = arg.Angle;
				if (val > 75) val = 75;
				else if (val < -75) val = -75;
					
				// Switching from an Upper cut first removes the run of the old slope, the tangent
				// of the angle times HeightA, from the length. The base point moves half of it
				// along Vector, so the right end stays.
				if (CutTypeLeft == CutTypeFlag.Upper)
				{
					double moveHeight =  System.Math.Tan(Angle.ToRadian(this.CutAngleLeft)) * HeightA;
					primitive.Depth = primitive.Depth - moveHeight;
					BasePoint = BasePoint + ((Vector * moveHeight) / 2);
				}

				CutTypeLeft	= CutTypeFlag.Lower;

				// The trial angle is stored so that GetMinSteelLength measures it. If the result
				// is negative, the run is reduced by that amount and the angle recomputed: 45°
				// with HeightA 50 gives run 50, and min −10 gives atan(40/50) ≈ 38.66°.
				primitive.CutAngleOfUpper = val;

				double minVal = GetMinSteelLength();
				if (minVal < 0)
				{
					double t = System.Math.Tan(Angle.ToRadian(val)) * HeightA;
					val = Angle.ToDegree(System.Math.Atan((t + minVal) / HeightA));
				}
				
				primitive.CutAngleOfUpper = val;
				// ResetCutAngleLeft then turns any negative result into the opposite-side slope.
				ResetCutAngleLeft();
			}
			else if (arg.Name == "CutAngleLeftUpper")
			{
				double val = arg.Angle;
				if (val > 75) val = 75;
				else if (val < -75) val = -75;
					
				if (CutTypeLeft == CutTypeFlag.Lower)
				{
					
					double moveHeight = System.Math.Tan(Angle.ToRadian(this.CutAngleLeft)) * HeightA;
					primitive.Depth = primitive.Depth - moveHeight;
					BasePoint = BasePoint + ((Vector * moveHeight) / 2);
				}

				CutTypeLeft	= CutTypeFlag.Upper;
                
				primitive.CutAngleOfUpper = val;

				double minVal = GetMinSteelLength();
				if (minVal < 0)
				{
					double t = System.Math.Tan(Angle.ToRadian(val)) * HeightA;
					val = Angle.ToDegree(System.Math.Atan((t + minVal) / HeightA));
				}
				
				primitive.CutAngleOfUpper = val;
				ResetCutAngleLeft();
			}
			else if (arg.Name == "CutAngleLeftTop")
			{
				double val = arg.Angle;
				if (val > 75) val = 75;
				else if (val < -75) val = -75;
					
				// offset is the current slope's shift at HeightB minus half of ThicknessA. It is
				// negated when coming from a Bottom cut, whose slope runs the other way.
				double halfThicknessB = ThicknessA * 0.5;
				double saTopHeightB = HeightB - halfThicknessB;
				double offset = System.Math.Tan(Angle.ToRadian(this.CutAngleLeft)) * saTopHeightB;
				
				if (CutTypeLeft == CutTypeFlag.Bottom)
				{
					double moveHeight = System.Math.Tan(Angle.ToRadian(this.CutAngleLeft)) * HeightB;
					primitive.Depth = primitive.Depth - moveHeight;
					BasePoint = BasePoint + ((Vector * moveHeight) / 2);

					offset = -offset;
				}
				
				CutTypeLeft = CutTypeFlag.Top;

				primitive.CutAngleOfUpper = val;

				double minVal = GetMinSteelLength();
				if (minVal < 0)
				{
					double t = System.Math.Tan(Angle.ToRadian(val)) * HeightB;
					val = Angle.ToDegree(System.Math.Atan((t + minVal) / HeightB));
				}				

				halfThicknessB = ThicknessA * 0.5;
				saTopHeightB = HeightB - halfThicknessB;
				double newOffset = System.Math.Tan(Angle.ToRadian(val)) * saTopHeightB;
				
				// When the two left offsets differ, the centre offset is reduced by the change in
				// shift between old and new slope, through its setter and ResetCutLengthLeft.
				// Equal offsets are left alone.
				if (this.CutLeftOfLower != this.CutLeftOfUpper)
				{
					this.CutLeftOfLower -= (newOffset - offset);
				}

				primitive.CutAngleOfUpper = val;
				ResetCutAngleLeft();
			}
			else if (arg.Name == "CutAngleLeftBottom")
			{
				double val = arg.Angle;
				if (val > 75) val = 75;
				else if (val < -75) val = -75;
					
				// For a Bottom cut the shift is measured at half of ThicknessA instead.
				double offset = System.Math.Tan(Angle.ToRadian(this.CutAngleLeft)) * ThicknessA * 0.5;
				
				if (CutTypeLeft == CutTypeFlag.Top)
				{
					double moveHeight = System.Math.Tan(Angle.ToRadian(this.CutAngleLeft)) * HeightB;
					primitive.Depth = primitive.Depth - moveHeight;
					BasePoint = BasePoint + ((Vector * moveHeight) / 2);

					offset = -offset;
				}
				
				CutTypeLeft = CutTypeFlag.Bottom;

				primitive.CutAngleOfUpper = val;

				double minVal = GetMinSteelLength();
				if (minVal < 0)
				{
					double t = System.Math.Tan(Angle.ToRadian(val)) * HeightB;
					val = Angle.ToDegree(System.Math.Atan((t + minVal) / HeightB));
				}				

				double newOffset = System.Math.Tan(Angle.ToRadian(val)) * ThicknessA * 0.5;				
				
				if (this.CutLeftOfLower != this.CutLeftOfUpper)
				{
					this.CutLeftOfLower -= (newOffset - offset);
				}

				primitive.CutAngleOfUpper = val;
				ResetCutAngleLeft();
			}

			else if (arg.Name == "CutAngleRightLower")
			{
				double val = arg.Angle;
				if (val > 75) val = 75;
				else if (val < -75) val = -75;
					
				// The right-end handles repeat the left-end logic on the OfLower fields, with the
				// base point moved along −Vector so the left end stays.
				if (CutTypeRight == CutTypeFlag.Upper)
				{
					double moveHeight = System.Math.Tan(Angle.ToRadian(this.CutAngleRight)) * HeightA;
					primitive.Depth = primitive.Depth - moveHeight;
					BasePoint = BasePoint - ((Vector * moveHeight) / 2);
				}

				CutTypeRight = CutTypeFlag.Lower;

				primitive.CutAngleOfLower = val;

				double minVal = GetMinSteelLength();
				if (minVal < 0)
				{
					double t = System.Math.Tan(Angle.ToRadian(val)) * HeightA;
					val = Angle.ToDegree(System.Math.Atan((t + minVal) / HeightA));
				}
				
				primitive.CutAngleOfLower = val;
				ResetCutAngleRight();
			}
			else if (arg.Name == "CutAngleRightUpper")
			{
				double val = arg.Angle;
				if (val > 75) val = 75;
				else if (val < -75) val = -75;
					
				if (CutTypeRight == CutTypeFlag.Lower)
				{
					
					double moveHeight = System.Math.Tan(Angle.ToRadian(this.CutAngleRight)) * HeightA;
					primitive.Depth = primitive.Depth - moveHeight;
					BasePoint = BasePoint - ((Vector * moveHeight) / 2);
				}

				CutTypeRight = CutTypeFlag.Upper;

				primitive.CutAngleOfLower = val;
				double minVal = GetMinSteelLength();
				if (minVal < 0)
				{
					double t = System.Math.Tan(Angle.ToRadian(val)) * HeightA;
					val = Angle.ToDegree(System.Math.Atan((t + minVal) / HeightA));
				}
				
				primitive.CutAngleOfLower = val;
				ResetCutAngleRight();
			}
			else if (arg.Name == "CutAngleRightTop")
			{
				double val = arg.Angle;
				if (val > 75) val = 75;
				else if (val < -75) val = -75;
					
				
				// Shift at HeightB minus half of ThicknessA, as for CutAngleLeftTop.
				double halfThicknessB = ThicknessA * 0.5;
				double saTopHeightB = HeightB - halfThicknessB;
				double offset = System.Math.Tan(Angle.ToRadian(this.CutAngleRight)) * saTopHeightB;

				if (CutTypeRight == CutTypeFlag.Bottom)
				{
					double moveHeight = System.Math.Tan(Angle.ToRadian(this.CutAngleRight)) * HeightB;
					primitive.Depth = primitive.Depth - moveHeight;
					BasePoint = BasePoint - ((Vector * moveHeight) / 2);

					offset = -offset;
				}

				CutTypeRight = CutTypeFlag.Top;

				primitive.CutAngleOfLower = val;

				double minVal = GetMinSteelLength();
				if (minVal < 0)
				{
					double t = System.Math.Tan(Angle.ToRadian(val)) * HeightB;
					val = Angle.ToDegree(System.Math.Atan((t + minVal) / HeightB));
				}				

				halfThicknessB = ThicknessA * 0.5;
				saTopHeightB = HeightB - halfThicknessB;
				double newOffset = System.Math.Tan(Angle.ToRadian(val)) * saTopHeightB;

				// Adjusts the right centre offset by the change in shift, only when the two right
				// offsets differ.
				if (this.CutRightOfLower != this.CutRightOfUpper)
				{
					this.CutRightOfLower -= (newOffset - offset);
				}

				primitive.CutAngleOfLower = val;
				ResetCutAngleRight();
			}
			else if (arg.Name == "CutAngleRightBottom")
			{
				double val = arg.Angle;
				if (val > 75) val = 75;
				else if (val < -75) val = -75;
					
				// Shift at half of ThicknessA, as for CutAngleLeftBottom.
				double offset = System.Math.Tan(Angle.ToRadian(this.CutAngleRight)) * ThicknessA * 0.5;

				if (CutTypeRight == CutTypeFlag.Top)
				{
					double moveHeight = System.Math.Tan(Angle.ToRadian(this.CutAngleRight)) * HeightB;
					primitive.Depth = primitive.Depth - moveHeight;
					BasePoint = BasePoint - ((Vector * moveHeight) / 2);

					offset = -offset;
				}

				CutTypeRight = CutTypeFlag.Bottom;

				primitive.CutAngleOfLower = val;

				double minVal = GetMinSteelLength();
				if (minVal < 0)
				{
					double t = System.Math.Tan(Angle.ToRadian(val)) * HeightB;
					val = Angle.ToDegree(System.Math.Atan((t + minVal) / HeightB));
				}				

				double newOffset = System.Math.Tan(Angle.ToRadian(val)) * ThicknessA * 0.5;

				if (this.CutRightOfLower != this.CutRightOfUpper)
				{
					this.CutRightOfLower -= (newOffset - offset);
				}

				primitive.CutAngleOfLower = val;
				ResetCutAngleRight();
			}
			
		}
		#endregion

        #region CommonEntityRoute.GetRouteInfomation
		/// <summary>
		/// ルート情報テキストの配置ポイント
		/// </summary>
		/// <param name="connectCenter">連結先が芯かどうか</param>
		/// <returns>位置ベクトル</returns>
		public virtual Math.Point GetRouteInfomationBasePoint(bool connectCenter)
		{
            Math.Point ep = this.EndPoint;
            Math.Point sp = this.StartPoint;
            // The midpoint of StartPoint and EndPoint; connectCenter does not affect it.
            Math.Point ret = (sp + ep) * 0.5;
			
			return ret;
		}
		/// <summary>
		/// ルート情報テキストの線分方向
		/// </summary>
		/// <returns>方向ベクトル</returns>
		public virtual Math.Point GetFrameRouteVector()
		{
			return this.Vector;
		}
		/// <summary>
		/// ルート情報テキストの法線方向
		/// </summary>
		/// <returns>方向ベクトル</returns>
		public virtual Math.Point GetFrameRouteNormal()
		{
			return this.Normal;
		}
		/// <summary>
		/// 枠形状の幅
		/// </summary>
		/// <returns>幅</returns>
		public virtual double GetFrameShapeWidth()
		{
			// The frame uses HeightB as its width and HeightA as its height.
			return this.HeightB;
		}
		/// <summary>
		/// 枠形状の高さ
		/// </summary>
		/// <returns>高さ</returns>
		public virtual double GetFrameShapeHeight()
		{
			return this.HeightA;
		}
		/// <summary>
		/// ルート情報テキストの位置決め
		/// </summary>
		/// <returns>ルート情報テキストの位置決め</returns>
		public virtual ValleLia.Drawing.Text.Alignment GetFrameRouteInfomationTextAlignment()
		{
			return ValleLia.Drawing.Text.Alignment.Left;
		}
		#endregion

		#region 寸法線表現
		/// <summary>
		/// 表現可能かどうか
		/// </summary>
		/// <returns>表現可能ならば真</returns>
		public override bool IsExpSelItem()
		{
			return true;
		}
		/// <summary>
		/// 階キー
		/// </summary>
		/// <returns>階キー</returns>
		public override string GetExpSelFloor()
		{
			return BaseFloorName;
		}
		/// <summary>
		/// グループキー
		/// </summary>
		/// <returns>グループキー</returns>
		public override string GetExpSelGroup()
		{
			return EntityType;
		}
		/// <summary>
		/// 図面で確認できる文全体
		/// </summary>
		/// <returns>図面で確認できる文全体</returns>
		public override string GetExpSelItem()
		{
			string unit = "×";
			string division = "×";
			string multiplication = "×";

			string line = "\\";

			// Same size text as FormatedSize, prefixed by EntityType and a backslash.
			return EntityType +  line +
					HeightA + multiplication + 
					HeightB + division + 
					ThicknessA + unit +
					ThicknessB; 
		}
        #endregion

        #region IStretch
        /// <summary>
        /// 端部のストレッチ処理
        /// </summary>
        /// <param name="arg">仮移動ベクトルとストレッチ範囲</param>
        public virtual void Stretch(StretchArg arg)
        {
            bool nearStart = false;
            Math.Point mvec;
            Math.Point endPoint = this.EndPoint;
            Math.Point startPoint = this.StartPoint;
            // StretchDirection reports whether an end lies inside the selection and sets nearStart
            // when it is the start end.
            if (arg.SelectRange.StretchDirection(startPoint, endPoint, ref nearStart))
            {
                Math.Point sPoint = StartPoint;
                Math.Point v = EndPoint - sPoint;
                Math.Point uvec = v.UnitVector();
                // Only the component of the move along the axis counts. At the start end, a move
                // along +axis shortens the member, so the sign is flipped.
                double vec = arg.MoveVector.ComponentsOfVector(uvec);

                double val;
                if (nearStart)
                {
                    val = -vec;
                }
                else
                {
                    val = vec;
                }


                double depthDelta = val;

                double val2 = Depth + depthDelta;

                double val3 = GetEdgeLength();
                // The length may not fall below GetEdgeLength, which is Depth minus
                // GetMinSteelLength.
                if (val2 < val3) val2 = val3;

                // A length below 0.01 deletes the member instead of resizing it.
                if (val2 < 0.01)
                {
                    Delete();
                }
                else
                {
                    // The base point moves half the change toward the stretched end, so the other
                    // end stays. Example: Depth 1000 stretched at the end by +200 gives val2 1200
                    // and vec2 = −100 × Vector, so the base point moves 100 along Vector.
                    Math.Point vec2 = Vector * ((Depth - val2) * 0.5);

                    if (nearStart)
                    {
                        mvec = vec2;
                    }
                    else
                    {
                        mvec = -vec2;
                    }

                    Math.Point bp = BasePoint + mvec;
                    BasePoint = bp;

                    Depth = val2;
                }
            }
        }
        #endregion

        #region IsNearShape
        /// <summary>
        /// 形状的に似ているかどうかを返す。
        /// </summary>
        /// <param name="entity"> 形状的に似ているかどうかを判定されるエンティティ。</param>
        /// <returns> 真：形状的に似ている。偽：形状的に似ていない。</returns>
        public override bool IsNearShape(Entity entity)
		{
			SteelOfLType steelOfLTypeA = entity as SteelOfLType;
			if (steelOfLTypeA == null) return false;
			// Unit weight must match within Calc.IsNearValue before any geometry is compared.
			if (!Calc.IsNearValue(this.UnitWeight, steelOfLTypeA.UnitWeight)) return false;

			Primitives.SteelOfLType primiA = this.primitive;
			Primitives.SteelOfLType primiB = steelOfLTypeA.primitive;

			// External entities are compared at their placed position. A clone of the primitive is
			// moved by ExternalBasePoint, so the stored primitive is untouched.
			if (this.IsExternal)
			{
				primiA = (Primitives.SteelOfLType)primiA.Clone();
				Math.Point bp = ExternalBasePoint;
				primiA.Move(bp);
			}

			if (steelOfLTypeA.IsExternal)
			{
				primiB = (Primitives.SteelOfLType)primiB.Clone();
				Math.Point bp2 = steelOfLTypeA.ExternalBasePoint;
				primiB.Move(bp2);
			}

			// Primitive IsNear with tolerance 0.001 decides the rest.
			if (!primiA.IsNear(primiB, 0.001)) return false;

			return true;
		}
        #endregion

        #endregion

        #endregion

        #region GetPrimitive

        /// <summary>
        /// Gets the normal vector of the element.
        /// </summary>
        /// <returns> The normal vector of the element. </returns>
        public Math.Point GetNormal()
        {
            return this.Normal;
        }

        /// <summary>
        /// Gets the direction vector of the element.
        /// </summary>
        /// <returns> The direction vector of the element. </returns>
        public Math.Point GetVector()
        {
            return this.Vector;
        }

        /// <summary>
        /// Sets the normal and direction vectors of the element.
        /// </summary>
        /// <param name="normal"> The normal vector to set. </param>
        /// <param name="vector"> The direction vector to set. </param>
        public void SetNormalAndVector(Math.Point normal, Math.Point vector)
        {
            // normal is not stored; it only enters through the cross product that becomes YVector.
            // Both assignments go through their setters and take Backup.
            Vector = vector;

            Math.Point yVector = Math.Point.Cross(normal, vector);
            YVector = yVector;
        }

        /// <summary>
        /// Gets the base point of the shape.
        /// </summary>
        /// <returns> The base point of the shape. </returns>
        public Math.Point GetBasePoint()
        {
            return this.BasePoint;
        }

        /// <summary>
        /// Sets the base point of the shape.
        /// </summary>
        /// <param name="value"> The new base point. </param>
        public void SetBasePoint(Math.Point value)
        {
            this.BasePoint = value;
        }

        /// <summary>
        /// Gets the depth of the shape.
        /// </summary>
        /// <returns> The depth of the shape. </returns>
        public double GetDepth()
        {
            return this.Depth;
        }

        /// <summary>
        /// Sets the depth of the shape.
        /// </summary>
        /// <param name="value"> The new depth of the shape. </param>
        public void SetDepth(double value)
        {
            this.Depth = value;
        }

        /// <summary>
        /// Gets the base floor name of the shape.
        /// </summary>
        /// <returns> The base floor name of the shape. </returns>
        public string GetBaseFloorName()
        {
            return this.BaseFloorName;
        }

        /// <summary>
        /// Sets the base floor name of the shape.
        /// </summary>
        /// <param name="value"> The new base floor name of the shape. </param>
        public void SetBaseFloorName(string value)
        {
            this.BaseFloorName = value;
        }

        /// <summary>
        /// Gets the HaveBrokenLine property of the shape.
        /// </summary>
        /// <returns> The HaveBrokenLine property of the shape. </returns>
        public bool GetHaveBrokenLine()
        {
            return this.HaveBrokenLine;
        }

        /// <summary>
        /// Sets the HaveBrokenLine property of the shape.
        /// </summary>
        /// <param name="value"> The new HaveBrokenLine property of the shape. </param>
        public void SetHaveBrokenLine(bool value)
        {
            this.HaveBrokenLine = value;
        }

        /// <summary>
        /// Sets the value of the HeightA property.
        /// </summary>
        /// <param name="value"> The new value of HeightA. </param>
        public void SetHeightA(double value)
        {
            this.HeightA = value;
        }

        /// <summary>
        /// Sets the value of the HeightB property.
        /// </summary>
        /// <param name="value"> The new value of HeightB. </param>
        public void SetHeightB(double value)
        {
            this.HeightB = value;
        }

        /// <summary>
        /// Sets the thicknessA value.
        /// </summary>
        /// <param name="value"> The new thickness value in the direction A. </param>
        public void SetDepthC(double value)
        {
            // SetDepthC sets ThicknessA (t1) and SetDepthD sets ThicknessB (t2), both through the
            // size setters and their unit-weight lookup.
            this.ThicknessA = value;
        }

        /// <summary>
        /// Sets the thicknessB value.
        /// </summary>
        /// <param name="value"> The new thickness value in the direction B. </param>
        public void SetDepthD(double value)
        {
            this.ThicknessB = value;
        }

        public void SetUnitWeight(double value)
        {
            // Goes through the UnitWeight setter, so a Backup is always taken.
            this.UnitWeight = value;
        }

        /// <summary>
        /// Retrieves an item from the SteelSizeTable based on the current size.
        /// </summary>
        /// <returns> An item from the SteelSizeTable. </returns>
        public ValleLia.Tools.SteelSizeTable.Item GetSteelSizeTableItem()
        {
            // Round-trips through the SteelSize text, so the item carries the current UnitWeight
            // rather than a fresh table lookup.
            ValleLia.Tools.SteelSizeTable.Item item = ValleLia.Tools.SteelSizeTable.Item.Parse(SteelSize);
            return item;
        }

        /// <summary>
        /// Gets the primitive object.
        /// </summary>
        /// <returns> The primitive object. </returns>
        public ValleLia.Drawing.IPrimitive GetPrimitive()
        {
            // Returns the stored primitive itself, unlike CreatePrimitiveList, which hands out a
            // clone.
            return this.primitive;
        }


        #endregion

    }
}
