/*
 * Handles the linkage, copy/replace, drawing, snapping and editing behaviour of an electric wire
 * whose geometry is a list of points tied at each end to linked facility entities. A linkage
 * notification from a linked machine or height symbol can move the wire's end points and, for a
 * single-segment wire, insert an extra vertex. It then runs the shared pipeline in a fixed order:
 * back up article mark points, adjust the point at the notified end, restore the marks, arrange,
 * adjust again, arrange again, and refresh hidden-line marks. After a copy or replace, stored
 * entity and viewport IDs are remapped in the hidden-line diff items, auto hidden-line targets,
 * manual hidden-line ranges and linkage names. Draw entities, snap points and trackers are all
 * built from link points, which are the stored points shifted by the start and end gap vectors of
 * the drawing surface.
 */
namespace ValleLia.Entities.Facility
{
using System;
using System.Collections.Generic;
using System.Drawing;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Bezier = ValleLia.Math.Bezier;
using Line = ValleLia.Math.Line;
using PointF = System.Drawing.PointF;

public partial class ElectricWire : CommonEntity, IMove, IRotate, IScale, IReverse, IModifyPoint, IBaseFloorName, IRouteInfomation, IDeleteRange
{
    #region Linkage
        /// <summary>
        /// Keeps the base result, but the start and end point branches overwrite it with true. The
        /// hidden-line branches return the base result unchanged.
        /// </summary>
        public override bool NotifyLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
        {
            bool result = base.NotifyLinkage(linkageName, senderEntity, parameter1, parameter2);
            Machine machine = senderEntity as Machine;
            if (machine != null)
            {
                // A linked machine gets the chance to update its own linkage items from this wire
                // before any of the wire's own points change.
                machine.UpdateLinkageItemsByElectricWireSymbolBaseType(this);
            }
            ElectricWireHeightSymbol electricWireHeightSymbol = senderEntity as ElectricWireHeightSymbol;
            if (electricWireHeightSymbol != null)
            {
                // For a height symbol, parameter1 names the symbol port that the wire is tied to.
                // That port's point is copied into the wire's start or end, and any other
                // parameter value leaves the points untouched.
                if (linkageName == WireStartPointLinkageName)
                {
                    if (parameter1 == "StartPoint(DesignSymbolConnectingPortElectric)")
                    {
                        this.StartPoint = electricWireHeightSymbol.StartPoint;
                    }
                    else if (parameter1 == "EndPoint(DesignSymbolConnectingPortElectric)")
                    {
                        this.StartPoint = electricWireHeightSymbol.EndPoint;
                    }
                }
                else if (linkageName == WireEndPointLinkageName)
                {
                    if (parameter1 == "StartPoint(DesignSymbolConnectingPortElectric)")
                    {
                        // The wire's start point first takes the Z of the symbol port, and then
                        // the end point snaps to the port. For example, with start (0,0,3) and
                        // symbol start port (5,0,8), the start becomes (0,0,8) and the end becomes
                        // (5,0,8), so the wire ends up level with the port.
                        Point p = this.StartPoint;
                        p.Z = electricWireHeightSymbol.StartPoint.Z;
                        this.StartPoint = p;
                        this.EndPoint = electricWireHeightSymbol.StartPoint;
                    }
                    else if (parameter1 == "EndPoint(DesignSymbolConnectingPortElectric)")
                    {
                        Point p = this.StartPoint;
                        p.Z = electricWireHeightSymbol.EndPoint.Z;
                        this.StartPoint = p;
                        this.EndPoint = electricWireHeightSymbol.EndPoint;
                    }
                }
            }

            // A change at the start linkage re-runs the adjustment from the start side. The
            // special case below handles only a one-segment wire that has linked symbols at both
            // ends.
            if (linkageName == WireStartPointLinkageName)
            {
                bool adjustIndexN = false;
                if (this.GetLineCount() == 1 && this.IsLinkedSymbolS && this.IsLinkedSymbolE)
                {
                    // In this branch se is the entity at the wire's start and ee the entity at its
                    // end. The end-point branch swaps these roles.
                    FacilityEntity se = this.GetLinkageEntity(true), ee = this.GetLinkageEntity(false);
                    if ((se != null && se.IsElectricSymbolMoveWithWire()) || (ee != null && ee.IsElectricSymbolMoveWithWire()))
                    {
                        Point spt = this.GetEdgePoint(true);
                        Point ept = this.GetEdgePoint(false);
                        // The gap vectors are added to both edge points only when neither linked
                        // entity is end-of-use. Otherwise the raw edge points are used.
                        if (se == null || se.IsEndOfUse() == false)
                        {
                            if (ee == null || ee.IsEndOfUse() == false)
                            {
                                Point ffv = this.GetStartGapVector(this.OwnerDrawingSurface);
                                spt += ffv;
                                Point pdt = this.GetEndGapVector(this.OwnerDrawingSurface);
                                ept += pdt;
                            }
                        }
                        // The wire's end points are overwritten with the gapped edge points only
                        // when the start-side entity moves with the wire.
                        if ((se != null && se.IsElectricSymbolMoveWithWire()) == true)
                        {
                            this.StartPoint = spt;
                            this.EndPoint = ept;
                        }

                        // vecFlow runs from the end edge point to the start edge point. The linked
                        // entities use it, with this wire's ID, to decide whether their situation
                        // moves with the wire.
                        Point vecFlow = spt - ept;
                        if ((se != null && se.IsElectricSymbolMoveWithWire() == true &&
                              se.IsSituationMoveWithWire(this.ID, vecFlow) == true) ||
                            (ee != null && ee.IsElectricSymbolMoveWithWire() == true &&
                              ee.IsSituationMoveWithWire(this.ID, vecFlow) == false))
                        {
                            // Backup is taken before the point list is changed. Points[1] is
                            // duplicated at index 1, so a two-point wire [S, E] becomes [S, E, E],
                            // and the adjustment call below receives three points.
                            this.Backup();
                            Point pt = this.Points[1];
                            this.Points.Insert(1, pt);
                        }
                        if (se != null)
                        {
                            // adjustIndexN turns true only when the start entity moves with the
                            // wire. Otherwise it keeps its earlier value, false.
                            adjustIndexN = se.IsElectricSymbolMoveWithWire() ? true : adjustIndexN;
                        }
                    }
                }
                // Article mark positions are saved before the adjustment and re-applied after it,
                // because the adjustment rewrites Points that the marks are placed along.
                ElectricWire.ArticleMarkPoints bkamp = this.BackupArticleMarkPoints();
                // Adjusts the start side first (true). The extra false argument and adjustIndexN
                // are passed through to AdjustmentPointByLinkedEntity.
                this.AdjustmentPointByLinkedEntity(true, false, adjustIndexN);
                ReNewArticleMarkPoints(bkamp);
                this.ArrangePoints();
                // A second adjustment with false and a second arrange run after the first pass has
                // already settled the notified end.
                this.AdjustmentPointByLinkedEntity(false);
                this.ArrangePoints();
                UpdateHiddenLineMarks();
                result = true;
            }
            else if (linkageName == WireEndPointLinkageName)
            {
                bool adjustIndexN = false;
                if (this.GetLineCount() == 1 && this.IsLinkedSymbolS && this.IsLinkedSymbolE)
                {
                    // This mirrors the start branch with the roles swapped. se is the end-linked
                    // entity and ee the start-linked one, while spt and ept are still the wire's
                    // own start and end edge points.
                    FacilityEntity se = this.GetLinkageEntity(false), ee = this.GetLinkageEntity(true);
                    if ((se != null && se.IsElectricSymbolMoveWithWire()) || (ee != null && ee.IsElectricSymbolMoveWithWire()))
                    {
                        Point spt = this.GetEdgePoint(true);
                        Point ept = this.GetEdgePoint(false);
                        if (se == null || se.IsEndOfUse() == false)
                        {
                            if (ee == null || ee.IsEndOfUse() == false)
                            {
                                Point ffv = this.GetStartGapVector(this.OwnerDrawingSurface);
                                spt += ffv;
                                Point pdt = this.GetEndGapVector(this.OwnerDrawingSurface);
                                ept += pdt;
                            }
                        }
                        if ((se != null && se.IsElectricSymbolMoveWithWire()) == true)
                        {
                            this.StartPoint = spt;
                            this.EndPoint = ept;
                        }

                        Point vecFlow = spt - ept;
                        if ((se != null && se.IsElectricSymbolMoveWithWire() == true &&
                                se.IsSituationMoveWithWire(this.ID, vecFlow) == true) ||
                            (ee != null && ee.IsElectricSymbolMoveWithWire() == true &&
                                ee.IsSituationMoveWithWire(this.ID, vecFlow) == false))
                        {
                            this.Backup();
                            // Duplicates the second-to-last point in place. A two-point wire [S,
                            // E] has pti = 0 and becomes [S, S, E], so the new vertex sits at the
                            // start side of the last segment.
                            int pti = this.Points.Count - 2;
                            Point pt = this.Points[pti];
                            int ipti = this.Points.Count - 2;
                            this.Points.Insert(ipti, pt);
                        }
                        if (se != null)
                        {
                            adjustIndexN = se.IsElectricSymbolMoveWithWire() ? true : adjustIndexN;
                        }
                    }
                }
                ElectricWire.ArticleMarkPoints bkamp = this.BackupArticleMarkPoints();
                // The first adjustment pass here starts from the end side (false). Article marks,
                // arranging and hidden-line marks follow the same order as in the start branch.
                this.AdjustmentPointByLinkedEntity(false, false, adjustIndexN);
                ReNewArticleMarkPoints(bkamp);
                this.ArrangePoints();
                this.AdjustmentPointByLinkedEntity(false);
                this.ArrangePoints();
                UpdateHiddenLineMarks();
                result = true;
            }
            else if (linkageName.StartsWith(HiddenLineDiffName))
            {
                // The diff item ID is parsed from the first parenthesised parameter of the linkage
                // name and cast to short.
                short id = (short)StringConvert.GetParameterParenthesisToInt(linkageName, 0);
                AutoHiddenLineDiffItem ahlDiffItem = this.GetAutoHiddenLineDiffItem(id);
                if (ahlDiffItem != null)
                {
                    Viewport view = this.FindViewport(ahlDiffItem.ViewportID);
                    // The item is removed only when CheckRemoveAutoHiddenLineDiffItem agrees for
                    // the item's viewport, and a Backup is taken just before the removal.
                    if (this.CheckRemoveAutoHiddenLineDiffItem(view, id))
                    {
                        this.Backup();
                        this.RemoveAutoHiddenLineDiffItem(id);
                    }
                }
            }
            else if (linkageName.StartsWith(AutoHiddenLineMarkName) == true ||
                     linkageName.StartsWith(SymbolHiddenLineName) == true)
            {
                // Auto hidden-line marks and symbol hidden lines only need a redraw. No points are
                // adjusted.
                this.UpdateDrawEntity();
            }
            return result;
        }
        /// <summary>
        /// When a hidden-line diff linkage is deleted, its item goes away without the check used in
        /// NotifyLinkage. For every deleted linkage, whatever its name, the wire re-adjusts and
        /// re-arranges its points.
        /// </summary>
        public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
        {
            bool result = base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2);
            if (linkageName.StartsWith(HiddenLineDiffName))
            {
                short id = (short)StringConvert.GetParameterParenthesisToInt(linkageName, 0);
                this.RemoveAutoHiddenLineDiffItem(id);
            }
            this.AdjustmentPointByLinkedEntity(false);
            this.ArrangePoints();
            return result;
        }
        /// <summary>
        /// After linked entities are notified, any end-of-use entity at either end is redrawn so
        /// that its display follows the wire.
        /// </summary>
        public override void AfterNotifyLinkedEntity()
        {
            FacilityEntity ss = this.GetLinkageEntity(true);
            if (ss != null && ss.IsEndOfUse() == true)
            {
                ss.UpdateDrawEntity();
            }
            FacilityEntity es = this.GetLinkageEntity(false);
            if (es != null && es.IsEndOfUse() == true)
            {
                es.UpdateDrawEntity();
            }
            GC.KeepAlive(this);
        }
    #endregion
    #region Article Mark
        /// <summary>
        /// Remaps every stored entity and viewport ID through info after a copy or replace. When
        /// info carries a copy-source viewport, the viewport-specific hidden-line data is also
        /// duplicated onto the viewports listed in ViewportSameNameIDs.
        /// </summary>
        public override void ReplacedEntityID(ReplacedInformation info)
        {
            base.ReplacedEntityID(info);
            foreach (ElectricWire.ArticleMarkItem amItem in this.articleMarkItems)
            {
                amItem.ReplacedEntityID(info);
            }
            #region HID Items
            // Clones of the items that belong to the copy-source viewport are taken before the
            // loop remaps IDs. Their EntityID is still the old one, which is why GetNewID is
            // applied to it later.
            List<ElectricWire.AutoHiddenLineDiffItem> ahlDiffItems = new List<ElectricWire.AutoHiddenLineDiffItem>();
            Int16Collection delAhlDiffIDs = new Int16Collection();
            foreach (ElectricWire.AutoHiddenLineDiffItem ahlDiffItem in this.autoHiddenLineDiffItems.Values)
            {
                if (ahlDiffItem.ViewportID == info.CopyViewportID)
                {
                    ahlDiffItems.Add(ahlDiffItem.Clone());
                }
                uint newID, newVID;
                uint entityID = ahlDiffItem.EntityID;
                uint viewportID = ahlDiffItem.ViewportID;
                // An item survives only if both its entity ID and its viewport ID have a mapping.
                // If either is missing, the item's ID is queued for deletion, and the duplicate
                // checks keep each ID queued once.
                if (info.Dictionary.TryGetValue(entityID, out newID) == true)
                {
                    ahlDiffItem.EntityID = newID;
                    if (info.Dictionary.TryGetValue(viewportID, out newVID) == true)
                    {
                        ahlDiffItem.ViewportID = newVID;
                    }
                    else
                    {
                        if (delAhlDiffIDs.Contains(ahlDiffItem.ID) == false)
                        {
                            delAhlDiffIDs.Add(ahlDiffItem.ID);
                        }
                    }
                }
                else
                {
                    if (delAhlDiffIDs.Contains(ahlDiffItem.ID) == false)
                    {
                        delAhlDiffIDs.Add(ahlDiffItem.ID);
                    }
                }
            }
            // When copying from a viewport, items that already sit in the same-named viewports are
            // also queued for deletion. The clones made below then replace them.
            if (info.CopyViewportID != 0)
            {
                foreach (uint copyViewID in info.ViewportSameNameIDs)
                {
                    foreach (var ahlDiffItem in this.autoHiddenLineDiffItems.Values)
                    {
                        if (ahlDiffItem.ViewportID == copyViewID && delAhlDiffIDs.Contains(ahlDiffItem.ID) == false)
                        {
                            delAhlDiffIDs.Add(ahlDiffItem.ID);
                        }
                    }
                }
            }
            // Deletion runs after the loop because removing items changes autoHiddenLineDiffItems,
            // which the loop was enumerating.
            foreach (short delAhlDiffID in delAhlDiffIDs)
            {
                this.RemoveAutoHiddenLineDiffItemForReplacedEntityID(delAhlDiffID, info);
            }
            delAhlDiffIDs.Clear();
            if (info.CopyViewportID != 0)
            {
                // The next free ID is the largest existing key plus one. Keys {2, 5} give 6, and
                // an empty dictionary gives 1.
                short newAhlDiffID = 0;
                foreach (short ahlDiffKey in this.autoHiddenLineDiffItems.Keys)
                {
                    newAhlDiffID = (newAhlDiffID < ahlDiffKey ? ahlDiffKey : newAhlDiffID);
                }
                newAhlDiffID += 1;
                // Each cloned item is copied into every same-named viewport, and each copy gets
                // the next consecutive ID. For example, two clones and three viewports add six
                // entries, numbered 6 to 11 when starting from 6.
                for (int i = 0; i < ahlDiffItems.Count; i++)
                {
                    foreach (uint copyViewID in info.ViewportSameNameIDs)
                    {
                        ElectricWire.AutoHiddenLineDiffItem dstAhlDiffItem = ahlDiffItems[i].Clone();
                        dstAhlDiffItem.ID = newAhlDiffID;
                        dstAhlDiffItem.ViewportID = copyViewID;
                        dstAhlDiffItem.EntityID = info.GetNewID(dstAhlDiffItem.EntityID);
                        this.autoHiddenLineDiffItems[newAhlDiffID] = dstAhlDiffItem;
                        newAhlDiffID += 1;
                    }
                }
            }
            #endregion
            #region HLT Items
            // Auto hidden-line targets are remapped. A result of 0 means there is no mapping, so
            // that target is dropped.
            UInt32Collection newHLTs = new UInt32Collection();
            foreach (uint autoHiddenLineTarget in this.autoHiddenLineTargets)
            {
                uint rid = info.GetNewID(autoHiddenLineTarget);
                if (rid != 0)
                {
                    newHLTs.Add(rid);
                }
            }
            // The new list replaces the old one only when something was mapped. If nothing was,
            // the existing list is cleared instead.
            if (newHLTs.Count > 0)
            {
                this.autoHiddenLineTargets = newHLTs;
            }
            else
            {
                this.autoHiddenLineTargets.Clear();
            }
            #endregion
            #region HLR Items
            // Iterates over a copy of the keys because RemoveManualHiddenLineRange can remove
            // entries from manualHiddenLineRanges during the loop.
            foreach (short hlrID in new List<short>(this.manualHiddenLineRanges.Keys))
            {
                ManualHiddenLineItem hlrItem = this.manualHiddenLineRanges[hlrID];
                // Ranges with an empty viewport list are left as they are.
                if (hlrItem.ViewportIDs.Count > 0)
                {
                    UInt32Collection newViewIDs = new UInt32Collection();
                    foreach (uint viewID in hlrItem.ViewportIDs)
                    {
                        uint newViewID;
                        // Viewports without a mapping are dropped, and duplicate mapped IDs are
                        // added only once.
                        if (info.Dictionary.TryGetValue(viewID, out newViewID) == true)
                        {
                            if (newViewIDs.Contains(newViewID) == false)
                            {
                                newViewIDs.Add(newViewID);
                            }
                        }
                    }
                    // A range that applied to the copy-source viewport also applies to every
                    // same-named viewport after the copy.
                    if (info.CopyViewportID != 0 &&
                        hlrItem.ViewportIDs.Contains(info.CopyViewportID) == true)
                    {
                        foreach (uint viewID in info.ViewportSameNameIDs)
                        {
                            if (newViewIDs.Contains(viewID) == false)
                            {
                                newViewIDs.Add(viewID);
                            }
                        }
                    }
                    hlrItem.ViewportIDs = newViewIDs;
                    // A range left with no viewports is removed unless it is flagged
                    // IsAllViewport. Such a range is kept with an empty list.
                    if (newViewIDs.Count == 0)
                    {
                        if (hlrItem.IsAllViewport == false)
                        {
                            this.RemoveManualHiddenLineRange(hlrID);
                        }
                    }
                }
            }
            #endregion

            // Linkage names of the form prefix.ID, for auto hidden-line marks and symbol hidden
            // lines, are rewritten so that the ID after the first dot is the entity's new ID.
            // Names whose ID has no mapping keep their old name.
            List<LinkageItem> linkageItems = this.GetLinkageItems();
            if (linkageItems != null)
            {
                Dictionary<string, string> renameDict = new Dictionary<string, string>();
                for (int i = 0; i < linkageItems.Count; i++)
                {
                    LinkageItem linkageItem = linkageItems[i];
                    if (linkageItem.Name.StartsWith(ElectricWire.AutoHiddenLineMarkName))
                    {
                        int sl = linkageItem.Name.IndexOf('.');
                        if (sl >= 0)
                        {
                            uint oldID = StringConvert.ToUInt32(linkageItem.Name.Substring(sl + 1));
                            uint newID = info.GetNewID(oldID);
                            if (newID != 0)
                            {
                                string oldName = linkageItem.Name;
                                string newName = ElectricWire.AutoHiddenLineMarkName + "." + newID;
                                renameDict[oldName] = newName;
                            }
                        }
                    }
                    if (linkageItem.Name.StartsWith(ElectricWire.SymbolHiddenLineName))
                    {
                        int sl = linkageItem.Name.IndexOf('.');
                        if (sl >= 0)
                        {
                            uint oldID = StringConvert.ToUInt32(linkageItem.Name.Substring(sl + 1));
                            uint newID = info.GetNewID(oldID);
                            if (newID != 0)
                            {
                                string oldName = linkageItem.Name;
                                string newName = ElectricWire.SymbolHiddenLineName + "." + newID;
                                renameDict[oldName] = newName;
                            }
                        }
                    }
                }

                // Renames are collected first and applied afterwards, so the linkage items are not
                // renamed while they are still being scanned.
                foreach (string key in renameDict.Keys)
                {
                    this.RenameLinkageItem(key, renameDict[key]);
                }
            }
            GC.KeepAlive(this);
        }
    #endregion
    #region Create Draw Entity
        /// <summary>
        /// Returns null when the basic draw entity cannot be created. Otherwise the wire's
        /// primitives are added to it, with optional extra layers, and the search range is set from
        /// the transformed search points.
        /// </summary>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            DrawEntity drawEntity = this.CreateBasicDrawEntity(drawingSurface);
            if (drawEntity == null)
            {
                return null;
            }
            if (this.ArticleMarkBackground == true)
            {
                drawEntity.ElectricWireDraw = true;
            }

