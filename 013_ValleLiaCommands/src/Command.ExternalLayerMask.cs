/*
 * Keeps the display, search, print and paint flags and the opacities of externally referenced
 * layers in step across the drawing database, every layout and every viewport, and keeps each
 * viewport's double or single line state for external facility entities.
 * UpdateExternalDoubleSingleStatus works one viewport at a time: it drops states whose external
 * IDs are gone, spreads states along single lines, then forces some branch nodes to one line.
 * ConvertExternalLayerMask and InitExternalLayerMask rebuild the per-layer masks of one reference,
 * either from its folder entries or from the referenced database's own layer mask limited by group
 * masks. The AddLayer helpers seed new layers from other layers with the same group name, and the
 * two Set methods copy incoming masks into the database, layouts and viewports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Web;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using Viewport = ValleLia.Drawing.Viewport;
using Layout = ValleLia.Drawing.Layout;

namespace ValleLia.Commands
{
    /// <summary>
    /// コマンドの基底クラスです。
    /// </summary>
    public abstract partial class Command
    {
        #region 処理
        /// <summary>
        /// 外部参照で表示する複線と単線の更新を処理します。
        /// </summary>
        protected void UpdateExternalDoubleSingleStatus()
        {
            // Each viewport is handled in three passes: clearing stale external IDs, a walk along
            // every single line reached from the stated entities, and a pass that can set branch
            // nodes to OneLine. A viewport that changed is then added to the database's temporary
            // save IDs.
            ExternalReferenceSetting externalReferenceSetting = database.ExternalReferenceSetting;
            GC.KeepAlive(this);

            // Builds a set of external IDs that are still registered, so each status key can be
            // checked in constant time.
            HashSet<uint> externalIDHashSet = new HashSet<uint>(externalReferenceSetting.GetExternalIDs());
            Viewports viewports = database.Viewports;
            GC.KeepAlive(this);

            //図面データベース内のビューポートに外部参照の状態他の状態がある場合は
            foreach (Viewport viewport in viewports.Values)
            {
                // The flag is set when a stale external ID is cleared and whenever the line walk
                // meets a pipe that already has a state. Only then is the viewport added to the
                // temporary save IDs at the end.
                bool changed = false;

                HashSet<uint> removeExternalIDHashSet = new HashSet<uint>();//削除する外部参照ID
                // Collects the single line IDs of the container node of each stated facility
                // entity, each paired with the external ID of the status key that led to it, so
                // the walk below searches inside the same reference.
                EntityKeySet entityKeySet = new EntityKeySet();
                // Removals are only collected in this loop and applied after it, because the
                // status keys are being enumerated here.
                foreach (EntityKey key in viewport.ExternalDoubleSingleStatus.Keys)
                {
                    //外部参照IDが存在しない
                    if (!externalIDHashSet.Contains(key.ExternalID))
                    {
                        // A status whose external ID is no longer registered is cleared as a whole
                        // for that ID, and the viewport is marked changed.
                        removeExternalIDHashSet.Add(key.ExternalID);
                        continue;
                    }
                    // Keys that resolve to nothing, or to an entity that is not a FacilityEntity,
                    // add no single lines but keep their state.
                    FacilityEntity fe = FindEntity(key) as FacilityEntity;
                    if (fe == null)
                        continue;
                    //ルート内に存在しない
                    ContainerNode containerNode = fe.GetContainerNode();
                    if (containerNode == null)
                        continue;

                    //単線表示のリストに入れておく
                    for (int i = 0; i < containerNode.SingleIDCount; i++)
                        entityKeySet.Add(key.ExternalID, containerNode.get_SingleID(i));
                }
                //状態を削除
                foreach (uint externalID in removeExternalIDHashSet)
                {
                    // Clearing by external ID drops every state under that ID in this viewport,
                    // not just the key that was found stale.
                    viewport.ExternalDoubleSingleStatus.Clear(externalID);
                    changed = true;
                }

                //複線が優先される
                //先に単線から探すと処理が増えるため順番は変えない
                foreach (EntityKey key in entityKeySet)
                {
                    // Keys whose entity is not a SingleLine are skipped, so a container node's IDs
                    // that resolve to other kinds of entity add nothing.
                    SingleLine singleLine = FindEntity(key) as SingleLine;
                    if (singleLine == null)
                        continue;
                    //単線が属する命令線が無い
                    if (singleLine.OnLineIDs.Count <= 1)
                        continue;

                    //この命令線には影響しない処理
                    //前の命令線との間にある命令線が単線になるべき場合
                    int startIndex = -1;//単線処理の開始index
                    int count = 0;//単線処理を行う数
                    bool isSingleLine = false;
                    // Walks the pipes on this single line in order, tracking a run of pipes with
                    // no state yet (startIndex, count). A pipe without an entity or one that shows
                    // the single mark breaks the run and resets it.
                    for (int i = 0; i < singleLine.OnLineIDs.Count; i++)
                    {
                        // The pipe is looked up in the single line's own database, and entities
                        // that are not FacilityEntity count as missing and break the run.
                        FacilityEntity fe = singleLine.Database.FindEntity(singleLine.OnLineIDs[i]) as FacilityEntity;
                        if (fe == null || fe.IsShowSingleMark())
                        {
                            startIndex = -1;
                            count = 0;
                            isSingleLine = false;
                            continue;
                        }

                        //複線表示とする処理
                        ExternalDoubleSingleState state = viewport.ExternalDoubleSingleStatus.GetState(key.ExternalID, singleLine.OnLineIDs[i]);
                        // A pipe that already has a state copies that state onto every pending
                        // pipe in the run before it. Pipes before the first stated pipe get the
                        // value of the first one found after them.
                        if (state != ExternalDoubleSingleState.None)
                        {
                            //単線処理を解除
                            if (startIndex >= 0)
                            {
                                // The run is always contiguous and ends just before i, so j +
                                // startIndex stays within the indices already visited.
                                for (int j = 0; j < count; j++)
                                    viewport.ExternalDoubleSingleStatus.SetState(key.ExternalID, singleLine.OnLineIDs[j + startIndex], state);
                            }
                            //内部の変数を解除
                            startIndex = -1;
                            count = 0;
                            isSingleLine = true;
                            changed = true;
                            continue;
                        }

                        //単線を行う
                        if (isSingleLine)
                        {
                            //単線とする
                            ExternalDoubleSingleState oneLineState = viewport.ExternalDoubleSingleStatus.GetState(key.ExternalID, singleLine.OnLineIDs[i - 1]);
                            viewport.ExternalDoubleSingleStatus.SetState(key.ExternalID, singleLine.OnLineIDs[i], oneLineState);
                            //内部の変数を解除
                            startIndex = -1;
                            count = 0;
                            isSingleLine = true;
                            continue;
                        }
                        // The run opens at the first unstated pipe only. Later pipes just extend
                        // it, so a run covering indices 2, 3 and 4 has startIndex 2 and count 3.
                        startIndex = startIndex >= 0 ? startIndex : i;
                        count++;
                        isSingleLine = false;
                    }
                }
                //通路幹線でメインノード以外が複線の場合は
                EntityKey[] ekeys = viewport.ExternalDoubleSingleStatus.Keys.ToArray();
                for (int i = 0; i < ekeys.Length; i++)
                {
                    EntityKey ekey = ekeys[i];
                    // The copy of the key is used for every later status lookup and SetState call
                    // in this pass.
                    EntityKey previosEKkey = ekey;
                    FacilityEntity fa = FindEntity(ekey) as FacilityEntity;
                    if (fa == null)
                        continue;
                    ContainerNode cnFa = fa.GetContainerNode();
                    if (cnFa == null)
                        continue;
                    // Route nodes, junctions and sprinkler pipes are left as they are. Only other
                    // branch nodes are forced to one line here.
                    if (cnFa.IsRoute() == true)
                        continue;
                    if (cnFa.IsJunction())
                        continue;
                    if (fa.IsPipe_Sprinkler() == true)
                        continue;
                    //単線か確認
                    if (viewport.ExternalDoubleSingleStatus.IsDouble(previosEKkey) == true)
                        continue;
                    //メインノードを取得
                    ContainerNode mainNode = cnFa.GetMainNode();
                    //メインノードの場合は
                    if (cnFa == mainNode)
                    {
                        //ルートノードを探す
                        ContainerNode routeNode = null;
                        // On a main node, the first route node found that is shown double makes
                        // this node one line, and the search stops there.
                        for (int j = 0; j < cnFa.NodeCount; j++)
                        {
                            // Route node slots that return null are skipped, and the search goes
                            // on with the next index up to NodeCount.
                            routeNode = cnFa.GetRouteNode(j);
                            if (routeNode == null)
                                continue;
                            //複線か確認
                            if (viewport.ExternalDoubleSingleStatus.IsDouble(previosEKkey.ExternalID, routeNode.ID) == true)
                            {
                                //単線にする
                                viewport.ExternalDoubleSingleStatus.SetState(previosEKkey, ExternalDoubleSingleState.OneLine);
                                //ループを抜ける
                                break;
                            }
                        }
                        // A main node never goes on to the other-side check below, whether or not
                        // a double route node was found.
                        continue;
                    }
                    //主方がメインノードではない場合は
                    List<ContainerNode> cnFaRouteNodes = cnFa.GetNodesToRouteNodeOfOtherNodeSide(mainNode);
                    if (cnFaRouteNodes == null)
                        continue;
                    if (cnFaRouteNodes.Count == 0)
                        continue;
                    // Only the last node of that list is tested, and its ID is paired with this
                    // key's external ID for the status lookup.
                    ContainerNode cnFamMainNode = cnFaRouteNodes[cnFaRouteNodes.Count - 1];
                    //単線か確認
                    if (viewport.ExternalDoubleSingleStatus.IsDouble(previosEKkey.ExternalID, cnFamMainNode.ID) == true)
                        //単線にする
                        viewport.ExternalDoubleSingleStatus.SetState(previosEKkey, ExternalDoubleSingleState.OneLine);
                }
                //更新があれば一時 ID に追加する
                if (changed == true)
                    database.AddSaveTemporaryID(viewport.ID);
            }
            // Keeps this command alive until the database work above finishes. The same call
            // follows each database access throughout this class.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// フレームの参照設定へ追加します。
        /// </summary>
        /// <param name="ferSetting">フレームの参照設定</param>
        protected void AddFrameExternalReferenceSetting(FrameExternalReferenceSetting ferSetting)
        {
            // Each of these methods passes its arguments straight to the database method of the
            // same name and then keeps the command alive.
            database.AddFrameExternalReferenceSetting(ferSetting);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// フレームの参照設定を更新します。
        /// </summary>
        /// <param name="ferSetting">フレームの参照設定</param>
        /// <param name="reload">再読み込みをおこなう場合はtrue、そうでなければfalse</param>
        protected void SetFrameExternalReferenceSetting(FrameExternalReferenceSetting ferSetting, bool reload)
        {
            database.SetFrameExternalReferenceSetting(ferSetting, reload);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指定取組の用紙取組を設定します。
        /// </summary>
        /// <param name="layoutID">取組ID</param>
        /// <param name="referenceLayout">用紙取組</param>
        protected void SetFrameExternalReferenceLayout(uint layoutID, FrameExternalReferenceSetting.ReferenceLayout referenceLayout)
        {
            database.SetFrameExternalReferenceLayout(layoutID, referenceLayout);
            GC.KeepAlive(this);
        }
        #endregion

        #region 初期化処理
        /// <summary>
        /// 外部参照の図層の状態を変更します。
        /// <para>参照の設定の変更に使用します。</para>
        /// </summary>
        /// <param name="item">変更後の参照状態</param>
        /// <param name="rebroFile">再読込時に常ならtrue、そうでなければfalse</param>
        private void ConvertExternalLayerMask(ExternalReferenceDatabases.Item item, bool rebroFile)
        {
            // When the reference is not being reloaded, every per-layer entry is reset and only
            // the 0x80000000 entry is kept. That entry is the folder-less value used below, so the
            // per-layer values are rebuilt from it.
            if (rebroFile == false)
            {
                // The three places that can hold a mask for this reference (the database, each
                // layout, each viewport) and its opacities are reset the same way. A GetMask or
                // GetOpacities result of null means there is nothing to reset there.
                ExternalMask externalLayerMask = database.ExternalLayerMask;
                GC.KeepAlive(this);
                Mask mask = externalLayerMask.GetMask(item.SettingItem.ID);
                if (mask != null)
                {
                    Mask.Flags flags = mask[0x80000000u];
                    // Clear removes the folder-less entry as well, so its flags are read first and
                    // written back after. If it held display on and print off, it still holds
                    // exactly those flags after the reset.
                    mask.Clear();
                    mask[0x80000000u] = flags;
                }

                Layouts layouts = database.Layouts;
                GC.KeepAlive(this);
                foreach (Layout layout in layouts.Values)
                {
                    uint externalID = item.SettingItem.ID;
                    // The layout's own mask for this external ID is reset independently of the
                    // database mask, so each layout keeps its own folder-less flags.
                    Mask layoutMask = layout.ExternalLayerMask.GetMask(externalID);
                    if (layoutMask != null)
                    {
                        Mask.Flags flags = layoutMask[0x80000000u];
                        layoutMask.Clear();
                        layoutMask[0x80000000u] = flags;
                    }
                }

                Viewports viewports = database.Viewports;
                GC.KeepAlive(this);
                foreach (Viewport viewport in viewports.Values)
                {
                    uint externalID = item.SettingItem.ID;
                    // Viewport masks are reset the same way, each keeping its own folder-less
                    // flags.
                    Mask viewportMask = viewport.ExternalLayerMask.GetMask(externalID);
                    if (viewportMask != null)
                    {
                        Mask.Flags flags = viewportMask[0x80000000u];
                        viewportMask.Clear();
                        viewportMask[0x80000000u] = flags;
                    }
                }

                ExternalOpacities externalOpacities = database.ExternalLayerOpacities;
                GC.KeepAlive(this);
                Opacities opacities = externalOpacities.GetOpacities(item.SettingItem.ID);
                if (opacities != null)
                {
                    // The opacity entry under the same key is kept in the same way while all the
                    // per-layer opacities are cleared.
                    short alpha = opacities[0x80000000u];
                    opacities.Clear();
                    opacities[0x80000000u] = alpha;
                }
            }

            // Runs in both cases. When the reference is being reloaded, the per-layer values were
            // not reset above, so the folder rules below act on the values already stored.
            foreach (ValleLia.Drawing.Layer layer in item.Database.Layers.LayerCollection)
            {
                //エンティティが存在しない場合は
                ValleLia.Entities.Drawing.Layer entityLayer = item.Database.FindEntity(layer.ID) as ValleLia.Entities.Drawing.Layer;

                //古い図層名があればその名前でフォルダを検索する
                string name = layer.Name;
                // A layer whose entity is missing, or has no old name, is matched to folders by
                // its current name. Otherwise its old name is used, so folder entries saved under
                // the earlier name still apply.
                if (entityLayer != null && !String.IsNullOrEmpty(entityLayer.OldName))
                {
                    name = entityLayer.OldName;
                }
                uint[] folderIDs = item.Database.Layers.GetFolderIDs(name);

                // Index -1 stands for the folder-less entry and is visited first. The real folders
                // follow. Each one can only hide a layer further, never show it again.
                for (int i = -1; i < folderIDs.Length; i++)
                {
                    uint folderID;
                    if (i < 0)
                        //フォルダ無し
                        folderID = 0x80000000u;
                    else
                        //フォルダあり
                        folderID = folderIDs[i];

                    {
                        // The database mask is fetched again for every folder, and the same rule
                        // is applied to it, to each layout and to each viewport before moving to
                        // the next folder.
                        ExternalMask externalMask = database.ExternalLayerMask;
                        GC.KeepAlive(this);
                        Mask mask = externalMask.GetMask(item.SettingItem.ID);
                        if (mask != null)
                        {
                            // A folder that is hidden or not searchable turns the same flag off
                            // for the layer. A folder that is visible leaves the layer's current
                            // value alone.
                            if (mask.get_Display(folderID) == false)
                                mask.set_Display(layer.ID, false);
                            // Search is handled apart from display, so a folder can hide a layer
                            // and leave it searchable. Print and paint are not changed by folders
                            // here.
                            if (mask.get_Search(folderID) == false)
                                mask.set_Search(layer.ID, false);
                        }
                        Layouts layouts = database.Layouts;
                        GC.KeepAlive(this);
                        foreach (Layout layout in layouts.Values)
                        {
                            uint externalID = item.SettingItem.ID;
                            // The local mask variable is reused for each layout's mask. A layout
                            // without a mask for this reference is skipped.
                            mask = layout.ExternalLayerMask.GetMask(externalID);
                            if (mask != null)
                            {
                                if (mask.get_Display(folderID) == false)
                                    mask.set_Display(layer.ID, false);
                                if (mask.get_Search(folderID) == false)
                                    mask.set_Search(layer.ID, false);
                            }
                        }

                        Viewports viewports = database.Viewports;
                        GC.KeepAlive(this);
                        foreach (Viewport viewport in viewports.Values)
                        {
                            uint externalID = item.SettingItem.ID;
                            // Each viewport is treated like a layout: a null mask is skipped, and
                            // a false folder flag turns the layer's flag off.
                            mask = viewport.ExternalLayerMask.GetMask(externalID);
                            if (mask != null)
                            {
                                if (mask.get_Display(folderID) == false)
                                    mask.set_Display(layer.ID, false);
                                if (mask.get_Search(folderID) == false)
                                    mask.set_Search(layer.ID, false);
                            }
                        }

                        ExternalOpacities externalOpacities = database.ExternalLayerOpacities;
                        GC.KeepAlive(this);
                        Opacities opacities = externalOpacities.GetOpacities(item.SettingItem.ID);
                        if (opacities != null)
                        {
                            // Each folder can only lower the layer's opacity. For a layer at 80
                            // with folder-less 100 and one folder at 50, the first step keeps 80
                            // and the second sets 50.
                            short alpha = opacities[folderID];
                            // The layer's opacity is lowered to the folder's value when it is
                            // higher, so the most restrictive folder decides the result.
                            if (opacities[layer.ID] > alpha)
                                opacities[layer.ID] = alpha;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 外部参照の図層の状態を初期化します。
        /// <para>参照追加時、再読み込みに使用します。</para>
        /// </summary>
        /// <param name="item">変更後の参照状態</param>
        /// <param name="rebroFile">再読込時に常ならtrue、そうでなければfalse</param>
        /// <param name="counter">外部参照のエンティティレイヤID別カウンター</param>
        private void InitExternalLayerMask(ExternalReferenceDatabases.Item item, bool rebroFile, UInt32Counter counter)
        {
            // The resulting flag for each layer is the group flag AND the referenced database's
            // own layer flag. This is done for the database's mask and then again for each layout
            // and viewport, each with its own group mask.
            ExternalReferenceSetting externalReferenceSetting = database.ExternalReferenceSetting;
            GC.KeepAlive(this);

            uint groupID;
            // A group name that cannot be found uses group ID 0 for the group mask lookups.
            ExternalReferenceSetting.GroupItem groupItem = externalReferenceSetting.FindGroup(item.SettingItem.GroupName);
            if (groupItem != null)
                groupID = groupItem.ID;
            else
                groupID = 0;
            ExternalMask externalLayerMask = database.ExternalLayerMask;
            GC.KeepAlive(this);
            // The mask is fetched once and written for every in-use layer below, so it has to
            // exist for this reference.
            Mask mask = externalLayerMask.GetMask(item.SettingItem.ID);
            Mask externalGroupMask = database.ExternalGroupMask;
            GC.KeepAlive(this);

            // A flag is taken from the reference's own layer mask only when its group allows it.
            // Otherwise the flag is forced off. The same rule is applied again per layout and per
            // viewport, using their own group masks.
            bool display = externalGroupMask.get_Display(groupID);
            bool search = externalGroupMask.get_Search(groupID);
            bool print = externalGroupMask.get_Print(groupID);
            bool paint = externalGroupMask.get_Paint(groupID);

            foreach (ValleLia.Drawing.Layer layer in item.Database.Layers.LayerCollection)
            {
                //エンティティによる使用が無い場合は飛ばす
                if (counter.GetCount(layer.ID) <= 0)
                    continue;

                // With the group's display on, the layer copies the referenced database's display
                // flag. With the group's display off, the layer is hidden whatever the referenced
                // database says. Search, print and paint follow the same rule.
                bool d = display ? item.Database.LayerMask.get_Display(layer.ID) : false;
                mask.set_Display(layer.ID, d);
                bool s = search ? item.Database.LayerMask.get_Search(layer.ID) : false;
                mask.set_Search(layer.ID, s);
                bool p = print ? item.Database.LayerMask.get_Print(layer.ID) : false;
                mask.set_Print(layer.ID, p);
                bool pa = paint ? item.Database.LayerMask.get_Paint(layer.ID) : false;
                mask.set_Paint(layer.ID, pa);
            }

            {
                Layouts layouts = database.Layouts;
                GC.KeepAlive(this);
                foreach (Layout layout in layouts.Values)
                {
                    // Each layout uses its own group mask for the same group ID, so the same layer
                    // can be visible in one layout and hidden in another.
                    Mask layoutExternalLayerMask = layout.ExternalLayerMask.GetMask(item.SettingItem.ID);
                    bool layoutDisplay = layout.ExternalGroupMask.get_Display(groupID);
                    bool layoutSearch = layout.ExternalGroupMask.get_Search(groupID);
                    bool layoutPrint = layout.ExternalGroupMask.get_Print(groupID);
                    bool layoutPaint = layout.ExternalGroupMask.get_Paint(groupID);

                    foreach (ValleLia.Drawing.Layer layer in item.Database.Layers.LayerCollection)
                    {
                        //エンティティによる使用が無い場合は飛ばす
                        if (counter.GetCount(layer.ID) <= 0)
                            continue;

                        bool ld = layoutDisplay ? item.Database.LayerMask.get_Display(layer.ID) : false;
                        layoutExternalLayerMask.set_Display(layer.ID, ld);
                        bool ls = layoutSearch ? item.Database.LayerMask.get_Search(layer.ID) : false;
                        layoutExternalLayerMask.set_Search(layer.ID, ls);
                        bool lp = layoutPrint ? item.Database.LayerMask.get_Print(layer.ID) : false;
                        layoutExternalLayerMask.set_Print(layer.ID, lp);
                        bool lpa = layoutPaint ? item.Database.LayerMask.get_Paint(layer.ID) : false;
                        layoutExternalLayerMask.set_Paint(layer.ID, lpa);
                    }
                }
            }

            {
                Viewports viewports = database.Viewports;
                GC.KeepAlive(this);
                foreach (Viewport viewport in viewports.Values)
                {
                    // Viewports repeat the layout rule with their own group masks and their own
                    // external layer masks.
                    Mask viewportExternalLayerMask = viewport.ExternalLayerMask.GetMask(item.SettingItem.ID);
                    bool viewportDisplay = viewport.ExternalGroupMask.get_Display(groupID);
                    bool viewportSearch = viewport.ExternalGroupMask.get_Search(groupID);
                    bool viewportPrint = viewport.ExternalGroupMask.get_Print(groupID);
                    bool viewportPaint = viewport.ExternalGroupMask.get_Paint(groupID);

                    foreach (ValleLia.Drawing.Layer layer in item.Database.Layers.LayerCollection)
                    {
                        //エンティティによる使用が無い場合は飛ばす
                        if (counter.GetCount(layer.ID) <= 0)
                            continue;

                        bool vd = viewportDisplay ? item.Database.LayerMask.get_Display(layer.ID) : false;
                        viewportExternalLayerMask.set_Display(layer.ID, vd);
                        bool vs = viewportSearch ? item.Database.LayerMask.get_Search(layer.ID) : false;
                        viewportExternalLayerMask.set_Search(layer.ID, vs);
                        bool vp = viewportPrint ? item.Database.LayerMask.get_Print(layer.ID) : false;
                        viewportExternalLayerMask.set_Print(layer.ID, vp);
                        bool vpa = viewportPaint ? item.Database.LayerMask.get_Paint(layer.ID) : false;
                        viewportExternalLayerMask.set_Paint(layer.ID, vpa);
                    }
                }
            }
            GC.KeepAlive(this);
        }
        #endregion

        #region AddLayerに対しての初期化処理
        /// <summary>
        /// AddLayerコマンドを使用した場合の図層の表示状態を初期化します。
        /// </summary>
        /// <param name="layers">図層の管理者</param>
        /// <param name="mask">初期化対象のマスク</param>
        /// <param name="addLayerIDs">追加された図層IDの配列</param>
        /// <param name="counter">全ての図層のエンティティ利用カウンター</param>
        /// <param name="defaultValue">追加された図層のデフォルト値</param>
        private void InitLayerMaskOfAddLayer(Layers layers, Mask mask, UInt32Collection addLayerIDs, UInt32Counter counter, Mask.Flags defaultValue)
        {
            // Each added layer takes its flags from the other in-use layers that share its group
            // name. If there are none, it gets the default value instead.
            foreach (uint layerID in addLayerIDs)
            {
                ValleLia.Drawing.Layer layer = layers.FindLayer(layerID);
                if (layer == null)
                    continue;
                //エンティティによる使用が無い場合は飛ばす
                if (counter.GetCount(layerID) <= 0)
                    continue;
                //図層グループの他の図層の状態を見る
                bool display = false;
                bool search = false;
                bool print = false;
                bool paint = false;
                bool find = false;
                // The layer itself, the other added layers and layers with no entity uses are
                // skipped, so new layers only inherit from layers that were already set up.
                foreach (uint id in layers.GetLayerIDs(layer.GroupName))
                {
                    if (id == layerID) continue;
                    //追加される図層は飛ばす
                    if (addLayerIDs.Contains(id) == true) continue;
                    //エンティティによる使用が無い場合は飛ばす
                    if (counter.GetCount(id) <= 0) continue;
                    // Each flag is ORed over the sibling layers. With one sibling shown and
                    // another hidden, the added layer is shown. It is hidden only when every
                    // counted sibling is hidden.
                    display = mask.get_Display(id) ? true : display;
                    search = mask.get_Search(id) ? true : search;
                    print = mask.get_Print(id) ? true : print;
                    paint = mask.get_Paint(id) ? true : paint;
                    find = true;
                }
                //他の図層がある場合はその状態に
                if (find)
                {
                    mask.set_Display(layerID, display);
                    mask.set_Search(layerID, search);
                    mask.set_Print(layerID, print);
                    mask.set_Paint(layerID, paint);
                }
                //無い場合は初期条件に従う
                else
                    mask[layerID] = defaultValue;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// AddLayerコマンドを使用した場合の図層の表示状態を初期化します。
        /// <para>他の図層がなければ既定値とします。</para>
        /// </summary>
        /// <param name="layers">図層の管理者</param>
        /// <param name="mask">初期化対象のマスク</param>
        /// <param name="addLayerIDs">追加された図層IDの配列</param>
        /// <param name="counter">全ての図層のエンティティ利用カウンター</param>
        private void InitLayerMaskOfAddLayer(Layers layers, Mask mask, UInt32Collection addLayerIDs, UInt32Counter counter)
        {
            // default(Mask.Flags) is the enum's zero value.
            this.InitLayerMaskOfAddLayer(layers, mask, addLayerIDs, counter, default(Mask.Flags));
        }

        /// <summary>
        /// AddLayerコマンドを使用した場合の図層の透過度を初期化します。
        /// <para>透過百分率値を初期化します</para>
        /// </summary>
        /// <param name="layers">図層の管理者</param>
        /// <param name="opacities">図層の透過度の状態</param>
        /// <param name="addLayerIDs">追加された図層IDの配列</param>
        /// <param name="counter">全ての図層のエンティティ利用カウンター</param>
        private void InitLayerOpacitiesOfAddLayer(Layers layers, Opacities opacities, UInt32Collection addLayerIDs, UInt32Counter counter)
        {
            // Each added, in-use layer takes the highest opacity of its in-use siblings with the
            // same group name. Unlike the mask version, other added layers in the group are not
            // skipped here.
            foreach (uint layerID in addLayerIDs)
            {
                ValleLia.Drawing.Layer layer = layers.FindLayer(layerID);
                if (layer == null)
                    continue;
                //エンティティによる使用が無い場合は飛ばす
                if (counter.GetCount(layerID) <= 0)
                    continue;
                //図層グループの他の図層の状態を見る
                short alpha = -1;
                foreach (uint id in layers.GetLayerIDs(layer.GroupName))
                {
                    if (id == layer.ID) continue;
                    //エンティティによる使用が無い場合は飛ばす
                    if (counter.GetCount(id) <= 0) continue;
                    if (alpha < opacities[id])
                        alpha = opacities[id];
                }
                //他の図層がある場合はその状態に
                if (alpha != -1)
                    opacities[layerID] = alpha;
            }
            GC.KeepAlive(this);
        }
        #endregion

        #region その他動作
        /// <summary>
        /// 外部参照の表示状態のマスクを設定します。
        /// </summary>
        /// <param name="externalLayerMask">外部参照の図層の表示等の状態</param>
        private void SetExternalLayerMask(ExternalMask externalLayerMask)
        {
            // A null mask leaves everything unchanged.
            if (externalLayerMask != null)
            {
                // Each entry's flags are written through the command's own ExternalLayerMask,
                // Layouts and Viewports properties, once for the command's mask and once for every
                // layout and viewport.
                foreach (ExternalMask.Entry item in externalLayerMask)
                {
                    uint externalID = item.ID;
                    // Only layer IDs present in the incoming mask are written. Layers it does not
                    // list keep their current flags in every target.
                    uint[] layerIDs = item.Mask.GetIDs();
                    {
                        Mask mask = this.ExternalLayerMask.GetMask(externalID);
                        foreach (uint layerID in layerIDs)
                            mask[layerID] = (Mask.Flags)((byte)item.Mask[layerID] & 0x7F);
                    }
                    foreach (Layout layout in this.Layouts.Values)
                    {
                        Mask mask = layout.ExternalLayerMask.GetMask(externalID);
                        foreach (uint layerID in layerIDs)
                            mask[layerID] = (Mask.Flags)((byte)item.Mask[layerID] & 0x7F);
                    }
                    foreach (Viewport viewport in this.Viewports.Values)
                    {
                        Mask mask = viewport.ExternalLayerMask.GetMask(externalID);
                        foreach (uint layerID in layerIDs)
                            mask[layerID] = (Mask.Flags)((byte)item.Mask[layerID] & 0x7F);
                    }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 外部参照のグループの表示状態のマスクを設定します。
        /// </summary>
        /// <param name="externalGroupMask">外部参照の図層の表示等の状態</param>
        private void SetExternalGroupMask(Mask externalGroupMask)
        {
            if (externalGroupMask != null)
            {
                // The IDs are read once and reused for the database, each layout and each
                // viewport, so all three get the same values for the same IDs.
                uint[] ids = externalGroupMask.GetIDs();
                foreach (uint id in ids)
                    database.ExternalGroupMask[id] = (Mask.Flags)((byte)externalGroupMask[id] & 0x7F);
                Layouts layouts = database.Layouts;
                GC.KeepAlive(this);
                foreach (Layout layout in layouts.Values)
                {
                    foreach (uint id in ids)
                        layout.ExternalGroupMask[id] = (Mask.Flags)((byte)externalGroupMask[id] & 0x7F);
                }
                Viewports viewports = database.Viewports;
                GC.KeepAlive(this);
                foreach (Viewport viewport in viewports.Values)
                {
                    foreach (uint id in ids)
                        viewport.ExternalGroupMask[id] = (Mask.Flags)((byte)externalGroupMask[id] & 0x7F);
                }
                GC.KeepAlive(this);
            }
        }
        #endregion
    }
}
