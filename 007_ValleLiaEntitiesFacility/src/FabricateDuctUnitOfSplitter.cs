/*
 * Reduces a four-port splitter DuctJoint to the sizes of its entry, exit and two branch ports,
 * plus separator widths and branch inside curve radii. It also holds the offsets of the exit and
 * branches from the entry center, measured in a local frame built from the entry port and branch
 * 1. The constructor reads chained items 1 to 4 and the joint's data values. It then runs one
 * normalization that may exchange the two branches. When it does, the Y and Z offsets of both
 * branches and of the exit are negated. IsEquals checks the base data, the type and then every
 * field within tolerance, and Clone fills an empty unit through Copy.
 */
using System;

using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Primitives;
using ValleLia.Forms;
using ValleLia.Drawing;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// スプリッタダクトの施工単位
    /// </summary>
    public partial class FabricateDuctUnitOfSplitter : FabricateDuctUnit
    {
        /// <summary>
        /// An empty unit for Clone, which fills it by Copy.
        /// </summary>
        FabricateDuctUnitOfSplitter()
        {
        }

        #region 継手の寸法パラメータ
        /// <summary>
        /// Entry and exit sizes are stored as read; normalization never changes them.
        /// </summary>
        private double startWidth;       // 入口の幅
        private double startHeight;      // 入口の高さ
        private double endWidth;         // 出口の幅
        private double endHeight;        // 出口の高さ
        /// <summary>
        /// Branch sizes come from chained items 3 and 4, but after normalization branch 1 is the
        /// larger branch by the ordering in NormarizationStartEnd.
        /// </summary>
        private double branch1Width;     // 分岐１入口の幅
        private double branch1Height;    // 分岐１入口の高さ
        private double branch1Angle;     // 分岐１の挿入角
        /// <summary>
        /// Data value 6 or 7, limited to the smaller of that branch's two cut radii; the third
        /// tie-breaker when ordering branches.
        /// </summary>
        private double branch1InsideCurveRadius;  // 分岐１入口開口部の内側円弧の半径 
        /// <summary>
        /// Taken from GetSplitWidth and exchanged together with its branch.
        /// </summary>
        private double branch1SeparateWidth;      // 仕切り板の幅 
        private double branch2Width;     // 分岐２入口の幅
        private double branch2Height;    // 分岐２入口の高さ
        private double branch2Angle;     // 分岐２の挿入角
        private double branch2InsideCurveRadius;  // 分岐２入口開口部の内側円弧の半径 
        private double branch2SeparateWidth;      // 仕切り板の幅 
        #endregion

        #region 接続寸法
        /// <summary>
        /// Exit center minus entry center, put through Point.Valvavan with the local x axis.
        /// </summary>
        private double length;            // スプリッタの長さ
        private double endOffsetY;        // 出口までのY方向寸法
        private double endOffsetZ;        // 出口までのZ方向寸法
        /// <summary>
        /// Branch port center minus entry center, each put through Point.Valvavan with an axis of
        /// the local frame; the Z values are the last tie-breaker for branch order, and Y and Z
        /// flip sign when branches are exchanged.
        /// </summary>
        private double branch1OffsetX;    // 分岐１開始までのX方向寸法
        private double branch1OffsetY;    // 分岐１開始までのY方向寸法
        private double branch1OffsetZ;    // 分岐１開始までのZ方向寸法
        private double branch2OffsetX;    // 分岐２開始までのX方向寸法
        private double branch2OffsetY;    // 分岐２開始までのY方向寸法
        private double branch2OffsetZ;    // 分岐２開始までのZ方向寸法
        #endregion

        #region コンストラクタ
        /// <summary>
        /// スプリッタダクトの施工単位を構成する
        /// </summary>
        /// <param name="ductJoint">スプリッタダクト</param>
        public FabricateDuctUnitOfSplitter(DuctJoint ductJoint) : base(ductJoint, true)
        {
            // 継手のパラメータを設定する
            this.SetParameter(ductJoint);
            // 正規化する
            this.NormarizationStartEnd();
        }
        #endregion

        #region publicメソッド
        /// <summary>
        /// 等しいか判定する
        /// </summary>
        /// <param name="unit">比較対象のスプリッタダクトの施工単位</param>
        /// <returns>等しければTrue</returns>
        public override bool IsEquals(FabricateDuctUnit unit)
        {
            // 型のみ寸法以外を判定する
            if (this.IsEqualsData(unit) == false) return (false);
            // 型判定
            FabricateDuctUnitOfSplitter uts = unit as FabricateDuctUnitOfSplitter;
            // A unit of another type never equals a splitter, even when the base data matched.
            if (uts == null) return (false);
            // 各パラメータを判定する
            if (Calc.IsNearValue(this.startWidth, uts.startWidth) == false) return (false);
            // Every dimension is compared with Calc.IsNearValue; after branch normalization,
            // splitters whose branches were connected in the opposite order can still match.
            if (Calc.IsNearValue(this.startHeight, uts.startHeight) == false) return (false);
            if (Calc.IsNearValue(this.endWidth, uts.endWidth) == false) return (false);
            if (Calc.IsNearValue(this.endHeight, uts.endHeight) == false) return (false);
            if (Calc.IsNearValue(this.branch1Width, uts.branch1Width) == false) return (false);
            if (Calc.IsNearValue(this.branch1Height, uts.branch1Height) == false) return (false);
            if (Calc.IsNearValue(this.branch1Angle, uts.branch1Angle) == false) return (false);
            if (Calc.IsNearValue(this.branch1InsideCurveRadius, uts.branch1InsideCurveRadius) == false) return (false);
            if (Calc.IsNearValue(this.branch1SeparateWidth, uts.branch1SeparateWidth) == false) return (false);
            if (Calc.IsNearValue(this.branch2Width, uts.branch2Width) == false) return (false);
            if (Calc.IsNearValue(this.branch2Height, uts.branch2Height) == false) return (false);
            if (Calc.IsNearValue(this.branch2Angle, uts.branch2Angle) == false) return (false);
            if (Calc.IsNearValue(this.branch2InsideCurveRadius, uts.branch2InsideCurveRadius) == false) return (false);
            if (Calc.IsNearValue(this.branch2SeparateWidth, uts.branch2SeparateWidth) == false) return (false);

            // Offsets are compared after the constructor's sign flips, so they match only when
            // both units ended with the same branch order.
            if (Calc.IsNearValue(this.length, uts.length) == false) return (false);
            if (Calc.IsNearValue(this.endOffsetY, uts.endOffsetY) == false) return (false);
            if (Calc.IsNearValue(this.endOffsetZ, uts.endOffsetZ) == false) return (false);
            if (Calc.IsNearValue(this.branch1OffsetX, uts.branch1OffsetX) == false) return (false);
            if (Calc.IsNearValue(this.branch1OffsetY, uts.branch1OffsetY) == false) return (false);
            if (Calc.IsNearValue(this.branch1OffsetZ, uts.branch1OffsetZ) == false) return (false);
            if (Calc.IsNearValue(this.branch2OffsetX, uts.branch2OffsetX) == false) return (false);
            if (Calc.IsNearValue(this.branch2OffsetY, uts.branch2OffsetY) == false) return (false);
            if (Calc.IsNearValue(this.branch2OffsetZ, uts.branch2OffsetZ) == false) return (false);
            // 同一の場合はTrueを返す
            return (true);
        }

        /// <summary>
        /// 複写する
        /// </summary>
        /// <param name="ditem">複写元の施工単位</param>
        public override void Copy(FabricateDuctUnit ditem)
        {
            // base.Copy runs first, so the shared data is taken even when ditem is another type;
            // the splitter fields then keep their current values.
            base.Copy(ditem);
            // スプリッタの施工単位にキャスト
            FabricateDuctUnitOfSplitter fsitem = ditem as FabricateDuctUnitOfSplitter;
            if (fsitem != null)
            {
                this.startWidth = fsitem.startWidth;
                this.startHeight = fsitem.startHeight;
                this.endWidth = fsitem.endWidth;
                this.endHeight = fsitem.endHeight;
                this.branch1Width = fsitem.branch1Width;
                this.branch1Height = fsitem.branch1Height;
                this.branch1Angle = fsitem.branch1Angle;
                this.branch1InsideCurveRadius = fsitem.branch1InsideCurveRadius;
                this.branch1SeparateWidth = fsitem.branch1SeparateWidth;
                this.branch2Width = fsitem.branch2Width;
                this.branch2Height = fsitem.branch2Height;
                this.branch2Angle = fsitem.branch2Angle;
                this.branch2InsideCurveRadius = fsitem.branch2InsideCurveRadius;
                this.branch2SeparateWidth = fsitem.branch2SeparateWidth;
                this.length = fsitem.length;
                this.endOffsetY = fsitem.endOffsetY;
                this.endOffsetZ = fsitem.endOffsetZ;
                this.branch1OffsetX = fsitem.branch1OffsetX;
                this.branch1OffsetY = fsitem.branch1OffsetY;
                this.branch1OffsetZ = fsitem.branch1OffsetZ;
                this.branch2OffsetX = fsitem.branch2OffsetX;
                this.branch2OffsetY = fsitem.branch2OffsetY;
                this.branch2OffsetZ = fsitem.branch2OffsetZ;
            }
        }

        /// <summary>
        /// クローンを作る
        /// </summary>
        /// <returns>クローン</returns>
        public override FabricateDuctUnit Clone()
        {
            // The empty constructor leaves every dimension at zero; all values come from Copy.
            FabricateDuctUnitOfSplitter that = new FabricateDuctUnitOfSplitter();
            that.Copy(this);
            return (that);
        }
        #endregion

        #region privateメソッド
        /// <summary>
        /// スプリッタの寸法パラメータを設定する
        /// </summary>
        /// <param name="ductJoint">スプリッタダクト</param>
        private void SetParameter(DuctJoint ductJoint)
        {
            // 各パラメータを設定する
            this.branch1SeparateWidth = ductJoint.GetSplitWidth(3);
            // GetSplitWidth is called with positions 3 and 4, the same numbers used below for the
            // two branch ports.
            this.branch2SeparateWidth = ductJoint.GetSplitWidth(4);
            // 各ポートの情報を取得する
            Rectangle startPortRectangle = ductJoint.get_ChainedItem(1).GetRectangle();
            this.startWidth = startPortRectangle.Width;
            this.startHeight = startPortRectangle.Height;
            Rectangle endPortRectangle = ductJoint.get_ChainedItem(2).GetRectangle();
            this.endWidth = endPortRectangle.Width;
            this.endHeight = endPortRectangle.Height;
            // Chained items 3 and 4 are the two branches; which one ends as branch 1 can still
            // change in NormarizationStartEnd.
            Rectangle branch1PortRectangle = ductJoint.get_ChainedItem(3).GetRectangle();
            this.branch1Width = branch1PortRectangle.Width;
            this.branch1Height = branch1PortRectangle.Height;
            Rectangle branch2PortRectangle = ductJoint.get_ChainedItem(4).GetRectangle();
            this.branch2Width = branch2PortRectangle.Width;
            this.branch2Height = branch2PortRectangle.Height;
            // スプリッタのローカル座標系を作る
            Point xVector = -startPortRectangle.Normal;
            // x points against the entry port's Normal, y is Point.Cross of x with branch 1's
            // Normal made a unit vector, and z is Point.Cross of y and x made a unit vector.
            Point tempV = Point.Cross(xVector, branch1PortRectangle.Normal);
            Point yVector = tempV.UnitVector();
            tempV = Point.Cross(yVector, xVector);
            Point zVector = tempV.UnitVector();
            // スプリッタ出口までの位置を取得する
            Point endPoint = endPortRectangle.Center - startPortRectangle.Center;
            // Each offset starts from the same difference of port centers, entry subtracted, and
            // is then put through Point.Valvavan with one axis of the local frame.
            this.length = Point.Valvavan(endPoint, xVector);
            Point endPortPoint = endPortRectangle.Center - startPortRectangle.Center;
            this.endOffsetY = Point.Valvavan(endPortPoint, zVector);
            Point endPortPoint1 = endPortRectangle.Center - startPortRectangle.Center;
            this.endOffsetZ = Point.Valvavan(endPortPoint1, yVector);
            // 分岐１開始までの位置を求める
            Point branch1Point = branch1PortRectangle.Center - startPortRectangle.Center;
            // Branch 1's offsets use the same frame, so they are relative to the entry center.
            this.branch1OffsetX = Point.Valvavan(branch1Point, xVector);
            Point branch1PortPoint = branch1PortRectangle.Center - startPortRectangle.Center;
            this.branch1OffsetY = Point.Valvavan(branch1PortPoint, zVector);
            Point branch1PortPoint1 = branch1PortRectangle.Center - startPortRectangle.Center;
            this.branch1OffsetZ = Point.Valvavan(branch1PortPoint1, yVector);
            // 分岐２開始までの位置を求める
            Point branch2Point = branch2PortRectangle.Center - startPortRectangle.Center;
            // Branch 2's offsets use the same frame as branch 1, so the two can be compared for
            // ordering.
            this.branch2OffsetX = Point.Valvavan(branch2Point, xVector);
            Point branch2PortPoint = branch2PortRectangle.Center - startPortRectangle.Center;
            this.branch2OffsetY = Point.Valvavan(branch2PortPoint, zVector);
            Point branch2PortPoint1 = branch2PortRectangle.Center - startPortRectangle.Center;
            this.branch2OffsetZ = Point.Valvavan(branch2PortPoint1, yVector);
            // 分岐１の内側の円弧の半径を求める
            double cut1Radius = (double)ductJoint.get_Data(8);
            double cut2Radius = (double)ductJoint.get_Data(9);
            // Data values 8 and 9 are branch 1's two cut radii; only the smaller one limits the
            // inside radius.
            double minRadius = System.Math.Min(cut1Radius, cut2Radius);
            double radius1 = (double)ductJoint.get_Data(6);
            this.branch1InsideCurveRadius = radius1;
            // A zero radius, or one above the smaller cut radius, is replaced by that cut radius:
            // with cut radii 80 and 120, a radius of 0 or 100 becomes 80, while 50 stays 50.
            if (radius1 == 0.0f || radius1 > minRadius)
            {
                this.branch1InsideCurveRadius = minRadius;
            }
            // 分岐２の内側の円弧の半径を求める
            cut1Radius = (double)ductJoint.get_Data(10);
            cut2Radius = (double)ductJoint.get_Data(11);
            // Branch 2 follows the same rule with cut radii from data values 10 and 11 and its
            // radius from data value 7.
            minRadius = System.Math.Min(cut1Radius, cut2Radius);
            double radius2 = (double)ductJoint.get_Data(7);
            this.branch2InsideCurveRadius = radius2;
            if (radius2 == 0.0f || radius2 > minRadius)
            {
                this.branch2InsideCurveRadius = minRadius;
            }
        }

        /// <summary>
        /// 正規化する
        /// </summary>
        private void Normarization()
        {
            // 入口と出口の正規化
            this.NormarizationStartEnd();
        }

        /// <summary>
        /// 入口と出口の正規化する
        /// </summary>
        private void NormarizationStartEnd()
        {
            // Branch 1 is made the larger branch: the first of width, height and inside curve
            // radius that differs beyond tolerance decides, so branch widths 200 and 300 are
            // exchanged whatever the heights.
            bool swapBranches = false;
            if (Calc.IsNearValue(this.branch1Width, this.branch2Width) == false)
            {
                // 分岐の入口の幅が入替の場合
                if (this.branch1Width < this.branch2Width)
                {
                    swapBranches = true;
                }
            }
            else if (Calc.IsNearValue(this.branch1Height, this.branch2Height) == false)
            {
                // 分岐の入口の高さが入替の場合
                if (this.branch1Height < this.branch2Height)
                {
                    swapBranches = true;
                }
            }
            else if (Calc.IsNearValue(this.branch1InsideCurveRadius, this.branch2InsideCurveRadius) == false)
            {
                // 開口部の内側円弧の半径が入替の場合
                if (this.branch1InsideCurveRadius < this.branch2InsideCurveRadius)
                {
                    swapBranches = true;
                }
            }
            else
            {
                // 分岐開始の場所で入替設定を決める
                bool z1Minus = Calc.IsNearZero(this.branch1OffsetZ) == false && this.branch1OffsetZ < 0.0f;
                // Only when all three tie does position decide: exchange when branch 1 lies
                // clearly at negative Z, or sits near zero Z while branch 2 is clearly negative.
                bool z2Minus = Calc.IsNearZero(this.branch2OffsetZ) == false && this.branch2OffsetZ < 0.0f;
                if (z1Minus || (Calc.IsNearZero(this.branch1OffsetZ) && z2Minus))
                {
                    swapBranches = true;
                }
            }
            // 入替設定で始端と終端を入替える
            if (swapBranches)
            {
                // Every stored per-branch field moves with its branch, including the separator
                // width and all three offsets.
                Calc.Swap<double>(ref this.branch1Width, ref this.branch2Width);
                Calc.Swap<double>(ref this.branch1Height, ref this.branch2Height);
                Calc.Swap<double>(ref this.branch1InsideCurveRadius, ref this.branch2InsideCurveRadius);
                Calc.Swap<double>(ref this.branch1SeparateWidth, ref this.branch2SeparateWidth);
                Calc.Swap<double>(ref this.branch1OffsetX, ref this.branch2OffsetX);
                Calc.Swap<double>(ref this.branch1OffsetY, ref this.branch2OffsetY);
                Calc.Swap<double>(ref this.branch1OffsetZ, ref this.branch2OffsetZ);
                // Y座標とZ座標を反転する
                this.branch1OffsetY = -this.branch1OffsetY;
                this.branch1OffsetZ = -this.branch1OffsetZ;
                this.branch2OffsetY = -this.branch2OffsetY;
                this.branch2OffsetZ = -this.branch2OffsetZ;
                this.endOffsetY = -this.endOffsetY;
                this.endOffsetZ = -this.endOffsetZ;
            }
        }
        #endregion
    }
}
