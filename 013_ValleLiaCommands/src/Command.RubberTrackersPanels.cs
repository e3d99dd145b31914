/*
 * Connects a command to its document and database, and holds this command's own rubber items,
 * trackers and ribbon page. Rubber items and trackers are each kept in a local list that mirrors
 * what was put into the document, so clearing removes only what this command added. Search list
 * rows are built from entities found by external ID and ID, with a colour for drawing comparisons.
 * Redraw, rebuild, export, print and shading requests are forwarded to the document or database.
 * Panels go onto a ribbon page made on first insert and dropped by ClearPanel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Shading;
using ValleLia.Primitives;
using static ValleLia.Application;

using SpreadsheetGear;
using System.Windows.Forms;
using System.Text;
using Rectangle = System.Drawing.Rectangle;
using Viewport = ValleLia.Drawing.Viewport;
using ElectricWire = ValleLia.Entities.Facility.ElectricWire;
using Layer = ValleLia.Drawing.Layer;

namespace ValleLia.Commands {
    /// <summary>
    /// コマンドクラス
    /// </summary>
    public abstract partial class Command {
        /// <summary>
        /// 干渉検査用エンティティ登録
        /// </summary>
        protected void RegisterForInterference(DbEntities entities) {
            // Sorts the given entities into sleeves and beam penetration areas; the two checks are
            // separate, so an entity that is both kinds lands in both lists.
            var sleeves = new DbEntities();
            var penetrations = new DbEntities();
            foreach (var entity in entities.Values) {
                if (entity is ISleeve) {
                    sleeves.Add(entity);
                }
                if (entity is IBeamPenetrationArea) {
                    penetrations.Add(entity);
                }
            }
            // With nothing to register, returns before looking up or creating any interference
            // entity in the database.
            if (sleeves.Count == 0 && penetrations.Count == 0) {
                // GC.KeepAlive(this) keeps this command instance reachable up to this point; many
                // calls in this class are followed by it.
                GC.KeepAlive(this);
                return;
            }
            DbEntities entitySleeves = database.FindEntities(typeof(InterferenceSleeve));
            GC.KeepAlive(this);
            InterferenceSleeve sleeve = null;
            // Reuses the first InterferenceSleeve the database already holds and creates one only
            // when there is none, so repeated calls add their targets to the same holder.
            if (entitySleeves != null && 0 < entitySleeves.Count) {
                foreach (var entity in entitySleeves.Values) {
                    sleeve = entity as InterferenceSleeve;
                    break;
                }
            } else {
                sleeve = (InterferenceSleeve)database.CreateEntity(typeof(InterferenceSleeve));
                GC.KeepAlive(this);
            }
            // The penetration holder follows the same find-or-create rule, through FindEntity
            // rather than FindEntities.
            var penetration = database.FindEntity(typeof(InterferenceBeamPenetrationArea)) as InterferenceBeamPenetrationArea;
            GC.KeepAlive(this);
            if (penetration == null) {
                penetration = (InterferenceBeamPenetrationArea)database.CreateEntity(typeof(InterferenceBeamPenetrationArea));
                GC.KeepAlive(this);
            }
            // Each target is linked under a name built from its ID cast to int, e.g. ID 42 gives
            // get_InterferenceTagets(42); the last two arguments are passed as null.
            foreach (var sleeveEntity in sleeves.Values) {
                sleeve.AddLinkageItem(PrmName.get_InterferenceTagets((int)sleeveEntity.ID), sleeveEntity, null, null);
            }
            foreach (var penetrationEntity in penetrations.Values) {
                penetration.AddLinkageItem(PrmName.get_InterferenceTagets((int)penetrationEntity.ID), penetrationEntity, null, null);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 配線長チェック対象エンティティかどうか
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>配線長チェック対象エンティティかどうか</returns>
        protected static bool IsTargetEntityOfWiringLength(DbEntity entity) {
            // Wires, machines and wire height symbols are the only kinds that count; the third
            // check uses as with a null test, which gives the same answer as is for a class type.
            if (entity is ElectricWire) {
                return true;
            }
            if (entity is Machine) {
                return true;
            }
            if (entity as ElectricWireHeightSymbol != null) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 作業情報の再取得を行っているか
        /// </summary>
        /// <returns>再取得を行っているか</returns>
        public bool RepeatTemp() {
            // The answer comes from Application.CommandOperation; this instance adds nothing to
            // it.
            bool result = Application.CommandOperation.RepeatTemp();
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// コンテキストフォームのクローズ
        /// </summary>
        public void CloseContextForm() {
            // Does nothing when no context form is open.
            if (contextForm != null) {
                contextForm.Close();
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// コンテキストフォームのクローズイベント
        /// </summary>
        /// <param name="object">オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void Closed_ContextForm(object @object, System.EventArgs e) {
            // Handles the close of the context form; when contextForm is already null it returns
            // at once.
            if (contextForm == null) {
                return;
            }
            // When the setting is on and the cursor is still inside the form's bounds at close, it
            // is moved back to contextFormStartPoint; a cursor already outside the form stays
            // where it is.
            if (Application.StaticSettings.MoveMouseCursorOnContextForm) {
                System.Drawing.Point startPoint = System.Windows.Forms.Cursor.Position;
                Rectangle contextFormRange = contextForm.Bounds;
                if (contextFormRange.Contains(startPoint)) {
                    System.Windows.Forms.Cursor.Position = contextFormStartPoint;
                }
            }
            // A null field means no context form is open, which both CloseContextForm and this
            // handler test.
            contextForm = null;
        }
        /// <summary>
        /// 注視点設定
        /// </summary>
        /// <param name="point">注視点</param>
        /// <param name="model">モデル空間かどうか</param>
        public void LookAt(ValleLia.Math.Point point, bool model, bool animation) {
            // All three arguments go to the document unchanged.
            document.LookAt(point, model, animation);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ラバーアイテム追加
        /// </summary>
        /// <param name="item">ラバーアイテム</param>
        protected void AddRubberItem(IRubberItem item) {
            // rubberItems mirrors the rubber items this command has put into the document, so each
            // add and remove here changes both lists in the same call.
            rubberItems.Add(item);
            document.AddRubberItem(item);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ラバーアイテム削除
        /// </summary>
        /// <param name="item">ラバーアイテム</param>
        protected void RemoveRubberItem(IRubberItem item) {
            // Both sides must stay in step, because ClearRubberItem removes from the document only
            // what rubberItems still lists.
            rubberItems.Remove(item);
            document.RemoveRubberItem(item);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ラバーアイテムのクリア
        /// </summary>
        protected void ClearRubberItem() {
            // Takes each of this command's items out of the document first and then empties the
            // local list, so document rubber items not listed here are left in place.
            if (0 < rubberItems.Count) {
                foreach (var item in rubberItems.List) {
                    document.RemoveRubberItem(item);
                }
                rubberItems.Clear();
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ラバーアイテムの個数
        /// </summary>
        protected int RubberItemCount() {
            int result = rubberItems.Count;
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// ブリンクラバーのクリア
        /// </summary>
        protected void ClearBlinkRubberItem() {
            // Only blinking items are removed; all others stay in both lists.
            if (0 < rubberItems.Count) {
                var blinks = new RubberItems();
                foreach (var item in rubberItems.List) {
                    if (item.IsBlink()) {
                        document.RemoveRubberItem(item);
                        blinks.Add(item);
                    }
                }
                // Removal from rubberItems happens in a second pass over the collected blinks, so
                // the list is not changed inside the loop that walks it.
                foreach (var item in blinks.List) {
                    rubberItems.Remove(item);
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 部材探索結果用ラバーアイテムの設定
        /// </summary>
        /// <param name="item">部材探索結果用ラバーアイテム（nullの場合はクリア）</param>
        protected void SetPartsSearchRubberItem(RubberOfPartsSearch item) {
            // The parts search, pickup and marker rubbers go straight to the document and are not
            // tracked in rubberItems, so ClearRubberItem and ClearBlinkRubberItem leave them
            // alone.
            document.SetPartsSearchRubberItem(item);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 部材探索結果用ラバーアイテムの非表示
        /// </summary>
        /// <param name="hide">非表示かどうか</param>
        protected void HideRubberOfPartsSearch(bool hide) {
            // The hide flag is forwarded on its own; no item is passed here.
            document.HideRubberOfPartsSearch(hide);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ピックアップ用ラバーアイテムの設定
        /// </summary>
        /// <param name="item">ピックアップ用ラバーアイテム（nullの場合はクリア）</param>
        protected void SetPickupRubberItem(RubberOfPickup item) {
            // Pickup rubber uses the same pattern as the parts search rubber: forwarded to the
            // document, outside rubberItems.
            document.SetPickupRubberItem(item);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ピックアップ用ラバーアイテムの非表示
        /// </summary>
        /// <param name="hide">非表示かどうか</param>
        protected void HideRubberOfPickup(bool hide) {
            document.HideRubberOfPickup(hide);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// マーカー用ラバーアイテムの設定
        /// </summary>
        /// <param name="item">マーカー用ラバーアイテム（nullの場合はクリア）</param>
        protected void SetMarkerRubberItem(RubberOfMarker item) {
            // Marker rubber also bypasses rubberItems and goes only to the document.
            document.SetMarkerRubberItem(item);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// マーカー用ラバーアイテムの非表示
        /// </summary>
        /// <param name="hide">非表示かどうか</param>
        protected void HideRubberOfMarker(bool hide) {
            document.HideRubberOfMarker(hide);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 図面間比較検索アイテムの生成
        /// </summary>
        /// <param name="externalID">外部参照ID</param>
        /// <param name="id">ID</param>
        /// <returns>図面間比較検索アイテム</returns>
        public PartsSearchPanel.SearchItem CreateSearchItem(uint externalID, uint id) {
            // Builds a plain row with comparison type None, so the switch in the main overload
            // sets no rubber colour.
            return CreateSearchItem(externalID, id, PartsSearchPanel.SearchItemOfDrawingsComparison.ComparisonTypes.None);
        }
        /// <summary>
        /// The search list row of an element that passes through a fire compartment: the element's
        /// row (see the overload above), with the compartment's name as its second name and the
        /// crossing point as its base point, so the list leads to where it passes. The compartment's
        /// own key stays with the caller's check item. An element that is not found gives null.
        /// </summary>
        public PartsSearchPanel.SearchItem CreateSearchItem(uint externalID, uint id, EntityKey fireCompartmentID, string fireCompartmentName, ValleLia.Math.Point crossPoint) {
            // Only Name2 and BasePoint are changed after the plain row is built; every other field
            // keeps what the main overload filled in.
            PartsSearchPanel.SearchItem item = CreateSearchItem(externalID, id, PartsSearchPanel.SearchItemOfDrawingsComparison.ComparisonTypes.None);
            if (item != null) {
                item.Name2 = fireCompartmentName;
                item.BasePoint = crossPoint;
            }
            GC.KeepAlive(this);
            return item;
        }

        /// <summary>
        /// The search list row of an element of the drawing (externalID 0) or of a reference: its
        /// appellation, kind, layer, purpose, parts code and base floor, its base point and box.
        /// In a drawings comparison the rubber text is red for an element found only before, blue
        /// for one found only after and yellow for one on both sides (changed). An element that
        /// is not found gives null.
        /// </summary>
        public PartsSearchPanel.SearchItem CreateSearchItem(uint externalID, uint id, PartsSearchPanel.SearchItemOfDrawingsComparison.ComparisonTypes comparisonType) {
            // FindEntity resolves the pair of external ID and ID; a result that is not an Entity
            // is handled like a missing one and gives null.
            Entity entity = FindEntity(externalID, id) as Entity;
            if (entity == null) {
                GC.KeepAlive(this);
                return null;
            }
            PartsSearchPanel.SearchItem item = new PartsSearchPanel.SearchItem();
            item.ExternalID = externalID;
            item.ID = id;
            CommonEntity commonEntity = entity as CommonEntity;
            // Only a CommonEntity carries a layout; every other kind gets layout 0.
            item.LayoutID = commonEntity != null ? commonEntity.LayoutID : 0;
            item.Name1 = entity.Appellation;
            // The kind name comes from Application.EntityInfos when that table is set and has the
            // type; otherwise the raw EntityType string is shown.
            EntityInfo info = Application.EntityInfos != null ? Application.EntityInfos[entity.EntityType] : null;
            item.EntityName = info != null ? info.Name : entity.EntityType;
            item.LayerName = entity.LayerName;
            FacilityEntity facilityEntity = entity as FacilityEntity;
            // The purpose name is looked up only for a facility entity with a nonzero PurposeID
            // and a database; an ID that finds no Purpose gives an empty name, and in all other
            // cases PurposeName is not assigned here.
            if (facilityEntity != null && facilityEntity.PurposeID != 0 && entity.Database != null) {
                Purpose purpose = entity.Database.FindEntity(facilityEntity.PurposeID) as Purpose;
                item.PurposeName = purpose != null ? purpose.PurposeName : "";
            }
            PartsEntity partsEntity = entity as PartsEntity;
            // Parts code and base floor fall back to empty strings for entities that are not of
            // those kinds.
            item.PartsCode = partsEntity != null ? partsEntity.PartsCode : "";
            IBaseFloorName floorEntity = entity as IBaseFloorName;
            item.BaseFloorName = floorEntity != null ? floorEntity.BaseFloorName : "";
            item.BasePoint = entity.BasePoint;
            item.Box = entity.GetBoundingBox();
            // None, or any value with no case here, leaves RubberColor at whatever SearchItem
            // holds by default.
            switch (comparisonType) {
                case PartsSearchPanel.SearchItemOfDrawingsComparison.ComparisonTypes.Before:
                    item.RubberColor = System.Drawing.Color.Red;
                    break;
                case PartsSearchPanel.SearchItemOfDrawingsComparison.ComparisonTypes.After:
                    item.RubberColor = System.Drawing.Color.Blue;
                    break;
                case PartsSearchPanel.SearchItemOfDrawingsComparison.ComparisonTypes.Both:
                    item.RubberColor = System.Drawing.Color.Yellow;
                    break;
            }
            GC.KeepAlive(this);
            return item;
        }
        /// <summary>
        /// トラッカー群追加
        /// </summary>
        /// <param name="trackers">親密点群</param>
        protected void AddTrackers(Trackers trackers) {
            // Each tracker goes into both this command's list and the document, and the window
            // redraw is requested once after the whole batch rather than once per tracker.
            foreach (var tracker in trackers.List) {
                this.trackers.Add(tracker);
                document.AddTracker(tracker);
            }
            SetRedrawWindow();
        }
        /// <summary>
        /// 親密点追加
        /// </summary>
        /// <param name="tracker">親密点</param>
        protected void AddTracker(Tracker tracker) {
            // Trackers follow the rubber item pattern, but each change also requests a window
            // redraw.
            trackers.Add(tracker);
            document.AddTracker(tracker);
            SetRedrawWindow();
        }
        /// <summary>
        /// 親密点削除
        /// </summary>
        /// <param name="tracker">親密点</param>
        protected void RemoveTracker(Tracker tracker) {
            trackers.Remove(tracker);
            document.RemoveTracker(tracker);
            SetRedrawWindow();
        }
        /// <summary>
        /// 親密点のクリア
        /// </summary>
        protected void ClearTracker() {
            // Removes only this command's trackers from the document before emptying the local
            // list; the window redraw is requested even when the list was already empty.
            if (0 < trackers.Count) {
                foreach (var tracker in trackers.List) {
                    document.RemoveTracker(tracker);
                }
                trackers.Clear();
            }
            SetRedrawWindow();
        }
        /// <summary>
        /// トラッカー群に含まれているか
        /// </summary>
        /// <param name="tracker">トラッカー</param>
        /// <returns>トラッカー群に含まれているか</returns>
        public bool ContainsTracker(Tracker tracker) {
            // Checks only this command's list, not every tracker in the document.
            bool result = trackers.Contains(tracker);
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 親密点の検索
        /// </summary>
        /// <param name="drawingPanel">対象ビュー</param>
        /// <param name="range">対象範囲（矩形）</param>
        /// <returns>親密点郡</returns>
        public List<Tracker> FindTrackers(DrawingPanel drawingPanel, Rectangle range) {
            // Holding Shift switches the mode from Intersect to SweepIntersect; the key state is
            // read at the moment of the call, so the same rectangle can return different trackers.
            TrackerMode mode = Application.ModifierKeys.Shift ? TrackerMode.SweepIntersect : TrackerMode.Intersect;
            // Searches only this command's trackers, in the given view and screen rectangle.
            List<Tracker> result = trackers.Find(drawingPanel, range, mode);
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// データベースの取得
        /// </summary>
        /// <param name="externalID">外部参照ID</param>
        /// <returns></returns>
        public Database GetDatabase(uint externalID) {
            // 0xffffffff selects the frame external reference database, 0 selects this drawing's
            // own database, and any other value is looked up among the external references.
            if (externalID == 0xffffffff) {
                Database database = this.database.FrameExternalReferenceDatabase;
                GC.KeepAlive(this);
                return database;
            } else if (externalID == 0) {
                return this.database;
            } else {
                ExternalReferenceDatabases externalReferenceDatabases = this.database.ExternalReferenceDatabases;
                GC.KeepAlive(this);
                ExternalReferenceDatabases.Item item = externalReferenceDatabases.Find(externalID);
                // An external ID with no matching reference gives null, so callers must handle a
                // missing database.
                if (item == null) {
                    return null;
                }
                Database database1 = item.Database;
                GC.KeepAlive(this);
                return database1;
            }
        }
        /// <summary>
        /// シート内エンティティの再作成
        /// </summary>
        /// <param name="layoutID">レイアウトID</param>
        protected void SetUpdateDrawEntityByLayer(uint layoutID) {
            // Reads the field into a local once and does nothing when no database is attached.
            Database database = this.database;
            if (database != null) {
                database.SetUpdateDrawEntityByLayer(layoutID);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// シート内エンティティの再作成
        /// </summary>
        protected void SetUpdateDrawEntityByLayer() {
            Database database = this.database;
            if (database != null) {
                database.SetUpdateDrawEntityByLayer();
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 図面表示更新要求
        /// </summary>
        /// <param name="layoutID">レイアウトID</param>
        protected void SetRedrawLayout(uint layoutID) {
            // Each SetRedraw method below reads the document into a local and skips the request
            // when none is attached, so it is harmless to call before a document is set.
            ValleLia.Databases.Document document = this.document;
            if (document != null) {
                document.SetRedrawLayout(layoutID);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 図面表示更新要求
        /// </summary>
        protected void SetRedrawLayout() {
            ValleLia.Databases.Document document = this.document;
            if (document != null) {
                document.SetRedrawLayout();
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 選択表示更新要求
        /// </summary>
        /// <param name="layoutID">レイアウトID</param>
        protected void SetRedrawSelect(uint layoutID) {
            ValleLia.Databases.Document document = this.document;
            if (document != null) {
                document.SetRedrawSelect(layoutID);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 選択表示更新要求
        /// </summary>
        protected void SetRedrawSelect() {
            ValleLia.Databases.Document document = this.document;
            if (document != null) {
                document.SetRedrawSelect();
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ラバー表示更新要求
        /// </summary>
        /// <param name="layoutID">レイアウトID</param>
        protected void SetRedrawRubber(uint layoutID) {
            ValleLia.Databases.Document document = this.document;
            if (document != null) {
                document.SetRedrawRubber(layoutID);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ラバー表示更新要求
        /// </summary>
        protected void SetRedrawRubber() {
            ValleLia.Databases.Document document = this.document;
            if (document != null) {
                document.SetRedrawRubber();
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ラバーの無効化
        /// </summary>
        protected void Invalidate() {
            // Invalidating requests only a rubber redraw; layout, selection and window redraws are
            // not requested.
            SetRedrawRubber();
        }
        /// <summary>
        /// ウインドウ描画更新要求
        /// </summary>
        /// <param name="layoutID">レイアウトID</param>
        protected void SetRedrawWindow(uint layoutID) {
            ValleLia.Databases.Document document = this.document;
            if (document != null) {
                document.SetRedrawWindow(layoutID);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ウインドウ描画更新要求
        /// </summary>
        protected void SetRedrawWindow() {
            ValleLia.Databases.Document document = this.document;
            if (document != null) {
                document.SetRedrawWindow();
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// モデル空間エンティティの再作成
        /// </summary>
        protected void SetUpdateDrawEntity() {
            // This call and the other direct database calls below have no null check, so a
            // database must be attached before they run.
            database.SetUpdateDrawEntity();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// モデル空間エンティティの再作成
        /// </summary>
        /// <param name="ids">モデル空間エンティティのID一覧</param>
        protected void SetUpdateDrawEntityByModelEntity(UInt32CollectionDictionary ids) {
            database.SetUpdateDrawEntityByModelEntity(ids);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// モデル空間エンティティの再作成
        /// </summary>
        /// <param name="ids">モデル空間エンティティのID一覧</param>
        protected void SetUpdateDrawEntityByModelEntityIncludeLinkEntity(UInt32CollectionDictionary ids) {
            // Unlike the previous variant, this one goes through the document rather than the
            // database.
            document.SetUpdateDrawEntityByModelEntityIncludeLinkEntity(ids);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 最前面に配置
        /// </summary>
        /// <param name="entities">エンティティ群</param>
        protected void EntityToFront(DbEntities entities) {
            database.EntityToFront(entities);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 最背面に配置
        /// </summary>
        /// <param name="entities">エンティティ群</param>
        protected void EntityToBack(DbEntities entities) {
            database.EntityToBack(entities);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ビューポートを表示対象とするシート内エンティティの再作成
        /// </summary>
        /// <param name="viewport">ビューポート</param>
        protected void UpdateDrawEntityByScroll(Viewport viewport) {
            // Null-checked like the layer variants, so it does nothing without a database.
            Database database = this.database;
            if (database != null) {
                database.UpdateDrawEntityByScroll(viewport);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ビューポートを表示対象とするシート内エンティティの再作成
        /// </summary>
        /// <param name="viewport">ビューポート</param>
        protected void UpdateDrawEntityByAutoHiddenLine(Viewport viewport) {
            Database database = this.database;
            if (database != null) {
                database.UpdateDrawEntityByAutoHiddenLine(viewport);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 印刷
        /// </summary>
        /// <param name="drawingResource">描画リソース</param>
        protected void Print(DrawingResource drawingResource) {
            database.Print(drawingResource);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 印刷プレビュー
        /// </summary>
        /// <param name="drawingResource">描画リソース</param>
        /// <param name="drawEntitiesCache">描画エンティティキャッシュ</param>
        protected void PrintPreview(DrawingResource drawingResource, Dictionary<string, DrawEntities> drawEntitiesCache) {
            database.PrintPreview(drawingResource, drawEntitiesCache);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// インポート用ユニークグループ名の取得
        /// </summary>
        /// <param name="checkName">文書名（拡張子なし）</param>
        /// <param name="extension">拡張子</param>
        /// <returns></returns>
        public string GetImportUniqueName(string checkName, string @extension) {
            // Starts from checkName and returns it unchanged when none of the 1000 candidates is
            // free.
            string result = checkName;
            StringCollection groupNames = new StringCollection();
            groupNames.AddRange(database.LayoutGroupOrder);
            GC.KeepAlive(this);
            // Candidate 1 is the bare name and later ones add a counter, e.g. plan, plan(2),
            // plan(3) and so on up to plan(1000).
            for (int number = 1; number <= 1000; number++) {
                string targetName = checkName;
                if (1 < number) {
                    targetName = checkName + "(" + number + ")";
                }
                // A candidate that is already a layout group name is skipped without checking any
                // layer.
                if (groupNames.Contains(targetName) == false) {
                    Layers layers = database.Layers;
                    GC.KeepAlive(this);
                    bool used = false;
                    // A candidate is taken only if no layer's file name and no layer's group name
                    // begins with it plus the extension; e.g. with checkName plan and extension
                    // .dxf, a layer file named plan.dxf rules out plan, so plan(2) is tried next.
                    foreach (Layer layer in layers.LayerCollection) {
                        if (string.IsNullOrEmpty(layer.Filename) == false) {
                            if (layer.Filename.StartsWith(targetName + @extension)) {
                                used = true;
                                break;
                            }
                        }
                        if (layer.GroupName.StartsWith(targetName + @extension)) {
                            used = true;
                            break;
                        }
                    }
                    // The first free candidate ends the search.
                    if (used == false) {
                        result = targetName;
                        break;
                    }
                }
            }
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// エクスポート
        /// </summary>
        /// <param name="exportResource">エクスポートリソース</param>
        /// <param name="progress">プログレスバーを表示するかどうか</param>
        /// /// <param name="progressStartValue">プログレスバー開始値</param>
        /// /// <param name="progressEndValue">プログレスバー終了値</param>
        /// <returns>エクスポートの可否</returns>
        protected bool Export(ExportResource exportResource, bool progress, int progressStartValue, int progressEndValue) {
            // Progress display and its start and end values go to the database unchanged, and the
            // result is whatever the database export reports.
            bool result = database.Export(exportResource, progress, progressStartValue, progressEndValue);
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// CSV出力
        /// </summary>
        /// <param name="excel">シート（シートは空白範囲をスキップ）</param>
        /// <param name="exportFilePath">出力先ファイルパス</param>
        /// <param name="encoding">エンコード</param>
        /// <returns>成功したかどうか</returns>
        protected bool ExportCSVWithExcel(IWorksheet excel, string exportFilePath, Encoding encoding) {
            // A null sheet, an empty path or a null encoding returns false without writing
            // anything.
            if (excel != null && !string.IsNullOrEmpty(exportFilePath) && encoding != null) {
                try {
                    CSVDocument csv = new CSVDocument();
                    IRange range = excel.UsedRange;
                    // Rows and columns run from index 0 to one past the last used one, so cells
                    // before the used range are read too; e.g. a used range starting at row 2 with
                    // 3 rows gives xCount 5, so rows 0 to 4 are read.
                    int xCount = range.Row + range.RowCount;
                    int yCount = range.Column + range.ColumnCount;
                    int maxRow = -1;
                    for (int x = 0; x < xCount; x++) {
                        List<string> list = new List<string>();
                        int nullCount = 0;
                        for (int y = 0; y < yCount; y++) {
                            // Text is the cell's displayed text, so values are written as they are
                            // formatted in the sheet.
                            string temp = excel.Cells[x, y].Text;
                            if (string.IsNullOrEmpty(temp)) {
                                list.Add("");
                                nullCount += 1;
                            } else {
                                list.Add(temp);
                            }
                        }
                        // A row whose cells are all empty is dropped, so blank rows inside the
                        // data do not appear in the CSV; empty cells inside a kept row stay as
                        // empty fields.
                        if (nullCount == yCount) {
                            continue;
                        }
                        csv.AddLine(list);
                        // maxRow holds the sheet index of the last row that was kept.
                        maxRow = x;
                    }
                    csv.RemoveRangeLines(maxRow + 1, -1);
                    csv.Save(exportFilePath, encoding);
                    return true;
                } catch (Exception) {
                    return false;
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// シェーディング用エンティティの再作成
        /// </summary>
        protected void UpdateShadingEntity() {
            database.UpdateShadingEntity();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 再描画
        /// </summary>
        protected void RedrawShading() {
            database.RedrawShading();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// シェーディング用エンティティの再作成
        /// </summary>
        protected void SetUpdateShadingEntity() {
            database.SetUpdateShadingEntity();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// シェーディング用エンティティの再作成
        /// </summary>
        protected void SetUpdateShadingEntityByLayer() {
            database.SetUpdateShadingEntityByLayer();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// シェーディング用エンティティの再作成
        /// </summary>
        protected void SetUpdateShadingEntityByScene(uint viewportID) {
            database.SetUpdateShadingEntityByScene(viewportID);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// シェーディング用エンティティの再作成
        /// </summary>
        protected void SetUpdateShadingEntityByScene(ShadingView view, uint viewportID) {
            database.SetUpdateShadingEntityByScene(view, viewportID);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 干渉蓄積動画用フレーム情報の更新
        /// </summary>
        protected void InterferenceMovieFrameUpdate() {
            // The main form command keyed Main.ShadingForm runs first, and only then does the
            // database update the interference movie frames.
            string key = "Main.ShadingForm";
            Application.MainForm.OnCommand(key);
            database.InterferenceMovieFrameUpdate();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// シェーディング動画用フレーム情報の初期化
        /// </summary>
        protected void ShadingMovieFrameInit() {
            database.ShadingMovieFrameInit();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 部材仮表示一覧の更新
        /// </summary>
        protected void ShadingPartsOutlineUpdate() {
            database.ShadingPartsOutlineUpdate();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 部材仮表示一覧とプロパティの更新
        /// </summary>
        /// <param name="properties">部材仮表示プロパティ</param>
        protected void ShadingPartsOutlinePropertiesUpdate(PartsProperties properties) {
            database.ShadingPartsOutlinePropertiesUpdate(properties);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// シーンパネルタブ選択とシーンの選択
        /// </summary>
        /// <param name="selectSceneGuid">選択シーンのGUID</param>
        /// <param name="tabName">タブ名称</param>
        protected void ShadingScenePanelUpdate(string selectSceneGuid, string tabName) {
            database.ShadingScenePanelUpdate(selectSceneGuid, tabName);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// サムネイル用ビットマップの取得
        /// </summary>
        /// <param name="thumbnailSize">サムネイルサイズ</param>
        protected System.Drawing.Bitmap GetShadingThumbnail(System.Drawing.Size thumbnailSize) {
            // The thumbnail is taken at the requested size from the shading panel of the
            // database's shading document.
            var result = database.ShadingDocument.ShadingPanel.GetThumbnail(thumbnailSize);
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// シェーディング情報パネルの部材探索
        /// </summary>
        /// <param name="boundingBox">バウンディングボックス</param>
        /// <param name="distance">許容値</param>
        protected void ShadingPanelPartsSearch(Box boundingBox, double distance) {
            database.ShadingPanelPartsSearch(boundingBox, distance);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ビューの設定
        /// </summary>
        /// <param name="boundingBoxes">バウンディングボックスの配列</param>
        /// <param name="distance">視点から表示要素までの距離（倍率）</param>
        /// <param name="autoDirection">自動調整</param>
        protected void ShadingPanelEntityFit(Box[] boundingBoxes, double distance, bool autoDirection) {
            database.ShadingPanelEntityFit(boundingBoxes, distance, autoDirection);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ビューの設定
        /// </summary>
        /// <param name="boundingBox">バウンディングボックス</param>
        /// <param name="distance">視点から表示要素までの距離（倍率）</param>
        /// <param name="autoDirection">自動調整</param>
        protected void ShadingPanelEntityFit(Box boundingBox, double distance, bool autoDirection) {
            database.ShadingPanelEntityFit(boundingBox, distance, autoDirection);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ビューの設定
        /// </summary>
        /// <param name="point">スパンの座標</param>
        /// <param name="distance">視点から表示要素までの距離（倍率）</param>
        /// <param name="sweep">縮小拡大調整込みかどうか</param>
        protected void ShadingPanelEntityFit(ValleLia.Math.Point point, double distance, bool sweep) {
            database.ShadingPanelEntityFit(point, distance, sweep);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// ビューの設定
        /// </summary>
        /// <param name="view">ビューの状態</param>
        /// <param name="viewportID">ビューポートID</param>
        protected void ShadingPanelEntityFit(ShadingView view, uint viewportID) {
            database.ShadingPanelEntityFit(view, viewportID);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// パネルの追加（右側に配置）
        /// </summary>
        /// <param name="control">コントロール</param>
        /// <param name="l">幅</param>
        /// <param name="right">右側に配置</param>
        public void AddPanel(Control control, int l, bool right) {
            // Forwards to the two-argument overload, which registers the panel as visible on the
            // chosen side.
            AddPanel(control, right);
        }
        /// <summary>
        /// パネルの追加（左側に配置）
        /// </summary>
        /// <param name="control">コントロール</param>
        /// <param name="l">幅</param>
        public void AddPanel(Control control, int l) {
            // Forwards to the one-argument overload, which places the panel on the left and
            // visible.
            AddPanel(control);
        }
        /// <summary>
        /// パネルの追加（右側に配置）
        /// </summary>
        /// <param name="control">コントロール</param>
        /// <param name="right">右側に配置</param>
        /// <param name="visible">表示登録</param>
        public void AddPanel(Control control, bool right, bool visible) {
            // Every AddPanel overload ends in InsertPanel with index -1.
            InsertPanel(-1, control, right, visible);
        }
        /// <summary>
        /// パネルの追加（右側に配置）
        /// </summary>
        /// <param name="control">コントロール</param>
        /// <param name="right">右側に配置</param>
        public void AddPanel(Control control, bool right) {
            InsertPanel(-1, control, right, true);
        }
        /// <summary>
        /// パネルの追加（左側に配置）
        /// </summary>
        /// <param name="control">コントロール</param>
        public void AddPanel(Control control) {
            InsertPanel(-1, control, false, true);
        }
        /// <summary>
        /// パネルの追加
        /// </summary>
        /// <param name="index">挿入インデックス（-1は指定なし）</param>
        /// <param name="control">コントロール</param>
        /// <param name="right">右側に配置</param>
        /// <param name="visible">表示登録</param>
        public void InsertPanel(int index, Control control, bool right, bool visible) {
            // The ribbon page is made on first use, named Command and given this command's Name
            // and Image; this happens before the null check, so even a null control creates the
            // page.
            if (ribbonPage == null) {
                this.ribbonPage = new RibbonPage();
                ribbonPage.Name = "Command";
                ribbonPage.Text = Name;
                ribbonPage.Image = Image;
            }
            if (control == null) {
                GC.KeepAlive(this);
                return;
            }
            // AcquireParameters runs on the control before it joins the page; RemovePanel and
            // ClearPanel run UpdateParameters as the matching step when it leaves.
            AcquireParameters(control);
            // With visible false the control is still added, in Invisible mode, so VisiblePanel
            // can switch it later.
            RibbonItem.VisibleMode mode = visible ? RibbonItem.VisibleMode.Visible : RibbonItem.VisibleMode.Invisible;
            if (right) {
                ribbonPage.InsertToRight(index, control, mode);
            } else {
                ribbonPage.InsertToLeft(index, control, mode);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// パネルの追加
        /// </summary>
        /// <param name="index">挿入インデックス（-1は指定なし）</param>
        /// <param name="control">コントロール</param>
        /// <param name="right">右側に配置</param>
        public void InsertPanel(int index, Control control, bool right) {
            // Defaults visibility to true.
            InsertPanel(index, control, right, true);
        }
        /// <summary>
        /// パネルの追加
        /// </summary>
        /// <param name="index">挿入インデックス（-1は指定なし）</param>
        /// <param name="control">コントロール</param>
        public void InsertPanel(int index, Control control) {
            InsertPanel(index, control, false, true);
        }
        /// <summary>
        /// 非表示パネルの追加
        /// </summary>
        /// <param name="control">コントロール</param>
        public void AddInvisiblePanel(Control control) {
            // A left-side panel added in Invisible mode, for VisiblePanel to show later.
            InsertPanel(-1, control, false, false);
        }
        /// <summary>
        /// パネルの表示
        /// </summary>
        /// <param name="control">コントロール</param>
        /// <param name="visible">表示登録</param>
        public void VisiblePanel(Control control, bool visible) {
            // Without a ribbon page there is nothing to show or hide, and the call is ignored.
            if (ribbonPage != null) {
                if (visible == true) {
                    ribbonPage.SetVisibleMode(control, RibbonItem.VisibleMode.Visible);
                } else {
                    ribbonPage.SetVisibleMode(control, RibbonItem.VisibleMode.Invisible);
                }
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// パネルの削除
        /// </summary>
        /// <param name="control">コントロール</param>
        public void RemovePanel(Control control) {
            if (ribbonPage != null) {
                // Order matters: the control leaves the page, UpdateParameters runs on it while it
                // is still alive, then it is disposed, so callers must not reuse it.
                ribbonPage.Remove(control);
                UpdateParameters(control);
                if (control != null) {
                    control.Dispose();
                }
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// パネルのクリア
        /// </summary>
        public void ClearPanel() {
            if (ribbonPage != null) {
                // Every control gets UpdateParameters before any of them is disposed.
                Control[] controls = ribbonPage.GetControls();
                for (int index = 0; index < controls.Length; index++) {
                    UpdateParameters(controls[index]);
                }
                for (int index = 0; index < controls.Length; index++) {
                    if (controls[index] != null) {
                        controls[index].Dispose();
                    }
                }
                // With ribbonPage, layerPanel and designPanel dropped, the next InsertPanel builds
                // a new page.
                ribbonPage.Clear();
                ribbonPage = null;
                layerPanel = null;
                designPanel = null;
            }
        }
        /// <summary>
        /// レイヤーパネルの追加
        /// </summary>
        /// <param name="valueType">値タイプ</param>
        /// <param name="layerKey">レイヤーキー</param>
        /// <param name="defaultGroupName">デフォルトグループ名</param>
        /// <param name="defaultPenColor">デフォルトペン色</param>
        /// <param name="defaultPenWidth">デフォルトペン太さ</param>
        /// <param name="defaultPenPattern">デフォルトペンパターン</param>
        /// <param name="manualMode">手動モード</param>
        protected void AddLayerPanel(LayerPanelValueType valueType, string layerKey, string defaultGroupName, int defaultPenColor, int defaultPenWidth, int defaultPenPattern, bool manualMode) {
            // Forwards the other arguments to the overload without a group name, keeping
            // manualMode.
            AddLayerPanel(valueType, layerKey, defaultPenColor, defaultPenWidth, defaultPenPattern, manualMode);
        }
        /// <summary>
        /// レイヤーパネルの追加
        /// </summary>
        /// <param name="valueType">値タイプ</param>
        /// <param name="layerKey">レイヤーキー</param>
        /// <param name="defaultGroupName">デフォルトグループ名</param>
        /// <param name="defaultPenColor">デフォルトペン色</param>
        /// <param name="defaultPenWidth">デフォルトペン太さ</param>
        /// <param name="defaultPenPattern">デフォルトペンパターン</param>
        protected void AddLayerPanel(LayerPanelValueType valueType, string layerKey, string defaultGroupName, int defaultPenColor, int defaultPenWidth, int defaultPenPattern) {
            // Forwards the other arguments to the overload without a group name.
            AddLayerPanel(valueType, layerKey, defaultPenColor, defaultPenWidth, defaultPenPattern);
        }
    }
}
