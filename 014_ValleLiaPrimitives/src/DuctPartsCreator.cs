/*
 * Builds the rectangular cross-sections of duct fittings from a base "lower" rectangle and turns
 * them into elbow geometry. Branch rectangles (upper, right, left, top, bottom) take their axes
 * from the lower rectangle, rotated by a given angle. The lower rectangle's width is split along
 * its Vector into center, right and left parts, either by explicit widths or in proportion to the
 * branch widths. For an elbow, both end rectangles are pushed along their normals by the straight
 * lengths, and the crossing of their axis lines gives the deflections. The bend rectangle is built
 * from those deflections, and the result goes to the longer AddMeshElbow_Detail overload;
 * GetRidgeArc gives the outer arc of a bend.
 */
using System;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Shading;

namespace ValleLia.Primitives
{
	public partial class DuctPartsCreator
	{
		/// <summary>
		/// The constructor does nothing; the methods here are static and need no instance.
		/// </summary>
		public DuctPartsCreator()
		{
		}

		/// <summary>
		/// 継ぎ手の上部パスの形状を取得します
		/// </summary>
		/// <param name="shapeOfUpper">継ぎ手の上部の形状</param>
		/// <param name="straightOfUpper">継ぎ手の上部の直進部長</param>
		/// <returns>継ぎ手の上部パスの形状</returns>
		private static Math.Rectangle GetShapeOfPassUpper(Math.Rectangle shapeOfUpper, double straightOfUpper)
		{
			Math.Rectangle _shapeOfPassUpper = shapeOfUpper;
			// The offset is Normal scaled by the straight length, so it equals that length only
			// when Normal has length 1.
			Math.Point _straight = shapeOfUpper.Normal * straightOfUpper;
			// Moves the center against Normal. For example, a straight length of 100 shifts the
			// center 100 units back, if Normal has length 1.
			_shapeOfPassUpper.Center -= _straight;

			return _shapeOfPassUpper;
		}

		/// <summary>
		/// 継ぎ手の下部パスの形状を取得します
		/// </summary>
		/// <param name="shapeOfLower">継ぎ手の下部の形状</param>
		/// <param name="straightOfLower">継ぎ手の下部の直進部長</param>
		/// <returns>継ぎ手の下部パスの形状</returns>
		private static Math.Rectangle GetShapeOfPassLower(Math.Rectangle shapeOfLower, double straightOfLower)
		{
			Math.Rectangle _shapeOfPassLower = shapeOfLower;
			Math.Point _straight = shapeOfLower.Normal * straightOfLower;
			// The sign is the opposite of the upper case. When Normal points from lower toward
			// upper, the two pass rectangles move toward each other.
			_shapeOfPassLower.Center += _straight;

			return _shapeOfPassLower;
		}

