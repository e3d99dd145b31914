/*
 * Collects the entities that show in a viewport and maintains automatic envelope (包絡) targets
 * between architecture entities, as part of the shared Command class. The FindViewportEntities
 * overloads test extents against the viewport's display or margin range in one of two ways: from
 * the viewport's cached draw entities, or from each entity's transformed bounding box. For an
 * external-reference database, the ranges are shifted by its base point and the viewport is
 * switched with BeginExternal and EndExternal around the scan. ConvertEntityToDouble swaps each
 * single line for the facility entities it lists. UpdateAutoEnvelope and the SetupAutoEnvelope
 * overloads gather AutoEnvelopeRangeInfo boxes, pair them by 3D overlap and register targets on
 * both entities of a pair, reporting through Application.ProgressBar and stopping early when the
 * user cancels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Security.Principal;
using System.Xml.Serialization;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        /// <summary>
        /// ビュー範囲のエンティティ
        /// </summary>
        /// <param name="database">ビュー範囲を探すデータベース</param>
        /// <param name="viewport">ビューポート</param>
        protected DbEntities FindViewportEntities(Database database, Viewport viewport, bool isExcludePrivateViewport)
        {
            // The result starts empty, so a null viewport yields an empty collection rather than
            // null.
            DbEntities dbEntities = new DbEntities();
            if (viewport != null)
            {
                // RectangleF is a struct, so this is a local copy and shifting it below leaves
                // viewport.Range itself untouched.
                RectangleF viewportRange = viewport.Range;
                //2021/01/11 viewport.Rangeはビューポートの原点移動分が考慮された値のため、原点移動分を戻してから以後の計算を行う。
                viewportRange.X = viewportRange.X - (float)viewport.Offset.X;
                // Example: Range.X 150 with Offset.X 50 gives 100, so the range is back in the
                // same coordinates as the draw entities.
                viewportRange.Y = viewportRange.Y - (float)viewport.Offset.Y;
                RectangleF viewportMarginRange = viewport.MarginRange;
                //2021/01/11 viewport.MarginRangeはビューポートの原点移動分が考慮された値のため、原点移動分を戻してから以後の計算を行う。
                viewportMarginRange.X = viewportMarginRange.X - (float)viewport.Offset.X;
                // The margin range gets the same offset removal, because it is used instead of
                // Range for entities that clip to the margin.
                viewportMarginRange.Y = viewportMarginRange.Y - (float)viewport.Offset.Y;
                // Stays null when an external database has no matching entry in the viewport's
                // external list; the scan below is then skipped and the result stays empty.
                DrawEntities drawEntities = null;
                if (database.IsExternal)
                {
                    // Each entry carries the drawn entities of one external reference; the entry
                    // whose setting ID equals the database's ExternalID is used, and the loop
                    // stops at the first match.
                    List<ExternalDrawEntities> externalDrawEntitiesList = viewport.ExternalDrawEntitiesList;
                    if (externalDrawEntitiesList != null)
                    {
                        foreach (ExternalDrawEntities externalDrawEntities in externalDrawEntitiesList)
                        {
                            if (externalDrawEntities.SettingItem.ID == database.ExternalID)
                            {
                                drawEntities = externalDrawEntities.DrawEntities;
                                break;
                            }
                        }
                    }
                    // The reference base point is run through the viewport's matrix and scale, so
                    // it is in the same units as the ranges it is subtracted from.
                    Point point = database.ExternalReferenceBasePoint;
                    point *= viewport.TransformMatrix;
                    point *= viewport.TransformScale;
                    // Example: after the offset step X is 100; with a transformed base point X of
                    // 20 the range X becomes 80. The entities of the reference are then compared
                    // in their own coordinates.
                    viewportRange.X -= (float)point.X;
                    viewportRange.Y -= (float)point.Y;
                    viewportMarginRange.X -= (float)point.X;
                    viewportMarginRange.Y -= (float)point.Y;
                    // The setting is found on the command's own database field, while the viewport
                    // it names is taken from the database passed in.
                    ExternalReferenceSetting.Item item = this.database.ExternalReferenceSetting.Find(database.ExternalID);
                    if (item != null)
                    {
                        uint viewportID = item.ReferenceViewportID;
                        // Makes the viewport act as the referenced viewport while IsDraw and
                        // IsMarginClip are evaluated for the external entities.
                        viewport.BeginExternal(database.Viewports[viewportID], item);
                    }
                }
                else
                {
                    drawEntities = viewport.DrawEntities;
                }
                if (drawEntities != null)
                {
                    // Only entities already held as draw entities of this viewport are considered,
                    // so whole-database iteration is avoided.
                    foreach (DrawEntity drawEntity in drawEntities.Values)
                    {
                        // Draw entities with TemporaryColor set are left out of the result.
                        if (!(drawEntity.TemporaryColor))
                        {
                            // The draw entity carries only an ID; the real entity is fetched from
                            // the database, and IDs that are not found, or are not Entity, are
                            // skipped.
                            Entity entity = database.FindEntity(drawEntity.ID) as Entity;
                            if (entity != null)
                            {
                                // Entities that the viewport does not display by their display
                                // attributes are never returned, even when their extents overlap.
                                if (entity.IsDraw(viewport))
                                {
                                    // When requested, common entities flagged IsPrivateViewport
                                    // are skipped; other entity types are unaffected by the flag.
                                    if (isExcludePrivateViewport)
                                    {
                                        CommonEntity commonEntity;
                                        commonEntity = entity as CommonEntity;
                                        if (commonEntity != null)
                                        {
                                            if (commonEntity.IsPrivateViewport)
                                            {
                                                continue;
                                            }
                                        }
                                    }
                                    bool isClip;
                                    // Entities that clip to the margin are tested against the
                                    // wider margin range, others against the plain display range.
                                    if (entity.IsMarginClip(viewport))
                                    {
                                        // A margin of 0 is passed, so only a real overlap of the
                                        // drawn extents with the range counts.
                                        isClip = drawEntity.Intersects(viewportMarginRange, 0f);
                                    }
                                    else
                                    {
                                        isClip = drawEntity.Intersects(viewportRange, 0f);
                                    }
                                    if (isClip)
                                    {
                                        dbEntities.Add(entity);
                                    }
                                }
                            }
                        }
                    }
                }
                // Restores the viewport after the external scan; this runs for every external
                // database once a viewport was given.
                if (database.IsExternal)
                {
                    viewport.EndExternal();
                }
            }
            // Entities are added at most once per draw entity visited.
            return dbEntities;
        }

        /// <summary>
        /// Same as the three-argument form with private-viewport entities kept.
        /// </summary>
        protected DbEntities FindViewportEntities(Database database, Viewport viewport)
        {
            return FindViewportEntities(database, viewport, false);
        }

        protected DbEntities FindViewportEntities(Viewport viewport)
        {
            // Uses the command's own database field, with private-viewport entities kept.
            Database d = database;
            return FindViewportEntities(d, viewport, false);
        }

        /// <summary>
        /// Works from each entity's bounding box instead of cached draw entities, so it also finds
        /// entities the viewport has not yet drawn. It returns an empty collection when the
        /// database or viewport is null.
        /// </summary>
        protected DbEntities FindViewportEntitiesNotUseDrawEntities(Database database, Viewport viewport)
        {
            DbEntities result = new DbEntities();
            if (database != null )
            {
                if(viewport != null)
                {
                    // Same offset removal as in FindViewportEntities, so the ranges match the
                    // transformed bounding boxes below.
                    RectangleF viewportRange = viewport.Range;
                    //2021/01/11 viewport.Rangeはビューポートの原点移動分が考慮された値のため、原点移動分を戻してから以後の計算を行う。
                    viewportRange.X = viewportRange.X - (float)viewport.Offset.X;
                    viewportRange.Y = viewportRange.Y - (float)viewport.Offset.Y;
                    RectangleF viewportMarginRange = viewport.MarginRange;
                    //2021/01/11 viewport.MarginRangeはビューポートの原点移動分が考慮された値のため、原点移動分を戻してから以後の計算を行う。
                    viewportMarginRange.X = viewportMarginRange.X - (float)viewport.Offset.X;
                    viewportMarginRange.Y = viewportMarginRange.Y - (float)viewport.Offset.Y;
                    // The external base point shift and the BeginExternal switch mirror
                    // FindViewportEntities.
                    if (database.IsExternal)
                    {
                        Point point = database.ExternalReferenceBasePoint;
                        point *= viewport.TransformMatrix;
                        point *= viewport.TransformScale;
                        viewportRange.X -= (float)point.X;
                        viewportRange.Y -= (float)point.Y;
                        viewportMarginRange.X -= (float)point.X;
                        viewportMarginRange.Y -= (float)point.Y;
                        ExternalReferenceSetting.Item item = this.database.ExternalReferenceSetting.Find(database.ExternalID);
                        if (item != null)
                        {
                            uint viewportID = item.ReferenceViewportID;
                            viewport.BeginExternal(database.Viewports[viewportID], item);
                        }
                    }

                    // Every Entity in the database is visited, which costs more than the
                    // draw-entity scan on large drawings.
                    foreach (Entity entity in database.get_Entities(typeof(Entity)))
                    {
                        // モデルでない部分のエンティティをスキップします。
                        if (entity is CommonEntity && ((CommonEntity)entity).IsModel == false)
                            continue;

                        // 表示属性に応じて、対象のビューポートに対して表示されないエンティティをスキップします。
                        if (entity.IsDraw(viewport) == false)
                            continue;

                        // 2021/01/07 ビューポートのスケールを考慮する
                        var box = entity.GetBoundingBox();
                        // The box is put into viewport space with TransformMatrix and then Scale;
                        // the external shift above used TransformScale.
                        var m = viewport.TransformMatrix;
                        box *= m;
                        box *= viewport.Scale;
                        // Only the X and Y extent of the transformed 3D box is used, so depth is
                        // ignored for the overlap test.
                        RectangleF circumscribedRectangle = box.GetRangeOnXY();
                        RectangleF circumscribedRange = circumscribedRectangle;

                        // RectangleF.IntersectsWith counts rectangles that only share an edge as
                        // overlapping; a zero-width box lying on a range edge is included.
                        bool isClip;
                        // 図面余白開始時
                        if (entity.IsMarginClip(viewport))
                        {
                            // 包囲矩形と余白範囲が重なるか確認する
                            isClip = viewportMarginRange.IntersectsWith(circumscribedRectangle);
                        }
                        else
                        {
                            // 包囲矩形と表示範囲が重なるか確認する
                            isClip = viewportRange.IntersectsWith(circumscribedRectangle);
                        }

                        if (isClip)
                        {
                            result.Add(entity);
                        }
                    }

                    // Restores the viewport after the external scan, as in FindViewportEntities.
                    if (database.IsExternal)
                    {
                        viewport.EndExternal();
                    }

                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a new collection in which each SingleLine is replaced by the facility entities it
        /// lists in OnLineIDs. Other entities are copied as they are.
        /// </summary>
        protected DbEntities ConvertEntityToDouble(DbEntities dbEntities)
        {
            // The input collection is not modified; a null input gives an empty result.
            DbEntities entities = new DbEntities();
            if(dbEntities != null)
            {
                foreach (DbEntity dbEntity in dbEntities.Values)
                {
                    Entity entity = dbEntity as Entity;
                    if(entity != null)
                    {
                        SingleLine line = entity as SingleLine;
                        if(line != null)
                        {
                            // The line itself is not added, only the entities it refers to.
                            for(int i = 0; i < line.OnLineIDs.Count; i++)
                            {
                                uint idBase = line.OnLineIDs[i];
                                // The referenced IDs are looked up within the same external
                                // reference as the line, so lines inside an external drawing
                                // resolve to that drawing's entities.
                                uint idExternal = dbEntity.ExternalID;
                                DbEntity dbEntityBase = database.FindEntity(idExternal, idBase);
                                FacilityEntity baseFacilityEntity = dbEntityBase as FacilityEntity;
                                // IDs that do not resolve to a FacilityEntity are dropped without
                                // notice.
                                if(baseFacilityEntity != null)
                                {
                                    entities.Add(baseFacilityEntity);
                                }
                            }
                        }
                        else
                        {
                            entities.Add(entity);
                        }
                    }
                }
            }
            return entities;
        }
        /// <summary>
        /// Rebuilds envelope targets for entities being created or edited against normal entities,
        /// and optionally between edited ones. Any pair whose 3D range boxes overlap is handed to
        /// EnableAutoEnvelopeTarget in both directions. Normal-to-normal pairs are never examined
        /// here.
        /// </summary>
        protected void UpdateAutoEnvelope()
        {
            //　-- 自動包絡のデバッグを行うかを確認します。
            bool debug = Application.get_Debug("UpdateAutoEnvelope");    //　-- デバッグ
            // デバッグ中はタイマーを開始する。
            if (debug)
            {
                // The timer runs only when the UpdateAutoEnvelope debug switch is on, and is
                // stopped before every return.
                Application.Timekeeper.Start();
            }

            // 変数のクリア
            List<AutoEnvelopeRangeInfo> statusCreateEntities = null;
            // The lists stay null until a first qualifying entity is found; the null checks below
            // rely on that to tell an empty group from an empty list.
            List<AutoEnvelopeRangeInfo> statusEditEntities = null;
            // Normal entities are gathered in a second pass only after created or edited entities
            // are known to exist.
            List<AutoEnvelopeRangeInfo> statusNormalEntities = null;

            // エンティティ間のチェックをする配列の作成と要素数取得
            foreach (DbEntity dbEntity in database.Entities)
            {
                //　-- 作図オブジェクトで自動包絡対象かつサイズ取得可能
                if (dbEntity.IsStatusCreate)
                {
                    // Only ArchitectureEntity instances with CanAutoEnvelope and a non-null range
                    // info take part; other entities are ignored.
                    ArchitectureEntity architectureEntity = dbEntity as ArchitectureEntity;
                    if (architectureEntity != null && architectureEntity.CanAutoEnvelope)
                    {
                        AutoEnvelopeRangeInfo info = architectureEntity.CreateAutoEnvelopeRangeInfo();
                        if (info != null)
                        {
                            //--リスト化
                            if (statusCreateEntities == null)
                            {
                                statusCreateEntities = new List<AutoEnvelopeRangeInfo>();
                            }
                            statusCreateEntities.Add(info);
                        }
                    }
                }
                else if (dbEntity.IsStatusEdit)
                {
                    //　-- 編集オブジェクトで自動包絡対象かつサイズ取得可能
                    ArchitectureEntity architectureEntity = dbEntity as ArchitectureEntity;
                    // IsStatusEdit is only checked when IsStatusCreate is false, so an entity goes
                    // into at most one of these lists.
                    if(architectureEntity != null && architectureEntity.CanAutoEnvelope)
                    {
                        AutoEnvelopeRangeInfo info = architectureEntity.CreateAutoEnvelopeRangeInfo();
                        if (info != null)
                        {
                            //--リスト化
                            if (statusEditEntities == null)
                            {
                                statusEditEntities = new List<AutoEnvelopeRangeInfo>();
                            }
                            statusEditEntities.Add(info);
                        }
                    }
                }
            }

            // 無ければ終了
            if (statusCreateEntities == null && statusEditEntities == null)
            {
                // With nothing created or edited there is nothing to pair, so the database is not
                // scanned for normal entities.
                if (debug)
                {
                    Application.Timekeeper.End("自動包絡なし");
                }
                return;
            }

            //　-- 通常オブジェクトの配列作成
            foreach (DbEntity dbEntity in database.Entities)
            {
                // Entities that are neither normal, created nor edited never enter any list.
                if (dbEntity.IsStatusNormal)
                {
                    {
                        ArchitectureEntity architectureEntity = dbEntity as ArchitectureEntity;
                        if (architectureEntity != null && architectureEntity.CanAutoEnvelope)
                        {
                            AutoEnvelopeRangeInfo info = architectureEntity.CreateAutoEnvelopeRangeInfo();
                            if (info != null)
                            {
                                //--リスト化
                                if (statusNormalEntities == null)
                                {
                                    statusNormalEntities = new List<AutoEnvelopeRangeInfo>();
                                }
                                statusNormalEntities.Add(info);
                            }
                        }
                    }
                }
            }

            // 要素数の確認
            int countCreate;
            // These counts only feed the debug message; the loops below read the lists directly.
            if (statusCreateEntities == null)
            {
                countCreate = 0;
            }
            else
            {
                countCreate = statusCreateEntities.Count;
            }

            // 要素数の確認
            int countEdit;
            if (statusEditEntities == null)
            {
                countEdit = 0;
            }
            else
            {
                countEdit = statusEditEntities.Count;
            }

            // 要素数の確認
            int countStatusNormal;
            if (statusNormalEntities == null)
            {
                countStatusNormal = 0;
            }
            else
            {
                countStatusNormal = statusNormalEntities.Count;
            }

            // 総数
            int totalLength = 0;
            // 自動包絡対象：通常＋作図（作図オブジェクトと通常オブジェクトが接するか）
            if (statusCreateEntities != null)
            {
                if (statusNormalEntities != null)
                {
                    // Create-normal pairs. Example: 2 created and 1000 normal give 2000.
                    totalLength = statusNormalEntities.Count * statusCreateEntities.Count;
                }
            }
            // 編集オブジェクトを移動中には通常オブジェクトと包絡が調整中の状態となり、不具合となるため、
            // 移動終了までは包絡の調整ができないように変更した。
            // あわせて、移動終了時には通常オブジェクトとの包絡調整を行わなくてはならない。
            if (statusEditEntities != null)
            {
                // 自動包絡対象：編集＋通常（編集オブジェクトと通常オブジェクトが接するか）
                if (statusNormalEntities != null)
                {
                    // Edit-normal pairs are added. Example: 3 edited and 1000 normal add 3000.
                    totalLength = totalLength + (statusNormalEntities.Count * statusEditEntities.Count);
                }
                // 自動包絡対象：編集＋編集（編集オブジェクトと編集オブジェクトが接するか）
                if (EnabledUpdateAutoEnvelopeInEdit)
                {
                    // Edit-edit pairs are unordered, so n*(n-1)/2. Multiplication is done before
                    // division, so the result is exact: 3 edited gives 3*2/2 = 3, for a total of
                    // 5003 in the running example.
                    int count = statusEditEntities.Count -1;
                    // Create-edit pairs are not part of this total.
                    totalLength = totalLength + (statusEditEntities.Count * count/2);
                }
            }

            // -- 要素数をメッセージ出力
            if (debug)
            {
                // Prints created, edited and normal counts and the pair total.
                Application.Message.Normal($"自動包絡({countCreate} , {countEdit} , {countStatusNormal}) = {totalLength}");
            }

            // プログレスバーの開始
            bool showProgress = totalLength > 1000000;
            // The progress bar, and with it the chance to cancel, is shown only above one million
            // pair checks. Smaller runs always complete.
            if (showProgress)
            {
                // Cancel is enabled and the step size is 1, so the bar advances once per pair
                // checked.
                Application.ProgressBar.Start(true, "包絡の自動設定", 0, totalLength, 1, 100000);
            }

            // 中断判定用
            bool isCanCel = false;

            // Create-normal and create-edit are only paired when something is being created.
            if (statusCreateEntities != null)
            {
                if (statusNormalEntities != null)
                {
                    // -- 作図＋通常
                    // 各作図オブジェクトと各通常オブジェクトのリスト化された要素で包絡チェックを行う
                    foreach (AutoEnvelopeRangeInfo infoStatusCreate in statusCreateEntities)
                    {
                        // Each created entity is tested against every normal entity.
                        foreach (AutoEnvelopeRangeInfo infoStatusNormal in statusNormalEntities)
                        {
                            // 包絡範囲の確認
                            if (infoStatusCreate.Minimum.X <= infoStatusNormal.Maximum.X && infoStatusCreate.Minimum.Y <= infoStatusNormal.Maximum.Y && infoStatusCreate.Minimum.Z <= infoStatusNormal.Maximum.Z &&
                                infoStatusCreate.Maximum.X >= infoStatusNormal.Minimum.X && infoStatusCreate.Maximum.Y >= infoStatusNormal.Minimum.Y && infoStatusCreate.Maximum.Z >= infoStatusNormal.Minimum.Z)
                            {
                                // 包絡するか確認する。
                                if (infoStatusCreate.Entity.EnableAutoEnvelopeTarget(infoStatusNormal.Entity))
                                {
                                    // 自動包絡対象の追加
                                    infoStatusCreate.Entity.AddAutoEnvelopeTarget(infoStatusNormal.Entity.ID);
                                }
                                // 包絡するか確認する。
                                if (infoStatusNormal.Entity.EnableAutoEnvelopeTarget(infoStatusCreate.Entity))
                                {
                                    // 自動包絡対象の入替え
                                    infoStatusNormal.Entity.AddAutoEnvelopeTarget(infoStatusCreate.Entity.ID);
                                }
                            }

                            // 中断が確認された場合処理中断
                            if (showProgress)
                            {
                                // PerformStep returns true when the user cancelled, which leaves
                                // the inner loop.
                                isCanCel = Application.ProgressBar.PerformStep();
                                if (isCanCel)
                                {
                                    break;
                                }
                            }
                        }
                        // Leaves the outer loop too, and the isCanCel checks keep every later
                        // phase from starting.
                        if (isCanCel)
                        {
                            break;
                        }
                    }
                }
                // 編集オブジェクトを移動中には通常オブジェクトと包絡が調整中の状態となり、不具合となるため、
                // 移動終了までは包絡の調整ができないように変更した。
                // あわせて、移動終了時には通常オブジェクトとの包絡調整を行わなくてはならない。
                if (statusEditEntities != null && isCanCel == false)
                {
                    // -- 作図＋編集=包絡のために包絡対象のリスト化
                    // 各作図オブジェクトと各編集オブジェクトのリスト化された要素で包絡チェックを行う
                    foreach (AutoEnvelopeRangeInfo infoStatusCreate in statusCreateEntities)
                    {
                        // Created-edited pairs only ever add targets; nothing is removed here.
                        foreach (AutoEnvelopeRangeInfo infoStatusEdit in statusEditEntities)
                        {
                            // 包絡範囲の確認
                            if (infoStatusCreate.Minimum.X <= infoStatusEdit.Maximum.X && infoStatusCreate.Minimum.Y <= infoStatusEdit.Maximum.Y && infoStatusCreate.Minimum.Z <= infoStatusEdit.Maximum.Z &&
                                infoStatusCreate.Maximum.X >= infoStatusEdit.Minimum.X && infoStatusCreate.Maximum.Y >= infoStatusEdit.Minimum.Y && infoStatusCreate.Maximum.Z >= infoStatusEdit.Minimum.Z)
                            {
                                // 包絡するか確認する。
                                if (infoStatusCreate.Entity.EnableAutoEnvelopeTarget(infoStatusEdit.Entity))
                                {
                                    // 自動包絡対象の追加
                                    infoStatusCreate.Entity.AddAutoEnvelopeTarget(infoStatusEdit.Entity.ID);
                                }
                                // 包絡するか確認する。
                                if (infoStatusEdit.Entity.EnableAutoEnvelopeTarget(infoStatusCreate.Entity))
                                {
                                    // 自動包絡対象の入替え
                                    infoStatusEdit.Entity.AddAutoEnvelopeTarget(infoStatusCreate.Entity.ID);
                                }
                            }
                            // 中断が確認された場合処理中断
                            if (showProgress)
                            {
                                isCanCel = Application.ProgressBar.PerformStep();
                                if (isCanCel)
                                {
                                    break;
                                }
                            }
                        }
                        if (isCanCel)
                        {
                            break;
                        }
                    }
                }
            }
            // Edited entities are checked against normal ones, and against each other when
            // enabled.
            if (statusEditEntities != null)
            {
                // -- 編集＋通常
                if (statusNormalEntities != null && isCanCel == false)
                {
                    // 各編集オブジェクトと各通常オブジェクトのリスト化された要素で包絡チェックを行う
                    foreach (AutoEnvelopeRangeInfo infoStatusEdit in statusEditEntities)
                    {
                        // Unlike the create phases, this phase also removes targets, so links from
                        // before an edit are dropped when the boxes no longer overlap or the check
                        // now refuses.
                        foreach (AutoEnvelopeRangeInfo infoStatusNormal in statusNormalEntities)
                        {
                            // 包絡範囲の確認
                            if (infoStatusEdit.Minimum.X <= infoStatusNormal.Maximum.X && infoStatusEdit.Minimum.Y <= infoStatusNormal.Maximum.Y && infoStatusEdit.Minimum.Z <= infoStatusNormal.Maximum.Z &&
                                infoStatusEdit.Maximum.X >= infoStatusNormal.Minimum.X && infoStatusEdit.Maximum.Y >= infoStatusNormal.Minimum.Y && infoStatusEdit.Maximum.Z >= infoStatusNormal.Minimum.Z)
                            {
                                // 包絡するか確認する。
                                if (infoStatusEdit.Entity.EnableAutoEnvelopeTarget(infoStatusNormal.Entity))
                                {
                                    // 自動包絡対象の追加
                                    infoStatusEdit.Entity.AddAutoEnvelopeTarget(infoStatusNormal.Entity.ID);
                                }
                                else
                                {
                                    // 自動包絡対象の削除
                                    infoStatusEdit.Entity.RemoveAutoEnvelopeTarget(infoStatusNormal.Entity.ID);
                                }
                                // 包絡するか確認する。
                                if (infoStatusNormal.Entity.EnableAutoEnvelopeTarget(infoStatusEdit.Entity))
                                {
                                    // 自動包絡対象の入替え
                                    infoStatusNormal.Entity.AddAutoEnvelopeTarget(infoStatusEdit.Entity.ID);
                                }
                                else
                                {
                                    // 自動包絡対象の削除
                                    infoStatusNormal.Entity.RemoveAutoEnvelopeTarget(infoStatusEdit.Entity.ID);
                                }
                            }
                            else
                            {
                                // 自動包絡対象の削除
                                infoStatusEdit.Entity.RemoveAutoEnvelopeTarget(infoStatusNormal.Entity.ID);
                                // Both directions are cleared when the boxes are apart.
                                infoStatusNormal.Entity.RemoveAutoEnvelopeTarget(infoStatusEdit.Entity.ID);
                            }

                            // 中断が確認された場合処理中断
                            if (showProgress)
                            {
                                // Pairs already handled before a cancel keep their new targets;
                                // the rest are left as they were.
                                isCanCel = Application.ProgressBar.PerformStep();
                                if (isCanCel)
                                {
                                    break;
                                }
                            }
                        }
                        if (isCanCel)
                        {
                            break;
                        }
                    }

                }
                // 編集オブジェクトを移動中には通常オブジェクトと包絡が調整中の状態となり、不具合となるため、
                // 移動終了までは包絡の調整ができないように変更した。
                // あわせて、移動終了時には通常オブジェクトとの包絡調整を行わなくてはならない。
                if (EnabledUpdateAutoEnvelopeInEdit && isCanCel == false)
                {
                    // -- 編集＋編集
                    for (int index = 0; index < statusEditEntities.Count; index++)
                    {
                        // Each unordered pair is visited once, because the inner index starts
                        // after the outer one.
                        AutoEnvelopeRangeInfo infoBase = statusEditEntities[index];
                        // Example: 4 edited entities give the pairs 0-1, 0-2, 0-3, 1-2, 1-3 and
                        // 2-3, that is 6 checks, which matches the total counted above.
                        for (int nextIndex = index + 1; nextIndex < statusEditEntities.Count; nextIndex++)
                        {
                            AutoEnvelopeRangeInfo infoTarget = statusEditEntities[nextIndex];

                            // 包絡範囲の確認
                            if (infoBase.Minimum.X <= infoTarget.Maximum.X && infoBase.Minimum.Y <= infoTarget.Maximum.Y && infoBase.Minimum.Z <= infoTarget.Maximum.Z &&
                                infoBase.Maximum.X >= infoTarget.Minimum.X && infoBase.Maximum.Y >= infoTarget.Minimum.Y && infoBase.Maximum.Z >= infoTarget.Minimum.Z)
                            {
                                // 包絡するか確認する。
                                if (infoBase.Entity.EnableAutoEnvelopeTarget(infoTarget.Entity))
                                {
                                    // 自動包絡対象の追加
                                    infoBase.Entity.AddAutoEnvelopeTarget(infoTarget.Entity.ID);
                                }
                                else
                                {
                                    // 自動包絡対象の削除
                                    infoBase.Entity.RemoveAutoEnvelopeTarget(infoTarget.Entity.ID);
                                }
                                // 包絡するか確認する。
                                if (infoTarget.Entity.EnableAutoEnvelopeTarget(infoBase.Entity))
                                {
                                    // 自動包絡対象の入替え
                                    infoTarget.Entity.AddAutoEnvelopeTarget(infoBase.Entity.ID);
                                }
                                else
                                {
                                    // 自動包絡対象の削除
                                    infoTarget.Entity.RemoveAutoEnvelopeTarget(infoBase.Entity.ID);
                                }
                            }
                            else
                            {
                                // 自動包絡対象の削除
                                infoBase.Entity.RemoveAutoEnvelopeTarget(infoTarget.Entity.ID);
                                // Removal is symmetric, as in the edit-normal phase.
                                infoTarget.Entity.RemoveAutoEnvelopeTarget(infoBase.Entity.ID);
                            }
                            // 中断が確認された場合処理中断
                            if (showProgress)
                            {
                                // Cancelling here stops the edit-edit phase, which is the last
                                // one.
                                isCanCel = Application.ProgressBar.PerformStep();
                                if (isCanCel)
                                {
                                    break;
                                }
                            }
                        }
                        if (isCanCel)
                        {
                            break;
                        }
                    }
                }

            }

            // デバック中はタイマーを停止する。
            if (debug)
            {
                // Stops the timer started at the top; the earlier return stops it with its own
                // label.
                Application.Timekeeper.End("");
            }

            // プログレスバーの終了
            if (showProgress)
            {
                // Closed only when it was started, which depends on the same threshold.
                Application.ProgressBar.End();
            }

            // 中断されたか確認して、ユーザーにメッセージ伝達
            if (isCanCel)
            {
                // Shown after the bar is closed; targets set before the cancel are kept.
                Application.Message.Warning("包絡の自動設定が中断されました。中断までに行われた部分は包絡されます。");
            }

        }
        /// <summary>
        /// Pairs every range info with every later one and adds targets in both directions where
        /// boxes overlap. It never removes targets. It returns true when it ran to the end and
        /// false when the user cancelled.
        /// </summary>
        protected bool SetupAutoEnvelope(bool showProgress, bool enabledCancel, List<AutoEnvelopeRangeInfo> infos)
        {
            // 中断判定用
            bool isCanCel = false;

            // プログレスバーの開始
            if (showProgress)
            {
                string text = "包絡の設定";
                // The maximum is the number of infos because the bar steps once per outer entry,
                // not once per pair.
                Application.ProgressBar.Start(enabledCancel, text, 0, infos.Count, 1, 100000);
            }
            // Example: 5 infos give 10 pair checks and 5 progress steps.
            for (int index = 0; index < infos.Count; index++)
            {
                AutoEnvelopeRangeInfo infoStatusCreate = infos[index];

                // 次のインデックスから
                for (int nextIndex = index + 1; nextIndex < infos.Count; nextIndex++)
                {
                    AutoEnvelopeRangeInfo infoStatusNormal = infos[nextIndex];

                    // 包絡範囲の確認
                    if (infoStatusCreate.Minimum.X <= infoStatusNormal.Maximum.X && infoStatusCreate.Minimum.Y <= infoStatusNormal.Maximum.Y && infoStatusCreate.Minimum.Z <= infoStatusNormal.Maximum.Z &&
                        infoStatusCreate.Maximum.X >= infoStatusNormal.Minimum.X && infoStatusCreate.Maximum.Y >= infoStatusNormal.Minimum.Y && infoStatusCreate.Maximum.Z >= infoStatusNormal.Minimum.Z)
                    {
                        // The same closed-interval overlap as in UpdateAutoEnvelope has been
                        // passed, and each side still decides for itself through
                        // EnableAutoEnvelopeTarget.
                        if (infoStatusCreate.Entity.EnableAutoEnvelopeTarget(infoStatusNormal.Entity))
                        {
                            infoStatusCreate.Entity.AddAutoEnvelopeTarget(infoStatusNormal.Entity.ID);
                        }
                        if (infoStatusNormal.Entity.EnableAutoEnvelopeTarget(infoStatusCreate.Entity))
                        {
                            infoStatusNormal.Entity.AddAutoEnvelopeTarget(infoStatusCreate.Entity.ID);
                        }
                    }
                }

                // 中断が確認された場合処理中断
                if (showProgress)
                {
                    // Without a progress bar isCanCel stays false, so the method always returns
                    // true in that case.
                    isCanCel = Application.ProgressBar.PerformStep();
                }
                if (isCanCel)
                {
                    // Pairs for entries after the cancel point are not checked.
                    break;
                }
            }

            // プログレスバーの終了
            if (showProgress)
            {
                // Closed after a cancel as well, so a started bar is never left open.
                Application.ProgressBar.End();
            }

            // The inverted flag is the completion result the callers receive.
            return !isCanCel;
        }

        /// <summary>
        /// Builds infos only from architecture entities in the given collection that allow auto
        /// envelope, so it pairs those entities only among themselves.
        /// </summary>
        protected bool SetupAutoEnvelope(bool showProgress, bool enabledCancel, DbEntities entities)
        {
            // Entities without a range info are left out, so they are not counted in the progress
            // maximum either.
            List<AutoEnvelopeRangeInfo> infos = new List<AutoEnvelopeRangeInfo>();
            foreach (DbEntity entity in entities.Values)
            {
                ArchitectureEntity architectureEntity = entity as ArchitectureEntity;
                if (architectureEntity != null && architectureEntity.CanAutoEnvelope)
                {
                    AutoEnvelopeRangeInfo info = architectureEntity.CreateAutoEnvelopeRangeInfo();
                    if (info != null)
                    {
                        infos.Add(info);
                    }
                }
            }
            return SetupAutoEnvelope(showProgress, enabledCancel, infos);
        }
        /// <summary>
        /// Same as above over every entity in the command's database, whatever its status.
        /// </summary>
        protected bool SetupAutoEnvelope(bool showProgress, bool enabledCancel)
        {
            List<AutoEnvelopeRangeInfo> infos = new List<AutoEnvelopeRangeInfo>();
            // All qualifying entities are paired, so the work grows with the square of their
            // number.
            foreach (DbEntity entity in database.Entities)
            {
                ArchitectureEntity architectureEntity = entity as ArchitectureEntity;
                if (architectureEntity != null && architectureEntity.CanAutoEnvelope)
                {
                    AutoEnvelopeRangeInfo info = architectureEntity.CreateAutoEnvelopeRangeInfo();
                    if (info != null)
                    {
                        infos.Add(info);
                    }
                }
            }
            // The result is true unless the user cancelled.
            return SetupAutoEnvelope(showProgress, enabledCancel, infos);
        }

    }
    
}
