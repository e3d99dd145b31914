/*
 * Container helpers that reconcile chained items (connection ends with a point, a direction vector
 * and a size) around a reference item, item0, when a shape is replaced. One method reads slots 1
 * to 4 of a work list and picks the slot that should become the anchor, as a number no from 1 to
 * 4. It also sets yv and may reverse two vectors. The recovery method takes the same no, yv and
 * items, revises the geometry, swaps the chosen item into item0 and returns a handle direction.
 * The notch methods make two item sizes agree across two route nodes, and a static helper computes
 * a side offset from item0's center.
 */
using System;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Entities.FacilityItems;
using ValleLia.Databases;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// Loads wItems[1] to wItems[4] into witem, item1, item2 and item3 and chooses the anchor
        /// as no = 1 (witem) up to 4 (item3). The tests run in priority order: first the first item
        /// whose ConnectEnd is false, then the first item whose vector is near item0.Vector, then,
        /// for pipe sizes, the item pointing most along item0.Vector, and otherwise witem. In
        /// branches that never assign no, it keeps the value the caller passed in.
        /// </summary>
        private void ReplaceShape_GetChainedItemFromWorkChainedItems(ChainedItems wItems, ChainedItem item0, ref ChainedItem witem, ref ChainedItem item1, ref ChainedItem item2, ref ChainedItem item3, ref short no, ref bool yv)
        {
            // Nothing is read, and every ref output keeps its incoming value, unless the list
            // exists and has more than one entry. Slot 0 is not used by this method.
            if (!(wItems == null) && wItems.Count > 1)
            {
                witem = wItems[1];
                if (!(witem == null))
                {
                    // Slots 2 to 4 can be null, so the tests below check item1, item2 and item3
                    // for null before reading them.
                    item1 = wItems[2];
                    item2 = wItems[3];
                    item3 = wItems[4];
                    // yv records that witem and item1 run in non-parallel directions. The recovery
                    // step uses it to take the handle straight from item1's vector.
                    if ((item1 != null) && !(witem.Vector.IsParallel(item1.Vector)))
                    {
                        yv = true;
                    }
                    // An open witem (ConnectEnd false) stays the anchor. no is not assigned here,
                    // so it keeps its incoming value unless the rectangular-duct rule below moves
                    // the choice to item1.
                    if (witem != null && !witem.ConnectEnd)
                    {
                        // Moves the anchor to item1 when item1 matches item0 in being a
                        // rectangular duct and witem does not. For example, item0 and item1
                        // rectangular with witem round gives no = 2, and so does item0 and item1
                        // round with witem rectangular.
                        if ((item1 != null) &&
                            (item1.Size != null) &&
                            (item0.Size != null) &&
                            (witem.Size != null) &&
                            (((item1.Size.IsRectDuctCategory()) == (item0.Size.IsRectDuctCategory())) &&
                            ((witem.Size.IsRectDuctCategory()) != (item0.Size.IsRectDuctCategory()))) &&
                            ((witem.Size.IsRectDuctCategory()) || (item1.Size.IsRectDuctCategory())))
                        {
                            no = 2;
                            // Reversing both direction vectors goes together with exchanging the
                            // roles of witem and item1. Every branch below that switches between
                            // slots 1 and 2 does the same pair of flips.
                            witem.Vector *= -1;
                            item1.Vector *= -1;
                        }
                    }
                    else if (item1 != null && !item1.ConnectEnd)
                    {
                        // witem is already connected but item1 is open, so item1 becomes the
                        // anchor. The mirror of the rule above sends the choice back to witem (no
                        // = 1) when witem, not item1, shares item0's rectangular-duct category.
                        no = 2;
                        if ((item1.Size != null) &&
                            (item0.Size != null) &&
                            (witem.Size != null) &&
                            (((item1.Size.IsRectDuctCategory()) != (item0.Size.IsRectDuctCategory())) &&
                            ((witem.Size.IsRectDuctCategory()) == (item0.Size.IsRectDuctCategory()))) &&
                            ((witem.Size.IsRectDuctCategory()) || (item1.Size.IsRectDuctCategory())))
                        {
                            no = 1;
                            witem.Vector *= -1;
                            item1.Vector *= -1;
                        }
                    }
                    else if (item2 != null && !item2.ConnectEnd)
                    {
                        // With witem and item1 both connected, the first open item among item2 and
                        // item3 is taken, with no vector flips.
                        no = 3;
                    }
                    else if (item3 != null && !item3.ConnectEnd)
                    {
                        no = 4;
                    }
                    else if (
                        (witem != null) &&
                        (item0.Vector.IsNear(witem.Vector))
                       )
                    {
                        // From here on every slot is connected, so direction decides. If witem
                        // points the same way as item0, no keeps its incoming value, subject to
                        // the same rectangular-duct exchange as the first branch.
                        if ((item1 != null) &&
                            (item1.Size != null) &&
                            (item0.Size != null) &&
                            (witem.Size != null) &&
                            (((item1.Size.IsRectDuctCategory()) == (item0.Size.IsRectDuctCategory())) &&
                            ((witem.Size.IsRectDuctCategory()) != (item0.Size.IsRectDuctCategory()))) &&
                            ((witem.Size.IsRectDuctCategory()) || (item1.Size.IsRectDuctCategory())))
                        {
                            no = 2;
                            witem.Vector *= -1;
                            item1.Vector *= -1;
                        }
                    }
                    else if (
                            (item1 != null) &&
                            (item0.Vector.IsNear(item1.Vector))
                       )
                    {
                        // If item1 is aligned with item0, slot 2 is selected, with the same switch
                        // back to slot 1 as in the open-item1 branch.
                        no = 2;
                        if ((item1.Size != null) &&
                            (item0.Size != null) &&
                            (witem.Size != null) &&
                            (((item1.Size.IsRectDuctCategory()) != (item0.Size.IsRectDuctCategory())) &&
                            ((witem.Size.IsRectDuctCategory()) == (item0.Size.IsRectDuctCategory()))) &&
                            ((witem.Size.IsRectDuctCategory()) || (item1.Size.IsRectDuctCategory())))
                        {
                            no = 1;
                            witem.Vector *= -1;
                            item1.Vector *= -1;
                        }
                    }
                    else if (
                            (item2 != null) &&
                            (item0.Vector.IsNear(item2.Vector))
                       )
                    {
                        // Otherwise the first of item2 and item3 whose vector is near item0.Vector
                        // is chosen, without any rectangular-duct test.
                        no = 3;
                    }
                    else if (
                            (item3 != null) &&
                            (item0.Vector.IsNear(item3.Vector))
                       )
                    {
                        no = 4;
                    }
                    else if (item0.Size.IsPipeCategory())
                    {
                        // For pipe sizes with no aligned item, the item whose direction has the
                        // largest component along item0.Vector wins, starting from witem. A later
                        // item also replaces the pick whenever the current max is negative, even
                        // if its own value is smaller. For example, components -0.5 for witem and
                        // then -0.8 for item1 give no = 2 and max = -0.8.
                        double max = witem.Vector.ComponentsOfVector(item0.Vector);

                        no = 1;
                        if (item1 != null)
                        {
                            if (item1.Vector.ComponentsOfVector(item0.Vector) > max || max < 0.0)
                            {
                                no = 2;
                                max = item1.Vector.ComponentsOfVector(item0.Vector);
                            }
                        }

                        if (item2 != null)
                        {
                            if (item2.Vector.ComponentsOfVector(item0.Vector) > max || max < 0.0)
                            {
                                no = 3;
                                max = item2.Vector.ComponentsOfVector(item0.Vector);
                            }
                        }

                        if (item3 != null)
                        {
                            if (item3.Vector.ComponentsOfVector(item0.Vector) > max || max < 0.0)
                            {
                                no = 4;
                                max = item3.Vector.ComponentsOfVector(item0.Vector);
                            }
                        }

                        // A positive best component means the picked item points at least partly
                        // along item0, so the pick stands. Otherwise the choice resets to witem
                        // and the rectangular-duct rule decides between slots 1 and 2.
                        if (max > 0.0)
                        {
                            return;
                        }
                        else
                        {
                            no = 1;
                            if (item1 != null)
                            {
                                if (item1.Size != null &&
                                    item0.Size != null &&
                                    witem.Size != null &&
                                    ((item1.Size.IsRectDuctCategory()) == (item0.Size.IsRectDuctCategory())) &&
                                    ((witem.Size.IsRectDuctCategory()) != (item0.Size.IsRectDuctCategory())))
                                {
                                    if ((witem.Size.IsRectDuctCategory() || item1.Size.IsRectDuctCategory()))
                                    {
                                        // Returning right after the flips leaves no = 2. Falling
                                        // through leaves the reset no = 1 with no vectors changed.
                                        no = 2;
                                        witem.Vector *= -1;
                                        item1.Vector *= -1;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Non-pipe sizes with no aligned item default to witem, again with the
                        // rectangular-duct exchange to item1.
                        no = 1;
                        if (item1 != null)
                        {
                            if (item1.Size != null &&
                                item0.Size != null &&
                                witem.Size != null &&
                                ((item1.Size.IsRectDuctCategory()) == (item0.Size.IsRectDuctCategory())) &&
                                ((witem.Size.IsRectDuctCategory()) != (item0.Size.IsRectDuctCategory())))
                            {
                                if ((witem.Size.IsRectDuctCategory() || item1.Size.IsRectDuctCategory()))
                                {
                                    no = 2;
                                    witem.Vector *= -1;
                                    item1.Vector *= -1;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Applies the anchor choice made by no. The anchor is revised into place, and the other
        /// items get their sizes and rectangular-duct sides reset from copies taken just
        /// beforehand. For no values 2 to 4, the chosen item is swapped with item0 and item0 then
        /// takes witem's data. handleVector receives the resulting handle direction; a no outside 1
        /// to 4 changes nothing.
        /// </summary>
        private void ReplaceShape_RecoverChainedItemFromWorkChainedItems(
            ContainerNode node,
            short no,
            bool yv,
            ChainedItems wItems,
            ChainedItem witem,
            ChainedItem item0,
            ChainedItem item1,
            ChainedItem item2,
            ChainedItem item3,
            ref Point handleVector)
        {
            // yr is set when the last path in node.WorkPath resolves to a parts folder of class
            // Joint. ys is set when that path's PartsID reports same-diameter treatment. Both stay
            // false when there is no node or the work path is empty.
            bool yr = false;
            bool ys = false;

            if ((!(node == null)) && 0 < node.WorkPath.Count)
            {
                string path = node.WorkPath.Peek();
                PartsFolder partsFolder = GetPartsFolder(path);
                if (!(partsFolder == null) && partsFolder.ClassName == "Joint")
                {
                    yr = true;
                }
                else
                {
                    yr = false;
                }

                PartsID partsID = new PartsID(path);
                if (!(partsID == null) && partsID.IsSameDiameterTreatment())
                {
                    ys = true;
                }
                else
                {
                    ys = false;
                }
            }
            else
            {
                yr = false;
                ys = false;
            }

            // Slot 1 keeps witem as the anchor, so nothing is swapped into item0; only the other
            // items are revised, aligned and re-sided.
            if (no == 1)
            {
                if (witem != null && item1 != null)
                {
                    ReplaceShapeRevise(item0, ref witem, ref item1, ref item2, ref item3);

                    // Handle priority: with yv, item1's direction is used. Otherwise item2's
                    // direction is used, unless item0, item1 and item2 all run parallel; in that
                    // case the sideways offset from item1 to its projection on item2 decides.
                    if (yv && item1 != null)
                    {
                        handleVector = item1.Vector;
                    }
                    else if (item2 != null)
                    {
                        if (item0.Vector.IsParallel(item2.Vector) &&
                            item1.Vector.IsParallel(item2.Vector))
                        {
                            Point p = item2.Project(item1.Point) - item1.Point;
                            handleVector = p.UnitVector();
                            // Only the sign of the offset's YVector component is kept, so the
                            // handle becomes exactly item0.YVector or its negative. An offset
                            // perpendicular to YVector gives a component of 0, which is not above
                            // 0, so the result is -YVector.
                            if (item0.YVector.ComponentsOfVector(handleVector) > 0.0)
                            {
                                handleVector = item0.YVector;
                            }
                            else
                            {
                                handleVector = -item0.YVector;
                            }
                        }
                        else
                        {
                            handleVector = item2.Vector;
                        }
                    }

                    // When the node carries a work angle, the handle is rebuilt from item0.Vector
                    // and that angle, overwriting the value chosen above. The branch items are
                    // then turned about item0 to match it.
                    if (node.WorkAngle != null && 0 < node.WorkAngle.Count && node.WorkChainedItems != null)
                    {
                        Movement move = node.Movement;

                        handleVector = Movement.GetHandleVector(item0.Vector, node.GetWorkAngle());

                        if (yv && item1 != null)
                        {
                            // pv is the unit direction perpendicular to item0.Vector, in the plane
                            // of item0 and item1, pointing toward item1. For example, item0 along
                            // X and item1 along Y give normal Z and y = X × Z = -Y, which the sign
                            // test flips to +Y.
                            Point p = Point.Cross(item0.Vector, item1.Vector);

                            Point normal = p.UnitVector();
                            Point y = Point.Cross(item0.Vector, normal);
                            Point pv = y.UnitVector();
                            if (pv.ComponentsOfVector(item1.Vector) < 0.0)
                            {
                                pv = -pv;
                            }
                            // When the requested handle differs from pv, item1, item2 and item3
                            // are rotated about the axis item0.Vector through item0.Point by the
                            // negated angle between the two. The branch then follows the work
                            // angle, while handleVector keeps the requested value.
                            if (!handleVector.IsNear(pv))
                            {
                                double ag;

                                ag = -Point.Angle(handleVector, pv);
                                Matrix trans = Matrix.RotationV(item0.Vector, ag);
                                ChainedItem[] list = { item1, item2, item3 };
                                ReplaceShapeRevise(item0.Point, trans, list);
                            }
                        }
                        else if (item2 != null)
                        {
                            // Without yv, the same alignment is done against item2. A straight run
                            // through item0, item1 and item2 only re-snaps the handle to ±YVector
                            // and rotates nothing.
                            if (item0.Vector.IsParallel(item2.Vector) &&
                                item1.Vector.IsParallel(item2.Vector))
                            {
                                Point p = item2.Project(item1.Point) - item1.Point;
                                handleVector = p.UnitVector();
                                if (item0.YVector.ComponentsOfVector(handleVector) > 0.0)
                                {
                                    handleVector = item0.YVector;
                                }
                                else
                                {
                                    handleVector = -item0.YVector;
                                }
                            }
                            else
                            {
                                Point p = Point.Cross(item0.Vector, item2.Vector);

                                Point normal = p.UnitVector();
                                Point y = Point.Cross(item0.Vector, normal);
                                Point pv = y.UnitVector();
                                if (pv.ComponentsOfVector(item2.Vector) < 0.0)
                                {
                                    pv = -pv;
                                }

                                if (!handleVector.IsNear(pv))
                                {
                                    double ag;

                                    ag = -Point.Angle(handleVector, pv);
                                    Matrix trans = Matrix.RotationV(item0.Vector, ag);
                                    ChainedItem[] list = { item1, item2, item3 };
                                    ReplaceShapeRevise(item0.Point, trans, list);
                                }
                            }
                        }
                    }

                    // Snapshots of witem and items 1 to 3 are taken before SetSize and
                    // SetRectDuctSide run. This lets each side calculation compare against the
                    // state left by the revision and rotation above.
                    ChainedItem[] items = new ChainedItem[4];
                    items[0] = new ChainedItem();
                    items[1] = new ChainedItem();
                    items[2] = new ChainedItem();
                    items[3] = new ChainedItem();
                    items[0].Copy(witem);
                    items[1].Copy(item1);
                    items[2].Copy(item2);
                    items[3].Copy(item3);

                    if (node.WorkChainedItems != null)
                    {
                        if (node.WorkPath != null && 0 < node.WorkPath.Count)
                        {
                            // The list's sizes are reset from item0 and the anchor, using ys and
                            // the document's size table. This happens only when the node has work
                            // chained items and a non-empty work path.
                            wItems.SetSize(ys, Size.GetSizeTable(this.DocumentSettings), item0, witem);
                        }
                    }

                    // On a joint path (yr), the sides of item1 to item3 are left untouched.
                    // Otherwise each item takes its rectangular-duct side from item0, the anchor's
                    // snapshot and its own snapshot.
                    if (!yr)
                    {
                        item1.SetRectDuctSide(item0, items[0], items[1]);
                        if (!(item2 == null))
                        {
                            item2.SetRectDuctSide(item0, items[0], items[2]);
                        }
                        if (!(item3 == null))
                        {
                            item3.SetRectDuctSide(item0, items[0], items[3]);
                        }
                    }
                }
            }
            else if (no == 2)
            {
                // For slot 2, item1 and witem trade places in the revision call and in the
                // snapshots, so items[0] holds item1's state and items[1] holds witem's.
                if (witem != null && item1 != null)
                {
                    ReplaceShapeRevise(item0, ref item1, ref witem, ref item2, ref item3);
                    ChainedItem[] items = new ChainedItem[4];
                    items[0] = new ChainedItem();
                    items[1] = new ChainedItem();
                    items[2] = new ChainedItem();
                    items[3] = new ChainedItem();
                    items[0].Copy(item1);
                    items[1].Copy(witem);
                    items[2].Copy(item2);
                    items[3].Copy(item3);
                    if (node.WorkChainedItems != null)
                    {
                        if (node.WorkPath != null && 0 < node.WorkPath.Count)
                        {
                            wItems.SetSize(ys, Size.GetSizeTable(this.DocumentSettings), item0, item1);
                        }
                    }

                    // When bit 0x1000 of node.Flag is set, witem is not adjusted at all. When it
                    // is clear and the path is a joint, witem is only moved to item1's snapshot
                    // point instead of getting a new side.
                    if (((int)node.Flag & 0x1000) == 0)
                    {
                        if (!yr)
                        {
                            witem.SetRectDuctSide(item0, items[0], items[1]);
                        }
                        else
                        {
                            witem.Point = items[0].Point;
                        }
                    }

                    if (!yr)
                    {
                        if (!(item2 == null))
                        {
                            item2.SetRectDuctSide(item0, items[0], items[2]);
                        }
                        if (!(item3 == null))
                        {
                            item3.SetRectDuctSide(item0, items[0], items[3]);
                        }
                    }

                    // item0 takes a copy of witem right after the Swap, so item0 ends with witem's
                    // data whatever Swap left in it. The handle below is then computed from the
                    // items as they stand after this step.
                    item1.Swap(item0);
                    item0.Copy(witem);

                    // yv is used here without checking item1, because this branch already requires
                    // item1 to be non-null.
                    if (yv)
                    {
                        handleVector = item1.Vector;
                    }
                    else if (item2 != null)
                    {
                        if (item0.Vector.IsParallel(item2.Vector) &&
                            item1.Vector.IsParallel(item2.Vector))
                        {
                            Point p = item2.Project(item1.Point) - item1.Point;
                            handleVector = p.UnitVector();
                            if (item0.YVector.ComponentsOfVector(handleVector) > 0.0)
                            {
                                handleVector = item0.YVector;
                            }
                            else
                            {
                                handleVector = -item0.YVector;
                            }
                        }
                        else
                        {
                            handleVector = item2.Vector;
                        }
                    }
                }
            }
            else if (no == 3)
            {
                // For slot 3, item2 plays the role item1 has for slot 2. Unlike slots 1 and 2,
                // every side here is reset regardless of yr or node.Flag.
                if (witem != null && item2 != null)
                {
                    ReplaceShapeRevise(item0, ref item2, ref witem, ref item1, ref item3);
                    ChainedItem[] items = new ChainedItem[4];
                    items[0] = new ChainedItem();
                    items[1] = new ChainedItem();
                    items[2] = new ChainedItem();
                    items[3] = new ChainedItem();
                    items[0].Copy(item2);
                    items[1].Copy(witem);
                    items[2].Copy(item1);
                    items[3].Copy(item3);
                    if (node.WorkChainedItems != null)
                    {
                        if (node.WorkPath != null && 0 < node.WorkPath.Count)
                        {
                            wItems.SetSize(ys, Size.GetSizeTable(this.DocumentSettings), item0, item2);
                        }
                    }

                    witem.SetRectDuctSide(item0, items[0], items[1]);
                    if (!(item1 == null))
                    {
                        item1.SetRectDuctSide(item0, items[0], items[2]);
                    }
                    if (!(item3 == null))
                    {
                        item3.SetRectDuctSide(item0, items[0], items[3]);
                    }

                    // As in slot 2, item0 ends up holding witem's data and item2 receives the
                    // result of the Swap.
                    item2.Swap(item0);
                    item0.Copy(witem);

                    // The handle uses the same parallel test as the other slots, with no yv case.
                    // Because this runs after the swap, it compares the new item0 with item1 and
                    // item2.
                    if (item0.Vector.IsParallel(item2.Vector) &&
                        item1.Vector.IsParallel(item2.Vector))
                    {
                        Point p = item2.Project(item1.Point) - item1.Point;
                        handleVector = p.UnitVector();
                        if (item0.YVector.ComponentsOfVector(handleVector) > 0.0)
                        {
                            handleVector = item0.YVector;
                        }
                        else
                        {
                            handleVector = -item0.YVector;
                        }
                    }
                    else
                    {
                        handleVector = item2.Vector;
                    }
                }
            }
            else if (no == 4)
            {
                // For slot 4, item3 leads, while witem, item1 and item2 keep their order in the
                // snapshots.
                if (witem != null && item3 != null)
                {
                    ReplaceShapeRevise(item0, ref item3, ref witem, ref item1, ref item2);
                    ChainedItem[] items = new ChainedItem[4];
                    items[0] = new ChainedItem();
                    items[1] = new ChainedItem();
                    items[2] = new ChainedItem();
                    items[3] = new ChainedItem();
                    items[0].Copy(item3);
                    items[1].Copy(witem);
                    items[2].Copy(item1);
                    items[3].Copy(item2);
                    if (node.WorkChainedItems != null)
                    {
                        if (node.WorkPath != null && 0 < node.WorkPath.Count)
                        {
                            wItems.SetSize(ys, Size.GetSizeTable(this.DocumentSettings), item0, item3);
                        }
                    }

                    witem.SetRectDuctSide(item0, items[0], items[1]);
                    if (!(item1 == null))
                    {
                        item1.SetRectDuctSide(item0, items[0], items[2]);
                    }
                    if (!(item2 == null))
                    {
                        item2.SetRectDuctSide(item0, items[0], items[3]);
                    }

                    item3.Swap(item0);
                    item0.Copy(witem);
                    // The handle is item3's reversed direction, read after the swap, rather than
                    // the parallel test used by the other slots.
                    handleVector = -item3.Vector;
                }
            }
        }
        /// <summary>
        /// Brings the sizes of two items meeting between routenode0 and routenode1 into agreement.
        /// The module rule runs first. Then an empty size is filled from the other item. For chip
        /// nodes and compatible shapes, the size is then copied toward the item whose route node
        /// can be trimmed, with routenode1's item1 checked before routenode0's item0.
        /// </summary>
        private void ReplaceShape_RecoverChainedItemToNotch(
            ContainerNode node,
            ContainerNode parentNode,
            ContainerNode routenode0,
            ContainerNode routenode1,
            ChainedItem item0,
            ChainedItem item1)
        {
            FacilityEntity pm = null;

            // The module rule only acts when both sizes are non-empty, so it never overlaps the
            // empty-size branches below. Any size it copies is what the later branches then
            // compare.
            ReplaceShape_RecoverChainedItemToModuleNotch(node, parentNode, routenode0, routenode1, item0, item1);

            if (item1.Size.IsEmpty() && !item0.Size.IsEmpty())
            {
                // An item with an empty size takes the other item's size, and its connect, insert
                // and pipe type names are reset to empty strings.
                item1.Size.Copy(item0.Size);
                item1.ConnectTypeName = "";
                item1.InsertTypeName = "";
                item1.PipeTypeName = "";
            }
            else if (item0.Size.IsEmpty() && !item1.Size.IsEmpty())
            {
                item0.Size.Copy(item1.Size);
                item0.ConnectTypeName = "";
                item0.InsertTypeName = "";
                item0.PipeTypeName = "";
            }
            else if (node.Movement.IsChip())
            {
                // For a chip node, the trimmable side copies both the size and the three type
                // names from the other side, and routenode1 is checked first.
                if (routenode1.Movement.CanTrim())
                {
                    item1.ConnectTypeName = item0.ConnectTypeName;
                    item1.InsertTypeName = item0.InsertTypeName;
                    item1.PipeTypeName = item0.PipeTypeName;
                    item1.Size.Copy(item0.Size);

                    // チップ生成時で1-10に、形状①から形状⑦へリプレースしかつ、b-out85が入っていると 変更可能部品 ダクトチェンジからダクトマスターになる。
                    // ダクトマスターはリデューサー（サイズ１）とダクトチェンジ（サイズ２）を生成するので、
                    // サイズ②、「base-in85」と 「base-b out85」 が保存されてしまう。
                    // その場合形状⑤でリプレースするとADが生成できない
                    //   chip.Size.IsRectDuctType() && item1.Size.IsRectDuctType()⇒true

                    if (item0.Size.IsRectDuctType() && item1.Size.IsRectDuctType())
                    {
                        // When both items are rectangular ducts, SwapRectDuctSize receives the
                        // source item's Normal and YVector, so the copied size is related to the
                        // source's axes.
                        Point yVector = item0.YVector;
                        item1.SwapRectDuctSize(item0.Normal, yVector);
                    }
                }
                else if (routenode0.Movement.CanTrim())
                {
                    item0.ConnectTypeName = item1.ConnectTypeName;
                    item0.InsertTypeName = item1.InsertTypeName;
                    item0.PipeTypeName = item1.PipeTypeName;
                    item0.Size.Copy(item1.Size);
                    if (item0.Size.IsRectDuctType() && item1.Size.IsRectDuctType())
                    {
                        // This mirrors the routenode1 case, with item1 as the source and item0
                        // receiving its size, type names and axes.
                        Point yVector = item1.YVector;
                        item0.SwapRectDuctSize(item1.Normal, yVector);
                    }
                }
            }
            else if ((!item0.Size.IsRectDuctType() || item1.Size.IsRectDuctType()) &&
                   // 丸⇒角リデューサー生成（14⇒16に伸ばしたときに、15の角ダクトに変わる)
                   (!item1.Size.IsRectDuctType() || item0.Size.IsRectDuctType()) &&
                   // 角⇒丸リデューサー生成
                   (!item0.Size.IsCircleDuctType() || item1.Size.IsCircleDuctType()) &&
                   (!item1.Size.IsCircleDuctType() || item0.Size.IsCircleDuctType()) &&
                   // B-45(17) 防火ダンパ 長さ変更できない BumpInChip
                   // リプレース形状③⇒形状①→長さ変更できないので
                   !(routenode1.Movement.CanTrim() && routenode0.Movement.CanTrim()))
            {
                // Reached only when both items are rectangular or neither is, both are circular or
                // neither is, and at most one route node can trim. For example, a rectangular
                // item0 against a circular item1 changes nothing. Inside, a shared category, a
                // parent that can turn, or a parent that can neither change parts nor is a poly
                // header lets any size difference be copied.
                if ((item0.Size.Category == item1.Size.Category) ||
                    parentNode.Movement.CanTurn() ||
                    !(parentNode.Movement.CanChangeParts() ||
                    IsPolyHeaderAndParts(parentNode, ref pm)))
                {
                    if (routenode1.Movement.CanTrim() &&
                        // 角90°⇔丸90°のリプレース　サイズ⑪がサイズ②に変わる
                        !item0.IsEqualsSize(item1, Size.GetSizeTable(this.DocumentSettings)))
                    {
                        // Only Size is copied in this branch and the ones below; the type names
                        // stay as they were. This happens only when the size table says the two
                        // items differ.
                        item1.Size.Copy(item0.Size);
                        if (item0.Size.IsRectDuctType() && item1.Size.IsRectDuctType())
                        {
                            Point yVector = item0.YVector;
                            item1.SwapRectDuctSize(item0.Normal, yVector);
                        }
                    }
                    else if (routenode0.Movement.CanTrim() &&
                           // 丸⇒角リデューサー生成（3⇒1に伸ばしたときに、パラメータ作成でエラー)
                           !item0.IsEqualsSize(item1, Size.GetSizeTable(this.DocumentSettings)))
                    {
                        item0.Size.Copy(item1.Size);
                        if (item0.Size.IsRectDuctType() && item1.Size.IsRectDuctType())
                        {
                            Point yVector = item1.YVector;
                            item0.SwapRectDuctSize(item1.Normal, yVector);
                        }
                    }
                }
                else if (routenode1.Movement.CanTrim() &&
                       // 1-46は寸法感知モジュールとなっている為、20Aから25Aに変更すると変な板が生成される
                       ValleLia.Entities.FacilityItems.Size.IsLess(item0.Size, item1.Size, Size.GetSizeTable(this.DocumentSettings)) &&
                       !item1.IsEqualsSize(item0, ValleLia.Application.SizeTable) &&
                       !item1.IsEqualsSize(item0, ValleLia.Application.SizeTableM2))
                {
                    // Here the categories differ and the parent can change parts or is a poly
                    // header, so only the larger side shrinks. item1 takes item0's size when
                    // item0's size is less than item1's in the document table and the two differ
                    // in both application size tables.
                    item1.Size.Copy(item0.Size);
                    if (item0.Size.IsRectDuctType() && item1.Size.IsRectDuctType())
                    {
                        Point yVector = item0.YVector;
                        item1.SwapRectDuctSize(item0.Normal, yVector);
                    }
                }
                else if (routenode0.Movement.CanTrim() &&
                         // 1-46は寸法感知モジュールとなっている為、20Aから25Aに変更すると変な板が生成される
                         ValleLia.Entities.FacilityItems.Size.IsLess(item1.Size, item0.Size, Size.GetSizeTable(this.DocumentSettings)) &&
                         !item0.IsEqualsSize(item1, ValleLia.Application.SizeTable) &&
                         !item0.IsEqualsSize(item1, ValleLia.Application.SizeTableM2))
                {
                    // The mirror case shrinks item0 to item1's size when routenode0 can trim and
                    // item1's size is the smaller one.
                    item0.Size.Copy(item1.Size);
                    if (item0.Size.IsRectDuctType() && item1.Size.IsRectDuctType())
                    {
                        Point yVector = item1.YVector;
                        item0.SwapRectDuctSize(item1.Normal, yVector);
                    }
                }
            }
        }

        /// <summary>
        /// Acts only for a parent that is a module-and-route node and when both sizes are
        /// non-empty; otherwise nothing changes. Sizes that already match are left as they are. A
        /// match means equal notch sizes when exactly one side is a route, and equal sizes
        /// otherwise. Only Size is ever copied here.
        /// </summary>
        private void ReplaceShape_RecoverChainedItemToModuleNotch(
            ContainerNode node,
            ContainerNode parentNode,
            ContainerNode routenode0,
            ContainerNode routenode1,
            ChainedItem item0,
            ChainedItem item1)
        {
            if (IsModuleNodeAndRouteNode(parentNode))
            {
                if (!item0.Size.IsEmpty() && !item1.Size.IsEmpty())
                {
                    if (routenode0.IsRoute() ^ routenode1.IsRoute())
                    {
                        // With exactly one route side, the sizes are compared as notch sizes using
                        // both the size table and its reverse table.
                        if (item0.Size.IsEqualsNotchSize(
                            Size.GetSizeTable(this.DocumentSettings),
                            Size.GetRevSizeTable(this.DocumentSettings),
                            item1.Size))
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (item0.IsEqualsSize(item1, Size.GetSizeTable(this.DocumentSettings)))
                        {
                            return;
                        }
                    }

                    // VRF接続ダクトバッチで1 と 45(非ルート形状内蔵モジュール)が流れた時に連動された
                    if (IsModuleNode(node))
                    {
                        // When node belongs to the same module as one of the route nodes, the
                        // other item takes that route node's item size. routenode0 is checked
                        // before routenode1.
                        if (IsSameModuleIDNode(node, routenode0))
                        {
                            item1.Size.Copy(item0.Size);
                            return;
                        }
                        else if (IsSameModuleIDNode(node, routenode1))
                        {
                            item0.Size.Copy(item1.Size);
                            return;
                        }
                    }

                    // Only a node with ID 0, or a node that is not a module, reaches this rule.
                    // When both sides are routes, the item on the side whose route node is not a
                    // module takes the other item's size, and routenode0 is checked first.
                    if (node.ID == 0 || !IsModuleNode(node))
                    {
                        if (routenode0.IsRoute() && routenode1.IsRoute())
                        {
                            // 19を修正したときに、モジュール an 情報をルート経路上にいるDF経路情報の
                            // うちのひとつに入っている情報と連動してサイズが変わるので、
                            // node.ID == 0 || !IsModuleNode(node) という条件を入れる
                            if (!IsModuleNode(routenode0))
                            {
                                item0.Size.Copy(item1.Size);
                                return;
                            }
                            else if (!IsModuleNode(routenode1))
                            {
                                item1.Size.Copy(item0.Size);
                                return;
                            }
                        }
                    }
                }

                return;
            }
            return;
        }
        /// <summary>
        /// Returns an offset from item0's center toward the side that item1's direction points to.
        /// For a rectangular item0, it also stores the other outside dimension as text under
        /// Duct_Main in setNode's WorkDuctParameter, when setNode is given. For other sizes, the
        /// offset is along item1's direction.
        /// </summary>
        private static Point ReplaceShape_Setmovement_CalcBumpHopperToMainCenterLengthPoint(string type, ChainedItem item0, ChainedItem item1, ContainerNode setNode)
        {
            Point p = new Point();

            if (item0.Size.IsRectDuctType())
            {
                if (!(setNode == null))
                {
                    // The parameter store is created when missing, so the Duct_Main value written
                    // below always has a target.
                    if (setNode.WorkDuctParameter == null)
                    {
                        setNode.WorkDuctParameter = new SettingsProvider();
                    }
                }

                double w, h, length;
                Point yVector, wn;

                yVector = item0.YVector;
                w = item1.Vector.ComponentsOfVector(yVector);

                wn = item0.Normal;
                h = item1.Vector.ComponentsOfVector(wn);

                // item1's direction is classified by the item0 cross-section axis it leans along
                // more, and a tie goes to the Normal branch. For example, WOutside 400 with item1
                // along -YVector gives w = -1 and h = 0, so p = -YVector × 200 and Duct_Main is
                // set to HOutside.
                if (System.Math.Abs(w) > System.Math.Abs(h))
                {
                    if (w < 0.0)
                    {
                        p = -item0.YVector * item0.Size.WOutside / 2.0;
                    }
                    else
                    {
                        p = item0.YVector * item0.Size.WOutside / 2.0;
                    }

                    if (!(setNode == null))
                    {
                        length = item0.Size.HOutside;
                        // The stored length is always the dimension across the other axis. It is
                        // converted with double.ToString, so the text follows the current
                        // culture's number format.
                        setNode.WorkDuctParameter["Duct_Main"] = length.ToString();
                    }
                }
                else
                {
                    if (h < 0.0)
                    {
                        p = -item0.Normal * item0.Size.HOutside / 2.0;
                    }
                    else
                    {
                        p = item0.Normal * item0.Size.HOutside / 2.0;
                    }
                    if (!(setNode == null))
                    {
                        length = item0.Size.WOutside;
                        setNode.WorkDuctParameter["Duct_Main"] = length.ToString();
                    }
                }
            }
            else
            {
                double length;
                // Non-rectangular sizes use half of Value2 along item1's direction. For type B-45
                // this is divided by cos 45°, so Value2 = 200 gives 100 / 0.7071 ≈ 141.4.
                length = item0.Size.Value2 * 0.5;
                if (type == "B-45")
                {
                    double w;
                    w = System.Math.Cos(ValleLia.Math.Angle.ToRadian(45.0));
                    if (!ValleLia.Math.Calc.IsNearZero(w))
                    {
                        length = length / w;
                    }
                }
                p = item1.Vector * length;
            }
            return p;
        }
    }
}