		/// <summary>
		/// 継ぎ手の曲がり部の形状を取得します
		/// </summary>
		/// <param name="shapeOfLower">継ぎ手の下部の形状</param>
		/// <param name="shapeOfUpper">継ぎ手の上部の形状</param>
		/// <param name="offsetOfYVector">継ぎ手の下部座標に対する直進部長の補正係数</param>
		/// <param name="theta">継ぎ手の上部-下部を挟む角度</param>
		/// <param name="deflectionOfLower">継ぎ手の下部側へのガイドバーの垂直方向長さ</param>
		/// <param name="deflectionOfUpper">継ぎ手の上部側へのガイドバーの垂直方向長さ</param>
		/// <param name="straightOfUpper">継ぎ手の上部の直進部長</param>
		/// <param name="straightOfLower">継ぎ手の下部の直進部長</param>
		/// <returns>継ぎ手の曲がり部の形状</returns>
		private static Math.Rectangle GetShapeOfBend(Math.Rectangle shapeOfLower, Math.Rectangle shapeOfUpper, double offsetOfYVector, double theta, double deflectionOfLower, double deflectionOfUpper, double straightOfUpper, double straightOfLower)
		{
			Math.Rectangle _shapeOfBend = new Math.Rectangle();
			Math.Line _bendGuideBarLine = new Math.Line();
			// When the two sections are parallel their edge lines never cross. The guide point is
			// then placed deflectionOfLower behind the lower center along its Normal.
			if (Calc.IsNearValue(0, theta) == true)
			{
				Math.Point _downStraight = shapeOfLower.Normal * deflectionOfLower;
				Math.Point _lowerTopPoint = shapeOfLower.Center - _downStraight;
				_bendGuideBarLine.S = _lowerTopPoint;
			}
			else
			{
				// Each edge line runs from a section's Right point one Normal step forward. The
				// guide point is where the lower and upper lines meet, and only its S end is used
				// below.
				Math.Point _fromTopPoint = shapeOfUpper.Right + shapeOfUpper.Normal;
				Math.Point _toTopPoint = shapeOfUpper.Right;
				Math.Point _fromUnderPoint = shapeOfLower.Right + shapeOfLower.Normal;
				Math.Point _toUnderPoint = shapeOfLower.Right;

				Math.Line.GetCrossPoint(_toUnderPoint, _fromUnderPoint, _toTopPoint, _fromTopPoint, ref _bendGuideBarLine);
			}

			// The sum is the divisor of the ratio below. If both deflections are 0, the ratio
			// becomes 0/0, which is NaN for double.
			double _bendDif = deflectionOfLower + deflectionOfUpper;
			// Positive when the upper section is taller. The bend takes only part of this
			// difference, weighted by the ratio below.
			double _heightDif = shapeOfUpper.Height - shapeOfLower.Height;
			// Starts from the lower rectangle, so YVector and any field not set below come from
			// it.
			_shapeOfBend = shapeOfLower;
			// A 90-degree turn about -YVector. It is used to derive the bend's Normal from its
			// Vector, so the two stay perpendicular in the section plane.
			Matrix _bendMatrix = Matrix.RotationV(-shapeOfLower.YVector, 90.0);

			Math.Point _insertDif = shapeOfLower.Normal * (deflectionOfLower + straightOfLower);
			// Moves the bend center forward by the lower deflection plus straight length along the
			// lower Normal, which puts it level with the guide point.
			_shapeOfBend.Center += _insertDif;
			// Width is twice the distance to the guide point. After Vector is pointed at that
			// point, the guide point lies half a width along Vector, on the bend's edge.
			_shapeOfBend.Width = _bendGuideBarLine.S.Distance(_shapeOfBend.Center) * 2.0;

			// The share of the turn on the lower side. For example, deflections 30 and 70 give
			// 0.3; with heights 200 and 300 the bend height becomes 200 + 0.3 × 100 = 230.
			double _heightOfBendCoefficienct = deflectionOfLower / _bendDif;
			_shapeOfBend.Height = _shapeOfBend.Height + (_heightOfBendCoefficienct * _heightDif);

			Math.Point _temp2 = _bendGuideBarLine.S - _shapeOfBend.Center;
			Math.Point _temp = _temp2.UnitVector();
			// Vector points from the new center toward the guide point, normalized to unit length.
			_shapeOfBend.Vector = _temp;
			Math.Point _normal = _shapeOfBend.Vector * _bendMatrix;
			_shapeOfBend.Normal = _normal;

			// Moves the center along the lower YVector by the same ratio of the YVector offset.
			// For example, 0.3 × 50 = 15 units.
			Math.Point _dif = shapeOfLower.YVector * (_heightOfBendCoefficienct * offsetOfYVector);
			_shapeOfBend.Center += _dif;

			return _shapeOfBend;
		}

		/// <summary>
		/// 主線入側基準矩形形状の作成(実寸)
		/// </summary>
		/// <param name="shapeOfLower">継ぎ手の下部の形状</param>
		/// <param name="centerOfUpper">交点寸法</param>
		/// <param name="widthOfUpper">入側矩形間口寸法</param>
		/// <param name="heightOfUpper">入側矩形高さ寸法</param>
		/// <returns>継ぎ手の上部の形状</returns>
		public static Math.Rectangle GetShapeOfUpper(Math.Rectangle shapeOfLower, Math.Point centerOfUpper, double widthOfUpper, double heightOfUpper)
		{
			// Only center and size come from the arguments. Vector and Normal are taken from the
			// lower rectangle, so the upper section stays parallel to it.
			Math.Rectangle creationShape = new Math.Rectangle();
			creationShape.Center = centerOfUpper;
			creationShape.Width = widthOfUpper;
			creationShape.Height = heightOfUpper;
			creationShape.Vector = shapeOfLower.Vector;
			creationShape.Normal = shapeOfLower.Normal;

			return creationShape;
		}

		/// <summary>
		/// 右側矩形形状の作成
		/// </summary>
		/// <param name="shapeOfLower">継ぎ手の下部の形状</param>
		/// <param name="centerOfRight">右側矩形中心座標</param>
		/// <param name="widthOfRight">右側矩形間口寸法</param>
		/// <param name="heightOfRight">右側矩形高さ寸法</param>
		/// <param name="angleOfRight">右側傾斜角(度)</param>
		/// <returns>継ぎ手の右側の形状</returns>
		public static Math.Rectangle GetShapeOfRight(Math.Rectangle shapeOfLower, Math.Point centerOfRight, double widthOfRight, double heightOfRight, double angleOfRight)
		{
			// Rotates about -YVector by minus the angle, while the left case uses plus the angle.
			// The two branches therefore tilt in mirror directions, and an angle of 0 keeps the
			// lower axes.
			Matrix shiftMatrix = Matrix.RotationV(-shapeOfLower.YVector, -angleOfRight);
			Math.Rectangle _shapeOfRight = new Math.Rectangle();
			_shapeOfRight.Center = centerOfRight;
			_shapeOfRight.Width = widthOfRight;
			_shapeOfRight.Height = heightOfRight;
			// Vector and Normal go through the same matrix, so their relative orientation is kept.
			_shapeOfRight.Vector = shapeOfLower.Vector * shiftMatrix;
			_shapeOfRight.Normal = shapeOfLower.Normal * shiftMatrix;

			return _shapeOfRight;
		}

