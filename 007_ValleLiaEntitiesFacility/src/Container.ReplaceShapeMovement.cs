/*
 * Rebuilds the connection items of a container node when its fitting shape is replaced, working on
 * item geometry (points, direction vectors, normals and sizes of ChainedItem objects) and on the
 * node's shared Movement and PortNo state. ReplaceShape_Setmovement turns two items into a bend
 * pair, moving both onto the meeting point of their centre lines and recording points, vectors and
 * a shape type in node.Movement. The ReplaceShape_AddItems methods compare a requested shape type
 * with node.Movement.ShapeType and, when it differs, either build the second to fourth items or
 * clear the node's work paths, handing any items they create back through ref parameters.
 * ReplaceShape_GetReverseFlag matches item directions against a reference list to settle the
 * reverse flag, and the last two methods choose the shape type and the item list to work from.
 */
namespace ValleLia.Entities.Facility
{
    using System;
    using System.Collections.Generic;

    using ValleLia.Math;
    using ValleLia.Entities.FacilityItems;
    using ValleLia.Databases;

    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        #region ReplaceShape
        /// <summary>
        /// Turns item0 and item1 into a bend pair and returns a new list holding them as No 1 and
        /// No 2. It places both on the meeting point of their centre lines, records the movement,
        /// offsets item1 along its own direction by the length from
        /// ReplaceShape_Setmovement_CalcBumpHopperToMainCenterLengthPoint, settles item1's normal
        /// and the reverse flag against wItems[1], and remaps port numbers. The instances passed in
        /// are changed and are the ones returned, and item0 ends up as a copy of item1 with its
        /// size, direction, start point and type names replaced.
        /// </summary>
        private ChainedItems ReplaceShape_Setmovement(ContainerNode node, ChainedItem item0, ChainedItem item1, ChainedItems wItems)
        {
            // ナビゲーション先があるブランチノードは継続ポート扱い
            node.PortNo.Parent = 1;
            node.PortNo.Branches.Add(2);

            ContainerNode wParentRouteNode = node.GetWedgeParentRouteNode();

            // When the node has a wedge parent route node that is not the same object as its
            // Parent, the roles flip: the parent moves to port 2, PortNo[0] becomes 1 and the two
            // items are swapped, so every later step treats the other item as item0.
            if (wParentRouteNode != null && !Object.ReferenceEquals(node.Parent, wParentRouteNode))
            {
                node.PortNo.Parent = 2;
                node.PortNo[0] = 1;
                item0.Swap(item1);
            }

            // Snapshot of item0 taken after the possible swap but before its point and normal
            // change; the closing normal reset for rectangular ducts compares against this copy
            // rather than the rebuilt item0.
            ChainedItem citem0 = new ChainedItem();
            citem0.Copy(item0);

            // Outside the El category, item1's normal is moved onto its Y vector when item0's
            // direction has a smaller absolute component along that Y vector than along the
            // normal, so the normal ends up on the axis less aligned with item0. Example:
            // components 0.2 along Y and 0.9 along the normal replace the normal; rectangular duct
            // sizes swap width and height alongside.
            if (item1.Size.IsElCategory() == false)
            {
                if (System.Math.Abs(item0.Vector.ComponentsOfVector(item1.YVector)) < System.Math.Abs(item0.Vector.ComponentsOfVector(item1.Normal)))
                {
                    item1.Normal = item1.YVector;

                    // 中分類の両方が角ダクト形状ならスワップ
                    if (item1.Size.IsRectDuctType())
                    {
                        item1.Size.SwapWHSize();
                    }
                }
            }

            // Read after the possible normal change above and passed unchanged to
            // node.Movement.Set as the shift.
            ValleLia.Math.Point shift = item1.YVector;

            #region item0とitem1線路のつなぎ方を直線なら直線からつなげるように変更
            ValleLia.Math.Line crossRouteLine = new ValleLia.Math.Line();
            //開始位置通知フラグ
            byte zflag = 0;
            //終了位置通知フラグ
            byte jflag = 0;

            // zflag and jflag both depend on item0's size: 0 for a rectangular duct, 1 otherwise,
            // and each is passed to GetRouteCrossPoint as a bool for its line.
            if (item0.Size.IsRectDuctType())
            {
                zflag = 0;
            }
            else
            {
                zflag = 1;
            }

            // A second point 100 times the direction vector from each item's point, so each centre
            // line goes to GetRouteCrossPoint as a segment from the item's point along its
            // direction.
            ValleLia.Math.Point direVector1 = item1.Vector * 100;
            ValleLia.Math.Point connectEnd1A = item1.Point + direVector1;

            if (item0.Size.IsRectDuctType())
            {
                jflag = 0;
            }
            else
            {
                jflag = 1;
            }

            ValleLia.Math.Point direVector0 = item0.Vector * 100;
            ValleLia.Math.Point connectEnd0A = item0.Point + direVector0;

            if (GetRouteCrossPoint(item0.Point, connectEnd0A, zflag == 1,
                                      item1.Point, connectEnd1A, jflag == 1, ref crossRouteLine))
            {
                //交点があれば
                item0.Point = crossRouteLine.S;
                // On success crossRouteLine.S is taken as item0's point and E as item1's.
                item1.Point = crossRouteLine.E;
            }
            else
            {
                //交点がなければ項目の中心線を他の項目の中心線へ射影する
                ValleLia.Math.Point cp = item0.Project(item1.Point);
                item0.Point = cp;
                // item1 is projected from item0's just-moved point, not its original one, so
                // exchanging these two steps would give different points.
                ValleLia.Math.Point cp2 = item1.Project(item0.Point);
                item1.Point = cp2;
            }
            #endregion

            // Records both points, both directions and the shift while the points are still at the
            // crossing; item1's point moves again below.
            node.Movement.Set(item0.Point, item0.Vector, item1.Point, item1.Vector, shift, true);

            // The bend type is "B" unless the node is L90 ("B-90"), L45 or L135 (both "B-45"). L45
            // calls Movement.Set(true) and L135 Set(false); this file pairs Movement.Set(bool)
            // with changes of the reverse flag, and node.Movement.ReverseFlag is read further down
            // to flip item1's normal.
            string type = "B";
            if (node.IsShapeL90())
            {
                type = "B-90";
            }
            else if (node.IsShapeL45())
            {
                node.Movement.Set(true);

                type = "B-45";
            }
            else if (node.IsShapeL135())
            {
                node.Movement.Set(false);

                type = "B-45";
            }

            #region item1ナビゲーションダクトの中心線を半径０で計算
            // Defaults for the final item0: start at item1's crossing point, pointing against
            // item1, with item1's size. A rectangular duct item0 replaces the point and direction
            // with item0's point and the reversed direction of lengthPnt; any other item0 keeps
            // them but takes its own size.
            ValleLia.Math.Point swpnt = item1.Point;
            ValleLia.Math.Point swvec = -item1.Vector;

            ValleLia.Entities.FacilityItems.Size wSize = new ValleLia.Entities.FacilityItems.Size();

            wSize.Copy(item1.Size);

            ValleLia.Math.Point lengthPnt;
            //route計算
            lengthPnt = ReplaceShape_Setmovement_CalcBumpHopperToMainCenterLengthPoint(type, item0, item1, node);

            //ダクトだったら
            if (item0.Size.IsRectDuctType())
            {
                swvec = -lengthPnt.UnitVector();
                swpnt = item0.Point;
            }
            else
            {
                wSize.Copy(item0.Size);
            }

            // item1.Length is set to the negative length of the offset, taken before lengthPnt is
            // re-aimed below.
            item1.Length = -(lengthPnt.Length());

            ValleLia.Math.Point uvec = lengthPnt.UnitVector();

            // When the offset is not along item1, it is replaced by a vector along item1.Vector
            // scaled by the offset length divided by the cosine of the angle between them (the
            // angle is converted with ToRadian before Cos). Example: length 100 at 60 degrees
            // gives cos 0.5, so item1.Vector is scaled by 200. When the cosine is near zero the
            // raw length 100 is kept, avoiding a division by zero.
            if (!uvec.IsParallel(item1.Vector))
            {
                double b = ValleLia.Math.Point.Angle(lengthPnt.UnitVector(), item1.Vector);
                double bb = lengthPnt.Length();
                double bbb = System.Math.Cos(ValleLia.Math.Angle.ToRadian(b));
                if (!ValleLia.Math.Calc.IsNearZero(bbb))
                {
                    bb = bb / bbb;
                }
                lengthPnt = item1.Vector * bb;
            }

            // item1's point moves by the offset; its length was already stored above.
            item1.Point += lengthPnt;

            #region item1の法線を元に戻す

            // A clearly negative component of item0's direction along item1's Y vector flips
            // item1's normal, while a near-zero one leaves it; a reversed movement flips it once
            // more, so the two conditions together cancel out.
            ValleLia.Math.Point slib41 = item1.YVector;
            double slib42 = item0.Vector.ComponentsOfVector(slib41);
            if (!ValleLia.Math.Calc.IsNearZero(slib42) && slib42 < 0)
            {
                item1.Normal *= -1;
            }
            #endregion

            if (node.Movement.ReverseFlag)
            {
                item1.Normal *= -1;
            }
            #endregion

            // Only runs when wItems has an entry at index 1; its normal is the reference, negated
            // when WorkDuctParameter's "Direction" entry equals the string compared below.
            if (wItems != null && wItems[1] != null)
            {
                ValleLia.Math.Point checknormal = wItems[1].Normal;

                if (node.WorkDuctParameter != null && node.WorkDuctParameter.Count > 0)
                {
                    string key = "Direction";

                    if (node.WorkDuctParameter[key] == "Ture")
                    {
                        checknormal = -checknormal;
                    }
                }
                //法線が同じか判断
                bool isInversion = false;
                // Only a normal that is parallel to checknormal and points the opposite way counts;
                // any other leaves both the reverse flag and the normal as they are.
                bool isparallel = item1.Normal.IsParallel(checknormal, ref isInversion) && isInversion;

                // On an opposite normal both the movement flag and item1's normal are toggled, so
                // item1 then faces the same way as the reference.
                if (isparallel)
                {   //法線が同じなら元に戻したフラグ
                    if (!node.Movement.ReverseFlag)
                    {
                        node.Movement.Set(true);
                    }
                    else
                    {
                        node.Movement.Set(false);
                    }
                    item1.Normal = item1.Normal * -1;
                }
            }

            // item0 is rebuilt from the adjusted item1, then given the size and direction chosen
            // above. The movement is set with item1's moved point, the new direction and its Y
            // vector before item0's point is replaced by swpnt, and the type names are cleared so
            // item0 does not carry item1's connection types.
            ChainedItems items = new ChainedItems();

            item0.Copy(item1);
            item0.Size.Copy(wSize);
            item0.Vector = swvec;
            ValleLia.Math.Point newnormal = item0.YVector;
            node.Movement.Set(item0.Point, item0.Vector, newnormal);
            node.Movement.Set(type);
            item0.Point = swpnt;
            item0.ConnectTypeName = "";
            item0.InsertTypeName = "";
            item0.PipeTypeName = "";

            #region 分岐の部品
            // With two branch nodes, the port held in PortNo[0] is pushed onto the branch list,
            // PortNo[0] takes the parent port and the parent port becomes 0. Example from the
            // wedge case: parent 2 and PortNo[0] 1 give branch 1 added, PortNo[0] 2, parent 0.
            if (node.BranchNodeCount == 2)
            {
                node.PortNo.Branches.Add(node.PortNo[0]);

                short wPortNo = node.PortNo.Parent;
                node.PortNo[0] = wPortNo;
                node.PortNo.Parent = 0;
            }
            #endregion

            // Numbers are set last so the returned pair is No 1 then No 2 whatever was copied into
            // item0.
            item0.No = 1;
            item1.No = 2;

            #region 1)ダクトのカーブが２分岐になっているとき、法線の向きを再セット
            // For a rectangular duct in the snapshot, sPoint2 is the unit normal of the plane
            // spanned by the old item0 direction and item1's direction; an empty result skips the
            // block. When the old item0 has its normal or Y vector along that plane normal, the
            // reset happens only if item1 is also a rectangular duct with neither axis along it;
            // otherwise it always happens.
            if (citem0.Size.IsRectDuctType())
            {
                ValleLia.Math.Point sPoint1 = ValleLia.Math.Point.Cross(citem0.Vector, item1.Vector);
                ValleLia.Math.Point sPoint2 = sPoint1.UnitVector();
                if (!sPoint2.IsEmpty())
                {
                    bool resetNormal;
                    if (citem0.Normal.IsParallel(sPoint2) || citem0.YVector.IsParallel(sPoint2))
                    {
                        //角ダクトtp90の場合は以下手順を踏まない
                        resetNormal = item1.Size.IsRectDuctType() &&
                                      !item1.Normal.IsParallel(sPoint2) && !item1.YVector.IsParallel(sPoint2);
                    }
                    else
                    {
                        resetNormal = true;
                    }

                    if (resetNormal)
                    {
                        // The new item0 normal is the old item0 normal, kept when it has a
                        // positive component along item1's normal and negated otherwise (a zero
                        // component also negates), and the movement type falls back to plain "B"
                        // whenever this reset runs.
                        if (item1.Normal.ComponentsOfVector(citem0.Normal) > 0)
                        {
                            item0.Normal = citem0.Normal;
                        }
                        else
                        {
                            ValleLia.Math.Point nItem0Normal = -citem0.Normal;
                            item0.Normal = nItem0Normal;
                        }
                        string stype = "B";
                        node.Movement.Set(stype);
                    }
                }
            }
            #endregion

            items.Add(item0);
            items.Add(item1);
            // GC.KeepAlive keeps this container reachable up to this point of the method.
            GC.KeepAlive(this);
            return items;
        }

