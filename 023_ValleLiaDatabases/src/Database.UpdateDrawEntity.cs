/*
 * Builds and refreshes cached draw data for layouts and viewports from the entities of this
 * database and its external reference databases, and answers layer, opacity and cut-plane queries
 * for the renderer. A database with a nonzero externalID acts as an external reference and sends
 * layer queries to parentDatabase, which keys its tables by that ID. UpdateDrawEntity(entity)
 * drops one entity's stale draw data and either rebuilds it at once or only marks the layout for a
 * later rebuild. The whole-viewport and whole-layout rebuilds run auto hidden lines first, then
 * fill draw entities, clear partial results on failure and reset the dirty flags either way. The
 * scroll and auto-hidden-line methods redraw only the entities that were flagged or queued.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ValleLia.Databases
{
    /// <summary>シーンデータベースのクラスです。</summary>
    public partial class Database
    {
        #region 機能

        #region 図面側実装

        /// <summary>描画レイヤを検索または作成して取得します。</summary>
        public Drawing.DrawLayer GetDrawLayer(uint layerID, Drawing.IDrawingSurface drawingSurface)
        {
            var drawLayer = default(Drawing.DrawLayer);
            var drawLayers = default(Drawing.DrawLayers);

            // A nonzero externalID marks this database as an external reference; its layers go
            // into the surface's ExternalDrawLayers under that ID, so each reference gets a layer
            // collection apart from the host's own DrawLayers.
            if (externalID != 0u)
            {
                // With no external layer table on the surface no layer can be found or made, so
                // callers get null. GC.KeepAlive(this) before each return keeps this instance
                // reachable until the method exits.
                if (drawingSurface.ExternalDrawLayers == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }

                uint key = externalID;
                drawLayers = drawingSurface.ExternalDrawLayers[key];
                // The first request for this external ID creates and registers its collection, so
                // later calls find the same one.
                if (drawLayers == null)
                {
                    drawLayers = new Drawing.DrawLayers();
                    key = externalID;
                    drawingSurface.ExternalDrawLayers.Add(key, drawLayers);
                }
            }
            else
            {
                if (drawingSurface.DrawLayers == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                drawLayers = drawingSurface.DrawLayers;
            }

            // A miss creates the layer, sets its ID and runs ResetDrawLayer against the surface
            // before adding it, so the layer is set up before it becomes visible in the collection
            // and each layerID maps to one DrawLayer per collection.
            drawLayer = drawLayers[layerID];
            if (drawLayer == null)
            {
                drawLayer = new Drawing.DrawLayer();
                drawLayer.ID = layerID;
                ResetDrawLayer(drawLayer, drawingSurface);
                drawLayers.Add(drawLayer);
            }

            GC.KeepAlive(this);
            return drawLayer;
        }
        #endregion

        #region 外部参照側実装

        /// <summary>レイヤの濃淡指定を取得します。</summary>
        public short GetLayerOpacity(uint layerID)
        {
            uint externalID = this.externalID;
            // An external-reference database keeps no opacity of its own; it asks parentDatabase
            // with its externalID, which reads from externalLayerOpacities.
            short opacity = (externalID != 0u ? parentDatabase.GetExternalLayerOpacity(externalID, layerID) : layerOpacities[layerID]);
            GC.KeepAlive(this);
            return opacity;
        }

        /// <summary>外部参照IDを指定してレイヤの濃淡指定を取得します。</summary>
        public short GetExternalLayerOpacity(uint externalID, uint layerID)
        {
            var opacities = externalLayerOpacities.FindOpacities(externalID);
            // When the external ID has no opacity table, the default 100 is returned instead of a
            // per-layer value.
            if (opacities == null)
            {
                GC.KeepAlive(this);
                return 100;
            }

            short opacity = opacities[layerID];
            GC.KeepAlive(this);
            return opacity;
        }
        #endregion

        #region 陰面処理側実装

        /// <summary>切断面指定フラグを取得します。</summary>
        public int GetShadingCutPlaneFlag(uint layerID)
        {
            uint externalID = this.externalID;
            // Same routing as GetLayerOpacity: an external database asks its parent, whose shading
            // document keeps cut planes keyed by external ID.
            if (externalID != 0u)
            {
                int cutPlaneFlag = parentDatabase.GetExternalShadingCutPlaneFlag(externalID, layerID);
                GC.KeepAlive(this);
                return cutPlaneFlag;
            }
            else
            {
                var shadingDocument = this.shadingDocument;

                // Without a shading document no cut plane is set, so the flag is 0.
                if (shadingDocument == null) return 0;
                // External ID 0u selects this database's own layers in the cut-plane table.
                int cutPlaneFlag = shadingDocument.CutPlanes.GetCutPlaneFlag(0u, layerID);
                GC.KeepAlive(this);
                return cutPlaneFlag;
            }
        }

        /// <summary>外部参照IDを指定して切断面指定フラグを取得します。</summary>
        public int GetExternalShadingCutPlaneFlag(uint externalID, uint layerID)
        {
            var shadingDocument = this.shadingDocument;

            if (shadingDocument == null) return 0;
            int cutPlaneFlag = shadingDocument.CutPlanes.GetCutPlaneFlag(externalID, layerID);
            GC.KeepAlive(this);
            return cutPlaneFlag;
        }
        #endregion

        #region 管理側実装

        /// <summary>描画データを更新します。</summary>
        protected void UpdateDrawEntity(DbEntity entity)
        {
            foreach (var layout in layouts.Values)
            {
                // A layout already flagged UpdateDrawEntity will be rebuilt whole later, so
                // per-entity work for it and its viewports is skipped.
                if (!layout.UpdateDrawEntity)
                {
                    uint entityID = entity.id;
                    // The entity's old draw data is removed first, so a rebuild adds a single
                    // fresh entry and a deferred one leaves nothing stale.
                    layout.DrawEntities.Delete(entityID);

                    // A layout already waiting for a by-layer or by-entity rebuild needs nothing
                    // more. An active layout rebuilds the entity now; an inactive one is only
                    // flagged UpdateDrawEntityByEntity to be rebuilt when it is next processed.
                    if (!layout.UpdateDrawEntityByLayer && !layout.UpdateDrawEntityByEntity)
                    {
                        if (layout.IsActive)
                            SetDrawEntityToLayout(layout, entity);
                        else layout.UpdateDrawEntityByEntity = true;
                    }

                    foreach (var viewport in layout.ViewportList.List)
                    {
                        if (!viewport.UpdateDrawEntity)
                        {
                            uint entityID2 = entity.id;
                            viewport.DrawEntities.Delete(entityID2);

                            bool autoHiddenLine = false;
                            // When the viewport uses auto hidden lines (and clipped hidden
                            // entities are not shown and CheckMode is off), the entity is queued
                            // under its ExternalID for hidden-line processing, and the direct
                            // rebuild below is skipped so the hidden-line pass makes its draw
                            // data.
                            if (!viewport.UpdateDrawEntityByLayer && !layout.UpdateDrawEntityByLayer &&
                                viewport.AutoHiddenLine && !Application.StaticSettings.ShowClipHideEntity && !CheckMode)
                            {
                                uint entityID1 = entity.id;
                                viewport.TargetEntityIDsForAutoHiddenLine.Add(entity.ExternalID, entityID1);
                                autoHiddenLine = true;
                            }

                            if (!viewport.UpdateDrawEntityByLayer && !layout.UpdateDrawEntityByLayer &&
                                !layout.UpdateDrawEntityByEntity)
                            {
                                if (layout.IsActive)
                                {
                                    if (!autoHiddenLine) SetDrawEntityToViewport(viewport, entity);
                                }
                                else layout.UpdateDrawEntityByEntity = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>指定されたIDのエンティティの描画データを更新します。</summary>
        public void UpdateDrawEntity(uint entityID)
        {
            var entity = FindEntity(entityID);
            // An unknown ID does nothing.
            if (entity != null) UpdateDrawEntity(entity);
        }

        /// <summary>ビューの描画データを更新します。</summary>
        public void UpdateDrawEntity(Drawing.Viewport viewport, [MarshalAs(UnmanagedType.U1)] bool preprocessing, [MarshalAs(UnmanagedType.U1)] bool recycle, [MarshalAs(UnmanagedType.U1)] bool progress)
        {
            if (viewport == null) return;

            var defaultCursor = Cursor.Current;
            // The wait cursor is shown only with active, unpaused auto hidden lines; the same test
            // restores the saved cursor at the end.
            if (viewport.AutoHiddenLine && !viewport.PauseAutoHiddenLine) Cursor.Current = Application.Cursors["WaitCursor"];

            // debugLevel 0 means no timing, 1 times the whole run, 2 also logs the viewport name,
            // core count and a lap time per phase.
            int debugLevel = 0;
            if (Application.Debug && Application.get_Debug("描画データ作成時間"))
            {
                debugLevel = 1;
                if (Application.get_Debug("描画データ作成時間（詳細）"))
                {
                    debugLevel = 2;
                    Application.Message.Normal(viewport.Name);
                    Application.Message.Normal($"コア数 = {Environment.ProcessorCount}");
                }
                Application.Timekeeper.Start();
            }

            if (progress)
            {
                int count = 0;
                // The progress total counts only entities whose low 8 bits of id equal 1, in this
                // database and every external reference; for ids 0x101, 0x102 and 0x201 the count
                // is 2.
                foreach (var entity in entities.Values) if ((entity.id & 0xFFu) == 1u) count++;
                foreach (ExternalReferenceDatabases.Item reference in externalReferenceDatabases)
                {
                    foreach (var entity in reference.Database.entities.Values) if ((entity.id & 0xFFu) == 1u) count++;
                }

                Application.ProgressBar.Start(false, "描画データの作成", 0, count, 1, Database.EntityPartitionSize);
            }

            // With recycle set the existing draw data is kept and refreshed (as when scrolling
            // starts); otherwise it is cleared first.
            if (!recycle) viewport.ClearDrawEntity();
            // preprocessing brackets the work with BeginBufferingContainerNode and
            // EndBufferingContainerNode; the end call below still runs after a failure because
            // every Exception is caught.
            if (preprocessing) BeginBufferingContainerNode();
            if (debugLevel >= 2) Application.Timekeeper.LapTime("前処理\t", false);

            try
            {
                // Old auto hidden entities are cleared and hidden lines recomputed in Drawing mode
                // before the draw entities are built.
                if (viewport.AutoHiddenLine)
                {
                    viewport.ClearAutoHiddenEntities();
                    document.UpdateAutoHiddenLines(viewport.ID, UpdateAutoHiddenLinesMode.Drawing);
                    if (debugLevel >= 2) Application.Timekeeper.LapTime("自動隠線\t", false);
                }

                SetDrawEntitiesToViewportForParallel(viewport, true, recycle, progress);
                if (debugLevel >= 2) Application.Timekeeper.LapTime("ビュー\t", false);
            }
            catch (Exception exception)
            {
                // On failure both the parallel buffer and the viewport's draw data are cleared so
                // no half-built result stays, and GC.Collect reclaims what the failed run
                // allocated.
                ClearDrawEntityOfBufferForParallel();
                viewport.ClearDrawEntity();
                GC.Collect();

                // In debug mode the error is also shown in a box, with the message and stack trace
                // of each inner exception when an AggregateException gathers several.
                if (Application.Debug)
                {
                    Application.MessageBox.ShowError($"描画データの作成中にエラーが発生しました。\n{exception.Message}");
                    if (exception is AggregateException aggregate)
                    {
                        foreach (var inner in aggregate.InnerExceptions)
                        {
                            Application.Message.Normal(inner.Message);
                            Application.Message.Normal(inner.StackTrace);
                        }
                    } else
                    {
                        Application.Message.Normal(exception.Message);
                        Application.Message.Normal(exception.StackTrace);
                    }
                }

                if (exception is OutOfMemoryException) Application.Message.Error("メモリ不足のため描画できません。");
                else Application.Message.Error($"システムエラーのため描画できません。{"("}{exception.Message}{")"}");
            }

            // Dirty flags and queued hidden-line IDs are reset even after a failure, so the
            // viewport is not rebuilt again until something flags it.
            viewport.UpdateDrawEntity = false;
            viewport.UpdateDrawEntityByLayer = false;
            viewport.UpdateDrawEntityIDsForAutoHiddenLine.Clear();

            if (preprocessing) EndBufferingContainerNode();
            if (progress) Application.ProgressBar.End(true);

            if (debugLevel >= 2) Application.Timekeeper.End("合計\t");
            else if (debugLevel >= 1) Application.Timekeeper.End(viewport.Name + "\t");
            if (viewport.AutoHiddenLine && !viewport.PauseAutoHiddenLine) Cursor.Current = defaultCursor;
            GC.KeepAlive(this);
        }

        /// <summary>ビューの描画データを更新します。</summary>
        public void UpdateDrawEntity(Drawing.Viewport viewport)
        {   UpdateDrawEntity(viewport, true, false, false); }

        /// <summary>図面の描画データを更新します。</summary>
        public void UpdateDrawEntity(Drawing.Layout layout)
        {
            // Unless the debug switch for sequential work is on, the parallel version handles the
            // layout and the code below is not reached.
            if (!Application.get_Debug("並列処理しない"))
            {
                UpdateDrawEntityForParallel(layout);                                // 並列処理
                return;
            }

            if (layout == null) return;

            int debugLevel = 0;
            if (Application.Debug && Application.get_Debug("描画データ作成時間"))
            {
                debugLevel = 1;
                Application.Timekeeper.Start();
            }

            // The sequential total counts all entities here and in every external reference, times
            // the viewport count: 300 own plus 200 external in 3 viewports gives 1500.
            int count = entities.Count;
            foreach (ExternalReferenceDatabases.Item item in externalReferenceDatabases) count += item.Database.entities.Count;
            count *= layout.ViewportList.Count;

            Application.ProgressBar.Start(false, "描画データの作成", 0, count, 1, Database.EntityPartitionSize);
            layout.ClearDrawEntity();

            try
            {
                // Every viewport is filled first, each after its own hidden-line pass, then the
                // layout's own draw entities.
                foreach (Drawing.Viewport viewport in layout.ViewportList.List)
                {
                    if (viewport.AutoHiddenLine)
                    {
                        viewport.ClearAutoHiddenEntities();
                        document.UpdateAutoHiddenLines(viewport.ID, UpdateAutoHiddenLinesMode.Drawing);
                    }

                    SetDrawEntitiesToViewport(viewport, true);
                }
                SetDrawEntitiesToLayout(layout);
            }
            catch (OutOfMemoryException)
            {
                // A failure clears the whole layout's draw data rather than leaving some viewports
                // filled.
                layout.ClearDrawEntity();
                GC.Collect();
                Application.Message.Error("メモリ不足のため描画できません。");
            }
            catch (Exception exception)
            {
                layout.ClearDrawEntity();
                GC.Collect();
                Application.Message.Error($"システムエラーのため描画できません。{"("}{exception.Message}{")"}");
            }

            // Every layout and viewport flag is reset after success or failure, including the
            // frame external reference flag.
            layout.UpdateDrawEntity = false;
            layout.UpdateDrawEntityByLayer = false;
            layout.UpdateDrawEntityByEntity = false;
            layout.UpdateDrawEntityOfFrameExternalReference = false;

            foreach (Drawing.Viewport viewport in layout.ViewportList.List)
            {
                viewport.UpdateDrawEntity = false;
                viewport.UpdateDrawEntityByLayer = false;
                viewport.UpdateDrawEntityIDsForAutoHiddenLine.Clear();
            }

            Application.ProgressBar.End();
            if (debugLevel >= 1) Application.Timekeeper.End(layout.Name + "\t");
            GC.KeepAlive(this);
        }

        /// <summary>図面の描画データを更新します。（並列処理版）</summary>
        public void UpdateDrawEntityForParallel(Drawing.Layout layout)
        {
            if (layout == null) return;

            // In benchmark mode the start time is kept and the elapsed seconds are logged with the
            // layout name at the end.
            bool benchmark = Application.EasterEggs.Benchmark;
            DateTime start = new DateTime();
            if (benchmark) start = DateTime.Now;

            int debugLevel = 0;
            if (Application.Debug && Application.get_Debug("描画データ作成時間"))
            {
                debugLevel = 1;
                if (Application.get_Debug("描画データ作成時間（詳細）"))
                {
                    debugLevel = 2;
                    Application.Message.Normal(layout.Name);
                    Application.Message.Normal($"コア数 = {Environment.ProcessorCount}");
                }
                Application.Timekeeper.Start();
            }

            // Same count as the viewport version, multiplied by the viewport count: 40 matching
            // entities and 3 viewports give a total of 120.
            int count = 0;
            foreach (var entity in entities.Values) if ((entity.id & 0xFFu) == 1u) count++;
            foreach (ExternalReferenceDatabases.Item reference in externalReferenceDatabases)
            {
                foreach (var entity in reference.Database.entities.Values) if ((entity.id & 0xFFu) == 1u) count++;
            }
            count *= layout.ViewportList.Count;
            Application.ProgressBar.Start(false, "描画データの作成", 0, count, 1, Database.EntityPartitionSize);

            layout.ClearDrawEntity();
            // Buffering starts unconditionally here and ends only after the flags are reset,
            // whether or not the build failed.
            BeginBufferingContainerNode();
            if (debugLevel >= 2) Application.Timekeeper.LapTime("前処理\t", false);

            try
            {
                foreach (Drawing.Viewport viewport in layout.ViewportList.List)
                {
                    if (viewport.AutoHiddenLine)
                    {
                        viewport.ClearAutoHiddenEntities();
                        document.UpdateAutoHiddenLines(viewport.ID, UpdateAutoHiddenLinesMode.Drawing);
                        if (debugLevel >= 2) Application.Timekeeper.LapTime($"自動隠線({viewport.Name})\t", false);
                    }

                    // Each viewport is built with preprocessing on, old data discarded and
                    // progress reported; the layout-level entities follow once all viewports are
                    // done.
                    SetDrawEntitiesToViewportForParallel(viewport, true, false, true);
                    if (debugLevel >= 2) Application.Timekeeper.LapTime($"ビュー({viewport.Name})\t", false);
                }
                SetDrawEntitiesToLayoutForParallel(layout, true, false);
                if (debugLevel >= 2) Application.Timekeeper.LapTime("レイアウト\t", false);
            }
            catch (Exception exception)
            {
                ClearDrawEntityOfBufferForParallel();
                layout.ClearDrawEntity();
                GC.Collect();

                if (Application.Debug)
                {
                    Application.MessageBox.ShowError($"描画データの作成中にエラーが発生しました。\n{exception.Message}");
                    if (exception is AggregateException aggregate)
                    {
                        foreach (var inner in aggregate.InnerExceptions)
                        {
                            Application.Message.Normal(inner.Message);
                            Application.Message.Normal(inner.StackTrace);
                        }
                    }
                    else
                    {
                        Application.Message.Normal(exception.Message);
                        Application.Message.Normal(exception.StackTrace);
                    }
                }

                if (exception is OutOfMemoryException) Application.Message.Error("メモリ不足のため描画できません。");
                else
                {
                    // For an AggregateException the inner messages are joined with ", ": two inner
                    // messages A and B give the text "(A, B)".
                    string text = "";
                    if (exception is AggregateException aggregate)
                    {
                        foreach (var inner in aggregate.InnerExceptions)
                        {
                            if (!string.IsNullOrEmpty(text)) text += ", ";
                            text += inner.Message;
                        }
                    }
                    else text = exception.Message;
                    Application.Message.Error($"システムエラーのため描画できません。{"("}{text}{")"}");
                }
            }

            // Flags are reset after success or failure, as in the sequential version.
            layout.UpdateDrawEntity = false;
            layout.UpdateDrawEntityByLayer = false;
            layout.UpdateDrawEntityByEntity = false;
            layout.UpdateDrawEntityOfFrameExternalReference = false;

            foreach (Drawing.Viewport viewport in layout.ViewportList.List)
            {
                viewport.UpdateDrawEntity = false;
                viewport.UpdateDrawEntityByLayer = false;
                viewport.UpdateDrawEntityIDsForAutoHiddenLine.Clear();
            }

            EndBufferingContainerNode();
            Application.ProgressBar.End();
            if (debugLevel >= 2) Application.Timekeeper.End("合計\t");
            else if (debugLevel >= 1) Application.Timekeeper.End(layout.Name + "\t");

            if (benchmark) Application.Message.Normal("{0}：{1:#,##0.#}秒", new object[] { layout.Name, (DateTime.Now - start).TotalSeconds });
            GC.KeepAlive(this);
        }

        /// <summary>図面の外部参照の描画データを更新します。</summary>
        public void UpdateDrawEntityOfFrameExternalReference(Drawing.Layout layout)
        {
            if (layout == null) return;

            try
            {
                // Work is done only when a frame external reference database exists and this
                // layout's ID is registered in ReferenceLayouts; otherwise the layout's external
                // draw data is left as it is.
                if (frameExternalReferenceDatabase != null)
                {
                    uint Key = layout.ID;
                    if (frameExternalReferenceSetting.ReferenceLayouts.ContainsKey(Key))
                    {
                        Key = layout.ID;
                        var externalID = frameExternalReferenceSetting.ReferenceLayouts[Key].ID;
                        // The reference database builds the draw entities in Display mode for this
                        // layout under the registered reference ID.
                        var entities = frameExternalReferenceDatabase.CreateExternalDrawEntities(Drawing.CreateDrawEntityMode.Display, layout, externalID);

                        // Its patterns are passed along with the entities; an empty result clears
                        // the layout's external draw data with nulls and ID 0u.
                        if (entities.Count > 0)
                        {
                            var patterns = frameExternalReferenceDatabase.patterns;
                            layout.SetExternalDrawEntities(entities, patterns, externalID);
                        }
                        else layout.SetExternalDrawEntities(null, null, 0u);
                    }
                }
            }
            catch (OutOfMemoryException)
            {
                GC.Collect();
                Application.Message.Error("メモリ不足のため描画できません。");
            }
            catch (Exception exception)
            {
                GC.Collect();
                Application.Message.Error($"システムエラーのため描画できません。{"("}{exception.Message}{")"}");
            }

            // The flag is cleared even after an error, so a failed update is not retried on its
            // own.
            layout.UpdateDrawEntityOfFrameExternalReference = false;
            GC.KeepAlive(this);
        }

        /// <summary>ビューのスクロールモードを開始します。（オーバーロード）</summary>
        public void StartViewportScroll(Drawing.Viewport viewport, [MarshalAs(UnmanagedType.U1)] bool progress)
        {
            // Only the first call acts; once EnabledScroll is set, later calls do nothing. The
            // rebuild uses recycle, so existing draw data is refreshed instead of cleared, and the
            // layout is then marked for redraw.
            if (!viewport.EnabledScroll)
            {
                viewport.EnabledScroll = true;
                UpdateDrawEntity(viewport, true, true, progress);

                SetRedrawLayout(viewport.LayoutID);
                GC.KeepAlive(this);
            }
        }

        /// <summary>ビューのスクロールモードを開始します。</summary>
        public void StartViewportScroll(Drawing.Viewport viewport) { StartViewportScroll(viewport, true); }

        /// <summary>ビューのスクロール状態を開始します。</summary>
        public void StartViewportScrollMode(uint viewportID)
        {
            var viewport = viewports[viewportID];
            // An unknown viewport ID is ignored.
            if (viewport == null) { GC.KeepAlive(this); return; }

            // EnabledScrollMode is set before scrolling starts; EndViewportScrollMode clears only
            // this flag and leaves EnabledScroll set.
            viewport.EnabledScrollMode = true;
            StartViewportScroll(viewport, true);
        }

        /// <summary>ビューのスクロール状態を解除します。</summary>
        public void EndViewportScrollMode(uint viewportID)
        {
            var viewport = viewports[viewportID];
            if (viewport == null) { GC.KeepAlive(this); return; }

            viewport.EnabledScrollMode = false;
        }

        /// <summary>スクロールモードの時の更新</summary>
        public void UpdateDrawEntityByScroll(Drawing.Viewport viewport)
        {
            // A viewport waiting for a full rebuild is skipped, since that rebuild covers every
            // entity.
            if (viewport == null || viewport.UpdateDrawEntity) return;

            foreach (DbEntity entity in entities.Values)
            {
                // Only entities flagged UpdateDrawEntityInViewportScroll have their draw data
                // replaced; the rest are kept.
                if (entity.UpdateDrawEntityInViewportScroll)
                {
                    uint entityID = entity.id;
                    viewport.DrawEntities.Delete(entityID);
                    SetDrawEntityToViewport(viewport, entity);
                }
            }

            foreach (ExternalReferenceDatabases.Item reference in externalReferenceDatabases)
            {
                foreach (var entity in reference.Database.entities.Values)
                {
                    if (entity.UpdateDrawEntityInViewportScroll)
                    {
                        foreach (var entities in viewport.ExternalDrawEntitiesList)
                        {
                            // The viewport's external draw-entity list is matched to the reference
                            // by setting item ID before the old entry is removed and a new one
                            // created.
                            if (entities.SettingItem.ID == reference.SettingItem.ID)
                            {
                                uint entityID = entity.id;
                                entities.DrawEntities.Delete(entityID);

                                var item = reference.SettingItem;
                                // BeginExternal switches the viewport to the reference's viewport
                                // and settings; the finally block pairs it with EndExternal even
                                // if creation throws.
                                viewport.BeginExternal(reference.Database.viewports[item.ReferenceViewportID], item);
                                try
                                {
                                    var matrix = viewport.ToPaperMatrix;
                                    // The reference's base point is moved to paper space as
                                    // BasePoint × ToPaperMatrix × Scale, then converted with
                                    // op_Implicit into the point passed to
                                    // CreateExternalDrawEntity.
                                    var point = (item.BasePoint * matrix * viewport.Scale).op_Implicit();
                                    var external = CreateExternalDrawEntity(viewport, point, entity);
                                    if (external != null) entities.DrawEntities.Add(external);
                                }
                                finally { viewport.EndExternal(); }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>自動隠線で処理した線などの更新</summary>
        public void UpdateDrawEntityByAutoHiddenLine(Drawing.Viewport viewport)
        {
            // A pending full or by-layer rebuild will redraw everything, so the queued hidden-line
            // IDs are not processed here.
            if (viewport.UpdateDrawEntity || viewport.UpdateDrawEntityByLayer) return;

            int debugLevel = 0;
            if (Application.Debug && Application.get_Debug("描画データ作成時間"))
            {
                debugLevel = 1;
                Application.Timekeeper.Start();
            }

            try
            {
                // Queued IDs are grouped by external ID; key 0u holds this database's own
                // entities, matching how UpdateDrawEntity(entity) queues them under
                // entity.ExternalID.
                if (viewport.UpdateDrawEntityIDsForAutoHiddenLine.ContainsKey(0u))
                {
                    foreach (uint entityID in viewport.UpdateDrawEntityIDsForAutoHiddenLine[0u])
                    {
                        var entity = entities[entityID];
                        // IDs whose entities no longer exist are skipped.
                        if (entity != null) SetDrawEntityToViewport(viewport, entity);
                    }
                }

                foreach (ExternalReferenceDatabases.Item reference in externalReferenceDatabases)
                {
                    uint externalID = reference.Database.externalID;
                    // Each reference with queued IDs rebuilds its own entities, so the lookup runs
                    // in that database's entity table.
                    if (viewport.UpdateDrawEntityIDsForAutoHiddenLine.ContainsKey(externalID))
                        reference.Database.UpdateExternalDrawEntityByAutoHiddenLine(viewport, reference.SettingItem);
                }
            }
            catch (OutOfMemoryException)
            {
                // A failure clears the viewport's draw data rather than keeping a partial update.
                viewport.ClearDrawEntity();
                GC.Collect();
                Application.Message.Error("メモリ不足のため描画できません。");
            }
            catch (Exception exception)
            {
                viewport.ClearDrawEntity();
                GC.Collect();
                Application.Message.Error($"システムエラーのため描画できません。{"("}{exception.Message}{")"}");
            }

            // The queue is emptied after processing, whether or not it succeeded.
            viewport.UpdateDrawEntityIDsForAutoHiddenLine.Clear();
            if (debugLevel >= 1) Application.Timekeeper.End(viewport.Name + "\t");
            GC.KeepAlive(this);
        }

        /// <summary>外部IDを指定して、自動隠線の描画データを更新します</summary>
        public void UpdateExternalDrawEntityByAutoHiddenLine(Drawing.Viewport viewport, Tools.ExternalReferenceSetting.Item ersItem)
        {
            uint externalID = this.externalID;
            // When the viewport has no draw-entity list for this external ID there is nothing to
            // add to.
            var entities = viewport.GetExternalDrawEntities(externalID);
            if (entities == null) { GC.KeepAlive(this); return; }

            // Display mode is set before the external draw entities are created.
            viewport.CreateDrawEntityMode = Drawing.CreateDrawEntityMode.Display;
            var item = ersItem;
            viewport.BeginExternal(viewports[item.ReferenceViewportID], item);
            try
            {
                var matrix = viewport.ToPaperMatrix;
                // The paper-space base point is worked out once and used for every queued entity.
                var point = (item.BasePoint * matrix * viewport.Scale).op_Implicit();

                externalID = this.externalID;
                // The caller checks that the queue holds this external ID before calling, so the
                // lookup finds the list; missing entities are skipped.
                foreach (uint entityID in viewport.UpdateDrawEntityIDsForAutoHiddenLine[externalID])
                {
                    var entity = this.entities[entityID];
                    if (entity != null)
                    {
                        var item2 = CreateExternalDrawEntity(viewport, point, entity);
                        if (item2 != null) entities.Add(item2);
                    }
                }
            }
            finally { viewport.EndExternal(); }

            GC.KeepAlive(this);
        }
        #endregion

        #endregion
    }
}