		/// <summary>
		/// 左側矩形形状の作成
		/// </summary>
		/// <param name="shapeOfLower">継ぎ手の下部の形状</param>
		/// <param name="centerOfLeft">左側矩形中心座標</param>
		/// <param name="widthOfLeft">左側矩形間口寸法</param>
		/// <param name="heightOfLeft">左側矩形高さ寸法</param>
		/// <param name="angleOfLeft">左側傾斜角(度)</param>
		/// <returns>継ぎ手の左側の形状</returns>
		public static Math.Rectangle GetShapeOfLeft(Math.Rectangle shapeOfLower, Math.Point centerOfLeft, double widthOfLeft, double heightOfLeft, double angleOfLeft)
		{
			Matrix shiftMatrix = Matrix.RotationV(-shapeOfLower.YVector, angleOfLeft);
			Math.Rectangle _shapeOfLeft = new Math.Rectangle();
			_shapeOfLeft.Center = centerOfLeft;
			_shapeOfLeft.Width = widthOfLeft;
			_shapeOfLeft.Height = heightOfLeft;
			_shapeOfLeft.Vector = shapeOfLower.Vector * shiftMatrix;
			_shapeOfLeft.Normal = shapeOfLower.Normal * shiftMatrix;

			return _shapeOfLeft;
		}

		/// <summary>
		/// 上側矩形形状の作成
		/// </summary>
		/// <param name="shapeOfLower">継ぎ手の下部の形状</param>
		/// <param name="centerOfTop">上側矩形中心座標</param>
		/// <param name="widthOfTop">上側矩形間口寸法</param>
		/// <param name="heightOfTop">上側矩形高さ寸法</param>
		/// <param name="angleOfTop">上側傾斜角(度)</param>
		/// <returns>継ぎ手の上側の形状</returns>
		public static Math.Rectangle GetShapeOfTop(Math.Rectangle shapeOfLower, Math.Point centerOfTop, double widthOfTop, double heightOfTop, double angleOfTop)
		{
			// Top and bottom rotate about the lower Vector instead of YVector, so they tilt in the
			// other plane. Top uses the negative angle and bottom the positive one.
			Matrix shiftMatrix = Matrix.RotationV(shapeOfLower.Vector, -angleOfTop);
			Math.Rectangle _shapeOfTop = new Math.Rectangle();
			_shapeOfTop.Center = centerOfTop;
			// Width and height are swapped here. Width runs along the rectangle's Vector, which is
			// built from the lower YVector, so the height argument lies along that axis.
			_shapeOfTop.Width = heightOfTop;
			_shapeOfTop.Height = widthOfTop;
			_shapeOfTop.Vector = shapeOfLower.YVector * shiftMatrix;
			_shapeOfTop.Normal = shapeOfLower.Normal * shiftMatrix;

			return _shapeOfTop;
		}

		/// <summary>
		/// 下側矩形形状の作成
		/// </summary>
		/// <param name="shapeOfLower">継ぎ手の下部の形状</param>
		/// <param name="centerOfBottom">下側矩形中心座標</param>
		/// <param name="widthOfBottom">下側矩形間口寸法</param>
		/// <param name="heightOfBottom">下側矩形高さ寸法</param>
		/// <param name="angleOfBottom">下側傾斜角(度)</param>
		/// <returns>継ぎ手の下側の形状</returns>
		public static Math.Rectangle GetShapeOfBottom(Math.Rectangle shapeOfLower, Math.Point centerOfBottom, double widthOfBottom, double heightOfBottom, double angleOfBottom)
		{
			// Mirror of the top case: the rotation about the lower Vector uses the positive angle.
			Matrix shiftMatrix = Matrix.RotationV(shapeOfLower.Vector, angleOfBottom);
			Math.Rectangle _shapeOfBottom = new Math.Rectangle();
			_shapeOfBottom.Center = centerOfBottom;
			_shapeOfBottom.Width = heightOfBottom;
			_shapeOfBottom.Height = widthOfBottom;
			// As with top, Vector comes from the lower YVector, which is why the width and height
			// arguments are swapped above.
			_shapeOfBottom.Vector = shapeOfLower.YVector * shiftMatrix;
			_shapeOfBottom.Normal = shapeOfLower.Normal * shiftMatrix;

			return _shapeOfBottom;
		}

