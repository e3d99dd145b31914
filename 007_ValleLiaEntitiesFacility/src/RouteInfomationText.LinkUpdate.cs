/*
 * Keeps a route-information text aligned with, and attached to, the entity it annotates.
 * GetAlignment picks an alignment in one of two ways: from the leader direction measured against
 * the display direction, through GetAlignmentByAngle and the current Decoration, or from the kind
 * of linked route entity. SetHaveLine switches between leader mode and direct-link mode. It moves
 * IDs between linkID/externalLinkID and the parallel leadLineEntIDs/externalLeadLineEntIDs lists,
 * and shifts Offset so the text edge keeps its place. UpdateLinkPoint and SetRouteLink store a
 * "RouteInfomationLink" linkage item whose Parameter1 records where the text is anchored on the
 * target. UpdateRouteData reads that item back to recompute base point, vector, alignment and pipe
 * radius. Mutating methods call Backup before changing fields.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Math;
using Text = ValleLia.Primitives.Text;
using Alignment = ValleLia.Drawing.Text.Alignment;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class RouteInfomationText : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IModifyOnAxis, IModifyPoint, IModifyAngle, IDeleteRange, ICopyToClipboard, IBaseFloorName, ILinkExternalEntity, IAddPoint, IDeletePoint
    {
        //****************************************
        //  メソッド定義
        //****************************************
        //----------------------------------------
        //  公開メソッド（このクラス独自のもの）
        //----------------------------------------
        /// <summary>
        /// 基準の配管吹き出しから各描画単位系での位置揃えを取得します。
        /// </summary>
        /// <param name="drawingSurface">配置するドキュメント</param>
        /// <returns>取得した位置揃え</returns>
        public virtual Alignment GetAlignment(IDrawingSurface drawingSurface)
        {
            // The stored BaseAlignment is the fallback for every early return. When
            // BaseAlignmentManualed is set, it is returned at once and none of the automatic rules
            // below run.
            Alignment alignment = this.BaseAlignment;
            if (this.BaseAlignmentManualed)
            {
                return (alignment);
            }
            // Leader branch: the alignment comes from the direction of the leader's end segment,
            // measured against the display direction.
            if (this.HaveLine)//  配管吹き出し
            {
                Point displayVector = default(Point);
                Point nowVector = default(Point);

                // GetDispVector fills both points by ref; only displayVector is used below.
                this.GetDispVector(drawingSurface, ref displayVector, ref nowVector);

                Point lineVector = Point.Empty;
                // Both vectors point toward the text. In polyline mode the vector runs from the
                // last leader vertex to BasePoint + Offset; otherwise it runs from LeadLineOffset
                // to Offset. Example: BasePoint (0,0), Offset (10,5), last vertex (4,5) gives
                // lineVector (6,0).
                if (this.Polyline)
                {
                    Point LineLastPoint = this.leadLinePoints.LastPoint;
                    Point offsetPoint = this.Offset;
                    lineVector = BasePoint + offsetPoint - LineLastPoint;
                }
                else
                {
                    Point lineEndPoint = this.LeadLineOffset;
                    lineVector = this.Offset - lineEndPoint;
                }

                // Both vectors go through the same surface matrix, so their angles are compared in
                // view coordinates. With a null surface they stay in model coordinates.
                if (drawingSurface != null)
                {
                    lineVector *= drawingSurface.TransformMatrix;
                    displayVector *= drawingSurface.TransformMatrix;
                }

                // A near-zero leader vector has no usable angle, so BaseAlignment is kept.
                if (!lineVector.IsNearXY())
                {
                    // The result is the leader angle minus the display angle, passed through
                    // Revise360. The ranges tested in GetAlignmentByAngle span roughly 0 to 360
                    // degrees. Example: leader at 30 degrees and display at 0 gives 30, which a
                    // Straight decoration maps to LeftBottom.
                    alignment = this.GetAlignmentByAngle(ValleLia.Math.Angle.Revise360(lineVector.AngleXY() - displayVector.AngleXY()));
                }
            }
            else//  配管一切線
            {
                // Non-leader branch: the result depends on the base link entity. Without one,
                // BaseAlignment is returned.
                DbEntity pipeData = this.GetBaseLinkEntity();
                if (pipeData == null)
                {
                    return (alignment);
                }
                IRoute pipeRouteDuct = this.GetIRoute(pipeData);

                FacilityEntity pipe = pipeData as FacilityEntity;
                IFrameRoute frameRoute = pipeData as IFrameRoute;
                // A zero offset means the text sits on the route itself. For a pipe-type
                // FacilityEntity, Duct and electric entities that are neither electrical pipe nor
                // cable pipe are centred, and other entities get Bottom. A frame route chooses its
                // own alignment, and anything else is centred.
                if (this.Offset.IsEmpty())
                {
                    if (pipeRouteDuct != null)
                    {
                        if (pipe != null)
                        {
                            // An exact type comparison is used, so a subclass of Duct does not
                            // take the Center branch through this test.
                            if (pipe.GetType() == typeof(Duct) || (pipe.IsElectric() && !pipe.IsElPipe() && !pipe.IsElCablePipe()))
                            {
                                alignment = Alignment.Center;
                            }
                            else
                            {
                                alignment = Alignment.Bottom;
                            }
                        }
                        else if (frameRoute != null)
                        {
                            alignment = frameRoute.GetFrameRouteInfomationTextAlignment();
                        }
                        else
                        {
                            alignment = Alignment.Center;
                        }
                    }
                    else
                    {
                        alignment = Alignment.Center;
                    }

                }
                else
                {
                    // Any non-empty offset yields Bottom, whatever the linked entity is.
                    alignment = Alignment.Bottom;
                }
            }

            // GC.KeepAlive keeps this instance reachable until this point; it has no effect on the
            // returned alignment.
            GC.KeepAlive(this);
            return (alignment);
        }

        /// <summary>
        /// 基準の配管吹き出しから各描画単位系での角度による勾配を返します。
        /// </summary>
        /// <param name="angle">配管吹き出しの角度</param>
        /// <returns>取得した位置揃え</returns>
        public Alignment GetAlignmentByAngle(double angle)
        {
            // Left is the result for decorations not listed below and for angles that match none
            // of the ranges.
            Alignment alignment = Alignment.Left;

            if (this.Decoration == Text.DecorationType.Straight)
            {
                // Straight: near 90 gives Bottom and near 270 gives Top. These tests run first, so
                // they win over the half-plane ranges. The right half (about 0 to 90 and 270 to
                // 360, with 0.001 tolerance) gives LeftBottom, and the left half gives
                // RightBottom.
                if (ValleLia.Math.Angle.IsNear(angle, 90))
                    alignment = Alignment.Bottom;
                else if (ValleLia.Math.Angle.IsNear(angle, 270))
                    alignment = Alignment.Top;
                else if (((angle >= -0.001 && angle < 90.001) || (angle > 269.999 && angle <= 360.001)))
                    alignment = Alignment.LeftBottom;
                else if (angle > 90 && angle < 270)
                    alignment = Alignment.RightBottom;
            }
            else if (this.Decoration == Text.DecorationType.Pass)
            {
                // Pass only separates the two sides. For example, 45 gives Left and 180 gives
                // Right. Exactly 90 or 270 also satisfy the first test and give Left.
                if (((angle >= -0.001 && angle < 90.001) || (angle > 269.999 && angle <= 360.001)))
                    alignment = Alignment.Left;
                else if (angle > 90 && angle < 270)
                    alignment = Alignment.Right;
            }
            else if (this.Decoration == Text.DecorationType.Right || this.Decoration == Text.DecorationType.Left || this.Decoration == Text.DecorationType.PassLeft || this.Decoration == Text.DecorationType.As)
            {
                // These decorations are centred whatever the angle.
                alignment = Alignment.Center;
            }
            else if (this.Decoration == Text.DecorationType.Arc || this.Decoration == Text.DecorationType.PassArc || this.Decoration == Text.DecorationType.ArcAs)
            {
                // Arc family: angles near 0 or 360 give LeftBottom. Otherwise there is an
                // eight-way mapping, for example 45 to Left, 135 to Right, 180 to RightBottom, 225
                // to RightTop and 315 to LeftTop.
                if (!ValleLia.Math.Angle.IsNear(angle, 0) && !ValleLia.Math.Angle.IsNear(angle, 360))
                {
                    if (ValleLia.Math.Angle.IsNear(angle, 90))
                        alignment = Alignment.Bottom;
                    else if (ValleLia.Math.Angle.IsNear(angle, 180))
                        alignment = Alignment.RightBottom;
                    else if (ValleLia.Math.Angle.IsNear(angle, 270))
                        alignment = Alignment.Top;
                    else if (angle > 0 && angle < 90)
                        alignment = Alignment.Left;
                    else if (angle > 90 && angle < 180)
                        alignment = Alignment.Right;
                    else if (angle > 180 && angle < 270)
                        alignment = Alignment.RightTop;
                    else if (angle > 270 && angle < 360)
                        alignment = Alignment.LeftTop;
                }
                else
                {
                    alignment = Alignment.LeftBottom;
                }
            }

            GC.KeepAlive(this);
            return (alignment);
        }

        /// <summary>
        /// このテキストオブジェクトに配管吹き出しを使用するかどうかを設定します。
        /// </summary>
        /// <param name="value">配管吹き出しを使用するかどうかを表すＢｏｏｌｅａｎ</param>
        /// <param name="revise">TRUEの場合は位置補正（基本点の移動方向No.233）を行う事を表す</param>
        public void SetHaveLine(bool value, bool revise)
        {
            // When the state is unchanged nothing happens, so there is no Backup, no flag reset
            // and no offset shift.
            if (this.HaveLine != value)
            {
                // The backup must come before any leader or link field is changed.
                base.Backup();

                if (!value)
                {
                    // Offset is read now and written back after the leader fields are cleared and
                    // the primitive flag is reset.
                    Point offset = this.Offset;

                    // Edge point 0 is measured before and after the switch, and the difference is
                    // added to Offset so the text's edge stays in place. Example: an edge at
                    // (10,10) before and (12,9) after adds (-2,1) to Offset.
                    Point[] sideBefore = GetEdge(base.OwnerDrawingSurface);
                    // Removing the leader turns a Pass decoration into Straight, except for
                    // cell-number text. The opposite switch below turns Straight into Pass.
                    if (!this.IsCellNumberText() && Decoration == Text.DecorationType.Pass)
                    {
                        Decoration = Text.DecorationType.Straight;
                    }

                    //ガイド線削除
                    if (LeadLineEntIDs != null)
                    {
                        // Only a single lead-line target is turned back into a direct route link
                        // at BasePoint, after which both lead lists are cleared. With two or more
                        // targets the lists are left as they are.
                        if (LeadLineEntIDs.Count == 1)
                        {
                            if (CanRouteLink(ExternalLeadLineEntIDs[0], LeadLineEntIDs[0]))
                            {
                                Point point = BasePoint;
                                SetRouteLink(ExternalLeadLineEntIDs[0], LeadLineEntIDs[0], point);
                                externalLeadLineEntIDs = null;
                                leadLineEntIDs = null;
                            }
                        }
                    }
                    this.leadLinePoints = null;
                    this.primitive.HaveLine = false;
                    this.Offset = offset;
                    // The alignment must be updated before sideAfter is measured, so the measured
                    // edge reflects the new alignment.
                    UpdateAlignment();

                    Point[] sideAfter = GetEdge(base.OwnerDrawingSurface);
                    // If GetEdge returns null on either side, no compensation is applied.
                    if (sideBefore != null && sideAfter != null)
                    {
                        Point deff = sideBefore[0] - sideAfter[0];
                        Point temp = Offset + deff;
                        Offset = temp;
                    }
                }
                else
                {
                    var offset = this.Offset;
                    Point[] sideBefore = GetEdge(base.OwnerDrawingSurface);
                    if (!IsCellNumberText())
                    {
                        if (Decoration == Text.DecorationType.Straight)
                        {
                            Decoration = Text.DecorationType.Pass;
                        }
                    }

                    // The direct link IDs are read before being zeroed and are then handed to
                    // AddLeadLineEntity, so the single link becomes a lead-line entry.
                    var externalid = this.ExternalLinkID;
                    var id = this.linkID;
                    this.ExternalLinkID = 0;
                    this.LinkID = 0;
                    var point = this.BasePoint;
                    this.AddLeadLineEntity(externalid, id, point);
                    // Entries with ID 0, for example from a text that had no direct link, are
                    // removed from both parallel lists at the same index. The index is decremented
                    // so the element shifted into slot i is not skipped.
                    for (int i = 0; i < LeadLineEntIDs.Count; i++)
                    {
                        if (LeadLineEntIDs[i] == 0)
                        {
                            externalLeadLineEntIDs.RemoveAt(i);
                            LeadLineEntIDs.RemoveAt(i);
                            i--;
                        }
                    }
                    // A fresh, empty leader point array is created and the primitive is told it
                    // now has a line.
                    this.leadLinePoints = new PointArray();
                    this.primitive.HaveLine = true;
                    // When revise is false, only the alignment is updated and the text is not
                    // moved.
                    this.Offset = offset;
                    //ルート情報の位置を動かしたくない時は位置補正を行わない
                    if (revise)
                        if (offset.IsEmpty())
                        {
                            // With an empty offset there is no earlier position to preserve, so
                            // SetMinimumOffset gives a starting offset before the alignment is
                            // updated.
                            SetMinimumOffset();
                            UpdateAlignment();
                        }
                        else
                        {
                            // With an existing offset, the same edge compensation as in the
                            // leader-off path keeps the text edge where it was.
                            UpdateAlignment();
                            Point[] sideAfter = GetEdge(base.OwnerDrawingSurface);
                            if (sideBefore != null && sideAfter != null)
                            {
                                Point deff = sideBefore[0] - sideAfter[0];
                                Point temp = Offset + deff;
                                Offset = temp;
                            }
                        }
                    else
                        UpdateAlignment();
                }
                // Both paths end with AutoAdjustment on and underline adjustment following the new
                // leader state.
                this.AutoAdjustment = true;
                this.primitive.EnableUnderlineAdjust = value;
            }
        }

        /// <summary>
        /// 連動エンティティのＩＤを指定したエンティティのＩＤへ置き換えます。
        /// </summary>
        /// <param name="oldEntity">置き換え前のエンティティ</param>
        /// <param name="newEntity">置き換え後のエンティティ</param>
        public void ReplaceLinkID(DbEntity oldEntity, DbEntity newEntity)
        {
            // Backup runs even when no ID matches. Both entities are dereferenced, so neither may
            // be null.
            base.Backup();
            // The direct link and every matching lead-line entry are rewritten, so duplicate
            // entries are all replaced.
            if (this.linkID == oldEntity.ID)
            {
                this.linkID = newEntity.ID;
            }
            if (this.leadLineEntIDs != null)
            {
                for (int i = 0; i < this.leadLineEntIDs.Count; i++)
                {
                    if (this.leadLineEntIDs[i] == oldEntity.ID)
                    {
                        this.leadLineEntIDs[i] = newEntity.ID;
                    }
                }
            }

            // CreateStringFormat is called before the linkage items are re-pointed.
            CreateStringFormat();
            // Each linkage item pointing at the old entity is re-added under the same name and
            // parameters against newEntity.
            foreach (LinkageItem linkageItem in this.GetLinkageItems())
            {
                if (linkageItem.ID == oldEntity.ID)
                {
                    this.AddLinkageItem(linkageItem.Name, newEntity, linkageItem.Parameter1, linkageItem.Parameter2);
                }
            }
        }

        /// <summary>
        /// 連動エンティティのＩＤを指定したエンティティのＩＤへ置き換えます。
        /// </summary>
        /// <param name="oldID">置き換え前のエンティティID</param>
        /// <param name="newID">置き換え後のエンティティID</param>
        /// <param name="linkIDOnly">連動IDのみ置き換えて表示位置等の処理はしない</param>
        public virtual void ReplaceLinkID(uint oldID, uint newID, bool linkIDOnly)
        {
            // A zero ID on either side means "no entity", so the method returns before Backup.
            if (oldID == 0 || newID == 0)
            {
                return;
            }

            // The new entity must resolve to an Entity; otherwise nothing changes and no backup is
            // taken.
            Entity newEntity = this.FindEntity(newID) as Entity;

            if (newEntity == null)
            {
                return;
            }

            base.Backup();
            // The direct link has priority. In the lead list only the first occurrence is
            // replaced, through IndexOf. If neither holds oldID, the method returns after the
            // backup.
            if (this.LinkID == oldID)
            {
                this.linkID = newID;
            }
            else if (this.leadLineEntIDs != null && this.leadLineEntIDs.Contains(oldID))
            {
                this.leadLineEntIDs[this.leadLineEntIDs.IndexOf(oldID)] = newID;
            }
            else
            {
                return;
            }

            // linkIDOnly stops after the ID swap. Otherwise the text is re-anchored on the new
            // entity at its current BasePoint through UpdateLinkPoint.
            if (linkIDOnly)
            {
                return;
            }

            CreateStringFormat();
            Point selectPoint = this.BasePoint;
            this.UpdateLinkPoint(newEntity, selectPoint);
        }

        /// <summary>
        /// This overload performs the full update, including re-anchoring.
        /// </summary>
        public virtual void ReplaceLinkID(uint oldID, uint newID)
        {
            this.ReplaceLinkID(oldID, newID, false);
        }

        /// <summary>
        /// Moves a lead-line link from one electric wire to another while keeping the text where it
        /// was on the drawing.
        /// </summary>
        public void ReplaceElWireLink(int oldElWireID, int newElWireID)
        {
            ElectricWire oldElWire = null;
            ElectricWire newElWire = null;
            // One pass over the wires stops as soon as both are found. If either is missing,
            // nothing changes.
            foreach (ElectricWire elWire in base.Database.get_Entities(typeof(ElectricWire)))
            {
                if (elWire.ID == oldElWireID)
                {
                    oldElWire = elWire;
                }
                else if (elWire.ID == newElWireID)
                {
                    newElWire = elWire;
                }

                if (oldElWire != null && newElWire != null)
                {
                    break;
                }
            }

            if (oldElWire != null && newElWire != null)
            {
                // As written, processing is skipped only when the text has an internal direct link
                // (external ID 0) to the old wire. In every other case only the lead-line entries
                // are examined.
                if (this.ExternalLinkID != 0 || this.LinkID != oldElWireID)
                {
                    if (leadLineEntIDs != null)
                    {
                        int index = leadLineEntIDs.IndexOf((uint)oldElWireID);

                        if (0 <= index)
                        {
                            // Only internal lead-line entries, those with external ID 0, are
                            // replaced.
                            if (externalLeadLineEntIDs[index] == 0)
                            {
                                // The original BasePoint is kept so the later shift can be undone
                                // on Offset.
                                Point originalBasePoint = BasePoint;
                                base.Backup();

                                // Linkage items for the old wire are collected first and deleted
                                // in a second loop, so deletion does not happen while
                                // GetLinkageItems is being enumerated.
                                List<LinkageItem> limList = new List<LinkageItem>();
                                foreach (LinkageItem lim in GetLinkageItems())
                                {
                                    if (lim.ID == oldElWireID)
                                    {
                                        limList.Add(lim);
                                    }
                                }

                                foreach (var del in limList)
                                {
                                    base.DeleteLinkageItem(del.Name);
                                }

                                // Snapshots of both lists are taken before removal, in the
                                // original order.
                                List<uint> newExternalLeadLineEntIDs = new List<uint>(this.externalLeadLineEntIDs);
                                List<uint> newLeadLineEntIDs = new List<uint>(this.leadLineEntIDs);

                                index = this.leadLineEntIDs.IndexOf((uint)oldElWireID);
                                this.externalLeadLineEntIDs.RemoveAt(index);
                                this.leadLineEntIDs.RemoveAt(index);

                                Point basePoint = this.GetElectricWireLinkBasePoint();
                                // The new wire is added with a base point from
                                // GetElectricWireLinkBasePoint and its drawing external ID.
                                this.AddLeadLineEntity(this.GetExternalIDOnDrawing(newElWire), newElWire.ID, basePoint);

                                // With two or more entries, the lists are replaced by the
                                // snapshots with the new wire placed at the old slot. Example: [A,
                                // old, B] becomes [A, new, B]. With a single entry, the list built
                                // by AddLeadLineEntity is kept.
                                if (2 <= this.leadLineEntIDs.Count)
                                {
                                    newExternalLeadLineEntIDs[index] = this.GetExternalIDOnDrawing(newElWire);
                                    newLeadLineEntIDs[index] = newElWire.ID;
                                    this.externalLeadLineEntIDs = newExternalLeadLineEntIDs;
                                    this.leadLineEntIDs = newLeadLineEntIDs;
                                }

                                // UpdateRouteData can move BasePoint, and Offset and
                                // LeadLineOffset are shifted back by the same amount so BasePoint
                                // + Offset stays fixed. Example: BasePoint moves by (5,0) and
                                // Offset (20,10) becomes (15,10).
                                this.UpdateRouteData();
                                Point deff = BasePoint - originalBasePoint;
                                Point temp = Offset - deff;
                                Offset = temp;
                                if (HaveLine)
                                {
                                    temp = LeadLineOffset - deff;
                                    this.LeadLineOffset = temp;
                                }

                                GC.KeepAlive(this);
                            }
                            else
                            {
                                GC.KeepAlive(this);
                            }
                        }
                    }
                }
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 基準座標に該当する連動中の信号線を取得します
        /// </summary>
        /// <param name="basePoint">取得した基準座標</param>
        /// <returns>連動中の信号線</returns>
        public DbEntity GetLinkedElWireBasePoint(ref Point basePoint)
        {
            string passedPoints = null;
            Point point;
            uint externalID = 0;
            // The "RouteInfomationLink" item identifies the wire. The external ID it returns is
            // not used here.
            LinkageItem limWork = GetLinkageItemWithExternal("RouteInfomationLink", ref externalID);
            if (limWork != null && limWork.ID != 0)
            {
                ElectricWire elecWire = null;
                // The wire is found by a linear search over all ElectricWire entities.
                foreach (ElectricWire elWire in base.Database.get_Entities(typeof(ElectricWire)))
                {
                    if (elWire.ID == limWork.ID)
                    {
                        elecWire = elWire;
                        break;
                    }
                }

                if (elecWire == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }

                passedPoints = null;
                // Parameter1 names a parameter on the wire whose string value parses to a point
                // relative to the wire's external base point. basePoint is written only on
                // success; on every other path it is left unchanged and null is returned.
                bool linked = !string.IsNullOrEmpty(limWork.Parameter1) && elecWire.GetParameter(limWork.Parameter1, ref passedPoints);
                if (linked)
                {
                    point = this.GetExternalBasePoint(elecWire);

                    // Example: a parsed point of (3,4) with an external base of (100,0) gives
                    // (103,4).
                    Point basePointWork = Point.Parse(passedPoints) + point;
                    basePoint = basePointWork;
                    GC.KeepAlive(this);
                    return elecWire;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 連動中の信号線を追従させる
        /// </summary>
        public void KeepPositionLinkedElWire()
        {
            Point point = new Point();
            // On success, point receives the wire's current anchor point.
            DbEntity linkData = this.GetLinkedElWireBasePoint(ref point);
            if (linkData != null)
            {
                CreateStringFormat();

                Point originalBasePoint = BasePoint;
                Point thisPoint = point;
                UpdateLinkPoint(linkData, point);
                // The shift is measured from the anchor point against the old BasePoint, not
                // against the BasePoint set by UpdateLinkPoint.
                Point deff = thisPoint - originalBasePoint;
                // Offset is compensated only when the text position is not locked, but
                // LeadLineOffset is compensated whenever there is a leader.
                if (!this.TextPositionLocked)
                {
                    Point temp = Offset - deff;
                    Offset = temp;
                }
                if (HaveLine)
                {
                    Point temp = LeadLineOffset - deff;
                    this.LeadLineOffset = temp;
                }

                GC.KeepAlive(this);
            }
        }

        public void UpdateLayer()
        {
            // The layer follows a direct internal link. An external direct link leaves the layer
            // unchanged, and a layer ID of 0 is ignored.
            if (this.linkID != 0)
            {
                if (this.externalLinkID == 0)
                {
                    uint layerID = this.GetLayerID(this.linkID);
                    if (layerID != 0)
                    {
                        this.LayerID = layerID;
                    }
                }
            }
            else
            {
                // Without a direct link, the first internal lead-line entity with a non-zero layer
                // decides. This relies on the two lead lists having the same length.
                if (this.leadLineEntIDs != null && 0 < this.leadLineEntIDs.Count)
                {
                    int count = this.leadLineEntIDs.Count;
                    for (int i = 0; i < count; i++)
                    {
                        if (this.externalLeadLineEntIDs[i] == 0)
                        {
                            uint id = this.leadLineEntIDs[i];
                            var layerID = this.GetLayerID(id);
                            if (layerID != 0)
                            {
                                this.LayerID = layerID;
                                GC.KeepAlive(this);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// そのテキストデータが連動しているエンティティ特有の方法でデータを更新します。
        /// </summary>
        /// <returns>
        /// その値により、テキスト表示位置情報を初期化するかどうかを決定します。
        /// TRUEの場合は初期化します。
        /// </returns>
        public bool UpdateRouteData()
        {
            // modify starts false; every setter below that reports a change sets it to true, and
            // it is never reset to false afterwards.
            var modify = false;
            uint externalID = 0;
            LinkageItem limWork = GetLinkageItemWithExternal("RouteInfomationLink", ref externalID);
            if (limWork != null)
            {
                uint linkID = limWork.ID;

                if (linkID != 0)
                {
                    // The target is resolved with both external and entity IDs. If it is missing,
                    // false is returned.
                    Entity linkData = this.FindEntity(externalID, linkID) as Entity;
                    if (linkData == null)
                    {
                        return false;
                    }

                    modify = false;
                    // Route entities take this branch and return from inside it, so the cell and
                    // circuit handling below is reached only for non-route targets.
                    if (GetIRoute(linkData) != null)
                    {
                        // The current Vector is saved so a change of direction can be detected
                        // later.
                        Point selectPoint = this.Vector;

                        // 0.5 is the fraction along the route used when Parameter1 is empty.
                        // Otherwise the number inside the brackets of Parameter1 is used, such as
                        // the value stored as "OnLine[...]" by UpdateLinkPoint.
                        double componentAUTO = 0.5;
                        if (!string.IsNullOrEmpty(limWork.Parameter1))
                        {
                            //  配管、ダクト線の方向。
                            componentAUTO = StringConvert.GetParameterBracketToDouble(limWork.Parameter1, 0);
                        }

                        //  座標
                        if (this.IsLinkedFrameRoute())
                        {
                            if (this.IsLinkedFrameArcRoute())
                            {
                                //  弧状中心線枠線。
                                Point basePoint = default(Point);
                                Point vector = default(Point);
                                this.GetFrameRouteBasePoint(linkData, componentAUTO, ref basePoint, ref vector);
                                // A true result from SetBasePointNoTextMove or
                                // UpdateAlignmentNoTextMove marks the update as a modification.
                                if (this.SetBasePointNoTextMove(basePoint))
                                {
                                    modify = true;
                                }
                                this.Vector = (vector);
                                if (this.UpdateAlignmentNoTextMove())
                                {
                                    modify = true;
                                }
                            }
                            else
                            {
                                //  直線中心線枠線。
                                Point edgeBasePoint = default(Point), edgeSecondPoint = default(Point);
                                this.GetRouteEdgePoint(linkData, ref edgeBasePoint, ref edgeSecondPoint);
                                Point basePoint = ValleLia.Math.Line.Lerp(edgeBasePoint, edgeSecondPoint, componentAUTO);
                                if (this.SetBasePointNoTextMove(basePoint))
                                {
                                    modify = true;
                                }
                                // The vector of a straight frame route is the unit direction from
                                // the first edge point to the second.
                                Point spanVector = edgeSecondPoint - edgeBasePoint;
                                Point vector = spanVector.UnitVector();
                                this.Vector = vector;
                            }
                        }
                        else
                        {
                            //  配管位置線。
                            string passedPoints = null;
                            // Pipe position line: Parameter1 names a parameter on the linked
                            // entity holding a point relative to its external base point. A
                            // missing or empty value leaves the base point unchanged.
                            bool foundLinkPoint = linkData.GetParameter(limWork.Parameter1, ref passedPoints);
                            if (foundLinkPoint && !string.IsNullOrEmpty(passedPoints))
                            {
                                Point basePoint = this.GetExternalBasePoint(linkData) + Point.Parse(passedPoints);
                                if (this.SetBasePointNoTextMove(basePoint))
                                {
                                    modify = true;
                                }
                            }
                            if (this.UpdateAlignmentNoTextMove())
                            {
                                modify = true;
                            }
                        }

                        //  方向。
                        FacilityEntity facilityEnt = linkData as FacilityEntity;
                        // When chained items 1 and 2 both exist, the vector is the unit direction
                        // between their centres. If those centres coincide, the vector falls back
                        // to item 2's own Vector.
                        if (facilityEnt != null)
                        {
                            if (facilityEnt.get_ChainedItem(1) != null && facilityEnt.get_ChainedItem(2) != null)
                            {
                                Point firstPoint = facilityEnt.get_ChainedItem(1).CenterPoint;
                                Point spanVector = facilityEnt.get_ChainedItem(2).CenterPoint - firstPoint;
                                this.Vector = spanVector.UnitVector();
                                Point vector = this.Vector;
                                if (vector.IsNear())
                                {
                                    this.Vector = facilityEnt.get_ChainedItem(2).Vector;
                                }
                            }
                        }
                        // Any direction change compared with the saved vector counts as a
                        // modification.
                        if (!this.Vector.IsNear(selectPoint))
                        {
                            modify = true;
                        }

                        if (facilityEnt != null && facilityEnt.get_ChainedItem(1) != null)
                        {
                            // pipeRadius is set only for sizes that are not rectangular ducts. In
                            // a private viewport with a refrigerant pipe, the view Z axis is
                            // transformed and compared with the pipe's Normal and YVector. If the
                            // Normal component is larger, half the width is used, otherwise half
                            // the height. Outside that case half the width is used, or half Value1
                            // when the width is near zero.
                            if (facilityEnt.get_ChainedItem(1).Size != null && facilityEnt.get_ChainedItem(1).Size.IsRectDuctType() == false)
                            {
                                if (base.OwnerDrawingSurface != null && base.IsPrivateViewport && facilityEnt.get_ChainedItem(1).Size.IsRefrigerantPipeType())
                                {
                                    Point target = Point.ZVector * base.OwnerDrawingSurface.TransformMatrix;
                                    Point nowVector = target.UnitVector();

                                    //モデル空間と図面空間でベクトルの取り方が違うので、モデル空間では図面空間上に平面右図で
                                    //配管がどのように表示されているかを空間を回転させて確認して判断している
                                    var pipeNormalAngle =
                                        facilityEnt.get_ChainedItem(1).Normal.ComponentsOfVector(nowVector);
                                    var pipeYVectorAngle =
                                        facilityEnt.get_ChainedItem(1).YVector.ComponentsOfVector(nowVector);
                                    //プライベートビューポート上の断面図面からの配管の法線ベクトルと配管のYベクトルのなす角が小さい方を配管吹出と取る。
                                    if (System.Math.Abs(pipeNormalAngle) > System.Math.Abs(pipeYVectorAngle))
                                    {
                                        this.pipeRadius = facilityEnt.get_ChainedItem(1).Size.Width / 2;
                                    }
                                    else
                                    {
                                        this.pipeRadius = facilityEnt.get_ChainedItem(1).Size.Height / 2;
                                    }
                                }
                                else if (!Calc.IsNearZero(facilityEnt.get_ChainedItem(1).Size.Width))
                                {
                                    this.pipeRadius = facilityEnt.get_ChainedItem(1).Size.Width / 2;
                                }
                                else
                                {
                                    this.pipeRadius = facilityEnt.get_ChainedItem(1).Size.Value1 / 2;
                                }
                            }
                        }

                        GC.KeepAlive(this);
                        return (modify);
                    }

                    // Non-route targets: for cell-number text the decoration follows the cell's
                    // mark (cube to Arc, circle to Right, anything else to Straight). A target
                    // that is not a Cell leaves the decoration alone.
                    if (this.IsCellNumberText())
                    {
                        Text.DecorationType oldDecoration = this.Decoration;
                        Cell cell = linkData as Cell;
                        if (cell != null)
                        {
                            if (cell.IsCellNoMarkCube())
                            {
                                this.Decoration = Text.DecorationType.Arc;
                            }
                            else if (cell.IsCellNoMarkCircle())
                            {
                                this.Decoration = Text.DecorationType.Right;
                            }
                            else
                            {
                                this.Decoration = Text.DecorationType.Straight;
                            }
                        }
                        if (this.Decoration != oldDecoration)
                        {
                            modify = true;
                        }
                    }
                    else if (this.IsCircuitNumberText() && this.IsAutoExtendedDecoration)
                    {
                        ExtendedDecorationType extendedDec = GetAutoExtendedDecoration(linkData);
                        if (this.ExtendedDecoration != extendedDec)
                        {
                            this.ExtendedDecoration = extendedDec;
                            this.UpdateExtendedDecorationSpace();
                            modify = true;
                        }
                    }

                    string parameters = null;
                    // A named parameter other than "BasePoint" supplies the anchor directly.
                    // "BasePoint", which UpdateLinkPoint stores for non-route targets, falls
                    // through to the target's IRouteInfomation point, and then to its "BasePoint"
                    // parameter.
                    if (!string.IsNullOrEmpty(limWork.Parameter1) && limWork.Parameter1 != "BasePoint" && linkData.GetParameter(limWork.Parameter1, ref parameters))
                    {
                        Point basePoint = this.GetExternalBasePoint(linkData) + Point.Parse(parameters);
                        if (this.SetBasePointNoTextMove(basePoint))
                        {
                            modify = true;
                        }
                    }
                    else
                    {
                        IRouteInfomation iRoute = linkData as IRouteInfomation;
                        if (iRoute != null)
                        {
                            Point basePoint = this.GetExternalBasePoint(linkData) + iRoute.GetRouteInfomationBasePoint(this.UseConnectCenter);
                            if (this.SetBasePointNoTextMove(basePoint))
                            {
                                modify = true;
                            }
                        }
                        else
                        {
                            string parameterBasePoint = null;
                            if (linkData.GetParameter("BasePoint", ref parameterBasePoint))
                            {
                                Point basePoint = this.GetExternalBasePoint(linkData) + Point.Parse(parameterBasePoint);
                                if (this.SetBasePointNoTextMove(basePoint))
                                {
                                    modify = true;
                                }
                            }
                        }
                    }

                    GC.KeepAlive(this);
                    return (modify);
                }
            }
            // A missing linkage item or a zero link ID results in no update.
            return (false);
        }

        /// <summary>
        /// 連動の設定を変更して配置元点を変更
        /// </summary>
        /// <param name="ent">連動させる目標エンティティ</param>
        /// <param name="selectPoint">配管吹出位置</param>
        /// <param name="isKeptPosByOffset">オフセットによる再配置が必要だったかどうかのフラグ</param>
        public void UpdateLinkPoint(DbEntity ent, Point selectPoint, ref bool isKeptPosByOffset)
        {
            // The flag is cleared first, so every early return reports that no offset
            // repositioning happened.
            isKeptPosByOffset = false;
            if (ent == null)
            {
                return;
            }

            // The entity must already be linked: the direct link must match both external ID and
            // ID, or else the lead list must contain it. With neither a direct link nor a lead
            // list, processing continues.
            if (this.linkID != 0)
            {
                // 単独連動
                if (this.externalLinkID != GetExternalIDOnDrawing(ent) || this.linkID != ent.ID)
                {
                    GC.KeepAlive(this);
                    return;
                }
            }
            else if (this.leadLineEntIDs != null)
            {
                //ガイド線が2以上の場合
                if (!ContainsLeadLineEntIDs(GetExternalIDOnDrawing(ent), ent.ID))
                {
                    GC.KeepAlive(this);
                    return;
                }
            }

            Entity linkData = ent as Entity;
            if (linkData != null)
            {
                IRoute pipeData = this.GetIRoute(linkData);
                // With two or more lead-line targets on a route, the base entity is the one on the
                // far side in the offset direction. GetBaseEntityFarSide also returns the point to
                // anchor on.
                if (pipeData != null && this.LeadLineEntIDs != null && 2 <= this.LeadLineEntIDs.Count)
                {
                    Point secondPatternPoint = new Point();
                    Point offsetVector = this.Offset.UnitVector();
                    EntityKey baseEntityKey = this.GetBaseEntityFarSide(base.OwnerDrawingSurface, offsetVector, true, ref secondPatternPoint);
                    if (!baseEntityKey.IsInvalid)
                    {
                        linkData = this.FindEntity(baseEntityKey.ExternalID, baseEntityKey.EntityID) as Entity;
                        pipeData = this.GetIRoute(linkData);

                        // 幹線前後処理を実施した結果異なる。
                        if (!secondPatternPoint.IsNear(BasePoint))
                        {
                            // テキストを動かさない時はオフセットを補正した再配置をキャンセルする
                            if (!textPositionLocked)
                            {
                                Point temp = this.BasePoint - secondPatternPoint;
                                this.Offset += temp;
                                if (this.Polyline)
                                {
                                    PointArray linePoints = this.LinePoints;
                                    linePoints.Move(this.BasePoint - secondPatternPoint);
                                    this.LinePoints = linePoints;
                                }
                                isKeptPosByOffset = true;
                            }
                            selectPoint -= (this.BasePoint - secondPatternPoint);
                        }
                    }
                }

                // The base point is first set to selectPoint and refined below according to the
                // target type.
                this.SetBasePointNoTextMove(selectPoint);
                if (pipeData != null)
                {
                    // Electric wires are matched by exact type. A non-external wire's linkage
                    // records its passed-centre-points parameter, and the base point stays at
                    // selectPoint.
                    if (linkData.GetType() == typeof(ElectricWire))
                    {
                        ElectricWire elWire = (ElectricWire)linkData;
                        if (!linkData.IsExternal)
                        {
                            AddLinkageItemWithExternal("RouteInfomationLink", linkData, PrmName.get_PassLinkedCenterPoints(GetElectricWireLinkNo(elWire)), null);
                        }
                        this.SetBasePointNoTextMove(selectPoint);
                    }
                    else
                    {
                        // Other routes store the projection value as "OnLine[...]".
                        // UpdateRouteData parses it back as the fraction along the route.
                        var lineProject = GetRouteProjectInterpolater(base.OwnerDrawingSurface, linkData, selectPoint);
                        //連動先の配置場所を連動オブジェクトが覚えておく必要がある
                        AddLinkageItemWithExternal("RouteInfomationLink", linkData, "OnLine[" + lineProject + "]", null);
                        if (IsLinkedFrameArcRoute())
                        {
                            //  弧状中心線枠線。
                            Point basePoint = default(Point), vector = default(Point);
                            this.GetFrameRouteBasePoint(linkData, lineProject, ref basePoint, ref vector);
                            this.SetBasePointNoTextMove(basePoint);
                            this.Vector = (vector);
                        }
                        else
                        {
                            //  直線中心線枠線。
                            Point edgeBasePoint = default(Point), edgeSecondPoint = default(Point);
                            // On a straight route, selectPoint is projected onto the edge line. If
                            // the edge points are missing or coincide, selectPoint is used as is.
                            if (this.GetRouteEdgePoint(linkData, ref edgeBasePoint, ref edgeSecondPoint) && !edgeBasePoint.IsNear(edgeSecondPoint))
                            {
                                Point basePoint = ValleLia.Math.Line.Project(edgeBasePoint, edgeSecondPoint, selectPoint);
                                this.SetBasePointNoTextMove(basePoint);
                            }
                            else
                            {
                                this.SetBasePointNoTextMove(selectPoint);
                            }
                        }
                    }
                }
                else
                {
                    // Non-route targets: electric wires go through UpdateLink. Other targets store
                    // "BasePoint" and anchor at their route-information point, or at their
                    // BasePoint, offset by the external base point.
                    if (linkData.GetType() == typeof(ElectricWire))
                    {
                        this.UpdateLink((ElectricWire)linkData);
                    }
                    else
                    {
                        // 幹線でない場合はベース点がの中心で無い場合があるので置く位置を調整する。
                        AddLinkageItemWithExternal("RouteInfomationLink", linkData, "BasePoint", null);
                        IRouteInfomation info = linkData as IRouteInfomation;
                        if (info != null)
                        {
                            Point temp = this.GetExternalBasePoint(linkData) + info.GetRouteInfomationBasePoint(this.UseConnectCenter);
                            this.SetBasePointNoTextMove(temp);
                        }
                        else
                        {
                            Point temp = this.GetExternalBasePoint(linkData) + linkData.BasePoint;
                            this.SetBasePointNoTextMove(temp);
                        }
                    }
                }


                // UpdateRouteData then recomputes vector, alignment and radius from the stored
                // linkage; its return value is not used here.
                UpdateRouteData();
            }
        }

        /// <summary>
        /// 連動の設定を変更して配置元点を変更
        /// </summary>
        /// <param name="ent">連動させる目標エンティティ</param>
        /// <param name="selectPoint">配管吹出位置</param>
        public virtual void UpdateLinkPoint(DbEntity ent, Point selectPoint)
        {
            // This overload discards the repositioning flag.
            bool isKeptPos = false;
            UpdateLinkPoint(ent, selectPoint, ref isKeptPos);
        }

        /// <summary>
        /// 連動位置させるエンティティを変更
        /// </summary>
        /// <param name="selectPoint">配管吹出位置</param>
        /// <param name="isKeptPosByOffset">オフセットによる再配置が必要だったかどうかのフラグ</param>
        public void UpdateLinkPoint(Point selectPoint, ref bool isKeptPosByOffset)
        {
            isKeptPosByOffset = false;
            // The target is the base link entity; when there is none, the called overload returns
            // straight away.
            UpdateLinkPoint(GetBaseLinkEntity(), selectPoint, ref isKeptPosByOffset);
        }

        /// <summary>
        /// 連動位置させるエンティティを変更
        /// </summary>
        /// <param name="selectPoint">配管吹出位置</param>
        public virtual void UpdateLinkPoint(Point selectPoint)
        {
            bool isKeptPosition = false;
            UpdateLinkPoint(selectPoint, ref isKeptPosition);
        }

        /// <summary>
        /// 配管吹き出しのルート連動を設定
        /// </summary>
        /// <param name="externalID">連動する吹き出しオブジェクトの所属する外部ID</param>
        /// <param name="linkID">連動する吹き出しオブジェクトのID</param>
        /// <param name="propertyName">連動設定に使用するプロパティ文字列</param>
        public void SetRouteLink(uint externalID, uint linkID, string propertyName)
        {
            // The link IDs are assigned even when the entity is missing or is not a route, and
            // UpdateRouteData runs in every case.
            this.Backup();
            this.ExternalLinkID = externalID;
            this.LinkID = linkID;
            DbEntity linkData = this.FindEntity(externalID, linkID);
            IRoute pipeData = GetIRoute(linkData);
            if (linkData != null && pipeData != null)
            {
                // Existing link items for propertyName are removed first through
                // DeleteStartsWithExternalLinkageItem, then by a backward loop. Going backward
                // means deleting an item does not shift indexes that are still to be visited.
                this.DeleteStartsWithExternalLinkageItem("RouteInfomationLink", propertyName);
                for (int i = base.CountLinkageItem() - 1; i >= 0; i--)
                {
                    LinkageItem linkageItem = base.GetLinkageItem(i);
                    if (linkageItem != null)
                    {
                        if (linkageItem.Name.StartsWith("RouteInfomationLink"))
                        {
                            if (linkageItem.Parameter1 == propertyName)
                            {
                                base.DeleteLinkageItem(linkageItem.Name);
                            }
                        }
                    }
                }

                // The offset is reset to empty so the text sits on the route. GetAlignment then
                // picks Center or Bottom from the route type.
                Point offset = Point.Empty;
                this.Offset = offset;
                this.AddLinkageItemWithExternal("RouteInfomationLink", linkData, propertyName, null);
                // positionLink is set only when the target was found and is a route.
                this.positionLink = true;
            }

            this.UpdateRouteData();
        }
    }
}
