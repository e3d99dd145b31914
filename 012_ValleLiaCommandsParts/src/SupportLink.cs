/*
 * Links selected supports to route entities whose control lines overlap them, and in the same pass
 * attaches inserts and U-bolts lying on those supports. OnStart caches, once, every route control
 * line (by container node ID), insert base point and U-bolt alignment. Each selection change or
 * panel parameter change cancels pending updates and rebuilds linkDictionary by running
 * AddLinkDictionary on every selected support. Dummy entities preview the planned links. Enter
 * flushes them, reports failures and clears the selection for another round; Enter with an empty
 * selection, or Back, ends the command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;

using static ValleLia.Application;
using Line = ValleLia.Math.Line;
using Message = ValleLia.Application.Message;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Commands.Parts
{
    // 支持部材のリンクコマンド
    public class SupportLink : SupportCommonCommand
    {
        private SupportCommonModePanel panel;
        private SelectEntity selectEntity;

        /// <summary>
        /// Route entities linked to each support, keyed by support ID; it is rebuilt on every
        /// selection change, feeds the dummy preview entities, and is checked in OnEnter to report
        /// when nothing linked.
        /// </summary>
        private Dictionary<UInt32, DbEntities> linkDictionary;
        /// <summary>
        /// Control line of each route's container node, keyed by container node ID; it is filled in
        /// OnStart and not refreshed while the command runs.
        /// </summary>
        private Dictionary<UInt32, Line> routeDictionary;
        /// <summary>
        /// Base point of each Insert, keyed by entity ID; it is used to find inserts inside a
        /// support's bounding box.
        /// </summary>
        private Dictionary<UInt32, Point> insertDictionary;
        /// <summary>
        /// Alignment point and vector of each U-bolt, keyed by entity ID.
        /// </summary>
        private Dictionary<UInt32, PartsAlignmentInfo> uBoltDictionary;

        // コンストラクタ
        public SupportLink()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The preselection is discarded, so supports are always picked inside the command
            // after the route caches exist.
            selectEntity.Clear();

            base.OnInitialize(cmd, args, selectEntity);

            panel = new SupportCommonModePanel(args[0], true, false);
            AddPanel(panel, 20);
            // ParamChanged reruns the whole selection pass, so a change to AllowDistance or
            // Reselection on the panel is applied to the current selection at once.
            panel.ParamChanged += new EventHandler(OnParamChanged);

            linkDictionary = new Dictionary<UInt32, DbEntities>();
            routeDictionary = new Dictionary<UInt32, Line>();
            insertDictionary = new Dictionary<UInt32, Point>();
            uBoltDictionary = new Dictionary<UInt32, PartsAlignmentInfo>();

            this.selectEntity = selectEntity;
            selectEntity.SelectMode = SelectEntity.SelectModeFlags.Select;

            return true;
        }

        public override void OnStart()
        {
            // The caches must be filled before the first selection change, because
            // AddLinkDictionary only reads them.
            CreateTargetEntitiesDictionary();

            SelectItem = this.selectEntity;

            SetOperationMessage();
        }

        public override void OnEnd()
        {
            ClearDummySelectEntity();

            base.OnEnd();
        }

        public override void OnEnter()
        {
            if (selectEntity.Count != 0)
            {
                // Updates are flushed before reselection errors are reported and previews removed,
                // and linkDictionary is checked before it is cleared for the next round.
                FlushUpdateEntities();

                SetErrorMessageOfReselection();

                ClearDummySelectEntity();

                // An empty linkDictionary means no selected support got any route link; the error
                // is shown after the flush has already run.
                if (linkDictionary.Count == 0)
                {
                    Message.Error("支持部材がリンクできませんでした");
                }

                linkDictionary.Clear();

                selectEntity.Clear();
            }
            else
            {
                CommandEnd();
            }
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;

            GC.KeepAlive(this);
        }

        public override void OnBack()
        {
            CommandEnd();
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;

            GC.KeepAlive(this);
        }

        public override void OnModeChanged()
        {
            CancelUpdateEntities();

            // Failures recorded under the previous mode are cleared so they are not reported after
            // the mode change.
            reselectionFailedEntityIDs.Clear();

            GC.KeepAlive(this);
        }

        public override bool OnSelectingEntity(DbEntity entity)
        {
            Support supportEntity = entity as Support;
            // The cast to object compares references, so any overloaded == on Support is bypassed.
            if ((object)supportEntity == null)
            {
                return false;
            }

            if (!supportEntity.IsEnabledSupport)
            {
                GC.KeepAlive(this);
                return false;
            }

            // ArrangementTypeがNormalZ以外の場合は、選択不可とする
            if (supportEntity.IsNormalZ == 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        public override void OnSelectChangedEntity()
        {
            CancelUpdateEntities();

            reselectionFailedEntityIDs.Clear();

            ClearDummySelectEntity();

            linkDictionary.Clear();

            // Each selected support is processed on its own; entries that are not Support
            // instances are ignored.
            for (Int32 i = 0; i < selectEntity.Count; i++)
            {
                Support supportEntity = selectEntity[i].Entity as Support;

                if (supportEntity != null)
                {
                    AddLinkDictionary(supportEntity);
                }
            }

            // 辞書に格納されている分の一時エンティティを作成
            foreach (UInt32 key in linkDictionary.Keys)
            {
                AddDummySelectEntity(linkDictionary[key]);
            }

            GC.KeepAlive(this);
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
            SupportCommonModePanel panel = new SupportCommonModePanel(this.panel.Key, true, false);
            panel.InitContextPanel(this.panel);
            contextForm.Panel = panel;

            GC.KeepAlive(this);
        }

        private void AddLinkDictionary(Support supportEntity)
        {
            // 支持部材のルートを取得
            XYZAxisAndSize routePrimitive = supportEntity.GetSupportRoutePrimitive();

            if (routePrimitive == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // すべての姿勢で正しく稼働させるのは面倒くさいので、一旦平面に投影して処理する
            Matrix mPlane = Matrix.ToPlane(routePrimitive.ZVector, routePrimitive.XVector);

            // 支持部材ルート判定用の矩形を作成
            Double startY = (routePrimitive.LineY.S * mPlane).Y;
            Double endX = (routePrimitive.LineY.E * mPlane).X;
            Double endY = (routePrimitive.LineY.E * mPlane).Y;
            Double startX = (routePrimitive.LineY.S * mPlane).X;
            // The rectangle spans the projected endpoints of the support's Y line, padded by 0.001
            // on each side, so a line with zero width still gives an area; for example, S=(0,0)
            // and E=(0,100) give (-0.001,-0.001) to (0.001,100.001).
            RangeF2D supportRange = new RangeF2D((Single)(System.Math.Min(startX, endX) - 0.001), (Single)(System.Math.Min(startY, endY) - 0.001), (Single)(System.Math.Max(startX, endX) + 0.001), (Single)(System.Math.Max(startY, endY) + 0.001));

            UInt32Collection routeEntityIDs = new UInt32Collection();

            foreach (UInt32 id in routeDictionary.Keys)
            {
                Line routeLine = routeDictionary[id];

                // Each cached route line is projected with the same matrix, so both rectangles are
                // compared in the support's plane.
                routeLine *= mPlane;

                RangeF2D routeRange = new RangeF2D((Single)(System.Math.Min(routeLine.S.X, routeLine.E.X) - 0.001), (Single)(System.Math.Min(routeLine.S.Y, routeLine.E.Y) - 0.001), (Single)(System.Math.Max(routeLine.S.X, routeLine.E.X) + 0.001), (Single)(System.Math.Max(routeLine.S.Y, routeLine.E.Y) + 0.001));

                if (supportRange.Intersects(routeRange))
                {
                    // Only IDs that still resolve through FindEntity are kept as candidates.
                    if (FindEntity(id) != null)
                    {
                        routeEntityIDs.Add(id);
                    }
                }
            }

            // 既に設定されているルートラインを削除
            supportEntity.DeleteSupportRouteEntityLink();

            // The earlier delete runs before this check, so a support with no overlapping route
            // ends up with no route links.
            if (routeEntityIDs.Count != 0)
            {
                // The support decides which candidates to link, using the panel's AllowDistance;
                // only the IDs it returns are recorded and previewed.
                UInt32Collection targetRouteEntityIDs = supportEntity.AddSupportRouteEntityLink(routeEntityIDs, panel.AllowDistance, false, null);

                if (targetRouteEntityIDs.Count != 0)
                {
                    DbEntities dbEntities = null;

                    if (!linkDictionary.TryGetValue(supportEntity.ID, out dbEntities))
                    {
                        dbEntities = new DbEntities();
                        linkDictionary[supportEntity.ID] = dbEntities;
                    }

                    Rectangle supportRectangle = supportEntity.GetSupportRectangle();

                    foreach (UInt32 id in targetRouteEntityIDs)
                    {
                        DbEntity routeEntity = FindEntity(id);

                        if (routeEntity != null)
                        {
                            dbEntities.Add(routeEntity);

                            // This depends only on the support, so it repeats once per linked
                            // route; its empty-name check skips inserts that already carry a
                            // linked item name.
                            InsertAddLinkDictionary(supportEntity);

                            Line routeLine = routeDictionary[id];

                            UBoltAddLinkDictionary(routeEntity, routeLine, supportEntity, supportRectangle);
                        }
                    }

                    // Supports that cannot take multiple routes have their size fitted to the
                    // linked route.
                    if (!supportEntity.IsEnabledSupportMultiRoute())
                    {
                        supportEntity.FitSupportRouteSize();
                    }
                }
            }

            // When a support's Reselection fails, its ID is recorded for
            // SetErrorMessageOfReselection in OnEnter; neighbours are reselected whether or not it
            // succeeded.
            if (panel.Reselection)
            {
                // リンク支持部材の再選択
                if (!supportEntity.Reselection(supportNeighborSleeveEntitiesByRoute))
                {
                    reselectionFailedEntityIDs.Add(supportEntity.ID);
                }

                SupportNeighborReselection(supportEntity);
            }
        }

        private void InsertAddLinkDictionary(Support supportEntity)
        {
            if (supportEntity == null)
            {
                return;
            }

            SupportInsertItems supportInsertItems = supportEntity.GetSupportInsertItems();

            if ((object)supportInsertItems == null)
            {
                GC.KeepAlive(this);
                return;
            }

            Box supportBox = supportEntity.GetBoundingBox();

            // For each insert whose base point lies in the support's bounding box, the nearest
            // insert item of the support is found by a linear scan; f marks the first item, which
            // seeds the minimum, so distances 5, 2 and 3 pick the item at 2.
            foreach (UInt32 id in insertDictionary.Keys)
            {
                Point insertPoint = insertDictionary[id];

                if (supportBox.Contains(insertPoint))
                {
                    ValleLia.Entities.SupportInsertItem item = null;
                    Double distance = 0;

                    Boolean f = true;

                    foreach (ValleLia.Entities.SupportInsertItem i in supportInsertItems)
                    {
                        if (f)
                        {
                            item = i;
                            distance = i.Point.Distance(insertPoint);
                            f = false;
                        }
                        else
                        {
                            Double d2 = i.Point.Distance(insertPoint);
                            if (d2 < distance)
                            {
                                item = i;
                                distance = d2;
                            }
                        }
                    }

                    if (item != null)
                    {
                        Insert insert = FindEntity(id) as Insert;
                        if (insert != null)
                        {
                            // Inserts that already have a linked item name are left untouched.
                            if (insert.GetLinkedInsertItemName() == "")
                            {
                                // The offset is the item point minus the insert base point, stored
                                // as text in the linkage; an item at X=10 and an insert at X=8
                                // give an X offset of 2.
                                Point offset = item.Point - insertPoint;

                                insert.AddLinkageItem($"InsertLinkToSupport({item.Name})", supportEntity, offset.ToString(), null);
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        private void UBoltAddLinkDictionary(DbEntity routeEntity, Line routeLine, Support supportEntity, Rectangle supportRectangle)
        {
            // U-bolts are handled only for supports with IsLinkWithUbolt set, and only when the
            // route entity is a Pipe.
            if ((object)supportEntity == null || !supportEntity.IsLinkWithUbolt)
            {
                GC.KeepAlive(this);
                return;
            }

            if (routeEntity is Pipe)
            {
                foreach (UInt32 id in uBoltDictionary.Keys)
                {
                    PartsAlignmentInfo item = uBoltDictionary[id];

                    if (routeLine.IsOnLine(item.Point))
                    {
                        Point ubolt_v = item.Vector;

                        // A negative Valvavan result flips the U-bolt vector before the angle
                        // test.
                        if (Point.Valvavan(routeLine.Vector, ubolt_v) < 0)
                        {
                            ubolt_v = -ubolt_v;
                        }

                        // A U-bolt whose angle to the route direction exceeds 44.9 is skipped.
                        if (routeLine.Vector.Angle(ubolt_v) > 44.9)
                        {
                            // 許容値を取る
                            continue;
                        }

                        // The U-bolt point is projected onto the plane of the support rectangle
                        // and must fall inside it before the U-bolt is linked to both the pipe and
                        // the support.
                        Point point = supportRectangle.PlaneProject(item.Point);

                        if (Rectangle.ContainsRes.InRectangle == supportRectangle.Contains3D(point))
                        {
                            UBolt uboltEntity = FindEntity(id) as UBolt;

                            if (uboltEntity != null)
                            {
                                uboltEntity.SetEntityLink(routeEntity, supportEntity);
                            }
                        }
                    }
                }

                GC.KeepAlive(this);
            }
        }

        private void CreateTargetEntitiesDictionary()
        {
            // All three entity scans run between BeginBufferingOfContainer and
            // EndBufferingOfContainer.
            BeginBufferingOfContainer();

            IEnumerable routeEntities = FindEntities(FindRouteEntitiesCallback);
            foreach (DbEntity obj in routeEntities)
            {
                FacilityEntity routeEntity = obj as FacilityEntity;
                if (routeEntity == null)
                {
                    continue;
                }
                // The search callback already filters by IsRoute; this check repeats it after the
                // cast to FacilityEntity.
                if (!routeEntity.IsRoute())
                {
                    continue;
                }
                ContainerNode containerNode = routeEntity.GetContainerNode();
                if (containerNode == null)
                {
                    continue;
                }
                Line ctrlLine = containerNode.Movement.GetLine();
                // The key is the container node ID rather than the entity ID, and
                // AddLinkDictionary passes these keys to FindEntity and to the support.
                routeDictionary[containerNode.ID] = ctrlLine;
            }

            IEnumerable insertEntities = FindEntities(typeof(Insert));
            foreach (DbEntity databaseEntity in insertEntities)
            {
                Insert insertEntity = databaseEntity as Insert;

                if (insertEntity != null)
                {
                    Point point = insertEntity.BasePoint;
                    insertDictionary.Add(databaseEntity.ID, point);
                }
            }

            IEnumerable uboltEntities = FindEntities(typeof(UBolt));
            foreach (DbEntity databaseEntity in uboltEntities)
            {
                FacilityEntity uboltEntity = databaseEntity as FacilityEntity;

                if (uboltEntity != null)
                {
                    PartsAlignmentInfo info = uboltEntity.PartsAlignmentInfo;
                    uBoltDictionary.Add(databaseEntity.ID, info);
                }
            }
            EndBufferingOfContainer();
        }

        private Boolean FindRouteEntitiesCallback(DbEntity entity)
        {
            FacilityEntity facilityEntity = entity as FacilityEntity;
            if (facilityEntity == null)
            {
                return false;
            }
            if (!facilityEntity.IsRoute())
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        private Boolean FindInsertEntitiesCallback(DbEntity entity)
        {
            return true;
        }

        private Boolean FindUBoltEntitiesCallback(DbEntity entity)
        {
            return true;
        }

        private void SetOperationMessage()
        {
            OperationMessage = "リンクする支持部材を選択して、右クリックの｢確定（Enter）｣を選択します";
        }

        private void OnParamChanged(Object sender, EventArgs e)
        {
            // Any panel parameter change rebuilds all links and previews for the current
            // selection.
            OnSelectChangedEntity();
        }
    }
}
