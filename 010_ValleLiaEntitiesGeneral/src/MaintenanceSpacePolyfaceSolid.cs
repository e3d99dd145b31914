/*
 * Models a maintenance space as an extruded polygon. A list of 2D vertices lives in a local frame
 * whose X axis is Vector and whose Y axis is the cross product of Normal and Vector; the frame is
 * anchored at BasePoint, and the polygon is pushed out along Normal by Thickness. GetPolyface and
 * GetPolyfaceSolid rebuild the geometry from these fields on every call, and drawing, shading,
 * bounding boxes, snap points, trackers and the named-point lookups in GetParameter all read that
 * rebuilt solid. Property setters and editing methods call Backup before they change fields. The
 * linkage members tie the space to a host entity: AddLinkForMaintenanceSpace records the space's
 * pose relative to the host, NotifyLinkage restores that pose and mirrors the outline when the
 * host's reverse state has changed, and inserting or removing a vertex renumbers the vertex-based
 * parameter names stored by linked entities.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
	/// <summary>
	/// メンテナンススペース(倉庫、通路)
	/// </summary>
	[Serializable]
	public class MaintenanceSpacePolyfaceSolid : MaintenanceSpaceBase, IMove, IRotate, IScale, IReverse, IMeasure, ICreatePrimitiveList, IModifyOnAxis
	{
		#region コンストラクタ/デストラクタ
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public MaintenanceSpacePolyfaceSolid()
		{
			// 初期化
			this.points = new Point2DArray();
		}
		#endregion

		#region フィールド変数
		/// <summary>
		/// Outline vertices in the local frame, as offsets from basePoint along Vector (X) and
		/// YVector (Y), as SetPoints computes them; SetPoints and SetBasePointToCenter keep them
		/// wound counter-clockwise.
		/// </summary>
		private Point2DArray points = null;
		/// <summary>
		/// Extrusion distance along normal: GetPolyfaceSolid places the upper face at basePoint +
		/// normal * thickness.
		/// </summary>
		private double thickness = 0.0d;
		/// <summary>
		/// Origin of the local frame and the point the lower face plane passes through; moving only
		/// this field moves the whole solid, because the outline is stored relative to it.
		/// </summary>
		private Math.Point basePoint = Math.Point.Empty;
		/// <summary>
		/// Local X axis of the outline; YVector is derived from it and from normal, so changing it
		/// rotates the outline within its plane.
		/// </summary>
		private Math.Point vector = Math.Point.Empty;
		private Math.Point normal = Math.Point.Empty;
		#endregion

		#region プロパティ

		#region Point2D this[int]
		/// <summary>
		/// 指定したインデックス番目にある頂点を、取得または設定します。
		/// </summary>
		/// <param name="index">インデックス</param>
		public Point2D this[int index]
		{
			get
			{
				// An out-of-range index returns Point2D.Empty instead of throwing, so callers
				// cannot tell a missing vertex from an empty one.
				if (index >= 0 && index < this.points.Count)
				{
					Point2D result = this.points[index];
					// GC.KeepAlive(this) only keeps this instance reachable up to this call; it
					// does not change the value returned.
					GC.KeepAlive(this);
					return result;
				}
				else
				{
					Point2D result = Point2D.Empty;
					GC.KeepAlive(this);
					return result;
				}
			}
			set
			{
				// Writes with an out-of-range index are dropped without error, and no undo entry
				// is made for them.
				if (index >= 0 && index < this.points.Count)
				{
					// Assigning an equal vertex returns before Backup, so a no-op assignment
					// leaves the undo history unchanged.
					if (this.points[index] == value)
					{
						GC.KeepAlive(this);
						return;
					}

					this.Backup();
					this.points[index] = value;
					GC.KeepAlive(this);
				}
				else
				{
					GC.KeepAlive(this);
				}
			}
		}
		#endregion

		#region Point2DArray Points
		/// <summary>
		/// 点配列を、取得します。
		/// </summary>
		public Point2DArray Points
		{
			get
			{
				// Returns the stored array itself, so changes made through it skip Backup and the
				// setters' checks.
				return this.points;
			}
		}
		#endregion

		#region double Thickness
		/// <summary>
		/// メンテナンススペースの厚みを、取得または設定します。
		/// </summary>
		public double Thickness
		{
			get
			{
				return this.thickness;
			}
			set
			{
				// The value is rounded before the comparison, so a new value that rounds to the
				// current thickness neither backs up nor changes anything.
				value = Calc.RoundEntity(value);
				if (Calc.IsNearValue(this.thickness, value))
				{
					GC.KeepAlive(this);
					return;
				}

				this.Backup();
				this.thickness = value;
			}
		}
		#endregion

		#region Point BasePoint
		/// <summary>
		/// メンテナンススペースの下面の左下あるいは底面図形の指定ポイントを、取得または設定します。
		/// </summary>
		public override Math.Point BasePoint
		{
			get
			{
				return this.basePoint;
			}
			set
			{
				// IsNear compares within a tolerance, so a tiny move is treated as no change and
				// records no undo step.
				if (this.basePoint.IsNear(value))
				{
					GC.KeepAlive(this);
					return;
				}

				this.Backup();
				this.basePoint = value;
			}
		}
		#endregion

		#region Point Vector
		/// <summary>
		/// メンテナンススペースの下面の左右方向を示すベクトルを、取得または設定します。
		/// </summary>
		public Math.Point Vector
		{
			get
			{
				return this.vector;
			}
			set
			{
				if (this.vector.IsNear(value))
				{
					GC.KeepAlive(this);
					return;
				}

				this.Backup();
				this.vector = value;
			}
		}
		#endregion

		#region Point Normal
		/// <summary>
		/// メンテナンススペースの下面の法線ベクトル、底面図形が存在する平面を示すベクトルを、取得または設定します。
		/// (厚みの方向のベクトルです。)
		/// </summary>
		public Math.Point Normal
		{
			get
			{
				return this.normal;
			}
			set
			{
				if (this.normal.IsNear(value))
				{
					GC.KeepAlive(this);
					return;
				}

				this.Backup();
				this.normal = value;
			}
		}
		#endregion

		#region 座標
		/// <summary>
		/// Y方向ベクトルを、取得します。
		/// </summary>
		public Math.Point YVector
		{
			get
			{
				Math.Point retVector;
				Math.Point xVector;
				Math.Point normal;

				xVector = this.Vector;

				//YVector = NormalVector X XVector
				normal = this.Normal;
				// The cross product makes YVector perpendicular to both Normal and Vector;
				// together the three form the axes that outline Y values are measured along.
				retVector = Math.Point.Cross(normal, xVector);

				GC.KeepAlive(this);
				return retVector;
			}
		}
		/// <summary>
		/// 選択された階層から基準フロアの天井までのメンテナンススペースの縦を取得、設定します。
		/// </summary>
		public double RelativeHeight
		{
			get
			{
				double dist;
				Math.Point basePoint;

				basePoint = this.BasePoint;
				// Converts the absolute Z of the base point into a height relative to the named
				// base floor, as FloorHeightSetting defines it.
				dist = base.FloorHeightSetting.GetReviceHeightFromFloor(basePoint.Z, this.BaseFloorName);

				GC.KeepAlive(this);
				return dist;
			}
			set
			{
				Math.Point basePoint;
				double floorLevel = 0.0d;

				// floorLevel stays 0 if GetFloorLevel does not fill it, and the new Z is then the
				// value itself.
				base.FloorHeightSetting.GetFloorLevel(this.BaseFloorName, ref floorLevel);
				basePoint = this.BasePoint;
				Math.Point temp = this.BasePoint;
				// Only Z is replaced; for example, a floor level of 3000 and a value of 500 give Z
				// = 3500 with X and Y unchanged. Assigning through BasePoint means Backup runs
				// only if the point actually moves.
				basePoint = new Math.Point(temp.X, basePoint.Y, floorLevel + value);
				this.BasePoint = basePoint;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 基準階層の天井からのインターバル(基準フロアからのマシンの天井の高さ	マシン上面の高さ)を取得、設定します。
		/// </summary>
		public double IntervalFromTop
		{
			get
			{
				// The top is measured as base Z plus Thickness, which matches the upper face when
				// Normal is the world Z axis.
				double value = this.BasePoint.Z + this.Thickness;
				double temp = base.FloorHeightSetting.GetReviceHeightFromFloor(value, this.BaseFloorName);
				GC.KeepAlive(this);
				return temp;
			}
			set
			{
				value = Calc.RoundEntity(value);
				// Undo情報のバックアップ
				this.Backup();

				// 平行移動量を求める
				Math.Point moveVector;
				// The shift is the difference between the requested and the current top interval.
				// For example, a current 2000 and a requested 2500 move basePoint by normal * 500,
				// which reaches the target when Normal is the unit Z axis; the field is written
				// directly after an explicit Backup.
				double dist = value - this.IntervalFromTop;
				moveVector = this.normal * dist;

				// 平行移動。
				this.basePoint += moveVector;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 基準階層の床からの高さを取得、設定します。
		/// </summary>
		public double IntervalFromBottom
		{
			get
			{
				double tmp = this.BasePoint.Z;
				double tmp2 = base.FloorHeightSetting.GetReviceHeightFromFloor(tmp, this.BaseFloorName);
				GC.KeepAlive(this);
				return tmp2;
			}
			set
			{
				value = Calc.RoundEntity(value);
				// Undo情報のバックアップ
				this.Backup();

				// 平行移動量を求める
				Math.Point iPoint;
				// Same approach as IntervalFromTop but measured from the base Z: the difference is
				// applied as a shift along normal, and the thickness is untouched.
				double tmp = value - this.IntervalFromBottom;
				iPoint = this.normal * tmp;

				// 平行移動。
				this.basePoint += iPoint;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// メンテナンススペースの高さを、取得または設定します。
		/// </summary>
		public double Height
		{
			get
			{
				// An empty outline reports zero height, and CheckParameters then flags it as below
				// 0.01.
				if (this.points.Count == 0)
				{
					GC.KeepAlive(this);
					return 0.0d;
				}

				Rectangle rct = new Rectangle();

				rct.Normal = this.Normal;
				rct.Vector = this.Vector;

				Point2D max = this.points[0];
				Point2D min = this.points[0];
				Point2D p;

				// max and min are grown over every vertex, so the result is the Y extent of the
				// outline in the local frame, not of the world geometry.
				for (int n = 1; n < this.points.Count; n++)
				{
					p = this.points[n];
					max.Maximize(p);
					p = this.points[n];
					min.Minimize(p);
				}

				GC.KeepAlive(this);
				return max.Y - min.Y;
			}
			set
			{
				value = Calc.RoundEntity(value);
				this.Backup();

				// Sizes below 1.0 are raised to 1.0, so the outline can never be scaled flat by
				// this setter.
				if (value < 1.0d)
				{
					value = 1.0d;
				}
				// The current size comes from the polyface range, and SetHeightSize scales every
				// vertex Y by value / current. For example, a range height of 200 and a value of
				// 300 scale Y by 1.5 about the local origin.
				Math.Rectangle rectangle = GetPolyface().GetRange();
				this.SetHeightSize(value, rectangle.Height);
			}
		}
		/// <summary>
		/// メンテナンススペースの幅を、取得または設定します。
		/// </summary>
		public double Width
		{
			get
			{
				if (this.points.Count == 0)
				{
					GC.KeepAlive(this);
					return 0.0d;
				}

				Rectangle rct = new Rectangle();

				rct.Normal = this.Normal;
				rct.Vector = this.Vector;

				Point2D max = this.points[0];
				Point2D min = this.points[0];
				Point2D p;

				for (int n = 1; n < this.points.Count; n++)
				{
					p = this.points[n];
					max.Maximize(p);
					p = this.points[n];
					min.Minimize(p);
				}

				GC.KeepAlive(this);
				return max.X - min.X;
			}
			set
			{
				value = Calc.RoundEntity(value);
				this.Backup();
				if (value < 1.0d)
				{
					value = 1.0d;
				}
				// Same path as Height but for X: SetWeightSize scales vertex X by the ratio of the
				// requested width to the polyface range width.
				Math.Rectangle rectangle = GetPolyface().GetRange();
				this.SetWeightSize(value, rectangle.Width);
			}
		}
		#endregion

		#region IEntityPointList メンバ
		/// <summary>
		/// エンティティの種類名を取得します
		/// </summary>
		public override string EntityType
		{
			get
			{
				return "General.MaintenanceSpacePolyfaceSolid.MaintenanceSpacePolyfaceSolid";
			}
		}
		#endregion

		#region IToolTipMessage メンバ
		/// <summary>
		/// ツールチップオブジェクトから トップの高さを抽出して返す
		/// </summary>
		public override string ToolTipMessage
		{
			get
			{
				string str = "";

				// In plan mode the tooltip is an empty string; otherwise it is the base floor name
				// followed by the signed bottom height.
				if (ValleLia.Application.PlanMode == false)
				{
					ValleLia.Tools.PropertyInfo propertyInfo;
					string name;
					string baseFloorName;
					ValleLia.Tools.PropertyInfo dpi;
					name = "Route.BaseFloorName";
					dpi = ValleLia.Application.PropertyInfos[name];
					baseFloorName = this.GetPropertyText(dpi);

					name = "Route.BottomHeight";
					propertyInfo = ValleLia.Application.PropertyInfos[name];

					string from;
					string to;
					string value;
					// The unit suffix is stripped so the number can be parsed for its sign.
					from = "mm";
					to = "";
					value = this.GetPropertyText(propertyInfo).Replace(from, to);
					// Zero and positive heights get an explicit "+", while negative text already
					// carries "-". For example, "FL" with "250mm" gives "FL+250", and "-100mm"
					// gives "FL-100".
					if (StringConvert.ToDouble(value) >= 0)
					{
						str = baseFloorName + "+" + value;
					}
					else
					{
						str = baseFloorName + value;
					}
				}
				GC.KeepAlive(this);
				return str;
			}
		}
		#endregion

		#endregion

		#region メソッド

		#region クローン
		/// <summary>
		/// このインスタンスが保持するデータのバックアップを作成します
		/// </summary>
		/// <returns>クローンして作成したインスタンス</returns>
		public override DbEntity Clone()
		{
			MaintenanceSpacePolyfaceSolid entity;

			// Cloning builds an empty instance and lets Copy fill it, so every field Copy handles
			// is carried over.
			entity = new ValleLia.Entities.General.MaintenanceSpacePolyfaceSolid();
			entity.Copy(this);
			return entity;
		}
		/// <summary>
		/// コピーを作成します
		/// </summary>
		/// <param name="sourceEntity">コピー元</param>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);

			// Base fields are always copied; this class's own fields are copied only when the
			// source is the same type, and other sources leave them as they were.
			MaintenanceSpacePolyfaceSolid entity = sourceEntity as MaintenanceSpacePolyfaceSolid;
			if (entity != null)
			{
				this.basePoint = entity.basePoint;
				this.normal = entity.normal;
				this.vector = entity.vector;
				this.points = entity.points.Clone();
				this.thickness = entity.thickness;
			}
		}
		#endregion

		#region 入出力
		/// <summary>
		/// 辞書から読み込みます。
		/// </summary>
		/// <param name="reader">読み込みに使用するクラス</param>
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);

			// The keys match those used by Write; if a key is missing, the current field value is
			// kept.
			reader.ReadPoint("BasePoint", ref this.basePoint);
			reader.ReadPoint("Normal", ref this.normal);
			reader.ReadPoint("Vector", ref this.vector);

			int n;
			int count = 0;
			string itemName;
			Math.Point iPoint;

			// Vertices are read only when PointsCount is present, and they are appended to the
			// existing list without clearing it, so Read expects a freshly constructed instance.
			if (reader.ReadInt32("PointsCount", ref count))
			{
				for (n = 0; n < count; n++)
				{
					itemName = "Points" + n;
					iPoint = new Math.Point();
					reader.ReadPoint(itemName, ref iPoint);
					// Each vertex is stored as a 3D point under "Points" plus its index and
					// converted back to a 2D point through op_Implicit.
					System.Drawing.PointF p2 = iPoint.op_Implicit();
					this.points.Add(p2);
				}
			}

			reader.ReadDouble("Thickness", ref this.thickness);

			GC.KeepAlive(this);
		}
		/// <summary>
		/// 辞書へ書き込みます。
		/// </summary>
		/// <param name="writer">書き込みに使用するクラス</param>
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);
			writer.WritePoint("BasePoint", this.basePoint);
			writer.WritePoint("Normal", this.normal);
			writer.WritePoint("Vector", this.vector);

			int n;
			Math.Point iPoint;
			string itemName;
			// Write stores the count first so that Read knows how many "Points{n}" keys to look
			// up.
			writer.WriteInt32("PointsCount", this.points.Count);
			for (n = 0; n < this.points.Count; n++)
			{
				Point2D p2 = this.points[n];
				iPoint = p2.op_Implicit();
				itemName = "Points" + n;
				writer.WritePoint(itemName, iPoint);
			}

			writer.WriteDouble("Thickness", this.thickness);
			GC.KeepAlive(this);
		}
		#endregion

		#region パラメータ処理
		/// <summary>
		/// 名前に対応するパラメータを取得する。
		/// </summary>
		/// <param name="name">パラメータの名前</param>
		/// <param name="value">[ref]パラメータ値</param>
		/// <returns>取得できたならtrue</returns>
		public override bool GetParameter(string name, ref string value)
		{
			// Base-class parameters are checked first and win over any name handled here.
			if (base.GetParameter(name, ref value) == true)
			{
				return true;
			}

			int plus;
			double rate;

			// The bare name decides the branch. The full name still supplies the vertex index in
			// parentheses and the rate in brackets; for example, "OnLineOfLower(2)[0.25]" gives
			// index 2 and rate 0.25.
			string parameterName = StringConvert.GetParameterName(name);
			// 高さ
			if (parameterName == "Height")
			{
				double dist;

				dist = this.RelativeHeight;
				value = dist.ToString();
				return true;
			}
			// 天高
			if (parameterName == "TopHeight")
			{
				double dist;

				dist = Calc.RoundEntity(this.IntervalFromTop);
				value = dist.ToString();
				return true;
			}
			// 床高
			if (parameterName == "BottomHeight")
			{
				double dist;

				dist = Calc.RoundEntity(this.IntervalFromBottom);
				value = dist.ToString();
				return true;
			}
			// 厚み
			if (parameterName == "Thickness_Machine")
			{
				double value2;
				value2 = Calc.RoundEntity(this.Thickness);
				value = value2.ToString();
				return true;
			}
			// 幅
			if (parameterName == "Width_Machine")
			{
				double dist;

				dist = Calc.RoundEntity(this.Width);
				value = dist.ToString();
				return true;
			}
			// 高さ
			if (parameterName == "HeightSize_Machine")
			{
				double dist;

				dist = Calc.RoundEntity(this.Height);
				value = dist.ToString();
				return true;
			}
			// 法線ベクトル
			if (parameterName == "Normal")
			{
				Math.Point normal = this.Normal;
				value = normal.ToString();
				return true;
			}
			// XVector
			if (parameterName == "Vector")
			{
				Math.Point vector = this.Vector;
				value = vector.ToString();
				return true;
			}
			// YVector
			if (parameterName == "YVector")
			{
				Math.Point vector = this.YVector;
				value = vector.ToString();
				return true;
			}
			//BasePoint
			if (parameterName == "BasePoint")
			{
				Math.Point basePoint = this.BasePoint;
				value = basePoint.ToString();
				return true;
			}

			// The solid and its ranges are built only once the cheap scalar and vector names have
			// been ruled out, because every later name depends on them.
			Primitives.PolyfaceSolid primitive = this.GetPolyfaceSolid();
			Math.Rectangle lrct;
			Math.Rectangle urct;

			lrct = primitive.GetPolyface().GetRange();
			urct = primitive.GetPolyface().GetRange();
			// Both ranges start as the lower-face range; the upper one is then lifted by Thickness
			// along the range normal, so the upper centre lies directly above the lower centre.
			urct.Center += lrct.Normal * this.Thickness;

			Plane upper;
			Plane lower;

			// The planes take their normals from the solid's faces and pass through the two range
			// centres, so the side points below are projected onto the correct face.
			upper = new Plane();
			upper.Normal = primitive.PlaneOfUpper.Normal;
			upper.Point = urct.Center;

			lower = new Plane();
			lower.Normal = primitive.PlaneOfLower.Normal;
			lower.Point = lrct.Center;

			// 底面中心。
			if (parameterName == "CenterPointOfLower")
			{
				value = lrct.Center.ToString();
				return true;
			}
			// 底面右。
			if (parameterName == "RightPointOfLower")
			{
				Math.Point p;				// 指定点

				// The range's side point is projected along Normal onto the lower plane, so the
				// point returned always lies on the lower face.
				p = lower.Project(lrct.Right, this.Normal);
				value = p.ToString();
				return true;
			}
			// 底面上部。
			if (parameterName == "TopPointOfLower")
			{
				Math.Point p;				// 指定点

				p = lower.Project(lrct.Top, this.Normal);
				value = p.ToString();
				return true;
			}
			// 底面左側。
			if (parameterName == "LeftPointOfLower")
			{
				Math.Point p;				// 指定点

				p = lower.Project(lrct.Left, this.Normal);
				value = p.ToString();
				return true;
			}
			// 底面下側。
			if (parameterName == "BottomPointOfLower")
			{
				Math.Point p;				// 指定点

				p = lower.Project(lrct.Bottom, this.Normal);
				value = p.ToString();
				return true;
			}

			// 上面中心。
			if (parameterName == "CenterPointOfUpper")
			{
				value = urct.Center.ToString();
				return true;
			}
			// 上面右。
			if (parameterName == "RightPointOfUpper")
			{
				Math.Point p;				// 指定点

				p = upper.Project(urct.Right, this.Normal);
				value = p.ToString();
				return true;
			}
			// 上面上部。
			if (parameterName == "TopPointOfUpper")
			{
				Math.Point p;				// 指定点

				p = upper.Project(urct.Top, this.Normal);
				value = p.ToString();
				return true;
			}
			// 上面左側。
			if (parameterName == "LeftPointOfUpper")
			{
				Math.Point p;				// 指定点

				p = upper.Project(urct.Left, this.Normal);
				value = p.ToString();
				return true;
			}
			// 上面下側。
			if (parameterName == "BottomPointOfUpper")
			{
				Math.Point p;				// 指定点

				p = upper.Project(urct.Bottom, this.Normal);
				value = p.ToString();
				return true;
			}

			PointArray pointLower;
			PointArray pointUpper;
			// The vertex positions of the lower and upper faces; both names and edges below index
			// into these arrays by outline vertex.
			pointLower = primitive.GetPointsOfLower();
			pointUpper = primitive.GetPointsOfUpper();

			// 上下線上点。
			int numericalParameter;
			// plus is the next vertex with wrap-around, so the last edge closes back to vertex 0;
			// with 4 vertices, index 3 gives plus 0 and index 1 gives plus 2.
			numericalParameter = StringConvert.GetParameterParenthesisToInt(name, 0);
			if (numericalParameter >= pointLower.Count - 1)
			{
				plus = 0;
			}
			else
			{
				plus = numericalParameter + 1;
			}

			// The rate defaults to 0 when the name has no bracket, which selects the start of the
			// edge.
			rate = StringConvert.GetParameterBracketToDouble(name, 0);

			// 底線上点。
			if (parameterName == "PassPointOfLower")
			{
				// An index outside the vertex range falls through to the later checks and ends in
				// a false result.
				if (numericalParameter >= 0 && numericalParameter < pointLower.Count)
				{
					Math.Point p;				// 指定点

					p = pointLower[numericalParameter];
					value = p.ToString();
					return true;
				}
			}
			// 天面線上点。
			if (parameterName == "PassPointOfUpper")
			{
				if (numericalParameter >= 0 && numericalParameter < pointLower.Count)
				{
					Math.Point p;				// 指定点

					p = pointUpper[numericalParameter];
					value = p.ToString();
					return true;
				}
			}
			// 底面線上点
			if (parameterName == "OnLineOfLower")
			{
				if (numericalParameter >= 0 && numericalParameter < pointLower.Count)
				{
					Math.Point p;				// 指定点

					// Interpolates along the lower edge from vertex index to vertex plus: rate 0
					// gives the start vertex, 0.5 the midpoint and 1 the next vertex.
					p = Math.Line.Lerp(pointLower[numericalParameter], pointLower[plus], rate);
					value = p.ToString();
					return true;
				}
			}
			// 天面線上点
			if (parameterName == "OnLineOfUpper")
			{
				if (numericalParameter >= 0 && numericalParameter < pointLower.Count)
				{
					Math.Point p;				// 指定点

					p = Math.Line.Lerp(pointUpper[numericalParameter], pointUpper[plus], rate);
					value = p.ToString();
					return true;
				}
			}

			// 底線と天面線上点
			if (parameterName == "OnLine")
			{
				if (numericalParameter >= 0 && numericalParameter < pointLower.Count)
				{
					Math.Point p;				// 指定点

					// OnLine runs between the same vertex on the lower and upper faces, so rate
					// 0.5 is halfway up the side edge.
					p = Math.Line.Lerp(pointLower[numericalParameter], pointUpper[numericalParameter], rate);
					value = p.ToString();
					return true;
				}
			}
			// An unknown name, or an index outside the vertex range, returns false and leaves
			// value unchanged.
			GC.KeepAlive(this);
			return false;
		}
		/// <summary>
		/// パラメータを設定。
		/// </summary>
		/// <param name="name">パラメータの名前</param>
		/// <param name="value">パラメータの値</param>
		/// <returns>成功ならtrue</returns>
		public override bool SetParameter(string name, string value)
		{
			// Unlike GetParameter, names are compared whole here, so only plain names without
			// index or rate can be set.
			if (base.SetParameter(name, value) == true)
			{
				return true;
			}

			// 高さ
			if (name == "Height")
			{
				// Each branch assigns through the property, so rounding, clamping and Backup
				// happen as in direct property use.
				this.RelativeHeight = StringConvert.ToDouble(value);
				return true;
			}
			// 天高
			if (name == "TopHeight")
			{
				this.IntervalFromTop = StringConvert.ToDouble(value);
				return true;
			}
			// 床高
			if (name == "BottomHeight")
			{
				this.IntervalFromBottom = StringConvert.ToDouble(value);
				return true;
			}
			// 厚み
			if (name == "Thickness_Machine")
			{
				this.Thickness = StringConvert.ToDouble(value);
				return true;
			}
			// 幅
			if (name == "Width_Machine")
			{
				this.Width = StringConvert.ToDouble(value);
				return true;
			}
			// 高さ
			if (name == "HeightSize_Machine")
			{
				this.Height = StringConvert.ToDouble(value);
				return true;
			}
			// 基準点
			if (name == "BasePoint")
			{
				Math.Point p;				// 指定点

				p = Math.Point.Parse(value);
				this.BasePoint = p;
				return true;
			}
			// Orientation, derived points and vertex positions cannot be set by name; they return
			// false here.
			GC.KeepAlive(this);
			return false;
		}
		#endregion

		#region リンケージ設定必要プロパティ通知
		/// <summary>
		/// プロパティ表示グループ取得通知
		/// </summary>
		/// <param name="arg"></param>
		/// <returns></returns>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// The IDs added here are the ones GetPropertyState adjusts, and ToolTipMessage reads
			// "Route.BottomHeight" through the same property system.
			StringCollection result = base.GetPropertyIDs(arg);

			result.Add("Route.TopHeight");
			result.Add("Route.BottomHeight");
			result.Add("Route.Height");
			result.Add("Route.Thickness_Machine");
			result.Add("Route.Width_Machine");
			result.Add("Route.HeightSize_Machine");
			result.Add("Geometry.BasePoint");
			result.Add("Geometry.Normal");
			result.Add("Geometry.Vector");
			GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// プロパティ状態通知
		/// </summary>
		/// <param name="propertyID"></param>
		/// <returns></returns>
		public override PropertyState GetPropertyState(string propertyID)
		{
			PropertyState result = base.GetPropertyState(propertyID);
			// Only properties that the base reports as Normal are changed, so a state the base
			// already restricted is kept.
			if (result == PropertyState.Normal)
			{
				if (propertyID == "Route.TopHeight")
				{
					result = PropertyState.ReadOnly;
				}
				else if (propertyID == "Route.BottomHeight")
				{
					result = PropertyState.ReadOnly;
				}
				else if (propertyID == "Route.Height")
				{
					result = PropertyState.ReadOnly;
				}
				else if (propertyID == "Route.Thickness_Machine")
				{
					result = PropertyState.ReadOnly;
				}
				else if (propertyID == "Route.Width_Machine")
				{
					result = PropertyState.ReadOnly;
				}
				else if (propertyID == "Route.HeightSize_Machine")
				{
					result = PropertyState.ReadOnly;
				}
				else if (propertyID == "Geometry.BasePoint")
				{
					result = PropertyState.ReadOnly;
				}
				else if (propertyID == "Geometry.Normal")
				{
					// Normal and Vector are given the None state, unlike the dimension properties,
					// which are shown read-only.
					result = PropertyState.None;
				}
				else if (propertyID == "Geometry.Vector")
				{
					result = PropertyState.None;
				}
			}
			GC.KeepAlive(this);
			return result;
		}
		#endregion

		#region パラメータチェック
		/// <summary>
		/// 生成するパラメータの指定が正しいかどうかチェックする
		/// </summary>
		/// <param name="errs">エラーメッセージリスト</param>
		/// <returns>全チェックがＯＫの場合はtrueを返す</returns>
		public override bool CheckParameters(StringCollection errs)
		{
			bool result = true;
			// All three checks always run, so every failing dimension adds its message; errs may
			// be null when only the boolean result is wanted.
			if (this.Width < 0.01d)
			{
				result = false;
				if (errs != null)
				{
					errs.Add("横に0以下の数値は指定できません");
				}
			}

			if (this.Height < 0.01d)
			{
				result = false;
				if (errs != null)
				{
					errs.Add("縦に0以下の数値は指定できません");
				}
			}

			if (this.Thickness < 0.01d)
			{
				result = false;
				if (errs != null)
				{
					errs.Add("厚みに0以下の数値は指定できません");
				}
			}

			GC.KeepAlive(this);
			return result;
		}
		#endregion

		#region 描画に必要な情報の通知
		/// <summary>
		/// 描画データ作成通知
		/// </summary>
		/// <param name="drawingSurface"></param>
		/// <returns></returns>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			// If the base returns no draw entity, nothing is drawn and no solid is built.
			DrawEntity drawEntity = base.CreateBasicDrawEntity(drawingSurface);
			if (drawEntity == null)
			{
				return null;
			}

			// The solid is rebuilt on each call, so the paint and pen changes below affect only
			// this drawing and are not stored on the entity.
			Primitive primitive = this.GetPolyfaceSolid();

			// In drawing-comparison mode, default-coloured fill is switched off, while explicitly
			// set paint is kept.
			if (this.DrawingsComparison == true)
			{
				if (primitive.Paint == PaintFlags.DefaultColor)
				{
					primitive.Paint = PaintFlags.NotPaint;
				}
			}
			// Check mode overrides the pen with a colour chosen for the base point's location.
			if (this.CheckMode == true)
			{
				System.Drawing.Color iC;
				iC = this.GetDisplayCheckColor(this.BasePoint);
				primitive.SetPenColor(iC);
			}

			primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);

			GC.KeepAlive(this);
			return drawEntity;
		}
		/// <summary>
		/// スナップ点通知
		/// </summary>
		/// <param name="drawingSurface"></param>
		/// <returns></returns>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			int n;
			SearchPoints spts;
			int plus;

			Primitives.PolyfaceSolid primitive = this.GetPolyfaceSolid();
			spts = new SearchPoints();

			Polyface polyface = this.GetPolyface();
			PointArray pointLower;
			PointArray pointUpper;
			// The face vertex arrays are taken from the polyface at the solid's upper and lower
			// planes, one point per outline vertex.
			pointUpper = polyface.GetPoints(primitive.PlaneOfUpper);
			pointLower = polyface.GetPoints(primitive.PlaneOfLower);

			// The loop runs over the outline vertex count and indexes both face arrays, so it
			// relies on each face having a point for every outline vertex.
			for (n = 0; n < this.Points.Count; n++)
			{
				// The last vertex pairs with vertex 0, so the closing edge also gets an on-line
				// snap.
				if (n == this.Points.Count - 1)
				{
					plus = 0;
				}
				else
				{
					plus = n + 1;
				}

				// Snap names come from PrmName with the vertex index, which yields the same names
				// GetParameter resolves to positions.
				spts.AddPoint(PrmName.get_PassPointsOfUpper(n), pointUpper[n], drawingSurface);
				Math.Line lin_temp;
				lin_temp = new Math.Line(pointUpper[n], pointUpper[plus]);
				spts.AddOnLine(PrmName.get_OnLinesOfUpper(n), lin_temp, drawingSurface);

				spts.AddPoint(PrmName.get_PassPointsOfLower(n), pointLower[n], drawingSurface);
				Math.Line lin_temp2;
				lin_temp2 = new Math.Line(pointLower[n], pointLower[plus]);
				spts.AddOnLine(PrmName.get_OnLinesOfLower(n), lin_temp2, drawingSurface);

				Math.Line lin_temp3;
				// The side edge joins the same vertex on both faces, matching the OnLine
				// parameter.
				lin_temp3 = new Math.Line(pointLower[n], pointUpper[n]);
				spts.AddOnLine(PrmName.get_OnLines(n), lin_temp3, drawingSurface);
			}

			Math.Point basePoint = this.BasePoint;
			// The base point is added last as a fixed-name snap that GetParameter and SetParameter
			// also handle.
			spts.AddPoint("BasePoint", basePoint, drawingSurface);
			GC.KeepAlive(this);
			return spts;
		}
		/// <summary>
		/// トラッカー取得通知
		/// </summary>
		/// <param name="drawingSurface"></param>
		/// <returns></returns>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			string value = null;
			Trackers trackers = new Trackers();

			// Each grip position is resolved through GetParameter by name, so trackers,
			// GetParameter and ModifyOnAxis share one set of names; value is overwritten on every
			// call.
			value = null;
			this.GetParameter("RightPointOfLower", ref value);
			Math.Point RightPointOfLower = Math.Point.Parse(value);
			this.GetParameter("TopPointOfLower", ref value);
			Math.Point TopPointOfLower = Math.Point.Parse(value);
			this.GetParameter("LeftPointOfLower", ref value);
			Math.Point LeftPointOfLower = Math.Point.Parse(value);
			this.GetParameter("BottomPointOfLower", ref value);
			Math.Point BottomPointOfLower = Math.Point.Parse(value);
			this.GetParameter("CenterPointOfLower", ref value);
			Math.Point CenterPointOfLower = Math.Point.Parse(value);

			this.GetParameter("RightPointOfUpper", ref value);
			Math.Point RightPointOfUpper = Math.Point.Parse(value);
			this.GetParameter("TopPointOfUpper", ref value);
			Math.Point TopPointOfUpper = Math.Point.Parse(value);
			this.GetParameter("LeftPointOfUpper", ref value);
			Math.Point LeftPointOfUpper = Math.Point.Parse(value);
			this.GetParameter("BottomPointOfUpper", ref value);
			Math.Point BottomPointOfUpper = Math.Point.Parse(value);
			this.GetParameter("CenterPointOfUpper", ref value);
			Math.Point CenterPointOfUpper = Math.Point.Parse(value);

			Math.Point dir;
			Tracker tracker;

			// 現在の向きからベクトルを求める
			dir = this.YVector;

			// 底面上部。
			tracker = base.CreateModifyOnAxisTracker(drawingSurface, "TopPointOfLower", TopPointOfLower, TopPointOfLower, dir);
			if (tracker != null)
			{
				tracker.Mode = TrackerMode.Axis;
				trackers.Add(tracker);
			}
			// 底面下側。
			dir = -this.YVector;
			tracker = base.CreateModifyOnAxisTracker(drawingSurface, "BottomPointOfLower", BottomPointOfLower, BottomPointOfLower, dir);
			if (tracker != null)
			{
				tracker.Mode = TrackerMode.Axis;
				trackers.Add(tracker);
			}
			// 底面左側。
			dir = -this.Vector;
			tracker = base.CreateModifyOnAxisTracker(drawingSurface, "LeftPointOfLower", LeftPointOfLower, LeftPointOfLower, dir);
			if (tracker != null)
			{
				tracker.Mode = TrackerMode.Axis;
				trackers.Add(tracker);
			}
			// 底面右
			dir = this.Vector;
			tracker = base.CreateModifyOnAxisTracker(drawingSurface, "RightPointOfLower", RightPointOfLower, RightPointOfLower, dir);
			if (tracker != null)
			{
				tracker.Mode = TrackerMode.Axis;
				trackers.Add(tracker);
			}

			// 底面中心。
			dir = -this.Normal;
			// The centre grips are added without Axis mode, unlike the side grips.
			tracker = base.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLower", CenterPointOfLower, CenterPointOfLower, dir);
			if (tracker != null)
			{
				trackers.Add(tracker);
			}

			// 上面中心。
			dir = this.Normal;
			tracker = base.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", CenterPointOfUpper, CenterPointOfUpper, dir);
			if (tracker != null)
			{
				trackers.Add(tracker);
			}

			// 移動。
			Math.Point temp = BasePoint;
			// The move and rotate trackers both sit at the base point, which is the pivot Rotate
			// turns around.
			tracker = base.CreateMoveTracker(drawingSurface, temp);
			if (tracker != null)
			{
				tracker.Mode = TrackerMode.Axis;
				trackers.Add(tracker);
			}

			// 回転。
			Math.Point esVector;
			Math.Point esNormal;
			Math.Point esPoint;

			esVector = this.Vector;
			esNormal = this.Normal;
			esPoint = this.BasePoint;
			// The rotate angle is derived from the current normal and vector, so the tracker
			// starts aligned with the outline's X axis.
			tracker = base.CreateRotateTracker(drawingSurface, esPoint, base.GetRotateTrackerAngle(esNormal, esVector, null));
			if (tracker != null)
			{
				tracker.Mode = TrackerMode.Axis;
				trackers.Add(tracker);
			}
			GC.KeepAlive(this);
			return trackers;
		}
		/// <summary>
		/// 影付け情報通知
		/// </summary>
		/// <param name="shadingDocument"></param>
		/// <returns></returns>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			ShadingEntity shadingEntity = this.CreateBasicShadingEntity(shadingDocument);
			if (shadingEntity == null)
			{
				return null;
			}

			Primitives.PolyfaceSolid entity = this.GetPolyfaceSolid();

			// In check mode the CG colour is replaced on the rebuilt solid before shading; both
			// paths then add the same shading items.
			if (this.CheckMode == true)
			{
				System.Drawing.Color iC;
				iC = this.GetDisplayCheckColor(this.BasePoint);
				entity.SetCGColor(iC);
				entity.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
			}
			else
			{
				entity.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
			}

			GC.KeepAlive(this);
			return shadingEntity;
		}

		/// <summary>
		/// 周囲の矩形範囲を取得する
		/// </summary>
		/// <returns>周囲の矩形範囲</returns>
		public override Box GetBoundingBox()
		{
			// The box comes from a freshly built solid, so it always reflects the current fields.
			Box box = this.GetPolyfaceSolid().GetBoundingBox();
			GC.KeepAlive(this);
			return box;
		}
		/// <summary>
		/// ビューポート描画範囲に含む図形かどうか判定する
		/// </summary>
		/// <param name="viewport">ビューポート</param>
		/// <returns>含む図形ならtrue</returns>
		public override bool IntersectsViewportClipBox(Viewport viewport)
		{
			// Only the base point is tested against the clip box, not the extent of the solid.
			bool result = viewport.ClipBox.Intersects(this.BasePoint);
			GC.KeepAlive(this);
			return result;
		}
		#endregion

		#region 類似配置機能用
		/// <summary>
		/// 類似する図形かどうかを判定する
		/// </summary>
		/// <param name="entity">判定対象とするエンティティ</param>
		/// <returns>類似する図形ならtrue</returns>
		public override bool IsNearShape(Entity entity)
		{
			// Any entity of another type is never similar.
			MaintenanceSpacePolyfaceSolid iEntity = entity as MaintenanceSpacePolyfaceSolid;
			if (iEntity == null)
			{
				return false;
			}

			// 外部参照の場合は、外部参照の挿入点を足し込む。
			Math.Point basePoint1 = this.BasePoint;
			Math.Point basePoint2 = iEntity.BasePoint;
			// For externally referenced entities, the external insertion point is added so both
			// base points are compared in the same space.
			if (this.IsExternal == true)
			{
				Math.Point eBP = this.ExternalBasePoint;
				basePoint1 += eBP;
			}
			if (iEntity.IsExternal == true)
			{
				Math.Point extBP = iEntity.ExternalBasePoint;
				basePoint2 += extBP;
			}

			// The cheap comparisons of position, orientation, thickness and outline run before the
			// costlier polyface comparison.
			if (basePoint1.IsNear(basePoint2) == false)
			{
				GC.KeepAlive(this);
				return false;
			}

			// ベクトルの向きがほ同じかどうかを確認する。
			// XVectorとNormalとYVectorで左手座標系を形成するので、YVectorは判定不要。
			Math.Point v2 = iEntity.Vector;
			Math.Point esVector = this.Vector;
			if (esVector.IsNear(v2) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			Math.Point normal2 = iEntity.Normal;
			Math.Point esNormal = this.Normal;
			if (esNormal.IsNear(normal2) == false)
			{
				GC.KeepAlive(this);
				return false;
			}

			// 厚みの違いを確認する。
			if(Calc.IsNearValue(this.Thickness, iEntity.Thickness) == false)
			{
				GC.KeepAlive(this);
				return false;
			}

			// 形状用の2D配列の違いを確認する。
			Point2DArray pts2 = iEntity.Points;
			// The outline is compared vertex by vertex through IsNear, so the same shape with a
			// different starting vertex or order is not treated as similar.
			if (this.points.IsNear(pts2) == false)
			{
				GC.KeepAlive(this);
				return false;
			}

			// 生成されるポリフェイスの違いを確認する。
			// もし外部参照なら、外部参照の簡易BPを足し込んだものを比較する必要があるため。
			Primitive pf1, pf2;
			Math.Point otherPoint;
			Math.Point thisPoint;
			// Each solid is built fresh; external ones are cloned and moved by their insertion
			// point so the comparison happens in shared coordinates.
			pf1 = this.GetPolyfaceSolid();
			pf2 = iEntity.GetPolyfaceSolid();
			if (this.IsExternal == true)
			{
				pf1 = pf1.Clone();
				thisPoint = this.ExternalBasePoint;
				pf1.Move(thisPoint);
			}
			if (iEntity.IsExternal == true)
			{
				pf2 = pf2.Clone();
				otherPoint = iEntity.ExternalBasePoint;
				pf2.Move(otherPoint);
			}
			// The final test compares the generated solids with a 0.001 tolerance.
			if (pf1.IsNear(pf2, 0.001d) == false)
			{
				GC.KeepAlive(this);
				return false;
			}

			return true;
		}
		/// <summary>
		/// 干渉チェックする法線を返す
		/// </summary>
		/// <returns>法線</returns>
		public override Math.Point GetInterferenceNormal()
		{
			// Interference checks use the extrusion direction and the outline X axis as the
			// orientation of the space.
			return this.Normal;
		}
		/// <summary>
		/// 干渉チェックするベクトルを返す
		/// </summary>
		/// <returns>ベクトル</returns>
		public override Math.Point GetInterferenceVector()
		{
			return this.Vector;
		}
		#endregion

		#region IEntityLinkage メンバ
		/// <summary>
		/// 連動エンティティへの通知
		/// </summary>
		/// <param name="linkageName">連動の名前</param>
		/// <param name="senderEntity">送り元のエンティティ</param>
		/// <param name="parameter1">パラメータ１</param>
		/// <param name="parameter2">パラメータ２</param>
		/// <returns>リンケージプロシージャが処理したならtrue</returns>
		public override bool NotifyLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
		{
			// Only the maintenance-space linkage is handled; all other linkage names are left to
			// the caller.
			if (linkageName != MaintenanceSpaceLinkageName)
			{
				GC.KeepAlive(this);
				return false;
			}

			Entity esEntity = senderEntity as Entity;
			if (esEntity == null)
			{
				return false;
			}

			this.Backup();

			// parameter1 is built by AddLinkForMaintenanceSpace as "offset|reverse". The offset
			// holds the base point's components along the host's Vector, YVector and Normal, and
			// reverse is the host's PartsReverse text at link time.
			string[] tmp = parameter1.Split('|');
			Math.Point trk = Math.Point.Parse(tmp[0]);

			// 当メンテナンススペースを設置するエンティティのベクトル
			Math.Point aVector;
			string value = string.Empty;
			// If the host does not expose an orientation, world X, Y and Z are used, matching the
			// fallbacks in GetLinkageItemParameter1.
			if (esEntity.GetParameter("Vector", ref value))
			{
				aVector = Math.Point.Parse(value);
			}
			else
			{
				aVector = Math.Point.XVector;
			}
			// 反転前のベクトル
			Math.Point machineVector = aVector;

			string reverse;
			// リンケージ対象マシンの左右反転状態
			reverse = null;
			if (esEntity.GetParameter("PartsReverse", ref reverse) == false)
			{
				reverse = "False";
			}

			bool machineReverse;
			bool mspReverse;

			// The stored reverse state is compared with the host's current one; refReverse becomes
			// 1 only when they differ, meaning the host has been mirrored since the link was
			// recorded.
			machineReverse = StringConvert.ToBoolean(tmp[1]);
			mspReverse = StringConvert.ToBoolean(reverse);

			int refReverse;
			if (machineReverse == mspReverse)
			{
				refReverse = 0;
			}
			else
			{
				refReverse = 1;
			}

			bool reference;
			reference = (refReverse == 1);

			// 当メンテナンススペースを設置するエンティティのベクトルが、
			// リンケージ対象マシンの左右反転の時に
			// 同様に左右反転するように、
			// ベクトルを合わせる
			if (reference == true)
			{
				aVector.Reverse();
			}

			// 当メンテナンススペースを設置するエンティティのyベクトル
			Math.Point yVector;
			value = null;

			if (esEntity.GetParameter("YVector", ref value))
			{
				yVector = Math.Point.Parse(value);
			}
			else
			{
				yVector = Math.Point.YVector;
			}

			// 当メンテナンススペースを設置するエンティティの垂直ベクトル
			Math.Point aNormal;
			value = null;
			if (esEntity.GetParameter("Normal", ref value))
			{
				aNormal = Math.Point.Parse(value);
			}
			else
			{
				aNormal = Math.Point.ZVector;
			}
			// 当mspが設置されているマシンの
			// 新しい左右反転状態のための、
			// 基準点
			Math.Point baseAddPoint;
			// マシンの基準点に、三軸のベクトルごとの移動量を足し込んで
			// 基準点を作る。
			baseAddPoint = esEntity.BasePoint;
			// The new base point is the host base point plus the stored offsets along the host
			// axes, with the X axis reversed when mirrored. For example, with world axes, a host
			// base of (1000,0,0) and an offset of (200,50,0), an unmirrored host gives
			// (1200,50,0).
			baseAddPoint += aVector * trk.X;
			baseAddPoint += yVector * trk.Y;
			baseAddPoint += aNormal * trk.Z;
			Math.Point baP;
			baP = baseAddPoint;

			Math.Point mntNormal;
			Math.Point mntVector;
			Math.Point planeNormal;

			mntNormal = Math.Point.Empty;
			mntVector = Math.Point.Empty;
			planeNormal = Math.Point.Empty;

			// parameter2 holds the normal and vector expressed in the host's plane frame by
			// GetLinkageItemParameter2; here they are mapped back to world space.
			tmp = parameter2.Split('|');
			if (tmp != null && tmp[0] != null && tmp[1] != null)
			{
				mntNormal = Math.Point.Parse(tmp[0]);
				mntVector = Math.Point.Parse(tmp[1]);
			}
			else
			{
				mntNormal = Math.Point.ZVector;	// 法線
				mntVector = Math.Point.XVector;	// ベクトル
			}

			value = string.Empty;
			if (esEntity.GetParameter("Normal", ref value))
			{
				planeNormal = Math.Point.Parse(value);
			}
			else
			{
				planeNormal = Math.Point.ZVector;
			}

			// FromPlane uses the host's current normal and unflipped vector, so the space turns
			// with the host; the same matrix is used again after the mirror below.
			Matrix matrix2 = Matrix.FromPlane(planeNormal, machineVector);
			mntNormal = mntNormal * matrix2;
			mntVector = mntVector * matrix2;

			// The fields are written directly, after the single Backup above, so the new pose is
			// applied even when it matches the old one.
			this.basePoint = baP;
			this.normal = mntNormal;
			this.vector = mntVector;

			// 左右反転するタイプのリンケージがなければここで終了。
			if (reference == false)
			{
				return true;
			}

			PointArray vertex = new PointArray();

			// 左右反転する。
			foreach (Point2D pArray in this.points)
			{
				// Each outline vertex becomes a 3D offset using the just-updated Vector and
				// YVector, so the mirror happens in the new pose.
				Math.Point temp3 = Math.Point.Empty;
				Math.Point tVector = this.Vector * pArray.X;
				temp3 += tVector;
				Math.Point tYVector = this.YVector * pArray.Y;
				temp3 += tYVector;
				vertex.Add(temp3);
			}

			// The offsets are moved into the host's plane frame, mirrored by negating X, and moved
			// back with FromPlane.
			matrix2 = Matrix.ToPlane(planeNormal, machineVector);
			vertex *= matrix2;

			int n;
			for (n = 0; n < vertex.Count; n++)
			{
				Math.Point temp5 = vertex[n];
				Math.Point bTemp5 = vertex[n];
				Math.Point cTemp5 = vertex[n];
				// Only X is negated, which mirrors the outline across the host frame's Y–Z plane.
				Math.Point temp6 = new Math.Point(-cTemp5.X, bTemp5.Y, temp5.Z);
				vertex[n] = temp6;
			}

			matrix2 = Matrix.FromPlane(planeNormal, machineVector);
			vertex *= matrix2;

			// The outline is rebuilt from the mirrored offsets by taking Valvavan with Vector and
			// YVector, the same method SetPoints uses.
			this.points.Clear();

			double e1X;
			double yValvavan;

			foreach (Math.Point temp7 in vertex)
			{
				Math.Point temp8 = this.Vector;
				e1X = Math.Point.Valvavan(temp7, temp8);
				Math.Point temp9 = this.YVector;
				yValvavan = Math.Point.Valvavan(temp7, temp9);
				Point2D temp10 = new Point2D(e1X, yValvavan);
				this.points.Add(temp10);
			}

			GC.KeepAlive(this);
			return true;
		}
		/// <summary>
		/// 連動エンティティへの削除通知
		/// </summary>
		/// <param name="linkageName">連動の名前</param>
		/// <param name="senderEntity">エンティティ</param>
		/// <param name="parameter1">パラメータ１</param>
		/// <param name="parameter2">パラメータ２</param>
		/// <returns>リンケージプロシージャが処理したならtrue</returns>
		public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
		{
			if (linkageName != MaintenanceSpaceLinkageName)
			{
				GC.KeepAlive(this);
				return false;
			}

			// The space removes itself when its host is deleted; Backup first lets undo restore
			// it.
			this.Backup();
			this.Delete();
			return true;
		}
		/// <summary>
		/// 連動エンティティへの通知が終わってしまった後のリンケージ後処理
		/// </summary>
		public override void AfterNotifyLinkedEntity()
		{
			// After linked entities have been notified, the link is registered again with the host
			// found by the stored ID, so the stored offsets reflect the current poses.
			LinkageItem linkageItem = this.GetLinkageItem(MaintenanceSpaceLinkageName);
			if (linkageItem != null)
			{
				Entity fEntity = this.FindEntity(linkageItem.ID) as Entity;
				if (fEntity != null)
				{
					this.AddLinkForMaintenanceSpace(fEntity);
				}
			}
		}
		#endregion

		#region IMeasureLinkage
		/// <summary>
		/// 新しいパラメータ名(移動拘束から作成用)
		/// </summary>
		public override string GetNewParameterOfMeasureLink(MeasureLinkItem item)
		{
			string value;
			value = null;
			// 前に付いたプレフィクスを除去
			string label;
			// The prefix is stripped for the label test, while the full Parameter1 still supplies
			// the rate.
			label = StringConvert.GetParameterName(item.Parameter1);
			// 線上用
			string onLineLabel;
			// 線上の点は上面のどちらを計測しても上下共通
			if (label.StartsWith("OnLine"))
			{
				double rate;
				rate = StringConvert.GetParameterBracketToDouble(item.Parameter1, 0);
				// 一番目に、そのままの比率を使い、二番目に、反対側からの比率を使い検索する
				for (int trigger = 0; trigger < 2; trigger++)
				{
					double ep;
					if (trigger == 0)
					{
						ep = rate;
					}
					else
					{
						// The second pass uses the mirrored rate, for example 0.3 becoming 0.7, so
						// a point is still found if the edge now runs in the other direction.
						ep = 1.0d - rate;
					}
					rate = ep;
					// Every edge index is tried, and the first label whose point matches
					// item.Point within 0.0001 is returned.
					for (int index = 0; index < this.Points.Count; index++)
					{
						if (label == "OnLineOfLower")
						{
							onLineLabel = PrmName.get_OnLinesOfLower(index) + "[" + rate + "]";
						}
						else if (label == "OnLineOfUpper")
						{
							onLineLabel = PrmName.get_OnLinesOfUpper(index) + "[" + rate + "]";
						}
						else
						{
							onLineLabel = PrmName.get_OnLines(index) + "[" + rate + "]";
						}
						value = null;
						// 線上点が見つかり、
						if (this.GetParameter(onLineLabel, ref value) == true)
						{
							Math.Point pointFromLabel;
							// それが等しければ、
							pointFromLabel = Math.Point.Parse(value);
							if (item.Point.IsNear(pointFromLabel, 0.0001d) == true)
							{
								// その線上点名を返す
								GC.KeepAlive(this);
								return onLineLabel;
							}
						}
					}
				}
			}
			// 通過点用
			else if (label.StartsWith("PassPoint"))
			{
				string passPointLabel;
				// Pass points are searched over every vertex index in the same way as on-line
				// points, but without a rate.
				for (int trigger = 0; trigger < this.Points.Count; trigger++)
				{
					passPointLabel = null;
					if (label == "PassPointOfLower")
					{
						passPointLabel = PrmName.get_PassPointsOfLower(trigger);
					}
					else if (label == "PassPointOfUpper")
					{
						passPointLabel = PrmName.get_PassPointsOfUpper(trigger);
					}
					value = null;
					// 頂点が見つかり、
					if (this.GetParameter(passPointLabel, ref value) == true)
					{
						Math.Point pointFromLabel;
						// それが等しければ、
						pointFromLabel = Math.Point.Parse(value);
						{
							if (item.Point.IsNear(pointFromLabel, 0.0001d) == true)
							{
								// その頂点名を返す
								GC.KeepAlive(this);
								return passPointLabel;
							}
						}
					}
				}
			}
			// null means no current vertex or edge position matches the stored point.
			return null;
		}
		#endregion

		#region IMove メンバ
		/// <summary>
		/// 移動する
		/// </summary>
		/// <param name="arg">パラメータ</param>
		public virtual void Move(MoveArg arg)
		{
			// Undo情報のバックアップ
			this.Backup();

			// 移動量を加味する。
			this.basePoint += arg.MoveVector;
			// Only basePoint moves; the outline is relative to it and the orientation is
			// unchanged, so the whole solid translates.
			GC.KeepAlive(this);
		}
		#endregion

		#region IRotate メンバ
		/// <summary>
		/// 回転する
		/// </summary>
		/// <param name="arg">パラメータ</param>
		public virtual void Rotate(RotateArg arg)
		{
			// Undo情報のバックアップ
			this.Backup();

			// The base point is rotated about arg.BasePoint by moving it to the pivot, rotating it
			// and moving it back.
			this.basePoint -= arg.BasePoint;
			// Vector and Normal are rotated as directions, without translation; the outline is
			// local and needs no change.
			this.vector *= arg.RotateMatrix;
			this.normal *= arg.RotateMatrix;
			this.basePoint *= arg.RotateMatrix;
			this.basePoint += arg.BasePoint;

			GC.KeepAlive(this);
		}
		#endregion

		#region IScale メンバ
		/// <summary>
		/// 拡大縮小する
		/// </summary>
		/// <param name="arg">パラメータ</param>
		public virtual void Scale(ScaleArg arg)
		{
			// Undo情報のバックアップ
			this.Backup();

			// Scaling changes the shape only when PartsScale is set; otherwise just the undo
			// backup is recorded.
			if (arg.PartsScale == true)
			{
				this.basePoint -= arg.BasePoint;
				// Position, outline and thickness are all scaled about arg.BasePoint. For example,
				// a factor of 2 with the pivot at the origin turns a base of (10,0,0) into
				// (20,0,0) and a thickness of 100 into 200.
				this.basePoint *= arg.Scale;
				this.points.Scale(arg.Scale);
				this.thickness *= arg.Scale;
				this.basePoint += arg.BasePoint;
			}

			GC.KeepAlive(this);
		}
		#endregion

		#region IReverse メンバ
		/// <summary>
		/// 反転する
		/// </summary>
		/// <param name="arg">パラメータ</param>
		public virtual void Reverse(ReverseArg arg)
		{
			// Undo情報のバックアップ
			this.Backup();

			Math.Point esPoint;
			// The base point is always mirrored about arg.BasePoint, even when the orientation is
			// left alone.
			this.basePoint -= arg.BasePoint;
			// YVector is captured before mirroring so it can be compared with the YVector derived
			// from the mirrored axes.
			esPoint = this.YVector;
			this.basePoint.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);

			// The axes are mirrored only for PartsReverse; otherwise the space keeps its
			// orientation at the new position.
			if (arg.PartsReverse == true)
			{
				this.normal.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
				this.vector.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
				esPoint.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);

				// 直前のY方向ベクトルが、軸変形後のY方向ベクトルの逆になったら、
				// 頂点リストの整合性を再び合わせるため頂点リストを反転し、
				// さらに頂点リストを並び替える。
				Math.Point esPoint2;
				esPoint2 = this.YVector;
				// A negative Valvavan of the old and new YVector triggers the outline fix-up
				// below.
				if (Math.Point.Valvavan(esPoint, esPoint2) < 0.0d)
				{
					// Reverse(false, true) flips the vertex Y values, and the plain Reverse() then
					// restores the counter-clockwise order that SetPoints keeps.
					this.points.Reverse(false, true);
					this.points.Reverse();				// 並びかた
				}
			}

			this.basePoint += arg.BasePoint;

			GC.KeepAlive(this);
		}
		#endregion

		#region IMeasure メンバ
		/// <summary>
		/// 測定して移動する
		/// </summary>
		/// <param name="arg">パラメータ</param>
		/// <returns>成功したならtrue</returns>
		public virtual bool MeasureMove(MeasureArg arg)
		{
			double depth = 0.0d;

			// 基準と移動点の名前が等しければ何もしない。
			if(arg.BasePointName == arg.MovePointName)
			{
				GC.KeepAlive(this);
				return false;
			}

			string value = null;
			// Both points are resolved by name through GetParameter, so any name it supports can
			// serve as a measure point.
			if (this.GetParameter(arg.BasePointName, ref value) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			Math.Point basePoint = Math.Point.Parse(value);

			if (this.GetParameter(arg.MovePointName, ref value) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			Math.Point movePoint = Math.Point.Parse(value);

			// Undo情報のバックアップ
			this.Backup();

			// 移動点と基準点のラベル名末尾で判定
			if ((arg.BasePointLabel.EndsWith("OfLower") && arg.MovePointLabel.EndsWith("OfUpper")) ||
				(arg.BasePointLabel.EndsWith("OfUpper") && arg.MovePointLabel.EndsWith("OfLower")))
			{
				// Only a pair of points on opposite faces is handled, and the result changes the
				// thickness; every other combination returns false.
				Math.Rectangle rectangle = GetPolyface().GetRange();
				// 測定が成功したら。
				if (arg.MeasureMoveDepth(rectangle, ref depth, basePoint, movePoint, false) == false)
				{
					GC.KeepAlive(this);
					return false;
				}

				// When the moving point is on the lower face, the base moves back along Normal by
				// the growth so the upper face stays put. For example, thickness 100 and depth 150
				// shift basePoint by normal * -50 and set thickness to 150.
				if (arg.MovePointLabel.EndsWith("OfLower"))
				{
					Math.Point tempPoint;
					// When the moving point is on the upper face, only the thickness changes and
					// the lower face stays fixed.
					tempPoint = -this.Normal * (depth - this.Thickness);
					this.basePoint += tempPoint;
					this.Thickness = depth;
				}
				else
				{
					this.Thickness = depth;
				}

				return true;
			}

			return false;
		}
		#endregion

		#region ICreatePrimitiveList メンバ
		/// <summary>
		/// PrimitiveListを作成する。
		/// </summary>
		/// <returns>PrimitiveList</returns>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			// The list holds a single, freshly built solid.
			PrimitiveList list = new PrimitiveList();

			list.Add(this.GetPolyfaceSolid());
			GC.KeepAlive(this);
			return list;
		}
		#endregion

		#region IModifyOnAxis メンバ
		/// <summary>
		/// 軸方向に寸法を変更する。
		/// </summary>
		/// <param name="arg">パラメーター。</param>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			// Undo情報のバックアップ
			this.Backup();

			Polyface polyface;
			// The polyface is built once from the state before the edit, so every branch measures
			// the old range.
			polyface = this.GetPolyface();

			// グリップ編集のYのトラッカーへの対応。
			if( arg.Name == "TopPointOfLower" )
			{
				Math.Rectangle frameRectangle;
				double newheight;
				double diffheight;
				Math.Point moveVector;
				// With basePointIsCenter, the grip distance is doubled because both sides grow,
				// and the outline is scaled in place.
				if ( arg.basePointIsCenter == true )
				{
					frameRectangle = polyface.GetRange();
					double height;
					height = Calc.Round( frameRectangle.Height , 2 );
					// The new height comes from Calc.GetAboveMinimumValue, using the current
					// height rounded to 2 decimals; it is then raised to at least 1.0.
					newheight = Calc.GetAboveMinimumValue( false , height , arg.Value * 2 );
					if ( newheight < 1.0d )
					{
						newheight =	1.0d;
					}
					// SetHeightSize compares its arguments with IsNearValue, so an unchanged size
					// skips the scaling.
					this.SetHeightSize( newheight , height );
				}
				else
				{
					frameRectangle = polyface.GetRange();
					diffheight = Calc.Round( frameRectangle.Height , 2 );
					newheight = Calc.GetAboveMinimumValue( false , diffheight , arg.Value );
					if ( newheight < 1.0d )
					{
						newheight =	1.0d;
					}
					this.SetHeightSize( newheight , diffheight );
					// After scaling about the local origin, the base moves half the growth along
					// the grip's direction. For example, an outline from -100 to 100 grown to 300
					// becomes -150 to 150, and the shift of +50 leaves the bottom edge at -100
					// while the top moves to 200.
					moveVector = this.YVector;
					moveVector *= ( newheight - diffheight ) * 0.5;
					this.basePoint += moveVector;
				}
			}
			else if( arg.Name == "BottomPointOfLower" )
			{
				Math.Rectangle frameRectangle;
				double newheight;
				double diffheight;
				Math.Point moveVector;
				if ( arg.basePointIsCenter == true )
				{
					frameRectangle = polyface.GetRange();
					double height;
					height = Calc.Round( frameRectangle.Height , 2 );
					newheight = Calc.GetAboveMinimumValue( false , height , arg.Value * 2 );
					if ( newheight < 1.0d )
					{
						newheight =	1.0d;
					}
					this.SetHeightSize( newheight , height );
				}
				else
				{
					frameRectangle = polyface.GetRange();
					diffheight = Calc.Round( frameRectangle.Height , 2 );
					newheight = Calc.GetAboveMinimumValue( false , diffheight , arg.Value );
					if ( newheight < 1.0d )
					{
						newheight =	1.0d;
					}
					this.SetHeightSize( newheight , diffheight );
					moveVector = -this.YVector;
					moveVector *= ( newheight - diffheight ) * 0.5;
					this.basePoint += moveVector;
				}
			}
			else if( arg.Name == "LeftPointOfLower" )
			{
				// The left and right grips follow the same approach as top and bottom, but they
				// scale X through SetWeightSize and shift along -Vector or +Vector.
				if ( arg.basePointIsCenter == true )
				{
					Math.Rectangle r = polyface.GetRange();
					double newWidth;
					double width;
					width = Calc.Round( r.Width , 2 );
					newWidth = Calc.GetAboveMinimumValue( false , width , arg.Value * 2);
					if ( newWidth < 1.0d )
					{
						newWidth =	1.0d;
					}
					this.SetWeightSize( newWidth , width );
				}
				else
				{
					Math.Rectangle frameRectangle;
					double newWidth;
					double diffWidth;
					Math.Point moveVector;
					frameRectangle = polyface.GetRange();
					diffWidth = Calc.Round( frameRectangle.Width , 2 );
					newWidth = Calc.GetAboveMinimumValue( false , diffWidth , arg.Value );
					if ( newWidth < 1.0d )
					{
						newWidth =	1.0d;
					}
					this.SetWeightSize( newWidth , diffWidth );
					// Shifting opposite to Vector by half the growth keeps the right edge fixed
					// while the left edge follows the grip.
					moveVector = -this.Vector;
					moveVector *= ( newWidth - diffWidth ) * 0.5;
					this.basePoint += moveVector;
				}
			}
			else if( arg.Name == "RightPointOfLower" )
			{
				if ( arg.basePointIsCenter == true )
				{
					Math.Rectangle r = polyface.GetRange();
					double newWidth;
					double width;
					width = Calc.Round( r.Width , 2 );
					newWidth = Calc.GetAboveMinimumValue( false , width , arg.Value * 2);
					if ( newWidth < 1.0d )
					{
						newWidth =	1.0d;
					}
					this.SetWeightSize( newWidth , width );
				}
				else
				{
					Math.Rectangle frameRectangle;
					double newWidth;
					double diffWidth;
					Math.Point moveVector;
					frameRectangle = polyface.GetRange();
					diffWidth = Calc.Round( frameRectangle.Width , 2 );
					newWidth = Calc.GetAboveMinimumValue( false , diffWidth , arg.Value );
					if ( newWidth < 1.0d )
					{
						newWidth =	1.0d;
					}
					this.SetWeightSize( newWidth , diffWidth );
					moveVector = this.Vector;
					moveVector *= ( newWidth - diffWidth ) * 0.5;
					this.basePoint += moveVector;
				}
			}
			else if ( arg.Name == "CenterPointOfLower" || arg.Name == "CenterPointOfUpper" )
			{
				// The centre grips change the thickness; with basePointIsCenter both faces move
				// apart evenly.
				if ( arg.basePointIsCenter == true )
				{
					double target;
					double newvalue;
					Math.Point moveVector;
					target = arg.Value * 2.0d;
					newvalue = Calc.GetAboveMinimumValue( false , this.Thickness , target );
					moveVector = this.Normal;
					// Shifting by half the shrinkage keeps the middle fixed. For example,
					// thickness 100 becoming 140 moves the base by -20 along Normal, so the faces
					// end up at -20 and 120 around the same middle of 50.
					moveVector *= ( ( this.Thickness - newvalue ) * 0.5d );
					this.basePoint += moveVector;
					this.Thickness = newvalue;
				}
				else
				{
					double newvalue;
					newvalue = arg.Value;
					// Without the centre option, one face follows the grip and the other stays
					// fixed.
					double newvalue2 = Calc.GetAboveMinimumValue(false, this.Thickness, newvalue);
					// For the lower grip the base moves back by the growth so the upper face stays
					// in place; for the upper grip only the thickness changes.
					if (arg.Name == "CenterPointOfLower")
					{
						Math.Point moveVector = -this.Normal * ( newvalue2 - this.Thickness );
						this.basePoint += moveVector;
					}
					this.Thickness = newvalue2;
				}
			}
		}
		#endregion

		#region その他の機能

		#region 情報の設定
		/// <summary>
		/// 中心の基底平面上に指定点を送る
		/// </summary>
		/// <param name="points">設定する頂点座標</param>
		public void SetPoints(PointArray points)
		{
			int n;

			// Undo情報のバックアップ
			this.Backup();

			// The world points are converted using the current BasePoint, Vector and YVector, so
			// the orientation must be set before this is called.
			this.points.Clear();
			this.points.Capacity = points.Count;
			Math.Point vector;
			Math.Point normal;
			Math.Point iPoint;
			Point2D p2 = new Point2D();

			vector = this.Vector;
			normal = this.YVector;

			for (n = 0; n < points.Count; n++)
			{
				iPoint = this.BasePoint;
				iPoint = points[n] - iPoint;

				// Each point is taken relative to BasePoint, and Valvavan with Vector and YVector
				// gives its local X and Y.
				p2.X = Math.Point.Valvavan(vector, iPoint);
				p2.Y = Math.Point.Valvavan(normal, iPoint);
				this.points.Add(p2);
			}

			// Consecutive near-duplicate points are dropped before the winding is checked.
			this.points.RemoveContinueNearPoint(true);
			// A clockwise outline is reversed, so the stored outline is always counter-clockwise
			// after SetPoints.
			if (this.points.IsClockwise() == true)
			{
				this.points.Reverse();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// ２D空間上に指定頂点を追加する
		/// </summary>
		/// <param name="index">挿入位置</param>
		/// <param name="vertex">頂点座標</param>
		public void InsertVertex(int index, Point2D vertex)
		{
			// Undo情報のバックアップ
			this.Backup();
			// Linked parameters are renumbered before the insert, because
			// AddPassPointChangeLinkedItem expects the old vertex numbering.
			this.AddPassPointChangeLinkedItem(index);
			this.points.Insert(index, vertex);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 指定ポジション番目の頂点を削除する
		/// </summary>
		/// <param name="index">削除位置</param>
		public void RemoveVertex(int index)
		{
			this.Backup();
			// Linked parameters are fixed before the removal, because
			// DeletePassPointChangeLinkedItem uses the pre-delete count, for example Count - 2 as
			// the new last edge.
			this.DeletePassPointChangeLinkedItem(index);
			this.points.RemoveAt(index);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 立ち上げの基準座標を中心の座標に変更する
		/// 点座標はBasePointからの差分に変換される
		/// </summary>
		public void SetBasePointToCenter()
		{
			// Undo情報のバックアップ
			this.Backup();
			Point2DArray newArray = new Point2DArray();
			Math.Point iPoint;
			double zDist;
			double xDist;
			Math.Point yVector;
			Math.Rectangle rect;

			// The target is the centre of the polyface range, expressed in the same local axes the
			// outline uses.
			rect = this.GetPolyface().GetRange();
			iPoint = this.BasePoint;

			Math.Point center = rect.Center;
			iPoint = center - iPoint;

			// xDist and zDist are the centre's offsets from the old base along Vector and YVector.
			xDist = Math.Point.Valvavan(iPoint, this.vector);
			yVector = this.YVector;
			zDist = Math.Point.Valvavan(iPoint, yVector);

			Math.Point result;
			System.Drawing.PointF pf;

			foreach (Point2D p2 in this.points)
			{
				result = p2.op_Implicit();
				// Every vertex is shifted by the same offsets, so the world shape is unchanged
				// while the local origin moves to the centre. For example, an outline spanning
				// 0..400 by 0..200 becomes -200..200 by -100..100.
				result.X -= xDist;
				result.Y -= zDist;
				pf = result.op_Implicit();
				newArray.Add(pf);
			}

			// The winding check keeps the outline counter-clockwise, as SetPoints does.
			if (newArray.IsClockwise() == true)
			{
				newArray.Reverse();
			}

			// The new array replaces the old one and the base point is set to the centre in the
			// same step; the setter checks are bypassed, so no IsNear test applies.
			this.points = newArray;
			this.basePoint = center;
		}
		#endregion

		#region 情報の取得
		/// <summary>
		/// PolyfaceSolidを取得する
		/// </summary>
		/// <returns>PolyfaceSolid</returns>
		public Primitives.PolyfaceSolid GetPolyfaceSolid()
		{
			Primitives.PolyfaceSolid solid = new Primitives.PolyfaceSolid();

			// The solid is rebuilt from the fields on each call, so changes callers make to it are
			// not written back to the entity.
			solid.SetPolyface(GetPolyface());

			Plane plane;
			plane = new Plane();

			// The lower face passes through basePoint with the entity's normal, and the upper face
			// is the same plane shifted by normal * thickness.
			plane.Normal = this.normal;
			plane.Point = this.basePoint;

			solid.PlaneOfLower = plane;

			Math.Point iPoint = this.Normal * this.thickness;
			plane.Point += iPoint;

			solid.PlaneOfUpper = plane;

			// 描画用の情報を設定する(BrickWall参考)。
			solid.HatchStyle = this.HatchStyle;
			// The hatch, pen, paint and CG settings are copied so the rebuilt solid draws and
			// shades with the entity's own style.
			solid.HatchPitch = this.HatchPitch;
			solid.HatchWidth = this.HatchWidth;
			solid.PenColor = this.PenColor;
			solid.PenWidth = this.PenWidth;
			solid.PenPattern = this.PenPattern;
			solid.Paint = this.Paint;
			solid.CGColor = this.CGColor;

			// The solid is normalized before it is returned, so callers get it in normalized form.
			solid.Normalize(true);

			GC.KeepAlive(this);
			return solid;
		}
		#endregion

		#region 形状軸セットのチェック
		/// <summary>
		/// 形状軸に設定している頂点座標の数を調べる
		/// </summary>
		/// <returns>形状軸に設定している頂点座標が最小個数より小さいならtrue</returns>
		public bool IsNGVertexCount()
		{
			// 形状軸の不足
			if (this.Points.Count < 3)
			{
				// Fewer than three vertices cannot form an area, so the check fails at once.
				GC.KeepAlive(this);
				return true;
			}

			// 同一の点があるかチェックする
			this.points.RemoveContinueSamePoint(true);

			// 形状軸の不足
			if (this.Points.Count < 3)
			{
				GC.KeepAlive(this);
				return true;
			}

			// 極近接の点があるかチェックする
			this.points.RemoveContinueNearPoint(true);

			// 形状軸の不足
			if (this.Points.Count < 3)
			{
				GC.KeepAlive(this);
				return true;
			}

			// 細長い入りくんだ領域があるかチェックする
			this.points.RemovePricklePoint(true);

			// 形状軸の不足
			if (this.Points.Count < 3)
			{
				GC.KeepAlive(this);
				return true;
			}

			// 線上に重なっている点があるかチェックする
			this.points.RemoveOnLinePoint(true);

			// 形状軸の不足
			if (this.Points.Count < 3)
			{
				GC.KeepAlive(this);
				return true;
			}

			// Each cleanup edits the stored outline directly and without Backup, and the count is
			// rechecked after it. The space passes only if three or more vertices survive
			// duplicates, near points, spikes and collinear points.
			return false;
		}

		/// <summary>
		/// 形状線が交差しているかどうか調べる
		/// </summary>
		/// <returns>交差している場合はtrueを返す</returns>
		public bool IsCrossArea()
		{
			Point2DArray vertexs = this.Points;

			// A triangle or anything smaller cannot self-intersect, so such outlines return false
			// without checking.
			if (vertexs.Count <= 3)
			{
				GC.KeepAlive(this);
				return false;		// 3角形以下なら交差しない
			}

			// すべて頂点の線分について調べる
			for (int index1 = 0; index1 < vertexs.Count; index1++)
			{
				int end1;
				// Each edge runs from index1 to the next vertex, wrapping the last vertex back to
				// 0.
				end1 = index1 + 1;
				if (index1 + 1 >= vertexs.Count)
				{
					end1 = 0;
				}

				// すべて頂点の線分について調べる
				for (int index2 = 0; index2 < vertexs.Count; index2++)
				{
					// Every other edge is compared, including adjacent ones; they share a vertex,
					// and that case is filtered out below.
					if (index2 == index1)
					{
						continue;
					}

					int end2;
					end2 = index2 + 1;
					if (index2 + 1 >= vertexs.Count)
					{
						end2 = 0;
					}

					Math.Point crossPoint;
					crossPoint = new Math.Point();

					Math.Point fromPoint1;
					fromPoint1 = vertexs[index1].op_Implicit();
					Math.Point toPoint1;
					toPoint1 = vertexs[end1].op_Implicit();

					Math.Point fromPoint2;
					fromPoint2 = vertexs[index2].op_Implicit();
					Math.Point toPoint2;
					toPoint2 = vertexs[end2].op_Implicit();

					if (Math.Line.GetCrossPointXY(fromPoint1, toPoint1, fromPoint2, toPoint2, ref crossPoint) == true)
					{
						// A crossing at an endpoint of the first edge is ignored, so neighbouring
						// edges meeting at a shared vertex do not count.
						if (crossPoint.IsNearXY(vertexs[index1].op_Implicit()) == true)
						{
							continue;
						}

						if (crossPoint.IsNearXY(vertexs[end1].op_Implicit()) == true)
						{
							continue;
						}

						// The crossing must lie on both segments, not just on their extensions.
						// For example, in the bow-tie (0,0),(1,1),(1,0),(0,1), edges 0 and 2 meet
						// at (0.5,0.5), so the method returns true.
						if (Math.Line.IsOnLineXY(vertexs[index1].op_Implicit(), vertexs[end1].op_Implicit(), crossPoint) == true)
						{
							if (Math.Line.IsOnLineXY(vertexs[index2].op_Implicit(), vertexs[end2].op_Implicit(), crossPoint) == true)
							{
								return true;
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// 形状線が逆方向に向いているかどうか調べる
		/// </summary>
		/// <returns>逆方向に向いているならtrueを返す</returns>
		public bool IsReverseArea()
		{
			bool result = false;
			Point2DArray vertexs;

			// 項目を点検する
			vertexs = this.Points;
			// vertexs is the stored outline itself, so removing collinear points here also changes
			// the entity's shape.
			vertexs.RemoveOnLinePoint(true);
			if (vertexs.Count < 3)
			{
				GC.KeepAlive(this);
				return false;
			}

			int index1;						// 番地

			// 全ての項目を点検する
			for (index1 = 0; index1 < vertexs.Count; index1++)
			{
				int next;
				// next is the vertex after index1, wrapping through CorrectIndex.
				next = this.CorrectIndex(index1 + 1, vertexs.Count);

				int index2;					// 番地
				Point2D tp;
				Math.Line nextLine;
				Math.Point nnp;
				bool intr;					// 交差フラグ
				tp = vertexs[index1];

				nnp = (vertexs[next] - tp).op_Implicit();

				intr = false;

				// すべて頂点の線分について調べる
				for (index2 = 0; index2 < vertexs.Count; index2++)
				{
					int last;

					if (index1 == index2)
					{
						continue;
					}

					// index2 - 1 + 2 is index2 + 1, so last is the wrapped end of the edge that
					// starts at index2.
					last = this.CorrectIndex(index2 - 1 + 2, vertexs.Count);
					// Only parallel edges that overlap along their length are candidates for a
					// fold.
					if (nnp.IsParallel((vertexs[last] - vertexs[index2]).op_Implicit()) == true)
					{
						nextLine = new Math.Line(vertexs[index2].op_Implicit(), vertexs[last].op_Implicit());

						if (new Math.Line(vertexs[index1].op_Implicit(), vertexs[next].op_Implicit()).IsCrossOverLine(nextLine) == true)
						{
							if (index1 != index2 - 1)
							{
								if (index1 != last + 1)
								{
									// 端点が重なっていなければ交差している
									if ((vertexs[index1].IsNear(vertexs[index2]) == false) &&
										(vertexs[index1].IsNear(vertexs[last]) == false) &&
										(vertexs[next].IsNear(vertexs[index2]) == false) &&
										(vertexs[next].IsNear(vertexs[last]) == false))
									{
										// Overlapping parallel edges that share no endpoints mean
										// the outline doubles back on itself.
										intr = true;
										break;
									}

									// インデックスの補正
									int before;						// 前の点
									int after;						// 後の点
									// When the edges share endpoints, unit vectors to the
									// neighbouring vertices decide whether the outline folds back.
									before = this.CorrectIndex(index2 - 1, vertexs.Count);
									after = this.CorrectIndex(last + 1, vertexs.Count);

									// 単位長さのベクトルを作成
									Point2D p0 = vertexs[index2];
									Math.Point v0 = (vertexs[before] - p0).UnitVector().op_Implicit();

									Point2D p1 = vertexs[last];
									Math.Point v1 = (vertexs[after] - p1).UnitVector().op_Implicit();

									// A negative ComponentsOfVector result marks the fold as
									// reversed.
									if (v0.ComponentsOfVector(v1) < 0.0d)
									{
										intr = true;
										break;
									}
								}
							}
						}
					}
				}

				if (intr == true)
				{
					result = true;
					break;
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// インデックスを調整する
		/// </summary>
		/// <param name="index">調整前インデックス</param>
		/// <param name="maxCount">項目数</param>
		/// <returns>調整後インデックス</returns>
		public int CorrectIndex(int index, int maxCount)
		{
			// 下限チェック
			if (index < 0)
			{
				// Only one wrap is applied: (-1, 5) gives 4 and (5, 5) gives 0, but (11, 5) gives
				// 6. Callers pass indexes at most one step outside the range.
				index += maxCount;
			}
			// 上限チェック
			else if (index >= maxCount)
			{
				index -= maxCount;
			}

			return index;
		}
		/// <summary>
		/// インデックスを調整する
		/// </summary>
		/// <param name="index">調整前インデックス</param>
		/// <returns>調整後インデックス</returns>
		public int CorrectIndex(int index)
		{
			// This overload uses the outline's own CorrectIndexByLoop with the current vertex
			// count.
			int res = this.Points.CorrectIndexByLoop(index);
			GC.KeepAlive(this);
			return res;
		}
		#endregion

		#region プライベート処理

		/// <summary>
		/// Polyfaceを作る
		/// </summary>
		/// <returns>Polyface</returns>
		private Polyface GetPolyface()
		{
			// The polyface is built from the base point, orientation and a copy of the outline
			// vertices; GetPolyfaceSolid and the size edits read it.
			Polyface polyface = new Polyface();
			polyface.Point = this.basePoint;
			polyface.Normal = this.normal;
			polyface.Vector = this.vector;
			Point2DArray vertexs = this.points;
			polyface.Vertexs.Copy(vertexs);
			GC.KeepAlive(this);
			return polyface;
		}
		/// <summary>
		/// 高さを設定する
		/// </summary>
		/// <param name="inputvalue">高さ</param>
		/// <param name="height">高さ</param>
		private void SetHeightSize(double inputvalue, double height)
		{
			// A size near the current one returns before Backup, so no undo step is recorded;
			// callers have usually backed up already.
			if (Calc.IsNearValue(inputvalue, height) == true)
			{
				GC.KeepAlive(this);
				return;
			}

			// Undo情報のバックアップ
			this.Backup();

			// The ratio of new to old size scales every vertex Y about the local origin. For
			// example, an old height of 200 and a new height of 300 give rate 1.5, turning Y 100
			// into 150.
			double rate = inputvalue / height;			// 変形の比率

			Point2DArray vertexs;						// 複写元頂点配列

			vertexs = this.Points;
			// 立ち上げ物の頂点配列の長さ
			int count = vertexs.Count;

			int index;									// 配列の添え字

			for (index = 0; index < count; index++)
			{
				Point2D vertex;							// 頂点

				vertex = this.points[index];

				// 頂点を拡大する
				vertex.Y *= rate;

				this.points[index] = vertex;
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 幅を設定する
		/// </summary>
		/// <param name="inputvalue">幅</param>
		/// <param name="weight">幅</param>
		private void SetWeightSize(double inputvalue, double weight)
		{
			// Same as SetHeightSize, but on vertex X and the width.
			if (Calc.IsNearValue(inputvalue, weight) == true)
			{
				GC.KeepAlive(this);
				return;
			}

			// Undo情報のバックアップ
			this.Backup();

			// The ratio of new to old width scales every vertex X about the local origin, so with
			// a base at one edge only the far side moves.
			double rate = inputvalue / weight;

			Point2DArray vertexs;						// 複写元頂点配列

			vertexs = this.Points;
			// 立ち上げ物の頂点配列の長さ
			int count = vertexs.Count;

			int index;									// 配列の添え字

			for (index = 0; index < count; index++)
			{
				Point2D vertex;							// 頂点

				vertex = this.points[index];

				// 頂点を拡大する
				vertex.X *= rate;

				this.points[index] = vertex;
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 通過点の削除によるリンケージパラメータの変更
		/// </summary>
		/// <param name="deletePointIndex">削除する通過点のインデックス</param>
		private void DeletePassPointChangeLinkedItem(int deletePointIndex)
		{
			// 削除する通過点のインデックスはパラメータ除去時にはまだ頂点数が変わっていない前提。

			// Undo情報のバックアップ
			this.Backup();

			// 移動拘束にリンケージしているエンティティのリストを取得
			List<uint> idList;
			// The entities linked to this space are visited; any that can no longer be found are
			// skipped.
			idList = this.GetLinkedList();

			if (idList == null)
			{
				return;
			}

			List<LinkageItem> tempList;
			int n;
			double rate;
			DbEntity entity;
			string name;
			string label;
			int numericalParameter;

			tempList = new List<LinkageItem>();
			foreach (uint linkedID in idList)
			{
				entity = this.FindEntity(linkedID);
				if (entity == null)
				{
					// 参照エラー
					continue;
				}

				// Items are deleted while the loop runs, so each n-- keeps the index on the next
				// item, and the rewritten items wait in tempList.
				for (n = 0; n < entity.CountLinkageItem(); n++)
				{
					LinkageItem li;
					LinkageItem li2;
					li = entity.GetLinkageItem(n);

					// 移動拘束の場合
					if (li.ID == this.ID && string.IsNullOrEmpty(li.Parameter1) == false)
					{
						// Only items that point back at this entity and carry a Parameter1 are
						// rewritten.
						name = li.Parameter1;
						label = StringConvert.GetParameterName(name);
						double pro;
						// 通過点の番号か取得
						numericalParameter = StringConvert.GetParameterParenthesisToInt(name, 0);
						// 通過点の移動によるリンケージパラメータの変更
						//３Ｄ通過点用
						// 底線上点。
						if (label == "PassPointOfLower")
						{
							// A pass point on the removed vertex is dropped, and pass points after
							// it move down one index. For example, when vertex 2 is removed,
							// PassPointOfLower(2) goes and (3) becomes (2).
							if (numericalParameter == deletePointIndex)
							{
								entity.DeleteLinkageItem(li.Name);
								n--;// この時点で基本的に頂点情報は変わってないが、念のため削除した事を注意しておく。
								continue;
							}
							else if (numericalParameter > deletePointIndex)
							{
								li2 = new LinkageItem(li);
								entity.DeleteLinkageItem(li.Name);
								li2.Parameter1 = label + "(" + (numericalParameter - 1) + ")";
								tempList.Add(li2);
								n--;// この時点で基本的に頂点情報は変わってないが、念のため削除した事を注意しておく。
							}
						}
						// 天面線上点。
						if (label == "PassPointOfUpper")
						{
							if (numericalParameter == deletePointIndex)
							{
								entity.DeleteLinkageItem(li.Name);
								n--;// この時点で基本的に頂点情報は変わってないが、念のため削除した事を注意しておく。
								continue;
							}
							else if (numericalParameter > deletePointIndex)
							{
								li2 = new LinkageItem(li);
								entity.DeleteLinkageItem(li.Name);
								li2.Parameter1 = label + "(" + (numericalParameter - 1) + ")";
								tempList.Add(li2);
								n--;// この時点で基本的に頂点情報は変わってないが、念のため削除した事を注意しておく。
							}
						}
						//３Ｄ線上点用
						// オンライン系で、指定した点より番号が後ろの場合は、次へ送る。
						if (label == "OnLine")
						{
							if (numericalParameter == deletePointIndex)
							{
								entity.DeleteLinkageItem(li.Name);
								n--;// この時点で基本的に頂点情報は変わってないが、念のため削除した事を注意しておく。
								continue;
							}
							else if (numericalParameter > deletePointIndex)
							{
								li2 = new LinkageItem(li);
								// 削除対象のパラメータ探索前のリンケージ情報を書き換える
								entity.DeleteLinkageItem(li.Name);

								// OnLine items after the removed vertex keep their rate and move
								// down one index.
								rate = StringConvert.GetParameterBracketToDouble(name, 0);
								li2.Parameter1 = label + "(" + (numericalParameter - 1) + ")[" + rate + "]";

								tempList.Add(li2);
								n--;// この時点で基本的に頂点情報は変わってないが、念のため削除した事を注意しておく。
							}
						}
						// 底線上点。
						if (label == "OnLineOfLower")
						{
							// 削除する番号が指定した点より１番号前以降の場合は作り直す
							if (numericalParameter >= deletePointIndex - 1)
							{
								li2 = new LinkageItem(li);
								entity.DeleteLinkageItem(li.Name);

								rate = StringConvert.GetParameterBracketToDouble(name, 0);

								// 作り直す
								// 削除する点の手前の線分は番号が変わらず、後ろの線分と結合される
								if (numericalParameter == deletePointIndex - 1)
								{
									// The edge before the removed vertex merges with the edge
									// after it, so its rate is halved: rate 0.4 on edge 1, with
									// vertex 2 removed, becomes 0.2 on edge 1.
									pro = rate * 0.5;
									li2.Parameter1 = label + "(" + (numericalParameter) + ")[" + pro + "]";
								}
								// 削除する番号が指定した点と同じのリンケージパラメータの番号は変更がある
								else if (numericalParameter == deletePointIndex)
								{
									// The edge that started at the removed vertex becomes the
									// second half of the merged edge: rate 0.4 on edge 2 becomes
									// 0.7 on edge 1. When vertex 0 is removed, the index wraps to
									// the new last edge, Count - 2.
									pro = rate * 0.5 + 0.5;
									int temp;
									if (numericalParameter - 1 < 0)
									{
										temp = this.Points.Count - 2;
									}
									else
									{
										temp = (numericalParameter - 1);
									}
									li2.Parameter1 = label + "(" + (temp) + ")[" + pro + "]";
								}
								// 指定した点が0番目で削除する番号も最後の場合
								else if (deletePointIndex == 0 && numericalParameter == this.Points.Count - 1)
								{
									// When vertex 0 is removed, the old closing edge becomes the
									// first half of the new closing edge, so its rate is halved on
									// edge Count - 2.
									pro = rate * 0.5;
									li2.Parameter1 = label + "(" + (this.Points.Count - 2) + ")[" + pro + "]";
								}
								// 削除する番号が指定した点の前の番号のリンケージパラメータの番号は変更がある
								else
								{
									// Later edges keep their rate and move down one index.
									pro = rate * 1.0d;
									int temp;
									if (numericalParameter - 1 < 0)
									{
										temp = this.Points.Count - 2;
									}
									else
									{
										temp = (numericalParameter - 1);
									}
									li2.Parameter1 = label + "(" + (temp) + ")[" + pro + "]";
								}
								tempList.Add(li2);
								n--;// この時点で基本的に頂点情報は変わってないが、念のため削除した事を注意しておく。
							}
						}
						// 天面線上点。
						if (label == "OnLineOfUpper")
						{
							// 削除する番号が指定した点より１番号前以降の場合は作り直す
							if (numericalParameter >= deletePointIndex - 1)
							{
								li2 = new LinkageItem(li);
								entity.DeleteLinkageItem(li.Name);

								rate = StringConvert.GetParameterBracketToDouble(name, 0);

								// 作り直す
								// 削除する点の手前の線分は番号が変わらず、後ろの線分と結合される
								if (numericalParameter == deletePointIndex - 1)
								{
									// The upper-face on-line items follow the same rules as the
									// lower-face ones above.
									pro = rate * 0.5;
									li2.Parameter1 = label + "(" + (numericalParameter) + ")[" + pro + "]";
								}
								// 削除する番号が指定した点と同じのリンケージパラメータの番号は変更がある
								else if (numericalParameter == deletePointIndex)
								{
									pro = rate * 0.5 + 0.5;
									int temp;
									if (numericalParameter - 1 < 0)
									{
										temp = this.Points.Count - 2;
									}
									else
									{
										temp = (numericalParameter - 1);
									}
									li2.Parameter1 = label + "(" + (temp) + ")[" + pro + "]";
								}
								// 指定した点が0番目で削除する番号も最後の場合
								else if (deletePointIndex == 0 && numericalParameter == this.Points.Count - 1)
								{
									pro = rate * 0.5;
									li2.Parameter1 = label + "(" + (this.Points.Count - 2) + ")[" + pro + "]";
								}
								// 削除する番号が指定した点の前の番号のリンケージパラメータの番号は変更がある
								else
								{
									pro = rate * 1.0d;
									int temp;
									if (numericalParameter - 1 < 0)
									{
										temp = this.Points.Count - 2;
									}
									else
									{
										temp = (numericalParameter - 1);
									}
									li2.Parameter1 = label + "(" + (temp) + ")[" + pro + "]";
								}
								tempList.Add(li2);
								n--;// この時点で基本的に頂点情報は変わってないが、念のため削除した事を注意しておく。
							}
						}
					}
				}

				// The rewritten items are added back only after the scan, so the loop never visits
				// them again.
				foreach (LinkageItem li in tempList)
				{
					entity.AddLinkageItem(li.Name, this, li.Parameter1, li.Parameter2);
				}

				tempList.Clear();
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 通過点の追加によるリンケージパラメータの変更
		/// </summary>
		/// <param name="addPointIndex">通過点を追加する位置のインデックス</param>
		private void AddPassPointChangeLinkedItem(int addPointIndex)
		{
			// 通過点を追加する位置のインデックスは、パラメータ除去時にはまだ頂点数が変わっていない前提。

			// Undo情報のバックアップ
			this.Backup();

			// 移動拘束にリンケージしているエンティティのリストを取得
			List<uint> idList;
			// Insertion mirrors the removal logic: the same linked entities are scanned, and
			// indexes at or after the new vertex move up.
			idList = this.GetLinkedList();

			if (idList == null)
			{
				return;
			}

			List<LinkageItem> tempList;
			DbEntity entity;
			string name;
			string label;
			int n;
			int numericalParameter;
			double rate;

			tempList = new List<LinkageItem>();
			foreach (uint linkedID in idList)
			{
				entity = this.FindEntity(linkedID);
				if (entity == null)
				{
					// 参照エラー
					continue;
				}

				for (n = 0; n < entity.CountLinkageItem(); n++)
				{
					LinkageItem li;
					LinkageItem li2;
					li = entity.GetLinkageItem(n);

					// 移動拘束の場合
					if (li.ID == this.ID && string.IsNullOrEmpty(li.Parameter1) == false)
					{
						name = li.Parameter1;
						label = StringConvert.GetParameterName(name);
						numericalParameter = StringConvert.GetParameterParenthesisToInt(name, 0);

						double pro;
						// 通過点の移動によるリンケージパラメータの変更
						//３Ｄ通過点用
						// 底線上点。
						if (label == "PassPointOfLower")
						{
							// Pass points at or after the insert position move up one index,
							// because the new vertex takes that slot.
							if (numericalParameter >= addPointIndex)
							{
								li2 = new LinkageItem(li);
								entity.DeleteLinkageItem(li.Name);
								li2.Parameter1 = label + "(" + (numericalParameter + 1) + ")";
								tempList.Add(li2);
								n--;// この時点で基本的に頂点情報は変わってないが、念のため削除した事を注意しておく。
							}
						}
						// 天面線上点。
						if (label == "PassPointOfUpper")
						{
							if (numericalParameter >= addPointIndex)
							{
								li2 = new LinkageItem(li);
								entity.DeleteLinkageItem(li.Name);
								li2.Parameter1 = label + "(" + (numericalParameter + 1) + ")";
								tempList.Add(li2);
								n--;// この時点で基本的に頂点情報は変わってないが、念のため削除した事を注意しておく。
							}
						}
						//３Ｄ線上点用
						// オンライン系で、指定した点より番号が後ろの場合は、次へ送る。
						if (label == "OnLine")
						{
							if (numericalParameter >= addPointIndex)
							{
								li2 = new LinkageItem(li);
								// 削除対象のパラメータ探索前のリンケージ情報を書き換える
								entity.DeleteLinkageItem(li.Name);

								// OnLine items keep their rate and only their index moves up.
								rate = StringConvert.GetParameterBracketToDouble(name, 0);
								li2.Parameter1 = label + "(" + (numericalParameter + 1) + ")[" + rate + "]";

								tempList.Add(li2);
								n--;// この時点で基本的に頂点情報は変わってないが、念のため削除した事を注意しておく。
							}
						}
						// 底線上点。
						if (label == "OnLineOfLower")
						{
							// 追加する番号が指定した点より１番号前以降の場合は作り直す
							if (numericalParameter >= addPointIndex - 1)
							{
								li2 = new LinkageItem(li);
								entity.DeleteLinkageItem(li.Name);

								rate = StringConvert.GetParameterBracketToDouble(name, 0);

								// 作り直す
								// 追加する番号が指定した点より１番号後ろの場合は追加する前か後かで決める
								if (numericalParameter == addPointIndex - 1)
								{
									// The edge that the new vertex splits becomes two halves. A
									// rate of 0.75 on edge 1, with a vertex inserted at 2, becomes
									// 0.5 on edge 2; a rate of 0.25 stays on edge 1 as 0.5.
									if (rate >= 0.5d)
									{
										pro = (rate - 0.5) * 2.0;
										li2.Parameter1 = label + "(" + (numericalParameter + 1) + ")[" + pro + "]";
									}
									else
									{
										pro = rate * 2.0;
										li2.Parameter1 = label + "(" + (numericalParameter) + ")[" + pro + "]";
									}
								}
								// 追加する番号が指定した点と同じの場合は番号が増える
								else
								{
									// Edges after the split keep their rate and move up one index.
									pro = rate * 1.0d;
									li2.Parameter1 = label + "(" + (numericalParameter + 1) + ")[" + pro + "]";
								}

								tempList.Add(li2);
								n--;// この時点で基本的に頂点情報は変わってないが、念のため削除した事を注意しておく。
							}
						}
						// 天面線上点。
						if (label == "OnLineOfUpper")
						{
							// 追加する番号が指定した点より１番号前以降の場合は作り直す
							if (numericalParameter >= addPointIndex - 1)
							{
								li2 = new LinkageItem(li);
								entity.DeleteLinkageItem(li.Name);

								rate = StringConvert.GetParameterBracketToDouble(name, 0);

								// 作り直す
								// 追加する番号が指定した点より１番号後ろの場合は追加する前か後かで決める
								if (numericalParameter == addPointIndex - 1)
								{
									// The upper-face on-line items are split and shifted exactly
									// like the lower-face ones.
									if (rate >= 0.5d)
									{
										pro = (rate - 0.5) * 2.0;
										li2.Parameter1 = label + "(" + (numericalParameter + 1) + ")[" + pro + "]";
									}
									else
									{
										pro = rate * 2.0;
										li2.Parameter1 = label + "(" + (numericalParameter) + ")[" + pro + "]";
									}
								}
								// 追加する番号が指定した点と同じの場合は番号が増える
								else
								{
									pro = rate * 1.0d;
									li2.Parameter1 = label + "(" + (numericalParameter + 1) + ")[" + pro + "]";
								}

								tempList.Add(li2);
								n--;// この時点で基本的に頂点情報は変わってないが、念のため削除した事を注意しておく。
							}
						}
					}
				}

				// As in the removal case, the new items are added after the scan so they are not
				// processed twice.
				foreach (LinkageItem li in tempList)
				{
					entity.AddLinkageItem(li.Name, this, li.Parameter1, li.Parameter2);
				}

				tempList.Clear();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// リンケージのパラメータ１を作成する
		/// </summary>
		/// <param name="machine">マシンのEntity</param>
		/// <param name="beforeMachineReverse">マシンの左右反転状態</param>
		/// <returns>リンケージに登録する文字列</returns>
		private string GetLinkageItemParameter1(Entity machine, bool beforeMachineReverse)
		{
			Math.Point xVector;
			Math.Point yVector;
			Math.Point zVector;
			string value = null;

			// Host axes fall back to world X, Y and Z when the host does not expose them, matching
			// NotifyLinkage.
			if (machine.GetParameter("Vector", ref value) == true)
			{
				xVector = Math.Point.Parse(value);
			}
			else
			{
				xVector = Math.Point.XVector;
			}

			if (machine.GetParameter("YVector", ref value) == true)
			{
				yVector = Math.Point.Parse(value);
			}
			else
			{
				yVector = Math.Point.YVector;
			}

			if (machine.GetParameter("Normal", ref value) == true)
			{
				zVector = Math.Point.Parse(value);
			}
			else
			{
				zVector = Math.Point.ZVector;
			}

			double temp3;
			double temp2;
			double temp1;
			Math.Point firstValue = machine.BasePoint;
			Math.Point aVector;

			// The base point's offset from the host is expressed as Valvavan with each host axis.
			// NotifyLinkage rebuilds the position as the host base plus each axis times its
			// component.
			aVector = this.BasePoint - firstValue;
			temp1 = Math.Point.Valvavan(aVector, xVector);
			temp2 = Math.Point.Valvavan(aVector, yVector);
			temp3 = Math.Point.Valvavan(aVector, zVector);

			// The three components are packed into one point so they can be stored as text in the
			// linkage.
			Math.Point temp = new Math.Point(temp1, temp2, temp3);

			string parameter1;
			parameter1 = temp.ToString();
			GC.KeepAlive(this);
			return parameter1;
		}
		/// <summary>
		/// リンケージのパラメータ2を作成する
		/// </summary>
		/// <param name="machine">マシンのEntity</param>
		/// <returns>リンケージのパラメータ2に設定する</returns>
		private string GetLinkageItemParameter2(Entity machine)
		{
			// リンケージパラメータ2
			// 当メンテナンススペースの法線とベクトルを、
			// マシンの法線とベクトルの平面座標系に変換する。

			// 法線取得
			string value = null;
			Math.Point machineNormal;
			Math.Point machineVector;

			machineNormal = Math.Point.Empty;
			value = string.Empty;
			if (machine.GetParameter("Normal", ref value))
			{
				machineNormal = Math.Point.Parse(value);
			}
			else
			{
				machineNormal = Math.Point.ZVector;
			}

			// ベクトル取得
			machineVector = Math.Point.Empty;
			value = string.Empty;
			if (machine.GetParameter("Vector", ref value))
			{
				machineVector = Math.Point.Parse(value);
			}
			else
			{
				machineVector = Math.Point.XVector;
			}

			Math.Point tPoint;
			Math.Point machNormal;
			Math.Point machVector;
			machNormal = this.Normal;			// 法線
			machVector = this.Vector;			// ベクトル
			// ToPlane with the host's normal and vector expresses the space's orientation relative
			// to the host; NotifyLinkage applies FromPlane with the host's current axes to follow
			// it.
			Matrix matrix = Matrix.ToPlane(machineNormal, machineVector);
			tPoint = machNormal * matrix;
			machVector *= matrix;
			GC.KeepAlive(this);
			// The normal and the vector are joined with "|" in that order, which is how
			// NotifyLinkage splits and parses them.
			return tPoint.ToString() + "|" + machVector.ToString();
		}
		/// <summary>
		/// リンケージのパラメータ3を作成する
		/// </summary>
		/// <param name="machine">マシンのEntity</param>
		/// <returns>リンケージのパラメータ3に設定する</returns>
		private string GetLinkageItemParameter3(Entity machine)
		{
			// リンケージパラメータ3
			// マシンの左右反転状態。
			string value = null;
			// A host without PartsReverse is recorded as "False", the same default NotifyLinkage
			// uses.
			if (machine.GetParameter("PartsReverse", ref value) == false)
			{
				value = "False";
			}
			GC.KeepAlive(this);
			return value;
		}

		/// <summary>
		/// メンテナンススペースに連動リンケージパラメータを設定する。
		/// </summary>
		/// <param name="entity">連動して設定させるEntity</param>
		public override void AddLinkForMaintenanceSpace(Entity entity)
		{
			// マシンの左右反転状態
			string parameter3 = this.GetLinkageItemParameter3(entity);

			string parameter1;
			string parameter2;
			// リンケージパラメータ1
			// マシン基準の相対位置と左右反転状態
			parameter1 = this.GetLinkageItemParameter1(entity, StringConvert.ToBoolean(parameter3))
				+ "|" + parameter3;

			// リンケージパラメータ2
			// マシン基準の法線とベクトル
			parameter2 = this.GetLinkageItemParameter2(entity);

			// parameter1 joins the offset text and the reverse state with "|", and NotifyLinkage
			// takes them from positions 0 and 1, so the offset text must not contain "|".
			base.AddLinkageItem(MaintenanceSpaceLinkageName,
					entity,
					parameter1, parameter2);
			GC.KeepAlive(this);
		}
		#endregion

		#endregion

		#endregion

	}
}