		/// <summary>
		/// 主線下側センター部中心座標の作成(実寸)	
		/// </summary>
		/// <param name="shapeOfLower">継ぎ手の下部の形状</param>
		/// <param name="attachOfRight">右側矩形接続フラグ</param>
		/// <param name="widthOfLowerRight">下側右側間口寸法</param>
		/// <param name="attachOfLeft">左側矩形接続フラグ</param>
		/// <param name="widthOfLowerLeft">下側左側間口</param>
		/// <param name="widthOfUpper">入側矩形間口寸法</param>
		/// <param name="widthOfRight">右出側矩形間口寸法</param>
		/// <param name="widthOfLeft">左出側矩形間口寸法</param>
		/// <returns>主線下側センター部の中心点座標</returns>
		public static Math.Point GetPointOfLowerCenter(Math.Rectangle shapeOfLower, bool attachOfRight, double widthOfLowerRight, bool attachOfLeft, double widthOfLowerLeft, double widthOfUpper, double widthOfRight, double widthOfLeft, ref double outWidthOfLowerCenter)
		{
			// Positions are measured along the lower Vector from Left toward Right, and Width is
			// the length along that axis. A lower side width of 0 means "split by the branch
			// widths".
			Math.Point _centerLower = new Math.Point();

			if (attachOfRight == false && attachOfLeft == false)
			{
				// With no side branch, the center part is the whole lower rectangle.
				_centerLower = shapeOfLower.Center;
				outWidthOfLowerCenter = shapeOfLower.Width;
			}
			else if (attachOfRight == false && attachOfLeft == true)
			{
				if (widthOfLowerLeft == 0)
				{
					// Proportional split. For example, width 600 with upper 200 and left 100 gives
					// 600 × 200 / 300 = 400 for the center part.
					outWidthOfLowerCenter = shapeOfLower.Width * (widthOfUpper / (widthOfUpper + widthOfLeft));
				}
				else
				{
					outWidthOfLowerCenter = shapeOfLower.Width - widthOfLowerLeft;
				}

				Math.Point _length = (shapeOfLower.Vector * outWidthOfLowerCenter) * 0.5;
				// The center part sits against the Right edge, leaving the span next to Left for
				// the left branch. In the example above it spans 200 to 600 from Left.
				_centerLower = shapeOfLower.Right - _length;
			}
			else if (attachOfRight == true && attachOfLeft == false)
			{
				if (widthOfLowerRight == 0)
				{
					outWidthOfLowerCenter = shapeOfLower.Width * (widthOfUpper / (widthOfUpper + widthOfRight));
				}
				else
				{
					outWidthOfLowerCenter = shapeOfLower.Width - widthOfLowerRight;
				}

				Math.Point _length = (shapeOfLower.Vector * outWidthOfLowerCenter) * 0.5;
				// Mirror case: the center part sits against the Left edge and the right branch
				// takes the rest.
				_centerLower = shapeOfLower.Left + _length;
			}
			else
			{
				// Both widths are derived only when both are 0. If just one is nonzero, the other
				// is taken as width 0 in the else branch, not derived.
				if ((widthOfLowerLeft == 0) && (widthOfLowerRight == 0))
				{
					double temp = (widthOfUpper + widthOfLeft + widthOfRight);
					double width = shapeOfLower.Width;
					double coefficientOfMain = (widthOfUpper / temp) * width;
					outWidthOfLowerCenter = coefficientOfMain;
					// The offset skips the left share, then adds half the center width. For
					// example, width 600 with upper 200, left 100, right 100 gives center 300 at
					// 150 + 150 = 300 from Left.
					double movingDistance = (widthOfLeft / temp * width + (coefficientOfMain * 0.5));
					Math.Point _paramOfCenter = shapeOfLower.Vector * movingDistance;
					_centerLower = shapeOfLower.Left + _paramOfCenter;
				}
				else
				{
					double temp = shapeOfLower.Width - widthOfLowerRight - widthOfLowerLeft;
					outWidthOfLowerCenter = temp;
					// For example, width 600 with right 100 and left 200 gives a center part of
					// 300, whose center is 150 + 200 = 350 from Left.
					Math.Point _centerOfLower = shapeOfLower.Vector * ((temp * 0.5) + widthOfLowerLeft);
					_centerLower = shapeOfLower.Left + _centerOfLower;
				}
			}

			return _centerLower;
		}

		/// <summary>
		/// 主線下側センター部の形状を取得します
		/// </summary>
		/// <param name="shapeOfLower">継ぎ手の下部の形状</param>
		/// <param name="attachOfRight">右側矩形接続フラグ</param>
		/// <param name="widthOfLowerRight">下側右側間口寸法</param>
		/// <param name="attachOfLeft">左側矩形接続フラグ</param>
		/// <param name="widthOfLowerLeft">下側左側間口</param>
		/// <param name="widthOfUpper">入側矩形間口寸法</param>
		/// <param name="widthOfRight">右出側矩形間口寸法</param>
		/// <param name="widthOfLeft">左出側矩形間口寸法</param>
		/// <returns>主線下側センター部の形状</returns>
		public static Math.Rectangle GetShapeOfLowerCenter(Math.Rectangle shapeOfLower, bool attachOfRight, double widthOfLowerRight, bool attachOfLeft, double widthOfLowerLeft, double widthOfUpper, double widthOfRight, double widthOfLeft)
		{
			Math.Rectangle _shapeOfLowerCenter = shapeOfLower;
			// Width is passed by ref, so the computed part width is written straight into the
			// result. Height and axes stay those of the lower rectangle.
			Math.Point _centerLower = GetPointOfLowerCenter(shapeOfLower, attachOfRight, widthOfLowerRight, attachOfLeft, widthOfLowerLeft, widthOfUpper, widthOfRight, widthOfLeft, ref _shapeOfLowerCenter.Width);
			_shapeOfLowerCenter.Center = _centerLower;

			return _shapeOfLowerCenter;
		}

