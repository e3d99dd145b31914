/*
 * Draws a viewport's content onto a System.Drawing Graphics. It also tests whether floor-height
 * lines and architecture base lines fall inside the viewport's margin range, and keeps a
 * per-viewport table of auto hidden entities, keyed first by external ID and then by entity ID.
 * Every drawing routine brackets its work with BeginDraw and EndDraw. These save the Graphics
 * state, clip to the viewport range and an optional polygon, translate by the viewport offset, and
 * bind the DrawingResource to this viewport. External entity sets are walked from the last list
 * entry to the first, and each is wrapped in BeginExternalDraw and EndExternalDraw, which swap
 * patterns, external color and a base-point translation. Saved states live in instance fields, so
 * each Begin must be matched by its End before the next Begin on the same viewport. Viewport
 * rectangles are built as (X, -Y - Height), flipping the Y axis between paper and device space.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using PointF = System.Drawing.PointF;

namespace ValleLia.Drawing
{
	/// <summary>
    /// 描画領域クラス
    /// </summary>
    public partial class Viewport : IDrawingSurface
    {
        /// <summary>
        /// Returns true when the floor line at floorData.Height, scaled by Scale, lies inside
        /// DrawMarginRange. Which axis is checked depends on the view rotation. At 0 the scaled
        /// height is a Y value and at 180 it is the negated Y value. At -90 it is an X value and at
        /// 90 the negated X value. Any other rotation, or CanDrawFloorHeightLine being false, gives
        /// false. For example, Height 3000 at Scale 0.01 gives 30, which is visible in a margin
        /// range with Y 0 and Height 100.
        /// </summary>
        public bool IsVisibleFloorLine(FloorHeightSetting.FloorData floorData)
        {
            bool result;
            float pointY;
            float pointX;
            float pointY2;
            float pointX2;
            double marginRangeEndX;
            double marginRangeEndY;
            RectangleF marginRange;
            marginRange = DrawMarginRange;
            if (CanDrawFloorHeightLine == false)
            {
                result = false;
            }
            else
            {
                double rotate;
                rotate = view.Rotate;
                // The Y cases accept a line lying exactly on the range ends, while the X cases
                // below use strict comparisons, so a line exactly on the left or right edge
                // reports false.
                if (rotate == 0)
                {
                    pointY = (float)(floorData.Height * Scale);
                    if ((pointY >= marginRange.Y))
                    {
                        // The range end is summed in double from the float rectangle fields before
                        // it is compared with the float point.
                        marginRangeEndY = (double)marginRange.Y + marginRange.Height;
                        if ((pointY <= marginRangeEndY))
                        {
                            System.GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
                else if (rotate == 180)
                {
                    pointY2 = -(float)(floorData.Height * Scale);
                    if ((pointY2 >= marginRange.Y))
                    {
                        marginRangeEndY = (double)marginRange.Y + marginRange.Height;
                        if ((pointY2 <= marginRangeEndY))
                        {
                            System.GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
                else if (rotate == -90)
                {
                    pointX = (float)(floorData.Height * Scale);
                    if ((pointX > marginRange.X))
                    {
                        marginRangeEndX = (double)marginRange.X + marginRange.Width;
                        if ((pointX < marginRangeEndX))
                        {
                            System.GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
                else if (rotate == 90)
                {
                    pointX2 = -(float)(floorData.Height * Scale);
                    if ((pointX2 > marginRange.X))
                    {
                        marginRangeEndX = (double)marginRange.X + marginRange.Width;
                        if ((pointX2 < marginRangeEndX))
                        {
                            System.GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Decides whether an infinite base line, given as a point plus a direction vector, crosses
        /// the margin range on paper. The point is mapped by toPaperMatrix and scaled. A
        /// paper-vertical or paper-horizontal line is checked against one axis interval. A slanted
        /// line is visible only when it meets two of the four sides of the margin rectangle.
        /// </summary>
        public bool IsVisibleArchitectureBaseLine(ArchitectureBaseLineSetting.BaseLineData baseLineData)
        {
            int visibleCount;
            PointF on1;
            double marginRangeEndX;
            double marginRangeEndY;
            double a1;
            double b1;
            double a2;
            double x1;
            double y1;
            double x2;
            double y2;
            RectangleF marginRange;
            float px;
            float py;
            Point point = baseLineData.Point;
            Point vector = baseLineData.Vector;
            // Outside the plane view, a line whose transformed direction fails IsNearXY is
            // rejected at once. One that passes has its direction replaced by the model Z vector,
            // so it is tested as a line along Z after the paper transform below.
            if (view.BaseAxis != View.Axis.Plane)
            {
                vector *= toPaperMatrix;
                if (vector.IsNearXY() == false)
                {
                    System.GC.KeepAlive(this);
                    return false;
                }
                vector = Point.ZVector;
            }
            // After this transform, a direction that satisfies IsNearXY is rejected, so only
            // directions that fail that test reach the geometric checks.
            vector *= toPaperMatrix;
            if (vector.IsNearXY() == true)
            {
                System.GC.KeepAlive(this);
                return false;
            }
            point *= toPaperMatrix;
            point *= Scale;
            marginRange = DrawMarginRange;
            // A near-zero X component means the line is vertical on paper at x = point.X, so only
            // the horizontal extent of the margin range matters.
            if (Calc.IsNearZero(vector.X) == true)
            {
                px = (float)point.X;
                if ((px >= marginRange.X))
                {
                    marginRangeEndX = (double)marginRange.X + marginRange.Width;
                    if ((px <= marginRangeEndX))
                    {
                        System.GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            else if (Calc.IsNearZero(vector.Y) == true)
            {
                px = (float)point.Y;
                if ((px >= marginRange.Y))
                {
                    marginRangeEndY = (double)marginRange.Y + marginRange.Height;
                    if ((px <= marginRangeEndY))
                    {
                        System.GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            else
            {
                // These give the slope-intercept forms y = a1·x + y2 and x = a2·y + x2. Here y2 =
                // point.Y − a1·point.X is the y value at x = 0, and x2 = point.X − a2·point.Y is
                // the x value at y = 0. Example: point (10, 0) with vector (1, 2) gives a1 = 2, y2
                // = −20, a2 = 0.5 and x2 = 10.
                a1 = vector.Y / vector.X;
                b1 = point.X;
                y1 = point.Y;
                y2 = y1 - (b1 * a1);
                a2 = vector.X / vector.Y;
                x1 = point.X;
                x2 = x1 - (y1 * a2);
                on1 = default(PointF);
                visibleCount = 0;
                // The line is first evaluated at the left edge. A y value inside the vertical
                // extent counts as one crossing.
                on1.X = marginRange.X;
                on1.Y = (float)((on1.X * a1) + y2);
                py = on1.Y;
                if (py >= marginRange.Y)
                {
                    marginRangeEndY = (double)marginRange.Y + marginRange.Height;
                    if (py <= marginRangeEndY)
                    {
                        visibleCount = visibleCount + 1;
                    }
                }
                // Next the right edge is checked in the same way. With point (0,0), vector (1,1)
                // and a range of 0..100 on both axes, both edges give hits at y = 0 and y = 100,
                // so the count reaches two and the line is visible.
                marginRangeEndX = (double)marginRange.X + marginRange.Width;
                on1.X = (float)marginRangeEndX;
                on1.Y = (float)((on1.X * a1) + y2);
                py = on1.Y;
                if (py >= marginRange.Y)
                {
                    marginRangeEndY = (double)marginRange.Y + marginRange.Height;
                    if (py <= marginRangeEndY)
                    {
                        visibleCount = visibleCount + 1;
                    }
                }
                // The top and bottom edges are tried only while fewer than two crossings have been
                // found, and the bottom edge is skipped once the top edge makes the second. A line
                // that crosses only one side, or none, stays below two and reports false.
                if (visibleCount < 2)
                {
                    on1.Y = marginRange.Y;
                    on1.X = (float)((on1.Y * a2) + x2);
                    px = on1.X;
                    if (px >= marginRange.X)
                    {
                        marginRangeEndX = (double)marginRange.X + marginRange.Width;
                        if (px <= marginRangeEndX)
                        {
                            visibleCount = visibleCount + 1;
                        }
                    }
                    if (visibleCount < 2)
                    {
                        marginRangeEndY = (double)marginRange.Y + marginRange.Height;
                        on1.Y = (float)marginRangeEndY;
                        on1.X = (float)((on1.Y * a2) + x2);
                        px = on1.X;
                        if (px >= marginRange.X)
                        {
                            marginRangeEndX = (double)marginRange.X + marginRange.Width;
                            if (px <= marginRangeEndX)
                            {
                                visibleCount = visibleCount + 1;
                            }
                        }
                    }
                }
                if (visibleCount == 2)
                {
                    System.GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// An externalID of zero addresses the viewport's own entity collection. Any other value
        /// removes the entity from every external set whose setting ID matches, not just the first.
        /// Removing an ID that is not present does nothing.
        /// </summary>
        public void RemoveDrawEntity(uint externalID, uint id)
        {
            if (externalID == 0)
            {
                if (entities.Contains(id) == true)
                {
                    entities.Delete(id);
                }
            }
            else
            {
                foreach (ExternalDrawEntities item in externalDrawEntitiesList)
                {
                    if ((item.SettingItem.ID == externalID) && (item.DrawEntities.Contains(id) == true))
                    {
                        item.DrawEntities.Delete(id);
                    }
                }
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Registers the entity under its external ID, creating that external ID's table on first
        /// use. An existing entry with the same entity ID is replaced. The entity is then marked
        /// Backuped and its update state is reset.
        /// </summary>
        public void AddAutoHiddenEntity(HiddenEntity hiddenEntity)
        {
            HiddenEntities hiddenEntities = null;
            if (autoHiddenEntitiesDictionary.TryGetValue(hiddenEntity.ExternalID, out hiddenEntities) == false)
            {
                hiddenEntities = new HiddenEntities();
                autoHiddenEntitiesDictionary.Add(hiddenEntity.ExternalID, hiddenEntities);
            }
            hiddenEntities[hiddenEntity.ID] = hiddenEntity;
            hiddenEntity.AutoHiddenLineStatus = HiddenEntity.Status.Backuped;
            hiddenEntity.ResetUpdate();
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns false when no table exists for externalID, without creating one.
        /// </summary>
        public bool ContainsAutoHiddenEntity(uint externalID, uint id)
        {
            bool result;
            HiddenEntities hiddenEntities = null;
            if (autoHiddenEntitiesDictionary.TryGetValue(externalID, out hiddenEntities) == false)
            {
                System.GC.KeepAlive(this);
                result = false;
            }
            else
            {
                result = hiddenEntities.ContainsKey(id);
                System.GC.KeepAlive(this);
            }
            return result;
        }

        /// <summary>
        /// Unregisters one auto hidden entity and removes its draw entity. Then, for each target
        /// listed in its TargetIDs, it restores the target's hidden lines and removes the target's
        /// draw entity. Unknown IDs at either level leave everything unchanged.
        /// </summary>
        public void RemoveAutoHiddenEntity(uint externalID, uint id)
        {
            HiddenEntity hiddenEntity = null;
            HiddenEntity tempHiddenEntity = null;
            HiddenEntities hiddenEntities = null;
            hiddenEntities = null;
            if (autoHiddenEntitiesDictionary.TryGetValue(externalID, out hiddenEntities) == false)
            {
                System.GC.KeepAlive(this);
            }
            else
            {
                tempHiddenEntity = null;
                if (hiddenEntities.TryGetValue(id, out tempHiddenEntity) == false)
                {
                    System.GC.KeepAlive(this);
                }
                else
                {
                    hiddenEntities.Remove(id);
                    RemoveDrawEntity(externalID, id);
                    // Each pair holds an external ID (Key) and an entity ID (Value), matching the
                    // argument order of FindAutoHiddenEntity.
                    foreach (UInt32PairList.Item pair in tempHiddenEntity.TargetIDs.List)
                    {
                        hiddenEntity = FindAutoHiddenEntity(pair.Key, pair.Value);
                        // The Restored check makes the restore run at most once per target, even
                        // when several removed entities list the same target. Targets stay
                        // registered in the table with status Restored.
                        if ((hiddenEntity != null) && (hiddenEntity.AutoHiddenLineStatus != HiddenEntity.Status.Restored))
                        {
                            hiddenEntity.HiddenLines.Restore();
                            hiddenEntity.AutoHiddenLineStatus = HiddenEntity.Status.Restored;
                            RemoveDrawEntity(pair.Key, pair.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops every external ID's table. No hidden lines are restored and no draw entities are
        /// removed here.
        /// </summary>
        public void ClearAutoHiddenEntities()
        {
            autoHiddenEntitiesDictionary.Clear();
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Drops one external ID's table only. A missing key is ignored.
        /// </summary>
        public void ClearAutoHiddenEntities(uint externalID)
        {
            autoHiddenEntitiesDictionary.Remove(externalID);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns the live table held in the dictionary, or null when none exists for externalID.
        /// </summary>
        public HiddenEntities FindAutoHiddenEntities(uint externalID)
        {
            HiddenEntities result;
            result = null;
            if (autoHiddenEntitiesDictionary.TryGetValue(externalID, out result) == true)
            {
                System.GC.KeepAlive(this);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Returns null when either the external ID's table or the entity ID within it is missing.
        /// </summary>
        public HiddenEntity FindAutoHiddenEntity(uint externalID, uint id)
        {
            HiddenEntity result = null;
            HiddenEntities hiddenEntities = null;
            if (autoHiddenEntitiesDictionary.TryGetValue(externalID, out hiddenEntities) == false)
            {
                System.GC.KeepAlive(this);
                return null;
            }
            result = null;
            if (hiddenEntities.TryGetValue(id, out result) == false)
            {
                System.GC.KeepAlive(this);
                return null;
            }
            return result;
        }

        /// <summary>
        /// Returns the HiddenLines of the registered entity, or null when the entity is not
        /// registered.
        /// </summary>
        public HiddenLines FindAutoHiddenLines(uint externalID, uint id)
        {
            HiddenEntity hiddenEntity = FindAutoHiddenEntity(externalID, id);
            HiddenLines result;
            if (hiddenEntity != null)
            {
                result = hiddenEntity.HiddenLines;
                System.GC.KeepAlive(this);
                return result;
            }
            System.GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Highlights one entity in a search color. A nonzero externalID draws with
        /// SearchExternalEntity inside every matching external set. Zero draws the viewport's own
        /// entity with SearchEntity. Every BeginFixColor is paired with EndFixColor, and the
        /// external bracket is opened even when the entity is not found in that set.
        /// </summary>
        public void DrawSearch(DrawingResource drawingResource, uint externalID, uint id)
        {
            ExternalDrawEntities externalDrawEntities;
            DrawEntity drawEntity;
            DrawEntity drawEntity2;
            Color color;
            int listIndex;
            if (BeginDraw(drawingResource, true) == true)
            {
                if (externalID != 0u)
                {
                    listIndex = externalDrawEntitiesList.Count - 1;
                    if (listIndex >= 0)
                    {
                        do
                        {
                            externalDrawEntities = externalDrawEntitiesList[listIndex];
                            if (externalDrawEntities.SettingItem.ID == externalID)
                            {
                                drawingResource.BeginFixColor(Application.SystemColors.SearchExternalEntity, DrawingResource.FixColorFlags.Search);
                                BeginExternalDraw(drawingResource, externalDrawEntities);
                                drawEntity = externalDrawEntities.DrawEntities.Find(id);
                                if (drawEntity != null)
                                {
                                    drawEntity.Draw(drawingResource);
                                }
                                EndExternalDraw(drawingResource, externalDrawEntities);
                                drawingResource.EndFixColor();
                            }
                            listIndex = listIndex - 1;
                        }
                        while (listIndex >= 0);
                    }
                }
                else
                {
                    color = Application.SystemColors.SearchEntity;
                    drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Search);
                    drawEntity2 = this.entities.Find(id);
                    if (drawEntity2 != null)
                    {
                        drawEntity2.Draw(drawingResource);
                    }
                    drawingResource.EndFixColor();
                }
                EndDraw(drawingResource);
            }
        }

        /// <summary>
        /// Highlights many entities. The externalIDs dictionary maps an external setting ID to the
        /// entity IDs to draw inside that set, and ids lists the viewport's own entity IDs.
        /// External sets are drawn first, then the own entities with a separate search color.
        /// </summary>
        public void DrawSearch(DrawingResource drawingResource, UInt32Collection ids, Dictionary<uint, UInt32Collection> externalIDs)
        {
            ExternalDrawEntities externalDrawEntities;
            DrawEntity drawEntity;
            DrawEntity drawEntity2;
            Color color;
            int listIndex;
            if (BeginDraw(drawingResource, true) == true)
            {
                listIndex = externalDrawEntitiesList.Count - 1;
                while (listIndex >= 0)
                {
                    externalDrawEntities = externalDrawEntitiesList[listIndex];
                    if (externalIDs.ContainsKey(externalDrawEntities.SettingItem.ID) == true)
                    {
                        drawingResource.BeginFixColor(Application.SystemColors.SearchExternalEntity, DrawingResource.FixColorFlags.Search);
                        BeginExternalDraw(drawingResource, externalDrawEntities);
                        foreach (uint externalID in externalIDs[externalDrawEntities.SettingItem.ID])
                        {
                            drawEntity = externalDrawEntities.DrawEntities[externalID];
                            if (drawEntity != null)
                            {
                                drawEntity.Draw(drawingResource);
                                // On cancel the inner loop stops, but EndExternalDraw and
                                // EndFixColor below still run before the outer break. This keeps
                                // the saved graphics state and fix color balanced.
                                if (drawingResource.Cancel == true)
                                {
                                    break;
                                }
                            }
                        }
                        EndExternalDraw(drawingResource, externalDrawEntities);
                        drawingResource.EndFixColor();
                        if (drawingResource.Cancel == true)
                        {
                            break;
                        }
                    }
                    listIndex = listIndex - 1;
                }
                // The own entities are skipped entirely once a cancel has occurred during the
                // external pass.
                if (drawingResource.Cancel == false)
                {
                    color = Application.SystemColors.SearchEntity;
                    drawingResource.BeginFixColor(color, DrawingResource.FixColorFlags.Search);
                    foreach (uint id in ids)
                    {
                        drawEntity2 = this.entities[id];
                        if (drawEntity2 != null)
                        {
                            drawEntity2.Draw(drawingResource);
                            if (drawingResource.Cancel == true)
                            {
                                break;
                            }
                        }
                    }
                    drawingResource.EndFixColor();
                }
                EndDraw(drawingResource);
            }
        }

        /// <summary>
        /// Draws the selection highlight without the polygon clip. External sets pass true and the
        /// own collection passes false to DrawSelect. The own entities are drawn last, so they end
        /// up over the external sets, unless the draw was cancelled.
        /// </summary>
        public void DrawSelect(DrawingResource drawingResource)
        {
            ExternalDrawEntities externalDrawEntities;
            int listIndex;
            if (BeginDraw(drawingResource, false) == true)
            {
                listIndex = externalDrawEntitiesList.Count - 1;
                if (listIndex >= 0)
                {
                    do
                    {
                        externalDrawEntities = externalDrawEntitiesList[listIndex];
                        BeginExternalDraw(drawingResource, externalDrawEntities);
                        externalDrawEntities.DrawEntities.DrawSelect(drawingResource, true);
                        EndExternalDraw(drawingResource, externalDrawEntities);
                        if (drawingResource.Cancel == true)
                        {
                            break;
                        }
                        listIndex = listIndex - 1;
                    }
                    while (listIndex >= 0);
                }
                if (drawingResource.Cancel == false)
                {
                    DrawEntities drawEntities = this.entities;
                    drawEntities.DrawSelect(drawingResource, false);
                }
                EndDraw(drawingResource);
            }
        }

        /// <summary>
        /// Draws blinking entities. Each key of idsDictionary is an external setting ID whose
        /// collection lists the entities to blink, and key 0 stands for the viewport's own
        /// entities.
        /// </summary>
        public void DrawBlink(DrawingResource drawingResource, UInt32CollectionDictionary idsDictionary)
        {
            ExternalDrawEntities externalDrawEntities;
            int listIndex;
            if (BeginDraw(drawingResource, false) == true)
            {
                listIndex = externalDrawEntitiesList.Count - 1;
                if (listIndex >= 0)
                {
                    do
                    {
                        externalDrawEntities = externalDrawEntitiesList[listIndex];
                        if (idsDictionary.ContainsKey(externalDrawEntities.SettingItem.ID) == true)
                        {
                            BeginExternalDraw(drawingResource, externalDrawEntities);
                            externalDrawEntities.DrawEntities.DrawBlink(drawingResource, idsDictionary[externalDrawEntities.SettingItem.ID]);
                            EndExternalDraw(drawingResource, externalDrawEntities);
                            if (drawingResource.Cancel == true)
                            {
                                break;
                            }
                        }
                        listIndex = listIndex - 1;
                    }
                    while (listIndex >= 0);
                }
                if ((idsDictionary.ContainsKey(0) == true) && (drawingResource.Cancel == false))
                {
                    this.entities.DrawBlink(drawingResource, idsDictionary[0]);
                }
                EndDraw(drawingResource);
            }
        }

        /// <summary>
        /// Renders the full viewport. Later steps paint over earlier ones, so the order fixes the
        /// stacking. The shading branch draws only architecture base lines, from the external sets
        /// and then from the own entities, around the grid, floor-line and axis overlays. The
        /// normal branch draws own entities behind the externals, then the externals, back images,
        /// overlays, the remaining own entities and finally the floor names.
        /// </summary>
        public void Draw(DrawingResource drawingResource, Document document)
        {
            ExternalDrawEntities externalDrawEntities;
            ExternalDrawEntities externalDrawEntities2;
            int listIndex;
            int shadingIndex;
            if (drawingResource.Shading == true)
            {
                if (BeginDraw(drawingResource, true) == true)
                {
                    shadingIndex = externalDrawEntitiesList.Count - 1;
                    if (shadingIndex >= 0)
                    {
                        do
                        {
                            externalDrawEntities2 = externalDrawEntitiesList[shadingIndex];
                            BeginExternalDraw(drawingResource, externalDrawEntities2);
                            externalDrawEntities2.DrawEntities.DrawArchiBaseLine(drawingResource);
                            EndExternalDraw(drawingResource, externalDrawEntities2);
                            if (drawingResource.Cancel == true)
                            {
                                break;
                            }
                            shadingIndex = shadingIndex - 1;
                        }
                        while (shadingIndex >= 0);
                    }
                    drawingResource.SetMarginClip(false);
                    // The grid is drawn only when it is enabled and GridPitch is positive, so a
                    // pitch of zero or less skips it.
                    if ((EnabledGrid == true) && (GridPitch > 0))
                    {
                        DrawGrid(drawingResource);
                    }
                    if (EnabledFloorHeightLine == true)
                    {
                        DrawFloorLine(drawingResource, document);
                    }
                    if (EnabledPlanBasePoint == true)
                    {
                        DrawAxis(drawingResource);
                    }
                    if (drawingResource.Cancel == false)
                    {
                        this.entities.DrawArchiBaseLine(drawingResource);
                    }
                    drawingResource.SetMarginClip(false);
                    if (EnabledFloorHeightLine == true)
                    {
                        DrawFloorName(drawingResource, document);
                    }
                    EndDraw(drawingResource);
                }
            }
            else if (BeginDraw(drawingResource, true) == true)
            {
                // In the normal branch DrawClip runs first, before any entity is painted.
                DrawClip(drawingResource);
                if (drawingResource.Cancel == false)
                {
                    this.entities.DrawBehindExternal(drawingResource);
                }
                listIndex = externalDrawEntitiesList.Count - 1;
                if (listIndex >= 0)
                {
                    do
                    {
                        externalDrawEntities = externalDrawEntitiesList[listIndex];
                        BeginExternalDraw(drawingResource, externalDrawEntities);
                        externalDrawEntities.DrawEntities.Draw(drawingResource);
                        EndExternalDraw(drawingResource, externalDrawEntities);
                        if (drawingResource.Cancel == true)
                        {
                            break;
                        }
                        listIndex = listIndex - 1;
                    }
                    while (listIndex >= 0);
                }
                if (drawingResource.Cancel == false)
                {
                    // Own back images are painted after the external sets, and the grid and other
                    // overlays are painted over them.
                    this.entities.DrawOnlyBackImage(drawingResource);
                }
                drawingResource.SetMarginClip(false);
                if ((EnabledGrid == true) && (GridPitch > 0))
                {
                    DrawGrid(drawingResource);
                }
                if (EnabledFloorHeightLine == true)
                {
                    DrawFloorLine(drawingResource, document);
                }
                if (EnabledPlanBasePoint == true)
                {
                    DrawAxis(drawingResource);
                }
                if (drawingResource.Cancel == false)
                {
                    this.entities.DrawWithoutBack(drawingResource);
                }
                // The margin clip is turned off again before the floor names, so the names are
                // drawn last, after all entities.
                drawingResource.SetMarginClip(false);
                if (EnabledFloorHeightLine == true)
                {
                    DrawFloorName(drawingResource, document);
                }
                EndDraw(drawingResource);
            }
        }

        /// <summary>
        /// Draws a single given entity inside a BeginDraw and EndDraw bracket with the polygon clip
        /// on. Nothing is drawn when the viewport misses the current clip.
        /// </summary>
        public void DrawDrawEntity(DrawingResource drawingResource, DrawEntity drawEntity)
        {
            if (BeginDraw(drawingResource, true) == true)
            {
                drawEntity.Draw(drawingResource);
                EndDraw(drawingResource);
            }
        }

        /// <summary>
        /// Looks the ID up in the own collection first, so an unknown ID never opens a draw
        /// bracket.
        /// </summary>
        public void DrawDrawEntity(DrawingResource drawingResource, uint entityID)
        {
            DrawEntity item = entities.Find(entityID);
            if (item != null)
            {
                if (BeginDraw(drawingResource, true) == true)
                {
                    item.Draw(drawingResource);
                    EndDraw(drawingResource);
                }
            }
        }

        public void DrawDrawEntities(DrawingResource drawingResource, DrawEntities drawEntities)
        {
            if (BeginDraw(drawingResource, true) == true)
            {
                drawEntities.Draw(drawingResource);
                EndDraw(drawingResource);
            }
        }

        /// <summary>
        /// Draws one entity of each external set whose setting ID matches. The external bracket is
        /// opened only when that set actually contains the entity.
        /// </summary>
        public void DrawExternalDrawEntity(DrawingResource drawingResource, uint externalID, uint entityID)
        {
            ExternalDrawEntities externalDrawEntities;
            DrawEntity drawEntity;
            int listIndex;
            if (BeginDraw(drawingResource, true) == true)
            {
                listIndex = externalDrawEntitiesList.Count - 1;
                if (listIndex >= 0)
                {
                    do
                    {
                        externalDrawEntities = externalDrawEntitiesList[listIndex];
                        if (externalDrawEntities.SettingItem.ID == externalID)
                        {
                            drawEntity = externalDrawEntities.DrawEntities.Find(entityID);
                            if (drawEntity != null)
                            {
                                BeginExternalDraw(drawingResource, externalDrawEntities);
                                drawEntity.Draw(drawingResource);
                                EndExternalDraw(drawingResource, externalDrawEntities);
                            }
                        }
                        listIndex = listIndex - 1;
                    }
                    while (listIndex >= 0);
                }
                EndDraw(drawingResource);
            }
        }

        /// <summary>
        /// Renders a layer thumbnail. When the viewport touches the clip, edges are drawn first and
        /// the hollow rectangles are excluded from the clip. This exclusion happens before
        /// BeginDraw saves the state, so EndDraw's restore keeps it. A nonzero externalID draws
        /// only matching external sets, and zero draws the own entities. The edges are drawn once
        /// more afterwards when DrawClip reports true.
        /// </summary>
        public void DrawLayerThumbnail(DrawingResource drawingResource, uint externalID, UInt32Collection layerIDs)
        {
            ExternalDrawEntities externalDrawEntities;
            int listIndex;
            bool result;
            if (CanBeginDraw(drawingResource) == true)
            {
                DrawEdgesOnThumbnail(drawingResource);
                ExcludeHollowTo(drawingResource.Graphics);
            }
            if (BeginDraw(drawingResource, true) == true)
            {
                if (externalID != 0u)
                {
                    listIndex = externalDrawEntitiesList.Count - 1;
                    if (listIndex >= 0)
                    {
                        do
                        {
                            externalDrawEntities = externalDrawEntitiesList[listIndex];
                            if (externalDrawEntities.SettingItem.ID == externalID)
                            {
                                BeginExternalDraw(drawingResource, externalDrawEntities);
                                externalDrawEntities.DrawEntities.DrawLayerThumbnail(drawingResource, layerIDs);
                                EndExternalDraw(drawingResource, externalDrawEntities);
                            }
                            listIndex = listIndex - 1;
                        }
                        while (listIndex >= 0);
                    }
                }
                else
                {
                    entities.DrawLayerThumbnail(drawingResource, layerIDs);
                }
                drawingResource.SetMarginClip(false);
                result = DrawClip(drawingResource);
                EndDraw(drawingResource);
                if (result == true)
                {
                    DrawEdgesOnThumbnail(drawingResource);
                }
            }
        }

        /// <summary>
        /// Draws only the clip outline inside a bracket with the margin clip off, then draws the
        /// edges outside the bracket.
        /// </summary>
        public void DrawLayoutThumbnail(DrawingResource drawingResource)
        {
            if (BeginDraw(drawingResource, true) == true)
            {
                drawingResource.SetMarginClip(false);
                DrawClip(drawingResource);
                EndDraw(drawingResource);
                DrawEdgesOnThumbnail(drawingResource);
            }
        }

        /// <summary>
        /// Removes the viewport's flipped range rectangle from the Graphics clip, so later drawing
        /// leaves the viewport area untouched. This is skipped when the rectangle misses the
        /// current clip bounds.
        /// </summary>
        public void ExcludeClipTo(Graphics graphics)
        {
            System.Drawing.Region region;
            RectangleF rectangle;
            RectangleF clipBound;
            rectangle = new RectangleF(Range.X, (float)(-(double)Range.Y - Range.Height), Range.Width, Range.Height);
            clipBound = graphics.ClipBounds;
            if (rectangle.IntersectsWith(clipBound) == false)
            {
                System.GC.KeepAlive(this);
            }
            else
            {
                region = new System.Drawing.Region(rectangle);
                graphics.ExcludeClip(region);
                if (region != null)
                {
                    ((System.IDisposable)(region)).Dispose();
                }
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Combines every rectangle in hollowEdgeList that meets the current clip bounds into one
        /// region, flipping Y in the same way as the viewport range. It then excludes that region
        /// from the clip in a single step. When no rectangle meets the clip bounds, the clip is
        /// left unchanged.
        /// </summary>
        public void ExcludeHollowTo(Graphics graphics)
        {
            System.Drawing.Region region;
            RectangleF rectangle;
            RectangleF curRect;
            RectangleF clipBound;
            region = null;
            foreach (RectangleF curRect_loopVariable in this.hollowEdgeList)
            {
                curRect = curRect_loopVariable;
                rectangle = new RectangleF(curRect.X, (float)(-(double)curRect.Y - curRect.Height), curRect.Width, curRect.Height);
                clipBound = graphics.ClipBounds;
                if (rectangle.IntersectsWith(clipBound) == true)
                {
                    if (region == null)
                    {
                        region = new System.Drawing.Region(rectangle);
                    }
                    else
                    {
                        region.Union(rectangle);
                    }
                }
            }
            if (region == null)
            {
                System.GC.KeepAlive(this);
            }
            else
            {
                graphics.ExcludeClip(region);
                ((System.IDisposable)(region)).Dispose();
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Prepares drawingResource for this viewport and reports whether drawing may proceed. A
        /// false result from the range check comes before any state is saved, so callers here call
        /// EndDraw only after true. The saved state goes into the single graphicsState field, which
        /// is why brackets on one viewport cannot nest.
        /// </summary>
        public bool BeginDraw(DrawingResource drawingResource, bool enablePoligonClip)
        {
            int pointCount;
            int pointIndex;
            float left;
            float top;
            float right;
            float bottom;
            GraphicsPath graphicsPath;
            PointF[] polygonClip;
            RectangleF rectangle;
            RectangleF rectangle2;
            if (IsViewportBar == false)
            {
                RectangleF clipBound;
                Region region3;
                float clipY;
                float clipX;
                double relY;
                double scaledX;
                double scaledY;
                double relX;
                rectangle = new RectangleF(Range.X, (float)(-(double)Range.Y - Range.Height), Range.Width, Range.Height);
                if (CanBeginDraw(drawingResource) == false)
                {
                    return false;
                }
                else
                {
                    graphicsState = drawingResource.Graphics.Save();
                    if (enablePoligonClip == true)
                    {
                        // PolygonClip holds points relative to Range, and only polygons with three
                        // or more points are applied. Each relative point (rx, ry) maps to
                        // (Range.X + Width·rx, −(Range.Y + Height·ry)). Example: Range (10, 20,
                        // 100, 50) and point (0.5, 1) give (60, −70).
                        polygonClip = this.PolygonClip;
                        if (polygonClip != null)
                        {
                            pointCount = polygonClip.Length;
                            if (pointCount >= 3)
                            {
                                PointF[] points = new PointF[pointCount];
                                pointIndex = 0;
                                if (0 < pointCount)
                                {
                                    do
                                    {
                                        relX = PolygonClip[pointIndex].X;
                                        scaledX = Range.Width * relX;
                                        clipX = (float)(Range.X + scaledX);
                                        points[pointIndex].X = clipX;
                                        relY = PolygonClip[pointIndex].Y;
                                        scaledY = Range.Height * relY;
                                        clipY = (float)(-(Range.Y + scaledY));
                                        points[pointIndex].Y = clipY;
                                        pointIndex = pointIndex + 1;
                                    }
                                    while (pointIndex < PolygonClip.Length);
                                }
                                graphicsPath = new GraphicsPath();
                                graphicsPath.AddPolygon(points);
                                region3 = new System.Drawing.Region(graphicsPath);
                                drawingResource.Graphics.IntersectClip(region3);
                            }
                        }
                    }
                    // The rectangle clip is intersected after the optional polygon clip, so
                    // drawing is limited to their overlap. The following translation by (Offset.X,
                    // −Offset.Y) then moves the origin for all entity drawing.
                    drawingResource.Graphics.IntersectClip(rectangle);
                    Point offset = this.Offset;
                    drawingResource.Graphics.TranslateTransform((float)(this.Offset.X), (float)(-offset.Y));
                    // Each margin is clamped to zero or more. The locals are reused so that bottom
                    // ends up holding the left margin, top the top margin, left the right margin
                    // and right the bottom margin.
                    right = this.MarginLeft;
                    if (right > 0)
                    {
                        bottom = right;
                    }
                    else
                    {
                        bottom = 0;
                    }
                    left = this.MarginTop;
                    if (left > 0)
                    {
                        top = left;
                    }
                    else
                    {
                        top = 0;
                    }
                    right = this.MarginRight;
                    if (right > 0)
                    {
                        left = right;
                    }
                    else
                    {
                        left = 0;
                    }
                    right = this.MarginBottom;
                    if (right > 0)
                    {
                        right = right;
                    }
                    else
                    {
                        right = 0;
                    }
                    // The range rectangle is shrunk by the margins and shifted into the translated
                    // coordinates. Width loses left plus right and height loses top plus bottom.
                    // Example: width 200 with MarginLeft 10 and MarginRight 5 becomes 185. The
                    // margin clip starts only when this inner rectangle does not already contain
                    // the current clip bounds.
                    if ((bottom > 0) || (top > 0) || (left > 0) || (right > 0))
                    {
                        rectangle.Width = (float)(rectangle.Width - ((double)left + bottom));
                        rectangle.Height = (float)(rectangle.Height - ((double)right + top));
                        rectangle.X = (float)(rectangle.X + ((double)bottom - (float)Offset.X));
                        rectangle.Y = (float)(rectangle.Y + ((double)(float)Offset.Y + top));
                        clipBound = drawingResource.Graphics.ClipBounds;
                        if (rectangle.Contains(clipBound) == false)
                        {
                            drawingResource.BeginMarginClipBounds(rectangle);
                        }
                    }
                }
            }
            else
            {
                // The viewport-bar path skips the polygon clip, translation and margins. It checks
                // and intersects the range only when drawingResource.Output is true.
                graphicsState = drawingResource.Graphics.Save();
                if (drawingResource.Output == true)
                {
                    rectangle2 = new RectangleF(Range.X, (float)(-(double)Range.Y - Range.Height), Range.Width, Range.Height);
                    if (CanBeginDraw(drawingResource) == false)
                    {
                        return false;
                    }
                    else
                    {
                        drawingResource.Graphics.IntersectClip(rectangle2);
                    }
                }
            }
            // Binding the viewport and refreshing the clip bounds comes last, so the resource sees
            // the final clip and transform.
            drawingResource.Viewport = this;
            drawingResource.UpdateClipBounds();
            System.GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Convenience overload with the polygon clip enabled.
        /// </summary>
        public bool BeginDraw(DrawingResource drawingResource)
        {
            bool result;
            result = BeginDraw(drawingResource, true);
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Undoes BeginDraw: ends the margin clip, restores the Graphics state saved in
        /// graphicsState, unbinds the viewport and refreshes the clip bounds. It must follow a
        /// BeginDraw that returned true.
        /// </summary>
        public void EndDraw(DrawingResource drawingResource)
        {
            drawingResource.EndMarginClipBounds();
            drawingResource.Graphics.Restore(graphicsState);
            drawingResource.Viewport = null;
            drawingResource.UpdateClipBounds();
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Tests whether the Y-flipped viewport range touches the Graphics clip bounds. BeginDraw
        /// and DrawLayerThumbnail use this test to skip viewports that would draw nothing.
        /// </summary>
        public bool CanBeginDraw(DrawingResource drawingResource)
        {
            bool result;
            RectangleF rectangle;
            RectangleF clipBound;
            rectangle = new RectangleF(Range.X, (float)(-(double)Range.Y - Range.Height), Range.Width, Range.Height);
            clipBound = drawingResource.Graphics.ClipBounds;
            result = rectangle.IntersectsWith(clipBound);
            System.GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Switches drawingResource to one external set. The current patterns are stored in
        /// externalDrawBackupPatterns and replaced by the set's patterns. An external color applies
        /// unless NotUseExternalColor is set or the setting's color has an ARGB value of zero.
        /// </summary>
        public void BeginExternalDraw(DrawingResource drawingResource, ExternalDrawEntities item)
        {
            float offsetX;
            float offsetY;
            PointF pointF;
            Color color;
            Point basePoint;
            Point test;
            externalDrawBackupPatterns = drawingResource.Patterns;
            drawingResource.Patterns = item.Patterns;
            if ((drawingResource.NotUseExternalColor == false) && (item.SettingItem.Color.ToArgb() != 0))
            {
                drawingResource.EnabledExternalColor = true;
                switch (drawingResource.Mode)
                {
                    case DrawingResource.ModeFlags.None:
                    case DrawingResource.ModeFlags.Rubber:
                    {
                        // In None and Rubber modes, a color equal to the background has its RGB
                        // bits inverted by XOR with 0xFFFFFF, while its alpha byte is kept.
                        // Example: opaque white, 0xFFFFFFFF, on a white background becomes opaque
                        // black, 0xFF000000.
                        if (item.SettingItem.Color.ToArgb() == drawingResource.BackgroundColor.ToArgb())
                        {
                            color = Color.FromArgb(item.SettingItem.Color.ToArgb() ^ 0xFFFFFF);
                            drawingResource.ExternalColor = color;
                        }
                        else
                        {
                            drawingResource.ExternalColor = item.SettingItem.Color;
                        }
                    }
                        break;
                    default:
                    {
                        drawingResource.ExternalColor = item.SettingItem.Color;
                    }
                        break;
                }
            }
            else
            {
                drawingResource.EnabledExternalColor = false;
            }
            test = Point.Empty;
            basePoint = item.SettingItem.BasePoint;
            // A non-empty base point is converted to paper coordinates, scaled, and applied as a
            // translation of (x, −y). Before that, the Graphics state and margin clip are saved
            // into fields. The margin clip is then moved by (−x, y), the opposite of the
            // translation, so it stays at the same place on the page.
            if (basePoint != test)
            {
                externalGraphicsState = drawingResource.Graphics.Save();
                drawingResource.BackupMarginClipBounds();
                Point point2 = item.SettingItem.BasePoint * toPaperMatrix * Scale;
                pointF = (PointF)point2;
                externalDrawOffset = pointF;
                offsetY = -externalDrawOffset.Y;
                drawingResource.Graphics.TranslateTransform(externalDrawOffset.X, offsetY);
                offsetX = -externalDrawOffset.X;
                drawingResource.MoveMarginClipBounds(offsetX, externalDrawOffset.Y);
                drawingResource.UpdateClipBounds();
            }
            else
            {
                externalDrawOffset = PointF.Empty;
            }
            // ExternalOffset holds the applied offset, or an empty point when no translation was
            // applied.
            drawingResource.External = true;
            drawingResource.ExternalOffset = externalDrawOffset;
        }

        /// <summary>
        /// Closes BeginExternalDraw for the same set. The graphics state and margin clip are
        /// restored only when the recorded offset is non-empty. The patterns are restored in every
        /// case and the external flag is cleared.
        /// </summary>
        public void EndExternalDraw(DrawingResource drawingResource, ExternalDrawEntities item)
        {
            if (!externalDrawOffset.IsEmpty())
            {
                drawingResource.Graphics.Restore(externalGraphicsState);
                drawingResource.RestoreMarginClipBounds();
                drawingResource.UpdateClipBounds();
            }
            drawingResource.Patterns = externalDrawBackupPatterns;
            drawingResource.External = false;
        }
    }
}
