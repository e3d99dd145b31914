/*
 * Reduces a hopper DuctJoint to entry and exit port sizes, straight lengths, length and an exit
 * offset, so that hoppers can be compared and copied. The constructor reads the two chained ports
 * and the joint's data values. It then runs three normalization steps in a fixed order: start/end,
 * height/width, then offset. Together they reorder the ends, turn the axes and flip signs, so that
 * joints differing only in port order or orientation can reduce to the same numbers. Every step
 * reads and rewrites the same nine fields. IsEquals compares those normalized fields within
 * tolerance after the base check, and Clone fills an empty unit through Copy.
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
    /// ホッパーの施工単位
    /// </summary>
    public partial class FabricateDuctUnitOfHopper : FabricateDuctUnit
    {
        /// <summary>
        /// An empty unit for Clone, which fills it by Copy.
        /// </summary>
        FabricateDuctUnitOfHopper()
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
        /// Straight lengths come from joint data values 5 and 6 and move with their port whenever
        /// the ends are exchanged; NormarizationOffset may also exchange them on their own.
        /// </summary>
        private double startStraight;    // 入口の平行部の寸法
        private double endWidth;         // 出口の幅
        private double endHeight;        // 出口の高さ
        private double endStraight;      // 出口の平行部の寸法
        #endregion

        #region 接続寸法
        /// <summary>
        /// Taken from data value 0 as given; no normalization step changes it.
        /// </summary>
        private double length;           // ホッパーの長さ
        /// <summary>
        /// The exit center minus the entry center, put through Point.Valvavan with the entry port's
        /// Vector for X and its YVector for Y, then rounded; normalization swaps and negates these
        /// as the ports are reordered.
        /// </summary>
        private double offsetX;          // 出口までのX方向のオフセット寸法
        private double offsetY;          // 出口までのY方向のオフセット寸法
        #endregion

        #region コンストラクタ
        /// <summary>
        /// ホッパーの施工単位を構成する
        /// </summary>
        /// <param name="ductJoint">ホッパー</param>
        public FabricateDuctUnitOfHopper(DuctJoint ductJoint) : base(ductJoint, true)
        {
            // 継手のパラメータを設定する
            this.SetParameter(ductJoint);
            // 正規化する
            this.NormarizationStartEnd();
            // Order matters: StartEnd and HeightWidth both may negate offsetY, so
            // NormarizationOffset runs last and its sign rule is not undone.
            this.NormarizationHeightWidth();
            this.NormarizationOffset();
        }
        #endregion

        #region publicメソッド
        /// <summary>
        /// 等しいか判定する
        /// </summary>
        /// <param name="unit">比較対象のホッパーの施工単位</param>
        /// <returns>等しければTrue</returns>
        public override bool IsEquals(FabricateDuctUnit unit)
        {
            // 型のみ寸法以外を判定する
            if (this.IsEqualsData(unit) == false) return (false);
            // 型判定
            FabricateDuctUnitOfHopper uts = unit as FabricateDuctUnitOfHopper;
            // A unit of another type never equals a hopper, even when the base data matched.
            if (uts == null) return (false);
            // 各パラメータを判定する
            if (Calc.IsNearValue(this.startWidth, uts.startWidth) == false) return (false);
            // Comparison is by Calc.IsNearValue, not ==, and both units were normalized in their
            // constructors, so a hopper entered with its ports reversed or its axes turned can
            // still match.
            if (Calc.IsNearValue(this.startHeight, uts.startHeight) == false) return (false);
            if (Calc.IsNearValue(this.startStraight, uts.startStraight) == false) return (false);
            if (Calc.IsNearValue(this.endWidth, uts.endWidth) == false) return (false);
            if (Calc.IsNearValue(this.endHeight, uts.endHeight) == false) return (false);
            if (Calc.IsNearValue(this.endStraight, uts.endStraight) == false) return (false);
            if (Calc.IsNearValue(this.length, uts.length) == false) return (false);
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
            // base.Copy runs first, so the shared data is taken even when ditem is not a hopper;
            // in that case the hopper fields keep their current values.
            base.Copy(ditem);
            // ホッパーの施工単位にキャスト
            FabricateDuctUnitOfHopper fsitem = ditem as FabricateDuctUnitOfHopper;
            if (fsitem != null)
            {
                this.startWidth = fsitem.startWidth;
                this.startHeight = fsitem.startHeight;
                this.startStraight = fsitem.startStraight;
                this.endWidth = fsitem.endWidth;
                this.endHeight = fsitem.endHeight;
                this.endStraight = fsitem.endStraight;
                this.length = fsitem.length;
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
            // The empty constructor leaves every dimension at zero, so all of the clone's values
            // come from Copy.
            FabricateDuctUnitOfHopper that = new FabricateDuctUnitOfHopper();
            that.Copy(this);
            return (that);
        }
        #endregion

        #region privateメソッド
        /// <summary>
        /// ホッパーの寸法パラメータを設定する
        /// </summary>
        /// <param name="ductJoint">ホッパー</param>
        private void SetParameter(DuctJoint ductJoint)
        {
            // Chained items 1 and 2 are read as the entry and exit ports; their raw rectangle
            // sizes are stored before any normalization.
            Rectangle startPort = ductJoint.get_ChainedItem(1).GetRectangle();
            Rectangle endPort = ductJoint.get_ChainedItem(2).GetRectangle();
            this.startWidth = startPort.Width;
            this.startHeight = startPort.Height;
            this.endWidth = endPort.Width;
            this.endHeight = endPort.Height;
            // 入口と出口の高さと幅が入替の判定
            if (Calc.IsNearZero(Point.Valvavan(startPort.Vector, endPort.Vector), 0.1))
            {
                // The exchange happens when Point.Valvavan of the two port vectors is within 0.1
                // of zero; a 300x200 exit is then held as 200x300 for the comparisons that follow.
                Calc.Swap<double>(ref this.endWidth, ref this.endHeight);
            }
            // Data values 0, 5 and 6 are cast directly to double for the length and the two
            // straight lengths.
            this.length = (double)ductJoint.get_Data(0);
            this.startStraight = (double)ductJoint.get_Data(5);
            this.endStraight = (double)ductJoint.get_Data(6);
            // 入口から出口までの位置
            Point movedEndDistance = endPort.Center - startPort.Center;
            // Rounding here means the later near-value checks and sign tests work on rounded
            // offsets.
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
            // オフセットの正規化
            this.NormarizationOffset();
        }

        /// <summary>
        /// 入口と出口の正規化する
        /// </summary>
        private void NormarizationStartEnd()
        {
            // 正規化の必要性を判定する
            bool startIsSmaller = false;
            // Copies sorted so a and c are each port's long side and b and d its short side; for
            // start 200x300 and end 400x100 this gives a=300, b=200, c=400, d=100.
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
                startIsSmaller = true;
            }
            // 判定で始端と終端を入替える
            if (this.startWidth == this.endHeight && this.startHeight == this.endWidth && this.startWidth > this.startHeight || startIsSmaller)
            {
                // Because && binds tighter than ||, the ends are also exchanged when the exit
                // equals the entry turned a quarter, by exact equality, and the entry is wider
                // than tall; sizes and straights move as a whole and offsetY is negated.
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
            // The start is already the larger port; this step makes its width the long side, and
            // when start width and height tie the exit's orientation decides.
            double a = this.startWidth;
            double b = this.startHeight;
            if ((a < b) ||
                (Calc.IsNearValue(a, b) && endWidth < endHeight))
            {   // 幅と高さを入替
                // Both ports turn together so their relation is kept; the offsets trade places and
                // offsetY is negated, so offsetX 50, offsetY 20 become 20 and -50.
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
                    // collapses onto X as the larger absolute value, so (0, 40) and (40, 0) both
                    // end as (40, 0).
                    if (Calc.IsNearZero(this.offsetX * this.offsetY))
                    {
                        double ay = this.offsetY;
                        double ax = this.offsetX;
                        this.offsetX = System.Math.Max(System.Math.Abs(ax), System.Math.Abs(ay));
                        this.offsetY = 0.0f;
                    }
                    else
                    {
                        // Otherwise a negative offsetX is flipped, and the straight lengths are
                        // exchanged along with it.
                        if (this.offsetX < 0.0f)
                        {
                            Calc.Swap<double>(ref this.startStraight, ref this.endStraight);
                            this.offsetX = -this.offsetX;
                        }
                    }
                }
                else
                {
                    // Equal ports that are not square get the same rule: a negative offsetX is
                    // flipped and the straights exchanged.
                    if (this.offsetX < 0.0f)
                    {
                        Calc.Swap<double>(ref this.startStraight, ref this.endStraight);
                        this.offsetX = -this.offsetX;
                    }
                }
            }
            else if (Calc.IsNearValue(this.startWidth, this.endHeight) == false || Calc.IsNearValue(this.startHeight, this.endWidth) == false)
            {
                // Reached only when the ports differ in size and the exit is not the entry turned
                // a quarter; for two square ports a non-positive offsetX is turned away, so (-20,
                // 30) becomes (30, 20).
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