            bool changBackColor = false;
            // GetPrimitives receives the inverse of the draw entity's TemporaryColor flag, and it
            // reports through changBackColor whether a background layer is needed.
            bool temporaryColor = !drawEntity.TemporaryColor;
            //プリミティブ
            PrimitiveList primitives = this.GetPrimitives(drawingSurface, temporaryColor,
                                            ref changBackColor);

            // When a background layer is needed and the wire shows as clipped on this surface, a
            // second set of primitives is cloned, marked as not hidden, given pen and CG colour
            // 1000, and added before the regular primitives.
            if (changBackColor == true)
            {
                PrimitiveList flatPrimitives = this.GetPrimitives(drawingSurface, false);
                if (this.IsShowClipped(drawingSurface) == true)
                {
                    foreach (var pl in flatPrimitives)
                    {
                        Primitive p = pl.Clone();
                        p.HL_NoneHiddenLine = true;
                        p.SetPenColor((short)1000);
                        p.SetCGColor(1000u);
                        p.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
                    }

                }
            }

            foreach (Primitive primitive in primitives)
            {
                // In check mode, colour each primitive with the check display colour. This is
                // skipped in zone check mode and on the surface whose ViewportID is 2147483651u.
                if (this.CheckMode == true && CheckModeSetting.IsZoneCheckMode() == false
                    && drawingSurface.ViewportID != 2147483651u)
                {
                    //ライン描画
                    Color tempC2 = this.GetDisplayCheckColor();
                    primitive.SetPenColor(tempC2);
                    Color tempC1 = this.GetDisplayCheckColor();
                    primitive.SetCGColor(tempC1);
                }

                primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
            }

