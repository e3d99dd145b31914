/*
 * Wraps one three-dimensional lens primitive as an editable drawing entity: every property reads
 * from or writes to that primitive, and every setter calls Backup before a real change so it can
 * be undone. The lens is a base circle (center, normal, in-plane vector, radius) plus a depth
 * measured along the normal to the upper center point. The same named points (edge points,
 * 45-degree points, CenterPointOfUpper) are used by the parameter get/set methods, search points
 * and trackers, so a tracker name comes back to ModifyRadiusOfCircle or ModifyOnAxis as arg.Name.
 * Stretch builds five view-dependent points, asks the selection range which of them are inside,
 * turns those flags into stretch types, and then LensStretch applies them.
 */
using System;
using System.Collections.Specialized;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
	/// <summary>
	/// レンズの図形クラスです。(3次元図形)
	/// </summary>
	[Serializable]
	public class Lens : CommonEntity,
		IMove, IRotate, IScale, IReverse, IMeasure, ICreatePrimitiveList, IModifyOnAxis,
		IModifyRadiusOfCircle, IDeleteRange, IPrimitiveHL_Flags, IShadingAlphaType, IStretch
	{
		#region プライベートメンバー変数

		// プリミティブ
		private Primitives.Lens primitive;

		#endregion

		/// <summary>
		/// Lens クラスの新しいインスタンスを初期化します。
		/// </summary>
		public Lens() : base()
		{
			// The entity owns this primitive for its whole life; Copy overwrites its contents
			// rather than replacing it, and drawing or shading code clones it before changing
			// colors, so the stored shape is only altered through this class's setters and edit
			// methods.
			primitive = new Primitives.Lens();
		}

		#region 公開プロパティ

		/// <summary>
		/// 図形の方向を示す単位法線ベクトルを参照します。
		/// </summary>
		public ValleLia.Math.Point Vector
		{
			get
			{
				return primitive.Shape.Vector;
			}
			set
			{
				// The setter compares first, so assigning the current value records no undo step;
				// the same compare, Backup, then assign order is used by the other setters below.
				if (Vector != value)
				{
					Backup();

					// 設定
					primitive.Shape.Vector = value;
				}
			}
		}

		/// <summary>
		/// 図形のY方向を示す単位法線ベクトルを参照します。(読み取り専用)
		/// </summary>
		public ValleLia.Math.Point YVector
		{
			get
			{
				Math.Point refVector = this.Vector;
				// The Y direction is derived on every read as the cross product of Normal and
				// Vector, so it turns with the lens and cannot be set on its own.
				Math.Point yVector = Math.Point.Cross(this.Normal, refVector);

				return yVector;
			}
		}

		/// <summary>
		/// 図形の法線ベクトルを参照または設定します。
		/// </summary>
		public ValleLia.Math.Point Normal
		{
			get
			{
				return primitive.Shape.Normal;
			}
			set
			{
				if (Normal != value)
				{
					Backup();

					// 設定
					primitive.Shape.Normal = value;
				}
			}
		}

		/// <summary>
		/// 線色を参照または設定します。
		/// </summary>
		public override short PenColor
		{
			get
			{
				return primitive.PenColor;
			}
			set
			{
				if (PenColor != value)
				{
					Backup();

					// 設定
					primitive.PenColor = value;
				}
			}
		}

		/// <summary>
		/// 線の太さを参照または設定します。
		/// </summary>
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

					// 設定
					primitive.PenWidth = value;
				}
			}
		}

		/// <summary>
		/// 線の模様を参照または設定します。
		/// </summary>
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

					// 設定
					primitive.PenPattern = value;
				}
			}
		}

		/// <summary>
		/// ハッチングスタイルを参照または設定します。
		/// </summary>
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
					// Changing the style also replaces the pitch with that style's default pitch,
					// so a pitch the user set earlier is discarded.
					Backup();

					// 設定
					primitive.HatchStyle = value;

					// ハッチピッチを合わせる必要がある
					primitive.HatchPitch = Application.HatchStyles.GetHatchPitch(primitive.HatchStyle);
				}
			}
		}

		/// <summary>
		/// ハッチングスタイルタイプを参照または設定します。
		/// </summary>
		public override short HatchStyleType
		{
			get
			{
				return Application.HatchStyles.GetHatchStyleType(primitive.HatchStyle);
			}
			set
			{
				// The type is turned into a concrete style id by choosing the id nearest to this
				// type at the current pitch; the compare and Backup use that resolved id, not the
				// raw type.
				short hatchStyle = Application.HatchStyles.GetNearID(value, HatchPitch);

				if (primitive.HatchStyle != hatchStyle)
				{
					Backup();

					// 設定
					primitive.HatchStyle = hatchStyle;

					// ハッチングピッチの再調整
					Primitives.Lens prim = primitive;
					short style = prim.HatchStyle;

					// A stored pitch below 0.1 counts as unset, so for a real style (id above 0)
					// it is filled with the style's default; a valid stored pitch is kept.
					if (style > 0 && prim.HatchPitch < 0.1f)
					{
						// ハッチングスタイルのデフォルト設定を
						// プリミティブの属性へ設定する
						float pitch = Application.HatchStyles.GetHatchPitch(style);

						// 属性設定
						primitive.HatchPitch = pitch;
					}
				}
			}
		}

		/// <summary>
		/// ハッチングピッチを参照または設定します。
		/// </summary>
		public override float HatchPitch
		{
			get
			{
				Primitives.Lens prim = primitive;
				// The stored pitch is read first; a value below 0.1 means unset, and the style's
				// default pitch is returned in its place. For example, a stored 0 with a style
				// whose default is 2.0 reads as 2.0.
				float pitch = prim.HatchPitch;

				// もしピッチが 0.1 以下だったら スタイルのデフォルト設定を見る
				if (pitch < 0.1f)
				{
					short style = prim.HatchStyle;
					pitch = Application.HatchStyles.GetHatchPitch(style);
				}

				return pitch;
			}
			set
			{
				// Values below 0.1 are ignored because reads treat them as unset. After storing,
				// the style is resolved again from the current type and the new pitch, so style
				// and pitch stay consistent.
				if (primitive.HatchPitch != value && value >= 0.1f)
				{
					Backup();

					// 設定
					primitive.HatchPitch = value;

					// 近似値取得後、ハッチング属性を更新
					primitive.HatchStyle = Application.HatchStyles.GetNearID(HatchStyleType, HatchPitch);
				}
			}
		}

		/// <summary>
		/// ハッチング線幅を参照または設定します。(0：線幅なし)
		/// </summary>
		public override short HatchWidth
		{
			get
			{
				short hatchWidth = primitive.HatchWidth;

				// A stored width of 0 reads as 1, and the setter ignores 0, so callers never see a
				// zero hatch width.
				return (short)(hatchWidth == 0 ? 1 : hatchWidth);
			}
			set
			{
				if (primitive.HatchWidth != value && value != 0)
				{
					Backup();

					// 設定
					primitive.HatchWidth = value;
				}
			}
		}

		/// <summary>
		/// 印刷フラグを参照または設定します。
		/// </summary>
		public override PaintFlags Paint
		{
			get
			{
				return primitive.Paint;
			}
			set
			{
				if (primitive.Paint == value)
					return;

				Backup();

				// プリミティブに設定
				primitive.Paint = value;
			}
		}

		/// <summary>
		/// シェーディング色を参照または設定します。
		/// </summary>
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

					// 設定
					primitive.CGColor = value;
				}
			}
		}

		/// <summary>
		/// この図形が下位の図面に高さを合わせて作図するならば true を返します。
		/// （読み取り専用）とにかくモデル空間側ならば常にtrueとなります
		/// </summary>
		public override bool UsedBaseFloor
		{
			get
			{
				// Returns IsModel directly, so every entity on the model side reports that it
				// follows the lower drawing's height.
				return this.IsModel;
			}
		}

		/// <summary>
		/// 下位の図面の図形を隠すならば true を参照または設定します。
		/// </summary>
		public bool HideShapeOfLower
		{
			get
			{
				return this.primitive.HideShape;
			}
			set
			{
				if (this.HideShapeOfLower != value)
				{
					Backup();

					// 設定
					this.primitive.HideShape = value;
				}
			}
		}

		/// <summary>
		/// レンズの直径を参照または設定します。(丸め 0.001)
		/// </summary>
		public double Diameter
		{
			get
			{
				// Only the radius is stored; the diameter is always twice it, and its setter
				// stores half the rounded value.
				return primitive.Shape.Radius * 2;
			}
			set
			{
				// 丸め 0.001
				value = ValleLia.Math.Calc.RoundEntity(value);

				// The value is rounded with Calc.RoundEntity before the compare, so an input that
				// rounds to the current diameter causes no Backup and no change.
				if (this.Diameter != value)
				{
					Backup();

					// 設定
					primitive.Shape.Radius = value * 0.5;
				}
			}
		}

		/// <summary>
		/// レンズの半径を参照または設定します。(丸め 0.001)
		/// </summary>
		public double Radius
		{
			get
			{
				return primitive.Shape.Radius;
			}
			set
			{
				// 丸め 0.001
				value = ValleLia.Math.Calc.RoundEntity(value);

				if (this.Radius != value)
				{
					Backup();

					// 設定
					primitive.Shape.Radius = value;
				}
			}
		}

		/// <summary>
		/// 高さを参照または設定します。(丸め 0.001)
		/// </summary>
		public double Depth
		{
			get
			{
				return primitive.Depth;
			}
			set
			{
				// 丸め 0.001
				value = ValleLia.Math.Calc.RoundEntity(value);

				// Depth is rounded but not range-checked here; CheckParameters is what reports a
				// depth below 0.01 or a depth larger than the radius.
				if (this.Depth != value)
				{
					Backup();

					// 設定
					primitive.Depth = value;
				}
			}
		}

		/// <summary>
		/// 円周上の位置を指定角(0～360度)から求めて参照します。
		/// </summary>
		/// <param name="angle">指定角（単位：度）</param>
		/// <returns>円周上の位置を示す点</returns>
		[System.Runtime.CompilerServices.IndexerName("OnLineCircum")]
		public ValleLia.Math.Point this[double angle]
		{
			get
			{
				// The angle is in degrees on the base circle; GetParameter reaches this indexer
				// through the "OnLine" tag with the angle taken from the bracket in the parameter
				// name.
				Math.Point pt = primitive.Shape.GetPointInCircumference(angle);

				return pt;
			}
		}

		#endregion

		#region パラメータ位置点プロパティ

		/// <summary>
		/// 基準点を参照または設定します。
		/// </summary>
		public override ValleLia.Math.Point BasePoint
		{
			get
			{
				return primitive.Shape.Center;
			}
			set
			{
				// BasePoint and CenterPoint both read the same Shape.Center, so moving either one
				// moves the whole lens, including the upper center.
				if (primitive.Shape.Center != value)
				{
					Backup();

					// 設定
					primitive.Shape.Center = value;
				}
			}
		}

		/// <summary>
		/// 中心点を参照または設定します。　※ BasePoint で取得したほうが効率的。
		/// </summary>
		public ValleLia.Math.Point CenterPoint
		{
			get
			{
				return primitive.Shape.Center;
			}
			set
			{
				// Values within the IsNear tolerance count as no change. Otherwise the offset from
				// the current center is added to BasePoint, which has the same effect as assigning
				// the new center through the BasePoint setter.
				if (this.CenterPoint.IsNear(value))
					return; // <-- 変更なし

				Backup();

				// 基準点の移動
				Math.Point vect = value - this.CenterPoint;
				Math.Point bp = this.BasePoint + vect;
				this.BasePoint = bp;
			}
		}

		/// <summary>
		/// 上の円の高さの点を参照します。 ※ 上の円の高さは設定しません。
		/// </summary>
		public Math.Point TopPoint
		{
			get
			{
				// The edge index order used by these four getters is 0 right, 1 top, 2 left and 3
				// bottom, all on the base circle; none of them has a setter.
				Math.Point pt = primitive.Shape.get_Edge(1);

				return pt;
			}
		}

		/// <summary>
		/// 下の円の高さの点を参照します。 ※ 下の円の高さは設定しません。
		/// </summary>
		public Math.Point BottomPoint
		{
			get
			{
				Math.Point pt = primitive.Shape.get_Edge(3);

				return pt;
			}
		}

		/// <summary>
		/// 下の円の高さの左点を参照します。 ※ 下の円の高さの左点は設定しません。
		/// </summary>
		public Math.Point LeftPoint
		{
			get
			{
				Math.Point pt = primitive.Shape.get_Edge(2);

				return pt;
			}
		}

		/// <summary>
		/// 下の円の高さの右点を参照します。 ※ 下の円の高さの右点は設定しません。
		/// </summary>
		public Math.Point RightPoint
		{
			get
			{
				Math.Point pt = primitive.Shape.get_Edge(0);

				return pt;
			}
		}

		/// <summary>
		/// 下の円の右上45度の点を参照します。 ※ 右上には設定しません。
		/// </summary>
		public Math.Point RightTopPoint
		{
			get
			{
				// These diagonal points are taken at fixed angles on the base circle (45, 135,
				// 225, 315 degrees) through the same routine as the OnLine indexer.
				Math.Point pt = primitive.Shape.GetPointInCircumference(45);

				return pt;
			}
		}

		/// <summary>
		/// 下の円の左上135度の点を参照します。 ※ 左上には設定しません。
		/// </summary>
		public Math.Point LeftTopPoint
		{
			get
			{
				Math.Point pt = primitive.Shape.GetPointInCircumference(135);

				return pt;
			}
		}

		/// <summary>
		/// 下の円の左下225度の点を参照します。 ※ 左下には設定しません。
		/// </summary>
		public Math.Point LeftBottomPoint
		{
			get
			{
				Math.Point pt = primitive.Shape.GetPointInCircumference(225);

				return pt;
			}
		}

		/// <summary>
		/// 下の円の右下315度の点を参照します。 ※ 右下には設定しません。
		/// </summary>
		public Math.Point RightBottomPoint
		{
			get
			{
				Math.Point pt = primitive.Shape.GetPointInCircumference(315);

				return pt;
			}
		}

		/// <summary>
		/// 上の円の中心点を参照または設定します。
		/// </summary>
		public ValleLia.Math.Point CenterPointOfUpper
		{
			get
			{
				// The upper center is derived as BasePoint plus Normal times Depth. For example,
				// base (0,0,0), normal (0,0,1) and depth 5 give (0,0,5).
				Math.Point vect = Normal * Depth;
				Math.Point p = BasePoint + vect;

				return p;
			}
			set
			{
				if (this.CenterPointOfUpper.IsNear(value))
					return; // <-- 変更なし

				Backup();

				// 基準点の移動
				Math.Point vect = value - this.CenterPointOfUpper;
				// The whole lens is shifted by the difference, so depth and radius are kept and
				// only the position changes; for example, moving the upper center from (0,0,5) to
				// (0,0,7) moves the base to (0,0,2).
				Math.Point bp = this.BasePoint + vect;
				this.BasePoint = bp;
			}
		}

		#endregion

		#region 非公開プロパティ

		/// <summary>
		/// レンズのエッジ点を取得します。
		/// </summary>
		/// <param name="viewport">ビューポート</param>
		/// <returns>エッジ点の配列</returns>
		private PointArray GetLensEdgePoints(Viewport viewport)
		{
			// Builds the five points that the selection test is run on; their order fixes the
			// indexes read by GetStretchType and LensStretch.
			PointArray pa = new PointArray();

			// 法線ベクトルにひっつく垂直線を求める
			Math.Matrix mtrx = viewport.TransformMatrix;
			// The normal is taken into view space, Vertical gives a direction perpendicular to it
			// there, and the reverse matrix brings it back to model space, so the left and right
			// points lie across the lens as it appears on screen.
			Math.Point vec = Normal * mtrx;
			vec = vec.Vertical();

			Math.Matrix mtrx2 = viewport.TransformReverseMatrix;
			vec *= mtrx2;

			// 左右点を求める
			Math.Point v1 = vec * Radius;
			Math.Point l1 = CenterPoint - v1;	// 左
			Math.Point r1 = CenterPoint + v1;	// 右

			// 上下点を求める
			Math.Point v0 = vec;
			Math.Point axis = Normal;
			// The screen-based direction is rotated 90 degrees about the lens normal to get the
			// second in-plane direction, which is used for the top and bottom points.
			v0.RotateV(axis, 90);

			Math.Point v2 = v0 * Radius;
			Math.Point t1 = CenterPoint + v2;	// 上
			Math.Point b1 = CenterPoint - v2;	// 下

			// Final order is 0 top, 1 left, 2 bottom, 3 right, 4 upper center; the stretch code
			// depends on this order, for example solid[1] - solid[3] for the left-to-right span.
			pa.Add(t1);		// 上
			pa.Add(l1);		// 左
			pa.Add(b1);		// 下
			pa.Add(r1);		// 右

			// 上の円の点を付け加える
			Math.Point p4 = CenterPointOfUpper;	// 上の円の中心
			// Index 4 is the only point off the base circle, so its flag tells whether the upper
			// end of the lens was selected.
			pa.Add(p4);		// 中心

			return pa;
		}

		/// <summary>
		/// 伸縮タイプの配列を取得します。
		/// </summary>
		/// <param name="viewport">ビューポート</param>
		/// <param name="cornerFlag">エッジ位置フラグ</param>
		/// <returns>伸縮タイプの配列。長さは、0 か 1 か 2。</returns>
		private Int32Collection GetStretchType(Viewport viewport, bool[] cornerFlag)
		{
			Int32Collection stretchTypes = new Int32Collection();

			// With all four circle points selected the type is 2 (depth, base side moves);
			// otherwise a selected upper center gives type 3 (depth, upper side moves). Fewer than
			// five flags produce an empty result and no stretch.
			if (cornerFlag.Length >= 5)
			{
				// 先に幅の調整有無のフラグセット

				if (cornerFlag[0] && cornerFlag[1] && cornerFlag[2] && cornerFlag[3])
				{
					// 一つの点でも除外されていれば、幅方向の調整なし。
					stretchTypes.Add(2);
				}
				else if (cornerFlag[4])
				{
					// 中心点
					stretchTypes.Add(3);
				}

				// さらに全ての点が除外されていなければ おそらく円の点のみか、円と中心の点のみ

				if (!stretchTypes.Contains(2) && !stretchTypes.Contains(3))
				{
					// 角 を判定

					Math.Point normal = Normal;
					// The angle between the view normal and the lens normal is turned into an
					// elevation. A value near 0 means the axis lies almost in the view plane, so
					// the lens is seen from the side and a radius stretch across the screen makes
					// sense.
					Math.Point vvNormal = viewport.Normal;
					double nmlAng = 90 - vvNormal.Angle(normal);

					if (nmlAng > -45 && nmlAng < 45)
					{
						// With only circle points selected, a selected left point gives type 0 and
						// a selected right point gives type 1; when both are selected they are
						// removed again at the end.
						if (cornerFlag[1])
						{
							stretchTypes.Add(0);
						}
						if (cornerFlag[3])
						{
							stretchTypes.Add(1);
						}
					}
				}
				else if (!stretchTypes.Contains(2))
				{
					// 高さ を判定

					Math.Point normal = Normal;
					Math.Point vvNormal = viewport.Normal;
					double nmlAng = 90 - vvNormal.Angle(normal);

					if (nmlAng > -45 && nmlAng < 45)
					{
						// When the upper center and part of the circle are selected, a radius type
						// is added only for top plus bottom plus one side: left selected gives
						// type 0 and right selected gives type 1, combined with type 3.
						if (cornerFlag[0])
						{
							if (cornerFlag[1] && cornerFlag[2] && !cornerFlag[3])
							{
								// 円1側のみ
								stretchTypes.Add(0);
							}
							else if (!cornerFlag[1] && cornerFlag[2] && cornerFlag[3])
							{
								// 円2側のみ
								stretchTypes.Add(1);
							}
						}
					}
				}

				// 円1と円2は同時じゃない

				if (stretchTypes.Contains(0) && stretchTypes.Contains(1))
				{
					// Both sides selected means a move rather than a resize across the lens, so
					// neither radius type is kept. The possible results are then empty, {2}, {3},
					// {0}, {1}, {3,0} or {3,1}.
					stretchTypes.Remove(0);
					stretchTypes.Remove(1);
				}
			}

			return stretchTypes;
		}

		/// <summary>
		/// レンズの伸縮を行います。
		/// </summary>
		/// <param name="arg">伸縮処理の引き数データ。</param>
		/// <param name="solid">伸縮要素の配列。</param>
		/// <param name="stretchTypes">伸縮タイプの配列。</param>
		private void LensStretch(StretchArg arg, PointArray solid, Int32Collection stretchTypes)
		{
			// Types are applied in the order they were added (a depth type before a radius type),
			// and each step reads the Radius and Depth left by the step before, so the clamps of a
			// later type use values already updated.
			foreach (int type in stretchTypes)
			{
				switch (type)
				{
					case 0:		// 円1側
					case 1:		// 円2側
						{
							#region 半径

							// The unit vector points from the right point to the left point. Half
							// of the stretch along it is the radius change, because only one side
							// of the circle moves.
							Math.Point cIntvl = solid[1] - solid[3];
							Math.Point cIntvlUV = cIntvl.UnitVector();

							// For example, radius 10 with the left side dragged 6 outward gives a
							// change of 3 and a new radius of 13; type 1 negates the value so
							// outward on the right side is also positive.
							double cIntvlVV = arg.GetStretchValue(cIntvlUV) * 0.5;
							if (type == 1) cIntvlVV = -cIntvlVV;

							double circleVal = this.Radius + cIntvlVV;

							// The radius is kept at least Depth. When the depth grows in the same
							// stretch (type 3 with a positive axis value and a growing radius),
							// the lower bound is (Depth + change) / 2 instead.
							if (stretchTypes.Contains(3))
							{
								Math.Point iAxis = this.CenterPoint;
								Math.Point axis = this.CenterPointOfUpper - iAxis;
								Math.Point axisUV = axis.UnitVector();

								double valAxis2 = arg.GetStretchValue(axisUV);
								if (valAxis2 > 0 && cIntvlVV > 0)
								{
									double vAxis2 = this.Depth + cIntvlVV;
									double vAxis3 = vAxis2 * 0.5;

									if (circleVal < vAxis3)
										circleVal = vAxis3;
								}
								else if (circleVal < this.Depth)
								{
									circleVal = this.Depth;
								}
							}
							else if (circleVal < this.Depth)
							{
								circleVal = this.Depth;
							}

							// 中心の移動
							Math.Point intvl = cIntvlUV * (this.Radius - circleVal);
							intvl.Round();
							if (type == 0) intvl = -intvl;

							this.primitive.Shape.Center += intvl;

							// 丸め
							circleVal = Calc.Round(circleVal);

							primitive.Shape.Radius = circleVal;

							#endregion
						}
						break;

					case 2:     // 高さ
					case 3:     // 中心
						{
							#region 高さ

							// The axis runs from the upper center down to the base, so for type 2
							// a positive value means the base is dragged further from the upper
							// end; type 3 negates it so dragging the upper center outward is
							// positive.
							Math.Point axis = this.CenterPoint - this.CenterPointOfUpper;
							Math.Point axisUV = axis.UnitVector();

							double valAxis = arg.GetStretchValue(axisUV);
							if (type == 3) valAxis = -valAxis;

							double depthVal = this.Depth + valAxis;

							// A depth below 0.01 deletes the whole entity and returns at once,
							// skipping any remaining stretch types.
							if (depthVal < 0.01)
							{
								Delete();

								return;
							}

							// Depth is clamped to the radius, so the radius-at-least-depth rule
							// checked by CheckParameters holds. When the radius grows in the same
							// stretch, the limit is the radius plus that growth.
							if (!stretchTypes.Contains(0) && !stretchTypes.Contains(1))
							{
								if (depthVal > this.Radius)
								{
									depthVal = this.Radius;
								}
							}
							else
							{
								// The radius change is recomputed here, with the sign taken from
								// the type that is present, so the depth limit can include the
								// radius growth that the next step will apply.
								Math.Point cIntvl = solid[1] - solid[3];
								Math.Point cIntvlUV = cIntvl.UnitVector();

								double cIntvlVV = arg.GetStretchValue(cIntvlUV) * 0.5;
								if (stretchTypes.Contains(1)) cIntvlVV = -cIntvlVV;

								if (cIntvlVV > 0 && valAxis > 0)
								{
									double maxVal = this.Radius + cIntvlVV;

									if (depthVal > maxVal)
									{
										depthVal = maxVal;
									}

									if (depthVal < 0.01)
									{
										Delete();

										return;
									}
								}
								else if (depthVal > this.Radius)
								{
									depthVal = this.Radius;
								}
							}

							// 高さ方向の伸縮ならば中心を移動する
							if (type == 2)
							{
								// For type 2 the base moves by the depth change against the
								// normal, so the upper center stays put. For example, depth 4
								// grown to 6 with normal (0,0,1) moves the base by (0,0,-2), and
								// the upper center is still at the old base plus 4.
								Math.Point intvl = Normal * (this.Depth - depthVal);
								intvl.Round();

								this.primitive.Shape.Center += intvl;
							}

							// 丸め
							depthVal = Calc.Round(depthVal);

							primitive.Depth = depthVal;

							#endregion
						}
						break;
				}
			}
		}

		#endregion

		#region EntityProperty 抽象メンバのオーバーライド

		public override string EntityType
		{
			get
			{
				// This fixed type string identifies the entity kind and does not depend on any
				// instance state.
				return "General.Lens.Lens";
			}
		}

		#endregion

		#region Public メソッド (オーバーライド)

		/// <summary>
		/// 自分と同じ属性を持つ新しいオブジェクトを作成します。 
		/// </summary>
		/// <returns>このインスタンスのコピー。</returns>
		public override DbEntity Clone()
		{
			Lens newLens = new Lens();
			// A fresh lens gets the base attributes and a copy of the primitive through Copy, so
			// the clone shares no primitive with the source.
			newLens.Copy(this);

			return newLens;
		}

		/// <summary>
		/// 指定した EntityProperty を複製し、初期化します。
		/// </summary>
		/// <param name="sourceEntity">複製元となる DbEntity。</param>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);

			// A source that is not a Lens still gets the base copy, but the shape is left as it
			// was.
			if (sourceEntity is Lens)
			{
				Lens lens = sourceEntity as Lens;
				primitive.Copy(lens.primitive);
			}
		}

		/// <summary>
		/// Dictionaryクラスからデータを読み込みます。
		/// </summary>
		/// <param name="reader">Dictionaryクラスの読み取りオブジェクト</param>
		public override void Read(DictionaryReader reader)
		{
			string name = null;
			// BaseFloorName is read into the base-floor field before the base and primitive data;
			// Write saves the same key after them. Both pass an empty prefix to the primitive, so
			// its keys are stored without a prefix.
			reader.ReadString("BaseFloorName", ref name);
			this.baseFloor = name;

			base.Read(reader);

			// 基本形状
			primitive.Read(reader, "");
		}

		/// <summary>
		/// Dictionaryクラスにデータを書き込みます。
		/// </summary>
		/// <param name="writer">Dictionaryクラスの書き込みオブジェクト</param>
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);

			// 基本形状
			this.primitive.Write(writer, "");

			writer.WriteString("BaseFloorName", this.baseFloor);
		}

		/// <summary>
		/// パラメータ名からパラメータ文字列値を獲得するメソッドです。
		/// </summary>
		/// <param name="name">パラメータ名</param>
		/// <param name="value">パラメータ文字列値</param>
		/// <returns>この図形にない名前ならば false を返します。</returns>
		public override bool GetParameter(string name, ref string value)
		{
			// The base class gets the first chance to answer, so a name it handles never reaches
			// the lens-specific tags.
			if (base.GetParameter(name, ref value))
				return true;	// 再帰

			// Only the tag part of the name is compared, so a name carrying a bracketed argument
			// such as an OnLine angle still matches its tag.
			string tag = Math.StringConvert.GetParameterName(name);

			if (tag == "Normal")
			{
				value = Normal.ToString();
			}
			else if (tag == "Vector")
			{
				value = Vector.ToString();
			}
			else if (tag == "YVector")
			{
				value = YVector.ToString();
			}
			else if (tag == "PenColor")
			{
				value = PenColor.ToString();
			}
			else if (tag == "PenWidth")
			{
				value = PenWidth.ToString();
			}
			else if (tag == "PenPattern")
			{
				value = PenPattern.ToString();
			}
			else if (tag == "HatchStyleType")
			{
				value = HatchStyleType.ToString();
			}
			else if (tag == "HatchPitch")
			{
				value = HatchPitch.ToString();
			}
			else if (tag == "HatchWidth")
			{
				value = HatchWidth.ToString();
			}
			else if (tag == "Paint")
			{
				value = Paint.ToString();
			}
			else if (tag == "CGColor")
			{
				value = CGColor.ToString();
			}
			else if (tag == "Diameter")
			{
				value = Diameter.ToString();
			}
			else if (tag == "Radius")
			{
				// Radius and Depth are rounded with RoundEntity on output, while Diameter is
				// printed as stored.
				value = Calc.RoundEntity(Radius).ToString();
			}
			else if (tag == "Depth")
			{
				value = Calc.RoundEntity(Depth).ToString();
			}
			else if (tag == "HideShapeOfLower")
			{
				value = HideShapeOfLower.ToString();
			}
			else if (tag == "OnLine")
			{
				// The bracket value is the angle in degrees, defaulting to 0 when absent, and is
				// passed to the circumference indexer.
				double angle = Math.StringConvert.GetParameterBracketToDouble(name, 0);
				value = this[angle].ToString();
			}
			else if (tag == "BasePoint")
			{
				value = BasePoint.ToString();
			}
			else if (tag == "CenterPoint")
			{
				value = CenterPoint.ToString();
			}
			else if (tag == "TopPoint")
			{
				value = TopPoint.ToString();
			}
			else if (tag == "BottomPoint")
			{
				value = BottomPoint.ToString();
			}
			else if (tag == "LeftPoint")
			{
				value = LeftPoint.ToString();
			}
			else if (tag == "RightPoint")
			{
				value = RightPoint.ToString();
			}
			else if (tag == "RightTopPoint")
			{
				value = RightTopPoint.ToString();
			}
			else if (tag == "LeftTopPoint")
			{
				value = LeftTopPoint.ToString();
			}
			else if (tag == "LeftBottomPoint")
			{
				value = LeftBottomPoint.ToString();
			}
			else if (tag == "RightBottomPoint")
			{
				value = RightBottomPoint.ToString();
			}
			else if (tag == "CenterPointOfUpper")
			{
				value = CenterPointOfUpper.ToString();
			}
			else
			{
				// 処理終了
				return false;
			}

			// 処理終了
			return true;
		}

		/// <summary>
		/// 図形に対してパラメータ名からパラメータ文字列値を設定するメソッドです。
		/// </summary>
		/// <param name="name">パラメータ名</param>
		/// <param name="value">パラメータ文字列値</param>
		/// <returns>この図形にない名前ならば false を返します。</returns>
		public override bool SetParameter(string name, string value)
		{
			if (base.SetParameter(name, value))
				return true;	// 再帰

			// Here the full name is compared without tag extraction. Derived values such as
			// YVector, the edge points and OnLine can be read but not set, and unknown names
			// return false.
			if (name == "Normal")
			{
				Math.Point normal = Math.Point.Parse(value);
				this.Normal = normal;
			}
			else if (name == "Vector")
			{
				Math.Point vector = Math.Point.Parse(value);
				this.Vector = vector;
			}
			else if (name == "PenColor")
			{
				PenColor = Math.StringConvert.ToInt16(value);
			}
			else if (name == "PenWidth")
			{
				PenWidth = Math.StringConvert.ToInt16(value);
			}
			else if (name == "PenPattern")
			{
				PenPattern = Math.StringConvert.ToInt16(value);
			}
			else if (name == "HatchStyleType")
			{
				HatchStyleType = Math.StringConvert.ToInt16(value);
			}
			else if (name == "HatchPitch")
			{
				HatchPitch = Math.StringConvert.ToSingle(value);
			}
			else if (name == "HatchWidth")
			{
				HatchWidth = Math.StringConvert.ToInt16(value);
			}
			else if (name == "Paint")
			{
				// 印刷フラグ
				Paint = Math.StringConvert.ToEnum<PaintFlags>(value);
			}
			else if (name == "CGColor")
			{
				CGColor = Math.StringConvert.ToUInt32(value);
			}
			else if (name == "Diameter")
			{
				// パラメータ入力の数値は、ブランク修正する必要がある
				Diameter = Math.StringConvert.ToDouble(value);
			}
			else if (name == "Radius")
			{
				// パラメータ入力の数値は、ブランク修正する必要がある
				Radius = Math.StringConvert.ToDouble(value);
			}
			else if (name == "Depth")
			{
				// パラメータ入力の数値は、ブランク修正する必要がある
				Depth = Math.StringConvert.ToDouble(value);
			}
			else if (name == "HideShapeOfLower")
			{
				HideShapeOfLower = Math.StringConvert.ToBoolean(value);
			}
			else if (name == "BasePoint")
			{
				Math.Point pt = Math.Point.Parse(value);
				this.BasePoint = pt;
			}
			else if (name == "CenterPoint")
			{
				Math.Point pt = Math.Point.Parse(value);
				this.CenterPoint = pt;
			}
			else if (name == "CenterPointOfUpper")
			{
				Math.Point pt = Math.Point.Parse(value);
				this.CenterPointOfUpper = pt;
			}
			else
			{
				// 処理終了
				return false;
			}

			// 処理終了
			return true;
		}

		/// <summary>
		/// 図形自体のパラメータチェックを行い、不備があれば falseを返します。
		/// </summary>
		/// <param name="errs">エラー文詳細情報を格納するコレクション(null可能)</param>
		/// <returns>パラメータ取得の成否</returns>
		public override bool CheckParameters(StringCollection errs)
		{
			// All three checks run even after a failure, so every problem is added to errs; errs
			// may be null, in which case only the result is returned.
			bool ret = true;

			// 半径チェック
			if (this.Radius < 0.01)
			{
				ret = false;

				if (errs != null)
					errs.Add("直径、もしくは半径に0以下の数値は指定できません");
			}

			// 高さチェック
			if (this.Depth < 0.01)
			{
				ret = false;

				if (errs != null)
					errs.Add("高さに0以下の数値は指定できません");
			}

			// 半径と高さのパランス
			if (this.Radius < this.Depth)
			{
				// A radius smaller than the depth is rejected; the stretch and tracker edits clamp
				// values to keep this relation.
				ret = false;

				if (errs != null)
					errs.Add("半径と高さの関係は、半径が高さ以上である必要があります");
			}

			return ret;
		}

		#endregion

		#region パラメータリンク用

		/// <summary>
		/// この図形に設定できるパラメータ名を列挙します。
		/// </summary>
		/// <returns>列挙したパラメータ名および読み取り属性。</returns>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			// These names extend the base list and use category prefixes; they are the names
			// offered for parameter links.
			StringCollection strs = base.GetParameterNamesOfParameterLink();

			// デザイン属性
			strs.Add("Design.PenColor");
			strs.Add("Design.PenWidth");
			strs.Add("Design.PenPattern");
			strs.Add("Design.HatchStyleType");
			strs.Add("Design.HatchPitch");
			strs.Add("Design.HatchWidth");
			strs.Add("Design.Paint");
			strs.Add("Design.CGColor");

			// 図形属性
			strs.Add("Shape.Diameter");
			strs.Add("Shape.Radius");
			strs.Add("Shape.Depth");

			// 表示属性
			strs.Add("Display.HideShapeOfLower");

			// 距離・角度属性
			strs.Add("Geometry.CenterPoint");
			strs.Add("Geometry.CenterPointOfUpper");

			return strs;
		}

		/// <summary>
		/// この図形のプロパティメニューに表示する選択可能なパラメータ名を列挙します。
		/// </summary>
		/// <param name="arg">引き数データ。</param>
		/// <returns>列挙したパラメータ名および読み取り属性。</returns>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// The property menu list differs from the link list: it offers BasePoint, Normal and
			// Vector instead of the two center points.
			StringCollection strs = base.GetPropertyIDs(arg);

			// デザイン属性
			strs.Add("Design.PenColor");
			strs.Add("Design.PenWidth");
			strs.Add("Design.PenPattern");
			strs.Add("Design.HatchStyleType");
			strs.Add("Design.HatchPitch");
			strs.Add("Design.HatchWidth");
			strs.Add("Design.Paint");
			strs.Add("Design.CGColor");

			// 図形属性
			strs.Add("Shape.Diameter");
			strs.Add("Shape.Radius");
			strs.Add("Shape.Depth");

			// 表示属性
			strs.Add("Display.HideShapeOfLower");

			// 距離・角度属性
			strs.Add("Geometry.BasePoint");
			strs.Add("Geometry.Normal");
			strs.Add("Geometry.Vector");

			return strs;
		}

		/// <summary>
		/// 指定したパラメータ名へのアクセス情報を取得します。
		/// </summary>
		/// <param name="propertyID">パラメータ名。</param>
		/// <returns>取得したアクセス情報。</returns>
		public override DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			DbEntity.PropertyState state = base.GetPropertyState(propertyID);

			if (state == DbEntity.PropertyState.None)
			{
				// Only names the base class left at None are resolved here. Hatch pitch and width
				// become read-only when there is no hatch style, and Normal and Vector are always
				// read-only.
				if (propertyID == "Design.PenColor")
					state = PropertyState.Normal;
				else if (propertyID == "Design.PenWidth")
					state = PropertyState.Normal;
				else if (propertyID == "Design.PenPattern")
					state = PropertyState.Normal;
				else if (propertyID == "Design.HatchStyleType")
					state = PropertyState.Normal;
				else if (propertyID == "Design.HatchPitch")
					state = (HatchStyleType > 0) ? PropertyState.Normal : PropertyState.ReadOnly;
				else if (propertyID == "Design.HatchWidth")
					state = (HatchStyleType > 0) ? PropertyState.Normal : PropertyState.ReadOnly;
				else if (propertyID == "Design.Paint")
					state = PropertyState.Normal;
				else if (propertyID == "Design.CGColor")
					state = PropertyState.Normal;
				else if (propertyID == "Shape.Diameter")
					state = PropertyState.Normal;
				else if (propertyID == "Shape.Radius")
					state = PropertyState.Normal;
				else if (propertyID == "Shape.Depth")
					state = PropertyState.Normal;
				else if (propertyID == "Display.HideShapeOfLower")
					state = PropertyState.Normal;
				else if (propertyID == "Geometry.BasePoint")
					state = PropertyState.Normal;
				else if (propertyID == "Geometry.Normal")
					state = PropertyState.ReadOnly;
				else if (propertyID == "Geometry.Vector")
					state = PropertyState.ReadOnly;
			}

			return state;
		}

		#endregion

		#region 各サブシステム用メソッド

		/// <summary>
		/// 表示エンティティを作成します。(DrawEntity は DrawingSurface に保管されます。)
		/// </summary>
		/// <param name="drawingSurface">対象となる描画面</param>
		/// <returns>作成した表示エンティティ</returns>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			// 表示対象かのチェック
			DrawEntity drawEntity = this.CreateBasicDrawEntity(drawingSurface);
			// A null result from the basic draw entity means the lens is not drawn on this
			// surface, and nothing else is created.
			if (drawEntity == null)
				return null;	// 表示対象ではない。

			Primitive primitive = this.primitive;

			// ※ プリミティブ(Primitive)の印刷属性が不可だった場合、
			// デフォルト印刷属性に切り替え出力（印刷解像度変換でわかりにくい出力となる場合があるので）

			bool isClone = false;

			// The stored primitive is never changed for display: in drawing comparison mode a
			// primitive with Calculation paint is drawn from a clone switched to default paint.
			if (this.DrawingsComparison && primitive.Paint == PaintFlags.Calculation)
			{
				isClone = true;

				// 作成
				primitive = primitive.Clone();
				primitive.Paint = PaintFlags.Default;
			}

			// チェックモード表示の場合は線色も変更する必要がある
			if (this.CheckMode)
			{
				// Check mode needs a clone for its pen color; if the paint step already cloned,
				// that clone is reused so both changes apply.
				if (!isClone)
				{
					// 作成
					primitive = primitive.Clone();
				}

				System.Drawing.Color coloredCheck = this.GetDisplayCheckColor();
				primitive.SetPenColor(coloredCheck);
			}

			// 表示アイテムを追加
			primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);

			return drawEntity;
		}

		/// <summary>
		/// 座標サーチを行う検索ポイントを作成します。
		/// </summary>
		/// <param name="drawingSurface">対象となる描画面</param>
		/// <returns>作成した SearchPoints。</returns>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			// The search point names match tags accepted by GetParameter, so a snapped name can be
			// turned back into a point; OnLine covers any point on the base circle.
			SearchPoints sps = new SearchPoints();

			// 上の円の中心点
			Math.Point cop = this.CenterPointOfUpper;
			sps.AddPoint("CenterPointOfUpper", cop, drawingSurface);

			// 下の円の各点
			Math.Point rp = this.RightPoint;
			sps.AddPoint("RightPoint", rp, drawingSurface);

			Math.Point lp = this.LeftPoint;
			sps.AddPoint("LeftPoint", lp, drawingSurface);

			Math.Point tp = this.TopPoint;
			sps.AddPoint("TopPoint", tp, drawingSurface);

			Math.Point bp = this.BottomPoint;
			sps.AddPoint("BottomPoint", bp, drawingSurface);

			// 下の円の基本点
			Math.Point cp = this.CenterPoint;
			sps.AddPoint("CenterPoint", cp, drawingSurface);

			// 下の円の45度間隔の点
			Math.Point rtp = this.RightTopPoint;
			sps.AddPoint("RightTopPoint", rtp, drawingSurface);

			Math.Point ltp = this.LeftTopPoint;
			sps.AddPoint("LeftTopPoint", ltp, drawingSurface);

			Math.Point lbp = this.LeftBottomPoint;
			sps.AddPoint("LeftBottomPoint", lbp, drawingSurface);

			Math.Point rbp = this.RightBottomPoint;
			sps.AddPoint("RightBottomPoint", rbp, drawingSurface);

			// 円上の任意の点
			sps.AddOnLine("OnLine", this.primitive.Shape, drawingSurface);

			return sps;
		}

		/// <summary>
		/// トラッカーを作成します。
		/// </summary>
		/// <param name="drawingSurface">対象となる描画面</param>
		/// <returns>作成した Trackers。</returns>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			Trackers tks = new Trackers();

			#region 位置算出

			// 法線の角度により表示位置を変更しなければならないので
			Math.Matrix mtrxVV = drawingSurface.TransformMatrix;
			// The normal is taken into view space; a Z part near zero means the axis lies in the
			// screen plane, so the lens is seen edge-on.
			Math.Point nmlVV = this.Normal * mtrxVV;

			// Z成分がほぼ0ならば横 90度または -90度編集を表示
			// それ以外は上下左右の編集を表示
			bool isVerticalDisp = !Math.Calc.IsNearZero(nmlVV.Z);

			#endregion

			// In the edge-on case only two radius trackers are made, left and right along the
			// screen-perpendicular direction; otherwise four trackers are made on the edge points
			// along Vector and YVector.
			if (!isVerticalDisp)
			{
				#region 横90度編集

				Math.Matrix mtrx = drawingSurface.TransformReverseMatrix;
				// This is the same screen-based direction used by GetLensEdgePoints, so these
				// trackers sit where the stretch test places its left and right points.
				Math.Point vectReverse90 = (nmlVV.Vertical() * mtrx);

				// 左位置
				{
					Math.Point vectWidth = vectReverse90 * this.Radius;
					Math.Point left = this.CenterPoint - vectWidth;

					Math.Point axis = -vectReverse90;
					Math.Point nml = this.Normal;
					Math.Point centerPoint = this.CenterPoint;

					Tracker modifyRadiusOfCircleTracker = this.CreateModifyRadiusOfCircleTracker(drawingSurface, "LeftPoint", left, centerPoint, nml, axis, this.Radius, true, false);

					tks.Add(modifyRadiusOfCircleTracker);
				}

				// 右位置
				{
					Math.Point vectWidth = vectReverse90 * this.Radius;
					Math.Point right = this.CenterPoint + vectWidth;
					Math.Point axis = vectReverse90;
					Math.Point nml = this.Normal;
					Math.Point centerPoint = this.CenterPoint;

					Tracker modifyRadiusOfCircleTracker = this.CreateModifyRadiusOfCircleTracker(drawingSurface, "RightPoint", right, centerPoint, nml, axis, this.Radius, true, false);

					tks.Add(modifyRadiusOfCircleTracker);
				}

				#endregion
			}
			else
			{
				// 上
				{
					Math.Point vectHeight = this.YVector;
					Math.Point axis = this.Normal;
					Math.Point centerPoint = this.CenterPoint;
					Math.Point top = this.TopPoint;

					Tracker modifyRadiusOfCircleTracker = this.CreateModifyRadiusOfCircleTracker(drawingSurface, "TopPoint", top, centerPoint, axis, vectHeight, this.Radius);

					tks.Add(modifyRadiusOfCircleTracker);
				}

				// 下
				{
					Math.Point vectHeight = -this.YVector;
					Math.Point axis = this.Normal;
					Math.Point centerPoint = this.CenterPoint;
					Math.Point bottom = this.BottomPoint;

					Tracker modifyRadiusOfCircleTracker = this.CreateModifyRadiusOfCircleTracker(drawingSurface, "BottomPoint", bottom, centerPoint, axis, vectHeight, this.Radius);

					tks.Add(modifyRadiusOfCircleTracker);
				}

				// 左
				{
					Math.Point vectWidth = -this.Vector;
					Math.Point axis = this.Normal;
					Math.Point centerPoint = this.CenterPoint;
					Math.Point left = this.LeftPoint;

					Tracker modifyRadiusOfCircleTracker = this.CreateModifyRadiusOfCircleTracker(drawingSurface, "LeftPoint", left, centerPoint, axis, vectWidth, this.Radius);

					tks.Add(modifyRadiusOfCircleTracker);
				}

				// 右
				{
					Math.Point vectWidth = this.Vector;
					Math.Point axis = this.Normal;
					Math.Point centerPoint = this.CenterPoint;
					Math.Point right = this.RightPoint;

					Tracker modifyRadiusOfCircleTracker = this.CreateModifyRadiusOfCircleTracker(drawingSurface, "RightPoint", right, centerPoint, axis, vectWidth, this.Radius);

					tks.Add(modifyRadiusOfCircleTracker);
				}
			}

			// 上部の中心
			{
				Math.Point axis = this.Normal;
				Math.Point center = this.CenterPointOfUpper;
				Math.Point p0 = this.CenterPointOfUpper;

				// The upper center tracker moves along the normal; its name comes back to
				// ModifyOnAxis, which changes only the depth.
				Tracker modifyOnAxisTracker = this.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", p0, center, axis);

				tks.Add(modifyOnAxisTracker);
			}

			// 回転編集
			{
				Math.Point depthVector = this.Vector;
				Math.Point axis = this.Normal;
				Math.Point center = this.BasePoint;

				// The rotate tracker angle is based on the in-plane Vector about the normal, with
				// the tracker at the base point.
				double angle = this.GetRotateTrackerAngle(axis, depthVector, null);

				Tracker rotateTracker = this.CreateRotateTracker(drawingSurface, center, angle);

				tks.Add(rotateTracker);
			}

			// 移動編集
			{
				Math.Point center = this.BasePoint;

				Tracker moveTracker = this.CreateMoveTracker(drawingSurface, center);

				tks.Add(moveTracker);
			}

			return tks;
		}

		/// <summary>
		/// このエンティティの隠れ線表示エンティティ（HiddenEntity）を作成します。
		/// </summary>
		/// <param name="drawingSurface">隠れ線処理を行う図形描画用のサーフェス。</param>
		/// <param name="gap">隠れ線処理の際の面遊び。</param>
		/// <returns>隠れ線表示エンティティ。</returns>
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
		{
			// 隠れ線表示をするか
			HiddenEntity hiddenEntity = this.CreateBasicHiddenEntity(drawingSurface, gap);
			// A null basic hidden entity means the lens takes no part in hidden-line output.
			if (hiddenEntity == null)
				return null;	// 表示対象外。

			// 隠れ線図形を生成
			primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);

			return hiddenEntity;
		}

		/// <summary>
		/// このエンティティのシェーディング表示エンティティ（ShadingEntity）を作成します。
		/// </summary>
		/// <param name="shadingDocument">シェーディング描画用のドキュメント。</param>
		/// <returns>シェーディング表示エンティティ。</returns>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			// 基本シェーディングエンティティを作成
			ShadingEntity shadingEntity = this.CreateBasicShadingEntity(shadingDocument);
			if (shadingEntity == null)
				return null;    // 表示対象ではない。

			// Check mode colors a clone, so the stored shading color is kept.
			if (this.CheckMode)
			{
				// チェックモード表示

				// プリミティブの変更
				Primitive prim = primitive.Clone();
				System.Drawing.Color colored = GetDisplayCheckColor();
				prim.SetCGColor(colored);

				// 立体形状
				prim.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
			}
			else
			{
				// プリミティブ
				primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
			}

			return shadingEntity;
		}

		#endregion

		#region 判定用メソッド

		/// <summary>
		/// この図形の範囲ボックスを取得します。(未設定ならば未設定値、要Math.Box.IsEmpty())
		/// </summary>
		/// <returns>図形の範囲ボックス</returns>
		public override ValleLia.Math.Box GetBoundingBox()
		{
			// The box comes from the primitive alone; an empty box must be checked with IsEmpty.
			return this.primitive.GetBoundingBox();
		}

		/// <summary>
		/// この表示エンティティがクリッピング範囲に接しているか調べます。
		/// </summary>
		/// <param name="clipBox">クリッピング範囲（ビュー座標系）。</param>
		/// <returns>接しているならば true。</returns>
		public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
		{
			//クリッピングボックスからBasepointを調べます。
			Math.Point referencePoint = this.BasePoint;

			// クリッピング範囲に含まれていれば描画対象となる。
			return clipBox.Intersects(referencePoint);
		}

		/// <summary>
		/// エンティティ同士のニアチェックです。( プリミティブベース )
		/// </summary>
		/// <param name="entity">１つ目のエンティティ</param>
		/// <returns>ニア＝true。</returns>
		public override bool IsNearShape(Entity entity)
		{
			// 形状( Entityはベース都合上かなりの網羅が必要なため、かつ確度が低下しているため、使用しません )

			if (!(entity is Lens))
				return false;

			// Local copies are used so that external offsets can be applied to clones without
			// moving either stored primitive.
			Primitives.Lens primitive = this.primitive;
			Primitives.Lens p = (entity as Lens).primitive;

			//ニア値算出および判定
			if (IsExternal)
			{
				// External entities are compared at their offset positions; each side is moved by
				// its own external base point.
				primitive = (Primitives.Lens)primitive.Clone();
				Math.Point exBasePt = this.ExternalBasePoint;
				primitive.Move(exBasePt);
			}

			if (entity.IsExternal)
			{
				p = (Primitives.Lens)p.Clone();
				Math.Point exBasePt = entity.ExternalBasePoint;
				p.Move(exBasePt);
			}

			// Shapes count as near only when the primitives match within a tolerance of 0.001.
			if (!primitive.IsNear(p, 0.001))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// 干渉チェック用に法線ベクトルを取得します。
		/// </summary>
		/// <returns>
		/// 縦、横と立っている状態を Z とした場合、仰向けになっている状態が +Z となるベクトル。
		/// </returns>
		public override ValleLia.Math.Point GetInterferenceNormal()
		{
			// The interference check gets the lens normal and in-plane vector directly, with no
			// change.
			return this.Normal;
		}

		/// <summary>
		/// 干渉チェック用に方向ベクトルを取得します。
		/// </summary>
		/// <returns>
		/// Z をシリンダーの方向とした場合、始まりの底面の点が底面の中央となるベクトル。
		/// </returns>
		public override ValleLia.Math.Point GetInterferenceVector()
		{
			return this.Vector;
		}

		#endregion

		#region パラメータ変更用メソッド

		/// <summary>
		/// 図形を移動します。
		/// </summary>
		/// <param name="arg">移動処理の引き数データ。</param>
		public virtual void Move(MoveArg arg)
		{
			// アンドゥ用に形状ヒストリーをセーブ
			this.Backup();

			// 図形の移動
			primitive.Move(arg.MoveVector);
		}

		/// <summary>
		/// 図形を回転移動します。
		/// </summary>
		/// <param name="arg">回転移動処理の引き数データ。</param>
		public virtual void Rotate(RotateArg arg)
		{
			// アンドゥ用に形状ヒストリーをセーブ
			this.Backup();

			// 基準点を中心にして図形を回転移動
			Math.Point refer = -arg.BasePoint;
			// Rotation is about arg.BasePoint: shift it to the origin, rotate, then shift back.
			// Without the surrounding moves the lens would turn about the origin.
			primitive.Move(refer);

			primitive.Rotate(arg.RotateMatrix);

			primitive.Move(arg.BasePoint);
		}

		/// <summary>
		/// 図形を伸縮移動します。
		/// </summary>
		/// <param name="arg">伸縮移動処理の引き数データ。</param>
		public virtual void Scale(ScaleArg arg)
		{
			// アンドゥ用に形状ヒストリーをセーブ
			this.Backup();

			// 基準点を中心にして図形を伸縮移動

			Math.Point refer = -arg.BasePoint;
			// Scaling uses the same move to origin, transform, move back order, so the base point
			// stays fixed.
			primitive.Move(refer);

			primitive.Scale(arg.Scale);

			primitive.Move(arg.BasePoint);
		}

		/// <summary>
		/// 図形を反転移動します。
		/// </summary>
		/// <param name="arg">反転移動処理の引き数データ。</param>
		public virtual void Reverse(ReverseArg arg)
		{
			// アンドゥ用に形状ヒストリーをセーブ
			this.Backup();

			// 基準点を中心にして図形を反転移動
			Math.Point refer = -arg.BasePoint;
			// Reversal also runs about arg.BasePoint, using the same three-step order.
			primitive.Move(refer);

			primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);

			primitive.Move(arg.BasePoint);
		}

		/// <summary>
		/// 測定移動: a measure along the normal changes the depth, one across it scales the base shape
		/// about the measure's base point (MeasureArg.AfterRate); any other direction is refused.
		/// </summary>
		public virtual bool MeasureMove(MeasureArg arg)
		{
			// A measure needs two different named points; each name must be readable through
			// GetParameter, and the returned strings are parsed as points.
			if (arg.BasePointName == arg.MovePointName)
			{
				return false;
			}
			string s = null;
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
			// The normal decides the edit: a measure along it changes the depth, one across it
			// changes the base circle, and any other direction returns false with nothing changed.
			switch (arg.GetAxisType(shape.Normal))
			{
				case MeasureArg.AxisTypes.AXIS_Z:
					if (!arg.MeasureMoveDepth(shape, ref depth, basePoint, movePoint, false))
					{
						return false;
					}
					// Backup runs only after the measure helper succeeds, so a refused measure
					// records no undo step.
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
		/// プリミティブのリストを作成します。
		/// </summary>
		/// <returns>作成されたプリミティブのリスト。</returns>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			// プリミティブのリストの作成
			PrimitiveList primList = new PrimitiveList();

			// プリミティブの追加
			primList.Add(primitive.Clone());

			// The list holds one clone of the primitive, so changes to the list do not reach the
			// entity.
			return primList;
		}

		/// <summary>
		/// コントローラ上の座標情報と引き数から図形を変更し、変更後のプリミティブのリストと変更前の図形を返します。
		/// </summary>
		/// <param name="arg">引数</param>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			// アンドゥ用に形状ヒストリーをセーブ
			this.Backup();

			if (arg.Name == "CenterPointOfUpper")
			{
				double val;
				double dragValue = arg.Value;
				{
					// The new depth comes from the current depth and the drag value through
					// GetAboveMinimumValue, is then capped at the radius, and goes through the
					// Depth setter, which rounds it.
					val = Calc.GetAboveMinimumValue(false, this.Depth, dragValue);

					// 高さが半径以上になることはできない
					if (val > this.Radius)
					{
						val = this.Radius;
					}
				}

				// 値設定
				this.Depth = val;
			}
		}

		/// <summary>
		/// コントローラ上の座標情報と引数から円の半径を取得し、変更後のプリミティブのリストを返します。
		/// </summary>
		/// <param name="arg">引数</param>
		public virtual void ModifyRadiusOfCircle(ModifyRadiusOfCircleArg arg)
		{
			// アンドゥ用に形状ヒストリーをセーブ
			this.Backup();

			// The radius is rounded first and only the four base-circle tracker names are handled;
			// any other name only records the Backup made above.
			double radius = Calc.RoundEntity(arg.Radius);

			if (arg.Name == "TopPoint" || arg.Name == "BottomPoint" ||
				arg.Name == "LeftPoint" || arg.Name == "RightPoint")
			{
				// 下側の円

				// 半径は、高さ以下にしない
				Primitives.Lens prim = this.primitive;
				double height = prim.Depth;
				// The radius is raised to the depth when needed, so the radius-at-least-depth rule
				// holds after a drag.
				if (radius < height)
				{
					radius = height;
				}

				// With the opposite point as base, the center moves by half the diameter change
				// along the drag vector (the radius difference), so the opposite edge stays put.
				// Motion along the normal is removed so the center stays in the circle's plane.
				if (arg.IsBaseOppositePoint)
				{
					// 中心寄りを 対点とする。

					Math.Point v0 = arg.Vector * (radius - prim.Shape.Radius);
					Math.Point mv = prim.Shape.Normal * Math.Point.Valvavan(prim.Shape.Normal, v0);
					v0 -= mv;	// 法線上を移動方向から削除

					prim.Shape.Center += v0;
				}

				// 値設定
				primitive.Shape.Radius = radius;
			}
		}

		/// <summary>
		/// この図形のプリミティブの表示反転フラグを参照または設定します。
		/// </summary>
		public virtual ushort PrimitiveHL_Flags
		{
			get
			{
				return primitive.HL_Flags;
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

		/// <summary>
		/// この図形のプリミティブのシェーディングアルファ処理を参照または設定します。
		/// </summary>
		public virtual ShadingSettings.AlphaTypes ShadingAlphaType
		{
			get
			{
				return primitive.ShadingAlphaType;
			}
			set
			{
				if (primitive.ShadingAlphaType != value)
				{
					Backup();

					primitive.ShadingAlphaType = value;
				}
			}
		}

		/// <summary>
		/// エンティティの伸縮を行います。
		/// </summary>
		/// <param name="arg">伸縮処理の引数データ。</param>
		public virtual void Stretch(StretchArg arg)
		{
			// 判定

			Viewport viewport = arg.DrawingSurface as Viewport;
			// The drawing surface is used as a Viewport both for the edge points and for the angle
			// test in GetStretchType.
			PointArray solid0 = GetLensEdgePoints(viewport);
			bool[] cornerFlag = arg.SelectRange.GetIndexOfInsideEdgePoints(solid0);
			Int32Collection stretchTypes = GetStretchType(viewport, cornerFlag);

			// An empty type list means the selection does not match a supported stretch, and the
			// lens is left untouched with no undo step.
			if (stretchTypes.Count > 0)
			{
				// アンドゥ用に形状ヒストリーをセーブ
				this.Backup();

				LensStretch(arg, solid0, stretchTypes);
			}
		}

		#endregion
	}
}
