/*
 * Reduces a duct joint with one start face and two branch faces to numbers that IsEquals can
 * compare: section sizes, bend angles, inside and outside bend radii, split widths, branch offsets
 * and a horizontal flag. The public constructor first reads the joint in SetParameter and then
 * calls Normarization. Normarization reorders the branches by size, exchanges axes when the start
 * is taller than wide, and flips signs so that branch 1 sits on the positive Z side. Clone skips
 * both steps: it makes an empty unit through the private constructor and fills it by Copy, so the
 * clone carries values that are already normalized.
 */
using System;
using ValleLia.Math;
using Rectangle = ValleLia.Math.Rectangle;


namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// ダクト部材分岐=2ユニット
	/// </summary>
	public partial class FabricateDuctUnitOfSeparater2 : FabricateDuctUnit
	{
        /// <summary>
        /// An empty unit for Clone, which fills it by Copy.
        /// </summary>
        FabricateDuctUnitOfSeparater2()
        {
        }

        /// <summary>
        /// 起点の幅
        /// </summary>
        private double startWidth;


        /// <summary>
        /// 起点の高さ
        /// </summary>
        private double startHeight;


        /// <summary>
        /// 分岐１の幅
        /// </summary>
        private double branch1Width;


		/// <summary>
		/// 分岐１の高さ
		/// </summary>
		private double branch1Height;


        /// <summary>
        /// 分岐１の折れ曲がり角度
        /// </summary>
        private double branch1Angle;


		/// <summary>
		/// 分岐１の内側曲がり半径
		/// </summary>
		private double branch1InsideCurveRadius;


		/// <summary>
		/// 分岐１の外側曲がり半径
		/// </summary>
		private double branch1OutsideCurveRadius;


        /// <summary>
        /// Split width for branch 1, taken from ductJoint.GetSplitWidth(2). It can feed
        /// separateWidth and so the outside radius limits in SetParameter. It moves to branch 2
        /// when the branches are reordered.
        /// </summary>
        private double branch1SeparateWidth;


        /// <summary>
        /// 分岐２の幅
        /// </summary>
        private double branch2Width;


		/// <summary>
		/// 分岐２の高さ
		/// </summary>
		private double branch2Height;


        /// <summary>
        /// 分岐２の折れ曲がり角度
        /// </summary>
        private double branch2Angle;


		/// <summary>
		/// 分岐２の内側曲がり半径
		/// </summary>
		private double branch2InsideCurveRadius;


		/// <summary>
		/// 分岐２の外側曲がり半径
		/// </summary>
		private double branch2OutsideCurveRadius;


        /// <summary>
        /// Split width for branch 2, taken from ductJoint.GetSplitWidth(3). It can feed
        /// separateHeight in SetParameter and is exchanged with branch1SeparateWidth by
        /// NormarizationStartEnd.
        /// </summary>
        private double branch2SeparateWidth;


		/// <summary>
		/// 分岐１のオフセットＸ
		/// </summary>
		private double branch1OffsetX;


		/// <summary>
		/// 分岐１のオフセットＹ
		/// </summary>
		private double branch1OffsetY;


		/// <summary>
		/// 分岐１のオフセットＺ
		/// </summary>
		private double branch1OffsetZ;


		/// <summary>
		/// 分岐２のオフセットＸ
		/// </summary>
		private double branch2OffsetX;


		/// <summary>
		/// 分岐２のオフセットＹ
		/// </summary>
		private double branch2OffsetY;


		/// <summary>
		/// 分岐２のオフセットＺ
		/// </summary>
		private double branch2OffsetZ;


		/// <summary>
		/// 水平か垂直か（水平＝true／垂直＝false）
		/// </summary>
		private bool isSeparateHorizon;


        /// <summary>
        /// 初期化付きコンストラクタ
        /// </summary>
        /// <param name="ductJoint">ダクトジョイント</param>
        public FabricateDuctUnitOfSeparater2(DuctJoint ductJoint)
            : base(ductJoint, true)
        {
            // The fields must be filled before normalization, because Normarization only reorders
            // and re-signs values that are already stored.
            SetParameter(ductJoint);

            // After this call the fields hold the normalized form that IsEquals compares.
            Normarization();
        }


        /// <summary>
        /// ２つのユニットが同一かどうかを返します
        /// </summary>
        /// <param name="unit">比較ユニット</param>
        /// <returns>同一ならTrue</returns>
        public override bool IsEquals(FabricateDuctUnit unit)
        {
            // The base comparison runs first, and only when it passes are this unit's own fields
            // checked.
            if (!IsEqualsData(unit))
            {
                return false;
            }

            // A unit of any other concrete type gives null here and so counts as different.
            var realUnit = unit as FabricateDuctUnitOfSeparater2;

            if (realUnit == null)
            {
                return false;
            }

            // The flag must match exactly, while every double below is compared with
            // Calc.IsNearValue tolerance.
            if (isSeparateHorizon != realUnit.isSeparateHorizon)
            {
                return false;
            }

            // Inside and outside curve radii are both part of this comparison.
            if (Calc.IsNearValue(startWidth, realUnit.startWidth) &&
                Calc.IsNearValue(startHeight, realUnit.startHeight) &&
                Calc.IsNearValue(branch1Width, realUnit.branch1Width) &&
                Calc.IsNearValue(branch1Height, realUnit.branch1Height) &&
                Calc.IsNearValue(branch1Angle, realUnit.branch1Angle) &&
				Calc.IsNearValue(branch1InsideCurveRadius, realUnit.branch1InsideCurveRadius) &&
				Calc.IsNearValue(branch1OutsideCurveRadius, realUnit.branch1OutsideCurveRadius) &&
                Calc.IsNearValue(branch1SeparateWidth, realUnit.branch1SeparateWidth) &&
                Calc.IsNearValue(branch2Width, realUnit.branch2Width) &&
                Calc.IsNearValue(branch2Height, realUnit.branch2Height) &&
                Calc.IsNearValue(branch2Angle, realUnit.branch2Angle) &&
				Calc.IsNearValue(branch2InsideCurveRadius, realUnit.branch2InsideCurveRadius) &&
				Calc.IsNearValue(branch2OutsideCurveRadius, realUnit.branch2OutsideCurveRadius) &&
                Calc.IsNearValue(branch2SeparateWidth, realUnit.branch2SeparateWidth) &&
                Calc.IsNearValue(branch1OffsetX, realUnit.branch1OffsetX) &&
                Calc.IsNearValue(branch1OffsetY, realUnit.branch1OffsetY) &&
                Calc.IsNearValue(branch1OffsetZ, realUnit.branch1OffsetZ) &&
                Calc.IsNearValue(branch2OffsetX, realUnit.branch2OffsetX) &&
                Calc.IsNearValue(branch2OffsetY, realUnit.branch2OffsetY) &&
                Calc.IsNearValue(branch2OffsetZ, realUnit.branch2OffsetZ)
                )
            {
                // Every listed pair must be near equal; a single mismatch falls through to return
                // false.
                return true;
            }

            GC.KeepAlive(this);
            return false;
        }


        /// <summary>
        /// 指定したユニットをコピーします
        /// </summary>
        /// <param name="ditem">コピーユニット</param>
        public override void Copy(FabricateDuctUnit ditem)
        {
            // The base part is always copied. The fields below are copied only when ditem is also
            // a two-branch unit; otherwise they keep their current values.
            base.Copy(ditem);

            var realUnit = ditem as FabricateDuctUnitOfSeparater2;

            if (realUnit != null)
            {
                startWidth = realUnit.startWidth;
                startHeight = realUnit.startHeight;
                branch1Width = realUnit.branch1Width;
                branch1Height = realUnit.branch1Height;
                branch1Angle = realUnit.branch1Angle;
                branch1InsideCurveRadius = realUnit.branch1InsideCurveRadius;
                branch1OutsideCurveRadius = realUnit.branch1OutsideCurveRadius;
                branch1SeparateWidth = realUnit.branch1SeparateWidth;
                branch2Width = realUnit.branch2Width;
                branch2Height = realUnit.branch2Height;
                branch2Angle = realUnit.branch2Angle;
                branch2InsideCurveRadius = realUnit.branch2InsideCurveRadius;
                branch2OutsideCurveRadius = realUnit.branch2OutsideCurveRadius;
                branch2SeparateWidth = realUnit.branch2SeparateWidth;
                branch1OffsetX = realUnit.branch1OffsetX;
                branch1OffsetY = realUnit.branch1OffsetY;
                branch1OffsetZ = realUnit.branch1OffsetZ;
                branch2OffsetX = realUnit.branch2OffsetX;
                branch2OffsetY = realUnit.branch2OffsetY;
                branch2OffsetZ = realUnit.branch2OffsetZ;
                isSeparateHorizon = realUnit.isSeparateHorizon;
            }
        }


        /// <summary>
        /// クローンを作成します
        /// </summary>
        /// <returns>クローン</returns>
        public override FabricateDuctUnit Clone()
        {
            // The private constructor leaves every field at its default and Copy overwrites them,
            // so SetParameter and Normarization do not run again for the clone.
            var clone = new FabricateDuctUnitOfSeparater2();
            clone.Copy(this);

            return clone;
        }


        /// <summary>
        /// パラメータを設定します
        /// </summary>
        private void SetParameter(DuctJoint ductJoint)
        {
            //起点の断面情報
            Rectangle startRectangle = ductJoint.get_ChainedItem(1).GetRectangle();

            //分岐１の断面情報
            Rectangle branch1Rectangle = ductJoint.get_ChainedItem(2).GetRectangle();

            //分岐２の断面情報
            Rectangle branch2Rectangle = ductJoint.get_ChainedItem(3).GetRectangle();

            // Chained item 1 is taken as the start face and items 2 and 3 as the branches. Sizes
            // are stored as read and may later be swapped by normalization.
            startWidth = startRectangle.Width;
            startHeight = startRectangle.Height;

            branch1Width = branch1Rectangle.Width;
            branch1Height = branch1Rectangle.Height;

            {   //分岐１
                var branch1Vector = -startRectangle.Normal;

                // The branch 1 bend angle is the angle between its face normal and the reversed
                // start normal.
                branch1Angle = branch1Rectangle.Normal.Angle(branch1Vector);
            }

            branch2Width = branch2Rectangle.Width;
            branch2Height = branch2Rectangle.Height;

            {   //分岐２
                var branch2Vector = -startRectangle.Normal;

                // Branch 2 is measured against the same reversed start normal as branch 1.
                branch2Angle = branch2Rectangle.Normal.Angle(branch2Vector);
            }

            ///曲がり半径
            branch1InsideCurveRadius = (double)ductJoint.get_Data(2);
			var maxHeightFromStart = (double)ductJoint.get_Data(10);
			// The branch 1 inside radius is capped by the smaller of data items 9 and 10, and a
			// zero or larger value is replaced by that cap. Example: data 2 = 0, data 9 = 150 and
			// data 10 = 200 give 150, while data 2 = 80 keeps 80.
			var heightFromStart = System.Math.Min((double)ductJoint.get_Data(9), maxHeightFromStart);
            if (branch1InsideCurveRadius == 0 || (branch1InsideCurveRadius > heightFromStart))
            {
				branch1InsideCurveRadius = heightFromStart;
            }

            ///曲がり半径
            branch2InsideCurveRadius = (double)ductJoint.get_Data(4);
			var maxWidthFromStart = (double)ductJoint.get_Data(12);
			var widthFromStart = System.Math.Min((double)ductJoint.get_Data(11), maxWidthFromStart);
			// For branch 2, only a zero radius is replaced by the smaller of data items 11 and 12;
			// a nonzero value is kept as read. Example: data 4 = 0, data 11 = 120 and data 12 = 90
			// give 90.
			if (branch2InsideCurveRadius == 0)
            {
				branch2InsideCurveRadius = widthFromStart;
			}

			//分岐位置の取得
			branch1SeparateWidth = ductJoint.GetSplitWidth(2);
            branch2SeparateWidth = ductJoint.GetSplitWidth(3);

            // Local frame: x is the reversed start normal, y is the unit cross product of x and
            // the branch 1 normal, and z = y × x. All offsets are therefore measured in a frame
            // fixed by the start face and branch 1.
            var xVector = -startRectangle.Normal;
            var yVector = Point.Cross(xVector, branch1Rectangle.Normal);
            yVector = yVector.UnitVector();
            var zVector = Point.Cross(yVector, xVector);
            zVector = zVector.UnitVector();

            {
                //分岐１のオフセット
                var vector = branch1Rectangle.Center - startRectangle.Center;

                // OffsetX is measured against xVector, but OffsetY is measured against zVector and
                // OffsetZ against yVector. The normalization steps swap and negate these stored
                // values.
                branch1OffsetX = Point.Valvavan(vector, xVector);
                branch1OffsetY = Point.Valvavan(vector, zVector);
                branch1OffsetZ = Point.Valvavan(vector, yVector);
            }

            {
                //分岐２のオフセット
                var vector = branch2Rectangle.Center - startRectangle.Center;

                branch2OffsetX = Point.Valvavan(vector, xVector);
                branch2OffsetY = Point.Valvavan(vector, zVector);
                branch2OffsetZ = Point.Valvavan(vector, yVector);
            }

            //水平分岐フラグ
            isSeparateHorizon = (bool)ductJoint.get_Data(13);
            // The flag is read here before NormarizationHeightWidth may invert it, so the separate
            // sizes below use the value from the joint.
            var isVerticalSeparate = isSeparateHorizon;

            var separateHeight = 0.0;
            var separateWidth = 0.0;

            // The outcome is the same in both orientations. With the flag true, separateWidth =
            // startWidth and separateHeight = branch2SeparateWidth. With it false, separateWidth =
            // branch1SeparateWidth and separateHeight = startHeight.
            if (startWidth < startHeight)
            {
                if (isVerticalSeparate)
                {
                    separateWidth = startWidth;
                    separateHeight = branch2SeparateWidth;
                }
                else
                {
                    separateWidth = branch1SeparateWidth;
                    separateHeight = startHeight;
                }
            }
            else 
            {
                separateWidth = branch1SeparateWidth;
                separateHeight = startHeight;
                if (isVerticalSeparate)
                {
                    separateWidth = startWidth;
                    separateHeight = branch2SeparateWidth;
                }
            }


			// 分岐１-起点方向への終了座標
			var heightForBranch1 = (double)ductJoint.get_Data(9);
			var height1 = branch1Rectangle.Width + heightForBranch1;
            var height2 = (double)ductJoint.get_Data(10) + separateWidth;
			var height3 = (double)branch1InsideCurveRadius;
            var height4 = System.Math.Max(branch1Rectangle.Width, separateWidth) + height3;

            // The limit for the branch 1 outside radius is the smallest of three sums. height3
            // uses the inside radius already capped above, so that cap must run first. Example:
            // branch width 200, data 9 = 100, data 10 = 120, separateWidth 250 and inside radius
            // 100 give 300, 370 and 350, so result1 = 300.
            var result1 = System.Math.Min(height1, height2);
            result1 = System.Math.Min(result1, height4);

            // 分岐の外側半径
            var branch2Length = (double)ductJoint.get_Data(11);
            var width1 = branch2Rectangle.Height + branch2Length;
            var width2 = (double)ductJoint.get_Data(12) + separateHeight;
            var width3 = (double)branch2InsideCurveRadius;
            var width4 = System.Math.Max(branch2Rectangle.Height, separateHeight) + width3;

			// Branch 2 follows the same pattern, using its rectangle height, data items 11 and 12,
			// separateHeight and the branch 2 inside radius.
			var result2 = System.Math.Min(width1, width2);
            result2 = System.Math.Min(result2, width4);

            // 曲がり半径
            var curveRadius = (double)ductJoint.get_Data(3);
            // A zero or too-large radius in data item 3 is replaced by result1; otherwise the item
            // is kept. With result1 = 300, data 3 = 0 or 400 gives 300, and data 3 = 250 gives
            // 250.
            if (curveRadius == 0 || (curveRadius > result1))
            {
                branch1OutsideCurveRadius = result1;
            }
            else
            {
                branch1OutsideCurveRadius = (double)ductJoint.get_Data(3);
            }

            // 曲がり半径
            var curveRadius2 = (double)ductJoint.get_Data(5);
            // Same rule for branch 2, using data item 5 and result2.
            if (curveRadius2 == 0 || (curveRadius2 > result2))
            {
                branch2OutsideCurveRadius = result2;
            }
            else
            {
                branch2OutsideCurveRadius = (double)ductJoint.get_Data(5);
            }
        }


        /// <summary>
        /// 順番を正規化します
        /// </summary>
        private void Normarization()
        {
			// Branches are ordered before the width and height exchange, so they are compared by
			// sizes as read from the joint. The sign check below sees the offsets after both
			// steps.
			NormarizationStartEnd();
			NormarizationHeightWidth();

			//分岐１が必ず上に来るように
			if (branch1OffsetZ < 0 || (Calc.IsNearZero(branch1OffsetZ) && branch1OffsetY < 0))
            {
                // If branch 1's Z is negative, or near zero with a negative Y, both branches' Y
                // and Z are negated, which is a half turn about X. Example: Z = -40 and Y = 10
                // become Z = 40 and Y = -10.
                branch1OffsetY *= -1;
                branch1OffsetZ *= -1;

                branch2OffsetY *= -1;
                branch2OffsetZ *= -1;
            }

        }


		/// <summary>
		/// 分岐１と分岐２は太い方が分岐１となるようにします
		/// </summary>
		private void NormarizationStartEnd()
		{
			// The first pair that differs beyond tolerance decides, in the order width, height,
			// inside radius, outside radius. If all of these match, the branches swap when branch
			// 1's Z is clearly negative, or near zero while branch 2's Z is clearly negative.
			// Example: widths 300 and 400 swap; equal widths with heights 200 and 250 also swap.
			var isNormarize = false;

			if (!Calc.IsNearValue(branch1Width, branch2Width))
			{
				isNormarize = branch1Width < branch2Width;
			}
			else if (!Calc.IsNearValue(branch1Height, branch2Height))
			{
				isNormarize = branch1Height < branch2Height;
			}
			else if (!Calc.IsNearValue(branch1InsideCurveRadius, branch2InsideCurveRadius))
			{
				isNormarize = branch1InsideCurveRadius < branch2InsideCurveRadius;
			}
			else if (!Calc.IsNearValue(branch1OutsideCurveRadius, branch2OutsideCurveRadius))
			{
				isNormarize = branch1OutsideCurveRadius < branch2OutsideCurveRadius;
			}
			else if ((!Calc.IsNearZero(branch1OffsetZ) && branch1OffsetZ < 0) ||
				(Calc.IsNearZero(branch1OffsetZ) && !Calc.IsNearZero(branch2OffsetZ) && branch2OffsetZ < 0))
			{
				isNormarize = true;
			}

			if (isNormarize)
			{
				// Every per-branch field is exchanged; the start sizes and the flag stay as they
				// are.
				Calc.Swap(ref branch1Width, ref branch2Width);
				Calc.Swap(ref branch1Height, ref branch2Height);
				Calc.Swap(ref branch1Angle, ref branch2Angle);
				Calc.Swap(ref branch1InsideCurveRadius, ref branch2InsideCurveRadius);
				Calc.Swap(ref branch1OutsideCurveRadius, ref branch2OutsideCurveRadius);
				Calc.Swap(ref branch1SeparateWidth, ref branch2SeparateWidth);
				Calc.Swap(ref branch1OffsetX, ref branch2OffsetX);
				Calc.Swap(ref branch1OffsetY, ref branch2OffsetY);
				Calc.Swap(ref branch1OffsetZ, ref branch2OffsetZ);

				// After the exchange, both branches' Y and Z are negated, a half turn about X.
				// Example: branch 1 arriving with (Y, Z) = (30, -50) leaves as (-30, 50).
				branch1OffsetY *= -1;
				branch1OffsetZ *= -1;

				branch2OffsetY *= -1;
				branch2OffsetZ *= -1;
			}
		}


        /// <summary>
        /// 高さと幅は幅の方が大きくなるように
        /// </summary>
        private void NormarizationHeightWidth()
        {
            // When the start is taller than wide, each section exchanges width and height and the
            // offsets exchange Y and Z; Z is then negated. This maps (Y, Z) to (Z, -Y), a quarter
            // turn about X. Example: Y = 50 and Z = 20 become Y = 20 and Z = -50.
            if (startWidth < startHeight)
            {
                Calc.Swap<double>(ref startWidth, ref startHeight);

                Calc.Swap<double>(ref branch1Width, ref branch1Height);

                Calc.Swap<double>(ref branch2Width, ref branch2Height);

                Calc.Swap<double>(ref branch1OffsetY, ref branch1OffsetZ);

                Calc.Swap<double>(ref branch2OffsetY, ref branch2OffsetZ);

                // The horizontal flag is inverted to follow the turned axes.
                var reversed = (byte)(!isSeparateHorizon ? 1 : 0);
                isSeparateHorizon = reversed != 0;

                branch1OffsetZ *= -1;
                branch2OffsetZ *= -1;
            }
        }
	}
}
