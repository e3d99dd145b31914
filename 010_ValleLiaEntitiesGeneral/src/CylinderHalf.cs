/*
 * Wraps one half-cylinder primitive (a lower arc plus a depth along its normal) as an editable
 * drawing entity, forwarding every style, display and geometry property to that primitive. Each
 * setter compares against the current value and calls Backup() before the first write, so an undo
 * snapshot exists only for real changes. Position is stored only as the lower arc's center;
 * BasePoint, the upper center and the midpoint are derived from it and written back by translating
 * that center. String-keyed GetParameter/SetParameter, search points, trackers, measure and
 * stretch all resolve to the same properties. Drawing, hidden-line and shading output come from
 * the primitive, cloned when a temporary color or paint override is needed.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Runtime.CompilerServices;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Arc = ValleLia.Math.Arc;
using Line = ValleLia.Math.Line;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
	/// <summary>
	///  半円柱クラス
	/// </summary>
	[Serializable]
	public class CylinderHalf : CommonEntity,  
		IMove, 
		IRotate, 
		IScale, 
		IReverse,
		IModifyOnAxis, 
		IModifyRadiusOfCircle, 
		IMeasure, 
		ICreatePrimitiveList, 
		IDeleteRange, 
		IPrimitiveHL_Flags, 
		IShadingAlphaType,
		IStretch
	{
	
		/// <summary>
		/// Holds all geometry and style of the entity; every property below reads or writes it.
		/// Copy copies into this instance rather than replacing it, so each entity keeps its own
		/// primitive object.
		/// </summary>
		private ValleLia.Primitives.CylinderHalf primitive;
		/// <summary>
		/// Selects the point BasePoint reports and writes: 0 the lower center, 1 the upper center,
		/// 2 their midpoint. For any other value the getter falls back to the lower center.
		/// </summary>
		private int arrangeBaseID;

		/// <summary>
		/// 半シリンダクラスのインスタンスを初期化します
		/// </summary>
		public CylinderHalf()
		{
			// Every instance built here starts with its own primitive, so the field is not null
			// for the members below.
			primitive = new ValleLia.Primitives.CylinderHalf();
		}


		public Math.Point Vector
		{
			get
			{
				return primitive.ShapeOfLower.Vector;
			}
			set
			{
				// Comparing before Backup keeps assignments of an unchanged value from recording
				// an undo step; the same pattern is used by most setters in this class.
				if (Vector == value)
				{
					return;
				}
				Backup();
				primitive.ShapeOfLower.Vector = value;
			}
		}
		
		/// <summary>
		/// Y軸の単位ベクトルを返します。
		/// </summary>
		public Math.Point YVector
		{
			get
			{
				Math.Point vec = Vector;
				// The result is the cross product Normal × Vector; swapping the operands would
				// reverse its direction, and GetParameter and the trackers both rely on this
				// orientation.
				return Math.Point.Cross(Normal,vec);
			}
		}
		
		public Math.Point Normal
		{
			get
			{
				return primitive.ShapeOfLower.Normal;
			}
			set
			{
				// Same compare-then-Backup pattern as Vector; only the lower arc's normal is
				// written, and the upper shape is read from the primitive afterwards.
				if (Normal == value)
				{
					return;
				}
				Backup();
				primitive.ShapeOfLower.Normal = value;
			}
		}
		
		// ---------------------------------------------------------------------
		// IEntityDesign
		// ---------------------------------------------------------------------

		public override short PenColor
		{
			get
			{
				// The pen, width and pattern properties here all follow one rule: read straight
				// from the primitive, and on set back up only when the value differs.
				return primitive.PenColor;
			}
			set
			{
				if (PenColor != value)
				{
					Backup();
					primitive.PenColor = value;
				}
			}
		}

		public override short PenWidth
		{
			get
			{
				return primitive.PenWidth;
			}
			set
			{
				if (PenWidth != value)
				{
					Backup();
					primitive.PenWidth = value;
				}
			}
		}

		public override short PenPattern
		{
			get
			{
				return primitive.PenPattern;
			}
			set
			{
				if (PenPattern != value)
				{
					Backup();
					primitive.PenPattern = value;
				}
			}
		}

		public override short HatchStyle
		{
			get
			{
				return primitive.HatchStyle;
			}
			set
			{
				if (primitive.HatchStyle != value)
				{
					Backup();
					// Changing the style also resets the pitch to that style's table pitch, so any
					// custom pitch set earlier is replaced. Example: switching from style 2 to
					// style 5 stores GetHatchPitch(5) as the new pitch.
					primitive.HatchStyle = value;
					primitive.HatchPitch = Application.HatchStyles.GetHatchPitch(primitive.HatchStyle);
				}
			}
		}

		public override short HatchStyleType
		{
			get
			{
				// The type is not stored separately; it is derived from the stored style ID each
				// time, so it changes whenever HatchStyle or HatchPitch re-selects an ID.
				short hatchStyleType = Application.HatchStyles.GetHatchStyleType(primitive.HatchStyle);
				return hatchStyleType;
			}
			set
			{
				// The requested type is combined with the current effective pitch to find the
				// closest style ID; if that ID equals the stored one nothing happens, not even
				// Backup.
				short newHatchStyle = Application.HatchStyles.GetNearID(value, HatchPitch);
				if (primitive.HatchStyle != newHatchStyle)
				{
					Backup();
					primitive.HatchStyle = newHatchStyle;
					ValleLia.Primitives.CylinderHalf cylinder = primitive;
					short hatchStyle = cylinder.HatchStyle;
					// A stored pitch below 0.1 counts as unset; when the new style is positive,
					// the table pitch for it is filled in. Example: stored pitch 0 and new style 3
					// give pitch GetHatchPitch(3); a style of 0 or less leaves the pitch alone.
					if (hatchStyle > 0 && cylinder.HatchPitch < 0.1f)
					{
						float pitch = Application.HatchStyles.GetHatchPitch(hatchStyle);
						primitive.HatchPitch = pitch;
					}
				}
			}
		}

		public override float HatchPitch
		{
			get
			{
				ValleLia.Primitives.CylinderHalf cylinder = primitive;
		
				float pitch = cylinder.HatchPitch;
				// Below 0.1 the stored pitch is treated as unset and the style's table pitch is
				// reported instead; the stored value itself is not changed by reading.
				if (pitch < 0.1f)
				{
					short hatchStyle = cylinder.HatchStyle;
					pitch = Application.HatchStyles.GetHatchPitch(hatchStyle);
				}
				return pitch;
			}
			set
			{
				// Values under 0.1 are ignored without any error. After storing the pitch, the
				// style ID is re-picked from the current type and the new pitch, so the type stays
				// the same while the ID may move to a different pitch variant.
				if (primitive.HatchPitch != value && value >= 0.1f)
				{
					Backup();
					primitive.HatchPitch = value;
					primitive.HatchStyle = Application.HatchStyles.GetNearID(HatchStyleType, HatchPitch);
				}
			}
		}

		public override short HatchWidth
		{
			get
			{
				short hatchLineWidth = primitive.HatchWidth;
				int penWidth;
				// A stored width of 0 is reported as 1. Example: after Read loads 0, the getter
				// still returns 1.
				if (hatchLineWidth == 0)
				{
					penWidth = 1;
				}
				else
				{
					penWidth = hatchLineWidth;
				}
				return (short)penWidth;
			}
			set
			{
				// Zero is rejected, so the only way a 0 width reaches the primitive is through
				// Copy or Read; the getter then maps it to 1.
				if (primitive.HatchWidth != value && value != 0)
				{
					Backup();
					primitive.HatchWidth = value;
				}
			}
		}

		public override PaintFlags Paint
		{
			get
			{
				return primitive.Paint;
			}
			set
			{
				// Unchanged paint flags return early, so no Backup is taken.
				if (primitive.Paint == value)
				{
					return;
				}
				Backup();
				primitive.Paint = value;
			}
		}

		public override uint CGColor
		{
			get
			{
				return primitive.CGColor;
			}
			set
			{
				if (primitive.CGColor != value)
				{
					Backup();
					primitive.CGColor = value;
				}
			}
		}

		public override bool UsedBaseFloor
		{
			get
			{
				// Derived from IsModel in the base class; there is no separate stored flag and no
				// setter.
				return IsModel;
			}
		}

		// ---------------------------------------------------------------------
		// ISpecification
		// ---------------------------------------------------------------------

		/// <summary>
		/// 上面外周側面を表示しない設定にしている場合は真、それ以外は偽。
		/// </summary>
		public  bool HideShapeOfUpper
		{
			get
			{
				return primitive.HideShapeOfUpper;
			}
			set
			{
				// The three Hide flags only toggle what the primitive emits for the upper face,
				// lower face and side; they do not alter any geometry.
				if (HideShapeOfUpper != value)
				{
					Backup();
					primitive.HideShapeOfUpper = value;
				}
			}
		}

		/// <summary>
		/// 下面外周側面を表示しない設定にしている場合は真、それ以外は偽。
		/// </summary>
		public  bool HideShapeOfLower
		{
			get
			{
				return primitive.HideShapeOfLower;
			}
			set
			{
				if (HideShapeOfLower != value)
				{
					Backup();
					primitive.HideShapeOfLower = value;
				}
			}
		}

		/// <summary>
		/// 半円柱の側面を表示しない設定にしている場合は真、それ以外は偽。
		/// </summary>
		public  bool HideShapeOfSide
		{
			get
			{
				return primitive.HideShapeOfSide;
			}
			set
			{
				if (HideShapeOfSide != value)
				{
					Backup();
					primitive.HideShapeOfSide = value;
				}
			}
		}

		/// <summary>
		/// 半シリンダの半径を取得、設定します。
		/// </summary>
		public  double Radius
		{
			get
			{
				return primitive.ShapeOfLower.Radius;
			}
			set
			{
				// Rounding happens before the comparison, so a value that rounds to the current
				// radius causes no Backup. Example: if RoundEntity rounds to the entity's
				// precision, 5.00001 may equal 5 and be dropped.
				value = ValleLia.Math.Calc.RoundEntity(value);
				if (Radius != value)
				{
					Backup();
					primitive.ShapeOfLower.Radius = value;
				}
			}
		}

		/// <summary>
		/// 半シリンダの直径を取得、設定します。
		/// </summary>
		public  double Diameter
		{
			get
			{
				return Radius * 2D;
			}
			set
			{
				// The doubled radius is compared with the rounded diameter; the half is then
				// passed to Radius, whose setter rounds again and writes it. Example: diameter 10
				// sets radius 5.
				value = ValleLia.Math.Calc.RoundEntity(value);
				if (Radius * 2D != value)
				{
					Backup();
					Radius = value * 0.5D;
				}
			}
		}

		/// <summary>
		/// 半シリンダの高さを取得、設定します
		/// </summary>
		public  double Depth
		{
			get
			{
				return primitive.Depth;
			}
			set
			{
				value = ValleLia.Math.Calc.RoundEntity(value);
				if (primitive.Depth != value)
				{
					Backup();
					// The base point is captured before the depth change and restored after, so
					// the point chosen by ArrangeBaseID stays in place. With ID 0 the lower center
					// is kept; with ID 1 the upper center is kept by moving the lower center; with
					// ID 2 the midpoint is kept.
					Math.Point basePoint = BasePoint;
					primitive.Depth = value;
					// Example with ID 1, lower center at the origin and the upper 10 along +Z:
					// after depth 14 the setter places the lower center at (0,0,10) minus the new
					// lower-to-upper offset (0,0,14), i.e. (0,0,-4), leaving the upper center at
					// (0,0,10).
					BasePoint = basePoint;
				}
			}
		}

		/// <summary>
		/// 基点を変更するための種別取得、設定を行います。
		/// </summary>
		public  int ArrangeBaseID
		{
			get
			{
				return arrangeBaseID;
			}
			set
			{
				// Only the selector is stored; no geometry moves when it changes, only which point
				// BasePoint reports and writes from then on.
				if (arrangeBaseID != value)
				{
					Backup();
					arrangeBaseID = value;
				}
			}
		}

		// ---------------------------------------------------------------------
		// IGeometry
		// ---------------------------------------------------------------------

		/// <summary>
		/// 実在オブジェクトの配置を基点を求め、基点を変更するための種別によって下面の中心、
		/// もしくは上面の中心、もしくは当該実在オブジェクトの高さの半分に位置する中心座標取得、設定を行います。
		/// </summary>
		public override Math.Point BasePoint
		{
			get
			{
				// Case 2 averages both centers. Example: lower (0,0,0) and upper (0,0,10) give
				// (0,0,5).
				int arrangeBaseID = ArrangeBaseID;
				switch (arrangeBaseID)
				{
				    case 0: return CenterPointOfLower;
					case 1: return CenterPointOfUpper;
					case 2: {
						Math.Point vector = CenterPointOfUpper;
						Math.Point basePoint = (CenterPointOfLower + vector) * 0.5D;
						return basePoint;
					}
			     }
				 return CenterPointOfLower;
			}
			set
			{
				// Equal values return before Backup, so writing back the value just read leaves no
				// undo entry.
				if (BasePoint == value)
				{
					return;
				}
				Backup();
				int arrangeBaseID = ArrangeBaseID;
				switch (arrangeBaseID)
				{
				    case 0:
					    // Every case writes only the lower center; the upper center and all edge
					    // points follow from it, so the whole solid translates and depth and
					    // radius are unchanged.
					    primitive.ShapeOfLower.Center = value;
						break;
					case 1: {
						// The current lower-to-upper offset is subtracted from the target so that
						// the upper center lands on the given value. Example: offset (0,0,10) and
						// target (5,5,20) give lower center (5,5,10).
						Math.Point vector = CenterPointOfLower;
						Math.Point point = CenterPointOfUpper - vector;
						Math.Point newCenter = value - point;
						primitive.ShapeOfLower.Center = newCenter;
						break;
					}
					case 2: {
						Math.Point point = CenterPointOfLower;
						// Half of the offset is subtracted so the midpoint lands on the target.
						// Example: offset (0,0,10) and target (0,0,5) place the lower center at
						// the origin.
						Math.Point point2 = (CenterPointOfUpper - point) * 0.5D;
						Math.Point newCenter2 = value - point2;
						primitive.ShapeOfLower.Center = newCenter2;
						break;
					}
			     }
			}
		}

		// ---------------------------------------------------------------------
		// IEdgeInformation
		// ---------------------------------------------------------------------

		/// <summary>
		/// 下面の中心座標及び上面の中心座標から中点を求め、取得を行います。
		/// </summary>
		public Math.Point CenterPoint
		{
			get
			{
				Math.Arc shapeOfUpper = primitive.ShapeOfUpper;
				// Always the midpoint of the two centers, regardless of ArrangeBaseID, unlike
				// BasePoint.
				return (primitive.ShapeOfLower.Center + shapeOfUpper.Center) * 0.5D;
			}
		}

		/// <summary>
		/// 実在オブジェクトの下面中心の座標を取得、設定します。
		/// </summary>
		public Math.Point CenterPointOfLower
		{
			get
			{
				return primitive.ShapeOfLower.Center;
			}
			set
			{
				Math.Point centerPointOfLower = CenterPointOfLower;
				// IsNear uses a tolerance, so very small moves are ignored entirely and cause no
				// Backup.
				if (centerPointOfLower.IsNear(value))
				{
					return;
				}
				Backup();
				Math.Point centerPointOfLower2 = CenterPointOfLower;
				// The change is applied as a translation of BasePoint, so the whole solid moves
				// and depth stays the same whatever ArrangeBaseID is. Example: moving the lower
				// center from (0,0,0) to (5,0,0) moves every point by (5,0,0).
				Math.Point point = value - centerPointOfLower2;
				Math.Point newBasePoint = BasePoint + point;
				BasePoint = newBasePoint;
			}
		}
		
		/// <summary>
		/// 円筒の下面の最上端の座標を取得します。
		/// </summary>
		public Math.Point TopPointOfLower
		{
			get
			{
				// The edge points of both faces come from fixed edge indices of the arc, and the
				// corner points from fixed angles of 45 and 135 degrees; the upper-face getters
				// use the same indices and angles on ShapeOfUpper.
				return primitive.ShapeOfLower.get_Edge(1);
			}
		}

		/// <summary>
		/// 円筒の下面の右端の座標を取得します。
		/// </summary>
		public Math.Point RightPointOfLower
		{
			get
			{
				return primitive.ShapeOfLower.get_Edge(0);
			}
		}

		/// <summary>
		/// 円筒の下面の左端の座標を取得します。
		/// </summary>
		public Math.Point LeftPointOfLower
		{
			get
			{
				return primitive.ShapeOfLower.get_Edge(2);
			}
		}

		/// <summary>
		/// 円筒の下面の右上の座標を取得します。
		/// </summary>
		public Math.Point RightTopPointOfLower
		{
			get
			{
				return primitive.ShapeOfLower.GetPointInCircumference(45D);
			}
		}

		/// <summary>
		/// 円筒の下面の左上の座標を取得します。
		/// </summary>
		public Math.Point LeftTopPointOfLower
		{
			get
			{
				return primitive.ShapeOfLower.GetPointInCircumference(135D);
			}
		}
		
		/// <summary>
		/// 円筒の上面の中心の座標を取得、設定します。
		/// </summary>
		public Math.Point CenterPointOfUpper
		{
			get
			{
				Math.Arc shapeOfUpper = primitive.ShapeOfUpper;
				return shapeOfUpper.Center;
			}
			set
			{
				Math.Point centerPointOfUpper = CenterPointOfUpper;
				// Like the lower-center setter this moves the whole solid without changing depth;
				// the trackers instead reach ModifyOnAxis, which changes depth.
				if (centerPointOfUpper.IsNear(value))
				{
					return;
				}
				Backup();
				Math.Point centerPointOfUpper2 = CenterPointOfUpper;
				Math.Point point = value - centerPointOfUpper2;
				Math.Point newBasePoint = BasePoint + point;
				BasePoint = newBasePoint;
			}
		}

		/// <summary>
		/// 円筒の上面の最上端の座標を取得します。
		/// </summary>
		public Math.Point TopPointOfUpper
		{
			get
			{
				Math.Arc shapeOfUpper = primitive.ShapeOfUpper;
				return shapeOfUpper.get_Edge(1);
			}
		}

		/// <summary>
		/// 円筒の上面の右端の座標を取得します。
		/// </summary>
		public Math.Point RightPointOfUpper
		{
			get
			{
				Math.Arc shapeOfUpper = primitive.ShapeOfUpper;
				return shapeOfUpper.get_Edge(0);
			}
		}

		/// <summary>
		/// 円筒の上面の左端の座標を取得します。
		/// </summary>
		public Math.Point LeftPointOfUpper
		{
			get
			{
				Math.Arc shapeOfUpper = primitive.ShapeOfUpper;
				return shapeOfUpper.get_Edge(2);
			}
		}

		/// <summary>
		/// 円筒の上面の右上の座標を取得します。
		/// </summary>
		public Math.Point RightTopPointOfUpper
		{
			get
			{
				Math.Arc shapeOfUpper = primitive.ShapeOfUpper;
				return shapeOfUpper.GetPointInCircumference(45d);
			}
		}

		/// <summary>
		/// 円筒の上面の左上の座標を取得します。
		/// </summary>
		public Math.Point LeftTopPointOfUpper
		{
			get
			{
				Math.Arc shapeOfUpper = primitive.ShapeOfUpper;
				return shapeOfUpper.GetPointInCircumference(135d);
			}
		}

		/// <summary>
		/// 円筒の下面の中心軸線上の指定した補間値にある点の座標を取得します。
		/// </summary>
		public Math.Point get_OnLineCenterOfLower(double interpolater)
		{
			Math.Line line = primitive.CenterLineOfLower;
			// The interpolater goes straight to Line.Lerp on the primitive's lower center line;
			// GetParameter reads it from the first bracket value of "OnLineCenterOfLower".
			return line.Lerp(interpolater);
		}

		/// <summary>
		/// 円筒の上面の中心軸線上の指定した補間値にある点の座標を取得します。
		/// </summary>
		public Math.Point get_OnLineCenterOfUpper(double interpolater)
		{
			Math.Line line = primitive.CenterLineOfUpper;
			return line.Lerp(interpolater);
		}

		/// <summary>
		///  円筒の下面の指定した角度にある円周上の点の座標を取得します。
		/// </summary>
		public Math.Point get_OnLineCircumOfLower(double angle)
		{
			// The angle is passed unchanged to the lower arc; GetParameter supplies it from
			// "OnLineOfLower", and the indexer and CreateSearchPoints use the same call for ridge
			// lines.
			return primitive.ShapeOfLower.GetPointInCircumference(angle);
		}

		/// <summary>
		/// 円筒の上面の指定した角度にある円周上の点の座標を取得します。
		/// </summary>
		public Math.Point get_OnLineCircumOfUpper(double angle)
		{
			Math.Arc shapeOfUpper = primitive.ShapeOfUpper; 
			return shapeOfUpper.GetPointInCircumference(angle);
		}

		/// <summary>
		/// 円筒の下面の指定した角度にある円周上の点と、上面の指定した角度にある円周上の点を
		/// 結ぶ直線上の指定した補間値にある点の座標を取得します。
		/// </summary>
		[IndexerName("OnLineRidge")]
		public Math.Point this[double angle, double interpolater]
		{
			get
			{
				// The same angle is taken on both faces and the point is interpolated along the
				// side line joining them. Example: angle 90 and interpolater 0.5 give the point
				// halfway along the side at 90 degrees; the indexer name matches the "OnLineRidge"
				// parameter.
				Math.Point point = get_OnLineCircumOfLower(angle);
				Math.Point point2 = get_OnLineCircumOfUpper(angle);
				Math.Point result = Math.Line.Lerp(point, point2, interpolater);
				return result;
			}
		}
		
		// ---------------------------------------------------------------------
		// IStretch
		// ---------------------------------------------------------------------

		/// <summary>
		/// 半円柱の底面と天面の点群を返します。
		/// 順序は、下面の視線方向の端点, LeftPointOfLower, RightPointOfLower, その端点を高さ分移動した点, LeftPointOfUpper, RightPointOfUpper です。
		/// </summary>
		/// <param name="viewport"> 対象のビューポート。</param>
		/// <returns> 半円柱の底面と天面の点の配列。</returns>
		private PointArray GetCylinderHalfEdgePoints(Viewport viewport)
		{
			// Builds the six test points in a fixed order that GetStretchType and
			// CylinderHalfStretch index directly: 0 the view-dependent lower point, 1 and 2 the
			// lower left and right edges, 3 point 0 shifted by depth, 4 and 5 the upper left and
			// right edges.
			PointArray edgePoints = new PointArray();

			Matrix trans = viewport.TransformMatrix;
			// The normal is taken into view space, turned perpendicular by Vertical(), and brought
			// back with the reverse matrix, which gives the model-space direction perpendicular to
			// the axis as seen in this viewport; a null viewport cannot be used here.
			Math.Point vVec = (primitive.ShapeOfLower.Normal * trans).Vertical();
			vVec *= viewport.TransformReverseMatrix;

			// 左か右
			Math.Point leftOrRightVec = (vVec * primitive.ShapeOfLower.Radius);
			Math.Point yVector = primitive.ShapeOfLower.YVector;
			double valvavan = Math.Point.Valvavan(vVec, yVector);
			
			Math.Point top = Math.Point.Empty;
			// The sign of Math.Point.Valvavan for this direction and YVector chooses the point:
			// near zero uses TopPointOfLower, positive adds Radius along the direction to the
			// lower center, negative subtracts it.
			if ( Calc.IsNearZero(valvavan))
			{
				top = TopPointOfLower;
			}	
			else if (valvavan > 0.0)
			{
				top = primitive.ShapeOfLower.Center + leftOrRightVec;
			}
			else if (valvavan < 0.0)
			{
				top = primitive.ShapeOfLower.Center - leftOrRightVec;
			}	

			Math.Point depth =  primitive.ShapeOfLower.Normal * Depth;
			// Despite its name, this is point 0 moved by Normal times Depth, i.e. the matching
			// point on the other face.
			Math.Point bottom = top + depth;

			// 底面
			edgePoints.Add(top);
			Math.Point left = LeftPointOfLower;
			edgePoints.Add(left);
			Math.Point right = RightPointOfLower;
			edgePoints.Add(right);
			edgePoints.Add(bottom);

			// 天面
			Math.Point upperLeft = LeftPointOfUpper;
			edgePoints.Add(upperLeft);
			Math.Point upperRight = RightPointOfUpper;
			edgePoints.Add(upperRight);

			return edgePoints;
		}

		/// <summary>
		/// 伸縮タイプを取得します。 0 : 直径移動 1 : Y移動　2 : X移動　
		/// 3: 底面移動　4: 天面移動
		/// </summary>
		/// <param name="viewport">対象のビューポート。</param>
		/// <param name="cornerFlag"> GetCylinderHalfEdgePoints で求めた各点が選択範囲内にあるかどうかのフラグ。</param>
		/// <returns>伸縮タイプの一覧。</returns>
		private Int32Collection GetStretchType(Viewport viewport, bool[] cornerFlag)
		{
			Int32Collection stretchTypes = new Int32Collection();

			// With fewer than six flags there is nothing to match, so the empty list makes Stretch
			// do nothing.
			if (cornerFlag.Length < 6)
			{
				return stretchTypes;
			}

			// 底面
			if (cornerFlag[0] && cornerFlag[1] && cornerFlag[2])
			{
				stretchTypes.Add(3);
			}
			// 天面
			else if (cornerFlag[3] && cornerFlag[4] && cornerFlag[5])
			{
				stretchTypes.Add(4);
			}

		    // The radial types are considered only when no face was fully selected.
		    if (stretchTypes.Count == 0)
			{
				Math.Point thisNormal = Normal;
				Math.Point trgNormal = viewport.Normal;
				// The angle is 90 minus the angle between the view normal and the axis. Example:
				// axis along the view direction gives 90 and no radial stretch; axis lying in the
				// view plane gives 0 and allows it; only -45 to 45 passes.
				double angle = 90D - trgNormal.Angle(thisNormal);

				if (angle > -45 && angle < 45)
				{
					// 直径移動
					if (cornerFlag[0] && cornerFlag[3])
					{
						stretchTypes.Add(0);
					}

					// Y方向
					if (cornerFlag[1] && cornerFlag[4])
					{
						stretchTypes.Add(1);
					}

					// X方向
					if (cornerFlag[2] && cornerFlag[5])
					{
						stretchTypes.Add(2);
					}
				}
			}

			return stretchTypes;
		}

		/// <summary>
		/// 円筒の伸縮を実行します。
		/// </summary>
		/// <param name="arg"> 伸縮の設定。</param>
		/// <param name="solid"> GetCylinderHalfEdgePoints で求めた半円柱の底面と天面の点群。</param>
		/// <param name="stretchTypes"> 伸縮タイプ。 0 : 直径移動 1 : Y移動　2 : X移動　3: 底面移動　4: 天面移動</param>
		private void CylinderHalfStretch(StretchArg arg, PointArray solid, Int32Collection stretchTypes)
		{
			// Directions from every selected type are summed: valueVec collects the radial
			// directions and distanceVec the axial ones, and each sum is normalized before it is
			// used.
			Math.Point valueVec = Math.Point.Empty;
			Math.Point distanceVec = Math.Point.Empty;

			if (stretchTypes.Contains(0))
			{   // 直径
				// solid[0] のものはどれにしても上段
				Math.Point vecTemp	= solid[0] - primitive.ShapeOfLower.Center;
				Math.Point vec = vecTemp.UnitVector();
				valueVec += vec;
			}

			if (stretchTypes.Contains(1))
			{   // Y方向
				// Y movement uses the negative of the arc's Vector and X movement the positive,
				// matching the left and right edge points that triggered them.
				valueVec -= primitive.ShapeOfLower.Vector;
			}
			
			if (stretchTypes.Contains(2))
			{	// X方向
				valueVec += primitive.ShapeOfLower.Vector;
			}

			if (stretchTypes.Contains(3))
			{	// 底面移動
				// The lower face moves against the lower normal and the upper face along the upper
				// normal, so a positive stretch value in either direction makes the solid deeper.
				distanceVec -= primitive.ShapeOfLower.Normal;
			}
			
			if (stretchTypes.Contains(4))
			{	// 天面移動
				distanceVec += primitive.ShapeOfUpper.Normal;
			}

			// 直径、Y方向、X方向
			if (stretchTypes.Contains(0) || stretchTypes.Contains(1) || stretchTypes.Contains(2))
			{
				valueVec = valueVec.UnitVector();

				// The stretch is halved because the diameter grows by the full value while only
				// the radius is stored. Example: radius 10 and stretch 4 give value 2 and a new
				// radius of 12.
				double value = arg.GetStretchValue(valueVec) * 0.5;

				double newRadius = Radius + value;

				if (newRadius < 0.01)
				{
					// A radius under 0.01 deletes the entity and returns at once, so any axial
					// stretch in the same call is skipped; 0.01 is also the limit CheckParameters
					// reports.
					Delete();
					return;
				}
				else
				{
					double offset = Radius - newRadius;
					// The center moves opposite to the radius change along the stretch direction
					// so the far edge stays put. Example: radius 10→12 gives offset -2, the center
					// moves 2 along valueVec, and the edge at center−10·valueVec remains at the
					// same place.
					Math.Point offsetVec = valueVec * offset;
					offsetVec.Round();
					primitive.ShapeOfLower.Center -= offsetVec;
					newRadius = Calc.Round(newRadius);
					primitive.ShapeOfLower.Radius = newRadius;
				}			
			}
			
			// 底面移動、天面移動
			if (stretchTypes.Contains(3) || stretchTypes.Contains(4))
			{
				distanceVec = distanceVec.UnitVector();
				double offset = arg.GetStretchValue(distanceVec);
				// Depth here still returns the old value because the primitive has not been
				// written yet. Example: depth 10 and a stretch of 3 give newDepth 13.
				double newDepth = Depth + offset;

				if (newDepth < 0.01)
				{
					// A depth under 0.01 deletes the entity; the else then skips the depth write.
					Delete();
				}
				else
				{
					if (stretchTypes.Contains(3))
					{
						// Moving the lower face shifts the lower center by Normal·(old − new) so
						// the upper face stays fixed. Example: depth 10→13 moves the lower center
						// 3 against Normal. Writing primitive.Depth directly bypasses the Depth
						// setter's base-point preservation.
						Math.Point centerVec = Normal * (Depth - newDepth);
						centerVec.Round();
						primitive.ShapeOfLower.Center += centerVec;
					}

				    newDepth = Calc.Round(newDepth);
				    primitive.Depth = newDepth;
				}
			}
		}
		
		// ---------------------------------------------------------------------
		// IEntityBase
		// ---------------------------------------------------------------------

		/// <summary>
		/// 半円柱クラスを返します。
		/// </summary>
		public override string EntityType
		{
			get
			{
				// This fixed string is the type name the rest of the program sees for this entity.
				return "General.CylinderHalf.CylinderHalf";
			}
		}

		// ---------------------------------------------------------------------
		// ICommonEntity
		// ---------------------------------------------------------------------

		/// <summary>
		/// 新規の DbEntity クラスを生成し、
		/// 当該オブジェクトの内容をこの新規生成オブジェクトの内容にコピーして返します。
		/// </summary>
		/// <returns>当該オブジェクトのコピー。</returns>
		public override DbEntity Clone()
		{
			// A fresh instance is filled through Copy, so Clone and Copy always transfer the same
			// state.
			CylinderHalf newObject = new CylinderHalf();
			newObject.Copy(this);
			return newObject;
		}

		/// <summary>
		/// 入力された DbEntity クラスのコピー元オブジェクトの内容をを当該オブジェクトにコピーします。
		/// </summary>
		/// <param name="sourceEntity"> コピーされている DbEntity クラス。</param>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
			// The primitive and ArrangeBaseID are copied only from another CylinderHalf; any other
			// source transfers just the base-class state.
			if (sourceEntity is CylinderHalf sourceObject)
			{
				primitive.Copy(sourceObject.primitive);
				arrangeBaseID = sourceObject.arrangeBaseID;
			}
		}

		/// <summary>
		/// ディクショナリファイルから実体オブジェクトの状態を取得します。
		/// </summary>
		public override void Read(DictionaryReader reader)
		{
			// The base floor name is read before base.Read here but written after base.Write; the
			// key strings "BaseFloorName" and "ArrangeBaseID" and the empty primitive prefix must
			// match between Read and Write.
			string value = null;
			reader.ReadString("BaseFloorName", ref value);
			baseFloor = value;
			base.Read(reader);
			primitive.Read(reader, "");
			reader.ReadInt32("ArrangeBaseID", ref arrangeBaseID);
		}

		/// <summary>
		/// 現在の実体オブジェクトをディクショナリファイルへ保存します。
		///  親クラスの保存も行います
		/// </summary>
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);
			primitive.Write(writer, "");
			writer.WriteString("BaseFloorName", baseFloor);
			writer.WriteInt32("ArrangeBaseID", arrangeBaseID);
		}

		/// <summary>
		/// パラメータの名称に対応する値を文字列で取得します。
		/// </summary>
		/// <param name="name"> 値を取得するパラメータの名称。</param>
		/// <param name="value"> 取得した値。</param>
		/// <returns>名称に対応する値を取得できた場合は true。</returns>
		public override bool GetParameter(string name, ref string value)
		{
			// Base-class names are tried first, so an inherited parameter with the same name hides
			// the one below. Names here are compared after StringConvert.GetParameterName, whereas
			// SetParameter compares the raw name.
			if (base.GetParameter(name, ref value))
			{
				return true;
			}
			
			string parameterName = StringConvert.GetParameterName(name);
			if (parameterName == "Normal")
			{
				Math.Point result = Normal;
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "Vector")
			{
				Math.Point result = Vector;
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "YVector")
			{
				Math.Point result = YVector;
				value = result.ToString();
				return true;
			}
	
			if (parameterName == "PenColor")
			{
				short result = PenColor;
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "PenWidth")
			{
				short result = PenWidth;
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "PenPattern")
			{
				short result = PenPattern;
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "HatchStyleType")
			{
				short result = HatchStyleType;
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "HatchPitch")
			{
				float result = HatchPitch;
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "HatchWidth")
			{
				short result = HatchWidth;
				value = result.ToString();
				return true;
			} 
	
			if (parameterName == "Paint")
			{
				// The flags are cast to int and back to PaintFlags, so the text is the enum's
				// ToString name, which SetParameter parses back with ToEnum.
				int result = (int)Paint;
				value = ((PaintFlags)result).ToString();
				return true;
			}
			
			if (parameterName == "CGColor")
			{
				uint result = CGColor;
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "Diameter")
			{
				// Sizes are rounded with RoundEntity before being turned into text, the same
				// rounding the setters use on input.
				double result = Calc.RoundEntity(Diameter);
				value = result.ToString();
				return true;
			}

			if (parameterName == "Radius")
			{
				double result = Calc.RoundEntity(Radius);
				value = result.ToString();
				return true;
			} 
	
			if (parameterName == "Depth")
			{
				double result = Calc.RoundEntity(Depth);
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "HideShapeOfLower")
			{
				bool result = HideShapeOfLower;
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "HideShapeOfUpper")
			{
				bool result = HideShapeOfUpper;
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "HideShapeOfSide")
			{
				bool result = HideShapeOfSide;
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "ArrangeBaseOfCylinder")
			{
				// The public name "ArrangeBaseOfCylinder" maps to the ArrangeBaseID property;
				// SetParameter and the property lists use the same name.
				int result = ArrangeBaseID;
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "BasePoint")
			{
				Math.Point result = BasePoint;
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "CenterPoint")
			{
				Math.Point result = CenterPoint;
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "CenterPointOfLower")
			{
				Math.Point result = CenterPointOfLower;
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "RightPointOfLower")
			{
				Math.Point result = RightPointOfLower;
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "TopPointOfLower")
			{
				Math.Point result = TopPointOfLower;
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "LeftPointOfLower")
			{
				Math.Point result = LeftPointOfLower;
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "RightTopPointOfLower")
			{
				Math.Point result = RightTopPointOfLower;
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "LeftTopPointOfLower")
			{
				Math.Point result = LeftTopPointOfLower;
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "CenterPointOfUpper")
			{
				Math.Point result = CenterPointOfUpper;
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "RightPointOfUpper")
			{
				Math.Point result = RightPointOfUpper;
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "TopPointOfUpper")
			{
				Math.Point result = TopPointOfUpper;
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "LeftPointOfUpper")
			{
				Math.Point result = LeftPointOfUpper;
				value = result.ToString();
				return true;
			}

			if (parameterName == "RightTopPointOfUpper")
			{
				Math.Point result = RightTopPointOfUpper;
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "LeftTopPointOfUpper")
			{
				Math.Point result = LeftTopPointOfUpper;
				value = result.ToString();
				return true;
			}

			// Bracket values 0 and 1 are parsed from the full name for every name reaching this
			// point; only the OnLine names below use them, and only OnLineRidge uses the second
			// one.
			double parameterBracketToDouble = StringConvert.GetParameterBracketToDouble(name, 0);
			double parameterBracketToDouble2 = StringConvert.GetParameterBracketToDouble(name, 1);
			
			if (parameterName == "OnLineCenterOfUpper")
			{
				Math.Point result = get_OnLineCenterOfUpper(parameterBracketToDouble);
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "OnLineCenterOfLower")
			{
				Math.Point result = get_OnLineCenterOfLower(parameterBracketToDouble);
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "OnLineOfUpper")
			{
				Math.Point result = get_OnLineCircumOfUpper(parameterBracketToDouble);
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "OnLineOfLower")
			{
				Math.Point result = get_OnLineCircumOfLower(parameterBracketToDouble);
				value = result.ToString();
				return true;
			}
			
			if (parameterName == "OnLineRidge")
			{
				// The ridge point uses the first bracket value as the angle and the second as the
				// interpolater, the same order as the indexer.
				Math.Point result = this[parameterBracketToDouble, parameterBracketToDouble2];
				value = result.ToString();
				return true;
			}

			// An unknown name returns false and leaves value as it was, so callers such as
			// MeasureMove can stop.
			return false;
		}

		/// <summary>
		/// パラメータの名称に対応する値を設定します。
		/// </summary>
		/// <param name="name"> 値の設定を行うパラメータの名称。</param>
		/// <param name="value"> 値の設定値。</param>
		/// <returns>名称に対応する値を設定できた場合は true。</returns>
		public override bool SetParameter(string name, string value)
		{
			// Each value goes through the public property setter, so Backup, rounding and the
			// unchanged-value checks all apply; derived points such as YVector or the edge points
			// are not settable and return false.
			if (base.SetParameter(name, value))
			{
				return true;
			}
		
			if (name == "Normal")
			{
				Math.Point normal = Math.Point.Parse(value);
				Normal = normal;
				return true;
			}
			
			if (name == "Vector")
			{
				Math.Point vector = Math.Point.Parse(value);
				Vector = vector;
				return true;
			}
	
			if (name == "PenColor")
			{
				short penColor = StringConvert.ToInt16(value);
				PenColor = penColor;
				return true;
			}
			
			if (name == "PenWidth")
			{
				short penWidth = StringConvert.ToInt16(value);
				PenWidth = penWidth;
				return true;
			}
		
			if (name == "PenPattern")
			{
				short penPattern = StringConvert.ToInt16(value);
				PenPattern = penPattern;
				return true;
			}
			
			if (name == "HatchStyleType")
			{
				short hatchStyleType = StringConvert.ToInt16(value);
				HatchStyleType = hatchStyleType;
				return true;
			}

			if (name == "HatchPitch")
			{
				float hatchPitch = StringConvert.ToSingle(value);
				HatchPitch = hatchPitch;
				return true;
			}

			if (name == "HatchWidth")
			{
				short hatchWidth = StringConvert.ToInt16(value);
				HatchWidth = hatchWidth;
				return true;
			}

			if (name == "Paint")
			{
				PaintFlags paint = StringConvert.ToEnum<PaintFlags>(value);
				Paint = paint;
				return true;
			}
	
			if (name == "CGColor")
			{
				uint cgColor = StringConvert.ToUInt32(value);
				CGColor = cgColor;
				return true;
			}

			if (name == "Diameter")
			{
				double diameter = StringConvert.ToDouble(value);
				Diameter = diameter;
				return true;
			}
			
			if (name == "Radius")
			{
				double radius = StringConvert.ToDouble(value);
				Radius = radius;
				return true;
			}
			
			if (name == "Depth")
			{
				double depth = StringConvert.ToDouble(value);
				Depth = depth;
				return true;
			}
		
			if (name == "HideShapeOfLower")
			{
				bool hideShapeOfLower = StringConvert.ToBoolean(value);
				HideShapeOfLower = hideShapeOfLower;
				return true;
			}
			
			if (name == "HideShapeOfUpper")
			{
				bool hideShapeOfUpper = StringConvert.ToBoolean(value);
				HideShapeOfUpper = hideShapeOfUpper;
				return true;
			}
			
			if (name == "HideShapeOfSide")
			{
				bool hideShapeOfSide = StringConvert.ToBoolean(value);
				HideShapeOfSide = hideShapeOfSide;
				return true;
			}
			
			if (name == "ArrangeBaseOfCylinder")
			{
				int arrangeBase = StringConvert.ToInt32(value);
				ArrangeBaseID = arrangeBase;
				return true;
			}
			
			if (name == "BasePoint")
			{
				Math.Point basePoint = Math.Point.Parse(value);
				// BasePoint and the two centers all move the solid through the BasePoint setter,
				// so none of them changes depth or radius.
				BasePoint = basePoint;
				return true;
			}
			
			if (name == "CenterPointOfLower")
			{
				Math.Point centerPointOfLower = Math.Point.Parse(value);
				CenterPointOfLower = centerPointOfLower;
				return true;
			}
			
			if (name == "CenterPointOfUpper")
			{
				Math.Point centerPointOfUpper = Math.Point.Parse(value);
				CenterPointOfUpper = centerPointOfUpper;
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// パラメータの値が正しいか検証します。
		/// </summary>
		/// <param name="errs">エラーメッセージの追加先。</param>
		/// <returns>正しい場合は true。</returns>
		public override bool CheckParameters(StringCollection errs)
		{
			bool result = true;
			// Both limits are 0.01, the same threshold at which stretching deletes the entity.
			// When errs is null the check still runs and only the result is returned.
			if (Radius < 0.01)
			{
				result = false;
				if (errs != null)
				{
					errs.Add("直径、もしくは半径に0以下の数値は指定できません");
				}
			}
			if (Depth < 0.01)
			{
				result = false;
				if (errs != null)
				{
					errs.Add("高さに0以下の数値は指定できません");
				}
			}
			return result;
		}

		/// <summary>
		/// パラメータ編集で編集設定可能な名称を返します。
		/// </summary>
		/// <returns>パラメータ編集で編集設定可能な名称の一覧。</returns>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			// The parameter-link list offers the two centers but not BasePoint, Normal or Vector,
			// whereas GetPropertyIDs offers BasePoint, Normal and Vector and not the centers.
			StringCollection group = base.GetParameterNamesOfParameterLink();
			group.Add("Design.PenColor");
			group.Add("Design.PenWidth");
			group.Add("Design.PenPattern");
			group.Add("Design.HatchStyleType");
			group.Add("Design.HatchPitch");
			group.Add("Design.HatchWidth");
			group.Add("Design.Paint");
			group.Add("Design.CGColor");
			group.Add("Shape.Diameter");
			group.Add("Shape.Radius");
			group.Add("Shape.Depth");
			group.Add("Display.HideShapeOfLower");
			group.Add("Display.HideShapeOfUpper");
			group.Add("Display.HideShapeOfSide");
			group.Add("Geometry.ArrangeBaseOfCylinder");
			group.Add("Geometry.CenterPointOfLower");
			group.Add("Geometry.CenterPointOfUpper");
			return group;
		}

		/// <summary>
		/// プロパティ編集で編集設定可能なプロパティ名称を返します。
		/// </summary>
		/// <param name="arg">プロパティ名称の取得設定。</param>
		/// <returns> 半円柱クラスでプロパティ編集で編集設定可能なプロパティ名称の一覧。</returns>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			StringCollection group = base.GetPropertyIDs(arg);
			group.Add("Design.PenColor");
			group.Add("Design.PenWidth");
			group.Add("Design.PenPattern");
			group.Add("Design.HatchStyleType");
			group.Add("Design.HatchPitch");
			group.Add("Design.HatchWidth");
			group.Add("Design.Paint");
			group.Add("Design.CGColor");
			group.Add("Shape.Diameter");
			group.Add("Shape.Radius");
			group.Add("Shape.Depth");
			group.Add("Display.HideShapeOfLower");
			group.Add("Display.HideShapeOfUpper");
			group.Add("Display.HideShapeOfSide");
			group.Add("Geometry.ArrangeBaseOfCylinder");
			group.Add("Geometry.BasePoint");
			group.Add("Geometry.Normal");
			group.Add("Geometry.Vector");
			return group;
		}

		/// <summary>
		/// プロパティ名称から、その状態を取得します。
		/// </summary>
		/// <param name="propertyID">プロパティ名称。</param>
		/// <returns> プロパティの状態。</returns>
		public override DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			DbEntity.PropertyState result = base.GetPropertyState(propertyID);
			// Only IDs the base class leaves as None are decided here; any other state from the
			// base wins.
			if (result == DbEntity.PropertyState.None)
			{
				if (propertyID == "Design.PenColor")
				{
					result = DbEntity.PropertyState.Normal;
				}
				else
				{
					if (propertyID == "Design.PenWidth")
					{
						result = DbEntity.PropertyState.Normal;
					}
					else
					{
						if (propertyID == "Design.PenPattern")
						{
							result = DbEntity.PropertyState.Normal;
						}
						else
						{
							if (propertyID == "Design.HatchStyleType")
							{
								result = DbEntity.PropertyState.Normal;
							}
							else
							{
								if (propertyID == "Design.HatchPitch")
								{
									DbEntity.PropertyState pitchState;
									// Pitch and width are read-only while HatchStyleType is 0 or
									// less, because there is no hatch for them to apply to.
									if (HatchStyleType <= 0)
									{
										pitchState = DbEntity.PropertyState.ReadOnly;
									}
									else
									{
										pitchState = DbEntity.PropertyState.Normal;
									}
									result = pitchState;
								}
								else
								{
									if (propertyID == "Design.HatchWidth")
									{
										DbEntity.PropertyState widthState;
										if (HatchStyleType <= 0)
										{
											widthState = DbEntity.PropertyState.ReadOnly;
										}
										else
										{
											widthState = DbEntity.PropertyState.Normal;
										}
										result = widthState;
									}
									else
									{
										if (propertyID == "Design.Paint")
										{
											result = DbEntity.PropertyState.Normal;
										}
										else
										{
											if (propertyID == "Design.CGColor")
											{
												result = DbEntity.PropertyState.Normal;
											}
											else
											{
												if (propertyID == "Shape.Diameter")
												{
													result = DbEntity.PropertyState.Normal;
												}
												else
												{
													if (propertyID == "Shape.Radius")
													{
														result = DbEntity.PropertyState.Normal;
													}
													else
													{
														if (propertyID == "Shape.Depth")
														{
															result = DbEntity.PropertyState.Normal;
														}
														else
														{
															if (propertyID == "Display.HideShapeOfLower")
															{
																result = DbEntity.PropertyState.Normal;
															}
															else
															{
																if (propertyID == "Display.HideShapeOfUpper")
																{
																	result = DbEntity.PropertyState.Normal;
																}
																else
																{
																	if (propertyID == "Display.HideShapeOfSide")
																	{
																		result = DbEntity.PropertyState.Normal;
																	}
																	else
																	{
																		if (propertyID == "Geometry.ArrangeBaseOfCylinder")
																		{
																			result = DbEntity.PropertyState.Normal;
																		}
																		else
																		{
																			if (propertyID == "Geometry.BasePoint")
																			{
																				result = DbEntity.PropertyState.Normal;
																			}
																			else
																			{
																				if (propertyID == "Geometry.Normal")
																				{
																					// Normal and Vector are shown as read-only in the
																					// property editor, although SetParameter still
																					// accepts them by name.
																					result = DbEntity.PropertyState.ReadOnly;
																				}
																				else
																				{
																					DbEntity.PropertyState vectorState;
																					if (!(propertyID == "Geometry.Vector"))
																					{
																						// Any ID not listed keeps the base result, which is
																						// None at this point.
																						vectorState = result;
																					}
																					else
																					{
																						vectorState = DbEntity.PropertyState.ReadOnly;
																					}
																						
																					result = vectorState;
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// 描画用実体オブジェクトを作成、取得します。
		/// </summary>
		/// <param name="drawingSurface">描画装置の抽象クラス。</param>
		/// <returns>描画用の実体オブジェクト。作成できない場合は null。</returns>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			DrawEntity drawEntity = base.CreateBasicDrawEntity(drawingSurface);
			if (drawEntity == null)
			{
				return null;
			}
			
			Primitive  primitive = this.primitive;
			bool created = false;
			// Forced painting in comparison mode and the check color are both applied to a clone,
			// so the stored primitive never changes; the created flag makes sure at most one clone
			// is made when both apply.
			if (DrawingsComparison && primitive.Paint == PaintFlags.None)
			{
				created = true;
				primitive = primitive.Clone();
				primitive.Paint = PaintFlags.Paint;
			}

			if (CheckMode)
			{
				if (!created)
				{
					primitive = primitive.Clone();
				}
				Color checkColor = GetDisplayCheckColor();
				primitive.SetPenColor(checkColor);
			}

			primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			return drawEntity;
		}

		/// <summary>
		/// 検索点オブジェクトを作成、取得します。
		/// </summary>
		/// <param name="drawingSurface">描画装置。</param>
		/// <returns> 下面・上面の中心、端点、中心点、中心線、外周、及び稜線を含んだ検索点。</returns>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			SearchPoints searchPoints = new SearchPoints();
			// Each search point name is also a GetParameter key, so a snapped point can be read
			// back by name, as MeasureMove does.
			searchPoints.AddPoint("CenterPointOfLower", CenterPointOfLower, drawingSurface);
			searchPoints.AddPoint("RightPointOfLower", RightPointOfLower, drawingSurface);
			searchPoints.AddPoint("LeftPointOfLower", LeftPointOfLower, drawingSurface);
			searchPoints.AddPoint("TopPointOfLower", TopPointOfLower, drawingSurface);
			searchPoints.AddPoint("RightTopPointOfLower", RightTopPointOfLower, drawingSurface);
			searchPoints.AddPoint("LeftTopPointOfLower", LeftTopPointOfLower, drawingSurface);
			searchPoints.AddPoint("CenterPointOfUpper", CenterPointOfUpper, drawingSurface);
			searchPoints.AddPoint("RightPointOfUpper", RightPointOfUpper, drawingSurface);
			searchPoints.AddPoint("LeftPointOfUpper", LeftPointOfUpper, drawingSurface);
			searchPoints.AddPoint("TopPointOfUpper", TopPointOfUpper, drawingSurface);
			searchPoints.AddPoint("RightTopPointOfUpper", RightTopPointOfUpper, drawingSurface);
			searchPoints.AddPoint("LeftTopPointOfUpper", LeftTopPointOfUpper, drawingSurface);
			searchPoints.AddPoint("CenterPoint", CenterPoint, drawingSurface);
			searchPoints.AddOnLine("OnLineCenterOfLower", primitive.CenterLineOfLower, drawingSurface);
			searchPoints.AddOnLine("OnLineCenterOfUpper", primitive.CenterLineOfUpper, drawingSurface);
			searchPoints.AddOnLine("OnLineOfLower", primitive.ShapeOfLower, drawingSurface);
			searchPoints.AddOnLine("OnLineOfUpper", primitive.ShapeOfUpper, drawingSurface);

			Math.Point vector = Vector;
			// With a surface, the axis-perpendicular direction is computed in view space as in
			// GetCylinderHalfEdgePoints; without one, the arc's Vector is used instead.
			if (drawingSurface != null)
			{
				vector = (Normal * drawingSurface.TransformMatrix).Vertical();
				vector *= drawingSurface.TransformReverseMatrix;
			}
			Math.Point point = vector + primitive.ShapeOfLower.Center;
			double angle3 = primitive.ShapeOfLower.GetAngle(point);
			// The angle of that direction on the lower arc and its opposite are normalized to
			// 0–360, and whichever is at most 180 names the extra ridge line. Example: 270 gives
			// 90; 30 stays 30.
			angle3 = Angle.Revise360(angle3);
			double angle2 = Angle.Revise360(angle3 + 180D);
			angle3 = Calc.Round(angle3);
			angle2 = Calc.Round(angle2);
			
			if (angle3 <= 180d)
			{
				Math.Point point2 = get_OnLineCircumOfUpper(angle3);
				Math.Point p = get_OnLineCircumOfLower(angle3);
				Math.Line line = new Math.Line(p, point2);
				searchPoints.AddOnLine(PrmName.get_OnLineRidges(angle3), line, drawingSurface);
			}
			else
			{
				Math.Point point2 = get_OnLineCircumOfUpper(angle2);
				Math.Point p = get_OnLineCircumOfLower(angle2);
				Math.Line line = new Math.Line(p, point2);
				searchPoints.AddOnLine(PrmName.get_OnLineRidges(angle2), line, drawingSurface);
			}
			
			// Ridge lines at 0 and 180 degrees are always added in addition to the view-dependent
			// one.
			Math.Point point4 = get_OnLineCircumOfUpper(0d);
			Math.Point point3 = get_OnLineCircumOfLower(0d);
			Math.Line line2 = new Math.Line(point3, point4);
			searchPoints.AddOnLine(PrmName.get_OnLineRidges(0d), line2, drawingSurface);
			
			Math.Point point5 = get_OnLineCircumOfUpper(180d);
			Math.Point point6 = get_OnLineCircumOfLower(180d);
			Math.Line line3 = new Math.Line(point6, point5);
			searchPoints.AddOnLine(PrmName.get_OnLineRidges(180d), line3, drawingSurface);
			return searchPoints;
		}

		/// <summary>
		/// トラッカーオブジェクトを作成、取得します。
		/// </summary>
		/// <param name="drawingSurface">描画装置。</param>
		/// <returns> 下面の半径修正、上面・下面中心の軸方向修正、回転及び移動のトラッカー。</returns>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			Trackers trackers = new Trackers();
			// The surface is used immediately, so it must not be null. A near-zero view-space Z of
			// the normal takes the first branch, which places the two radius trackers at the lower
			// center ± Radius along the view-perpendicular direction.
			Math.Point transformedNormal = Normal * drawingSurface.TransformMatrix;
			if ( Calc.IsNearZero(transformedNormal.Z))
			{
				Math.Point v = transformedNormal.Vertical() * drawingSurface.TransformReverseMatrix;

				Math.Point vectorTemp1 = v * Radius;
				Math.Point point0 = CenterPointOfLower - vectorTemp1;

				Math.Point vectorTemp2 = v * Radius;
				Math.Point point1 = CenterPointOfLower + vectorTemp2;

				Math.Point trgPoint = -v;
				Math.Point fromPoint = Normal;
				Math.Point trgPoint2 = CenterPointOfLower;
				string prmName = "LeftPointOfLower";
				Tracker tracker3 = base.CreateModifyRadiusOfCircleTracker(drawingSurface, prmName, point0, trgPoint2, fromPoint, trgPoint, Radius, true, false);
				trackers.Add(tracker3);
				Math.Point trgPoint3 = v;
				Math.Point fromPoint2 = Normal;
				Math.Point trgPoint4 = CenterPointOfLower;
				string prmName2 = "RightPointOfLower";
				Tracker tracker4 = base.CreateModifyRadiusOfCircleTracker(drawingSurface, prmName2, point1, trgPoint4, fromPoint2, trgPoint3, Radius, true, false);
				trackers.Add(tracker4);
			}
			else
			{
				// Otherwise three radius trackers sit at the stored top, left and right edge
				// points, each dragged along YVector, −Vector or Vector respectively.
				Math.Point fromPoint3 = YVector;
				Math.Point fromPoint4 = Normal;
				Math.Point trgPoint5 = CenterPointOfLower;
				Math.Point trgPoint6 = TopPointOfLower;
				string prmName3 = "TopPointOfLower";
				Tracker tracker5 = base.CreateModifyRadiusOfCircleTracker(drawingSurface, prmName3, trgPoint6, trgPoint5, fromPoint4, fromPoint3, Radius, true, true);
				trackers.Add(tracker5);
				Math.Point trgPoint7 = Vector * -1.0;
				Math.Point fromPoint5 = Normal;
				Math.Point trgPoint8 = CenterPointOfLower;
				Math.Point trgPoint9 = LeftPointOfLower;
				string prmName4 = "LeftPointOfLower";
				Tracker tracker6 = base.CreateModifyRadiusOfCircleTracker(drawingSurface, prmName4, trgPoint9, trgPoint8, fromPoint5, trgPoint7, Radius);
				trackers.Add(tracker6);
				Math.Point trgPoint10 = Vector;
				Math.Point fromPoint6 = Normal;
				Math.Point trgPoint11 = CenterPointOfLower;
				Math.Point trgPoint12 = RightPointOfLower;
				string prmName5 = "RightPointOfLower";
				Tracker tracker7 = base.CreateModifyRadiusOfCircleTracker(drawingSurface, prmName5, trgPoint12, trgPoint11, fromPoint6, trgPoint10, Radius);
				trackers.Add(tracker7);
			}
			
			Math.Point fromAxis = Normal;
			Math.Point baseLine = CenterPointOfUpper;
			Math.Point point3 = CenterPointOfUpper;

			// The upper-center tracker drags along +Normal and the lower-center tracker along
			// −Normal; both names reach ModifyOnAxis, which changes depth.
			Tracker tracker8 = base.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", point3, baseLine, fromAxis);
			trackers.Add(tracker8);
			Math.Point baseLine2 = Normal * -1.0;
			Math.Point baseLine3 = CenterPointOfLower;
			Math.Point point4 = CenterPointOfLower;
			Tracker tracker9 = base.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLower", point4, baseLine3, baseLine2);
			trackers.Add(tracker9);
			Math.Point vector = Vector;
			Math.Point normal = Normal;
			Math.Point basePoint = BasePoint;
			// Rotate and move trackers both sit at BasePoint, so they follow ArrangeBaseID.
			Tracker tracker10 = base.CreateRotateTracker(drawingSurface, basePoint, base.GetRotateTrackerAngle(normal, vector, null));
			trackers.Add(tracker10);
			Math.Point basePoint2 = BasePoint;
			Tracker tracker11 = base.CreateMoveTracker(drawingSurface, basePoint2);
			trackers.Add(tracker11);

			return trackers;
		}

		/// <summary>
		/// 隠線環境オブジェクトを作成、取得します。
		/// </summary>
		/// <param name="drawingSurface"> 描画装置。</param>
		/// <param name="gap">隠線計算偏差。</param>
		/// <returns> 隠線処理用の実体オブジェクト。作成できない場合は null。</returns>
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
		{
			HiddenEntity hiddenEntity = base.CreateBasicHiddenEntity(drawingSurface, gap);
			if (hiddenEntity == null)
			{
				return null;
			}

			// Hidden-line items come straight from the stored primitive; a null base entity
			// returns null before that.
			primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
			return hiddenEntity;
		}

		/// <summary>
		///  シェーディングオブジェクトを作成、取得します。
		/// </summary>
		/// <param name="shadingDocument">レンダリング装置。</param>
		/// <returns> シェーディング用の実体オブジェクト。作成できない場合は null。</returns>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			ShadingEntity shadingEntity = base.CreateBasicShadingEntity(shadingDocument);
			if (shadingEntity == null)
			{
				return null;
			}
			if (CheckMode)
			{
				// In check mode the check color is set on a clone so the stored CG color is
				// unchanged.
				Primitive primitive = this.primitive.Clone();
				Color checkColor = GetDisplayCheckColor();
				primitive.SetCGColor(checkColor);
				primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
			}
			else
			{
				this.primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
			}

			return shadingEntity;
		}

		/// <summary>
		/// ボックスを取得します。
		/// </summary>
		/// <returns> オブジェクトを囲む直方体。</returns>
		public override Box GetBoundingBox()
		{
			Box boundingBox = primitive.GetBoundingBox();
			return boundingBox;
		}
		
		// ---------------------------------------------------------------------
		// I3DEntity
		// ---------------------------------------------------------------------

		/// <summary>
		/// 基点がビューポートのクリップボックスと交差している時は True を返します。
		/// </summary>
		/// <param name="clipBox">判定するクリップボックス。</param>
		public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
		{
			Math.Point basePoint = BasePoint;
			// Only the base point is tested, so a solid whose base point lies outside the box is
			// not reported even if its body crosses the box.
			bool result = clipBox.Intersects(basePoint);
			return result;
		}

		// ---------------------------------------------------------------------
		// IEntity
		// ---------------------------------------------------------------------

		/// <summary>
		/// 与えられた実体オブジェクトの形状が当該オブジェクトとほぼ同じならば
		/// true、それ以外の場合は false を返します。
		/// </summary>
		/// <param name="entity">評価する対象となる実在オブジェクト。</param>
		/// <returns>形状がほぼ同じかどうか。</returns>
		public override bool IsNearShape(Entity entity)
		{
			if (!(entity is CylinderHalf typedEntity))
			{
				return false;
			}

			ValleLia.Primitives.CylinderHalf primitive = this.primitive;
			ValleLia.Primitives.CylinderHalf typedPrimitive = typedEntity.primitive;
			// External entities are compared after moving a clone by ExternalBasePoint, so both
			// sides are in the same coordinates while the stored primitives stay unchanged; the
			// tolerance is 0.001.
			if (IsExternal)
			{
				primitive = (ValleLia.Primitives.CylinderHalf)primitive.Clone();
				Math.Point naibuCenter = ExternalBasePoint;
				primitive.Move(naibuCenter);
			}
			if (typedEntity.IsExternal)
			{
				typedPrimitive = (ValleLia.Primitives.CylinderHalf)typedPrimitive.Clone();
				Math.Point naibuCenter = typedEntity.ExternalBasePoint;
				typedPrimitive.Move(naibuCenter);
			}

			if (!primitive.IsNear(typedPrimitive, 0.001))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 実在オブジェクトの法線ベクトル（単位ベクトル）を取得します。
		/// </summary>
		/// <returns>法線ベクトル(単位ベクトル)。</returns>
		public override Math.Point GetInterferenceNormal()
		{
			return Normal;
		}

		/// <summary>
		/// 実在オブジェクトの方向ベクトル（単位ベクトル）を取得します。
		/// </summary>
		/// <returns>方向ベクトル(単位ベクトル)。</returns>
		public override Math.Point GetInterferenceVector()
		{
			return Vector;
		}

		// ---------------------------------------------------------------------
		// IMove
		// ---------------------------------------------------------------------

		/// <summary>
		/// 移動設定を行います。
		/// </summary>
		/// <param name="arg">移動設定 の各種設定。</param>
		public virtual void Move(MoveArg arg)
		{
			Backup();
			// A move translates the primitive directly and ignores ArrangeBaseID.
			primitive.Move(arg.MoveVector);
		}

		// ---------------------------------------------------------------------
		// IRotate
		// ---------------------------------------------------------------------

		/// <summary>
		/// 回転を行います。
		/// </summary>
		/// <param name="arg">回転設定を行った時の基点と変位行列マトリックス。</param>
		public virtual void Rotate(RotateArg arg)
		{
			Backup();
			// Rotation is about the given base point: shift it to the origin, rotate, shift back.
			// Example: base (10,0,0) and 180° about Z take (11,0,0) to (1,0,0), then (-1,0,0),
			// then (9,0,0).
			Math.Point basePoint = -arg.BasePoint;
			primitive.Move(basePoint);
			primitive.Rotate(arg.RotateMatrix);
			primitive.Move(arg.BasePoint);
		}

		// ---------------------------------------------------------------------
		// IScale
		// ---------------------------------------------------------------------

		/// <summary>
		/// 拡大倍率設定を行います。
		/// </summary>
		/// <param name="arg"> 拡大倍率設定 を行った時の基点と倍率。</param>
		public virtual void Scale(ScaleArg arg)
		{
			Backup();
			// Scaling uses the same shift-apply-shift order, so the base point stays fixed and
			// other points scale away from it.
			Math.Point basePoint = -arg.BasePoint;
			primitive.Move(basePoint);
			primitive.Scale(arg.Scale);
			primitive.Move(arg.BasePoint);
		}

		// ---------------------------------------------------------------------
		// IReverse
		// ---------------------------------------------------------------------

		/// <summary>
		/// 反転配置設定を行います。
		/// </summary>
		/// <param name="arg">反転配置設定 を行う時の各軸の反転用係数。</param>
		public virtual void Reverse(ReverseArg arg)
		{
			Backup();
			// Mirroring uses the same order, with the three factors applied about the base point.
			Math.Point basePoint = -arg.BasePoint;
			primitive.Move(basePoint);
			primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			primitive.Move(arg.BasePoint);
		}

		// ---------------------------------------------------------------------
		// IMeasure
		// ---------------------------------------------------------------------

		/// <summary>
		///  計測設定を行います。
		/// </summary>
		/// <param name="arg">基点と移動点の名称を含めた計測設定 の各種設定。</param>
		/// <returns> 計測による変更を行った場合は真、それ以外は偽を返します。</returns>
		public virtual bool MeasureMove(MeasureArg arg)
		{
			double halfDepth = 0d;
			double newDepth = 0d;
			// Equal names return before Backup, but Backup is taken before the name lookups, so a
			// failed lookup or measurement can still return false after it.
			if (arg.BasePointName == arg.MovePointName)
			{
				return false;
			}
			Backup();
			string parameter = null;
			if (!GetParameter(arg.BasePointName, ref parameter))
			{
				return false;
			}
			// The names give the two points through GetParameter, while the labels decide which
			// dimension changes; the checks below are tried in order and the first match wins.
			Math.Point basePoint = Math.Point.Parse(parameter);
			if (!GetParameter(arg.MovePointName, ref parameter))
			{
				return false;
			}
			Math.Point movePoint = Math.Point.Parse(parameter);
			if (arg.BasePointLabel.EndsWith("OfLower") && arg.MovePointLabel.EndsWith("OfLower"))
			{
				// Both points on the lower face: the measurement adjusts a copy of the lower arc,
				// and its radius and center are written back.
				Math.Arc shapeOfLower = primitive.ShapeOfLower;
				if (!arg.MeasureMoveArc(ref shapeOfLower, basePoint, movePoint))
				{
					return false;
				}
				primitive.ShapeOfLower.Radius = shapeOfLower.Radius;
				primitive.ShapeOfLower.Center = shapeOfLower.Center;
			}
			else
			{
				if (arg.BasePointLabel.EndsWith("OfUpper") && arg.MovePointLabel.EndsWith("OfUpper"))
				{
					Math.Arc shapeOfUpper = primitive.ShapeOfUpper;
					if (!arg.MeasureMoveArc(ref shapeOfUpper, basePoint, movePoint))
					{
						return false;
					}
					// Both points on the upper face: the radius comes from the measured upper arc,
					// and the lower center is moved by how far the measured upper center differs
					// from the current one, so the solid follows the upper face.
					primitive.ShapeOfLower.Radius = shapeOfUpper.Radius;
					Math.Arc shapeOfUpper2 = primitive.ShapeOfUpper;
					Math.Point centerOffset = shapeOfUpper.Center - shapeOfUpper2.Center;
					primitive.ShapeOfLower.Center += centerOffset;
				}
				else
				{
					// A center point with a ridge point, or two ridge points, measures across the
					// lower arc and changes radius and center like the lower-face case.
					if ((arg.BasePointLabel.StartsWith("CenterPointO") && arg.MovePointLabel.StartsWith("OnLineR"))||
						(arg.BasePointLabel.StartsWith("OnLineR") && arg.MovePointLabel.StartsWith("CenterPointO"))||
						(arg.BasePointLabel.StartsWith("OnLineR") && arg.MovePointLabel.StartsWith("OnLineR"))  )
					{
						Math.Arc shapeOfLower = primitive.ShapeOfLower;
						if (!arg.MeasureMoveArc(ref shapeOfLower, basePoint, movePoint))
						{
							return false;
						}
						primitive.ShapeOfLower.Radius = shapeOfLower.Radius;
						primitive.ShapeOfLower.Center = shapeOfLower.Center;
					}
					else
					{
						if ((arg.BasePointLabel.EndsWith("OfLower") && arg.MovePointLabel.EndsWith("OfUpper")) ||
							(arg.BasePointLabel.EndsWith("OfUpper") && arg.MovePointLabel.EndsWith("OfLower")))
						{
							Math.Arc shapeOfLower = primitive.ShapeOfLower;
							if (!arg.MeasureMoveDepth(shapeOfLower, ref newDepth, basePoint, movePoint, false))
							{
								return false;
							}
							// With the lower face as the move point, the lower center shifts by
							// Normal·(old − new) so the upper face stays. Example: depth 10
							// measured as 6 moves the lower center 4 along Normal.
							if (arg.MovePointLabel.EndsWith("OfLower"))
							{
								Math.Point offset = Normal * (Depth - newDepth);
								primitive.ShapeOfLower.Center += offset;
							}
							primitive.Depth = newDepth;
						}
						else
						{
							if ((arg.BasePointLabel.EndsWith("CenterPoint") && arg.MovePointLabel.StartsWith("CenterPointO")) ||
								(arg.BasePointLabel.StartsWith("CenterPointO") && arg.MovePointLabel.EndsWith("CenterPoint")))
							{
								Math.Arc shapeOfLower = primitive.ShapeOfLower;
								if (!arg.MeasureMoveDepth(shapeOfLower, ref halfDepth, basePoint, movePoint, false))
								{
									return false;
								}
								if (arg.BasePointLabel.EndsWith("CenterPoint"))
								{
									// The measured value is half the depth. With CenterPoint as
									// the base the midpoint is kept. Example: depth 10 and half 7
									// shift the lower center by -2·Normal; the midpoint then lies
									// 5 along Normal from the old lower center again.
									Math.Point offset = Normal * (Depth - halfDepth * 2D) / 2D;
									primitive.ShapeOfLower.Center += offset;
								}
								else
								{
									// With the upper center as the base the upper face is kept;
									// with the lower center as the base no shift is made, so the
									// lower face stays.
									if (arg.BasePointLabel.EndsWith("OfUpper"))
									{
										Math.Point offset = Normal * (Depth - halfDepth * 2D);
										primitive.ShapeOfLower.Center += offset;
									}
								}
								
								primitive.Depth = halfDepth * 2D;
								return true;
							}
							else
							{
								return false;
							}
						}
						
					}
				}
			}
			return true;
		}

		// ---------------------------------------------------------------------
		// ICreatePrimitiveList
		// ---------------------------------------------------------------------

		/// <summary>
		/// プリミティブオブジェクトリストを作成、取得します。
		/// </summary>
		/// <returns>半円柱クラスが含んだプリミティブオブジェクトリスト。</returns>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			PrimitiveList primitives = new PrimitiveList();
			// A clone is returned so callers cannot change this entity's primitive through the
			// list.
			primitives.Add(primitive.Clone());
			return primitives;
		}

		// ---------------------------------------------------------------------
		// IModifyOnAxis
		// ---------------------------------------------------------------------

		/// <summary>
		/// 軸沿いの寸法設定を行います。
		/// </summary>
		/// <param name="arg"> 軸沿いの寸法設定の入力値。上面・下面中心の場合に高さを変更します。</param>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			Backup();
			// Only the two center names change anything; for any other name only the Backup
			// happens.
			if (arg.Name == "CenterPointOfUpper" || arg.Name == "CenterPointOfLower")
			{
				double value;

				if (!arg.basePointIsCenter)
				{
					double z = arg.Value;
					// The new depth comes from Calc.GetAboveMinimumValue. Dragging the lower
					// center shifts it by Normal·(old − new) so the upper face stays. Example:
					// depth 10→12 moves the lower center 2 against Normal; dragging the upper
					// center leaves the lower center in place.
					value = Calc.GetAboveMinimumValue(false, Depth, z);
					if (arg.Name == "CenterPointOfLower")
					{
						Math.Point vector = Normal * (Depth - value);
						primitive.ShapeOfLower.Center += vector;
					}
					primitive.Depth = value;
				}
				else
				{
					// Measured from the center, the value is half the depth, so it is doubled and
					// the lower center moves by half the change to keep the midpoint. Example:
					// value 6 on depth 10 gives depth 12 and a shift of -1·Normal.
					double z = arg.Value * 2.0;
					value = Calc.GetAboveMinimumValue(false, Depth, z);
					Math.Point vector = Normal * ((Depth - value) * 0.5);
					primitive.ShapeOfLower.Center += vector;

					primitive.Depth = value;
				}
			}
		}

		// ---------------------------------------------------------------------
		// IModifyRadiusOfCircle
		// ---------------------------------------------------------------------

		/// <summary>
		/// 実在オブジェクトの下/上面の時円の半径、直径設定を行います。
		/// </summary>
		/// <param name="arg">実在オブジェクトの下/上面の時円の半径、直径設定時の各種設定。</param>
		public virtual void ModifyRadiusOfCircle(ModifyRadiusOfCircleArg arg)
		{
			Backup();
			// The radius is rounded like the Radius setter, and only names ending in "Lower" are
			// applied; other names only take the Backup.
			double value = Calc.RoundEntity(arg.Radius);
			if (arg.Name.EndsWith("Lower"))
			{
				if (arg.IsBaseOppositePoint)
				{
					// When the opposite point is the base, the center moves along arg.Vector by
					// the radius change, minus Normal scaled by Math.Point.Valvavan of Normal and
					// that shift. Example: radius 5→8 starts from a shift of 3·arg.Vector.
					Math.Point vecTemp1 = arg.Vector * (value - primitive.ShapeOfLower.Radius);
					Math.Point vecTemp2 = primitive.ShapeOfLower.Normal * Math.Point.Valvavan(primitive.ShapeOfLower.Normal, vecTemp1);
					vecTemp1 -= vecTemp2;
					primitive.ShapeOfLower.Center += vecTemp1;
				}
				primitive.ShapeOfLower.Radius = value;
			}
		}

		// ---------------------------------------------------------------------
		// IPrimitiveHL_Flags
		// ---------------------------------------------------------------------

		/// <summary>
		/// プリミティブオブジェクト隠線計算フラグを取得、設定します。
		/// </summary>
		public virtual ushort PrimitiveHL_Flags
		{
			get
			{
				// The hidden-line flags pass straight through to the primitive.
				ushort hL_Flags = primitive.HL_Flags;
				return hL_Flags;
			}
			set
			{
				if (PrimitiveHL_Flags != value)
				{
					Backup();
					primitive.HL_Flags = value;
				}
			}
		}

		// ---------------------------------------------------------------------
		// IShadingAlphaType
		// ---------------------------------------------------------------------

		/// <summary>
		/// プリミティブオブジェクト透過シェーディング計算フラグを取得、設定します。
		/// </summary>
		/// <value>シェーディングの透過度を含んだ状態を取得、設定します。</value>
		public virtual ShadingSettings.AlphaTypes ShadingAlphaType
		{
			get
			{
				ShadingSettings.AlphaTypes shadingAlphaType = primitive.ShadingAlphaType;
				return shadingAlphaType;
			}
			set
			{
				// The alpha type is stored on the primitive and read back by it when shading items
				// are created.
				if (primitive.ShadingAlphaType != value)
				{
					Backup();
					primitive.ShadingAlphaType = value;
				}
			}
		}

		// ---------------------------------------------------------------------
		// IStretch
		// ---------------------------------------------------------------------

		/// <summary>
		/// 半円柱の伸縮を実行します。
		/// </summary>
		/// <param name="arg"> 伸縮の設定。</param>
		public virtual void Stretch(StretchArg arg)
		{	
			Int32Collection stretchTypes;
			PointArray solid;
			// The drawing surface must be a Viewport, because a failed cast gives null to
			// GetCylinderHalfEdgePoints, which needs its matrices.
			Viewport viewport = arg.DrawingSurface as Viewport;
			solid = GetCylinderHalfEdgePoints(viewport);
			// The flags follow the order of the six edge points; GetStretchType returns an empty
			// list unless all six flags are present.
			bool[] cornerFlag = arg.SelectRange.GetIndexOfInsideEdgePoints(solid);
			stretchTypes = GetStretchType(viewport, cornerFlag);

			if (stretchTypes.Count > 0)
			{
				// Backup is taken only when some stretch type applies, so a selection that misses
				// the solid leaves no undo step.
				Backup();
				CylinderHalfStretch(arg, solid, stretchTypes);
			}
		}
	}
}
