/*
 * Represents a pillar as one Cube primitive, whose lower rectangle holds the position, orientation
 * and footprint, while Depth gives the extent along the Normal. Nearly every property reads from
 * or writes to that primitive. Setters skip unchanged values and call Backup before the first
 * write, so each real edit is preceded by a history snapshot. GetParameter and SetParameter expose
 * the same values as text under string names. Search points, trackers, MeasureMove and
 * ModifyOnAxis refer to geometry by those same names, so the name strings must stay identical
 * across all of them.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Runtime.InteropServices;

using ValleLia.Math;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Rectangle = ValleLia.Math.Rectangle;


namespace ValleLia.Entities.Architecture
{
	/// <summary>
	/// 架構エンティティ-柱
	/// </summary>
	[Serializable()]
	public class Pillar : ArchitectureEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList,
		IMeasure, IModifyOnAxis, IRouteInfomation, IBaseFloorName, IBeamPenetrationAreaTarget
	{
		#region // メンバー

		/// <summary>
		/// The single Cube that carries all geometry and drawing attributes, so copying, drawing,
		/// hidden-line, shading and bounding-box work all go through this object.
		/// </summary>
		private Cube primitive;
		/// <summary>
		/// An explicit base floor name that may be null or empty, in which case BaseFloorName works
		/// one out from the base point height each time it is read instead of storing it.
		/// </summary>
		private string baseFloorName;

		#endregion // メンバー
		#region // コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Pillar()
			: base()
		{
			// Starts with a default Cube, so a new pillar has whatever geometry Cube gives by
			// default until Copy, Read or the setters fill it in.
			this.primitive = new Cube();
		}
		#endregion // コンストラクタ

		#region // デザイン-幾何パラメーター
		///==================================================
		/// <summary>
		///  法線
		///  <para>
		/// 平面矩形素子の法線ベクトルを扱います。
		/// </para>
		/// </summary>
		public Point Normal
		{
			// The orientation vectors live on the lower rectangle, so changing Normal or Vector
			// turns the whole cube, and the upper face follows, because the pillar stores no
			// separate upper rectangle.
			get { return primitive.ShapeOfLower.Normal; }
			set
			{
				// The equality check comes before Backup, so assigning the current value records
				// no history entry.
				if (primitive.ShapeOfLower.Normal == value) return; // 変化が無ければ何もしない。
				this.Backup(); // 変化が有った場合は履歴保存する。
				primitive.ShapeOfLower.Normal = value; // 設定。
			}
		}

		///==================================================
		/// <summary>
		///  ベクトル
		///  <para>
		/// 平面矩形素子のベクトルを扱います。
		/// </para>
		/// </summary>
		public Point Vector
		{
			// Vector is the rectangle's in-plane width direction: ModifyOnAxis moves the base
			// point along it when the width changes, and the left and right trackers drag along
			// it.
			get { return primitive.ShapeOfLower.Vector; }
			set
			{
				if (primitive.ShapeOfLower.Vector == value) return; // 変化が無ければ何もしない。
				this.Backup(); // 変化が有った場合は履歴保存する。
				primitive.ShapeOfLower.Vector = value; // 設定。
			}
		}

		///==================================================
		/// <summary>
		///  Ｙ方向ベクトル
		///  <para>
		/// 平面矩形素子のＹベクトルを扱います。
		/// </para>
		/// </summary>
		public Point YVector
		{
			// Read-only because the rectangle works out the Y direction from Normal and Vector, so
			// it can only be changed through those two.
			get { return primitive.ShapeOfLower.YVector; }
		}
		#endregion // デザイン-幾何パラメーター

		#region // デザイン-描画パラメーター
		///==================================================
		/// <summary>
		///  ペンの色
		///  <para>
		/// プリミティブのペンの色を扱います。
		/// </para>
		/// </summary>
		public override short PenColor
		{
			// The drawing attributes below pass straight through to the Cube, so CreateDrawEntity
			// and CreateShadingEntity see a change as soon as it is set.
			get { return primitive.PenColor; }
			set
			{
				if (primitive.PenColor != value) // 変化無しなら設定しない。
				{
					this.Backup(); // 変化が有った場合は履歴保存する。
					primitive.PenColor = value; // 設定。
				}
			}
		}

		///==================================================
		/// <summary>
		///  ペンの太さ
		///  <para>
		/// 箱のペンの太さを扱います。
		/// </para>
		/// </summary>
		public override short PenWidth
		{
			get { return primitive.PenWidth; }
			set
			{
				if (primitive.PenWidth != value) // 変化無しなら設定しない。
				{
					this.Backup(); // 変化が有った場合は履歴保存する。
					primitive.PenWidth = value; // 設定。
				}
			}
		}

		///==================================================
		/// <summary>
		///  ペンのパターン
		///  <para>
		/// プリミティブのペンのパターンを扱います。
		/// </para>
		/// </summary>
		public override short PenPattern
		{
			get { return primitive.PenPattern; }
			set
			{
				if (primitive.PenPattern != value) // 変化無しなら設定しない。
				{
					this.Backup(); // 変化が有った場合は履歴保存する。
					primitive.PenPattern = value; // 設定。
				}
			}
		}

		///==================================================
		/// <summary>
		///  ハッチスタイル
		///  <para>
		/// プリミティブのハッチスタイルを扱います。
		/// </para>
		/// </summary>
		public override short HatchStyle
		{
			get { return primitive.HatchStyle; }
			set
			{
				if (primitive.HatchStyle != value) // 変化無しなら設定しない。
				{
					this.Backup(); // 変化が有った場合は履歴保存する。
					this.primitive.HatchStyle = value; // 設定。
				}
			}
		}

		///==================================================
		/// <summary>
		///  描画属性
		///  <para>
		/// プリミティブの描画属性を扱います。
		/// </para>
		/// </summary>
		public override PaintFlags Paint
		{
			get { return this.primitive.Paint; }
			set
			{
				// PaintFlags is compared as a whole value, so changing any flag in the combination
				// counts as a change and triggers Backup.
				if (this.primitive.Paint == value) return; // 変化が無ければ何もしない。
				this.Backup(); // 変化が有った場合は履歴保存する。
				this.primitive.Paint = value; // 設定。
			}
		}

		///==================================================
		/// <summary>
		///  ＣＧの色
		///  <para>
		/// プリミティブのＣＧの色を扱います。
		/// </para>
		/// </summary>
		public override uint CGColor
		{
			// CGColor is the colour used by the shading output, which is separate from the pen
			// colour used for line drawing.
			get { return primitive.CGColor; }
			set
			{
				if (primitive.CGColor != value) // 変化無しなら設定しない。
				{
					this.Backup(); // 変化が有った場合は履歴保存する。
					primitive.CGColor = value; // 設定。
				}
			}
		}
		#endregion // デザイン-描画パラメーター

		#region // 経路情報
		///==================================================
		/// <summary>
		///  幅
		/// </summary>
		public double Width
		{
			// The getter rounds with Calc.Round, so callers see a display-rounded width even when
			// the rectangle holds a value with more digits.
			get { return Calc.Round(this.primitive.ShapeOfLower.Width); }
			set
			{
				// The value is rounded with RoundEntity before the comparison, so two inputs that
				// round to the same stored width do not create a history entry.
				value = Calc.RoundEntity(value);
				if (this.primitive.ShapeOfLower.Width != value) // 変化無しなら設定しない。
				{
					this.Backup(); // 変化が有った場合は履歴保存する。
					this.primitive.ShapeOfLower.Width = value; // 設定。
				}
			}
		}
		///==================================================
		/// <summary>
		///  高さ
		/// </summary>
		public double Height
		{
			// Height is the footprint's second side, measured along YVector, and is not the
			// vertical size of the pillar, which is Depth.
			get { return Calc.Round(this.primitive.ShapeOfLower.Height); }
			set
			{
				value = Calc.RoundEntity(value);
				if (this.primitive.ShapeOfLower.Height != value) // 変化無しなら設定しない。
				{
					this.Backup(); // 変化が有った場合は履歴保存する。
					this.primitive.ShapeOfLower.Height = value; // 設定。
				}
			}
		}
		///==================================================
		/// <summary>
		///  高さ
		/// </summary>
		public double Depth
		{
			// Depth is read from the Cube itself, not from the lower rectangle, and gives how far
			// the upper face lies from the lower face.
			get { return Calc.Round(this.primitive.Depth); }
			set
			{
				value = Calc.RoundEntity(value);
				if (this.primitive.Depth != value) // 変化無しなら設定しない。
				{
					this.Backup(); // 変化が有った場合は履歴保存する。
					this.primitive.Depth = value; // 設定。
				}
			}
		}
		///==================================================
		/// <summary>
		///  下面からの高さがどれだけ離れているかの寸法
		/// </summary>
		public double IntervalFromBottom
		{
			get
			{
				double result;
				// Returns the lower face's Z converted by the floor height settings into a height
				// relative to the floor named by BaseFloorName, so the result depends on that name
				// and on the floor table.
				double z = this.primitive.ShapeOfLower.Center.Z;
				result = this.FloorHeightSetting.GetReviceHeightFromFloor(z, this.BaseFloorName);
				return result;
			}
			set
			{
				value = Calc.RoundEntity(value);
				// Backup runs on every assignment, even when the value does not change, because
				// this setter has no equality check.
				this.Backup(); // 変化が有った場合は履歴保存する。
				// Only the difference is applied. For example, if the current interval is 300 and
				// 500 is assigned, dz is 200 and the lower centre's Z rises by 200, so the floor
				// conversion itself does not need to be inverted.
				double dz = value - this.IntervalFromBottom;
				this.primitive.ShapeOfLower.Center.Z = (this.primitive.ShapeOfLower.Center.Z + dz);
			}
		}

		/// <summary>
		/// 基準階の名前
		/// <para>
		/// 、⇒ Architecture.DesignArgumentの編集ボタンを押して開くファイルの名前と同じになります。
		/// </para>
		/// </summary>
		public virtual string BaseFloorName
		{
			get
			{
				string result = this.baseFloorName;
				// When no name has been stored, the floor table resolves one from the base point's
				// Z, and the height it also returns is thrown away.
				if (String.IsNullOrEmpty(result))
				{
					double height = 0;
					// The resolved name is only returned and is not written back to the field, so
					// it follows later moves of the pillar until a name is set explicitly.
					this.FloorHeightSetting.GetReviceHeight(this.BasePoint.Z, ref result, ref height);
				}
				return result;
			}
			set
			{
				// A plain string comparison, so null and empty count as different values and
				// switching between them still records a backup.
				if (this.baseFloorName == value) return; // 変化が無ければ何もしない。
				this.Backup(); // 変化が有った場合は履歴保存する。
				baseFloorName = value;
			}
		}

		#endregion // 経路情報
		#region // 幾何パラメーター
		///==================================================
		/// <summary>
		///  基点
		///  <para>
		/// 平面長方形素子を作図する際の基準となる点を扱います。
		/// </para>
		/// </summary>
		public override Point BasePoint
		{
			// The base point is the centre of the lower rectangle, so moving it moves the whole
			// cube while keeping its size and orientation.
			get { return this.primitive.ShapeOfLower.Center; }
			set
			{
				if (this.primitive.ShapeOfLower.Center == value) return; // 変化が無ければ何もしない。
				this.Backup(); // 変化が有った場合は履歴保存する。
				this.primitive.ShapeOfLower.Center = value; // 設定。
			}
		}

		///==================================================
		/// <summary>
		/// 中心点
		/// <para>
		/// 上枠と下枠の中点の和の半分の点を取得するプロパティです。
		/// </para>
		/// </summary>
		public Point CenterPoint
		{
			get
			{
				Rectangle shp = this.primitive.ShapeOfUpper;
				// The midpoint of the two face centres. For example, a lower centre at Z 0 and an
				// upper centre at Z 3000 give a centre point at Z 1500 on the pillar's axis.
				Point result = (primitive.ShapeOfLower.Center + shp.Center) / 2;
				return result;
			}
		}

		///==================================================
		/// <summary>
		/// 左下点(Ｌｏｗｅｒ)
		/// <para>
		/// 下部の矩形の左下の点を取得するプロパティです。
		/// </para>
		/// </summary>
		public Point LeftBottomPointOfLower
		{
			get
			{
				// The corner indices used by these properties are 0 right-top, 1 left-top, 2
				// left-bottom and 3 right-bottom, in the rectangle's own Vector/YVector frame, and
				// the same indices serve the upper rectangle.
				Point result = primitive.ShapeOfLower.get_Edge(2);
				return result;
			}
		}
		///==================================================
		/// <summary>
		/// 左上点(Ｌｏｗｅｒ)
		/// <para>
		/// 下部矩形の左上の点を取得するプロパティです。
		/// </para>
		/// </summary>
		public Point LeftTopPointOfLower
		{
			get
			{
				Point result = primitive.ShapeOfLower.get_Edge(1);
				return result;
			}
		}
		///==================================================
		/// <summary>
		/// 右下点(Ｌｏｗｅｒ)
		/// <para>
		/// 下部矩形の右下の点を取得するプロパティです。
		/// </para>
		/// </summary>
		public Point RightBottomPointOfLower
		{
			get
			{
				Point result = primitive.ShapeOfLower.get_Edge(3);
				return result;
			}
		}
		///==================================================
		/// <summary>
		/// 右上点(Ｌｏｗｅｒ)
		/// <para>
		/// 下部矩形の右上の点を取得するプロパティです。
		/// </para>
		/// </summary>
		public Point RightTopPointOfLower
		{
			get
			{
				Point result = primitive.ShapeOfLower.get_Edge(0);
				return result;
			}
		}
		///==================================================
		/// <summary>
		/// 中心点(Ｌｏｗｅｒ)
		/// <para>
		/// 下側の平面長方形素子の図心を扱います。
		/// </para>
		/// </summary>
		public Point CenterPointOfLower
		{
			get { return primitive.ShapeOfLower.Center; }
			set
			{
				// IsNear gives a tolerance, so points very close to the current centre are treated
				// as no change and produce no backup.
				if (this.CenterPointOfLower.IsNear(value)) return;
				Backup();
				Point center = this.CenterPointOfLower;
				// The pillar is translated by the offset from the current centre to the target.
				// Because the base point is this same centre, the result is that the lower centre
				// lands on the given value.
				Point mv = value - center;
				Point bp = this.BasePoint + mv;
				this.BasePoint = bp;
			}
		}

		///==================================================
		/// <summary>
		/// 左下点(Ｕｐｐｅｒ)
		/// <para>
		/// 上部矩形の左下の点を取得するプロパティです。
		/// </para>
		/// </summary>
		public Point LeftBottomPointOfUpper
		{
			get
			{
				Rectangle shp = this.primitive.ShapeOfUpper;
				Point result = shp.get_Edge(2);
				return result;
			}
		}
		///==================================================
		/// <summary>
		/// 左上点(Ｕｐｐｅｒ)
		/// <para>
		/// 上部矩形の左上の点を取得するプロパティです。
		/// </para>
		/// </summary>
		public Point LeftTopPointOfUpper
		{
			get
			{
				Rectangle shp = this.primitive.ShapeOfUpper;
				Point result = shp.get_Edge(1);
				return result;
			}
		}
		///==================================================
		/// <summary>
		/// 右下点(Ｕｐｐｅｒ)
		/// <para>
		/// 上部矩形の右下の点を取得するプロパティです。
		/// </para>
		/// </summary>
		public Point RightBottomPointOfUpper
		{
			get
			{
				Rectangle shp = this.primitive.ShapeOfUpper;
				Point result = shp.get_Edge(3);
				return result;
			}
		}
		///==================================================
		/// <summary>
		/// 右上点(Ｕｐｐｅｒ)
		/// <para>
		/// 上部矩形の右上の点を取得するプロパティです。
		/// </para>
		/// </summary>
		public Point RightTopPointOfUpper
		{
			get
			{
				Rectangle shp = this.primitive.ShapeOfUpper;
				Point result = shp.get_Edge(0);
				return result;
			}
		}
		///==================================================
		/// <summary>
		/// 中心点(Ｕｐｐｅｒ)
		/// <para>
		/// 上側の平面長方形素子の図心を扱います。
		/// </para>
		/// </summary>
		public Point CenterPointOfUpper
		{
			get
			{
				// The upper rectangle is fetched from the Cube on each access, so its values
				// always reflect the current lower rectangle and depth.
				Rectangle shp = this.primitive.ShapeOfUpper;
				Point result = shp.Center;
				return result;
			}
			set
			{
				// Same tolerance check as for the lower centre, so tiny moves are ignored.
				if (this.CenterPointOfUpper.IsNear(value)) return;
				Backup();
				Point center = this.CenterPointOfUpper;
				// The whole pillar is shifted rather than stretched. For example, with the upper
				// centre at (0,0,3000) and a value of (100,0,3000), the offset (100,0,0) is added
				// to the base point and the depth stays the same.
				Point mv = value - center;
				Point bp = this.BasePoint + mv;
				this.BasePoint = bp;
			}
		}
		#endregion // 幾何パラメーター

		#region // 挿入点
		#region // 上下の面の辺の中点
		///==================================================
		/// <summary>
		/// 右点(Ｌｏｗｅｒ)
		/// <para>
		/// 下側の平面長方形素子の右の点を扱います。
		/// </para>
		/// </summary>
		public Point RightPointOfLower
		{
			get
			{
				// The edge-line indices are 0 top, 1 left, 2 bottom and 3 right, and each point
				// here is the middle of that edge, which is where the ModifyOnAxis trackers sit.
				Line line = primitive.ShapeOfLower.get_EdgeLine(3);
				Point result = line.Middle;
				return result;
			}
		}
		/// <summary>
		/// 上点(Ｌｏｗｅｒ)
		/// <para>
		/// 下側の平面長方形素子の上の点を扱います。
		/// </para>
		/// </summary>
		public Point TopPointOfLower
		{
			get
			{
				Line line = primitive.ShapeOfLower.get_EdgeLine(0);
				Point result = line.Middle;
				return result;
			}
		}
		/// <summary>
		/// 左点(Ｌｏｗｅｒ)
		/// <para>
		/// 下側の平面長方形素子の左の点を扱います。
		/// </para>
		/// </summary>
		public Point LeftPointOfLower
		{
			get
			{
				Line line = primitive.ShapeOfLower.get_EdgeLine(1);
				Point result = line.Middle;
				return result;
			}
		}
		/// <summary>
		/// 下点(Ｌｏｗｅｒ)
		/// <para>
		/// 下側の平面長方形素子の下の点を扱います。
		/// </para>
		/// </summary>
		public Point BottomPointOfLower
		{
			get
			{
				Line line = primitive.ShapeOfLower.get_EdgeLine(2);
				Point result = line.Middle;
				return result;
			}
		}
		/// <summary>
		/// 右点(Ｕｐｐｅｒ)
		/// <para>
		/// 上側の平面長方形素子の右の点を扱います。
		/// </para>
		/// </summary>
		public Point RightPointOfUpper
		{
			get
			{
				// Identical to the lower version, but taken from the upper rectangle, so these
				// points sit Depth away along the Normal.
				Line line; Rectangle shp = primitive.ShapeOfUpper; line = shp.get_EdgeLine(3);
				Point result = line.Middle;
				return result;
			}
		}
		/// <summary>
		/// 上点(Ｕｐｐｅｒ)
		/// <para>
		/// 上側の平面長方形素子の上の点を扱います。
		/// </para>
		/// </summary>
		public Point TopPointOfUpper
		{
			get
			{
				Line line; Rectangle shp = primitive.ShapeOfUpper; line = shp.get_EdgeLine(0);
				Point result = line.Middle;
				return result;
			}
		}
		/// <summary>
		/// 左点(Ｕｐｐｅｒ)
		/// <para>
		/// 上側の平面長方形素子の左の点を扱います。
		/// </para>
		/// </summary>
		public Point LeftPointOfUpper
		{
			get
			{
				Line line; Rectangle shp = primitive.ShapeOfUpper; line = shp.get_EdgeLine(1);
				Point result = line.Middle;
				return result;
			}
		}
		/// <summary>
		/// 下点(Ｕｐｐｅｒ)
		/// <para>
		/// 上側の平面長方形素子の下の点を扱います。
		/// </para>
		/// </summary>
		public Point BottomPointOfUpper
		{
			get
			{
				Line line; Rectangle shp = primitive.ShapeOfUpper; line = shp.get_EdgeLine(2);
				Point result = line.Middle;
				return result;
			}
		}
		#endregion // 上下の面の辺の中点
		#region // スカラー引数利用の配置
		/// <summary>
		/// 上枠線上の点
		/// <para>
		/// 左上の点から右上の点へのスカラー倍を返却するプロパティです。
		/// </para>
		/// </summary>
		/// <param name="interpolater">スカラー値</param>
		public Point OnLineTopOfLowerPoint(double interpolater)
		{
			// Interpolates with Line.Lerp between two corners of one edge of the lower rectangle,
			// using the given factor. GetParameter supplies that factor from the parameter name,
			// so a snapped point on an edge can be recovered later.
			Point tmpEdge = this.LeftTopPointOfLower;
			Point result = Line.Lerp(RightTopPointOfLower, tmpEdge, interpolater);
			return result;
		}

		/// <summary>
		/// 左枠線上の点
		/// <para>
		/// 左下の点から左上の点へのスカラー倍を返却するプロパティです。
		/// </para>
		/// </summary>
		/// <param name="interpolater">スカラー値</param>
		public Point OnLineLeftOfLowerPoint(double interpolater)
		{
			// The left edge of the lower rectangle is spanned between its left-top and left-bottom
			// corners.
			Point tmpEdge = this.LeftBottomPointOfLower;
			Point result = Line.Lerp(this.LeftTopPointOfLower, tmpEdge, interpolater);
			return result;
		}

		/// <summary>
		/// 下枠線上の点
		/// <para>
		/// 左下の点から右下の点へのスカラー倍を返却するプロパティです。
		/// </para>
		/// </summary>
		/// <param name="interpolater">スカラー値</param>
		public Point OnLineBottomOfLowerPoint(double interpolater)
		{
			// The bottom edge of the lower rectangle is spanned between its left-bottom and
			// right-bottom corners.
			Point tmpEdge = this.RightBottomPointOfLower;
			Point result = Line.Lerp(this.LeftBottomPointOfLower, tmpEdge, interpolater);
			return result;
		}

		/// <summary>
		/// 右枠線上の点
		/// <para>
		/// 右下の点から右上の点へのスカラー倍を返却するプロパティです。
		/// </para>
		/// </summary>
		/// <param name="interpolater">スカラー値</param>
		public Point OnLineRightOfLowerPoint(double interpolater)
		{
			// The right edge of the lower rectangle is spanned between its right-bottom and
			// right-top corners.
			Point tmpEdge = this.RightTopPointOfLower;
			Point result = Line.Lerp(this.RightBottomPointOfLower, tmpEdge, interpolater);
			return result;
		}

		/// <summary>
		/// 上枠線上の点
		/// <para>
		/// 左上の点から右上の点へのスカラー倍を返却するプロパティです。
		/// </para>
		/// </summary>
		/// <param name="interpolater">スカラー値</param>
		public Point OnLineTopOfUpperPoint(double interpolater)
		{
			// The same four edge interpolations are repeated on the upper rectangle.
			Point tmpEdge = this.LeftTopPointOfUpper;
			Point result = Line.Lerp(this.RightTopPointOfUpper, tmpEdge, interpolater);
			return result;
		}

		/// <summary>
		/// 左枠線上の点
		/// <para>
		/// 左下の点から左上の点へのスカラー倍を返却するプロパティです。
		/// </para>
		/// </summary>
		/// <param name="interpolater">スカラー値</param>
		public Point OnLineLeftOfUpperPoint(double interpolater)
		{
			Point tmpEdge = this.LeftBottomPointOfUpper;
			Point result = Line.Lerp(this.LeftTopPointOfUpper, tmpEdge, interpolater);
			return result;
		}

		/// <summary>
		/// 下枠線上の点
		/// <para>
		/// 左下の点から右下の点へのスカラー倍を返却するプロパティです。
		/// </para>
		/// </summary>
		/// <param name="interpolater">スカラー値</param>
		public Point OnLineBottomOfUpperPoint(double interpolater)
		{
			Point tmpEdge = this.RightBottomPointOfUpper;
			Point result = Line.Lerp(this.LeftBottomPointOfUpper, tmpEdge, interpolater);
			return result;
		}

		/// <summary>
		/// 右枠線上の点
		/// <para>
		/// 右下の点から右上の点へのスカラー倍を返却するプロパティです。
		/// </para>
		/// </summary>
		/// <param name="interpolater">スカラー値</param>
		public Point OnLineRightOfUpperPoint(double interpolater)
		{
			Point tmpEdge = this.RightTopPointOfUpper;
			Point result = Line.Lerp(this.RightBottomPointOfUpper, tmpEdge, interpolater);
			return result;
		}

		/// <summary>
		/// 下から上の左点
		/// <para>
		/// 左下(Lower)の点から左下(Upper)の点へのスカラー倍を返却するプロパティです。
		/// </para>
		/// </summary>
		/// <param name="interpolater">スカラー値</param>
		public Point OnLineLeftBottomPoint(double interpolater)
		{
			// The four vertical edges are interpolated between matching corners of the lower and
			// upper faces, so the factor moves a point along the pillar's height.
			Point tmpEdge = this.LeftBottomPointOfUpper;
			Point result = Line.Lerp(this.LeftBottomPointOfLower, tmpEdge, interpolater);
			return result;
		}

		/// <summary>
		/// 下から上の右点
		/// <para>
		/// 左上(Lower)の点から左上(Upper)の点へのスカラー倍を返却するプロパティです。
		/// </para>
		/// </summary>
		/// <param name="interpolater">スカラー値</param>
		public Point OnLineLeftTopPoint(double interpolater)
		{
			Point tmpEdge = this.LeftTopPointOfUpper;
			Point result = Line.Lerp(this.LeftTopPointOfLower, tmpEdge, interpolater);
			return result;
		}

		/// <summary>
		/// 上から下の左点
		/// <para>
		/// 右下(Lower)の点から右下(Upper)の点へのスカラー倍を返却するプロパティです。
		/// </para>
		/// </summary>
		/// <param name="interpolater">スカラー値</param>
		public Point OnLineRightBottomPoint(double interpolater)
		{
			Point tmpEdge = this.RightBottomPointOfUpper;
			Point result = Line.Lerp(this.RightBottomPointOfLower, tmpEdge, interpolater);
			return result;
		}

		/// <summary>
		/// 上から下の右点
		/// <para>
		/// 右上(Lower)の点から右上(Upper)の点へのスカラー倍を返却するプロパティです。
		/// </para>
		/// </summary>
		/// <param name="interpolater">スカラー値</param>
		[System.Runtime.CompilerServices.IndexerName("OnLineRightTopPoint")]
		public Point this[double interpolater]
		{
			// The indexer is named OnLineRightTop so that it matches the search-point line and the
			// parameter name for the right-top vertical edge, which GetParameter reads through
			// this[index].
			get
			{
				Point tmpEdge = this.RightTopPointOfUpper;
				Point result = Line.Lerp(this.RightTopPointOfLower, tmpEdge, interpolater);
				return result;
			}
		}
		#endregion // スカラー引数利用の配置
		#endregion // 挿入点

		#region //【独自メソッド】
		///==================================================
		/// <summary>
		/// 整形された幅と奥行き
		/// </summary>
		/// <returns>
		/// 整形された幅と奥行きの文字列
		/// </returns>
		public string FormatedSize
		{
			get
			{
				// Concatenates the rounded Height and Width around a multiplication sign, so
				// Height 600 and Width 500 give "600×500", and Depth is not included.
				string such = "×";
				string result = Height + such + Width;
				return result;
			}
		}
		#endregion // 【独自メソッド】

		#region // IBeamPenetrationAreaTarget
		public virtual bool IsBeamPenetrationAreaTarget
		{
			// This pillar never reports itself as a beam penetration area target.
			get { return false; }
		}
		public virtual bool IsBeamAndPillar
		{
			// Always reports true, putting the pillar in the beam-and-pillar group for the
			// IBeamPenetrationAreaTarget interface.
			get { return true; }
		}
		public virtual Box GetBeamPenetrationAreaBaseBox ()
		{
			// Returns a fresh default Box that does not use the pillar's geometry.
			Box result;
			result = new Box ();
			return result;
		}
		#endregion // IBeamPenetrationAreaTarget

		#region // 種別
		/// <summary>
		/// エンティティの種別名
		/// </summary>
		public override string EntityType
		{
			// The type string identifies this entity kind, and it must not change if saved data or
			// lookups rely on it.
			get { return "Architecture.Pillar.Pillar"; }
		}

		/// <summary>
		/// ツールチップに表示するメッセージ
		/// <para>
		/// 基準階の名前と下面からの高さを連結した文字列を返却します。
		/// </para>
		/// </summary>
		public override string ToolTipMessage
		{
			get
			{
				// The text is built from the formatted values of the base floor name and bottom
				// height properties, as the property definitions format them.
				PropertyInfo floorInfo = Application.PropertyInfos["Route.BaseFloorName"];
				string result = this.GetPropertyText(floorInfo);
				PropertyInfo heightInfo = Application.PropertyInfos["Route.BottomHeight"];
				// The mm unit is stripped so the height can be parsed as a number to decide the
				// sign.
				string height = this.GetPropertyText(heightInfo).Replace("mm", "");
				// A sign is only added for zero or positive heights, because negative text already
				// begins with a minus. For example, floor "2F" with "1500mm" gives "2F+1500", and
				// with "-300mm" gives "2F-300".
				if (StringConvert.ToDouble(height) >= 0)
				{
					result = result + "+" + height;
				}
				else
				{
					result = result + height;
				}
				return result;
			}
		}
		#endregion // 種別

		#region // ユーティリティ
		///==================================================
		/// <summary>
		/// 複製品を生成する。
		/// </summary>
		/// <returns>生成された複製品</returns>
		public override DbEntity Clone()
		{
			// A new pillar is filled through Copy, so Clone and Copy share one copying path.
			Pillar entity = new Pillar();
			entity.Copy(this);
			return entity;
		}
		/// <summary>
		/// 複製する。
		/// </summary>
		/// <param name="sourceEntity">複製元</param>
		public override void Copy(DbEntity sourceEntity)
		{
			// Base state is copied first. The pillar fields are copied only when the source really
			// is a Pillar, and any other source just leaves this pillar's primitive and floor name
			// as they were.
			base.Copy(sourceEntity);
			Pillar source = sourceEntity as Pillar;
			if (source != null)
			{
				// The primitive is copied into the existing Cube instead of sharing the source
				// object, so later edits to either pillar stay separate.
				this.primitive.Copy(source.primitive);
				this.baseFloorName = source.baseFloorName;
			}
		}
		///==================================================
		/// <summary>
		/// 読み込む。
		/// </summary>
		/// <param name="reader">辞書リーダ</param>
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);
			// The Cube is read with an empty key prefix, so its keys sit at the same level as the
			// base entity's keys, and Write must use the same prefix.
			this.primitive.Read(reader, "");
			// ReadString fills the field by reference, so a missing key presumably keeps the
			// constructor's value, and BaseFloorName then falls back to the height-based lookup.
			reader.ReadString("BaseFloorName", ref this.baseFloorName);
		}
		/// <summary>
		/// 書き込む。
		/// </summary>
		/// <param name="writer">辞書ライタ</param>
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);
			this.primitive.Write(writer, "");
			// The floor name is written from the field, not from the property, so a name derived
			// from the height is not saved.
			writer.WriteString("BaseFloorName", this.baseFloorName);
		}
		#endregion // ユーティリティ

		#region // パラメータ
		/// <summary>
		/// パラメータを取得する。
		/// </summary>
		/// <param name="name">パラメータ名</param>
		/// <param name="value">パラメータ値</param>
		/// <returns>取得成功フラグ</returns>
		public override bool GetParameter(string name, ref string value)
		{
			// The base class is asked first, so any name it handles overrides the same name here.
			if (base.GetParameter(name, ref value)) return true;
			// Most branches compare the parameter name with its bracket part split off, so indexed
			// names still match. The bracket value is read as a double, with 0 given as the
			// fallback, and is used as the factor in the OnLine branches.
			string cname = StringConvert.GetParameterName(name);
			double index = StringConvert.GetParameterBracketToDouble(name, 0);

			//【デザイン】
			if (cname == "Normal")
			{
				// Each value goes through a nullable local before ToString, so the text is the
				// value type's own ToString output.
				Point? tmp = this.Normal; value = tmp.ToString();
			}
			else if (cname == "Vector")
			{
				Point? tmp = this.Vector; value = tmp.ToString();
			}
			else if (cname == "YVector")
			{
				Point? tmp = this.YVector; value = tmp.ToString();
			}
			else if (cname == "PenColor")
			{
				Int16? tmp = this.PenColor; value = tmp.ToString();
			}
			else if (cname == "PenWidth")
			{
				Int16? tmp = this.PenWidth; value = tmp.ToString();
			}
			else if (cname == "PenPattern")
			{
				Int16? tmp = this.PenPattern; value = tmp.ToString();
			}
			else if (cname == "HatchStyle")
			{
				Int16? tmp = this.HatchStyle; value = tmp.ToString();
			}
			else if (cname == "Paint")
			{
				// Paint is cast to int and back before formatting, so the text is the enum's own
				// name form.
				int? tmp = (int)this.Paint; value = ((PaintFlags)tmp).ToString();
			}
			else if (cname == "CGColor")
			{
				uint? tmp = this.CGColor; value = tmp.ToString();
			}
			else if (cname == "HeightSize")
			{
				// The public name HeightSize maps to the Height property.
				double? tmp = this.Height; value = tmp.ToString();
			}
			else if (cname == "Width")
			{
				double? tmp = this.Width; value = tmp.ToString();
			}
			else if (cname == "Depth")
			{
				double? tmp = this.Depth; value = tmp.ToString();
			}
			else if (cname == "BottomHeight")
			{
				// The bottom height is rounded again with RoundEntity before formatting, matching
				// how the setter rounds stored values.
				double? tmp = Calc.RoundEntity(this.IntervalFromBottom);
				value = tmp.ToString();
			}
			else if (cname == "BottomHeight_Meter")
			{
				// The same height is converted from millimetres to metres. For example, 1500 gives
				// 1.5.
				double? tmp = Calc.RoundEntity(this.IntervalFromBottom) * 0.001;
				value = tmp.ToString();
			}
			else if (cname == "BaseFloorName")
			{
				value = this.BaseFloorName;
			}
			else if (cname == "BasePoint")
			{
				Point? tmp = this.BasePoint; value = tmp.ToString();
			}
			//【幾何】
			else if (cname == "CenterPoint")
			{
				Point? cp = this.CenterPoint; value = cp.ToString();
			}
			else if (name == "OldFormatedSize")
			{
				// The two FormatedSize names are matched against the full name, not the
				// bracket-stripped name, so either name with a bracket suffix finds no match.
				value = this.FormatedSize;
			}
			else if (name == "FormatedSize")
			{
				value = this.FormatedSize;
			}
			else if (cname == "CenterPointOfLower")
			{
				Point? cp; cp = this.CenterPointOfLower; value = cp.ToString();
			}
			else if (cname == "LeftBottomPointOfLower")
			{
				Point? cp; cp = this.LeftBottomPointOfLower; value = cp.ToString();
			}
			else if (cname == "LeftTopPointOfLower")
			{
				Point? cp; cp = this.LeftTopPointOfLower; value = cp.ToString();
			}
			else if (cname == "RightBottomPointOfLower")
			{
				Point? cp; cp = this.RightBottomPointOfLower; value = cp.ToString();
			}
			else if (cname == "RightTopPointOfLower")
			{
				Point? cp; cp = this.RightTopPointOfLower; value = cp.ToString();
			}
			else if (cname == "CenterPointOfUpper")
			{
				Point? cp; cp = this.CenterPointOfUpper; value = cp.ToString();
			}
			else if (cname == "LeftBottomPointOfUpper")
			{
				Point? cp; cp = this.LeftBottomPointOfUpper; value = cp.ToString();
			}
			else if (cname == "LeftTopPointOfUpper")
			{
				Point? cp; cp = this.LeftTopPointOfUpper; value = cp.ToString();
			}
			else if (cname == "RightBottomPointOfUpper")
			{
				Point? cp; cp = this.RightBottomPointOfUpper; value = cp.ToString();
			}
			else if (cname == "RightTopPointOfUpper")
			{
				Point? cp; cp = this.RightTopPointOfUpper; value = cp.ToString();
			}
			//【挿入点】
			else if (cname == "OnLineTopOfLower")
			{
				// The factor taken from the bracket is passed on to the matching interpolation
				// method, so a name like OnLineTopOfLower with a factor resolves to one point on
				// that edge.
				Point? cp = this.OnLineTopOfLowerPoint(index); value = cp.ToString();
			}
			else if (cname == "OnLineLeftOfLower")
			{
				Point? cp = this.OnLineLeftOfLowerPoint(index); value = cp.ToString();
			}
			else if (cname == "OnLineBottomOfLower")
			{
				Point? cp = this.OnLineBottomOfLowerPoint(index); value = cp.ToString();
			}
			else if (cname == "OnLineRightOfLower")
			{
				Point? cp = this.OnLineRightOfLowerPoint(index); value = cp.ToString();
			}
			else if (cname == "OnLineTopOfUpper")
			{
				Point? cp = this.OnLineTopOfUpperPoint(index); value = cp.ToString();
			}
			else if (cname == "OnLineLeftOfUpper")
			{
				Point? cp = this.OnLineLeftOfUpperPoint(index); value = cp.ToString();
			}
			else if (cname == "OnLineBottomOfUpper")
			{
				Point? cp = this.OnLineBottomOfUpperPoint(index); value = cp.ToString();
			}
			else if (cname == "OnLineRightOfUpper")
			{
				Point? cp = this.OnLineRightOfUpperPoint(index); value = cp.ToString();
			}
			else if (cname == "OnLineLeftBottom")
			{
				Point? cp = this.OnLineLeftBottomPoint(index); value = cp.ToString();
			}
			else if (cname == "OnLineLeftTop")
			{
				Point? cp = this.OnLineLeftTopPoint(index); value = cp.ToString();
			}
			else if (cname == "OnLineRightBottom")
			{
				Point? cp = this.OnLineRightBottomPoint(index); value = cp.ToString();
			}
			else if (cname == "OnLineRightTop")
			{
				Point? cp = this[index]; value = cp.ToString();
			}
			else { return false; }
			return true;
		}

		/// <summary>
		/// パラメータを設定する。
		/// </summary>
		/// <param name="name">パラメータ名</param>
		/// <param name="value">パラメータ値</param>
		/// <returns>設定成功フラグ</returns>
		public override bool SetParameter(string name, string value)
		{
			// The base class gets the first chance. Names here are matched in full, without
			// stripping a bracket part.
			if (base.SetParameter(name, value)) return true;

			//【デザイン】
			if (name == "Normal")
			{
				// Point.Parse handles the same text format that GetParameter produces, so a value
				// read from this entity can be written back in.
				Point cp = Point.Parse(value); this.Normal = cp;
			}
			else if (name == "Vector")
			{
				Point cp = Point.Parse(value); this.Vector = cp;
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
				// Each setter below applies its own rounding, equality check and Backup, so
				// SetParameter adds no history handling of its own.
				this.Height = StringConvert.ToDouble(value);
			}
			else if (name == "Width")
			{
				this.Width = StringConvert.ToDouble(value);
			}
			else if (name == "Depth")
			{
				this.Depth = StringConvert.ToDouble(value);
			}
			else if (name == "BottomHeight")
			{
				// The BottomHeight value is given relative to the base floor, and the setter works
				// out the change in Z from it.
				this.IntervalFromBottom = StringConvert.ToDouble(value);
			}
			else if (name == "BaseFloorName")
			{
				this.BaseFloorName = value;
			}
			else if (name == "BasePoint")
			{
				Point cp = Point.Parse(value); this.BasePoint = cp;
			}
			else if (name == "CenterPointOfLower")
			{
				// The centre setters move the pillar without resizing it, so these names act as
				// placement parameters.
				Point cp = Point.Parse(value); this.CenterPointOfLower = cp;
			}
			else if (name == "CenterPointOfUpper")
			{
				Point cp = Point.Parse(value); this.CenterPointOfUpper = cp;
			}
			else { return false; }
			// YVector, CenterPoint and the corner names are read-only here. They return false
			// above instead of being set.
			return true;
		}
		/// <summary>
		/// パラメータの妥当性を判定する。
		/// </summary>
		/// <param name="errs">エラーメッセージのコレクション</param>
		/// <returns>妥当性フラグ</returns>
		public override bool CheckParameters(StringCollection errs/*null許容*/)
		{
			// All three sizes are checked without stopping at the first failure, so errs can get
			// up to three messages in one call.
			bool result = true;

			// The bound is 0.01, not 0, so any size below 0.01, such as 0.005, is rejected along
			// with zero and negatives.
			if (this.Height < 0.01)
			{
				result = false;
				// errs may be null, in which case only the returned flag reports the result.
				if (errs != null) errs.Add("縦に0以下の数値は指定できません");
			}

			if (this.Width < 0.01)
			{
				result = false;
				if (errs != null) errs.Add("横に0以下の数値は指定できません");
			}

			if (this.Depth < 0.01)
			{
				result = false;
				if (errs != null) errs.Add("高さに0以下の数値は指定できません");
			}

			return result;
		}

		/// <summary>
		/// 一般エンティティのパラメータ連動用プロパティ名のコレクションを取得する。
		/// </summary>
		/// <returns>一般エンティティのパラメータ連動用プロパティ名のコレクション</returns>
		public override StringCollection GetParameterNamesOfParameterLink()
		{

			// The pillar's names are added to the base list. These link names include the two
			// centre points instead of BasePoint.
			StringCollection result = base.GetParameterNamesOfParameterLink();


			result.Add("Design.PenColor");
			result.Add("Design.PenWidth");
			result.Add("Design.PenPattern");
			result.Add("Design.HatchStyle");
			result.Add("Design.Paint");
			result.Add("Design.CGColor");
			result.Add("Route.HeightSize");
			result.Add("Route.Width");
			result.Add("Route.Depth");
			result.Add("Route.BottomHeight");
			result.Add("Route.BaseFloorName");
			result.Add("Geometry.CenterPointOfLower");
			result.Add("Geometry.CenterPointOfUpper");
			result.Add("FormatedString.FormatedSize");

			return result;
		}

		/// <summary>
		/// プロパティユーザインタフェースに表示するプロパティIDのコレクションを取得する。
		/// </summary>
		/// <returns>プロパティIDのコレクション</returns>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// The property panel shows BasePoint instead of the centre points, so those centres
			// can be changed through parameters but are not shown in the panel.
			StringCollection result = base.GetPropertyIDs(arg);
			result.Add("Design.PenColor");
			result.Add("Design.PenWidth");
			result.Add("Design.PenPattern");
			result.Add("Design.HatchStyle");
			result.Add("Design.Paint");
			result.Add("Design.CGColor");
			result.Add("Route.HeightSize");
			result.Add("Route.Width");
			result.Add("Route.Depth");
			result.Add("Route.BottomHeight");
			result.Add("Route.BaseFloorName");
			result.Add("Geometry.BasePoint");
			result.Add("FormatedString.FormatedSize");
			return result;
		}

		/// <summary>
		/// プロパティユーザインタフェース上での状態を取得する。
		/// </summary>
		/// <param name="propertyID">プロパティID</param>
		/// <returns>プロパティID上での状態</returns>
		public override DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			// Only IDs the base class leaves as None are decided here, so base states always take
			// priority.
			DbEntity.PropertyState result = base.GetPropertyState(propertyID);
			if (result == DbEntity.PropertyState.None)
			{
				if (propertyID == "Design.PenColor")
				{
					result = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Design.PenWidth")
				{
					result = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Design.PenPattern")
				{
					result = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Design.HatchStyle")
				{
					result = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Design.Paint")
				{
					result = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Design.CGColor")
				{
					result = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Route.HeightSize")
				{
					result = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Route.Width")
				{
					result = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Route.Depth")
				{
					result = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Route.BottomHeight")
				{
					result = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Route.BaseFloorName")
				{
					result = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "Geometry.BasePoint")
				{
					result = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "FormatedString.FormatedSize")
				{
					// FormatedSize is computed from Height and Width, so it is shown read-only.
					// Any ID not listed keeps None.
					result = DbEntity.PropertyState.ReadOnly;
				}
			}
			return result;
		}

		#endregion // パラメーター

		#region // 図形生成
		/// <summary>
		/// 作図エンティティ部品を生成する。
		/// </summary>
		/// <param name="drawingSurface">作図サーフェース</param>
		/// <returns>作図エンティティ部品</returns>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface/*null禁止*/)
		{
			// This local has the same name as the field and shadows it, so later lines in this
			// method use the possibly cloned copy.
			Primitive primitive;

			// 作図エンティティ部品の雛型を基礎として、
			// そこに作図プリミティブ群を追加する。

			DrawEntity result = this.CreateBasicDrawEntity(drawingSurface);
			// A null template means no drawing is produced for this entity, and the primitive is
			// not touched.
			if (result == null) return null;

			// It starts as the field's Cube and is only replaced by a clone when it needs to
			// change, so the stored primitive never gets comparison or check settings.
			primitive = this.primitive;
			bool cloned = false;

			// 作図比較時は、塗りが塗りでなければ塗りにする。
			if (this.DrawingsComparison && primitive.Paint == PaintFlags.Empty)
			{
				cloned = true;
				// In drawing comparison, an unfilled pillar is drawn filled on a clone so it stays
				// visible in the comparison.
				primitive = primitive.Clone();
				primitive.Paint = PaintFlags.Fill;
			}
			// 凝視モード時は、作図プリミティブ部品に警告色を設定する。
			if (this.CheckMode)
			{
				// The cloned flag stops a second clone when both modes are active, so the fill
				// change from comparison mode stays on the same copy that gets the check colour.
				if (!cloned) { primitive = primitive.Clone(); cloned = true; }
				Color c = this.GetDisplayCheckColor();
				primitive.SetPenColor(c);
			}


			// The Cube adds its own drawing items to the template, whether it is the stored
			// primitive or the modified clone.
			primitive.AddDrawItemsToDrawEntity(result, drawingSurface);
			return result;
		}


		#endregion // 図形生成

		#region // 探索点生成
		/// <summary>
		/// 探索点部品を生成する。
		/// </summary>
		/// <param name="drawingSurface">作図サーフェース</param>
		/// <returns>探索点部品</returns>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface/*null禁止*/)
		{
			// The search-point names match GetParameter names, so MeasureMove can turn a picked
			// point name back into coordinates through GetParameter.
			SearchPoints result = new SearchPoints();

			Point cptl = this.CenterPointOfLower;
			// Eleven fixed points are added: both face centres, all eight corners and the middle
			// of the axis.
			result.AddPoint("CenterPointOfLower", cptl, drawingSurface);

			Point rt = this.RightTopPointOfLower;
			result.AddPoint("RightTopPointOfLower", rt, drawingSurface);

			Point rb = this.RightBottomPointOfLower;
			result.AddPoint("RightBottomPointOfLower", rb, drawingSurface);

			Point lt = this.LeftTopPointOfLower;
			result.AddPoint("LeftTopPointOfLower", lt, drawingSurface);

			Point lb = this.LeftBottomPointOfLower;
			result.AddPoint("LeftBottomPointOfLower", lb, drawingSurface);

			Point cptu = this.CenterPointOfUpper;
			result.AddPoint("CenterPointOfUpper", cptu, drawingSurface);

			Point rtu = this.RightTopPointOfUpper;
			result.AddPoint("RightTopPointOfUpper", rtu, drawingSurface);

			Point rbu = this.RightBottomPointOfUpper;
			result.AddPoint("RightBottomPointOfUpper", rbu, drawingSurface);

			Point ltu = this.LeftTopPointOfUpper;
			result.AddPoint("LeftTopPointOfUpper", ltu, drawingSurface);

			Point lbu = this.LeftBottomPointOfUpper;
			result.AddPoint("LeftBottomPointOfUpper", lbu, drawingSurface);

			Point cp = this.CenterPoint;
			result.AddPoint("CenterPoint", cp, drawingSurface);
			//--------
			Point top = this.RightTopPointOfUpper,
				  bop = this.RightTopPointOfLower;
			// The OnLine entries are added as segments instead of single points, and each name
			// matches a GetParameter branch that reads a factor along the same pair of corners.
			Line liner = new Line(bop, top);
			result.AddOnLine("OnLineRightTop", liner, drawingSurface);
			//--------
			Point bup = this.RightBottomPointOfUpper,
				  bob = this.RightBottomPointOfLower;
			Line lineb = new Line(bob, bup);
			result.AddOnLine("OnLineRightBottom", lineb, drawingSurface);
			//--------
			Point tup = this.LeftTopPointOfUpper,
				  bop2 = this.LeftTopPointOfLower;
			Line linel = new Line(bop2, tup);
			result.AddOnLine("OnLineLeftTop", linel, drawingSurface);
			//--------
			Point bup2 = this.LeftBottomPointOfUpper,
				  bob2 = this.LeftBottomPointOfLower;
			Line linelb = new Line(bob2, bup2);
			result.AddOnLine("OnLineLeftBottom", linelb, drawingSurface);

			// The remaining eight segments follow the four edges of each face, one for each OnLine
			// method.
			Point t = this.RightTopPointOfLower;
			Point b = this.RightBottomPointOfLower;
			Line liner2 = new Line(b,t);
			result.AddOnLine("OnLineRightOfLower", liner2, drawingSurface);

			Point t2 = this.LeftBottomPointOfLower;
			Point b2 = this.LeftTopPointOfLower;
			Line liner3 = new Line(b2,t2);
			result.AddOnLine("OnLineLeftOfLower", liner3, drawingSurface);

			Point t3 = this.LeftTopPointOfLower;
			Point b3 = this.RightTopPointOfLower;
			Line liner4 = new Line(b3,t3);
			result.AddOnLine("OnLineTopOfLower", liner4, drawingSurface);

			Point t4 = this.RightBottomPointOfLower;
			Point b4 = this.LeftBottomPointOfLower;
			Line liner5 = new Line(b4,t4);
			result.AddOnLine("OnLineBottomOfLower", liner5, drawingSurface);

			Point t5 = this.RightTopPointOfUpper;
			Point b5 = this.RightBottomPointOfUpper;
			Line liner6 = new Line(b5,t5);
			result.AddOnLine("OnLineRightOfUpper", liner6, drawingSurface);

			Point t6 = this.LeftBottomPointOfUpper;
			Point b6 = this.LeftTopPointOfUpper;
			Line liner7 = new Line(b6,t6);
			result.AddOnLine("OnLineLeftOfUpper", liner7, drawingSurface);

			Point t7 = this.LeftTopPointOfUpper;
			Point b7 = this.RightTopPointOfUpper;
			Line liner8 = new Line(b7,t7);
			result.AddOnLine("OnLineTopOfUpper", liner8, drawingSurface);

			Point t8 = this.RightBottomPointOfUpper;
			Point b8 = this.LeftBottomPointOfUpper;
			Line liner9 = new Line(b8,t8);
			result.AddOnLine("OnLineBottomOfUpper", liner9, drawingSurface);

			return result;
		}
		#endregion // 探索点生成

		#region // トラッカー生成
		/// <summary>
		/// トラッカーを生成する。
		/// </summary>
		/// <param name="drawingSurface">作図サーフェース</param>
		/// <returns>トラッカー部品</returns>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface/*null禁止*/)
		{
			Trackers result = new Trackers();

			Tracker tracker;

			// YVector is read once and reused for the two trackers that change Height.
			Point y = this.YVector;

			// Each tracker's name matches a branch in ModifyOnAxis, which works out the resize
			// from it. The direction vector gives the positive drag direction on the screen.
			Point tptl = this.TopPointOfLower, tptl2 = this.TopPointOfLower;
			tracker = this.CreateModifyOnAxisTracker(drawingSurface, "TopPointOfLower", tptl2, tptl, y);
			result.Add(tracker);

			// The opposite face edges use negated directions, so dragging outward enlarges the
			// size at either edge.
			Point mfptl = y * -1;
			Point bptl2 = this.BottomPointOfLower, bptl = this.BottomPointOfLower;
			tracker = this.CreateModifyOnAxisTracker(drawingSurface, "BottomPointOfLower", bptl, bptl2, mfptl);
			result.Add(tracker);

			Point mxptl = this.Vector * -1;
			Point lptl = this.LeftPointOfLower, lptl2 = this.LeftPointOfLower;
			tracker = this.CreateModifyOnAxisTracker(drawingSurface, "LeftPointOfLower", lptl2, lptl, mxptl);
			result.Add(tracker);

			Point xptl = this.Vector;
			Point rptl = this.RightPointOfLower, rptl2 = this.RightPointOfLower;
			tracker = this.CreateModifyOnAxisTracker(drawingSurface, "RightPointOfLower", rptl2, rptl, xptl);
			result.Add(tracker);

			// The two centre trackers work along the Normal: the upper one along it and the lower
			// one against it, so both change Depth.
			Point ptl = this.Normal;
			Point ptu = this.CenterPointOfUpper, ptu2 = this.CenterPointOfUpper;
			tracker = this.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", ptu2, ptu, ptl);
			result.Add(tracker);

			Point mfptu = this.Normal * -1;
			Point ptl2 = this.CenterPointOfLower, ptl3 = this.CenterPointOfLower;
			tracker = this.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLower", ptl3, ptl2, mfptu);
			result.Add(tracker);

			Point xdxt = this.Vector;
			Point ydxt = this.Normal;
			Point dg = this.BasePoint;
			// The rotate tracker sits at the base point, with its angle taken from Normal and
			// Vector. No surface is passed for that angle calculation.
			tracker = this.CreateRotateTracker(drawingSurface, dg, GetRotateTrackerAngle(ydxt, xdxt, (IDrawingSurface)null));
			result.Add(tracker);

			Point dgm = this.BasePoint;
			// A move tracker at the base point comes last.
			tracker = this.CreateMoveTracker(drawingSurface, dgm);
			result.Add(tracker);
			return result;
		}
		#endregion

		#region // 隠線生成
		/// <summary>
		/// 隠線部品を生成する。
		/// </summary>
		/// <param name="drawingSurface">作図サーフェース</param>
		/// <param name="gap">ギャップ拡大を考慮した隙間</param>
		/// <returns>隠線部品</returns>
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface/*null禁止*/, float gap)
		{

			// 隠線部品の雛型を基礎として、
			// そこに隠線プリミティブ群を追加する。
			HiddenEntity result = this.CreateBasicHiddenEntity(drawingSurface, gap);
			// Returns null when no hidden-line template is made, and the Cube adds its hidden-line
			// items to the template without cloning, because nothing is changed for this output.
			if (result == null) return null;

			// 隠線プリミティブ部品を追加する。
			primitive.AddHiddenItemsToHiddenEntity(result, drawingSurface);

			return result;
		}

		#endregion // 隠線生成

		#region // 着色生成

		/// <summary>
		/// 陰影部品を生成する。
		/// </summary>
		/// <param name="shadingDocument">陰影図面</param>
		/// <returns>陰影部品</returns>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument/*null禁止*/)
		{

			// ショート処理
			ShadingEntity result = this.CreateBasicShadingEntity(shadingDocument);
			if (result == null) return null;

			// In check mode the shading colour is changed on a clone, so the stored CGColor is
			// kept.
			if (CheckMode)
			{
				Color color = GetDisplayCheckColor();

				Primitive clonedPrimitive = primitive.Clone();
				clonedPrimitive.SetCGColor(color);
				// The document settings are cast to ShadingCreateSettings, so shading needs a
				// document whose Settings are of that type.
				clonedPrimitive.AddShadingItemsToShadingEntity(result, (ShadingCreateSettings)shadingDocument.Settings);
			}
			else
			{
			// 陰影プリミティブ部品を追加する。
				primitive.AddShadingItemsToShadingEntity(result, (ShadingCreateSettings)shadingDocument.Settings);
			}


			return result;
		}

		#endregion // 着色生成

		#region // 外接ボックスの生成

		public virtual Box GetBoundingBox (IDrawingSurface drawingSurface/*非null専用*/)
		{
			// 引数の図面サーフェースは
			// このメソッドの中では利用しません。
			ValleLia.Math.Box result;
			// Builds a default Box and only moves its centre to the base point, so the box
			// reflects the pillar's position but not its size.
			result = new Box ();
			Point cp = this.BasePoint;
			result.Center = cp;
			return result;
		}

		/// <summary>
		/// 外接ボックス
		/// <para>
		/// 外接ボックスの立体化用の平面長方形素子や平板などの素子を返却する。
		/// </para>
		/// <para>
		/// 外接ボックスは図面の拡張に利用したり、
		/// 面同士が可視かどうかを判別する時などに利用します。
		/// </para>
		/// </summary>
		/// <returns>生成された立体</returns>
		public override Box GetBoundingBox()
		{
			// This overload uses the Cube's own bounding box and so covers the full extent of the
			// pillar.
			Box result = primitive.GetBoundingBox();
			return result;
		}

		#endregion // 外接ボックスの生成
		#region // ビューポートクリップ関連
		///
		/// <summary>
		/// ビューポートの表示枠に交差するか。
		/// </summary>
		///
		public override bool IntersectsViewportClipBox(Viewport viewport/*非null*/)
		{
			// 上部矩形の中心(Ｕ)と下部矩形の中心(Ｌ)で表される線分に対して重なるかどうかを返す
			bool result;
			// Only the axis segment between the two face centres is tested, so a pillar whose
			// faces cross the clip box while its axis stays outside counts as not intersecting.
			Line line; Point cptu, cptl;
			cptu = this.CenterPointOfUpper;
			cptl = this.CenterPointOfLower;
			line = new Line(cptl, cptu);
			result = viewport.ClipBox.Intersects(line);
			return result;
		}
		#endregion // ビューポートクリップ関連

		#region // 隣り合っている判定

		/// <summary>
		/// 干渉判定法線 を取得する。
		/// </summary>
		/// <returns>干渉判定法線</returns>
		public override Point GetInterferenceNormal()
		{
			// Adjacency checks use the same orientation vectors as the geometry: Normal here and
			// Vector below.
			return this.Normal;
		}

		/// <summary>
		/// 干渉判定ベクトル を取得する。
		/// </summary>
		/// <returns>干渉判定ベクトル</returns>
		public override Point GetInterferenceVector()
		{
			return this.Vector;
		}

		#endregion // 隣り合っている判定

		public virtual void Move(MoveArg arg/*非null*/)
		{
			// メソッド開始前のインスタンスへの傷つけという
			// 副作用は履歴警度の呼出しで部分的に軽減します。

			this.Backup();

			// Moving the Cube moves both faces together, so no separate update of the upper face
			// is needed.
			this.primitive.Move(arg.MoveVector);
		}

		public virtual void Rotate(RotateArg arg/*非null*/)
		{
			this.Backup ();
			// Rotation about a point is done by moving the base point to the origin, applying the
			// matrix and moving back. For example, base (1000,0,0) and a point (1100,0,0) turned
			// 90° about Z go to (100,0,0), then (0,100,0), then (1000,100,0).
			Point rotateBasePoint = -arg.BasePoint;
			primitive.Move (rotateBasePoint);
			primitive.Rotate (arg.RotateMatrix);
			primitive.Move (arg.BasePoint);
		}

		public virtual void Scale(ScaleArg arg/*非null*/)
		{
			this.Backup ();
			// Scaling uses the same move to the origin, scale and move back, so the scale base
			// point stays fixed and other points scale away from it.
			Point scaleBasePoint = -arg.BasePoint;
			primitive.Move (scaleBasePoint);
			primitive.Scale (arg.Scale);
			primitive.Move (arg.BasePoint);
		}

		public virtual void Reverse(ReverseArg arg/*非null*/)
		{
			this.Backup ();
			// Mirroring reverses the chosen axes around the given base point, using the same
			// move-in and move-back pattern.
			Point reverseBasePoint = -arg.BasePoint;
			primitive.Move (reverseBasePoint);
			primitive.Reverse (arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			primitive.Move (arg.BasePoint);
		}

		public virtual bool MeasureMove(MeasureArg arg/*非null*/)
		{
			string value = null;

			// Measuring from a point to itself has no length, so the call gives up before any
			// backup or change.
			if (arg.BasePointName == arg.MovePointName)
			{
				return false;
			}

			// メソッド開始前のインスタンスへの傷つけという
			// 副作用は履歴警度の呼出しで部分的に軽減します。

			this.Backup();

			//【測定元となる幾何情報を取得】
			value = null;
			// Both named points are resolved through GetParameter, so any name it supports,
			// including OnLine names with a factor, can be a measuring end. A failure returns
			// false after Backup has already run.
			if (GetParameter(arg.BasePointName, ref value) == false) return false;
			Point bp = Point.Parse(value);

			//【測定先となる幾何情報を取得】
			if (GetParameter(arg.MovePointName, ref value) == false) return false;
			Point mp = Point.Parse(value);


			// The axis type decides whether the measurement resizes the footprint (X or Y) or the
			// depth along the Normal (Z). Other axis types are rejected.
			switch (arg.GetAxisType(Normal, Vector))
			{
				case MeasureArg.AxisTypes.AXIS_X: // fall down
				case MeasureArg.AxisTypes.AXIS_Y:
					{
						// The measure argument edits a copy of the lower rectangle, and the
						// resulting width, height and centre are then set through the properties,
						// so each one applies its own rounding and history handling.
						Rectangle shp = primitive.ShapeOfLower;
						if (arg.MeasureMoveRectangle(ref shp, bp, mp) == false) return false;
						// ビル柱全体を移動
						this.Width = shp.Width;
						// Height is applied before the base point moves, so all the new values
						// come from the one rectangle the measure argument adjusted.
						this.Height = shp.Height;
						this.BasePoint = shp.Center;
						break;
					}
				case MeasureArg.AxisTypes.AXIS_Z:
					{
						// MeasureMoveDepth writes the new depth into this local only when it
						// reports success. On failure nothing changes and the method still returns
						// true.
						double depth = 0;
						Rectangle shp = primitive.ShapeOfLower;
						if (arg.MeasureMoveDepth(shp, ref depth, bp, mp, false))
						{
							// When the moved point is on the lower face, the base point moves up
							// by the removed depth so the top stays in place. For example, depth
							// 3000 measured down to 2800 moves the base 200 along the Normal.
							if (arg.MovePointLabel.EndsWith("OfLower"))
							{
								// そこから移動していなくても修正距離の分だけ移動させます。
								Point up = this.Normal * (this.Depth - depth);
								Point nev = this.BasePoint + up;
								this.BasePoint = nev;
							}
							this.Depth = depth;
						}
						break;
					}
				default:
					{
						return false;
					}
			}

			return true;
		}

		/// <summary>
		/// プリミティブリストを生成する。
		/// </summary>
		/// <returns>生成されたプリミティブリスト</returns>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			PrimitiveList result = new PrimitiveList();
			// The list gets a clone, so changes made by the list's owner do not reach this pillar.
			result.Add(this.primitive.Clone());
			return result;
		}

		public virtual void ModifyOnAxis(ModifyOnAxisArg arg/*非null*/)
		{
			// メソッド開始前のインスタンスへの傷つけという
			// 副作用は履歴警度の呼出しで部分的に軽減します。

			this.Backup();

			double value, width, height, depth;

			// The tracker name picks which size changes. Values pass through GetAboveMinimumValue
			// with the current size, so the result is held above that helper's minimum.
			if (arg.Name == "TopPointOfLower"
			 || arg.Name == "BottomPointOfLower")
			{
				if (arg.basePointIsCenter)
				{
					// When the base point is the centre, the tracker value is the half-size, so it
					// is doubled and the rectangle grows evenly about its unchanged centre. For
					// example, 300 gives a height of 600.
					value = arg.Value * 2;
					this.Height = Calc.GetAboveMinimumValue(false, this.Height, value);
				}
				else
				{ // adjustP == false

					// 比較用の高さ値
					value = arg.Value;
					// A one-sided resize: the new height is worked out first so the base point
					// shift can use the difference between the old and new heights.
					height = Calc.GetAboveMinimumValue(false, this.Height, value);

					// 平面移動方向ベクトル
					Point vup = this.YVector * ((this.Height - height) * 0.5);
					// The centre moves by half the change towards the fixed side. For example,
					// height 600 cut to 400 by the top tracker moves the base 100 against YVector,
					// so the bottom edge stays 300 from the old centre.
					Point p;
					if (arg.Name == "TopPointOfLower")
					{
						p = this.BasePoint - vup;
						this.BasePoint = p;
					}
					else
					{
						p = this.BasePoint + vup;
						this.BasePoint = p;
					}
					this.Height = height;
				}
			}
			else if (arg.Name == "LeftPointOfLower"
				  || arg.Name == "RightPointOfLower")
			{
				if (arg.basePointIsCenter)
				{
					value = arg.Value * 2;
					this.Width = Calc.GetAboveMinimumValue(false, this.Width, value);
				}
				else
				{ // basePointIsCenter == false

					// 比較用の高さ値
					value = arg.Value;
					// Same one-sided rule for width along Vector: dragging right keeps the left
					// edge fixed, and dragging left keeps the right edge fixed.
					width = Calc.GetAboveMinimumValue(false, this.Width, value);

					// 平面移動方向ベクトル
					Point vright = this.Vector * ((this.Width - width) * 0.5);
					// From 600 to 400 via the right tracker, the base shifts 100 against Vector,
					// so the left edge stays where it was.
					Point p;
					if (arg.Name == "RightPointOfLower")
					{
						p = this.BasePoint - vright;
						this.BasePoint = p;
					}
					else
					{
						p = this.BasePoint + vright;
						this.BasePoint = p;
					}
					this.Width = width;
				}
			}
			else if (arg.Name == "CenterPointOfUpper"
				|| arg.Name == "CenterPointOfLower")
			{
				if (arg.basePointIsCenter)
				{
					// Centred depth change: the base point moves half the depth difference along
					// the Normal, so the pillar's middle stays fixed. For example, 3000 cut to
					// 2000 moves the base 500 up.
					value = arg.Value * 2;
					depth = Calc.GetAboveMinimumValue(false, this.Depth, value);
					Point vup = this.Normal * ((this.Depth - depth) * 0.5);
					Point p = this.BasePoint + vup;
					this.BasePoint = p;
					this.Depth = depth;
				}
				else
				{ // adjustP == false

					// 比較用の高さ値
					value = arg.Value;
					// One-sided depth change: the new depth is worked out first so the base point
					// shift can use the difference between the old and new depths.
					depth = Calc.GetAboveMinimumValue(false, this.Depth, value);

					// 平面移動方向ベクトル
					if (arg.Name == "CenterPointOfLower")
					{
						// Dragging the lower centre moves the base point by the full depth
						// difference, so the upper face stays fixed. Dragging the upper centre
						// only changes Depth, so the lower face stays fixed.
						Point vup = this.Normal * (this.Depth - depth);
						Point p = this.BasePoint + vup;
						this.BasePoint = p;
					}
					this.Depth = depth;
				}
			}
		}

		public virtual Point GetRouteInfomationBasePoint (bool connectCenter)
		{
			Point result;
			// The connectCenter flag is ignored, and the route point is always the lower face
			// centre.
			result = this.BasePoint;
			return result;
		}
	}
}
