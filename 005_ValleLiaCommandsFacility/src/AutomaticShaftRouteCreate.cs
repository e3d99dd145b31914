/*
 * Draws vertical shaft pipe and duct runs in bulk from selected flow entries of a setting stored
 * in the drawing, then ends. When the command starts, the stored setting entity is loaded (or
 * created), normalized and saved. A database copy and an editable working clone are kept; the list
 * panel shares the working clone. Changing the flow selection draws temporary cylinder and sphere
 * previews that blink; each redraw, dialog opening or command end first removes them with Undo.
 * The start button or Enter builds one Container per vertical item and joins horizontal items onto
 * those containers, tags every part with the flow name as a custom text property, flushes, reports
 * and ends. The settings dialog can hand control back to the drawing to view trajectories, make
 * rooms blink, or pick a room for a shaft with the dropper.
 */
using static ValleLia.Application;
using ValleLia.Commands.Drawing;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;
using Zone = ValleLia.Entities.General.Zone;

namespace ValleLia.Commands.Facility {
    /// <summary>
    /// 竪系統一括作図
    /// </summary>
    public class AutomaticShaftRouteCreate : Command {
        /// <summary>
        /// List panel whose SelectedFlowIndexs drive previews and creation; its
        /// AutomaticShaftRouteCreateSetting is kept pointing at the working copy so the panel and
        /// this command read the same object.
        /// </summary>
        AutomaticShaftRouteCreatePanel createPanel;
        AutomaticShaftRouteCreateSettingPanel createSettingPanel;
        /// <summary>
        /// Preview entities made by CreateFlowTrajectories. Non-null means previews sit in the
        /// pending update, so callers clear blinking, call Undo and set this back to null before
        /// drawing again or ending.
        /// </summary>
        DbEntities trajectoryEntities;
        /// <summary>
        /// Default means the list panel is in use; any other mode means the dialog handed control
        /// to the drawing, and Esc or Back lead back to the dialog rather than ending.
        /// </summary>
        CommandModes commandMode;
        /// <summary>
        /// Copy matching what was last written to the setting entity; ShowDialog compares the
        /// dialog result with it to decide whether anything must be persisted.
        /// </summary>
        ValleLia.Tools.AutomaticShaftRouteCreateSetting databaseAutomaticShaftRouteCreateSetting;
        /// <summary>
        /// Working copy that previews and creation read; dialog Abort and Retry overwrite it
        /// without persisting, so unsaved edits still affect what is drawn.
        /// </summary>
        ValleLia.Tools.AutomaticShaftRouteCreateSetting automaticShaftRouteCreateSetting;
        /// <summary>
        /// Flow selection held while the dialog is away for a view or dropper mode; ShowDialog
        /// hands it back to the next dialog once and then resets it to null.
        /// </summary>
        List<int> reRelectedFlowIndexs;
        /// <summary>
        /// Shaft name and floor name selected in the dialog before the dropper was used, handed
        /// back to the next dialog once so the same row is selected again.
        /// </summary>
        Tuple<string, string> reSelectedShaftNameAndFloorName;
        /// <summary>
        /// Single-select picker used only in Dropper mode, when it is assigned to SelectItem;
        /// external items are allowed and are read separately in OnSelectChangedEntity.
        /// </summary>
        SelectEntity spuitSelectEntity;
        /// <summary>
        /// Shaft name and floor name joined by the '\x1f' separator, set when the dialog returns
        /// Retry; an empty or null value makes OnSelectingEntity reject every entity.
        /// </summary>
        string spuitedKey = null;


        /// <summary>
        /// 一括作図の竪管のダクトのバンププレートのグループ分けの固有IDの指定
        /// </summary>
        private string ductBumpHopperFolderID = "GUID\\2-02-01-01-001\\109";

        /// <summary>
        /// Default is the panel state; FlowTrajectoryView and RoomView show previews or blinking
        /// rooms; Dropper waits for a room pick that is then assigned to a shaft.
        /// </summary>
        private enum CommandModes {
            Default,
            FlowTrajectoryView,
            RoomView,
            Dropper,
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AutomaticShaftRouteCreate() : base() {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="cmd">コマンド履歴</param>
        /// <param name="args">引数</param>
        /// <param name="selectEntity">この関数を呼び出す前に行なわれた選択作業で取得した図形。</param>
        /// <returns>初期化の成否を返す</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
            //一覧パネル初期化
            createPanel = new AutomaticShaftRouteCreatePanel(Document);
            // The start button and a change of flow selection are the two panel events that create
            // entities: real containers and previews respectively.
            createPanel.ShaftCreateButtonClick += OnCreateShaftButtonClick;
            createPanel.SelectFlowChanged += OnSelectFlowChanged;
            AddPanel(createPanel, 20);

            //設定パネル初期化
            createSettingPanel = new AutomaticShaftRouteCreateSettingPanel();
            // The setting button only reopens the dialog; all setting changes come back through
            // ShowDialog's result handling.
            createSettingPanel.SettingButtonClick += OnSettingButtonClick;
            AddPanel(createSettingPanel, 20);

            // The picker is built once per command run and reused each time the dialog returns
            // Retry; OnSelectChangedEntity clears it after every pick.
            spuitSelectEntity = new SelectEntity() {
                EnabledSelectExternal = true,
            };
            spuitSelectEntity.SetSingleSelect();
            // The dropper cursor is shown only while spuitSelectEntity is the active SelectItem.
            spuitSelectEntity.CursorName = "Dropper";

            return true;
        }

        /// <summary>
        /// 開始処理
        /// </summary>
        public override void OnStart() {
            // Discards pending entity updates and reloads the stored setting, so every run starts
            // from the persisted state; the selection starts empty so no preview is drawn until
            // the user picks flows.
            CancelUpdatePanel();
            createPanel.SelectedFlowIndexs = new List<int>();
            this.OperationMessage = "[開始する]ボタンを押して､対象の竪系統のフロー線を基に､図面上に竪管を一括作図します。";
        }


        /// <summary>
        /// 終了する直前の処理
        /// </summary>
        public override void OnEnd() {
            // RoomView leaves room entities blinking and previews leave preview entities blinking,
            // so either case needs the blink list cleared before the command closes.
            if(commandMode == CommandModes.RoomView || trajectoryEntities != null) {
                ((ValleLia.Drawing.Document)Document).ClearBlinkEntities();
            }
            // Previews were only flushed as a pending update, so Undo removes them and nothing
            // temporary stays in the drawing after the command ends.
            if(trajectoryEntities != null) {
                Undo();
            }
        }

