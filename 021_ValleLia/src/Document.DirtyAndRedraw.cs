/*
 * Bridges the document to its drawing views and its database. It animates a viewport bar from its
 * current view to a new one, builds sorted rows for a parts table, and maps entities to shading
 * route info templates. Dirty, draw-entity and redraw requests are forwarded to the database or to
 * the drawing panels. Redraw calls given a layout ID go to viewport-bar panels when the ID is a
 * viewport bar ID, and otherwise to child forms and the zoom panel; calls without an ID go to all
 * three. GC.KeepAlive(this) keeps the document reachable until each method's work on its members
 * has finished.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using PointF = System.Drawing.PointF;

namespace ValleLia
{
    public partial class Document : ValleLia.Databases.Document
    {
        // localの定義 /////////////////////////////////////////////////
        /// <summary>
        /// ビューポートバーの回転処理
        /// </summary>
        protected void ViewportBarRotate(int no, ValleLia.Math.View view)
        {
            // Fetch the panel and the shading state once up front. The whole animation then works
            // on this one panel, and the shading flag picks between the per-frame draw-entity path
            // and the cleared-entity path.
            ViewportPanel viewportPanel = viewportPanels[no];
            bool enableShading = ViewportBarIsShading(no);

            // 回転の基準点を決める
            bool windowBaseOn = true;
            // windowBaseOn starts true and is passed by ref, so GetOrbitRotatePoint can switch it
            // off. When it ends false, the window's scale and offset are held fixed, and the panel
            // scrolls to keep the rotate point where it was on screen instead of zooming to a new
            // range.
            ValleLia.Math.Point orbitRotatePoint = GetOrbitRotatePoint(viewportPanel.OrbitOrigin, no, ref windowBaseOn);
            viewportPanel.OrbitRotatePoint = orbitRotatePoint;

            // Hidden-line processing is paused while the view is switched and animated. It is
            // resumed on both exit paths, before the early return and after the loop.
            viewportPanel.Viewport.PauseAutoHiddenLine = true;

            // Capture the start state: view, scale, offset, and where the rotate point falls in
            // window coordinates. Intermediate frames interpolate between this state and the end
            // state.
            ValleLia.Math.View startView = viewportPanel.Viewport.View;
            float startScale = viewportPanel.DrawingPanel.Scale;
            PointF startOffset = viewportPanel.DrawingPanel.Offset;
            PointF rotatePointF = viewportPanel.DrawingPanel.PointToWindowF(viewportPanel.Viewport.PointToPaper(viewportPanel.OrbitRotatePoint));
            float ratio = viewportPanel.DrawingPanel.Ratio;

            // The timer first measures how long UpdateViewportBar takes for the target view. That
            // cost decides whether the animation is skipped.
            DateTime now = System.DateTime.Now;

            viewportPanel.Viewport.View = view;
            database.UpdateViewportBar(no, windowBaseOn, false);

            if (enableShading == false)
            {
                // Animation is skipped when more than 1000 draw entities would be drawn, or when
                // applying the target view took over 0.3 seconds. In that case the panel jumps
                // straight to the new view and repaints once.
                if (viewportPanel.Viewport.GetDrawEntityCount() > 1000 || (System.DateTime.Now - now).TotalSeconds > 0.3)
                {
                    // 再描画範囲の更新
                    if (windowBaseOn == false)
                    {
                        // With the window not as basis, scroll so the rotate point's new paper
                        // position lands back on its old window position.
                        viewportPanel.DrawingPanel.Scroll(System.Drawing.Point.Round(rotatePointF), viewportPanel.Viewport.PointToPaper(viewportPanel.OrbitRotatePoint));
                    }

                    viewportPanel.Viewport.PauseAutoHiddenLine = false;

                    if (viewportPanel.Viewport.AutoHiddenLine == true)
                    {
                        // Once hidden-line processing resumes, rebuild the bar without the window
                        // basis so hidden lines are computed for the final view.
                        database.UpdateViewportBar(no, false, false);
                    }

                    viewportPanel.DrawingPanel.SetRedrawLayout(false);
                    viewportPanel.DrawingPanel.Update();
                    GC.KeepAlive(this);
                    return;
                }
            }
            else
            {
                // In shading mode the draw entities are cleared, and the timer restarts so frame
                // pacing counts from here rather than from the view update.
                viewportPanel.Viewport.ClearDrawEntity();

                // 計測開始
                now = System.DateTime.Now;
            }

            // Record the end state produced by the target view. Then restore the start view and
            // range so the animation begins from where the user was.
            ValleLia.Math.View endView = viewportPanel.Viewport.View;
            float endScale = viewportPanel.DrawingPanel.Scale;
            PointF endOffset = viewportPanel.DrawingPanel.Offset;
            PointF rotateEndPointF = viewportPanel.DrawingPanel.PointToWindowF(viewportPanel.Viewport.PointToPaper(viewportPanel.OrbitRotatePoint));
            viewportPanel.Viewport.View = startView;
            viewportPanel.DrawingPanel.SetDrawRange(startScale, startOffset);

            if (windowBaseOn == false)
            {
                // Without the window basis, scale, offset and rotate point stay at their start
                // values. Every frame then keeps the same zoom and only scrolls.
                endScale = startScale;
                endOffset = startOffset;
                rotateEndPointF = rotatePointF;
            }

            // Grid, floor height lines and base lines are turned off while orbiting and restored
            // on the last frame. This keeps the in-between frames lighter to draw.
            bool enablePartsBldgTable = viewportPanel.Viewport.EnabledGrid;
            bool enablePartsFlootHeightTable = viewportPanel.Viewport.EnabledFloorHeightLine;
            bool enableBaseLine = Application.StaticSettings.ShowViewportBarArchiBaseLine;

            viewportPanel.OrbitStart = true;
            viewportPanel.Viewport.EnabledGrid = false;
            viewportPanel.Viewport.EnabledFloorHeightLine = false;
            Application.StaticSettings.ShowViewportBarArchiBaseLine = false;

            // 回転の回数を求める
            int rotateCount = 1;
            // One frame is planned per 5 units of change, rounded, using the larger of the
            // direction and elevation counts and never fewer than 1. Example: a direction step of
            // 23 gives (int)(4.6+0.5)=5, and an elevation step of 12 gives (int)(2.4+0.5)=2, so
            // rotateCount is 5.
            double directionStep = Angle.Revise(view.Direction - startView.Direction);
            int count1 = (int)(System.Math.Abs(directionStep / 5.0) + 0.5);
            rotateCount = ((count1 > 1) ? count1 : rotateCount);
            double elevationStep = view.Elevation - startView.Elevation;
            int count2 = (int)(System.Math.Abs(elevationStep / 5.0) + 0.5);
            rotateCount = ((count2 > rotateCount) ? count2 : rotateCount);

            // 回転の準備
            bool rotating = true;
            // count is the number of whole 0.03-second ticks elapsed since the timer started. If
            // none has passed, spin until the first tick and start at frame 1. Otherwise start at
            // the elapsed tick count, capped at rotateCount, so slow setups skip early frames.
            int count = (int)((System.DateTime.Now - now).TotalSeconds / 0.03);
            if (count < 1)
            {
                count = 1;
                while ((int)((System.DateTime.Now - now).TotalSeconds / 0.03) < 1) ;
                if (1 > rotateCount)
                {
                    rotating = false;
                }
            }
            else
            {
                count = ((count > rotateCount) ? rotateCount : count);
            }

            while (rotating)
            {
                // Only the last frame with the window basis uses the exact recorded end view and
                // range. Every other frame interpolates, so no rounding drift is left at the end.
                if (count == rotateCount && windowBaseOn == true)
                {
                    // 回転終了
                    viewportPanel.Viewport.View = endView;
                    viewportPanel.DrawingPanel.SetDrawRange(endScale, endOffset);
                }
                else
                {
                    // 回転状態にする
                    double ratio2 = (double)count / (double)rotateCount;
                    ValleLia.Math.View view2 = startView;
                    view2.Elevation = view2.Elevation + (ratio2 * elevationStep);
                    view2.Direction = Angle.Revise(view2.Direction + (ratio2 * directionStep));
                    viewportPanel.Viewport.View = view2;
                    viewportPanel.DrawingPanel.SetDrawRange((float)(((double)endScale - (double)startScale) * ratio2 + (double)startScale), startOffset);

                    {
                        // スクロール
                        PointF lastPoint = viewportPanel.Viewport.PointToPaper(viewportPanel.OrbitRotatePoint);
                        // Interpolate the rotate point's window position from start to end.
                        // Scrolling the point's current paper position there keeps the orbit
                        // centred on it frame by frame.
                        PointF currentPoint = new System.Drawing.PointF((float)(((double)rotateEndPointF.X - (double)rotatePointF.X) * (float)ratio2 + (double)rotatePointF.X), (float)(((double)rotateEndPointF.Y - (double)rotatePointF.Y) * (float)ratio2 + (double)rotatePointF.Y));

                        System.Drawing.Point offset = System.Drawing.Point.Round(currentPoint);
                        viewportPanel.DrawingPanel.Scroll(offset, lastPoint);
                    }
                }
                // On the last frame, clear the orbit flag and put back the grid, floor height line
                // and base line settings saved before the loop, then rebuild the tracker for the
                // panel's layout.
                if (count == rotateCount)
                {
                    // 作図開始位置設定
                    viewportPanel.OrbitStart = false;
                    viewportPanel.Viewport.EnabledGrid = enablePartsBldgTable;
                    viewportPanel.Viewport.EnabledFloorHeightLine = enablePartsFlootHeightTable;
                    Application.StaticSettings.ShowViewportBarArchiBaseLine = enableBaseLine;

                    ReCreateTracker(viewportPanel.Layout.ID);
                }
                if (enableShading == false)
                {
                    // Without shading, draw entities are rebuilt for every frame's view. In
                    // shading mode they stay cleared during the animation.
                    database.UpdateDrawEntity(viewportPanel.Viewport, false, false, false);
                }

                // 更新
                viewportPanel.DrawingPanel.SetRedrawLayout(false);
                // Update paints the panel at once, so each frame is visible before the next view
                // is set.
                viewportPanel.DrawingPanel.Update();

                if (count == rotateCount)
                {
                    break;
                }

                // 回転継続
                int count4 = (int)((System.DateTime.Now - now).TotalSeconds / 0.03);
                if (count4 <= count)
                {
                    // 進み過ぎ
                    count = count + 1;
                    while ((int)((System.DateTime.Now - now).TotalSeconds / 0.03) < count) ;
                }
                else
                {
                    // 遅れている
                    if (count4 > rotateCount)
                    {
                        count = rotateCount;
                    }
                    else
                    {
                        count = count4;
                    }
                }
                // 最終回転
                if (count > rotateCount)
                {
                    break;
                }
            }

            viewportPanel.Viewport.PauseAutoHiddenLine = false;

            // After the animation, a final rebuild is needed when hidden lines are automatic or
            // shading is on, because neither was produced during the frames.
            if (viewportPanel.Viewport.AutoHiddenLine == true || enableShading == true)
            {
                database.UpdateViewportBar(no, false, false);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// The bool is marshalled as a one-byte value for callers across the interop boundary.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool ViewportBarIsShading(int no)
        {
            bool result = database.IsEnableShadingDocumentOfViewportBar(no);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 部材表用の情報を取得
        /// </summary>
        protected List<PartsOutlineItem> GetPartsOutlineItems()
        {
            // Collects one row per facility that has a Parts.PartsCode property, across the host
            // database and every external reference. Each row carries a Path string whose ordinal
            // order sorts rows by sub code, floor, X base line and offset, then Y base line and
            // offset.
            List<PartsOutlineItem> result = new List<PartsOutlineItem>();

            // 部材情報
            Dictionary<uint, DbEntities> entities = new Dictionary<uint, DbEntities>();
            // Key 0 holds the host database's matches. Each external reference adds its matches
            // under its setting item ID, so rows can later be traced back to their source.
            entities[0] = Database.FindEntities(new FindEntitiesCallback(FilterEntityWithPartsCode_Callback));
            for (int no = 0; no < Database.ExternalReferenceDatabases.Count; no++)
            {
                ExternalReferenceDatabases.Item item = Database.ExternalReferenceDatabases[no];
                Database database = item.Database;
                uint sourceID = item.SettingItem.ID;
                entities[sourceID] = database.FindEntities(new FindEntitiesCallback(FilterEntityWithPartsCode_Callback));
            }

            // ビルディングテーブルのX位置の並び順番用のテーブル
            List<ArchiBaseLineList.Item> itemsX = new List<ArchiBaseLineList.Item>();
            // X base lines from list 0 are sorted, and each name is mapped to its sorted index.
            // The index, not the name, goes into the path, so rows follow base line order rather
            // than alphabetical order.
            for (int no = 0; no < database.get_ArchiBaseLineList(0).CountX; no++)
            {
                itemsX.Add(database.get_ArchiBaseLineList(0).get_ItemX(no));
            }
            itemsX.Sort(new ArchiBaseLineList.ItemComparer(false));

            Dictionary<string, int> baseLineXs = new Dictionary<string, int>();
            // The empty name maps to 0, so a position reported without a base line name still
            // resolves to an index instead of failing the dictionary lookup.
            baseLineXs[""] = 0;
            for (int no = 0; no < itemsX.Count; no++)
            {
                baseLineXs[itemsX[no].Name] = no;
            }

            // ビルディングテーブルのY位置の並び順番用のテーブル
            List<ArchiBaseLineList.Item> itemsY = new List<ArchiBaseLineList.Item>();
            // The same ordering table is built for the Y base lines, with the comparer given true
            // instead of false.
            for (int no = 0; no < database.get_ArchiBaseLineList(0).CountY; no++)
            {
                itemsY.Add(database.get_ArchiBaseLineList(0).get_ItemY(no));
            }
            itemsY.Sort(new ArchiBaseLineList.ItemComparer(true));

            Dictionary<string, int> baseLineYs = new Dictionary<string, int>();
            baseLineYs[""] = 0;
            for (int no = 0; no < itemsY.Count; no++)
            {
                baseLineYs[itemsY[no].Name] = no;
            }

            // 集計処理
            foreach (uint sourceID in entities.Keys)
            {
                foreach (DbEntity entity in entities[sourceID].Values)
                {
                    FacilityEntity facility = entity as FacilityEntity;
                    if (facility != null)
                    {
                        System.Collections.Specialized.StringCollection propertyIDs = facility.GetPropertyIDs();
                        // Only facilities exposing the parts code property become rows. Other
                        // entities returned by the filter are skipped.
                        if (propertyIDs != null && propertyIDs.Contains("Parts.PartsCode"))
                        {
                            // 並び順
                            string text;
                            // Rows with a sub code start with "0" and rows without one start with
                            // "1", so rows that have a sub code sort first.
                            if (!string.IsNullOrEmpty(facility.PartsSubCode))
                            {
                                text = "0\\" + facility.PartsSubCode;
                            }
                            else
                            {
                                text = "1";
                            }

                            // A floor known to the floor height setting adds its order index as
                            // four digits, for example order 3 gives "\0003". An unknown floor
                            // adds "\A" plus its name, which sorts after any digits in ordinal
                            // order.
                            if (!FloorHeightSetting.Contains(facility.BaseFloorName))
                            {
                                text += @"\A" + facility.BaseFloorName;
                            }
                            else
                            {
                                int order = FloorHeightSetting.GetOrderIndex(facility.BaseFloorName);
                                text += @"\" + order.ToString("0000");
                            }

                            ValleLia.Math.Point basePoint = facility.BasePoint;
                            // External entities are shifted by their reference's base point, so
                            // their base line positions are measured in the host's base line grid.
                            if (facility.ExternalID != 0)
                            {
                                ExternalReferenceSetting.Item item = Database.ExternalReferenceDatabases.Find(facility.ExternalID).SettingItem;
                                basePoint += item.BasePoint;
                            }

                            // The position texts are indexed as follows: element 0 is the base
                            // line name, element 1 is the sign, and element 2 is the magnitude.
                            // The name is turned into its sorted index, and the signed value is
                            // offset by 1000000000 and padded to ten digits.
                            string[] xs = database.get_ArchiBaseLineList(0).GetXPositionTexts(basePoint, 100.0);
                            text += @"\" + baseLineXs[xs[0]];
                            int valueX = StringConvert.ToInt32(xs[2]);
                            if (xs[1] == "-")
                            {
                                valueX = -valueX;
                            }
                            // The offset keeps negative values sorting before positive ones as
                            // strings. For example, -100 becomes "0999999900" and 450 becomes
                            // "1000000450".
                            text += @"\" + (valueX + 1000000000).ToString("0000000000");

                            // The Y part is built the same way as X. A full example path is
                            // "0\P1\0003\2\1000000450\0\0999999900".
                            string[] ys = database.get_ArchiBaseLineList(0).GetYPositionTexts(basePoint, 100.0);
                            text += @"\" + baseLineYs[ys[0]];
                            int valueY = StringConvert.ToInt32(ys[2]);
                            if (ys[1] == "-")
                            {
                                valueY = -valueY;
                            }
                            text += @"\" + (valueY + 1000000000).ToString("0000000000");

                            // 表示名
                            string roomName = facility.GetPropertyText("Zone.DependZoneProperty_" + "___ROOM___");

                            // 部材表データ
                            PartsOutlineItem item2 = new PartsOutlineItem();
                            {
                                item2.ExternalID = facility.ExternalID;
                                item2.EntityID = facility.ID;

                                item2.Path = text;

                                // The display name joins floor, room and the X and Y position
                                // texts with " , ". The name, sign and magnitude are written back
                                // to back, as in a name followed by +450.
                                item2.Name = facility.BaseFloorName + " , " + roomName + " , " + xs[0] + xs[1] + xs[2] + " , " + ys[0] + ys[1] + ys[2];
                                item2.BaseFloorName = facility.BaseFloorName;
                                // Sub code and room name are stored as string.Empty rather than
                                // null when missing.
                                if (!string.IsNullOrEmpty(facility.PartsSubCode))
                                {
                                    item2.PartsSubCode = facility.PartsSubCode;
                                }
                                else
                                {
                                    item2.PartsSubCode = string.Empty;
                                }
                                if (!string.IsNullOrEmpty(roomName))
                                {
                                    item2.RoomName = roomName;
                                }
                                else
                                {
                                    item2.RoomName = string.Empty;
                                }

                                // Height is formatted with "g2". Non-negative values get an
                                // explicit "+" so both signs show, for example "+300" and "-150".
                                string formatText = facility.GetPropertyText("Route.Height", "g2");
                                if (StringConvert.ToDouble(formatText) < 0)
                                {
                                    item2.HeightFromBaseFloor = formatText;
                                }
                                else
                                {
                                    item2.HeightFromBaseFloor = "+" + formatText;
                                }
                            }

                            result.Add(item2);
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool FilterEntityWithPartsCode_Callback(DbEntity entity)
        {
            // Only parts entities whose parts code is enabled pass the filter. Any other entity
            // type is rejected.
            PartsEntity part = entity as PartsEntity;
            if (part == null)
            {
                return false;
            }

            bool result = part.EnablePartsCode;
            GC.KeepAlive(this);
            return result;
        }

        public override string ToString()
        {
            return Name;
        }

        public override void SetDirty()
        {
            // Each dirty variant below forwards to the database. Aside from this one, each passes
            // a single true flag to SetDirty, in a different position, to mark one kind of data as
            // stale.
            database.SetDirty();
            GC.KeepAlive(this);
        }

        public override void SetDirtyOfShadingScene()
        {
            // Only the fourth flag is set here, marking the shading scene.
            database.SetDirty(false, false, false, true, false);
            GC.KeepAlive(this);
        }

        public override void SetDirtyOfShadingMovie()
        {
            // Only the third flag is set here, marking the shading movie.
            database.SetDirty(false, false, true, false, false);
            GC.KeepAlive(this);
        }

        public override void SetDirtyOfCalculations()
        {
            // Only the fifth flag is set here, marking calculations.
            this.database.SetDirty(false, false, false, false, true);
            GC.KeepAlive(this);
        }

        public override string GetPropertyText(uint externalID, ValleLia.Tools.PropertyInfo info, string formatName, string value)
        {
            // External ID 0 means the host database; any other ID is looked up among the external
            // references. An unknown external ID yields an empty string rather than reaching the
            // property command.
            Database database = null;
            if (externalID == 0)
            {
                database = this.database;
            }
            else
            {
                ExternalReferenceDatabases.Item item = this.database.ExternalReferenceDatabases.Find(externalID);
                if (item != null)
                {
                    database = item.Database;
                }
            }

            if (database == null)
            {
                GC.KeepAlive(this);
                return String.Empty;
            }

            string result = propertyCommand.GetPropertyText(database, info, formatName, value);
            GC.KeepAlive(this);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetShadingRouteInfomationText(uint externalID, uint entityID, ref string text)
        {
            // Returns false and leaves text untouched when the entity cannot be found. Otherwise
            // it always fills text and returns true.
            DbEntity entity = this.database.FindEntity(externalID, entityID);
            if (entity == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // The fallback template links to the entity's layer name. Any entity whose type maps
            // to something other than "None" uses the settings template under
            // Shading.MarkupRouteInfo plus its type name instead, which defaults to a link to the
            // formatted size.
            string defaultValue = "{#Link#}:{#EntityID/#}:Common.LayerName:a:" + "レイヤー" + "{#/Link#}";

            string sizeName = GetShadingRouteInfomationType(entity);
            if (sizeName != "None")
            {
                defaultValue = Application.Settings.GetString("Shading.MarkupRouteInfo." + sizeName, "{#Link#}:{#EntityID/#}:FormatedString.FormatedSize:a:" + "サイズ" + "{#/Link#}");
            }
            text = entity.GetPropertyTextForShadingRouteInfomation(defaultValue);
            GC.KeepAlive(this);
            return true;
        }

        public string GetShadingRouteInfomationType(ValleLia.Databases.DbEntity entity)
        {
            ValleLia.Tools.EntityInfo.CategoryTypes entityCategoryType = entity.EntityCategoryType;
            string entityType = entity.EntityType;

            // Maps an entity to a route info type name by its category and type string. Categories
            // not handled by the switch, and listed types with no match, stay "None", which makes
            // the caller fall back to the layer-name template.
            string result = "None";

            switch (entityCategoryType)
            {
                case EntityInfo.CategoryTypes.Architecture:
                    {
                        // In the architecture category, only entities that implement IBeamNumber
                        // with the beam number enabled are treated as beams.
                        IBeamNumber ibeam = entity as IBeamNumber;
                        if (ibeam != null && ibeam.EnableBeamNumber == true)
                        {
                            result = "Beam";
                        }
                    }
                    break;
                case EntityInfo.CategoryTypes.Machine:
                    result = "Machine";
                    break;
                case EntityInfo.CategoryTypes.Mass:
                    if (entity.EntityType == "Architecture.ABeam.ABeam")
                    {
                        result = "Beam";
                    }
                    else if (entity.EntityType == "Architecture.APillar.APillar")
                    {
                        result = "Pillar";
                    }
                    else if (entity.EntityType == "Architecture.AWall.AWall")
                    {
                        result = "Wall";
                    }
                    else if (entity.EntityType == "Architecture.AFloor.AFloor")
                    {
                        result = "Floor";
                    }
                    else if (entity.EntityType == "Architecture.AFooting.AFooting")
                    {
                        result = "Footing";
                    }
                    else if (entity.EntityType == "Architecture.ACeiling.ACeiling")
                    {
                        result = "Ceiling";
                    }
                    else if (entity.EntityType == "Architecture.ARoof.ARoof")
                    {
                        result = "Roof";
                    }
                    else if (entity.EntityType == "Facility.Machine.Accessdoor")
                    {
                        result = "Machine";
                    }
                    else if (entity.EntityType.StartsWith("Architecture.LightGaugeSteel"))
                    {
                        result = "Machine";
                    }
                    break;
                case EntityInfo.CategoryTypes.Sleeve:
                    if (entity.EntityType == "Architecture.SleeveCylinder.SleeveCylinder")
                    {
                        result = "Sleeve";
                    }
                    else if (entity.EntityType == "Architecture.SleeveCube.SleeveCube")
                    {
                        result = "Sleeve";
                    }
                    break;
                // Straight pipe types map to "Pipe"; every other pipe-category type falls through
                // to "PipeJoint".
                case EntityInfo.CategoryTypes.FacilityPipe:
                    if (entityType == @"Facility.Pipe.Pipe") result = "Pipe";
                    else if (entityType == @"Facility.Pipe.RefrigerantPipe") result = "Pipe";
                    else if (entityType == @"Facility.Pipe.FlexiblePipe") result = "Pipe";
                    else if (entityType == @"Facility.SingleLine.SinglePipe") result = "Pipe";
                    else result = "PipeJoint";
                    break;
                case EntityInfo.CategoryTypes.FacilityDuct:
                    if (entityType == @"Facility.Duct.Duct") result = "Duct";
                    else if (entityType == @"Facility.Pipe.PipeDuct") result = "Spiral";
                    else if (entityType == @"Facility.Pipe.SpiralDuct") result = "Spiral";
                    else if (entityType == @"Facility.Pipe.CircleDuct") result = "Circle";
                    else if (entityType == @"Facility.Pipe.FlexibleDuct") result = "Spiral";
                    else if (entityType == @"Facility.Duct.Neck") result = "None";
                    else if (entityType == @"Facility.Pipe.Neck") result = "None";
                    else result = "DuctJoint";
                    break;
                case EntityInfo.CategoryTypes.FacilityMachine:
                    // The IsInstanceOfType check matches MaintenanceSpaceBase and any subclass of
                    // it. All other facility machines map to "Machine".
                    if (typeof(MaintenanceSpaceBase).IsInstanceOfType(entity))
                    {
                        result = "MaintenanceSpace";
                    }
                    else
                    {
                        result = "Machine";
                    }
                    break;
                case EntityInfo.CategoryTypes.FacilitySingle:
                    // Rack-like types map to "ElDuct", electrical pipe maps to "ElPipe", and the
                    // rest map to "ElJoint".
                    if (entityType == @"Facility.ElRack.Rack") result = "ElDuct";
                    else if (entityType == @"Facility.ElRack.Duct") result = "ElDuct";
                    else if (entityType == @"Facility.ElRack.Laceway") result = "ElDuct";
                    else if (entityType == @"Facility.ElRack.Busduct") result = "ElDuct";
                    else if (entityType == @"Facility.Pipe.ElPipe") result = "ElPipe";
                    else result = "ElJoint";
                    break;
            }

            GC.KeepAlive(this);
            return result;
        }

        public override void OptionSettingsReflected(ValleLia.Tools.StringCollection checkedIDs)
        {
            // The field is copied to a local so the null check and the call use the same command.
            // Nothing is forwarded when no command is active.
            Command command = activeCommand;
            if (command != null)
            {
                command.OptionSettingsReflected(checkedIDs);
            }
            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsDisableExternalPropertyCommand()
        {
            // The external property command is disabled if either the active command or the inner
            // command returned by Peek reports it. With neither present the result is false.
            Command command = activeCommand;
            if (command != null)
            {
                if (command.IsDisableExternalPropertyCommand())
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            if (innerCommands.Count > 0)
            {
                if (innerCommands.Peek().IsDisableExternalPropertyCommand())
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            return false;
        }

        public override void RefreshUpdateDrawEntity(uint layoutID)
        {
            database.RefreshUpdateDrawEntity(layoutID);
            GC.KeepAlive(this);
        }

        public override void SetUpdateDrawEntity(uint layoutID)
        {
            database.SetUpdateDrawEntity(layoutID);
            GC.KeepAlive(this);
        }

        public override void SetUpdateDrawEntity()
        {
            database.SetUpdateDrawEntity();
            GC.KeepAlive(this);
        }

        public override void SetRedrawLayout(uint layoutID)
        {
            // Layout IDs that belong to viewport bars are only matched against viewport panels.
            // Any other ID is matched against child forms and the zoom panel, and every panel
            // whose layout ID matches is marked.
            if (Layout.IsViewportBarID((int)layoutID))
            {
                ViewportPanel[] panels = viewportPanels;
                for (int no = 0; no < panels.Length; no++)
                {
                    ViewportPanel panel = panels[no];

                    if (panel.DrawingPanel.LayoutID == layoutID)
                    {
                        panel.DrawingPanel.SetRedrawLayout(false);
                    }
                }
            }
            else
            {
                // 子フォームの更新
                foreach (ChildForm childForm in childForms)
                {
                    if (childForm.DrawingPanel.LayoutID == layoutID)
                    {
                        childForm.DrawingPanel.SetRedrawLayout(false);
                    }
                }

                if (zoomPanel.DrawingPanel.LayoutID == layoutID)
                {
                    zoomPanel.DrawingPanel.SetRedrawLayout(false);
                }
            }

            GC.KeepAlive(this);
        }

        public override void SetRedrawLayout()
        {
            // 子フォームの更新
            foreach (ChildForm childForm in childForms)
            {
                // Marks every child form, every viewport bar panel and the zoom panel for layout
                // redraw, whatever layout each one shows.
                childForm.DrawingPanel.SetRedrawLayout(false);
            }

            {
                // ビューポートバーの更新
                ViewportPanel[] panels = viewportPanels;
                for (int no = 0; no < panels.Length; no++)
                {
                    panels[no].DrawingPanel.SetRedrawLayout(false);
                }
            }

            zoomPanel.DrawingPanel.SetRedrawLayout(false);
            GC.KeepAlive(this);
        }

        public override void SetRedrawSelect(uint layoutID)
        {
            if (Layout.IsViewportBarID((int)layoutID))
            {
                ViewportPanel[] panels = viewportPanels;
                for (int no = 0; no < panels.Length; no++)
                {
                    ViewportPanel panel = panels[no];

                    if (panel.DrawingPanel.LayoutID == layoutID)
                    {
                        panel.DrawingPanel.SetRedrawSelect();
                    }
                }
            }
            else
            {
                // 子フォームの更新
                foreach (ChildForm childForm in childForms)
                {
                    if (childForm.DrawingPanel.LayoutID == layoutID)
                    {
                        childForm.DrawingPanel.SetRedrawSelect();
                    }
                }

                if (zoomPanel.DrawingPanel.LayoutID == layoutID)
                {
                    zoomPanel.DrawingPanel.SetRedrawSelect();
                }
            }

            GC.KeepAlive(this);
        }

        public override void SetRedrawSelect()
        {
            // 子フォームの更新
            foreach (ChildForm childForm in childForms)
            {
                // Selection redraw reaches all panels the same way as layout redraw.
                childForm.DrawingPanel.SetRedrawSelect();
            }

            {
                // ビューポートバーの更新
                ViewportPanel[] panels = viewportPanels;
                for (int no = 0; no < panels.Length; no++)
                {
                    panels[no].DrawingPanel.SetRedrawSelect();
                }
            }

            zoomPanel.DrawingPanel.SetRedrawSelect();

            // 選択優先なら
            if (Application.ShadingSettings.SelectMode == true && this.Database.ShadingDocument != null)
            {
                Database.ShadingDocument.ResetHighlightOfShadingEntitiesBuffer();
                this.MainForm.ShadingForm.InvalidateAndRedraw(true);
            }
            GC.KeepAlive(this);
        }

        public override void SetRedrawRubber(uint layoutID)
        {
            // Rubber-band redraw follows the same layout-ID routing as layout redraw.
            if (Layout.IsViewportBarID((int)layoutID))
            {
                ViewportPanel[] panels = viewportPanels;
                for (int no = 0; no < panels.Length; no++)
                {
                    ViewportPanel panel = panels[no];

                    if (panel.DrawingPanel.LayoutID == layoutID)
                    {
                        panel.DrawingPanel.SetRedrawRubber();
                    }
                }
            }
            else
            {
                // 子フォームの更新
                foreach (ChildForm childForm in childForms)
                {
                    if (childForm.DrawingPanel.LayoutID == layoutID)
                    {
                        childForm.DrawingPanel.SetRedrawRubber();
                    }
                }

                if (zoomPanel.DrawingPanel.LayoutID == layoutID)
                {
                    zoomPanel.DrawingPanel.SetRedrawRubber();
                }
            }

            GC.KeepAlive(this);
        }

        public override void SetRedrawRubber()
        {
            // 子フォームの更新
            foreach (ChildForm childForm in childForms)
            {
                // Marks rubber-band redraw on every child form, viewport bar panel and the zoom
                // panel.
                childForm.DrawingPanel.SetRedrawRubber();
            }

            {
                // ビューポートバーの更新
                ViewportPanel[] panels = viewportPanels;
                for (int no = 0; no < panels.Length; no++)
                {
                    panels[no].DrawingPanel.SetRedrawRubber();
                }
            }

            zoomPanel.DrawingPanel.SetRedrawRubber();
            GC.KeepAlive(this);
        }

        public override void SetRedrawWindow(uint layoutID)
        {
            // Window redraw uses the same routing: viewport bar IDs go to viewport panels, and
            // other IDs go to child forms and the zoom panel.
            if (Layout.IsViewportBarID((int)layoutID))
            {
                ViewportPanel[] panels = viewportPanels;
                for (int no = 0; no < panels.Length; no++)
                {
                    ViewportPanel panel = panels[no];

                    if (panel.DrawingPanel.LayoutID == layoutID)
                    {
                        panel.DrawingPanel.SetRedrawWindow();
                    }
                }
            }
            else
            {
                // 子フォームの更新
                foreach (ChildForm childForm in childForms)
                {
                    if (childForm.DrawingPanel.LayoutID == layoutID)
                    {
                        childForm.DrawingPanel.SetRedrawWindow();
                    }
                }

                if (zoomPanel.DrawingPanel.LayoutID == layoutID)
                {
                    zoomPanel.DrawingPanel.SetRedrawWindow();
                }
            }

            GC.KeepAlive(this);
        }

        public override void SetRedrawWindow()
        {
            // 子フォームの更新
            foreach (ChildForm childForm in childForms)
            {
                // Marks window redraw on every child form, viewport bar panel and the zoom panel.
                childForm.DrawingPanel.SetRedrawWindow();
            }

            {
                // ビューポートバーの更新
                ViewportPanel[] panels = viewportPanels;
                for (int no = 0; no < panels.Length; no++)
                {
                    panels[no].DrawingPanel.SetRedrawWindow();
                }
            }

            zoomPanel.DrawingPanel.SetRedrawWindow();
            GC.KeepAlive(this);
        }

        public override void RedrawShading()
        {
            // Shading is redrawn only when this document is the main form's active document. For
            // any other document the call does nothing.
            if (this.MainForm.ActiveDocument == this)
            {
                this.MainForm.RedrawShading();
            }

            GC.KeepAlive(this);
        }

        public override void UpdateShadingEntity()
        {
            // The shading entity update is forwarded straight to the database.
            this.database.UpdateShadingEntity();
            GC.KeepAlive(this);
        }
    }
}