		/// <summary>
		/// 主線下側右側部中心座標の算出
		/// </summary>
		/// <param name="shapeOfLower">継ぎ手の下部の形状</param>
		/// <param name="widthOfLowerRight">下側右側間口</param>
		/// <param name="attachOfLeft">左側矩形接続フラグ</param>
		/// <param name="widthOfLowerLeft">下側左側間口</param>
		/// <param name="widthOfUpper">入側矩形間口</param>
		/// <param name="widthOfRight">右出側矩形間口</param>
		/// <param name="widthOfLeft">左出側矩形間口</param>
		/// <returns>主線下側右側部分の中心座標</returns>
		public static Math.Point GetPointOfLowerRight(Math.Rectangle shapeOfLower, double widthOfLowerRight, bool attachOfLeft, double widthOfLowerLeft, double widthOfUpper, double widthOfRight, double widthOfLeft, ref double outWidthOfLowerRight)
		{
			// The right part is always anchored to the Right edge. attachOfLeft only decides how
			// its width is derived.
			Math.Point _centerOflowerRight = new Math.Point();

			if (attachOfLeft == false)
			{
				// 入側＝右 矩形&主線&矩形
				if (widthOfLowerRight == 0)
				{
					// Proportional share when only the right branch exists. For example, 600 × 100
					// / (200 + 100) = 200, matching the width left over by GetPointOfLowerCenter.
					outWidthOfLowerRight = shapeOfLower.Width * (widthOfRight / (widthOfUpper + widthOfRight));
				}
				else
				{
					outWidthOfLowerRight = widthOfLowerRight;
				}

				Math.Point _lowerRightLength = (shapeOfLower.Vector * outWidthOfLowerRight) * 0.5;
				_centerOflowerRight = shapeOfLower.Right - _lowerRightLength;
			}
			else
			{
				// 入側＝右 矩形&主線下側センター部&主線下側右側部&主線下側左側部分&矩形
				if ((widthOfLowerLeft == 0) && (widthOfLowerRight == 0))
				{
					// Three-way share. For example, 600 × 100 / 400 = 150, which matches the span
					// beside the center part. As in the center case, one nonzero side width makes
					// the other count as 0.
					outWidthOfLowerRight = shapeOfLower.Width * (widthOfRight / (widthOfUpper + widthOfLeft + widthOfRight));
				}
				else
				{
					outWidthOfLowerRight = widthOfLowerRight;
				}
				Math.Point _dirLowerRight = (shapeOfLower.Vector * outWidthOfLowerRight) * 0.5;
				_centerOflowerRight = shapeOfLower.Right - _dirLowerRight;
			}

			return _centerOflowerRight;
		}

		/// <summary>
		/// 主線下側右側部の矩形を取得します
		/// </summary>
		/// <param name="shapeOfLower">継ぎ手の下部の形状</param>
		/// <param name="widthOfLowerRight">下側右側間口</param>
		/// <param name="attachOfLeft">左側矩形接続フラグ</param>
		/// <param name="widthOfLowerLeft">下側左側間口</param>
		/// <param name="widthOfUpper">入側矩形間口</param>
		/// <param name="widthOfRight">右出側矩形間口</param>
		/// <param name="widthOfLeft">左出側矩形間口</param>
		/// <returns>主線下側右側部の矩形</returns>
		public static Math.Rectangle GetShapeOfLowerRight(Math.Rectangle shapeOfLower, double widthOfLowerRight, bool attachOfLeft, double widthOfLowerLeft, double widthOfUpper, double widthOfRight, double widthOfLeft)
		{
			Math.Rectangle _shapeOfLowerRight = shapeOfLower;
			// As in the center case, the ref Width receives the computed width.
			Math.Point _lowerRightCenterPoint = GetPointOfLowerRight(shapeOfLower, widthOfLowerRight, attachOfLeft, widthOfLowerLeft, widthOfUpper, widthOfRight, widthOfLeft, ref _shapeOfLowerRight.Width);
			_shapeOfLowerRight.Center = _lowerRightCenterPoint;

			return _shapeOfLowerRight;
		}

