/*
 * Builds the interactive tracker handles and the hidden-line entity for a facility entity. Both
 * builders return null unless the drawing surface is a design-symbol surface. CreateTrackers works
 * from the entity's container node and chained items. It adds pipe-create, port and
 * electric-wiring trackers first, then base-point pipe-create trackers, then rotate, move and
 * vertical-rotate trackers. Extra data rides in each tracker's Command string as "||"-separated
 * fields. CreateHiddenEntity starts from the basic hidden entity, adds the entity's primitives
 * with per-primitive hidden-line flags, and may add a bounding cube. The HiddenLineSettings
 * overload only derives the gap from the settings and delegates to the gap overload.
 */
using System;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 設備系エンティティクラス(のテンプレート)
    /// </summary>
    public abstract partial class FacilityEntity : PartsEntity
        , IMove, IRotate, IScale, IReverse
        , IDeleteRange, IModifyPieceMove
        , IModifyPieceRotate, IModifyPieceDelete
        , IContainerMove, IRouteInfomation
        , IBaseFloorName, IPrivateViewport
        , IElBoard, ISymbolSubscript
        , ISharedViewport
    {
        #region IDrawableの実装

        /// <summary>
        /// トラッカーを作成する
        /// </summary>
        /// <param name="drawingSurface">描画platform</param>
        /// <returns>トラッカーコレクションへの参照</returns>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            // Filled by reference through GetMoveCorrectionData, or set in the wedge branch, and
            // then written into the move tracker's command as the first and third angle fields.
            Double angleOne = 0, angleThird = 0;

            //描画先がデザインシンボル描画領域意外の時
            if (drawingSurface.Type != DrawingSurfaceType.DesignSymbol)
            {
                // GC.KeepAlive keeps this instance reachable for the garbage collector up to this
                // call, before the early null return.
                GC.KeepAlive(this);
                return null;
            }

            Trackers trackers;
            ContainerNode node;
            Tracker tracker;
            FacilityEntity newEntity = null;

            trackers = new Trackers();

            // The container node may be null, and later steps check it before use. Spiral duct
            // nipples, checked against this node, get no trackers at all.
            node = GetContainerNode();
            //スパイラルダクトニップルの場合は、トラッカーを生成させない
            if (IsSpiralDuctNipple(this, node))
            {
                return null;
            }

            // Controls whether a move tracker is created further down. A wedge node turns it off,
            // but a replacement route found on chained item 2 turns it back on.
            Boolean isRedirectRoute = true;  //  経路情報をリダイレクトして出力する

            //　楔ノードの場合は、リダイレクトさせない
            if (node != null && node.IsWedgeNode())
            {
                isRedirectRoute = false;
            }

            //  風量測定口の場合は連結要素品のトラッカーを作成しない
            Boolean ignoreGiveChainedItemTracker = this.IsAirVolumeMeasurementPort();

            Boolean isSingleDepiction = false;
            Boolean isSingleChainedItemPoint = false;
            // trackerBasePoint is where trackers are placed. commandBasePoint is written into the
            // move command only when the two points end up apart.
            Point trackerBasePoint = BasePoint;
            Point commandBasePoint = BasePoint;

            //単独表示の時
            if (canSingleDepiction(drawingSurface))
            {
                isSingleDepiction = true;
                if (!CanSingleChainedItemPoint())
                {
                    if (IsShowSingleMark())
                    {
                        trackerBasePoint = GetMarkPoint(drawingSurface);
                        commandBasePoint = MarkPoint;
                    }
                    else
                    {
                        isSingleDepiction = false;
                    }
                    if (IsRealSizeSingle(drawingSurface))
                    {
                        isSingleDepiction = false;
                    }
                }
                else
                {
                    isSingleChainedItemPoint = true;
                }
                // Subscript trackers are added whenever single depiction is possible, even when
                // isSingleDepiction was reset to false above.
                CreateSymbolSubScriptTrackers(trackers, drawingSurface);
            }

            // Design symbols that can extend chained items get only the port trackers and skip the
            // chained-item loop below. The other branch runs only when the entity is not an air
            // volume measurement port.
            if (CanExtendChainedItem(drawingSurface) && IsDesignSymbol())
            {
                AddDesignSymbolPortTrackers(trackers, drawingSurface, ValleLia.Application.PlanMode, true, true);
            }
            else if (!ignoreGiveChainedItemTracker)
            {
                if (canSingleDepiction(drawingSurface))
                {
                    AddDesignSymbolPortTrackers(trackers, drawingSurface, false, false, true);
                    if (!IsDesignSymbol())
                    {
                        AddConnectingPortElectricWireTrackers(trackers, drawingSurface, false);
                    }
                }
                else
                {
                    if (IsShowSingleConnectPort())
                    {
                        // Port trackers are collected in a separate collection first, so they can
                        // either be collapsed into one electric wiring tracker at BasePoint or
                        // copied over one by one.
                        Trackers portTrackers = new Trackers();
                        AddDesignSymbolPortTrackers(portTrackers, drawingSurface, false, false, true);
                        if (!IsDesignSymbol())
                        {
                            AddConnectingPortElectricWireTrackers(portTrackers, drawingSurface, true);
                        }
                        if (portTrackers.Count > 0)
                        {
                            if (IsShowSingleConnectPortOfBasePointOnly())
                            {
                                tracker = CreateElectricWiringCreateTracker(drawingSurface, BasePoint, "BasePoint(DesignSymbolConnectingPortElectric)");
                                if (tracker != null)
                                {
                                    trackers.Add(tracker);
                                }
                            }
                            else
                            {
                                foreach (Tracker portTracker in portTrackers.List)
                                {
                                    trackers.Add(portTracker);
                                }
                            }
                        }
                    }
                    // These wiring trackers are added directly with the flag false, separately
                    // from the ones gathered in portTrackers with the flag true.
                    AddConnectingPortElectricWireTrackers(trackers, drawingSurface, false);
                }

                // Chained items are numbered from 1 up to Count inclusive, and each number is
                // narrowed to Int16 for the item lookups.
                for (Int32 no = 1; no <= ChainedItems.Count; no++)
                {
                    Int16 itemNo = (Int16)no;
                    ChainedItem chainedItem;

                    //指定番目の連結要素品を取得
                    if (isSingleDepiction)
                    {
                        if (isSingleChainedItemPoint)
                        {
                            chainedItem = GetSingleChainedItem(itemNo, drawingSurface);
                        }
                        else
                        {
                            ChainedItem copyItem = new ChainedItem();
                            copyItem.Copy(get_ChainedItem(itemNo));
                            chainedItem = copyItem;
                            if (!IsMachine())
                            {
                                Point moveVector = GetSingleMoveVector(itemNo, 0, drawingSurface);
                                copyItem.Point = copyItem.Project(trackerBasePoint + moveVector);
                            }
                        }
                    }
                    else
                    {
                        chainedItem = get_ChainedItem(itemNo);
                    }

                    // A missing chained item is skipped, and no tracker is made for that number.
                    if (chainedItem == null)
                    {
                        continue;
                    }

                    tracker = null;

                    // A port with no node attached on its side and ConnectEnd set is an open end,
                    // so a pipe-create tracker is built from it.
                    if ((node == null || node.GetNodeOfPortNoSide(chainedItem.No) == null) && chainedItem.ConnectEnd)
                    {
                        //楔部材・カートンカラーの1番目には作成しない
                        if ((node != null && node.IsWedgeNode() || IsEqualsPartsData("動作タイプ", "Wedge")) && no == 1
                            || this.IsCardboardCollar() && no == 1)
                        {
                            continue;
                        }

                        // By default the drag starts at the port point. If the node can change
                        // parts and turn, it starts at BasePoint projected onto the item instead,
                        // snapped to BasePoint when the two are near. In single-item-point mode,
                        // the stored item's original point is used.
                        Point startPoint = chainedItem.Point;
                        if (node != null && node.Movement.CanChangeParts() && node.Movement.CanTurn())
                        {
                            startPoint = chainedItem.Project(BasePoint);
                            if (BasePoint.IsNear(startPoint))
                            {
                                startPoint = BasePoint;
                            }
                        }
                        if (isSingleChainedItemPoint)
                        {
                            startPoint = get_ChainedItem(itemNo).Point;
                        }

                        // Ducts whose item size is in a spiral-duct category get a spiral-create
                        // tracker, and all other cases get a pipe-create tracker. Both trackers
                        // get the item point and the start point.
                        if (IsDuct() && get_ChainedItem(itemNo).Size != null && FacilityItems.Size.IsSpiralDuctCategory(get_ChainedItem(itemNo).Size.Category))
                        {
                            tracker = CreateSpiralCreateTracker(drawingSurface, ID, itemNo, chainedItem.Point, startPoint);
                        }
                        else
                        {
                            tracker = CreatePipeCreateTracker(drawingSurface, ID, itemNo, chainedItem.Point, startPoint);
                        }
                        //nullの場合はトラッカーの作成失敗
                        if (tracker == null)
                        {
                            continue;
                        }
                        //モデル空間でも使用できるフラグを有効にする
                        tracker.UseInModule = true;
                    }
                    else
                    {
                        // Connected ports take this branch. GetReplaceRouteEntity fills the
                        // entity, port number and point of a replacement route through its ref
                        // parameters, and a pipe-create tracker is pointed at that entity instead
                        // of this one.
                        Int16 replaceNo = 0;
                        Point replacePoint = default(Point);
                        newEntity = null;
                        if (GetReplaceRouteEntity(itemNo, ref newEntity, ref replaceNo, ref replacePoint))
                        {
                            tracker = CreatePipeCreateTracker(drawingSurface, newEntity.ID, replaceNo, replacePoint);
                            if (!isRedirectRoute && no == 2)
                            {
                                isRedirectRoute = true;
                            }
                            //nullの場合はトラッカーの作成失敗
                            if (tracker == null)
                            {
                                continue;
                            }
                            //モデル空間でも使用できるフラグを有効にする
                            tracker.UseInModule = true;
                        }
                        else if (node != null)
                        {
                            // Half-flange nodes get a plain pipe-create tracker at the connected
                            // port.
                            if (node.IsHalfFlangeNode())
                            {
                                tracker = CreatePipeCreateTracker(drawingSurface, ID, itemNo, chainedItem.Point);
                            }
                            else if (node.Movement.CanChangeParts() && node.Movement.CanTurn())
                            {
                                // The port vector is moved into drawing space so that its XY angle
                                // matches what is on screen. Ports whose unit vector IsNearXY
                                // rejects are skipped, as the inline comment says for vertical
                                // ones.
                                var dVtor = chainedItem.Vector * drawingSurface.TransformMatrix;
                                // 垂直は無視
                                if (!dVtor.UnitVector().IsNearXY())
                                {
                                    var angleXY = dVtor.AngleXY();
                                    ContainerNode routeNode = node.GetRouteNodeOfPortNoSide(itemNo);
                                    if (routeNode != null && routeNode.ID != 0)
                                    {
                                        if (!this.IsCardboardRectBranch())
                                        {
                                            // A route-rotate tracker is added immediately with
                                            // mode CreateRotateRoute. Resetting tracker to null
                                            // keeps the shared add at the end of the loop from
                                            // adding it again as a Create tracker.
                                            tracker = CreateRouteRotateTracker(drawingSurface, BasePoint, angleXY, routeNode.ID, chainedItem.Point);
                                            if (tracker != null)
                                            {
                                                tracker.Mode = TrackerMode.CreateRotateRoute;
                                                trackers.Add(tracker);
                                                tracker = null;
                                            }
                                        }
                                        // The move tracker takes its command suffix from the
                                        // replacement entity when it is a Pipe, Duct or ElRack.
                                        // Any other entity type drops the tracker, and the new
                                        // entity's ID is appended as a further "||" field.
                                        if (newEntity != null)
                                        {
                                            Tracker moveTracker = base.CreateMoveTracker(drawingSurface, chainedItem.Point);
                                            if (moveTracker == null)
                                            {
                                                continue;
                                            }
                                            if (newEntity is Pipe pipe)
                                            {
                                                moveTracker.Command += pipe.GetMoveTrackerCommand(drawingSurface);
                                            }
                                            else if (newEntity is Duct duct)
                                            {
                                                moveTracker.Command += duct.GetMoveTrackerCommand(drawingSurface);
                                            }
                                            else if (newEntity is ElRack elRack)
                                            {
                                                moveTracker.Command += elRack.GetMoveTrackerCommand(drawingSurface);
                                            }
                                            else
                                            {
                                                moveTracker = null;
                                            }
                                            if (moveTracker == null)
                                            {
                                                continue;
                                            }

                                            // 新しいエンティティのIDを付加する
                                            moveTracker.Command += "||" + newEntity.ID.ToString();

                                            trackers.Add(moveTracker);
                                            tracker = null;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Trackers left in this variable, which come from the open-end or replacement
                    // branches, are added with mode Create.
                    if (tracker != null)
                    {
                        tracker.Mode = TrackerMode.Create;

                        trackers.Add(tracker);
                    }
                }
            }

            // In electric mode, or with the electric option, a base-point wiring tracker is added.
            // This is skipped if some tracker command already contains the
            // "(DesignSymbolConnectingPortElectric)" key, which prevents a duplicate of the one
            // possibly added above.
            if (ValleLia.Application.Info.ElectricOption || ValleLia.Application.ElectricMode)
            {
                if (IsShowSingleConnectPortForElectricMode() && !trackers.ContainsKeyForTrackerCommand("(DesignSymbolConnectingPortElectric)"))
                {
                    tracker = CreateElectricWiringCreateTracker(drawingSurface, BasePoint, "BasePoint(DesignSymbolConnectingPortElectric)");
                    if (tracker != null)
                    {
                        trackers.Add(tracker);
                    }
                }
            }

            //基点からの配管作成トラッカー
            if (IsBasePointToPipeCreateTracker(node) && !ignoreGiveChainedItemTracker)
            {
                // In a plan viewport, both matrices are replaced by identity, so the item vectors
                // below are used untransformed.
                var drawingMatrix       = drawingSurface.TransformMatrix;
                var drawingMatrixMirror = drawingSurface.TransformReverseMatrix;

                Viewport viewport = Database.Viewports[drawingSurface.ViewportID];
                if (viewport != null && viewport.BaseAxis == ValleLia.Math.View.Axis.Plan)
                {
                    drawingMatrix = ValleLia.Math.Matrix.Identity;
                    drawingMatrixMirror = ValleLia.Math.Matrix.Identity;
                }

                ChainedItem firstItem = get_ChainedItem(1);
                if (firstItem != null)
                {
                    Boolean isRectDuct = false;
                    FacilityItems.Size firstSize = firstItem.Size;
                    if (firstSize != null && firstSize.IsRectDuctType())
                    {
                        isRectDuct = true;
                    }

                    // Exactly three chained items (item 3 present, item 4 absent) give one tracker
                    // toward the third port. Any other count falls to the else branch, which
                    // handles two-item or one-item layouts.
                    ChainedItem thirdItem = get_ChainedItem(3);
                    if (thirdItem != null && get_ChainedItem(4) == null)
                    {
                        if (isRectDuct || get_ChainedItem(1) != null && get_ChainedItem(3) != null)
                        {
                            Point offset = default(Point);
                            if (!isRectDuct)
                            {
                                // For round items, the third vector is taken into the plane
                                // defined by Normal and the reversed first vector. There its Y
                                // component is reversed, and the result is mapped back. The offset
                                // is then scaled by the single-view length, the third item's
                                // length, or 1.4 when that length is near zero.
                                var toPlane = ValleLia.Math.Matrix.ToPlane(Normal, -firstItem.Vector);
                                var fromPlane = ValleLia.Math.Matrix.FromPlane(Normal, -firstItem.Vector);
                                offset = thirdItem.Vector * toPlane;
                                offset.Reverse(false, true, false);
                                offset *= fromPlane;
                                if (isSingleDepiction)
                                {
                                    offset *= GetSingleLength(3, drawingSurface);
                                }
                                else if (!Calc.IsNearZero(thirdItem.Length))
                                {
                                    offset *= thirdItem.Length;
                                }
                                else
                                {
                                    offset *= 1.4;
                                }
                            }
                            else
                            {
                                // Rectangular ducts use the first item's side point facing away
                                // from the third vector, measured from the first item's point,
                                // with no length scaling.
                                offset = firstItem.GetSidePoint(-thirdItem.Vector) - firstItem.Point;
                            }

                            tracker = CreatePipeCreateTracker(drawingSurface, ID, thirdItem.No, BasePoint + offset, BasePoint);
                            if (tracker != null)
                            {
                                // The model-space offset is appended to the command before being
                                // reused. The offset is then turned into a 24-unit screen nudge.
                                // For example, a drawing-space offset of (3,4) normalizes to
                                // (0.6,0.8) and scales to (14.4,19.2), giving Width 14 and Height
                                // -19, since the Y sign is negated and the cast truncates.
                                tracker.Command += String.Format("||{0}", offset);
                                offset *= drawingSurface.TransformMatrix;
                                offset = offset.UnitVector() * 24;
                                tracker.Offset.Width = (Int32)offset.X;
                                tracker.Offset.Height = (Int32)(-offset.Y);
                                trackers.Add(tracker);
                            }
                        }
                    }
                    else
                    {
                        // Copies of the first and second items are rotated into drawing space, so
                        // the parallel and Z checks below compare on-screen directions.
                        ChainedItem firstCopy = new ChainedItem();
                        firstCopy.Copy(firstItem);
                        firstCopy.Rotate(drawingMatrix);

                        ChainedItem secondItem = get_ChainedItem(2);
                        if (secondItem != null)
                        {
                            ChainedItem secondCopy = new ChainedItem();
                            secondCopy.Copy(secondItem);
                            secondCopy.Rotate(drawingMatrix);

                            // Non-parallel first and second items get one tracker beside each of
                            // them. A side is skipped when its rotated vector is parallel to the Z
                            // axis under the tolerance 10 passed to IsParallel.
                            if (!secondCopy.Vector.IsParallel(firstCopy.Vector))
                            {
                                //2番目側のトラッカー
                                if (!Point.IsParallel(secondCopy.Vector, Point.ZVector, 10))
                                {
                                    // The default offset runs from item 2's point to its side
                                    // point opposite item 1's vector. For round items with a
                                    // nonzero length, it becomes the vector from the point to the
                                    // centre point. For a mutation joint, that direction is scaled
                                    // to the shorter centre distance, so first 50 and second 30
                                    // give a length of 30. A near-zero length instead doubles the
                                    // side offset.
                                    Point secondOffset = get_ChainedItem(2).GetSidePoint(-get_ChainedItem(1).Vector) - get_ChainedItem(2).Point;
                                    if (!isRectDuct)
                                    {
                                        if (!Calc.IsNearZero(get_ChainedItem(2).Length))
                                        {
                                            Joint joint = FindEntity(ID) as Joint;
                                            if (joint != null && joint.IsMutationJoint())
                                            {
                                                Double firstLength = get_ChainedItem(1).CenterPoint.Distance(get_ChainedItem(1).Point);
                                                Double secondLength = get_ChainedItem(2).CenterPoint.Distance(get_ChainedItem(2).Point);
                                                Double minLength = firstLength < secondLength ? firstLength : secondLength;
                                                secondOffset = (get_ChainedItem(2).CenterPoint - get_ChainedItem(2).Point).UnitVector() * minLength;
                                            }
                                            else
                                            {
                                                secondOffset = get_ChainedItem(2).CenterPoint - get_ChainedItem(2).Point;
                                            }
                                        }
                                        else
                                        {
                                            secondOffset *= 2;
                                        }
                                    }

                                    tracker = CreatePipeCreateTracker(drawingSurface, ID, secondCopy.No, BasePoint + secondOffset, BasePoint);
                                    if (tracker != null)
                                    {
                                        secondOffset *= drawingSurface.TransformMatrix;
                                        secondOffset = secondOffset.UnitVector() * 24;
                                        tracker.Offset.Width = (Int32)secondOffset.X;
                                        tracker.Offset.Height = (Int32)(-secondOffset.Y);
                                        trackers.Add(tracker);
                                    }
                                }

                                //1番目側のトラッカー
                                if (!Point.IsParallel(firstCopy.Vector, Point.ZVector, 10))
                                {
                                    // Mirror of the second-side case, built from item 1's side
                                    // point opposite item 2's vector and from item 1's centre
                                    // point.
                                    Point firstOffset = get_ChainedItem(1).GetSidePoint(-get_ChainedItem(2).Vector) - get_ChainedItem(1).Point;
                                    if (!isRectDuct)
                                    {
                                        if (!Calc.IsNearZero(get_ChainedItem(2).Length))
                                        {
                                            Joint joint = FindEntity(ID) as Joint;
                                            if (joint != null && joint.IsMutationJoint())
                                            {
                                                Double firstLength = get_ChainedItem(1).CenterPoint.Distance(get_ChainedItem(1).Point);
                                                Double secondLength = get_ChainedItem(2).CenterPoint.Distance(get_ChainedItem(2).Point);
                                                Double minLength = firstLength < secondLength ? firstLength : secondLength;
                                                firstOffset = (get_ChainedItem(1).CenterPoint - get_ChainedItem(1).Point).UnitVector() * minLength;
                                            }
                                            else
                                            {
                                                firstOffset = get_ChainedItem(1).CenterPoint - get_ChainedItem(1).Point;
                                            }
                                        }
                                        else
                                        {
                                            firstOffset *= 2;
                                        }
                                    }

                                    tracker = CreatePipeCreateTracker(drawingSurface, ID, firstCopy.No, BasePoint + firstOffset, BasePoint);
                                    if (tracker != null)
                                    {
                                        firstOffset *= drawingSurface.TransformMatrix;
                                        firstOffset = firstOffset.UnitVector() * 24;
                                        tracker.Offset.Width = (Int32)firstOffset.X;
                                        tracker.Offset.Height = (Int32)(-firstOffset.Y);
                                        trackers.Add(tracker);
                                    }
                                }
                            }
                            else if (!(node != null && node.ParentNodeCount + node.BranchNodeCount == 1)
                                     && !Point.IsParallel(firstCopy.Vector, Point.ZVector, 10))
                            {
                                //直線部材の両側面にトラッカーを作成
                                Point sideVector = firstCopy.Vector.Vertical() * drawingMatrixMirror;

                                Point sideOffset = firstCopy.GetSidePoint(sideVector) - firstCopy.Point;
                                if (!isRectDuct)
                                {
                                    sideOffset *= 2;
                                }
                                tracker = CreatePipeCreateTracker(drawingSurface, ID, firstCopy.No, BasePoint + sideOffset, BasePoint);
                                if (tracker != null)
                                {
                                    trackers.Add(tracker);
                                }

                                sideOffset = firstCopy.GetSidePoint(-sideVector) - firstCopy.Point;
                                if (!isRectDuct)
                                {
                                    sideOffset *= 2;
                                }
                                tracker = CreatePipeCreateTracker(drawingSurface, ID, firstCopy.No, BasePoint + sideOffset, BasePoint);
                                if (tracker != null)
                                {
                                    trackers.Add(tracker);
                                }
                            }
                        }
                        else
                        {
                            // With a single item, the fixed (24,0,0) nudge is rotated about Z by
                            // the negative XY angle of the reversed first vector and rounded. An
                            // angle of 0 leaves Width 24 and Height 0. Unlike the other nudges, Y
                            // is stored without negation.
                            Double angle = (-firstCopy.Vector).AngleXY();
                            Point offset = new Point(24, 0, 0);
                            offset.RotateZ(-angle);
                            offset.Round(0);
                            tracker = CreatePipeCreateTracker(drawingSurface, firstCopy.No, BasePoint);
                            if (tracker != null)
                            {
                                tracker.Offset.Width = (Int32)offset.X;
                                tracker.Offset.Height = (Int32)offset.Y;
                                trackers.Add(tracker);
                            }
                        }
                    }
                }
            }

            // IsCreateEditTracker can override these defaults through its ref parameters: move and
            // plan rotation on, vertical rotation off and visible.
            Boolean isEnabledMove = true;
            Boolean isEnabledRotateInPlan = true;
            Boolean isEnabledRotateV = false;
            Boolean isInvisibleRotateV = false;
            IsCreateEditTracker(drawingSurface, node, ref isEnabledMove, ref isEnabledRotateInPlan, ref isEnabledRotateV, ref isInvisibleRotateV);

            if (isEnabledRotateInPlan && !ignoreGiveChainedItemTracker)
            {
                //回転トラッカー作成
                Point rotateVector = Vector;
                // For this entity type, the rotate tracker's angle is computed from the reversed
                // entity vector.
                if (EntityTypeName == "Facility.Diffuser.Gallery2")
                {
                    rotateVector *= -1;
                }
                tracker = base.CreateRotateTracker(drawingSurface, trackerBasePoint, base.GetRotateTrackerAngle(Normal, rotateVector, null));
                if (tracker != null)
                {
                    if (isInvisibleRotateV)
                    {
                        // When the vertical-rotate tracker is invisible, the plan-rotate tracker
                        // is given mode Create instead of its default mode.
                        tracker.Mode = TrackerMode.Create;
                    }
                    // Inserted at the front. A vertical-rotate tracker inserted later at index 0
                    // would end up ahead of it.
                    trackers.Insert(0, tracker);
                }
            }
            if (isEnabledMove)
            {
                if (isRedirectRoute || ignoreGiveChainedItemTracker)
                {
                    //移動トラッカー作成
                    tracker = base.CreateMoveTracker(drawingSurface, trackerBasePoint);
                    if (tracker != null)
                    {
                        // Used only when the base points differ. If no angle data was appended,
                        // these empty separators stand in its place before the base point field.
                        String exCommand = "||||";

                        if (node != null && !this.IsPipeBend())
                        {
                            var drawingMatrix = drawingSurface.TransformMatrix;

                            Viewport viewportPlan = Database.Viewports[drawingSurface.ViewportID];
                            if (viewportPlan != null && viewportPlan.BaseAxis == ValleLia.Math.View.Axis.Plan)
                            {
                                drawingMatrix = ValleLia.Math.Matrix.Identity;
                            }

                            // GetMoveCorrectionData receives a clone of the chained items, or null
                            // when there are none, and returns the two angles by reference.
                            ChainedItems copyChainedItems = null;
                            if (ChainedItems != null)
                            {
                                copyChainedItems = ChainedItems.Clone();
                            }

                            if (node.GetMoveCorrectionData(drawingMatrix, copyChainedItems, ref angleOne, ref angleThird))
                            {
                                // Gauge pipes with one connection on a C-shaped node put 90 in the
                                // middle field, and every other case puts 180. For example, angles
                                // 45 and 0 give "||45|180|0".
                                if (IsPipe_Gauge() && node.ParentNodeCount + node.BranchNodeCount == 1 && node.IsShapeC())
                                {
                                    tracker.Command += "||" + angleOne.ToString() + "|90|" + angleThird.ToString();
                                }
                                else
                                {
                                    tracker.Command += "||" + angleOne.ToString() + "|180|" + angleThird.ToString();
                                }
                                exCommand = "";
                            }
                            // 楔ノードの場合
                            else if (node.IsWedgeNode())
                            {
                                // For a wedge without correction data, the first angle is the XY
                                // angle of the parent route's movement vector in drawing space.
                                // The third field is left empty, and parents running along Z add
                                // nothing.
                                ContainerNode parentNode = node.GetWedgeParentRouteNode();
                                if (parentNode != null)
                                {
                                    var wedgePoint = parentNode.Movement.Vector;
                                    wedgePoint *= drawingMatrix;
                                    wedgePoint = wedgePoint.UnitVector();        //  ベクトルを長さ1.0に
                                    // Z軸方向の配管以外の場合
                                    if (false == wedgePoint.IsParallel(Point.ZVector))
                                    {
                                        angleOne = wedgePoint.AngleXY();
                                        angleThird = 0;
                                        tracker.Command += "||" + angleOne.ToString() + "|180|";
                                        exCommand = "";
                                    }
                                }
                            }
                        }

                        //基点が異なっていた場合のみコマンド文字列に基点情報を追加
                        if (!trackerBasePoint.IsNear(commandBasePoint))
                        {
                            tracker.Command += exCommand + "||" + commandBasePoint.ToString();
                        }

                        trackers.Add(tracker);
                    }
                }
            }
            if (isEnabledRotateV && !ignoreGiveChainedItemTracker)
            {
                // The vertical-rotate angle starts from the entity's Vector and YVector.
                // Rectangular joint busduct boxes use Normal as the Y reference. Wedges with a
                // parent route use this Vector against the reversed parent movement vector, and
                // the command flag becomes "||True" when that vector is near the screen Z vector.
                GetPurpose();

                Boolean isMirror = false;
                var drawingMatrixMirror = drawingSurface.TransformReverseMatrix;
                var zVector = Point.ZVector * drawingMatrixMirror;
                var baseVector = Vector;
                var baseYVector = YVector;
                if (this.IsRectJointBusductBox())
                    baseYVector = Normal;
                String command = "";
                if (node != null && node.IsWedgeNode())
                {
                    ContainerNode parentNode = node.GetWedgeParentRouteNode();
                    if (parentNode != null)
                    {
                        command = "||False";
                        baseYVector = this.Vector;
                        baseVector = -parentNode.Movement.Vector;
                        if (baseVector.IsNear(zVector))
                            command = "||True";
                    }
                }

                // In invisible mode, Normal becomes the Y reference and the flag starts as
                // "||True". It is downgraded to "||False" below when the parallel test reports
                // isParallel false.
                if (isInvisibleRotateV)
                {
                    baseYVector = this.Normal;
                    command = "||True";
                }
                Boolean isParallel = false;
                Double deltaAngle;
                // When the screen Z vector is parallel to the base vector, the angle is simply the
                // negated XY angle of the Y reference in drawing space.
                if (zVector.IsParallel(baseVector, ref isParallel))
                {
                    Point temp = baseYVector * drawingSurface.TransformMatrix;

                    deltaAngle = -temp.AngleXY();

                    if (isInvisibleRotateV && !isParallel)
                        command = "||False";
                }
                else
                {
                    if (!isInvisibleRotateV)
                    {
                        // Mirroring is decided only in visible mode. The sign of the component of
                        // the base vector along Z decides it, or the node's ReverseFlag does when
                        // the two are perpendicular. Mirroring flips the base vector before the
                        // cross product, which reverses the rotation axis.
                        if (!zVector.IsVertical(baseVector))
                        {
                            isMirror = zVector.ComponentsOfVector(baseVector) > 0;
                        }
                        else
                        {
                            isMirror = node != null && node.Movement.ReverseFlag;
                        }
                    }

                    Double sign = isMirror ? -1 : 1;
                    // 法線ベクトルの外積から回転軸を作成
                    Point centerPoint = Point.Cross(-baseVector * sign, zVector);

                    // 回転軸まわりに90°回転する
                    var tempMatrix = ValleLia.Math.Matrix.RotationV(centerPoint, 90);
                    // The Y reference is turned 90 degrees about that axis, and the angle is taken
                    // from its drawing-space XY angle.
                    var normalPoint = baseYVector * tempMatrix;

                    var calcPoint = normalPoint * drawingSurface.TransformMatrix;
                    deltaAngle = -calcPoint.AngleXY();
                }

                Tracker tracker2 = CreateRotateVTracker(drawingSurface, trackerBasePoint, deltaAngle);
                if (tracker2 != null)
                {
                    // The command flag is appended. Invisible vertical-rotate trackers go to the
                    // end, and visible ones go to the front of the collection.
                    tracker2.Command += command;
                    if (isInvisibleRotateV)
                        trackers.Add(tracker2);
                    else
                        trackers.Insert(0, tracker2);
                }
            }

            //結果セット
            GC.KeepAlive(this);

            return trackers;
        }

        /// <summary>
        /// 隠線エンティティを作成する
        /// </summary>
        /// <param name="drawingSurface">描画platform</param>
        /// <param name="gap">隙間距離</param>
        /// <returns>隠線エンティティへの参照</returns>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, Single gap)
        {
            // The checks run in this order: surface type, then parameters, then the basic hidden
            // entity. Any failure returns null before primitives are built.
            Primitives.Primitives primitives;
            HiddenEntity hiddenEntity;
            Primitives.Primitives primitivesHiddenEntity;
            Cube cube;
            ContainerNode containerNode = null;
            String crossOff = null;

            //描画先が配管描画領域意外の時
            if (drawingSurface.Type != DrawingSurfaceType.DesignSymbol)   // 配管描画領域を確認
            {
                GC.KeepAlive(this);
                return null;
            }

            //パラメータのチェック
            if (!CheckParameters(null))
            {
                return null;
            }

            //デフォルト作成
            hiddenEntity = base.CreateBasicHiddenEntity(drawingSurface, gap);

            if (hiddenEntity == null)
            {
                return null;
            }

            // 経路以外の場合は、簡略隠線にする　
            if (this.IsRoute() && ContainsWedge() == false)
            {
                hiddenEntity.EnabledSimpleMode = true;
            }

            //基本プリミティブを作作成
            Boolean is2D = false;
            containerNode = null;
            // GetPrimitives can fill containerNode and the 2D flag by reference. The normal
            // revision below reuses that node.
            primitives = GetPrimitives(drawingSurface, ref containerNode, true, ref is2D);

            //断熱のプロパティ表示（標準:true 拡張：false）
            if (IsInsulationDisp(drawingSurface) && // 描画先が配管描画領域or計装図シートの場合
                InsulationThickness > 0 &&          // 断熱厚さが0より大きい
                !canSingleDepiction(drawingSurface) &&  // 棚図単独描画ではない
                EnablePropertyInsulation)
            {
                primitives = ReviseInsulationPrimitives(primitives, drawingSurface);    // 断熱施工を再設定する
            }
            else
            {
                primitives = ReviseNormalPrimitives(primitives, drawingSurface, ref containerNode);
            }

            //存在する時
            if (primitives != null)
            {
                //隠線を作成
                primitivesHiddenEntity = GetPrimitivesHiddenEntity(drawingSurface);
                // Dedicated hidden-line primitives are excluded from every in-entity hiding and
                // crossing, so they are added as visible lines.
                if (primitivesHiddenEntity != null)
                {
                    foreach (Primitive primitive in primitivesHiddenEntity.Values)
                    {
                        primitive.HL_NoneHiddenLine = true;
                        primitive.HL_NoneHideMeshInEntity = true;
                        primitive.HL_NoneCrossLineMeshInEntity = true;
                        primitive.HL_NotHiddenInEntity = true;

                        primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
                    }
                }

                IsHiddenPurposeMachine();
                //棚単独図作成用の設定
                Boolean isSingleDepiction = canSingleDepiction(drawingSurface);

                //通常の設定
                foreach (Primitive primitive in primitives.Values)
                {
                    //隠線用プリミティブがある時 or 単独図以外の2D要素は、各メッシュ、交線メッシュを作成しない設定
                    if (primitivesHiddenEntity != null || (!isSingleDepiction && primitive.Is2D && primitive.GetType() != typeof(PaintArea)))
                    {
                        primitive.HL_NoneHideMesh = true;
                        primitive.HL_NoneGapHideMesh = true;
                        primitive.HL_NoneCrossLineMesh = true;
                    }
                    primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
                }

                //棚単独図で状態ﾎﾞｯｸｽを作成する時
                if (isSingleDepiction && IsCreateSingleBoundingBox())
                {
                    // The cube takes the box's top plane, with the box normal, as its lower shape
                    // and the box depth as its depth. NoneShowPart and the in-entity flags keep it
                    // from being drawn or from hiding or crossing the entity's own lines.
                    Box box = this.GetHiddenBoundingBox(primitives);
                    {
                        cube = new Cube();
                        Rectangle plane;
                        plane = box.get_Plane(Box.PlaneType.Top);
                        plane.Normal = box.Normal;
                        cube.ShapeOfLower = plane;
                        cube.Depth = box.Depth;
                        cube.NoneShowPart = true;
                        cube.HL_NoneHideMeshInEntity = true;
                        cube.HL_NoneCrossLineMeshInEntity = true;

                        cube.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
                    }
                }
            }
            // Reset before the ref call. Cross lines inside the entity are turned off only when
            // the parts system data is found and reads "なし".
            crossOff = "";

            if (base.GetPartsSystemData(NoneCrossLineMeshInEntity, ref crossOff))
            {
                if (crossOff == "なし")
                {
                    hiddenEntity.NotCrossLineInEntity = true;
                }
            }

            //結果セット
            GC.KeepAlive(this);
            return hiddenEntity;
        }

        /// <summary>
        /// 隠線エンティティを作成する
        /// </summary>
        /// <param name="drawingSurface">描画platform</param>
        /// <param name="hiddenLineSettings">隠線設定</param>
        /// <returns>隠線エンティティへの参照</returns>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, HiddenLineSettings hiddenLineSettings)
        {
            // The gap is chosen from the settings by whether this surface is in single depiction,
            // and the gap overload does the rest.
            HiddenEntity result = this.CreateHiddenEntity(drawingSurface, hiddenLineSettings.GetGap(canSingleDepiction(drawingSurface)));

            //結果セット
            GC.KeepAlive(this);
            return result;
        }

        #endregion IDrawableの実装
    }
}
