using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Commands
{
    using Databases;
    using Entities.Facility;
    using Drawing;
    using Math;
    using Tools;
    using ConstructDivisionSetting = Tools.ConstructDivisionSetting;
    using CustomPatterns = Entities.Drawing.CustomPatterns;
    using Layer = Entities.Drawing.Layer;
    using Layout = Drawing.Layout;
    using Viewport = Entities.Drawing.Viewport;

    public abstract partial class Command
    {
        /// <summary>配線の自動隠線対象の設定</summary>
        /// <param name="showProgress">プログレスバーの表示</param>
        /// <param name="enabledCancel">キャンセルを有効にする</param>
        /// <returns>false:キャンセル</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool SetupSymbolHiddenLine([MarshalAs(UnmanagedType.U1)] bool showProgress, [MarshalAs(UnmanagedType.U1)] bool enabledCancel)
        {
            // Gathers one range per wire and per luminaire; an entity whose
            // CreateAutoWiringHiddenLineRangeInfo returns null takes no part in the pairing below.
            var symbolHiddenLineRangeInfos = new List<AutoWiringHiddenLineRangeInfo>();
            foreach (var dbEntity in database.Entities)
            {
                if (dbEntity is ElectricWire wire)
                {
                    var symbolHiddenLineRangeInfo = wire.CreateAutoWiringHiddenLineRangeInfo();
                    if (symbolHiddenLineRangeInfo != null)
                    {
                        symbolHiddenLineRangeInfos.Add(symbolHiddenLineRangeInfo);
                    }
                }

                // 照明器具は負荷分類［照明］
                if (dbEntity is FacilityEntity facilityEntity && facilityEntity.AggregateGroupKey == "Luminaire")
                {
                    var symbolHiddenLineRangeInfo = facilityEntity.CreateAutoWiringHiddenLineRangeInfo();
                    if (symbolHiddenLineRangeInfo != null)
                    {
                        symbolHiddenLineRangeInfos.Add(symbolHiddenLineRangeInfo);
                    }
                }
            }

            // Set only by the progress bar's PerformStep; once it is true, both pairing loops stop
            // and the method returns false.
            var canceled = false;

            if (showProgress)
            {
                // The maximum is the number of unordered pairs, Count × (Count − 1) / 2, which
                // equals the number of PerformStep calls in the inner loop; for 4 ranges it is 4 ×
                // 3 / 2 = 6, and with 0 or 1 range it is 0.
                int lastIndex = symbolHiddenLineRangeInfos.Count - 1;
                var maximum = (symbolHiddenLineRangeInfos.Count * lastIndex) / 2;
                Application.ProgressBar.Start(enabledCancel, "配線の自動隠線の設定", 0, maximum, 1, 100000);
            }

            // Pairs are visited only as i < j, so each pair is tested once, and both directions of
            // the wire-to-facility relation are handled inside that single test.
            var i = 0;
            if (0 < symbolHiddenLineRangeInfos.Count)
            {
                // The outer loop runs i from 0 to Count − 1 and ends by the break below or by
                // cancellation; for the last index the inner loop is skipped because no j remains.
                while (!canceled)
                {
                    var symbolHiddenLineRangeInfo = symbolHiddenLineRangeInfos[i];

                    var j = i + 1;
                    if (i + 1 < symbolHiddenLineRangeInfos.Count)
                    {
                        while (!canceled)
                        {
                            var symbolHiddenLineRangeInfo2 = symbolHiddenLineRangeInfos[j];

                            // Axis-aligned box overlap in X, Y and Z; the comparisons are
                            // inclusive, so ranges that only touch on a face, edge or corner still
                            // count as overlapping.
                            if (symbolHiddenLineRangeInfo.Minimum.X <= symbolHiddenLineRangeInfo2.Maximum.X &&
                                symbolHiddenLineRangeInfo.Minimum.Y <= symbolHiddenLineRangeInfo2.Maximum.Y &&
                                symbolHiddenLineRangeInfo.Minimum.Z <= symbolHiddenLineRangeInfo2.Maximum.Z &&
                                symbolHiddenLineRangeInfo.Maximum.X >= symbolHiddenLineRangeInfo2.Minimum.X &&
                                symbolHiddenLineRangeInfo.Maximum.Y >= symbolHiddenLineRangeInfo2.Minimum.Y &&
                                symbolHiddenLineRangeInfo.Maximum.Z >= symbolHiddenLineRangeInfo2.Minimum.Z)
                            {
                                var entity = symbolHiddenLineRangeInfo.Entity;
                                var wire = entity as ElectricWire;
                                var entity2 = symbolHiddenLineRangeInfo2.Entity;
                                var wire2 = entity2 as ElectricWire;
                                var facilityEntity = entity as FacilityEntity;
                                var facilityEntity2 = entity2 as FacilityEntity;
                                // Either side of the pair may be the wire, so both orders are
                                // tried: a wire gains the facility entity's ID as a hidden-line
                                // target only when EnableSymbolHiddenLineTarget accepts that
                                // entity, and IDs are only ever added to wires.
                                if (wire != null && facilityEntity2 != null && wire.EnableSymbolHiddenLineTarget(facilityEntity2))
                                {
                                    wire.AddSymbolHiddenLineTarget(facilityEntity2.ID);
                                }
                                if (wire2 != null && facilityEntity != null && wire2.EnableSymbolHiddenLineTarget(facilityEntity))
                                {
                                    wire2.AddSymbolHiddenLineTarget(facilityEntity.ID);
                                }
                            }

                            // Without a progress bar nothing can set canceled, so every pair is
                            // visited.
                            if (showProgress)
                            {
                                // PerformStep advances one step per pair and its result becomes
                                // the cancel flag.
                                canceled = Application.ProgressBar.PerformStep();
                            }

                            j++;
                            if (symbolHiddenLineRangeInfos.Count <= j)
                            {
                                break;
                            }
                        }
                    }

                    i++;
                    if (symbolHiddenLineRangeInfos.Count <= i)
                    {
                        break;
                    }
                }
            }

            // End is called whenever Start was, including after cancellation, because both loops
            // exit by break rather than by returning.
            if (showProgress)
            {
                Application.ProgressBar.End();
            }

            // GC.KeepAlive keeps this command reachable up to this point; the same call follows
            // the database accesses throughout the file.
            GC.KeepAlive(this);

            // True means every pair was processed; false means the run was cancelled part way, and
            // targets added before that stay in place.
            return !canceled;
        }

        /// <summary>
        /// 範囲内のエンティティを作図ビュー対象エンティティに対し取得する
        /// </summary>
        /// <param name="layout">作図ビュー</param>
        /// <param name="s">開始位置座標</param>
        /// <param name="e">終了位置座標</param>
        /// <param name="res">包含判定</param>
        /// <param name="intersectsDbEntities">交差したエンティティ</param>
        /// <param name="containsDbEntities">含まれたエンティティ</param>
        protected void FindRangeEntities(Layout layout,
            Point s, Point e, Math.Rectangle.ContainsRes res, ref DbEntities intersectsDbEntities, ref DbEntities containsDbEntities)
        {
            // Both ref outputs are replaced with new empty collections, so whatever the caller
            // passed in is discarded; with a null layout the method returns these empty sets.
            intersectsDbEntities = new DbEntities();
            containsDbEntities = new DbEntities();

            if (layout != null)
            {
                // The selection rectangle comes from the XY range of the segment between s and e,
                // and both tests below use zero tolerance.
                var line = new Line(s, e);
                var rect = line.GetRangeOnXY();
                foreach (var drawEntity in layout.DrawEntities.Values)
                {
                    // Each draw entity goes to at most one output: an intersecting entity goes to
                    // the contains set only in contains mode when drawEntity.Contains also holds,
                    // and otherwise to the intersects set; a non-intersecting entity is collected,
                    // as contained, only in outsideInclude mode.
                    if (drawEntity.Intersects(rect, 0f))
                    {
                        if (res == Math.Rectangle.ContainsRes.contains && drawEntity.Contains(rect, 0f))
                        {
                            // Each draw entity is resolved to its database entity by ID, then
                            // filtered through IsTargetEntity with this layout as the surface.
                            var containsDbEntity = database.FindEntity(drawEntity.ID);
                            GC.KeepAlive(this);
                            if (IsTargetEntity(containsDbEntity, layout))
                            {
                                containsDbEntities.Add(containsDbEntity);
                            }
                        }
                        else
                        {
                            var intersectsDbEntity = database.FindEntity(drawEntity.ID);
                            GC.KeepAlive(this);
                            if (IsTargetEntity(intersectsDbEntity, layout))
                            {
                                intersectsDbEntities.Add(intersectsDbEntity);
                            }
                        }
                    }
                    else
                    {
                        // In outsideInclude mode the contains set receives the entities that do
                        // not meet the rectangle at all.
                        if (res == Math.Rectangle.ContainsRes.outsideInclude)
                        {
                            var containsDbEntity = database.FindEntity(drawEntity.ID);
                            GC.KeepAlive(this);
                            if (IsTargetEntity(containsDbEntity, layout))
                            {
                                containsDbEntities.Add(containsDbEntity);
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 範囲内のエンティティを作図ビューポート対象エンティティに対し取得する
        /// </summary>
        /// <param name="viewport">作図ビューポート</param>
        /// <param name="s">開始位置座標</param>
        /// <param name="e">終了位置座標</param>
        /// <param name="res">包含判定</param>
        /// <param name="intersectsDbEntities">交差したエンティティ</param>
        /// <param name="containsDbEntities">含まれたエンティティ</param>
        protected void FindRangeEntities(Drawing.Viewport viewport,
            Point s, Point e, Math.Rectangle.ContainsRes res, ref DbEntities intersectsDbEntities, ref DbEntities containsDbEntities)
        {
            intersectsDbEntities = new DbEntities();
            containsDbEntities = new DbEntities();

            if (viewport != null)
            {
                var line = new Line(s, e);
                // Each point is taken into the viewport's drawing space by the surface transform:
                // multiplied by the matrix, then by the scale, then shifted by the offset, in that
                // order.
                var matrix = ((IDrawingSurface)viewport).TransformMatrix;
                line.S *= matrix;
                line.S *= ((IDrawingSurface)viewport).TransformScale;
                line.S += ((IDrawingSurface)viewport).TransformOffset;
                matrix = ((IDrawingSurface)viewport).TransformMatrix;
                line.E *= matrix;
                line.E *= ((IDrawingSurface)viewport).TransformScale;
                line.E += ((IDrawingSurface)viewport).TransformOffset;
                // Only the rectangle's X and Y are reduced by viewport.Offset before testing.
                var rect = line.GetRangeOnXY();
                var offset = viewport.Offset;
                rect.X -= (float)offset.X;
                offset = viewport.Offset;
                rect.Y -= (float)offset.Y;
                // Classification follows the layout overload: the contains set only in contains
                // mode with Contains true, otherwise the intersects set, and non-intersecting
                // entities only in outsideInclude mode.
                foreach (var drawEntity in viewport.DrawEntities.Values)
                {
                    if (drawEntity.Intersects(rect, 0f))
                    {
                        if (res == Math.Rectangle.ContainsRes.contains && drawEntity.Contains(rect, 0f))
                        {
                            var containsDbEntity = database.FindEntity(drawEntity.ID);
                            GC.KeepAlive(this);
                            if (IsTargetEntity(containsDbEntity, viewport))
                            {
                                containsDbEntities.Add(containsDbEntity);
                            }
                        }
                        else
                        {
                            var intersectsDbEntity = database.FindEntity(drawEntity.ID);
                            GC.KeepAlive(this);
                            if (IsTargetEntity(intersectsDbEntity, viewport))
                            {
                                intersectsDbEntities.Add(intersectsDbEntity);
                            }
                        }
                    }
                    else
                    {
                        if (res == Math.Rectangle.ContainsRes.outsideInclude)
                        {
                            var containsDbEntity = database.FindEntity(drawEntity.ID);
                            GC.KeepAlive(this);
                            if (IsTargetEntity(containsDbEntity, viewport))
                            {
                                containsDbEntities.Add(containsDbEntity);
                            }
                        }
                    }
                }

                // outsideInclude also takes database entities that have no draw entity in this
                // viewport but report IsDraw for it; since they are absent from DrawEntities, the
                // loop above cannot have added them already.
                if (res == Math.Rectangle.ContainsRes.outsideInclude)
                {
                    var entities = database.Entities;
                    GC.KeepAlive(this);
                    foreach (var dbEntity in entities)
                    {
                        if (!viewport.DrawEntities.Contains(dbEntity.ID) && dbEntity.IsDraw(viewport) && IsTargetEntity(dbEntity, viewport))
                        {
                            containsDbEntities.Add(dbEntity);
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>データベースエンティティ対象か判定</summary>
        /// <param name="dbEntity">データベースエンティティ</param>
        /// <param name="drawingSurface">作図サーフェス</param>
        [return: MarshalAs(UnmanagedType.U1)]
        protected virtual bool IsTargetEntity(DbEntity dbEntity, IDrawingSurface drawingSurface)
        {
            // The base rule accepts every entity; a derived class can override this to narrow what
            // range selection returns.
            return true;
        }

        /// <summary>
        /// 作図サーフェスのカスタムパターン番号の作図情報からデータベースに登録し、
        /// 参照しているパターン番号を再設定する
        /// </summary>
        /// <param name="customPatternList">変換するカスタムパターン</param>
        /// <param name="replacedCustomPatternNo">置き換えされたカスタムパターン番号</param>
        protected void Paste_CreateCustomPattern(List<Tools.CustomPatterns.Item> customPatternList, Int16Dictionary replacedCustomPatternNo)
        {
            // For each pattern, GetPatternNo returns the number to use in this database for that
            // name and pattern, and the pair from the source item ID to that number is stored for
            // later ReplacedPatternNo calls.
            foreach (var item in customPatternList)
            {
                var pattern = item.Pattern;
                var patternName = item.Name;
                var patternNo = GetPatternNo(patternName, pattern, true);
                replacedCustomPatternNo.Add(item.ID, patternNo);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// エンティティ内のカスタムパターン番号の作図情報からデータベースに登録し、
        /// 参照しているパターン番号を再設定する
        /// </summary>
        /// <param name="entities">変換するエンティティ内</param>
        /// <param name="replacedCustomPatternNo">置き換えされたカスタムパターン番号</param>
        protected void Paste_CreateCustomPattern(DbEntities entities, Int16Dictionary replacedCustomPatternNo)
        {
            // Only entities that are CustomPatterns are read; their items go to the list overload,
            // so the maps from several such entities all land in the one dictionary.
            foreach (var entity in entities.Values)
            {
                if (entity is CustomPatterns customPatterns)
                {
                    Paste_CreateCustomPattern(customPatterns.GetValues(), replacedCustomPatternNo);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// レイヤーを作成する
        /// </summary>
        /// <param name="layers">レイヤー</param>
        /// <param name="facilityEntities">レイヤー用途設定等</param>
        /// <param name="filename">ファイル名</param>
        /// <param name="replacedInfo">置き換え情報</param>
        /// <param name="replacedCustomPatternNo">置き換えされたカスタムパターン番号</param>
        /// <param name="createdLayers">作成されたレイヤー等</param>
        /// <param name="removeFilename">レイヤーを含むファイル名を削除する</param>
        protected void Paste_CreateLayerEntity(DbEntities layers, DbEntities facilityEntities, string filename,
            ReplacedInformation replacedInfo, Int16Dictionary replacedCustomPatternNo, DbEntities createdLayers, [MarshalAs(UnmanagedType.U1)] bool removeFilename)
        {
            // Caps the renaming search: the names tried are Name, Name(2), … Name(99), which is at
            // most 99 lookups.
            const int searchMax = 100;
            foreach (var entity in layers.Values)
            {
                if (entity is Layer layerEntity)
                {
                    // The name is normalised by RemoveControl and ConvertYenToSpace before it is
                    // used, either for lookup or for naming a new layer.
                    var layerName = StringConvert.RemoveControl(layerEntity.Name);
                    layerName = StringConvert.ConvertYenToSpace(layerName);
                    var searchName = layerName;
                    DbEntity createdLayer = null;
                    var searchCount = 1;
                    do
                    {
                        // The filename part of the lookup follows the same three-way choice used
                        // when a layer is created below: empty when removeFilename is set,
                        // otherwise the given filename when it is not empty, otherwise the source
                        // layer's own filename.
                        if (removeFilename)
                        {
                            // レイヤー名のみ
                            createdLayer = FindLayerEntity(searchName, "");
                        }
                        else
                        if (!string.IsNullOrEmpty(filename))
                        {
                            // 貼り付け元のファイル名を設定
                            createdLayer = FindLayerEntity(searchName, filename);
                        }
                        else
                        {
                            // コピー元のファイル名を設定
                            createdLayer = FindLayerEntity(searchName, layerEntity.Filename);
                        }

                        // The loop ends with createdLayer either null, meaning searchName is free
                        // and a layer will be created under it, or set to a layer to reuse; it
                        // repeats only while a same-named layer exists whose purpose does not
                        // match.
                        if (facilityEntities == null || facilityEntities.Count == 0)
                        {
                            // 用途設定がない場合には再検索しない
                            break;
                        }

                        if (createdLayer == null)
                        {
                            // 見つからない場合には作成する
                            break;
                        }

                        // すでにレイヤーが存在する場合
                        if (Paste_CanReplacedLayerEntity(layerEntity, facilityEntities, (Layer)createdLayer))
                        {
                            // 複写元と複写先が一致する場合には複写先のレイヤをポイントすればいいので抜ける
                            break;
                        }

                        // 元と複写先のレイヤの用途名が違う場合には、レイヤー名(数値)を作成して、再検索する
                        searchCount++;
                        // Example: for source layer "A" where "A" exists with a different purpose,
                        // searchCount becomes 2 and "A(2)" is looked up next; if "A(2)" is not
                        // found, a new layer named "A(2)" is created.
                        searchName = layerName + "(" + searchCount + ")";

                        // 無限ループにならないように仮に100で抜ける
                    } while (searchCount < searchMax);

                    if (createdLayer == null)
                    {
                        var createdLayerEntity = database.CreateEntity(entity);
                        GC.KeepAlive(this);
                        createdLayer = createdLayerEntity;

                        // References inside the new layer are rewritten with the mappings held in
                        // replacedInfo at this point.
                        createdLayerEntity.ReplacedEntityID(replacedInfo);
                        var layer = (Layer)createdLayerEntity;

                        // 作成されたレイヤーリスト対象の場合には追加する
                        createdLayers?.Add(createdLayerEntity);

                        if (removeFilename)
                        {
                            layer.Name = searchName;
                            layer.Filename = "";
                        }
                        else
                        if (!string.IsNullOrEmpty(filename))
                        {
                            // 貼り付け元のファイル名を設定
                            layer.Name = searchName;
                            layer.Filename = filename;
                        }
                        else
                        {
                            // コピー元のファイル名を設定
                            layer.Name = searchName;
                            layer.Filename = layerEntity.Filename;
                        }

                        if (layer.NotSearchColor == 0)
                        {
                            // 色情報が無い状態の場合には非検索色を設定する
                            layer.SetNotSearchColorInfo(Application.StaticSettings.IsUseNonSearchColor, Application.StaticSettings.NonSearchColor, false);
                        }

                        // カスタムパターン番号の変更が発生した場合には参照情報を修正する
                        createdLayerEntity.ReplacedPatternNo(replacedCustomPatternNo);
                    }

                    // Whether the layer was found or created, the source layer ID is mapped to a
                    // database layer, so references to the source layer can be redirected.
                    replacedInfo.SetNewID(entity.ID, createdLayer.ID);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// レイヤーを作成する（レイヤーを含むファイル名は残す）
        /// </summary>
        protected void Paste_CreateLayerEntity(DbEntities layers, DbEntities facilityEntities, string filename,
            ReplacedInformation replacedInfo, Int16Dictionary replacedCustomPatternNo, DbEntities createdLayers)
        {
            // Same as the full overload with removeFilename false, so lookups and new layers keep
            // a filename.
            Paste_CreateLayerEntity(layers, facilityEntities, filename, replacedInfo, replacedCustomPatternNo, createdLayers, false);
        }

        /// <summary>
        /// 配線用途設定の変換
        /// </summary>
        /// <param name="layers">エンティティ</param>
        /// <param name="filename">ファイル名</param>
        /// <param name="replacedInfo">置き換え情報</param>
        /// <param name="replacedCustomPatternNo">置き換えされたカスタムパターン番号</param>
        protected void Paste_CreateLayerEntity(DbEntities layers, string filename, ReplacedInformation replacedInfo, Int16Dictionary replacedCustomPatternNo)
        {
            // An empty facilityEntities makes the search loop stop after the first lookup, so an
            // existing layer with the same name and filename is reused without comparing purposes;
            // the created-layer list is not returned to the caller.
            var facilityEntities = new DbEntities();
            DbEntities createdLayers = new DbEntities();
            Paste_CreateLayerEntity(layers, facilityEntities, filename, replacedInfo, replacedCustomPatternNo, createdLayers, false);
        }

        /// <summary>
        /// レイヤーの置き換えが可能か判定
        /// </summary>
        /// <param name="fromLayer">変換元のレイヤー</param>
        /// <param name="fromPurposeAndPartsSubSetEntities">変換元の用途名と部材情報(ID付きのレイヤーが参照)</param>
        /// <param name="toLayer">変換先のレイヤー</param>
        /// <returns>true:一致した</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool Paste_CanReplacedLayerEntity(Layer fromLayer, DbEntities fromPurposeAndPartsSubSetEntities, Layer toLayer)
        {
            // A source layer that is null or not a use-purpose layer can always be mapped onto the
            // found layer; a use-purpose source matches only a use-purpose target.
            if (fromLayer != null && fromLayer.Category == Drawing.Layer.LayerCategory.UsePurpose)
            {
                if (toLayer != null && toLayer.Category == Drawing.Layer.LayerCategory.UsePurpose)
                {
                    // The target's purpose comes from the database, while the source's purpose and
                    // its parts set come from the pasted entities, because the source layer's
                    // PurposeID refers to the pasted set.
                    var toEntity = database.FindEntity(toLayer.PurposeID);
                    GC.KeepAlive(this);
                    var toPurpose = toEntity as Entities.Facility.Purpose;
                    var fromPurpose = fromPurposeAndPartsSubSetEntities.Find(fromLayer.PurposeID) as Entities.Facility.Purpose;
                    Entities.Facility.PartsSubSet fromPartsSubSet = null;
                    if (fromPurpose != null)
                    {
                        fromPartsSubSet = fromPurposeAndPartsSubSetEntities.Find(fromPurpose.SubSetID) as Entities.Facility.PartsSubSet;
                    }

                    // When the target purpose cannot be found, the layers match only if the source
                    // purpose is missing too; otherwise the result is false.
                    if (toPurpose == null)
                    {
                        if (fromPurpose == null)
                        {
                            // あり得ない条件が発生したので、諦めて処理する(見かけ上、うまく行く)
                            GC.KeepAlive(this);
                            return true;
                        }

                        return false;
                    }

                    // A match needs both sides to agree on IsDuct, IsPipe and purpose type, with
                    // the source type computed from its own pasted parts set; a missing source
                    // purpose or parts set gives false.
                    if (fromPurpose != null && fromPartsSubSet != null &&
                        toPurpose.IsDuct() == fromPurpose.IsDuct() &&
                        toPurpose.IsPipe() == fromPurpose.IsPipe() &&
                        toPurpose.GetPurposeType() == fromPurpose.GetPurposeType(fromPartsSubSet))
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// 部材情報作成
        /// </summary>
        /// <param name="entities">部材情報データベースエンティティ</param>
        /// <param name="replacedInfo">対象エンティティを他エンティティに置き換える情報</param>
        /// <param name="replacedCustomPatternNo">置き換えされたパターン番号情報</param>
        /// <param name="version">バージョン</param>
        protected void Paste_CreateFacilityPartsSubSet(DbEntities entities, ReplacedInformation replacedInfo,
            Int16Dictionary replacedCustomPatternNo, uint version)
        {
            // The existing parts sets are read once, before the loop, and this same collection is
            // searched for every pasted parts set.
            var partsSubSets = database.FindEntities(typeof(PartsSubSet));
            GC.KeepAlive(this);
            foreach (var entity in entities.Values)
            {
                if (entity is PartsSubSet fromPartsSubSet)
                {
                    DbEntity createdEntity = null;

                    foreach (var partsSubSetEntity in partsSubSets.Values)
                    {
                        var createdPartsSubSet = (PartsSubSet)partsSubSetEntity;
                        // The match rule depends on version: from this bound on, names alone
                        // decide; below it, a set whose pipe folder ID passes
                        // IsElPipeNonUsePartsID is matched by folder, and any other set by name.
                        if (version >= 83951616)
                        {
                            if (createdPartsSubSet.Name == fromPartsSubSet.Name)
                            {
                                createdEntity = createdPartsSubSet;
                                break;
                            }
                        }
                        else
                        {
                            var usePartsID = new PartsID(fromPartsSubSet.GetPipeFolderFullID());

                            // バージョン05.01.00.00より前の場合には部材フォルダ情報で再検索する
                            if (usePartsID.IsElPipeNonUsePartsID())
                            {
                                var searchUsePartsID = new PartsID(createdPartsSubSet.GetPipeFolderFullID());
                                if (usePartsID.IsEqualFolder(searchUsePartsID))
                                {
                                    createdEntity = createdPartsSubSet;
                                    break;
                                }
                            }
                            else
                            if (createdPartsSubSet.Name == fromPartsSubSet.Name)
                            {
                                createdEntity = createdPartsSubSet;
                                break;
                            }
                        }
                    }

                    // When no match is found, a copy is created and its pattern numbers are
                    // remapped; then each conversion whose version bound is above version runs.
                    if (createdEntity == null)
                    {
                        var newEntity = database.CreateEntity(fromPartsSubSet);
                        GC.KeepAlive(this);
                        createdEntity = newEntity;

                        // カスタムパターン番号の変更が発生した場合には参照情報を修正する
                        createdEntity.ReplacedPatternNo(replacedCustomPatternNo);

                        // The version checks are separate if statements rather than an else chain,
                        // so they run in the order written, and a version below every bound goes
                        // through all of the conversions below.
                        if (version < 17039360 && newEntity is PartsSubSet createPartsSubSet)
                        {
                            // 明細書シンボルに線間隔を追加する
                            createPartsSubSet.EntityConvert2();
                        }

                        if (version < 17105408)
                        {
                            var convertInfo = PartsSubSetInfos.GetPathConvertInfo();
                            if (createdEntity is PartsSubSet createPartsSubSet1)
                            {
                                createPartsSubSet1.ConvertParts(convertInfo);
                            }
                        }

                        if (version < 50331904)
                        {
                            if (createdEntity is PartsSubSet createPartsSubSet4)
                            {
                                createPartsSubSet4.EntityConvert03000100();
                            }
                        }

                        if (version < 50331654)
                        {
                            if (createdEntity is PartsSubSet partsSubSet)
                            {
                                partsSubSet.EntityConvert3();
                            }
                        }

                        if (version < 67109120)
                        {
                            if (createdEntity is PartsSubSet createPartsSubSet2)
                            {
                                createPartsSubSet2.Optimize();
                            }
                        }

                        // For older data in the folder-matched group, the new copy is renamed
                        // through GetUniqueName against the names of the existing parts sets.
                        if (version < 83951616 && newEntity is PartsSubSet rePartsSubSet)
                        {
                            var partsID = new PartsID(rePartsSubSet.GetPipeFolderFullID());
                            if (partsID.IsElPipeNonUsePartsID())
                            {
                                // 重複が発生したので、修正する
                                var partsSubSetList = new List<string>();
                                // The name list is built from the collection read before the loop,
                                // and duplicate names are skipped.
                                foreach (var entity2 in partsSubSets.Values)
                                {
                                    if (entity2 is PartsSubSet partsSubSet)
                                    {
                                        if (!partsSubSetList.Contains(partsSubSet.Name))
                                        {
                                            partsSubSetList.Add(partsSubSet.Name);
                                        }
                                    }
                                }
                                rePartsSubSet.Name = StringConvert.GetUniqueName(rePartsSubSet.Name, partsSubSetList);
                            }
                        }

                        if (version < 151060480)
                        {
                            if (createdEntity is PartsSubSet createPartsSubSet3)
                            {
                                createPartsSubSet3.EntityConvert09010000();
                            }
                        }

                        if (version < 184614912 && createdEntity is PartsSubSet createPartsSubSet5)
                        {
                            createPartsSubSet5.EntityConvert0B010000();
                        }
                    }

                    // The source ID is recorded against the matched or created parts set in both
                    // cases.
                    replacedInfo.SetNewID(fromPartsSubSet.ID, createdEntity.ID);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 用途名称の作成
        /// </summary>
        /// <param name="entities">用途情報データベースエンティティ</param>
        /// <param name="replacedInfo">対象エンティティを他エンティティに置き換える情報</param>
        /// <param name="replacedCustomPatternNo">置き換えされたパターン番号情報</param>
        /// <param name="version">バージョン</param>
        /// <param name="purposeTypeCheck">線種が一緒か判定する</param>
        protected void Paste_CreateFacilityPurpose(DbEntities entities, ReplacedInformation replacedInfo,
            Int16Dictionary replacedCustomPatternNo, uint version, [MarshalAs(UnmanagedType.U1)] bool purposeTypeCheck)
        {
            // The existing purposes are read once; each pasted purpose first looks for one with
            // exactly the same name.
            var purposes = database.FindEntities(typeof(Purpose));
            GC.KeepAlive(this);
            foreach (var entity in entities.Values)
            {
                if (entity is Purpose fromPurpose)
                {
                    var purposeName = fromPurpose.Name;
                    DbEntity createdEntity = null;
                    foreach (var purposeEntity in purposes.Values)
                    {
                        if (purposeEntity is Purpose file)
                        {
                            if (file.Name == purposeName)
                            {
                                createdEntity = file;
                                break;
                            }
                        }
                    }

                    // With purposeTypeCheck, a same-named purpose is kept only if its PurposeType
                    // equals the source's; otherwise Name(2), Name(3) and so on are tried until
                    // one with the same type is found or a name is not found at all. Example: "P"
                    // exists with another type and "P(2)" does not, so createdEntity ends null and
                    // a new purpose "P(2)" is created.
                    if (purposeTypeCheck)
                    {
                        int duplicationCount = 1;
                        if (createdEntity != null)
                        {
                            do
                            {
                                if (((Purpose)createdEntity).PurposeType == fromPurpose.PurposeType)
                                {
                                    break;
                                }

                                duplicationCount++;
                                // 走り配管が一致しない場合は、同じ名称扱いにしない
                                purposeName = fromPurpose.Name + "(" + duplicationCount + ")";
                                createdEntity = null;

                                // Each retry rescans the same collection for the new name; the
                                // loop stops on a name that is missing, because that pass leaves
                                // createdEntity null.
                                foreach (var purposeEntity in purposes.Values)
                                {
                                    if (purposeEntity is Purpose file)
                                    {
                                        if (file.Name == purposeName)
                                        {
                                            createdEntity = file;
                                            break;
                                        }
                                    }
                                }
                            } while (createdEntity != null);
                        }
                    }

                    // The new purpose takes purposeName, which carries any suffix chosen above,
                    // and then has its references and pattern numbers remapped before the version
                    // conversions run.
                    if (createdEntity == null)
                    {
                        var newEntity = database.CreateEntity(fromPurpose);
                        GC.KeepAlive(this);
                        createdEntity = newEntity;

                        ((Purpose)createdEntity).Name = purposeName;
                        createdEntity.ReplacedEntityID(replacedInfo);

                        // カスタムパターン番号の変更が発生した場合には参照情報を修正する
                        createdEntity.ReplacedPatternNo(replacedCustomPatternNo);

                        // As with the parts set conversions, every conversion whose version
                        // bound applies runs, oldest first.
                        if (version < 17040128)
                        {
                            if (createdEntity is Purpose createPurpose)
                            {
                                // 明細書シンボルに線間隔を追加したので、関連するシンボルの修正処理を行う
                                createPurpose.EntityConvert();
                            }
                        }

                        if (version < 134217742)
                        {
                            if (createdEntity is Purpose createPurpose)
                            {
                                createPurpose.EntityConvert0800000E();
                            }
                        }

                        if (version < 167837696)
                        {
                            if (createdEntity is Purpose createPurpose)
                            {
                                createPurpose.EntityConvert0A010000();
                            }
                        }
                    }

                    // As with parts sets, the mapping is recorded whether the purpose was reused
                    // or created.
                    replacedInfo.SetNewID(fromPurpose.ID, createdEntity.ID);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 用途名称の作成
        /// </summary>
        /// <param name="entities">用途情報データベースエンティティ</param>
        /// <param name="replacedInfo">対象エンティティを他エンティティに置き換える情報</param>
        /// <param name="replacedCustomPatternNo">置き換えされたパターン番号情報</param>
        /// <param name="version">バージョン</param>
        protected void Paste_CreateFacilityPurpose(DbEntities entities, ReplacedInformation replacedInfo, Int16Dictionary replacedCustomPatternNo, uint version)
        {
            // Without the type check, a same-named purpose is reused whatever its PurposeType.
            Paste_CreateFacilityPurpose(entities, replacedInfo, replacedCustomPatternNo, version, false);
        }

        /// <summary>
        /// 作図ビューポート情報の確認とエンティティIDの置き換え
        /// </summary>
        /// <param name="entities">作図ビューポート情報データベースエンティティ</param>
        /// <param name="replacedInfo">対象エンティティを他エンティティに置き換える情報</param>
        /// <returns>同じと判定された</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool Paste_SetViewportReplacedInfo(DbEntities entities, ReplacedInformation replacedInfo)
        {
            // Stays true only while every pasted entity's ID is already a viewport in the database
            // and, for viewports, name, scale, direction and elevation all agree; the first
            // difference or unknown ID ends the check.
            var referent = true;
            var viewportDict = database.FindEntities(typeof(Viewport));
            GC.KeepAlive(this);
            foreach (var dbEntity in entities.Values)
            {
                if (viewportDict.Contains(dbEntity.ID))
                {
                    // The database viewport with the same ID is compared property by property; a
                    // pasted entity with a known ID that is not a Viewport passes without
                    // comparison.
                    var viewportEntity = (Viewport)viewportDict.Find(dbEntity.ID);
                    var viewport = dbEntity as Viewport;
                    if (viewport != null && (viewport.Name != viewportEntity.Name || viewport.Scale != viewportEntity.Scale ||
                        viewport.Direction != viewportEntity.Direction || viewport.Elevation != viewportEntity.Elevation))
                    {
                        referent = false;
                        break;
                    }
                }
                else
                {
                    referent = false;
                    break;
                }
            }

            if (referent)
            {
                // エンティティのIDは貼り付け元と貼り付け先が同じ
                foreach (var dbEntity in entities.Values)
                {
                    replacedInfo.SetNewID(dbEntity.ID, dbEntity.ID);
                }
            }
            else
            {
                // エンティティのIDは貼り付け元と貼り付け先が違う
                foreach (var fromEntity in entities.Values)
                {
                    // 作図ビューポートは、名称、スケール、方向、標高が一致する場合は、参照を変換する
                    if (fromEntity is Viewport fromViewport)
                    {
                        // Each pasted viewport maps to the first database viewport with the same
                        // four properties; a viewport with no such match gets no mapping here.
                        foreach (var toEntity in viewportDict.Values)
                        {
                            if (toEntity is Viewport toViewport)
                            {
                                if (fromViewport.Name == toViewport.Name &&
                                    fromViewport.Scale == toViewport.Scale &&
                                    fromViewport.Direction == toViewport.Direction &&
                                    fromViewport.Elevation == toViewport.Elevation)
                                {
                                    replacedInfo.SetNewID(fromEntity.ID, toEntity.ID);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // The result also needs equal counts: two matching pasted viewports against three in
            // the database give false, even though the identity mapping above was already
            // recorded; with no pasted entities the result is true only if the database holds no
            // viewports.
            referent = referent && entities.Count == viewportDict.Count;
            GC.KeepAlive(this);
            return referent;
        }

        /// <summary>
        /// 表の割付情報を作成して置き換える。
        /// </summary>
        /// <param name="setting">表の割り付け情報</param>
        /// <param name="replacedCustomPatternNo">置き換えされたパターン番号情報</param>
        /// <param name="replacedConstructDivisionInfoID">置き換えされた表の割付情報のID</param>
        protected void Paste_CreateConstructDivision(ConstructDivisionSetting setting, Int16Dictionary replacedCustomPatternNo, UInt32Dictionary replacedConstructDivisionInfoID)
        {
            // The division settings live in one database entity found by type, which is created
            // when none exists yet.
            var entity = database.FindEntity(typeof(Entities.Facility.ConstructDivisionSetting));
            GC.KeepAlive(this);
            var constructDivisionSetting = (Entities.Facility.ConstructDivisionSetting)entity;
            if (constructDivisionSetting == null)
            {
                var createEntity = database.CreateEntity(typeof(Entities.Facility.ConstructDivisionSetting));
                GC.KeepAlive(this);
                constructDivisionSetting = (Entities.Facility.ConstructDivisionSetting)createEntity;
            }

            // Get returns the current settings, which are merged with the pasted ones below, and
            // Set stores the merged result back on the entity.
            var construct = constructDivisionSetting.Get();

            // Pasted settings loaded with a LoadVersion below 2 are first converted against the
            // default settings file from the application's local data folder.
            if (setting.LoadVersion < 2)
            {
                var initConstruct = new ConstructDivisionSetting();
                var filename = "ConstructDivisionSetting.dat";
                initConstruct.Load(Application.Directories.DefaultLocalDataFiles + filename);
                setting.Convert(initConstruct, setting.LoadVersion);
            }

            // AddRange merges the pasted entries in NotDuplicationIsNameAddition mode and receives
            // both maps: the pattern numbers to remap and the division ID map.
            construct.AddRange(setting, ConstructDivisionSetting.AdditionMode.NotDuplicationIsNameAddition, replacedCustomPatternNo, replacedConstructDivisionInfoID);
            constructDivisionSetting.Set(construct);

            GC.KeepAlive(this);
        }
    }
}
