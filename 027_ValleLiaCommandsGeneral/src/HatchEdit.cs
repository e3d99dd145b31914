/*
 * Edits the outline of one hatch entity: moving an edge, dividing an edge, adding, moving or
 * deleting vertices, and making corners rounded or sharp or changing their radius. It runs in one
 * of two modes. In panel mode the user picks an edit type and clicks trackers drawn on the hatch.
 * In tracker mode, started from command arguments, it jumps straight to one edit on one index.
 * Most tracker clicks store the index in editIndex and point SelectItem at a point, axis or entity
 * picker; mouse moves then cancel pending updates and reapply the edit as a preview, and a
 * confirmed pick or Enter flushes it. Delete and corner-toggle clicks apply at once, and after
 * each commit tracker mode ends the command while panel mode rebuilds the trackers.
 */
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.General {

    /// <summary>
    /// 網掛けを編集します。
    /// </summary>
    public class HatchEdit : Command {
        /// <summary>
        /// Edit-type chooser. It is created only in panel mode, so it stays null when the command
        /// was started from a tracker, and only panel-mode paths read it.
        /// </summary>
        private HatchEditPanel panel=null;
        /// <summary>
        /// Option panel that SetPanel keeps only while the edit type is MoveLine. Its IsKeepAngle
        /// flag decides how the dragged edge's ends move.
        /// </summary>
        private HatchMoveLinePanel moveLinePanel = null;
        /// <summary>
        /// Option panel kept only while the edit type is AddPoint. Its IsSelectEntity flag chooses
        /// between clicking positions and picking line entities.
        /// </summary>
        private HatchAddPointPanel addPointPanel = null;

        /// <summary>
        /// Initial selection handed in at initialisation; while SelectItem is this object, only the
        /// target hatch can be picked.
        /// </summary>
        private SelectEntity selectEntity;
        /// <summary>
        /// Picker for the DivideLine positions and for the MovePoint destination.
        /// </summary>
        private SelectPoint selectPoint = null;
        /// <summary>
        /// Picker for new vertex positions in AddPoint mode.
        /// </summary>
        private SelectPoint selectPointAdd = null;
        /// <summary>
        /// Picker for lines and open polylines whose points are spliced into the outline in
        /// AddPoint mode.
        /// </summary>
        private SelectEntity selectLineEntity = null;
        /// <summary>
        /// Picker that yields a signed distance along an axis; it drives MoveLine and the corner
        /// radius in EditCurve.
        /// </summary>
        private SelectVectorOnAxis selectVectorOnAxis = null;
        /// <summary>
        /// Temporary marks that show the DivideLine positions before they become vertices.
        /// </summary>
        private RubberOfPrimitive rubberOfPrimitive = null;

        /// <summary>
        /// Layout and viewport where the hatch was selected; every tracker gets this layout ID and
        /// viewport.
        /// </summary>
        private Layout layout = null;
        private  Viewport viewport= null;
        /// <summary>
        /// The hatch being edited; all edit methods change its vertices and radii in place.
        /// </summary>
        private Hatch targetEntity  = null;
        /// <summary>
        /// True when the command came with at least four command words. In that case the edit type
        /// and index come from the arguments, and the command ends after one committed edit.
        /// </summary>
        private bool isTrackerStart = false;

        /// <summary>
        /// Current edit mode. It comes from cmd[3] in tracker mode, and otherwise from panel,
        /// following every later panel change.
        /// </summary>
        private HatchEditPanel.HatchEditType editType;
        /// <summary>
        /// Vertex index the current edit works on, set by a tracker click or parsed from args[2].
        /// Edge edits read it as the edge from this vertex to the next, wrapping from the last
        /// vertex to vertex 0.
        /// </summary>
        private int editIndex;

        // コマンドのステータスを返します。
        // 本関数はオーバーライドしなければなりません。
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status) {
            // Starts disabled so every early return leaves the command unavailable.
            status.Enabled = false;

            // With two or more selected items the tracker parameters name the entity; with exactly
            // one, that item does. The command is enabled only for a hatch, and only when there is
            // no viewport or the viewport normal is parallel to the hatch normal.
            if (selectEntity.Count >= 2) {
                if (selectEntity.TrackerParam != null) {
                    Hatch hatch = selectEntity.TrackerParam.Entity as Hatch;
                    if (hatch != null) {
                        if (selectEntity.TrackerParam.Viewport != null) {
                            Point normal = hatch.Normal;
                            Point targetNormal = selectEntity.TrackerParam.Viewport.Normal;
                            if (!targetNormal.IsParallel(normal)) {
                                return;
                            }
                        }
                        status.Enabled = true;
                    }
                }
            } else if (selectEntity.Count == 1) {
                Hatch hatch = selectEntity[0].Entity as Hatch;
                if (hatch != null) {
                    if (selectEntity[0].Viewport != null) {
                        Point normal = hatch.Normal;
                        Point targetNormal = selectEntity[0].Viewport.Normal;
                        if (!targetNormal.IsParallel(normal)) {
                            return;
                        }
                    }
                    status.Enabled = true;
                }
            }
        }

        // 現在のコンテキストで初期化します。
        // 戻り値：このコマンドオブジェクトが有効かを返します。falseを返した場合は、このコマンドを終了します。
        // 本関数はオーバーライドしなければなりません。
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
            // Chooses the target the same way OnCommandStatus does: tracker parameters for a
            // multiple selection, the first item for a single one.
            if (selectEntity.Count >= 2) {
                if (selectEntity.TrackerParam != null) {
                    DbEntity targetDbEntity = selectEntity.TrackerParam.Entity;
                    targetEntity = targetDbEntity as Hatch;
                    layout = selectEntity.TrackerParam.Layout;
                    viewport = selectEntity.TrackerParam.Viewport;
                }
            } else if (selectEntity.Count == 1) {
                DbEntity targetDbEntity = selectEntity[0].Entity;
                targetEntity = targetDbEntity as Hatch;
                layout = selectEntity[0].Layout;
                viewport = selectEntity[0].Viewport;
            }

            // Returns false, ending the command, when the selection is not a hatch or has no
            // layout; a null viewport is accepted.
            if (targetEntity == null) {
                return false;
            }

            if (layout == null) {
                return false;
            }

            // Tracker mode needs at least three args, with args[1] equal to TrackerInfo. The edit
            // type is taken from cmd[3] and the vertex index from args[2].
            isTrackerStart = cmd.Length >= 4;
            if (isTrackerStart) {
                if (args.Length < 3) {
                    return false;
                }

                if (args[1] != "TrackerInfo") {
                    return false;
                }

                // Only MoveLine, DivideLine, MovePoint and EditCurve are accepted here; any other
                // word, including AddPoint or DeletePoint, ends the command.
                if (cmd[3].Equals("MoveLine")) {
                    editType = HatchEditPanel.HatchEditType.MoveLine;
                } else if (cmd[3].Equals("DivideLine")) {
                    editType = HatchEditPanel.HatchEditType.DivideLine;
                } else if (cmd[3].Equals("MovePoint")) {
                    editType = HatchEditPanel.HatchEditType.MovePoint;
                } else if (cmd[3].Equals("EditCurve")) {
                    editType = HatchEditPanel.HatchEditType.EditCurve;
                } else {
                    return false;
                }
                editIndex = StringConvert.ToInt32(args[2]);
            } else {
                // Panel mode: OnStart reads the edit type from the panel, and
                // HatchEditPanelChanged follows later changes.
                panel = new HatchEditPanel();
                AddPanel(panel);
                panel.PanelChanged += HatchEditPanelChanged;
            }

            selectPoint = new SelectPoint();
            selectPointAdd = new SelectPoint();
            selectPointAdd.Panel.SetParameterKey("Cmd.Common.AddPoint", false, true, 10, 10, "15" );
            selectLineEntity = new SelectEntity();
            selectVectorOnAxis = new SelectVectorOnAxis();
            rubberOfPrimitive = new RubberOfPrimitive();
            // The point pickers and the rubber marks work in the hatch's own space: paper space
            // tied to its layout, or model space tied to its viewport name.
            if (targetEntity.PaperModel) {
                selectPoint.SelectMode = SelectPoint.SelectModeFlags.Paper;
                selectPointAdd.SelectMode = SelectPoint.SelectModeFlags.Paper;
                rubberOfPrimitive.LayoutID = targetEntity.LayoutID;
            } else {
                selectPoint.SelectMode = SelectPoint.SelectModeFlags.Model;
                selectPointAdd.SelectMode = SelectPoint.SelectModeFlags.Model;
                rubberOfPrimitive.ViewportName = targetEntity.ViewportName;
            }
            this.selectEntity = selectEntity;
            ObjectStart = true;
            EnterByObjectStart = true;
            return true;
        }

        //　アクティブな状態のコマンドオブジェクトを開始します。
        // 本関数はオーバーライドしなければなりません。
        public override void OnStart( ) {
            // The command first waits on the initial selection; OnEnter moves on from it.
            SelectItem = this.selectEntity;

            AddRubberItem(rubberOfPrimitive);

            // In tracker mode editType was already set from cmd[3], and panel is null.
            if (!isTrackerStart) {
                editType = panel.EditType;
            }
            // Adds the MoveLine or AddPoint option panel when the current type needs one.
            SetPanel();
        }

        //　このコマンドオブジェクトを終了します。
        // 本関数はオーバーライドしなければなりません。
        public override void OnEnd( ) {
            // Drops any picks held by the three pickers.
            selectPoint.Clear();
            selectPointAdd.Clear();
            selectLineEntity.Clear();
        }

        // Enterキー　または、右クリックメニューの「確定(Enter)」が押された時に呼ばれます。
        // 本関数はオーバーライドしなければなりません。
        public override void OnEnter( ) {
            // With no picker active, which is the state while trackers are shown, Enter ends the
            // command.
            if (SelectItem == null) {
                CommandEnd();
                return;
            }

            // Still on the initial selection. Tracker mode starts the requested edit at once on
            // editIndex; panel mode drops the selector and shows trackers for the chosen edit
            // type.
            if (SelectItem == selectEntity) {
                if (isTrackerStart) {
                    switch (editType) {
                        case HatchEditPanel.HatchEditType.MoveLine:
                            MoveLine(this.editIndex);
                            break;
                        case HatchEditPanel.HatchEditType.DivideLine:
                            DivideLine(this.editIndex);
                            break;
                        case HatchEditPanel.HatchEditType.MovePoint:
                            MovePoint(this.editIndex);
                            break;
                        case HatchEditPanel.HatchEditType.EditCurve:
                            EditCurve(this.editIndex);
                            break;
                    }
                } else {
                    SelectItem = null;
                    CreateTrackers();
                    SetOperationMessage();
                }
            } else {
                // Here Enter confirms the edits that collect several picks; for other types it
                // only flushes whatever preview is pending.
                switch (editType) {
                    case HatchEditPanel.HatchEditType.DivideLine:
                        // The marks are cleared because the divide points now become real
                        // vertices.
                        rubberOfPrimitive.Visible = false;
                        rubberOfPrimitive.Clear();
                        DivideLine(this.selectPoint.Items);
                        break;
                    case HatchEditPanel.HatchEditType.AddPoint:
                        // Cancelling first removes the preview vertex added for the mouse
                        // position, so only the confirmed picks are inserted.
                        CancelUpdateEntities();
                        SelectPoint selectPoint = this.selectPointAdd;
                        if (SelectItem == selectPoint) {
                            AddPoint(selectPoint.Items, null);
                        } else {
                            SelectEntity selectEntity = this.selectLineEntity;
                            if (SelectItem == selectEntity) {
                                AddPoint(selectEntity.GetEntities());
                            }
                        }
                        break;
                }

                // Commits the changes made above as one update.
                FlushUpdateEntities();

                SelectItem = null;
                // After the commit, tracker mode ends and panel mode redraws trackers on the
                // changed outline.
                if (isTrackerStart) {
                    CommandEnd();
                } else {
                    CreateTrackers();
                }
            }
        }

        // 指定されたステータスにEnterキーまたは、右クリックメニューの「確定(Enter)」が押された時の振る舞いを設定します。
        // ステータスで指定するものは、右クリックのメニュー、リボンボタンの有効・無効です。
        // デフォルトで有効です。
        // 本関数はオーバーライドしなければなりません。
        public override void OnEnterStatus(CommandStatus status) {
            // デフォルトでEnterキーを有効にしてあります。
            // 有効、無効を変更する場合は、以下を修正してください。
            status.Enabled = true;
        }

        // Backspaceで戻す時に呼ばれます。
        // 本関数はオーバーライドしなければなりません。
        public override void OnBack( ) {
            // Backspace while a picker is active abandons the pending edit and returns to
            // trackers, or ends the command in tracker mode.
            if (SelectItem != null) {
                CancelUpdateEntities();

                SelectItem = null;
                rubberOfPrimitive.Visible = false;
                rubberOfPrimitive.Clear();
                if (!isTrackerStart) {
                    CreateTrackers();
                } else {
                    CommandEnd();
                }
            } else if (FlushCount == 0) {
                CommandEnd();
                return;
            } else {
                Undo();

                if (!isTrackerStart) {
                    CreateTrackers();
                }
            }
        }

        // 指定されたステータスにBackspaceのHandleEventが呼ばれた時の振る舞いを設定します。
        // ステータスで指定するものは、右クリックのメニュー、リボンボタンの有効・無効です。
        // デフォルトで有効です。
        // 本関数はオーバーライドしなければなりません。
        public override void OnBackStatus(CommandStatus status) {
            // デフォルトでBackspaceを有効にしてあります。
            // 有効、無効を変更する場合は、以下を修正してください。
            status.Enabled = true;
        }

        // マウスを移動した時に呼ばれます。
        // tempItemは、移動した位置にあるオブジェクトです。
        // 本関数はオーバーライドしなければなりません。
        public override void OnMovePoint(SelectedPoint tempItem) {
            // Each move cancels the previous preview and reapplies the edit for the current
            // position. DivideLine only redraws marks, AddPoint inserts the hover point as an
            // extra vertex, and MovePoint puts vertex editIndex at the mouse.
            CancelUpdateEntities();
            switch (editType) {
                case HatchEditPanel.HatchEditType.DivideLine:
                    DivideLineRubber(selectPoint.Items, tempItem);
                    break;
                case HatchEditPanel.HatchEditType.AddPoint:
                    AddPoint(selectPointAdd.Items, tempItem);
                    break;
                case HatchEditPanel.HatchEditType.MovePoint:
                    MovePoint(tempItem);
                    break;
            }
        }

        // 対象のオブジェクトが無くなった時に呼ばれます。
        // 本関数はオーバーライドしなければなりません。
        public override void OnLeavePoint( ) {
            // On leaving a target, the preview is redrawn without a hover point and keeps the
            // points already picked. MovePoint has no case here, so only the cancel applies.
            CancelUpdateEntities();
            switch (editType) {
                case HatchEditPanel.HatchEditType.DivideLine:
                    DivideLineRubber(selectPoint.Items, null);
                    break;
                case HatchEditPanel.HatchEditType.AddPoint:
                    AddPoint(selectPointAdd.Items, null);
                    break;
            }
        }

        // マウスで点を選択して、選択が確定する前に選択要求する時に呼ばれます。
        // 選択中の点に対して選択が確定する前に処理を行う事ができます。
        // 戻り値：選択を許可するかを返します。
        // 本関数はオーバーライドしなければなりません。
        public override bool OnSelectingPoint(SelectedPoint tempItem) {
            // Only DivideLine restricts picks, to positions whose projection falls on the edge;
            // every other type accepts any point.
            switch (editType) {
                case HatchEditPanel.HatchEditType.DivideLine:
                    return OnSelectingPointDivideLine(tempItem);
            }
            return true;
        }

        // 選択された後に、OnSelectingPointで選択が確定した後に呼ばれます。
        // 本関数はオーバーライドしなければなりません。
        public override void OnSelectChangedPoint( ) {
            // Cancels the hover preview before acting on the confirmed pick.
            CancelUpdateEntities();
            // Does nothing until one of the two point pickers holds a pick.
            if (selectPoint.Count == 0 && selectPointAdd.Count == 0) {
                return;
            }

            // DivideLine and AddPoint collect several picks and wait for Enter, so a new pick only
            // refreshes the preview. For MovePoint the first pick in selectPoint is applied and
            // committed at once; for any other type the default branch only flushes and moves on.
            switch (editType) {
                case HatchEditPanel.HatchEditType.DivideLine:
                    DivideLineRubber(selectPoint.Items, null);
                    break;
                case HatchEditPanel.HatchEditType.AddPoint:
                    AddPoint(selectPointAdd.Items, null);
                    break;
                default:
                    if (editType == HatchEditPanel.HatchEditType.MovePoint) {
                        MovePoint(selectPoint[0]);
                    }
                    FlushUpdateEntities();

                    SelectItem = null;
                    if (isTrackerStart) {
                        CommandEnd();
                    } else {
                        CreateTrackers();
                    }
                    break;
            }
        }

        // マウスでエンティティを選択して、選択が確定する前に選択要求する時に呼ばれます。
        // 戻り値：選択を許可するかを返します。
        // 本関数はオーバーライドしなければなりません。
        public override bool OnSelectingEntity(DbEntity entity) {
            // During the initial selection only the hatch chosen at initialisation, matched by ID,
            // can be picked. In AddPoint mode the line filter applies instead, and everything else
            // is refused.
            if (SelectItem == selectEntity) {
                uint id = targetEntity.ID;
                return entity.ID == id;
            } else if (editType == HatchEditPanel.HatchEditType.AddPoint) {
                return OnSelectingEntityAddPoint(entity);
            }
            return false;
        }

        // 選択された後に、OnSelectingEntityで選択が確定した後に呼ばれます。
        // 本関数はオーバーライドしなければなりません。
        public override void OnSelectChangedEntity( ) {
            CancelUpdateEntities();
            // Ignores a change that left the line picker empty.
            if (selectLineEntity.Count == 0) {
                return;
            }

            // Outside AddPoint an entity pick just commits and moves on. In AddPoint the picked
            // entities are previewed as vertices and committed on Enter.
            if (editType != HatchEditPanel.HatchEditType.AddPoint) {
                FlushUpdateEntities();

                SelectItem = null;
                if (isTrackerStart) {
                    CommandEnd();
                } else {
                    CreateTrackers();
                }
                return;
            }

            AddPoint(selectLineEntity.GetEntities());
        }

        // マウスを移動した時に呼ばれます。
        // tempItemは、移動した位置にあるオブジェクトです。
        // 本関数はオーバーライドしなければなりません。
        public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem) {
            // Live drag preview for the two axis-driven edits; pending changes are cancelled first
            // so successive previews do not stack.
            CancelUpdateEntities();
            switch (editType) {
                case HatchEditPanel.HatchEditType.MoveLine:
                    MoveLine(tempItem);
                    break;
                case HatchEditPanel.HatchEditType.EditCurve:
                    EditCurve(tempItem);
                    break;
            }
        }

        // 対象のオブジェクトが無くなった時に呼ばれます。
        // 本関数はオーバーライドしなければなりません。
        public override void OnLeaveVectorOnAxis( ) {
            // Leaving the axis drops the drag preview.
            CancelUpdateEntities();
        }

        // 選択された後に、OnSelectingVectorOnAxisで選択が確定した後に呼ばれます。
        // 本関数はオーバーライドしなければなりません。
        public override void OnSelectVectorOnAxis(SelectedVectorOnAxis tempItem) {
            // The confirmed value is applied once more after a cancel and then committed; the
            // command then ends or returns to trackers.
            CancelUpdateEntities();
            switch (editType) {
                case HatchEditPanel.HatchEditType.MoveLine:
                    MoveLine(tempItem);
                    break;
                case HatchEditPanel.HatchEditType.EditCurve:
                    EditCurve(tempItem);
                    break;
            }

            FlushUpdateEntities();

            SelectItem = null;
            if (isTrackerStart) {
                CommandEnd();
            } else {
                CreateTrackers();
            }
        }

        // 右クリックメニューのコンテキストフォームが表示される時に呼ばれます。
        public override void OnShownContextForm(ContextForm contextForm) {
            // Panel mode offers a button for each of the six edit types, all routed to the edit
            // panel's OnContextMenuClicked, with the current type flagged by the fifth argument. A
            // copy of the active option panel, initialised from the live one, is appended below
            // the buttons.
            if (!isTrackerStart) {
                ContextPanel contextPanel = new ContextPanel();

                contextPanel.AddButton("辺の移動", null, "MoveLine", true, (panel.EditType == HatchEditPanel.HatchEditType.MoveLine)?true:false, panel.OnContextMenuClicked);
                contextPanel.AddButton("辺の分割", null, "DivideLine", true, (panel.EditType == HatchEditPanel.HatchEditType.DivideLine) ? true : false, panel.OnContextMenuClicked);
                contextPanel.AddButton("頂点の追加", null, "AddPoint", true, (panel.EditType == HatchEditPanel.HatchEditType.AddPoint) ? true : false, panel.OnContextMenuClicked);
                contextPanel.AddButton("頂点の移動", null, "MovePoint", true, (panel.EditType == HatchEditPanel.HatchEditType.MovePoint) ? true : false, panel.OnContextMenuClicked);
                contextPanel.AddButton("頂点の削除", null, "DeletePoint", true, (panel.EditType == HatchEditPanel.HatchEditType.DeletePoint) ? true : false, panel.OnContextMenuClicked);
                contextPanel.AddButton("曲線の編集", null, "EditCurve", true, (panel.EditType == HatchEditPanel.HatchEditType.EditCurve) ? true : false, panel.OnContextMenuClicked);

                // SetPanel keeps at most one of the two option panels, so at most one section is
                // appended.
                if (moveLinePanel != null) {
                    contextPanel.AddSeparator();
                    HatchMoveLinePanel panel = new HatchMoveLinePanel();
                    panel.InitContextPanel(this.moveLinePanel);
                    contextPanel.AddControl(panel);
                }

                if (addPointPanel != null) {
                    contextPanel.AddSeparator();
                    HatchAddPointPanel panel = new HatchAddPointPanel();
                    panel.InitContextPanel(this.addPointPanel);
                    // The copy gets the same handler as the live panel, so toggling entity picking
                    // from the menu also switches the picker.
                    panel.IsSelectEntityChanged += IsSelectEntityChanged;
                    contextPanel.AddControl(panel);
                }

                contextForm.Panel = contextPanel;
            } else {

                // Tracker mode shows only the option-panel copy. AddPoint cannot be requested in
                // tracker mode, so only the MoveLine panel can be present here.
                if (moveLinePanel != null) {
                    HatchMoveLinePanel panel = new HatchMoveLinePanel();
                    panel.InitContextPanel(this.moveLinePanel);
                    contextForm.Panel = panel;
                }

                if (addPointPanel != null) {
                    HatchAddPointPanel panel = new HatchAddPointPanel();
                    panel.InitContextPanel(this.addPointPanel);
                    panel.IsSelectEntityChanged += IsSelectEntityChanged;
                    contextForm.Panel = panel;
                }

            }
        }

        // HatchEditPanelで編集タイプが変更された時に呼ばれます。
        private void HatchEditPanelChanged(object sender, EventArgs args) {
            // Changing the type in the middle of a pick throws away the half-done edit: rubber
            // marks, pending updates and all picks. The new mode therefore starts clean.
            if (SelectItem != null) {
                rubberOfPrimitive.Visible = false;
                rubberOfPrimitive.Clear();
                CancelUpdateEntities();
                selectPoint.Clear();
                selectPointAdd.Clear();
                selectLineEntity.Clear();
                SelectItem = null;
            }
            // Option panels, trackers and the prompt are then rebuilt for the new type.
            editType = panel.EditType;
            SetPanel();
            CreateTrackers();
        }

        // HatchMoveLinePanelで角度を維持変更された時に呼ばれます。
        private void IsKeepAngleChanged(object sender, EventArgs args) {
            // Passes the keep-angle change to RepeatTemp; MoveLine reads the option afresh from
            // moveLinePanel every time it runs.
            RepeatTemp();
        }

        // HatchAddPointPanelでエンティティ指定かどうか
        private void IsSelectEntityChanged(object sender, EventArgs args) {
            // The picker is swapped only while a pick is in progress. When trackers are showing,
            // SetAddPointMode reads the flag after the next tracker click.
            if (SelectItem != null) {
                SetAddPointMode();
            }
        }

        /// <summary>
        /// Keeps the option panels in step with editType: the MoveLine panel exists only in
        /// MoveLine mode and the AddPoint panel only in AddPoint mode. Each is created once with
        /// its change handler, then removed and set to null on leaving that mode.
        /// </summary>
        private void SetPanel() {
            if (editType == HatchEditPanel.HatchEditType.MoveLine) {
                if (moveLinePanel == null) {
                    moveLinePanel = new HatchMoveLinePanel();
                    moveLinePanel.IsKeepAngleChanged += IsKeepAngleChanged;
                    AddPanel(moveLinePanel);
                }
            } else {
                if (moveLinePanel != null) {
                    RemovePanel(moveLinePanel);
                    moveLinePanel = null;
                }
            }

            if (editType == HatchEditPanel.HatchEditType.AddPoint) {
                if (addPointPanel == null) {
                    addPointPanel = new HatchAddPointPanel();
                    addPointPanel.IsSelectEntityChanged += IsSelectEntityChanged;
                    AddPanel(addPointPanel);
                }
            } else {
                if (addPointPanel != null) {
                    RemovePanel(addPointPanel);
                    addPointPanel = null;
                }
            }
        }

        /// <summary>
        /// With no picker active, the prompt asks which edge or vertex to choose; with one active,
        /// it asks for the destination or positions. DeletePoint and EditCurve have no second-stage
        /// case, so the earlier prompt stays.
        /// </summary>
        private void SetOperationMessage() {
            if (SelectItem == null) {
                switch (editType) {
                    case HatchEditPanel.HatchEditType.MoveLine:
                        this.OperationMessage = "移動する辺を指定します";
                        break;
                    case HatchEditPanel.HatchEditType.DivideLine:
                        this.OperationMessage = "分割する辺を指定します";
                        break;
                    case HatchEditPanel.HatchEditType.AddPoint:
                        this.OperationMessage = "頂点を追加する辺を指定します";
                        break;
                    case HatchEditPanel.HatchEditType.MovePoint:
                        this.OperationMessage = "移動する頂点を指定します";
                        break;
                    case HatchEditPanel.HatchEditType.DeletePoint:
                        this.OperationMessage = "削除する頂点を指定します";
                        break;
                    case HatchEditPanel.HatchEditType.EditCurve:
						this.OperationMessage = "円弧と角を切り替える頂点を指定します";
						break;
                }
            } else {
                switch (editType) {
                    case HatchEditPanel.HatchEditType.MoveLine:
                        this.OperationMessage = "移動先を指定します";
                        break;
                    case HatchEditPanel.HatchEditType.DivideLine:
                        this.OperationMessage = "分割する位置を指定して、右クリックの「確定(Enter)」を選択します。";
                        break;
                    case HatchEditPanel.HatchEditType.AddPoint:
                        // In AddPoint the prompt depends on which picker SetAddPointMode armed.
                        SelectPoint selectPoint = selectPointAdd;
                        if (SelectItem == selectPoint) {
                            this.OperationMessage = "追加する位置を指定して、右クリックの「確定(Enter)」を選択します。";
                        } else {
                            SelectEntity selectEntity = this.selectLineEntity;
                            if (SelectItem == selectEntity) {
                                this.OperationMessage = "追加する線または、領域が閉じられていないポリラインを選択します";
                            }
                        }
                        break;
                    case HatchEditPanel.HatchEditType.MovePoint:
                        this.OperationMessage = "移動先を指定します";
                        break;
                }
            }
        }

        /// <summary>
        /// Replaces all trackers with a fresh set for editType, built from the hatch's current
        /// vertices, so the index in each tracker name matches the current outline. It then
        /// repaints and updates the prompt.
        /// </summary>
        private void CreateTrackers() {
            ClearTracker();

            switch (editType) {
                case HatchEditPanel.HatchEditType.MoveLine:
                    CreateMoveLineTrackers();
                    break;
                case HatchEditPanel.HatchEditType.DivideLine:
                    CreateDivideLineTrackers();
                    break;
                case HatchEditPanel.HatchEditType.AddPoint:
                    CreateAddPointTrackers();
                    break;
                case HatchEditPanel.HatchEditType.MovePoint:
                    CreateMovePointTrackers();
                    break;
                case HatchEditPanel.HatchEditType.DeletePoint:
                    CreateDeletePointTrackers();
                    break;
                case HatchEditPanel.HatchEditType.EditCurve:
                    CreateEditCurveTrackers();
                    break;
            }
            Invalidate();

            SetOperationMessage();
        }

        /// <summary>
        /// Places one tracker per edge at the edge's midpoint. The name encodes i, and the click
        /// handler parses it back as the edge's start vertex.
        /// </summary>
        private void CreateMoveLineTrackers() {
            Trackers trackers = new Trackers();
            PointArray vertices = targetEntity.GetVertices();
            for (int i = 0; i < vertices.Count; i++) {
                TrackerOnLine tracker = new TrackerOnLine();
                tracker.Clicked += MoveLine;
                tracker.Type = TrackerType.Normal;
                tracker.ClientColorNo = SystemColorNo.TrackerYellow;
                tracker.ToolTipText = "辺を移動します";
                tracker.LayoutID = layout.ID;
                tracker.Viewport = viewport;
                tracker.Name = PrmName.get_PassCenterPoints(i);
                Point startPoint = vertices[i];
                tracker.StartPoint = startPoint;
                int next;
                // The last edge closes the outline: with 4 vertices, tracker 3 runs from vertex 3
                // back to vertex 0 and sits at their average.
                if (i == vertices.Count - 1) {
                    next = 0;
                } else {
                    next = i + 1;
                }
                Point endPointtemp = vertices[next];
                tracker.EndPoint = endPointtemp;
                Point endPoint = vertices[next];
                Point point = (vertices[i] + endPoint) / 2.0;
                tracker.Point = point;
                trackers.Add(tracker);
            }
            AddTrackers(trackers);
        }

        /// <summary>
        /// Same per-edge layout as the MoveLine trackers, but clicks go to DivideLine.
        /// </summary>
        private void CreateDivideLineTrackers() {
            Trackers trackers = new Trackers();
            PointArray vertices = targetEntity.GetVertices();
            for (int i = 0; i < vertices.Count; i++) {
                TrackerOnLine tracker = new TrackerOnLine();
                tracker.Clicked += DivideLine;
                tracker.Type = TrackerType.Normal;
                tracker.ClientColorNo = SystemColorNo.TrackerRed;
                tracker.ToolTipText = "辺を分割します";
                tracker.LayoutID = layout.ID;
                tracker.Viewport = viewport;
                tracker.Name = PrmName.get_PassCenterPoints(i);
                Point startPoint = vertices[i];
                tracker.StartPoint = startPoint;
                int next;
                if (i == vertices.Count - 1) {
                    next = 0;
                } else {
                    next = i + 1;
                }
                Point endPointtemp = vertices[next];
                tracker.EndPoint = endPointtemp;
                Point endPoint = vertices[next];
                Point point = (vertices[i] + endPoint) / 2.0;
                tracker.Point = point;
                trackers.Add(tracker);
            }
            AddTrackers(trackers);
        }

        /// <summary>
        /// Per-edge trackers again; a click chooses the edge after whose start vertex new vertices
        /// are inserted.
        /// </summary>
        private void CreateAddPointTrackers() {
            Trackers trackers = new Trackers();
            PointArray vertices = targetEntity.GetVertices();
            for (int i = 0; i < vertices.Count; i++) {
                TrackerOnLine tracker = new TrackerOnLine();
                tracker.Clicked += AddPoint;
                tracker.Type = TrackerType.Normal;
                tracker.ClientColorNo = SystemColorNo.TrackerYellow;
                tracker.ToolTipText = "頂点を追加します";
                tracker.LayoutID = layout.ID;
                tracker.Viewport = viewport;
                tracker.Name = PrmName.get_PassCenterPoints(i);
                Point startPoint = vertices[i];
                tracker.StartPoint = startPoint;
                int next;
                if (i == vertices.Count - 1) {
                    next = 0;
                } else {
                    next = i + 1;
                }
                Point endPointtemp = vertices[next];
                tracker.EndPoint = endPointtemp;
                Point endPoint = vertices[next];
                Point point = (vertices[i] + endPoint) / 2.0;
                tracker.Point = point;
                trackers.Add(tracker);
            }
            AddTrackers(trackers);
        }

        /// <summary>
        /// One tracker on each vertex, named with its index so the click knows which vertex to
        /// move.
        /// </summary>
        private void CreateMovePointTrackers() {
            Trackers trackers = new Trackers();
            PointArray vertices = targetEntity.GetVertices();
            for (int i = 0; i < vertices.Count; i++) {
                Tracker tracker = new Tracker();
                tracker.Clicked += MovePoint;
                tracker.Type = TrackerType.Normal;
                tracker.ClientColorNo = SystemColorNo.TrackerRed;
                tracker.ToolTipText = "頂点を移動します";
                tracker.LayoutID = layout.ID;
                tracker.Viewport = viewport;
                tracker.Name = PrmName.get_PassPoints(i);
                Point point = vertices[i];
                tracker.Point = point;
                trackers.Add(tracker);
            }
            AddTrackers(trackers);
        }
 
        /// <summary>
        /// One tracker per vertex; a click removes that vertex at once unless the hatch has three
        /// or fewer vertices.
        /// </summary>
        private void CreateDeletePointTrackers() {
           Trackers trackers = new Trackers();
            PointArray vertices = targetEntity.GetVertices();
            for (int i = 0; i < vertices.Count; i++) {
                Tracker tracker = new Tracker();
                tracker.Clicked += DeletePoint;
                tracker.Type = TrackerType.Normal;
                tracker.ClientColorNo = SystemColorNo.TrackerBlue;
                tracker.ToolTipText = "頂点を削除します";
                tracker.LayoutID = layout.ID;
                tracker.Viewport = viewport;
                tracker.Name = PrmName.get_PassPoints(i);
                Point point = vertices[i];
                tracker.Point = point;
                trackers.Add(tracker);
            }
            AddTrackers(trackers);
        }

        /// <summary>
        /// A corner with radius zero or less gets one tracker that turns it into an arc. A rounded
        /// corner gets two: one at the vertex that makes it sharp again, and one at the matching
        /// entry of GetCornerRoundedVertices that starts a radius drag. Both trackers of a corner
        /// carry the same index.
        /// </summary>
        private void CreateEditCurveTrackers() {
            Trackers trackers = new Trackers();
          
            PointArray vertices = targetEntity.GetVertices();
            Point point;
			Point points;
            Point pointt = new Point();
			PointArray rootVertices = targetEntity.GetCornerRoundedVertices();
            for (int i = 0; i < vertices.Count; i++) {
                if (targetEntity.get_Radius(i)<= 0) {
                    Tracker tracker1 = new Tracker();
                    tracker1.Clicked += SwitchCurve;
                    tracker1.Type = TrackerType.Normal;
                    tracker1.ClientColorNo = SystemColorNo.TrackerPurple;
                    tracker1.ToolTipText = "頂点を円弧にします";
                    tracker1.LayoutID = layout.ID;
                    tracker1.Viewport = viewport;
                    tracker1.Name = PrmName.get_PassPoints(i);
                     points = vertices[i];
                    tracker1.Point = points;
					trackers.Add(tracker1);
                } else {
                    Tracker tracker2 = new Tracker();
                    tracker2.Clicked += SwitchCurve;
                    tracker2.Type = TrackerType.Normal;
                    tracker2.ClientColorNo = SystemColorNo.TrackerPurple;
                    tracker2.ToolTipText = "頂点を角にします";
                    tracker2.LayoutID = layout.ID;
                    tracker2.Viewport = viewport;
                    tracker2.Name = PrmName.get_PassPoints(i);
                     pointt = vertices[i];
                    tracker2.Point = pointt;
					trackers.Add(tracker2);
					Tracker tracker = new Tracker();
					tracker.Clicked += EditCurve;
					tracker.Type = TrackerType.Normal;
					tracker.ClientColorNo = SystemColorNo.TrackerOrange;
					tracker.ToolTipText = "曲がりの半径を変更します";
					tracker.LayoutID = layout.ID;
					tracker.Viewport = viewport;
					tracker.Name = PrmName.get_PassPoints(i);
					 point = rootVertices[i];
					tracker.Point = point;
					trackers.Add(tracker);
				}
 
            }
            AddTrackers(trackers);

		}


        /// <summary>
        /// Shifts edge editIndex→next sideways by the dragged distance. Without keep-angle, both
        /// ends move the same distance along the edge normal. With it, each end slides along its
        /// neighbouring edge so those edges keep their direction.
        /// </summary>
        private void MoveLine(SelectedVectorOnAxis selectedVectorOnAxis) {
            bool isKeepAngle = moveLinePanel.IsKeepAngle;

					   
            // Indices around the edge, wrapping at both ends. startIndex is the previous vertex,
            // target1Index and target2Index are the edge's own vertices, and endIndex is the
            // vertex after. With 5 vertices and editIndex 4: start 3, targets 4 and 0, end 1.
            int startIndex;
            if (editIndex == 0) {
                startIndex = targetEntity.VertexCount - 1;
            } else {
                startIndex = editIndex - 1;
            }
            // 移動する線の対象頂点
            int target1Index = editIndex;
            // 移動する線の対象頂点
            int target2Index;
            if (editIndex == targetEntity.VertexCount - 1) {
                target2Index= 0;
            } else {
                target2Index = editIndex+1;
            }
            int endIndex;
            if (target2Index == targetEntity.VertexCount - 1) {
                endIndex = 0;
            } else {
                endIndex = target2Index+1;
            }
            
            // start and target1 are the moved edge's two vertices; sp and ep are the outer
            // neighbours.
            Point start = targetEntity.get_Vertex(target1Index);
            Point sp = targetEntity.get_Vertex(startIndex);
            Point target1 = targetEntity.get_Vertex(target2Index);
            Point ep = targetEntity.get_Vertex(endIndex);

            // 移動する辺の延長線
            Point target1Pv = target1 - start;
            Point target1Uv = target1Pv.UnitVector();
            // 移動する辺の延長線
            Point startPv = start - sp;
            Point startUv = startPv.UnitVector();
            // 移動する辺の延長線
            Point endPv = target1 - ep;
            Point endUv = endPv.UnitVector();

            // 移動距離
            double value = selectedVectorOnAxis.Value;

            // 移動方向
            Point lineVector = target1Uv;
            // Rotating the edge direction by 90 degrees about the hatch normal gives the direction
            // the edge is pushed; a negative value pushes it the other way.
            lineVector.RotateV(targetEntity.Normal, 90);

            // 変形した辺系列を１直線にして移動する場合
            if (startUv.IsParallel(target1Uv)) {
                // 対象頂点を挿入する
                targetEntity.InsertVertex(editIndex, start);
                // The inserted copy keeps the old corner where it was, so the parallel neighbour
                // stays put and a new joining edge appears. The moved edge's first vertex now sits
                // one slot later, and the indices are moved on to match.
                if (editIndex == targetEntity.VertexCount - 1) {
                    target1Index = 0;
                } else {
                    target1Index = target1Index + 1;
                }
                if (target1Index == targetEntity.VertexCount - 1) {
                    target2Index = 0;
                } else {
                    target2Index = target1Index + 1;
                }
                // An empty vector gives a zero valvavan product below, which selects the plain
                // perpendicular move.
                startUv = Point.Empty;
            }
            // The same split is made at the far end when the next neighbour is parallel: a copy of
            // target1 is inserted at target2Index, and target1Index is reset to the vertex before
            // it.
            if (endUv.IsParallel(target1Uv)) {
                targetEntity.InsertVertex(target2Index, target1);
                if (target2Index == 0) {
                    startIndex = targetEntity.VertexCount - 1;
                } else {
                    startIndex = target2Index - 1;
                }
                target1Index = startIndex;
                endUv = Point.Empty;
            }

            // 移動方向ベクトルと平行でない時は移動幅をあわせる
            double startInnerProduct = Point.Valvavan(lineVector, startUv);
            double endInnerProduct = Point.Valvavan(lineVector, endUv);
            // Dividing by the valvavan product scales each end so its perpendicular offset equals the
            // dragged value. With value 5 and a valvavan of 0.5, the end slides 10 along its
            // neighbouring edge. A near-zero valvavan would blow this up, so that case falls back to
            // the perpendicular move.
            if (!Calc.IsNearZero(startInnerProduct) && !Calc.IsNearZero(endInnerProduct) && isKeepAngle) {
                // 移動幅
                Point newVector = (startUv * value) / (startInnerProduct);
                Point newStart = start + newVector;
                // 移動幅
                Point sameV = (endUv * value) / (endInnerProduct);
                Point newEnd = target1 + sameV;

                if (targetEntity.VertexCount >= 4) {
                    // 移動した頂点が重なった時は、辺の最小限の数を保持するために、中間点に頂点を移動します。
                    Line crossPoint = new Line();
                    // GetCrossPoint fills a Line between the two end paths. The edge is collapsed
                    // only when that line's midpoint lies on either path, start→newStart or
                    // target1→newEnd, and the method returns right after.
                    if (ValleLia.Math.Line.GetCrossPoint(start, newStart, target1, newEnd, ref crossPoint)) {
                        Point middle = crossPoint.Middle;
                        if (ValleLia.Math.Line.IsOnLine(start, newStart, middle) || ValleLia.Math.Line.IsOnLine(target1, newEnd, middle)) {
                            targetEntity.SetVertex(target1Index, middle);
                            targetEntity.RemoveVertexAt(target2Index);
                            return;
                        }
                    }
                }

                targetEntity.SetVertex(target1Index, newStart);
                targetEntity.SetVertex(target2Index, newEnd);
            } else {
                // Plain move, also used when either product is near zero or was zeroed by the
                // parallel cases above: with value 5, both ends move 5 along lineVector.
                Point newStart = start + lineVector * value;
                targetEntity.SetVertex(target1Index, newStart);
                Point newEnd = target1 + lineVector * value;
                targetEntity.SetVertex(target2Index, newEnd);
            }

            // Shape changes end by adjusting the pattern base point and removing outside openings;
            // the other edit methods end the same way.
            targetEntity.AdjustPatternBasePoint();
            targetEntity.RemoveOutsideOpenings();
        }

        /// <summary>
        /// Starts an edge drag. It stores the edge index and sets the axis through the edge
        /// midpoint, perpendicular to the edge in the hatch plane, so the picked value is the
        /// sideways distance MoveLine(SelectedVectorOnAxis) applies. Trackers are cleared during
        /// the drag.
        /// </summary>
        private void MoveLine(int index) {
            int next;
            if (index == targetEntity.VertexCount - 1) {
                next = 0;
            } else {
                next = index + 1;
            }
            Point point = targetEntity.get_Vertex(next);
            Point middle = (targetEntity.get_Vertex(index) + point) / 2.0;
            Point start = targetEntity.get_Vertex(index);
            Point pv = targetEntity.get_Vertex(next) - start;
            Point uv = pv.UnitVector();
            Point normal = targetEntity.Normal;
            uv.RotateV(normal, 90);
            editIndex = index;
            selectVectorOnAxis.SetAxis(DrawingMode, middle, uv);
            SelectItem = selectVectorOnAxis;
            ClearTracker();
            SetOperationMessage();
        }

        /// <summary>
        /// Each tracker handler parses the index back from the tracker name and passes it to the
        /// matching index overload.
        /// </summary>
        private void MoveLine(Tracker tracker, TrackerEventArgs args) {
            int index = StringConvert.GetParameterParenthesisToInt(tracker.Name, 0);
            MoveLine(index);
        }

        /// <summary>
        /// Projects every picked point onto the line through edge editIndex→next, sorts them with
        /// the edge vector, and inserts them one after another starting at next. Example: editIndex
        /// 2 with two picks inserts at 3 and 4, which pushes the old vertex 3 to slot 5.
        /// </summary>
        private void DivideLine(List<SelectedPoint> selectedPoints) {
            int next;
            if (editIndex == targetEntity.VertexCount - 1) {
                next = 0;
            } else {
                next = editIndex + 1;
            }
            Line line = new ValleLia.Math.Line();
            Point start = targetEntity.get_Vertex(editIndex);
            line.S = start;
            Point end = targetEntity.get_Vertex(next);
            line.E = end;
            PointArray points = new PointArray(selectedPoints.Count);
            for (int i = 0; i < selectedPoints.Count; i++) {
                points.Add(line.Project(selectedPoints[i].Point));
            }

            Point vector = line.Vector;
            points.Sort(vector);

            for (int i = 0; i < points.Count; i++) {
                Point point = points[i];
                targetEntity.InsertVertex(i + next, point);
            }
        }
        /// <summary>
        /// Begins collecting divide points for the edge with an emptied picker; the points are
        /// inserted only on Enter.
        /// </summary>
        private void DivideLine(int index) {
            editIndex = index;
            selectPoint.Clear();
            selectPoint.SetBasePoint();
            SelectItem = selectPoint;
            ClearTracker();
            SetOperationMessage();
        }

        private void DivideLine(Tracker tracker, TrackerEventArgs args) {
            int index = StringConvert.GetParameterParenthesisToInt(tracker.Name, 0);
            DivideLine(index);
        }

        /// <summary>
        /// Rebuilds the divide marks from scratch: a PlusX mark at each picked point's projection
        /// on the edge. For the hover point it also adds a mark and a line from the projection to
        /// the mouse, but only when the projection lies on the edge segment.
        /// </summary>
        private void DivideLineRubber(List<SelectedPoint> selectedPoints, SelectedPoint tempPoint) {
            rubberOfPrimitive.Clear();
            int next;
            if (editIndex == targetEntity.VertexCount - 1) {
                next = 0;
            } else {
                next = editIndex + 1;
            }
            Line line = new ValleLia.Math.Line();
            Point start = targetEntity.get_Vertex(editIndex);
            line.S = start;
            Point end = targetEntity.get_Vertex(next);
            line.E = end;
            foreach(SelectedPoint selectedPoint in selectedPoints) {
                Primitives.Point primitive = new Primitives.Point();
                primitive.Type = PointMark.Type.PlusX;
                primitive.PenColor = 1003;
                primitive.PenPattern = 1;
                primitive.PenWidth = 1;
                Point projectPoint = line.Project(selectedPoint.Point);
                primitive.Location = projectPoint;
                rubberOfPrimitive.Add(primitive);
            }

            if (tempPoint != null) {
                Point projectPoint = line.Project(tempPoint.Point);
                Point mousePoint = tempPoint.Point;
                if (line.IsOnLine(projectPoint)) {
                    Primitives.Point primitive = new Primitives.Point();
                    primitive.Type = PointMark.Type.PlusX;
                    primitive.PenColor = 1003;
                    primitive.PenPattern = 1;
                    primitive.PenWidth = 1;
                    primitive.Location = projectPoint;
                    rubberOfPrimitive.Add(primitive);
                    Primitives.Line primitiveLine = new Primitives.Line();

                    primitiveLine.PenColor = 1003;
                    primitiveLine.PenPattern = 1;
                    primitiveLine.PenWidth = 1;
                    ValleLia.Math.Line projectLine = new ValleLia.Math.Line(projectPoint, mousePoint);
                    primitiveLine.Shape = projectLine;
                    rubberOfPrimitive.Add(primitiveLine);
                }
                // With a hover point the marks are shown even if its projection fell off the edge;
                // without one they are shown only once a point has been picked.
                rubberOfPrimitive.Visible = true;
            } else {
                rubberOfPrimitive.Visible = selectPoint.Count >= 1;
            }
        }

        // マウスで点を選択して、選択が確定する前に選択要求する時に呼ばれます。
        // 選択中の点に対して選択が確定する前に処理を行う事ができます。
        // 戻り値：選択を許可するかを返します。
        private bool OnSelectingPointDivideLine(SelectedPoint tempPoint) {
            // For a paper-space hatch, a point with no layout or a different layout is refused
            // before the edge test.
            if (targetEntity.PaperModel) {
                if (tempPoint == null || tempPoint.Layout == null) {
                    return false;
                }
                if (tempPoint.Layout.ID != targetEntity.LayoutID) {
                    return false;
                }
            }

            int next;
            if (editIndex == targetEntity.VertexCount - 1) {
                next = 0;
            } else {
                next = editIndex + 1;
            }

            Line line = new ValleLia.Math.Line();
            Point start = targetEntity.get_Vertex(editIndex);
            line.S = start;
            Point end = targetEntity.get_Vertex(next);
            line.E = end;
            // Accepts the pick only when its projection lies on the edge segment, so divide points
            // fall between the edge's two vertices.
            Point projectPoint = line.Project(tempPoint.Point);
            return line.IsOnLine(projectPoint);
        }

        /// <summary>
        /// Arms the AddPoint picker: entity picking when the option panel asks for it, otherwise
        /// point picking from a fresh base point. Each switch starts with an empty picker.
        /// </summary>
        private void SetAddPointMode() {
            if (editType == HatchEditPanel.HatchEditType.AddPoint) {
                if (addPointPanel != null && addPointPanel.IsSelectEntity) {
                    selectLineEntity.Clear();
                    SelectItem = selectLineEntity;
                } else {
                    selectPointAdd.Clear();
                    selectPointAdd.SetBasePoint();
                    SelectItem = selectPointAdd;
                }
            }
        }

        /// <summary>
        /// Splices the picked entities' points into the outline after vertex editIndex. index stays
        /// on the next free slot, so entities go in in pick order. Each one is oriented by its
        /// distance from the vertex just before that slot: the edge start for the first entity, and
        /// the last inserted point after that.
        /// </summary>
        private void AddPoint(DbEntities entites) {
            int index = editIndex + 1;

            foreach (DbEntity dbEntity in entites) {
                ValleLia.Entities.General.Line line = dbEntity as ValleLia.Entities.General.Line;
                if (line != null) {
                    Point startPoint = targetEntity.get_Vertex(index-1);
                    Point p1 = line.StartPoint;
                    Point p2 = line.EndPoint;
                    double distance1 = p1.Distance(startPoint);
                    double distance2 = p2.Distance(startPoint);

                    // A line goes in start first when its start is as close as its end or closer
                    // to the previous vertex; otherwise end first. Example: previous vertex (0,0)
                    // and a line from (5,0) to (1,0) give distances 5 and 1, so (1,0) is inserted
                    // before (5,0).
                    if (distance1 <= distance2) {
                        Point point = line.StartPoint;
                        int currentIndex = index;
                        index = index +1;
                        targetEntity.InsertVertex(currentIndex,point);
                        Point point2 = line.EndPoint;
                        int currentIndex2 = index;
                        index = index +1;
                        targetEntity.InsertVertex(currentIndex2, point2);

                    } else {

                        Point point3 = line.EndPoint;
                        int currentIndex3 = index;
                        index = index +1;
                        targetEntity.InsertVertex(currentIndex3, point3);
                        Point point4 = line.StartPoint;
                        int currentIndex4 = index;
                        index = index +1;
                        targetEntity.InsertVertex(currentIndex4, point4);

                    }

                }
                Polyline polyline = dbEntity as Polyline;
                if (polyline != null) {
                    // Closed polylines are skipped. An open one adds all its points, in forward or
                    // reverse order by the same nearest-end rule.
                    if (!(polyline != null && !polyline.Closed)) {
                        continue;
                    }
                    Point point5 = targetEntity.get_Vertex(index - 1);
                    Point p1 = polyline.StartPoint;
                    Point p2 = polyline.EndPoint;
                    double distance1 = p1.Distance(point5);
                    double distance2 = p2.Distance(point5);
                    int i;
                    int j;
                    if (distance1 <= distance2) {
                        for (i = 0; i < polyline.Points.Count; i++) {
                            Point point = polyline.Points[i];
                            int currentIndex = index;
                            index = index + 1;
                            targetEntity.InsertVertex(currentIndex, point);
                        }
                    }
                    else {

                     for (j = polyline.Points.Count - 1; j >= 0; j--) {
                        Point points = polyline.Points[j];
                        int currentIndex = index;
                        index = index + 1;
                        targetEntity.InsertVertex(currentIndex, points);
                     }
                    }


                }
            }

            targetEntity.AdjustPatternBasePoint();
            targetEntity.RemoveOutsideOpenings();
        }

        /// <summary>
        /// Inserts the picked points in pick order right after vertex editIndex, and the hover
        /// point, when given, after them as a preview vertex. Example: editIndex 1 puts two picks
        /// at 2 and 3 and the hover point at 4.
        /// </summary>
        private void AddPoint(List<SelectedPoint> selectedPoints, SelectedPoint tempPoint) {

            int index = editIndex + 1;
            foreach (SelectedPoint selectedPoint in selectedPoints) {
                int currentIndex = index;
                index = index +1;
                targetEntity.InsertVertex(currentIndex, selectedPoint.Point);
            }
            if (tempPoint != null) {
                targetEntity.InsertVertex(index, tempPoint.Point);
            }

            targetEntity.AdjustPatternBasePoint();
            targetEntity.RemoveOutsideOpenings();
        }

        /// <summary>
        /// Tracker click for AddPoint: remembers the edge and arms the point or entity picker
        /// according to the option panel.
        /// </summary>
        private void AddPoint(int index) {
            editIndex = index;
            SetAddPointMode();
            ClearTracker();
            SetOperationMessage();
        }

        private void AddPoint(Tracker tracker, TrackerEventArgs args) {
            int index = StringConvert.GetParameterParenthesisToInt(tracker.Name, 0);
            AddPoint(index);
        }


        /// <summary>
        /// Only plain lines and polylines that are not closed can supply vertices, which matches
        /// the polyline filter in AddPoint(DbEntities).
        /// </summary>
        private bool OnSelectingEntityAddPoint(DbEntity entity) {
            if (entity is ValleLia.Entities.General.Line) {
                return true;
            }
            Polyline polyline = entity as Polyline;
            if (polyline != null && !polyline.Closed) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Puts vertex editIndex at the picked point; used for hover previews and for the final
        /// pick.
        /// </summary>
        private void MovePoint(SelectedPoint selectedPoint) {
            targetEntity.SetVertex(editIndex, selectedPoint.Point);

            targetEntity.AdjustPatternBasePoint();
            targetEntity.RemoveOutsideOpenings();
        }
        /// <summary>
        /// Starts a vertex move with the picker's base point set to the vertex's current position.
        /// </summary>
        private void MovePoint(int index) {
            editIndex = index;
            selectPoint.Clear();
            Point point = targetEntity.get_Vertex(index);
            selectPoint.SetBasePoint(point);
            SelectItem = selectPoint;
            ClearTracker();
            SetOperationMessage();
        }

        private void MovePoint(Tracker tracker, TrackerEventArgs args) {
            int index = StringConvert.GetParameterParenthesisToInt(tracker.Name, 0);
            MovePoint(index);
        }

        /// <summary>
        /// Refuses with an error message when the hatch has three or fewer vertices, so this edit
        /// never leaves fewer than three. Otherwise it removes the vertex and commits at once, with
        /// no preview stage.
        /// </summary>
        private void DeletePoint(int index) {
            if (targetEntity.VertexCount <= 3) {
                Message.Error("網掛けの頂点数を３点より少なくすることはできません");
                return;
            }
            targetEntity.RemoveVertexAt(index);
            targetEntity.AdjustPatternBasePoint();
            targetEntity.RemoveOutsideOpenings();

            FlushUpdateEntities();

            SelectItem = null;
            if (isTrackerStart) {
                CommandEnd();
            } else {
                CreateTrackers();
            }
        }
 
        private void DeletePoint(Tracker tracker, TrackerEventArgs args) {
            int index = StringConvert.GetParameterParenthesisToInt(tracker.Name, 0);
            DeletePoint(index);
        }

        /// <summary>
        /// A negative drag makes the corner sharp again (radius 0).
        /// </summary>
        private void EditCurve(SelectedVectorOnAxis selectedVectorOnAxis) {
            int index = editIndex;
            if (selectedVectorOnAxis.Value < 0) {
                targetEntity.set_Radius(index, 0);
                return;
            }
            int next;
            if (index == targetEntity.VertexCount - 1) {
                next = 0;
            } else {
                next = index + 1;
            }
            int prev;
            if (index == 0) {
                prev = targetEntity.VertexCount - 1;
            } else {
                prev = index - 1;
            }
            Point point = targetEntity.get_Vertex(index);
            Point epv = targetEntity.get_Vertex(next) - point;
            Point euv = epv.UnitVector();
            Point point2 = targetEntity.get_Vertex(index);
            Point spv = targetEntity.get_Vertex(prev) - point2;
            Point suv = spv.UnitVector();

            // Turns the dragged distance v, measured from the corner along the bisector, into r =
            // v·s/(1−s), where s is the sine of half the angle Point.Angle reports. This is the
            // circle tangent to both edges whose nearest point to the corner lies v away. Example:
            // a 90 degree corner gives s ≈ 0.707, so v = 1 yields r ≈ 2.414.
            double angle = Point.Angle(euv, suv);
            double angle2 = 0.5 * angle;
            double value = System.Math.Sin(Angle.ToRadian(angle2));
            targetEntity.set_Radius(index, (-selectedVectorOnAxis.Value * value) / (value - 1.0));

            targetEntity.AdjustPatternBasePoint();
            targetEntity.RemoveOutsideOpenings();
        }
        
        /// <summary>
        /// Starts a radius drag at the vertex. The axis starts at the vertex and points along the
        /// mean of the unit vectors toward both neighbours, which is the bisector into the corner.
        /// </summary>
        private void EditCurve(int index) {
            int next;
            if (index == targetEntity.VertexCount-1) {
                next = 0;
            } else {
                next = index + 1;
            }
            int prev;
            if (index == 0) {
                prev = targetEntity.VertexCount - 1;
            } else {
                prev = index - 1;
            }
           Point point = targetEntity.get_Vertex(index);
            Point epv = targetEntity.get_Vertex(next) - point;
            Point euv = epv.UnitVector();
            Point point2 = targetEntity.get_Vertex(index);
            Point spv = targetEntity.get_Vertex(prev) - point2;
            Point suv = spv.UnitVector();
            Point dimensionerSpv = (euv + suv) / 2.0;
            Point dimensionerSuv = dimensionerSpv.UnitVector();
            editIndex = index;
            Point end = targetEntity.get_Vertex(index);
            selectVectorOnAxis.SetAxis(DrawingMode, end, dimensionerSuv);
            SelectItem = selectVectorOnAxis;
            ClearTracker();
            SetOperationMessage();
        }

        /// <summary>
        /// The radius tracker and the corner tracker of a rounded vertex share one name, so both
        /// parse to the same vertex.
        /// </summary>
        private void EditCurve(Tracker tracker, TrackerEventArgs args) {
            int index = StringConvert.GetParameterParenthesisToInt(tracker.Name, 0);
            EditCurve(index);
        }       
        
        /// <summary>
        /// Toggles a corner: a sharp one gets a radius, a rounded one goes back to 0, and the
        /// change is committed at once.
        /// </summary>
        private void SwitchCurve(int index) {
            if (targetEntity.get_Radius(index) <= 0) {
                int next;
                if (index == targetEntity.VertexCount - 1) {
                    next = 0;
                } else {
                    next = index + 1;
                }

                int prev;
                if (index == 0) {
                    prev = targetEntity.VertexCount - 1;
                } else {
                    prev = index - 1;
                }

               Point point = targetEntity.get_Vertex(index);
               Point epv = targetEntity.get_Vertex(next) - point;
               Point point2 = targetEntity.get_Vertex(index);
               Point spv = targetEntity.get_Vertex(prev) - point2;
               // Puts the arc's tangent points half the shorter adjacent edge away from the
               // corner, using r = tan(half angle)·length with the half angle taken from
               // Angle.ReviseHalf180. Example: edges 10 and 6 with a 90 degree angle give length 3
               // and r = 3.
               double length = System.Math.Min(epv.Length(),spv.Length()) * 0.5;
               double angle = Angle.ReviseHalf180(Point.Angle(epv, spv)) * 0.5;
               double value = System.Math.Tan(Angle.ToRadian(angle)) *length;
               targetEntity.set_Radius(index, value);
            } else {
                targetEntity.set_Radius(index, 0);
            }
            targetEntity.AdjustPatternBasePoint();
            targetEntity.RemoveOutsideOpenings();

            FlushUpdateEntities();

            SelectItem = null;
            if (isTrackerStart) {
                CommandEnd();
            } else {
                CreateTrackers();
            }
        }

        private void SwitchCurve(Tracker tracker, TrackerEventArgs args) {
            int index = StringConvert.GetParameterParenthesisToInt(tracker.Name, 0);
            SwitchCurve(index);
        }

    }
}
