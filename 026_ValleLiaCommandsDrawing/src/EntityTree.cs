/*
 * Runs the entity tree panel's actions as a command, in a mode chosen by the fourth command part.
 * Some modes do one job and end: selecting the tree's entities in the drawing, selecting them with
 * pickup rubber markers and optional view changes, exporting the tree to an .xlsx workbook, or
 * clearing the selection. The other modes stay active so the user can pick drawing entities and
 * press Enter to add their IDs to, or remove them from, the selected tree folder. OnInitialize
 * stores the mode and the passed selection, and OnStart dispatches on that mode. While the command
 * is active, OnSelectingEntity filters what may be picked, the GetEntities overloads turn a
 * selection into entity keys (expanding single-line entities into their sub-lines), and OnEnter
 * hands those keys to the panel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using SpreadsheetGear;
using Text = ValleLia.Entities.General.Text;

namespace ValleLia.Commands.Drawing
{
    public partial class EntityTree : Command
    {
        /// <summary>
        /// Set only in OnInitialize. OnStart branches on it, and the RemoveEntityID value changes
        /// the filtering in OnSelectingEntity, the Enter status and the blink refresh on selection
        /// changes.
        /// </summary>
        private Mode mode;
        private SelectEntity selectEntity;//遷移先のselectEntityから渡されるもの

        public EntityTree() : base()
        {
            this.EnabledSelectExternal = true;//参照,添付ファイルの選択を可能とする
        }

        /// <summary>
        /// Fails when the command has fewer than four parts or when the fourth part names no mode,
        /// so cmd[3] is the only part read. On success the given selection is kept as the shared
        /// selection. For example, a fourth part of "Blink" sets the Blink mode and turns on
        /// NonEntityTreeBlinkOFF before the selection is stored.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            if (cmd.Length < 4)
            {
                return false;
            }
            if (cmd[3] == "Select")
            {
                this.mode = Mode.Select;
            }
            else if (cmd[3] == "SelectAndRubber")
            {
                this.NonEntityTreeFixColorClear = true;//遷移前において要素ツリーパネルの固定色モードと非表示要素の表示を解除しない/解除する
                this.mode = Mode.SelectAndRubber;
            }
            else if (cmd[3] == "SetEntityID")
            {
                this.mode = Mode.SetEntityID;
            }
            else if (cmd[3] == "ExportToExcel")
            {
                this.mode = Mode.ExportToExcel;
            }
            else if (cmd[3] == "Blink")
            {
                this.NonEntityTreeBlinkOFF = true;//遷移前において要素ツリーパネルの点滅モードを解除しない/解除する
                this.mode = Mode.Blink;
            }
            else if (cmd[3] == "RemoveEntityID")
            {
                this.mode = Mode.RemoveEntityID;
                //Command起動時の選択状態を保持
                //遷移を行わない場合を考慮して、選択要素がない時はEnterByNoTransitionとならないように設定
                if (selectEntity.Count + selectEntity.ExternalCount > 0)
                {
                    this.ObjectStart = true;
                    this.EnterByObjectStart = false;
                }
            }
            else
            {
                return false;
            }
            this.selectEntity = selectEntity;
            return true;
        }

        public override void OnStart()
        {
            // Select, SelectAndRubber, ExportToExcel and Blink do their work at once and fall
            // through to CommandEnd. SetEntityID and RemoveEntityID return instead, leaving the
            // command active with the passed selection as the selectable set until the user
            // confirms with Enter or goes back.
            switch (this.mode)
            {
                case Mode.Select:
                    this.Select();
                    break;
                case Mode.SelectAndRubber:
                    this.SelectAndRubber();
                    break;
                case Mode.SetEntityID:
                    this.SelectItem = this.selectEntity;
                    this.OperationMessage = "階層(フォルダ)と追加する要素を選択して、右クリックの「確定(Enter)」をクリックします。";
                    return;
                case Mode.ExportToExcel:
                    this.ExportToExcel();
                    break;
                case Mode.Blink:
                    this.Blink();
                    break;
                case Mode.RemoveEntityID:
                    this.SelectItem = this.selectEntity;
                    this.OperationMessage = "階層(フォルダ)と解除する要素を選択して、右クリックの「確定(Enter)」をクリックします。";
                    // Puts the panel into its remove-ID mode; OnEnd undoes this through
                    // ReSetModeControlAndBlink whatever mode was used.
                    this.EntityTreePanel.SetRemoveEntityIDModeControlAndBlink();
                    return;
            }
            this.CommandEnd();
        }

        public override void OnEnd()
        {
            // Runs for every mode, so panel mode controls and blinking are reset even when OnStart
            // ended the command right away.
            this.EntityTreePanel.ReSetModeControlAndBlink();
            GC.KeepAlive(this);
        }

        //現在のモードを取り消す
        public override void OnModeChanged()
        {
            this.selectEntity.Clear();//選択要素を非選択状態にする
            GC.KeepAlive(this);
        }

        //確定
        public override void OnEnter()
        {
            // An empty selection makes Enter end the command. Otherwise the IDs are written and
            // the selection cleared while the command stays active, so the user can repeat for
            // another folder or set of entities.
            if (this.selectEntity.Count + this.selectEntity.ExternalCount == 0)
            {
                this.CommandEnd();
            }
            else
            {
                this.SetSelectEntityIDToEntityTreePanel();//ツリーのフォルダへ選択要素の要素IDを記入

                this.selectEntity.Clear();//選択要素を非選択状態にする
                GC.KeepAlive(this);
            }
        }

        //確定ステータス更新
        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter is enabled when nothing is selected (it then ends the command), in remove mode
            // when a tree node is selected, or when the selected node is a bottom node; with a
            // selection and none of these node states it is disabled. For example, two selected
            // entities in SetEntityID mode with a non-bottom folder selected give itemCount 2,
            // both node tests fail, and Enter is disabled.
            int itemCount = this.selectEntity.Count + this.selectEntity.ExternalCount;
            //解除モードの場合は、要素ツリーパネルで選択したノードの要素を解除対象要素に含んでいるかを判定
            if (this.mode == Mode.RemoveEntityID && itemCount > 0 && this.EntityTreePanel.IsSelectedNode())
            {
                //選択したノードの要素を含んでいるので何もしない
            }
            else if (this.EntityTreePanel.IsBottomSelectedNode() && itemCount > 0)
            {
                //データを持っているノードであるので何もしない
            }
            else if (itemCount != 0)
            {
                //ノードが未選択か
                status.Enabled = false;
                GC.KeepAlive(this);
                return;
            }
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        //戻る
        public override void OnBack()
        {
            // Back ends the command in every mode.
            this.CommandEnd();
        }

        //戻るのステータス更新
        public override void OnBackStatus(CommandStatus status)
        {
            // Back is enabled in every mode and state.
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Decides whether an entity may be picked, and GetEntities reuses it to filter entities
        /// that are not single lines. In remove mode the entity must be among the selected node's
        /// IDs. Excluded info types, entities outside model space and entities with a viewport name
        /// are rejected. Entities of this drawing are then accepted, and external ones are checked
        /// against the external reference settings.
        /// </summary>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            //解除モードの時
            if (this.mode == Mode.RemoveEntityID)
            {
                //2ルート管要素の場合は、相手のルート管の要素と一致するかを判定する
                DbEntity targetEntity = entity;
                // For a single line the containment test uses the entity from GetDoubleRoute; when
                // that returns null the test is skipped and the remaining checks decide.
                if (entity is SingleLine line)
                {
                    targetEntity = line.GetDoubleRoute();
                }
                if (targetEntity != null && this.EntityTreePanel.ContainsSelectedNodeIds(targetEntity.ExternalID, targetEntity.ID) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            // エンティティ階層に関する設定が不要な情報属性の場合
            if (Application.EntityInfos.GetIDsOfNotCoveredEntityTreeKey().Contains(entity.TargetEntityType))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (entity is CommonEntity commonEntity)
            {
                // モデル空間以外のエンティティを除外する
                if (commonEntity.IsModel == false || string.IsNullOrEmpty(commonEntity.ViewportName) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            // ExternalID 0 marks an entity of the current drawing, accepted without consulting the
            // external reference settings.
            if (entity.ExternalID == 0)
            {
                GC.KeepAlive(this);
                return true;
            }
            ExternalReferenceSetting.Item item = this.ExternalReferenceSetting.Find(entity.ExternalID);
            // A null item, meaning the external ID has no entry in the settings, falls through and
            // the entity is accepted; an item must have IsRebroFile set for its entities to pass.
            if (item != null)
            {
                if (item.IsRebroFile == false)
                {
                    GC.KeepAlive(this);
                    return false;//配索台帳作成機能によらない参照,添付ファイルの要素は要素ツリーから拾わない
                }
            }
            return true;
        }

        //要素選択変更
        public override void OnSelectChangedEntity()
        {
            //解除モードの時
            if (this.mode == Mode.RemoveEntityID)
            {
                // Recomputes the keys of the whole current selection and passes them to the panel,
                // so its removal blink set matches what is selected; other modes do nothing here.
                SelectEntity selectEntity = this.selectEntity;
                this.EntityTreePanel.ReSetBlinkEntitiesForRemoveEntityIDMode(this.GetEntities(selectEntity));
            }
            GC.KeepAlive(this);
        }

        //要素ツリーパネルで、ノードが選択された後において
        public override void OnEntityTreeAfterSelect()
        {
            // Outside remove mode an empty selection needs no refresh; in remove mode the refresh
            // runs even when empty, so blinking is reset for the newly selected node.
            if (this.mode != Mode.RemoveEntityID &&
                this.selectEntity.Count + this.selectEntity.ExternalCount == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            // ReSelecting runs before OnSelectChangedEntity, so in remove mode the blink keys are
            // built from the selection after it has been re-evaluated.
            this.selectEntity.ReSelecting();
            //解除モードの時
            this.OnSelectChangedEntity();
        }
        /// <summary>
        /// Called only from OnEnter with a non-empty selection: writes the keys of every selected
        /// entity to the panel's selected node, then rebuilds check-mode drawing data.
        /// </summary>
        private void SetSelectEntityIDToEntityTreePanel()
        {
            List<EntityKey> entities = this.GetEntities(this.selectEntity);
            this.EntityTreePanel.SetIDs(entities);//検索したノードに要素数を記入
            this.SetUpdateDrawEntityByModelEntity(); //パネル図に更新のための描画情報を作成
        }
        /// <summary>
        /// Expands one selected entity into the entities it stands for. A single line yields every
        /// sub-line ID listed for the viewport it was picked in, each looked up in the line's own
        /// external reference, skipping IDs the set already contains and IDs FindEntity cannot
        /// resolve; these sub-lines bypass OnSelectingEntity. Any other entity yields itself if
        /// OnSelectingEntity accepts it, or an empty set. For example, a single line listing IDs 5,
        /// 7, 5 gives two entities when both are found.
        /// </summary>
        private DbEntities GetEntities(SelectedEntity selectedEntity)
        {
            DbEntities entities = new DbEntities();

            DbEntity entity = selectedEntity.Entity;

            if (entity is SingleLine line)
            {
                List<uint> ids = line.GetSingleLineIDs(selectedEntity.Viewport.ID);
                foreach (uint id in ids)
                {
                    if (entities.Contains(id) == false)
                    {
                        DbEntity addEntity = this.FindEntity(line.ExternalID, id);
                        if (addEntity != null)
                        {
                            entities.Add(addEntity);
                        }
                    }
                }
            }
            else if (OnSelectingEntity(entity))
            {
                entities.Add(selectedEntity.Entity);
            }
            GC.KeepAlive(this);
            return entities;
        }
        /// <summary>
        /// Flattens internal items, then external items, into one list of (external ID, entity ID)
        /// keys in selection order. Keys are not deduplicated across items, so an entity reached
        /// through two selected items appears twice.
        /// </summary>
        private List<EntityKey> GetEntities(SelectEntity selectEntity)
        {
            List<EntityKey> entities = new List<EntityKey>();
            foreach (SelectedEntity e in selectEntity.Items)
            {
                DbEntities items = this.GetEntities(e);
                foreach (DbEntity entity in items.Values)//換気要素と単線管・単線ダクトについては、複数のサブ要素を選択するので、
                {                                        //選択した全ての要素を要素ツリーの要素数へ設定
                    EntityKey value = new EntityKey(entity.ExternalID, entity.ID);
                    entities.Add(value);
                }
            }

            foreach (SelectedEntity selectedEntity in selectEntity.ExternalItems)
            {
                DbEntities items = this.GetEntities(selectedEntity);
                foreach (DbEntity entity in items.Values)//換気要素と単線管・単線ダクトについては、複数のサブ要素を選択するので、
                {                                        //選択した全ての要素を要素ツリーの要素数へ設定
                    EntityKey value = new EntityKey(entity.ExternalID, entity.ID);
                    entities.Add(value);
                }
            }
            GC.KeepAlive(this);
            return entities;
        }

        //要素ツリーのフォルダに選択要素の要素数記入した場合に、
        //チェックモードが要素ツリーパネルの場合は、パネル図を更新する
        private void SetUpdateDrawEntityByModelEntity()
        {
            // Does nothing outside check mode or when check mode targets another panel; otherwise
            // panel drawing data for the selected node IDs is rebuilt first, then the shaded view
            // is updated and a redraw is requested.
            if (this.CheckMode && this.CheckModeSetting.CheckModeType == CheckModeSetting.CheckModeTypes.EntityTreePanel)
            {
                //パネル図に更新のための描画情報を作成
                this.SetUpdateDrawEntityByModelEntityIncludeLinkEntity(this.EntityTreePanel.GetSelectedNodeIDs());
                this.UpdateShadingEntity();//陰影図に更新のための描画情報を作成
                this.RedrawShading();//描画要求
            }
        }

        /// <summary>
        /// Replaces the selection with the entities selected in the tree. Each key is resolved;
        /// entities not selectable in the model drawing mode or without an EntityInfo are dropped.
        /// The rest are grouped by the tree key's external ID, because each group is added to the
        /// selection as one DbEntities set with the current layout and viewport. A module adds all
        /// its module entities before itself.
        /// </summary>
        private void Select()
        {
            // Cleared first, so every early return below leaves an empty selection.
            this.selectEntity.Clear();
            DbEntities entities = null;
            DbEntity entity;
            Dictionary<uint, DbEntities> dbEntities;
            DbEntity external;

            List<EntityKey> list = this.EntityTreePanel.GetSelectedIDs(false);
            if (list.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            Layout layout = this.CurrentLayout;
            Viewport viewport = this.CurrentViewport;
            if (layout == null || viewport == null)
            {
                //レイアウトとビューポートがなければ選択要素の作成は行わない
                return;
            }
            this.ReSelectOnEnd = true;

            dbEntities = new Dictionary<uint, DbEntities>();
            foreach (EntityKey key in list)
            {
                // A null or non-Entity result fails the pattern and the key is skipped.
                entity = this.FindEntity(key.ExternalID, key.EntityID) as DbEntity;
                if (entity is Entity entity1)
                {
                    if (entity1.IsSelectDrawingMode(DrawingMode.Model) == false)
                    {
                        continue;
                    }
                    EntityInfo info = Application.EntityInfos[entity1.TargetEntityType];
                    if (info == null)
                    {
                        continue;
                    }

                    entities = null;
                    if (dbEntities.TryGetValue(key.ExternalID, out entities) == false)
                    {
                        entities = new DbEntities();
                        dbEntities.Add(key.ExternalID, entities);
                    }
                    if (entity1.IsModule)
                    {
                        //選択対象がモジュールのときは、モジュールのすべての要素を成分要素集合に加えておく
                        entities.Add(entity1.GetModuleEntities());
                    }
                    entities.Add(entity1);//エンティティ集合を作成して要素ツリーから取得した要素を含んでおく

                    //図面からの取り込み要素のときは、対応するパネル図上要素の成分にも加える
                    EntityKey single = this.EntityTreePanel.GetSingleKey(key);
                    // EntityID 0 means GetSingleKey found no paired key. The paired entity goes
                    // into the group of the tree key's external ID even if its own external ID
                    // differs, and is skipped when that group already contains its entity ID.
                    if (single.EntityID > 0 && entities.Contains(single.EntityID) == false)
                    {
                        external = this.FindEntity(single.ExternalID, single.EntityID) as DbEntity;
                        if (external != null && external is Entity panel)
                        {
                            entities.Add(panel);
                        }
                    }
                }
            }

            // One Add per external ID, so keys from this drawing and from one reference give two
            // calls.
            foreach (DbEntities addEntities in dbEntities.Values)
            {
                this.selectEntity.Add(addEntities, layout, viewport);
            }


            Application.MainForm.FocusToActiveDrawingPanel(false);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Like Select, but also builds pickup rubber markers: each kept entity adds its base
        /// point, its bounding box (widened by module parts), a paper-scale flag and a display
        /// name. The first kept entity's box is remembered in bounds and later drives centering and
        /// the shaded parts search. Three boolean settings, each false by default, turn on
        /// centering, viewport fitting and the shading window.
        /// </summary>
        private void SelectAndRubber()
        {
            this.ReSelectOnEnd = true;
            Entity entity;
            EntityInfo info;
            DbEntities entities;
            string appellation;

            // エンティティをエンティティ階層パネルから取得する
            List<EntityKey> list = this.EntityTreePanel.GetSelectedIDs(true);
            // 取得結果がなければ処理をやめる
            if (list.Count == 0)
            {
                // With no tree selection both the selection and the pickup rubber are cleared, and
                // no view setting is applied.
                this.selectEntity.Clear();
                this.SetPickupRubberItem(null);
                return;
            }
            this.selectEntity.Clear();

            var _dictEntities = new Dictionary<uint, DbEntities>();

            // ラバー表示の準備
            Layout layout = this.CurrentLayout;
            Viewport viewport = this.CurrentViewport;
            RubberOfPickup pickup = new RubberOfPickup();
            Box bounds = new Box();
            // isFirst turns true at the first kept entity; if none is kept, bounds stays the new
            // Box, and that is what LookAt and ShowShading then receive.
            bool isFirst = false;

            if (layout == null || viewport == null)
            {
                //レイアウトとビューポートがなければ選択要素の作成は行わない
                this.SetPickupRubberItem(null);
                return;
            }

            // 選択要素とラバーのラインを作成する
            foreach (var item in list)
            {
                entity = this.FindEntity(item.ExternalID, item.EntityID) as Entity;
                if (entity != null)
                {
                    //等角図の要素を対象とする
                    if (entity.IsSelectDrawingMode(DrawingMode.Model) == false)
                    {
                        continue;
                    }
                    info = Application.EntityInfos[entity.TargetEntityType];
                    if (info == null)
                    {
                        continue;
                    }
                    if (_dictEntities.ContainsKey(entity.ExternalID) == false)
                    {
                        _dictEntities.Add(entity.ExternalID, new DbEntities());
                    }
                    _dictEntities[entity.ExternalID].Add(entity);
                    var pointPickup = entity.BasePoint;
                    var boundingBox = entity.GetBoundingBox();
                    if (entity.IsModule)
                    {
                        //モジュールの場合はすべての成分要素も含める
                        foreach (DbEntity dbEntity in entity.GetModuleEntities())
                        {
                            // Each module entity is added to the group of its own external ID, and
                            // its box widens the one used for the module's marker.
                            _dictEntities[dbEntity.ExternalID].Add(dbEntity);
                            var sBoundingBox = dbEntity.GetBoundingBox();
                            boundingBox.ExpandArea(sBoundingBox);
                        }
                    }
                    // Only the box center is offset by ExternalBasePoint; pointPickup keeps the
                    // unshifted BasePoint.
                    ValleLia.Math.Point bb_center = entity.ExternalBasePoint;
                    boundingBox.Center += bb_center;
                    var scalemode_paper = false;

                    // Only a Text in the general category can set the paper-scale flag; every
                    // other entity passes false.
                    if (info.CategoryType == EntityInfo.CategoryTypes.General)
                    {
                        if (entity is Text text)
                        {
                            scalemode_paper = text.ScaleModePaper;
                        }
                    }

                    // A module is named by GetAppellation of its ModuleType. A facility entity in
                    // the facility category joins AggregateMachineName and PartsSearchName2 with
                    // one space. Otherwise PartsSearchName1 and PartsSearchName2 are concatenated
                    // with no separator, falling back to Appellation alone when PartsSearchName1
                    // is null or empty. For example, "A" and "B" give "A B" for a facility entity
                    // and "AB" otherwise.
                    if (entity.IsModule)
                    {
                        appellation = entity.GetAppellation(entity.ModuleType);
                    }
                    else
                    {
                        //施設要素は製造機名と部品検索名2を空白でつなげて記入する
                        if (entity is FacilityEntity firstArrow && info.CategoryType == EntityInfo.CategoryTypes.Facility)
                        {
                            var widthspace = " ";
                            appellation = firstArrow.AggregateMachineName + widthspace + entity.PartsSearchName2;
                        }
                        else
                        {
                            appellation = entity.PartsSearchName1;//ラバーの名前編集では線名が前
                            if (string.IsNullOrEmpty(appellation))
                            {
                                appellation = entity.Appellation;
                            }
                            else
                            {
                                appellation += entity.PartsSearchName2;
                            }
                        }
                    }

                    pickup.Add(pointPickup, boundingBox, scalemode_paper, appellation);

                    if (isFirst == false)
                    {
                        //最初の選択要素の範囲を保持する
                        bounds = boundingBox;
                        isFirst = true;
                    }
                }
                else
                {
                    continue;
                }
            }

            // 選択要素集合にいれ、選択要素のラバーを投入する
            foreach (var value in _dictEntities.Values)
            {
                // All groups are added to the selection before the rubber is set, shown and
                // redrawn.
                this.selectEntity.Add(value, layout, viewport);
            }
            this.SetPickupRubberItem(pickup);
            this.HideRubberOfPickup(false);
            this.SetRedrawRubber();

            // 要素ツリーの中心表示
            var moveCenterKey = "EntityTreePanelOnMoveCenter";
            // Each of the three settings defaults to false, so centering, viewport fitting and
            // shading happen only when set.
            if (Application.Settings.GetBoolean(moveCenterKey, false) == true)
            {
                // The median of the first kept entity's box is the look-at point, even when
                // several entities are selected.
                var point = bounds.Median;
                this.LookAt(point, true, true);
            }
            // 選択したビューポートの表示
            var viewportKey = "EntityTreePanelOnViewport";
            if (Application.Settings.GetBoolean(viewportKey, false) == true)
            {
                this.ShowViewport(_dictEntities);// Dictionary(ExternalId, DbEntities)
            }
            // Parts-DB検索陰影図の表示
            var cgKey = "EntityTreePanelOnCG";
            if (Application.Settings.GetBoolean(cgKey, false) == true)
            {
                this.ShowShading(bounds);
            }
        }

        /// <summary>
        /// Fits the current viewport to the selected entities of this drawing (those of external
        /// references are left out); nothing changes when no range is found.
        /// </summary>
        /// <param name="dictEntities">選択要素 (外部参照ID ごと)</param>
        private void ShowViewport(Dictionary<uint, DbEntities> dictEntities)
        {
            DbEntities entities;
            // Nothing happens without a current viewport or without a non-empty group under
            // external ID 0.
            if (this.CurrentViewport == null || !dictEntities.TryGetValue(0, out entities) || entities.Count == 0)
            {
                return;
            }

            System.Drawing.RectangleF range = new System.Drawing.RectangleF();
            if (this.GetFitRange(entities, this.CurrentViewport, ref range))
            {
                // The fit is applied to the viewport entity found by the current viewport's ID and
                // then flushed; a failed GetFitRange or a missing viewport entity leaves the view
                // as it was.
                ValleLia.Entities.Drawing.Viewport viewport = this.FindEntity(this.CurrentViewport.ID) as ValleLia.Entities.Drawing.Viewport;
                if (viewport != null)
                {
                    viewport.Fit(range, 0.1, true);
                    this.FlushUpdateEntities();
                }
            }
        }

        /// <summary>
        /// Whether an entity's tree values are read fresh instead of from the panel's cache when
        /// external properties are disabled for this command: the cache holds values read with
        /// them, and a parts entity may carry external properties.
        /// </summary>
        /// <param name="key">要素キー</param>
        private bool IsIgnorePropertyCache(EntityKey key)
        {
            // A key whose entity is not found gives false, so the panel's cache is used for it.
            return this.FindEntity(key) is PartsEntity;
        }

        // Parts-DB検索陰影図
        private void ShowShading(Box box)
        {
            // The shading form is opened through a window command before the parts search runs on
            // the given box.
            var windowName = "Main.ShadingForm|NoActivate";
            Application.MainForm.OnCommand(windowName);
            this.ShadingPanelPartsSearch(box, 1000);//(box,Near)
        }

        //Excelに出力する
        private void ExportToExcel()
        {
            // Writes the panel's current tree to one worksheet. It asks for a file name, then
            // walks the tree depth first, writing one row per node and, under each leaf node, one
            // row per entity with its property values sorted. It then formats and saves the
            // workbook and opens the saved file's location. Row 0 holds the title, row 2 the
            // headers, and tree rows start at row 3. Level columns start at column 1 and grow as
            // deeper levels appear, so color, count and properties sit at e + 1, e + 2 and from e
            // + 3, where e is the deepest level seen so far.
            IWorksheet worksheet;
            List<string> parameterKeys;
            List<string> parameterNames;
            string[] keys;
            bool[] isNumbers;
            int i, v, exist, count;
            EntityTreeNode total;
            SaveFileDialog dialog;
            Dictionary<EntityKey, SettingsProvider> cache;
            EntityTreeNode node;
            EntityTreeNode parent;
            Stack<EntityTreeNode> nodeStack;
            Stack<int> iStack;
            PropertyInfo pi;
            DataTable dt;
            string name, nameBase;
            int level, e, x, y, z, j;
            SettingsProvider providerValue;
            uint colorValue;
            string search;
            List<int> rowIndexes;


            this.ReSelectOnEnd = true;//遷移先から遷移前のCommandがスタックの先頭に積まれた際にOnEnterの処理を行わず、新しい遷移先に行く操作をした後に
                                      //新しい遷移先のコマンドが終了してスタック先頭でResumeを呼ばれた時に、遷移前のOnEnterの処理を行わない

            ValleLia.Tools.EntityTreeSetting setting = this.EntityTreePanel.Settings.GetSelectSettingList();
            string window_name = this.EntityTreePanel.Settings.GetKindName();

            //"yyMMdd"
            string format = "yyMMdd";
            string date1 = DateTime.Today.ToString(format);
            // The suggested name combines the document name, the panel kind name and today's date
            // as yyMMdd; GetUniqueFileName makes it unique within the initial folder.
            name = $"系統管理（{this.DocumentName} - {window_name}）- {date1}";

            dialog = new SaveFileDialog();
            // Two FileOk handlers check the name length and the Excel name; either can cancel the
            // OK click through its CancelEventArgs.
            dialog.FileOk += new System.ComponentModel.CancelEventHandler(Application.Tools.CheckFileNameLength);
            dialog.InitialDirectory = Application.Parameters.GetDirectory("Cmd.EntityTreePanel.ExcelSaveFolder");
            dialog.DefaultExt = "xlsx";
            dialog.Filter = "Microsoft Ofiice Excel ブック (*.xlsx)|*.xlsx";
            dialog.RestoreDirectory = true;
            dialog.FilterIndex = 0;
            dialog.FileName = StringConvert.GetUniqueFileName(dialog.InitialDirectory, name, dialog.DefaultExt);
            dialog.FileOk += new System.ComponentModel.CancelEventHandler(Application.Tools.CheckExcelFileName);

            // A cancelled dialog exits before the progress bar starts or any workbook exists.
            if (Application.ModalDialog.Show(dialog) != DialogResult.OK)
            {
                GC.KeepAlive(this);
                return;
            }

            nameBase = dialog.FileName;
            Application.Parameters.set_String("Cmd.EntityTree.ExcelSaveFolder", System.IO.Path.GetDirectoryName(nameBase));

            Application.ProgressBar.Start(false, "Excelファイルの保存", 0, 100, 1, 5);
            IWorkbook workbook = null;
            try
            {
                setting = this.EntityTreePanel.Settings.GetSelectSettingList();
                // True when the tree setting has an external ID above 0; passed unchanged to
                // GetEntityTreeParameters for every entity.
                bool isEntityIDSetting = setting.ExternalID > 0;

                // Only keys with a registered PropertyInfo are exported, keeping parameterKeys,
                // parameterNames, keys and isNumbers index-aligned: property x is DataTable column
                // x and sheet column x + e + 3.
                parameterKeys = new List<string>();
                parameterNames = new List<string>();
                foreach (string key in setting.ParamKeys)
                {
                    pi = Application.PropertyInfos[key];
                    if (pi != null)
                    {
                        parameterKeys.Add(key);
                        parameterNames.Add(pi.Name);
                    }
                }

                keys = parameterKeys.ToArray();
                isNumbers = new bool[keys.Length];
                for (i = 0; i < keys.Length; i++)
                {
                    // Each property is marked numeric or not once; this picks the sort item type
                    // for its DataTable column and its values.
                    isNumbers[i] = ValleLia.Drawing.EntityTreePanel.IsNumericProperty(keys[i]);
                }

                total = this.EntityTreePanel.GetEntityTreeNode(setting);
                // The panel's property cache is filled in place: entities not yet cached are
                // computed and added during the export.
                cache = this.EntityTreePanel.GetEntityPropertyCache();

                //進捗バーの設定
                exist = 0;
                // exist is the total entity count of the root node; the progress value is the
                // current row counter as a percentage of it.
                foreach (var d in total.Ids)
                {
                    exist += d.Value.Count;
                }

                // The workbook uses the current thread's UI culture.
                workbook = SpreadsheetGear.Factory.GetWorkbook(System.Threading.Thread.CurrentThread.CurrentUICulture);
                workbook.Worksheets[0].Select();
                worksheet = workbook.ActiveWorksheet;
                worksheet.Name = "系統管理";

                // 幅調整
                worksheet.Cells[0, 0].ColumnWidth = 4;

                // タイトル
                worksheet.Cells[0, 1].Value = window_name;

                string Level = "階層"; // 1行2列目
                string colorTitle = "色"; // 1行 4列目
                string ElementNumber = "要素数"; // 1行 5列目
                // With propertyColumn at 4, property header i lands in column i + 4, right after
                // the level, color and count headers in columns 1 to 3 while only one level column
                // exists.
                int propertyColumn = 4; //  1行 プロパティ始まる

                // 1行2列目
                worksheet.Cells[2, 1].Value = Level;
                worksheet.Cells[2, 1, 2, 1].ColumnWidth = 1.5;
                // 1行3列目
                worksheet.Cells[2, 2].Value = colorTitle;
                worksheet.Cells[2, 2].ColumnWidth = 2;

                // 1行4列目
                worksheet.Cells[2, 3].Value = ElementNumber;
                worksheet.Cells[2, 3].ColumnWidth = 8;

                // プロパティ名
                for (i = 0; i < parameterNames.Count; i++)
                {
                    worksheet.Cells[2, i + ((propertyColumn - 4 + 1)) + 3].Value = parameterNames[i];
                }

                bool isDisableExternalPropertyCommand = this.IsDisableExternalPropertyCommand();

                // ノードを巡回
                e = 1; //階層のカウントに使用
                // i counts tree rows, and the sheet row is i + 3. e starts at 1 for the root
                // level, and rowIndexes collects the levels at which leaf nodes were written.
                rowIndexes = new List<int>();
                i = 0; //配列の添え字に使用
                node = total;

                // nodeStack holds the ancestors of the current node and iStack the index of the
                // current child within each of them, giving an iterative pre-order walk.
                nodeStack = new Stack<EntityTreeNode>();
                iStack = new Stack<int>();

                // 選択要素
                while (node != null)
                {
                    // level is the depth: the root is 1 and its children 2. A new deepest level
                    // inserts a whole column at that index, pushing the color, count and property
                    // columns of every row already written one to the right, so they stay at e +
                    // 1, e + 2 and e + 3 onward. For example, the first level-2 node inserts
                    // column 2, and the count header moves from column 3 to column 4, which is e +
                    // 2 with e now 2.
                    level = nodeStack.Count + 1;
                    if (level > e)
                    {
                        e = level;
                        worksheet.Cells[0, level].EntireColumn.Insert();
                    }

                    // 要素名
                    if (level == 1)
                    {
                        // The root row shows the setting's external file name instead of a node
                        // name.
                        search = setting.ExternalFileName;
                        worksheet.Cells[i + 3, 1].Value = search;
                    }
                    else
                    {
                        // Only the text after the last '|' is shown; a name without '|' is shown
                        // whole.
                        var separators = new char[] { '|' };
                        var names = node.Name.Split(separators);
                        var name_last = names[names.Length - 1];
                        // '|'で区切った名前の最後の部分を表示する
                        worksheet.Cells[i + 3, level].Value = name_last;
                    }

                    // 要素数(数)
                    count = 0;
                    // The count sums the ID lists of every external ID group on this node.
                    foreach (var d in node.Ids)
                    {
                        count += d.Value.Count;
                    }

                    // 要素数
                    worksheet.Cells[i + 3, e + 2].Value = count;

                    // 子階層を持つフォルダなら、色を付けて子階層へ進む
                    if (node.Nodes.Count >= 1)
                    {
                        // A folder with children is colored only when a color is set and nonzero,
                        // then gets its row, and the walk descends to its first child without
                        // listing entities. The leaf path below applies any color found, zero
                        // included.
                        if (setting.FolderColorSettings.TryGetValue(node.Name, out colorValue) && colorValue != 0)
                        {
                            worksheet.Cells[i + 3, e + 1].Interior.Color = SpreadsheetGear.Color.FromArgb((int)colorValue);
                        }
                        i++;// Excelのセルの行(の添え字)を保持
                        Application.ProgressBar.Set((int)(i * 100.0 / exist));//進捗バーの進捗率を更新する

                        nodeStack.Push(node);
                        iStack.Push(0);
                        node = node.Nodes[0];

                        continue;
                    }

                    if (setting.FolderColorSettings.TryGetValue(node.Name, out colorValue))
                    {
                        worksheet.Cells[i + 3, e + 1].Interior.Color = SpreadsheetGear.Color.FromArgb((int)colorValue);
                    }
                    i++;
                    Application.ProgressBar.Set((int)(i * 100.0 / exist));

                    // Records the levels that have leaf rows; after the walk those level columns
                    // are auto-fitted and the others narrowed to 1.5.
                    if (rowIndexes.Contains(level) == false)
                    {
                        rowIndexes.Add(level);
                    }

                    // For each leaf, a DataTable with one column per property, named "0", "1",
                    // ..., is filled with the entity values. A sort string such as "0 ASC,1 ASC,2
                    // ASC" for three properties orders the rows by every property from left to
                    // right.
                    dt = new DataTable();
                    dt.BeginInit();

                    search = "";
                    for (x = 0; x < parameterKeys.Count; x++)
                    {
                        if (string.IsNullOrEmpty(search) == false)
                        {
                            search += ",";
                        }
                        search += x.ToString() + " ASC"; // 区切りをつけて次の列へ・・・
                        if (isNumbers[x])
                        {
                            var propertyNo = x;
                            dt.Columns.Add(propertyNo.ToString(), typeof(ValleLia.Drawing.EntityTreePanel.NumericSortItem));
                        }
                        else
                        {
                            var propertyNo = x;
                            dt.Columns.Add(propertyNo.ToString(), typeof(ValleLia.Drawing.EntityTreePanel.StringSortItem));
                        }
                    }

                    // The electric circuit type setting is built and loaded from the document
                    // settings for each leaf node, then passed to GetEntityTreeParameters.
                    var etd = Application.ValueLists["ExtendedDecoration"];
                    var electricCircuitTypeSetting = new ElectricCircuitTypeSetting(etd);
                    var settingPrefix = "ElectricCircuitTypeSetting.";
                    electricCircuitTypeSetting.Load(this.DocumentSettings, settingPrefix);

                    foreach (KeyValuePair<uint, List<uint>> ids in node.Ids)
                    {
                        uint externalID = ids.Key;
                        foreach (uint id in ids.Value)
                        {
                            var key = new EntityKey(externalID, id);
                            providerValue = null;
                            // With external properties disabled, a parts entity's values are
                            // computed fresh; a non-null result skips the cache and is not stored.
                            // Every other entity uses cached values, computing and caching them on
                            // a miss.
                            if (isDisableExternalPropertyCommand && this.IsIgnorePropertyCache(key))
                            {
                                providerValue = this.GetEntityTreeParameters(isEntityIDSetting, externalID, id, keys, electricCircuitTypeSetting);
                            }

                            if (providerValue == null && cache.TryGetValue(key, out providerValue) == false)
                            {
                                providerValue = this.GetEntityTreeParameters(isEntityIDSetting, externalID, id, keys, electricCircuitTypeSetting);
                                cache.Add(key, providerValue);
                            }

                            // A missing value becomes an empty string wrapped in the column's sort
                            // item type.
                            var row1 = dt.NewRow();
                            for (y = 0; y < keys.Length; y++)
                            {
                                if (isNumbers[y])
                                {
                                    row1[y] = new ValleLia.Drawing.EntityTreePanel.NumericSortItem(providerValue.GetString(keys[y], ""));
                                }
                                else
                                {
                                    row1[y] = new ValleLia.Drawing.EntityTreePanel.StringSortItem(providerValue.GetString(keys[y], ""));
                                }
                            }
                            dt.Rows.Add(row1);
                        }
                    }
                    dt.EndInit();

                    // A BindingSource over the table applies the sort string, and its items are
                    // read back in sorted order; with no property keys the sort string stays
                    // empty.
                    var binding1 = new System.Windows.Forms.BindingSource();//並べ替えた行を取得するために使用
                    binding1.DataSource = dt;
                    binding1.Sort = search;
                    for (v = 0; v < binding1.Count; v++)
                    {
                        var view = (binding1[v] as DataRowView);
                        if (view != null)
                        {
                            var values = view.Row.ItemArray;
                            for (z = 0; z < values.Length; z++)
                            {
                                var value = values[z];
                                if (value != null)
                                {
                                    // Values go into row i + 3 from column e + 3, and a null value
                                    // leaves its cell empty; every sorted row advances i whether
                                    // or not its values were written.
                                    worksheet.Cells[i + 3, z + e + 3].Value = value.ToString();
                                }
                            }
                        }
                        i++; // 行(の添え字)を次へ(記入欄を一行分進める)
                        Application.ProgressBar.Set((int)(i * 100.0 / exist));
                    }

                    // 親階層に戻り、次のノードへ進む
                    if (nodeStack.Count == 0)
                    {
                        // After a leaf, an empty stack means the leaf was the root, and the walk
                        // ends.
                        break;
                    }

                    // Climbs back up: pop the parent and its child index, advance the index, and
                    // keep popping while that parent has no next child and ancestors remain. For
                    // example, when the leaf is the last of a root's two children, popping the
                    // root gives j = 2, the stack is then empty, j is not below 2, and node
                    // becomes null.
                    parent = nodeStack.Pop();
                    j = iStack.Pop() + 1;
                    while (j >= parent.Nodes.Count && nodeStack.Count != 0)
                    {
                        parent = nodeStack.Pop();
                        j = iStack.Pop() + 1;
                    }
                    // The parent with a remaining child is pushed back with the new index, so the
                    // stack again holds the ancestors of the next node.
                    if (j < parent.Nodes.Count)
                    {
                        nodeStack.Push(parent);
                        iStack.Push(j);
                        node = parent.Nodes[j];
                    }
                    else
                    {
                        node = null;//すべてのノードを記入できたのでおわり
                    }
                }

                // 階層見出しの結合
                worksheet.Cells[2, 1, 2, e].Merge();

                // 列幅
                for (x = 1; x <= e; x++)
                {
                    // Level columns 1 to e: those in rowIndexes are auto-fitted, the others get
                    // width 1.5.
                    if (rowIndexes.Contains(x))
                    {
                        worksheet.Cells[0, x].EntireColumn.Columns.AutoFit();
                    }
                    else
                    {
                        worksheet.Cells[0, x].ColumnWidth = 1.5;
                    }
                }
                // Property columns run from e + 3 to e + 2 plus the property count; with e = 2 and
                // three properties they are columns 5 to 7.
                var end_colum = parameterNames.Count + e + 2;
                var start_colum = e + 3;
                worksheet.Cells[0, start_colum, 0, end_colum].EntireColumn.Columns.AutoFit();

                // i is one past the last tree row, so the last used sheet row is (i - 1) + 3 = i +
                // 2.
                var end_row = i + 2;
                var borders1 = worksheet.Cells[2, 1, end_row, end_colum].Borders; // 表全体
                var borders2 = worksheet.Cells[2, 1, 2, end_colum].Borders; // 見出し行
                var wscolms = e + 2;
                // wscolms (e + 2) is the count column; its bottom edge gets a medium border.
                var borders3 = worksheet.Cells[2, wscolms, end_row, wscolms].Borders; // 要素数の列

                // 罫線
                borders1[SpreadsheetGear.BordersIndex.EdgeRight].Weight = SpreadsheetGear.BorderWeight.Medium;
                borders1[SpreadsheetGear.BordersIndex.EdgeLeft].Weight = SpreadsheetGear.BorderWeight.Medium;
                borders1[SpreadsheetGear.BordersIndex.EdgeTop].Weight = SpreadsheetGear.BorderWeight.Medium;
                borders1[SpreadsheetGear.BordersIndex.EdgeBottom].Weight = SpreadsheetGear.BorderWeight.Medium;
                borders2[SpreadsheetGear.BordersIndex.EdgeLeft].Weight = SpreadsheetGear.BorderWeight.Medium;
                borders3[SpreadsheetGear.BordersIndex.EdgeBottom].Weight = SpreadsheetGear.BorderWeight.Medium;
                var range1 = worksheet.Cells[2, 1, 2, wscolms].Interior;
                var range2 = worksheet.Cells[2, start_colum, 2, end_colum].Interior;

                // 塗色
                range1.Color = SpreadsheetGear.Color.FromArgb(255, 230, 153);
                // range1 covers the level, color and count headers and range2 the property
                // headers, each in its own fill.
                range2.Color = SpreadsheetGear.Color.FromArgb(217, 217, 217);

                // 上書き無し保存
                workbook.SaveAs(nameBase, FileFormat.OpenXMLWorkbook);
            }
            catch (Exception)
            {
                // A failure shows an error and returns before the file location is opened; the
                // finally block still closes the workbook and ends the progress bar.
                Application.MessageBox.ShowError("ファイルの保存に失敗しました。", "系統管理");
                GC.KeepAlive(this);
                return;
            }
            finally
            {
                // workbook stays null if creation failed, so Close runs only on a workbook that
                // exists.
                if (workbook != null)
                {
                    workbook.Close();
                }
                Application.ProgressBar.End();
            }
            // Reached only after a successful save.
            Application.Tools.OpenExplorer(nameBase);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Only clears the selection; OnStart then ends the command.
        /// </summary>
        private void Blink()
        {
            this.selectEntity.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Each value matches one of the fourth command parts that OnInitialize accepts.
        /// </summary>
        private enum Mode : int
        {
            Select,
            SelectAndRubber,
            SetEntityID,
            ExportToExcel,
            Blink,
            RemoveEntityID,
        }
    }
}
