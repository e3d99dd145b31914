/*
 * Reduces a duct joint with one start face and two branch faces to section sizes, split widths,
 * branch offsets and a horizontal flag that IsEquals compares. SetParameter builds a frame from
 * the start face, snaps its Y axis to one of the start face's own axes, and measures both branch
 * centres in that frame. The constructor then orders the branches with
 * NormarizationBranch1Branch2, and after that exchanges width and height with
 * NormarizationHeightWidth. Clone fills an empty unit by Copy, so the normalized values carry over
 * without rereading a joint.
 */
using System;
using ValleLia.Math;
using Rectangle = ValleLia.Math.Rectangle;


namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// ダクト部材分岐=4ユニット
    /// </summary>
    public partial class FabricateDuctUnitOfSeparater4 : FabricateDuctUnit
    {
        /// <summary>
        /// An empty unit for Clone, which fills it by Copy.
        /// </summary>
        FabricateDuctUnitOfSeparater4()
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
        /// Split width for branch 1 from GetSplitWidth(2). It is exchanged with branch 2's value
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
        /// Split width for branch 2 from GetSplitWidth(3).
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
        public FabricateDuctUnitOfSeparater4(DuctJoint ductJoint)
            : base(ductJoint, true)
        {
            SetParameter(ductJoint);

            // Branch ordering runs before the width and height exchange, so it compares branch
            // sizes as read from the joint.
            NormarizationBranch1Branch2();
            NormarizationHeightWidth();
        }


        /// <summary>
        /// ２つのユニットが同一かどうかを返します
        /// </summary>
        /// <param name="unit">比較ユニット</param>
        /// <returns>同一ならTrue</returns>
        public override bool IsEquals(FabricateDuctUnit unit)
        {
            if (!IsEqualsData(unit))
            {
                return false;
            }

            var realUnit = unit as FabricateDuctUnitOfSeparater4;

            if (realUnit == null)
            {
                return false;
            }

            // The flag must match exactly; the doubles below are compared within Calc.IsNearValue
            // tolerance.
            if (isSeparateHorizon != realUnit.isSeparateHorizon)
            {
                return false;
            }

            // Start sizes, branch sizes, split widths and offsets are compared.
            if (Calc.IsNearValue(startWidth, realUnit.startWidth) &&
                Calc.IsNearValue(startHeight, realUnit.startHeight) &&
                Calc.IsNearValue(branch1Width, realUnit.branch1Width) &&
                Calc.IsNearValue(branch1Height, realUnit.branch1Height) &&
                Calc.IsNearValue(branch1SeparateWidth, realUnit.branch1SeparateWidth) &&
                Calc.IsNearValue(branch2Width, realUnit.branch2Width) &&
                Calc.IsNearValue(branch2Height, realUnit.branch2Height) &&
                Calc.IsNearValue(branch2SeparateWidth, realUnit.branch2SeparateWidth) &&
                Calc.IsNearValue(branch1OffsetX, realUnit.branch1OffsetX) &&
                Calc.IsNearValue(branch1OffsetY, realUnit.branch1OffsetY) &&
                Calc.IsNearValue(branch1OffsetZ, realUnit.branch1OffsetZ) &&
                Calc.IsNearValue(branch2OffsetX, realUnit.branch2OffsetX) &&
                Calc.IsNearValue(branch2OffsetY, realUnit.branch2OffsetY) &&
                Calc.IsNearValue(branch2OffsetZ, realUnit.branch2OffsetZ)
                )
            {
                // All listed pairs must be near equal; any single mismatch falls through to false.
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
            // The base part is always copied. The fields are copied only when ditem is also this
            // unit type.
            base.Copy(ditem);

            var realUnit = ditem as FabricateDuctUnitOfSeparater4;

            if (realUnit != null)
            {
                startWidth = realUnit.startWidth;
                startHeight = realUnit.startHeight;
                branch1Width = realUnit.branch1Width;
                branch1Height = realUnit.branch1Height;
                branch1SeparateWidth = realUnit.branch1SeparateWidth;
                branch2Width = realUnit.branch2Width;
                branch2Height = realUnit.branch2Height;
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
            // The private constructor leaves the fields at their defaults, and Copy overwrites
            // them without rerunning SetParameter or normalization.
            var clone = new FabricateDuctUnitOfSeparater4();
            clone.Copy(this);

            return clone;
        }


        /// <summary>
        /// パラメータを設定します
        /// </summary>
        private void SetParameter(DuctJoint ductJoint)
        {
            //起点の断面情報
            var startRectangle = ductJoint.get_ChainedItem(1).GetRectangle();

            //分岐１の断面情報
            var branch1Rectangle = ductJoint.get_ChainedItem(2).GetRectangle();

            //分岐２の断面情報
            var branch2Rectangle = ductJoint.get_ChainedItem(3).GetRectangle();

            // Chained item 1 is taken as the start face and items 2 and 3 as the branches.
            startWidth = startRectangle.Width;
            startHeight = startRectangle.Height;

            branch1Width = branch1Rectangle.Width;
            branch1Height = branch1Rectangle.Height;

            branch2Width = branch2Rectangle.Width;
            branch2Height = branch2Rectangle.Height;

            var xVector = -startRectangle.Normal;
            // Y(ダクトの幅Width)方向ベクトルの算出
            var crossVector = Point.Cross(-startRectangle.Normal, (branch2Rectangle.Center - branch1Rectangle.Center));
            // This first estimate of y is perpendicular to both x and the line from branch 1's
            // centre to branch 2's centre. It is replaced below by a start-face axis.
            var yVector = crossVector.UnitVector();

            // 起点ベクトルを基準に上方向ベクトル確認
            var vectorY = startRectangle.YVector;

            // Point.Valvavan values of the estimate against the start face's YVector and Vector;
            // their magnitudes decide which axis y becomes.
            double valvavanNormalY = Point.Valvavan(yVector, vectorY);
            double valvavanNormal = Point.Valvavan(yVector, startRectangle.Vector);

            // y is snapped to whichever start-face axis, YVector or Vector, it lies closer to,
            // with the sign chosen to agree. Example: a valvavan product of -0.9 with YVector and 0.1
            // with Vector gives the reversed YVector.
            if (System.Math.Abs(valvavanNormalY) > System.Math.Abs(valvavanNormal))
            {
                yVector = startRectangle.YVector;
                if (valvavanNormalY < 0)
                    yVector.Reverse();
            }
            else
            {
                // On a tie in magnitude, the else branch takes Vector.
                yVector = startRectangle.Vector;
                if (valvavanNormal < 0)
                    yVector.Reverse();
            }

            // z = y × x completes the frame. OffsetY is then measured against zVector and OffsetZ
            // against yVector.
            var zVector = Point.Cross(yVector, xVector);
            zVector = zVector.UnitVector();

            {
                //分岐１のオフセット
                var vector = branch1Rectangle.Center - startRectangle.Center;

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
            isSeparateHorizon = (bool)ductJoint.get_Data(4);

            //分岐幅
            branch1SeparateWidth = ductJoint.GetSplitWidth(2);
            // Here the split widths are only stored and compared; they enter no radius
            // calculation.
            branch2SeparateWidth = ductJoint.GetSplitWidth(3);

            GC.KeepAlive(this);
        }


        /// <summary>
        /// 順番を正規化します
        /// </summary>
        private void Normarization()
        {
            NormarizationBranch1Branch2();
            NormarizationHeightWidth();
        }


		/// <summary>
		/// 分岐１と分岐２は太い方が分岐１となるようにします
		/// </summary>
		private void NormarizationBranch1Branch2()
		{
			// The first pair that differs beyond tolerance decides, in the order width, height, X
			// offset. The branch with the larger X offset becomes branch 1. If all three match,
			// the Z and Y checks below decide.
			var isNormarize = false;

			if (!Calc.IsNearValue(branch1Width, branch2Width))
			{
				isNormarize = branch1Width < branch2Width;
			}
			else if (!Calc.IsNearValue(branch1Height, branch2Height))
			{
				isNormarize = branch1Height < branch2Height;
			}
			else if (!Calc.IsNearValue(branch1OffsetX, branch2OffsetX))
			{
				isNormarize = branch1OffsetX < branch2OffsetX;
			}
			else
			{
				// The branches swap when branch 1's Z is clearly negative, or near zero while
				// branch 2's Z is clearly negative.
				if ((!Calc.IsNearZero(branch1OffsetZ) && branch1OffsetZ < 0) ||
					(Calc.IsNearZero(branch1OffsetZ) && !Calc.IsNearZero(branch2OffsetZ) && branch2OffsetZ < 0))
				{
					isNormarize = true;
				}
				// When both Z offsets are near zero, the branch with the smaller absolute Y
				// becomes branch 1. This check can set the swap but never clears one set just
				// above. Example: Y1 = -80 and Y2 = 30 swap, and after the negation below branch 1
				// has Y = -30 and branch 2 has Y = 80.
				if (Calc.IsNearZero(branch1OffsetZ) && Calc.IsNearZero(branch2OffsetZ))
				{
					if (System.Math.Abs(branch1OffsetY) > System.Math.Abs(branch2OffsetY))
					{
						isNormarize = true;
					}
				}
			}


            if (isNormarize)
			{
				// Every per-branch field is exchanged; the start sizes and the flag stay as they
				// are.
				Calc.Swap(ref branch1Width, ref branch2Width);
				Calc.Swap(ref branch1Height, ref branch2Height);
				Calc.Swap(ref branch1SeparateWidth, ref branch2SeparateWidth);
				Calc.Swap(ref branch1OffsetX, ref branch2OffsetX);
				Calc.Swap(ref branch1OffsetY, ref branch2OffsetY);
				Calc.Swap(ref branch1OffsetZ, ref branch2OffsetZ);

				// Both branches' Y and Z are negated, a half turn about X, applied after the
				// exchange.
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
            // && binds tighter than ||. The swap runs when the start is taller than wide, or when
            // width and height are near equal and the flag is false. After this step, a square
            // start therefore always carries a true flag. Example: a 400 by 400 start with the
            // flag false swaps, which changes nothing visible, and the flag becomes true.
            if (startWidth < startHeight || Calc.IsNearValue(startWidth, startHeight) && !isSeparateHorizon)
            {
                Calc.Swap<double>(ref startWidth, ref startHeight);

                Calc.Swap<double>(ref branch1Width, ref branch1Height);

                Calc.Swap<double>(ref branch2Width, ref branch2Height);

                // Only the section sizes and the flag change here; the offsets are left as they
                // are.
                var reversed = (byte)(!isSeparateHorizon ? 1 : 0);
                isSeparateHorizon = reversed != 0;
            }
        }
    }
}
