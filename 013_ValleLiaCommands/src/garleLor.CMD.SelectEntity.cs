/*
 * Finds the entities under a mouse-dragged box and adds them to the selection or takes them out of
 * it. It also selects everything on the current surface, an entity given by ID, or the entities
 * that go with an existing pick. SearchEntities turns the drag from mouseDownPaperPoint to
 * activeMousePoint into a plain, a margin and a rotated box, and shifts them into the coordinates
 * of the viewport and of each external entity set. It then fills searchEntityIDs through the
 * intersect search or the contain search, while SearchEntityIDsList gathers separate per-hit
 * groups into searchEntityIDsList. Select reads searchMethod and searchIsCancelMode, both set
 * during the search, and adds or removes the found entities under one select number. Each search
 * walks the draw entities backwards from Tail and uses GetSelectTogetherEntities to pull in the
 * module, group and command partners of every hit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Math;
using SpreadsheetGear;
using SpreadsheetGear.Advanced.Cells;
using SpreadsheetGear.Drawing;
using Point = ValleLia.Math.Point;
using PointF = ValleLia.Math.PointF;

namespace ValleLia.Commands
{
    public partial class SelectEntity : SelectItem
    {
        #region "メソッド"

        /// <summary>
        /// Gathers hits under range into searchEntityIDsList as separate SearchEntityIDs groups,
        /// one for each hit entity together with its select-together partners, so each candidate
        /// stays apart from the others. externalID tags every added ID with the entity set it came
        /// from, and the search methods below pass 0 for the drawing's own entities. When
        /// marginClip is true, entities whose draw entity is margin-clipped are left out.
        /// Collection stops once 100 groups exist.
        /// </summary>
        private void SearchEntityIDsList(uint externalID,
            DrawEntities drawEntities,
            RectangleF range,
            bool marginClip)
        {
            // Read once and passed to IsSelect for every partner tested in the loop.
            DrawingMode drawingMode = this.GetSelectDrawingMode();

            // Walks backwards from Tail through Prev. Because of the 100-group cap, the entities
            // nearest the tail are the ones that get kept.
            for (DrawEntity drawEntity = drawEntities.Tail; drawEntity != null; drawEntity = drawEntity.Prev)
            {
                bool b1 = false;

                // Checks every collected group in turn. An entity already gathered as the partner
                // of an earlier hit does not become a group of its own.
                foreach (SearchEntityIDs searchEntityIDs2 in this.searchEntityIDsList)
                {
                    if (searchEntityIDs2.Contains(externalID, drawEntity.ID))
                    {
                        b1 = true;
                        break;
                    }
                }

                if (b1) continue;

                // Only entities whose selected state equals the mode are candidates: unselected
                // ones when selecting, selected ones when cancelling.
                if (drawEntity.Entity.Selected == searchIsCancelMode)
                {
                    // Holding Alt, or being in cancel mode, sets the third argument of
                    // IsSearchEntity, so the same entity can pass or fail depending on the keys
                    // held.
                    bool b2 = Application.ModifierKeys.Alt;
                    GC.KeepAlive(this);
                    if (drawEntity.IsSearchEntity(range, this.activeDrawingPanel.Scale, b2 || this.searchIsCancelMode) == true)
                    {
                        if (drawEntity.Intersects(range, this.activeDrawingPanel.Scale) == true)
                        {
                            // A margin-clipped entity is dropped only when the caller asks for
                            // margin clipping. With marginClip false, every intersecting entity
                            // goes on.
                            if (!drawEntity.MarginClip || !marginClip)
                            {
                                DbEntity entity = drawEntity.Entity as DbEntity;
                                if (this.IsModuleChild(entity))
                                {
                                    // If no module base entity is found, the child itself stays
                                    // the target.
                                    DbEntity moduleBaseEntity = entity.GetModuleBaseEntity();
                                    if (moduleBaseEntity != null)
                                    {
                                        // 子モジュールエンティティの場合は親エンティティを対象とする
                                        entity = moduleBaseEntity;
                                    }
                                }

                                // Select mode. The else-if below handles cancel mode and only
                                // accepts entities that are already in this selection.
                                if (!this.searchIsCancelMode)
                                {
                                    // When expand-select filters are set, an entity that does not
                                    // match them is dropped before the command is asked. This
                                    // continue also skips the 100-group check for the entity.
                                    if (this.expandSelectInfos != null)
                                    {
                                        if (entity.IsExpandSelect(
                                            this.expandSelectInfos) == false)
                                        {
                                            continue;
                                        }
                                    }

                                    // The command can refuse the entity, and a refused entity
                                    // yields no group at all.
                                    if (this.Command.OnSelectingEntity(entity))
                                    {
                                        // 一緒に選択するエンティティはbaseエンティティがキャンセルモードなら、キャンセルモードにする
                                        SearchEntityIDs searchEntityIDs = new SearchEntityIDs();

                                        // Null dictionaries make GetSelectTogetherEntities read
                                        // module and group members from the entity itself.
                                        // IsSelect drops partners that are already selected, in
                                        // another drawing mode or refused by the command.
                                        foreach (DbEntity e in this.GetSelectTogetherEntities(
                                            entity,
                                            this.searchIsCancelMode, true, null, null))
                                        {
                                            if (this.IsSelect(e, drawingMode, true) == true)
                                            {
                                                searchEntityIDs.Add(externalID, e.ID);
                                            }
                                        }

                                        // 選択するエンティティを最後に追加（一番下に表示）する。
                                        searchEntityIDs.Add(externalID, entity.ID);

                                        // 検索結果に追加
                                        this.searchEntityIDsList.Add(searchEntityIDs);
                                    }
                                }
                                else if (this.ContainsEntity(entity.ExternalID, entity.ID))
                                {
                                    // 一緒に選択するエンティティはbaseエンティティがキャンセルモードなら、キャンセルモードにする
                                    SearchEntityIDs searchEntityIDs = new SearchEntityIDs();

                                    // In cancel mode the hit must already be in the selection. Its
                                    // partners are kept only if IsCancelSelect, given no ID list,
                                    // finds them in the selection through ContainsEntity.
                                    foreach (DbEntity e in this.GetSelectTogetherEntities(
                                        entity,
                                        this.searchIsCancelMode, true, null, null))
                                    {
                                        if (this.IsCancelSelect(e, null) == true)
                                        {
                                            searchEntityIDs.Add(externalID, e.ID);
                                        }
                                    }

                                    // 選択するエンティティを最後に追加（一番下に表示）する。
                                    searchEntityIDs.Add(externalID, entity.ID);

                                    // 検索結果に追加
                                    this.searchEntityIDsList.Add(searchEntityIDs);
                                }

                                // The cap is tested only after an entity has added its group, so
                                // the loop stops with exactly 100 groups. The break leaves the
                                // whole walk, not just this entity.
                                if (this.searchEntityIDsList.Count >= 100)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Keeps this instance reachable until the walk has finished.
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Rebuilds the search from the current drag. It clears searchEntityIDs, records the method
        /// as Range, and stores cancel mode and drawing mode for Select to read later. With search
        /// false, only the boxes, viewport and layout are refreshed and no entities are searched. A
        /// missing panel or layout, or in model mode no viewport under the mouse-down point, ends
        /// in ResetSearch.
        /// </summary>
        private void SearchEntities(bool search = true)
        {
            this.searchEntityIDs.Clear();
            this.searchMethod = SelectedEntity.SelectMethod.Range;

            // Cancel mode is stored here, so a modifier change after the search does not switch
            // Select between adding and removing.
            this.searchIsCancelMode = this.IsCancelMode();
            this.searchDrawingMode = this.GetSelectDrawingMode();

            DrawingPanel drawingPanel = this.activeDrawingPanel;
            if (drawingPanel != null)
            {
                
                // The current mouse position is turned into paper coordinates so that both corners
                // of the box share the space of mouseDownPaperPoint.
                PointF p = drawingPanel.PointToPaper(this.activeMousePoint);

                this.searchRange = Calc.Range(this.mouseDownPaperPoint, p);
                // searchPoint is the centre of the box. For example, a searchRange at X 10, Y 20
                // with width 20 and height 40 gives the point (20, 40).
                this.searchPoint.X = this.searchRange.X + (this.searchRange.Width * 0.5f);
                this.searchPoint.Y = this.searchRange.Y + (this.searchRange.Height * 0.5f);
                // Until a viewport base angle applies, the rotated box equals the plain box, with
                // angle 0.
                this.searchAngleRangeAngle = 0.0d;
                this.searchAngleRange = this.searchRange;
                
                DrawingPanel drawingPanel2 = this.activeDrawingPanel;
                Layout layout = this.Database.Layouts[drawingPanel2.LayoutID];
                this.searchLayout = layout;
                // A missing layout falls through to the ResetSearch call at the end of the method.
                if (layout == null)
                {
                }
                else
                {
                    // In model mode the search runs in the viewport under the mouse-down point,
                    // not the one under the current mouse position.
                    if (this.searchDrawingMode == DrawingMode.Model)
                    {
                        Viewport viewport = layout.FindViewport(this.mouseDownPaperPoint, true);
                        this.searchViewport = viewport;

                        //ビューポート//////////////////////////////////////////////////////////////
                        if (viewport != null)
                        {
                            // ベース角度
                            if (Application.SelectEntitySettings.UsedViewportBaseAngle &&
                                this.searchViewport.EnabledPointReviseBaseAngle == true)
                            {
                                // The angle is stored even when it is 0, and 0 leaves both boxes
                                // unrotated.
                                double baseAngle = this.searchViewport.PointReviseBaseAngle;
                                this.searchAngleRangeAngle = baseAngle;
                                if (baseAngle != 0.0d)
                                {
                                    // A non-zero base angle rebuilds the box turned by the negated
                                    // angle, and searchRange is merged with it through UnionRange.
                                    // The search methods test the plain box first and the rotated
                                    // box only after that, so the plain box must not reject what
                                    // the rotated one would accept.
                                    this.searchAngleRange = Calc.Range(this.mouseDownPaperPoint, p, -baseAngle);

                                    this.searchRange = Calc.UnionRange(
                                        this.searchRange,
                                        -this.searchAngleRangeAngle,
                                        this.searchAngleRange);
                                }
                            }

                            // The box is limited to the viewport's own range before any search.
                            this.searchRange.Intersect(this.searchViewport.Range);

                            if (search == true)
                            {
                                // 検索
                                RectangleF range = this.searchRange;
                                // The margin box is the clipped box cut further to the viewport's
                                // margin area. Margin-clipped entities are tested against it
                                // instead of range.
                                RectangleF marginRange = RectangleF.Intersect(this.searchRange, this.searchViewport.MarginRange);
                                RectangleF angleRange = this.searchAngleRange;
                                // Subtracting the viewport offset moves the paper-space boxes into
                                // the coordinates of the viewport's draw entities.
                                range.Offset((PointF)(-this.searchViewport.Offset));
                                marginRange.Offset((PointF)(-this.searchViewport.Offset));
                                if (this.searchAngleRangeAngle != 0.0d)
                                {
                                    // For the rotated box, the offset is turned by the negated
                                    // base angle before it is applied, so the shift is made in
                                    // that box's own turned frame.
                                    Point angleRangeOffset = -this.searchViewport.Offset;
                                    angleRangeOffset.RotateZ(-this.searchAngleRangeAngle);
                                    angleRange.Offset((PointF)(angleRangeOffset));
                                }

                                // IntersectsMode takes entities that only touch the box; otherwise
                                // an entity must lie inside it. The drawing's own entities are
                                // searched under external ID 0.
                                if (Application.SelectEntitySettings.IntersectsMode == true)
                                {
                                    this.SearchIntersectsEntityIDs(
                                        0, this.searchViewport.DrawEntities, range, marginRange,
                                        this.searchAngleRangeAngle, angleRange);
                                
                                    // Each external entity set of the viewport is also searched,
                                    // under its SettingItem ID, after the boxes are shifted by
                                    // that set's base point mapped to paper through ToPaperMatrix
                                    // and the viewport scale.
                                    if (this.EnabledSelectExternal == true)
                                    {
                                        foreach (ExternalDrawEntities externalVeiwport in this.searchViewport.ExternalDrawEntitiesList)
                                        {
                                            Point externalViewportBasePoint = externalVeiwport.SettingItem.BasePoint *
                                                this.searchViewport.ToPaperMatrix *
                                                this.searchViewport.Scale;

                                            {
                                                // Working copies leave range, marginRange and
                                                // angleRange unshifted for the next external set.
                                                RectangleF extrnalviewportrange = range;
                                                RectangleF extrnalviewportmarginRange = marginRange;
                                                RectangleF extrnalviewportangleRange = angleRange;

                                                // These two shifts must come before the RotateZ call
                                                // below, which changes externalViewportBasePoint
                                                // itself.
                                                extrnalviewportrange.Offset((PointF)(-externalViewportBasePoint));
                                                extrnalviewportmarginRange.Offset((PointF)(-externalViewportBasePoint));
                                                

                                                if (this.searchAngleRangeAngle != 0.0d)
                                                {
                                                    // For the rotated box the base point is turned by
                                                    // the negated angle before the shift, the same as
                                                    // the viewport offset above.
                                                    externalViewportBasePoint.RotateZ(-this.searchAngleRangeAngle);
                                                    extrnalviewportangleRange.Offset((PointF)(-externalViewportBasePoint));
                                                }

                                                this.SearchIntersectsEntityIDs(
                                                    externalVeiwport.SettingItem.ID, externalVeiwport.DrawEntities,
                                                    extrnalviewportrange, extrnalviewportmarginRange,
                                                    this.searchAngleRangeAngle, extrnalviewportangleRange);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // 内包検索
                                    this.SearchContainsEntityIDs(
                                        0, this.searchViewport.DrawEntities, range, marginRange,
                                        this.searchAngleRangeAngle, angleRange);
                                
                                    // Same steps as the intersect branch but with the contain
                                    // search. Here too the base point is rotated only after the
                                    // two plain shifts.
                                    if (this.EnabledSelectExternal == true)
                                    {
                                        foreach (ExternalDrawEntities externalVeiwport in this.searchViewport.ExternalDrawEntitiesList)
                                        {
                                            Point externalViewportBasePoint = externalVeiwport.SettingItem.BasePoint *
                                                this.searchViewport.ToPaperMatrix *
                                                this.searchViewport.Scale;

                                            {
                                                RectangleF extrnalviewportrange = range;
                                                RectangleF extrnalviewportmarginRange = marginRange;
                                                RectangleF extrnalviewportangleRange = angleRange;

                                                extrnalviewportrange.Offset((PointF)(-externalViewportBasePoint));
                                                extrnalviewportmarginRange.Offset((PointF)(-externalViewportBasePoint));


                                                if (this.searchAngleRangeAngle != 0.0d)
                                                {
                                                    externalViewportBasePoint.RotateZ(-this.searchAngleRangeAngle);
                                                    extrnalviewportangleRange.Offset((PointF)(-externalViewportBasePoint));
                                                }

                                                this.SearchContainsEntityIDs(
                                                    externalVeiwport.SettingItem.ID, externalVeiwport.DrawEntities,
                                                    extrnalviewportrange, extrnalviewportmarginRange,
                                                    this.searchAngleRangeAngle, extrnalviewportangleRange);
                                            }
                                        }
                                    }
                                }
                            }
                            // Once a viewport is found the method ends here, even when search is
                            // false. In that case searchEntityIDs stays empty but the boxes and
                            // viewport are set.
                            return;
                        }

                        // In model mode with no viewport under the mouse-down point, the search is
                        // reset.
                        this.ResetSearch();
                        return;
                    }

                    //ビューポート以外
                    if (search == true)
                    {
                        // Outside model mode the layout's entities are searched in paper
                        // coordinates. One box then serves as the plain, margin and rotated range,
                        // with angle 0.
                        if (Application.SelectEntitySettings.IntersectsMode == true)
                        {
                            // 包合↑内包↓
                            this.SearchIntersectsEntityIDs(
                                0, this.searchLayout.DrawEntities, this.searchRange, this.searchRange, 0.0d, this.searchRange);
                        }
                        else
                        {
                            this.SearchContainsEntityIDs(
                                0, this.searchLayout.DrawEntities, this.searchRange, this.searchRange, 0.0d, this.searchRange);
                        }
                    }
                    return;
                }
            }
            this.ResetSearch();
        }


        /// <summary>
        /// Adds to searchEntityIDs, under externalID, every entity of drawEntities that touches the
        /// box, together with its partners, all in one flat set. range is the plain box and
        /// marginRange the box for margin-clipped entities. angleRange with angleRangeAngle is an
        /// extra rotated test, used only when the angle is non-zero.
        /// </summary>
        private void SearchIntersectsEntityIDs(
            uint externalID, DrawEntities drawEntities,
            RectangleF range, RectangleF marginRange,
            double angleRangeAngle, RectangleF angleRange)
        {
            DrawingMode drawingMode = this.GetSelectDrawingMode();

            UInt32Collection selectedEntityIDs = null;

            // In cancel mode the IDs already selected from this entity set are gathered first: the
            // drawing's own picks from items when externalID is 0, otherwise the matching ones
            // from externalItems. Outside cancel mode the collection stays null and is not read.
            if (this.searchIsCancelMode)
            {
                selectedEntityIDs = new UInt32Collection();

                //選択エンティティの取得
                List<SelectedEntity> entities;
                if (externalID == 0)
                {
                    entities = this.items;
                }
                else
                {
                    entities = this.externalItems;
                }

                foreach (SelectedEntity item in entities)
                {
                    if (item.Entity.ExternalID == externalID)
                    {
                        selectedEntityIDs.Add(item.Entity.ID);
                    }
                }
            }

            // The group and module dictionaries are fetched from the first hit's database and
            // reused for every later hit in this call.
            DbEntitiesDictionary groupDictionary = null;
            DbEntitiesDictionary moduleDictionary = null;

            for (DrawEntity drawEntity = drawEntities.Tail; drawEntity != null; drawEntity = drawEntity.Prev)
            {
                // Entities already found, for example as partners of an earlier hit, are not
                // tested again.
                if (this.searchEntityIDs.Contains(externalID, drawEntity.ID) == true) continue;

                if (drawEntity.Entity.Selected == this.searchIsCancelMode)
                {
                    bool b1 = Application.ModifierKeys.Alt;
                    GC.KeepAlive(this);
                    if (drawEntity.IsSearchEntity(range, this.activeDrawingPanel.Scale, b1 || this.searchIsCancelMode) == true)
                    {
                        bool b2;
                        // A margin-clipped entity must touch the margin box, and any other entity
                        // must touch the plain box.
                        if (drawEntity.MarginClip == true)
                        {
                            b2 = drawEntity.Intersects(marginRange, this.activeDrawingPanel.Scale);
                        }
                        else
                        {
                            b2 = drawEntity.Intersects(range, this.activeDrawingPanel.Scale);
                        }

                        if (b2 == true)
                        {
                            // A non-zero base angle adds the rotated test, so the entity must
                            // touch both the plain and the rotated box.
                            if (angleRangeAngle != 0.0d)
                            {
                                b2 = drawEntity.Intersects(angleRangeAngle, angleRange, this.activeDrawingPanel.Scale);
                            }

                            if (b2 == true)
                            {

                                DbEntity entity = drawEntity.Entity as DbEntity;
                                if (this.IsModuleChild(entity))
                                {
                                    DbEntity moudleBaseEntity = entity.GetModuleBaseEntity();
                                    if (moudleBaseEntity != null)
                                    {
                                        // 子モジュールエンティティの場合は親エンティティを対象とする
                                        entity = moudleBaseEntity;
                                    }
                                }

                                if (!this.searchIsCancelMode)
                                {
                                    // The expand-select filter rejects a hit before the command is
                                    // asked, and its partners are then not added either.
                                    if (this.expandSelectInfos != null)
                                    {
                                        if (entity.IsExpandSelect(
                                            this.expandSelectInfos) == false)
                                        {
                                            continue;
                                        }
                                    }

                                    //グループと一緒に選択にする場合
                                    if (this.Command.OnSelectingEntity(entity))
                                    {
                                        if (groupDictionary == null)
                                        {
                                            groupDictionary = entity.Database.GetGroupDictionary();
                                        }
                                        if (moduleDictionary == null)
                                        {
                                            moduleDictionary = entity.Database.GetModuleDictionary();
                                        }

                                        // Each partner goes through IsSelect, which asks
                                        // OnSelectingEntity again for that partner. The hit itself
                                        // is added after its partners.
                                        foreach (DbEntity e in this.GetSelectTogetherEntities(
                                            entity,

                                            this.searchIsCancelMode, true, groupDictionary, moduleDictionary))
                                        {
                                            if (this.IsSelect(e, drawingMode, true) == true)
                                            {
                                                this.searchEntityIDs.Add(externalID, e.ID);
                                            }
                                        }

                                        //選択するエンティティを最後に追加（一番下に表示）する。
                                        this.searchEntityIDs.Add(externalID, entity.ID);
                                                                                 
                                    }
                                }
                                else if (selectedEntityIDs.Contains(entity.ID) == true)
                                {
                                    if (groupDictionary == null)
                                    {
                                        groupDictionary = entity.Database.GetGroupDictionary();
                                    }
                                    if (moduleDictionary == null)
                                    {
                                        moduleDictionary = entity.Database.GetModuleDictionary();
                                    }

                                    //グループと一緒にキャンセルする場合
                                    foreach (DbEntity e in this.GetSelectTogetherEntities(
                                            entity,

                                            this.searchIsCancelMode, true, groupDictionary, moduleDictionary))
                                    {
                                        // A partner counts only when IsCancelSelect finds it
                                        // selected and in the ID list gathered at the top.
                                        if (this.IsCancelSelect(e, selectedEntityIDs) == true)
                                        {
                                            this.searchEntityIDs.Add(externalID, e.ID);
                                        }
                                    }

                                    //選択するエンティティを最後に追加（一番下に表示）する。
                                    this.searchEntityIDs.Add(externalID, entity.ID);
                                }
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }


        //マウスドラッグ用
        private void SearchContainsEntityIDs(
            uint externalID, DrawEntities drawEntities,
            RectangleF range, RectangleF marginRange,
            double angleRangeAngle, RectangleF angleRange)
        {
            // Same walk as SearchIntersectsEntityIDs, but an entity must lie inside the box and a
            // hit is taken only together with its whole group. The partners and the hit are added
            // only when each of their draw entities in this set, if present and not empty, lies
            // inside range.
            DrawingMode drawingMode = this.GetSelectDrawingMode();

            UInt32Collection selectedEntityIDs = null;

            // In cancel mode the selected IDs of this entity set are gathered first, in the same
            // way as in the intersect search.
            if (this.searchIsCancelMode)
            {
                selectedEntityIDs = new UInt32Collection();

                //選択エンティティの取得
                List<SelectedEntity> entities;
                if (externalID == 0)
                {
                    entities = this.items;
                }
                else
                {
                    entities = this.externalItems;
                }

                foreach (SelectedEntity item in entities)
                {
                    if (item.Entity.ExternalID == externalID)
                    {
                        selectedEntityIDs.Add(item.Entity.ID);
                    }
                }
            }

            DbEntitiesDictionary groupDictionary = null;
            DbEntitiesDictionary moduleDictionary = null;

            // Records every member of each group already judged, whether it was taken or not.
            // Another member of the same group met later is then skipped instead of judged again.
            UInt32Collection selectTogetherEntityIDs = new UInt32Collection();
            for (DrawEntity drawEntity = drawEntities.Tail; drawEntity != null; drawEntity = drawEntity.Prev)
            {
                if (this.searchEntityIDs.Contains(externalID, drawEntity.ID) == true ||
                    selectTogetherEntityIDs.Contains(drawEntity.ID) == true) continue;

                if (drawEntity.Entity.Selected == this.searchIsCancelMode)
                {
                    bool b1 = Application.ModifierKeys.Alt;
                    GC.KeepAlive(this);
                    if (drawEntity.IsSearchEntity(range, this.activeDrawingPanel.Scale, b1 || this.searchIsCancelMode) == true)
                    {
                        bool b2;
                        if (drawEntity.MarginClip == true)
                        {
                            // A margin-clipped entity must lie inside the margin box, and any
                            // other entity inside the plain box.
                            b2 = drawEntity.Contains(marginRange, this.activeDrawingPanel.Scale);
                        }
                        else
                        {
                            b2 = drawEntity.Contains(range, this.activeDrawingPanel.Scale);
                        }

                        if (b2 == true)
                        {
                            if (angleRangeAngle != 0.0d)
                            {
                                // A non-zero base angle also requires the entity to lie inside the
                                // rotated box.
                                b2 = drawEntity.Contains(angleRangeAngle, angleRange, this.activeDrawingPanel.Scale);
                            }

                            if (b2 == true)
                            {
                                DbEntity baseEntity = drawEntity.Entity as DbEntity;
                                if (this.IsModuleChild(baseEntity))
                                {
                                    DbEntity moudleBaseEntity = baseEntity.GetModuleBaseEntity();
                                    if (moudleBaseEntity != null)
                                    {
                                        // 子モジュールエンティティの場合は親エンティティを対象とする
                                        baseEntity = moudleBaseEntity;
                                    }
                                }

                                // Unlike in the intersect search, the dictionaries are fetched
                                // before the mode check, on the first contained hit.
                                if (groupDictionary == null)
                                {
                                    groupDictionary = baseEntity.Database.GetGroupDictionary();
                                }
                                if (moduleDictionary == null)
                                {
                                    moduleDictionary = baseEntity.Database.GetModuleDictionary();
                                }

                                if (this.searchIsCancelMode == false)
                                {
                                    //グループと一緒に選択する場合
                                    if (this.expandSelectInfos != null)
                                    {
                                        if (baseEntity.IsExpandSelect(
                                            this.expandSelectInfos) == false)
                                        {
                                            continue;
                                        }
                                    }

                                    if (this.Command.OnSelectingEntity(baseEntity))
                                    {
                                       
                                        // The hit entity is put into its partner set here, so the
                                        // containment check and the add loop treat it like any
                                        // other member, and it too must pass IsSelect.
                                        DbEntities entities = this.GetSelectTogetherEntities(
                                            baseEntity,

                                            this.searchIsCancelMode, true, groupDictionary, moduleDictionary);
                                        entities.Add(baseEntity);

                                        //グループの中に範囲外のエンティティがない時だけ一緒に選択する
                                        bool allContained = true;
                                        // Members are looked up in this same drawEntities by ID,
                                        // and a member not found there, or with an empty draw
                                        // entity, does not block the group. Only the plain range
                                        // is tested here, not marginRange or the rotated box. For
                                        // example, in a group of three with one member reaching
                                        // outside the box, none of the three is added.
                                        foreach (DbEntity e in entities.Values)
                                        {
                                            DrawEntity drawEntity2 = drawEntities[e.ID];
                                            if (drawEntity2 != null &&
                                                drawEntity2.IsEmpty() == false &&
                                                drawEntity2.Contains(range, activeDrawingPanel.Scale) == false)
                                            {
                                                allContained = false;
                                                break;
                                            }
                                        }

                                        if (allContained)
                                        {
                                            foreach (DbEntity e in entities.Values)
                                            {
                                                if (this.IsSelect(e, drawingMode, true) == true)
                                                {
                                                    this.searchEntityIDs.Add(externalID, e.ID);
                                                }
                                            }
                                        }

                                        // Every member is marked as judged even when its group was
                                        // rejected, so its other members cannot bring the group
                                        // back later in the walk.
                                        foreach (DbEntity e in entities.Values)
                                        {
                                            if (
                                                selectTogetherEntityIDs.Contains(e.ID) == false)
                                            {
                                                selectTogetherEntityIDs.Add(e.ID);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Cancel mode mirrors the select branch. The hit must be among
                                    // the IDs gathered at the top, and members are removed only
                                    // when they pass IsCancelSelect with that list.
                                    if (selectedEntityIDs.Contains(baseEntity.ID) == true)
                                    {
                                        //グループと一緒にキャンセルする場合
                                        DbEntities entities = this.GetSelectTogetherEntities(
                                            baseEntity,
                                            this.searchIsCancelMode, true, groupDictionary, moduleDictionary);
                                        entities.Add(baseEntity);

                                        //グループの中に範囲外のエンティティがない時だけ一緒に選択する
                                        bool allContained = true;
                                        foreach (DbEntity e in entities.Values)
                                        {
                                            DrawEntity drawEntity2 = drawEntities[e.ID];
                                            if (drawEntity2 != null &&
                                                drawEntity2.IsEmpty() == false &&
                                                drawEntity2.Contains(range, activeDrawingPanel.Scale) == false)
                                            {
                                                allContained = false;
                                                break;
                                            }
                                        }

                                        if (allContained)
                                        {
                                            foreach (DbEntity e in entities.Values)
                                            {
                                                if (this.IsCancelSelect(e, selectedEntityIDs) == true)
                                                {
                                                    this.searchEntityIDs.Add(externalID, e.ID);
                                                }
                                            }
                                        }

                                        foreach (DbEntity e in entities.Values)
                                        {
                                            if (
                                                selectTogetherEntityIDs.Contains(e.ID) == false)
                                            {
                                                selectTogetherEntityIDs.Add(e.ID);
                                            }
                                        }
                                    }
                                 }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        //エンティティを含んでいるbaseエンティティグループを取得
        private DbEntities GetSelectTogetherEntities(
            DbEntity entity,
            
            bool cancelMode, bool command, DbEntitiesDictionary groupDictionary, DbEntitiesDictionary moduleDictionary)
        {            
            // Builds the set of entities that go with entity: its module members when it is a
            // module, its group members when group selection is on, and, when command is true,
            // whatever the command returns for the given cancel mode. Given dictionaries are read
            // by ModuleID and group ID, and null ones make the entity fetch its members itself.
            // The entity is removed from the result so that callers add it in their own order.
            DbEntities entities = new DbEntities();

            //モジュール
            if (this.IsModule(entity) == true)
            {
                if (moduleDictionary == null)
                {
                    entities.Add(entity.GetModuleEntities());
                }
                else
                {
                    entities.Add(moduleDictionary[entity.ModuleID]);
                }
            }

            // Group members are added only while group selection is enabled. Module members are
            // added whatever that setting is.
            if (!this.IsSelectGroup())
            {
            }
            else
            {
                if (groupDictionary == null)
                {
                    entities.Add(entity.GetGroupEntities());
                }
                else
                {
                    entities.Add(groupDictionary[entity.GetGroupID()]);
                }
            }

            //コマンド側からグループと一緒に操作するエンティティを取得
            if (command == true)
            {
                // The command gets the cancel mode, so it can give different partners for
                // selecting and for cancelling.
                entities.Add(this.Command.OnSelectTogetherEntity(
                    entity,

                    cancelMode));
            }

            //上記条件の中に、選択するエンティティが含まれている場合は消す
            if (entities.Contains(entity.ID) == true)
            {
                // Removing the entity keeps it out of the partner loops. The intersect search and
                // SearchEntityIDsList add it on its own afterwards, and the contain search adds it
                // back to the set itself.
                entities.Remove(entity.ID);
            }
            GC.KeepAlive(this);
            return entities;
        }

        /// <summary>
        /// An entity can be added only if it is not yet selected, belongs to the given drawing mode
        /// and, when command is true, is accepted by OnSelectingEntity. The checks run in that
        /// order and stop at the first failure.
        /// </summary>
        private bool IsSelect(
            DbEntity entity,
            DrawingMode drawingMode,
            bool command = true)
        {
            if (entity.Selected == true)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (entity.IsSelectDrawingMode(drawingMode) == false)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (command == true && 
                this.Command.OnSelectingEntity(entity) == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// An entity can be removed only if it is selected and part of this selection. With
        /// selectedEntityIDs given, that list decides, and it holds the IDs of one entity set only.
        /// Without it, ContainsEntity decides, using the entity's own external ID.
        /// </summary>
        private bool IsCancelSelect(DbEntity entity, UInt32Collection selectedEntityIDs = null)
        {
            if (entity.Selected == false)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (selectedEntityIDs == null)
            {
                if (this.ContainsEntity(entity.ExternalID, entity.ID) == true)
                {
                }
                else
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            else if (selectedEntityIDs.Contains(entity.ID) == false)
            {
                GC.KeepAlive(this);
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Applies the last search, with searchMethod and searchIsCancelMode choosing one of four
        /// outcomes. Only searchEntityIDs is read here, not searchEntityIDsList.
        /// </summary>
        private void Select()
        {
            if (this.searchEntityIDs.Count > 0)
            {
                switch (this.searchMethod)
                {
                    case SelectedEntity.SelectMethod.Point:
                        {
                            if (this.searchIsCancelMode == false)
                            {
                                this.SelectPoint();
                            }
                            else
                            {
                                this.CancelSelectPoint();
                            }

                            break;
                        }

                    case SelectedEntity.SelectMethod.Range:
                        {
                            if (this.searchIsCancelMode == false)
                            {
                                this.SelectRange();
                            }
                            else
                            {
                                this.CancelSelectRange();
                            }

                            break;
                        }
                }
            }
            else
            {
                // With nothing found, the search is cleared, the status bar, tooltip and rubber
                // band are refreshed, and the command is told that a blank spot was clicked.
                this.ResetSearch();
                this.UpdateStatusBarPoint();
                this.UpdateToolTip();

                this.Database.SetRedrawRubber();

                this.Command.OnBlankClicked();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The entities of the current search (the drawing's own, then those of referenced
        /// files), as found in the database.
        /// </summary>
        private List<DbEntity> GetSearchEntities()
        {
            List<DbEntity> entities = new List<DbEntity>();
            foreach (uint id in this.searchEntityIDs.IDs)
            {
                // The drawing's own IDs are looked up under external ID 0, and IDs that no longer
                // resolve in the database are skipped.
                DbEntity entity = this.Database.FindEntity(0u, id);
                if (entity != null)
                {
                    entities.Add(entity);
                }
            }
            // External hits are keyed by the ID of their external set, and that key is used for
            // the lookup.
            foreach (KeyValuePair<uint, UInt32Collection> pair in this.searchEntityIDs.ExternalIDs)
            {
                foreach (uint id in pair.Value)
                {
                    DbEntity entity = this.Database.FindEntity(pair.Key, id);
                    if (entity != null)
                    {
                        entities.Add(entity);
                    }
                }
            }
            return entities;
        }

        /// <summary>
        /// Adds the searched entities to the selection under one select number, picked by method
        /// at the search point (a range pick keeps both corners of the box).
        /// </summary>
        private void SelectSearchEntities(SelectedEntity.SelectMethod method)
        {
            // All entities of one search share a single select number.
            int selectNo = this.GetSelectNo();
            Point point = this.searchPoint;
            // point is searchPoint, set by SearchEntities. point2 is mouseDownPaperPoint for a
            // range pick and equals point otherwise.
            Point point2 = method == SelectedEntity.SelectMethod.Range ? (Point)this.mouseDownPaperPoint : point;
            foreach (DbEntity entity in GetSearchEntities())
            {
                // Entities already in the selection are not added a second time.
                if (!this.ContainsEntity(entity.ExternalID, entity.ID))
                {
                    this.Add(entity, this.activeDrawingPanel, this.searchLayout, this.searchViewport, point, point2, method, selectNo, false);
                }
            }
            this.ResetSearch();
            this.UpdateStatusBarPoint();
            this.UpdateToolTip();
            this.OnSelectChangedEntity(true);
            Application.MainForm.ReActivateSubForm();
            // The bar is shown only while a command exists.
            if (this.Command != null)
            {
                this.ShowBar();
            }
        }

        /// <summary>
        /// Takes the searched entities out of the selection and clears their selected state.
        /// </summary>
        private void CancelSearchEntities()
        {
            // The entities are resolved before any item is removed. An item matches only on both
            // external ID and entity ID, so equal IDs from different sets stay apart.
            List<DbEntity> entities = GetSearchEntities();
            foreach (List<SelectedEntity> list in new List<SelectedEntity>[] { this.items, this.externalItems })
            {
                // Each list is scanned against every searched entity, so the cost grows with the
                // size of both.
                list.RemoveAll(item => entities.Exists(entity => entity.ExternalID == item.Entity.ExternalID && entity.ID == item.Entity.ID));
            }
            foreach (DbEntity entity in entities)
            {
                this.Database.ResetSelected(entity);
            }
            this.ResetSearch();
            this.UpdateStatusBarPoint();
            this.UpdateToolTip();
            // The bar is hidden only when neither the drawing's own list nor the external list has
            // any items left.
            if (this.items.Count + this.externalItems.Count <= 0)
            {
                this.HideBar();
            }
            this.OnSelectChangedEntity(true);
        }

        /// <summary>
        /// Point and range picks differ only in the method recorded with each item and in the
        /// second point stored.
        /// </summary>
        private void SelectPoint()
        {
            SelectSearchEntities(SelectedEntity.SelectMethod.Point);
        }

        /// <summary>
        /// Both cancel paths remove the searched entities in the same way, whatever the pick
        /// method.
        /// </summary>
        private void CancelSelectPoint()
        {
            CancelSearchEntities();
        }

        private void SelectRange()
        {
            SelectSearchEntities(SelectedEntity.SelectMethod.Range);
        }

        private void CancelSelectRange()
        {
            CancelSearchEntities();
        }

        //選択エンティティのエンティティを一緒に選択する
        private void SelectExpand(List<DbEntities> entitiesList, SelectedEntity baseItem)
        {
            // Adds each entity of every set without checking whether it is already selected. Each
            // entity copies the base item's panel, layout, viewport and pick points, is marked as
            // SelectMethod.Selected, and shares one new select number.
            if (entitiesList != null && entitiesList.Count > 0 && baseItem != null)
            {
                int selectNo = this.GetSelectNo();

                foreach (DbEntities entities in entitiesList)
                {
                    foreach (DbEntity item in entities.Values)
                    {
                        this.Add(item,
                            baseItem.DrawingPanel, baseItem.Layout, baseItem.Viewport,
                            baseItem.SelectPoint, baseItem.SelectPoint2,
                            SelectedEntity.SelectMethod.Selected, selectNo, false);
                    }
                }

                this.ResetSearch();
                this.UpdateStatusBarPoint();
                this.UpdateToolTip();
                
                // The selection change is reported with false here, unlike the search paths, which
                // pass true.
                this.OnSelectChangedEntity(false);
                //まれにアクティブパネルじゃない時があるので、
                Application.MainForm.ReActivateSubForm();
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Wraps one set in a list for the list overload. A null or empty set, or a missing base
        /// item, does nothing.
        /// </summary>
        private void SelectExpand(DbEntities entities, SelectedEntity baseItem)
        {
            if (entities != null && entities.Count > 0 && baseItem != null)
            {
                List<DbEntities> entitiesList = new List<DbEntities>();
                entitiesList.Add(entities);

                this.SelectExpand(entitiesList, baseItem);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }


        /// <summary>
        /// Selects every entity that GetSelectAllEntities returns for the current surface: the
        /// current viewport in model mode, otherwise the current layout. Without a layout, or in
        /// model mode without a viewport, nothing happens. Items carry empty pick points, method
        /// All and one shared select number.
        /// </summary>
        private void SelectAll()
        {
            DrawingMode drawingMode = this.GetSelectDrawingMode();

            DrawingPanel drawingPanel = this.Command.CurrentDrawingPanel;

            Layout layout = this.Command.CurrentLayout;
            Viewport viewport = null;
            IDrawingSurface drawingSurface = null;
            if (layout != null)
            {
                if (drawingMode == DrawingMode.Model)
                {
                    viewport = this.Command.CurrentViewport;
                    if (viewport != null)
                    {
                        drawingSurface = viewport;
                    }
                }
                else
                {
                    drawingSurface = layout;
                }
            }

            if (drawingSurface == null)
            {
                GC.KeepAlive(this);
                return;
            }

            int selectNo = this.GetSelectNo();

            // An empty result leaves the selection and the search untouched.
            DbEntities entities = GetSelectAllEntities(
                this.Database, drawingMode, drawingSurface);
            if (entities.Count > 0)
            {
                foreach (DbEntity entity in entities.Values)
                {
                    Point selectPoint2 = Point.Empty, selectPoint = Point.Empty;
                    this.Add(entity,
                        drawingPanel, layout, viewport,
                        selectPoint, selectPoint2, SelectedEntity.SelectMethod.All, selectNo, false);
                }
                this.ResetSearch();
                this.UpdateStatusBarPoint();
                this.UpdateToolTip();

                this.OnSelectChangedEntity(false);
                //まれにアクティブパネルじゃない時があるので
                Application.MainForm.ReActivateSubForm();
                if (this.Command != null)
                {
                    this.ShowBar();
                }
                    
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        //ID選択
        private void SelectID(string value)
        {
            // value is parsed into unsigned numbers. The first is the external set ID, the second
            // the entity ID, and any further numbers are ignored. For example, a parsed array {0,
            // 15} targets entity 15 under external ID 0.
            uint[] ids = StringConvert.ToUInt32Array(value);
            // Fewer than two numbers, an entity that is not found, or no drawing surface each end
            // the method without any change.
            if (ids.Length < 2)
            {
                GC.KeepAlive(this);
                return;
            }

            uint externalID = ids[0];
            uint entityID = ids[1];

            DbEntity entity = this.Database.FindEntity(externalID, entityID);
            if (entity == null)
            {
                GC.KeepAlive(this);
                return;
            }

            DrawingMode drawingMode = this.GetSelectDrawingMode();

            DrawingPanel drawingPanel = this.Command.CurrentDrawingPanel;

            Layout layout = this.Command.CurrentLayout;
            Viewport viewport = null;
            IDrawingSurface drawingSurface = null;
            if (layout != null)
            {
                if (drawingMode == DrawingMode.Model)
                {
                    viewport = this.Command.CurrentViewport;
                    if (viewport != null)
                    {
                        drawingSurface = viewport;
                    }
                }
                else
                {
                    drawingSurface = layout;
                }
            }

            if (drawingSurface == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // The select number is taken before the checks below, even when nothing ends up being
            // added.
            int selectNo = this.GetSelectNo();

            // The entity must be unselected, searchable, not marked NotSearch, in the current
            // drawing mode, and accepted by the command.
            if (entity.Selected == false && entity.IsStatusSearch == true && entity.NotSearch == false && 
                entity.IsSelectDrawingMode(drawingMode) == true &&
                this.Command.OnSelectingEntity(entity) == true)
            {
                // Both pick points use the entity's base point when it is an Entity; otherwise
                // they stay empty.
                Point selectPoint = Point.Empty, selectPoint2 = Point.Empty;
                Entity entity2 = entity as Entity;
                if (entity2 != null)
                {
                    selectPoint = entity2.BasePoint;
                    selectPoint2 = entity2.BasePoint;
                }

                this.Add(entity,
                    drawingPanel, layout, viewport,
                    selectPoint, selectPoint2, SelectedEntity.SelectMethod.ID, selectNo, false);

                //一緒に選択
                //モジュール
                if (this.IsModule(entity) == true)
                {
                    // Only module members are pulled in here, not group members or command
                    // partners. Each member other than the picked entity is added with the same
                    // points and select number if it is searchable, not NotSearch, and passes
                    // IsSelect.
                    DbEntities entities = entity.GetModuleEntities();
                    if (entities != null)
                    {
                        foreach (DbEntity baseEntity in entities.Values)
                        {
                            // ベースエンティティが異なり、
                            // かつ、図形の選択状態がON、
                            // かつ、NotSearchがOFFか
                            // かつ、描画モード一致
                            // か
                            if (entity.ID != baseEntity.ID &&
                                baseEntity.IsStatusSearch == true &&
                                baseEntity.NotSearch == false &&
                                this.IsSelect(baseEntity, drawingMode, true) == true)
                            {
                                this.Add(baseEntity,
                                    drawingPanel, layout, viewport,
                                    selectPoint, selectPoint2, SelectedEntity.SelectMethod.ID, selectNo, false);
                            }
                        }
                    }
                    //モジュール内のエンティティを選択する
                }

                this.ResetSearch();
                this.UpdateStatusBarPoint();
                this.UpdateToolTip();

                // Reports the change only after the entity and its module members have all been
                // added.
                this.OnSelectChangedEntity(true);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        #endregion
    }
}