        /// <summary>
        /// Escキーによる終了を許可するかどうか
        /// </summary>
        /// <returns>Escキーによる終了を許可するかどうか</returns>
        public override bool OnCancel() {
            // Outside Default mode Esc returns to the dialog instead of ending; an active dropper
            // pick is abandoned first and its key cleared so later selections are rejected.
            if(commandMode != CommandModes.Default) {
                if(SelectItem == spuitSelectEntity) {
                    SelectItem = null;
                    spuitedKey = null;
                }
                ShowDialog();
                // Returning false keeps the command alive because the dialog has just been
                // reopened.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Enterキーが押された時
        /// </summary>
        public override void OnEnter() {
            // Runs the same creation path as the start button; the handler ignores its EventArgs,
            // so passing null is accepted.
            OnCreateShaftButtonClick(this, null);
        }

        /// <summary>
        /// OnEnterメソッドの実行可否の取得
        /// </summary>
        /// <param name="status">コマンド情報</param>
        public override void OnEnterStatus(CommandStatus status) {
            // Enter is blocked while the drawing is in a view or dropper mode; in Default it is
            // enabled only when at least one flow index is selected, for example zero selected
            // disables it.
            if(commandMode != CommandModes.Default) {
                status.Enabled = false;
            } else {
                byte findFloorNameIndex; if(createPanel.SelectedFlowIndexs.Count == 0) { findFloorNameIndex = 0; } else { findFloorNameIndex = 1; }
                status.Enabled = (findFloorNameIndex != 0);
            }
        }

        /// <summary>
        /// 戻るボタンが押された時の処理
        /// </summary>
        public override void OnBack() {
            // Back steps out one level: from the dropper or any view mode to the dialog, and from
            // the panel state it ends the command.
            if(SelectItem == spuitSelectEntity) {
                SelectItem = null;
                ShowDialog();
            } else if(commandMode != CommandModes.Default) {
                ShowDialog();
            } else {
                CommandEnd();
            }
        }

        /// <summary>
        /// 戻るメソッドの実行可否の取得
        /// </summary>
        /// <param name="status">コマンド情報</param>
        public override void OnBackStatus(CommandStatus status) {
            // Back always has a valid target, so it is never disabled.
            status.Enabled = true;
        }

        /// <summary>
        /// 選択中の図形になった時
        /// </summary>
        /// <param name="entity">図形</param>
        /// <returns>true:選択中の図形にする false:選択中の図形にしない</returns>
        public override bool OnSelectingEntity(DbEntity entity) {
            // Filters dropper candidates: only room zones on the floor in spuitedKey pass. For a
            // key built from "シャフト1" and "3F", a room whose BaseFloorName is "2F" is rejected.
            if(string.IsNullOrEmpty(spuitedKey)) {
                return false;
            }
            //ゾーン図形でなければ、何もしない。
            if(!typeof(Zone).IsInstanceOfType(entity)) {
                return false;
            }
            Zone zone = (Zone)entity;
            //ルーム図形でなければ、何もしない。
            if(!zone.IsRoom) {
                return false;
            }
            // Index 1 of the split key is the floor name; index 0 is the shaft name used later in
            // OnSelectChangedEntity.
            string floorName = spuitedKey.Split('\x1f')[1];
            //フロアが違えば、何もしない。
            if(zone.BaseFloorName != floorName) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 選択図形が変更されている時に1度呼び出される
        /// </summary>
        public override void OnSelectChangedEntity() {
            // With nothing picked the dialog simply reopens; otherwise the first picked zone,
            // local before external, is assigned as the shaft's room on that floor.
            if(spuitSelectEntity.TotalCount == 0) {
                //何もしない。
            } else {
                // The casts to Zone rely on OnSelectingEntity having let through only Zone rooms.
                Zone zone = null;
                if(spuitSelectEntity.Count != 0) {
                    zone = (Zone)spuitSelectEntity.Items[0].Entity;
                } else if(spuitSelectEntity.ExternalCount != 0) {
                    zone = (Zone)spuitSelectEntity.ExternalItems[0].Entity;
                }

                string[] keys = spuitedKey.Split('\x1f');
                // Only the first shaft item whose Name equals the key's shaft name receives the
                // room; with no match the setting is left unchanged.
                foreach(var item in automaticShaftRouteCreateSetting.ShaftItemList) {
                    if(item.Name == keys[0]) {
                        EntityKey entityKey = zone.EntityKey;
                        item.SetRoom(keys[1], entityKey);
                        break;
                    }
                }

                // Dropping the picker from SelectItem ends Dropper selection before the dialog
                // reopens; clearing it lets the next Retry start with an empty pick.
                this.SelectItem = null;

                spuitSelectEntity.Clear();
            }
            // ShowDialog resets commandMode to Default and reopens the dialog with the remembered
            // selections.
            this.ShowDialog();
        }


        /// <summary>
        /// 竪系統の経路線を作成する
        /// </summary>
        /// <param name="selectedFlowIndexs">選択内容</param>
        private void CreateFlowTrajectories(List<int> selectedFlowIndexs) {

            var setting = automaticShaftRouteCreateSetting;
            // Turns the chosen flow indices into flow items, builds a table of room cells, and
            // derives vertical items from the topmost floor depth and each floor's horizontal draw
            // height.
            var flowItems = AutomaticShaftRouteCreateUtils.CreateFlowItems(Document, setting, selectedFlowIndexs);

            var setting_ = automaticShaftRouteCreateSetting;
            var cellTable = AutomaticShaftRouteCreateUtils.CreateRoomCellTable(Document, setting_);


            var setting__ = automaticShaftRouteCreateSetting;
            double depth = automaticShaftRouteCreateSetting.DepthOfToppestFloor;
            var shaftRouteCreateItems = AutomaticShaftRouteCreateUtils.CreateShaftRouteCreateItems(Document, cellTable, flowItems, depth, setting__.HorizonDrawHeightOfFloorNames);
            foreach(var shaftRouteCreateItem in shaftRouteCreateItems) {
                // Pen colour resolution: the flow's own colour unless it is 0, then the layer's
                // colour, and 1 when that is also 0 or the layer is missing. Flow 0 with layer 7
                // gives 7; flow 0 with layer 0 gives 1.
                short penColor = shaftRouteCreateItem.FlowAttribute.PenColor;
                if(penColor == 0) {
                    var layer = Layers.FindLayer(shaftRouteCreateItem.FlowAttribute.LayerID);
                    if(layer != null) {
                        penColor = layer.PenColor;
                        if(penColor == 0) {
                            penColor = (short)1; //PenColor=0の時は常に1が表示される
                        }
                    } else {
                        penColor = (short)1; //Layer=Nullの時は常に1が表示される
                    }
                } else {
                    //何もしない。
                }
                // Created lazily, so it stays null when neither item list yields anything and
                // callers then skip Undo.
                if(trajectoryEntities == null) {
                    trajectoryEntities = new DbEntities();
                }
                //頂部
                {
                    // A vertical preview runs from LowerBasePoint straight up by ShaftLength along
                    // Z: a base at z 0 with length 3000 ends at z 3000. A radius 50 cylinder joins
                    // them with a sphere at each end.
                    var pS = ValleLia.Math.Point.ZVector * shaftRouteCreateItem.ShaftLength;
                    var pE = shaftRouteCreateItem.LowerBasePoint + pS;
                    var entity = CreatePreviewCylinder(shaftRouteCreateItem.LowerBasePoint, pE, 100, penColor);
                    trajectoryEntities.Add(CreatePreviewCylinder(shaftRouteCreateItem.LowerBasePoint, shaftRouteCreateItem.LowerBasePoint + ValleLia.Math.Point.ZVector * shaftRouteCreateItem.ShaftLength, 50, penColor));
                    trajectoryEntities.Add(CreatePreviewSphere(shaftRouteCreateItem.LowerBasePoint, penColor));
                    trajectoryEntities.Add(CreatePreviewSphere(shaftRouteCreateItem.LowerBasePoint + ValleLia.Math.Point.ZVector * shaftRouteCreateItem.ShaftLength, penColor));
                }
            }

            var setting___ = automaticShaftRouteCreateSetting;
            double depth_ = automaticShaftRouteCreateSetting.DepthOfToppestFloor;
            var horizonShaftRouteCreateItems = AutomaticShaftRouteCreateUtils.CreateHorizonShaftRouteCreateItems(Document, cellTable, flowItems, depth_, setting___.HorizonDrawHeightOfFloorNames);
            foreach(var horizonShaftRouteCreateItem in horizonShaftRouteCreateItems) {
                short penColor = horizonShaftRouteCreateItem.FlowAttribute.PenColor;
                if(penColor == 0) {
                    var layerID = horizonShaftRouteCreateItem.FlowAttribute.LayerID;
                    var layer = Layers.FindLayer(layerID);
                    if(layer != null) {
                        penColor = layer.PenColor;
                        if(penColor == 0) {
                            penColor = (short)1; //PenColor=0の時は常に1が表示される
                        }
                    } else {
                        penColor = (short)1; //Layer=Nullの時は常に1が表示される
                    }
                } else {
                    //何もしない。
                }
                if(trajectoryEntities == null) {
                    trajectoryEntities = new DbEntities();
                }
                {
                    // A horizontal preview joins PointS and PointE with a radius 50 cylinder and a
                    // sphere at each end, using the same colour fallback as the vertical items.
                    var p = horizonShaftRouteCreateItem.PointE;
                    var pE = horizonShaftRouteCreateItem.PointS;
                    var entity = CreatePreviewCylinder(pE, p, 100, penColor);
                    trajectoryEntities.Add(CreatePreviewCylinder(horizonShaftRouteCreateItem.PointS, horizonShaftRouteCreateItem.PointE, 50, penColor));
                    trajectoryEntities.Add(CreatePreviewSphere(horizonShaftRouteCreateItem.PointS, penColor));
                    trajectoryEntities.Add(CreatePreviewSphere(horizonShaftRouteCreateItem.PointE, penColor));
                }
            }
            // Flushing registers the previews so they can be found and made to blink by ExternalID
            // and ID; they remain part of the undoable update that later Undo calls remove.
            if(trajectoryEntities != null) {
                //Getで図形を取得できるようにドキュメントに登録する。
                FlushUpdateEntities();

                //ブリンク表示
                UInt32CollectionDictionary colllection = new UInt32CollectionDictionary();
                foreach(DbEntity entity in trajectoryEntities) {
                    // Each preview is added to the blink collection under its ExternalID with its
                    // own ID.
                    colllection.Add(entity.ExternalID, entity.ID);
                }

                ((ValleLia.Drawing.Document)Document).SetBlinkEntities(colllection, false);
            }
        }


        /// <summary>
        /// Discards pending updates, then loads the setting entity, creating one seeded with five
        /// shaft items named シャフト1 to シャフト5 when the drawing has none.
        /// </summary>
        private void CancelUpdatePanel() {
            CancelUpdateEntities();

            var automaticShaftRouteCreateSettingEntity = FindEntity(typeof(Entities.Facility.AutomaticShaftRouteCreateSetting)) as Entities.Facility.AutomaticShaftRouteCreateSetting;
            if(automaticShaftRouteCreateSettingEntity == null) {
                automaticShaftRouteCreateSettingEntity = (Entities.Facility.AutomaticShaftRouteCreateSetting)CreateEntity(typeof(Entities.Facility.AutomaticShaftRouteCreateSetting));

                var automaticShaftRouteCreateSettingEntity_ = new ValleLia.Tools.AutomaticShaftRouteCreateSetting();


                automaticShaftRouteCreateSettingEntity_.AddShaftItem("シャフト" + "1");
                automaticShaftRouteCreateSettingEntity_.AddShaftItem("シャフト" + "2");
                automaticShaftRouteCreateSettingEntity_.AddShaftItem("シャフト" + "3");
                automaticShaftRouteCreateSettingEntity_.AddShaftItem("シャフト" + "4");
                automaticShaftRouteCreateSettingEntity_.AddShaftItem("シャフト" + "5");
                automaticShaftRouteCreateSettingEntity.Set(automaticShaftRouteCreateSettingEntity_);
            }
            var automaticShaftRouteCreateSettingEntity__ = automaticShaftRouteCreateSettingEntity.Get();
            // Collects each floor name once, even when the floor height setting lists it more than
            // once.
            var floorNameStringCollection = new ValleLia.Tools.StringCollection();

            var floorName = this.FloorHeightSetting.GetNamesArray();
            for(int i = 0; i < floorName.Length; i++) {
                string name = floorName[i];

                if(!floorNameStringCollection.Contains(name)) {
                    floorNameStringCollection.Add(name);
                }
            }

            var setting_ = automaticShaftRouteCreateSettingEntity__;
            // Draw heights of floors that no longer exist are dropped; missing floors get their
            // floor height minus 1000, so a floor height of 4000 gives 3000, and 0 when the height
            // cannot be read.
            setting_.ClearNotExistFloorDrawHeight(floorNameStringCollection);
            foreach(ValleLia.Tools.FloorHeightSetting.FloorData floorItem in this.FloorHeightSetting) {
                double value = 0.0;
                if(!setting_.TryGetHorizonDrawHeight(floorItem.Name, ref value)) {
                    double floorHeight = 0.0;
                    if(this.FloorHeightSetting.GetFloorHeight(floorItem.Name, ref floorHeight)) {
                        value = floorHeight - 1000.0;
                    } else {
                        value = 0.0;
                    }
                    setting_.SetHorizonDrawHeight(floorItem.Name,value);
                }
            }

            // The normalized setting is written back before it is read, so the database copy
            // already holds the defaults filled in above.
            automaticShaftRouteCreateSettingEntity.Set(setting_);

            var setting__ = automaticShaftRouteCreateSettingEntity.Get();
            databaseAutomaticShaftRouteCreateSetting = setting__;

            // The panel and the command share one clone, so dialog edits to the working copy never
            // touch the database copy until OK persists them.
            var setting___ = setting__.Clone();
            automaticShaftRouteCreateSetting = setting___;
            createPanel.AutomaticShaftRouteCreateSetting = setting___;
        }

        /// <summary>
        /// [開始する]ボタンがクリックされた時
        /// </summary>
        /// <param name="sender">イベント発行源</param>
        /// <param name="e">イベント引数</param>
        private void OnCreateShaftButtonClick(object sender, EventArgs e) {
            // Previews are removed first so they cannot end up among the created entities or in
            // the flush below.
            if (trajectoryEntities != null)
            {
                ((ValleLia.Drawing.Document)Document).ClearBlinkEntities();
                Undo();
                trajectoryEntities = null;
            }

            var selectedFlowIndexsForCreate = new List<int>();
            var cannotFindFlowIndexTable = new List<int>();
            // Splits the selection: a flow is usable only when its layer, that layer's Purpose and
            // its PartsSubSet all resolve; the rest are reported as having missing attributes.
            foreach(var selectedFlowIndexForCreate in createPanel.SelectedFlowIndexs) {
                var flowItemForCreate = automaticShaftRouteCreateSetting.FlowItemList[selectedFlowIndexForCreate];
                var layer = FindEntity(flowItemForCreate.FlowAttribute.LayerID) as Entities.Drawing.Layer;
                if(layer != null &&
                   FindEntity(layer.PurposeID) is Entities.Facility.Purpose &&
                   FindEntity(flowItemForCreate.FlowAttribute.PartsSubSetID) is Entities.Facility.PartsSubSet) {
                    selectedFlowIndexsForCreate.Add(selectedFlowIndexForCreate);
                } else {
                    cannotFindFlowIndexTable.Add(selectedFlowIndexForCreate);
                }
            }

            var setting_ = automaticShaftRouteCreateSetting;
            // Items are built from the usable indices only, so flows without attributes never
            // reach CreateContainer.
            var flowItems = AutomaticShaftRouteCreateUtils.CreateFlowItems(Document, setting_, selectedFlowIndexsForCreate);

            var setting__ = automaticShaftRouteCreateSetting;
            var cellTable = AutomaticShaftRouteCreateUtils.CreateRoomCellTable(Document, setting__);

            var setting___ = automaticShaftRouteCreateSetting;
            double depth = automaticShaftRouteCreateSetting.DepthOfToppestFloor;
            var shaftRouteCreateItems = AutomaticShaftRouteCreateUtils.CreateShaftRouteCreateItems(Document, cellTable, flowItems, depth, setting___.HorizonDrawHeightOfFloorNames);

            // Maps each flow name to its containers. Vertical containers are created first because
            // horizontal items search these lists for a container to connect to.
            var diccontainer = new Dictionary<string, List<Entities.Facility.Container>>();
            foreach(var shaftRouteCreateItem in shaftRouteCreateItems) {
                var container = CreateContainer(shaftRouteCreateItem);

                if(container != null) {
                    List<Container> containerList = null;
                    // A flow name gets an entry only after one of its vertical containers was
                    // created; a null result from CreateContainer is skipped.
                    if(!diccontainer.TryGetValue(shaftRouteCreateItem.FlowAttribute.Name, out containerList)) {
                        containerList = new List<Entities.Facility.Container>();
                        diccontainer[shaftRouteCreateItem.FlowAttribute.Name] = containerList;
                    }
                    containerList.Add(container);
                }
            }

            var setting____ = automaticShaftRouteCreateSetting;
            double depth_ = automaticShaftRouteCreateSetting.DepthOfToppestFloor;
            var horizonShaftRouteCreateItems = AutomaticShaftRouteCreateUtils.CreateHorizonShaftRouteCreateItems(Document, cellTable, flowItems, depth_, setting____.HorizonDrawHeightOfFloorNames);
            // For horizontal items the list is created on demand and passed in, so CreateContainer
            // can extend a container it finds or append a new one.
            foreach(var horizonShaftRouteCreateItem in horizonShaftRouteCreateItems) {
                List<Container> containerList = null;
                if(!diccontainer.TryGetValue(horizonShaftRouteCreateItem.FlowAttribute.Name, out containerList)) {
                    containerList = new List<Entities.Facility.Container>();
                    diccontainer[horizonShaftRouteCreateItem.FlowAttribute.Name] = containerList;
                }
                CreateContainer(horizonShaftRouteCreateItem, containerList);
            }

            //管に属性をセットする
            SetCustomPropertyToEntities(diccontainer);

            // Nothing is flushed when no flow produced an entry.
            if(diccontainer.Count > 0) {
                FlushUpdateEntities();
            }

            //終了処理
            string errorMessage = "";

            // The report lists usable flows that have an entry as drawn and the others as not
            // drawn because no room was assigned; a blank line separates each section from the
            // previous one.
            if(selectedFlowIndexsForCreate.Count != 0) {
                string createdFlopFlowNames = "";
                string notCreatedFlopFlowNames = "";
                foreach(var flowIndex in selectedFlowIndexsForCreate) {
                    var flowItem = automaticShaftRouteCreateSetting.FlowItemList[flowIndex];
                    if(diccontainer.ContainsKey(flowItem.FlowAttribute.Name)) { 
                        createdFlopFlowNames += $"・{flowItem.FlowAttribute.ToString()}" + "\n";
                    } else {
                        notCreatedFlopFlowNames += $"・{flowItem.FlowAttribute.ToString()}" + "\n";
                    }
                }

                if(!string.IsNullOrEmpty(createdFlopFlowNames)) {
                    errorMessage += "下記の竪系統を作図しました。\n" + createdFlopFlowNames;
                }
                if(!string.IsNullOrEmpty(notCreatedFlopFlowNames)) {
                    if(!string.IsNullOrEmpty(errorMessage)) {
                        errorMessage += "\n";
                    }
                    errorMessage += "下記の竪系統は部屋の割付ができていないため作図できませんでした。\n" + notCreatedFlopFlowNames;
                }
            }

            // Flows rejected for missing layer, Purpose or PartsSubSet are listed last under their
            // own heading.
            if(cannotFindFlowIndexTable.Count != 0) {
                if(!string.IsNullOrEmpty(errorMessage)) {
                    errorMessage += "\n";
                }
                errorMessage += "下記の竪系統は属性が見つからないので作図できませんでした。\n";
                foreach(var flowIndex in cannotFindFlowIndexTable) {
                    var flowItem = automaticShaftRouteCreateSetting.FlowItemList[flowIndex];
                    errorMessage += $"・{flowItem.FlowAttribute.ToString()}" + "\n";
                }
            }

            // The report is shown even when it is empty, and the command then ends, so one command
            // run creates only once.
            ValleLia.Application.MessageBox.ShowInformation(errorMessage, Name);
            CommandEnd();
        }

        /// <summary>
        /// 竪系統の設定ダイアログの[ダイアログを開く]がクリックされた時
        /// </summary>
        /// <param name="sender">イベント発行源</param>
        /// <param name="e">イベント引数</param>
        private void OnSettingButtonClick(object sender, EventArgs e) {
            ShowDialog();
        }

        /// <summary>
        /// 系統選択が変更された時
        /// </summary>
        /// <param name="sender">イベント発行源</param>
        /// <param name="e">イベント引数</param>
        private void OnSelectFlowChanged(object sender, EventArgs e) {
            if(trajectoryEntities != null) {
                ((ValleLia.Drawing.Document)Document).ClearBlinkEntities();
                Undo();
                trajectoryEntities = null;
            }

            CreateFlowTrajectories(createPanel.SelectedFlowIndexs);
        }

        /// <summary>
        /// ダイアログを表示する
        /// </summary>
        private void ShowDialog() {
            //ブリンクと図形はクリアする
            if(trajectoryEntities != null) {
                ((ValleLia.Drawing.Document)Document).ClearBlinkEntities();
                // Previews are removed before the dialog opens so the dialog never sees them in
                // the drawing.
                Undo();
                trajectoryEntities = null;
            }

            //既定以外のモードの時は、メイン画面を元に戻す。
            bool changeMode = false;
            // Leaving a view or dropper mode: room blinking is cleared, the mode goes back to
            // Default, and changeMode makes the hidden panel visible again after the dialog
            // closes.
            if(commandMode != CommandModes.Default) {
                if(commandMode == CommandModes.RoomView) {
                    ((ValleLia.Drawing.Document)Document).ClearBlinkEntities();
                }
                commandMode = CommandModes.Default;
                changeMode = true;
            }

            // The dialog receives both the database copy and the working copy.
            var dialog = new AutomaticShaftRouteCreateDialog(Document, databaseAutomaticShaftRouteCreateSetting, automaticShaftRouteCreateSetting);
            // Selections remembered from the previous dialog take priority over the panel's
            // current selection, and each is used once.
            if(reRelectedFlowIndexs != null) {
                //前に開いた時の選択内容を適用する
                dialog.SelectedFlowIndexs = reRelectedFlowIndexs;
                reRelectedFlowIndexs = null;
            } else {
                dialog.SelectedFlowIndexs = createPanel.SelectedFlowIndexs;
            }
            if(reSelectedShaftNameAndFloorName != null) {
                //前に開いた時の選択内容を適用する
                dialog.SelectedShaftNameAndFloorName = reSelectedShaftNameAndFloorName;
                reSelectedShaftNameAndFloorName = null;
            }

            // The string names this dialog to ModalDialog.Show.
            DialogResult result = ModalDialog.Show(dialog, "Cmd.Facility.AutomaticShaftRouteCreateDialog");
            if(changeMode) {
                VisiblePanel(createPanel, true);
            }
            // OK persists only when the result differs from the database copy: the entity is found
            // or created, set to the new working clone and flushed. The panel is synced in every
            // OK case.
            if(result == DialogResult.OK) {
                //OKボタンが押された時は、竪系統設定を更新
                var setting = dialog.GetAutomaticShaftRouteCreateSetting();
                if(!databaseAutomaticShaftRouteCreateSetting.Equals(setting)) {
                    var clone_ = dialog.GetAutomaticShaftRouteCreateSetting();
                    databaseAutomaticShaftRouteCreateSetting = clone_;
                    automaticShaftRouteCreateSetting = clone_.Clone();
                    var automaticShaftRouteCreateSetitngEntity = FindEntity(typeof(Entities.Facility.AutomaticShaftRouteCreateSetting)) as Entities.Facility.AutomaticShaftRouteCreateSetting;
                    if(automaticShaftRouteCreateSetitngEntity == null) {
                        automaticShaftRouteCreateSetitngEntity = (Entities.Facility.AutomaticShaftRouteCreateSetting)CreateEntity(typeof(Entities.Facility.AutomaticShaftRouteCreateSetting));
                    }


                    automaticShaftRouteCreateSetitngEntity.Set(automaticShaftRouteCreateSetting);
                    FlushUpdateEntities();
                }
                createPanel.AutomaticShaftRouteCreateSetting = automaticShaftRouteCreateSetting;
                createPanel.SelectedFlowIndexs = dialog.SelectedFlowIndexs;
                OperationMessage = "[開始する]ボタンを押して､対象の竪系統のフロー線を基に､図面上に竪管を一括作図します。";
            } else if(result == DialogResult.Abort) {
                //経路線確認の時と部屋表示の時は、竪系統設定を適用(記憶する)
                automaticShaftRouteCreateSetting = dialog.GetAutomaticShaftRouteCreateSetting();
                this.VisiblePanel(createPanel, false);
                reRelectedFlowIndexs = dialog.SelectedFlowIndexs;

                // FlowTrajectoryView draws previews for the dialog's selection; RoomView makes the
                // dialog's selected rooms blink when there are any; other results change nothing
                // here.
                switch(dialog.ShaftRouteDialogResult) {
                    case AutomaticShaftRouteCreateDialog.ShaftRouteDialogResults.FlowTrajectoryView:
                        commandMode = CommandModes.FlowTrajectoryView;

                        CreateFlowTrajectories(dialog.SelectedFlowIndexs);
                        break;
                    case AutomaticShaftRouteCreateDialog.ShaftRouteDialogResults.RoomView:
                        //部屋表示

                        commandMode = CommandModes.RoomView;

                        var roomIds = dialog.SelectedRoomIDs;
                        if(roomIds.TotalCount() != 0) {
                            //ブリンク表示
                            ((ValleLia.Drawing.Document)Document).SetBlinkEntities(roomIds, false);
                        }

                        break;
                    default:
                        break;
                }

                OperationMessage = "[戻る]や[キャンセル]で、[竪系統の設定]ダイアログに戻ります。";
            } else if(result == DialogResult.Retry) {
                //スポイトが押された時
                //一旦メイン画面に戻すので、竪系統設定を適用
                automaticShaftRouteCreateSetting = dialog.GetAutomaticShaftRouteCreateSetting();
                this.VisiblePanel(createPanel, false);
                reRelectedFlowIndexs = dialog.SelectedFlowIndexs;
                //スポイトモードになる
                commandMode = CommandModes.Dropper;
                var key = dialog.SelectedShaftNameAndFloorName;
                reSelectedShaftNameAndFloorName = key;
                // Adding the char '\x1f' to a string concatenates it, producing "shaft name,
                // separator, floor name" that Split('\x1f') later takes apart.
                spuitedKey = key.Item1 + '\x1f' + key.Item2;

                OperationMessage = "シャフトに設定する部屋を選択してください。";
                // Making the picker the SelectItem starts interactive picking; every candidate
                // then passes OnSelectingEntity.
                SelectItem = spuitSelectEntity;
            } else {
                // Any other result, such as Cancel, discards the dialog's edits by reloading the
                // stored setting and redraws previews for the panel's selection.
                CancelUpdatePanel();
                CreateFlowTrajectories(createPanel.SelectedFlowIndexs);
                OperationMessage = "[開始する]ボタンを押して､対象の竪系統のフロー線を基に､図面上に竪管を一括作図します。";
            }
        }

        /// <summary>
        /// 管に属性をセットする
        /// </summary>
        /// <param name="shaftRouteContainers">計算結果</param>
        private void SetCustomPropertyToEntities(Dictionary<string, List<Container>> shaftRouteContainers) {

            // Chooses where the flow name is written. The IsUseAutomaticCustomProperty setting
            // defaults to true and the manual ID defaults to empty; an empty or unknown ID is
            // replaced by the first defined property ID.
            var customPropertySettingsEntity = GetCustomPropertySettingsEntity();
            var customPropertySettings = customPropertySettingsEntity.GetCustomPropertySettings();

            string categoryName;
            string propertyName;
            {
                bool useDefault;
                {
                    useDefault = ((ValleLia.Tools.Document)Document).Settings.GetBoolean("Cmd.AutomaticShaftRouteCreate.IsUseAutomaticCustomProperty", true);
                }
                string id;
                {
                    string defaultV = "";
                    id = ((ValleLia.Tools.Document)Document).Settings.GetString("Cmd.AutomaticShaftRouteCreate.ManualCustomPropertyID", defaultV);
                }

                var idStringCollection = new System.Collections.Specialized.StringCollection();
                foreach(CustomPropertySetting customPropertySetting in customPropertySettings) {
                    idStringCollection.Add(customPropertySetting.PropertyID);
                }
                bool existID;
                if(string.IsNullOrEmpty(id) || !idStringCollection.Contains(id)) {
                    //最初のIDを取得する
                    {
                        existID = false;
                        foreach(var item in idStringCollection) {
                            id = item;
                            existID = true;
                            break;
                        }
                    }
                    //任意のものが無い時は自動で作成する
                    useDefault = existID ? useDefault : true;
                }
                // The automatic choice uses a fixed category and property name; the manual choice
                // splits the chosen property ID into its category and property names.
                if(useDefault) {
                    categoryName = "竪管の自動作図";
                    propertyName = "竪系統";
                } else {
                    categoryName = CustomPropertySetting.ToCategoryName(id);
                    propertyName = CustomPropertySetting.ToPropertyName(id);
                }
            }

            // Reuses an existing text property with these names or adds a new one, so repeated
            // runs do not duplicate the definition.
            var setting = customPropertySettings.Find(categoryName, propertyName) as CustomTextPropertySetting;
            if(setting == null) {
                setting = new CustomTextPropertySetting();
                setting.SetPropertyName(categoryName, propertyName);
                customPropertySettings.Add(setting);
            }


            // Adds each entity type found in the created containers to the property's TargetList
            // once, using the EntityInfos FullKey; nodes with ID 0 and IDs that are not facility
            // entities are skipped.
            var hasEntityTypeNameDictionary = new HashSet<string>();
            foreach(var containers in shaftRouteContainers.Values) {
                foreach(var container in containers) {
                    foreach(ContainerNode node in container.GetAllNodes()) {
                        //ポートがない時は何もせず次を取得する
                        if(node.ID == 0) {
                            continue;
                        }
                        var entity = FindEntity(node.ID) as FacilityEntity;
                        //ポートのPartsを取得する
                        if(entity == null) {
                            continue;
                        }

                        //同じ種類の時は取得しない
                        if(hasEntityTypeNameDictionary.Contains(entity.EntityTypeName)) {
                            continue;
                        }
                        // The type name is recorded before the info lookup, so a type without info
                        // is not looked up again.
                        hasEntityTypeNameDictionary.Add(entity.EntityTypeName);

                        //種類が分かるものを対象のテーブルに追加する
                        var info = Application.EntityInfos[entity.EntityTypeName];
                        if(info == null) {
                            continue;
                        }

                        var key = info.FullKey;
                        if(setting.TargetList.Contains(key)) {
                            continue;
                        }

                        setting.TargetList.Add(key);
                    }
                }
            }


            // The updated definitions are stored before any value is written.
            customPropertySettingsEntity.SetCustomPropertySettings(customPropertySettings);


            // Each part of every container gets the dictionary key, which is the flow name, as its
            // property value.
            foreach(var shaftRouteContainersEntry in shaftRouteContainers) {
                string setValue = shaftRouteContainersEntry.Key;
                foreach(var container in shaftRouteContainersEntry.Value) {
                    foreach(ContainerNode node in container.GetAllNodes()) {
                        //ポートがない時は何もせず次を取得する
                        if(node.ID == 0) {
                            continue;
                        }
                        var entity = FindEntity(node.ID) as FacilityEntity;
                        //ポートのPartsを取得する
                        if(entity == null) {
                            continue;
                        }

                        //図形にテキストを設定する
                        entity.set_CustomProperty(categoryName, propertyName, setValue);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one horizontal run. The flow's containers are searched for one whose route or
        /// fitting meets PointS; that container is extended, otherwise a new one is created and
        /// appended.
        /// </summary>
        private Entities.Facility.Container CreateContainer(AutomaticShaftRouteCreateUtils.HorizonShaftRouteCreateItem horizonShaftRouteCreateItem, List<Container> shaftRouteContainerList) {
            var layer = FindEntity(horizonShaftRouteCreateItem.FlowAttribute.LayerID) as Entities.Drawing.Layer;
            if(layer == null) {
                return null;
            }
            var purpose = FindEntity(layer.PurposeID) as Entities.Facility.Purpose;
            if(purpose == null) {
                return null;
            }
            // Pen and attribute setup mirror the vertical overload; every run is marked as a
            // shaft.
            var partsSubSet = FindEntity(horizonShaftRouteCreateItem.FlowAttribute.PartsSubSetID) as Entities.Facility.PartsSubSet;

            FacilityCommonAttribute commonAttribute = new FacilityCommonAttribute();
            commonAttribute.LayerID = layer.ID;
            commonAttribute.PurposeID = purpose.ID;
            commonAttribute.PartsSubSetID = partsSubSet.ID;
            commonAttribute.BaseFloorName = horizonShaftRouteCreateItem.BaseFloorName;
            commonAttribute.IsShaft = true;//true固定

            Container targetTargetRoute = null;

            // findRouteID ends as the fitting ID met at PointS if any, else the route ID, and is
            // passed by ref to CreateContainer as the start connection.
            uint findRouteID = 0;
            // Only ever switched to true by FindTargetVerticalRouteID, and it is shared across the
            // loop iterations.
            bool pointSFindRouteIDIsEdgeConnect = false;
            foreach(var shaftRouteContainer in shaftRouteContainerList) {

                uint pointSFindFittingID = 0;
                var pointSFindRouteID = FindTargetVerticalRouteID(shaftRouteContainer, horizonShaftRouteCreateItem.PointS, ref pointSFindFittingID, ref pointSFindRouteIDIsEdgeConnect);
                if(pointSFindFittingID != 0) {
                    findRouteID = pointSFindFittingID;
                } else {
                    if(pointSFindRouteID != 0) {
                        findRouteID = pointSFindRouteID;
                    } else {
                        continue;
                    }
                }

                if(findRouteID != 0) {
                    targetTargetRoute = shaftRouteContainer;
                    break;
                }
            }

            // The container met at PointE is removed from the flow's list, so later items and the
            // tagging pass no longer reach it through that list.
            Container removeRouteContainer = null;
            uint pointEFindRouteID = 0;
            bool pointEFindRouteIDIsEdgeConnect = false;
            {
                foreach(var shaftRouteContainer in shaftRouteContainerList) {
                    uint findFittingID = 0;
                    var findVerticalRouteID = FindTargetVerticalRouteID(shaftRouteContainer, horizonShaftRouteCreateItem.PointE, ref findFittingID, ref pointEFindRouteIDIsEdgeConnect);
                    if(findFittingID != 0) {
                        pointEFindRouteID = findFittingID;
                    } else {
                        if(findVerticalRouteID != 0) {
                            pointEFindRouteID = findVerticalRouteID;
                        } else {
                            continue;
                        }

                    }

                    if(pointEFindRouteID != 0) {
                        removeRouteContainer = shaftRouteContainer;
                        break;
                    }
                }
            }

            Container container;
            if(targetTargetRoute != null) {
                container = targetTargetRoute;
            } else {
                container = (Container)CreateEntity(typeof(Container));
                shaftRouteContainerList.Add(container);
            }

            if(removeRouteContainer != null) {
                shaftRouteContainerList.Remove(removeRouteContainer);
            }

            container.CommonAttribute = commonAttribute;

            Entities.Facility.CreateContainerArg arg = new CreateContainerArg();
            arg.Size = purpose.GetDefaultPlanSize(partsSubSet);
            // The plan vertical is Z cross the viewport X: with X as (1,0,0) this gives (0,1,0),
            // already unit length.
            var baseXVector = GetBaseXVectorByCurrentViewport();
            var viewDirection = Point.ZVector; //<=IsPlanにしない時こっち
            var currentViewVerticalVector = Point.Cross(viewDirection, baseXVector);
            var workplaneArg_VerticalVector = currentViewVerticalVector.UnitVector();//IsPlanにする時に上手く行かない(建築案件で管の立ち上がりが平面図上に描画されないから)
            arg.VerticalVector = workplaneArg_VerticalVector;
            // For rectangular ducts and El racks, an end without an edge connection gets a saddle
            // of shape type "B"; rectangular ducts also get the bump plate folder ID. The start
            // end uses the plain fields and the end uses the Top fields.
            if(partsSubSet.IsRectDuct() || partsSubSet.IsElRack()) {
                if(pointSFindRouteIDIsEdgeConnect == false) {
                    {
                        //ダクトロケハン
                        arg.UseSaddle = true;

                        if(partsSubSet.IsRectDuct()) {

                            arg.ShapePath = ductBumpHopperFolderID;/*一括作図の竪管のダクトのバンププレートのグループ分けの固有ID*/
                        }

                        arg.ShapeType = "B";
                    }
                }

                if(pointEFindRouteIDIsEdgeConnect == false) {
                    {
                        //ダクトロケハン
                        arg.TopUseSaddle = true;

                        if(partsSubSet.IsRectDuct()) {
                            arg.TopShapePath = ductBumpHopperFolderID;/*一括作図の竪管のダクトのバンププレートのグループ分けの固有ID*/
                        }
                        arg.TopShapeType = "B";
                    }
                }
            }

            var settedRoomIDTable = new List<uint>();
            ContainerNode dummyContainerNode = null;
            ValleLia.Entities.FacilityItems.ChainedItems dummyBaseFloorChainedItems = null;

            List<uint> cannotCreateNodeIDTable = new List<uint>();
            List<ContainerNode> createdNodes = new List<ContainerNode>();
            ValleLia.Math.PointArray path;

            // When the S-to-E offset is parallel to neither plan axis, the path gets a jog: with y
            // from Point.Valvavan, the middle points lie y/2 along the plan vertical from S and
            // y/2 back from E. Otherwise the run is one straight segment.
            if(!(ValleLia.Math.Point.IsParallel(horizonShaftRouteCreateItem.PointE - horizonShaftRouteCreateItem.PointS, workplaneArg_VerticalVector)) &&
                    !(ValleLia.Math.Point.IsParallel(horizonShaftRouteCreateItem.PointE - horizonShaftRouteCreateItem.PointS, baseXVector))) {

                double yavilityY = Point.Valvavan(horizonShaftRouteCreateItem.PointE - horizonShaftRouteCreateItem.PointS, workplaneArg_VerticalVector);

                path = new PointArray();

                path.Add(horizonShaftRouteCreateItem.PointS);
                path.Add(horizonShaftRouteCreateItem.PointS + workplaneArg_VerticalVector * yavilityY * 0.5);
                path.Add(horizonShaftRouteCreateItem.PointE - workplaneArg_VerticalVector * yavilityY * 0.5);
                path.Add(horizonShaftRouteCreateItem.PointE);
            } else {
                path = new PointArray();

                path.Add(horizonShaftRouteCreateItem.PointS);
                path.Add(horizonShaftRouteCreateItem.PointE);
            }
            short side = 0;
            //作図
            bool errorID = false;
            // Connects at the start through findRouteID and at the end through pointEFindRouteID;
            // a failed draw returns null.
            if(!container.CreateContainer(arg, path, ref findRouteID, ref side, pointEFindRouteID, 0, settedRoomIDTable, ref dummyContainerNode, ref errorID, ref dummyBaseFloorChainedItems, cannotCreateNodeIDTable, null, createdNodes)) {
                return null;//作図に失敗した時
            }

            return container;
        }

        /// <summary>
        /// Builds one vertical run as a new container; unlike the horizontal overload it never
        /// searches for existing routes and passes no connection IDs.
        /// </summary>
        private Entities.Facility.Container CreateContainer(AutomaticShaftRouteCreateUtils.ShaftRouteCreateItem shaftRouteCreateItem) {
            var layer = FindEntity(shaftRouteCreateItem.FlowAttribute.LayerID) as Entities.Drawing.Layer;
            if(layer == null) {
                return null;
            }
            var purpose = FindEntity(layer.PurposeID) as Entities.Facility.Purpose;
            if(purpose == null) {
                return null;
            }
            var partsSubSet = FindEntity(shaftRouteCreateItem.FlowAttribute.PartsSubSetID) as Entities.Facility.PartsSubSet;

            FacilityCommonAttribute commonAttribute = new FacilityCommonAttribute();
            commonAttribute.LayerID = layer.ID;
            commonAttribute.PurposeID = purpose.ID;
            commonAttribute.PartsSubSetID = partsSubSet.ID;
            commonAttribute.BaseFloorName = shaftRouteCreateItem.LowerBaseFloorName;
            commonAttribute.IsShaft = true;//true固定

            var container = (Container)CreateEntity(typeof(Container));

            container.CommonAttribute = commonAttribute;

            Entities.Facility.CreateContainerArg arg = new CreateContainerArg();
            arg.Size = purpose.GetDefaultPlanSize(partsSubSet);
            var baseXVector = GetBaseXVectorByCurrentViewport();
            var viewDirection = Point.ZVector; //<=IsPlanにしない時こっち
            var currentViewVerticalVector = Point.Cross(viewDirection, baseXVector);
            var workplaneArg_VerticalVector = currentViewVerticalVector.UnitVector();//IsPlanにする時に上手く行かない(建築案件で管の立ち上がりが平面図上に描画されないから)
            arg.VerticalVector = workplaneArg_VerticalVector;

            var settedRoomIDTable = new List<uint>();
            ContainerNode dummyContainerNode = null;
            ValleLia.Entities.FacilityItems.ChainedItems dummyBaseFloorChainedItems = null;

            List<uint> cannotCreateNodeIDTable = new List<uint>();
            List<ContainerNode> createdNodes = new List<ContainerNode>();
            ValleLia.Math.PointArray path;
            {

                // The path goes from top to bottom: with a base at z 0 and ShaftLength 3000, it
                // runs from z 3000 down to z 0.
                var delta = ValleLia.Math.Point.ZVector * shaftRouteCreateItem.ShaftLength;
                var p1 = shaftRouteCreateItem.LowerBasePoint + delta;

                path = new PointArray();
                path.Add(p1);
                path.Add(shaftRouteCreateItem.LowerBasePoint);
            }
            short side = 0;
            //作図
            bool errorID_ = false;
            uint findRouteID = 0;
            if(!container.CreateContainer(arg, path, ref findRouteID, ref side, 0u, 0, settedRoomIDTable, ref dummyContainerNode, ref errorID_, ref dummyBaseFloorChainedItems, cannotCreateNodeIDTable, null, createdNodes)) {
                return null;//作図に失敗した時
            }

            return container;
        }

        /// <summary>
        /// 始点と終点を結ぶ線状図形を作成する
        /// </summary>
        /// <param name="p1">始点</param>
        /// <param name="p2">終点</param>
        /// <returns>作図した線状図形</returns>
        private Cylinder CreatePreviewCylinder(ValleLia.Math.Point p1, ValleLia.Math.Point p2, double radius, short color) {
            // The cylinder's axis is p2 minus p1: Normal is its unit direction and Depth its
            // length, so p1 (0,0,0) and p2 (0,0,3000) give Normal (0,0,1) and Depth 3000.
            var delta = p2 - p1;
            var line = (Cylinder)CreateEntity(typeof(Cylinder));
            line.LayerID = 0;//レイヤはプレビュー用の物を指すようにしている予定なため
            line.PenColor = color;
            line.PenPattern = (short)1;
            line.PenWidth = (short)1;
            // The shading colour is indexed by the resolved pen colour, which is why callers never
            // pass 0 here.
            line.CGColor = (uint)ColorSettings.ShadingColors[color].Color.ToArgb();
            line.Paint = PaintFlags.Shading;
            {
                var vector = delta.Vertical();
                line.Vector = vector;
            }
            {
                var normal = delta.UnitVector();
                line.Normal = normal;
            }
            line.BasePoint = p1;
            line.Radius = radius;
            line.Depth = delta.Length();
            // Hiding both end shapes and setting NonClip with shading preview mode makes the
            // preview render as a plain tube that sectioning does not clip.
            line.HideShapeOfUpper = true;
            line.HideShapeOfLower = true;
            line.NonClip = true;
            line.SetShadingPreviewMode();

            return line;
        }

        /// <summary>
        /// 点状図形を作成する
        /// </summary>
        /// <param name="p">始点</param>
        /// <returns>作図した点状図形</returns>
        private Sphere CreatePreviewSphere(ValleLia.Math.Point p, short color) {
            // A fixed radius of 150 makes each end sphere three times the radius of the 50 used
            // for the preview cylinders; orientation is fixed to the world X and Z axes.
            var line = (Sphere)CreateEntity(typeof(Sphere));
            line.LayerID = 0;//レイヤはプレビュー用の物を指すようにしている予定なため
            line.PenColor = color;
            line.PenPattern = (short)1;
            line.PenWidth = (short)1;
            line.CGColor = (uint)ColorSettings.ShadingColors[color].Color.ToArgb();
            line.Paint = PaintFlags.Shading;
            {
                var vector = ValleLia.Math.Point.XVector;
                line.Vector = vector;
            }
            {
                var normal = ValleLia.Math.Point.ZVector;
                line.Normal = normal;
            }
            line.BasePoint = p;
            line.Radius = 150;
            line.NonClip = true;
            line.SetShadingPreviewMode();

            return line;
        }

        /// <summary>
        /// 付属・経路を割り付けるものを探す。
        /// </summary>
        /// <param name="shaftRouteContainer">検索対象のコンテナ</param>
        /// <param name="connectPoint">指定位置</param>
        /// <param name="findFittingID">位置があう付属</param>
        /// <returns>位置があう経路の図形ID</returns>
        private uint FindTargetVerticalRouteID(Container shaftRouteContainer, ValleLia.Math.Point connectPoint, ref uint findFittingID, ref bool isEdgeConnect) {
            // Starting from the root node, the first branch is followed until a route node is
            // found; a chain with no route or a route without a Purpose yields 0.
            var node = shaftRouteContainer.Nodes;
            if(node == null) {
                return 0;
            }
            if(!node.IsRoute()) {
                for(; ; ) {
                    if(node.BranchNodeCount == 0) {
                        return 0;
                    }

                    node = node.get_Branch(0);
                    if(node.IsRoute()) {
                        break;
                    }
                }
            } else {
                //何もしない
            }

            var purpose = FindEntity(node.PurposeID) as Entities.Facility.Purpose;
            if(purpose == null) {
                return 0;
            }

            uint findRouteID = 0;
            // Scans every node with a live facility entity. The first route whose line contains
            // the point sets the returned ID; the first fitting whose origin is near the point
            // sets findFittingID. Callers prefer the fitting when both are found.
            foreach(ContainerNode shaftRouteContainerNode in shaftRouteContainer.GetAllNodes()) {
                if(shaftRouteContainerNode.ID == 0) {
                    continue;
                }
                var entity = FindEntity(shaftRouteContainerNode.ID) as FacilityEntity;
                if(entity == null) {
                    continue;
                }
                if(shaftRouteContainerNode.IsRoute()) {
                    if(findRouteID != 0) {
                        continue;
                    }
                    //始点終点を結びそれが含まれているか
                    var checkLine = shaftRouteContainerNode.Movement.GetLine();
                    if(!checkLine.IsOnLine(connectPoint)) {
                        continue;
                    }
                    findRouteID = shaftRouteContainerNode.ID;

                    var compareNodeS = entity.GetPortNode(0);
                    var compareNodeE = entity.GetPortNode(1);
                    // An edge connection means the point is near the route's start or end and that
                    // end's port node is shape C; a matched fitting always counts as an edge
                    // connection.
                    if((compareNodeS != null && compareNodeS.IsShapeC() && checkLine.S.IsNear(connectPoint)) ||
                       (compareNodeE != null && compareNodeE.IsShapeC() && checkLine.E.IsNear(connectPoint))) {
                        isEdgeConnect = true;
                    }
                } else {
                    if(findFittingID != 0) {
                        continue;
                    }
                    //原点が指定位置に近いか
                    var compare = shaftRouteContainerNode.Movement.OrignPoint;
                    if(!compare.IsNear(connectPoint)) {
                        continue;
                    }
                    findFittingID = shaftRouteContainerNode.ID;
                    isEdgeConnect = true;
                }
            }

            return findRouteID;
        }

        /// <summary>
        /// Uses world X, rotated about Z by the viewport's PointReviseBaseAngle only when its base
        /// plane faces along Z and revision is enabled; with no viewport, plain X is used.
        /// </summary>
        private ValleLia.Math.Point GetBaseXVectorByCurrentViewport() {
            ValleLia.Math.Point baseXVector = ValleLia.Math.Point.XVector;

            if(CurrentViewport != null) {
                var defaultNonReviseBaseZWorldVector = ValleLia.Math.Point.ZVector;
                if(ValleLia.Math.Point.IsParallel(CurrentViewport.BasePlaneNormal, defaultNonReviseBaseZWorldVector) && CurrentViewport.EnabledPointReviseBaseAngle) {
                    baseXVector.RotateZ(CurrentViewport.PointReviseBaseAngle);
                }
            }

            return baseXVector;
        }
    }
}
