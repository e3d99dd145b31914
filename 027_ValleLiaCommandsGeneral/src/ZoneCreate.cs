/*
 * Builds a zone polygon from picked points, and can also add an attribute text linked to that zone
 * by a lead line. In Auto mode two diagonal corners make a rectangle. In Manual mode the picked
 * vertices are used as they are. The pointer events OnMovePoint, OnLeavePoint and
 * OnSelectChangedPoint rebuild a preview through SetEntity, which keeps reusing the fields entity
 * and attributeEntity. OnEnter, or the second Auto corner, then either commits with
 * FlushUpdateEntities or discards with CancelUpdateEntities, and afterwards resets the points and
 * those fields. Panel events discard the preview. SettingChanged also carries edited zone
 * categories and names over to existing zones and to the zone properties of entities. OnStart and
 * the handlers use the point item and panels that OnInitialize creates.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;

using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLiaApplication = ValleLia.Application;
using Message = ValleLia.Application.Message;
using Point = ValleLia.Math.Point;
using RouteInfomationText = ValleLia.Entities.Facility.RouteInfomationText;
using StringCollection = ValleLia.Tools.StringCollection;
using Viewport = ValleLia.Drawing.Viewport;
using Zone = ValleLia.Entities.General.Zone;
using ZoneSetting = ValleLia.Tools.ZoneSetting;

namespace ValleLia.Commands.General
{ 
    /// <summary>
    /// 属性ゾーン作成コマンドのクラス
    /// 属性ゾーンを作成します。
    /// </summary>
    public class ZoneCreate : Command
    {
        #region メンバフィールド
        /// <summary>
        /// 1点指示アイテム
        /// </summary>
        private SelectPoint selectPoint;

        /// <summary>
        /// 作成設定
        /// </summary>
        private ZoneCreatePanel panel;
        /// <summary>
        /// ゾーン設定
        /// </summary>
        private ZoneCreateSettingPanel settingPanel;
        /// <summary>
        /// 属性作成
        /// </summary>
        private SpaceAttributeCreatePanel attributePanel;

        /// <summary>
        /// 作成したゾーン
        /// </summary>
        private Zone entity;
        /// <summary>
        /// 作成した属性情報テキスト
        /// </summary>
        private RouteInfomationText attributeEntity;
        /// <summary>
        /// テキスト体裁設定
        /// </summary>
        private TextFormatSetting textFormatSetting = null;

        /// <summary>
        /// レイヤ初期選択キー
        /// </summary>
        private const string LayerInitialKey = @"ツール\ゾーン\";
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ZoneCreate()
        {
            this.DelayUpdateEntityTree = true;
        }

        #region 初期化
        /// <summary>
        /// コマンド初期化時のイベント
        /// </summary>
        /// <param name="cmd">コマンド語</param>
        /// <param name="args">コマンドライン引数</param>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Starts with an empty entity selection, because this command works only from picked
            // points.
            selectEntity.Clear();

            // 1点指示アイテム作成
            this.selectPoint = new SelectPoint();
            this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.SkipConflictCheck;

            // 各パネル作成
            this.panel = new ZoneCreatePanel(this.FloorHeightSetting);
            this.settingPanel = new ZoneCreateSettingPanel(this.ZoneSetting, this.Settings);
            // The attribute panel gets this command and the custom property names. A second,
            // separate instance of the same panel is built later for the context form.
            this.attributePanel = new SpaceAttributeCreatePanel(this, this.GetCustomPropertyNamesDic());
            this.attributePanel.SetDesigns(this.Colors, this.Widths, this.Patterns);
            // レイヤパネル更新
            this.AddLayerPanel(LayerPanelValueType.ManualCurrentOnly, LayerInitialKey);
            // デザインパネル更新
            this.AddDesignPanel(DesignPanelValueType.ColorPattern | DesignPanelValueType.Width | DesignPanelValueType.Pattern, false, true, true, true, false);
            // サブコマンドパネル追加
            this.AddPanel(this.panel);
            // 各パネル追加
            this.AddPanel(this.settingPanel);
            // Panels are added in this order: creation mode and floors, zone category and name,
            // then attribute text.
            this.AddPanel(this.attributePanel);

            // 各パネルイベントを登録
            this.panel.PanelChanged += new EventHandler(this.PanelChanged);
            // The setting panel has three handlers. SettingChanged receives the edited ZoneSetting
            // and applies it to the drawing, PanelChanged rebuilds the preview, and the button
            // click hands over zone usage before the settings page opens.
            this.settingPanel.SettingChanged += new ZoneCreateSettingPanel.ZoneSettingEventHandler(this.SettingChanged);
            this.settingPanel.PanelChanged += new EventHandler(this.SettingPanelChanged);
            this.settingPanel.SettingButton_Clicked += new EventHandler(this.SettingButton_Clicked);
            this.attributePanel.PanelChanged += new EventHandler(this.AttributePanelChanged);
            this.attributePanel.ButtonTextFormat_Clicked += new EventHandler(this.AttributeTextFormatButton_Clicked);

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 作成開始処理
        /// </summary>
        public override void OnStart()
        {
            // Makes the point item created in OnInitialize the active selection item, so OnStart
            // relies on OnInitialize having run first.
            this.SelectItem = this.selectPoint;
            this.SetOperationMessage();
            // Uses the same key that was passed to AddLayerPanel, so the initial layer choice and
            // the layer panel refer to the same setting.
            this.SetLayerInitial(LayerInitialKey);
        }
        /// <summary>
        /// コマンド終了処理
        /// </summary>
        public override void OnEnd()
        {
            // Drops any picked points that were never committed when the command ends.
            this.selectPoint.Clear();
            GC.KeepAlive(this);
        }
        #endregion

        #region イベント
        /// <summary>
        /// モード変更処理
        /// </summary>
        public override void OnModeChanged()
        {
        }
        /// <summary>
        /// 確定
        /// </summary>
        public override void OnEnter()
        {
            // In Auto mode the second corner already commits and clears the points in
            // OnSelectChangedPoint, so three or more points occur only in Manual mode. With fewer
            // points, Enter ends the command.
            if (this.selectPoint.Count >= 3)
            {
                // The floor with the lower height is the base floor. For example, Height1 = 0 and
                // Height2 = 3000 choose FloorName1, and equal heights also choose FloorName1.
                // SetEntity and OnSelectingPoint use the same rule.
                string floorName = (this.panel.Height1 <= this.panel.Height2) ? this.panel.FloorName1 : this.panel.FloorName2;
                // When the check returns nonzero, nothing is reset, so the picked points remain
                // and Enter can be pressed again once the layer or floor is corrected.
                if (this.CheckLayerIDAndFloor(floorName) == 0)
                {
                    // Rebuilds the zone from the picked points only, which drops the cursor vertex
                    // that OnMovePoint appended. SetEntity leaves entity null when the category or
                    // zone name is empty.
                    this.SetEntity(null);
                    var usedEntity = this.entity;
                    if (usedEntity != null)
                    {
                        // SetEntity removes near-duplicate points before setting vertices, so
                        // three picks close together can still yield fewer than three vertices.
                        if (usedEntity.VertexCount < 3)
                        {
                            Message.Error("3点未満のゾーンを作成することはできません。");
                            this.CancelUpdateEntities();
                        }
                        else if (this.entity.IsCrossArea())
                        {
                            this.CancelUpdateEntities();
                            Message.Error("他の辺と交差したゾーンを作成することはできません。");
                        }
                        else
                        {
                            // Commits the zone and, when it was created, its attribute text.
                            this.FlushUpdateEntities();
                        }
                    }
                    else
                    {
                        // Reached when SetEntity could not build a zone, for example because no
                        // category or zone name is set.
                        this.CancelUpdateEntities();
                        Message.Error("ゾーンを作成できませんでした。");
                    }
                    // Resets for the next zone. Nulling both fields makes the next SetEntity
                    // create new entities instead of changing the ones just committed.
                    this.selectPoint.Clear();
                    this.selectPoint.SetBasePoint();
                    this.entity = null;
                    this.attributeEntity = null;
                }
            }
            else
            {
                // 頂点指示数が3つ未満なので、コマンド終了
                this.CommandEnd();
                return;
            }
        }
        /// <summary>
        /// 確定のステータス判定
        /// </summary>
        /// <param name="status">コマンドステータス</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            // With no points picked, Enter is enabled and then ends the command through the else
            // branch of OnEnter.
            if (this.selectPoint.Count == 0)
            {
                status.Enabled = true;
            }
            // 頂点を指示して作成するモードの場合のみ、
            // 頂点指示する数が３以上の場合は「確定」も許可する
            else if (this.panel.Mode == ZoneCreatePanel.ZoneCreateMode.Manual && this.selectPoint.Count >= 3)
            {
                status.Enabled = true;
            }
            else
            {
                // In Auto mode Enter stays disabled after the first corner, because the second
                // corner finishes the rectangle by itself.
                status.Enabled = false;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 戻し
        /// </summary>
        public override void OnBack()
        {
            // FlushCount above zero means at least one update was committed, so Back undoes the
            // last one. With nothing committed, Back ends the command.
            if (this.FlushCount > 0)
            {
                this.Undo();

                // 1回目変更以降は、ゾーンルーム設定のみ事前入力できるようにする
                this.settingPanel.ZoneSetting = this.ZoneSetting;
            }
            else
            {
                this.CommandEnd();
            }
        }
        /// <summary>
        /// 戻しのステータス判定
        /// </summary>
        /// <param name="status">コマンドステータス</param>
        public override void OnBackStatus(CommandStatus status)
        {
            // Back is always enabled, because it either undoes or ends the command.
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コマンドコンテキストパネル
        /// </summary>
        /// <param name="contextForm"></param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // A new context panel is built on every showing. The creation panel wraps the existing
            // mode and setting panels.
            ContextPanel pnl = new ContextPanel();

            // ゾーン作成パネル
            ZoneCreateContextPanel createPanel = new ZoneCreateContextPanel(this.panel, this.settingPanel);
            pnl.AddControl(createPanel);

            // セパレータ
            pnl.AddSeparator();

            // 属性情報パネル
            SpaceAttributeCreatePanel attributePanel = new SpaceAttributeCreatePanel(this, this.GetCustomPropertyNamesDic());
            attributePanel.SetDesigns(this.Colors, this.Widths, this.Patterns);
            // The context copy of the attribute panel is a new instance that is initialized from
            // the command's own attribute panel.
            attributePanel.InitContextPanel(this.attributePanel);
            pnl.AddControl(attributePanel);

            // コンテキストに反映
            contextForm.Panel = pnl;
            GC.KeepAlive(this);
        }
        #endregion

        #region 指示処理
        /// <summary>
        /// 指示点を選択中の処理
        /// </summary>
        /// <param name="tempItem">作成途中の選択点情報アイテム</param>
        public override bool OnSelectingPoint(SelectedPoint tempItem)
        {
            // 作成しようとしているゾーンのレイヤIDと設定された基準階が適切かチェック
            string floorName = (this.panel.Height1 <= this.panel.Height2) ? this.panel.FloorName1 : this.panel.FloorName2;
            // Refuses every pick while the layer and floor check fails, so no vertex can be placed
            // on an unsuitable layer or floor.
            if (this.CheckLayerIDAndFloor(floorName) != 0)
            {
                return false;
            }

            // ゾーンはZ平面に平行な面上に作成するのが基本なので図形ごとに判定する
            Point normal = Point.ZVector;
            // Measures the angle between the pick normal and the Z axis. A picking plane parallel
            // to Z, as in a section view, gives about 90 degrees and is refused, while a plan view
            // gives 0 and is accepted.
            double angle = Point.Angle(tempItem.Normal, normal);
            if (Angle.IsNear(angle, 90.0))
            {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }
        /// <summary>
        /// 指示点選択開始時の処理
        /// </summary>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // A preview is built only after the first point is fixed. The cursor point becomes the
            // last vertex in Manual mode or the opposite corner in Auto mode.
            if (this.selectPoint.Count > 0)
            {
                this.SetEntity(tempItem);
            }
        }
        /// <summary>
        /// 指示点選択中止時の処理
        /// </summary>
        public override void OnLeavePoint()
        {
            // カーソルが画面を離れた場合は作成図形表示を消去しておく
            if (this.selectPoint.Count > 0)
            {
                // Rebuilds the preview from the fixed points only, so the cursor vertex disappears
                // while the pointer is outside the view.
                this.SetEntity(null);
            }
        }
        /// <summary>
        /// 重複しない点を選んだときの処理
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // When no points remain, any preview left by the cursor is discarded and the base
            // point is reset, so the next pick starts a new zone.
            if (this.selectPoint.Count == 0)
            {
                if (this.entity != null)
                {
                    // まだ１点もはんていしていないところにカーソルで点を置いていただけだったので、クリア
                    this.CancelUpdateEntities();
                    this.entity = null;
                    this.attributeEntity = null;
                }
                this.selectPoint.SetBasePoint();
            }
            else if (this.panel.Mode == ZoneCreatePanel.ZoneCreateMode.Auto)
            {
                // In Auto mode the second corner completes the rectangle and commits it without
                // Enter.
                if (this.selectPoint.Count >= 2)
                {
                    // 矩形作成する最終点が確定されたので、作成終了
                    this.SetEntity(null);
                    var usedEntity = this.entity;
                    if (usedEntity != null)
                    {
                        // A rectangle whose corners lie close together can collapse below three
                        // vertices after near points are removed.
                        if (usedEntity.VertexCount >= 3)
                        {
                            this.FlushUpdateEntities();
                        }
                        else
                        {
                            Message.Error("3点未満のゾーンを作成することはできません。");
                            this.CancelUpdateEntities();
                        }
                    }
                    else
                    {
                        Message.Error("ゾーンを作成できませんでした。");
                        this.CancelUpdateEntities();
                    }
                    // Clearing fields and points here means the next pick starts a new rectangle.
                    this.entity = null;
                    this.attributeEntity = null;
                    this.selectPoint.Clear();
                    this.selectPoint.SetBasePoint();
                }
                else if (this.selectPoint.Count >= 1)
                {
                    // 始点指示したので、以降の選択点はこの点を起点にしたベクトルにする
                    this.selectPoint.SetBasePoint(this.selectPoint[0].Point);
                }
            }
            else
            {
                // 点を指示したので、始点はその点にし、ここから先の方向のベクトルを取る
                this.SetEntity(null);
                // In Manual mode the base point moves to the last picked vertex, so the next
                // pick's direction is measured from it. After three picks the index is 2.
                int index = this.selectPoint.Count - 1;
                this.selectPoint.SetBasePoint(this.selectPoint[index].Point);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// オプションで設定された項目が変更されるごとに呼び出されるメソッド。
        /// ゾーン作成時に利用しているテキスト体裁設定の内容を最新の状態にする
        /// </summary>
        public override void OnOptionSettingsChanged()
        {
            // The attribute panel is null until OnInitialize has run, so the call is guarded.
            if (this.attributePanel != null)
            {
                this.attributePanel.OnOptionSettingsChanged();
            }
            GC.KeepAlive(this);
        }
        #endregion

        #region プライベートメソッド
        #region コマンドパネルイベント
        /// <summary>
        /// 作成モード変更時の処理
        /// </summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">イベント発生の引数</param>
        private void PanelChanged(object sender, EventArgs e)
        {
            // A mode change discards the preview and all picked points, because Auto and Manual
            // read the points differently. The message and angle pitch are then updated for the
            // new mode.
            this.CancelUpdateEntities();
            this.entity = null;
            this.attributeEntity = null;
            this.selectPoint.Clear();
            this.selectPoint.SetBasePoint();

            this.SetOperationMessage();

            if (!this.RepeatTemp())
            {
                this.SetEntity(null);
            }
        }

        /// <summary>
        /// ゾーン設定確定時の処理、ゾーン設定変更時に発生させています
        /// </summary>
        /// <param name="newSetting">新規ゾーン設定</param>
        private void SettingChanged(ZoneSetting newSetting)
        {
            // Discards the preview first, so FlushUpdateEntities at the end commits the setting
            // edits made here rather than an unfinished zone.
            this.CancelUpdateEntities();
            this.entity = null;
            this.attributeEntity = null;

            // ゾーン設定を更新し、保存しておく
            ZoneSetting setting = newSetting.Clone();
            setting.FromDataEdit();
            this.GetZoneSettingsEntity().Set(setting);

            // ゾーン設定の編集部分を取得
            Dictionary<string, ZoneCategoryEdit> dataEdits = newSetting.GetCategoryEditDictionary();
            // ゾーン図形を取得
            DbEntities zoneEntities = this.FindEntities(typeof(Zone));
            // Groups existing zones by category. For example, zones A/x, A/y and B/z give {A: [x,
            // y], B: [z]}.
            if (zoneEntities.Count > 0)
            {
                // カテゴリ設定から現在ゾーン図形で使っているものを探して、変更があれば更新する
                Dictionary<string, List<Zone>> zoneDic = new Dictionary<string, List<Zone>>();
                foreach (Zone zone in zoneEntities)
                {
                    List<Zone> zoneList;
                    if (zoneDic.ContainsKey(zone.ZoneCategory))
                    {
                        zoneList = zoneDic[zone.ZoneCategory];
                    }
                    else
                    {
                        zoneList = new List<Zone>();
                        zoneDic[zone.ZoneCategory] = zoneList;
                    }
                    zoneList.Add(zone);
                }

                foreach (string key in zoneDic.Keys)
                {
                    // The category has an edit record, so renamed or deleted names inside it are
                    // resolved through the editor.
                    if (dataEdits.ContainsKey(key))
                    {
                        // カテゴリが変更されたので、ゾーンを探す
                        ZoneCategoryEdit editor = dataEdits[key];
                        StringCollection newNames = editor.GetUsingNames();
                        foreach (Zone zone in zoneDic[key])
                        {
                            // A zone whose current category and name still resolve to a live data
                            // record is left unchanged. Only a missing or deleted record leads to
                            // renaming or deletion.
                            ZoneDataEdit data = newSetting.GetZoneData(zone.ZoneCategory, zone.ZoneName) as ZoneDataEdit;
                            if (data == null || data.Deleted)
                            {
                                // editor.Name is the category's name after editing, so a renamed
                                // category is carried over to the zone.
                                zone.SetZoneCategory(editor.Name);
                                // A name that is no longer in use is either deleted, which deletes
                                // the zone, or renamed, which gives the zone the new name.
                                if (newNames.Contains(zone.ZoneName) == false)
                                {
                                    if (editor.IsDeleted(zone.ZoneName))
                                    {
                                        // カテゴリ削除されたので、ゾーンも削除
                                        zone.Delete();
                                    }
                                    else
                                    {
                                        // ゾーン名が変更されたので、ゾーンの名前も変更
                                        zone.ZoneName = editor.GetNewName(zone.ZoneName);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // カテゴリがなくなったので、ゾーンを全件削除
                        foreach (Zone zone in zoneDic[key])
                        {
                            // The category has no edit record, so zones without a live data record
                            // are deleted.
                            ZoneDataEdit data = newSetting.GetZoneData(zone.ZoneCategory, zone.ZoneName) as ZoneDataEdit;
                            if (data == null || data.Deleted)
                            {
                                zone.Delete();
                            }
                        }
                    }
                }
            }

            // 属性情報に格納されたゾーン属性情報の存在確認
            // 存在しなくなったものが存在した場合は、属性情報を削除
            DbEntities removedEntities = this.FindEntities();
            // Every entity that has zone properties has renamed category keys and values
            // rewritten.
            foreach (var entity in removedEntities)
            {
                if (entity is Entity entity2 && entity2.EnableZoneProperty)
                {
                    var properties = entity2.GetZoneProperties();
                    if (properties == null)
                    {
                        continue;
                    }
                    foreach (string key in properties.Keys)
                    {
                        string newKey = null;
                        string newValue = null;
                        // GetNewName returns true and fills newKey and newValue when this key and
                        // value were renamed.
                        if (newSetting.GetNewName(key, properties[key], ref newKey, ref newValue))
                        {
                            // The old key is blanked before the new one is written. If newKey
                            // equals key, the second write restores the value.
                            entity2.set_ZoneProperty(key, string.Empty);
                            entity2.set_ZoneProperty(newKey, newValue);
                        }
                    }
                }
            }

            // A renamed check-mode category follows its new name.
            if (dataEdits != null && dataEdits.ContainsKey(this.CheckModeSetting.CheckZoneCategory))
            {
                // チェックモードで使用している選択中のゾーンカテゴリ名の存在確認
                var editor = dataEdits[this.CheckModeSetting.CheckZoneCategory];
                this.CheckModeSetting.CheckZoneCategory = editor.Name;
            }

            newSetting.FromDataEdit();
            // Runs over the same list of all entities that was found for the property rewrite.
            this.ClearInvalidZoneProperty(removedEntities);

            // チェックモードの設定
            string checkZoneCategory = this.CheckModeSetting.CheckZoneCategory;
            // If the check-mode category no longer exists, the first category in ZoneSetting is
            // chosen, or an empty name when there are no categories.
            if (this.ZoneSetting.Contains(checkZoneCategory) == false)
            {//現在選択されていたゾーンカテゴリが存在しない
                if (this.ZoneSetting.Count > 0)
                { // 現在選択されていたゾーンカテゴリは存在しないが
                  // 他のカテゴリが存在したため、表示順番が先頭のものを選択する
                    this.CheckModeSetting.CheckZoneCategory = this.ZoneSetting[0].Name;
                }
                else
                {// 現在選択されていたゾーンカテゴリは存在せず
                  // 他のカテゴリも存在しないため、ゾーンが存在しない状態
                    checkZoneCategory = "";
                    this.CheckModeSetting.CheckZoneCategory = checkZoneCategory;
                }
            }

            // Commits the zone edits, deletions and property rewrites together as one update.
            this.FlushUpdateEntities();
        }

        /// <summary>
        /// ゾーン設定変更時の処理
        /// </summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">イベント発生の引数</param>
        private void SettingPanelChanged(object sender, EventArgs e)
        {
            if (!this.RepeatTemp())
            {
                this.SetEntity(null);
            }
        }

        /// <summary>
        /// ゾーン設定ボタンクリック時の処理
        /// </summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">イベント発生の引数</param>
        private void SettingButton_Clicked(object sender, EventArgs e)
        {
            // ゾーン設定ページを開こうとしているのでその前に、利用状態をパネルに教えておく
            this.settingPanel.UsedDic = GetUsedZone();
        }

        /// <summary>
        /// 属性設定変更時の処理
        /// </summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">イベント発生の引数</param>
        private void AttributePanelChanged(object sender, EventArgs e)
        {
            // Both preview fields are dropped, so the next SetEntity creates new entities from the
            // changed attribute settings.
            this.CancelUpdateEntities();
            this.entity = null;
            this.attributeEntity = null;

            if (!this.RepeatTemp())
            {
                this.SetEntity(null);
            }
        }

        /// <summary>
        /// 属性設定の体裁変更ボタン押下時の処理
        /// </summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">イベント発生の引数</param>
        private void AttributeTextFormatButton_Clicked(object sender, EventArgs e)
        {
            ValleLia.Drawing.Layer currentLayer = this.Layers.FindLayer(this.GetLayerID());
            // Uses the current layer's pen color, or the layer panel default when the layer ID is
            // not found. The value is narrowed to short for the panel.
            int layerPenColor = (currentLayer != null) ? currentLayer.PenColor : this.LayerPanel.DefaultLayerPenColor;
            this.attributePanel.SetLayerDesign((short)layerPenColor, this.DesignPanel.LayerWidth, this.DesignPanel.LayerPattern);
            GC.KeepAlive(this);
        }
        #endregion

        /// <summary>
        /// 操作メッセージをセットする
        /// </summary>
        private void SetOperationMessage()
        {
            // Auto mode sets the angle pitch to the X and Y axes for the diagonal corners. Manual
            // mode sets the pitch string "15".
            if (this.panel.Mode == ZoneCreatePanel.ZoneCreateMode.Auto)
            {
                this.OperationMessage = "ゾーンの対角点になる位置を２ヶ所、指定します。平面から見た矩形の頂点を指定します。(断面ビューからの指定はできません)";
                string angle = "X,Y";
                this.selectPoint.Panel.AnglePitch = angle;
            }
            else
            {
                this.OperationMessage = "ゾーンの頂点を指定します。(断面ビューからの指定はできません)";
                string pitch = "15";
                this.selectPoint.Panel.AnglePitch = pitch;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 作成図形情報を設定する
        /// </summary>
        /// <param name="tempPoint">作成途中の選択点</param>
        private void SetEntity(SelectedPoint tempPoint)
        {
            PointArray points;

            // A preview needs a first point and a non-empty category and zone name. Otherwise the
            // else branch cancels any preview and leaves entity null, which callers treat as
            // failure.
            SelectedPoint p1 = this.selectPoint[0];
            if (p1 != null && string.IsNullOrEmpty(this.settingPanel.CategoryName) == false && string.IsNullOrEmpty(this.settingPanel.ZoneName) == false)
            {
                // ゾーン作成
                if (this.entity == null)
                {
                    // Created once per zone and then reused on every cursor move until it is
                    // committed or discarded.
                    this.entity = (Zone)this.CreateEntity(typeof(Zone));
                }

                // Display mode, layer, width, pattern and paint are reapplied on every call, so
                // panel changes reach the preview.
                this.entity.SetCommonMode(p1.Layout, p1.Viewport, ModelMode.Common);
                this.entity.LayerID = this.GetLayerID();
                this.entity.PenWidth = this.DesignPanel.Width;

                this.entity.PenPattern = this.DesignPanel.Pattern;
                this.entity.Paint = this.DesignPanel.Paint;

                // 属性情報
                this.entity.ZoneCategory = this.settingPanel.CategoryName;
                this.entity.ZoneName = this.settingPanel.ZoneName;

                if (this.panel.Mode == ZoneCreatePanel.ZoneCreateMode.Auto)
                {
                    // 対角の座標が２つ指示されているが
                    Point vector1;
                    // In Auto mode the opposite corner is the second pick when there is one,
                    // otherwise the cursor point. With neither, the method returns before setting
                    // any vertices.
                    SelectedPoint pPoint2 = (this.selectPoint.Count >= 2) ? this.selectPoint[1] : tempPoint;
                    if (pPoint2 == null)
                    {
                        GC.KeepAlive(this);
                        return;
                    }

                    // Builds the rectangle in the picking plane along the pick's vector and normal
                    // × vector. With vector X and normal Z, vector2 = Z × X = Y, so p1 at the
                    // origin and p2 at (4,3,0) give (0,0), (4,0), (4,3) and (0,3) when the
                    // components along X and Y are 4 and 3.
                    Point diff = (pPoint2.Point - p1.Point);
                    vector1 = pPoint2.Vector;
                    Point vector2 = Point.Cross(pPoint2.Normal, vector1);
                    points = new PointArray();
                    points.Add(p1.Point);
                    Point addVector = (vector1 * diff.ComponentsOfVector(vector1));
                    Point addVector2 = (vector2 * diff.ComponentsOfVector(vector2));
                    Point otherPoint = p1.Point + addVector;
                    Point otherPoint2 = p1.Point + addVector2;
                    points.Add(otherPoint);
                    points.Add(pPoint2.Point);
                    points.Add(otherPoint2);
                }
                else
                {
                    // 指定された指示点をそのままセットする。
                    points = this.selectPoint.GetPoints();
                    // Manual mode uses the picked vertices and appends the cursor point when there
                    // is one.
                    if (tempPoint != null)
                    {
                        points.Add(tempPoint.Point);
                    }
                }
                // PointArrayの近接する点を削除
                points.RemoveNearPoint(true);

                // The lower height supplies the base floor name, floor height and height, and the
                // depth is the gap between the heights. For example, 3000 and 0 give FloorName2,
                // height 0 and depth 3000.
                if (this.panel.Height1 <= this.panel.Height2)
                {
                    this.entity.BaseFloorName = this.panel.FloorName1;
                    this.entity.FloorHeight = this.panel.Height1;
                    this.entity.Height = this.panel.Height1;
                }
                else
                {
                    this.entity.BaseFloorName = this.panel.FloorName2;
                    this.entity.FloorHeight = this.panel.Height2;
                    this.entity.Height = this.panel.Height2;
                }

                double zoneDepth = System.Math.Abs(this.panel.Height1 - this.panel.Height2);
                this.entity.Depth = zoneDepth;

                this.entity.SetPoints(points);

                // The attribute text is built only after SetPoints, because CreateSpaceAttribute
                // reads the zone's base point and route-information base point.
                if (this.attributePanel.IsCreateSpaceAttribute)
                {
                    this.CreateSpaceAttribute();
                }
            }
            else
            {
                // Without a first point, category or zone name, the preview is cancelled and the
                // zone field is cleared.
                this.CancelUpdateEntities();
                this.entity = null;
            }
        }

        /// <summary>
        /// 属性情報作成
        /// </summary>
        private void CreateSpaceAttribute()
        {
            // Created once and then updated in place on each rebuild, like the zone.
            if (this.attributeEntity == null)
            {
                this.attributeEntity = (RouteInfomationText)this.CreateEntity(typeof(RouteInfomationText));
            }

            // テキスト体裁設定
            TextFormatSetting setting = this.attributePanel.TextFormatSetting;

            // テキスト修飾設定
            TextDecorationSetting decoration = this.attributePanel.TextDecorationSetting;

            // A ViewType of "Common" or "CommonTopPlane" selects that mode. Any other value keeps
            // ThreeD.
            ModelMode mode = ModelMode.ThreeD;
            if (decoration.ViewType == @"Common")
            {
                mode = ModelMode.Common;
            }
            else if (decoration.ViewType == @"CommonTopPlane")
            {
                mode = ModelMode.CommonTopPlane;
            }
            this.attributeEntity.SetCommonMode(null, this.CurrentViewport, mode);

            this.attributeEntity.AutoResizeOfOffset = false;

            // A negative panel scale means the scale is taken from the view, as the reciprocal of
            // the current viewport's TransformScale. For example, 0.01 gives 100. The owner
            // drawing surface is tried next and 1 is the last fallback. A zero scale is skipped in
            // each case.
            if (this.attributePanel.StandardScale < 0)
            {
                if (this.CurrentViewport != null && this.CurrentViewport.TransformScale != 0)
                {
                    double standardScale = 1 / this.CurrentViewport.TransformScale;
                    this.attributeEntity.StandardScale = standardScale;
                }
                else if (this.attributeEntity.OwnerDrawingSurface != null && this.attributeEntity.OwnerDrawingSurface.TransformScale != 0)
                {
                    double standardScale = 1 / this.attributeEntity.OwnerDrawingSurface.TransformScale;
                    this.attributeEntity.StandardScale = standardScale;
                }
                else
                {
                    this.attributeEntity.StandardScale = 1;
                }
            }
            else
            {
                this.attributeEntity.StandardScale = this.attributePanel.StandardScale;
            }
            this.attributeEntity.FontName = setting.FamilyName;
            this.attributeEntity.Bold = setting.Bold;
            this.attributeEntity.Italic = setting.Italic;
            this.attributeEntity.Lateral = false;
            this.attributeEntity.Size = setting.TextSize;
            this.attributeEntity.FontRatio = setting.Magnification;
            this.attributeEntity.CharVacancy = setting.Space;
            this.attributeEntity.LineVacancy = setting.LineSpace;
            this.attributeEntity.HorizontalMargin = setting.LeftRightMargin;

            this.attributeEntity.VerticalMargin = setting.TopBottomMargin;

            this.attributeEntity.TextType = ValleLia.Primitives.Text.DrawingType.First;

            this.attributeEntity.Decoration = StringConvert.ToEnum<ValleLia.Primitives.Text.DecorationType>(decoration.DecorationType);

            this.attributeEntity.DecorationSize = decoration.DecorationSize;

            this.attributeEntity.Background = this.attributePanel.IsClearBackGround;

            this.attributeEntity.OriginFormat = this.attributePanel.StringFormat;

            this.attributeEntity.HaveLine = false;
            this.attributeEntity.ArrowType = ValleLia.Drawing.EdgeMark.Type.FillTriangle;
            this.attributeEntity.ArrowL = 3;
            this.attributeEntity.ArrowW = 2;
            this.attributeEntity.ArrowD = 1.5F;
            this.attributeEntity.DuctLead = RouteInfomationText.DuctLeadType.Both;

            this.attributeEntity.Placement = ValleLia.Drawing.Text.Alignment.LeftTop;
            // With the layer chosen by hand, the text goes on the current layer. Otherwise it uses
            // the zone's layer.
            if (this.LayerPanel.ManualChecked)
            {
                this.attributeEntity.LayerID = this.GetLayerID();
            }
            else
            {
                this.attributeEntity.LayerID = this.entity.LayerID;
            }
            this.attributeEntity.PenColor = decoration.Color;
            this.attributeEntity.PenWidth = decoration.Width;
            this.attributeEntity.PenPattern = decoration.PenPattern;
            this.attributeEntity.Tentative = decoration.IsTentative;

            this.attributeEntity.BaseAlignment = ValleLia.Drawing.Text.Alignment.Center;
            this.attributeEntity.BaseAlignmentManualed = false;

            // The text is placed at the zone's base point, with a Z normal, an X direction and
            // zero offset.
            Point insertPosition = this.entity.BasePoint;

            this.attributeEntity.BasePoint = insertPosition;

            Point normal = Point.ZVector;
            this.attributeEntity.Normal = normal;

            Point vector = Point.XVector;
            this.attributeEntity.Vector = vector;

            // ベース点位置取得
            Point movePosition = this.entity.GetRouteInfomationBasePoint(false);

            Point offset = Point.Empty;
            this.attributeEntity.Offset = offset;

            // The lead line points at the zone's route-information base point and is linked to the
            // zone by its ExternalID and ID.
            this.attributeEntity.AddLeadLineEntity(this.entity.ExternalID, this.entity.ID, movePosition);
            this.attributeEntity.BaseAngleMode = RouteInfomationText.BaseAngleModeType.Direction;

            this.attributeEntity.TextPositionLocked = decoration.IsFixPos;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 使用中のゾーンカテゴリとゾーン名一覧を辞書型で取得
        /// </summary>
        /// <returns>ゾーンカテゴリ：ゾーンの配列 の辞書</returns>
        private Dictionary<string, HashSet<string>> GetUsedZone()
        {
            // Maps each category to the set of zone names used in it, so duplicates collapse. Two
            // zones A/x give {A: {x}}, and a drawing with no zones gives an empty dictionary.
            Dictionary<string, HashSet<string>> dic = new Dictionary<string, HashSet<string>>();

            DbEntities zoneEntities = this.FindEntities(typeof(Zone));
            foreach (Zone zone in zoneEntities)
            {
                if (!dic.ContainsKey(zone.ZoneCategory))
                {
                    dic[zone.ZoneCategory] = new HashSet<string>();
                }
                dic[zone.ZoneCategory].Add(zone.ZoneName);
            }
            GC.KeepAlive(this);
            return dic;
        }
        #endregion
    }
}
