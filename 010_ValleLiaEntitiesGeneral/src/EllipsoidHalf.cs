/*
 * Wraps one half-ellipsoid solid as an editable drawing entity: a base circle (center, radius,
 * normal, in-plane vector) plus a depth along the normal and a straight length, all held in a
 * single ValleLia.Primitives.EllipsoidHalf. Property setters write through to that primitive and
 * call base.Backup only when the value really changes, while derived points (edges, diagonals,
 * upper-face center) are computed from it on each read. String parameters, tracker edits, measure
 * moves, move/rotate/scale/reverse and stretch all reach the same primitive, so every change lands
 * on one shared shape. Drawing, hidden-line, shading and bounding-box output are delegated to the
 * primitive, using a clone whenever display settings must alter colours or paint.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using Viewport = ValleLia.Drawing.Viewport;
using ValleLia.Shading;

using Point = ValleLia.Math.Point;
using Primitive = ValleLia.Primitives.Primitive;
using PrimitiveList = ValleLia.Primitives.PrimitiveList;
using Entity = ValleLia.Entities.Entity;
using Plane = ValleLia.Math.Plane;
using ValleLia.Primitives;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// EllipsoidHalfクラス
    /// </summary>
    [Serializable]
    public class EllipsoidHalf
		: CommonEntity
		, IModifyOnAxis
		, ICreatePrimitiveList
		, IMove
		, IRotate
		, IScale
		, IReverse
		, IMeasure
		, IModifyRadiusOfCircle
		, IDeleteRange
		, IPrimitiveHL_Flags
		, IShadingAlphaType
		, IStretch
    {
        #region 定数

        // ストレッチ種別：右位置
        private const int STRETCH_RIGHT_POINT = 0;
        // ストレッチ種別：左位置
        private const int STRETCH_LEFT_POINT = 1;
        // ストレッチ種別：基点（下部底面）
        private const int STRETCH_BASE_POINT = 2;
        // ストレッチ種別：上部底面中心位置
        private const int STRETCH_CENTER_POINT_OF_UPPER = 3;
        // 半径、高さの最小値
        private const double DEPTH_MIN_VALUE = 0.01;
        // 直部長さと高さの最小間隔
        private const double DEPTH_GAP_VALUE = 0.01;
        // 直部長さの最小値
        private const double STRAIGHT_MIN_VALUE = 0.0;

        #endregion

        #region インスタンス変数

        // ellipsoidHalf
        private ValleLia.Primitives.EllipsoidHalf primitive;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// EllipsoidHalfコンストラクタ
        /// </summary>
        public EllipsoidHalf()
        {
            // The primitive is assigned only here; Copy later overwrites its contents through
            // primitive.Copy rather than replacing the reference, so every member can read it
            // without a null check.
            this.primitive = new ValleLia.Primitives.EllipsoidHalf();
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// 座標ベクトル
        /// </summary>
        public ValleLia.Math.Point Vector
		{
            get { return this.primitive.Shape.Vector; }
            set
			{
                // Equal values skip both Backup and the write, so reassigning the current vector
                // leaves no backup behind; the other write-through setters below follow the same
                // rule.
                if (Vector != value)
				{
                    base.Backup();
                    this.primitive.Shape.Vector = value;
                }
            }
        }
        /// <summary>
        /// Y軸ベクトル
        /// </summary>
        public ValleLia.Math.Point YVector
        {
            get 
            {
                // Derived rather than stored: the cross product of Normal and Vector gives the
                // third in-plane axis, which the four-tracker branch of CreateTrackers uses for
                // the top and bottom handles. GC.KeepAlive here and throughout keeps this entity
                // reachable until the value has been read from the primitive.
                Math.Point vector = Vector;
                Math.Point yVector = Math.Point.Cross(Normal, vector);
                GC.KeepAlive(this);
                return yVector;
            }
        }
        /// <summary>
        /// 法線ベクトル
        /// </summary>
        public ValleLia.Math.Point Normal
		{
            get { return this.primitive.Shape.Normal; }
            set
			{
                if (Normal != value)
				{
                    base.Backup();
                    this.primitive.Shape.Normal = value;
                }
            }
        }
        /// <summary>
        /// 線色インデックス
        /// </summary>
        public override short PenColor
		{
            get { return this.primitive.PenColor; }
            set
			{
                if (PenColor != value)
				{
                    base.Backup();
                    this.primitive.PenColor = value;
                }
            }
        }
        /// <summary>
        /// ペン幅
        /// </summary>
        public override short PenWidth
		{
            get { return this.primitive.PenWidth; }
            set
			{
                if (PenWidth != value)
				{
                    base.Backup();
                    this.primitive.PenWidth = value;
                }
            }
        }
        /// <summary>
        /// ペンパターン
        /// </summary>
        public override short PenPattern
		{
            get { return this.primitive.PenPattern; }
            set
			{
                if (PenPattern != value)
				{
                    base.Backup();
                    this.primitive.PenPattern = value;
                }
            }
        }
        /// <summary>
        /// ハッチングパターンID
        /// </summary>
        public override short HatchStyle
		{
            get { return this.primitive.HatchStyle; }
            set
			{
                if (this.primitive.HatchStyle != value)
				{
                    base.Backup();
                    this.primitive.HatchStyle = value;
                    // Changing the style also resets the pitch to that style's default from
                    // Application.HatchStyles, so a previously customised pitch is discarded.
                    this.primitive.HatchPitch = Application.HatchStyles.GetHatchPitch(this.primitive.HatchStyle);
					GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// ハッチングパターンタイプ
        /// </summary>
        public override short HatchStyleType
		{
            get
            {
                short hatchStyleType = Application.HatchStyles.GetHatchStyleType(this.primitive.HatchStyle);
                GC.KeepAlive(this);
                return hatchStyleType;
            }
            set
            {
                // The requested type is mapped, together with the current effective pitch, to the
                // nearest style ID; only when that ID differs is anything backed up or written.
                short nearID = Application.HatchStyles.GetNearID(value, HatchPitch);
                if (this.primitive.HatchStyle != nearID)
                {
                    base.Backup();
                    this.primitive.HatchStyle = nearID;
                    ValleLia.Primitives.EllipsoidHalf primitive = this.primitive;
                    short hatchStyle = primitive.HatchStyle;
                    // A positive style with a stored pitch under 0.1 counts as having no pitch, so
                    // the style's default pitch is stored; with style 0 the stored pitch is left
                    // as it is.
                    if ((hatchStyle > 0) && (primitive.HatchPitch < 0.1f))
                    {
                        primitive.HatchPitch = Application.HatchStyles.GetHatchPitch(hatchStyle);
                    }
                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// ハッチングピッチ
        /// </summary>
        public override float HatchPitch
		{
            get
			{
                float hatchPitch = this.primitive.HatchPitch;
                // Stored pitches below 0.1 are treated as unset and replaced by the style's
                // default on read, so callers never see a pitch under 0.1 unless the default
                // itself is that small.
                if (hatchPitch < 0.1f)
				{
                    hatchPitch = Application.HatchStyles.GetHatchPitch(this.primitive.HatchStyle);
                }
                GC.KeepAlive(this);
                return hatchPitch;
            }
            set
			{
                if (this.primitive.HatchPitch != value)
				{
                    // Pitches under 0.1 are ignored entirely (no backup, no change), matching the
                    // getter's treatment of such values as unset.
                    if (!(value < 0.1f))
					{
                        base.Backup();
                        this.primitive.HatchPitch = value;
                        // After a pitch change the style is re-picked from the current type and
                        // the new pitch, so style and pitch stay a consistent pair.
                        this.primitive.HatchStyle = Application.HatchStyles.GetNearID(HatchStyleType, HatchPitch);
						GC.KeepAlive(this);
                    }
                }
            }
        }
        /// <summary>
        /// ハッチングペン幅
        /// </summary>
        public override short HatchWidth
		{
            get
			{
                short hatchWidth = this.primitive.HatchWidth;
                // A stored width of 0 reads as 1; the setter refuses 0, so 0 can only come from
                // the primitive's own initial or loaded state.
                return (hatchWidth != 0) ? hatchWidth : ((short)1);
            }
            set
			{
                if (this.primitive.HatchWidth != value)
				{
                    if (value != 0)
					{
                        base.Backup();
                        this.primitive.HatchWidth = value;
                    }
                }
            }
        }
        /// <summary>
        /// 着色フラグ
        /// </summary>
        public override PaintFlags Paint
		{
            get
            {
                PaintFlags paint = this.primitive.Paint;
                GC.KeepAlive(this);
                return paint;
            }
            set
			{
                if (this.primitive.Paint != value)
				{
                    base.Backup();
                    this.primitive.Paint = value;
                }
				GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 着色色
        /// </summary>
        public override uint CGColor
		{
            get { return this.primitive.CGColor; }
            set
			{
                if (this.primitive.CGColor != value)
				{
                    base.Backup();
                    this.primitive.CGColor = value;
                }
            }
        }

        /// <summary>
        /// フロア共通配置可否を取得する
        /// </summary>
        public override bool UsedBaseFloor => base.IsModel;

		/// <summary>
		/// 下部床面図形の非表示可否
		/// </summary>
		public bool HideShapeOfLower
		{
			get { return this.primitive.HideShape; }
			set
			{
				if (this.HideShapeOfLower != value)
				{
					base.Backup();
					this.primitive.HideShape = value;
				}
			}
		}

		/// <summary>
		/// 直径<p/>
		/// 底面、上面の直径
		/// </summary>
		public double Diameter
		{
			get
			{
				return (primitive.Shape.Radius * 2);
			}
			set
			{
				// The value is rounded with Calc.RoundEntity before comparison, so inputs that
				// round to the current diameter cause no backup.
				value = Calc.RoundEntity(value);
				if (this.Diameter != value)
				{
					base.Backup();
					// Only the radius is stored; for example, setting Diameter to 10.0 stores a
					// radius of 5.0, and the getter returns 5.0 × 2 = 10.0.
					primitive.Shape.Radius = value * 0.5;
				}
			}
		}
		/// <summary>
		/// 半径<p/>
		/// 底面、上面の半径
		/// </summary>
		public double Radius
		{
			get { return primitive.Shape.Radius; }
			set
			{
				// Rounded before comparing, like Diameter; no lower bound is enforced here, as
				// CheckParameters reports radii below 0.01 instead.
				value = ValleLia.Math.Calc.RoundEntity(value);
				if (this.Radius != value)
				{
					base.Backup();
					primitive.Shape.Radius = value;
				}
			}
		}
		/// <summary>
		/// 高さ、厚み
		/// </summary>
		public double Depth
		{
			get 
			{
				double depth = primitive.Depth;
				
				return depth; 
			
			}
			set
			{
				// Depth is rounded but not range-checked here; CheckParameters flags depths under
				// 0.01 or not greater than Straight.
				value = ValleLia.Math.Calc.RoundEntity(value);
				if (this.Depth != value)
				{
					base.Backup();
					primitive.Depth = value;
				}		
			}
		}
        /// <summary>
        /// 直部長さ<p/>
        /// 半円（円柱）と 球台（球を水平に切ったもの）部分の境界（直部長さ）
        /// </summary>
        public double Straight
		{
			get
			{
				double straight = primitive.Straight;
				
				return straight;
			}
			set
			{
				// Straight is not clamped against Depth here; only ModifyOnAxis enforces a gap,
				// and CheckParameters reports violations.
				value = ValleLia.Math.Calc.RoundEntity(value);
				if (this.Straight != value)
				{
					base.Backup();
					primitive.Straight = value;
				}

			}
		}

        #endregion

		#region インデクサ

		/// <summary>
		/// 円上の点を返します
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("OnLineCircum")]
		public ValleLia.Math.Point this[double angle]
		{
			get
			{
				// The angle is passed straight to the base circle, so the point lies on the bottom
				// circumference; the diagonal point properties below use this same call with 45,
				// 135, 225 and 315.
				Math.Point point = primitive.Shape.GetPointInCircumference(angle);

				GC.KeepAlive(this);
				return point;
			}
		}
		#endregion

		#region 公開プロパティ
		/// <summary>
		/// 基点
		/// </summary>
		public override ValleLia.Math.Point BasePoint
		{
			// BasePoint and CenterPoint both resolve to the base circle's center, so both describe
			// the bottom face's center.
			get { return this.primitive.Shape.Center; }
			set
			{
                if (this.primitive.Shape.Center != value)
				{
                    base.Backup();
                    this.primitive.Shape.Center = value;
                }
            }
        }
        /// <summary>
        /// 中心位置
        /// Geometry.CenterPoint
        /// </summary>
        public ValleLia.Math.Point CenterPoint
		{
			get
			{ 
				return this.primitive.Shape.Center;
			}
			set
			{
                // Near-equal positions are ignored so tiny differences cause no backup.
                if (this.CenterPoint.IsNear(value))
				{

                }
				else
				{
					base.Backup();

					// The difference between the new and current center is added to BasePoint;
					// because both are the same point, this amounts to moving the center to the
					// value through the BasePoint setter.
					Math.Point offsetPnt = value - this.CenterPoint;

					Math.Point basePnt = this.BasePoint + offsetPnt;

					this.BasePoint = basePnt;

				}
			}
		}
        /// <summary>
        /// 上端位置
        /// </summary>
        public ValleLia.Math.Point TopPoint
		{
			get
			{ 
				// The circle's indexed points are used as fixed edges: index 0 is RightPoint, 1
				// TopPoint, 2 LeftPoint and 3 BottomPoint.
				Math.Point topPoint = this.primitive.Shape[1];
				GC.KeepAlive(this);
				return topPoint;
			}
		}
        /// <summary>
        /// 下端位置
        /// </summary>
        public ValleLia.Math.Point BottomPoint
		{
			get
			{ 
				Math.Point bottomPoint = this.primitive.Shape[3];
				GC.KeepAlive(this);
				return bottomPoint;
			}
		}
        /// <summary>
        /// 左端位置
        /// </summary>
        public ValleLia.Math.Point LeftPoint
		{
			get 
			{
				Math.Point leftPoint = this.primitive.Shape[2];
				GC.KeepAlive(this);
				return leftPoint;
			}
		}
        /// <summary>
        /// 右端位置
        /// </summary>
        public ValleLia.Math.Point RightPoint
		{
			get
			{ 
				Math.Point rightPoint = this.primitive.Shape[0];
				GC.KeepAlive(this);
				return rightPoint;
			}
		}
        /// <summary>
        /// 右上端位置
        /// </summary>
        public ValleLia.Math.Point RightTopPoint
		{
			get
			{ 
				Math.Point rightTopPoint = this.primitive.Shape.GetPointInCircumference(45);
				GC.KeepAlive(this);
				return rightTopPoint;
			}
		}
        /// <summary>
        /// 左上端位置
        /// </summary>
        public ValleLia.Math.Point LeftTopPoint
		{
			get
			{
				Math.Point leftTopPoint = this.primitive.Shape.GetPointInCircumference(135);
				GC.KeepAlive(this);
				return leftTopPoint;
			}
		}
        /// <summary>
        /// 左下端位置
        /// </summary>
        public ValleLia.Math.Point LeftBottomPoint
		{
			get 
			{
				Math.Point leftBottomPoint = this.primitive.Shape.GetPointInCircumference(225);
				GC.KeepAlive(this);
				return leftBottomPoint;
			}
		}
        /// <summary>
        /// 右下端位置
        /// </summary>
        public ValleLia.Math.Point RightBottomPoint
		{
			get
			{
				Math.Point rightBottomPoint = this.primitive.Shape.GetPointInCircumference(315);
				GC.KeepAlive(this);
				return rightBottomPoint;
			}
		}
        /// <summary>
        /// 上部底面の中心位置
        /// </summary>
        public ValleLia.Math.Point CenterPointOfUpper
		{
			get
			{
				// The upper face center is not stored; it is BasePoint + Normal × Depth, e.g. base
				// (0,0,0), normal (0,0,1), depth 10 gives (0,0,10).
				Math.Point heightOffset = this.Normal * this.Depth;
				Math.Point vector = this.BasePoint + heightOffset;
				GC.KeepAlive(this);
				return vector;
			}
			set
			{
                // Near-equal targets are ignored, avoiding a backup for no real change.
                if (this.CenterPointOfUpper.IsNear(value))
				{
                }
				else 
				{
					base.Backup();

					// Setting the upper center translates the whole solid by the offset instead of
					// changing Depth; e.g. moving it from (0,0,10) to (0,0,12) moves the base to
					// (0,0,2).
					Math.Point offsetPnt = value - this.CenterPointOfUpper;

					Math.Point basePnt = this.BasePoint + offsetPnt;

					this.BasePoint = basePnt;

				}
			}
		}

		/// <summary>
		/// Builds the five reference points that a stretch selection is tested against; their order
		/// (0 right, 1 bottom-middle, 2 left, 3 top-middle, 4 upper center) is what
		/// GetStretchType's flag indexes and EllipsoidHalfStretch's solid[1]/solid[3] rely on.
		/// </summary>
		private PointArray GetEllipsoidHalfEdgePoints(Viewport viewport)
		{
			PointArray solid = new PointArray();

			Matrix vp = viewport.TransformMatrix;
			// The normal is taken into view coordinates, turned to its perpendicular there with
			// Vertical, then taken back to world coordinates, giving a direction across the solid
			// as seen in this viewport.
			Math.Point normal2 = this.Normal * vp;

			normal2 = normal2.Vertical();

			Matrix vpReverse = viewport.TransformReverseMatrix;

			normal2 *= vpReverse;

			// Bottom and top middle points sit one radius either side of the center along that
			// in-view perpendicular.
			Math.Point normalSmall = normal2 * this.Radius;
			Math.Point botPnt = this.CenterPoint - normalSmall;

			Math.Point normalLarge = normal2 * this.Radius;
			Math.Point topPnt = this.CenterPoint + normalLarge;

			Math.Point nrmHori = normal2;
			Math.Point axis = this.Normal;
			// Rotating the perpendicular 90° about the entity normal gives the in-plane direction
			// used for the right and left points.
			nrmHori.RotateV(axis, 90.0);
			Math.Point normalW = nrmHori * this.Radius;

			Math.Point rightPnt = this.CenterPoint + normalW;
			Math.Point leftPnt = this.CenterPoint - normalW;

			solid.Add(rightPnt);      //0（回頂位置）
			solid.Add(botPnt);        //1（底中央位置）
			solid.Add(leftPnt);       //2（回底位置）
			solid.Add(topPnt);            //3（頂中央位置）

			Math.Point topCenter = this.CenterPointOfUpper;
			solid.Add(topCenter);           //4（上部底面中心位置）

			GC.KeepAlive(this);
			return solid;
		}

		/// <summary>
		/// Converts the per-point selection flags into stretch kinds: whole base selected (points
		/// 0–3) moves the bottom, else point 4 alone moves the upper face, and side points adjust
		/// the radius when the axis is roughly parallel to the screen.
		/// </summary>
		private Int32Collection GetStretchType(Viewport viewport, bool[] cornerFlag)
		{
			Int32Collection types = new Int32Collection();

			// Fewer than five flags yields an empty list, so Stretch then does nothing.
			if (cornerFlag.Length >= 5)
			{
				// All four base points inside selects STRETCH_BASE_POINT, which excludes any
				// radius stretch below and wins over point 4.
				if (cornerFlag[0] && cornerFlag[1] && cornerFlag[2] && cornerFlag[3])
				{
					types.Add(STRETCH_BASE_POINT);
				}
				else if (cornerFlag[4])
				{
					types.Add(STRETCH_CENTER_POINT_OF_UPPER);
				}

				// Radius stretching is considered only when the base is not being stretched as a
				// whole.
				if (!types.Contains(STRETCH_BASE_POINT))
				{
					Math.Point nrm = this.Normal;
					Math.Point vpNormal = viewport.Normal;
					// angle90 is 90 minus the angle between the view normal and the entity normal;
					// the test passes for angles strictly between 45 and 135, e.g. 90 gives 0
					// (accepted) while 30 gives 60 (rejected).
					double angle90 = 90 - vpNormal.Angle(nrm);
					if((angle90 > -45) && (angle90 < 45))
					{
						if (cornerFlag[1])
						{
							types.Add(STRETCH_RIGHT_POINT);
						}

						if (cornerFlag[3])
						{
							types.Add(STRETCH_LEFT_POINT);
						}
					}
				}

				// With both side kinds present the two cancel and both are removed, so selecting
				// both sides never changes the radius.
				if (types.Contains(STRETCH_RIGHT_POINT) 
					&& types.Contains(STRETCH_LEFT_POINT))
				{
					types.Remove(STRETCH_RIGHT_POINT);
					types.Remove(STRETCH_LEFT_POINT);
				}
			}

			GC.KeepAlive(this);
			return types;
		}

		/// <summary>
		/// Applies each chosen stretch directly to the primitive's fields, bypassing the property
		/// setters, so no further Backup or RoundEntity happens here; Stretch has already backed up
		/// once.
		/// </summary>
		private void EllipsoidHalfStretch(StretchArg arg, PointArray solid, Int32Collection stretchTypes)
		{
			// If any step makes the radius or depth fall below 0.01, the entity is deleted and the
			// remaining kinds are not applied.
			foreach(int stretchType in stretchTypes)
			{
				switch (stretchType)
				{
					case STRETCH_RIGHT_POINT:
					case STRETCH_LEFT_POINT:
					{
						Math.Point topPnt = solid[3];        //3（頂中央位置）
						Math.Point bottomPnt = solid[1];     //1（底中央位置）
						// The radius direction is the unit vector from the top-middle to the
						// bottom-middle edge point produced by GetEllipsoidHalfEdgePoints.
						Math.Point di = bottomPnt - topPnt;
						Math.Point vectorHori = di.UnitVector();

						// Half the stretch amount goes to the radius because the diameter grows by
						// the full amount while the opposite side stays put.
						double offsetHori = arg.GetStretchValue(vectorHori) * 0.5;
						if (stretchType == STRETCH_LEFT_POINT)
						{
							offsetHori = -offsetHori;
						}

						// Example for the right side: radius 5 and stretch value 2 give offset 1
						// and a new radius 6.
						double stretchRadius = this.Radius + offsetHori;

						if (stretchRadius < DEPTH_MIN_VALUE)
						{
							this.Delete();
							GC.KeepAlive(this);
							return;
						}

						// Continuing: the move is vectorHori × (5 − 6) = −vectorHori, negated for
						// the right side to +vectorHori, so the center shifts by 1 toward the
						// stretched side and the far edge keeps its position.
						Math.Point moveHori = vectorHori * (this.Radius - stretchRadius);
						moveHori.Round();

						if (stretchType == STRETCH_RIGHT_POINT)
						{
							moveHori = -moveHori;
						}

						// The center is changed in place on the shape rather than through
						// BasePoint, keeping this step free of Backup.
						primitive.Shape.Center.op_AdditionAssignment(moveHori);

						stretchRadius = Calc.Round(stretchRadius);
						this.primitive.Shape.Radius = stretchRadius;

						break;
					}
					case STRETCH_BASE_POINT:
					case STRETCH_CENTER_POINT_OF_UPPER:
					{
						Math.Point upperCenterPnt = this.CenterPointOfUpper;
						// vectorDep points from the upper center down to the base center, i.e.
						// against the normal when Depth is positive.
						Math.Point vectorDep = this.CenterPoint - upperCenterPnt;
						Math.Point vectorUnit = vectorDep.UnitVector();

						// For the upper face the sign is flipped so pulling the top outward
						// increases depth.
						double offsetVetical = arg.GetStretchValue(vectorUnit);
						if (stretchType == STRETCH_CENTER_POINT_OF_UPPER)
						{
							offsetVetical = -offsetVetical;
						}

						double stretchDepth = this.Depth + offsetVetical;
						// Example for the base: depth 10 and stretch value 3 give a new depth of
						// 13.
						if (stretchDepth < DEPTH_MIN_VALUE)
						{
							this.Delete();
							GC.KeepAlive(this);
							return;
						}

						// Continuing: the center moves by Normal × (10 − 13) = −3 along the
						// normal, so the upper center stays at old base + 10 along the normal; for
						// the upper-face kind only the depth changes.
						if (stretchType == STRETCH_BASE_POINT)
						{
							Math.Point moveVertical = this.Normal * (this.Depth - stretchDepth);
							moveVertical.Round();
							primitive.Shape.Center.op_AdditionAssignment(moveVertical);
						}
						stretchDepth = Calc.Round(stretchDepth);
						this.primitive.Depth = stretchDepth;

						break;
					}
					default:
					{ 
						break;
					}
				}
			}
			GC.KeepAlive(this);
		}

		#endregion

        #region  Entity の実装

        /// <summary>
        /// 入力名を返します
        /// </summary>
        public override string EntityType
		{
			get 
			{
				// Fixed type key for this entity, independent of the .NET class name.
				return "General.EllipsoidHalf.EllipsoidHalf"; 
			}
		}
        /// <summary>
        /// エンティティをクローンする
        /// </summary>
        public override DbEntity Clone()
		{
			// Clones by constructing a fresh entity and copying into it, so base-class state and
			// the primitive's data both come through Copy.
			EllipsoidHalf newEntity = new EllipsoidHalf();
			newEntity.Copy(this);
			return newEntity;
		}
        /// <summary>
        /// エンティティを複写する
        /// </summary>
        public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
			// Base data is copied for any source; the primitive is copied only when the source is
			// also this entity type.
			EllipsoidHalf source = sourceEntity as EllipsoidHalf;
			if (source != null)
			{
				this.primitive.Copy(source.primitive);
			}
			GC.KeepAlive(this);
		}
        /// <summary>
        /// エンティティを入力辞書から読み込む
        /// </summary>
        public override void Read(DictionaryReader reader)
		{
			// BaseFloorName is read first, before base.Read, and stored in baseFloor; Write stores
			// the same key last.
			string floorName = null;
			reader.ReadString("BaseFloorName", ref floorName);
			this.baseFloor = floorName;


			base.Read(reader);
			
			this.primitive.Read(reader, "");

			GC.KeepAlive(this);

		}
        /// <summary>
        /// エンティティを出力辞書へ書き込む
        /// </summary>
        public override void Write(DictionaryWriter writer)
		{
			// Base data, then primitive data, then the floor name; Read takes BaseFloorName before
			// base.Read and the primitive.
			base.Write(writer);

			this.primitive.Write(writer, "");

			writer.WriteString("BaseFloorName", this.baseFloor);
			GC.KeepAlive(this);
		}
        /// <summary>
        /// 入力名に対応するパラメータを返します
        /// </summary>
        public override bool GetParameter(string name, ref string value)
		{
            // Names the base class understands are answered there first and never reach the checks
            // below.
            if (base.GetParameter(name, ref value))
			{
                return true;
            }
			
			// Names are normalised through StringConvert.GetParameterName before matching, unlike
			// SetParameter, which compares the raw name.
			string compName = StringConvert.GetParameterName(name);

			if (compName == "Normal")							//Normal
			{ 
				Math.Point normal = this.Normal;
				value = normal.ToString();
			}
			else if (compName == "Vector")							//Vector
			{ 
				Math.Point vector = this.Vector;
				value = vector.ToString();
			}
			else if (compName == "YVector")							//YVector
			{ 
				Math.Point yVector = this.YVector;
				value = yVector.ToString();
			}
			else if (compName == "PenColor")							//PenColor
			{ 
				short penColor = this.PenColor;
				value = penColor.ToString();
			}
			else if (compName == "PenWidth")							//PenWidth
			{
				short penWidth = this.PenWidth;
				value = penWidth.ToString();
			}
			else if (compName == "PenPattern")							//PenPattern
			{ 
				short penPattern = this.PenPattern;
				value = penPattern.ToString();
			}
			else if (compName == "HatchStyleType")							//HatchStyleType
			{ 
				short hatchStyleType = this.HatchStyleType;
				value = hatchStyleType.ToString();
			}
			else if (compName == "HatchPitch")							//HatchPitch
			{ 
				float hatchPitch = this.HatchPitch;
				value = hatchPitch.ToString();
			}
			else if (compName == "HatchWidth")							//HatchWidth
			{ 
				short hatchWidth = this.HatchWidth;
				value = hatchWidth.ToString();
			}
			else if (compName == "Paint")							//Paint
			{ 
				PaintFlags paint = this.Paint;
				value = paint.ToString();
			}
			else if (compName == "CGColor")							//CGColor
			{
				uint cgColor = this.CGColor;
				value = cgColor.ToString();
			}
			else if (compName == "Diameter")						//Diameter
			{
				// Length values are rounded with Calc.RoundEntity before being turned into text.
				double diameter = ValleLia.Math.Calc.RoundEntity(this.Diameter);
				value = diameter.ToString();
			}
			else if (compName == "Radius")							//Radius
			{ 
				double radius = ValleLia.Math.Calc.RoundEntity(this.Radius);
				value = radius.ToString();
			}
			else if (compName == "Depth")							//Depth
			{ 
				double depth = ValleLia.Math.Calc.RoundEntity(this.Depth);
				value = depth.ToString();
			}
			else if (compName == "Straight")						//Straight
			{ 
				double straight = ValleLia.Math.Calc.RoundEntity(this.Straight);

				value = straight.ToString();
			}
			else if (compName == "HideShapeOfLower")							//HideShapeOfLower
			{ 
				bool hideShape = this.HideShapeOfLower;
				value = hideShape.ToString();
			}
			else if (compName == "OnLine")									//OnLine
			{ 
				// OnLine takes the angle from the first bracketed argument of the full name and
				// returns the point on the base circumference at that angle.
				double angle = StringConvert.GetParameterBracketToDouble(name, 0);
				Math.Point pnt = this[angle];

				value = pnt.ToString();
			}
			else if (compName == "BasePoint")						//BasePoint
			{ 
				Math.Point basePnt = this.BasePoint;
				value = basePnt.ToString();
			}
			else if (compName == "CenterPoint")						//CenterPoint
			{ 
				Math.Point centerPnt = this.CenterPoint;
				value = centerPnt.ToString();
			}
			else if (compName == "TopPoint")						//TopPoint
			{
				Math.Point topPnt = this.TopPoint;
				value = topPnt.ToString();
			}
			else if (compName == "BottomPoint")						//BottomPoint
			{
				Math.Point bottomPnt = this.BottomPoint;
				value = bottomPnt.ToString();
			}
			else if (compName == "LeftPoint")						//LeftPoint
			{
				Math.Point leftPnt = this.LeftPoint;
				value = leftPnt.ToString();
			}
			else if (compName == "RightPoint")						//RightPoint
			{
				Math.Point rightPnt = this.RightPoint;
				value = rightPnt.ToString();
			}
			else if (compName == "RightTopPoint")					//RightTopPoint
			{
				Math.Point rightTopPnt = this.RightTopPoint;
				value = rightTopPnt.ToString();
			}
			else if (compName == "LeftTopPoint")					//LeftTopPoint
			{
				Math.Point leftTopPnt = this.LeftTopPoint;
				value = leftTopPnt.ToString();
			}
			else if (compName == "LeftBottomPoint")					//LeftBottomPoint
			{
				Math.Point leftBottomPnt = this.LeftBottomPoint;
				value = leftBottomPnt.ToString();
			}
			else if (compName == "RightBottomPoint")				//RightBottomPoint
			{
				Math.Point rightBottomPnt = this.RightBottomPoint;
				value = rightBottomPnt.ToString();
			}
			else if (compName == "CenterPointOfUpper")				//CenterPointOfUpper
			{
				Math.Point centerOfUp = this.CenterPointOfUpper;
				value = centerOfUp.ToString();
			}
			else
			{
				// Unknown names return false and leave value untouched.
				GC.KeepAlive(this);
				return false;
			}

			return true;
		}
        /// <summary>
        /// 入力名に対応する値を設定します
        /// </summary>
        public override bool SetParameter(string name, string value)
		{
            // Base parameters take priority; only names it rejects are tried here.
            if (base.SetParameter(name, value))
			{
                return true;
            }
			
			// The raw name is matched, so bracketed or otherwise decorated names are not
			// recognised here; YVector, OnLine and the edge points are read-only and fall to
			// false.
			string compName = name;

			if (compName == "Normal")							//Normal
			{
				// Each branch parses the text and assigns through the public property, so setter
				// rules (rounding, Backup only on change, ignored small pitches or zero widths)
				// still apply.
				Math.Point normal = Math.Point.Parse(value);
				this.Normal = normal;
			}
			else if (compName == "Vector")							//Vector
			{ 
				Math.Point vector = Math.Point.Parse(value);
				this.Vector = vector;
			}
			else if (compName == "PenColor")							//PenColor
			{ 
				short penColor = StringConvert.ToInt16(value);
				this.PenColor = penColor;
			}
			else if (compName == "PenWidth")							//PenWidth
			{
				short penWidth = StringConvert.ToInt16(value);
				this.PenWidth = penWidth;
			}
			else if (compName == "PenPattern")							//PenPattern
			{ 
				short penPattern = StringConvert.ToInt16(value);
				this.PenPattern = penPattern;
			}
			else if (compName == "HatchStyleType")							//HatchStyleType
			{ 
				short hatchStyleType = StringConvert.ToInt16(value);
				this.HatchStyleType = hatchStyleType;
			}
			else if (compName == "HatchPitch")							//HatchPitch
			{ 
				float hatchPitch = StringConvert.ToSingle(value);
				this.HatchPitch = hatchPitch;
			}
			else if (compName == "HatchWidth")							//HatchWidth
			{ 
				short hatchWidth = StringConvert.ToInt16(value);
				this.HatchWidth = hatchWidth;
			}
			else if (compName == "Paint")							//Paint
			{ 
				PaintFlags paint = StringConvert.ToEnum<PaintFlags>(value);
				this.Paint = paint;
			}
			else if (compName == "CGColor")							//CGColor
			{ 
				uint cgColor = StringConvert.ToUInt32(value);
				this.CGColor = cgColor;
			}
			else if (compName == "Diameter")						//Diameter
			{ 
				double diameter = StringConvert.ToDouble(value);
				this.Diameter = diameter;
			}
			else if (compName == "Radius")							//Radius
			{ 
				double radius = StringConvert.ToDouble(value);
				this.Radius = radius;
			}
			else if (compName == "Depth")							//Depth
			{ 
				double depth = StringConvert.ToDouble(value);
				this.Depth = depth;
			}
			else if (compName == "Straight")						//Straight
			{ 
				double straight = StringConvert.ToDouble(value);
				this.Straight = straight;
			}
			else if (compName == "HideShapeOfLower")							//HideShapeOfLower
			{ 
				bool hideShape = StringConvert.ToBoolean(value);
				this.HideShapeOfLower = hideShape;
			}
			else if (compName == "BasePoint")						//BasePoint
			{ 
				Math.Point basePnt = Math.Point.Parse(value);
				this.BasePoint = basePnt;
			}
			else if (compName == "CenterPoint")						//CenterPoint
			{ 
				Math.Point centerPnt = Math.Point.Parse(value);
				// CenterPoint and CenterPointOfUpper translate the whole solid rather than
				// resizing it.
				this.CenterPoint = centerPnt;
			}
			else if (compName == "CenterPointOfUpper")				//CenterPointOfUpper
			{ 
				Math.Point centerOfUp = Math.Point.Parse(value);
				this.CenterPointOfUpper = centerOfUp;
			}

			else
			{
				GC.KeepAlive(this);
				return false;
			}

			return true;
		}
        /// <summary>
        /// 現在の値でモデリングへ影響があるかどうかをチェックします
        /// </summary>
        public override bool CheckParameters(StringCollection errs)
		{
			// Every rule is checked rather than stopping at the first failure, so errs can collect
			// several messages; a null errs still yields the result.
			bool check = true;

			if (Radius < DEPTH_MIN_VALUE)
			{
				check = false;

				if (errs != null)
				{
					errs.Add("直径、もしくは半径に0以下の数値は指定できません");
				}
			}

			if (Depth < DEPTH_MIN_VALUE)
			{
				check = false;

				if (errs != null)
				{
					errs.Add("高さに0以下の数値は指定できません");
				}
			}

			if (Straight < STRAIGHT_MIN_VALUE)
			{
				check = false;

				if (errs != null)
				{
					errs.Add("直部長さに0未満の数値は指定できません");
				}
			}

			// Depth must exceed Straight strictly; e.g. depth 5 with straight 5 fails, as does any
			// equal pair.
			if (this.Depth <= this.Straight)
			{
				check = false;

				if (errs != null)
				{
					errs.Add("直部長さに" + "高さ以上の数値は指定できません");
				}
			}
			GC.KeepAlive(this);
			return check;
		}
        /// <summary>
        /// エンティティとパラメータリンクが成立するプロパティーの名称群を返します。
        /// </summary>
        public override StringCollection GetParameterNamesOfParameterLink()
		{
			// Adds this entity's link-capable names to the base list; Geometry.CenterPoint and
			// CenterPointOfUpper are offered here, unlike in GetPropertyIDs.
			StringCollection propertyNames = base.GetParameterNamesOfParameterLink();

			propertyNames.Add("Design.PenColor");
			propertyNames.Add("Design.PenWidth");
			propertyNames.Add("Design.PenPattern");
			propertyNames.Add("Design.HatchStyleType");
			propertyNames.Add("Design.HatchPitch");
			propertyNames.Add("Design.HatchWidth");
			propertyNames.Add("Design.Paint");
			propertyNames.Add("Design.CGColor");

			propertyNames.Add("Shape.Diameter");
			propertyNames.Add("Shape.Radius");
			propertyNames.Add("Shape.Depth");
			propertyNames.Add("Shape.Straight");
			propertyNames.Add("Display.HideShapeOfLower");
			propertyNames.Add("Geometry.CenterPoint");
			propertyNames.Add("Geometry.CenterPointOfUpper");
			
			GC.KeepAlive(this);
			return propertyNames;
		}
        /// <summary>
        /// エンティティがデータリンクで認識する管理データ用プロパティⅠを返します。
        /// </summary>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// Geometry.BasePoint, Normal and Vector appear here; GetPropertyState marks Normal and
			// Vector read-only.
			StringCollection ids = base.GetPropertyIDs(arg);

			ids.Add("Design.PenColor");
			ids.Add("Design.PenWidth");
			ids.Add("Design.PenPattern");
			ids.Add("Design.HatchStyleType");
			ids.Add("Design.HatchPitch");
			ids.Add("Design.HatchWidth");
			ids.Add("Design.Paint");
			ids.Add("Design.CGColor");

			ids.Add("Shape.Diameter");
			ids.Add("Shape.Radius");
			ids.Add("Shape.Depth");
			ids.Add("Shape.Straight");
			ids.Add("Display.HideShapeOfLower");
			ids.Add("Geometry.BasePoint");
			ids.Add("Geometry.Normal");
			ids.Add("Geometry.Vector");


			GC.KeepAlive(this);
			return ids;
		}

        /// <summary>
        /// ポスト時の状態を返します
        /// </summary>
        public override DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			// A non-None state from the base class wins over anything decided here.
			DbEntity.PropertyState state = base.GetPropertyState(propertyID);

			if (state != DbEntity.PropertyState.None)
			{
				return state;
			}

			if (propertyID == "Design.PenColor")
			{
				return DbEntity.PropertyState.Normal;
			}
			else if (propertyID == "Design.PenWidth")
			{
				return DbEntity.PropertyState.Normal;
			}
			else if (propertyID == "Design.PenPattern")
			{
				return DbEntity.PropertyState.Normal;
			}
			else if (propertyID == "Design.HatchStyleType")
			{
				return DbEntity.PropertyState.Normal;
			}
			else if (propertyID == "Design.HatchPitch")
			{
				// Pitch and width are editable only when a hatch style type above 0 is in effect;
				// with no hatching they are read-only.
				return ((this.HatchStyleType > 0)
					? DbEntity.PropertyState.Normal 
					: DbEntity.PropertyState.ReadOnly);

			}
			else if (propertyID == "Design.HatchWidth")
			{
				return ((this.HatchStyleType > 0)
					? DbEntity.PropertyState.Normal 
					: DbEntity.PropertyState.ReadOnly);
			}
			else if (propertyID == "Design.Paint")
			{
				return DbEntity.PropertyState.Normal;
			}
			else if (propertyID == "Design.CGColor")
			{
				return DbEntity.PropertyState.Normal;
			}

			else if (propertyID == "Shape.Diameter")
			{
				return DbEntity.PropertyState.Normal;
			}
			else if (propertyID == "Shape.Radius")
			{
				return DbEntity.PropertyState.Normal;
			}
			else if (propertyID == "Shape.Depth")
			{
				return DbEntity.PropertyState.Normal;
			}
			else if (propertyID == "Shape.Straight")
			{
				return DbEntity.PropertyState.Normal;
			}
			else if (propertyID == "Display.HideShapeOfLower")
			{
				return DbEntity.PropertyState.Normal;
			}
			else if (propertyID == "Geometry.BasePoint")
			{
				return DbEntity.PropertyState.Normal;
			}

			else if (propertyID == "Geometry.Normal")
			{
				// Normal and Vector are listed but reported read-only, so orientation changes come
				// through Rotate and Reverse.
				return DbEntity.PropertyState.ReadOnly;
			}
			else if (propertyID == "Geometry.Vector")
			{
				return DbEntity.PropertyState.ReadOnly;
			}

			GC.KeepAlive(this);

			return DbEntity.PropertyState.None;
		}

        /// <summary>
        /// DrawEntityを返します
        /// </summary>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			// A null basic draw entity from the base class means nothing is drawn, and null is
			// passed on.
			DrawEntity drawEntity = this.CreateBasicDrawEntity(drawingSurface);

			if(drawEntity == null)
			{ 
				return null;
			}

			Primitive primitive = this.primitive;

			bool replace = false;
			// In drawing-comparison mode an unpainted shape is drawn from a painted clone, leaving
			// the stored primitive's Paint unchanged.
			if(this.DrawingsComparison && (primitive.Paint == PaintFlags.NoPaint)) //NULL_FILL相違可
			{
				replace = true;
				primitive = primitive.Clone();
				primitive.Paint = PaintFlags.Paint;
			}

			if(this.CheckMode)
			{
				// The primitive is cloned once at most: an existing clone from the comparison step
				// is reused before the check colour is applied.
				if(!replace)
				{
					primitive = primitive.Clone();
				}
				System.Drawing.Color checkColor = GetDisplayCheckColor();
				primitive.SetPenColor(checkColor);

			}

			primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			GC.KeepAlive(this);
			return drawEntity;
		}
        /// <summary>
        /// SearchPointsを返します
        /// </summary>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			// Snap points are registered by name; the names match those GetParameter resolves, so
			// a picked snap can be read back as a coordinate.
			SearchPoints points = new SearchPoints();

			Math.Point topCenter = this.CenterPointOfUpper;
			points.AddPoint("CenterPointOfUpper", topCenter, drawingSurface);

			Math.Point rightPnt = this.RightPoint;
			points.AddPoint("RightPoint", rightPnt, drawingSurface);

			Math.Point leftPnt = this.LeftPoint;
			points.AddPoint("LeftPoint", leftPnt, drawingSurface);

			Math.Point topPnt = this.TopPoint;
			points.AddPoint("TopPoint", topPnt, drawingSurface);

			Math.Point bottomPnt = this.BottomPoint;
			points.AddPoint("BottomPoint", bottomPnt, drawingSurface);

			Math.Point center = this.CenterPoint;
			points.AddPoint("CenterPoint", center, drawingSurface);

			Math.Point rightTopPnt = this.RightTopPoint;
			points.AddPoint("RightTopPoint", rightTopPnt, drawingSurface);

			Math.Point leftTopPnt = this.LeftTopPoint;
			points.AddPoint("LeftTopPoint", leftTopPnt, drawingSurface);

			Math.Point leftBottomPnt = this.LeftBottomPoint;
			points.AddPoint("LeftBottomPoint", leftBottomPnt, drawingSurface);

			Math.Point rightBottomPnt = this.RightBottomPoint;
			points.AddPoint("RightBottomPoint", rightBottomPnt, drawingSurface);

			// Besides the fixed points, any point on the base circle can be picked under the name
			// OnLine.
			points.AddOnLine("OnLine", this.primitive.Shape, drawingSurface);

			GC.KeepAlive(this);
			return points;
		}


        /// <summary>
        /// Trackersを返します
        /// </summary>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			Trackers trackers = new Trackers();

			//DrawingSurfaceの垂直または平行ベクトル、Normal,Vectorで三平面を作り、
			//そのXY平面で垂直・平行方向を確認する
			Matrix matrixToWorld = drawingSurface.TransformMatrix;
			// The normal is taken into the surface's coordinates to tell whether the axis lies in
			// the screen plane.
			Math.Point normal2 = this.Normal * matrixToWorld;

			// A near-zero Z means the base circle is seen edge-on, so only two radius handles make
			// sense.
			if (Calc.IsNearZero(normal2.Z))
			{//XY平面が法線にたいして垂直
				Matrix matrixToView = drawingSurface.TransformReverseMatrix;

				// The in-view perpendicular of the normal, mapped back to world space, gives the
				// direction across the edge-on circle.
				Math.Point vertical = normal2.Vertical() * matrixToView;

				Math.Point normalCenter = vertical * this.Radius;
				Math.Point nearPnt = this.CenterPoint - normalCenter;

				Math.Point normalNear = vertical * this.Radius;
				Math.Point farPnt = this.CenterPoint + normalNear;

				Math.Point verticalNg = -vertical;
				Math.Point nrm = this.Normal;
				Math.Point center = this.CenterPoint;
				// Edge-on handles are placed one radius either side of the center and drag along
				// ±vertical; the extra true/false arguments differ from the four-handle branch.
				Tracker nearTracker = this.CreateModifyRadiusOfCircleTracker(drawingSurface, "LeftPoint", nearPnt, center, nrm, verticalNg, this.Radius, true, false);
				trackers.Add(nearTracker);

				Math.Point nrm2 = this.Normal;
				Math.Point center2 = this.CenterPoint;
				Tracker farTracker = this.CreateModifyRadiusOfCircleTracker(drawingSurface, "RightPoint", farPnt, center2, nrm2, vertical, this.Radius, true, false);
				trackers.Add(farTracker);
			}
			else
			{
				// When the circle is seen at an angle, four handles sit on its indexed points and
				// drag along ±YVector and ±Vector.
				Math.Point yVector = this.YVector;

				Math.Point nrm = this.Normal;
				Math.Point center = this.CenterPoint;
				Math.Point topPnt = this.TopPoint;
				Tracker topTracker = this.CreateModifyRadiusOfCircleTracker(drawingSurface, "TopPoint", topPnt, center, nrm, yVector, this.Radius);
				trackers.Add(topTracker);

				Math.Point negYVector = - this.YVector;

				Math.Point nrm2 = this.Normal;
				Math.Point center2 = this.CenterPoint;
				Math.Point bottomPnt = this.BottomPoint;
				Tracker bottomTracker = this.CreateModifyRadiusOfCircleTracker(drawingSurface, "BottomPoint", bottomPnt, center2, nrm2, negYVector, this.Radius);
				trackers.Add(bottomTracker);

				Math.Point negVector = -this.Vector;

				Math.Point nrm3 = this.Normal;
				Math.Point center3 = this.CenterPoint;
				Math.Point leftPnt = this.LeftPoint;
				Tracker farTracker = this.CreateModifyRadiusOfCircleTracker(drawingSurface, "LeftPoint", leftPnt, center3, nrm3, negVector, this.Radius);
				trackers.Add(farTracker);

				Math.Point vector = this.Vector;

				Math.Point nrm4 = this.Normal;
				Math.Point center4 = this.CenterPoint;
				Math.Point rightPnt = this.RightPoint;
				Tracker nearTracker = this.CreateModifyRadiusOfCircleTracker(drawingSurface, "RightPoint", rightPnt, center4, nrm4, vector, this.Radius);
				trackers.Add(nearTracker);

			}

			// An axis handle on the upper center drags along the normal and is resolved in
			// ModifyOnAxis as a depth change.
			Math.Point nrmA = this.Normal;
			Math.Point topCenter = this.CenterPointOfUpper;
			Math.Point onAxisBase = this.CenterPointOfUpper;
			Tracker topCenterTracker =
				this.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", onAxisBase, topCenter, nrmA);
			trackers.Add(topCenterTracker);

			// The rotate handle's angle is built from the normal and Vector, with the rotation
			// centered on BasePoint; the move handle also sits on BasePoint.
			Math.Point zero = this.Vector;
			Math.Point rotateNormal = this.Normal;
			Math.Point basePnt = this.BasePoint;
			Tracker rotateTracker =
				this.CreateRotateTracker(drawingSurface, basePnt, this.GetRotateTrackerAngle(rotateNormal, zero, null));
			trackers.Add(rotateTracker);

			Math.Point basePoint = this.BasePoint;
			Tracker moveTracker =
				this.CreateMoveTracker(drawingSurface, basePoint);
			trackers.Add(moveTracker);

			GC.KeepAlive(this);
			return trackers;
		}
        /// <summary>
        /// HiddenEntityを返します
        /// </summary>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
		{
			// Null from the base class means no hidden-line output, returned as null.
			HiddenEntity hiddenEntity = this.CreateBasicHiddenEntity(drawingSurface, gap);

            if(hiddenEntity == null)
			{ 
				return null;
			}

			this.primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
			GC.KeepAlive(this);
			return hiddenEntity;
		}

		/// <summary>
        /// ShadingEntityを返します
        /// </summary>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			ShadingEntity shadingEntity = this.CreateBasicShadingEntity(shadingDocument);

            if(shadingEntity == null)
			{ 
				return null;
			}

			// In check mode a clone gets the check colour as its shading colour so the stored
			// primitive keeps its own.
			if(this.CheckMode)
			{
				Primitive primitive = this.primitive.Clone();
				System.Drawing.Color checkColor = GetDisplayCheckColor();
				primitive.SetCGColor(checkColor);
				primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
			}
			else
			{
				this.primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
			}
			GC.KeepAlive(this);
			return shadingEntity;
		}
        /// <summary>
        /// 包含ボックスを返します
        /// </summary>
        public override Box GetBoundingBox()
		{
			// The box comes straight from the primitive, covering the solid rather than only the
			// base circle.
			Box box = this.primitive.GetBoundingBox();

			GC.KeepAlive(this);
			return box;
		}
        /// <summary>
        /// クリップボックスの交差状態をチェックします
        /// </summary>
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
		{
			bool boxIntersects;

			// Only the base center is tested, so a solid whose center lies outside the clip box
			// counts as not intersecting even if part of it is inside.
			Math.Point pnt = this.primitive.Shape.Center;
            boxIntersects = clipBox.Intersects(pnt);

            GC.KeepAlive(this);
            return boxIntersects;

        }

        /// <summary>
        ///形状がnearかどうかをチェックします
        /// </summary>
        public override bool IsNearShape(Entity entity)
		{
			// Only another EllipsoidHalf can match; any other entity type returns false.
			EllipsoidHalf ellipsoidHalfEntity = entity as EllipsoidHalf;
			if (ellipsoidHalfEntity == null)
			{
				return false;
			}

            //チェックの対象図形
            ValleLia.Primitives.EllipsoidHalf sourceShape= this.primitive;
			ValleLia.Primitives.EllipsoidHalf otherShape = ellipsoidHalfEntity.primitive;

			// External entities are compared at their placed positions: a clone is shifted by
			// ExternalBasePoint so the stored primitive is not moved.
			if (this.IsExternal)
			{
				sourceShape = (ValleLia.Primitives.EllipsoidHalf)sourceShape.Clone();
				Math.Point move = this.ExternalBasePoint;

				sourceShape.Move(move);
            }

			if (ellipsoidHalfEntity.IsExternal)
			{
				otherShape = (ValleLia.Primitives.EllipsoidHalf)otherShape.Clone();
				Math.Point move = ellipsoidHalfEntity.ExternalBasePoint;
				otherShape.Move(move);
            }

			// Shapes count as matching within a tolerance of 0.001.
			if(sourceShape.IsNear(otherShape, 0.001) == false)
			{
				GC.KeepAlive(this);
				return false;
			}

            return true;
        }

        /// <summary>
        /// 干渉検知の法線ベクトルを返します
        /// </summary>
        public override Math.Point GetInterferenceNormal()
		{
			return this.Normal;
		}

		/// <summary>
		/// 干渉検知のベクトルを返します
		/// </summary>
		public override Math.Point GetInterferenceVector()
		{
			return this.Vector;
		}

        #endregion

        #region IMove の実装

        /// <summary>
        /// 移動する<p/>
        /// arg.MoveVector		移動ベクトル
        /// </summary>
        public virtual void Move(MoveArg arg)
		{
            // Backup is called unconditionally, even for a zero move vector.
            base.Backup();

			this.primitive.Move(arg.MoveVector);
			GC.KeepAlive(this);
		}
        #endregion

        #region IRotate の実装

        /// <summary>
        /// 回転する<p/>
        /// arg.BasePoint		回転基点
        /// arg.RotateMatrix	回転マトリックス
        /// </summary>
        public virtual void Rotate(RotateArg arg)
		{
            base.Backup();

			// Rotation happens about arg.BasePoint by shifting that point to the origin, applying
			// the matrix and shifting back; the three steps must run in this order.
			Math.Point reverseBasePoint = - arg.BasePoint;
			this.primitive.Move(reverseBasePoint);
			this.primitive.Rotate(arg.RotateMatrix);
			this.primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

        #endregion

        #region IScale の実装

        /// <summary>
        /// 拡大縮小する<p/>
        /// arg.BasePoint			拡大縮小基点
        /// arg.Scale				拡大縮小倍率
        /// </summary>
        public virtual void Scale(ScaleArg arg)
		{
            base.Backup();

			// Same translate–transform–translate pattern as Rotate, so scaling is about
			// arg.BasePoint rather than the origin.
			Math.Point reverseBasePoint = - arg.BasePoint;
			this.primitive.Move(reverseBasePoint);
			this.primitive.Scale(arg.Scale);
			this.primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}
        #endregion

        #region IReverse の実装

        /// <summary>
        /// 反転する<p/>
        /// arg.BasePoint		反転指定点
        /// arg.ReverseX		X方向指定か
        /// arg.ReverseY		Y方向指定か
        /// arg.ReverseZ		Z方向指定か
        /// </summary>
        public virtual void Reverse(ReverseArg arg)
		{
            base.Backup();

			// Mirroring is about arg.BasePoint, using the same shift-to-origin pattern.
			Math.Point reverseBasePoint = - arg.BasePoint;
			this.primitive.Move(reverseBasePoint);
			this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			this.primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}
        #endregion

        #region ICreatePrimitiveList の実装

        /// <summary>
        /// 測定移動: a measure along the normal changes the depth, one across it scales the base shape
        /// about the measure's base point (MeasureArg.AfterRate); any other direction is refused.
        /// </summary>
        public virtual bool MeasureMove(MeasureArg arg)
        {
            // Measuring from a point to itself is refused.
            if (arg.BasePointName == arg.MovePointName)
            {
                return false;
            }
            string s = null;
            // Both point names are resolved through GetParameter and parsed, so any name
            // GetParameter answers with a point, including OnLine(angle), can serve as an end.
            if (!this.GetParameter(arg.BasePointName, ref s))
            {
                return false;
            }
            Math.Point basePoint = Math.Point.Parse(s);
            if (!this.GetParameter(arg.MovePointName, ref s))
            {
                return false;
            }
            Math.Point movePoint = Math.Point.Parse(s);
            Math.Circle shape = this.primitive.Shape;
            double depth = this.primitive.Depth;
            // The axis type of the base-circle normal picks the case: AXIS_Z changes depth, AXIS_X
            // changes the circle, anything else returns false with no change.
            switch (arg.GetAxisType(shape.Normal))
            {
                case MeasureArg.AxisTypes.AXIS_Z:
                    // Backup runs only after the measure computation succeeds, so a refused
                    // measure leaves no backup.
                    if (!arg.MeasureMoveDepth(shape, ref depth, basePoint, movePoint, false))
                    {
                        return false;
                    }
                    this.Backup();
                    this.primitive.Depth = depth;
                    break;
                case MeasureArg.AxisTypes.AXIS_X:
                    if (!arg.MeasureMoveCircle(ref shape, basePoint, movePoint))
                    {
                        return false;
                    }
                    this.Backup();
                    this.primitive.Shape = shape;
                    break;
                default:
                    return false;
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// PrimitiveListを作成する
        /// </summary>
        public virtual PrimitiveList CreatePrimitiveList()
		{
			PrimitiveList primitives = new PrimitiveList();

			// The list holds a clone, so changes made by the caller do not reach this entity.
			primitives.Add(this.primitive.Clone());
			GC.KeepAlive(this);
			return primitives;
		}
		#endregion

		#region IModifyOnAxis の実装
		/// <summary>
		/// 座標軸上の軌道上変形をする<p/>
		/// arg.Name			選択位置表示名
		/// </summary>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			// Backup runs before the name check, so other handle names still record a backup
			// without changing anything.
			base.Backup();

			if (arg.Name == "CenterPointOfUpper")		//CenterPointOfUpper
			{
				double depth;
				double modValue = arg.Value;				
				// The new depth comes from Calc.GetAboveMinimumValue on the current depth and the
				// dragged value.
				depth = Calc.GetAboveMinimumValue(false, this.Depth, modValue);
				// Depth is kept at least 0.01 above Straight; e.g. straight 2 and a requested
				// depth of 1.5 give 2.01.
				if (depth <= (this.Straight + DEPTH_GAP_VALUE))
				{
					depth = this.Straight + DEPTH_GAP_VALUE;
				}
				this.Depth = depth;
			}
		}
		#endregion

        #region IModifyRadiusOfCircle の実装
        /// <summary>
        /// 円周上の位置でのトラッカーで、基本点を中心に半径を変更する
        /// </summary>
        public virtual void ModifyRadiusOfCircle(ModifyRadiusOfCircleArg arg)
        {
            // Backup is unconditional here, even for handle names that are not handled below.
            base.Backup();

			Math.Point pntVector;
            // The new radius is rounded like the Radius setter.
            double radius = Calc.RoundEntity(arg.Radius);

			if (arg.Name == "TopPoint" || arg.Name == "BottomPoint"
				|| arg.Name == "LeftPoint" || arg.Name == "RightPoint")
            {
                if (arg.IsBaseOppositePoint)
                {
					// When the opposite point stays fixed, the center moves along the drag
					// direction by the radius change; e.g. radius 5 to 6 moves it 1 along
					// arg.Vector.
					pntVector = arg.Vector * (radius - this.primitive.Shape.Radius);

					// The part of that offset along the normal (Normal scaled by
					// Math.Point.Valvavan of the normal and the offset) is removed, so the center
					// stays in the base plane.
					Math.Point nrmPntVService = this.primitive.Shape.Normal * Math.Point.Valvavan(this.primitive.Shape.Normal, pntVector);
					pntVector.op_SubtractionAssignment(nrmPntVService);
					this.primitive.Shape.Center.op_AdditionAssignment(pntVector);
                }

                // The radius is written to the shape directly, bypassing the Radius setter and its
                // change check.
                this.primitive.Shape.Radius = radius;
            }
        }
        #endregion

        #region IDeleteRange の実装
        #endregion

        #region IPrimitiveHL_Flags の実装

		/// <summary>
		/// プリミティブのハイライッティングフラグ
		/// </summary>
		public virtual ushort PrimitiveHL_Flags
		{
			get 
			{
				ushort hlFlags = this.primitive.HL_Flags;
				GC.KeepAlive(this);
				return hlFlags;

			}
			set 
			{
				// Highlight flags follow the write-through rule: Backup only when the value
				// differs.
				if (this.PrimitiveHL_Flags != value)
				{
					base.Backup();
					this.primitive.HL_Flags = value;
				}
				GC.KeepAlive(this);
			}
		}

		#endregion

        #region IShadingAlphaType の実装

		/// <summary>
		/// シェーディングのアルファタイプ
		/// </summary>
		public virtual ShadingSettings.AlphaTypes ShadingAlphaType
		{
			get 
			{
				ShadingSettings.AlphaTypes alphaType = this.primitive.ShadingAlphaType;
				GC.KeepAlive(this);
				return alphaType;
			}
			set
			{
				// Alpha type changes back up only when the value differs.
				if (this.primitive.ShadingAlphaType != value)
				{
					base.Backup();
					this.primitive.ShadingAlphaType = value;
				}
				GC.KeepAlive(this);
			}
		}

		#endregion

        #region IStretch の実装

		/// <summary>
		/// 引き伸ばされる<p/>
		/// </summary>
		public virtual void Stretch(StretchArg arg)
		{
			// The surface is used as a Viewport, since the edge points and the axis-angle test
			// both need its matrices and normal.
			Viewport viewport = arg.DrawingSurface as Viewport;

			//図形の各辺の位置情報を、配列で取得
			PointArray shapeArray = this.GetEllipsoidHalfEdgePoints(viewport);

			//図形に対するストレッチ範囲（全体、右位置、左位置、）のINFOを取得
			bool[] endFlags = arg.SelectRange.GetIndexOfInsideEdgePoints(shapeArray);

			// The flags refer to the five edge points in the order GetEllipsoidHalfEdgePoints
			// built them.
			Int32Collection stretchTypes = GetStretchType(viewport, endFlags);

			// An empty type list leaves the entity untouched and records no backup; otherwise one
			// Backup covers every applied stretch kind.
			if(stretchTypes.Count > 0)
			{
				base.Backup();

				EllipsoidHalfStretch(arg, shapeArray, stretchTypes);
			}

			return;
		}

		#endregion
    }
}
