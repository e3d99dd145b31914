/*
 * Models a slab as one Cube primitive. The lower rectangle holds the center, normal, base vector,
 * width and height, the cube Depth is the thickness, and BasePoint is the lower center plus Normal
 * times Depth. Every setter except IntervalFromTop compares against the stored value and calls
 * Backup before it changes the cube. GetParameter and SetParameter expose the same geometry by
 * string name, and the search point, tracker and ModifyOnAxis names match those parameter names,
 * so MeasureMove can read points back through GetParameter. Rotation, scaling and reversal act
 * about the argument's base point, and drawing and shading clone the cube before recolouring it.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using Line = ValleLia.Math.Line;

namespace ValleLia.Entities.Architecture
{
	/// <summary>
	/// ValvavanCAD建築用の床（スラブ）です。
	/// </summary>
	[Serializable]
	public class Floor : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IRouteInfomation, IBaseFloorName
	{
		#region フィールド

		/// <summary>
		/// 立方体の基礎図形情報を格納したフィールドです。
		/// </summary>
		private Cube primitive;

		/// <summary>
		/// 基準となった階層の名前を格納したフィールドです。
		/// </summary>
		private string baseFloorName;

		#endregion

		#region コンストラクタ

		/// <summary>
		/// このクラスの新しいインスタンスを初期化します。
		/// </summary>
		public Floor()
		{
			// 立方体の基礎図形情報をを作成する。
			this.primitive = new Cube();
		}

		#endregion

		#region プロパティ

		/// <summary>
		/// スラブの下面図形の法線ベクトルを取得または設定します。
		/// </summary>
		public Point Normal
		{
			get
			{
				// Normal, Vector and YVector are read from and written to the lower rectangle
				// only, and BasePoint and the tracker directions are derived from them, so
				// changing these reorients the whole slab.
				return this.primitive.ShapeOfLower.Normal;
			}
			set
			{
				// Returning early on an equal value means no backup is taken when nothing would
				// change. The same compare, Backup, assign order is used by each setter in this
				// class except IntervalFromTop.
				if (this.primitive.ShapeOfLower.Normal == value)
					return;
				this.Backup();
				this.primitive.ShapeOfLower.Normal = value;
			}
		}

		/// <summary>
		/// スラブの下面図形の基準ベクトルを取得または設定します。
		/// </summary>
		public Point Vector
		{
			get
			{
				return this.primitive.ShapeOfLower.Vector;
			}
			set
			{
				if (this.primitive.ShapeOfLower.Vector == value)
					return;
				this.Backup();
				this.primitive.ShapeOfLower.Vector = value;
			}
		}

		/// <summary>
		/// スラブの下面図形の上面側へのベクトルを取得します。
		/// </summary>
		public Point YVector
		{
			get
			{
				// There is no setter, so the string interface can read YVector but SetParameter
				// has no branch for it.
				return this.primitive.ShapeOfLower.YVector;
			}
		}

		/// <summary>
		/// 見えがかり、線分のペン色を取得または設定します。
		/// </summary>
		public override short PenColor
		{
			get
			{
				// Pen and display settings are stored on the cube rather than in fields of this
				// class, so what the cube holds is what the drawing, shading and primitive-list
				// methods below render.
				return this.primitive.PenColor;
			}
			set
			{
				if (this.primitive.PenColor == value)
					return;
				this.Backup();
				this.primitive.PenColor = value;
			}
		}

		/// <summary>
		/// 見えがかり、線分のペンの太さを取得または設定します。
		/// </summary>
		public override short PenWidth
		{
			get
			{
				return this.primitive.PenWidth;
			}
			set
			{
				if (this.primitive.PenWidth == value)
					return;
				this.Backup();
				this.primitive.PenWidth = value;
			}
		}

		/// <summary>
		/// 見えがかり、線分のペンのパターンを取得または設定します。
		/// </summary>
		public override short PenPattern
		{
			get
			{
				return this.primitive.PenPattern;
			}
			set
			{
				if (this.primitive.PenPattern == value)
					return;
				this.Backup();
				this.primitive.PenPattern = value;
			}
		}

        /// <summary>
        /// オブジェクトなどを描画するときに、色やパターンなどの塗りつぶす方法を識別するための
        /// 値を取得または設定します。
        /// </summary>
        public override short HatchStyle
        {
            get
            {
                return this.primitive.HatchStyle;
            }
            set
            {
                if (this.primitive.HatchStyle == value)
                    return;
                this.Backup();
                this.primitive.HatchStyle = value;
            }
        }

        /// <summary>
        /// 見えがかり、線分の描画設定を取得または設定します。
        /// </summary>
        public override PaintFlags Paint
		{
			get
			{
				// CreateDrawEntity also inspects Paint: when drawing comparison is on and this is
				// PaintFlags.Default, a clone is drawn with PaintFlags.Display instead.
				return this.primitive.Paint;
			}
			set
			{
				if (this.primitive.Paint == value)
					return;
				this.Backup();
				this.primitive.Paint = value;
			}
		}

		/// <summary>
		/// 高解像ビジュアル色を取得または設定します。
		/// リアリズムを使用して作成されたイメージに対して、どのように実際に影付け、光学的性質、および照明が行われるかを定義します。この場合、色はレンダリングされたオブジェクトの外観に影響します。0～0xFF FFFFの値を使用します。
		/// </summary>
		public override UInt32 CGColor
		{
			get
			{
				// This is the colour CreateShadingEntity uses, except in check mode, where a clone
				// recoloured with the check colour is shaded instead.
				return this.primitive.CGColor;
			}
			set
			{
				if (this.primitive.CGColor == value)
					return;
				this.Backup();
				this.primitive.CGColor = value;
			}
		}

		/// <summary>
		/// スラブの下面図形の縦を取得または設定します。
		/// </summary>
		public Double Height
		{
			get
			{
				return this.primitive.ShapeOfLower.Height;
			}
			set
			{
				// Rounding happens before the comparison, so a new value that rounds to the stored
				// height returns early without a backup, and this setter only ever stores rounded
				// heights.
				value = Calc.RoundEntity(value);
				if (this.primitive.ShapeOfLower.Height == value)
					return;
				this.Backup();
				this.primitive.ShapeOfLower.Height = value;
			}
		}

		/// <summary>
		/// スラブの下面図形の横を取得または設定します。
		/// </summary>
		public Double Width
		{
			get
			{
				return this.primitive.ShapeOfLower.Width;
			}
			set
			{
				value = Calc.RoundEntity(value);
				if (this.primitive.ShapeOfLower.Width == value)
					return;
				this.Backup();
				this.primitive.ShapeOfLower.Width = value;
			}
		}

		/// <summary>
		/// スラブの下面図形から上面までのスラブ厚を取得または設定します。
		/// </summary>
		public Double ThicknessOfSlab
		{
			get
			{
				// The getter rounds with Calc.Round while the setter rounds with Calc.RoundEntity,
				// and the setter compares its rounded value against the raw Depth, not against
				// this getter's result.
				return Calc.Round(this.primitive.Depth);
			}
			set
			{
				value = Calc.RoundEntity(value);
				if (this.primitive.Depth == value)
					return;
				this.Backup();

				// 立方体の下面座標を差分だけずらす。
				Cube primitive = this.primitive;
				// Shifting the lower Z by old depth minus new keeps Center.Z + Depth, the top
				// height that IntervalFromTop measures, unchanged. With Depth 200 and a new value
				// of 150, Center.Z rises by 50, and 50 + 150 equals the old 200 above the old
				// lower Z. Only Z is adjusted, whatever Normal is.
				primitive.ShapeOfLower.Center.Z += (primitive.Depth - value);

				// 立方体の深さを登録する。
				this.primitive.Depth = value;
			}
		}

		/// <summary>
		/// スラブの上端の、基準となった階層からの間隔を取得または設定します。
		/// </summary>
		public Double IntervalFromTop
		{
			get
			{
				string baseFloorName = this.baseFloorName;
				Cube primitive = this.primitive;
				// The top height is the lower center's Z plus Depth, and FloorHeightSetting
				// converts that absolute height into a distance from the floor named by
				// baseFloorName.
				Double topHeight = primitive.ShapeOfLower.Center.Z + primitive.Depth;
				Double result = this.FloorHeightSetting.GetReviceHeightFromFloor(topHeight, baseFloorName);
				return result;
			}
			set
			{
				value = Calc.RoundEntity(value);
				// Unlike the other setters there is no equality check, so a backup is taken even
				// when the value is unchanged.
				this.Backup();
				
				// 補正する高さを取得する。
				Double revice = value - this.IntervalFromTop;

				// 下面の中心座標を高さ補正分だけ平行移動する。
				Cube primitive = this.primitive;
				// The shift is the requested interval minus the current one, applied to Z only,
				// with Depth left alone. An interval of 2800 set to 3000 gives revice 200 and
				// moves the lower face, and with it the top, up 200 along Z.
				this.primitive.ShapeOfLower.Center.Z = primitive.ShapeOfLower.Center.Z + revice;
			}
		}

		/// <summary>
		/// 基準となった階層の名前を取得または設定します。
		/// </summary>
		public virtual string BaseFloorName
		{
			get
			{
				return this.baseFloorName;
			}
			set
			{
				if (this.baseFloorName == value)
					return;
				this.Backup();
				this.baseFloorName = value;
			}
		}

		/// <summary>
		/// 図形上面の座標を基準にして、基点となる位置の座標を取得または設定します。
		/// </summary>
		public override Point BasePoint
		{
			get
			{
				// With lower center (0,0,0), Normal (0,0,1) and Depth 200 this returns (0,0,200).
				// The rotate and move trackers, the route base point and most size edits below
				// position the slab through this point.
				Cube primitive = this.primitive;
				Point offset = primitive.ShapeOfLower.Normal * primitive.Depth;
				Point basePoint = primitive.ShapeOfLower.Center + offset;
				return basePoint;
			}
			set
			{
				Cube primitive = this.primitive;
				Point offset = primitive.ShapeOfLower.Normal * primitive.Depth;
				// The early return compares the would-be point with the value exactly, not with
				// IsNear, so even a tiny difference leads to a backup and a move.
				if (primitive.ShapeOfLower.Center + offset == value)
					return;
				this.Backup();
				primitive = this.primitive;
				offset = primitive.ShapeOfLower.Normal * primitive.Depth;
				// Setting inverts the getter. With Normal (0,0,1) and Depth 200, a value of
				// (10,0,200) puts the lower center at (10,0,0). Width, height, depth and
				// orientation are unchanged, so the whole slab translates.
				Point centerPoint = value - offset;
				this.primitive.ShapeOfLower.Center = centerPoint;
			}
		}

		/// <summary>
		/// 図形の厚み方向の中心となる座標を取得します。
		/// </summary>
		public Point CenterPoint
		{
			get
			{
				Rectangle secondary = this.primitive.ShapeOfUpper;
				// Halfway between the lower and upper face centers, the middle of the thickness;
				// CreateSearchPoints registers it as the CenterPoint search point.
				Point centerPoint = (this.primitive.ShapeOfLower.Center + secondary.Center) / 2;
				return centerPoint;
			}
		}

		/// <summary>
		/// 下面図形の左下の座標を取得します。
		/// </summary>
		public Point LeftBottomPointOfLower
		{
			get
			{
				// Corner indices used throughout this class: get_Edge(0) is named right-top, 1
				// left-top, 2 left-bottom and 3 right-bottom, for both the lower and the upper
				// rectangle.
				Point leftBottomPointOfLower = this.primitive.ShapeOfLower.get_Edge(2);
				return leftBottomPointOfLower;
			}
		}

		/// <summary>
		/// 下面図形の左上の座標を取得します。
		/// </summary>
		public Point LeftTopPointOfLower
		{
			get
			{
				Point leftTopPointOfLower = this.primitive.ShapeOfLower.get_Edge(1);
				return leftTopPointOfLower;
			}
		}

		/// <summary>
		/// 下面図形の右下の座標を取得します。
		/// </summary>
		public Point RightBottomPointOfLower
		{
			get
			{
				Point rightBottomPointOfLower = this.primitive.ShapeOfLower.get_Edge(3);
				return rightBottomPointOfLower;
			}
		}

		/// <summary>
		/// 下面図形の右上の座標を取得します。
		/// </summary>
		public Point RightTopPointOfLower
		{
			get
			{
				Point rightTopPointOfLower = this.primitive.ShapeOfLower.get_Edge(0);
				return rightTopPointOfLower;
			}
		}

		/// <summary>
		/// 下面図形の図形の中心となる座標を取得／設定します。
		/// </summary>
		public Point CenterPointOfLower
		{
			get
			{
				return this.primitive.ShapeOfLower.Center;
			}
			set
			{
				Point centerPoint = this.CenterPointOfLower;
				// IsNear compares with a tolerance, so requests very close to the current center
				// are ignored without a backup.
				if (centerPoint.IsNear(value))
					return;
				this.Backup();
				Point currentCenterPoint = this.CenterPointOfLower;
				// The center is not written directly. The difference is added to BasePoint so the
				// whole slab translates with its size kept: moving the center from (0,0,0) to
				// (10,0,0) also shifts BasePoint by (10,0,0).
				Point moveLine = value - currentCenterPoint;
				Point newBasePoint = this.BasePoint + moveLine;
				this.BasePoint = newBasePoint;
			}
		}

		/// <summary>
		/// 上面図形の左下の座標を取得します。
		/// </summary>
		public Point LeftBottomPointOfUpper
		{
			get
			{
				Rectangle secondary = this.primitive.ShapeOfUpper;
				Point leftBottomPointOfUpper = secondary.get_Edge(2);
				return leftBottomPointOfUpper;
			}
		}

		/// <summary>
		/// 上面図形の左上の座標を取得します。
		/// </summary>
		public Point LeftTopPointOfUpper
		{
			get
			{
				Rectangle secondary = this.primitive.ShapeOfUpper;
				Point leftTopPointOfUpper = secondary.get_Edge(1);
				return leftTopPointOfUpper;
			}
		}

		/// <summary>
		/// 上面図形の右下の座標を取得します。
		/// </summary>
		public Point RightBottomPointOfUpper
		{
			get
			{
				Rectangle secondary = this.primitive.ShapeOfUpper;
				Point rightBottomPointOfUpper = secondary.get_Edge(3);
				return rightBottomPointOfUpper;
			}
		}

		/// <summary>
		/// 上面図形の右上の座標を取得します。
		/// </summary>
		public Point RightTopPointOfUpper
		{
			get
			{
				Rectangle secondary = this.primitive.ShapeOfUpper;
				Point rightTopPointOfUpper = secondary.get_Edge(0);
				return rightTopPointOfUpper;
			}
		}

		/// <summary>
		/// 上面図形の図形の中心となる座標を取得／設定します。
		/// </summary>
		public Point CenterPointOfUpper
		{
			get
			{
				Rectangle secondary = this.primitive.ShapeOfUpper;
				Point centerPoint = secondary.Center;
				return centerPoint;
			}
			set
			{
				Point centerPoint = this.CenterPointOfUpper;
				if (centerPoint.IsNear(value))
					return;
				this.Backup();
				Point currentCenterPoint = this.CenterPointOfUpper;
				// Same translation as CenterPointOfLower. The upper center, BasePoint and lower
				// center all move by the same vector.
				Point moveLine = value - currentCenterPoint;
				Point newBasePoint = this.BasePoint + moveLine;
				this.BasePoint = newBasePoint;
			}
		}

		/// <summary>
		/// 下面図形の右側の座標を取得します。
		/// </summary>
		public Point RightPointOfLower
		{
			get
			{
				// Edge-line indices used throughout: get_EdgeLine(0) is named top, 1 left, 2
				// bottom and 3 right. These properties return that line's Middle, and the side
				// trackers and ModifyOnAxis names refer to these points.
				Line line = this.primitive.ShapeOfLower.get_EdgeLine(3);
				return line.Middle;
			}
		}

		/// <summary>
		/// 下面図形の上側の座標を取得します。
		/// </summary>
		public Point TopPointOfLower
		{
			get
			{
				Line line = this.primitive.ShapeOfLower.get_EdgeLine(0);
				return line.Middle;
			}
		}

		/// <summary>
		/// 下面図形の左側の座標を取得します。
		/// </summary>
		public Point LeftPointOfLower
		{
			get
			{
				Line line = this.primitive.ShapeOfLower.get_EdgeLine(1);
				return line.Middle;
			}
		}

		/// <summary>
		/// 下面図形の下側の座標を取得します。
		/// </summary>
		public Point BottomPointOfLower
		{
			get
			{
				Line line = this.primitive.ShapeOfLower.get_EdgeLine(2);
				return line.Middle;
			}
		}

		/// <summary>
		/// 上面図形の右側の座標を取得します。
		/// </summary>
		public Point RightPointOfUpper
		{
			get
			{
				Rectangle secondary = this.primitive.ShapeOfUpper;
				Line line = secondary.get_EdgeLine(3);
				return line.Middle;
			}
		}

		/// <summary>
		/// 上面図形の上側の座標を取得します。
		/// </summary>
		public Point TopPointOfUpper
		{
			get
			{
				Rectangle secondary = this.primitive.ShapeOfUpper;
				Line line = secondary.get_EdgeLine(0);
				return line.Middle;
			}
		}

		/// <summary>
		/// 上面図形の左側の座標を取得します。
		/// </summary>
		public Point LeftPointOfUpper
		{
			get
			{
				Rectangle secondary = this.primitive.ShapeOfUpper;
				Line line = secondary.get_EdgeLine(1);
				return line.Middle;
			}
		}

		/// <summary>
		/// 上面図形の下側の座標を取得します。
		/// </summary>
		public Point BottomPointOfUpper
		{
			get
			{
				Rectangle secondary = this.primitive.ShapeOfUpper;
				Line line = secondary.get_EdgeLine(2);
				return line.Middle;
			}
		}

		/// <summary>
		/// 下面図形の上のベクトルで間隔分、移動したところの座標を取得します。
		/// </summary>
		public Point get_OnLineTopOfLowerPoint(Double interpolater)
		{
			// Interpolates along the top side of the lower face from RightTop, the first Lerp
			// argument, toward LeftTop by the factor interpolater. The argument order of this
			// method, the other ten get_OnLine methods and the indexer matches the p1, p2 order of
			// the same-named line registered in CreateSearchPoints.
			Point p = this.LeftTopPointOfLower;
			Point pp = Line.Lerp(this.RightTopPointOfLower, p, interpolater);
			return pp;
		}

		/// <summary>
		/// 下面図形の左のベクトルで間隔分、移動したところの座標を取得します。
		/// </summary>
		public Point get_OnLineLeftOfLowerPoint(Double interpolater)
		{
			// Runs down the left side of the lower face, from LeftTop toward LeftBottom.
			// GetParameter reaches it through the name OnLineLeftOfLower.
			Point p = this.LeftBottomPointOfLower;
			Point pp = Line.Lerp(this.LeftTopPointOfLower, p, interpolater);
			return pp;
		}

		/// <summary>
		/// 下面図形の下のベクトルで間隔分、移動したところの座標を取得します。
		/// </summary>
		public Point get_OnLineBottomOfLowerPoint(Double interpolater)
		{
			// Runs along the bottom side from LeftBottom toward RightBottom, the opposite
			// direction to the top side.
			Point p = this.RightBottomPointOfLower;
			Point pp = Line.Lerp(this.LeftBottomPointOfLower, p, interpolater);
			return pp;
		}

		/// <summary>
		/// 下面図形の右のベクトルで間隔分、移動したところの座標を取得します。
		/// </summary>
		public Point get_OnLineRightOfLowerPoint(Double interpolater)
		{
			// From RightBottom toward RightTop. The four lower sides therefore run right to left
			// on top, top to bottom on the left, left to right on the bottom and bottom to top on
			// the right.
			Point p = this.RightTopPointOfLower;
			Point pp = Line.Lerp(this.RightBottomPointOfLower, p, interpolater);
			return pp;
		}

		/// <summary>
		/// 上面図形の上のベクトルで間隔分、移動したところの座標を取得します。
		/// </summary>
		public Point get_OnLineTopOfUpperPoint(Double interpolater)
		{
			// The upper-face methods repeat the lower-face directions on the upper rectangle's
			// corners.
			Point p = this.LeftTopPointOfUpper;
			Point pp = Line.Lerp(this.RightTopPointOfUpper, p, interpolater);
			return pp;
		}

		/// <summary>
		/// 上面図形の左のベクトルで間隔分、移動したところの座標を取得します。
		/// </summary>
		public Point get_OnLineLeftOfUpperPoint(Double interpolater)
		{
			Point p = this.LeftBottomPointOfUpper;
			Point pp = Line.Lerp(this.LeftTopPointOfUpper, p, interpolater);
			return pp;
		}

		/// <summary>
		/// 上面図形の下のベクトルで間隔分、移動したところの座標を取得します。
		/// </summary>
		public Point get_OnLineBottomOfUpperPoint(Double interpolater)
		{
			Point p = this.RightBottomPointOfUpper;
			Point pp = Line.Lerp(this.LeftBottomPointOfUpper, p, interpolater);
			return pp;
		}

		/// <summary>
		/// 上面図形の右のベクトルで間隔分、移動したところの座標を取得します。
		/// </summary>
		public Point get_OnLineRightOfUpperPoint(Double interpolater)
		{
			Point p = this.RightTopPointOfUpper;
			Point pp = Line.Lerp(this.RightBottomPointOfUpper, p, interpolater);
			return pp;
		}

		/// <summary>
		/// 左下から左上ベクトルで間隔分、移動したところの座標を取得します。
		/// </summary>
		public Point get_OnLineLeftBottomPoint(Double interpolater)
		{
			// The vertical edges start on the lower face and run toward the matching upper corner,
			// so interpolation moves through the slab thickness.
			Point p = this.LeftBottomPointOfUpper;
			Point pp = Line.Lerp(this.LeftBottomPointOfLower, p, interpolater);
			return pp;
		}

		/// <summary>
		/// 左上から左下ベクトルで間隔分、移動したところの座標を取得します。
		/// </summary>
		public Point get_OnLineLeftTopPoint(Double interpolater)
		{
			Point p = this.LeftTopPointOfUpper;
			Point pp = Line.Lerp(this.LeftTopPointOfLower, p, interpolater);
			return pp;
		}

		/// <summary>
		/// 右下から右上ベクトルで間隔分、移動したところの座標を取得します。
		/// </summary>
		public Point get_OnLineRightBottomPoint(Double interpolater)
		{
			Point p = this.RightBottomPointOfUpper;
			Point pp = Line.Lerp(this.RightBottomPointOfLower, p, interpolater);
			return pp;
		}

		/// <summary>
		/// 右上から右下ベクトルで間隔分、移動したところの座標を取得します。
		/// </summary>
		[IndexerName("OnLineRightTopPoint")]
		public Point this[Double interpolater]
		{
			// Exposed under the indexer name OnLineRightTopPoint, and GetParameter reaches it as
			// this[interpolate] for the OnLineRightTop name. It runs from the lower right-top
			// corner toward the upper one.
			get
			{
				Point p = this.RightTopPointOfUpper;
				Point pp = Line.Lerp(this.RightTopPointOfLower, p, interpolater);
				return pp;
			}
		}

		/// <summary>
		/// エンティティの種類を取得します。
		/// </summary>
		public override String EntityType
		{
			get
			{
				// A fixed string, so it stays the same whatever the class is named.
				return "Architecture.Floor.Floor";
			}
		}

		/// <summary>
		/// エンティティに対応するツールチップのメッセージを取得します。
		/// </summary>
		public override String ToolTipMessage
		{
			get
			{
				const String paramName1 = "Route.BaseFloorName";
				const String paramName2 = "Route.TopHeight";
				// The tooltip reuses the display texts of the base floor name and top height
				// properties rather than reading the fields, so it shows whatever formatting
				// GetPropertyText applies.
				PropertyInfo propertyInfo1 = Application.PropertyInfos[paramName1];
				String value2 = base.GetPropertyText(propertyInfo1);
				PropertyInfo propertyInfo = Application.PropertyInfos[paramName2];
				String oldValue = "";
				String newValue = "mm";
				// Replace strips the "mm" unit so the rest can be parsed as a number. The variable
				// named newValue holds "mm" and oldValue holds the empty string.
				String value1 = base.GetPropertyText(propertyInfo).Replace(newValue, oldValue);
				Double height = StringConvert.ToDouble(value1);
				// A plus is added only for non-negative heights because a negative text already
				// carries its minus. Name "1F" with "300mm" gives "1F+300", "-150mm" gives
				// "1F-150", and 0 gives "1F+0".
				if (height >= 0)
					value2 += "+" + value1;
				else
					value2 += value1;
				return value2;
			}
		}

		#endregion

		#region メソッド

		/// <summary>
		/// エンティティを複製して新しいインスタンスを作成します。
		/// </summary>
		/// <returns>複製されたオブジェクトを返します。</returns>
		public override DbEntity Clone()
		{
			Floor clone = new Floor();
			// Copy does the work, so base state, the cube and baseFloorName reach the clone by the
			// same path as any other Copy call, filling the clone's own Cube from its constructor.
			clone.Copy(this);
			return clone;
		}

		/// <summary>
		/// 対象のエンティティからプロパティをコピーします。
		/// </summary>
		/// <param name="sourceEntity">対象のエンティティを設定します。</param>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
			Floor property = sourceEntity as Floor;
			if (property != null)
			{
				// The source cube is copied into this instance's own Cube rather than its
				// reference being assigned. A source that is not a Floor gets only the base part
				// copied, and no backup is taken here.
				this.primitive.Copy(property.primitive);
				this.baseFloorName = property.baseFloorName;
			}
		}
		
		/// <summary>
		/// エンティティの情報を外部ファイルに保存した際のプロパティを読み込みます。
		/// </summary>
		/// <param name="reader">読み込むデータを逆シリアル化するオブジェクトを設定します。</param>
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);
			// The cube's fields are read with an empty key prefix. Write stores base, cube and
			// BaseFloorName with matching calls, so the two methods have to change together.
			this.primitive.Read(reader, "");
			reader.ReadString("BaseFloorName", ref this.baseFloorName);
		}

		/// <summary>
		/// エンティティの情報を外部ファイルに保存します。
		/// </summary>
		/// <param name="writer">書き込むデータをシリアル化するオブジェクトを設定します。</param>
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);
			this.primitive.Write(writer, "");
			writer.WriteString("BaseFloorName", this.baseFloorName);
		}

		/// <summary>
		/// 名前を指定して、エンティティの指定値を取得します。
		/// </summary>
		/// <param name="name">名前を設定します。</param>
		/// <param name="value">文字値を参照渡しで設定します。</param>
		/// <returns>取得ができたら true を、それ以外は false を返します。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override Boolean GetParameter(String name, ref String value)
		{
			// Base parameters win: a name the base class handles never reaches the branches below.
			if (base.GetParameter(name, ref value))
				return true;
			
			// The fixed names are matched on the name reduced by GetParameterName. The OnLine
			// names below also need the raw name, because their interpolation factor is read from
			// its bracket part.
			String paramName = StringConvert.GetParameterName(name);
			if (paramName == "Normal")
			{
				Point normal = this.Normal;
				value = normal.ToString();
			}
			else if (paramName == "Vector")
			{
				Point vector = this.Vector;
				value = vector.ToString();
			}
			else if (paramName == "YVector")
			{
				Point yvector = this.YVector;
				value = yvector.ToString();
			}
			else if (paramName == "PenColor")
			{
				Int16 penColor = this.PenColor;
				value = penColor.ToString();
			}
			else if (paramName == "PenWidth")
			{
				Int16 penWidth = this.PenWidth;
				value = penWidth.ToString();
			}
			else if (paramName == "PenPattern")
			{
				Int16 penPattern = this.PenPattern;
				value = penPattern.ToString();
			}
			else if (paramName == "HatchStyle")
			{
				Int16 hatchStyle = this.HatchStyle;
				value = hatchStyle.ToString();
			}
			else if (paramName == "Paint")
			{
				// Paint is formatted as enum text, not as a number, and SetParameter parses it
				// back with StringConvert.ToEnum.
				value = ((PaintFlags)this.Paint).ToString();
			}
			else if (paramName == "CGColor")
			{
				UInt32 cgColor = this.CGColor;
				value = cgColor.ToString();
			}
			else if (paramName == "HeightSize")
			{
				// HeightSize maps to the lower rectangle's Height, not to any elevation; elevation
				// is TopHeight below.
				Double height = this.Height;
				value = height.ToString();
			}
			else if (paramName == "Width")
			{
				Double width = this.Width;
				value = width.ToString();
			}
			else if (paramName == "ThicknessOfSlab")
			{
				Double depth = this.ThicknessOfSlab;
				value = depth.ToString();
			}
			else if (paramName == "TopHeight")
			{
				Double topHeight = this.IntervalFromTop;
				// The interval is rounded with RoundEntity before formatting, so it shows the
				// precision the setters store.
				topHeight = Calc.RoundEntity(topHeight);
				value = topHeight.ToString();
			}
			else if (paramName == "TopHeight_Meter")
			{
				Double topHeight = this.IntervalFromTop;
				topHeight = Calc.RoundEntity(topHeight);
				// Converted from the millimetre value to metres by 0.001: an interval of 3000
				// gives 3.
				topHeight *= 0.001;
				value = topHeight.ToString();
			}
			else if (paramName == "BaseFloorName")
			{
				value = this.BaseFloorName;
			}
			else if (paramName == "BasePoint")
			{
				Point basePoint = this.BasePoint;
				value = basePoint.ToString();
			}
			else if (paramName == "CenterPoint")
			{
				Point centerPoint = this.CenterPoint;
				value = centerPoint.ToString();
			}
			else if (paramName == "CenterPointOfLower")
			{
				Point centerPointOfLower = this.CenterPointOfLower;
				value = centerPointOfLower.ToString();
			}
			else if (paramName == "LeftBottomPointOfLower")
			{
				Point leftBottomPointOfLower = this.LeftBottomPointOfLower;
				value = leftBottomPointOfLower.ToString();
			}
			else if (paramName == "LeftTopPointOfLower")
			{
				Point leftTopPointOfLower = this.LeftTopPointOfLower;
				value = leftTopPointOfLower.ToString();
			}
			else if (paramName == "RightBottomPointOfLower")
			{
				Point rightBottomPointOfLower = this.RightBottomPointOfLower;
				value = rightBottomPointOfLower.ToString();
			}
			else if (paramName == "RightTopPointOfLower")
			{
				Point rightTopPointOfLower = this.RightTopPointOfLower;
				value = rightTopPointOfLower.ToString();
			}
			else if (paramName == "CenterPointOfUpper")
			{
				Point centerPointOfUpper = this.CenterPointOfUpper;
				value = centerPointOfUpper.ToString();
			}
			else if (paramName == "LeftBottomPointOfUpper")
			{
				Point leftBottomPointOfUpper = this.LeftBottomPointOfUpper;
				value = leftBottomPointOfUpper.ToString();
			}
			else if (paramName == "LeftTopPointOfUpper")
			{
				Point leftTopPointOfUpper = this.LeftTopPointOfUpper;
				value = leftTopPointOfUpper.ToString();
			}
			else if (paramName == "RightBottomPointOfUpper")
			{
				Point rightBottomPointOfUpper = this.RightBottomPointOfUpper;
				value = rightBottomPointOfUpper.ToString();
			}
			else if (paramName == "RightTopPointOfUpper")
			{
				Point rightTopPointOfUpper = this.RightTopPointOfUpper;
				value = rightTopPointOfUpper.ToString();
			}
			else
			{
				// Reached only by names that none of the fixed branches matched. The factor is
				// taken from the bracket in the raw name before the OnLine names are tried.
				Double interpolate = StringConvert.GetParameterBracketToDouble(name, 0);
				if (paramName == "OnLineTopOfLower")
				{
					Point onLineTopOfLower = this.get_OnLineTopOfLowerPoint(interpolate);
					value = onLineTopOfLower.ToString();
				}
				else if (paramName == "OnLineLeftOfLower")
				{
					Point onLineLeftOfLower = this.get_OnLineLeftOfLowerPoint(interpolate);
					value = onLineLeftOfLower.ToString();
				}
				else if (paramName == "OnLineBottomOfLower")
				{
					Point onLineBottomOfLower = this.get_OnLineBottomOfLowerPoint(interpolate);
					value = onLineBottomOfLower.ToString();
				}
				else if (paramName == "OnLineRightOfLower")
				{
					Point onLineRightOfLower = this.get_OnLineRightOfLowerPoint(interpolate);
					value = onLineRightOfLower.ToString();
				}
				else if (paramName == "OnLineTopOfUpper")
				{
					Point onLineTopOfUpper = this.get_OnLineTopOfUpperPoint(interpolate);
					value = onLineTopOfUpper.ToString();
				}
				else if (paramName == "OnLineLeftOfUpper")
				{
					Point onLineLeftOfUpper = this.get_OnLineLeftOfUpperPoint(interpolate);
					value = onLineLeftOfUpper.ToString();
				}
				else if (paramName == "OnLineBottomOfUpper")
				{
					Point onLineBottomOfUpper = this.get_OnLineBottomOfUpperPoint(interpolate);
					value = onLineBottomOfUpper.ToString();
				}
				else if (paramName == "OnLineRightOfUpper")
				{
					Point onLineRightOfUpper = this.get_OnLineRightOfUpperPoint(interpolate);
					value = onLineRightOfUpper.ToString();
				}
				else if (paramName == "OnLineLeftBottom")
				{
					Point onLineLeftBottom = this.get_OnLineLeftBottomPoint(interpolate);
					value = onLineLeftBottom.ToString();
				}
				else if (paramName == "OnLineLeftTop")
				{
					Point onLineLeftTop = this.get_OnLineLeftTopPoint(interpolate);
					value = onLineLeftTop.ToString();
				}
				else if (paramName == "OnLineRightBottom")
				{
					Point onLineRightBottom = this.get_OnLineRightBottomPoint(interpolate);
					value = onLineRightBottom.ToString();
				}
				else if (paramName == "OnLineRightTop")
				{
					Point onLineRightTop = this[interpolate];
					value = onLineRightTop.ToString();
				}
				else
				{
					// Unknown names return false so the caller can look elsewhere. Every matched
					// branch falls through to return true.
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 名前を指定して、エンティティに値を設定します。
		/// </summary>
		/// <param name="name">名前を設定します。</param>
		/// <param name="value">文字値を設定します。</param>
		/// <returns>設定ができたら true を、それ以外は false を返します。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override Boolean SetParameter(String name, String value)
		{
			// As in GetParameter, the base class gets the first chance.
			if (base.SetParameter(name, value))
				return true;

			// Names are compared raw here, without GetParameterName, and only some are writable:
			// YVector, CenterPoint, the corner points, TopHeight_Meter and the OnLine names all
			// return false. Each branch assigns through the property setter, so rounding, equality
			// checks and Backup apply.
			if (name == "Normal")
			{
				Point normal = Point.Parse(value);
				this.Normal = normal;
			}
			else if (name == "Vector")
			{
				Point vector = Point.Parse(value);
				this.Vector = vector;
			}
			else if (name == "PenColor")
			{
				this.PenColor = StringConvert.ToInt16(value);
			}
			else if (name == "PenWidth")
			{
				this.PenWidth = StringConvert.ToInt16(value);
			}
			else if (name == "PenPattern")
			{
				this.PenPattern = StringConvert.ToInt16(value);
			}
			else if (name == "HatchStyle")
			{
				this.HatchStyle = StringConvert.ToInt16(value);
			}
			else if (name == "Paint")
			{
				this.Paint = StringConvert.ToEnum<PaintFlags>(value);
			}
			else if (name == "CGColor")
			{
				this.CGColor = StringConvert.ToUInt32(value);
			}
			else if (name == "HeightSize")
			{
				// HeightSize writes the rectangle Height, which the setter rounds with
				// RoundEntity.
				this.Height = StringConvert.ToDouble(value);
			}
			else if (name == "Width")
			{
				this.Width = StringConvert.ToDouble(value);
			}
			else if (name == "ThicknessOfSlab")
			{
				this.ThicknessOfSlab = StringConvert.ToDouble(value);
			}
			else if (name == "TopHeight")
			{
				// TopHeight goes through IntervalFromTop, which moves the slab along Z by the
				// difference from the current interval rather than storing a number.
				this.IntervalFromTop = StringConvert.ToDouble(value);
			}
			else if (name == "BaseFloorName")
			{
				this.BaseFloorName = value;
			}
			else if (name == "BasePoint")
			{
				// BasePoint translates the slab so the top-face center lands on the parsed point.
				// The two center names below translate it the same way through BasePoint.
				Point basePoint = Point.Parse(value);
				this.BasePoint = basePoint;
			}
			else if (name == "CenterPointOfLower")
			{
				Point centerPoint = Point.Parse(value);
				this.CenterPointOfLower = centerPoint;
			}
			else if (name == "CenterPointOfUpper")
			{
				Point centerPoint = Point.Parse(value);
				this.CenterPointOfUpper = centerPoint;
			}
			else
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 現在のエンティティのプロパティ情報が正しいかどうかを検証し、名前をキーにして、エラーの文字列を返してください。
		/// </summary>
		/// <param name="errs">エラーメッセージを格納しているコレクションを設定します。このオブジェクトはnullの可能性があります。</param>
		/// <returns>問題がなかったら true を、それ以外は false を返します。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override Boolean CheckParameters(StringCollection errs)
		{
			// All three checks run even after one fails, so errs collects every message. When errs
			// is null, only the result is reported.
			Boolean result = true;
			// The bound is 0.01, not 0: a Height of 0.005 fails and 0.01 passes.
			if (this.Height < 0.01)
			{
				result = false;
				if (errs != null)
					errs.Add("縦に0以下の数値は指定できません");
			}
			if (this.Width < 0.01)
			{
				result = false;
				if (errs != null)
					errs.Add("横に0以下の数値は指定できません");
			}
			// ThicknessOfSlab is the rounded Depth, so this check sees the value after Calc.Round.
			if (this.ThicknessOfSlab < 0.01)
			{
				result = false;
				if (errs != null)
					errs.Add("厚みに0以下の数値は指定できません");
			}
			return result;
		}

		/// <summary>
		/// グループボックスにまとめる連携した名前を取得してください。
		/// </summary>
		/// <returns>連携した名前のコレクションを返します。</returns>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			// Extends the base list. This list names the two face centers under Geometry, whereas
			// GetPropertyIDs lists Geometry.BasePoint instead.
			StringCollection dest = base.GetParameterNamesOfParameterLink();
			dest.Add("Design.PenColor");
			dest.Add("Design.PenWidth");
			dest.Add("Design.PenPattern");
			dest.Add("Design.HatchStyle");
			dest.Add("Design.Paint");
			dest.Add("Design.CGColor");
			dest.Add("Route.HeightSize");
			dest.Add("Route.Width");
			dest.Add("Route.ThicknessOfSlab");
			dest.Add("Route.TopHeight");
			dest.Add("Route.BaseFloorName");
			dest.Add("Geometry.CenterPointOfLower");
			dest.Add("Geometry.CenterPointOfUpper");
			return dest;
		}

		/// <summary>
		/// プロパティを列挙するための情報を取得します。
		/// </summary>
		/// <param name="arg">プロパティを取得するための情報を取得します。</param>
		/// <returns>プロパティ情報が取得できたら、情報が格納されたオブジェクトを返します。</returns>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// 自分のクラスのプロパティ
			StringCollection ids = base.GetPropertyIDs(arg);
			// The IDs are appended after the base class's, and each one added here also gets
			// PropertyState.Normal in GetPropertyState.
			ids.Add("Design.PenColor");
			ids.Add("Design.PenWidth");
			ids.Add("Design.PenPattern");
			ids.Add("Design.HatchStyle");
			ids.Add("Design.Paint");
			ids.Add("Design.CGColor");
			ids.Add("Route.HeightSize");
			ids.Add("Route.Width");
			ids.Add("Route.ThicknessOfSlab");
			ids.Add("Route.TopHeight");
			ids.Add("Route.BaseFloorName");
			ids.Add("Geometry.BasePoint");
			return ids;
		}

		/// <summary>
		/// プロパティ識別名から、表示する状態を取得します。
		/// </summary>
		/// <param name="propertyID">プロパティの識別名を設定します。</param>
		/// <returns>取得した時の表示する状態を返します。</returns>
		public override PropertyState GetPropertyState(String propertyID)
		{
			PropertyState result = base.GetPropertyState(propertyID);
			// This class's IDs get Normal only when the base class reports no state (0). A
			// non-zero base state is returned unchanged, even for these IDs.
			if (result == 0)
			{
				if (propertyID == "Design.PenColor")
					return PropertyState.Normal;
				if (propertyID == "Design.PenWidth")
					return PropertyState.Normal;
				if (propertyID == "Design.PenPattern")
					return PropertyState.Normal;
				if (propertyID == "Design.HatchStyle")
					return PropertyState.Normal;
				if (propertyID == "Design.Paint")
					return PropertyState.Normal;
				if (propertyID == "Design.CGColor")
					return PropertyState.Normal;
				if (propertyID == "Route.HeightSize")
					return PropertyState.Normal;
				if (propertyID == "Route.Width")
					return PropertyState.Normal;
				if (propertyID == "Route.ThicknessOfSlab")
					return PropertyState.Normal;
				if (propertyID == "Route.TopHeight")
					return PropertyState.Normal;
				if (propertyID == "Route.BaseFloorName")
					return PropertyState.Normal;
				if (propertyID == "Geometry.BasePoint")
					return PropertyState.Normal;
			}
			return result;
		}

		/// <summary>
		/// 描画エンティティを作成します。
		/// </summary>
		/// <param name="drawingSurface">描画メッセージを処理するIDrawingSurface実装のオブジェクトを設定します。</param>
		/// <returns>作成できたら、描画エンティティを返します。</returns>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			DrawEntity drawEntity = base.CreateBasicDrawEntity(drawingSurface);
			if (drawEntity == null)
				return null;

			// The stored cube is drawn directly unless a mode below needs different settings. In
			// that case a clone is drawn, so the entity's own Paint and colours stay as they are.
			Primitive primitive = this.primitive;
			Boolean clone = false;

			// 図面の比較機能が有効で、かつペイント設定が標準の状態の場合
			if (this.DrawingsComparison && primitive.Paint == PaintFlags.Default)
			{
				// During drawing comparison, a default-painted slab is drawn with Display paint.
				clone = true;
				primitive = primitive.Clone();
				primitive.Paint = PaintFlags.Display;
			}

            // チェック中の警告色が指定されているかどうか
            if (this.CheckMode)
            {
                // The flag prevents a second clone when comparison mode has already cloned, so the
                // check colour lands on the same copy that has Display paint.
                if (!clone)
                    primitive = primitive.Clone();
                // The check colour replaces the pen colour of the copy only.
                Color penColor = base.GetDisplayCheckColor();
                primitive.SetPenColor(penColor);
            }

			// 図形からペン情報を作成し、ペン情報から描画情報に変換して登録する
			primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			return drawEntity;
		}
		
		/// <summary>
		/// 表示するコントロールなどを作成します。
		/// </summary>
		/// <param name="drawingSurface">描画機能を実装したオブジェクトを設定します。</param>
		/// <returns>Drawingsコレクションに追加するオブジェクトを返します。</returns>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			// Registers eleven named points and twelve named lines whose names match the
			// GetParameter names, so a picked name can later be read back as a coordinate, as
			// MeasureMove does.
			SearchPoints dest = new SearchPoints();

			// 下面図形の中央
			Point centerPointOfLower = this.CenterPointOfLower;
			dest.AddPoint("CenterPointOfLower", centerPointOfLower, drawingSurface);

			// 下面図形の右上
			Point RightTopPointOfLower = this.RightTopPointOfLower;
			dest.AddPoint("RightTopPointOfLower", RightTopPointOfLower, drawingSurface);

			// 下面図形の右下
			Point rightBottomPointOfLower = this.RightBottomPointOfLower;
			dest.AddPoint("RightBottomPointOfLower", rightBottomPointOfLower, drawingSurface);

			// 下面図形の左上
			Point leftTopPointOfLower = this.LeftTopPointOfLower;
			dest.AddPoint("LeftTopPointOfLower", leftTopPointOfLower, drawingSurface);

			// 下面図形の左下
			Point leftBottomPointOfLower = this.LeftBottomPointOfLower;
			dest.AddPoint("LeftBottomPointOfLower", leftBottomPointOfLower, drawingSurface);

			// 上面図形の中央
			Point centerPointOfUpper = this.CenterPointOfUpper;
			dest.AddPoint("CenterPointOfUpper", centerPointOfUpper, drawingSurface);

			// 上面図形の右上
			Point RightTopPointOfUpper = this.RightTopPointOfUpper;
			dest.AddPoint("RightTopPointOfUpper", RightTopPointOfUpper, drawingSurface);

			// 上面図形の右下
			Point rightBottomPointOfUpper = this.RightBottomPointOfUpper;
			dest.AddPoint("RightBottomPointOfUpper", rightBottomPointOfUpper, drawingSurface);

			// 上面図形の左上
			Point leftTopPointOfUpper = this.LeftTopPointOfUpper;
			dest.AddPoint("LeftTopPointOfUpper", leftTopPointOfUpper, drawingSurface);

			// 上面図形の左下
			Point leftBottomPointOfUpper = this.LeftBottomPointOfUpper;
			dest.AddPoint("LeftBottomPointOfUpper", leftBottomPointOfUpper, drawingSurface);

			// 下面図形と上面図形の中間
			Point centerPoint = this.CenterPoint;
			dest.AddPoint("CenterPoint", centerPoint, drawingSurface);

			// 上面図形の右上・下面図形の右上で線分オブジェクトを作成して登録する。
			Point p2 = this.RightTopPointOfUpper;
			Point p1 = this.RightTopPointOfLower;
			Line line = new Line(p1, p2);
			// Each OnLine line is built with p1 as the first Lerp argument of the matching
			// get_OnLine method or indexer, and p2 as the second.
			dest.AddOnLine("OnLineRightTop", line, drawingSurface);

			// 上面図形の右下・下面図形の右下で線分オブジェクトを作成して登録する。
			p2 = this.RightBottomPointOfUpper;
			p1 = this.RightBottomPointOfLower;
			line = new Line(p1, p2);
			dest.AddOnLine("OnLineRightBottom", line, drawingSurface);

			// 上面図形の左上・下面図形の左上で線分オブジェクトを作成して登録する。
			p2 = this.LeftTopPointOfUpper;
			p1 = this.LeftTopPointOfLower;
			line = new Line(p1, p2);
			dest.AddOnLine("OnLineLeftTop", line, drawingSurface);

			// 上面図形の左下・下面図形の左下で線分オブジェクトを作成して登録する。
			p2 = this.LeftBottomPointOfUpper;
			p1 = this.LeftBottomPointOfLower;
			line = new Line(p1, p2);
			dest.AddOnLine("OnLineLeftBottom", line, drawingSurface);

			// 下面図形の右上-右下までの線分を登録する。
			p2 = this.RightTopPointOfLower;
			p1 = this.RightBottomPointOfLower;
			line = new Line(p1, p2);
			dest.AddOnLine("OnLineRightOfLower", line, drawingSurface);

			// 下面図形の左下-左上までの線分を登録する。
			p2 = this.LeftBottomPointOfLower;
			p1 = this.LeftTopPointOfLower;
			line = new Line(p1, p2);
			dest.AddOnLine("OnLineLeftOfLower", line, drawingSurface);

			// 下面図形の左上-右上までの線分を登録する。
			p2 = this.LeftTopPointOfLower;
			p1 = this.RightTopPointOfLower;
			line = new Line(p1, p2);
			dest.AddOnLine("OnLineTopOfLower", line, drawingSurface);

			// 下面図形の右下-左下までの線分を登録する。
			p2 = this.RightBottomPointOfLower;
			p1 = this.LeftBottomPointOfLower;
			line = new Line(p1, p2);
			dest.AddOnLine("OnLineBottomOfLower", line, drawingSurface);

			// 上面図形の右上-右下までの線分を登録する。
			p2 = this.RightTopPointOfUpper;
			p1 = this.RightBottomPointOfUpper;
			line = new Line(p1, p2);
			dest.AddOnLine("OnLineRightOfUpper", line, drawingSurface);

			// 上面図形の左下-左上までの線分を登録する。
			p2 = this.LeftBottomPointOfUpper;
			p1 = this.LeftTopPointOfUpper;
			line = new Line(p1, p2);
			dest.AddOnLine("OnLineLeftOfUpper", line, drawingSurface);

			// 上面図形の左上-右上までの線分を登録する。
			p2 = this.LeftTopPointOfUpper;
			p1 = this.RightTopPointOfUpper;
			line = new Line(p1, p2);
			dest.AddOnLine("OnLineTopOfUpper", line, drawingSurface);

			// 上面図形の右下-左下までの線分を登録する。
			p2 = this.RightBottomPointOfUpper;
			p1 = this.LeftBottomPointOfUpper;
			line = new Line(p1, p2);
			dest.AddOnLine("OnLineBottomOfUpper", line, drawingSurface);

			return dest;
		}

		/// <summary>
		/// 立方体のトラッカーを作成します。
		/// </summary>
		/// <param name="drawingSurface">描画機能を実装したオブジェクトを設定します。</param>
		/// <returns>トラッカーのコレクションを返します。</returns>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			// Builds six axis trackers, two per local axis, then a rotate and a move tracker. Each
			// axis tracker's name is one that ModifyOnAxis handles, and its direction points
			// outward from the side or face it sits on.
			Trackers dest = new Trackers();

			// 下面図形の上辺の位置作成
			Tracker trackerNorthOfLower;

			Point yvector = this.YVector;
			
			// 上辺の中点の座標を取得して登録
			Point northPointOfLower = this.TopPointOfLower;
			trackerNorthOfLower = this.CreateModifyOnAxisTracker(drawingSurface, "TopPointOfLower", northPointOfLower, northPointOfLower, yvector);
			dest.Add(trackerNorthOfLower);

			// 下面図形の下辺の位置作成
			Tracker trackerSouthOfLower;

			// Negated so the bottom-side tracker points away from the slab, opposite to the
			// top-side one.
			yvector = this.YVector * -1;
			
			// 下辺の中点の座標を取得して登録
			Point southPointOfLower = this.BottomPointOfLower;
			trackerSouthOfLower = this.CreateModifyOnAxisTracker(drawingSurface, "BottomPointOfLower", southPointOfLower, southPointOfLower, yvector);
			dest.Add(trackerSouthOfLower);

			// 下面図形の左辺の位置作成
			Tracker trackerWestOfLower;

			Point vector = this.Vector * -1;

			// 左辺の中点の座標を取得して登録
			Point westPointOfLower = this.LeftPointOfLower;
			trackerWestOfLower = this.CreateModifyOnAxisTracker(drawingSurface, "LeftPointOfLower", westPointOfLower, westPointOfLower, vector);
			dest.Add(trackerWestOfLower);

			// 下面図形の右辺の位置作成
			Tracker trackerEastOfLower;

			vector = this.Vector;

			// 右辺の中点の座標を取得して登録
			Point eastPointOfLower = this.RightPointOfLower;
			trackerEastOfLower = this.CreateModifyOnAxisTracker(drawingSurface, "RightPointOfLower", eastPointOfLower, eastPointOfLower, vector);
			dest.Add(trackerEastOfLower);

			// 上面図形の構造図ベースが高さ方向に持つベクトルの位置作成
			Tracker trackerTopOfUpper;

			Point normal = this.Normal;

			// 上面図形の中心の座標を取得して登録
			Point CenterPointOfUpper = this.CenterPointOfUpper;
			// The thickness trackers sit on the face centers and move along Normal for the upper
			// face and against it for the lower face.
			trackerTopOfUpper = this.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", CenterPointOfUpper, CenterPointOfUpper, normal);
			dest.Add(trackerTopOfUpper);

			// 下面図形の構造図ベースが高さ方向に持つベクトルの位置作成
			Tracker trackerBottomOfLower;

			normal = this.Normal * -1;

			// 下面図形の中心の座標を取得して登録
			Point CenterPointOfLower = this.CenterPointOfLower;
			trackerBottomOfLower = this.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLower", CenterPointOfLower, CenterPointOfLower, normal);
			dest.Add(trackerBottomOfLower);

			Point vectorOffset = this.Vector;
			Point normalOffset = this.Normal;
			Point basePoint = this.BasePoint;

			// 回転トラッカー
			Tracker rotateTracker = this.CreateRotateTracker(drawingSurface, basePoint, this.GetRotateTrackerAngle(normalOffset, vectorOffset, null));
			dest.Add(rotateTracker);

			// 移動トラッカー
			Tracker moveTracker = this.CreateMoveTracker(drawingSurface, basePoint);
			dest.Add(moveTracker);
			return dest;
		}

		/// <summary>
		/// 描画エンティティを作成します。
		/// </summary>
		/// <param name="drawingSurface">描画メッセージを処理するIDrawingSurface実装のオブジェクトを設定します。</param>
		/// <param name="gap">隠線のギャップ長を設定します。</param>
		/// <returns>作成できたら、描画エンティティを返します。</returns>
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, Single gap)
		{
			// Hidden-line items come from the stored cube with no comparison or check-mode
			// recolouring, unlike CreateDrawEntity.
			HiddenEntity hiddenEntity = base.CreateBasicHiddenEntity(drawingSurface, gap);
			if (hiddenEntity == null)
				return null;

			// 図形から隠線情報を作成し、隠線情報から隠線情報に変換して登録する
			this.primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
			return hiddenEntity;
		}
		
		/// <summary>
		/// レイトレーシング(反射光線)レンダリングを描画するエンティティを作成します。
		/// 反射光線の計算をする前に行われる処理です。
		/// </summary>
		/// <param name="shadingDocument">レイトレーシング(反射光線)を行うオブジェクトを設定します。</param>
		/// <returns>作成できたら、レイトレーシング(反射光線)を行うエンティティを返します。</returns>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			ShadingEntity shadingEntity = base.CreateBasicShadingEntity(shadingDocument);
			if (shadingEntity == null)
				return null;

			// チェック中の警告色が指定されているかどうか
            if (this.CheckMode)
            {
                // In check mode, shading is built from a clone whose CG colour is the check
                // colour, so the stored CGColor is not overwritten.
                Color color = base.GetDisplayCheckColor();
                Primitive primitive = this.primitive.Clone();
                primitive.SetCGColor(color);
                primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
            }
            else
            {
                // Both branches need shadingDocument.Settings to be a ShadingCreateSettings; the
                // explicit cast throws InvalidCastException for any other type.
                this.primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
            }
			return shadingEntity;
		}
		
		/// <summary>
		/// DbEntityの外包の矩形境界ボックスを計算して取得します。
		/// </summary>
		/// <param name="drawingSurface">表示コンテキストを設定します。</param>
		/// <returns>DbEntityの外包の矩形境界ボックスを返します。</returns>
		public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
		{
			// Unlike the parameterless override below, this overload does not consult the cube. It
			// returns a Box with only its Center set, to BasePoint.
			Box boundingBox = new Box();
			Point basePoint = this.BasePoint;
			boundingBox.Center = basePoint;
			return boundingBox;
		}

		/// <summary>
		/// DbEntityの外包境界ボックスを計算して取得します。
		/// </summary>
		/// <returns>DbEntityの外包境界ボックスを返します。</returns>
		public override Box GetBoundingBox()
		{
			// The bounding box comes straight from the cube.
			return this.primitive.GetBoundingBox();
		}

		/// <summary>
		/// このエンティティが、表示する矩形と交差するかどうかを判定します。
		/// </summary>
		/// <param name="viewport">Viewport オブジェクトを設定します。このオブジェクトから、表示位置として ClipBox のことを指します。</param>
		/// <returns>交差する場合は true を、それ以外は false を返します。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override Boolean IntersectsViewportClipBox(Viewport viewport)
		{
			Boolean result;

			Rectangle rectangle = new Rectangle();
			// The test rectangle sits halfway through the thickness: with a BasePoint z of 200,
			// Normal (0,0,1) and thickness 200, its center is at z 100. It has the lower face's
			// width, height and orientation but no depth.
			Point pp = this.Normal * (this.ThicknessOfSlab * 0.5);
			Point center = this.BasePoint - pp;
			rectangle.Center = center;

			Point normal = this.Normal;
			rectangle.Normal = normal;

			Point vector = this.Vector;
			rectangle.Vector = vector;

			rectangle.Width = this.Width;
			rectangle.Height = this.Height;

			result = viewport.ClipBox.Intersects(rectangle, true);
			return result;
		}

		/// <summary>
		/// 干渉チェックの法線ベクトルを取得します。
		/// 三次元オブジェクトの場合はプロパティのNormalを、二次元オブジェクトはプロパティのNormal取得または、0,0,1を返してください。
		/// </summary>
		/// <returns>法線ベクトルを返します。</returns>
		public override Point GetInterferenceNormal()
		{
			// Interference checks use the lower rectangle's orientation: Normal here, Vector
			// below.
			return this.Normal;
		}

		/// <summary>
		/// 干渉チェックのX方向のベクトルを取得します。
		/// 三次元オブジェクトの場合はプロパティのVectorを、二次元オブジェクトはプロパティのVector取得または、X軸に沿ったベクトルを返してください。
		/// </summary>
		/// <returns>X方向のベクトルを返します。</returns>
		public override Point GetInterferenceVector()
		{
			return this.Vector;
		}

		/// <summary>
		/// 移動の変換処理を実行します。
		/// </summary>
		/// <param name="arg">移動の変換処理を実行するときの情報を設定します。</param>
		public virtual void Move(MoveArg arg)
		{
			// Translation touches only the cube. baseFloorName is unchanged, so IntervalFromTop
			// reports the new Z relative to the same floor.
			this.Backup();
			this.primitive.Move(arg.MoveVector);
		}
		
		/// <summary>
		/// 回転の変換処理を実行します。
		/// </summary>
		/// <param name="arg">回転の変換処理を実行するときの情報を設定します。</param>
		public virtual void Rotate(RotateArg arg)
		{
			this.Backup();
			// Moving by minus BasePoint, transforming, then moving back makes the matrix act about
			// arg.BasePoint. For a 90° turn about Z with base (100,0,0), a point at (200,0,0) goes
			// to (100,0,0), then (0,100,0), then (100,100,0). Without the first move, the slab
			// would turn about the origin.
			Point offset = -arg.BasePoint;
			this.primitive.Move(offset);
			this.primitive.Rotate(arg.RotateMatrix);
			this.primitive.Move(arg.BasePoint);
		}

		/// <summary>
		/// 拡縮の変換処理を実行します。
		/// </summary>
		/// <param name="arg">拡縮の変換処理を実行するときの情報を設定します。</param>
		public virtual void Scale(ScaleArg arg)
		{
			this.Backup();
			// Scaling uses the same pattern about the base point: with base (100,0,0) and factor
			// 2, a point at (150,0,0) becomes (50,0,0), then (100,0,0), then (200,0,0).
			Point offset = -arg.BasePoint;
			this.primitive.Move(offset);
			this.primitive.Scale(arg.Scale);
			this.primitive.Move(arg.BasePoint);
		}

		/// <summary>
		/// 反転の変換処理を実行します。
		/// </summary>
		/// <param name="arg">反転の変換処理を実行するときの情報を設定します。</param>
		public virtual void Reverse(ReverseArg arg)
		{
			this.Backup();
			// Reversal follows the per-axis flags, again about arg.BasePoint, by shifting to the
			// origin and back.
			Point offset = -arg.BasePoint;
			this.primitive.Move(offset);
			this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			this.primitive.Move(arg.BasePoint);
		}

		/// <summary>
		/// 移動の変換を実行します。
		/// </summary>
		/// <param name="arg">移動の変換処理を実行するときの情報を設定します。</param>
		/// <returns>変換に成功した場合は true を、それ以外は false を返します。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual Boolean MeasureMove(MeasureArg arg)
		{
			Double depth=0;
			String value = null;

			// 基準名と移動名が同じ場合
			if (arg.BasePointName == arg.MovePointName)
				return false;
			// The same-name check runs before Backup. From here on a backup exists even if a later
			// lookup fails and the method returns false.
			this.Backup();

			// 基準位置を取得する
			value = null;
			// Both points come from GetParameter as text and are parsed back with Point.Parse, so
			// any name GetParameter accepts can serve as base or move point.
			if (!this.GetParameter(arg.BasePointName, ref value))
				return false;
			Point basePoint = Point.Parse(value);

			// 移動位置を取得する
			if (!this.GetParameter(arg.MovePointName, ref value))
				return false;
			Point movePoint = Point.Parse(value);
			// GetAxisType receives the slab's own Normal and Vector. Only AXIS_X, AXIS_Y and
			// AXIS_Z lead to a change.
			MeasureArg.AxisTypes distance = arg.GetAxisType(this.Normal, this.Vector);

			// 種類ごとに行う
			switch (distance)
			{
				case MeasureArg.AxisTypes.AXIS_X:
				case MeasureArg.AxisTypes.AXIS_Y:

					// 下面図形を取得して、中心座標を上面の位置までずらす。
					Cube primitive = this.primitive;
					// The rectangle is placed at the top face so its center is BasePoint.
					// MeasureMoveRectangle adjusts it, and its width, height and center are
					// written back through the setters, which round and take backups.
					Rectangle shape = primitive.ShapeOfLower;
					Point translate = primitive.ShapeOfLower.Normal * primitive.Depth;
					shape.Center += translate;

					// 図形の移動区間を計算する
					if (!arg.MeasureMoveRectangle(ref shape, basePoint, movePoint))
						return false;

					// 図形情報から、立方体の幅と高さを登録し、基点を登録する
					this.Width = shape.Width;
					this.Height = shape.Height;
					// BasePoint is set after Width and Height, so the final center from
					// MeasureMoveRectangle locates the resized slab.
					this.BasePoint = shape.Center;
					break;

				case MeasureArg.AxisTypes.AXIS_Z:

					// 下面図形を取得する
					Rectangle primitive1 = this.primitive.ShapeOfLower;

					// 深さを計算する
					if (arg.MeasureMoveDepth(primitive1, ref depth, basePoint, movePoint, false))
					{
						// 移動座標の名前の末尾が"OfUpper"で終了するかどうか調べる（上面を移動するのかどうかを調べる)
						String key = "OfUpper";
						// A move point on the upper face keeps the lower face where it is. With
						// Normal (0,0,1), thickness 200 and measured depth 250, diff is -50 along
						// Normal and BasePoint rises 50. The ThicknessOfSlab setter then lowers
						// the lower Z by 50, back where it started. Other names change only the
						// thickness, which keeps the top height fixed.
						if (arg.MovePointLabel.EndsWith(key))
						{
							// 上にずらす量を計算
							Point diff = this.Normal * (this.ThicknessOfSlab - depth);

							// 下面の座標を上に上げる
							Point newBasePoint = this.BasePoint - diff;

							// 下面の座標を登録
							this.BasePoint = newBasePoint;
						}

						// スラブの厚みを計算したものに設定する
						this.ThicknessOfSlab = depth;
					}
					break;

				case MeasureArg.AxisTypes.AXIS_YZ:
				case MeasureArg.AxisTypes.AXIS_XZ:
				case MeasureArg.AxisTypes.AXIS_XY:
				case MeasureArg.AxisTypes.AXIS_3D:
				default:
					// Combined-axis and 3D measurements are not handled and return false, after
					// the backup has been taken.
					return false;
			}
			return true;
		}

		/// <summary>
		/// 図形のリストに選択されている図形を作成します。
		/// </summary>
		/// <returns>選択されている図形のリストを返します。</returns>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			PrimitiveList primitiveList = new PrimitiveList();

			// 図形リストに自分自身のオブジェクトを作成して登録する
			primitiveList.Add(this.primitive.Clone());
			return primitiveList;
		}

        /// <summary>
        /// 法線または基準ベクトルの方向に垂直な方向へサイズを修正させます。
        /// </summary>
        /// <param name="arg">垂直な方向へサイズを修正させるための情報を設定します。</param>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            // Backup is taken unconditionally at the start, and the setters called below may take
            // further backups of their own.
            this.Backup();

            Point offset;

            // 下面図形の上辺または下辺の位置を移動する
            if (arg.Name == "TopPointOfLower" || arg.Name == "BottomPointOfLower")
            {
                // 垂直な方向または水平方向へサイズを修正させるために、中心座標の場合は直径の数値に補正します
                if (arg.basePointIsCenter)
                {
                    // In centre mode, arg.Value is treated as half the size and doubled: a value
                    // of 500 asks for a height of 1000, with the center left where it is.
                    Double radius = (Double)arg.Value;
                    Double diameter = radius * 2;
                    this.Height = Calc.GetAboveMinimumValue(false, this.Height, diameter);
                }
                else
                {
                    Double newHeight = (Double)arg.Value;

                    // 0.01よりも小さくならないように補正する
                    Double height = Calc.GetAboveMinimumValue(false, this.Height, newHeight);

                    if (arg.Name == "TopPointOfLower")
                    {
                        // 上から左右対称の座標のオフセットを作成して位置を下に下げる
                        offset = this.YVector * ((this.Height - height) * 0.5);
                        Point newBasePoint2 = this.BasePoint - offset;
                        this.BasePoint = newBasePoint2;
                    }
                    else
                    {
                        // 下から左右対称の座標のオフセットを作成して位置を上にあげる
                        offset = this.YVector * ((this.Height - height) * 0.5);
                        // Dragging the bottom side moves the center the other way by the same
                        // half-difference, so the top side stays fixed.
                        Point newBasePoint2 = this.BasePoint + offset;
                        this.BasePoint = newBasePoint2;
                    }
                    this.Height = height;

                }

            }

            // 下面図形の右辺または左辺の位置を移動する
            else if (arg.Name == "RightPointOfLower" || arg.Name == "LeftPointOfLower")
            {
                // 垂直な方向または水平方向へサイズを修正させるために、中心座標の場合は直径の数値に補正します
                if (arg.basePointIsCenter)
                {
                    Double radius = (Double)arg.Value;
                    Double diameter = radius * 2;
                    this.Width = Calc.GetAboveMinimumValue(false, this.Width, diameter);
                }
                else
                {
                    Double newWidth = (Double)arg.Value;

                    // 0.01よりも小さくならないように補正する
                    Double width = Calc.GetAboveMinimumValue(false, this.Width, newWidth);

                    if (arg.Name == "RightPointOfLower")
                    {
                        // 右から左右対称の座標のオフセットを作成して位置を左に動かす
                        offset = this.Vector * ((this.Width - width) * 0.5);
                        Point newBasePoint2 = this.BasePoint - offset;
                        this.BasePoint = newBasePoint2;
                    }
                    else
                    {
                        // 左から左右対称の座標のオフセットを作成して位置を右に動かす
                        offset = this.Vector * ((this.Width - width) * 0.5);
                        Point newBasePoint2 = this.BasePoint + offset;
                        this.BasePoint = newBasePoint2;
                    }
                    this.Width = width;
                }

            }

            // 上面図形または下面図形の中心の位置を移動する
            else if (arg.Name == "CenterPointOfUpper" || arg.Name == "CenterPointOfLower")
            {
                // 高さを指定した値にしたい場合
                if (!arg.basePointIsCenter)
                {
                    // Outside centre mode, Value is the new thickness. The ThicknessOfSlab setter
                    // alone keeps the top height fixed, so for CenterPointOfLower the lower face
                    // moves. For CenterPointOfUpper, BasePoint is shifted first so that, after
                    // that setter, the lower face is where it was.
                    Double newDepth = arg.Value;

                    // 0.01よりも小さくならないように補正する
                    Double depth = Calc.GetAboveMinimumValue(false, this.ThicknessOfSlab, newDepth);

                    // 上面の場合は、底辺からの距離を出す
                    if (arg.Name == "CenterPointOfUpper")
                    {
                        // 天辺からの差を計算する
                        Point diff = this.Normal * (this.ThicknessOfSlab - depth);

                        // 下面の座標を上に上げる
                        Point newBasePoint2 = this.BasePoint - diff;
                        this.BasePoint = newBasePoint2;
                    }

                    // 深さを登録する
                    this.ThicknessOfSlab = depth;
                }
                else
                {
                    // 垂直な方向または水平方向へサイズを修正させるために、中心座標の場合は直径の数値に補正します
                    Double diameter = arg.Value * 2;

                    // 0.01よりも小さくならないように補正し、結果を厚みに登録する
                    Double depth = Calc.GetAboveMinimumValue(false, this.ThicknessOfSlab, diameter);

                    // 深さから底辺への座標を算出する
                    Point diff = this.Normal * ((this.ThicknessOfSlab - depth) * 0.5);

                    // 下面の座標を上に上げる
                    Point newBasePoint2 = this.BasePoint - diff;
                    this.BasePoint = newBasePoint2;

                    // 深さを登録する
                    this.ThicknessOfSlab = depth;
                }
            }
        }

		/// <summary>
		/// 管路情報の基点の座標を取得します。
		/// </summary>
		/// <param name="connectCenter">接続を中心基準にする場合は true を、それ以外は false を返します。</param>
		/// <returns>管路情報を作成する場合の座標を返します。</returns>
		public virtual Point GetRouteInfomationBasePoint([MarshalAs(UnmanagedType.U1)] Boolean connectCenter)
		{
			// connectCenter is not consulted; the route base point is always BasePoint, the
			// top-face center.
			return this.BasePoint;
		}
		#endregion
	}
}