		/// <summary>
		/// 主線下側左側部中心座標の算出
		/// </summary>
		/// <param name="shapeOfLower">継ぎ手の下部の形状</param>
		/// <param name="attachOfRight">右側矩形接続フラグ</param>
		/// <param name="widthOfLowerRight">下側右側間口</param>
		/// <param name="widthOfLowerLeft">下側左側間口</param>
		/// <param name="widthOfUpper">入側矩形間口</param>
		/// <param name="widthOfRight">右出側矩形間口</param>
		/// <param name="widthOfLeft">左出側矩形間口</param>
		/// <returns>主線下側左側部分の中心座標</returns>
		public static Math.Point GetPointOfLowerLeft(Math.Rectangle shapeOfLower, bool attachOfRight, double widthOfLowerRight, double widthOfLowerLeft, double widthOfUpper, double widthOfRight, double widthOfLeft, ref double outWidthOfLowerLeft)
		{
			// The left part is always anchored to the Left edge. attachOfRight only selects how
			// its width is derived.
			Math.Point _centerOfLowerLeft = new Math.Point();

			if (attachOfRight == false)
			{
				// 入側＝左 矩形&主線&矩形
				if (widthOfLowerLeft == 0)
				{
					// Share when only the left branch exists. For example, 600 × 100 / 300 = 200,
					// the span GetPointOfLowerCenter leaves beside Left.
					outWidthOfLowerLeft = shapeOfLower.Width * (widthOfLeft / (widthOfUpper + widthOfLeft));
				}
				else
				{
					outWidthOfLowerLeft = widthOfLowerLeft;
				}

				Math.Point _lowerLeftLength = (shapeOfLower.Vector * outWidthOfLowerLeft) * 0.5;
				_centerOfLowerLeft = shapeOfLower.Left + _lowerLeftLength;
			}
			else
			{
				// 入側＝左 矩形&主線下側センター部&主線下側左側部&主線下側右側部分&矩形
				if ((widthOfLowerLeft == 0) && (widthOfLowerRight == 0))
				{
					// Three-way share with the same rule as the right part. For example, 600 × 100
					// / 400 = 150, centered 75 from Left.
					outWidthOfLowerLeft = shapeOfLower.Width * (widthOfLeft / (widthOfUpper + widthOfLeft + widthOfRight));
				}
				else
				{
					outWidthOfLowerLeft = widthOfLowerLeft;
				}
				Math.Point _dirLowerLeft = (shapeOfLower.Vector * outWidthOfLowerLeft) * 0.5;
				_centerOfLowerLeft = shapeOfLower.Left + _dirLowerLeft;
			}

			return _centerOfLowerLeft;
		}

		/// <summary>
		/// 継ぎ手の左側矩形を取得します
		/// </summary>
		/// <param name="shapeOfLower">継ぎ手の下部の形状</param>
		/// <param name="attachOfRight">右側矩形接続フラグ</param>
		/// <param name="widthOfLowerRight">下側右側間口</param>
		/// <param name="widthOfLowerLeft">下側左側間口</param>
		/// <param name="widthOfUpper">入側矩形間口</param>
		/// <param name="widthOfRight">右出側矩形間口</param>
		/// <param name="widthOfLeft">左出側矩形間口</param>
		/// <returns>継ぎ手の左側矩形</returns>
		public static Math.Rectangle GetShapeOfLowerLeft(Math.Rectangle shapeOfLower, bool attachOfRight, double widthOfLowerRight, double widthOfLowerLeft, double widthOfUpper, double widthOfRight, double widthOfLeft)
		{
			Math.Rectangle _shapeOfLowerLeft = shapeOfLower;
			// The ref Width receives the computed left part width.
			Math.Point _shapeOfLowerLeftCenterPoint = GetPointOfLowerLeft(shapeOfLower, attachOfRight, widthOfLowerRight, widthOfLowerLeft, widthOfUpper, widthOfRight, widthOfLeft, ref _shapeOfLowerLeft.Width);
			_shapeOfLowerLeft.Center = _shapeOfLowerLeftCenterPoint;

			return _shapeOfLowerLeft;
		}

		/// <summary>
		/// 継ぎ手の曲がり部のリブ長を求める
		/// </summary>
		/// <param name="angle">継ぎ手屈折角</param>
		/// <param name="distance">継ぎ手下部位置から継ぎ手入側部位置までの距離</param>
		/// <returns>継ぎ手曲がり部のリブ長</returns>
		private static double GetRidgeRadius(double angle, double distance)
		{
			double _ridgeRadius;
			//リブ長の算出
			double _overlapAngle = Angle.ToRadian(90.0 - (angle * 0.5));
			// The result equals distance × cot(90 − angle/2) = distance × tan(angle/2). For
			// example, an angle of 90 gives a radius equal to distance, and an angle of 0 gives 0.
			double _c = System.Math.Cos(_overlapAngle) * distance;
			_ridgeRadius = _c / System.Math.Sin(_overlapAngle);

			return _ridgeRadius;
		}

