/*
 * Brings entities written under older drawing versions up to the current layout by running
 * version-gated conversion steps. The composite-drawing and library-paste dispatchers compare a
 * packed uint version against rising thresholds and apply each matching converter in turn to the
 * newly loaded entities. The database-convert variants instead search the whole database, and some
 * steps run only in Dwg open mode. The flexible-route step has containers rebuild their contents
 * and records old-to-new ID pairs, which are then applied to viewports, interference excludes and
 * the caller's entity collection, so later steps see the new entities. Each converter adds a
 * "・"-prefixed line, separated by "\n", to a ref message string so the caller can report which
 * categories changed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ValleLia.Databases;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using LayoutOrder = ValleLia.Entities.Drawing.LayoutOrder;

namespace ValleLia.Commands
{
    /// <summary>
    /// Autodesk.AutoCAD.EditorInput.Command 相当
    /// </summary>
    public abstract partial class Command
    {
        /// <summary>
        /// 複合図面を開いていたときのフレキ変換等変換に絡む部分
        /// </summary>
        /// <param name="version"></param>
        /// <param name="dlgParam"></param>
        /// <param name="layoutMode"></param>
        /// <param name="newEntities"></param>
        /// <param name="loadDatabase"></param>
        /// <param name="convertMessage"></param>
        /// <param name="convertMessage2"></param>
        /// <param name="convertMessage3"></param>
        /// <param name="layerFilename"></param>
        private void ConvertDrawingBefore2011ForCompositeDrawing(uint version, CompositeDrawingDlgParam dlgParam, bool layoutMode, DbEntities newEntities, Database loadDatabase, ref string convertMessage, ref string convertMessage2, ref string convertMessage3, string layerFilename)
        {
            // 複合図面を開いたとき
            if (version < 0x01040000u)
            {
                // フレキ変換
                this.ConvertFlexibleRouteTo01040000(newEntities, ref convertMessage);
                // スポットの通りジョイント種別変更
                this.ConvertStemTo01040000(newEntities, ref convertMessage);
            }

            // Thresholds mix < and <=, so the boundary matters. A file whose version is exactly
            // 0x01040300 skips this step but still runs the next one. A file at 0x01040301 skips
            // this step and still gets the cell conversion below.
            if (version < 0x01040300u)
            {
                // 桝以外の機器器具の用途種別を編集変更
                this.PurposeTypeConvertTo01040300(newEntities, ref convertMessage);
            }

            // Uses <= so that a file stamped exactly 0x01040301 is converted as well.
            if (version <= 0x01040301u)
            {
                // 桝の器具属性・用途種別の編集変更
                this.ConvertCellTo01040301(newEntities, ref convertMessage);
            }

            // 言語拡張の対応
            if (version < 0x01040400u)
            {
                // ArchitectureFrame(フレーム部材)の全種別をAFrameに変換
                this.ConvertArchitectureFrameToAFrame(newEntities, ref convertMessage);
                // 継手種別「枡」以外の継手の種別を「ポリアダプタ」に変換
                this.ConvertPolyAdapter01040400(newEntities, ref convertMessage);
            }

            // Unlike the library-paste path, this step is given loadDatabase, so it can check that
            // database for the layer name it needs.
            if (version <= 0x01040401u)
            {
                // ポリアダプタ用の置き換えレイヤ名が無いとき追加
                this.ConvertDrawing01040401ForCompositeDrawing(loadDatabase, newEntities, ref convertMessage);
            }

            // Runs only after the steps above, so it sees the frames and joints they have already
            // converted, along with any entity IDs the flexible-route step replaced in
            // newEntities.
            if (version <= 0x01040500u)
            {
                // 図面2012/01/20の変換
                // スポットオブジェクトが５つになるので、Separator.Align0orDirectIsDirectionToTrueを実行します
                // Separator.Axis9OffsetOfCenter/Axis12OffsetOfCenter/Axis13OffsetOfCenter を 後読みプロパティから外す
                this.ConvertDrawing01040500ForCompositeDrawing(newEntities, ref convertMessage);
            }

            // Any file up to and including 0x01040600 is rewritten here, so a file at 0x01040600
            // itself is converted.
            if (version <= 0x01040600u)
            {
                // 用途式ルートアイテム情報(水洗トラップ)の記号C→BT
                this.ConvertRouteInfomationTextTo01040601(newEntities, ref convertMessage);
            }
            // This step reports into convertMessage2, which keeps its notice apart from the other
            // conversion lines. The library-paste path writes the same notice into convertMessage
            // instead.
            if (version < 0x01050100u)
            {
                // 配筋・二次製品の縁切り要求対応
                this.UpdateCellList01050100(newEntities, ref convertMessage2);
            }

            // This step takes no message, so the caller's notice text does not show whether
            // anything changed here.
            if (version < 0x01050200u)
            {
                // 配管配線専用工事品
                // 役物セットのレイヤを機器配管配線へ移行
                this.ConvertPartsSubSet01050200(newEntities);
            }
        }

        /// <summary>
        /// ライブラリから貼り付けを行ったときのフレキ変換等変換に絡む部分
        /// </summary>
        /// <param name="version"></param>
        /// <param name="newEntities"></param>
        /// <param name="convertMessage"></param>
        private void ConvertDrawingBefore2011ForLibraryPaste(uint version, DbEntities newEntities, ref string convertMessage)
        {
            // ライブラリから貼り付けを行うとき
            if (version < 0x01040000u)
            {
                // フレキ変換
                this.ConvertFlexibleRouteTo01040000(newEntities, ref convertMessage);
                // スポットの通りジョイント種別変更
                this.ConvertStemTo01040000(newEntities, ref convertMessage);
            }
            // Mirrors the composite-drawing dispatcher threshold for threshold, so a pasted
            // library item is brought to the same state as a composite drawing of the same
            // version.
            if (version < 0x01040300u)
            {
                // 桝以外の機器器具の用途種別を編集変更
                this.PurposeTypeConvertTo01040300(newEntities, ref convertMessage);
            }
            if (version <= 0x01040301u)
            {
                // 桝の器具属性・用途種別の編集変更
                this.ConvertCellTo01040301(newEntities, ref convertMessage);
            }
            // 言語拡張の対応
            if (version < 0x01040400u)
            {
                // ArchitectureFrame(フレーム部材)の全種別をAFrameに変換
                this.ConvertArchitectureFrameToAFrame(newEntities, ref convertMessage);
                // 継手種別「枡」以外の継手の種別を「ポリアダプタ」に変換
                this.ConvertPolyAdapter01040400(newEntities, ref convertMessage);
            }
            // The pasted entities carry no separate source database here, so this threshold runs
            // ConvertPolyHeader on the entities alone.
            if (version <= 0x01040401u)
            {
                this.ConvertPolyHeader(newEntities, ref convertMessage);
            }
            // Uses the library-paste variant of the 0x01040500 conversion, not the
            // composite-drawing one.
            if (version <= 0x01040500u)
            {
                //図面2012/01/20の変換
                // スポットオブジェクトが５つになるので、Separator.Align0orDirectIsDirectionToTrueを実行します
                // Separator.Axis9OffsetOfCenter/Axis12OffsetOfCenter/Axis13OffsetOfCenter を 後読みプロパティから外す
                this.ConvertDrawing01040500ForLibraryPaste(newEntities, ref convertMessage);
            }
            if (version <= 0x01040600u)
            {
                // 用途式ルートアイテム情報(水洗トラップ)の記号C→BT
                this.ConvertRouteInfomationTextTo01040601(newEntities, ref convertMessage);
            }
            // Library paste has only one message string, so this notice goes into convertMessage
            // rather than a second string.
            if (version < 0x01050100u)
            {
                // 配筋・二次製品の縁切り要求対応
                this.UpdateCellList01050100(newEntities, ref convertMessage);
            }
            // As in the composite path, this step reports nothing to the caller.
            if (version < 0x01050200u)
            {
                // 配管配線専用工事品
                // 役物セットのレイヤを機器配管配線へ移行
                this.ConvertPartsSubSet01050200(newEntities);
            }
        }

        /// <summary>
        /// DBレイアウトを開いたとき
        /// </summary>
        /// <param name="openMode"></param>
        /// <param name="convertMessage"></param>
        private void ConvertDrawing01040000ForDatabaseConvert(DatabaseConvertOpenMode openMode, ref string convertMessage)
        {
            // Both conversions run only for the Dwg open mode, and each works on a database-wide
            // search rather than a caller-supplied collection. The stem step receives only
            // entities of type Stem.
            if (openMode == DatabaseConvertOpenMode.Dwg)
            {
                // フレキ変換
                this.FlexibleRouteToRouteConvert01040000(ref convertMessage);
                // スポットの通りジョイント種別変更
                ConvertStemTo01040000(FindEntities(typeof(Stem)), ref convertMessage);
            }

            // GC.KeepAlive(this) keeps this command object reachable until this point. Every
            // converter in this file ends with it, including on its early returns.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 複合図面を開いたとき
        /// </summary>
        /// <param name="newEntities"></param>
        /// <param name="convertMessage"></param>
        private void ConvertDrawing01040000ForCompositeDrawing(DbEntities newEntities, ref string convertMessage)
        {
            // フレキ変換
            this.ConvertFlexibleRouteTo01040000(newEntities, ref convertMessage);
            // スポットの通りジョイント種別変更
            this.ConvertStemTo01040000(newEntities, ref convertMessage);
        }

        /// <summary>
        /// ライブラリから貼り付けを行ったとき
        /// </summary>
        /// <param name="newEntities"></param>
        /// <param name="convertMessage"></param>
        private void ConvertDrawing01040000ForLibraryPaste(DbEntities newEntities, ref string convertMessage)
        {
            // フレキ変換
            this.ConvertFlexibleRouteTo01040000(newEntities, ref convertMessage);
            // スポットの通りジョイント種別変更
            this.ConvertStemTo01040000(newEntities, ref convertMessage);
        }

        /// <summary>
        /// フレキ変換(ver1.4.0.0以前)
        /// </summary>
        private void FlexibleRouteToRouteConvert01040000(ref string convertMessage)
        {
            #region プロファイル_DBレイアウトを開く_フレキ変換
            // The stopwatch is created only when debug mode and the named debug flag are both on,
            // so in normal runs it stays null and no timing is done.
            Stopwatch stopwatch = null;
            if (Application.Debug && Application.get_Debug("フレキ変換Time"))
            {
                stopwatch = new Stopwatch();
                stopwatch.Start();
            }
            #endregion プロファイル

            // FindEntities() with no type argument returns every entity in the database. The whole
            // drawing therefore goes through the flexible-route conversion, not just newly loaded
            // entities.
            var entities = this.FindEntities();
            this.ConvertFlexibleRouteTo01040000(entities, ref convertMessage);

            #region プロファイル_DBレイアウトを開く_フレキ変換
            // A non-null stopwatch means profiling was enabled above. The elapsed time is then
            // posted on the same debug channel name in milliseconds and as a TimeSpan.
            if (stopwatch != null)
            {
                stopwatch.Stop();

                var timeSpan = stopwatch.Elapsed;
                var format = "フレキ変換 : {0}ms({1})";
                var s = string.Format(format, stopwatch.ElapsedMilliseconds, timeSpan);
                Application.Message.Debug("フレキ変換Time", s);
            }
            #endregion プロファイル

            GC.KeepAlive(this);
        }

        /// <summary>
        /// フレキ変換(ver1.4.0.0以前)
        /// </summary>
        /// <param name="entities">エンティティ全てを格納したコレクション</param>
        /// <param name="convertMessage"></param>
        private void ConvertFlexibleRouteTo01040000(DbEntities entities, ref string convertMessage)
        {
            #region 変数宣言
            // The ID lists record containers that need a rebuild after the per-entity pass. The
            // pair list collects old-to-new entity IDs produced by those rebuilds.
            DbEntity newEntity;
            UInt32Collection uint32Collection_FlexibleContainerIDs;
            // Container IDs of L-shaped elbows; each container appears once, because IDs are added
            // only if absent.
            UInt32Collection uint32Collection_ElPipeContainerIDs = new UInt32Collection();
            // Holds only machines whose EntityConvert2 returned true. These decide both the
            // "・機器、器具" notice and which containers get the pipe-size rebuild.
            DbEntities DbEntities_Machines = new DbEntities();
            UInt32PairList uint32PairList = null;
            #endregion

            #region 対象となる容器の特定
            uint32Collection_FlexibleContainerIDs = new UInt32Collection();
            // Type tests are tried in a fixed order, and each ends with continue. An entity that
            // matches an earlier test is never checked against a later one.
            foreach (var entity in entities.Values)
            {
                //L型エルボの場合
                if (entity is ElPipeBend)
                {
                    var elPipeBend = entity as FacilityEntity;
                    // The Contains guard keeps the list free of duplicates, so a container with
                    // several elbows is converted once, not once per elbow.
                    if (!uint32Collection_ElPipeContainerIDs.Contains(elPipeBend.ContainerID))
                    {
                        uint32Collection_ElPipeContainerIDs.Add(elPipeBend.ContainerID);
                    }
                    continue;
                }

                //継手の場合は継手を持つ容器を変更する
                var joint = entity as PartsSubSet;
                if (joint != null)
                {
                    // Joints are converted in place. The result is not used, and joints add
                    // nothing to the message.
                    joint.EntityConvert2();
                    continue;
                }
                // 機器の場合は機器の容器を変更する
                var machine = entity as Machine;
                if (machine != null)
                {
                    // A machine counts only when EntityConvert2 reports a change. Machines that
                    // need no change are not grouped for the container pass.
                    if (machine.EntityConvert2())
                    {
                        DbEntities_Machines.Add(machine);
                    }
                    continue;
                }

                // セパレータの場合はセパレータの容器を変更する
                var separator = entity as Separator;
                if (separator != null)
                {
                    separator.EntityConvert2();
                    continue;
                }

                var flexiblePipe = entity as FlexiblePipe;
                if (flexiblePipe != null)
                {
                    flexiblePipe.EntityConvert2();
                    // Each flexible pipe is converted first, and its container is then queued once
                    // for the route rebuild below.
                    if (!uint32Collection_FlexibleContainerIDs.Contains(flexiblePipe.ContainerID))
                    {
                        uint32Collection_FlexibleContainerIDs.Add(flexiblePipe.ContainerID);
                    }
                }
            }
            // Each category adds its notice once, however many entities matched. Example: three
            // converted machines still add a single "・機器、器具" line.
            if (DbEntities_Machines != null && DbEntities_Machines.Count > 0)
            {
                if (!string.IsNullOrEmpty(convertMessage))
                {
                    convertMessage += "\n";
                }
                convertMessage += "・機器、器具";
            }
            if (uint32Collection_FlexibleContainerIDs != null && uint32Collection_FlexibleContainerIDs.Count > 0)
            {
                if (!string.IsNullOrEmpty(convertMessage))
                {
                    convertMessage += "\n";
                }
                convertMessage += "・フレキシブルダクト、冷媒用銅管、ポリ管、可とう管";
            }
            #endregion
            // One pair list is shared by the machine, flexible and elbow passes, so it ends up
            // holding every ID replacement made in this call.
            uint32PairList = new UInt32PairList();
            //旧バージョンの機器の接続口径が分かるように、先に容器の中のオブジェクトを更新する
            //（旧バージョンの機器の接続口径は独自属性の強さで持っている）
            #region 機器を含んだ容器にアイテムリンク移動
            var machineContainerEntities = Container.GetContainerEntities(DbEntities_Machines);
            foreach (var containerID in machineContainerEntities.Keys)
            {
                // Container IDs are looked up in the database. An ID that is missing, or that
                // resolves to a non-container, is skipped without error.
                var container = this.FindEntity(containerID) as Container;
                if (container == null)
                {
                    continue;
                }
                container.MachineToRefrigerantPipeSizeContainer(machineContainerEntities[containerID], ref uint32PairList);
            }
            #endregion

            #region フレキ変換
            //フレキを含んだ容器を処理
            foreach (uint containerID in uint32Collection_FlexibleContainerIDs)
            {
                // Runs after the machine pass, which per the note above has already updated the
                // connection sizes held in the container.
                var container = this.FindEntity(containerID) as Container;
                if (container == null)
                {
                    continue;
                }
                container.FlexibleRouteToRouteContainer(ref uint32PairList);
            }

            #region L型エルボを含んだ容器を処理
            // The elbow containers are converted last, and their replacements go into the same
            // shared pair list.
            foreach (uint containerID in uint32Collection_ElPipeContainerIDs)
            {
                var container = this.FindEntity(containerID) as Container;
                if (container == null)
                {
                    continue;
                }
                container.ElPipeToSingleLineContainer(ref uint32PairList);
            };
            #endregion
            #endregion

            // Viewports hold entity IDs, so each one is remapped through the pair list; otherwise
            // they would still refer to replaced IDs.
            ConvertViewportEntityMask(uint32PairList);

            DbEntities DbEntities_InterferenceExcludes = this.FindEntities(typeof(InterferenceExclude));
            // Interference-exclude entities also hold entity IDs and are remapped through the same
            // pairs.
            ConvertInterferenceExclude(uint32PairList, DbEntities_InterferenceExcludes, false);

            #region 古いIDのエンティティを削除、新IDのエンティティを追加する
            // Keeps the caller's collection in step with the database. Example: a pair 10→25
            // removes entity 10 from entities and adds entity 25 if the database has it. Later
            // steps in the dispatchers then work on the new entity.
            foreach (var pair in uint32PairList.List)
            {
                if (entities.Contains(pair.Key))
                {
                    entities.Remove(pair.Key);
                }
                newEntity = this.FindEntity(pair.Value);
                if (newEntity != null)
                {
                    entities.Add(newEntity);
                }
            }
            #endregion 
            GC.KeepAlive(this);
        }

        /// <summary>
        /// スポットの通りジョイント種別変更(ver1.4.0.0以前)
        /// </summary>
        /// <param name="entities">スポットのコレクション</param>
        /// <param name="convertMessage"></param>
        private void ConvertStemTo01040000(DbEntities entities, ref string convertMessage)
        {
            // A null or empty collection returns at once and leaves the message unchanged.
            if (entities == null || entities.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            bool converted = false;
            foreach (var entity in entities.Values)
            {
                // The exact type test skips subclasses of Stem, unlike the "as" casts used by the
                // other converters.
                if (entity.GetType() != typeof(Stem))
                {
                    continue;
                }
                (entity as Stem).ConvertParts();
                converted = true;
            }
            // "・機器ライブラリ" is appended without checking whether the message already holds it. A
            // second call that converts stems would add it again.
            if (converted)
            {
                if (!string.IsNullOrEmpty(convertMessage))
                {
                    convertMessage += "\n";
                }
                convertMessage += "・機器ライブラリ";
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// DBレイアウトを開いたとき
        /// </summary>
        /// <param name="openMode"></param>
        /// <param name="convertMessage"></param>
        private void ConvertDrawing01040300ForDatabaseConvert(DatabaseConvertOpenMode openMode, ref string convertMessage)
        {
            // 「重複している置き換えオブジェクトがある」不具合 改名
            this.RenameOverlapPartsSubSet01040300();
            // 「重複している置き換えオブジェクトがある」不具合 改名
            this.RenameOverlapCustomPattern01040300();

            // The two renames run in every open mode, but the purpose-type conversion runs only
            // for Dwg, across all entities in the database.
            if (openMode == DatabaseConvertOpenMode.Dwg)
            {
                // すべて対象
                this.PurposeTypeConvertTo01040300(FindEntities(), ref convertMessage);
            }
        }

        /// <summary>
        /// 複合図面を開いたとき
        /// </summary>
        /// <param name="newEntities"></param>
        /// <param name="convertMessage"></param>
        private void ConvertDrawing01040300ForCompositeDrawing(DbEntities newEntities, ref string convertMessage)
        {
            // すべて対象
            this.PurposeTypeConvertTo01040300(newEntities, ref convertMessage);
        }

        /// <summary>
        ///  ライブラリから貼り付けを行ったとき
        /// </summary>
        /// <param name="newEntities"></param>
        /// <param name="convertMessage"></param>
        private void ConvertDrawing01040300ForLibraryPaste(DbEntities newEntities, ref string convertMessage)
        {
            // すべて対象
            this.PurposeTypeConvertTo01040300(newEntities, ref convertMessage);
        }

        /// <summary>
        /// 「重複している置き換えオブジェクトがある」不具合
        /// DBレイアウトを開くとき、DBに古い名称の役物セットを新しい名称に統一して保存（変換）する
        /// </summary>
        private void RenameOverlapPartsSubSet01040300()
        {
            // Names are claimed in the order the entity collection yields them. The first set
            // holding a name keeps it, and later ones get a numbered suffix.
            var entities = this.FindEntities(typeof(PartsSubSet));
            // Maps every name claimed so far, including suffixed names given out in this pass, to
            // the set that holds it.
            var kvTable = new Dictionary<string, object>();
            if (entities != null)
            {
                foreach (var entity in entities.Values) {
                    // A direct cast, so the null check below only skips null values in the
                    // collection.
                    var target = (PartsSubSet)entity;
                    if (target != null)
                    {
                        var name = target.Name;
                        // The first holder of a name is recorded unchanged.
                        if (!kvTable.ContainsKey(name))
                        {
                            kvTable[name] = target;
                        }
                        else
                        {
                            // Tries suffixes (1) through (99) and takes the first one not yet
                            // claimed. Example: three sets named "A" become "A", "A(1)" and
                            // "A(2)". A later set already named "A(1)" then becomes "A(1)(1)".
                            const int max = 100;
                            int i = 1;
                            while (i < max)
                            {
                                if (!(kvTable.ContainsKey(name + "(" + i + ")")))
                                {
                                   break;
                                }
                                i++;
                            }

                            // If all 99 suffixes are taken, i reaches 100 and the set keeps its
                            // duplicate name.
                            if (i < max)
                            {
                                target.Name = name + "(" + i + ")";
                                kvTable[target.Name] = target;
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 「重複している置き換えオブジェクトがある」不具合
        /// DBレイアウトを開くとき、DBに古い名称のカスタム置き換えオブジェクトを新しい名称に統一して保存（変換）する
        /// </summary>
        private void RenameOverlapCustomPattern01040300()
        {
            // A single CustomPatterns entity holds every custom pattern. If there is none, there
            // is nothing to rename.
            var entity = (ValleLia.Entities.Drawing.CustomPatterns)this.FindEntity(typeof(ValleLia.Entities.Drawing.CustomPatterns));
            if (entity == null)
            {
                GC.KeepAlive(this);
                return;
            }

            var list = entity.Get();
            foreach (ValleLia.Tools.CustomPatterns.Item item in list.Values)
            {
                // Find returns the ID registered for a name. If that is not this item's own ID,
                // another item owns the name, so this item is the one renamed.
                var id = list.Find(item.Name);
                if (id != item.ID)
                {
                    // Suffixes start at (2), and Find returning 0 means the name is free. Example:
                    // a duplicate "P" tries "P(2)", and if that is taken, moves on to "P(3)", and
                    // so on.
                    var i = 2;
                    var name = string.Format("{0}({1})", item.Name, 2);
                    if (list.Find(name) != 0)
                    {

                        do
                        {
                            i++;
                            name = string.Format("{0}({1})", item.Name, i); 
                        } while (list.Find(name) != 0);
                    }

                    item.Name = name;
                }
            }
            // The renamed items are written back with Set, which stores the changed list in the
            // entity.
            entity.Set(list);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 用途種別を編集変更(フリー機器属性編集前)
        /// </summary>
        /// <param name="entities">エンティティ全てが格納したコレクションを渡す</param>
        /// <param name="convertMessage"></param>
        private void PurposeTypeConvertTo01040300(DbEntities entities, ref string convertMessage)
        {
            // A null or empty collection returns at once, leaving the message unchanged.
            if (entities == null || entities.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            bool converted = false;
            foreach (var entity in entities.Values)
            {
                // Purpose entities are converted but do not set the flag, so converting only
                // purposes adds no notice.
                var purpose = entity as Purpose;
                if (purpose != null)
                {
                    purpose.EntityConvert();
                    continue;
                }

                // 機器
                var machine = entity as Machine;
                if (machine != null)
                {
                    machine.EntityConvert();
                    converted = true;
                }
            }
            // The Contains check stops "・機器、器具" from appearing twice when the flexible-route step
            // already added it for this message.
            if (converted && !convertMessage.Contains("・機器、器具"))
            {
                if (!string.IsNullOrEmpty(convertMessage))
                {
                    convertMessage += "\n";
                }
                convertMessage += "・機器、器具";
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// DBレイアウトを開いたとき
        /// </summary>
        /// <param name="convertMessage"></param>
        private void ConvertDrawing01040301ForDatabaseConvert(ref string convertMessage)
        {
            // 桝の器具属性・用途種別の編集変更
            ConvertCellTo01040301(this.FindEntities(typeof(Cell)), ref convertMessage);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 複合図面を開いたとき
        /// </summary>
        /// <param name="newEntities"></param>
        /// <param name="convertMessage"></param>
        private void ConvertDrawing01040301ForCompositeDrawing(DbEntities newEntities, ref string convertMessage)
        {
            // 桝の器具属性・用途種別の編集変更
            ConvertCellTo01040301(newEntities, ref convertMessage);
        }

        /// <summary>
        /// ライブラリから貼り付けを行ったとき
        /// </summary>
        /// <param name="newEntities"></param>
        /// <param name="convertMessage"></param>
        private void ConvertDrawing01040301ForLibraryPaste(DbEntities newEntities, ref string convertMessage)
        {
            // 桝の器具属性・用途種別の編集変更
            ConvertCellTo01040301(newEntities, ref convertMessage);
        }

        /// <summary>
        /// 桝の器具属性・用途種別の編集変更(フリー機器属性編集前)
        /// </summary>
        /// <param name="entities">エンティティ全てが格納されたコレクションを渡す</param>
        /// <param name="convertMessage"></param>
        private void ConvertCellTo01040301(DbEntities entities, ref string convertMessage)
        {
            // Collects the cells that were converted, so only their containers get the layer
            // update.
            DbEntities DbEntities = new DbEntities();

            // 桝
            foreach (var entity in entities.Values)
            {
                var cell = entity as Cell;
                if (cell != null)
                {
                    cell.EntityConvert();
                    DbEntities.Add(entity);
                }
            }

            // With no cells, the method returns before the container pass and adds no "・桝" notice.
            if (DbEntities == null || DbEntities.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // Converted cells are grouped by container ID, so each container updates its layers
            // once with its own cells.
            var DbEntities_Cells = Container.GetContainerEntities(DbEntities);

            foreach (uint containerID in DbEntities_Cells.Keys)
            {
                var cellContainer = this.FindEntity(containerID) as Container;
                if (cellContainer != null)
                {
                    // 桝のコンテナは L,H のレイヤリスト持つ仕様に変更するので
                    // 桝のコンテナにL,Hレイヤ追加の処理をする
                    cellContainer.CellConvertContainer(DbEntities_Cells[containerID]);
                }
            }

            // "・桝" is appended whenever at least one cell was converted. There is no check for an
            // existing line.
            if (!string.IsNullOrEmpty(convertMessage))
            {
                convertMessage += "\n";
            }
            convertMessage += "・桝";

            GC.KeepAlive(this);

        }

        /// <summary>
        /// 言語拡張対応（ArchitectureFrame　→　Architecture.AFrame　置換処理）(ver1.4.0.0Beta1)
        /// </summary>
        /// <param name="openMode"></param>
        /// <param name="convertMessage"></param>
        private void ConvertDrawing01040400ForDatabaseConvert(DatabaseConvertOpenMode openMode, ref string convertMessage)
        {
            if (openMode == DatabaseConvertOpenMode.Dwg)
            {
                // Beams, pillars, walls, floors, ceilings, footings and AWall entities are merged
                // into one collection, so a single call converts every architecture type.
                DbEntities DbEntities_Architectures;
                DbEntities_Architectures = FindEntities(typeof(Beam));
                DbEntities_Architectures.Add(FindEntities(typeof(Pillar)));
                DbEntities_Architectures.Add(FindEntities(typeof(Wall)));
                DbEntities_Architectures.Add(FindEntities(typeof(Floor)));
                DbEntities_Architectures.Add(FindEntities(typeof(Ceiling)));
                DbEntities_Architectures.Add(FindEntities(typeof(Footing)));
                DbEntities_Architectures.Add(FindEntities(typeof(AWall)));

                ConvertArchitectureFrameToAFrame(DbEntities_Architectures, ref convertMessage);

                // In Dwg mode, the joint step is given only entities of type Joint from the whole
                // database.
                ConvertPolyAdapter01040400(FindEntities(typeof(Joint)), ref convertMessage);
            }
            // Layout grouping runs in every open mode, after any Dwg-only conversions.
            ConvertLayoutGroup01040400();
        }

        /// <summary>
        /// 複合図面を開いたとき(ver1.4.0.0Beta1)
        /// </summary>
        /// <param name="newEntities"></param>
        /// <param name="convertMessage"></param>
        private void ConvertDrawing01040400ForCompositeDrawing(DbEntities newEntities, ref string convertMessage)
        {
            // フレーム部材をAFrameに変換
            this.ConvertArchitectureFrameToAFrame(newEntities, ref convertMessage);
            // ポリ管をポリアダプターに変換
            this.ConvertPolyAdapter01040400(newEntities, ref convertMessage);
        }

        /// <summary>
        /// ライブラリから貼り付けを行ったとき
        /// </summary>
        /// <param name="newEntities"></param>
        /// <param name="convertMessage"></param>
        private void ConvertDrawing01040400ForLibraryPaste(DbEntities newEntities, ref string convertMessage)
        {
            // フレーム部材をAFrameに変換
            this.ConvertArchitectureFrameToAFrame(newEntities, ref convertMessage);
            // ポリ管をポリアダプターに変換
            this.ConvertPolyAdapter01040400(newEntities, ref convertMessage);
        }

        /// <summary>
        /// 帳票ファイル出力グループ化にグループ名を設定(ver1.4.0.0Beta1)
        /// </summary>
        private void ConvertLayoutGroup01040400()
        {
            // A single group order. Every layout below receives this same name, so all layouts
            // fall into that one group.
            string[] orders = new string[] { "レイアウトグループ1" };
            foreach (var layout in this.FindEntities(typeof(Layout)).Values)
            {
                var dxfLayout = layout as Layout;
                if (dxfLayout == null)
                {
                    continue;
                }
                // Every layout is assigned the same tab group, replacing any group it had.
                dxfLayout.TabGroup = "レイアウトグループ1";
            }
            // A direct cast. If there is no LayoutOrder entity, null comes back and the group
            // order is not set.
            var dxfLayoutOrder = (LayoutOrder)this.FindEntity(typeof(LayoutOrder));
            if (dxfLayoutOrder != null)
            {
                dxfLayoutOrder.GroupOrder = orders;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 継手種別「枡」以外の継手の種別を「ポリアダプタ」に変換(ver1.4.0.0beta1)
        /// </summary>
        /// <param name="entities">バスバーコレクション</param>
        /// <param name="convertMessage"></param>
        private void ConvertPolyAdapter01040400(DbEntities entities, ref string convertMessage)
        {
            // A null or empty collection returns at once and leaves the message unchanged.
            if (entities == null || entities.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            } 
            var converted = false;
            // A buffer reused across joints. GetPartsData fills it with the joint's "記号" value.
            string value = null;
            foreach (var entity in entities.Values)
            {
                //継手種別「枡」以外の継手の種別を「ポリアダプタ」に変換
                var joint = entity as Joint;
                if (joint == null)
                {
                    continue;
                }

                // Only joints whose container node reports IsNotch() on its movement are
                // candidates. Others keep their symbol.
                var container = ((FacilityEntity)joint).GetContainerNode();
                if (container != null && container.Movement.IsNotch())
                {
                    // Short-circuit: a joint with no "記号" entry, or one with any other value, is
                    // set to "―". A joint that already has "―" is left alone and does not count as
                    // converted.
                    if (!joint.GetPartsData("記号", ref value) || value != "―")
                    {
                        joint.SetParameter("記号", "―");
                        converted = true;
                    }
                }
            }
            // The Contains test matches any line that includes "継手", so an existing joint notice
            // stops a duplicate.
            if (converted && !convertMessage.Contains("継手"))
            {
                if (!string.IsNullOrEmpty(convertMessage))
                {
                    convertMessage += "\n";
                }
                convertMessage += "・継手";
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ArchitectureFrameの振替時に使われる、LinkageItemの付け替え処理(ver1.4.0.0Beta1)
        /// </summary>
        /// <param name="destEntity">置き換え先建築部材</param>
        /// <param name="sourceEntity">置き換え元建築部材</param>
        private void ConvertArchitectureFrameToAFrame_MoveLinkEntities(ArchitectureEntity destEntity, ArchitectureEntity sourceEntity)
        {
            string sideName;
            string parameterName;
            List<LinkageItem> LinkageItem_Removeds;
            LinkageItem LinkageItem_Old;
            LinkageItem LinkageItem_New;
            DbEntity linkEntity;
            double d;
            int index;
            int pointIndex;

            // The IDs of entities linked to the source member. Each one is visited so its links
            // can be moved to destEntity.
            var linkEntities = sourceEntity.GetLinkedList();
            if (linkEntities == null)
            {
                GC.KeepAlive(this);
                return;
            }
            foreach (var uint32 in linkEntities)
            {
                // IDs that no longer resolve to an entity are skipped.
                linkEntity = this.FindEntity(uint32);
                if (linkEntity == null)
                {
                    continue;
                }
                // 水洗トラップ高さ
                if (linkEntity.GetType() == typeof(RouteInfomationText))
                {
                    (linkEntity as RouteInfomationText).ReplaceLinkID(sourceEntity.ID, destEntity.ID);
                }
                else
                {
                    //リンク先:sourceEntity
                    //リンク元:linkEntity
                    //リンク先:destEntity
                    //リンク元:linkEntity
                    LinkageItem_Removeds = new List<LinkageItem>();
                    // CountLinkageItem is read again on every pass, because items are deleted
                    // inside the loop.
                    for (index = 0; index < linkEntity.CountLinkageItem(); index++)
                    {
                        LinkageItem_Old = linkEntity.GetLinkageItem(index);
                        // Only items that point at the source member and carry a non-empty
                        // Parameter1 are moved. Others stay as they are, still pointing at the
                        // source.
                        if (LinkageItem_Old.ID != sourceEntity.ID || string.IsNullOrEmpty(LinkageItem_Old.Parameter1))
                        {
                            continue;
                        }
                        // Copies the old item before deleting it by name, so its name and
                        // Parameter2 can be reused when it is added again.
                        LinkageItem_New = new LinkageItem(LinkageItem_Old);
                        linkEntity.DeleteLinkageItem(LinkageItem_Old.Name);
                        // For beams, a ratio on a "Bend" edge is inverted. Example:
                        // "OnLineTopOfBend[0.25]" is rewritten as "OnLineTopOfBend[0.75]". Other
                        // parameter names pass through unchanged.
                        if (sourceEntity is Beam)
                        {
                            parameterName = StringConvert.GetParameterName(LinkageItem_New.Parameter1);
                            switch (parameterName)
                            {
                                case "OnLineTopOfBend":
                                case "OnLineLeftOfBend":
                                    d = StringConvert.GetParameterBracketToDouble(LinkageItem_New.Parameter1, 0);
                                    LinkageItem_New.Parameter1 = parameterName + "[" + (1 - d) + "]";
                                    break;
                            }
                        }
                        else if (sourceEntity is Floor || sourceEntity is Ceiling)
                        {
                            // For floors and ceilings, corner names map to a PassPoint index:
                            // right-top 0, left-top 1, left-bottom 2, right-bottom 3. The text
                            // from "Of" onward is kept, so "LeftTopPointOfBend" becomes
                            // "PassPointOfBend(1)".
                            sideName = StringConvert.GetParameterName(LinkageItem_New.Parameter1);
                            pointIndex = -1;
                            if (sideName.StartsWith("RightTopPointOf"))
                            {
                                pointIndex = 0;
                            }
                            else if (sideName.StartsWith("LeftTopPointOf"))
                            {
                                pointIndex = 1;
                            }
                            else if (sideName.StartsWith("LeftBottomPointOf"))
                            {
                                pointIndex = 2;
                            }
                            else if (sideName.StartsWith("RightBottomPointOf"))
                            {
                                pointIndex = 3;
                            }

                            if (pointIndex >= 0)
                            {
                                LinkageItem_New.Parameter1 = "PassPoint" + sideName.Substring(sideName.IndexOf("Of")) + "(" + pointIndex + ")";
                            }
                            else
                            {
                                // Edge ratios are kept as they are, not inverted. Example:
                                // "OnLineLeftOfBend[0.4]" becomes "OnLineOfBend(1)[0.4]".
                                d = StringConvert.GetParameterBracketToDouble(LinkageItem_New.Parameter1, 0);
                                if (sideName.StartsWith("OnLineTopOf"))
                                {
                                    pointIndex = 0;
                                }
                                else if (sideName.StartsWith("OnLineLeftOf"))
                                {
                                    pointIndex = 1;
                                }
                                else if (sideName.StartsWith("OnLineBottomOf"))
                                {
                                    pointIndex = 2;
                                }
                                else if (sideName.StartsWith("OnLineRightOf"))
                                {
                                    pointIndex = 3;
                                }

                                if (pointIndex >= 0)
                                {
                                    LinkageItem_New.Parameter1 = "OnLine" + sideName.Substring(sideName.IndexOf("Of")) + "(" + pointIndex + ")[" + d + "]";
                                }
                                else
                                {
                                    // Exact names with no "Of" part map to a bare edge index, so
                                    // "OnLineRightTop[0.5]" becomes "OnLine(0)[0.5]". A name that
                                    // matches none of these keeps its original Parameter1.
                                    if (sideName == "OnLineRightTop")
                                    {
                                        pointIndex = 0;
                                    }
                                    else if (sideName == "OnLineLeftTop")
                                    {
                                        pointIndex = 1;
                                    }
                                    else if (sideName == "OnLineLeftBottom")
                                    {
                                        pointIndex = 2;
                                    }
                                    else if (sideName == "OnLineRightBottom")
                                    {
                                        pointIndex = 3;
                                    }

                                    if (pointIndex >= 0)
                                    {
                                        LinkageItem_New.Parameter1 = "OnLine(" + pointIndex + ")[" + d + "]";
                                    }
                                }
                            }
                        }
                        else if (sourceEntity is Footing)
                        {
                            // For footings, only the four "OnLine...OfBend" corner edges are
                            // rewritten. Other names keep their parameter.
                            sideName = StringConvert.GetParameterName(LinkageItem_New.Parameter1);
                            switch (sideName)
                            {
                                case "OnLineRightTopOfBend":
                                case "OnLineRightBottomOfBend":
                                case "OnLineLeftTopOfBend":
                                case "OnLineLeftBottomOfBend":
                                    d = StringConvert.GetParameterBracketToDouble(LinkageItem_New.Parameter1, 0);
                                    LinkageItem_New.Parameter1 = sideName + "[" + (1 - d) + "]";
                                    break;
                            }
                            switch (sideName)
                            {
                                case "OnLineRightTopOfBend":
                                case "OnLineRightBottomOfBend":
                                case "OnLineLeftTopOfBend":
                                case "OnLineLeftBottomOfBend":
                                    d = StringConvert.GetParameterBracketToDouble(LinkageItem_New.Parameter1, 0);
                                    LinkageItem_New.Parameter1 = sideName + "[" + d + "]";
                                    // The second Footing switch keeps the ratio already flipped
                                    // by the first: 0.3 becomes 0.7 and stays 0.7.
                                    break;
                            }
                        }
                        // Despite its name, this list holds the rewritten copies waiting to be
                        // added again, not the deleted items.
                        LinkageItem_Removeds.Add(LinkageItem_New);
                        // Steps the index back, because the deletion shifted the next item into
                        // the current slot. Without this, the item after each deleted one would be
                        // skipped.
                        index--;
                    }
                    foreach (var linkageItem in LinkageItem_Removeds)
                    {
                        // Items are added again only after the scan, pointing at destEntity with
                        // the same name and Parameter2. This keeps them out of the loop that is
                        // still counting items.
                        linkEntity.AddLinkageItem(linkageItem.Name, destEntity, linkageItem.Parameter1, linkageItem.Parameter2);
                    }
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Applies the old-to-new ID pairs to every viewport in the database, so that entity IDs
        /// held by viewports follow the replacements made during conversion.
        /// </summary>
        private void ConvertViewportEntityMask(UInt32PairList list)
        {
            foreach (Viewport viewport in FindEntities(typeof(Viewport)).Values)
            {
                viewport.ReplaceEntityIDs(list, true);
            }

            GC.KeepAlive(this);
        }

    }

}
