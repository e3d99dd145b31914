/*
 * Wraps one regular-polygon primitive as a drawing entity. Almost every property reads or writes
 * that single primitive, and property setters call base.Backup() only when the value actually
 * changes, so an equal value returns with no backup. String access goes through GetParameter and
 * SetParameter: the base class gets the first chance at a name, and only names it rejects are
 * matched here. The corner, edge-middle and on-edge point accessors feed the parameter strings,
 * the snap points and the trackers. Move, rotate, scale and reverse shift the primitive so the
 * argument's base point sits at the origin, apply the change, then shift it back.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
	/// <summary>
	/// 等多角形を管理するクラス
	/// </summary>
	[Serializable]
	public class RegularPolygon : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IDeleteRange, IPrimitiveHL_Flags, IShadingAlphaType
	{
		#region メンバ変数
		/// <summary>
		/// 等多角形プリミティブ
		/// </summary>
		private Primitives.RegularPolygon primitive;
		#endregion

		#region コンストラクタ
		/// <summary>
		/// 等多角形のコンストラクタ
		/// </summary>
		public RegularPolygon() : base()
		{
			// The primitive is created here and never reassigned; Copy and Read fill it in place,
			// so the members below can use it without a null check.
			this.primitive = new Primitives.RegularPolygon();
		}
		#endregion

		#region PaperModelプロパティ
		/// <summary>
		/// ペーパーモデルのとき真
		/// </summary>
		public bool PaperModel
		{
			get
			{
				// There is no field of its own here: paper and model are the two values of
				// base.IsModel, inverted.
				return !base.IsModel;
			}
			set
			{
				// Returning on an equal value does more than skip a backup: it keeps the
				// coordinate transform below from being applied a second time.
				if (this.PaperModel == value)
				{
					return;
				}

				base.Backup();

				// Going to paper, the shape is multiplied by the owner surface's matrix, then by
				// its scale, then moved by its offset, in that order. It is then tied to the
				// current layout. With no owner surface the coordinates stay as they are and only
				// the layout ID is set.
				if (value)
				{
					var drawingSurface = base.OwnerDrawingSurface;
					if (drawingSurface != null)
					{
						var matrix = drawingSurface.TransformMatrix;
						this.primitive.Shape *= matrix;

						this.primitive.Shape *= drawingSurface.TransformScale;

						var offsetPoint = drawingSurface.TransformOffset;
						this.primitive.Shape.Move(offsetPoint);
					}

					base.LayoutID = base.CurrentLayoutID;
				}
				else
				{
					// Going back undoes a viewport mapping in the reverse order: remove the
					// offset, apply the reverse matrix, then multiply by 1/scale (a viewport scale
					// of 0.5 doubles every coordinate). The layout ID and viewport name change
					// only when a current viewport exists.
					var viewport = base.CurrentViewport;
					if (viewport != null)
					{
						var offsetPoint = -viewport.TransformOffset;
						this.primitive.Shape.Move(offsetPoint);

						var matrix = viewport.TransformReverseMatrix;
						this.primitive.Shape *= matrix;

						this.primitive.Shape *= 1.0 / viewport.Scale;

						base.LayoutID = 0;
						base.ViewportName = viewport.Name;
					}
				}
			}
		}
		#endregion

		#region Normalプロパティ
		/// <summary>
		/// 法線ベクトルを設定・取得するプロパティ
		/// </summary>
		public Math.Point Normal
		{
			set
			{
				// Comparing through the getter lets an unchanged value skip the backup;
				// GC.KeepAlive keeps this object reachable until this point, here and throughout
				// the file.
				if (this.Normal == value)
				{
					GC.KeepAlive(this);
					return;
				}

				base.Backup();
				this.primitive.Shape.Normal = value;
			}
			get
			{
				return this.primitive.Shape.Normal;
			}
		}
		#endregion

		#region Vectorプロパティ
		/// <summary>
		/// ベクトルを設定・取得するプロパティ
		/// </summary>
		public Math.Point Vector
		{
			set
			{
				if (this.Vector == value)
				{
					GC.KeepAlive(this);
					return;
				}

				base.Backup();
				this.primitive.Shape.Vector = value;
			}
			get
			{
				return this.primitive.Shape.Vector;
			}
		}
		#endregion

		#region YVectorプロパティ
		/// <summary>
		/// 法線ベクトルとベクトルの外積（Y軸方向）を取得する
		/// </summary>
		public Math.Point YVector
		{
			get
			{
				// Computed on every read as the cross product Normal × Vector, so it follows any
				// change to either and has no setter. For example, Normal (0,0,1) with Vector
				// (1,0,0) gives (0,1,0).
				Math.Point vector = this.Vector;
				Math.Point ret = Math.Point.Cross(this.Normal, vector);

				GC.KeepAlive(this);
				return ret;
			}
		}
		#endregion

		#region PenColorプロパティ
		/// <summary>
		/// ペン色を設定・取得するプロパティ
		/// </summary>
		public override short PenColor
		{
			set
			{
				// The pen and CG colour properties all follow this pattern: compare first, then
				// back up and write straight into the primitive.
				if (this.PenColor == value)
				{
					return;
				}

				base.Backup();
				this.primitive.PenColor = value;
			}
			get
			{
				return this.primitive.PenColor;
			}
		}
		#endregion

		#region PenWidthプロパティ
		/// <summary>
		/// ペン幅設定を設定・取得するプロパティ
		/// </summary>
		public override short PenWidth
		{
			set
			{
				if (this.PenWidth == value)
				{
					return;
				}

				base.Backup();
				this.primitive.PenWidth = value;
			}
			get
			{
				return this.primitive.PenWidth;
			}
		}
		#endregion

		#region PenPatternプロパティ
		/// <summary>
		/// ペンパターンIDを設定・取得するプロパティ
		/// </summary>
		public override short PenPattern
		{
			set
			{
				if (this.PenPattern == value)
				{
					return;
				}

				base.Backup();
				this.primitive.PenPattern = value;
			}
			get
			{
				return this.primitive.PenPattern;
			}
		}
		#endregion

		#region HatchStyleプロパティ
		/// <summary>
		///  ハッチングスタイル設定を設定・取得するプロパティ
		/// </summary>
		public override short HatchStyle
		{
			set
			{
				// Any change of style also replaces the pitch with that style's table pitch from
				// Application.HatchStyles. A custom pitch set earlier is therefore lost whenever
				// the style itself is set.
				if (this.primitive.HatchStyle == value)
				{
					return;
				}

				base.Backup();
				this.primitive.HatchStyle = value;
				var n = this.primitive.HatchStyle;
				var x = Application.HatchStyles.GetHatchPitch(n);
				this.primitive.HatchPitch = x;

				GC.KeepAlive(this);
			}
			get
			{
				return this.primitive.HatchStyle;
			}
		}
		#endregion

		#region HatchStyleTypeプロパティ
		/// <summary>
		/// ハッチングスタイルタイプ設定を設定・取得するプロパティ
		/// </summary>
		public override short HatchStyleType
		{
			set
			{
				// The value is a style type, not an ID. It is combined with the current effective
				// pitch and mapped to the nearest stored style ID, and that ID is what gets
				// compared and stored.
				var n = Application.HatchStyles.GetNearID(value, this.HatchPitch);

				if (this.primitive.HatchStyle == n)
				{
					return;
				}

				base.Backup();
				this.primitive.HatchStyle = n;

				var p = this.primitive;
				var index = p.HatchStyle;
				// The table pitch is filled in only when a real style is chosen (ID above 0) and
				// the stored pitch is below the 0.1 floor, so a pitch already set survives a
				// change of type.
				if (index > 0 && p.HatchPitch < 0.1f)
				{
					var x = Application.HatchStyles.GetHatchPitch(index);
					this.primitive.HatchPitch = x;
				}

				GC.KeepAlive(this);
			}
			get
			{
				var n = this.primitive.HatchStyle;
				var ret = Application.HatchStyles.GetHatchStyleType(n);

				GC.KeepAlive(this);
				return ret;
			}
		}
		#endregion

		#region HatchPitchプロパティ
		/// <summary>
		/// ハッチングピッチ設定を設定・取得するプロパティ
		/// </summary>
		public override float HatchPitch
		{
			set
			{
				var f = this.primitive.HatchPitch;

				// Values below 0.1 are dropped silently. The getter treats a stored pitch below
				// 0.1 as unset, so 0.1 is the smallest pitch that can be kept.
				if (f == value || value < 0.1f)
				{
					return;
				}

				base.Backup();
				this.primitive.HatchPitch = value;

				// The style ID is re-derived from the current type and the new pitch, keeping ID,
				// type and pitch consistent; HatchPitch here reads back the value just stored.
				this.primitive.HatchStyle = Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);

				GC.KeepAlive(this);
			}
			get
			{
				var f = this.primitive.HatchPitch;
				// A stored pitch below 0.1 counts as unset, and the current style's table pitch is
				// reported instead.
				if (f < 0.1f)
				{
					var n = this.primitive.HatchStyle;
					f = Application.HatchStyles.GetHatchPitch(n);
				}

				GC.KeepAlive(this);
				return f;
			}
		}
		#endregion

		#region HatchWidthプロパティ
		/// <summary>
		/// ハッチング幅設定を設定・取得するプロパティ
		/// </summary>
		public override short HatchWidth
		{
			set
			{
				// A width of 0 is refused by the setter and reported as 1 by the getter, so
				// callers never see a zero hatch width.
				if (this.primitive.HatchWidth == value || value == 0)
				{
					return;
				}

				base.Backup();
				this.primitive.HatchWidth = value;
			}
			get
			{
				var value = this.primitive.HatchWidth;
				return (short)(value == 0 ? 1 : value);
			}
		}
		#endregion

		#region Paintプロパティ
		/// <summary>
		/// 描画（塗りつぶし）有無設定を設定・取得するプロパティ
		/// </summary>
		public override PaintFlags Paint
		{
			set
			{
				if (this.primitive.Paint == value)
				{
					GC.KeepAlive(this);
					return;
				}

				base.Backup();

				this.primitive.Paint = value;

				GC.KeepAlive(this);
			}
			get
			{
				var ret = this.primitive.Paint;

				GC.KeepAlive(this);
				return ret;
			}
		}
		#endregion

		#region AlwaysPaintプロパティ
		/// <summary>
		/// 常に塗りつぶす設定を設定・取得するプロパティ
		/// </summary>
		public override bool AlwaysPaint
		{
			set
			{
				if (this.primitive.AlwaysPaint == value)
				{
					GC.KeepAlive(this);
					return;
				}

				base.Backup();

				this.primitive.AlwaysPaint = value;

				GC.KeepAlive(this);
			}
			get
			{
				var ret = this.primitive.AlwaysPaint;

				GC.KeepAlive(this);
				return ret;
			}
		}
		#endregion

		#region CGColorプロパティ
		/// <summary>
		/// 画像色設定を設定・取得するプロパティ
		/// </summary>
		public override uint CGColor
		{
			set
			{
				if (this.primitive.CGColor == value)
				{
					return;
				}

				base.Backup();
				this.primitive.CGColor = value;
			}
			get
			{
				return this.primitive.CGColor;
			}
		}
		#endregion

		#region UsedBaseFloorプロパティ
		/// <summary>
		/// 基準フロアを使用するとき真
		/// </summary>
		public override bool UsedBaseFloor
		{
			get
			{
				// Model entities use the base floor; paper entities report false, the inverse of
				// PaperModel.
				return base.IsModel;
			}
		}
		#endregion

		#region Diameterプロパティ
		/// <summary>
		/// 直径を設定・取得するプロパティ
		/// </summary>
		public double Diameter
		{
			set
			{
				// Rounding comes before the comparison, so a value that rounds to the current
				// diameter costs no backup. Only the radius is stored: a diameter of 10 becomes
				// radius 5.
				value = Calc.RoundEntity(value);

				if (this.Diameter == value)
				{
					return;
				}

				base.Backup();
				this.primitive.Shape.Radius = value * 0.5;
			}
			get
			{
				return this.primitive.Shape.Radius * 2.0;
			}
		}
		#endregion

		#region Radiusプロパティ
		/// <summary>
		/// 半径を設定・取得するプロパティ
		/// </summary>
		public double Radius
		{
			set
			{
				// Rounded the same way as Diameter, but compared directly against the stored
				// radius.
				value = Calc.RoundEntity(value);

				if (this.primitive.Shape.Radius == value)
				{
					return;
				}

				base.Backup();
				this.primitive.Shape.Radius = value;
			}
			get
			{
				return this.primitive.Shape.Radius;
			}
		}
		#endregion

		#region Cornersプロパティ
		/// <summary>
		/// 角数を設定・取得するプロパティ
		/// </summary>
		public int Corners
		{
			set
			{
				// No range check happens here; the 3 to 16 limit is reported only by
				// CheckParameters.
				if (this.primitive.Shape.Corners == value)
				{
					return;
				}

				base.Backup();
				this.primitive.Shape.Corners = value;
			}
			get
			{
				return this.primitive.Shape.Corners;
			}
		}
		#endregion

		#region IncircleDiameterプロパティ
		/// <summary>
		/// 内接円直径を設定・取得するプロパティ
		/// </summary>
		public double IncircleDiameter
		{
			set
			{
				// Rounded like the other lengths; the value is then handed to the shape's own
				// IncircleDiameter property.
				value = Calc.RoundEntity(value);

				if (this.IncircleDiameter == value)
				{
					return;
				}

				base.Backup();
				this.primitive.Shape.IncircleDiameter = value;

				GC.KeepAlive(this);
			}
			get
			{
				var ret = this.primitive.Shape.IncircleDiameter;

				GC.KeepAlive(this);
				return ret;
			}
		}
		#endregion

		#region BasePointプロパティ
		/// <summary>
		/// 中央点を設定・取得するプロパティ
		/// </summary>
		public override Math.Point BasePoint
		{
			set
			{
				if (this.primitive.Shape.Center == value)
				{
					GC.KeepAlive(this);
					return;
				}

				base.Backup();
				// BasePoint and CenterPoint both read and write the same Shape.Center.
				this.primitive.Shape.Center = value;
			}
			get
			{
				return this.primitive.Shape.Center;
			}
		}
		#endregion

		#region CenterPointプロパティ
		/// <summary>
		/// 中央点を設定・取得するプロパティ
		/// </summary>
		public Math.Point CenterPoint
		{
			set
			{
				if (this.CenterPoint == value)
				{
					GC.KeepAlive(this);
					return;
				}

				base.Backup();
				this.primitive.Shape.Center = value;
			}
			get
			{
				return this.primitive.Shape.Center;
			}
		}
		#endregion

		#region PassPointインデクサ
		/// <summary>
		/// 指定の角の通過点を取得する
		/// </summary>
		/// <param name="index">角No</param>
		/// <returns>通過点／NGの場合NullPointを返します</returns>
		public Math.Point get_PassPoint(int index)
		{
			var p = this.primitive;
			// Valid indices are 0 to Corners−1. Any other index returns Math.Point.Empty instead
			// of throwing, and the other indexed accessors below do the same.
			if (index < p.Shape.Corners && 0 <= index)
			{
				var point = p.Shape.get_Edge(index);

				GC.KeepAlive(this);
				return point;
			}

			var ret = Math.Point.Empty;

			GC.KeepAlive(this);
			return ret;
		}
		#endregion

		#region MiddlePointインデクサ
		/// <summary>
		/// 指定の角の中間点を取得する
		/// </summary>
		/// <param name="index">角No</param>
		/// <returns>中間点／NGの場合NullPointを返します</returns>
		public Math.Point get_MiddlePoint(int index)
		{
			var p = this.primitive;
			if (index < p.Shape.Corners && 0 <= index)
			{
				// The middle point is the Middle of the shape's edge line at this index.
				var line = p.Shape.get_EdgeLine(index);
				var point = line.Middle;

				GC.KeepAlive(this);
				return point;
			}

			var ret = Math.Point.Empty;

			GC.KeepAlive(this);
			return ret;
		}
		#endregion

		#region PassCenterPointインデクサ
		/// <summary>
		/// 指定の角の通過センター点を取得する
		/// </summary>
		/// <param name="index">角No</param>
		/// <returns>通過センター点／NGの場合NullPointを返します</returns>
		public Math.Point get_PassCenterPoint(int index)
		{
			var p = this.primitive;
			var corner = p.Shape.Corners;
			if (corner >index && 0 <= index)
			{
				Math.Point ret = default(Math.Point);
				// The last corner wraps round to corner 0 so the pair closes the outline. With 5
				// corners, index 4 averages vertices 4 and 0, and index 1 averages vertices 1 and
				// 2.
				if (index == corner - 1)
				{
					var now1 = p.Shape.get_Edge(0);
					ret = (this.primitive.Shape.get_Edge(index) + now1) / 2.0;
				}
				else
				{
					var now1 = p.Shape.get_Edge(index + 1);
					ret = (this.primitive.Shape.get_Edge(index) + now1) / 2.0;
				}

				GC.KeepAlive(this);
				return ret;
			}

			var ret_1 = Math.Point.Empty;

			GC.KeepAlive(this);
			return ret_1;
		}
		#endregion

		#region OnLineインデクサ
		/// <summary>
		/// 辺上の位置の座標を取得するインデクサ
		/// </summary>
		/// <param name="index">角No</param>
		/// <param name="per">割合</param>
		/// <returns>指定割合上の座標を返す</returns>
		[IndexerName("OnLine")]
		public Math.Point this[int index, double per]
		{
			get
			{
				var p = this.primitive;

				// The ratio is not clamped here; it goes unchanged to the edge line's Lerp.
				if (p.Shape.Corners > index && 0 <= index)
				{
					var line = p.Shape.get_EdgeLine(index);
					var point = line.Lerp(per);

					GC.KeepAlive(this);
					return point;
				}

				var ret = Math.Point.Empty;

				GC.KeepAlive(this);
				return ret;
			}
		}
		#endregion

		#region CreateConvertTo3DTracker関数
		/// <summary>
		/// 3D化ボタントラッカーを作成する
		/// </summary>
		/// <param name="drawingSurface">作図面</param>
		/// <param name="basePoint">基準点</param>
		/// <param name="vector">軸ベクトル</param>
		/// <returns>トラッカー</returns>
		private Tracker CreateConvertTo3DTracker(IDrawingSurface drawingSurface, Math.Point basePoint, Math.Point vector)
		{
			// The 3D-conversion button is made only for model entities, and not when the axis,
			// after the surface matrix, is reported near XY. A null result means no tracker.
			if (!base.IsModel)
			{
				return null;
			}

			var drawVector = vector;
			if (drawingSurface != null)
			{
				var toWindow = drawingSurface.TransformMatrix;
				drawVector *= toWindow;
			}
			if (drawVector.IsNearXY())
			{
				GC.KeepAlive(this);
				return null;
			}

			// The base point and axis travel to the command as text in the tracker info, separated
			// by '|'.
			var trackerInfo = string.Format("TrackerInfo|{0}|{1}", basePoint, vector);

			var tracker = base.CreateBasicTracker(drawingSurface,
				basePoint, "Cmd.General.ConvertTo3D.RegularPolygon", trackerInfo);
			if (tracker == null)
			{
				return null;
			}

			tracker.ClientColorNo = SystemColorNo.Base;
			tracker.Type = TrackerType.CommandButton;
			tracker.CursorName = "Modify";
			tracker.Mode = TrackerMode.AxialModify;

			return tracker;
		}
		#endregion

		#region DeleteRangeChangeLinkedItem関数
		/// <summary>
		/// 複線が存在するかもしれないので確認して複線を設定しなおす
		/// </summary>
		/// <param name="entities">エンティティコレクション</param>
		private void DeleteRangeChangeLinkedItem(List<Line> entities)
		{
			StringCollection parameterNames;

			Line line;
			string parameterName;
			string parameter = null;

			var ids = new List<uint>();
			StringCollection valueCollection = new StringCollection();
			// ids and valueCollection are filled side by side; entry i of valueCollection is the
			// parameter name used by link i, and an empty name skips that link.
			this.GetLinkedItemParameters(ids, valueCollection);

			for (int i = 0; i < ids.Count; i++)
			{
				parameterName = valueCollection[i];
				if (string.IsNullOrEmpty(parameterName))
				{
					continue;
				}

				parameter=null;
				if (!this.GetParameter(parameterName, ref parameter))
				{
					continue;
				}

				// The linked point's current coordinates are looked for among points on each new
				// line, within 0.0001. A matching line point takes over the link, so dependents
				// follow the piece that replaced the polygon.
				var basePoint = Math.Point.Parse(parameter);
				foreach (var entity1 in entities)
				{
					line = entity1;
					// The key list is rebuilt for every line because the OnLine keys appended
					// below depend on that line's length.
					parameterNames = new StringCollection();
					parameterNames.Add("StartPoint");
					parameterNames.Add("MiddlePoint");
					parameterNames.Add("EndPoint");

					var s = StringConvert.GetParameterName(parameterName);
					if (s == "OnLine")
					{
						StringConvert.GetParameterParenthesisToInt(parameterName, 0);
						// The bracketed value is the ratio along the polygon edge, and now2 is the
						// same position measured from the other end of the edge.
						double now = StringConvert.GetParameterBracketToDouble(parameterName, 0);
						var now2 = 1.0 - now;

						//全体の線　と　部分の線　の大きさが異なるとき　に　倍的に割合を寄与させることで
						//正確な位置に配置できるようする
						if (!Calc.IsNearValue(this.primitive.Shape.SideLength, line.Length, 0.0001))
						{
							// Example: side length 10, ratio 0.3, line length 8. avarage = 3 and
							// now = 3/8 = 0.375; temp = 8 − (10 − 3) = 1, so now2 = 1/8 = 0.125.
							var avarage = this.primitive.Shape.SideLength * now;
							now = avarage / line.Length;
							//寄与した割合
							var temp = line.Length - (this.primitive.Shape.SideLength - avarage);
							now2 = temp / (double)line.Length;
						}

						//始めの割合
						var keyPattern1 = string.Format("{0}[{1}]", s, now);
						parameterNames.Add(keyPattern1);
						//終わりの割合
						var keyPattern2 = string.Format("{0}[{1}]", s, now2);
						parameterNames.Add(keyPattern2);
					}

					// Keys are tried in order: StartPoint, MiddlePoint, EndPoint, then the two
					// OnLine ratios. The first match relinks and stops the search on this line,
					// but later lines are still checked and may relink the same parameter again.
					foreach (var key in parameterNames)
					{
						if (!line.GetParameter(key, ref parameter))
						{
							continue;
						}

						var temp = Math.Point.Parse(parameter);
						if (basePoint.IsNear(temp, 0.0001))
						{
							this.ChangeLinkedItem(parameterName, line.ID, key);
							break;
						}
					}
				}
			}

			GC.KeepAlive(this);
		}
		#endregion

		#region DeleteRangeCutEntity関数
		/// <summary>
		/// エンティティを切り取る
		/// </summary>
		/// <param name="range">対象となる矩形</param>
		/// <param name="inside">内部選択のとき真</param>
		/// <returns>成功したら真</returns>
		private bool DeleteRangeCutEntity(Math.Rectangle range, bool inside)
		{
			// Nothing is cut unless the whole bounding box lies inside the range; false tells the
			// caller this entity was not handled here.
			var bound = this.GetBoundingBox();
			if (range.Contains3D(bound) != Math.Rectangle.ContainsRes.Inside)
			{
				return false;
			}

			PointArray containPoints = new PointArray();
			// The collected points are taken in consecutive pairs as segments. With fewer than two
			// points the loop makes no lines, but true is still returned.
			if (range.Intersect3D(this.primitive.Shape, containPoints) == Math.Rectangle.ContainsRes.Inside)
			{
				var lines = new List<Line>();
				int index;

				for (index = 1; index < containPoints.Count; index++)
				{
					var point1 = containPoints[index - 1];
					var point2 = containPoints[index];

					// Each segment's midpoint is projected onto the range plane and expressed in
					// that plane's coordinates, then compared with range corners 0 and 2 in the
					// same coordinates.
					var matrix = Matrix.ToPlane(range.Normal, range.Vector);
					var middlePoint = (point1 + point2) / 2.0;
					var line = ((Plane.Project(range.Center, range.Normal, middlePoint)) * matrix);
					var center = range.get_Edge(0) * matrix;
					var end = range.get_Edge(2) * matrix;

					// The midpoint counts as in range when it lies below corner 0 and above corner
					// 2 on both axes of the plane.
					var isInRange = center.X > line.X && center.Y > line.Y
						&& end.X < line.X && end.Y < line.Y;

					// When inside is true, only segments whose midpoint is outside the range are
					// kept; when inside is false, only those inside are kept.
					if (!inside == isInRange)
					{
						var entity = (Line)base.CreateEntity(typeof(Line));
						// Each new line takes this polygon's common members first, then its own
						// endpoints.
						entity.CopyCommonMember(this);
						entity.StartPoint = point1;
						entity.EndPoint = point2;
						lines.Add(entity);
					}
				}

				// Links are moved onto the new lines before reporting success; this polygon's own
				// shape is not changed here.
				this.DeleteRangeChangeLinkedItem(lines);

				return true;
			}

			return false;
		}
		#endregion

		#region EntityTypeプロパティ
		/// <summary>
		/// エンティティタイプ名
		/// </summary>
		public override string EntityType
		{
			get
			{
				return @"General.RegularPolygon.RegularPolygon";
			}
		}
		#endregion

		#region Clone関数
		/// <summary>
		/// クローンを作成する
		/// </summary>
		/// <returns>クローン</returns>
		public override DbEntity Clone()
		{
			// Clone builds an empty polygon and fills it through Copy, so Copy is the one place
			// that duplicates state.
			var clone = new RegularPolygon();
			clone.Copy(this);
			return clone;
		}
		#endregion

		#region Copy関数
		/// <summary>
		/// 複製元エンティティデータを自データにコピーする
		/// </summary>
		/// <param name="sourceEntity">複製元エンティティデータ</param>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);

			// A source of another type still has its base members copied; only the primitive copy
			// needs a RegularPolygon source.
			var source = sourceEntity as RegularPolygon;
			if (source != null)
			{
				this.primitive.Copy(source.primitive);
			}

			GC.KeepAlive(this);
		}
		#endregion

		#region Read関数
		/// <summary>
		/// データベースからの読み込み
		/// </summary>
		/// <param name="reader">ディクショナリリーダー</param>
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);

			// The primitive's fields are read after the base fields, with an empty name prefix;
			// Write stores them the same way.
			this.primitive.Read(reader, "");

			GC.KeepAlive(this);
		}
		#endregion

		#region Write関数
		/// <summary>
		/// データベースへの書き込み
		/// </summary>
		/// <param name="writer">ディクショナリライター</param>
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);

			this.primitive.Write(writer, "");

			GC.KeepAlive(this);
		}
		#endregion

		#region GetParameter関数
		/// <summary>
		/// 引数名と引数値を出力する
		/// </summary>
		/// <param name="name">引数名</param>
		/// <param name="value">出力用引数値</param>
		/// <returns>成功したら真</returns>
		 public override bool GetParameter(string name, ref string value)
		{
			// Names the base class accepts win; only names it rejects reach the matching below.
			if (base.GetParameter(name, ref value))
			{
				return true;
			}

			// Matching uses only the name part returned by GetParameterName, so indexed forms
			// reach their branches. The index in parentheses and the ratio in brackets are then
			// parsed from the full name.
			var parameterName = StringConvert.GetParameterName(name);
			if (parameterName == "Normal")
			{
				Math.Point point = this.Normal;
				value = point.ToString();
			}
			else if (parameterName == "Vector")
			{
				Math.Point point= this.Vector;
				value = point.ToString();
			}
			else if (parameterName == "YVector")
			{
				Math.Point point= this.YVector;
				value = point.ToString();
			}
			else if (parameterName == "PaperModel")
			{
				var ret = this.PaperModel;
				value = ret.ToString();
			}
			else if (parameterName == "PenColor")
			{
				var ret = this.PenColor;
				value = ret.ToString();
			}
			else if (parameterName == "PenWidth")
			{
				var ret = this.PenWidth;
				value = ret.ToString();
			}
			else if (parameterName == "PenPattern")
			{
				var ret = this.PenPattern;
				value = ret.ToString();
			}
			else if (parameterName == "HatchStyleType")
			{
				var ret = this.HatchStyleType;
				value = ret.ToString();
			}
			else if (parameterName == "HatchPitch")
			{
				var ret = this.HatchPitch;
				value = ret.ToString();
			}
			else if (parameterName == "HatchWidth")
			{
				var ret = this.HatchWidth;
				value = ret.ToString();
			}
			else if (parameterName == "Paint")
			{
				// The int round trip still ends with PaintFlags.ToString, so the text is the
				// enum's name form.
				var ret = (int)this.Paint;
				value = ((PaintFlags)ret).ToString();
			}
			else if (parameterName == "CGColor")
			{
				var ret = this.CGColor;
				value = ret.ToString();
			}
			else if (parameterName == "Diameter")
			{
				// Lengths are rounded again when reported, the same rounding the setters apply.
				var ret = Calc.RoundEntity(this.Diameter);
				value = ret.ToString();
			}
			else if (parameterName == "Radius")
			{
				var ret = Calc.RoundEntity(this.Radius);
				value = ret.ToString();
			}
			else if (parameterName == "Corners")
			{
				var ret = this.Corners;
				value = ret.ToString();
			}
			else if (parameterName == "IncircleDiameter")
			{
				var ret = Calc.RoundEntity(this.IncircleDiameter);
				value = ret.ToString();
			}
			else if (parameterName == "BasePoint")
			{
				Math.Point point = this.BasePoint;
				value = point.ToString();
			}
			else if (parameterName == "CenterPoint")
			{
				Math.Point point = this.CenterPoint;
				value = point.ToString();
			}
			else if (parameterName == "PassPoint")
			{
				// An index outside 0..Corners−1 produces the text of Math.Point.Empty, and the
				// method still returns true.
				int i = StringConvert.GetParameterParenthesisToInt(name, 0);
				Math.Point ret = this.get_PassPoint(i);
				value = ret.ToString();
			}
			else if (parameterName == "MiddlePoint")
			{
				int i = StringConvert.GetParameterParenthesisToInt(name, 0);
				Math.Point ret = this.get_MiddlePoint(i);
				value = ret.ToString();
			}
			else if (parameterName == "OnLine")
			{
				var index = StringConvert.GetParameterParenthesisToInt(name, 0);
				var ratio = StringConvert.GetParameterBracketToDouble(name, 0);

				Math.Point ret = this[index, ratio];
				value = ret.ToString();
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}

			return true;
		}
		#endregion

		#region SetParameter関数
		/// <summary>
		/// 引数名、引数値を設定する
		/// </summary>
		/// <param name="name">引数名</param>
		/// <param name="value">引数値</param>
		/// <returns>成功したら真</returns>
		 public override bool SetParameter(string name, string value)
		{
			if (base.SetParameter(name, value))
			{
				return true;
			}

			// Names are compared whole here, so indexed names and YVector are not settable through
			// this method.
			if (name == "PaperModel")
			{
				this.PaperModel = StringConvert.ToBoolean(value);
			}
			else if (name == "Diameter")
			{
				this.Diameter = StringConvert.ToDouble(value);
			}
			else if (name == "Radius")
			{
				this.Radius = StringConvert.ToDouble(value);
			}
			else if (name == "Corners")
			{
				this.Corners = StringConvert.ToInt32(value);
			}
			else if (name == "IncircleDiameter")
			{
				this.IncircleDiameter = StringConvert.ToDouble(value);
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
			else if (name == "HatchStyleType")
			{
				this.HatchStyleType = StringConvert.ToInt16(value);
			}
			else if (name == "HatchPitch")
			{
				this.HatchPitch = StringConvert.ToSingle(value);
			}
			else if (name == "HatchWidth")
			{
				this.HatchWidth = StringConvert.ToInt16(value);
			}
			else if (name == "Paint")
			{
				this.Paint = StringConvert.ToEnum<PaintFlags>(value);
			}
			else if (name == "CGColor")
			{
				this.CGColor = StringConvert.ToUInt32(value);
			}
			else if (name == "BasePoint")
			{
				var point = Math.Point.Parse(value);
				this.BasePoint = point;
			}
			else if (name == "CenterPoint")
			{
				var point = Math.Point.Parse(value);
				// CenterPoint is written through BasePoint; both store the same shape center.
				this.BasePoint = point;
			}
			else if (name == "Normal")
			{
				var point = Math.Point.Parse(value);
				this.Normal = point;
			}
			else if (name == "Vector")
			{
				var point = Math.Point.Parse(value);
				this.Vector = point;
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}

			return true;
		}
		#endregion

		#region CheckParameters関数
		/// <summary>
		/// エンティティ内のパレメータ名、パレメータ値を検査し、不正あればエラーメッセージを入力する。
		/// </summary>
		/// <param name="errs">エラーメッセージ用コレクション</param>
		/// <returns>全て有効な場合は真</returns>
		 public override bool CheckParameters(StringCollection errs)
		{
			var result = true;

			// Every check runs, so errs collects all problems at once; errs may be null when only
			// the result is wanted. Radius 0 fails, and so does any corner count outside 3 to 16.
			if (this.Radius <= 0)
			{
				result = false;
				if (errs != null)
				{
					errs.Add("直径、もしくは半径に0以下の数値は指定できません");
				}
			}

			if (this.Corners <= 2)
			{
				result = false;
				if (errs != null)
				{
					errs.Add("角数に3未満の数値は指定できません");
				}
			}

			if (Corners > 16)
			{
				result = false;
				if (errs != null)
				{
					errs.Add("角数に16より大きな数値は指定できません");
				}
			}

			GC.KeepAlive(this);
			return result;
		}
		#endregion

		#region GetParameterNamesOfParameterLink関数
		/// <summary>
		/// パレメータ名のコレクションを取得する（[Base.Link for Parameter・* Link：再帰リンク]で使用される）
		/// </summary>
		/// <returns>パレメータ名のコレクション</returns>
		 public override StringCollection GetParameterNamesOfParameterLink()
		{
			var result = base.GetParameterNamesOfParameterLink();

			// This list offers Geometry.CenterPoint, whereas GetPropertyIDs below offers
			// Geometry.BasePoint, Normal and Vector instead.
			result.Add("Common.PaperModel");

			result.Add("Design.PenColor");
			result.Add("Design.PenWidth");
			result.Add("Design.PenPattern");
			result.Add("Design.HatchStyleType");
			result.Add("Design.HatchPitch");
			result.Add("Design.HatchWidth");
			result.Add("Design.Paint");
			result.Add("Design.CGColor");

			result.Add("Shape.Diameter");
			result.Add("Shape.Radius");
			result.Add("Shape.Corners");
			result.Add("Shape.IncircleDiameter");

			result.Add("Geometry.CenterPoint");

			GC.KeepAlive(this);
			return result;
		}
		#endregion

		#region GetPropertyIDs関数
		/// <summary>
		/// プロパティＩＤコレクションを取得する
		/// </summary>
		/// <param name="arg">取得引数</param>
		/// <returns>プロパティＩＤコレクションを返す</returns>
		 public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			var result = base.GetPropertyIDs(arg);

			result.Add("Common.PaperModel");

			result.Add("Design.PenColor");
			result.Add("Design.PenWidth");
			result.Add("Design.PenPattern");
			result.Add("Design.HatchStyleType");
			result.Add("Design.HatchPitch");
			result.Add("Design.HatchWidth");
			result.Add("Design.Paint");
			result.Add("Design.CGColor");

			result.Add("Shape.Diameter");
			result.Add("Shape.Radius");
			result.Add("Shape.Corners");
			result.Add("Shape.IncircleDiameter");

			result.Add("Geometry.BasePoint");
			result.Add("Geometry.Normal");
			result.Add("Geometry.Vector");

			GC.KeepAlive(this);
			return result;
		}
		#endregion

		#region GetPropertyState関数
		/// <summary>
		/// プロパティ状態を取得する
		/// </summary>
		/// <param name="propertyID">プロパティID</param>
		/// <returns>プロパティ状態</returns>
		 public override PropertyState GetPropertyState(string propertyID)
		{
			var status = base.GetPropertyState(propertyID);

			// Only a Normal state from the base class is refined; any other base state is returned
			// as it is.
			if (status == PropertyState.Normal)
			{
				if (propertyID == "Common.PaperModel")
				{
					status = PropertyState.None;
				}
				else if (propertyID == "Design.PenColor")
				{
					status = PropertyState.None;
				}
				else if (propertyID == "Design.PenWidth")
				{
					status = PropertyState.None;
				}
				else if (propertyID == "Design.PenPattern")
				{
					status = PropertyState.None;
				}
				else if (propertyID == "Design.HatchStyleType")
				{
					status = PropertyState.None;
				}
				else if (propertyID == "Design.HatchPitch")
				{
					// Pitch and width are read-only while the hatch type is 0 or below.
					status = (this.HatchStyleType <= 0) ? PropertyState.ReadOnly : PropertyState.None;
				}
				else if (propertyID == "Design.HatchWidth")
				{
					status = (this.HatchStyleType <= 0) ? PropertyState.ReadOnly : PropertyState.None;
				}
				else if (propertyID == "Design.Paint")
				{
					status = PropertyState.None;
				}
				else if (propertyID == "Design.CGColor")
				{
					status = PropertyState.None;
				}
				else if (propertyID == "Shape.Diameter")
				{
					status = PropertyState.None;
				}
				else if (propertyID == "Shape.Radius")
				{
					status = PropertyState.None;
				}
				else if (propertyID == "Shape.Corners")
				{
					status = PropertyState.None;
				}
				else if (propertyID == "Shape.IncircleDiameter")
				{
					status = PropertyState.None;
				}
				else if (propertyID == "Geometry.BasePoint")
				{
					status = PropertyState.None;
				}
				else if (propertyID == "Geometry.Normal")
				{
					// Normal and Vector show as read-only, yet SetParameter and the rotate and
					// reverse operations still change them.
					status = PropertyState.ReadOnly;
				}
				else if (propertyID == "Geometry.Vector")
				{
					status = PropertyState.ReadOnly;
				}
			}

			GC.KeepAlive(this);
			return status;
		}
		#endregion

		#region CreateDrawEntity関数
		/// <summary>
		/// 描画エンティティを作成する
		/// </summary>
		/// <param name="drawingSurface">作図面</param>
		/// <returns>描画エンティティ</returns>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			var drawEntity = base.CreateBasicDrawEntity(drawingSurface);
			if (drawEntity == null)
			{
				return null;
			}

			// In check mode a clone is recoloured, so the stored pen colour is never altered by
			// display.
			if (this.CheckMode)
			{
				var primitive = this.primitive.Clone();
				var checkColor = base.GetDisplayCheckColor();
				primitive.SetPenColor(checkColor);
				primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}
			else
			{
				this.primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}

			GC.KeepAlive(this);
			return drawEntity;
		}
		#endregion

		#region CreateSearchPoints関数
		/// <summary>
		/// サーチポイントを作成する
		/// </summary>
		/// <param name="drawingSurface">作図面</param>
		/// <returns>サーチポイント</returns>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			var ret = new SearchPoints();
			// A shape with no corners gives no snap points at all, not even the center.
			if (this.primitive.Shape.Corners > 0)
			{
				var center = this.CenterPoint;
				ret.AddPoint("CenterPoint", center, drawingSurface);

				for (int index = 0; index < primitive.Shape.Corners; index++)
				{
					var point = this.get_PassPoint(index);
					// Corner points, edge middles and whole edges are each registered under
					// PrmName's indexed names, one per corner.
					ret.AddPoint(PrmName.get_PassPoints(index), point, drawingSurface);
				}

				for (int index = 0; index < primitive.Shape.Corners; index++)
				{
					var point = this.get_MiddlePoint(index);
					ret.AddPoint(PrmName.get_MiddlePoints(index), point, drawingSurface);
				}

				{
					var index = 0;
					var pr = this.primitive;
					for (; index < pr.Shape.Corners; index++)
					{
						var line = pr.Shape.get_EdgeLine(index);
						ret.AddOnLine(PrmName.get_OnLines(index), line, drawingSurface);
					}
				}
			}

			GC.KeepAlive(this);
			return ret;
		}
		#endregion

		#region CreateTrackers関数
		/// <summary>
		/// トラッカー集合を作成する
		/// </summary>
		/// <param name="drawingSurface">作図面</param>
		/// <returns>トラッカー集合</returns>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			var ret = new Trackers();

			{
				var basePoint = this.BasePoint;
				var normal = this.Normal;
				// Trackers are added in this order: 3D button on the normal axis, one per corner,
				// one per edge middle, then rotate and move.
				var tracker = this.CreateConvertTo3DTracker(drawingSurface, basePoint, normal);
				ret.Add(tracker);
			}

			for (int index = 0; index < this.Corners; index++)
			{
				var basePoint = this.BasePoint;
				// Each corner tracker runs along the unit direction from the center to that
				// corner.
				var offset = this.get_PassPoint(index) - basePoint;
				var unitOffset = offset.UnitVector();
				var passPoint = this.get_PassPoint(index);
				var point = this.get_PassPoint(index);
				var tracker = this.CreateModifyOnAxisTracker(drawingSurface, PrmName.get_PassPoints(index),
					point, passPoint, unitOffset);
				if (tracker != null)
				{
					tracker.Mode = TrackerMode.Modify;
				}

				ret.Add(tracker);
			}

			for (int index = 0; index < this.Corners; index++)
			{
				var basePoint = this.BasePoint;
				// Edge trackers use the mean of the edge's two vertices as both the handle point
				// and the direction from the center.
				var offset = (this.get_PassCenterPoint(index) - basePoint);
				var unitOffset = offset.UnitVector();
				var passPoint = this.get_PassCenterPoint(index);
				var point = this.get_PassCenterPoint(index);
				var tracker= this.CreateModifyOnAxisTracker(drawingSurface, PrmName.get_PassCenterPoints(index),
					point, passPoint, unitOffset);
				if (tracker != null)
				{
					tracker.Mode = TrackerMode.AxialModify;
				}

				ret.Add(tracker);
			}

			{
				var normal = this.Normal;
				var vector = this.Vector;
				if (drawingSurface != null)
				{
					var toWindow = drawingSurface.TransformMatrix;
					normal *= toWindow;

					var toSheet = drawingSurface.TransformMatrix;
					vector *= toSheet;
				}
				var basePoint = this.BasePoint;
				// When the transformed normal's Z is near zero, the handle angle is the normal's
				// XY angle; otherwise it is the transformed vector's XY angle.
				var angle = Calc.IsNearZero(normal.Z) ? normal.AngleXY() : vector.AngleXY();
				var tracker= this.CreateRotateTracker(drawingSurface, basePoint, angle);
				ret.Add(tracker);
			}

			{
				var basePoint = this.BasePoint;
				var tracker = this.CreateMoveTracker(drawingSurface, basePoint);
				ret.Add(tracker);
			}

			GC.KeepAlive(this);
			return ret;
		}
		#endregion

		#region CreateHiddenEntity関数
		/// <summary>
		/// 隠れ線エンティティを作成する
		/// </summary>
		/// <param name="drawingSurface">作図面</param>
		/// <param name="hiddenLineSettings">隠れ線設定</param>
		public override ValleLia.Drawing.HiddenEntity CreateHiddenEntity(ValleLia.Drawing.IDrawingSurface drawingSurface, ValleLia.Tools.HiddenLineSettings hiddenLineSettings)
		{
			// The primitive adds its own hidden-line items; a null basic entity from the base
			// class ends the work.
			var hiddenEntity = base.CreateBasicHiddenEntity(drawingSurface, 0);
			if (hiddenEntity == null)
			{
				return null;
			}

			this.primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);

			GC.KeepAlive(this);
			return hiddenEntity;
		}
		#endregion

		#region CreateShadingEntity関数
		/// <summary>
		/// シェーディングエンティティを作成する
		/// </summary>
		/// <param name="shadingDocument">シェーディングドキュメント</param>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			var settings = (ShadingCreateSettings)shadingDocument.Settings;
			// No shading entity is made unless the settings ask for lines. Check mode recolours a
			// clone through the CG colour, as CreateDrawEntity does with the pen.
			if (!settings.CreateLine)
			{
				return null;
			}

			var shadingEntity = base.CreateBasicShadingEntity(shadingDocument);
			if (shadingEntity == null)
			{
				return null;
			}

			if (this.CheckMode)
			{
				var primitive = this.primitive.Clone();
				var checkColor = base.GetDisplayCheckColor();
				primitive.SetCGColor(checkColor);
				primitive.AddShadingItemsToShadingEntity(shadingEntity, settings);
			}
			else
			{
				this.primitive.AddShadingItemsToShadingEntity(shadingEntity, settings);
			}

			GC.KeepAlive(this);
			return shadingEntity;
		}
		#endregion

		#region GetBoundingBox関数
		/// <summary>
		/// 境界箱を返す
		/// </summary>
		/// <returns>境界箱</returns>
		 public override Box GetBoundingBox()
		{
			var box = this.primitive.GetBoundingBox();

			GC.KeepAlive(this);
			return box;
		}
		#endregion

		#region IntersectsViewportClipBox関数
		/// <summary>
		/// ビューポートのクリップ領域と交差するか判定する
		/// </summary>
		/// <param name="clipBox">ビューポートのクリップ領域</param>
		/// <returns>交差するとき真</returns>
		 public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
		{
			var ret = clipBox.Intersects(this.primitive.Shape);

			GC.KeepAlive(this);
			return ret;
		}
		#endregion

		#region IsNearShapeForOverlapEntity関数
		/// <summary>
		/// 重複判定用形状が接近しているか判定する
		/// </summary>
		/// <param name="dbEntity">判定対象のエンティティ</param>
		/// <returns>接近しているとき真</returns>
		 public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
		{
			var entity = (dbEntity) as RegularPolygon;
			if (entity == null)
			{
				return false;
			}

			// Polygons in different viewports never count as overlapping. External ones are cloned
			// and moved by their external base point before the 0.001 comparison, so the stored
			// primitives stay untouched.
			if (this.ViewportName != entity.ViewportName)
			{
				GC.KeepAlive(this);
				return false;
			}

			var p1 = this.primitive;
			var p2 = entity.primitive;

			if (this.IsExternal)
			{
				p1 = (Primitives.RegularPolygon)p1.Clone();
				var point = this.ExternalBasePoint;
				p1.Move(point);
			}
			if (entity.IsExternal)
			{
				p2 = (Primitives.RegularPolygon)p2.Clone();
				var point = entity.ExternalBasePoint;
				p2.Move(point);
			}

			var ret = p1.IsNear(p2, 0.001);

			GC.KeepAlive(this);
			return ret;
		}
		#endregion

		#region IMove実装
		/// <summary>
		///  移動する
		/// </summary>
		/// <param name="arg">移動引数</param>
		public virtual void Move(MoveArg arg)
		{
			this.Backup();
			// Backup runs even when the move vector is zero; the move itself is delegated to the
			// primitive.
			this.primitive.Move(arg.MoveVector);

			GC.KeepAlive(this);
		}
		#endregion

		#region IRotate.Rotate関数
		/// <summary>
		/// 回転する
		/// </summary>
		/// <param name="arg">回転引数</param>
		public virtual void Rotate(RotateArg arg)
		{
			this.Backup();
			// Rotation is about arg.BasePoint: shift it to the origin, rotate, shift back.
			// Example: base (5,0,0) and a 90° turn taking x to y move a vertex at (6,0,0) to
			// (1,0,0), then (0,1,0), then (5,1,0).
			var delta = -arg.BasePoint;
			this.primitive.Move(delta);
			this.primitive.Rotate(arg.RotateMatrix);
			this.primitive.Move(arg.BasePoint);

			GC.KeepAlive(this);
		}
		#endregion

		#region IScale.Scale関数
		/// <summary>
		/// 拡大縮小する
		/// </summary>
		/// <param name="arg">拡大縮小引数</param>
		public virtual void Scale(ScaleArg arg)
		{
			this.Backup();
			// Scaling is about arg.BasePoint. Example: base (2,0,0) with a factor of 3 takes a
			// vertex at (4,0,0) to (2,0,0), then (6,0,0), then (8,0,0).
			var delta = -arg.BasePoint;
			this.primitive.Move(delta);
			this.primitive.Scale(arg.Scale);
			this.primitive.Move(arg.BasePoint);

			GC.KeepAlive(this);
		}
		#endregion

		#region IReverse.Reverse関数
		/// <summary>
		/// 反転する
		/// </summary>
		/// <param name="arg">反転引数</param>
		public virtual void Reverse(ReverseArg arg)
		{
			this.Backup();
			// Mirroring uses the same shift-apply-shift pattern, so the flip axes pass through
			// arg.BasePoint rather than the origin.
			var delta = -arg.BasePoint;
			this.primitive.Move(delta);
			this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			this.primitive.Move(arg.BasePoint);

			GC.KeepAlive(this);
		}
		#endregion

		#region IMeasure.MeasureMove関数
		/// <summary>
		/// 寸法を移動する
		/// </summary>
		/// <param name="arg">寸法移動引数</param>
		/// <returns>成功したら真</returns>
		virtual public bool MeasureMove(MeasureArg arg)
		{
			string parameter = null;
			// Measuring from a point to itself is refused before any backup. Past that point the
			// backup is taken before the two names are resolved.
			if (arg.BasePointName == arg.MovePointName)
			{
				GC.KeepAlive(this);
				return false;
			}

			this.Backup();

			parameter = null;
			if (!this.GetParameter(arg.BasePointName, ref parameter))
			{
				GC.KeepAlive(this);
				return false;
			}

			var basePoint = Math.Point.Parse(parameter);

			if (!this.GetParameter(arg.MovePointName, ref parameter))
			{
				GC.KeepAlive(this);
				return false;
			}

			var movePoint = Math.Point.Parse(parameter);
			var polygon = this.primitive.Shape;
			// MeasureMovePolygon adjusts the shape from the two points; only its radius and center
			// are written back, through the setters, so rounding and backup apply.
			if (!arg.MeasureMovePolygon(ref polygon, basePoint, movePoint))
			{
				GC.KeepAlive(this);
				return false;
			}

			this.Radius = polygon.Radius;
			this.BasePoint = polygon.Center;

			return true;
		}
		#endregion

		#region ICreatePrimitiveList.CreatePrimitiveList関数
		/// <summary>
		/// プリミティブリストを生成する
		/// </summary>
		/// <returns>プリミティブリスト</returns>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			var list = new PrimitiveList();
			// The list holds a clone, so callers can change it without affecting this entity.
			list.Add(this.primitive.Clone());

			GC.KeepAlive(this);
			return list;
		}
		#endregion

		#region IModifyOnAxis.ModifyOnAxis関数
		/// <summary>
		/// 制約軸調整する
		/// </summary>
		/// <param name="arg">制約軸調整引数</param>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			this.Backup();

			// With the center as the base, a corner drag asks for a radius of arg.Value, which is
			// passed through GetAboveMinimumValue together with the current radius.
			if (arg.Name.StartsWith("PassPoint") && arg.basePointIsCenter)
			{
				var newValue = arg.Value;
				this.Radius = Calc.GetAboveMinimumValue(false, this.Radius, newValue);
			}
			else if (arg.Name.StartsWith("PassPoint"))
			{
				var index = StringConvert.GetParameterParenthesisToInt(arg.Name, 0);
				var basePoint = this.BasePoint;
				var offset = this.get_PassPoint(index) - basePoint;
				var unitOffset = offset.UnitVector();
				// The far side stays put: the width from a corner across the polygon is R +
				// R·cos(180°/n) for odd n, and 2R for even n. Example, triangle: cos 60° = 0.5 and
				// Value 9 give R 6. The center shifts by (oldR − newR)·calc1 along the corner
				// direction.
				var calc1 = System.Math.Cos(Angle.ToRadian(180.0 / this.Corners));
				if (this.Corners % 2 == 0)
				{
					calc1 = 1.0;
				}

				var value = arg.Value / (calc1 + 1.0);

				var newRadius = Calc.GetAboveMinimumValue(false, this.Radius, value);
				var newOffset = unitOffset * ((this.Radius - newRadius) * calc1);
				var newPoint = this.BasePoint - newOffset;
				this.BasePoint = newPoint;
				this.Radius = newRadius;
			}
			else if (arg.Name.StartsWith("PassCenterPoint") && arg.basePointIsCenter)
			{
				// With the center as the base, an edge drag edits the apothem R·cos(180°/n). The
				// limit check runs on the apothem, and dividing by adjust turns it back into a
				// radius. Example, square: adjust ≈ 0.7071, so apothem 5 gives radius ≈ 7.071.
				var adjust = System.Math.Cos(Angle.ToRadian(180.0 / this.primitive.Shape.Corners));

				var newThreat = arg.Value;
				this.Radius = Calc.GetAboveMinimumValue(false, this.Radius * adjust, newThreat);
				this.Radius = this.Radius / adjust;
			}
			else if (arg.Name.StartsWith("PassCenterPoint"))
			{
				var index = StringConvert.GetParameterParenthesisToInt(arg.Name, 0);
				var basePoint = this.BasePoint;
				var offset = (this.get_PassCenterPoint(index) - basePoint);
				var unitOffset = offset.UnitVector();
				var adjust = System.Math.Cos(Angle.ToRadian(180.0 / this.Corners));

				// For odd n the point opposite an edge is a corner, so the width is R·adjust + R.
				// Example, pentagon: adjust ≈ 0.809 and Value 18.09 give R ≈ 10. The center shifts
				// by oldR − newR, which keeps that far corner where it was.
				if (this.Corners % 2 != 0)
				{
					var value = arg.Value / (adjust + 1.0);
					var newRadius = Calc.GetAboveMinimumValue(false, this.Radius, value);
					var newOffset = unitOffset * (this.Radius - newRadius);
					var newPoint = this.BasePoint - newOffset;
					this.BasePoint = newPoint;
					this.Radius = newRadius;
				}
				else
				{
					// For even n the width is taken as twice the apothem, so the apothem becomes
					// Value/2. The center moves by Value/2 along the edge direction, and dividing
					// by adjust converts back to a radius.
					var value = arg.Value * 0.5;
					var newRadius = Calc.GetAboveMinimumValue(false, this.Radius * adjust, value);
					var newOffset = ((unitOffset * arg.Value) / 2.0);
					var newPoint = this.BasePoint + newOffset;
					this.BasePoint = newPoint;
					this.Radius = newRadius / adjust;
				}
			}
		}
		#endregion

		#region IPrimitiveHL_Flags実装
		/// <summary>
		/// プリミティブハイライトフラグ
		/// </summary>
		public virtual ushort PrimitiveHL_Flags
		{
			get
			{
				var ret = this.primitive.HL_Flags;

				GC.KeepAlive(this);
				return ret;
			}
			set
			{
				// Highlight flags follow the same backup-on-change rule as the properties above.
				if (this.PrimitiveHL_Flags != value)
				{
					base.Backup();
					this.primitive.HL_Flags = value;
				}

				GC.KeepAlive(this);
			}
		}
		#endregion

		#region IShadingAlphaType実装
		/// <summary>
		/// 透明タイプ
		/// </summary>
		 virtual public ShadingSettings.AlphaTypes ShadingAlphaType
		{
			get
			{
				var ret = this.primitive.ShadingAlphaType;

				GC.KeepAlive(this);
				return ret;
			}
			set
			{
				// The alpha type also backs up only when it changes, then writes straight into the
				// primitive.
				if (primitive.ShadingAlphaType != value)
				{
					this.Backup();
					this.primitive.ShadingAlphaType = value;
				}

				GC.KeepAlive(this);
			}
		}
		#endregion
	}
}