            // Search points are moved into surface coordinates by the transform matrix and the
            // transform scale. Only the first two and the last two are added to the search range,
            // so five points use indices 0, 1, 3 and 4, and exactly two points are each added
            // twice.
            PointArray searchPoints = this.GetSearchPoints(drawingSurface);
            if (searchPoints != null && searchPoints.Count > 1)
            {
                for (int i = 0; i < searchPoints.Count; i++)
                {
                    Matrix tm = drawingSurface.TransformMatrix;
                    Point pt = searchPoints[i];
                    pt = pt * tm * drawingSurface.TransformScale;
                    searchPoints[i] = pt;
                }

                PointF spt, pt1, pt2, ept;
                spt = (PointF)searchPoints[0];
                drawEntity.AddSearchRange(spt);
                pt1 = (PointF)searchPoints[1];
                drawEntity.AddSearchRange(pt1);
                pt2 = (PointF)searchPoints[searchPoints.Count - 2];
                drawEntity.AddSearchRange(pt2);
                ept = (PointF)searchPoints[searchPoints.Count - 1];
                drawEntity.AddSearchRange(ept);
            }
            GC.KeepAlive(this);
            return drawEntity;
        }

        /// <summary>
        /// Builds snap targets from the gapped link points: the start, the end, each pass point,
        /// each segment midpoint, and the on-line targets along the segments or beziers. When
        /// linked entities are present, it adds their base points and the connector lines to them.
        /// </summary>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            SearchPoints sps = new SearchPoints();
            ValleLia.Primitives.Primitives se = null;
            ValleLia.Primitives.Primitives ee = null;
            FacilityEntity s1 = null;
            FacilityEntity e1 = null;
            // GetLinkPoints also returns, through s1 and e1, the entities linked at the start and
            // end. These are used below for the connector snap points.
            PointArray points = this.GetLinkPoints(drawingSurface,
                                    this.GetStartGapVector(drawingSurface),
                                    this.GetEndGapVector(drawingSurface),
                                    false, ref se, ref ee, ref s1, ref e1);

            // The first point is named StartLinkedPoint and the last EndLinkedPoint, while the
            // points in between use their index. Every point except the last also adds the
            // midpoint of the segment that starts at it.
            for (int i = 0; i < points.Count; i++)
            {
                if (i == 0)
                {
                    Point pt = points[0];
                    sps.AddPoint("StartLinkedPoint", pt, drawingSurface);
                }
                else if (i == points.Count - 1)
                {
                    Point pt = points[i];
                    sps.AddPoint("EndLinkedPoint", pt, drawingSurface);
                }
                else
                {
                    Point pt = points[i];
                    sps.AddPoint(PrmName.get_PassLinkedPoints(i), pt, drawingSurface);
                }
                if (i < points.Count - 1)
                {
                    Line line = this.GetLine(points, i);
                    Point pt = line.Middle;
                    sps.AddPoint(PrmName.get_PassLinkedCenterPoints(i), pt, drawingSurface);
                }
            }

            // The connector from a linked entity's base point to the wire's first or last link
            // point gives two snaps: the base point itself and the connector's midpoint.
            if (s1 != null)
            {
                Point p = s1.BasePoint;
                sps.AddPoint("ElWireStartLinkedPoint", p, drawingSurface);
                Point pt = points[0];
                p = s1.BasePoint;
                Line l = new Line(p, pt);
                Point ml = l.Middle;
                sps.AddPoint("ElWireStartOnLinkedLineCenter", ml, drawingSurface);
            }
            if (e1 != null)
            {
                Point p = e1.BasePoint;
                sps.AddPoint("ElWireEndLinkedPoint", p, drawingSurface);
                Point pt = points[points.Count - 1];
                p = e1.BasePoint;
                Line l = new Line(p, pt);
                Point ml = l.Middle;
                sps.AddPoint("ElWireEndOnLinkedLineCenter", ml, drawingSurface);
            }

            // A bezier wire snaps along its bezier curves. Otherwise each straight segment between
            // consecutive link points is a snap line.
            if (this.IsBezier == true)
            {
                List<Bezier> bezs = this.GetBeziers(points);
                if (bezs != null && bezs.Count > 0)
                {
                    for (int pi = 0; pi < bezs.Count; pi++)
                    {
                        Bezier bez = bezs[pi];
                        sps.AddOnLine(PrmName.get_OnLinkedBeziers(pi), bez, drawingSurface);
                    }
                }
            }
            else
            {
                for (int i = 0; i < points.Count - 1; i++)
                {
                    Line line = this.GetLine(points, i);
                    sps.AddOnLine(PrmName.get_OnLinkedLines(i), line, drawingSurface);
                }
            }

            if (s1 != null)
            {
                Point sp = points[0];
                Point sp1 = s1.BasePoint;
                Line line = new Line(sp1, sp);
                sps.AddOnLine("ElWireStartOnLinkedLine", line, drawingSurface);
            }
            if (e1 != null)
            {
                Point ep = points[points.Count - 1];
                Point ep1 = e1.BasePoint;
                Line line = new Line(ep1, ep);
                sps.AddOnLine("ElWireEndOnLinkedLine", line, drawingSurface);
            }
            // Each article mark adds its current position as a point snap.
            short[] ids = this.GetArticleMarkIDs();
            for (int ai = 0; ai < ids.Length; ai++)
            {
                Point pt = this.GetArticleMarkPoint(drawingSurface, ids[ai]);
                sps.AddPoint("ArticleMark", pt, drawingSurface);
            }

            GC.KeepAlive(this);
            return sps;
        }
    #endregion
    #region Create Tracker
        /// <summary>
        /// Returns null when the surface is not a plan view and the wire's normal, once transformed
        /// into the surface, has a near-zero Z component. A plan view (elevation 90) gets a single
        /// height tracker, and other views get point, line, gap, delete, add and article mark
        /// trackers.
        /// </summary>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface, Point point)
        {
            Viewport viewport = null;
            double elevation = 0;
            // When the surface is not a Viewport, the elevation stays 0, so the non-plan path is
            // taken.
            if (drawingSurface != null)
            {
                viewport = drawingSurface as Viewport;
                if (viewport != null)
                {
                    View view = viewport.View;
                    elevation = view.Elevation;
                }
                if (Angle.IsNear(elevation, 90) == false)
                {
                    Point n = this.Normal;
                    Matrix m1 = drawingSurface.TransformMatrix;
                    n *= m1;
                    if (Calc.IsNearZero(n.Z))
                    {
                        GC.KeepAlive(this);
                        return null;
                    }
                }
            }

            Trackers trackers = new Trackers();
            Point gvs = this.GetStartGapVector(drawingSurface);
            Point gve = this.GetEndGapVector(drawingSurface);
            //表示ポイント取得
            PointArray linkPoints = this.GetLinkPoints(drawingSurface, gvs, gve);

            // The plan-view branch is reached only when the elevation came from a Viewport, so
            // viewport is not null here. The link points are sorted along the viewport vector, and
            // the height tracker uses the line from the first sorted point to the last.
            if (Angle.IsNear(elevation, 90) == true)
            {
                //平面ビューの高さ調整トラッカー
                Point v = viewport.Vector;
                linkPoints.Sort(v);
                Point ept = linkPoints[linkPoints.Count - 1];
                Point spt = linkPoints[0];
                Line line = new Line(spt, ept);
                Tracker t = this.CreateModifyHeightOfWireTracker(drawingSurface, line, point);
                trackers.Add(t);
            }
            else
            {
                // With no drawing surface, the identity matrix is passed to the add-point
                // trackers.
                Matrix tm = Matrix.Identity;
                if (drawingSurface != null)
                {
                    tm = drawingSurface.TransformMatrix;
                }
                LinkageItem sitem = null;
                // Both lookups share sitem, so after these calls it holds whatever the end lookup
                // left there.
                DbEntity baseStartEntity = this.GetLinkageEntity(true, ref sitem);
                DbEntity baseEndEntity = this.GetLinkageEntity(false, ref sitem);

                // Article mark positions are computed once. They are passed to the on-line
                // add-point trackers and reused for the article mark trackers below.
                Dictionary<short, Point> dstArticleMarkSldPoints = new Dictionary<short, Point>();
                short[] ids = this.GetArticleMarkIDs();
                for (int i = 0; i < ids.Length; i++)
                {
                    short id = ids[i];
                    Point p = this.GetArticleMarkPoint(drawingSurface, id);
                    dstArticleMarkSldPoints[id] = p;
                }
                int lci = linkPoints.Count - 1;
                for (int i = 0; i < linkPoints.Count; i++)
                {
                    // pt1 comes from the stored Points at the same index as the link point, so
                    // this loop relies on Points having at least as many entries as linkPoints.
                    Point pt1 = this.Points[i];
                    string name;
                    if (i == 0)
                    {
                        name = "StartPoint";
                    }
                    else if (i == linkPoints.Count - 1)
                    {
                        name = "EndPoint";
                    }
                    else
                    {
                        name = PrmName.get_PassPoints(i);
                    }
                    // An end point that is attached to a linked entity gets no move tracker. Free
                    // end points and all pass points do.
                    if ((i != 0 || baseStartEntity == null) &&
                        (i != linkPoints.Count - 1 || baseEndEntity == null))
                    {
                        Point pt2 = linkPoints[i];
                        Point pt = linkPoints[i];
                        Tracker t = this.CreateModifyPointOfWireTracker(drawingSurface, name, pt, pt2);
                        trackers.Add(t);
                    }
                    if (i < lci)
                    {
                        Line line = this.GetLine(linkPoints, i);
                        Tracker t = this.CreateModifyLineOfWireTracker(drawingSurface, i, line.S, line.E);
                        trackers.Add(t);

                        //引き止め間移動ライントラッカー
                        if (i == 0 && baseStartEntity != null && baseStartEntity is ElectricWireHeightSymbol == false)
                        {
                            Point cen = line.Middle;
                            t = this.CreateModifyGapOfWireTracker(drawingSurface, true, line.S, cen);
                        }
                        else if (i == lci - 1 && baseEndEntity != null && baseEndEntity is ElectricWireHeightSymbol == false)
                        {
                            Point cen = line.Middle;
                            t = this.CreateModifyGapOfWireTracker(drawingSurface, false, cen, line.E);
                        }
                        else
                        {
                            t = null;
                        }
                        if (t != null)
                        {
                            trackers.Add(t);
                        }
                    }

                    // Deleting a point is offered only when at least three link points exist, so
                    // the wire always keeps one segment.
                    if (linkPoints.Count >= 3)      //点削除トラッカー
                    {
                        Point pt = linkPoints[i];
                        Tracker t = this.CreateDeletePointOfWireTracker(drawingSurface, name, pt, pt1);
                        trackers.Add(t);
                    }
                    //点追加トラッカー
                    if ((i == 0 && baseStartEntity == null) || (i != 0 && i == linkPoints.Count - 1))
                    {
                        if (i != linkPoints.Count - 1 || baseEndEntity == null)
                        {
                            Point pt2 = linkPoints[i];
                            Point pt = linkPoints[i];
                            Tracker t = this.CreateAddPointOfWireTracker(drawingSurface, name, pt, pt2, true, tm, linkPoints, i);
                            trackers.Add(t);
                        }
                    }
                    // Each segment gets an add-point tracker on its gapped line. vpt is the
                    // midpoint of the matching segment of the stored Points, not of the gapped
                    // line.
                    if (i < lci)
                    {
                        Line line = this.GetLine(linkPoints, i);
                        Point vpt = this.GetLine(this.Points, i).Middle;

                        Tracker t = this.CreateAddPointOnLineOfWireTracker(drawingSurface, PrmName.get_PassCenterPoints(i),
                            line, vpt, false, dstArticleMarkSldPoints, tm, linkPoints.Count);
                        trackers.Add(t);
                    }
                }

                for (int i = 0; i < ids.Length; i++)
                {
                    short id = ids[i];
                    Point p = dstArticleMarkSldPoints[id];
                    Tracker t = this.CreateArticleMarkModifyPointTracker(drawingSurface, id, p);
                    trackers.Add(t);
                }
                // Subscript trackers are created only for article marks that report a subscript
                // text center point.
                Dictionary<short, Point> dstArticleMarkSldSubCenterPoints = this.GetArticleMarkSubscriptTextCenterPoints(drawingSurface);
                for (int i = 0; i < ids.Length; i++)
                {
                    short id = ids[i];
                    if (dstArticleMarkSldSubCenterPoints.ContainsKey(id))
                    {
                        Point p = dstArticleMarkSldSubCenterPoints[id];
                        Tracker t = this.CreateArticleMarkSubscriptModifyPointTracker(drawingSurface, id, p);
                        trackers.Add(t);
                    }

                }
            }
            GC.KeepAlive(this);
            return trackers;
        }
    #endregion
    #region Hidden Entity
        /// <summary>
        /// This wire produces no hidden entity for any surface or hidden-line settings.
        /// </summary>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, HiddenLineSettings hiddenLineSettings)
        {
            return null;
        }
    #endregion
}
}
