/*
 * Rebuilds the draw entities that a layout and its viewports display, from this database's
 * entities and from each external reference database, driven by per-viewport and per-layout update
 * flags that are reset once processed. UpdateDrawEntityByLayer is the entry point: unless a debug
 * switch selects its sequential body, it hands off to the parallel version. The parallel version
 * wraps its work in BeginBufferingContainerNode/EndBufferingContainerNode and refreshes auto
 * hidden lines before filling each viewport. The layers-panel overloads redraw only the given
 * layer IDs when layers are shown or hidden, and the two thumbnail methods rebuild with
 * layout.LayerThumbnail held true. UpdateDrawLayer resets existing draw layers, optionally
 * dropping entities, before entities are re-added, while AddDrawLayer requests draw layers that
 * are missing. In the rebuild methods, failures are caught and reported through
 * Application.Message instead of propagating.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using Cursors = System.Windows.Forms.Cursors;
namespace ValleLia.Databases
{
    public partial class Database
    {
        /// <summary>
        /// 描画オブジェクトを作成（レイヤバイ）
        /// </summary>
        /// <param name="layout">レイアウト</param>
        public void UpdateDrawEntityByLayer(Layout layout)
        {
            // The sequential body below runs only when the debug switch named here is on.
            // Otherwise all work goes to UpdateDrawEntityByLayerForParallel and this method
            // returns at once, so the null check that follows guards only the sequential path; the
            // parallel method checks null itself.
            if (!Application.get_Debug("並列処理しない"))
            {
                UpdateDrawEntityByLayerForParallel(layout);
                return;
            }

            if (layout == null)
                return;

            // s records whether Timekeeper.Start ran (1), so the matching Timekeeper.End at the
            // end runs only in that case; it stays 0 when debug mode or the timing switch is off.
            int s = 0;
            if (Application.Debug && Application.get_Debug("描画データ作成時間"))
            {
                s = 1;
                Application.Timekeeper.Start();
            }

            // c counts this database's entities and cc the entities across all external reference
            // databases; together they size the progress bar.
            int c = entities.Count;
            int cc = 0;
            ExternalReferenceDatabases.Item refDatabase;
            // The enumerator is walked by hand and disposed in finally when it implements
            // IDisposable, matching what a foreach over a non-generic IEnumerable does.
            IEnumerator i = externalReferenceDatabases.GetEnumerator();
            try
            {
                while (i.MoveNext())
                {
                    refDatabase = (ExternalReferenceDatabases.Item)i.Current;
                    cc += refDatabase.Database.entities.Count;
                }
            }
            finally
            {
                if (i is IDisposable d)
                    d.Dispose();
            }

            // fc is the progress bar maximum: each viewport flagged for a full or layer rebuild
            // adds cc + c, e.g. 2 flagged viewports with c = 100 and cc = 50 give 300.
            int fc = 0;
            foreach (Viewport vp in layout.ViewportList.List)
            {
                if (vp.UpdateDrawEntity || vp.UpdateDrawEntityByLayer)
                {
                    fc += cc + c;
                }
            }
            // When the layout itself is flagged, every viewport is rebuilt below, so the sum is
            // replaced: 3 viewports, c = 100 and cc = 50 give 3 * 150 + 100 = 550, the extra c
            // covering the layout's own entity pass.
            if (layout.UpdateDrawEntityByLayer || layout.UpdateDrawEntityByEntity)
            {
                fc = layout.ViewportList.Count * (cc + c) + c;
            }
            Application.ProgressBar.Start(false, "描画データの再作成", 0, fc, 1, EntityPartitionSize);

            try
            {
                foreach (Viewport vp in layout.ViewportList.List)
                {
                    // Read before the flags are reset at the end of this iteration. A viewport
                    // with UpdateDrawEntity set is cleared completely before refilling, while one
                    // rebuilt only because of layer or layout flags keeps its existing draw
                    // entities.
                    bool deleteingDrawEntity = vp.UpdateDrawEntity;
                    // A viewport is rebuilt if it is flagged itself or if the layout is flagged
                    // for a layer or entity update; viewports that are skipped still have their
                    // flags reset below.
                    if (deleteingDrawEntity || vp.UpdateDrawEntityByLayer || layout.UpdateDrawEntityByLayer || layout.UpdateDrawEntityByEntity)
                    {
                        if (deleteingDrawEntity)
                        {
                            vp.ClearDrawEntity();
                        }

                        // Draw layers are reset, with DeleteInUpdateDrawLayer applied to the draw
                        // entities, in every case except a layout entity-only update, where the
                        // existing layers are reused.
                        if (vp.UpdateDrawEntity || vp.UpdateDrawEntityByLayer || layout.UpdateDrawEntityByLayer)
                        {
                            UpdateDrawLayer(vp, true);
                        }

                        // Each local entity is offered to the viewport and advances the progress
                        // bar by one step; the external reference work below does not step it.
                        foreach (DbEntity entity in entities.Values)
                        {
                            SetDrawEntityToViewport(vp, entity);
                            Application.ProgressBar.PerformStep();
                        }

                        IEnumerator j = externalReferenceDatabases.GetEnumerator();
                        try
                        {
                            while (j.MoveNext())
                            {
                                refDatabase = (ExternalReferenceDatabases.Item)j.Current;
                                uint id = refDatabase.Database.externalID;
                                // The viewport's current collection for this external database is
                                // passed to CreateExternalDrawEntities. A non-empty result is
                                // added under the reference's setting item, and an empty one
                                // removes that entry, so a reference with nothing to draw keeps no
                                // old collection.
                                DrawEntities externalCollection = vp.GetExternalDrawEntities(id);
                                DrawEntities drawCollection = refDatabase.Database.CreateExternalDrawEntities(CreateDrawEntityMode.Draw, vp, refDatabase.SettingItem, true, externalCollection);
                                if (drawCollection.Count > 0)
                                {
                                    PatternsEx ptns = refDatabase.Database.patterns;
                                    vp.AddExternalDrawEntities(refDatabase.SettingItem, drawCollection, ptns);
                                }
                                else
                                {
                                    vp.RemoveExternalDrawEntities(refDatabase.SettingItem.ID);
                                }
                            }
                        }
                        finally
                        {
                            if (j is IDisposable d)
                                d.Dispose();
                        }

                        // External collections are reordered by externalReferenceSetting only
                        // after every reference has been added or removed.
                        vp.SortExternalDrawEntities(externalReferenceSetting);
                    }

                    // These resets run for every viewport, rebuilt or not, but only while no
                    // exception has left the try; after a failure, the flags of later viewports
                    // and of the layout stay set.
                    vp.UpdateDrawEntity = false;
                    vp.UpdateDrawEntityByLayer = false;
                    vp.UpdateDrawEntityIDsForAutoHiddenLine.Clear();
                }

                // The layout's own draw entities are rebuilt after all viewports, with its draw
                // layers reset only for a layer update. Only local entities are added here;
                // external references are not touched.
                if (layout.UpdateDrawEntityByLayer || layout.UpdateDrawEntityByEntity)
                {
                    if (layout.UpdateDrawEntityByLayer)
                    {
                        UpdateDrawLayer(layout, true);
                    }

                    foreach (DbEntity entity in entities.Values)
                    {
                        SetDrawEntityToLayout(layout, entity);
                        Application.ProgressBar.PerformStep();
                    }
                }

                layout.UpdateDrawEntityByLayer = false;
                layout.UpdateDrawEntityByEntity = false;
            }
            catch (OutOfMemoryException)
            {
                // On failure the whole layout's draw entities are cleared and a collection is
                // forced, so nothing half built stays in place, and the error is shown to the user
                // instead of being rethrown.
                layout.ClearDrawEntity();
                GC.Collect();
                Application.Message.Error("メモリ不足のため描画できません。");
            }
            catch (Exception e)
            {
                layout.ClearDrawEntity();
                GC.Collect();
                Application.Message.Error("システムエラーのため描画できません。" + "(" + e.Message + ")");
            }
            // Reached after success and after a caught failure alike, because both catch blocks
            // swallow the exception.
            Application.ProgressBar.End();

            if (s >= 1)
            {
                Application.Timekeeper.End(layout.Name + " " + "\t(ByLayer)" + "\t");
            }

            // Keeps this database reachable until the method has finished.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 描画オブジェクトを作成、並列処理版（レイヤバイ）
        /// </summary>
        /// <param name="layout">レイアウト</param>
        public void UpdateDrawEntityByLayerForParallel(Layout layout)
        {
            if (layout == null)
                return;

            // s is the debug detail level: 0 means no timing, 1 the total time only, and 2 also a
            // lap time per phase plus the layout name and core count printed here.
            int s = 0;
            if (Application.Debug && Application.get_Debug("描画データ作成時間"))
            {
                s = 1;
                if (Application.get_Debug("描画データ作成時間（詳細）"))
                {
                    s = 2;
                    Application.Message.Normal(layout.Name + " " + "\t(ByLayer)");
                    Application.Message.Normal($"コア数 = {Environment.ProcessorCount}");
                }
                Application.Timekeeper.Start();
            }

            // c counts the local and external entities whose id has a low byte equal to 1; this
            // count, not the full entity count, sizes the progress bar. For example, id 0x201 is
            // counted and 0x202 is not.
            int c = 0;
            foreach (DbEntity entity in entities.Values)
            {
                if ((entity.id & 0xFFu) == 1)
                {
                    ++c;
                }
            }
            IEnumerator j = externalReferenceDatabases.GetEnumerator();
            try
            {
                while (j.MoveNext())
                {
                    ExternalReferenceDatabases.Item refDatabase = (ExternalReferenceDatabases.Item)j.Current;
                    foreach (DbEntity entity in refDatabase.Database.entities.Values)
                    {
                        if ((entity.id & 0xFFu) == 1)
                        {
                            ++c;
                        }
                    }
                }
            }
            finally
            {
                if (j is IDisposable d)
                    d.Dispose();
            }
            // With a layout flag set, every viewport contributes c (3 viewports and c = 40 give
            // 120); otherwise only flagged viewports do (2 of 3 flagged give 80). The layout pass
            // adds nothing.
            int fc = 0;
            if (layout.UpdateDrawEntityByLayer || layout.UpdateDrawEntityByEntity)
            {
                fc = layout.ViewportList.Count * c;
            }
            else
            {
                foreach (Viewport vp in layout.ViewportList.List)
                {
                    if (vp.UpdateDrawEntity || vp.UpdateDrawEntityByLayer)
                    {
                        fc += c;
                    }
                }
            }
            Application.ProgressBar.Start(false, "描画データの作成", 0, fc, 1, EntityPartitionSize);

            // Buffering starts before any viewport work, and EndBufferingContainerNode runs after
            // the catch, so the pair stays balanced whether the rebuild succeeds or fails.
            BeginBufferingContainerNode();
            if (s >= 2)
            {
                Application.Timekeeper.LapTime("前処理\t", false);
            }
            try
            {
                foreach (Viewport vp in layout.ViewportList.List)
                {
                    bool deleteingDrawEntity = vp.UpdateDrawEntity;
                    if (deleteingDrawEntity || vp.UpdateDrawEntityByLayer || layout.UpdateDrawEntityByLayer || layout.UpdateDrawEntityByEntity)
                    {
                        // Auto hidden lines are refreshed before the viewport's entities are set.
                        // A full or layer-level rebuild clears the viewport's auto hidden entities
                        // and recomputes them in Drawing mode, while a layout entity-only update
                        // refreshes them in Updating mode.
                        if (vp.AutoHiddenLine)
                        {
                            if (deleteingDrawEntity || vp.UpdateDrawEntityByLayer || layout.UpdateDrawEntityByLayer)
                            {
                                vp.ClearAutoHiddenEntities();
                                document.UpdateAutoHiddenLines(vp.ID, UpdateAutoHiddenLinesMode.Drawing);
                            }
                            else
                            {
                                document.UpdateAutoHiddenLines(vp.ID, UpdateAutoHiddenLinesMode.Updating);
                            }
                            if (s >= 2)
                            {
                                Application.Timekeeper.LapTime("自動隠線\t", false);
                            }
                        }

                        // A fully flagged viewport is cleared and refilled with the second
                        // argument false. Otherwise nothing is cleared, the second argument is
                        // true, and the first is true only for a viewport or layout layer update.
                        if (vp.UpdateDrawEntity)
                        {
                            vp.ClearDrawEntity();
                            SetDrawEntitiesToViewportForParallel(vp, true, false, true);
                        }
                        else
                        {
                            SetDrawEntitiesToViewportForParallel(vp, vp.UpdateDrawEntityByLayer || layout.UpdateDrawEntityByLayer, true, true);
                        }
                        if (s >= 2)
                        {
                            Application.Timekeeper.LapTime("ビュー(" + vp.Name + ")" + "\t", false);
                        }
                    }
                }
                // The layout itself is refilled after all viewports, told whether its layers need
                // updating.
                if (layout.UpdateDrawEntityByLayer || layout.UpdateDrawEntityByEntity)
                {
                    SetDrawEntitiesToLayoutForParallel(layout, layout.UpdateDrawEntityByLayer, true);
                }
                if (s >= 2)
                {
                    Application.Timekeeper.LapTime("レイアウト\t", false);
                }
            }
            catch (Exception e)
            {
                // On failure the parallel buffer and the layout's draw entities are discarded and
                // a collection is forced. In debug mode a message box is shown, and for an
                // AggregateException, the usual wrapper for exceptions from parallel tasks, each
                // inner exception's message and stack trace are logged.
                ClearDrawEntityOfBufferForParallel();
                layout.ClearDrawEntity();
                GC.Collect();

                if (Application.Debug)
                {
                    Application.MessageBox.ShowError("描画データの作成中にエラーが発生しました。" + "\n" + e.Message);
                    AggregateException ae = e as AggregateException;
                    if (ae != null)
                    {
                        foreach (Exception inner in ae.InnerExceptions)
                        {
                            Application.Message.Normal(inner.Message);
                            Application.Message.Normal(inner.StackTrace);
                        }
                    }
                    else
                    {
                        Application.Message.Normal(e.Message);
                        Application.Message.Normal(e.StackTrace);
                    }
                }

                if (e is OutOfMemoryException)
                {
                    Application.Message.Error("メモリ不足のため描画できません。");
                }
                else
                {
                    Application.Message.Error("システムエラーのため描画できません。" + "(" + e.Message + ")");
                }
            }

            // Unlike the sequential body, the flags are cleared after the try/catch, so they are
            // reset even when the rebuild failed.
            layout.UpdateDrawEntityByLayer = false;
            layout.UpdateDrawEntityByEntity = false;
            foreach (Viewport vp in layout.ViewportList.List)
            {
                vp.UpdateDrawEntity = false;
                vp.UpdateDrawEntityByLayer = false;
                vp.UpdateDrawEntityIDsForAutoHiddenLine.Clear();
            }

            EndBufferingContainerNode();

            Application.ProgressBar.End();

            // At level 2 the layout name was printed at the start, so the end label only marks the
            // total; at level 1 the layout name goes into the end label.
            if (s >= 2)
            {
                Application.Timekeeper.End("合計" + "\t");
            }
            else if (s >= 1)
            {
                Application.Timekeeper.End(layout.Name + " " + "\t(ByLayer)" + "\t");
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// レイヤパネルの再描画（レイヤバイ）
        /// </summary>
        /// <param name="viewport">ビュー</param>
        /// <param name="externalID">外部参照識別ID</param>
        /// <param name="layerIDs">レイヤIDリスト</param>
        /// <param name="display">表示/消去</param>
        public void UpdateDrawEntityByLayersPanel(Viewport viewport, uint externalID, UInt32Collection layerIDs, bool display)
        {
            if (viewport == null)
                return;

            // The wait cursor is shown during the redraw and the previous cursor restored
            // afterwards. Because the catch swallows every Exception, both the restore and
            // EndBufferingContainerNode are reached after a failure too.
            Cursor oc = Application.MainForm.Cursor;
            Application.MainForm.Cursor = Cursors.WaitCursor;

            BeginBufferingContainerNode();
            try
            {
                // Only when externalID is 0 is the viewport's layout updated as well; for any
                // other ID only the viewport itself changes.
                if (externalID == 0)
                {
                    SetDrawEntitiesToLayoutByLayersPanel(viewport.Layout, layerIDs, display);
                }

                // For an auto-hidden-line viewport, the hidden-line entities tied to these layers
                // are removed and recomputed in Drawing mode before the layers are shown or
                // hidden. UpdateDrawEntityByAutoHiddenLine then runs whether or not the viewport
                // uses auto hidden lines.
                if (viewport.AutoHiddenLine)
                {
                    RemoveAutoHiddenEntity(viewport, externalID, layerIDs);
                    document.UpdateAutoHiddenLines(viewport.ID, UpdateAutoHiddenLinesMode.Drawing);
                }
                SetDrawEntitiesToViewportByLayersPanel(viewport, externalID, layerIDs, display);
                UpdateDrawEntityByAutoHiddenLine(viewport);
            }
            catch (Exception e)
            {
                // On failure only the parallel buffer is discarded; unlike the full rebuilds, the
                // layout's draw entities are left as they are.
                ClearDrawEntityOfBufferForParallel();

                if (e is OutOfMemoryException)
                {
                    Application.Message.Error("メモリ不足のため描画できません。");
                }
                else
                {
                    Application.Message.Error("システムエラーのため描画できません。" + "(" + e.Message + ")");
                }
            }

            EndBufferingContainerNode();

            Application.MainForm.Cursor = oc;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// レイヤパネルの再描画（レイヤバイ）
        /// </summary>
        /// <param name="layout">レイアウト</param>
        /// <param name="externalID">外部参照識別ID</param>
        /// <param name="layerIDs">レイヤIDリスト</param>
        /// <param name="display">表示/消去</param>
        public void UpdateDrawEntityByLayersPanel(Layout layout, uint externalID, UInt32Collection layerIDs, bool display)
        {
            if (layout == null)
                return;

            Cursor oc = Application.MainForm.Cursor;
            Application.MainForm.Cursor = Cursors.WaitCursor;

            BeginBufferingContainerNode();
            try
            {
                // As in the viewport overload, the layout is updated once, and only for externalID
                // 0, before any of its viewports.
                if (externalID == 0)
                {
                    SetDrawEntitiesToLayoutByLayersPanel(layout, layerIDs, display);
                }

                // Each viewport goes through auto hidden removal and recompute, then the layer
                // change, then UpdateDrawEntityByAutoHiddenLine, before the next viewport starts.
                foreach (Viewport vp in layout.ViewportList.List)
                {
                    if (vp.AutoHiddenLine)
                    {
                        RemoveAutoHiddenEntity(vp, externalID, layerIDs);
                        document.UpdateAutoHiddenLines(vp.ID, UpdateAutoHiddenLinesMode.Drawing);
                    }
                    SetDrawEntitiesToViewportByLayersPanel(vp, externalID, layerIDs, display);
                    UpdateDrawEntityByAutoHiddenLine(vp);
                }
            }
            catch (Exception e)
            {
                ClearDrawEntityOfBufferForParallel();

                if (e is OutOfMemoryException)
                {
                    Application.Message.Error("メモリ不足のため描画できません。");
                }
                else
                {
                    Application.Message.Error("システムエラーのため描画できません。" + "(" + e.Message + ")");
                }
            }

            EndBufferingContainerNode();

            Application.MainForm.Cursor = oc;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 描画オブジェクトのレイヤ以外の各プロパティを作成
        /// </summary>
        /// <param name="layout">レイアウト</param>
        public void UpdateDrawEntityByLayerThumbnail(Layout layout)
        {
            if (layout == null)
                return;

            int c = entities.Count;
            ExternalReferenceDatabases.Item refDatabase;
            int cc = 0;
            IEnumerator i = externalReferenceDatabases.GetEnumerator();
            try
            {
                while (i.MoveNext())
                {
                    refDatabase = (ExternalReferenceDatabases.Item)i.Current;
                    cc += refDatabase.Database.entities.Count;
                }
            }
            finally
            {
                if (i is IDisposable d)
                    d.Dispose();
            }

            // The maximum always assumes every viewport is rebuilt: 2 viewports, c = 100 and cc =
            // 50 give 2 * 150 + 100 = 400. As in the sequential rebuild, only local entities step
            // the bar.
            int fc = layout.ViewportList.Count * (cc + c) + c;
            Application.ProgressBar.Start(false, "描画データの再作成", 0, fc, 1, EntityPartitionSize);

            BeginBufferingContainerNode();

            // LayerThumbnail is set back to false after the try/catch, so it is reset whether or
            // not the rebuild failed.
            layout.LayerThumbnail = true;

            try
            {
                // Unlike UpdateDrawEntityByLayer, the layout is rebuilt before its viewports, and
                // every viewport is rebuilt with its draw layers reset, regardless of update
                // flags. Viewport flags are not cleared here.
                UpdateDrawLayer(layout, true);

                foreach (DbEntity en in entities.Values)
                {
                    SetDrawEntityToLayout(layout, en);
                    Application.ProgressBar.PerformStep();
                }
                foreach (Viewport vp in layout.ViewportList.List)
                {
                    UpdateDrawLayer(vp, true);
                    foreach (DbEntity e in entities.Values)
                    {
                        SetDrawEntityToViewport(vp, e);
                        Application.ProgressBar.PerformStep();
                    }
                    IEnumerator j = externalReferenceDatabases.GetEnumerator();
                    try
                    {
                        while (j.MoveNext())
                        {
                            refDatabase = (ExternalReferenceDatabases.Item)j.Current;
                            uint id = refDatabase.Database.externalID;

                            DrawEntities externalCollection = vp.GetExternalDrawEntities(id);
                            DrawEntities drawCollection = refDatabase.Database.CreateExternalDrawEntities(CreateDrawEntityMode.Draw, vp, refDatabase.SettingItem, true, externalCollection);
                            if (drawCollection.Count > 0)
                            {
                                PatternsEx ptns = refDatabase.Database.patterns;
                                vp.AddExternalDrawEntities(refDatabase.SettingItem, drawCollection, ptns);
                            }
                            else
                            {
                                vp.RemoveExternalDrawEntities(refDatabase.SettingItem.ID);
                            }
                        }
                    }
                    finally
                    {
                        if (j is IDisposable d)
                            d.Dispose();
                    }
                    vp.SortExternalDrawEntities(externalReferenceSetting);
                }

                // Only the layout flags are cleared, and only on success.
                layout.UpdateDrawEntityByLayer = false;
                layout.UpdateDrawEntityByEntity = false;
            }
            catch (OutOfMemoryException)
            {
                layout.ClearDrawEntity();
                GC.Collect();
                Application.Message.Error("メモリ不足のため描画できません。");
            }
            catch (Exception e)
            {
                layout.ClearDrawEntity();
                GC.Collect();
                Application.Message.Error("システムエラーのため描画できません。" + "(" + e.Message + ")");
            }

            layout.LayerThumbnail = false;

            EndBufferingContainerNode();

            Application.ProgressBar.End();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 描画オブジェクトのレイヤ以外の各プロパティを作成
        /// （サムネイル）
        /// </summary>
        /// <param name="layout">レイアウト</param>
        public void UpdateDrawEntityByLayoutThumbnail(Layout layout)
        {
            if (layout == null)
                return;

            // This variant refills only the layout itself, through SetDrawEntityToLayoutThumbnail.
            // It has no progress bar, no container buffering, and no viewport or external
            // reference work.
            layout.LayerThumbnail = true;

            try
            {
                UpdateDrawLayer(layout, true);

                foreach (DbEntity en in entities.Values)
                {
                    SetDrawEntityToLayoutThumbnail(layout, en);
                }

                layout.UpdateDrawEntityByLayer = false;
                layout.UpdateDrawEntityByEntity = false;
            }
            catch (OutOfMemoryException)
            {
                layout.ClearDrawEntity();
                GC.Collect();
                Application.Message.Error("メモリ不足のため描画できません。");
            }
            catch (Exception e)
            {
                layout.ClearDrawEntity();
                GC.Collect();
                Application.Message.Error("システムエラーのため描画できません。" + "(" + e.Message + ")");
            }

            layout.LayerThumbnail = false;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ビューの描画レイヤを更新する
        /// </summary>
        /// <param name="viewport">ビュー</param>
        /// <param name="deleteInUpdateDrawLayer">IsCreateByUpdateDrawLayerがtrueの時、描画オブジェクトを削除する/しない</param>
        public void UpdateDrawLayer(Viewport viewport, bool deleteInUpdateDrawLayer)
        {
            DrawLayers drawLayers;

            // Every existing draw layer of the viewport is reset before the optional
            // DeleteInUpdateDrawLayer pass on the viewport's draw entities.
            foreach (DrawLayer dl in viewport.DrawLayers.Values)
            {
                ResetDrawLayer(dl, viewport);
            }
            if (deleteInUpdateDrawLayer)
            {
                viewport.DrawEntities.DeleteInUpdateDrawLayer();
            }
            IEnumerator i = externalReferenceDatabases.GetEnumerator();
            try
            {
                while (i.MoveNext())
                {
                    var data = (ExternalReferenceDatabases.Item)i.Current;
                    uint id = data.Database.externalID;
                    // Each external reference database gets a DrawLayers entry on the viewport
                    // keyed by its externalID, created empty when missing. A newly created entry
                    // holds no layers, so the reset loop does nothing for it.
                    drawLayers = viewport.ExternalDrawLayers[id];
                    if (drawLayers == null)
                    {
                        drawLayers = new DrawLayers();
                        viewport.ExternalDrawLayers.Add(id, drawLayers);
                    }
                    foreach (DrawLayer dl in drawLayers.Values)
                    {
                        // External layers are reset through their own database, not through this
                        // one.
                        data.Database.ResetDrawLayer(dl, viewport);
                    }
                }
            }
            finally
            {
                if (i is IDisposable d)
                    d.Dispose();
            }
            // External draw entity collections get the same deletion pass as local ones; null
            // collections and null entity lists are skipped.
            if (deleteInUpdateDrawLayer)
            {
                foreach (ExternalDrawEntities coll in viewport.ExternalDrawEntitiesList)
                {
                    if (coll != null)
                    {
                        DrawEntities entities = coll.DrawEntities;
                        if (entities != null)
                        {
                            entities.DeleteInUpdateDrawLayer();
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ビューの描画レイヤを更新する
        /// </summary>
        /// <param name="viewport">ビュー</param>
        public void UpdateDrawLayer(Viewport viewport)
        {
            // The one-argument overload always deletes entities created by a draw layer update.
            UpdateDrawLayer(viewport, true);
        }

        /// <summary>
        /// レイアウトの描画レイヤを更新する
        /// </summary>
        /// <param name="layout">レイアウト</param>
        /// <param name="deleteInUpdateDrawLayer">IsCreateByUpdateDrawLayerがtrueの時、描画オブジェクトを削除する/しない</param>
        public void UpdateDrawLayer(Layout layout, bool deleteInUpdateDrawLayer)
        {
            DrawLayers drawLayers;

            foreach (DrawLayer dl in layout.DrawLayers.Values)
            {
                ResetDrawLayer(dl, layout);
            }
            if (deleteInUpdateDrawLayer)
            {
                layout.DrawEntities.DeleteInUpdateDrawLayer();
            }
            // Unlike the viewport overload, only frameExternalReferenceDatabase is considered, not
            // the list of external reference databases, and external draw entities are not pruned.
            var database = this.frameExternalReferenceDatabase;
            if (database != null)
            {
                uint id = database.externalID;
                drawLayers = layout.ExternalDrawLayers[id];
                if (drawLayers == null)
                {
                    drawLayers = new DrawLayers();
                    layout.ExternalDrawLayers.Add(id, drawLayers);
                }
                foreach (DrawLayer dl in drawLayers.Values)
                {
                    this.frameExternalReferenceDatabase.ResetDrawLayer(dl, layout);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// レイアウトの描画レイヤを更新する
        /// </summary>
        /// <param name="layout">レイアウト</param>
        public void UpdateDrawLayer(Layout layout)
        {
            UpdateDrawLayer(layout, true);
        }

        /// <summary>
        /// ビューに描画レイヤを追加する
        /// </summary>
        /// <param name="viewport">ビュー</param>
        public void AddDrawLayer(Viewport viewport)
        {
            DrawLayers drawLayers;

            // GetDrawLayer is called only for layer IDs the viewport lacks, and its result is
            // discarded; draw layers already present are left untouched.
            foreach (Layer layer in layers.LayerCollection)
            {
                if (!viewport.DrawLayers.Contains(layer.ID))
                {
                    GetDrawLayer(layer.ID, viewport);
                }
            }
            IEnumerator i = externalReferenceDatabases.GetEnumerator();
            try
            {
                while (i.MoveNext())
                {
                    var data = (ExternalReferenceDatabases.Item)i.Current;
                    uint id = data.Database.externalID;
                    // As in UpdateDrawLayer, an empty entry is created for each external database
                    // when missing; layers that entry lacks are then requested from that external
                    // database, not from this one.
                    drawLayers = viewport.ExternalDrawLayers[id];
                    if (drawLayers == null)
                    {
                        drawLayers = new DrawLayers();
                        viewport.ExternalDrawLayers.Add(id, drawLayers);
                    }
                    foreach (Layer layer in data.Database.layers.LayerCollection)
                    {
                        uint layerID = layer.ID;
                        if (!drawLayers.Contains(layerID))
                        {
                            data.Database.GetDrawLayer(layer.ID, viewport);
                        }
                    }
                }
            }
            finally
            {
                if (i is IDisposable d)
                    d.Dispose();
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// レイアウトに描画レイヤを追加する
        /// </summary>
        /// <param name="layout">レイアウト</param>
        public void AddDrawLayer(Layout layout)
        {
            DrawLayers drawLayers;

            foreach (Layer layer in layers.LayerCollection)
            {
                if (!layout.DrawLayers.Contains(layer.ID))
                {
                    GetDrawLayer(layer.ID, layout);
                }
            }
            // For a layout, only frameExternalReferenceDatabase is checked for missing external
            // layers.
            var database = this.frameExternalReferenceDatabase;
            if (database != null)
            {
                uint id = database.externalID;
                drawLayers = layout.ExternalDrawLayers[id];
                if (drawLayers == null)
                {
                    drawLayers = new DrawLayers();
                    layout.ExternalDrawLayers.Add(id, drawLayers);
                }
                foreach (Layer layer in this.frameExternalReferenceDatabase.layers.LayerCollection)
                {
                    uint layerID = layer.ID;
                    if (!drawLayers.Contains(layerID))
                    {
                        this.frameExternalReferenceDatabase.GetDrawLayer(layer.ID, layout);
                    }
                }
            }

            GC.KeepAlive(this);
        }
    }
}
