/*
 * Lets the user add or remove fabrication numbering (a name plus a serial number under the
 * individual, fabricate or unit classification) on pipe, rectangular duct or spiral duct facility
 * entities, and shows each numbered entity's "name and number" as a rubber-band text label.
 * OnInitialize reads the kind and default classification from the command words and builds three
 * panels, and their events re-run the selection handling. In create mode every selection change
 * discards the previous preview and renumbers the whole selection through the one, range or
 * connect-all path. That path writes into the entities and keeps pending labels in
 * creatingRubberItems until Enter moves them into createdRubberItems and flushes the entity
 * updates. In delete mode Enter clears the current classification's name and number on the
 * selected entities and deletes their matching linked texts. Backspace undoes the last flush and
 * rebuilds all labels, the name list and the next number from the document.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Commands.Fabricate;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

using Point = ValleLia.Math.Point;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// 配管加工情報コマンドクラスです。
    /// </summary>
    public class Numbering : Command
    {
        #region フィールド

        /// <summary>
        /// Colour index given as the fixed colour of every entity that carries a label; it is
        /// assigned in OnInitialize, and CancelUpdateRubberItems resets colours by passing 0
        /// instead.
        /// </summary>
        private Int32 systemColorFabricateNumbering = 0;

        /// <summary>
        /// True only while OnInitialize builds the panels, so that the panel events raised during
        /// set-up do not run selection handling; the guarded handlers are
        /// ClassificationPanel_ModeChanged, EditModePanel_EditCheckedChanged,
        /// NumberPanel_NumberChanged and the reselection in NumberPanel_NameChanged.
        /// </summary>
        private Boolean isInitialize = false;
        /// <summary>
        /// Taken from the fifth command word: "Pipe" and "RectDuct" map to their own kinds and any
        /// other word becomes SpiralDuct. RectDuct also forces the Fabricate classification in
        /// GetClassification.
        /// </summary>
        private NumberingKind commandKind = default;

        /// <summary>
        /// The classification panel holds both the create/delete mode flag (IsNumeringMode) and the
        /// classification radio choice, so it is read on almost every path through this class.
        /// </summary>
        private NumberingCreateClassificationPanel classificationPanel = default;
        private NumberingCreateEditModePanel editModePanel = default;
        private NumberingCreateNumberPanel numberPanel = default;
        /// <summary>
        /// Built only in OnShownContextForm and wrapping the three panels above; until the context
        /// form is shown it stays null, which is why SetNumberdNames, SetMaxNumeringNumber and
        /// NumberPanel_NameChanged check it first.
        /// </summary>
        private NumberingContextPanel contextPanel = default;

        /// <summary>
        /// Create-mode selection. In Range mode it holds only the start entity; in the other modes
        /// it accumulates every pick that the numbering is computed from.
        /// </summary>
        private SelectEntity cmdSelectEntity = default;
        /// <summary>
        /// Second selection that is used only in Range mode for the end entity;
        /// OnSelectChangedEntityForCreate trims it back to one entity when a further pick makes it
        /// two.
        /// </summary>
        private SelectEntity selectEntityForRangeEnd = default;
        /// <summary>
        /// Delete-mode selection; unlike the other two selections it is not given SetSingleSelect.
        /// </summary>
        private SelectEntity deleteSelectEntity = default;
        /// <summary>
        /// Selection count seen at the last handled change, shared by create mode (cmdSelectEntity)
        /// and delete mode (deleteSelectEntity). A larger current count means "something was just
        /// added", which triggers same-block expansion or flex route expansion; ClearSelectEntity
        /// resets it to 0.
        /// </summary>
        private Int32 prevCmdSelectEntityCount = 0;

        /// <summary>
        /// Committed labels keyed by entity; these match numbering that is already flushed to the
        /// document and are restored whenever a preview is cancelled.
        /// </summary>
        private Dictionary<EntityKey, RubberOfRouteText> createdRubberItems = default;
        /// <summary>
        /// Labels from the current, unflushed preview. A null value means the entity was numbered
        /// but no label could be built for it; on Enter such a key removes any committed label for
        /// that entity.
        /// </summary>
        private Dictionary<EntityKey, RubberOfRouteText> creatingRubberItems = default;

        #endregion

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public Numbering()
        {
            this.EnabledChangeFlag = true;
        }

        /// <summary>
        /// 初期化します。
        /// </summary>
        /// <param name="cmd">コマンドラインの分類リストです。</param>
        /// <param name="args">コマンドラインの変数リストです。</param>
        /// <param name="selectEntity">コマンド開始時の選択エンティティです。</param>
        /// <returns>初期化が行われた場合は true </returns>
        public override Boolean OnInitialize(String[] cmd, String[] args, SelectEntity selectEntity)
        {
            // Set before anything else so that events raised while the panels are configured are
            // ignored; it is cleared just before the successful return.
            this.isInitialize = true;

            // Exactly five command words are needed: cmd[3] is the default classification and
            // cmd[4] is the kind. Any other count returns false, and none of the selections,
            // dictionaries or panels are created.
            if (cmd.Length != 5)
            {
                return false;
            }

            // The selection passed in by the caller is dropped, so the command always starts with
            // nothing picked and uses its own SelectEntity objects instead.
            selectEntity.Clear();

            String kind = cmd[4];
            {
                if (kind == "Pipe")
                {
                    commandKind = NumberingKind.Pipe;
                }
                else if (kind == "RectDuct")
                {
                    commandKind = NumberingKind.RectDuct;
                }
                else
                {
                    commandKind = NumberingKind.SpiralDuct;
                }
            }

            // The same colour index is used later for every labelled entity, both when labels are
            // rebuilt and when a preview is committed.
            this.systemColorFabricateNumbering = 1006;

            //パネル作成
            this.cmdSelectEntity = new SelectEntity() { SelectMode = SelectEntity.SelectModeFlags.Single };
            // Start and end picks are both single-select, so each click replaces rather than
            // extends; whether picks accumulate is controlled separately through AppendMode in
            // EditModePanel_RadioButtonChanged.
            this.cmdSelectEntity.SetSingleSelect();
            this.cmdSelectEntity.EnabledSelectModule = false;

            this.selectEntityForRangeEnd = new SelectEntity() { SelectMode = SelectEntity.SelectModeFlags.Single };
            this.selectEntityForRangeEnd.SetSingleSelect();
            this.selectEntityForRangeEnd.EnabledSelectModule = false;

            this.deleteSelectEntity = new SelectEntity() { SelectMode = SelectEntity.SelectModeFlags.Single };
            this.deleteSelectEntity.EnabledSelectModule = false;

            // Both dictionaries must exist before OnStart, because InitializeRubberItems clears
            // and fills them.
            this.createdRubberItems = new Dictionary<EntityKey, RubberOfRouteText>();
            this.creatingRubberItems = new Dictionary<EntityKey, RubberOfRouteText>();

            //パネル生成 分類
            this.classificationPanel = new NumberingCreateClassificationPanel(kind);
            {
                // The sizes are logical values that DpiHelper.ToDevice scales for the current
                // display.
                if (commandKind == NumberingKind.RectDuct)
                {
                    //ダクトならパネルサイズを数字の入力欄が無いので、小さくする。
                    var newSize = new Size(DpiHelper.ToDevice(100), DpiHelper.ToDevice(66));
                    this.classificationPanel.Size = newSize;
                }
            }
            this.AddPanel(classificationPanel, 10);
            // The handlers are attached before SetContorol applies the default classification. The
            // mode-change handler ignores such an event through isInitialize, while the
            // radio-change handler has no guard.
            this.classificationPanel.ModeChanged += this.ClassificationPanel_ModeChanged;
            this.classificationPanel.ClassificationChanged += this.ClassificationPanel_RadioChanged;

            //コマンドの初期値より、設定変更
            String classificationDefault = cmd[3];
            // Applies the default classification word from cmd[3] to the panel for this kind; from
            // here on GetClassification returns the panel's choice (or Fabricate for RectDuct).
            this.classificationPanel.SetContorol(classificationDefault, commandKind.ToString());

            //パネル生成 動作モード
            NumberingClassification numberingCreateClassification = GetClassification();
            // The edit mode panel is created after the classification is known, so that it can be
            // set up for the chosen classification from the start.
            this.editModePanel = new NumberingCreateEditModePanel(commandKind.ToString(), numberingCreateClassification);
            this.AddPanel(this.editModePanel, 10);
            this.editModePanel.RadioChanged += this.EditModePanel_RadioButtonChanged;
            this.editModePanel.TargetEntityChanged += this.EditModePanel_TagetEntityChanged;
            this.editModePanel.EditCheckedChanged += this.EditModePanel_EditCheckedChanged;

            //パネル生成 加工番号
            NumberingClassification classification = GetClassification();
            NumberingKind kindss = commandKind;
            this.numberPanel = new NumberingCreateNumberPanel(kindss.ToString(), classification.ToString());
            this.numberPanel.NameChanged += this.NumberPanel_NameChanged;
            this.numberPanel.NumberChanged += this.NumberPanel_NumberChanged;
            this.AddPanel(this.numberPanel, 10);

            // Must run after all three panels exist, because it enables or disables editModePanel
            // and numberPanel and sets their classification-dependent check boxes.
            this.UpdateControl();

            // 操作メッセージを設定します。
            this.SetOperationMessage();

            this.isInitialize = false;

            return true;
        }

        /// <summary>
        /// コマンド開始時の処理を実行します。
        /// </summary>
        public override void OnStart()
        {
            // Create-mode selection is made active first; InitializeRubberItems then calls
            // ClearSelectEntity, which switches to deleteSelectEntity when the panel is in delete
            // mode.
            base.SelectItem = this.cmdSelectEntity;
            // Builds a label and sets the fixed colour for every entity in the document that
            // already has numbering of the current classification and kind.
            this.InitializeRubberItems();
            // The name list is refreshed first, and then the next serial number is computed for
            // whatever name the number panel currently holds.
            this.SetNumberdNames(GetClassification());
            this.SetMaxNumeringNumber(this.GetClassification());

            return;
        }

        /// <summary>
        /// コマンド終了時の処理を実行します。
        /// </summary>
        public override void OnEnd()
        {
            // Selections, labels and the dummy selection are removed; then every fixed colour is
            // reset and layout and shading are redrawn, so no numbering colour stays on screen
            // after the command.
            this.ClearSelectEntity();
            base.ClearRubberItem();
            base.ClearDummySelectEntity();

            base.Database.ResetEntityFixColor();
            base.Database.SetRedrawLayout();
            base.Database.RedrawShading();

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// Enter キー押下時の処理を実行します。
        /// </summary>
        public override void OnEnter()
        {
            // Enter either commits the create-mode preview or performs the deletion, depending on
            // the current panel mode; in both modes an empty selection ends the command instead.
            if (IsCreateMode())
            {
                if (this.cmdSelectEntity.Count == 0)
                {
                    base.CommandEnd();
                }
                else
                {
                    // Flex pipe and flex spiral duct route items get a label only on their
                    // reference pipe (see SetNumberingBlock). This pass gives the fixed colour to
                    // the other route entities, which have no pending label entry, so the whole
                    // flex route is coloured.
                    foreach (var key in creatingRubberItems.Keys)
                    {
                        NumberingItem numberingItem = NumberingItem.CreateItem(Database, key, GetClassification());
                        if (numberingItem != null)
                        {
                            if (typeof(NumberingFlexPipeRouteItem).IsInstanceOfType(numberingItem)
                                || typeof(NumberingFlexSpiralDuctRouteItem).IsInstanceOfType(numberingItem))
                            {
                                foreach (var routeKey in numberingItem.EntityKeySet)
                                {
                                    if (creatingRubberItems.ContainsKey(routeKey))
                                    {
                                        //何もしない。
                                    }
                                    else
                                    {
                                        Int16 colorNumber = (Int16)systemColorFabricateNumbering;
                                        this.Database.SetEntityFixColor(routeKey.EntityID, colorNumber);
                                    }
                                }
                            }
                        }
                    }

                    // Pending labels are committed. A non-null label replaces the committed one
                    // and colours the entity; a null entry means the new numbering has no label,
                    // so any older committed label for that key is dropped from the dictionary.
                    foreach (var key in this.creatingRubberItems.Keys)
                    {
                        RubberOfRouteText rubber = this.creatingRubberItems[key];
                        if (rubber != null)
                        {
                            this.createdRubberItems[key] = rubber;

                            Int16 colorNumber = (Int16)systemColorFabricateNumbering;
                            this.Database.SetEntityFixColor(key.EntityID, colorNumber);
                        }
                        else
                        {
                            this.createdRubberItems.Remove(key);
                        }
                    }
                    // Clearing the pending set here stops the next CancelUpdateRubberItems from
                    // removing labels that are now committed.
                    this.creatingRubberItems.Clear();

                    this.Database.SetRedrawLayout();
                    this.Database.RedrawShading();

                    // The numbering written into entities by SetNumberingBlock is committed here;
                    // until this point every selection change discards it through
                    // CancelUpdateEntities before renumbering.
                    this.FlushUpdateEntities();
                    this.ClearSelectEntity();
                    this.ClearDummySelectEntity();

                    // Refreshing after the flush makes the next serial number continue after the
                    // highest one just written under the current name.
                    this.SetNumberdNames(GetClassification());
                    this.SetMaxNumeringNumber(this.GetClassification());

                    // After a range is committed, the next click is again taken as a new start
                    // point rather than an end point.
                    if (editModePanel.SelectMode == NumberingCreateEditModePanel.SelectModeType.Range)
                    {
                        // 選択モードをリセットします。
                        base.SelectItem = this.cmdSelectEntity;
                    }
                }
            }
            else
            {
                // With nothing selected for deletion, Enter ends the command.
                if (this.deleteSelectEntity.Count == 0)
                {
                    base.CommandEnd();
                }
                else
                {
                    // Pending updates are cancelled first, so that only the deletion itself is
                    // flushed as one step.
                    CancelUpdateEntities();

                    this.DelelteNumbering();
                    this.FlushUpdateEntities();

                    this.ClearSelectEntity();

                    // Removing numbering changes which entities have labels, so all labels, the
                    // name list and the next number are rebuilt from the document.
                    this.InitializeRubberItems();
                    this.SetNumberdNames(GetClassification());
                    this.SetMaxNumeringNumber(this.GetClassification());
                }
            }
            return;
        }

        /// <summary>
        /// Enter キー押下可能かどうかを返します。
        /// </summary>
        /// <param name="status">開始状態です。</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter is always available; OnEnter itself decides between committing, deleting and
            // ending the command.
            status.Enabled = true;
            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// BackSpace キー押下時の処理を実行します。
        /// </summary>
        public override void OnBack()
        {
            // Backspace ends the command only when nothing has been flushed yet and nothing is
            // selected. Otherwise it undoes the last flushed step and rebuilds the labels, names
            // and next number from the document that results.
            if (base.FlushCount == 0
                && this.cmdSelectEntity.Count == 0)
            {
                this.CommandEnd();
            }
            else
            {
                base.Undo();
                this.InitializeRubberItems();
                this.SetNumberdNames(GetClassification());
                this.SetMaxNumeringNumber(this.GetClassification());

                // ClearSelectEntity, called inside InitializeRubberItems, has just emptied
                // cmdSelectEntity, so the target-entity button ends up enabled here.
                this.editModePanel.EnabledTargetEntityButton = (this.cmdSelectEntity.Count == 0) ? true : false;
            }

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// BackSpace キー押下可能かどうかを返します。
        /// </summary>
        /// <param name="status">状態です。</param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// エンティティ図形選択時の処理を実行します。
        /// </summary>
        /// <param name="entity">エンティティです。</param>
        public override Boolean OnSelectingEntity(DbEntity entity)
        {
            // The create filter rejects entities that already carry numbering of the current
            // classification unless overwrite is on, while the delete filter accepts only entities
            // that do carry such numbering.
            if (IsCreateMode())
            {
                return OnSelectingEntityForCreateMode(entity);
            }
            else
            {
                return OnSelectingEntityForDeleteMode(entity);
            }
        }

        /// <summary>
        /// 選択エンティティが変更された時の処理を実行します。
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            // Dispatches on the live panel mode; the panel event handlers also call this method to
            // renumber the current selection after an option changes.
            if (IsCreateMode())
            {
                OnSelectChangedEntityForCreate();
            }
            else
            {
                OnSelectChangedEntityForDelete();
            }

            return;
        }
        /// <summary>
        /// コンテキストモード動的スペース子フォームが、開かれた後に呼ばれる処理です。
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context panel is a second view over the same three panels, so both stay in step
            // without copying state; the tree button on it is routed to the edit mode panel's own
            // handler.
            this.contextPanel = new NumberingContextPanel(commandKind, classificationPanel, editModePanel, numberPanel);
            this.contextPanel.TargetEntityTreeButtonClick += this.editModePanel.EnabledEntityTypeButton_ButtonClick;
            contextForm.Panel = contextPanel;

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// Ｆコマンドで値が変更された時の処理を実行します。
        /// </summary>
        public override void OnChangeFlag()
        {
            //呼出元のコマンドで、チェックのオン/オフ変更
            editModePanel.IsSelectSameBlockChecked = editModePanel.IsSelectSameBlockChecked ? false : true;

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// 選択エンティティを解除します。
        /// </summary>
        private void ClearSelectEntity()
        {
            // With nothing selected, the target-entity tree button is enabled again; it is
            // disabled while create-mode picks exist.
            this.editModePanel.EnabledTargetEntityButton = true;

            this.cmdSelectEntity.Clear();
            this.selectEntityForRangeEnd.Clear();
            // Resetting the count makes the next pick count as growth, which is the trigger for
            // same-block and flex route expansion.
            this.prevCmdSelectEntityCount = 0;
            this.deleteSelectEntity.Clear();

            // The active selection follows the panel's current mode, so a mode switch followed by
            // this call redirects clicks to the right selection.
            if (IsCreateMode())
            {
                base.SelectItem = this.cmdSelectEntity;
            }
            else
            {
                base.SelectItem = this.deleteSelectEntity;
            }
        }

        /// <summary>
        /// ラバーバンドの更新をキャンセルする処理を実行します。
        /// </summary>
        private void CancelUpdateRubberItems()
        {
            // Undoes the label side of a preview. Each pending label is removed and its entity's
            // fixed colour reset to 0, and a committed label for the same key is shown again with
            // the numbering colour. For example, an entity committed as "P-1" and previewed as
            // "P-2" loses "P-2" and shows "P-1" again. A null pending entry skips the colour reset
            // but still restores a committed label.
            foreach (var key in this.creatingRubberItems.Keys)
            {
                if (this.creatingRubberItems[key] != null)
                {
                    //更新キャンセルする。
                    base.RemoveRubberItem(this.creatingRubberItems[key]);
                    base.Database.SetEntityFixColor(key.EntityID, 0);
                }

                if (this.createdRubberItems.ContainsKey(key))
                {
                    //戻す
                    this.AddRubberItem(this.createdRubberItems[key]);
                    Int16 colorNumber = (Int16)systemColorFabricateNumbering;
                    this.Database.SetEntityFixColor(key.EntityID, colorNumber);
                }
            }
            this.creatingRubberItems.Clear();

            this.Database.SetRedrawLayout();
            this.Database.RedrawShading();

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// ラバーバンドを初期化します。
        /// </summary>
        private void InitializeRubberItems()
        {
            // Starts from scratch: every fixed colour, both label dictionaries, all selections,
            // pending entity updates and every label are cleared before the labels are rebuilt
            // from what the document now holds.
            this.Database.ResetEntityFixColor();

            this.creatingRubberItems.Clear();
            this.createdRubberItems.Clear();

            this.ClearSelectEntity();
            this.CancelUpdateEntities();
            base.ClearRubberItem();

            // The dictionary was just cleared, so the ContainsKey check only skips keys already
            // added earlier in this loop. CreateRubberItem returns null for entities that are not
            // numbering-capable, are of another kind, have no numbering key for the classification
            // or have a zero-length route.
            foreach (DbEntity entity in this.FindEntities(typeof(FacilityEntity)))
            {
                var key = entity.EntityKey;
                if (this.createdRubberItems.ContainsKey(key))
                {
                    continue;
                }

                // For a joint, the label is built from the longest pipe among its bend route
                // entities, but it is stored under this entity's key and colours this entity.
                var rubberItem = this.CreateRubberItem(GetCreateRubberEntity(entity));
                if (rubberItem != null)
                {
                    this.AddRubberItem(rubberItem);

                    key = entity.EntityKey;
                    this.createdRubberItems[key] = rubberItem;

                    Int16 colorNumber = (Int16)systemColorFabricateNumbering;
                    this.Database.SetEntityFixColor(entity.ID, colorNumber);
                }
            }

            base.Database.SetRedrawLayout();
            base.Database.RedrawShading();

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// ラバーを作成する。
        /// </summary>
        /// <param name="entity">操作対象エンティティ</param>
        /// <returns>表示用ラバー</returns>
        private RubberOfRouteText CreateRubberItem(DbEntity entity)
        {
            // Returns null unless the entity is a FacilityEntity implementing IFabricateNumbering
            // whose numbering kind matches the command kind.
            var facilityEntity = entity as FacilityEntity;
            if (facilityEntity == null)
            {
                return null;
            }

            if (!(facilityEntity is IFabricateNumbering))
            {
                return null;
            }

            if (!IsNumberingKindTargetEntity(entity))
            {
                return null;
            }

            // 始点、終点でベクトルを求めておく
            // 水平ベンドでは使われない数値
            var vector = new Point(0, 0, 0);
            // スタート位置
            var startPoint = facilityEntity.BasePoint;
            // エンド位置
            var endPoint = facilityEntity.BasePoint;

            // A route entity gives its own direction from start to end. Coincident end points give
            // no direction, so no label is made for it.
            if (typeof(IRoute).IsInstanceOfType(facilityEntity))
            {
                var route = (IRoute)facilityEntity;

                startPoint = route.StartPoint;
                endPoint = route.EndPoint;

                if (startPoint.IsNear(endPoint))
                {
                    GC.KeepAlive(this);
                    return null;
                }

                vector = (endPoint - startPoint).UnitVector();
            }
            else
            {
                // For a non-route entity, the direction comes from its first chained item,
                // reversed. When a second chained item is not parallel to that, or for a chamber
                // or duct box, the screen X axis mapped back through the viewport's reverse matrix
                // is used instead. With no first chained item the vector stays zero.
                if (facilityEntity.get_ChainedItem(1) != null)
                {
                    if (!facilityEntity.IsChamber() && !facilityEntity.IsDuctBox())
                    {
                        // 点繋がりしているエンドがＥ２＞Ｓ１で繋がっているなら、Ｓ１＞Ｅ２で選択されているので逆向きに。
                        vector = -(facilityEntity.get_ChainedItem(1).Vector);

                        if (facilityEntity.get_ChainedItem(2) != null)
                        {
                            if (!facilityEntity.get_ChainedItem(2).Vector.IsParallel(vector))
                            {
                                // 方向が複雑な際は、左方向から数字を始めて欲しいという要望があるので、
                                vector = ValleLia.Math.Point.XVector;
                                if (this.CurrentViewport != null)
                                {
                                    vector *= this.CurrentViewport.TransformReverseMatrix;
                                }
                            }
                        }
                    }
                    else
                    {
                        vector = ValleLia.Math.Point.XVector;
                        if (this.CurrentViewport != null)
                        {
                            vector *= this.CurrentViewport.TransformReverseMatrix;
                        }
                    }
                }

                // A segment 20 units long is centred on the route information base point: start =
                // base − 10·v and end = base + 10·v.
                Point routeBasePoint = facilityEntity.GetRouteInfomationBasePoint(true);
                startPoint = routeBasePoint - vector * 10;
                endPoint = routeBasePoint + vector * 10;
            }

            // Both ends are then moved toward each other by half their distance, so they meet at
            // the midpoint. For example, a route from (0,0,0) to (100,0,0) has half-distance 50
            // and v=(1,0,0), so start and end both become (50,0,0); the ±10 segment of a non-route
            // entity collapses back onto its base point in the same way.
            var basePointDistanceLength = startPoint.Distance(endPoint) * 0.5;
            startPoint = startPoint + vector * basePointDistanceLength;
            endPoint = endPoint - vector * basePointDistanceLength;

            EntityKey target = entity.EntityKey;
            // A null key means the entity has no numbering under the current classification, so no
            // label is produced.
            NumberingKey numberKey = NumberingUtility.GetNumberingKey(Database, target, GetClassification());
            if (numberKey == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            string nameNumber = numberKey.NameAndNumber;
            var rubberItem = new RubberOfRouteText(startPoint, endPoint, nameNumber);
            if (rubberItem != null)
            {
                rubberItem.DuctMode = true;
                // TargetID is the entity the label was built from, which may be the longest bend
                // pipe chosen by GetCreateRubberEntity rather than the entity it is stored under.
                rubberItem.TargetID = entity.ID;
                rubberItem.DrawingTargetIDOnly = true;
                rubberItem.DispTriangle = true;
            }

            GC.KeepAlive(this);
            return rubberItem;
        }

        /// <summary>
        /// 操作対象エンティティの取得
        /// </summary>
        /// <param name="entity">操作対象エンティティ</param>
        /// <returns>表示対象エンティティ</returns>
        private DbEntity GetCreateRubberEntity(DbEntity entity)
        {
            // 操作対象エンティティ
            DbEntity rubberEntity = entity;

            // 対象エンティティがジョイントの場合相手側の一番長い管ルートを探す。
            double maxLength = -1;
            // maxLength starts at -1, so the first pipe found wins even at zero length, and a
            // later pipe replaces it only when it is strictly longer; non-pipe bend entities are
            // ignored. When there are no pipes the entity itself is returned. The cast assumes a
            // FacilityEntity, which is what InitializeRubberItems passes.
            foreach (DbEntity bendEntity in ((FacilityEntity)entity).GetBendRouteEntities())
            {
                if (!typeof(Pipe).IsInstanceOfType(bendEntity))
                {
                    continue;
                }

                var line = ((Pipe)bendEntity).CenterLines_NoFake;
                if (maxLength < line.Length())
                {
                    maxLength = line.Length();
                    rubberEntity = bendEntity;
                }
            }

            GC.KeepAlive(this);
            return rubberEntity;
        }

        /// <summary>
        /// 作成モードでエンティティ選択時の処理を実行します。
        /// </summary>
        /// <param name="entity">設定エンティティです。</param>
        private Boolean OnSelectingEntityForCreateMode(DbEntity entity)
        {
            if (!(entity is IFabricateNumbering))
            {
                // 加工情報を持っていない。
                return false;
            }

            // Without overwrite, an entity that already has a name in the current classification
            // cannot be picked, so existing numbering can only be replaced deliberately.
            Boolean isOverwrite = this.editModePanel.IsOverwrite();

            FabricateNumberingInfo fabricateNumberingInfo = ((IFabricateNumbering)entity).FabricateNumbering;
            switch (GetClassification())
            {
                case NumberingClassification.Individual:
                    if (isOverwrite == false
                        && fabricateNumberingInfo.ExistIndividualNumbering() == true)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    break;
                case NumberingClassification.Fabricate:
                    if (isOverwrite == false
                        && fabricateNumberingInfo.ExistFabricateNumbering() == true)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    break;
                case NumberingClassification.Unit:
                    if (isOverwrite == false
                        && fabricateNumberingInfo.ExistUnitNumbering() == true)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    break;
            }

            // The entity type must be among the checked target types, which are read from the
            // settings or fall back to every type of the kind; an empty checked list rejects every
            // pick.
            if (GetTargetTreeCheckeds().Contains(entity.EntityType) == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            return IsNumberingKindTargetEntity(entity);
        }

        /// <summary>
        /// 選択エンティティが変更された時の処理を実行します。
        /// </summary>
        private void OnSelectChangedEntityForCreate()
        {
            // Every change discards the whole previous preview (dummy selection, pending entity
            // updates and pending labels) and renumbers the entire current selection from the
            // panel's starting number, so the result never depends on the order of earlier
            // previews.
            this.ClearDummySelectEntity();
            this.CancelUpdateEntities();
            this.CancelUpdateRubberItems();

            if (this.cmdSelectEntity.Count == 0)
            {
                this.editModePanel.EnabledTargetEntityButton = true;
                this.prevCmdSelectEntityCount = 0;
            }
            else
            {
                // While picks exist, the target-entity button is disabled, so the target type
                // filter cannot change under a preview that is already built.
                this.editModePanel.EnabledTargetEntityButton = false;

                // In One mode the newest pick is passed in only for same-block expansion;
                // SetNumberOne still renumbers every selected entity.
                if (editModePanel.SelectMode == NumberingCreateEditModePanel.SelectModeType.One)
                {
                    int index = this.cmdSelectEntity.Count - 1;
                    EntityKey key = this.cmdSelectEntity.Items[index].Entity.EntityKey;
                    this.SetNumberOne(key);
                }
                else if (editModePanel.SelectMode == NumberingCreateEditModePanel.SelectModeType.Range)
                {
                    // Range mode takes two clicks. Once the start selection holds an entity,
                    // clicks are redirected to selectEntityForRangeEnd.
                    var selectEntity = this.cmdSelectEntity;
                    if (base.SelectItem == selectEntity)
                    {
                        if (selectEntity.Count > 0)
                        {
                            //始点にパイプを選択して、終点をクリックしたので。
                            base.SelectItem = this.selectEntityForRangeEnd;
                        }
                        else
                        {
                            //始点から終点間で、選択を外したパターン
                            this.cmdSelectEntity.Clear();
                            base.SelectItem = this.cmdSelectEntity;
                        }
                    }
                    else
                    {
                        // When the end selection reaches two entities, the older one is dropped so
                        // that the newest click is the end point. For example, start A and end B
                        // followed by a click on C leaves the range A–C.
                        if (this.selectEntityForRangeEnd.Count == 2)
                        {
                            //3回目の始点指定時は、新しい始点となるため、１つ前の始点を削除する。
                            DbEntity entity = this.selectEntityForRangeEnd.Items[0].Entity;
                            this.selectEntityForRangeEnd.Remove(entity.ID);
                        }
                    }

                    // Numbering runs only when both a start and an end exist and the start pick
                    // carries a viewport, because the route between the two is resolved in that
                    // viewport.
                    if (this.cmdSelectEntity.Count > 0
                        && this.selectEntityForRangeEnd.Count > 0
                        && this.cmdSelectEntity.Items[0].Viewport != null)
                    {
                        Viewport viewport = this.cmdSelectEntity.Items[0].Viewport;
                        DbEntity endEntity = this.selectEntityForRangeEnd.Items[0].Entity;

                        this.SetNumberBetween(
                            this.cmdSelectEntity.Items[0].Entity
                            , endEntity
                            , viewport);
                    }
                }
                else
                {
                    // The remaining select mode (System, the mode UpdateControl treats as bulk
                    // selection) numbers every chain that contains a selected entity.
                    this.SetNumberConnectAll();
                }
            }
        }

        /// <summary>
        /// 指定通し番号を設定する。
        /// </summary>
        /// <param name="entityKey">指定エンティティキー</param>
        private void SetNumberOne(EntityKey entityKey)
        {
            NumberingClassification classification = GetClassification();
            Boolean isSelectSameBlockMode = this.editModePanel.IsSelectSameBlock();

            // Expansion happens only when the selection grew since the last call and same-block
            // mode is on; it replaces the newest pick with every entity of its numbering block.
            // Updating prevCmdSelectEntityCount right after stops a re-run triggered by a panel
            // event from expanding again.
            if (this.prevCmdSelectEntityCount < this.cmdSelectEntity.Items.Count
                && isSelectSameBlockMode == true)
            {
                this.ExpandSameBlockSelectEntityForOneSelect(classification, entityKey);
            }

            this.prevCmdSelectEntityCount = this.cmdSelectEntity.Items.Count;
            // Any pending labels are removed, so that only labels created by the numbering below
            // remain in the pending set.
            foreach (var key in this.creatingRubberItems.Keys)
            {
                this.RemoveRubberItem(this.creatingRubberItems[key]);
            }
            this.creatingRubberItems.Clear();

            String number = this.numberPanel.NumberingName;
            // A local counter starting at the panel's next number; it advances per block below and
            // is never written back to the panel.
            Int32 numberingNumber = this.numberPanel.NumberingNumber;

            var targetEntityClassNames = this.GetTargetTreeCheckeds();
            Boolean isUseSameNumberForDuplicate = this.editModePanel.IsUseSameNumberForDuplicate();
            Boolean isOverWrite = this.editModePanel.IsOverwrite();

            // 加工情報をセットした図形のリスト
            EntityKeySet settedEntityKeys = new EntityKeySet();
            foreach (var index in this.cmdSelectEntity.GetEntityIDs())
            {
                EntityKey key = new EntityKey(index);

                if (settedEntityKeys.Contains(key))
                {
                    //次の図形へ
                    continue;
                }

                // Separate mode is the inverse of overwrite; the same rule is used by every
                // block-building call in this class.
                Boolean isSeparateMode = (isOverWrite) ? false : true;
                NumberingBlock numberingBlock = NumberingUtility.CreateNumberingBlock(
                    Database, key, classification, isSeparateMode);
                if (numberingBlock == null)
                {
                    continue;
                }

                EntityKeys targetEntityKeyList = null;
                // Without same-block mode only the picked item's entities (plus, for pipe Unit
                // numbering, the connected notch, wedge and packing chain) are numbered. A null
                // list lets SetNumberingBlock number the whole block.
                if (isSelectSameBlockMode == false)
                {
                    targetEntityKeyList = this.SetNumberOne_GetTargetEntityKeyList(
                        classification, key, numberingBlock);
                }
                Int32 targetNumberingNumber = -1;
                // When another block with the same name counts as a duplicate, its number is
                // reused. If that number equals the counter, the counter is advanced so a later
                // new block does not collide: with the counter at 5 and a duplicate at 5, this
                // block gets 5 and the counter becomes 6.
                if (isUseSameNumberForDuplicate == true)
                {
                    NumberingKey numberingKey = this.GetDuplicateNumberingKey(number, numberingBlock);
                    if (numberingKey != null)
                    {
                        targetNumberingNumber = numberingKey.Number;
                    }
                    if (targetNumberingNumber != -1
                        && targetNumberingNumber == numberingNumber)
                    {
                        //既存の加工番号と同じ番号なので、指定通し番号を次に進める。
                        numberingNumber++;
                    }
                }

                // The reused duplicate number takes precedence over the running counter.
                var judgedEvens = this.SetNumberingBlock(
                    numberingBlock, classification, number
                    , ((targetNumberingNumber != -1) ?
                    targetNumberingNumber : numberingNumber)
                    , targetEntityKeyList, targetEntityClassNames, ref settedEntityKeys, isOverWrite);
                {
                    // The counter advances only when no duplicate number was reused. RectDuct and
                    // Individual always advance and Unit never does. Fabricate advances in
                    // same-block mode, or otherwise only when the picked entity is a Pipe, so two
                    // fittings picked in a row share one number.
                    if (targetNumberingNumber == -1)
                    {
                        if (this.commandKind == NumberingKind.RectDuct)
                        {
                            //ダクトは加工ブロックごとに、インクリメント
                            numberingNumber++;
                        }
                        else if (classification == NumberingClassification.Individual)
                        {
                            numberingNumber++;
                        }
                        else if (classification == NumberingClassification.Unit)
                        {
                            //連続選択時は接続選択時に、インクリメントやめたので抜ける
                        }
                        else
                        {
                            if (isSelectSameBlockMode == true)
                            {
                                numberingNumber++;
                            }
                            else
                            {
                                var entity = this.FindEntity(key.EntityID);
                                if (entity != null && typeof(Pipe).IsInstanceOfType(entity))
                                {
                                    numberingNumber++;
                                }
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// 指定通し番号にして、対象とする選択用図形のキーリストを返す。
        /// </summary>
        /// <param name="classification">[入力]分類</param>
        /// <param name="entityKey">指定エンティティキー</param>
        /// <param name="block">[入力]連続選択とした計算用ブロック</param>        
        /// <returns>[出力]対象とする選択用図形リストです。（呼出元で設定しなかった場合、全部です。）</returns>
        private EntityKeys SetNumberOne_GetTargetEntityKeyList(NumberingClassification classification, EntityKey entityKey, NumberingBlock block)
        {
            // An empty (non-null) list is returned when the key is not in the block;
            // SetNumberingBlock then numbers nothing, unlike a null list, which means the whole
            // block.
            EntityKeys targetEntityKeyList = new EntityKeys();
            NumberingItem numberingItem = null;
            NumberingConnectInfo numberingOwnerInfo = null;
            NumberingItem parentNumberingItem = null;

            if (!block.TryGetNumberingItemAtEntityKey(entityKey, ref numberingItem))
            {
                GC.KeepAlive(this);
                return targetEntityKeyList;
            }

            // The picked item's own entities are always targets, whatever the kind and
            // classification.
            foreach (var key in numberingItem.EntityKeySet)
            {
                targetEntityKeyList.Add(key);
            }

            // For duct kinds, and for pipe outside the Unit classification, the target list is
            // just the picked item.
            if (commandKind != NumberingKind.Pipe)
            {
                //パイプ以外は、管ルートに通し番号で加工を施す分岐選択でも、管製品も対象であり、
                //かつ固定長管も対象である。
                return targetEntityKeyList;
            }

            if (classification != NumberingClassification.Unit)
            {
                //単位系以外は、なにもしない。                
                return targetEntityKeyList;
            }

            //追加済みの組み合わせは、管ルートが製品接続または、製品同士が２回登録されるのを避ける為の、チェック用リスト
            EntityKeySet passedEntityKeys = new EntityKeySet();

            //単位系の場合、
            if (typeof(INumberingRoute).IsInstanceOfType(numberingItem))
            {
                // 親方向の図形を接続選択ブロックに追加する
                if (numberingItem.TryGetParentConnectInfo(ref numberingOwnerInfo))
                {
                    var parentKey = numberingOwnerInfo.NextEntityKey;
                    if (block.TryGetNumberingItemAtEntityKey(parentKey, ref parentNumberingItem))
                    {
                        SetNumberOne_GetTargetEntityKeyList_AddNext(
                            false, parentNumberingItem, block, targetEntityKeyList, passedEntityKeys);
                    }
                }
            }

            // 子方向の図形を接続選択ブロックに追加する
            for (Int32 index = 0; index < numberingItem.BranchConnectCount; index++)
            {
                NumberingConnectInfo outInfo = null;

                if (numberingItem.TryGetBranchConnectInfo(index, ref outInfo))
                {
                    NumberingItem item = null;
                    var childKey = outInfo.NextEntityKey;
                    if (block.TryGetNumberingItemAtEntityKey(childKey, ref item))
                    {
                        SetNumberOne_GetTargetEntityKeyList_AddNext(
                            true, item, block, targetEntityKeyList, passedEntityKeys);
                    }
                }
            }

            return targetEntityKeyList;
        }

        /// <summary>
        /// 指定通し番号にして、対象とする選択用図形のキーリストに次の図形を追加する処理です。
        /// </summary>
        /// <param name="toBranch">子方向へ辿るかどうかです。</param>
        /// <param name="item">[入力]検索する連続中の1つとして扱われた加工ブロック図形です。</param>
        /// <param name="block">[入力]連続計算用ブロック</param>
        /// <param name="targetEntityKeyList">[出力]対象とする選択用図形リストです。（呼出元で設定しなかった場合、全部です。）</param>
        /// <param name="passedEntityKeys">[入力]追加済みの組み合わせは、管ルートが製品接続または、製品同士が２回登録されるのを避ける為の、チェック用リスト</param>
        private void SetNumberOne_GetTargetEntityKeyList_AddNext(
            Boolean toBranch, NumberingItem item, NumberingBlock block, EntityKeys targetEntityKeyList, EntityKeySet passedEntityKeys)
        {
            // Only straight items that are also notch, wedge or packing items are added and
            // followed; any other item ends the walk in that direction.
            if (item is INumberingStraight)
            {
                var toRootNotch = ((INumberingStraight)item);
                if (typeof(INumberingNotch).IsInstanceOfType(toRootNotch)
                    || typeof(INumberingWedge).IsInstanceOfType(toRootNotch)
                    || typeof(INumberingPacking).IsInstanceOfType(toRootNotch))
                {
                    //重複しないように、追加しておく
                    foreach (EntityKey key in item.EntityKeySet)
                    {
                        if (passedEntityKeys.Contains(key) == true)
                        {
                            //追加済みなので、これ以上辿らない
                            GC.KeepAlive(this);
                            return;
                        }
                        targetEntityKeyList.Add(key);
                        passedEntityKeys.Add(key);
                    }

                    // The walk keeps its direction: toward children through BranchConnectInfo, or
                    // toward the parent through ParentConnectInfo. It ends when the next key is
                    // not in the block.
                    if (toBranch)
                    {
                        // 子方向の図形を接続選択ブロックに追加する
                        NumberingItem outItem = null;
                        var parentKey = toRootNotch.BranchConnectInfo.NextEntityKey;
                        if (block.TryGetNumberingItemAtEntityKey(parentKey, ref outItem))
                        {
                            SetNumberOne_GetTargetEntityKeyList_AddNext(
                                toBranch, outItem, block, targetEntityKeyList, passedEntityKeys);
                        }
                    }
                    else
                    {
                        // 親方向の図形を接続選択ブロックに追加する
                        NumberingItem outItem = null;
                        var parentKey = toRootNotch.ParentConnectInfo.NextEntityKey;
                        if (block.TryGetNumberingItemAtEntityKey(parentKey, ref outItem))
                        {
                            SetNumberOne_GetTargetEntityKeyList_AddNext(
                                false, outItem, block, targetEntityKeyList, passedEntityKeys);
                        }
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 選択ブロック図形間に図形がある部分を抜き出して、加工番号を設定する。
        /// </summary>
        /// <param name="entity1">エンティティ１です。</param>
        /// <param name="entity2">エンティティ２です。</param>
        /// <param name="viewport">ビューポートです。</param>
        private void SetNumberBetween(DbEntity entity1, DbEntity entity2, Viewport viewport)
        {
            EntityKeys targetEntityKeyList = null;

            NumberingClassification classification = GetClassification();

            // In same-block mode, every entity on the route between the picks is widened to its
            // whole numbering block; otherwise only the route entities between the picks are
            // targets.
            if (editModePanel.IsSelectSameBlock() == true)
            {
                //カンマンドの方は、上書きでない時が、連続選択モード。
                Boolean isSeparateMode = (editModePanel.IsOverwrite()) ? false : true;

                targetEntityKeyList = this.GetBetweenExpandEntities(
                    entity1, entity2, viewport, classification, isSeparateMode);
            }
            else
            {
                targetEntityKeyList = this.GetBetweenEntities(entity1, entity2, viewport);
            }

            // A null list (either pick not a FacilityEntity) or an empty route between them leaves
            // the preview empty.
            if (targetEntityKeyList == null
                || targetEntityKeyList.Count == 0)
            {
                //取得できなかったら、終了
                GC.KeepAlive(this);
                return;
            }

            // 親方向から終端まで図形ブロックリストを作っておく
            List<NumberingBlock> orderBlockList = this.GetNumberingBlockListFromParentToEnd(classification, entity1);
            if (orderBlockList.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            String number = this.numberPanel.NumberingName;
            Int32 numberingNumber = this.numberPanel.NumberingNumber;
            var targetEntityClassNames = this.GetTargetTreeCheckeds();
            Boolean isUseSameNumberForDuplicate = this.editModePanel.IsUseSameNumberForDuplicate();
            Boolean isOverWrite = this.editModePanel.IsOverwrite();

            // The counter is local, so the panel's next number is not changed by a range preview.
            SetNumberConnection(
                targetEntityKeyList,
                orderBlockList,
                classification,
                number,
                ref numberingNumber,
                targetEntityClassNames,
                isUseSameNumberForDuplicate,
                isOverWrite);
        }

        /// <summary>
        /// 連続選択に設定する。
        /// </summary>
        private void SetNumberConnectAll()
        {
            NumberingClassification classification = GetClassification();

            String number = this.numberPanel.NumberingName;
            Int32 numberingNumber = this.numberPanel.NumberingNumber;
            var targetEntityClassNames = this.GetTargetTreeCheckeds();
            Boolean isUseSameNumberForDuplicate = this.editModePanel.IsUseSameNumberForDuplicate();
            Boolean isOverWrite = this.editModePanel.IsOverwrite();

            //管配管ルート図形としてキーを追加させたコレクションが最終的には必要になります。
            EntityKeySet judgedEvens = new EntityKeySet();
            foreach (DbEntity entity in this.cmdSelectEntity.GetEntities())
            {
                EntityKey key = entity.EntityKey;
                if (judgedEvens.Contains(key))
                {
                    //連続選択追加済みなら、次へ。
                    continue;
                }

                // 親方向から終端まで図形ブロックリストを作っておく
                List<NumberingBlock> orderBlockList = this.GetNumberingBlockListFromParentToEnd(classification, entity);
                if (orderBlockList.Count == 0)
                {
                    continue;
                }

                // The counter is passed by reference, so numbers continue across chains. Starting
                // at 1, a chain of three new blocks and then one of two get 1–3 and 4–5. A null
                // target list numbers every entity in each block.
                EntityKeys targetEntityKeys = this.SetNumberConnection(null,
                    orderBlockList, classification, number, ref numberingNumber,
                    targetEntityClassNames, isUseSameNumberForDuplicate,
                    isOverWrite, judgedEvens);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 親方向から終端まで図形ブロックリストを作成したものに、加工情報に照らし合わせた番号を付けていく処理。
        /// </summary>
        /// <param name="targetEntityKeyList">対象とする選択用図形リスト（呼出元で設定しなかった場合、全部です。）</param>
        /// <param name="orderBlockList">親方向から終端まで図形ブロックリスト</param>
        /// <param name="classification">分類</param>
        /// <param name="numberingName">加工名</param>
        /// <param name="numberingNumber">加工番号</param>
        /// <param name="targetInfos">対象の図形一覧</param>
        /// <param name="isDuplicate">重複時、設定を合わせるか</param>
        /// <param name="isOverWrite">上書きするか</param>
        /// <param name="passingEvens">管ルート</param>
        private EntityKeys SetNumberConnection(
            EntityKeys targetEntityKeyList,
            List<NumberingBlock> orderBlockList,
            NumberingClassification classification,
            String numberingName,
            ref Int32 numberingNumber,
            StringCollection targetInfos,
            Boolean isDuplicate,
            Boolean isOverWrite,
            EntityKeySet passingEvens = null)
        {
            // Collects only the keys whose numbering was actually written, across all blocks.
            EntityKeys targetEntityKeys = new EntityKeys();

            // 管配管ルート図形としてキーを追加させたコレクションが最終的には必要になります。
            for (Int32 index = 0; index < orderBlockList.Count; index++)
            {
                NumberingBlock block = orderBlockList[index];
                Int32 number = -1;

                // With duplicate reuse on, a block that matches an existing same-named block takes
                // that block's number instead of the counter.
                if (isDuplicate == true
                    && this.GetDuplicateNumberingKey(numberingName, block, out NumberingKey numberingKey) == true)
                {
                    number = numberingKey.Number;
                }

                int tempNumber;
                if (number != -1)
                {
                    //指定通し番号で設定する。なので、指定通し番号を増やさない。
                    tempNumber = number;
                }
                else
                {
                    tempNumber = numberingNumber;
                }

                // passingEvens is passed by reference, so a set created inside SetNumberingBlock
                // on the first call is reused by every later block in this loop.
                EntityKeySet judgedEvens = this.SetNumberingBlock(
                    block, classification, numberingName, tempNumber
                    , targetEntityKeyList, targetInfos, ref passingEvens, isOverWrite);
                {
                    // The counter advances only when the block wrote at least one entity with a
                    // new number. Starting at 7: a block reusing 3 gets 3 and the counter stays 7;
                    // the next new block gets 7 and the counter becomes 8; a block whose entities
                    // are all skipped leaves it at 8.
                    if (judgedEvens.Count > 0)
                    {
                        targetEntityKeys.AddRange(judgedEvens);

                        if (number == -1)
                        {
                            //新規加工通し番号は、加工ブロックごとに、インクリメントだから、加工番号が元々存在する場合は何もしない。
                            numberingNumber++;
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return targetEntityKeys;
        }

        /// <summary>
        /// （親方向が無い場合が無視）検索する連続中の1つとして扱われた加工ブロック図形より
        /// （親方向が有る場合）（または空だったら何もしない）加工ブロックリストを使って、親図形を特定し、再帰的に
        /// 親方向から終端まで、加工ブロック図形を配列にして、終端加工ブロック図形のコレクションを返す処理。
        /// </summary>
        /// <param name="classification">[入力]分類</param>
        /// <param name="entityKey">[入力]検索する連続中の1つとして扱われた加工ブロック図形</param>
        /// <param name="firstItemKeysFromSubFirst">[出力]終端加工ブロック図形を設定する。</param>
        /// <param name="judgedEvens">加工ブロックの末尾図形配管加工図形</param>
        /// <returns>エンド加工ブロックのリスト</returns>
        private List<NumberingBlock> SetNumberConnectionToLastEndFromEntityKey(
            NumberingClassification classification, EntityKey entityKey
            , ref EntityKeys firstItemKeysFromSubFirst
            , ref EntityKeySet judgedEvens)
        {
            // Resolves the head of the chain containing entityKey and then collects blocks from
            // that head toward the ends. Branch starts met on the way are queued in itemKeys and
            // processed in turn, and sub-first connections of the collected blocks are resolved to
            // their own heads and added to firstItemKeysFromSubFirst for the caller to process
            // next.
            List<NumberingBlock> blockList = null;
            DbEntity firstEntity = null;
            EntityKeys itemKeys = null;

            EntityKeySet judgedEvensFirst = null;
            // エンドを求める
            GetFirstItemConectAll(entityKey, classification, ref judgedEvensFirst, ref firstEntity, null);
            // Without a head entity an empty list is returned and firstItemKeysFromSubFirst is
            // left untouched, possibly still null.
            if (firstEntity == null)
            {
                return new List<NumberingBlock>();
            }

            if (judgedEvens == null)
            {
                judgedEvens = new EntityKeySet();
            }

            List<NumberingBlock> result = new List<NumberingBlock>();

            blockList = null;

            // エンティティリストから末端を求める
            itemKeys = new EntityKeys();
            if (firstItemKeysFromSubFirst == null)
            {
                firstItemKeysFromSubFirst = new EntityKeys();
            }
            EntityKey key = firstEntity.EntityKey;
            // The main walk from the head fills blockList, and it appends the next keys of branch
            // connections (last connections from index 1) to itemKeys.
            GetBlockConnectionToLastItems(key, classification, ref blockList, itemKeys, ref judgedEvens);
            if (blockList != null)
            {
                // First-item keys of the blocks just collected; GetFirstItemConectAll uses them to
                // start a sub-first search from the sub-first connection instead of resolving back
                // to the same head.
                var firstKeys = new EntityKeys();
                foreach (NumberingBlock block in blockList)
                {
                    if (block.FirstItem != null)
                    {
                        var firstKey = block.FirstItem.ItemKey;
                        firstKeys.Add(firstKey);
                    }
                }

                foreach (var block in blockList)
                {
                    foreach (var subBlockInfo in block.SubFirstConnectInfos)
                    {
                        var subKey = subBlockInfo.NextEntityKey;
                        var subEntity = this.FindEntity(subKey);
                        if (subEntity == null)
                        {
                            continue;
                        }

                        // エンドを求める
                        firstEntity = null;
                        GetFirstItemConectAll(subEntity.EntityKey, classification, ref judgedEvens, ref firstEntity, firstKeys);
                        if (firstEntity != null)
                        {
                            var firstKey = firstEntity.EntityKey;
                            if (firstItemKeysFromSubFirst.Contains(firstKey) != true)
                            {
                                var otEntityKey = firstEntity.EntityKey;
                                firstItemKeysFromSubFirst.Add(otEntityKey);
                            }
                        }
                    }
                }

                result.AddRange(blockList);
                blockList = null;
            }

            // Works as a queue. The walk may append more branch keys to the end of itemKeys before
            // RemoveAt(0) drops the key just processed, so nothing queued is lost. A key whose
            // block was already judged returns without adding blocks.
            while (itemKeys.Count != 0)
            {
                EntityKeys furtherItemKeys = new EntityKeys();

                EntityKey targetKey = itemKeys[0];
                GetBlockConnectionToLastItems(targetKey, classification, ref blockList, itemKeys, ref judgedEvens);
                itemKeys.RemoveAt(0);

                if (blockList != null)
                {
                    furtherItemKeys.Clear();
                    foreach (NumberingBlock block in blockList)
                    {
                        if (block.FirstItem != null)
                        {
                            var firstKey = block.FirstItem.ItemKey;
                            furtherItemKeys.Add(firstKey);
                        }
                    }

                    foreach (var block in blockList)
                    {
                        foreach (var subBlockInfo in block.SubFirstConnectInfos)
                        {
                            var subKey = subBlockInfo.NextEntityKey;
                            var subEntity = this.FindEntity(subKey);
                            if (subEntity == null)
                            {
                                continue;
                            }

                            // エンドを求める
                            firstEntity = null;
                            // Unlike the first pass, each sub-first head search here starts with a
                            // fresh visited set rather than the shared judgedEvens.
                            EntityKeySet judgedEvensFirstForSub = null;
                            GetFirstItemConectAll(subEntity.EntityKey, classification, ref judgedEvensFirstForSub, ref firstEntity, furtherItemKeys);
                            if (firstEntity != null)
                            {
                                var firstKey = firstEntity.EntityKey;
                                if (firstItemKeysFromSubFirst.Contains(firstKey) != true)
                                {
                                    var otEntityKey = firstEntity.EntityKey;
                                    firstItemKeysFromSubFirst.Add(otEntityKey);
                                }
                            }
                        }
                    }

                    result.AddRange(blockList);
                    blockList = null;
                }
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 指定した図形間の図形を抜き出して対象とする選択用図形のキーリスト返す。
        /// </summary>
        /// <param name="entity1">エンティティ１です。</param>
        /// <param name="entity2">エンティティ２です。</param>
        /// <param name="viewport">ビューポートです。</param>
        /// <returns>最小管配管ルート管図形までの管配管ルート管の図形です。</returns>
        private EntityKeys GetBetweenEntities(DbEntity entity1, DbEntity entity2, Viewport viewport)
        {
            // Both picks must be FacilityEntity objects; otherwise null is returned and the range
            // preview does nothing.
            FacilityEntity item1 = entity1 as FacilityEntity;
            FacilityEntity item2 = entity2 as FacilityEntity;

            if (item1 != null && item2 != null)
            {
                //管配管ルート図形としてキーを追加させたコレクションが最終的には必要になります。
                var resultItemKeys = new EntityKeys();
                // The list is built in route order: entity1's bend route IDs, entity1 itself, the
                // bend route IDs of each entity GetRouteBetween returns for the viewport, then
                // entity2's bend route IDs.
                var betweenItems = item1.GetRouteBetween(item2, viewport);

                var firstKeyList = item1.GetBendRouteIDs();
                foreach (var id in firstKeyList)
                {
                    var key = new EntityKey(id);
                    resultItemKeys.Add(key);
                }
                var startKey = item1.EntityKey;
                resultItemKeys.Add(startKey);

                foreach (var item in betweenItems)
                {
                    var keyList = ((FacilityEntity)item).GetBendRouteIDs();
                    foreach (var id in keyList)
                    {
                        var key = new EntityKey(id);
                        resultItemKeys.Add(key);
                    }
                }

                var endKeyList = item2.GetBendRouteIDs();
                foreach (var id in endKeyList)
                {
                    var key = new EntityKey(id);
                    resultItemKeys.Add(key);
                }

                GC.KeepAlive(this);
                return resultItemKeys;
            }

            return null;
        }

        /// <summary>
        /// 指定した図形間の図形を抜き出して拡張して、対象とする選択用図形のキーリスト返す。
        /// </summary>
        /// <param name="entity1">エンティティ１です。</param>
        /// <param name="entity2">エンティティ２です。</param>
        /// <param name="viewport">ビューポートです。</param>
        /// <returns>最小管配管ルート管図形までの管配管ルート管の図形です。</returns>
        private EntityKeys GetBetweenExpandEntities(
            DbEntity entity1, DbEntity entity2, Viewport viewport,
            NumberingClassification classification, Boolean isSeparate)
        {
            var betweenItemKeys = this.GetBetweenEntities(entity1, entity2, viewport);
            if (betweenItemKeys == null)
            {
                return null;
            }

            EntityKeys resultEntityKeyList = new EntityKeys();
            // Each key is widened to the entities of its numbering block; keys already present
            // from an earlier block are skipped, so the same block is not built twice.
            for (int index = 0; index < betweenItemKeys.Count; index++)
            {
                var key = betweenItemKeys[index];
                if (resultEntityKeyList.Contains(key))
                {
                    //既に同一の関係者になっているもの。
                    continue;
                }

                //指定ブロック
                NumberingBlock block = NumberingUtility.CreateNumberingBlock(
                    Database, key, classification, isSeparate);
                if (block == null)
                {
                    continue;
                }

                foreach (var numberingItem in block.GetSortedNumberingItems())
                {
                    resultEntityKeyList.AddRange(numberingItem.EntityKeySet);
                }
            }

            GC.KeepAlive(this);
            return resultEntityKeyList;
        }

        /// <summary>
        /// （親方向が無い場合が無視）検索する連続中の1つとして扱われた加工ブロック図形より
        /// （親方向が有る場合）（または空だったら何もしない）加工ブロックリストを使って、親図形を特定し、再帰的に
        /// 親方向から終端まで、加工ブロック図形を配列にして、終端加工ブロック図形のコレクションを返す処理。
        /// </summary>
        /// <param name="classification">[入力]分類</param>
        /// <param name="entity1">図形1</param>
        /// <returns>親方向から終端までの加工ブロックのリスト</returns>
        private List<NumberingBlock> GetNumberingBlockListFromParentToEnd(
            NumberingClassification classification, DbEntity entity1)
        {
            // secondKeyList collects sub-chain heads and is worked as a queue, and each call may
            // append further heads. judgedEvens is shared, so a block already collected is not
            // collected again, and sub-chain blocks follow the main chain's blocks in the result.
            EntityKeys secondKeyList = null;
            EntityKeySet judgedEvens = null;

            // 親方向から終端まで図形ブロックリストを作っておく
            var orderBlockList = this.SetNumberConnectionToLastEndFromEntityKey(
                classification, entity1.EntityKey, ref secondKeyList, ref judgedEvens);
            // The null check is needed because the first call leaves the list null when no head is
            // found for entity1.
            if (secondKeyList != null)
            {
                List<NumberingBlock> subOrderBlockList = new List<NumberingBlock>();
                if (secondKeyList.Count != 0)
                {
                    do
                    {
                        var targetKey = secondKeyList[0];
                        subOrderBlockList.AddRange(
                            this.SetNumberConnectionToLastEndFromEntityKey(
                                classification, targetKey, ref secondKeyList, ref judgedEvens));

                        secondKeyList.RemoveAt(0);
                    } while (secondKeyList.Count != 0);
                }

                if (subOrderBlockList.Count != 0)
                {
                    orderBlockList.AddRange(subOrderBlockList);
                }
            }

            GC.KeepAlive(this);
            return orderBlockList;
        }

        /// <summary>
        /// 指定した加工名が、ドキュメント内の加工情報を取得し、いずれかの加工ブロック情報に同一の加工名があった場合は
        /// 加工情報のある加工ブロックを返す。
        /// </summary>
        /// <param name="numberingName">加工名</param>
        /// <param name="block">加工ブロック</param>
        /// <param name="duplicateNumberingKey">重複している加工キー</param>
        /// <returns>重複しているかどうか</returns>
        private Boolean GetDuplicateNumberingKey(
            String numberingName, NumberingBlock block, out NumberingKey duplicateNumberingKey)
        {
            // The duplicate search rebuilds the dictionary of existing fabricate-named blocks on
            // every call, which walks every numbering entity in the document, and then looks only
            // at entries whose name equals numberingName.
            duplicateNumberingKey = null;
            Dictionary<NumberingKey, List<NumberingBlock>> existFabricateDic = this.NewestGetExistFabricateDic();

            foreach (var key in existFabricateDic.Keys)
            {
                if (numberingName != key.Name)
                {
                    continue;
                }

                NumberingBlock orderBlock = block;
                var fabricateBlockList = existFabricateDic[key];

                for (int index = 0; index < fabricateBlockList.Count; index++)
                {
                    var fabricateBlock = fabricateBlockList[index];
                    // For kinds other than RectDuct, both blocks are widened with
                    // GenerateExpandBlockForRouteDuplicate before they are compared.
                    if (this.commandKind != NumberingKind.RectDuct)
                    {
                        //被覆させないルート再計算
                        orderBlock = orderBlock.GenerateExpandBlockForRouteDuplicate(Database);
                        fabricateBlock = fabricateBlock.GenerateExpandBlockForRouteDuplicate(Database);
                    }

                    // A block is not a duplicate of itself, so an equal BlockKey is skipped. The
                    // comparison uses the Fabricate classification whatever classification is
                    // being numbered, and the first match wins.
                    if (orderBlock.BlockKey == fabricateBlock.BlockKey)
                    {
                        continue;
                    }
                    if (orderBlock.IsDuplicate(NumberingClassification.Fabricate, fabricateBlock))
                    {
                        duplicateNumberingKey = key;

                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 指定した加工名が、ドキュメント内の加工情報を取得し、いずれかの加工ブロック情報に同一の加工名があった場合は
        /// 加工情報のある加工ブロックを返す。
        /// </summary>
        /// <param name="numberingName">加工名</param>
        /// <param name="block">加工ブロック</param>
        /// <returns>重複している加工キー</returns>
        private NumberingKey GetDuplicateNumberingKey(String numberingName, NumberingBlock block)
        {
            NumberingKey result = null;
            // Convenience form that returns the matching key, or null when no duplicate block
            // exists.
            if (GetDuplicateNumberingKey(numberingName, block, out result) == true)
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// 選択対象を同一ブロックに拡張する処理です。
        /// </summary>
        /// <param name="classification">分類</param>
        /// <param name="selectEntityKey">選択対象エンティティのキー</param>
        private void ExpandSameBlockSelectEntityForOneSelect(NumberingClassification classification, EntityKey selectEntityKey)
        {
            // Builds the numbering block of the newest pick; when no block can be built the
            // selection is left as it was.
            Boolean isSeparateMode = (editModePanel.IsOverwrite()) ? false : true;

            // 指定ブロック
            NumberingBlock block = NumberingUtility.CreateNumberingBlock(
                Database, selectEntityKey, classification, isSeparateMode);
            if (block == null)
            {
                GC.KeepAlive(this);
                return;
            }

            //削除してから、選択
            int index = this.cmdSelectEntity.Count - 1;
            DbEntity entity = this.cmdSelectEntity[index].Entity;
            this.cmdSelectEntity.Remove(entity.ID);

            //まずは、指定ブロック内の図形を選択
            DbEntities newEntities = new DbEntities();
            foreach (var numberingItem in block.GetSortedNumberingItems())
            {
                foreach (var subItemKey in numberingItem.EntityKeySet)
                {
                    newEntities.Add(this.FindEntity(subItemKey));
                }
            }

            //選択済みのものも選択できるので、重複は削除。
            DbEntities removeEntities = new DbEntities();
            foreach (var selectedItem in this.cmdSelectEntity.Items)
            {
                if (newEntities.Contains(selectedItem.Entity.ID))
                {
                    removeEntities.Add(selectedItem.Entity);
                }
            }

            foreach (DbEntity removeEntity in removeEntities)
            {
                newEntities.Remove(removeEntity.ID);
            }

            //選択
            this.cmdSelectEntity.Add(newEntities);

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// ドキュメント中に存在する加工アイテムを取得する。
        /// </summary>
        /// <returns>存在する加工リスト辞書～＞ブロックリストのリスト</returns>
        private Dictionary<NumberingKey, List<NumberingBlock>> NewestGetExistFabricateDic()
        {
            // ユニークな図形同士、かつ対象の図形は、単位数値であること。
            Dictionary<NumberingKey, List<NumberingBlock>> result = new Dictionary<NumberingKey, List<NumberingBlock>>();

            // Only entities with a fabricate name count. Each gets a key from its fabricate name
            // and number, and only the first matching-kind entity per key builds a block
            // (Fabricate classification, no separate mode), so every list in the result holds one
            // block.
            foreach (IFabricateNumbering item in this.FindEntities(typeof(IFabricateNumbering)))
            {
                if (item.FabricateNumbering.ExistFabricateNumbering() == false)
                {
                    //加工名のないものが接続されていたら、対象にはしない。
                    continue;
                }

                NumberingKey fabricateKey = new NumberingKey(
                    item.FabricateNumbering.FabricateName, item.FabricateNumbering.FabricateNumber);
                {
                    DbEntity entity = (DbEntity)item;
                    if (this.IsNumberingKindTargetEntity(entity)
                        && result.ContainsKey(fabricateKey) == false)
                    {
                        EntityKey entityKey = entity.EntityKey;
                        //指定ブロック
                        NumberingBlock block = NumberingUtility.CreateNumberingBlock(
                    Database, entityKey, NumberingClassification.Fabricate, false);
                        if (block == null)
                        {
                            continue;
                        }

                        if (result.ContainsKey(fabricateKey))
                        {
                            //別のブロックで同一キーがあったら追加するだけ
                            result[fabricateKey].Add(block);
                        }
                        else
                        {
                            List<NumberingBlock> list = new List<NumberingBlock>();
                            list.Add(block);
                            result[fabricateKey] = list;
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 分岐、継ぎ目なしを考慮しての先端エンティティを特定する。
        /// </summary>
        /// <param name="key">比較する加工ブロック内の図形のキーです</param>
        /// <param name="classification">分類です</param>
        /// <param name="judgedEvensFirst">比較しない加工ブロック内の接続対象キーの集合です。</param>        
        /// <param name="entity">加工ブロック内の図形です。</param>
        /// <param name="jugedFirstItemKeys">比較しないキー</param>
        private void GetFirstItemConectAll(EntityKey key, NumberingClassification classification,
            ref EntityKeySet judgedEvensFirst, ref DbEntity entity, EntityKeys jugedFirstItemKeys)
        {
            // Walks from key's block toward the chain head and leaves the found entity in entity.
            // judgedEvensFirst records the owners already visited, so a loop in the connections
            // cannot recurse forever.
            if (judgedEvensFirst == null)
            {                
                judgedEvensFirst = new EntityKeySet();
            }

            Boolean isSeparateMode = (editModePanel.IsOverwrite()) ? false : true;
            var block = NumberingUtility.CreateNumberingBlock(Database, key, classification, isSeparateMode);
            if (block != null)
            {
                NumberingConnectInfo info = block.FirstConnectInfo;
                // When the block's first owner is in the exclusion list and the block has
                // sub-first connections, the search starts from the first sub-first connection
                // instead.
                if (jugedFirstItemKeys != null)
                {
                    EntityKey judgedTanAsEndKey = block.FirstConnectInfo.OwnerEntityKey;
                    if (jugedFirstItemKeys.Contains(judgedTanAsEndKey))
                    {
                        if (block.SubFirstConnectInfoCount != 0)
                        {
                            info = block.SubFirstConnectInfos[0];
                        }                        
                    }
                }

                if (!judgedEvensFirst.Contains(info.OwnerEntityKey))
                {
                    judgedEvensFirst.Add(info.OwnerEntityKey);

                    // In separate mode (no overwrite) an owner becomes the result only when it has
                    // no numbering of the classification, and the walk continues past it. A
                    // numbered owner stops the walk, leaving the last unnumbered owner (or null).
                    // For example, with X unnumbered and the next owner Y numbered, the result is
                    // X.
                    if (isSeparateMode)
                    {
                        DbEntity renewFirstEntity = this.FindEntity(info.OwnerEntityKey);
                        var ifabricateNumbering = renewFirstEntity as IFabricateNumbering;
                        if (ifabricateNumbering != null)
                        {
                            Boolean isNumbered;
                            switch (classification)
                            {
                                case NumberingClassification.Individual:
                                    isNumbered = ifabricateNumbering.FabricateNumbering.ExistIndividualNumbering();
                                    break;
                                case NumberingClassification.Fabricate:
                                    isNumbered = ifabricateNumbering.FabricateNumbering.ExistFabricateNumbering();
                                    break;
                                case NumberingClassification.Unit:
                                    isNumbered = ifabricateNumbering.FabricateNumbering.ExistUnitNumbering();
                                    break;
                                // Any other classification counts as already numbered, so the walk
                                // stops there.
                                default:
                                    isNumbered = true;
                                    break;
                            }

                            if (!isNumbered)
                            {
                                // 加工情報の無い図形なら、さらに先端方向を探す。
                                entity = renewFirstEntity;
                                DbEntity nextEntity = this.FindEntity(info.NextEntityKey);
                                if (nextEntity != null)
                                {
                                    var nextKey = info.NextEntityKey;
                                    if (!judgedEvensFirst.Contains(nextKey)
                                        && IsNumberingKindTargetEntity(nextEntity))
                                    {
                                        EntityKey ntItemKey = nextEntity.EntityKey;
                                        this.GetFirstItemConectAll(ntItemKey, classification,
                                            ref judgedEvensFirst, ref entity, jugedFirstItemKeys);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // With overwrite, existing numbering is ignored: each owner becomes the
                        // result and the walk continues while the next entity exists, has not been
                        // visited and matches the command kind.
                        DbEntity firstEntity = this.FindEntity(info.OwnerEntityKey);
                        entity = firstEntity;
                        DbEntity nextEntity = this.FindEntity(info.NextEntityKey);
                        if (nextEntity != null)
                        {
                            var nextKey = info.NextEntityKey;
                            if (!judgedEvensFirst.Contains(nextKey)
                                && IsNumberingKindTargetEntity(nextEntity))
                            {
                                EntityKey ntItemKey = nextEntity.EntityKey;
                                this.GetFirstItemConectAll(ntItemKey, classification, ref judgedEvensFirst, ref entity, jugedFirstItemKeys);
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// 継ぎ目なしを考慮しながら、再帰的に末端方向の図形キーを取得する処理です。
        /// </summary>
        /// <param name="entityKey">図形を特定するキーです。</param>
        /// <param name="classification">分類です。</param>
        /// <param name="blockList">判定済みの連続登録された加工ブロックリストです。</param>
        /// <param name="lastItemKeys">末端の配管加工図形です。</param>
        /// <param name="judgedEvens">判定済み配管加工リストです</param>
        private void GetBlockConnectionToLastItems(EntityKey entityKey, NumberingClassification classification,
            ref List<NumberingBlock> blockList, EntityKeys lastItemKeys, ref EntityKeySet judgedEvens)
        {
            // The lists are created on first use, so callers may pass null and receive the filled
            // lists back through ref.
            if (blockList == null)
            {
                blockList = new List<NumberingBlock>();
            }

            if (judgedEvens == null)
            {
                judgedEvens = new EntityKeySet();
            }

            // 指定ブロック
            Boolean isSeparateMode = (editModePanel.IsOverwrite()) ? false : true;
            NumberingBlock routeBlock = NumberingUtility.CreateNumberingBlock(
                Database, entityKey, classification, isSeparateMode);
            if (routeBlock != null)
            {
                // ブロック図形のタンキーにだけ末端判定をしているブロック図形は無視する。
                // 分岐、継ぎ目なしを考慮して図形を登録しているため
                foreach (var key in routeBlock.EntityKeySet)
                {
                    if (judgedEvens.Contains(key))
                    {
                        //既に連続している計算しないで抜ける
                        GC.KeepAlive(this);
                        return;
                    }
                    else
                    {
                        judgedEvens.Add(key);
                    }
                }

                blockList.Add(routeBlock);

                // Last connections from index 1 are branches: their next keys are queued in
                // lastItemKeys for the caller, while index 0 is the main continuation followed
                // recursively below.
                for (Int32 index = 1; index < routeBlock.LastConnectInfoCount; index++)
                {
                    NumberingConnectInfo info = routeBlock.LastConnectInfos[index];
                    if (info != null)
                    {
                        var nextEntityKey = info.NextEntityKey;
                        if (nextEntityKey.IsEmpty == false)
                        {
                            lastItemKeys.Add(nextEntityKey);
                        }
                    }
                }

                if (routeBlock.LastConnectInfos.Count != 0)
                {
                    NumberingConnectInfo info = routeBlock.LastConnectInfos[0];
                    if (info != null)
                    {
                        var nextEntityKey = info.NextEntityKey;
                        DbEntity nextEntity = this.FindEntity(nextEntityKey);
                        if (nextEntity != null)
                        {
                            var nextKey = nextEntity.EntityKey;
                            if (!judgedEvens.Contains(nextKey)
                                && IsNumberingKindTargetEntity(nextEntity))
                            {
                                // In separate mode the walk stops before an entity already
                                // numbered in the classification, so existing numbering splits a
                                // chain into separate runs; with overwrite the walk goes straight
                                // through.
                                if (isSeparateMode)
                                {
                                    var ifabricateNumbering = nextEntity as IFabricateNumbering;
                                    if (ifabricateNumbering != null)
                                    {
                                        switch (classification)
                                        {
                                            case NumberingClassification.Individual:
                                                if (ifabricateNumbering.FabricateNumbering.ExistIndividualNumbering())
                                                {
                                                    GC.KeepAlive(this);
                                                    return;
                                                }
                                                break;
                                            case NumberingClassification.Fabricate:
                                                if (ifabricateNumbering.FabricateNumbering.ExistFabricateNumbering())
                                                {
                                                    GC.KeepAlive(this);
                                                    return;
                                                }
                                                break;
                                            case NumberingClassification.Unit:
                                                if (ifabricateNumbering.FabricateNumbering.ExistUnitNumbering())
                                                {
                                                    GC.KeepAlive(this);
                                                    return;
                                                }
                                                break;
                                        }
                                    }
                                }

                                EntityKey ntItemKey = nextEntity.EntityKey;
                                this.GetBlockConnectionToLastItems(ntItemKey, classification, ref blockList, lastItemKeys, ref judgedEvens);
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// 配管加工図形に加工情報を登録する処理です。
        /// </summary>
        /// <param name="block">[入力]加工ブロック</param>
        /// <param name="classification">[入力]加工分類</param>
        /// <param name="numberingName">[入力]段取名</param>
        /// <param name="numberingNumber">[入力]通し番号</param>
        /// <param name="targetEntityKeyList">[入力]登録対象の図形一覧（null の場合は全部）</param>
        /// <param name="targetTreeCheckedEntities">[入力]対象の図形種類一覧</param>
        /// <param name="judgedEvens">判定済み配管加工リストです</param>
        /// <param name="isOverWrite">上書きするか</param>
        /// <returns>加工情報を登録した図形のキーです</returns>
        private EntityKeySet SetNumberingBlock(
                NumberingBlock block, NumberingClassification classification, String numberingName, Int32 numberingNumber
            , EntityKeys targetEntityKeyList, StringCollection targetTreeCheckedEntities
            , ref EntityKeySet judgedEvens, Boolean isOverWrite)
        {
            // Shared by reference across every block of one numbering pass, so each entity is
            // considered at most once per pass.
            if (judgedEvens == null)
            {
                judgedEvens = new EntityKeySet();
            }

            // 配管加工図形以外は処理しない。
            EntityKeySet judgedEntityKeys = new EntityKeySet();
            var numberingItems = block.GetSortedNumberingItems();
            for (int numberingItemIndex = 0; numberingItemIndex < numberingItems.Count; numberingItemIndex++)
            {
                var item = numberingItems[numberingItemIndex];

                //フレキ推奨ラインの太さには、管を使っているので、照らし合わせ用の管図形を持っておく。
                EntityKey refference = EntityKey.Empty;
                if (typeof(NumberingFlexPipeRouteItem).IsInstanceOfType(item)
                    || typeof(NumberingFlexSpiralDuctRouteItem).IsInstanceOfType(item))
                {
                    foreach (var routeKey in item.EntityKeySet)
                    {
                        var bandEntities = ((FacilityEntity)this.FindEntity(routeKey)).GetBendRouteEntities();
                        if (bandEntities != null)
                        {
                            double maxLength = -1;
                            foreach (var bandEntity in bandEntities)
                            {
                                if (bandEntity is Pipe)
                                {
                                    var center = ((Pipe)bandEntity).CenterLines_NoFake;
                                    if (maxLength < center.Length())
                                    {
                                        maxLength = center.Length();
                                        refference = ((DbEntity)bandEntity).EntityKey;
                                    }
                                }
                            }
                        }
                    }
                }

                // A key is marked as judged before the entity checks, so an entity filtered out
                // here is also not examined by later blocks in the same pass; a null target list
                // accepts every key.
                foreach (var key in item.EntityKeySet)
                {
                    if (judgedEvens.Contains(key))
                    {
                        continue;
                    }

                    if (targetEntityKeyList != null
                        && !targetEntityKeyList.Contains(key))
                    {
                        //対象外
                        continue;
                    }

                    judgedEvens.Add(key);

                    DbEntity entity = this.FindEntity(key);
                    if (entity == null)
                    {
                        continue;
                    }

                    if (!(entity is IFabricateNumbering))
                    {
                        continue;
                    }

                    // The entity type must be in the checked target list and the entity kind must
                    // match the command kind.
                    if (!targetTreeCheckedEntities.Contains(entity.EntityType)
                        || !IsNumberingKindTargetEntity(entity))
                    {
                        continue;
                    }

                    // 対象が加工情報を持っている場合、重複して情報登録しない。
                    IFabricateNumbering numberingEntity = (IFabricateNumbering)entity;
                    // A copy of the numbering info is edited and assigned back as a whole; without
                    // overwrite, only an empty name of the current classification is filled, and
                    // only entities actually written are returned.
                    FabricateNumberingInfo info = numberingEntity.FabricateNumbering.Clone();

                    switch (classification)
                    {
                        case NumberingClassification.Individual:
                            //単体
                            if (isOverWrite == true
                                || string.IsNullOrEmpty(info.IndividualName) == true)
                            {
                                info.IndividualName = numberingName;
                                info.IndividualNumber = numberingNumber;

                                judgedEntityKeys.Add(entity.EntityKey);
                            }
                            break;
                        case NumberingClassification.Fabricate:
                            //製作                            
                            if (isOverWrite == true
                                || string.IsNullOrEmpty(info.FabricateName) == true)
                            {
                                info.FabricateName = numberingName;
                                info.FabricateNumber = numberingNumber;

                                judgedEntityKeys.Add(entity.EntityKey);
                            }
                            break;
                        case NumberingClassification.Unit:
                            //単位
                            if (isOverWrite == true
                                || string.IsNullOrEmpty(info.UnitName) == true)
                            {
                                info.UnitName = numberingName;
                                info.UnitNumber = numberingNumber;

                                judgedEntityKeys.Add(entity.EntityKey);
                            }
                            break;
                    }

                    numberingEntity.FabricateNumbering = info;

                    RubberOfRouteText rubber = null;
                    // The entity's committed label is taken off the display while its numbering is
                    // being previewed; CancelUpdateRubberItems shows it again if the preview is
                    // discarded.
                    if (this.createdRubberItems.TryGetValue(
                        entity.EntityKey, out rubber))
                    {
                        // ユニークテキストの再作成
                        this.RemoveRubberItem(rubber);
                    }

                    // A label is built for a non-flex item, or for the flex route's reference
                    // pipe. Its text reads the numbering just assigned above, and a null result is
                    // still stored so that Enter can drop the stale committed label.
                    if (refference == EntityKey.Empty
                        || refference == entity.EntityKey)
                    {
                        rubber = this.CreateRubberItem(entity);
                        if (rubber != null)
                        {
                            this.AddRubberItem(rubber);
                        }
                        this.creatingRubberItems[entity.EntityKey] = rubber;
                    }

                    // Every examined entity joins the dummy selection, whether or not its
                    // numbering changed; the dummy selection is cleared at the next selection
                    // change and on commit.
                    this.AddDummySelectEntity(entity.ID);
                }
            }

            GC.KeepAlive(this);
            return judgedEntityKeys;
        }

        /// <summary>
        /// 対象ターゲットツリーのチェックを探す。
        /// </summary>
        /// <returns>対象ターゲットツリーのチェックリスト</returns>
        private StringCollection GetTargetTreeCheckeds()
        {
            StringCollection targetEntityClassNames;

            // The settings keys combine kind and classification. The per-node keys add the index
            // straight after the classification with no separator, for example
            // "….CheckNodes.Pipe.Fabricate0".
            String kind = this.commandKind.ToString();
            String classification = this.GetClassification().ToString();

            String configKeyCountNode = "Cmd.Drawing.NumberingCreateEditModePanelTargetDialog.CheckNodes.Count." + kind + "." + classification;
            if (Parameters.ContainsKey(configKeyCountNode))
            {
                Int32 count = Parameters.GetInt32(
                    "Cmd.Drawing.NumberingCreateEditModePanelTargetDialog.CheckNodes.Count." + kind + "." + classification, 0);
                // A stored count of 0 returns an empty list, which makes the create-mode filter
                // reject every entity.
                if (count == 0)
                {
                    GC.KeepAlive(this);
                    return new StringCollection();
                }

                targetEntityClassNames = new StringCollection();
                for (int index = 0; index < count; index++)
                {
                    String configKeyNode = "Cmd.Drawing.NumberingCreateEditModePanelTargetDialog.CheckNodes."
                        + kind + "." + classification + index.ToString();
                    String value = Parameters.GetString(configKeyNode, String.Empty);

                    // Empty node values are skipped, so the result may hold fewer names than the
                    // stored count.
                    if (string.IsNullOrEmpty(value) == false)
                    {
                        targetEntityClassNames.Add(value);
                    }
                }
            }
            else
            {
                // Without any stored count, every target type of the command kind is used.
                if (kind == "Pipe")
                {
                    targetEntityClassNames = NumberingCreateEditModePanelTargetDialog.GetPipeTargetAll();
                }
                else if (kind == "RectDuct")
                {
                    targetEntityClassNames = NumberingCreateEditModePanelTargetDialog.GetRectDuctTargetAll();
                }
                else
                {
                    targetEntityClassNames = NumberingCreateEditModePanelTargetDialog.GetSpiralDuctTargetAll();
                }
            }

            GC.KeepAlive(this);
            return targetEntityClassNames;
        }

        /// <summary>
        /// 指定したエンティティが、目的とする加工対象エンティティかを判定する。
        /// </summary>
        /// <param name="entity">判定対象</param>
        /// <returns>加工対象エンティティかどうか</returns>
        private Boolean IsNumberingKindTargetEntity(DbEntity entity)
        {
            // A non-facility entity is never a target; otherwise the kind reported by
            // NumberingUtility must equal the command kind.
            var facilityEntity = entity as FacilityEntity;
            if (facilityEntity == null)
            {
                return false;
            }

            NumberingKind kind = NumberingUtility.GetNumberingKind(facilityEntity);

            GC.KeepAlive(this);
            return (commandKind == kind) ? true : false;
        }

        /// <summary>
        /// 現在の作図モードを取得します。
        /// </summary>
        /// <returns>作図モードです。</returns>
        private NumberingClassification GetClassification()
        {
            if (this.commandKind == NumberingKind.RectDuct)
            {
                //矩形ダクトは、加工用通し番号しかない。
                return NumberingClassification.Fabricate;
            }

            // Any kind other than RectDuct follows the panel's classification radio, read live on
            // each call.
            NumberingClassification result = this.classificationPanel.Classification;

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 加工番号を設定するモードかどうかを返す。
        /// </summary>
        /// <returns>加工番号を設定するモードかどうか</returns>
        private Boolean IsCreateMode()
        {
            // Read live from the classification panel, so a mode switch affects the very next
            // selection, Enter or message update.
            var result = this.classificationPanel.IsNumeringMode;

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 削除する図形の選択時に呼ばれて、選択可能かどうかを決める処理。
        /// </summary>
        /// <param name="entity">図形</param>
        /// <returns>削除可能な図形かどうかです</returns>
        private Boolean OnSelectingEntityForDeleteMode(DbEntity entity)
        {
            // Only entities that already carry numbering of the current classification and match
            // the command kind can be picked for deletion; the target type list is not applied
            // here, unlike in create mode.
            if (!(entity is IFabricateNumbering))
            {
                // 配管加工図形ではない。
                return false;
            }

            FabricateNumberingInfo info = ((IFabricateNumbering)entity).FabricateNumbering;
            switch (GetClassification())
            {
                case NumberingClassification.Individual:
                    if (info.ExistIndividualNumbering() == false)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    break;
                case NumberingClassification.Fabricate:
                    if (info.ExistFabricateNumbering() == false)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    break;
                case NumberingClassification.Unit:
                    if (info.ExistUnitNumbering() == false)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    break;
            }
            return IsNumberingKindTargetEntity(entity);
        }

        /// <summary>
        /// 削除する図形の選択が変わったら、新しく追加された分の連続選択を選択結果に残す処理です。
        /// </summary>
        private void OnSelectChangedEntityForDelete()
        {
            // An empty selection or one that did not grow only stores the current count at the
            // end.
            if (this.deleteSelectEntity.Count != 0)
            {
                NumberingItem newItem = null;
                // Only a growth in the count is handled: the last added entity is grown to its
                // flex route. Otherwise the count is just stored.
                if (this.deleteSelectEntity.Count > this.prevCmdSelectEntityCount)
                {
                    // The count is stored before the selection is replaced, so the next change is
                    // compared against this count rather than the size after expansion.
                    this.prevCmdSelectEntityCount = this.deleteSelectEntity.Items.Count;
                    EntityKey key = this.deleteSelectEntity.Items[this.deleteSelectEntity.Count - 1].Entity.EntityKey;

                    newItem = NumberingItem.CreateItem(Database, key, GetClassification());
                    if (newItem != null)
                    {
                        // Only a flex pipe or flex spiral duct route item is widened: the picked
                        // entity is removed and every existing entity of the route is added. Other
                        // items are left as they were picked.
                        if (typeof(NumberingFlexPipeRouteItem).IsInstanceOfType(newItem)
                            || typeof(NumberingFlexSpiralDuctRouteItem).IsInstanceOfType(newItem))
                        {
                            DbEntities newEntities = new DbEntities();
                            foreach (var itemKey in newItem.EntityKeySet)
                            {
                                var entity = this.FindEntity(itemKey);
                                if (entity != null)
                                {
                                    newEntities.Add(entity);
                                }
                            }

                            if (newEntities.Count == 0)
                            {
                                GC.KeepAlive(this);
                                return;
                            }

                            // Ｓ＞Ｅの始点図形を削除して、新しく追加する（上のものだけ選択＋選択しようとした図形は選択しない）
                            this.deleteSelectEntity.Remove(key.EntityID);
                            this.deleteSelectEntity.Add(newEntities);

                            GC.KeepAlive(this);
                            return;
                        }
                    }

                    GC.KeepAlive(this);
                    return;
                }
            }

            this.prevCmdSelectEntityCount = this.deleteSelectEntity.Items.Count;
            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// 選択図形の加工情報を削除する処理です。
        /// </summary>
        private void DelelteNumbering()
        {
            // For each selected entity the current classification's name is cleared and its number
            // set to 0, through a copy assigned back as a whole.
            NumberingClassification classification = GetClassification();
            foreach (DbEntity entity in this.deleteSelectEntity.GetEntities())
            {
                IFabricateNumbering item = entity as IFabricateNumbering;
                if (item == null)
                {
                    continue;
                }

                FabricateNumberingInfo info = item.FabricateNumbering.Clone();

                switch (classification)
                {
                    case NumberingClassification.Individual:
                        //単体
                        info.IndividualName = String.Empty;
                        info.IndividualNumber = 0;
                        break;
                    case NumberingClassification.Fabricate:
                        //製作
                        info.FabricateName = String.Empty;
                        info.FabricateNumber = 0;
                        break;
                    case NumberingClassification.Unit:
                        //単位
                        info.UnitName = String.Empty;
                        info.UnitNumber = 0;
                        break;
                }

                item.FabricateNumbering = info;

                // Linked fabricate texts are deleted only when their format string refers to a
                // field of the cleared classification; Unit also covers the Prefab fields. For
                // example, clearing Fabricate keeps a text that only shows
                // "Fabricate.NumberingUnitName".
                List<UInt32> textIDList = ((FacilityEntity)entity).GetLinkedList();
                if (textIDList != null)
                {
                    foreach (var id in textIDList)
                    {
                        var routeInfomation = this.FindEntity(id) as RouteInfomationText;
                        if (routeInfomation != null
                            && routeInfomation.IsFabricateText())
                        {
                            var formatText = routeInfomation.StringFormat;
                            if (classification == NumberingClassification.Individual)
                            {
                                if (!formatText.Contains("Fabricate.NumberingIndividualName")
                                    && !formatText.Contains("Fabricate.NumberingIndividualNumber"))
                                {
                                    continue;
                                }
                            }
                            else if (classification == NumberingClassification.Fabricate)
                            {
                                if (!formatText.Contains("Fabricate.NumberingFabricateName")
                                    && !formatText.Contains("Fabricate.NumberingFabricateNumber"))
                                {
                                    continue;
                                }
                            }
                            else if (classification == NumberingClassification.Unit)
                            {
                                if (!formatText.Contains("Fabricate.NumberingUnitName")
                                    && !formatText.Contains("Fabricate.NumberingUnitNumber")
                                    && !formatText.Contains("Fabricate.NumberingPrefabName")
                                    && !formatText.Contains("Fabricate.NumberingPrefabNumber"))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                continue;
                            }

                            routeInfomation.Delete();
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// 加工名リストの更新する処理です。
        /// </summary>
        /// <param name="classification">分類</param>
        private void SetNumberdNames(NumberingClassification classification)
        {
            // Collects the distinct names of the classification across all numbering-capable
            // facility entities, without filtering by command kind, sorted with StringNameComparer
            // and pushed to both panels.
            List<String> names = new List<string>();

            foreach (DbEntity entity in this.FindEntities(typeof(FacilityEntity)))
            {
                FacilityEntity target = entity as FacilityEntity;
                if (target == null)
                {
                    continue;
                }

                if (!(target is IFabricateNumbering))
                {
                    continue;
                }

                EntityKey key = entity.EntityKey;
                NumberingKey numberingKey = NumberingUtility.GetNumberingKey(Database, key, classification);
                if (numberingKey == null)
                {
                    continue;
                }

                if (names.Contains(numberingKey.Name))
                {
                    continue;
                }

                names.Add(numberingKey.Name);
            }

            names.Sort(new StringNameComparer());
            this.numberPanel.SetNameList(names);
            this.contextPanel?.SetNumberingNameList(names);

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// 入力された加工名にいて、現在取得できうる、加工名が同一の通し番号をセットする。
        /// なにもない時は、１がセットされる。
        /// </summary>
        /// <param name="classification">分類</param>
        private void SetMaxNumeringNumber(NumberingClassification classification)
        {
            // Individual numbering leaves the panel number unchanged.
            if (classification == NumberingClassification.Individual)
            {
                //単体
                return;
            }

            // The next number is one more than the highest number among kind-matching entities
            // whose name equals the panel's current name, or 1 when there are none. For example,
            // with P-3, P-7 and Q-9 and the name P, it becomes 8.
            Int32 maxNumber = 0;
            String target = this.numberPanel.NumberingName;
            foreach (DbEntity entity in this.FindEntities(typeof(FacilityEntity)))
            {
                FacilityEntity mold = entity as FacilityEntity;
                if (mold == null)
                {
                    continue;
                }

                if (!(mold is IFabricateNumbering))
                {
                    continue;
                }

                if (!IsNumberingKindTargetEntity(entity))
                {
                    continue;
                }

                EntityKey key = entity.EntityKey;
                NumberingKey numberingKey = NumberingUtility.GetNumberingKey(Database, key, GetClassification());
                if (numberingKey == null)
                {
                    continue;
                }

                if (numberingKey.Name != target)
                {
                    continue;
                }

                if (numberingKey.Number <= maxNumber)
                {
                    continue;
                }
                maxNumber = numberingKey.Number;
            }

            this.numberPanel.NumberingNumber = maxNumber + 1;
            if (this.contextPanel != null)
            {
                this.contextPanel.NumberingNumber = this.numberPanel.NumberingNumber;
            }

            GC.KeepAlive(this);
            return;
        }

        #region コントロール

        /// <summary>
        /// コントロールの更新をします
        /// </summary>
        private void UpdateControl()
        {
            // The edit and number panels are usable only in create mode. Both receive the
            // classification, and the check boxes are then enabled per classification and select
            // mode.
            Boolean createMode = IsCreateMode();

            this.editModePanel.Enabled = createMode;
            this.numberPanel.Enabled = createMode;
            this.editModePanel.SetClassification(GetClassification());

            NumberingClassification classification = GetClassification();
            numberPanel.SetClassification(classification.ToString());

            // Individual disables both duplicate reuse and same-block selection; Unit disables
            // duplicate reuse only; Fabricate enables it. Same-block selection is off in System
            // select mode for both Unit and Fabricate.
            if (GetClassification() == NumberingClassification.Individual)
            {
                this.editModePanel.EnabledUseSameNumberForDuplicateCheckBox = false;
                this.editModePanel.EnabledSelectSameBlockCheckBox = false;
            }
            else if (GetClassification() == NumberingClassification.Unit)
            {
                this.editModePanel.EnabledUseSameNumberForDuplicateCheckBox = false;
                if (editModePanel.SelectMode == NumberingCreateEditModePanel.SelectModeType.System)
                {
                    //一括選択でも選択すると、過多になるのでやめた。
                    this.editModePanel.EnabledSelectSameBlockCheckBox = false;
                }
                else
                {
                    this.editModePanel.EnabledSelectSameBlockCheckBox = true;
                }
            }
            else
            {
                this.editModePanel.EnabledUseSameNumberForDuplicateCheckBox = true;
                if (editModePanel.SelectMode == NumberingCreateEditModePanel.SelectModeType.System)
                {
                    //一括選択でも選択すると、過多になるのでやめた。
                    this.editModePanel.EnabledSelectSameBlockCheckBox = false;
                }
                else
                {
                    this.editModePanel.EnabledSelectSameBlockCheckBox = true;
                }
            }

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// 操作対象エンティティ選択時表示する説明文字列を設定する。
        /// </summary>
        new private void SetOperationMessage()
        {
            // RectDuct uses the duct wording; pipe and spiral duct share the other wording.
            var kindWording = "菅";
            if (this.commandKind == NumberingKind.RectDuct)
            {
                kindWording = "ダクト";
            }

            // The message follows the live mode, so the mode-change handler calls this again after
            // a switch.
            if (this.IsCreateMode())
            {
                base.OperationMessage = string.Format("ナンバリングする{0}を選択します。", kindWording);
            }
            else
            {
                base.OperationMessage = string.Format("加工情報を削除する{0}を選択します。", kindWording);
            }

            GC.KeepAlive(this);
            return;
        }

        #endregion
        #region イベント

        /// <summary>
        /// 分類が変更された時の処理です
        /// </summary>
        /// <param name="sender">イベントを発生させたオブジェクトです。</param>
        /// <param name="args">イベントの情報です。</param>
        private void ProcessModePanel_ModeChanged(object sender, EventArgs args)
        {
            this.UpdateControl();
        }

        /// <summary>
        /// 分類が変更された時の処理です
        /// </summary>
        /// <param name="sender">イベントを発生させたオブジェクトです。</param>
        /// <param name="args">イベントの情報です。</param>
        private void ClassificationPanel_ModeChanged(object sender, EventArgs args)
        {
            // Switching between create and delete mode drops all selections and rebuilds labels;
            // ClearSelectEntity then makes the selection for the new mode active before the
            // controls and the message are updated.
            if (!isInitialize)
            {
                base.ClearDummySelectEntity();
                ClearSelectEntity();

                this.InitializeRubberItems();
                this.UpdateControl();

                // 操作メッセージを設定します。
                this.SetOperationMessage();
            }
        }

        /// <summary>
        /// ラジオボタン1が変更されたら呼ばれる処理です
        /// </summary>
        /// <param name="sender">イベントを発生させたオブジェクトです。</param>
        /// <param name="args">イベントの情報です。</param>
        private void ClassificationPanel_RadioChanged(object sender, EventArgs args)
        {
            // A classification change invalidates every preview and label, so everything is
            // rebuilt and the name list and next number are recomputed for the new classification.
            this.ClearDummySelectEntity();
            ClearSelectEntity();

            this.InitializeRubberItems();
            this.UpdateControl();

            this.SetNumberdNames(this.GetClassification());
            this.SetMaxNumeringNumber(this.GetClassification());
        }

        /// <summary>
        /// ラジオボタンが変更されたら呼ばれる処理です
        /// </summary>
        /// <param name="sender">イベントを発生させたオブジェクトです。</param>
        /// <param name="args">イベントの情報です。</param>
        private void EditModePanel_RadioButtonChanged(object sender, EventArgs args)
        {
            // A select mode change resets selections and labels as for a classification change.
            // AppendMode is then set false for Range mode and true for the other modes.
            this.ClearDummySelectEntity();
            ClearSelectEntity();

            this.InitializeRubberItems();
            this.UpdateControl();

            this.SetNumberdNames(this.GetClassification());
            this.SetMaxNumeringNumber(this.GetClassification());

            cmdSelectEntity.AppendMode = editModePanel.SelectMode == NumberingCreateEditModePanel.SelectModeType.Range ? false : true;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 対象ツリーが変更された時の処理です
        /// </summary>
        /// <param name="sender">イベントを発生させたオブジェクトです。</param>
        /// <param name="args">イベントの情報です。</param>
        private void EditModePanel_TagetEntityChanged(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// チェックが変更した時の処理です
        /// </summary>
        /// <param name="sender">イベントを発生させたオブジェクトです。</param>
        /// <param name="args">イベントの情報です。</param>
        private void EditModePanel_EditCheckedChanged(object sender, EventArgs args)
        {
            // An option change re-runs the selection handling, so the current selection is
            // renumbered with the new setting.
            if (!isInitialize)
            {
                this.OnSelectChangedEntity();
            }
        }

        /// <summary>
        /// 加工名変更された時の処理です
        /// </summary>
        /// <param name="sender">イベントを発生させたオブジェクトです。</param>
        /// <param name="args">イベントの情報です。</param>
        private void NumberPanel_NameChanged(object sender, EventArgs args)
        {
            // The context panel's name is kept in step with the number panel before the next
            // number is recomputed for the new name.
            if (this.contextPanel != null)
            {
                this.contextPanel.NumberingName = this.numberPanel.NumberingName;
            }

            Int32 initNumber = this.numberPanel.NumberingNumber;
            this.SetMaxNumeringNumber(this.GetClassification());
            // Selection handling re-runs here only when recomputing the next number left it
            // unchanged.
            if (!isInitialize && initNumber == this.numberPanel.NumberingNumber)
            {
                this.OnSelectChangedEntity();
            }
        }
        /// <summary>
        /// 加工番号が変更された時の処理です
        /// </summary>
        /// <param name="sender">イベントを発生させたオブジェクトです。</param>
        /// <param name="args">イベントの情報です。</param>
        private void NumberPanel_NumberChanged(object sender, EventArgs args)
        {
            // Outside initialisation, a new starting number renumbers the current selection at
            // once.
            if (!isInitialize)
            {
                this.OnSelectChangedEntity();
            }
        }

        #endregion
    }
}
