/*
 * Forwards model, layer, tab and shading-information updates to the database, the child forms or
 * the current commands, and holds the rubber-band, tracker and blink-ID collections that painting
 * reads. It also paints per-panel overlays and builds a transparent blink bitmap, and it routes
 * mouse and key input. Input goes, in priority order, to a pressed viewport hot button, a
 * shading-position viewport that is not in its Normal state, the active tracker, and then the
 * active command. The mouse handlers share activeViewport, activeShadingPositionViewport,
 * activeTracker and activeCommand, which SetActiveTracker, SetActiveViewport and
 * SetActiveShadingPosition recompute from the pointer position. Most methods end with
 * GC.KeepAlive(this), which keeps this document reachable until that point of the call.
 */
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Commands.Drawing;
using View = ValleLia.Math.View;
using Layout = ValleLia.Drawing.Layout;
using Point = System.Drawing.Point;
using PointF = System.Drawing.PointF;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia
{
    /// <summary>
    /// ドキュメントクラス
    /// </summary>
    public partial class Document : ValleLia.Databases.Document
    {
        // 個別クラス

        // コマンド名で分岐する項目

        // 関数

        /// <summary>
        /// レイヤーに従って光環境解析の要素を更新する
        /// </summary>
        public override void UpdateShadingEntityByLayer()
        {
            // The database does the work. GC.KeepAlive only keeps this document object reachable
            // until the call returns.
            database.UpdateShadingEntityByLayer();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 【光環境解析】　情報項目を更新する
        /// </summary>
        /// <param name="force">for 初期化</param>
        public override void UpdateShadingInfomationItem(bool force)
        {
            // The property command is read once into a local, so the comparison and the call below
            // use the same object.
            var command = this.propertyCommand;

            // Unless force is set, the items are refreshed only while the property command is also
            // the active command. Otherwise the shading document's information items are cleared,
            // and nothing happens when there is no shading document.
            if (command != this.activeCommand && !force)
            {
                if (database.ShadingDocument != null)
                {
                    database.ShadingDocument.ClearInfomationItem();
                }
            }
            else
            {
                command.UpdateShadingInfomationItem();
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// モデル要素のIDコレクションに該当する描画要素の更新をやり直す
        /// ※形状更新が必要なものはドキュメントへ渡して処理してらう
        /// </summary>
        /// <param name="ids"></param>
        public override void SetUpdateDrawEntityByModelEntity(UInt32CollectionDictionary ids)
        {
            // Passes the IDs through unchanged. Unlike
            // SetUpdateDrawEntityByModelEntityIncludeLinkEntity, it adds no linked or module
            // entities first.
            database.SetUpdateDrawEntityByModelEntity(ids);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// モデル要素のIDコレクションに該当する描画要素の更新をやり直す
        /// </summary>
        /// <param name="ids"></param>
        public override void SetUpdateDrawEntityByModelEntityIncludeLinkEntity(UInt32CollectionDictionary ids)
        {
            // 一旦コピーしておく
            var copyIds = ids.Clone();

            // 外部要素と連動している要素を取得
            foreach (DbEntity entity in Database.get_Entities(typeof(ILinkExternalEntity)))
            {
                // Every entity of the ILinkExternalEntity type that reports an active external
                // link is handed to SetTargetLinkEntityForClassification together with copyIds.
                // The additions go into the copy while the original ids stay the set that the next
                // loop walks.
                var item = entity as ILinkExternalEntity;
                if (item == null) continue;
                if (item.IsLinkingExternalEntity() != true) continue;
                SetTargetLinkEntityForClassification(copyIds, entity);
            }

            // 連動している寸法線を取得
            foreach (var layoutid in ids.Keys)
            {
                // Only the originally requested IDs are expanded here. Each one is looked up in
                // its own layout, and every entity ID in its linked list is resolved in that same
                // layout. IDs with no entity, a null list or an empty list are skipped.
                foreach (var id in ids[layoutid])
                {
                    var entity = database.FindEntity(layoutid, id);
                    if (entity == null) continue;
                    var idlist = entity.GetLinkedList();
                    if (idlist == null) continue;
                    if (idlist.Count > 0)
                    {
                        foreach (var linkid in idlist)
                        {
                            var linkentity = database.FindEntity(layoutid, linkid);
                            if (linkentity == null) continue;
                            SetTargetLinkEntityForClassification(copyIds, linkentity);
                        }
                    }
                }
            }

            // モジュール要素を加算する
            foreach (var layoutid in copyIds.Keys)
            {
                // Module entities are gathered per layout in a separate collection and appended
                // after the inner loop. This keeps copyIds[layoutid] unchanged while it is being
                // enumerated.
                var modules = new UInt32Collection();

                foreach (var id in copyIds[layoutid])
                {
                    var entity = database.FindEntity(layoutid, id);
                    if (entity == null) continue;
                    // Only an entity that is both a module and a module base contributes its
                    // module entities. Duplicates are filtered within the modules collection only,
                    // not against the IDs already in copyIds[layoutid].
                    if (entity.IsModule == true && entity.IsModuleBase == true)
                    {
                        foreach (DbEntity module in entity.GetModuleEntities())
                        {
                            if (modules.Contains(module.ID) != true) modules.Add(module.ID);
                        }
                    }
                }
                copyIds[layoutid].AddRange(modules);
            }

            // One database call receives the fully expanded set: the original IDs plus linked,
            // dimension-linked and module entities.
            database.SetUpdateDrawEntityByModelEntity(copyIds);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 要素のタブ表示を最新にする
        /// </summary>
        public override void UpdateTabPanel()
        {
            // Each child form refreshes its own tab panel. With no child forms this does nothing.
            foreach (var child in this.childForms)
            {
                child.UpdateTabPanel();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// レイヤーパネルの状態のマスクを更新する
        /// </summary>
        public override void UpdateLayerMaskOfLayerPanel()
        {
            // This uses the command field, not activeCommand, and the panel is left untouched when
            // that field is null.
            var command = this.command;
            if (command != null)
            {
                command.UpdateLayerMaskOfLayerPanel();
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ラバーバンドを追加する
        /// </summary>
        /// <param name="item">ラバーバンド</param>
        public override void AddRubberItem(IRubberItem item)
        {
            // The rubber items added here are drawn on the blink bitmap when their BlinkCount is
            // above zero (see CreateBlinkBitmap).
            this.rubberItems.Add(item);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ラバーバンドを削除する
        /// </summary>
        /// <param name="item">ラバーバンド</param>
        public override void RemoveRubberItem(IRubberItem item)
        {
            // Removing an item that is not in the collection is left to the collection's own
            // Remove behaviour.
            this.rubberItems.Remove(item);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 計算ラバーバンドを追加する
        /// </summary>
        /// <param name="item">計算ラバーバンド</param>
        public override void AddCalcRubberItem(IRubberItem item)
        {
            // Calculation rubber bands are kept in a list separate from rubberItems.
            // CreateBlinkBitmap does not draw them.
            this.calculationRubberItems.Add(item);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 計算ラバーバンドを削除する
        /// </summary>
        /// <param name="item">計算ラバーバンド</param>
        public override void RemoveCalcRubberItem(IRubberItem item)
        {
            // Mirrors AddCalcRubberItem on the calculation list.
            this.calculationRubberItems.Remove(item);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// パーツ用の検索ラバーバンドをセットする
        /// </summary>
        /// <param name="item">検索ラバーバンド</param>
        public override void SetPartsSearchRubberItem(RubberOfPartsSearch item)
        {
            // A single slot: setting a new item replaces the previous one, and passing null clears
            // it.
            this.partsSearchRubberItem = item;
            return;
        }

        /// <summary>
        /// ピックアップ画像用の検索ラバーバンドをセットする
        /// </summary>
        /// <param name="item">検索ラバーバンド</param>
        public override void SetPickupRubberItem(RubberOfPickup item)
        {
            // A single slot, like the parts-search item; the last value set wins.
            this.pickupRubberItem = item;
            return;
        }

        /// <summary>
        /// マーカー検知用の検索ラバーバンドをセットする
        /// </summary>
        /// <param name="item">検索ラバーバンド</param>
        public override void SetMarkerRubberItem(RubberOfMarker item)
        {
            // A single slot, like the other search rubber items.
            this.markerRubberItem = item;
            return;
        }

        /// <summary>
        /// トラッカーを追加する
        /// </summary>
        /// <param name="tracker">トラッカー</param>
        public override void AddTracker(Tracker tracker)
        {
            // Trackers added here are drawn by DrawWindow and take mouse input ahead of the active
            // command once one becomes the active tracker.
            this.trackers.Add(tracker);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// トラッカーを削除する
        /// </summary>
        /// <param name="tracker">トラッカー</param>
        public override void RemoveTracker(Tracker tracker)
        {
            // Removes the tracker from the collection. The activeTracker field is not touched
            // here.
            this.trackers.Remove(tracker);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 点滅する要素を追加する
        /// 描画で参照するアルゴリズムのため同一の要素を点滅表示する
        /// 事はできません。
        /// includeModule = trueはコンテンツ検索専用
        /// </summary>
        /// <param name="idsDictionary">有効なIDのコレクション</param>
        /// <param name="includeModule">モジュールの内容が入っている場合を含めるならtrue</param>
        public override void SetBlinkEntities(UInt32CollectionDictionary idsDictionary, bool includeModule)
        {
            // Passing null switches blinking off. Any other value is cloned, so later changes the
            // caller makes to its own dictionary do not reach the stored set.
            if (idsDictionary == null)
            {
                this.blinkIDsDictionary = null;
            }
            else
            {
                var ids = idsDictionary.Clone();
                this.blinkIDsDictionary = ids;

                // The module expansion runs on the stored clone after it has been assigned, so the
                // added module IDs are part of what CreateBlinkBitmap draws.
                if (includeModule == true) Database.IncludeModuleEntity(ids);
            }

            // Requests a selection redraw so the new blink set is painted. This runs for both the
            // null and non-null case.
            this.SetRedrawSelect();
        }

        /// <summary>
        /// 点滅要素をクリアする
        /// </summary>
        public override void ClearBlinkEntities()
        {
            // Clears the set and requests a redraw. An empty blink set together with no blinking
            // rubber items makes CreateBlinkBitmap return null.
            this.blinkIDsDictionary = null;
            this.SetRedrawSelect();
        }

        /// <summary>
        /// ウィンドウに描画する
        /// </summary>
        /// <param name="drawingPanel">ドローイングパネル</param>
        /// <param name="graphics">グラフィックス</param>
        public override void DrawWindow(DrawingPanel drawingPanel, Graphics graphics)
        {
            // The layout is chosen by the panel's LayoutID. A missing or inactive layout paints
            // nothing at all, not even viewport borders.
            var layout = this.database.Layouts[drawingPanel.LayoutID];
            if (layout == null)
            {
                GC.KeepAlive(this);
                return;
            }

            if (layout.IsActive == false)
            {
                GC.KeepAlive(this);
                return;
            }

            // A shading viewpoint is passed only when the setting is on, the panel is not in an
            // orbit, and a shading document exists. Otherwise null is passed and
            // DrawViewportBorder receives no viewpoint.
            ShadingViewPoint shadingViewpoint = null;
            if (Application.StaticSettings.ShowShadingPosition == true
                && ViewportBarIsOrbitStart(drawingPanel) == false
                    && this.database.ShadingDocument != null)
            {
                shadingViewpoint = this.database.ShadingDocument.View.GetViewPoint();
            }

            // Borders are painted first, so the command rubber and trackers below are drawn over
            // them.
            layout.DrawViewportBorder(drawingPanel, graphics, this.SelectDrawingMode, shadingViewpoint, this.ShadingWalkMode, this.database.HideViewButtonOnlyCurrentViewport);

            // Command rubber is skipped in capture mode and during an orbit. The same two
            // conditions gate the trackers below.
            if (drawingPanel.CaptureMode == false && ViewportBarIsOrbitStart(drawingPanel) == false)
            {
                // activeCommand is read once into a local so the null check and the call use the
                // same object.
                var command = this.activeCommand;
                if (command != null)
                {
                    command.DrawWindowRubber(drawingPanel, graphics);
                }
            }

            // The tracker mode follows the Shift key at paint time, so pressing or releasing Shift
            // takes effect on the next repaint.
            if (drawingPanel.CaptureMode == false && ViewportBarIsOrbitStart(drawingPanel) == false)
            {
                TrackerMode trackerMode;

                // シフトキーが押されている時、トラッカーは操作子だけ表示します。
                if (Application.ModifierKeys.Shift != true)
                {
                    trackerMode = TrackerMode.Normal;
                }
                else
                {
                    trackerMode = TrackerMode.Only;
                }

                // トラッカー
                trackers.Draw(drawingPanel, graphics, trackerMode);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 点滅ビットマップを作成する
        /// </summary>
        /// <param name="drawingPanel">ドローイングパネル</param>
        /// <param name="baseGraphics">ベースグラフィックス</param>
        /// <param name="interruptPaint">描画の中断</param>
        /// <param name="isEnabledFill">塗りつぶしが有効な場合は、trueを指定する</param>
        public override Bitmap CreateBlinkBitmap(
            DrawingPanel drawingPanel,
            Graphics baseGraphics,
            InterruptPaint interruptPaint,
            bool isEnabledFill)
        {
            // blink is true when at least one rubber item counts as blinking. Either that or a
            // non-empty blink-ID set is enough to build a bitmap.
            var blink = (this.rubberItems.BlinkCount > 0 ? true : false);

            // Returns null only when there are no blink IDs and no blinking rubber items.
            if (blinkIDsDictionary == null || blinkIDsDictionary.Count == 0)
            {
                if (!blink)
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }
            // The same layout checks as DrawWindow apply: a missing or inactive layout yields no
            // bitmap.
            Layout layout = this.database.Layouts[drawingPanel.LayoutID];
            if (layout == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            if (layout.IsActive == false)
            {
                GC.KeepAlive(this);
                return null;
            }

            // No blink bitmap is produced while the panel is orbiting.
            if (ViewportBarIsOrbitStart(drawingPanel))
            {
                return null;
            }

            // The bitmap matches the panel's size and takes its resolution from baseGraphics. The
            // caller receives it and owns it.
            Bitmap bitmap = new Bitmap(
                drawingPanel.Width,
                drawingPanel.Height,
                baseGraphics);

            // All blink drawing goes through this Graphics, which is disposed before the bitmap is
            // returned.
            Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);

            // A transparent clear leaves only the blinking content opaque, so the bitmap can be
            // layered over the normal drawing.
            Color background = Color.Transparent;
            graphics.Clear(background);

            // The clip covers the whole panel in pixel coordinates. It is set before the offset
            // and scale transforms are applied below.
            float maxHeight = drawingPanel.Height;
            RectangleF clipRect = new RectangleF(0f, 0.0f, (float)drawingPanel.Width, maxHeight);
            graphics.SetClip(clipRect);

            // SourceOver blends each drawn item over what is already in the bitmap instead of
            // replacing those pixels.
            graphics.CompositingMode = CompositingMode.SourceOver;

            // The Blink flag is the only mode set, which marks this resource as a blink pass for
            // the drawing code.
            var resource = new DrawingResource();
            resource.Capture = drawingPanel.CaptureMode;
            resource.CaptureScale = drawingPanel.CaptureScale;
            resource.Mode =         // 点滅表示フラグ 
                DrawingResource.ModeFlags.Blink;
            resource.Layout = layout;
            resource.Colors = this.database.Colors;
            resource.Widths = this.database.Widths;
            resource.Patterns = this.database.Patterns;

            // The paper colour is passed as the background colour even though the bitmap itself
            // was cleared to transparent.
            Color background2 = Application.SystemColors.Paper;
            resource.BackgroundColor = background2;

            //　塗りつぶし
            if (isEnabledFill)
            {
                // Fill is on unless the panel is a viewport bar whose bar is in shading. For
                // example, with isEnabledFill true, IsViewportBar true and the bar shading, Fill
                // is false. A normal panel gets true.
                resource.Fill = drawingPanel.IsViewportBar != true || !ViewportBarIsShading(layout.ViewportBarNo);
            }
            else
            {
                resource.Fill = false;
            }

            // グラフィックス設定
            resource.Graphics = graphics;
            // InterruptPaint is passed through so the drawing code can be interrupted during a
            // long paint.
            resource.InterruptPaint = interruptPaint;

            //　描画範囲
            RectangleF bounds = (RectangleF)drawingPanel.ClientRectangle;
            resource.Bounds = bounds;

            //　表示位置
            PointF offset = drawingPanel.Offset;
            resource.Offset = offset;

            //　表示倍率
            resource.Scale = drawingPanel.Scale;

            // Check mode switches off external colours for blink drawing as well.
            resource.NotUseExternalColor = this.CheckModeSetting.CheckMode;
            resource.NotUseOneValvavanGdiPen = false;

            // Pen width is fixed whenever the global setting asks for it, and always on
            // viewport-bar panels.
            if (Application.DrawingSettings.FixPenWidth == true || drawingPanel.IsViewportBar == true)
            {
                resource.FixPenWidth = true;
            }
            else
            {
                resource.FixPenWidth = false;
            }

            //　印刷時には描画しない対象
            Command item = this.activeCommand;
            // When no command is active, DrawHideItemsInRubber keeps the DrawingResource default.
            if (item != null)
            {
                resource.DrawHideItemsInRubber = item.DrawHideItemsInRubber;
            }

            // The size limits below are derived only for a positive scale. Dividing by
            // drawingPanel.Scale needs a non-zero value.
            if (resource.Scale > 0)
            {
                // 線幅設定値
                resource.PenWidthScale = Application.DrawingSettings.PenWidthScale;

                // 1ピクセル幅の「太さ」（DPIによって valvavan から pixに切り替わる境界線も求める)
                resource.PenWidthPitch = (uint)(graphics.DpiX / (double)96);
                // wx is pixels per millimetre: DpiX / 25.4. At 96 dpi that is about 3.78. The
                // three settings below are scaled by this factor.
                double wx = (double)graphics.DpiX / 25.4f;

                // 　最大線幅
                resource.MaxPenWidth = (uint)(Application.DrawingSettings.MaxPenWidth * wx);
                // The maximum width is truncated to whole pixels. At 96 dpi a setting of 2 gives
                // 7.56, stored as 7. A setting of 0.2 gives 0.756, which truncates to 0 and is
                // raised to 1 so a positive setting never becomes 0. PenWidthPitch is truncated
                // the same way: 144 dpi gives 1 and 192 dpi gives 2.
                if (Application.DrawingSettings.MaxPenWidth > 0
                    && resource.MaxPenWidth == 0) resource.MaxPenWidth = 1;

                // 　描画最小サイズ
                double wx1 = (double)graphics.DpiX / 25.4f;
                // The pixel size is divided by the scale to get model units. A setting of 1 at 96
                // dpi is about 3.78 pixels, and at scale 2 that becomes about 1.89.
                double value1 = Application.DrawingSettings.DrawMinimumSize * wx1;
                resource.DrawMinimumSize = (float)(value1 / drawingPanel.Scale);

                // 　テキスト最小サイズ
                double wx2 = (double)graphics.DpiX / 25.4f;
                double value2 = Application.DrawingSettings.TextMinimumSize * wx2;
                // Same conversion as DrawMinimumSize, applied to the text minimum size setting.
                resource.TextMinimumSize = (float)(value2 / drawingPanel.Scale);
            }
            else
            {
                // With a scale of zero or less, the three limits are zeroed. PenWidthScale and
                // PenWidthPitch are left at their defaults.
                resource.MaxPenWidth = 0;
                resource.DrawMinimumSize = 0;
                resource.TextMinimumSize = 0;
            }

            //座標の場所を移動して…
            graphics.TranslateTransform(drawingPanel.Offset.X, drawingPanel.Offset.Y);
            //スケーリング
            graphics.ScaleTransform(drawingPanel.Scale, drawingPanel.Scale);

            //クリップ領域を更新する

            resource.UpdateClipBounds();

            //　シンボルのタイルは、室と目地線で非表示指定が異なるためこのタイミングで指定する
            resource.NotFillBackgroundOfSymbolDraw = true;

            //　点滅要素を描画する
            if (this.blinkIDsDictionary != null
                && this.blinkIDsDictionary.Count > 0)
            {
                // The layout draws the entities listed in blinkIDsDictionary.
                layout.DrawBlink(resource, this.blinkIDsDictionary);
            }

            // Rubber items are drawn after the blink entities, so they appear over them in the
            // bitmap.
            if (blink == true)
                rubberItems.Draw(resource);

            //　タイルの非表示指定を基に戻す
            resource.NotFillBackgroundOfSymbolDraw = false;

            // Releases what the resource allocated before the Graphics it drew through is
            // disposed.
            resource.FreeResource();

            // グラフィックスを破棄する
            if (graphics != null) graphics.Dispose();


            // The bitmap is returned undisposed; the caller composites and disposes it.
            GC.KeepAlive(this);
            return bitmap;
        }

        /// <summary>
        /// マウスの左ボタンのアップを処理する
        /// </summary>
        /// <param name="drawingPanel">ドローイングパネル</param>
        /// <param name="point">座標</param>
        public override void MouseLeftUp(
            DrawingPanel drawingPanel,
            Point point)
        {
            // With the benchmark setting on, the first left-button release records the start time.
            // The benchmark flag stops later releases from overwriting it.
            if (Application.EasterEggs.Benchmark == true && this.benchmark == false)
            {
                this.benchmark = true;
                this.benchmarkStartTime = DateTime.Now;
            }

            // Runs before any dispatch, whichever path below handles the release.
            this.EnableActiveTracker();

            // A hot viewport takes precedence. Its hot button and the viewport itself are captured
            // in locals, then the active viewport is cleared, and the switch acts on the captured
            // values.
            var viewport = this.activeViewport;
            if (viewport != null)
            {
                Viewport.HotButtonFlags hotButtonFlags = viewport.HotButton;

                Viewport v = viewport;


                this.ClearActiveViewport(drawingPanel);

                switch (hotButtonFlags)
                {
                    case Viewport.HotButtonFlags.Resize:
                        // Viewport actions go through MainForm.OnCommand as "name|id" strings,
                        // using the captured viewport's ID.
                        this.MainForm.OnCommand("Cmd.Drawing.ViewportResize|" + v.ID);
                        break;
                    case Viewport.HotButtonFlags.Menu:
                        v.ShowContextMenu(drawingPanel);
                        break;
                    case Viewport.HotButtonFlags.Lock:
                        // Lock toggles: a locked viewport sends the reset command, and an unlocked
                        // one sends the lock command.
                        if (v.Lock == true)
                        {
                            this.MainForm.OnCommand("Cmd.Drawing.ViewportLock.Reset" + "|" + v.ID);
                        }
                        else
                        {
                            this.MainForm.OnCommand("Cmd.Drawing.ViewportLock" + "|" + v.ID);
                        }

                        break;

                    case Viewport.HotButtonFlags.PopDrawRange:
                        // This command carries no viewport ID.
                        this.MainForm.OnCommand("Child.PopDrawRange");
                        break;
                    case Viewport.HotButtonFlags.RotateRight:
                        View rotateRightDirection = v.View;
                        // The direction relative to the base angle is rounded to the nearest
                        // multiple of 90 and added back. For example, base 0 and direction 100
                        // gives 100/90 = 1.11, rounded to 1, so the new direction is 90.
                        // RotateLeft computes the same direction and differs only in passing 180
                        // instead of 0 as the second View argument.
                        var nearDirection1 = Calc.Round((rotateRightDirection.Direction - v.ViewButtonBaseAngle) / 90d, 0) * 90d;
                        var rotateRightView = new View(v.ViewButtonBaseAngle + nearDirection1, 0d, 0d);
                        ViewportBarRotate(v.ViewportBarNo, rotateRightView);
                        break;
                    case Viewport.HotButtonFlags.RotateLeft:
                        View rotateLeftDirection = v.View;
                        var nearDirection2 = Calc.Round((rotateLeftDirection.Direction - v.ViewButtonBaseAngle) / 90d, 0) * 90d;
                        var rotateLeftView = new View(v.ViewButtonBaseAngle + nearDirection2, 180d, 0d);
                        ViewportBarRotate(v.ViewportBarNo, rotateLeftView);
                        break;
                    case Viewport.HotButtonFlags.Up:
                        // Up, Down, Right and Left each use a fixed offset from the base angle
                        // (-90, +90, 0 and 180) with 90 as the second View argument, ignoring the
                        // current view.
                        var toViewUp = new View(v.ViewButtonBaseAngle - 90d, 90d, 0d);
                        ViewportBarRotate(v.ViewportBarNo, toViewUp);
                        break;
                    case Viewport.HotButtonFlags.Down:
                        var toViewDown = new View(v.ViewButtonBaseAngle + 90d, 90d, 0d);
                        ViewportBarRotate(v.ViewportBarNo, toViewDown);
                        break;
                    case Viewport.HotButtonFlags.Right:
                        var toViewRight = new View(v.ViewButtonBaseAngle + 0d, 90d, 0d);
                        ViewportBarRotate(v.ViewportBarNo, toViewRight);
                        break;
                    case Viewport.HotButtonFlags.Left:
                        var toViewLeft = new View(v.ViewButtonBaseAngle + 180d, 90d, 0d);
                        ViewportBarRotate(v.ViewportBarNo, toViewLeft);
                        break;
                    case Viewport.HotButtonFlags.Front:
                    case Viewport.HotButtonFlags.Back:
                        {
                            // diff is the current direction relative to the base angle, passed
                            // through Angle.Revise360. It is also written into
                            // direction.Direction, which the front branch reads back as d.
                            View direction = v.View;
                            double diff = Angle.Revise360(direction.Direction - v.ViewButtonBaseAngle);
                            direction.Direction = diff;
                            bool front = hotButtonFlags == Viewport.HotButtonFlags.Front;

                            // 下から覗き見てる場合は表裏判定が逆
                            if (direction.Elevation > 90d)
                            {
                                // When Elevation is above 90, the front and back choice is swapped
                                // before the quadrant is picked.
                                front = !front;
                            }

                            if (!front)
                            {
                                // Back picks the quadrant from diff with a 0.001 tolerance: from
                                // 269.999 up gives base+0, from 179.999 gives base-90, from 89.999
                                // gives base+180, and anything lower gives base+90. For example,
                                // diff 45 goes to base+90.
                                if (diff >= 269.999)
                                {
                                    direction.Direction = v.ViewButtonBaseAngle + 0d;
                                }
                                else if (diff >= 179.999)
                                {
                                    direction.Direction = v.ViewButtonBaseAngle - 90d;
                                }
                                else if (diff >= 89.999)
                                {
                                    direction.Direction = v.ViewButtonBaseAngle + 180d;
                                }
                                else
                                {
                                    direction.Direction = v.ViewButtonBaseAngle + 90d;
                                }
                            }
                            else
                            {
                                // A diff within 0.001 of zero is moved to 360. It then falls
                                // through to the last branch and gives base-90.
                                if (diff <= 0.001 && diff >= -0.001)
                                {
                                    direction.Direction = diff + 360d;
                                }

                                double d = direction.Direction;
                                // Front picks by upper bound: up to 90.001 gives base+0, up to
                                // 180.001 gives base+90, up to 270.001 gives base+180, and above
                                // that gives base-90. For example, diff 45 goes to base+0.
                                if (d <= 90.001)
                                {
                                    direction.Direction = v.ViewButtonBaseAngle + 0d;
                                }
                                else if (d <= 180.001)
                                {
                                    direction.Direction = v.ViewButtonBaseAngle + 90d;
                                }
                                else if (d <= 270.001)
                                {
                                    direction.Direction = v.ViewButtonBaseAngle + 180d;
                                }
                                else
                                {
                                    direction.Direction = v.ViewButtonBaseAngle - 90d;
                                }
                            }

                            // Only the Direction field was changed; the other values of the
                            // captured view are passed on as they were.
                            ViewportBarRotate(v.ViewportBarNo, direction);
                            break;
                        }
                    case Viewport.HotButtonFlags.Spuit:
                        {
                            var viewportBarNo = v.ViewportBarNo;
                            // The spuit command carries the viewport bar number, not the viewport
                            // ID.
                            this.MainForm.OnCommand("Doc.ViewportBar.Spuit" + "|" + viewportBarNo.ToString());
                            break;
                        }
                    case Viewport.HotButtonFlags.Distance:
                        {
                            var viewportBarNo = v.ViewportBarNo;
                            // viewportPanels is indexed by the viewport bar number to open that
                            // bar's position panel.
                            this.viewportPanels[viewportBarNo].ViewportBarPositionPanel_Open();
                            break;
                        }
                    case Viewport.HotButtonFlags.ReductionM:
                    case Viewport.HotButtonFlags.EnlargementL:
                    case Viewport.HotButtonFlags.ReductionLc:
                    case Viewport.HotButtonFlags.EnlargementM:
                    case Viewport.HotButtonFlags.ReductionLr:
                    case Viewport.HotButtonFlags.EnlargementS:
                    case Viewport.HotButtonFlags.ReductionS:
                    case Viewport.HotButtonFlags.EnlargementSs:
                        {
                            // All eight margin buttons share one command. The flag is cast to int
                            // and back, and its enum name is placed after an empty middle field,
                            // for example "Cmd.Drawing.ViewportMargin|<id>||ReductionM".
                            var index = (int)hotButtonFlags;
                            var id = v.ID;
                            this.MainForm.OnCommand(String.Format("Cmd.Drawing.ViewportMargin|{0}||{1}", id, ((ValleLia.Drawing.Viewport.HotButtonFlags)index).ToString()));
                        }

                        break;
                }
            }
            else
            {
                // With no hot viewport, the release reaches a tracker or the command only when no
                // shading-position viewport is in a state other than Normal. The active tracker
                // comes first, and the command also requires a non-zero LayoutID.
                var viewport2 = this.activeShadingPositionViewport;
                if (viewport2 == null || viewport2.ShadingPositionState == Viewport.ShadingPositionStateFlags.Normal)
                {
                    var tracker = this.activeTracker;
                    if (tracker != null)
                    {
                        tracker.MouseUp(drawingPanel, point);
                    }
                    else if (this.activeCommand != null && drawingPanel.LayoutID != 0u)
                    {
                        this.activeCommand.MouseUp(drawingPanel, point);
                    }
                }
            }

            // After the release, the active tracker, viewport and shading position are recomputed
            // at the release point in that order. Then the panel is invalidated so it repaints.
            this.SetActiveTracker(drawingPanel, point);
            this.SetActiveViewport(drawingPanel, point);
            this.SetActiveShadingPosition(drawingPanel, point);

            //描画をやり直す印
            drawingPanel.Invalidate();

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// マウスの左ボタンのダウンをした座標がビューポートから離れる時、マウスの左ボタンのダウンを処理する
        /// </summary>
        /// <param name="drawingPanel">ドローイングパネル</param>
        public override void MouseLeftLeave(DrawingPanel drawingPanel)
        {
            // The active viewport and tracker are cleared before the command is told about the
            // leave. The shading position stays as it is here, unlike in MouseLeave.
            this.ClearActiveViewport(drawingPanel);
            this.ClearActiveTracker(drawingPanel);
            if (this.activeCommand != null && drawingPanel.LayoutID != 0u)
            {
                this.activeCommand.MouseLeave(drawingPanel);
            }

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// マウスの左ボタンのダブルクリックを処理する
        /// </summary>
        /// <param name="drawingPanel">ドローイングパネル</param>
        /// <param name="point">座標</param>
        public override void MouseLeftDoubleClick(
            DrawingPanel drawingPanel,
            Point point)
        {
            // A tracker that accepts double clicks takes the event ahead of the command. It
            // receives a MouseDown, not a DoubleClick, after auto-scroll is turned off and the
            // property entity ID is reset, and then the panel's drag state is reset.
            Tracker tracker = this.activeTracker;
            if (tracker != null && tracker.EnabledDoubleClick)
            {
                // 先に呼ぶ
                drawingPanel.EnableAutoScroll = false;

                ResetPropertyEntityID();

                this.activeTracker.MouseDown(drawingPanel, point);
                drawingPanel.ResetMouseDrag();
            }
            else if (this.activeCommand != null && drawingPanel.LayoutID != 0u)
            {
                // The command gets the double click only when no double-click tracker took it and
                // the layout ID is non-zero.
                this.activeCommand.DoubleClick(drawingPanel, point);
            }
            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// マウスの左ボタンのドラッグ中にマウスの右ボタンが押されたことを処理する
        /// </summary>
        /// <param name="drawingPanel">ドローイングパネル</param>
        /// <param name="point">座標</param>
        public override void MouseLeftDragingRightDown(
            DrawingPanel drawingPanel,
            Point point)
        {
            // A right press during a left drag reaches the command only when there is no hot
            // viewport, no shading-position viewport outside Normal, no active tracker, and a
            // non-zero layout.
            if (this.activeViewport == null)
            {

                //　ビューポート光環境　操作状態が通常ならコマンドへ渡す。
                var viewport2 = this.activeShadingPositionViewport;
                if (viewport2 == null || viewport2.ShadingPositionState == Viewport.ShadingPositionStateFlags.Normal)
                {
                    if (this.activeTracker == null && this.activeCommand != null && drawingPanel.LayoutID != 0)
                    {
                        this.activeCommand.MouseDragingRightDown(drawingPanel, point);
                    }
                }
            }
            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// マウスの中ボタンのダブルダウンを処理する
        /// </summary>
        /// <param name="drawingPanel">ドローイングパネル</param>
        /// <param name="point">座標</param>
        public override void MouseMiddleDoubleClick(DrawingPanel drawingPanel, Point point)
        {
            // The zoom bar command is issued regardless of the point or the panel.
            string arguments = "Child.ZoomBar";
            this.MainForm.OnCommand(arguments);

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// マウスの右ボタンを押したことを処理する
        /// </summary>
        /// <param name="drawingPanel">ドローイングパネル</param>
        /// <param name="point">座標</param>
        public override void ContextMenu(DrawingPanel drawingPanel, Point point)
        {
            //viewport光環境　視点変更状態でないとき
            var viewport = this.activeShadingPositionViewport;
            // The context click is ignored while a shading-position viewport is outside the Normal
            // state, and whenever there is no active command.
            if (viewport == null || viewport.ShadingPositionState == Viewport.ShadingPositionStateFlags.Normal)
            {
                if (this.activeCommand != null)
                {
                    //プロパティかどうか
                    if (IsActivePropertyCommand == true)
                    {
                        // プロパティコマンドのタイミングでPropertyエンティティIDを確定する
                        ResetPropertyEntityID();
                    }

                    //レイアウトID　0なら行かない。
                    if (drawingPanel.LayoutID != 0u)
                    {
                        this.activeCommand.Context(drawingPanel, point);
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ビューポート操作においてオービット操作の開始を処理する
        /// </summary>
        /// <param name="drawingPanel">ドローイングパネル</param>
        /// <param name="point">座標</param>
        public override void OrbitStart(DrawingPanel drawingPanel, Point point)
        {
            // Orbiting applies only to viewport-bar panels. Layout.ToViewportBarNo derives the bar
            // number from the panel's LayoutID.
            if (drawingPanel.IsViewportBar == true)
            {
                // 先に呼ぶ
                drawingPanel.EnableAutoScroll = false;
                ViewportBarOrbitStart(Layout.ToViewportBarNo(drawingPanel.LayoutID), point);
            }
            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// ビューポート操作においてオービット操作を処理する
        /// </summary>
        /// <param name="drawingPanel">ドローイングパネル</param>
        /// <param name="point">座標</param>
        public override void Orbit(DrawingPanel drawingPanel, Point point)
        {
            // Orbit moves are passed on only after an orbit has started on this panel.
            if (drawingPanel.IsViewportBar == true
                && ViewportBarIsOrbitStart(drawingPanel) == true)
            {
                ViewportBarOrbit(Layout.ToViewportBarNo(drawingPanel.LayoutID), point);
            }
            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// ビューポート操作においてオービット操作の終了を処理する
        /// </summary>
        /// <param name="drawingPanel">ドローイングパネル</param>
        public override void OrbitEnd(DrawingPanel drawingPanel)
        {
            // Ends the orbit under the same conditions as Orbit, so an end without a start does
            // nothing.
            if (drawingPanel.IsViewportBar == true
                && ViewportBarIsOrbitStart(drawingPanel) == true)
            {
                ViewportBarOrbitEnd(Layout.ToViewportBarNo(drawingPanel.LayoutID));
            }
            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// 　マウスを移動したことを処理する
        /// </summary>
        /// <param name="drawingPanel">ドローイングパネル</param>
        /// <param name="point">座標</param>
        public override void MouseMove(DrawingPanel drawingPanel, Point point)
        {
            // The active tracker, viewport and shading position are recomputed first, so the
            // dispatch below acts on what lies under the pointer now.
            SetActiveTracker(drawingPanel, point);
            SetActiveViewport(drawingPanel, point);
            SetActiveShadingPosition(drawingPanel, point);

            //特定キーとの絡みで隠れさせたトラッカーを解除する必要があったりなかったりする
            this.trackers.ResetHiddenBySpaceKey(drawingPanel, point);

            // Move handling follows the same order as the other handlers: hot viewport, then
            // shading state, then tracker, then command.
            if (this.activeViewport == null)
            {
                //ビューポート光環境　視点変更中でないなら
                var viewport2 = this.activeShadingPositionViewport;
                if (viewport2 == null || viewport2.ShadingPositionState == Viewport.ShadingPositionStateFlags.Normal)
                {
                    // トラッカー操作
                    var tracker = this.activeTracker;
                    if (tracker != null)
                    {
                        tracker.MouseMove(drawingPanel, point);
                    }
                    else if (this.activeCommand != null)
                    {
                        // When crackingException is set, a CrackingException is thrown before the
                        // command sees the move.
                        if (this.crackingException == true) throw new CrackingException();

                        if (drawingPanel.LayoutID != 0)
                        {
                            // The active tracker is recomputed after the command's move handling,
                            // so it reflects any tracker changes that call made.
                            this.activeCommand.MouseMove(drawingPanel, point);
                            SetActiveTracker(drawingPanel, point);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// マウスがビューポートから離れることを処理する
        /// </summary>
        /// <param name="drawingPanel">ドローイングパネル</param>
        public override void MouseLeave(DrawingPanel drawingPanel)
        {
            // The command is told about the leave under the usual conditions before the active
            // states are cleared, because those conditions read the states.
            if (this.activeViewport == null)
            {
                var viewport = this.activeShadingPositionViewport;
                if (viewport == null || viewport.ShadingPositionState == Viewport.ShadingPositionStateFlags.Normal)
                {
                    if (this.activeTracker == null && this.activeCommand != null && drawingPanel.LayoutID != 0u)
                    {
                        this.activeCommand.MouseLeave(drawingPanel);
                    }
                }
            }
            // Viewport, shading position and tracker are cleared on every leave, whichever branch
            // ran above.
            this.ClearActiveViewport(drawingPanel);
            this.ClearActiveShadingPosition(drawingPanel);
            this.ClearActiveTracker(drawingPanel);
        }

        /// <summary>
        /// マウスが活動領域上にホバーしていることをフォームに通知する
        /// </summary>
        /// <param name="drawingPanel">ドローイングパネル</param>
        public override void MouseHover(DrawingPanel drawingPanel)
        {
            // Hover reaches the command only when nothing else (hot viewport, shading-position
            // state or tracker) holds the pointer.
            if (this.activeViewport == null)
            {
                var shadingPositionViewport = this.activeShadingPositionViewport;
                if (shadingPositionViewport == null || shadingPositionViewport.ShadingPositionState == Viewport.ShadingPositionStateFlags.Normal)
                {
                    if (this.activeTracker == null && this.activeCommand != null && drawingPanel.LayoutID != 0u)
                    {
                        this.activeCommand.MouseHover(drawingPanel);
                    }
                }
            }

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// キー押下
        /// </summary>
        /// <param name="drawingPanel">描画パネル</param>
        /// <param name="e">キーイベント引数</param>
        public override void KeyDown(DrawingPanel drawingPanel, KeyEventArgs e)
        {
            // Keys go only to the active command and only for a non-zero layout. Trackers receive
            // no key events here.
            if (this.activeCommand != null && drawingPanel.LayoutID != 0u)
            {
                this.activeCommand.KeyDown(
                    drawingPanel, e);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// キー押下
        /// </summary>
        /// <param name="drawingPanel">描画パネル</param>
        /// <param name="e">キーイベント引数</param>
        public override void KeyPress(DrawingPanel drawingPanel, KeyPressEventArgs e)
        {
            // Same gate as KeyDown.
            if (this.activeCommand != null && drawingPanel.LayoutID != 0u)
            {
                this.activeCommand.KeyPress(
                    drawingPanel, e);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// カレントビューポートを切り替える
        /// </summary>
        /// <param name="drawingPanel"></param>
        /// <param name="point"></param>
        public override void SetCurrentViewport(DrawingPanel drawingPanel, Point point)
        {
            // With no active command, the null-conditional gives null, which is not true, so
            // switching is allowed. It is blocked only when a command returns true for
            // DisableChangeCurrentViewport.
            if (activeCommand?.DisableChangeCurrentViewport != true)
            {
                // A missing layout ends the call without a switch.
                var layout = this.database.Layouts[drawingPanel.LayoutID];
                if (layout == null)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // Only a click on a viewport's margin triangle selects a viewport. Any other point
                // leaves the current viewport as it is.
                Viewport viewport = layout.FindViewportWithMarginTriangle(drawingPanel, point);

                //点の場所にViewPortの三角形が存在してたら
                if (viewport != null)
                {
                    // Nothing runs when the clicked viewport is already current. Otherwise the ID
                    // is set, then the rubber is redrawn, the layer panel refreshed and the
                    // command notified, in that order.
                    uint viewportID = viewport.ID;
                    if (layout.CurrentViewportID != viewportID)
                    {
                        // カレントビューポートを設定する
                        layout.CurrentViewportID = viewportID;

                        // ラバーを再描画する
                        this.SetRedrawRubber(layout.ID);

                        // レイヤーパネルの状態を更新する
                        this.layersPanel.UpdateState();

                        var command = this.activeCommand;
                        if (command != null)
                        {
                            // The command is notified last, after the layout and the layer panel
                            // already show the new viewport.
                            command.OnCurrentViewportChanged();
                        }
                    }
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// マウスの中ボタンによるスクロールを開始する
        /// </summary>
        /// <param name="drawingPanel">ドローイングパネル</param>
        /// <param name="point">座標</param>
        public override bool StartViewportScroll(DrawingPanel drawingPanel, Point point)
        {
            // Always returns false, so middle-button scrolling is never started from here.
            return false;
        }

        /// <summary>
        /// マウスの中ボタンによるスクロール処理を行う
        /// </summary>
        /// <param name="drawingPanel">ドローイングパネル</param>
        /// <param name="point1">座標</param>
        /// <param name="point2">座標</param>
        public override void ViewportScroll(DrawingPanel drawingPanel, Point point1, Point point2)
        {
            // Intentionally does nothing; scrolling is not handled by this document.
            return;
        }

        /// <summary>
        /// マウスの中ボタンによるスクロールをキャンセルする
        /// </summary>
        /// <param name="drawingPanel">ドローイングパネル</param>
        /// <param name="point">座標</param>
        public override void ResetViewportScroll(DrawingPanel drawingPanel, Point point)
        {
            // Does nothing, matching ViewportScroll.
            return;
        }

        /// <summary>
        /// マウスの中ボタンによるスクロールを終了する
        /// </summary>
        /// <param name="drawingPanel">ドローイングパネル</param>
        public override void EndViewportScroll(DrawingPanel drawingPanel)
        {
            // scrollViewport is read from the field set elsewhere. When it is null, ending the
            // scroll does nothing.
            var viewport = this.scrollViewport;
            if (viewport != null)
            {
                // The viewport's ID is recorded with the database's temporary-save IDs.
                this.database.AddSaveTemporaryID(viewport.ID);

                // Auto hidden lines are recreated once, when the scroll ends. The wait cursor is
                // shown during the update, and the previous cursor is restored afterwards.
                if (scrollViewport.AutoHiddenLine == true)
                {
                    var cursor = Cursor.Current;
                    var cursors = "WaitCursor";
                    Cursor.Current = Application.Cursors[cursors];
                    this.UpdateAutoHiddenLines(scrollViewport.ID, UpdateAutoHiddenLinesMode.Create);
                    Cursor.Current = cursor;
                }

                // The field is cleared so a repeated end call does nothing.
                this.scrollViewport = null;
            }
        }
    }
}
