/*
 * Reduces a duct joint with one start face and two branch faces to section sizes, inside bend
 * radii, branch offsets and a type string that IsEquals compares. The public constructor reads the
 * joint in SetParameter and then calls NormarizationStartEnd, which only orders the two branches.
 * Nothing here exchanges width and height, so the start keeps the sizes read from the joint. Clone
 * makes an empty unit through the private constructor and fills it by Copy, so the normalized
 * values carry over without rereading a joint.
 */
using System;
using ValleLia.Math;
using Rectangle = ValleLia.Math.Rectangle;


namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// ダクト部材分岐=3ユニット
    /// </summary>
    public partial class FabricateDuctUnitOfSeparater3 : FabricateDuctUnit
    {
        /// <summary>
        /// An empty unit for Clone, which fills it by Copy.
        /// </summary>
        FabricateDuctUnitOfSeparater3()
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
        /// 分岐１の内側曲がり半径
        /// </summary>
        private double branch1InsideCurveRadius;


        /// <summary>
        /// 分岐２の幅
        /// </summary>
        private double branch2Width;


        /// <summary>
        /// 分岐２の高さ
        /// </summary>
        private double branch2Height;


        /// <summary>
        /// 分岐２の内側曲がり半径
        /// </summary>
        private double branch2InsideCurveRadius;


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
        /// タイプ
        /// </summary>
        private string elbowType;


        /// <summary>
        /// 初期化付きコンストラクタ
        /// </summary>
        /// <param name="ductJoint">ダクトジョイント</param>
        public FabricateDuctUnitOfSeparater3(DuctJoint ductJoint)
            : base(ductJoint, true)
        {
            // The parameters must be read first, because the ordering step only compares and swaps
            // stored fields.
            SetParameter(ductJoint);

            NormarizationStartEnd();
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

            var realUnit = unit as FabricateDuctUnitOfSeparater3;

            if (realUnit == null)
            {
                return false;
            }

            // The type strings must match exactly before any size is checked.
            if (elbowType != realUnit.elbowType)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Start width and height, branch sizes and offsets are part of this comparison.
            if (Calc.IsNearValue(startWidth, realUnit.startWidth) &&
                Calc.IsNearValue(startHeight, realUnit.startHeight) &&
                Calc.IsNearValue(branch1Width, realUnit.branch1Width) &&
                Calc.IsNearValue(branch1Height, realUnit.branch1Height) &&
                Calc.IsNearValue(branch2Width, realUnit.branch2Width) &&
                Calc.IsNearValue(branch2Height, realUnit.branch2Height) &&
                Calc.IsNearValue(branch1OffsetX, realUnit.branch1OffsetX) &&
                Calc.IsNearValue(branch1OffsetY, realUnit.branch1OffsetY) &&
                Calc.IsNearValue(branch1OffsetZ, realUnit.branch1OffsetZ) &&
                Calc.IsNearValue(branch2OffsetX, realUnit.branch2OffsetX) &&
                Calc.IsNearValue(branch2OffsetY, realUnit.branch2OffsetY) &&
                Calc.IsNearValue(branch2OffsetZ, realUnit.branch2OffsetZ))
            {
                // The inside radii matter only when the type string does not start with 'L'. For a
                // type starting with 'L', units that match in sizes and offsets are equal whatever
                // their radii.
                if (elbowType[0] != 'L')
                {
                    if (!Calc.IsNearValue(branch1InsideCurveRadius, realUnit.branch1InsideCurveRadius) ||
                        !Calc.IsNearValue(branch2InsideCurveRadius, realUnit.branch2InsideCurveRadius))
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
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

            var realUnit = ditem as FabricateDuctUnitOfSeparater3;

            if (realUnit != null)
            {
                startWidth = realUnit.startWidth;
                startHeight = realUnit.startHeight;
                branch1Width = realUnit.branch1Width;
                branch1Height = realUnit.branch1Height;
                branch1InsideCurveRadius = realUnit.branch1InsideCurveRadius;
                branch2Width = realUnit.branch2Width;
                branch2Height = realUnit.branch2Height;
                branch2InsideCurveRadius = realUnit.branch2InsideCurveRadius;
                branch1OffsetX = realUnit.branch1OffsetX;
                branch1OffsetY = realUnit.branch1OffsetY;
                branch1OffsetZ = realUnit.branch1OffsetZ;
                branch2OffsetX = realUnit.branch2OffsetX;
                branch2OffsetY = realUnit.branch2OffsetY;
                branch2OffsetZ = realUnit.branch2OffsetZ;
                elbowType = realUnit.elbowType;
            }
        }


        /// <summary>
        /// クローンを作成します
        /// </summary>
        /// <returns>クローン</returns>
        public override FabricateDuctUnit Clone()
        {
            // Fields start at their defaults and Copy overwrites them, so SetParameter and
            // ordering do not run again.
            var clone = new FabricateDuctUnitOfSeparater3();
            clone.Copy(this);

            return clone;
        }


        /// <summary>
        /// パラメータを設定します
        /// </summary>
        private void SetParameter(DuctJoint ductJoint)
        {
            //起点の断面情報
            var startRectangle = ductJoint.get_ChainedItem(3).GetRectangle();

            //分岐１の断面情報
            var branch1Rectangle = ductJoint.get_ChainedItem(1).GetRectangle();

            //分岐２の断面情報
            var branch2Rectangle = ductJoint.get_ChainedItem(2).GetRectangle();

            // The rectangles above take chained item 3 as the start and items 1 and 2 as branches.
            // The type string comes from data item 0.
            elbowType = (string)ductJoint.get_Data(0);

            var branch1 = (double)ductJoint.get_Data(4);
            var curveRadius = (double)ductJoint.get_Data(2);
            // Each inside radius is capped by its own data item, and a zero or larger radius is
            // replaced by the cap. Example: data 2 = 0 with data 4 = 150 gives 150, and data 2 =
            // 100 keeps 100.
            if (curveRadius == 0 || (curveRadius > branch1))
            {
                this.branch1InsideCurveRadius = branch1;
            }
            else
            {
                this.branch1InsideCurveRadius = (double)ductJoint.get_Data(2);
            }

            var branch2 = (double)ductJoint.get_Data(5);
            var curveRadius2 = (double)ductJoint.get_Data(3);
            // Branch 2 uses the same rule, with data 3 as the radius and data 5 as the cap.
            if (curveRadius2 == 0 || (curveRadius2 > branch2))
            {
                this.branch2InsideCurveRadius = branch2;
            }
            else
            {
                this.branch2InsideCurveRadius = (double)ductJoint.get_Data(3);
            }

            startWidth = startRectangle.Width;
            startHeight = startRectangle.Height;
            branch1Width = branch1Rectangle.Width;
            branch1Height = branch1Rectangle.Height;
            branch2Width = branch2Rectangle.Width;
            branch2Height = branch2Rectangle.Height;

            // x is the reversed start normal, y is the unit cross product of x and the branch 1
            // normal, and z = y × x. Both branches are measured in this frame.
            var xVector = -startRectangle.Normal;
            var yVector = Point.Cross(xVector, branch1Rectangle.Normal);
            yVector = yVector.UnitVector();
            var zVector = Point.Cross(yVector, xVector);
            zVector = zVector.UnitVector();

            {
                //分岐１のオフセット
                var vector = branch1Rectangle.Center - startRectangle.Center;

                // OffsetY is measured against zVector and OffsetZ against yVector, the same
                // pairing the two-branch unit uses.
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

            GC.KeepAlive(this);
        }


        /// <summary>
        /// 順番を正規化します
        /// </summary>
        private void Normarization()
        {
            NormarizationStartEnd();
        }


        /// <summary>
        /// 分岐１と分岐２は太い方が分岐１となるようにします
        /// </summary>
        private void NormarizationStartEnd()
        {
            // The first pair that differs beyond tolerance decides, in the order width, height,
            // inside radius. If all match, the branches swap when branch 1's Z is clearly
            // negative, or near zero while branch 2's Z is clearly negative. Example: equal widths
            // with heights 250 and 300 swap, so branch 1 ends with height 300.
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
            else if ((!Calc.IsNearZero(branch1OffsetZ) && branch1OffsetZ < 0) ||
                (Calc.IsNearZero(branch1OffsetZ) && !Calc.IsNearZero(branch2OffsetZ) && branch2OffsetZ < 0))
            {
                isNormarize = true;
            }

            if (isNormarize)
            {
                // The swap covers every per-branch field of this unit: sizes, inside radius and
                // the three offsets. The type string and start sizes stay put.
                Calc.Swap(ref branch1Width, ref branch2Width);
                Calc.Swap(ref branch1Height, ref branch2Height);
                Calc.Swap(ref branch1InsideCurveRadius, ref branch2InsideCurveRadius);
                Calc.Swap(ref branch1OffsetX, ref branch2OffsetX);
                Calc.Swap(ref branch1OffsetY, ref branch2OffsetY);
                Calc.Swap(ref branch1OffsetZ, ref branch2OffsetZ);

                // Both branches' Y and Z are negated, a half turn about X. Example: branch 1
                // arriving with (Y, Z) = (20, -60) leaves as (-20, 60).
                branch1OffsetY *= -1;
                branch1OffsetZ *= -1;

                branch2OffsetY *= -1;
                branch2OffsetZ *= -1;
            }
        }
    }
}