		/// <summary>
		/// 継ぎ手の曲がり部の外周の円弧を求める
		/// </summary>
		/// <param name="isRight">曲がり方向フラグ</param>
		/// <param name="theta">継ぎ手下部-入側を挟む角度(度)</param>
		/// <param name="curveRadius">曲がり形状</param>
		/// <param name="shapeOfPassLower">継ぎ手下部のパス形状</param>
		/// <param name="shapeOfBend">継ぎ手曲がり部の形状</param>
		/// <param name="shapeOfPassUpper">継ぎ手入側のパス形状</param>
		/// <returns>継ぎ手曲がり部外周の円弧</returns>
		private static Math.Arc GetRidgeArc(bool isRight, double theta, double curveRadius, Math.Rectangle shapeOfPassLower, Math.Rectangle shapeOfBend, Math.Rectangle shapeOfPassUpper)
		{
			Math.Arc _ridgeArcOutside = new Math.Arc();

			//b(入側の円外周)
			double _insertAngle = 180.0 - theta;
			// The insert angle is 180 − theta, which makes the sweep equal to theta. For example,
			// theta 90 gives a sweep of 90 degrees.
			_ridgeArcOutside.Normal = -shapeOfBend.YVector;
			_ridgeArcOutside.SweepAngle = (90.0 - (_insertAngle * 0.5)) * 2.0;
			if (isRight)
			{
				// The side nearer the bend sets the radius. The arc is made tangent to the lower
				// pass edge when that edge is closer, otherwise to the upper pass edge.
				if (shapeOfPassLower.Right.Distance(shapeOfBend.Right) < shapeOfPassUpper.Right.Distance(shapeOfBend.Right))
				{
					// The radius is distance × cot(theta/2). For example, with theta 90 the radius
					// equals the edge distance.
					_ridgeArcOutside.Radius = GetRidgeRadius(_insertAngle, shapeOfPassLower.Right.Distance(shapeOfBend.Right));
					_ridgeArcOutside.Vector = shapeOfPassLower.Vector;
					// The center lies one radius behind the lower Right point along Vector, and
					// the arc starts at angle 0 there.
					_ridgeArcOutside.Center = (shapeOfPassLower.Right - (_ridgeArcOutside.Vector * _ridgeArcOutside.Radius));
					_ridgeArcOutside.StartAngle = 0;
				}
				else
				{
					_ridgeArcOutside.Radius = GetRidgeRadius(_insertAngle, shapeOfPassUpper.Right.Distance(shapeOfBend.Right));
					// Turns the lower Vector by theta about -YVector to get the upper direction.
					// The start angle of 360 − sweep then makes the arc end at 360.
					Matrix _tempShiftMatrix = Matrix.RotationV(-shapeOfPassLower.YVector, (180.0 - _insertAngle));
					_ridgeArcOutside.Vector = shapeOfPassLower.Vector * _tempShiftMatrix;
					_ridgeArcOutside.Center = (shapeOfPassUpper.Right - (_ridgeArcOutside.Vector * _ridgeArcOutside.Radius));
					_ridgeArcOutside.StartAngle = 360.0 - _ridgeArcOutside.SweepAngle;
				}
			}
			else
			{
				// Same choice as the right side, but measured on the Left edges.
				if (shapeOfPassLower.Left.Distance(shapeOfBend.Left) < shapeOfPassUpper.Left.Distance(shapeOfBend.Left))
				{
					_ridgeArcOutside.Radius = GetRidgeRadius(_insertAngle, shapeOfPassLower.Left.Distance(shapeOfBend.Left));
					_ridgeArcOutside.Vector = shapeOfPassLower.Vector;
					_ridgeArcOutside.Center = (shapeOfPassLower.Left - (_ridgeArcOutside.Vector * _ridgeArcOutside.Radius));
					_ridgeArcOutside.StartAngle = 0;
				}
				else
				{
					_ridgeArcOutside.Radius = GetRidgeRadius(_insertAngle, shapeOfPassUpper.Left.Distance(shapeOfBend.Left));
					Matrix _tempShiftMatrix = Matrix.RotationV(-shapeOfPassLower.YVector, (180.0 - _insertAngle));
					_ridgeArcOutside.Vector = shapeOfPassLower.Vector * _tempShiftMatrix;
					_ridgeArcOutside.Center = (shapeOfPassUpper.Left - (_ridgeArcOutside.Vector * _ridgeArcOutside.Radius));
					_ridgeArcOutside.StartAngle = 360.0 - _ridgeArcOutside.SweepAngle;
				}
			}

			// A requested radius is applied only when it is positive and smaller than the computed
			// one. Otherwise the full ridge arc is kept.
			if ((0 < curveRadius) && (curveRadius < System.Math.Abs(_ridgeArcOutside.Radius)))
			{
				// 曲率半径の変更
				if (_ridgeArcOutside.Radius < 0)
				{
					// The requested radius takes the computed radius's sign, so a negative arc
					// stays negative.
					curveRadius = -curveRadius;
				}

				// 中心座標、法線ベクトルの変更
				double _sweepCos = Angle.ToRadian(_ridgeArcOutside.SweepAngle * 0.5);
				double _workReduis = _ridgeArcOutside.Radius;
				double _workInterval = _workReduis / System.Math.Cos(_sweepCos);
				// center-new centerの距離を求め、その移動量の角度から中心座標のみを求める
				_workInterval = _workInterval - (curveRadius / System.Math.Cos(_sweepCos));

				// 半径を保存　※中心座標、法線ベクトルを変更した後に変更しないと移動量の半径が狂ってしまう
				_ridgeArcOutside.Radius = curveRadius;

				if (0 < curveRadius)
				{
					// Moves the center toward the arc midpoint, along the normalized
					// Center-to-Middle direction, so the smaller arc keeps the same bisector.
					Math.Point _upperDif = (_ridgeArcOutside.Middle - _ridgeArcOutside.Center);
					Math.Point _unitUpperDif = _upperDif.UnitVector();
					Math.Point _moveDir = _unitUpperDif * _workInterval;
					_ridgeArcOutside.Center += _moveDir;
				}
				else
				{
					// For a negative radius the same move is applied with the opposite sign.
					Math.Point _lowerDif = (_ridgeArcOutside.Middle - _ridgeArcOutside.Center);
					Math.Point _unitLowerDif = _lowerDif.UnitVector();
					Math.Point _moveDir = _unitLowerDif * _workInterval;
					_ridgeArcOutside.Center -= _moveDir;
				}
			}

			return _ridgeArcOutside;
		}