        /// <summary>
        /// Acts only when type is non-empty, not "J", and the node's current ShapeType is non-empty
        /// and does not start with type. Straight and bend targets get a second item, L targets a
        /// branch item, T, X, Y and W targets two or three items; each is appended to items and the
        /// movement type is set, and any other target clears the node's work paths. Items passed in
        /// are reused as they are, except item1 after an L shape, and newly built ones are returned
        /// through the ref parameters.
        /// </summary>
        private void ReplaceShape_AddItems1(ContainerNode node, string type, string beforshapeType, bool reverseFlag,
            ChainedItems items, ref ChainedItem item0, ref ChainedItem item1, ref ChainedItem item2, ref ChainedItem item3)
        {
            //リプレイスの場合
            if (node != null)
            {
                if (!string.IsNullOrEmpty(type))
                {
                    if (type != "J")
                    {
                        //区分内容に違いがあれば
                        if (!string.IsNullOrEmpty(node.Movement.ShapeType))
                        {
                            //形状区分に空白がなければ処理
                            if (node.Movement.ShapeType.StartsWith(type) == false)
                            {
                                ValleLia.Math.Point wvec;

                                // Straight and bend targets. Coming from an L shape the given
                                // item1 is dropped, so a new one is always built: a copy of
                                // items[1] numbered 2 with reversed direction, taking the node's
                                // work size when work shape types exist.
                                if (type == "S(S)" || type == "S" || type == "S(H)" || type.StartsWith("B"))
                                {
                                    if (beforshapeType.StartsWith("L"))
                                    {
                                        item1 = null;
                                    }
                                    if (item1 == null)
                                    {
                                        #region 垂直用
                                        item1 = new ChainedItem();

                                        // 第二項目座標
                                        item1.Copy(items[1]);

                                        item1.No = 2;

                                        if (node.WorkShapeType != null && node.WorkShapeType.Count > 0)
                                        {
                                            item1.Size.Copy(node.GetWorkSize());
                                        }

                                        wvec = -item1.Vector;
                                        item1.SetVector(wvec);
                                        #endregion
                                    }

                                    // For bend targets, an item1 whose normal lies along item0's Y
                                    // vector takes item0's normal instead, with width and height
                                    // swapped for rectangular ducts; El-category sizes are left
                                    // alone.
                                    if (type.StartsWith("B"))
                                    {
                                        ValleLia.Math.Point gYVector = item0.YVector;
                                        if (gYVector.IsParallel(item1.Normal))
                                        {
                                            if (!item1.Size.IsElCategory())
                                            {
                                                item1.Normal = item0.Normal;

                                                // 中分類の両方が角ダクト形状ならスワップ
                                                if (item1.Size.IsRectDuctType())
                                                {
                                                    item1.Size.SwapWHSize();
                                                }
                                            }
                                        }
                                    }
                                    items.Add(item1);
                                    node.Movement.Set(type);

                                    // Only the straight types go through ReversePartsAlignmentInfo
                                    // from item index 1; bends skip it.
                                    if (type.StartsWith("B") == false)
                                    {
                                        ReversePartsAlignmentInfo(node, items, 1, reverseFlag);
                                    }
                                }
                                #region 分岐用
                                else if (type.StartsWith("L"))
                                {
                                    // A missing branch item is a copy of items[1] pointed along
                                    // the movement's Y vector, with the work size when work shape
                                    // types exist.
                                    if (item1 == null)
                                    {
                                        #region 分岐用
                                        item1 = new ChainedItem();

                                        //第二項目座標
                                        item1.Copy(items[1]);
                                        ValleLia.Math.Point slib313 = node.Movement.YVector;
                                        item1.SetVector(slib313);

                                        item1.No = 2;
                                        #endregion

                                        if (node.WorkShapeType != null && node.WorkShapeType.Count > 0)    //絞り分岐の場合入れ子リストが入っている場合
                                        {
                                            item1.Size.Copy(node.GetWorkSize());        //ノードのデータからサイズをコピー　※分岐の計算用
                                        }
                                    }
                                    //アイテムにアイテム１を追加
                                    items.Add(item1);

                                    node.Movement.Set(type);


                                    ReversePartsAlignmentInfo(node, items, 1, reverseFlag);
                                }
                                else if (type.StartsWith("T") || type.StartsWith("X") ||
                                         type.StartsWith("Y") || type.StartsWith("W"))
                                {
                                    // Tee, cross, Y and W targets: item1 reversed from items[1]
                                    // (No 2), item2 along the movement Y vector (No 3), and for X
                                    // only item3 along the negative Y vector (No 4). Each missing
                                    // item is built from items[1] and takes the work size when
                                    // work shape types exist.
                                    if (item1 == null)
                                    {
                                        item1 = new ChainedItem();

                                        item1.Copy(items[1]);

                                        ValleLia.Math.Point wvec2 = -item1.Vector;
                                        item1.SetVector(wvec2);

                                        item1.No = 2;

                                        if (node.WorkShapeType != null && node.WorkShapeType.Count > 0)
                                        {
                                            item1.Size.Copy(node.GetWorkSize());
                                        }
                                    }
                                    items.Add(item1);

                                    if (item2 == null)
                                    {
                                        item2 = new ChainedItem();

                                        item2.Copy(items[1]);
                                        ValleLia.Math.Point slib40 = node.Movement.YVector;
                                        item2.SetVector(slib40);
                                        item2.No = 3;

                                        if (node.WorkShapeType != null && node.WorkShapeType.Count > 0)
                                        {
                                            item2.Size.Copy(node.GetWorkSize());
                                        }
                                    }
                                    items.Add(item2);

                                    if (type.StartsWith("X"))
                                    {
                                        if (item3 == null)
                                        {
                                            item3 = new ChainedItem();

                                            item3.Copy(items[1]);
                                            ValleLia.Math.Point wvec3 = -node.Movement.YVector;
                                            item3.SetVector(wvec3);

                                            item3.No = 4;

                                            if (node.WorkShapeType != null && node.WorkShapeType.Count > 0)
                                            {
                                                item3.Size.Copy(node.GetWorkSize());
                                            }
                                        }
                                        items.Add(item3);
                                    }
                                    node.Movement.Set(type);


                                    ReversePartsAlignmentInfo(node, items, 1, reverseFlag);
                                }
                                #endregion
                                else
                                {
                                    //～形状で無い場合パスをクリアする
                                    node.ClearWorkPaths();
                                }
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Replaces a node's shape by a tee or cross, or restores a half-cut bend, under the same
        /// type guard as ReplaceShape_AddItems1. Successful changes finish by setting the movement
        /// type and calling SetItemsSize against wItems.
        /// </summary>
        private void ReplaceShape_AddItems2(ContainerNode node, string type, string beforshapeType,
            ChainedItems items, ChainedItems wItems, ref ChainedItem item0, ref ChainedItem item1, ref ChainedItem item2, ref ChainedItem item3)
        {
            if (node != null)
            {
                if (items != null)
                {
                    //区分内容に違いがあれば
                    if (!string.IsNullOrEmpty(type) && type != "J" &&
                        !string.IsNullOrEmpty(node.Movement.ShapeType) &&
                        node.Movement.ShapeType.StartsWith(type) == false)
                    {
                        // Nodes whose current shape is neither "S" nor "S(S)" follow the L rules;
                        // straight nodes take the simpler branch further down.
                        if ((node.Movement.ShapeType != "S") && (node.Movement.ShapeType != "S(S)"))
                        {
                            // Only matching angle pairs qualify: L90 to T-90 or X-90, L45 to T-45
                            // or X-45, or any L shape to plain "T" or "X"; any other target clears
                            // the work paths.
                            if ((node.IsShapeL90() && (type.StartsWith("T-90") || type.StartsWith("X-90"))) ||
                                (node.IsShapeL45() && (type.StartsWith("T-45") || type.StartsWith("X-45"))) ||
                                (node.IsShapeL() && (type == "T" || type == "X")))
                            {
                                // The existing third entry is copied into a new item numbered 3
                                // and appended; port 2 is removed, and port 3 becomes the parent
                                // port when the node has a Parent and its parent port is 0,
                                // otherwise a branch.
                                item2 = new ChainedItem();

                                item2.Copy(items[2]);

                                item2.No = 3;

                                items.Add(item2);

                                node.PortNo.Remove(2);

                                if (node.Parent != null && node.PortNo.Parent == 0)
                                {
                                    node.PortNo.Parent = 3;
                                }
                                else
                                {
                                    node.PortNo.Branches.Add(3);
                                }

                                #region 分岐用
                                // item2 is then rebuilt from items[1] as item No 2 with reversed
                                // direction and ConnectEnd set, and written back with Update; the
                                // ref item2 returned to the caller is this No 2 item, not the No 3
                                // copy appended above.
                                item2 = null;
                                if (item2 == null)
                                {
                                    item2 = new ChainedItem();

                                    //第二項目座標
                                    item2.Copy(items[1]);

                                    item2.No = 2;

                                    ValleLia.Math.Point wvec2 = -item2.Vector;
                                    item2.SetVector(wvec2);

                                    if (node.WorkShapeType != null && node.WorkShapeType.Count > 0)    //絞り分岐の場合入れ子リストが入っている場合
                                    {
                                        item2.Size.Copy(node.GetWorkSize());        //ノードのデータからサイズをコピー　※分岐の計算用
                                    }

                                    item2.ConnectEnd = true;
                                }
                                items.Update(item2);
                                #endregion


                                // An X target also gets item No 4 from items[3], reversed and
                                // marked ConnectEnd, when no item3 was passed in.
                                if (type.StartsWith("X"))
                                {
                                    if (item3 == null)
                                    {
                                        item3 = new ChainedItem();
                                        item3.Copy(items[3]);

                                        item3.No = 4;

                                        ValleLia.Math.Point wvec3 = -item3.Vector;
                                        item3.SetVector(wvec3);

                                        if (node.WorkShapeType != null && node.WorkShapeType.Count > 0)
                                        {
                                            item3.Size.Copy(node.GetWorkSize());
                                        }

                                        item3.ConnectEnd = true;
                                    }
                                    items.Add(item3);
                                }

                                node.Movement.Set(type);


                                SetItemsSize(node, wItems, items);
                            }
                            else
                            {
                                node.ClearWorkPaths();
                            }
                        }
                        else
                        {
                            // Straight nodes accept any T or X target: item2 (No 3) follows the
                            // movement Y vector and, for X, item3 (No 4) its negative, both marked
                            // ConnectEnd when built here; other targets clear the work paths.
                            if (type.StartsWith("T") || type.StartsWith("X"))
                            {
                                if (item2 == null)
                                {
                                    item2 = new ChainedItem();

                                    item2.Copy(items[1]);
                                    ValleLia.Math.Point slib31 = node.Movement.YVector;
                                    item2.SetVector(slib31);

                                    item2.No = 3;

                                    if (node.WorkShapeType != null && node.WorkShapeType.Count > 0)
                                    {
                                        item2.Size.Copy(node.GetWorkSize());
                                    }

                                    item2.ConnectEnd = true;
                                }
                                items.Add(item2);

                                if (type.StartsWith("X"))
                                {
                                    if (item3 == null)
                                    {
                                        item3 = new ChainedItem();

                                        item3.Copy(items[3]);
                                        ValleLia.Math.Point wvec2 = -node.Movement.YVector;
                                        item3.SetVector(wvec2);

                                        item3.No = 4;

                                        if (node.WorkShapeType != null && node.WorkShapeType.Count > 0)
                                        {
                                            item3.Size.Copy(node.GetWorkSize());
                                        }

                                        item3.ConnectEnd = true;
                                    }
                                    items.Add(item3);
                                }
                                node.Movement.Set(type);


                                SetItemsSize(node, wItems, items);
                            }
                            else
                            {
                                node.ClearWorkPaths();
                            }
                        }
                    }
                    else if (beforshapeType == "S(S)")
                    {
                        // もとが半抜きベンドでNVフィッティングの要素がかぶっているならもとに戻す
                        if (node.Movement.ShapeType == "S" && !node.Movement.IsProxy())
                        {
                            // Reached only when no shape change applies and the previous shape was
                            // "S(S)": a node now at "S" and not a proxy goes back to "S(S)" only
                            // if item0 and item1 overlap both fully (checked with the document's
                            // size table) and partly (tolerance 0.0), carry the same pipe type
                            // name (two empty names count as the same) and share the same size
                            // type.
                            if (item0.IsLapOver_Full(item1, Size.GetSizeTable(this.DocumentSettings)) == true &&
                                item0.IsLapOver_Part(item1, 0.0) == true)
                            {
                                if ((string.IsNullOrEmpty(item0.PipeTypeName) && string.IsNullOrEmpty(item1.PipeTypeName)) ||
                                    item0.PipeTypeName == item1.PipeTypeName)
                                {
                                    if (item0.Size.Type == item1.Size.Type)
                                    {
                                        node.Movement.Set(beforshapeType);
                                    }
                                }
                            }
                        }
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Handles a change from a tee to a cross under the same type guard. A change between two
        /// T-90 variants or two T-45 variants does nothing; otherwise only a node that is currently
        /// T90 with a target starting with "X-90" gets a fourth item, and every other case clears
        /// the work paths.
        /// </summary>
        private void ReplaceShape_AddItems3(ContainerNode node, string type, string beforshapeType,
            ChainedItems items, ChainedItems wItems, ref ChainedItem item0, ref ChainedItem item1, ref ChainedItem item2, ref ChainedItem item3)
        {
            //リプレイスの場合(操作： Ｔ型へ変更する)
            if (node != null)
            {
                if (items != null)
                {
                    if (!string.IsNullOrEmpty(type))
                    {
                        if (type != "J")
                        {
                            //区分内容に違いがあれば
                            if (!string.IsNullOrEmpty(node.Movement.ShapeType))
                            {
                                if (node.Movement.ShapeType.StartsWith(type) == false)
                                {
                                    Size wSize = new Size();

                                    if (!(node.Movement.ShapeType.StartsWith("T-90") &&
                                          type.StartsWith("T-90")))
                                    {
                                        if (!(node.Movement.ShapeType.StartsWith("T-45") &&
                                              type.StartsWith("T-45")))
                                        {
                                            if (node.IsShapeT90())
                                            {
                                                if (type.StartsWith("X-90"))
                                                {
                                                    // item3 is cleared first, so a fresh No 4 item is
                                                    // always built from items[3], reversed, marked
                                                    // ConnectEnd and written with Update. Without work
                                                    // shape types its size is copied from items[3]'s own
                                                    // size object, which wSize then refers to.
                                                    item3 = null;

                                                    if (item3 == null)
                                                    {
                                                        item3 = new ChainedItem();

                                                        item3.Copy(items[3]);

                                                        item3.No = 4;

                                                        ValleLia.Math.Point wvec3 = -item3.Vector;
                                                        item3.SetVector(wvec3);

                                                        if (node.WorkShapeType != null && node.WorkShapeType.Count > 0)
                                                        {
                                                            item3.Size.Copy(node.GetWorkSize());
                                                        }
                                                        else
                                                        {
                                                            wSize = items[3].Size;
                                                            item3.Size.Copy(wSize);
                                                        }

                                                        item3.ConnectEnd = true;
                                                    }
                                                    items.Update(item3);

                                                    node.Movement.Set(type);

                                                    SetItemsSize(node, wItems, items);
                                                }
                                                else
                                                {
                                                    node.ClearWorkPaths();
                                                }
                                            }
                                            else
                                            {
                                                node.ClearWorkPaths();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Clears the node's work paths on any shape change (a non-empty type other than "J" that
        /// the current non-empty ShapeType does not start with) and leaves the item parameters
        /// untouched. node must be non-null once type is non-empty and not "J", since its Movement
        /// is read without a check.
        /// </summary>
        private void ReplaceShape_AddItems4(ContainerNode node, string type, string beforshapeType,
            ChainedItems items, ref ChainedItem item0, ref ChainedItem item1, ref ChainedItem item2, ref ChainedItem item3)
        {
            if (!string.IsNullOrEmpty(type))
            {
                if (type != "J")
                {
                    //区分内容に違いがあれば
                    if (!string.IsNullOrEmpty(node.Movement.ShapeType))
                    {
                        if (node.Movement.ShapeType.StartsWith(type) == false)
                        {
                            node.ClearWorkPaths();
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Decides whether the node's items run reversed against the reference list wItems,
        /// starting from node.Movement.ReverseFlag; a null node gives false and a null wItems
        /// returns the start value. The case is chosen by the highest item present: item3, else
        /// item2, else item1. Within a case the first rule whose directions match (IsNear) decides,
        /// and a rule with no match leaves the flag as it is.
        /// </summary>
        private bool ReplaceShape_GetReverseFlag(ContainerNode node, ChainedItems wItems, ChainedItem item0, ChainedItem item1, ChainedItem item2, ChainedItem item3)
        {
            if (node == null)
            {
                return false;
            }

            bool reverseFlag = node.Movement.ReverseFlag;

            if (wItems != null)
            {
                #region 乱立馬ナビゲーションダクト
                // Four items: wItems[1] along item1 and wItems[2] along item0 set an unset flag;
                // the mirrored match clears a set one, each also updating the movement flag.
                if (item3 != null)
                {
                    if ((wItems[1] != null && wItems[1].Vector.IsNear(item1.Vector)) &&
                        (wItems[2] != null && wItems[2].Vector.IsNear(item0.Vector)) &&
                        !node.Movement.ReverseFlag)
                    {
                        reverseFlag = true;

                        node.Movement.Set(true);
                    }
                    else if ((wItems[1] != null && wItems[1].Vector.IsNear(item0.Vector)) &&
                             (wItems[2] != null && wItems[2].Vector.IsNear(item1.Vector)) &&
                             node.Movement.ReverseFlag)
                    {
                        reverseFlag = false;

                        node.Movement.Set(false);
                    }
                }
                #endregion

                #region 都合（乱立）
                else if (item2 != null)
                {
                    // Three reference items: the six ordered pairs of item0, item1 and item2 are
                    // tried in turn. A pair with the higher-numbered item first (e.g. wItems[1]
                    // along item1, wItems[2] along item0) sets an unset flag, and the
                    // lower-numbered first clears a set one.
                    if (wItems.Count == 3)
                    {
                        if ((wItems[1] != null && wItems[1].Vector.IsNear(item1.Vector)) && (wItems[2] != null && wItems[2].Vector.IsNear(item0.Vector)) && !reverseFlag)
                        {
                            reverseFlag = true;

                            node.Movement.Set(true);
                        }
                        else if ((wItems[1] != null && wItems[1].Vector.IsNear(item0.Vector)) && (wItems[2] != null && wItems[2].Vector.IsNear(item1.Vector)) && reverseFlag)
                        {
                            reverseFlag = false;

                            node.Movement.Set(false);
                        }
                        else if ((wItems[1] != null && wItems[1].Vector.IsNear(item2.Vector)) && (wItems[2] != null && wItems[2].Vector.IsNear(item1.Vector)) && !reverseFlag)
                        {
                            reverseFlag = true;

                            node.Movement.Set(true);
                        }
                        else if ((wItems[1] != null && wItems[1].Vector.IsNear(item1.Vector)) && (wItems[2] != null && wItems[2].Vector.IsNear(item2.Vector)) && reverseFlag)
                        {
                            reverseFlag = false;

                            node.Movement.Set(false);
                        }
                        else if ((wItems[1] != null && wItems[1].Vector.IsNear(item2.Vector)) && (wItems[2] != null && wItems[2].Vector.IsNear(item0.Vector)) && !reverseFlag)
                        {
                            reverseFlag = true;

                            node.Movement.Set(true);
                        }
                        else if ((wItems[1] != null && wItems[1].Vector.IsNear(item0.Vector)) && (wItems[2] != null && wItems[2].Vector.IsNear(item2.Vector)) && reverseFlag)
                        {
                            reverseFlag = false;

                            node.Movement.Set(false);
                        }
                    }
                    else if (wItems.Count == 4)
                    {
                        // Four reference items: wItems[1] along item1 and wItems[2] along item0
                        // give true; wItems[1] along item0 gives false when wItems[2] lies along
                        // item1 and leaves the flag otherwise.
                        if ((wItems[1] != null && wItems[1].Vector.IsNear(item1.Vector)) && (wItems[2] != null && wItems[2].Vector.IsNear(item0.Vector)))
                        {
                            reverseFlag = true;
                        }
                        else if ((wItems[1] != null && wItems[1].Vector.IsNear(item0.Vector)) && (wItems[2] != null))
                        {
                            reverseFlag = !wItems[2].Vector.IsNear(item1.Vector) ? reverseFlag : false;
                        }

                        // The movement flag is cleared here whatever value is returned, unlike the
                        // three-item case, which keeps them in step.
                        node.Movement.Set(false);
                    }
                }
                #endregion

                else if (item1 != null)
                {
                    // Two reference items use the same set-or-clear rule for item0 and item1 only.
                    if (wItems.Count == 2)
                    {
                        if ((wItems[1] != null && wItems[1].Vector.IsNear(item1.Vector)) && (wItems[2] != null && wItems[2].Vector.IsNear(item0.Vector)) && !reverseFlag)
                        {
                            reverseFlag = true;

                            node.Movement.Set(true);
                        }
                        else if ((wItems[1] != null && wItems[1].Vector.IsNear(item0.Vector)) && (wItems[2] != null && wItems[2].Vector.IsNear(item1.Vector)) && reverseFlag)
                        {
                            reverseFlag = false;

                            node.Movement.Set(false);
                        }

                    }
                    else if (wItems.Count == 3 || wItems.Count == 4)
                    {
                        // Three or four reference items: wItems[1] along item1 with wItems[3] or
                        // wItems[2] along item0 gives true; wItems[1] along item0 with wItems[3]
                        // along item1 gives false, or with wItems[2] along item1 also false,
                        // otherwise unchanged. The movement flag is then cleared regardless.
                        if ((wItems[1] != null && wItems[1].Vector.IsNear(item1.Vector)) && (wItems[3] != null && wItems[3].Vector.IsNear(item0.Vector)))
                        {
                            reverseFlag = true;
                        }
                        else if ((wItems[1] != null && wItems[1].Vector.IsNear(item1.Vector)) && (wItems[2] != null && wItems[2].Vector.IsNear(item0.Vector)))
                        {
                            reverseFlag = true;
                        }
                        else if ((wItems[1] != null && wItems[1].Vector.IsNear(item0.Vector)) && (wItems[3] != null && wItems[3].Vector.IsNear(item1.Vector)))
                        {
                            reverseFlag = false;
                        }
                        else if ((wItems[1] != null && wItems[1].Vector.IsNear(item0.Vector)) && (wItems[2] != null))
                        {
                            reverseFlag = !wItems[2].Vector.IsNear(item1.Vector) ? reverseFlag:false;
                        }

                        node.Movement.Set(false);
                    }
                }
            }
            GC.KeepAlive(this);
            return reverseFlag;
        }

        /// <summary>
        /// Picks the shape type: the node's work shape type first. Otherwise, when items are given
        /// and the parts subset (the argument, else looked up by node.PartsSubSetID) is missing or
        /// IsElFixSizeBusduct is false for it, the El shape type derived from the items and the
        /// current ShapeType. Failing that, the entity's PartsShapeType, taken only when the node
        /// is not remaking its shape or its movement cannot turn; the result may still be null or
        /// empty.
        /// </summary>
        private string ReplaceShape_GetShapeType(ContainerNode node, FacilityEntity fentity, ChainedItems items, PartsSubSet subset)
        {
            string shapetype = node.GetWorkShapeType();

            if (string.IsNullOrEmpty(shapetype))
            {
                if (items != null)
                {
                    PartsSubSet wpss = subset;

                    if (subset == null)
                    {
                        wpss = FindPartsSubSet(node.PartsSubSetID);
                    }

                    if (wpss == null || wpss.IsElFixSizeBusduct() == false)
                    {
                        shapetype = items.GetElShapeType(node.Movement.ShapeType);      // 処理区分はすでに変更されている
                    }
                }
                if (string.IsNullOrEmpty(shapetype))
                {
                    if (fentity != null)
                    {
                        if (node.IsOnRemakeShape() == false || node.Movement.CanTurn() == false)
                        {
                            shapetype = fentity.PartsShapeType;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return shapetype;
        }
        /// <summary>
        /// Returns the work chained items matching item.Size, otherwise a copy of the entity's
        /// ChainedItems with centre points set, and null when node or item is null or nothing
        /// qualifies. Non-duct items in the result then get their connection type names aligned
        /// with item.
        /// </summary>
        private ChainedItems ReplaceShape_GetChainedItems(ContainerNode node, FacilityEntity fentity, ChainedItem item)
        {
            ChainedItems items = null;

            if (node != null && item != null)
            {
                items = node.GetWorkChainedItems(item.Size);

                if (items == null)
                {
                    if (fentity != null && fentity.ChainedItems != null)
                    {
                        // The entity list is used only when it has more items than the node's
                        // parent plus branch node count; example: 1 parent and 2 branch nodes give
                        // 3, so at least 4 items are needed.
                        int nCount = node.ParentNodeCount + node.BranchNodeCount;

                        if (fentity.ChainedItems.Count > nCount)
                        {
                            items = new ChainedItems();
                            items.Copy(fentity.ChainedItems);
                            items.SetCenterPoint();
                        }
                    }
                }
                if (items != null)
                {
                    if (items.Count > 0)
                    {
                        // isAllSame is taken over the whole list, ducts included. When all share
                        // one connect type, each non-duct item takes item's connect, insert and
                        // pipe type names; otherwise each keeps its names and only its insert type
                        // name is revised by GetReviseInsertTypeName. Duct-category items are left
                        // unchanged either way.
                        bool isAllSame = items.IsAllSameConnectType();

                        foreach (ChainedItem wItem in items.Dictionary.Values)
                        {
                            if (wItem.Size.IsDuctCategory() == false)
                            {
                                if (isAllSame)
                                {
                                    wItem.ConnectTypeName = item.ConnectTypeName;
                                    wItem.InsertTypeName = item.InsertTypeName;
                                    wItem.PipeTypeName = item.PipeTypeName;
                                }
                                else
                                {
                                    wItem.InsertTypeName = wItem.GetReviseInsertTypeName();
                                }
                            }
                        }
                    }
                }
                GC.KeepAlive(this);
                return items;
            }
            return items;
        }

        #endregion
    }
}
