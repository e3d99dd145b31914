/*
 * Reduces an S-shaped DuctJoint to entry and exit sizes, straight lengths, length, a curvature
 * setting and an exit offset, so that S-ducts can be compared and copied. The constructor reads
 * the two chained ports and the joint's data values, then normalizes in four steps: start/end,
 * height/width, straight lengths, then offset. The steps share the same fields, and each exchange
 * of ends or axes negates offsetY so the offset follows the new orientation. IsEquals checks the
 * base data, the type and then every field, numbers within tolerance and the curve flag exactly.
 * Clone fills an empty unit through Copy.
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
    /// Ｓ字ダクトの施工単位
    /// </summary>
    public partial class FabricateDuctUnitOfScurve : FabricateDuctUnit
    {
        /// <summary>
        /// An empty unit for Clone, which fills it by Copy.
        /// </summary>
        FabricateDuctUnitOfScurve()
        {
        }

        #region 継手の寸法パラメータ
        /// <summary>
        /// After the constructor the start port is never the smaller of the two by
        /// NormarizationStartEnd's comparison, and startWidth is never below startHeight.
        /// </summary>
        private double startWidth;       // 入口の幅
        private double startHeight;      // 入口の高さ
        /// <summary>
        /// Straight lengths come from data values 3 and 4; they follow their port when ends are
        /// exchanged and may be exchanged alone by NormarizationStraight and NormarizationOffset.
        /// </summary>
        private double startStraight;    // 入口の平行部の寸法
        private double endWidth;         // 出口の幅
        private double endHeight;        // 出口の高さ
        private double endStraight;      // 出口の平行部の寸法
        #endregion

        #region 接続寸法
        /// <summary>
        /// Data value 0 as given; normalization leaves it unchanged.
        /// </summary>
        private double length;           // Ｓ字ダクトの長さ
        /// <summary>
        /// Read from data value 2; when true, curvature is held at zero and data value 1 is not
        /// read.
        /// </summary>
        private bool isMaxCurve;         // 曲率の判定
        private double curvature;        // 中心線の曲率
        /// <summary>
        /// Exit center minus entry center, put through Point.Valvavan with the entry port's Vector
        /// for X and its YVector for Y and rounded; normalization swaps and negates these.
        /// </summary>
        private double offsetX;          // 出口までのX方向のオフセット寸法
        private double offsetY;          // 出口までのY方向のオフセット寸法
        #endregion

        #region コンストラクタ
        /// <summary>
        /// Ｓ字ダクトの施工単位を構成する
        /// </summary>
        /// <param name="ductJoint">Ｓ字ダクト継手</param>
        public FabricateDuctUnitOfScurve(DuctJoint ductJoint) : base(ductJoint, true)
        {
            // 継手のパラメータを設定する
            this.SetParameter(ductJoint);
            // 正規化する
            this.NormarizationStartEnd();
            // HeightWidth and Straight both may negate offsetY, so these steps run in this order
            // and NormarizationOffset comes last to keep its sign rule.
            this.NormarizationHeightWidth();
            // Straight runs after the sizes are settled, because its two cases depend on whether
            // the ports are equal or quarter-turned.
            this.NormarizationStraight();
            this.NormarizationOffset();
        }
        #endregion

        #region publicメソッド
        /// <summary>
        /// 等しいか判定する
        /// </summary>
        /// <param name="unit">比較対象のＳ字ダクトの施工単位</param>
        /// <returns>等しければTrue</returns>
        public override bool IsEquals(FabricateDuctUnit unit)
        {
            // 型のみ寸法以外を判定する
            if (this.IsEqualsData(unit) == false) return (false);
            // 型判定
            FabricateDuctUnitOfScurve uts = unit as FabricateDuctUnitOfScurve;
            // A unit of another type never equals an S-duct, even when the base data matched.
            if (uts == null) return (false);
            // 各パラメータを判定する
            if (Calc.IsNearValue(this.startWidth, uts.startWidth) == false) return (false);
            // Numbers are compared with Calc.IsNearValue; because both sides were normalized, an
            // S-duct entered from its other end or with its axes turned can still match.
            if (Calc.IsNearValue(this.startHeight, uts.startHeight) == false) return (false);
            if (Calc.IsNearValue(this.startStraight, uts.startStraight) == false) return (false);
            if (Calc.IsNearValue(this.endWidth, uts.endWidth) == false) return (false);
            if (Calc.IsNearValue(this.endHeight, uts.endHeight) == false) return (false);
            if (Calc.IsNearValue(this.endStraight, uts.endStraight) == false) return (false);
            if (Calc.IsNearValue(this.length, uts.length) == false) return (false);
            // The curve flag must match exactly; with it set both curvatures are zero, so the next
            // check also passes.
            if (this.isMaxCurve != uts.isMaxCurve) return (false);
            if (Calc.IsNearValue(this.curvature, uts.curvature) == false) return (false);
            if (Calc.IsNearValue(this.offsetX, uts.offsetX) == false) return (false);
            if (Calc.IsNearValue(this.offsetY, uts.offsetY) == false) return (false);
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
            // the S-duct fields then keep their current values.
            base.Copy(ditem);
            // Ｓ字ダクトの施工単位にキャスト
            FabricateDuctUnitOfScurve fsitem = ditem as FabricateDuctUnitOfScurve;
            if (fsitem != null)
            {
                this.startWidth = fsitem.startWidth;
                this.startHeight = fsitem.startHeight;
                this.startStraight = fsitem.startStraight;
                this.endWidth = fsitem.endWidth;
                this.endHeight = fsitem.endHeight;
                this.endStraight = fsitem.endStraight;
                this.length = fsitem.length;
                this.isMaxCurve = fsitem.isMaxCurve;
                this.curvature = fsitem.curvature;
                this.offsetX = fsitem.offsetX;
                this.offsetY = fsitem.offsetY;
            }
        }

        /// <summary>
        /// クローンを作る
        /// </summary>
        /// <returns>クローン</returns>
        public override FabricateDuctUnit Clone()
        {
            // All dimensions of the clone start at zero and come only from Copy.
            FabricateDuctUnitOfScurve that = new FabricateDuctUnitOfScurve();
            that.Copy(this);
            return (that);
        }
        #endregion

        #region privateメソッド
        /// <summary>
        /// Ｓ字ダクトの寸法パラメータを設定する
        /// </summary>
        /// <param name="ductjoint">Ｓ字ダクト</param>
        private void SetParameter(DuctJoint ductjoint)
        {
            // Chained items 1 and 2 are read as the entry and exit ports.
            Rectangle startPort = ductjoint.get_ChainedItem(1).GetRectangle();
            Rectangle endPort = ductjoint.get_ChainedItem(2).GetRectangle();
            // ポートの寸法を取得する
            this.startWidth = startPort.Width;
            this.startHeight = startPort.Height;
            this.endWidth = endPort.Width;
            this.endHeight = endPort.Height;
            // ポートの高さと幅が入替か判定する
            if (Calc.IsNearZero(Point.Valvavan(startPort.Vector, endPort.Vector), 0.1))
            {
                // The exchange happens when Point.Valvavan of the two port vectors is within 0.1
                // of zero, so a 300x200 exit is held as 200x300 before the ends are compared.
                Calc.Swap<double>(ref this.endWidth, ref this.endHeight);
            }
            // 外から取得したパラメータを設定する
            this.length = (double)ductjoint.get_Data(0);
            this.startStraight = (double)ductjoint.get_Data(3);
            this.endStraight = (double)ductjoint.get_Data(4);
            // The casts assume data value 2 is a bool and values 0, 1, 3 and 4 are doubles.
            bool more = (bool)ductjoint.get_Data(2);
            this.isMaxCurve = more;
            if (more)
            {
                // With the flag set the curvature is fixed at zero, so two flagged units never
                // differ by curvature.
                this.curvature = 0.0f;
            }
            else
            {
                this.curvature = (double)ductjoint.get_Data(1);
            }
            // 入口から出口までの位置を求める
            Point movedEndDistance = endPort.Center - startPort.Center;
            // Offsets are rounded here so the later near-value checks and sign tests use rounded
            // numbers.
            this.offsetX = Calc.Round(Point.Valvavan(startPort.Vector, movedEndDistance));
            Point yVector = startPort.YVector;
            this.offsetY = Calc.Round(Point.Valvavan(yVector, movedEndDistance));
        }

        /// <summary>
        /// 正規化する
        /// </summary>
        private void Normarization()
        {
            // 入口と出口の正規化
            this.NormarizationStartEnd();
            // 高さと幅の正規化
            this.NormarizationHeightWidth();
            // 平行寸法の正規化
            this.NormarizationStraight();
            // オフセットの正規化
            this.NormarizationOffset();
        }

        /// <summary>
        /// 入口と出口の正規化する
        /// </summary>
        private void NormarizationStartEnd()
        {
            // 正規化の必要性を判定する
            bool swapNeeded = false;
            // Sorted copies: a and c are the long sides, b and d the short sides; start 200x300
            // and end 400x100 give a=300, b=200, c=400, d=100.
            double a = this.startWidth;
            double b = this.startHeight;
            double c = this.endWidth;
            double d = this.endHeight;
            if (a < b)
            {
                Calc.Swap<double>(ref a, ref b);
            }
            if (c < d)
            {
                Calc.Swap<double>(ref c, ref d);
            }
            // The start counts as smaller when its long side is shorter, or the long sides are
            // near equal and its short side is shorter; in the example 300 < 400, so the ends are
            // exchanged.
            if (a < c || ((Calc.IsNearValue(a, c) && b < d)))
            {
                swapNeeded = true;
            }
            // 判定で始端と終端を入替える
            if (this.startWidth == this.endHeight && this.startHeight == this.endWidth && this.startWidth > this.startHeight || swapNeeded)
            {
                // Because && binds tighter than ||, a start that equals the exit turned a quarter,
                // by exact equality, and is wider than tall is also exchanged; sizes and straights
                // move as a whole and offsetY is negated.
                Calc.Swap<double>(ref this.startWidth, ref this.endWidth);
                Calc.Swap<double>(ref this.startHeight, ref this.endHeight);
                Calc.Swap<double>(ref this.startStraight, ref this.endStraight);
                // 反転する
                this.offsetY = -this.offsetY;
            }
        }

        /// <summary>
        /// 正規化する
        /// </summary>
        private void NormarizationHeightWidth()
        {
            // The start is already the larger port; this step makes its width the long side, with
            // the exit's orientation deciding a tie.
            double a = this.startWidth;
            double b = this.startHeight;
            if ((a < b) ||
                (Calc.IsNearValue(a, b) && endWidth < endHeight))
            {   // 幅と高さを入替
                // Both ports turn together; the offsets trade places and offsetY is negated, so
                // offsetX 50, offsetY 20 become 20 and -50.
                Calc.Swap<double>(ref this.startWidth, ref this.startHeight);
                Calc.Swap<double>(ref this.endWidth, ref this.endHeight);
                Calc.Swap<double>(ref this.offsetX, ref this.offsetY);
                // 反転する
                this.offsetY = -this.offsetY;
            }
        }

        /// <summary>
        /// 正規化する
        /// </summary>
        private void NormarizationStraight()
        {
            // Equal ports: the longer straight goes to the start by exchanging the whole ends, so
            // startStraight 50 and endStraight 100 become 100 and 50, with offsetY negated.
            if (Calc.IsNearValue(this.startWidth, this.endWidth) && Calc.IsNearValue(this.startHeight, this.endHeight))
            {
                if (this.startStraight < this.endStraight)
                {
                    Calc.Swap<double>(ref this.startWidth, ref this.endWidth);
                    Calc.Swap<double>(ref this.startHeight, ref this.endHeight);
                    Calc.Swap<double>(ref this.startStraight, ref this.endStraight);
                    // 反転する
                    this.offsetY = -this.offsetY;
                }
            }
            else if (Calc.IsNearValue(this.startWidth, this.endHeight) && Calc.IsNearValue(this.startHeight, this.endWidth))
            {
                // Quarter-turned ports: only the straights trade, since exchanging sizes would
                // break the width rule above; the offsets are swapped and offsetY negated as in
                // NormarizationHeightWidth.
                if (this.startStraight < this.endStraight)
                {
                    Calc.Swap<double>(ref this.startStraight, ref this.endStraight);
                    Calc.Swap<double>(ref this.offsetX, ref this.offsetY);
                    // 反転する
                    this.offsetY = -this.offsetY;
                }
            }
        }

        /// <summary>
        /// 正規化する
        /// </summary>
        private void NormarizationOffset()
        {
            // オフセットYの正規化
            if (this.offsetY < 0.0f || (Calc.IsNearZero(this.offsetY) && this.offsetX < 0.0f))
            {
                // Negating both makes offsetY non-negative, or, when offsetY is near zero, makes
                // offsetX non-negative: (-30, -10) becomes (30, 10).
                this.offsetX = -this.offsetX;
                this.offsetY = -this.offsetY;
            }
            // オフセットXの正規化
            if (Calc.IsNearValue(this.startWidth, this.endWidth) && Calc.IsNearValue(this.startHeight, this.endHeight))
            {
                // 同一サイズの場合
                if (Calc.IsNearValue(this.startWidth, this.startHeight))
                {   // 正方形の場合
                    // For equal square ports with a near-zero product of offsets, the offset
                    // collapses onto X as its larger absolute value: (0, 40) and (40, 0) both
                    // become (40, 0).
                    if (Calc.IsNearZero(this.offsetX * this.offsetY))
                    {
                        double ay = this.offsetY;
                        double ax = this.offsetX;
                        this.offsetX = System.Math.Max(System.Math.Abs(ax), System.Math.Abs(ay));
                        this.offsetY = 0.0f;
                    }
                    else
                    {
                        // Otherwise a negative offsetX is flipped together with an exchange of the
                        // straights, which can reverse the order NormarizationStraight set.
                        if (this.offsetX < 0.0f)
                        {
                            Calc.Swap<double>(ref this.startStraight, ref this.endStraight);
                            this.offsetX = -this.offsetX;
                        }
                    }
                }
                else
                {
                    // Equal ports that are not square follow the same rule for a negative offsetX.
                    if (this.offsetX < 0.0f)
                    {
                        Calc.Swap<double>(ref this.startStraight, ref this.endStraight);
                        this.offsetX = -this.offsetX;
                    }
                }
            }
            else if (Calc.IsNearValue(this.startWidth, this.endHeight) == false || Calc.IsNearValue(this.startHeight, this.endWidth) == false)
            {
                // Reached only when the ports differ in size and are not quarter-turned copies;
                // for two square ports a non-positive offsetX is turned away, so (-20, 30) becomes
                // (30, 20).
                if (Calc.IsNearValue(this.startWidth, this.startHeight) && Calc.IsNearValue(this.endWidth, this.endHeight))
                {
                    if (this.offsetX <= 0.0f)
                    {
                        Calc.Swap<double>(ref this.offsetX, ref this.offsetY);
                        this.offsetY = -this.offsetY;
                    }
                }
            }
        }
        #endregion
    }
}