		/// <summary>
		/// 2分割エルボの作成（継ぎ手の実形状から縮小しない）
		/// </summary>
		/// <param name="mesh">メッシュ</param>
		/// <param name="divideSetting">分割設定</param>
		/// <param name="vertical">垂直系のエルボか？</param>
		/// <param name="shapeOfLower">継ぎ手の下部の形状</param>
		/// <param name="shapeOfUpper">継ぎ手の上部の形状</param>
		/// <param name="radiusOfInside">継ぎ手の外周部の内径</param>
		/// <param name="radiusOfOutside">継ぎ手の内周部の内径</param>
		/// <param name="straight1">一つ目の直進部長</param>
		/// <param name="straight2">二つ目の直進部長</param>
		/// <param name="ridgeArcOutside">リブ長？</param>
		/// <param name="ridgeArcOutSidePoints">外周部のエルボジョイントの天面が通るパスの点郡</param>
		private static void AddMeshElbow_Detail(Math.Mesh mesh, DivideSetting divideSetting, bool vertical, Math.Rectangle shapeOfLower, Math.Rectangle shapeOfUpper, double radiusOfInside, double radiusOfOutside, double straight1, double straight2, ref Math.Arc ridgeArcOutside, ref PointArray ridgeArcOutSidePoints)
		{
			// 1
			//直進成分
			Math.Rectangle _shapeOfLower = shapeOfLower;
			// Pushes the lower end forward and the upper end back along their normals by the
			// straight lengths, in the same way as the pass helpers.
			Math.Point _strait1 = (_shapeOfLower.Normal * straight1);
			_shapeOfLower.Center += _strait1;
			// 2
			//直進成分
			Math.Rectangle _shapeOfUpper = shapeOfUpper;
			Math.Point _strait2 = (_shapeOfUpper.Normal * straight2);
			_shapeOfUpper.Center -= _strait2;

			int _shiftH = 0;
			int _shiftW = 0;
			Math.Line _crossPoint = new Math.Line();
			Math.Point _lengthVectorE = _shapeOfUpper.Center - _shapeOfUpper.Normal;
			Math.Point _lengthVectorS = _shapeOfLower.Center + _shapeOfLower.Normal;
			// Intersects the axis lines of the two ends. S lies on the lower line and E on the
			// upper one. If they do not cross, the method adds nothing to the mesh.
			bool _crossFlag = Math.Line.GetCrossPoint(_shapeOfLower.Center, _lengthVectorS, _shapeOfUpper.Center, _lengthVectorE, ref _crossPoint);
			if (_crossFlag)
			{
				// The distances from each end to the crossing become the lower and upper
				// deflections of the bend.
				double _lowerDif = _crossPoint.S.Distance(_shapeOfLower.Center);
				double _upperDif = _crossPoint.E.Distance(_shapeOfUpper.Center);
				double _theta = -(shapeOfLower.Normal.Angle(shapeOfUpper.Normal));
				Math.Point _normal = shapeOfLower.YVector;
				Math.Point _limitDif = shapeOfUpper.Center - shapeOfLower.Center;
				// The straight lengths passed here are 0 because both ends were already offset
				// above. The YVector offset comes from Math.Point.Valvavan of the center
				// difference and the lower YVector.
				Math.Rectangle _shapeOfBend = GetShapeOfBend(_shapeOfLower, _shapeOfUpper, Math.Point.Valvavan(_limitDif, _normal), _theta, _lowerDif, _upperDif, 0, 0);
				double _realTheta;
				// The sign of Math.Point.Valvavan between the upper Normal and the lower Vector
				// decides whether the measured angle is negated.
				if (Math.Point.Valvavan(shapeOfUpper.Normal, shapeOfLower.Vector) < 0)
				{
					_realTheta = -_theta;
				}
				else
				{
					_realTheta = _theta;
				}

				double _insertAngle = _realTheta;
				// A negative angle is turned positive, and the Vector of all five rectangles is
				// reversed. The next call therefore always gets a non-negative angle with the turn
				// mirrored.
				if (_realTheta < 0)
				{
					_insertAngle = -_realTheta;
					shapeOfLower.Vector = -shapeOfLower.Vector;
					_shapeOfLower.Vector = -_shapeOfLower.Vector;
					_shapeOfBend.Vector = -_shapeOfBend.Vector;
					_shapeOfUpper.Vector = -_shapeOfUpper.Vector;
					shapeOfUpper.Vector = -shapeOfUpper.Vector;
				}
				// Both shift counters start at 0 and are passed by ref, and Common flags are
				// passed for both ends. The arc and point outputs are filled through the ref
				// parameters.
				AddMeshElbow_Detail(mesh, divideSetting, ref _shiftH, ref _shiftW, ElbowTypeFlag.Common, ElbowTypeFlag.Common, _insertAngle, shapeOfLower, _shapeOfLower, _shapeOfBend, _shapeOfUpper, shapeOfUpper, radiusOfInside, radiusOfOutside, true, true, ref ridgeArcOutside, ref ridgeArcOutSidePoints);
			}
		}
	}
}
