using System;
using System.Collections.Generic;
using ValleLia.Tools;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Entities.Facility
{
#if !DEBUG
    /// <summary>分岐管の分岐部のノードを格納する為のクラス</summary>
#endif
    public partial class ContainerNode
    {
#region SetMovementAndPortNoメソッドの定義

#if !DEBUG

        /// <summary>バンド（分岐部を持つラインパーツ）の座標系をセットする</summary>
        /// <param name="item0">末端,分岐部,末端配管部品</param>
        /// <param name="item1">末端,分岐部,末端配管部品</param>
        /// <param name="item2">末端,分岐部,末端配管部品</param>
        /// <param name="item3">末端,分岐部,末端配管部品</param>
        /// <param name="noSizeCheck">trueの場合、サイズの確認を行わない</param>
        /// <param name="item">描いている部品によって、描くべき部品が決まるのでその情報が必要</param>
        /// <param name="sizetable">配管部品のサイズの最大最小値が記載されている</param>
        /// <returns>分岐側指定の配管部品</returns>
#endif
        public ChainedItems SetMovementAndPortNo( ChainedItem item0, ChainedItem item1, ChainedItem item2, ChainedItem item3 , bool noSizeCheck, ChainedItem item, SizeTable sizetable)
        {
            // 全ての末端配管部品を格納する
            Dictionary<short, ChainedItem> dict = new Dictionary<short, ChainedItem>
            {
              {1, item0},
              {2, item1},
              {3, item2},
              {4, item3}
            };

            short runA = 0;
            short runB = 0;
            short sideA = 3;
            short sideB = 4;

            for (short no = 1; no < 4 && runB == 0; no++)
            {
                runA = no;
                for (short other = (short)(no + 1); other < 5 && runB == 0; other++)
                {
                    if (dict[no].Vector.IsParallel(dict[other].Vector))
                    {
                        runB = other;
                    }
                }
            }

            if (runB == 0)
            {
                runA = 1;
                runB = 2;
            }
            else
            {
                if (runA == 1)
                {
                    if (runB == 3)
                    {
                        sideA = 2;
                    }
                    else if (runB == 4)
                    {
                        sideB = 2;
                    }
                }
                else if (runA == 2)
                {
                    sideA = 1;
                    if (runB == 4)
                    {
                        sideB = 3;
                    }
                }
                else
                {
                    sideA = 1;
                    sideB = 2;
                }

                short largestNo = 1;
                ChainedItem largestItem = item0;
                for (short index = 2; index < 5; index++)
                {
                    ChainedItem current = dict[index];
                    Size kinkOffSize = largestItem.GetKinkOffRectDuctSize(current);
                    if (Size.IsExceed(current.Size, kinkOffSize, sizetable) && !noSizeCheck)
                    {
                        largestNo = index;
                        largestItem = current;
                    }
                }

                if (dict[sideA].Vector.IsParallel(dict[sideB].Vector))
                {
                    if (largestNo == sideA || largestNo == sideB)
                    {
                        short tmp = sideA;
                        sideA = runA;
                        runA = tmp;
                        tmp = sideB;
                        sideB = runB;
                        runB = tmp;
                    }
                }

                if (largestNo == runB)
                {
                    short tmp = runA;
                    runA = runB;
                    runB = tmp;
                }

                if (runA == 0 || runB == 0 || sideA == 0 || sideB == 0)
                {
                    runA = 1;
                    runB = 2;
                    sideA = 3;
                    sideB = 4;
                }
            }

            bool swapSides;
            if (item != null && dict[sideA].Vector.IsNear(item.Vector))
            {
                swapSides = false;
            }
            else if (item != null && dict[sideB].Vector.IsNear(item.Vector))
            {
                swapSides = true;
            }
            else
            {
                Size sideSize = dict[sideB].GetKinkOffRectDuctSize(dict[sideA]);
                swapSides = Size.IsLess(dict[sideA].Size, sideSize, sizetable);
            }

            if (swapSides)
            {
                short tmp = sideA;
                sideA = sideB;
                sideB = tmp;
            }

            bool reverse = false;
            if (dict[sideA].Vector.IsVertical(dict[sideB].Vector))
            {
                ValleLia.Math.Point cross = ValleLia.Math.Point.Cross(dict[sideA].Vector, dict[runA].Vector);
                if (dict[sideB].Vector.ComponentsOfVector(cross) < 0.0)
                {
                    reverse = true;
                }
            }

            if (this.IsShapeX112() || this.IsShapeX135() || reverse)
            {
                short tmp = runA;
                runA = runB;
                runB = tmp;
            }

            short[] order = { runA, runB, sideA, sideB };
            this.portNo.Parent = (short)(Array.IndexOf<short>(order, (short)1) + 1);
            this.portNo.Branches.Add((short)(Array.IndexOf<short>(order, (short)2) + 1));
            this.portNo.Branches.Add((short)(Array.IndexOf<short>(order, (short)3) + 1));
            this.portNo.Branches.Add((short)(Array.IndexOf<short>(order, (short)4) + 1));
            this.movement.Set(dict[runA].Point, dict[runA].Vector, dict[runB].Point, dict[runB].Vector,
                dict[sideA].Point, dict[sideA].Vector, dict[sideB].Point, dict[sideB].Vector);

            if (this.IsShapeX180() || this.IsShapeX135() || this.IsShapeX112())
            {
                this.movement.Set(dict[runB].Point, dict[runB].Vector, dict[runA].Point, dict[runA].Vector,
                    dict[sideA].Point, dict[sideA].Vector, dict[sideB].Point, dict[sideB].Vector);

                short[] swappedOrder = { runB, runA, sideA, sideB };
                this.portNo.Parent = (short)(Array.IndexOf<short>(swappedOrder, (short)1) + 1);
                this.portNo.Branches.Clear();
                this.portNo.Branches.Add((short)(Array.IndexOf<short>(swappedOrder, (short)2) + 1));
                this.portNo.Branches.Add((short)(Array.IndexOf<short>(swappedOrder, (short)3) + 1));
                this.portNo.Branches.Add((short)(Array.IndexOf<short>(swappedOrder, (short)4) + 1));
            }

            item0.No = this.portNo.Parent;
            item1.No = this.portNo[0];
            item2.No = this.portNo[1];
            item3.No = this.portNo[2];

            if (this.movement.ReverseFlag)
            {
                this.portNo.Parent = item1.No;
                this.portNo[0] = item0.No;
            }

            // 分岐点が４点の場合はポートナンバーを追加し、最新の分岐点ポートナンバーをずらす。
            if (this.BranchNodeCount == 4)
            {
                this.portNo.Branches.Add(this.portNo[2]);
                this.portNo[2] = this.portNo[1];
                this.portNo[1] = this.portNo[0];
                this.portNo[0] = this.portNo.Parent;
                this.portNo.Parent = 0;
            }

            ChainedItems chainedItems1 = new ChainedItems();

            chainedItems1.Add(item0);
            chainedItems1.Add(item1);
            chainedItems1.Add(item2);
            chainedItems1.Add(item3);
            GC.KeepAlive(this);
            return chainedItems1;
        }

#if !DEBUG

        /// <summary>バンド（分岐部を持つラインパーツ）の座標系をセットする</summary>
        /// <param name="item0">末端,分岐部,末端配管部品</param>
        /// <param name="item1">末端,分岐部,末端配管部品</param>
        /// <param name="item2">末端,分岐部,末端配管部品</param>
        /// <param name="rev">true:固定の部品の所でも、＋－逆転を認める</param>
        /// <param name="noSizeCheck">trueの場合、サイズの確認を行わない</param>
        /// <param name="item">描いている部品によって、描くべき部品が決まるのでその情報が必要</param>
        /// <param name="sizetable">配管部品のサイズの最大最小値が記載されている</param>
        /// <returns>分岐側指定の配管部品</returns>
#endif
        public ChainedItems SetMovementAndPortNo(ChainedItem item0, ChainedItem item1, ChainedItem item2,
            bool rev, bool noSizeCheck, ChainedItem item, SizeTable sizetable)
        {
            ValleLia.Math.Point normal2;

            if (item0.Vector.IsParallel(item1.Vector))
            {
                // -(末端配管部品１）---（分岐配管）---（末端配管部品２）-
                Size size2 = item1.GetKinkOffRectDuctSize(item0);
                var size_flag = true;

                if (item0.Size.Type == size2.Type)
                {
                    size_flag = Size.IsEqualsAndExceed(item0.Size, size2, sizetable);
                }

                if (item0.Vector.IsParallel(item2.Vector))
                {
                    // -(分棟前末端配管部品１＝分岐配管１）-
                    //                       |
                    //                 （分岐配管２）
                    //                       |
                    // -(分棟前末端配管部品２＝分岐配管３）-
                    normal2 = new ValleLia.Math.Point();

                    if (item1.Vector.ComponentsOfVector(item2.Vector) > 0.0)
                    {
                        normal2 = item0.Normal;
                        this.portNo.Parent = (short) 1;
                        this.portNo.Branches.Add((short) 2);
                        this.portNo.Branches.Add((short) 3);
                        this.movement.Set(item0.Point, item0.Vector, item1.Point, item1.Vector, item2.Point, item2.Vector);
                    }
                    else if (item0.Vector.ComponentsOfVector(item2.Vector) > 0.0)
                    {
                        normal2 = item1.Normal;
                        this.portNo.Parent = (short) 2;
                        this.portNo.Branches.Add((short) 1);
                        this.portNo.Branches.Add((short) 3);
                        this.movement.Set(item1.Point, item1.Vector, item0.Point, item0.Vector, item2.Point, item2.Vector);
                    }
                    else
                    {
                        normal2 = item2.Normal;
                        this.portNo.Parent = (short) 2;
                        this.portNo.Branches.Add((short) 3);
                        this.portNo.Branches.Add((short) 1);
                        this.movement.Set(item2.Point, item2.Vector, item0.Point, item0.Vector, item1.Point, item1.Vector);
                    }

                    // W型の場合
                    if (this.IsShapeW())
                    {
                        ValleLia.Databases.PartsAlignmentInfo partsAlignmentInfo = this.movement.PartsAlignmentInfo;
                        if (partsAlignmentInfo.Normal.ComponentsOfVector(normal2) > 0.0)
                        {
                            partsAlignmentInfo.Normal = normal2;
                        }
                        else
                        {
                            ValleLia.Math.Point normal1 = -normal2;
                            partsAlignmentInfo.Normal = normal1;
                        }
                        this.movement.Set(partsAlignmentInfo);
                    }
                }
                else
                {
                    // -(分棟前末端配管部品１＝分岐配管１）-----------------（分棟前末端配管部品２＝分岐配管３）-
                    //                       |
                    //                 （分岐配管２）
                    //                       |
                    if ((!size_flag && !noSizeCheck || rev)
                        && (!Size.IsExceed(size2, item0.Size, sizetable) || noSizeCheck || !rev)
                        && (item == null || !item.Vector.IsNear(item0.Vector)))
                    {
                        this.portNo.Parent = (short) 2;
                        this.portNo.Branches.Add((short) 1);
                        this.portNo.Branches.Add((short) 3);
                        this.movement.Set(item1.Point, item1.Vector, item0.Point, item0.Vector, item2.Point, item2.Vector);
                        if (this.IsShapeT112() || this.IsShapeT135() || this.IsShapeT180())
                        {
                            // 配管部材の「＋－逆転」
                            this.movement.Set(item0.Point, item0.Vector, item1.Point, item1.Vector, item2.Point, item2.Vector);
                            this.portNo.Parent = (short) 1;
                            this.portNo[0] = (short) 2;
                        }
                    }
                    else
                    {
                        // -（分棟前末端配管部品１）----------（分棟前末端配管部品２）-
                        //                       |
                        //                 （分岐配管）
                        //                       |
                        this.portNo.Parent = (short) 1;
                        this.portNo.Branches.Add((short) 2);
                        this.portNo.Branches.Add((short) 3);
                        this.movement.Set(item0.Point, item0.Vector, item1.Point, item1.Vector, item2.Point, item2.Vector);
                        if (this.IsShapeT112() || this.IsShapeT135() || this.IsShapeT180())
                        {
                            this.movement.Set(item1.Point, item1.Vector, item0.Point, item0.Vector, item2.Point, item2.Vector);
                            this.portNo.Parent = (short) 2;
                            this.portNo[0] = (short) 1;
                        }
                    }
                }
            }
            else if (item0.Vector.IsParallel(item2.Vector))
            {
                // -(末端配管部品１）---（分岐配管）---（末端配管部品３）-
                Size size1 = item2.GetKinkOffRectDuctSize(item0);
                var size_flag = true;

                if (item0.Size.Type == size1.Type)
                {
                    size_flag = Size.IsEqualsAndExceed(item0.Size, size1, sizetable);
                }

                if ((!size_flag && !noSizeCheck || rev)
                    && (!Size.IsExceed(size1, item0.Size, sizetable) || noSizeCheck || !rev)
                    && (item == null || !item.Vector.IsNear(item0.Vector)))
                {
                    this.portNo.Parent = (short) 2;
                    this.portNo.Branches.Add((short) 3);
                    this.portNo.Branches.Add((short) 1);
                    this.movement.Set(item2.Point, item2.Vector, item0.Point, item0.Vector, item1.Point, item1.Vector);
                    if (this.IsShapeT112() || this.IsShapeT135() || this.IsShapeT180())
                    {
                        // 配管部材の「＋－逆転」
                        this.movement.Set(item0.Point, item0.Vector, item2.Point, item2.Vector, item1.Point, item1.Vector);
                        this.portNo.Parent = (short) 1;
                        this.portNo[1] = (short) 2;
                    }
                }
                else
                {
                    this.portNo.Parent = (short) 1;
                    this.portNo.Branches.Add((short) 3);
                    this.portNo.Branches.Add((short) 2);
                    this.movement.Set(item0.Point, item0.Vector, item2.Point, item2.Vector, item1.Point, item1.Vector);
                    if (this.IsShapeT112() || this.IsShapeT135() || this.IsShapeT180())
                    {
                        this.movement.Set(item2.Point, item2.Vector, item0.Point, item0.Vector, item1.Point, item1.Vector);
                        this.portNo.Parent = (short) 2;
                        this.portNo[1] = (short) 1;
                    }
                }
            }
            else if (item1.Vector.IsParallel(item2.Vector))
            {
                Size size1 = item2.GetKinkOffRectDuctSize(item1);
                var size_flag = true;

                if (item1.Size.Type == size1.Type)
                {
                    size_flag = Size.IsEqualsAndExceed(item1.Size, size1, sizetable);
                }

                if ((!size_flag && !noSizeCheck || rev)
                    && (!Size.IsExceed(size1, item1.Size, sizetable) || noSizeCheck || !rev)
                    && (item == null || !item.Vector.IsNear(item1.Vector)))
                {
                    this.portNo.Parent = (short) 3;
                    this.portNo.Branches.Add((short) 2);
                    this.portNo.Branches.Add((short) 1);
                    this.movement.Set(item2.Point, item2.Vector, item1.Point, item1.Vector, item0.Point, item0.Vector);
                    if (this.IsShapeT112() || this.IsShapeT135() || this.IsShapeT180())
                    {
                        // 配管部材の「＋－逆転」
                        this.movement.Set(item1.Point, item1.Vector, item2.Point, item2.Vector, item0.Point, item0.Vector);
                        this.portNo[0] = (short) 1;
                        this.portNo[1] = (short) 2;
                    }
                }
                else
                {
                    this.portNo.Parent = (short) 3;
                    this.portNo.Branches.Add((short) 1);
                    this.portNo.Branches.Add((short) 2);
                    this.movement.Set(item1.Point, item1.Vector, item2.Point, item2.Vector, item0.Point, item0.Vector);
                    if (this.IsShapeT112() || this.IsShapeT135() || this.IsShapeT180())
                    {
                        this.movement.Set(item2.Point, item2.Vector, item1.Point, item1.Vector, item0.Point, item0.Vector);
                        this.portNo[0] = (short) 2;
                        this.portNo[1] = (short) 1;
                    }
                }
            }
            else
            {
                short index = 0;
                bool byOrientation = false;

                if (!item0.Size.IsRectDuctCategory() && !item1.Size.IsRectDuctCategory() && !item2.Size.IsRectDuctCategory())
                {
                    bool concave = false;
                    ValleLia.Math.Point point11 = ValleLia.Math.Point.Cross(item0.Vector, item1.Vector);

                    if (item2.Vector.IsParallel(point11))
                    {
                        ValleLia.Math.Point point12 = ValleLia.Math.Point.Cross(item0.Vector, item2.Vector);
                        concave = item1.Vector.IsParallel(point12);
                    }

                    if (concave)
                    {
                        // 凹字配管の場合
                        index = 3;
                        byOrientation = true;
                        if (item0.Size.IsEquals(item1.Size, sizetable) && item0.Size.IsEquals(item2.Size, sizetable))
                        {
                            if (System.Math.Abs(item0.Vector.Z) >= System.Math.Abs(item1.Vector.Z) && System.Math.Abs(item0.Vector.Z) >= System.Math.Abs(item2.Vector.Z))
                            {
                                index = 1;
                            }
                            else if (System.Math.Abs(item1.Vector.Z) >= System.Math.Abs(item0.Vector.Z) && System.Math.Abs(item1.Vector.Z) >= System.Math.Abs(item2.Vector.Z))
                            {
                                index = 2;
                            }
                        }
                        else if (Size.IsEqualsAndLess(item0.Size, item1.Size, sizetable) && Size.IsEqualsAndLess(item0.Size, item2.Size, sizetable))
                        {
                            index = 1;
                        }
                        else if (Size.IsEqualsAndLess(item1.Size, item0.Size, sizetable))
                        {
                            index = !Size.IsEqualsAndLess(item1.Size, item2.Size, sizetable) ? index : (short)2;
                        }
                    }
                    else
                    {
                        double component01 = System.Math.Abs(item0.Vector.ComponentsOfVector(item1.Vector));
                        double component02 = System.Math.Abs(item0.Vector.ComponentsOfVector(item2.Vector));
                        double component12 = System.Math.Abs(item1.Vector.ComponentsOfVector(item2.Vector));
                        if (component01 > component02 && component01 > component12)
                        {
                            this.portNo.Parent = (short) 1;
                            this.portNo.Branches.Add((short) 2);
                            this.portNo.Branches.Add((short) 3);
                            this.movement.Set(item0.Point, item0.Vector, item1.Point, item1.Vector, item2.Point, item2.Vector);
                        }
                        else if (component02 > component01 && component02 > component12)
                        {
                            this.portNo.Parent = (short) 1;
                            this.portNo.Branches.Add((short) 3);
                            this.portNo.Branches.Add((short) 2);
                            this.movement.Set(item0.Point, item0.Vector, item2.Point, item2.Vector, item1.Point, item1.Vector);
                        }
                        else
                        {
                            this.portNo.Parent = (short) 3;
                            this.portNo.Branches.Add((short) 1);
                            this.portNo.Branches.Add((short) 2);
                            this.movement.Set(item1.Point, item1.Vector, item2.Point, item2.Vector, item0.Point, item0.Vector);
                        }
                        this.movement.Set("Y");
                    }
                }
                else
                {
                    ValleLia.Math.Point point1 = ValleLia.Math.Point.Cross(item0.Vector, item1.Vector);
                    bool perpendicular = item2.Vector.IsParallel(point1);
                    if (!perpendicular)
                    {
                        ValleLia.Math.Point point2 = ValleLia.Math.Point.Cross(item0.Vector, item2.Vector);
                        perpendicular = item1.Vector.IsParallel(point2);
                    }

                    if (perpendicular)
                    {
                        index = 3;
                        if (System.Math.Abs(item0.Vector.Z) >= System.Math.Abs(item1.Vector.Z) && System.Math.Abs(item0.Vector.Z) >= System.Math.Abs(item2.Vector.Z))
                        {
                            index = 1;
                        }
                        else if (System.Math.Abs(item1.Vector.Z) >= System.Math.Abs(item0.Vector.Z) && System.Math.Abs(item1.Vector.Z) >= System.Math.Abs(item2.Vector.Z))
                        {
                            index = 2;
                        }
                    }
                    else
                    {
                        this.portNo.Parent = (short) 3;
                        this.portNo.Branches.Add((short) 1);
                        this.portNo.Branches.Add((short) 2);
                        this.movement.Set(item1.Point, item1.Vector, item2.Point, item2.Vector, item0.Point, item0.Vector);
                    }
                }

                switch (index)
                {
                    case 1:
                    {
                        bool flip = byOrientation
                            ? item0.Vector.ComponentsOfVector(ValleLia.Math.Point.Cross(item2.Vector, item1.Vector)) < 0.0
                            : rev;
                        short[] order = { (short)(flip ? 3 : 2), (short)(flip ? 2 : 3), 1 };
                        this.portNo.Parent = (short)(Array.IndexOf<short>(order, (short)1) + 1);
                        this.portNo.Branches.Add((short)(Array.IndexOf<short>(order, (short)2) + 1));
                        this.portNo.Branches.Add((short)(Array.IndexOf<short>(order, (short)3) + 1));
                        if (flip)
                            this.movement.Set(item2.Point, item2.Vector, item1.Point, item1.Vector, item0.Point, item0.Vector);
                        else
                            this.movement.Set(item1.Point, item1.Vector, item2.Point, item2.Vector, item0.Point, item0.Vector);
                        break;
                    }
                    case 2:
                    {
                        bool flip = byOrientation
                            ? item1.Vector.ComponentsOfVector(ValleLia.Math.Point.Cross(item2.Vector, item0.Vector)) < 0.0
                            : rev;
                        short[] order = { (short)(flip ? 3 : 1), (short)(flip ? 1 : 3), 2 };
                        this.portNo.Parent = (short)(Array.IndexOf<short>(order, (short)1) + 1);
                        this.portNo.Branches.Add((short)(Array.IndexOf<short>(order, (short)2) + 1));
                        this.portNo.Branches.Add((short)(Array.IndexOf<short>(order, (short)3) + 1));
                        if (flip)
                            this.movement.Set(item2.Point, item2.Vector, item0.Point, item0.Vector, item1.Point, item1.Vector);
                        else
                            this.movement.Set(item0.Point, item0.Vector, item2.Point, item2.Vector, item1.Point, item1.Vector);
                        break;
                    }
                    case 3:
                    {
                        bool flip = byOrientation
                            ? item2.Vector.ComponentsOfVector(ValleLia.Math.Point.Cross(item1.Vector, item0.Vector)) < 0.0
                            : rev;
                        short[] order = { (short)(flip ? 2 : 1), (short)(flip ? 1 : 2), 3 };
                        this.portNo.Parent = (short)(Array.IndexOf<short>(order, (short)1) + 1);
                        this.portNo.Branches.Add((short)(Array.IndexOf<short>(order, (short)2) + 1));
                        this.portNo.Branches.Add((short)(Array.IndexOf<short>(order, (short)3) + 1));
                        if (flip)
                            this.movement.Set(item1.Point, item1.Vector, item0.Point, item0.Vector, item2.Point, item2.Vector);
                        else
                            this.movement.Set(item0.Point, item0.Vector, item1.Point, item1.Vector, item2.Point, item2.Vector);
                        break;
                    }
                }
            }

            item0.No = this.portNo.Parent;
            item1.No = this.portNo[0];
            item2.No = this.portNo[1];
            // 分岐点が３点の場合はポートナンバーを追加し、最新の分岐点ポートナンバーをずらす。
            if (this.BranchNodeCount == 3)
            {
                this.portNo.Branches.Add(this.portNo[1]);
                this.portNo[1] = this.portNo[0];
                this.portNo[0] = this.portNo.Parent;
                this.portNo.Parent = 0;
            }
            ChainedItems chainedItems = new ChainedItems();
            chainedItems.Add(item0);
            chainedItems.Add(item1);
            chainedItems.Add(item2);
            GC.KeepAlive(this);
            return chainedItems;
        }

#endregion
    }
}
