/*
 * Runs an interactive command that edits one selected polyface solid. The user can move an edge,
 * move, add or delete vertices, switch edges between straight and arc, split the solid in two at
 * two vertices, or merge another solid into it. The panel's edit type decides which trackers
 * CreateTrackers builds and which selector is active. Tracker clicks record vertex indices in
 * moveIndex before a mode handler sets up an axis, a plane or a rubber line. Move callbacks draw a
 * preview that CancelUpdateEntities discards before each redraw, and select callbacks commit with
 * FlushUpdateEntities after measure links are remapped.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
    
using Message = ValleLia.Application.Message;

using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Forms;

using ValleLia.Drawing;
using ValleLia.Shading;

using ValleLia.Databases;

using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using Circle = ValleLia.Entities.General.Circle;
using Point = ValleLia.Math.Point;
using PolyfaceSolid = ValleLia.Entities.General.PolyfaceSolid;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.General
{
    //--------------------------------------------------------------------------------
    //      多角形柱の編集を行います。
    //--------------------------------------------------------------------------------
    public class PolyfaceSolidEdit : PointsEditCommand
    {
        /// <summary>
        /// Selection used only in Combination mode. It accepts whole entities, and
        /// OnSelectChangedEntity empties it after every pick so each merge starts from an empty
        /// selection.
        /// </summary>
        private SelectEntity editselectEntity;

        /// <summary>
        /// The one entity given at start. Its Layout and Viewport are copied onto every tracker, so
        /// the trackers draw in the same view as the solid.
        /// </summary>
        private SelectedEntity   selectedEntity;
        /// <summary>
        /// Created once in OnInitialize and put into SelectItem by mode. The plane selector serves
        /// point move and point add, and the axis selector serves edge move and arc insertion.
        /// </summary>
        private SelectVectorOnPlane   selectVectorOnPlane;
        /// <summary>
        /// Origin for offsets in PointAdd and ArcTypeChange. PointAddClickedEvent sets it to the
        /// second vertex of the clicked edge, and LineMoveClickedEvent sets it to the edge
        /// midpoint.
        /// </summary>
        private Point   basePoint;
        /// <summary>
        /// Points confirmed so far in PointAdd, in the order they were picked. They are inserted
        /// together at the edge's end index, and OnBack removes them one at a time from the end.
        /// </summary>
        private PointArray   selectedPoints;
        private SelectVectorOnAxis   selectVectorOnAxis;
        /// <summary>
        /// Rubber-band vertex picker, active for point move and point delete; its picks arrive in
        /// OnSelectTracker.
        /// </summary>
        private SelectTracker   selectTracker;

        private PolyfaceSolidEditPanel   panel;

        /// <summary>
        /// The solid being edited. Every edit, preview and tracker position reads this object or
        /// changes it.
        /// </summary>
        private PolyfaceSolid    entity;
        /// <summary>
        /// Unit direction perpendicular to the picked edge, set by LineMoveClickedEvent. Axis
        /// values are scaled by it, so an axis value of 5 moves points 5 units along it.
        /// </summary>
        private Point   moveVector;
        /// <summary>
        /// Vertex indices picked in the current step, and most branching depends on its count.
        /// Empty means nothing is picked. In edge, add and arc modes the second entry is the vertex
        /// after the first, so the last entry is the insertion index. Every commit and every cancel
        /// clears it.
        /// </summary>
        private List<int>  moveIndex;

        /// <summary>
        /// Preview line for Division. It runs from the first picked vertex to the cursor or to the
        /// hovered tracker.
        /// </summary>
        private RubberOfLine   rubberLineItem;

        /// <summary>
        /// Snapshot of the solid's measure link items, taken when a pick begins or just before a
        /// commit. It is later given to UpdateMeasureLinkItems after vertex indices have shifted.
        /// </summary>
        private MeasureLinkItems   myMeasureLinkItemsBf;
        /// <summary>
        /// Assigned only in OnEnter, from the link items read after the added points were inserted.
        /// </summary>
        private MeasureLinkItems   yourMeasureLinkItemsBf;

        //--------------------------------------------------------------------------------
        //      コンストラクタです。
        //--------------------------------------------------------------------------------
        public PolyfaceSolidEdit()
        {
            // Both collections are cleared, not replaced, between steps, so they are created once
            // for the whole command.
            this.moveIndex = new List<int>();
            this.selectedPoints = new PointArray();
        }

        //--------------------------------------------------------------------------------
        //      リボンコントロールの可能状態を設定します。
        //--------------------------------------------------------------------------------
        public static void OnCommandStatus(SelectEntity selectEntity,CommandStatus status)
        {
            // The command is enabled only when exactly one entity is selected and that entity is a
            // polyface solid. Any other selection leaves it disabled.
            status.Enabled = false;
            if (selectEntity.Count == 1) {                    
                if (selectEntity[0].Entity is PolyfaceSolid) {
                    status.Enabled = true;
                }
            }
        }


        //--------------------------------------------------------------------------------
        //      コマンドが開始されると呼ばれます。
        //
        //      <返り値>
        //        true (開始する)
        //        false(開始しない)
        //--------------------------------------------------------------------------------
        public override bool OnInitialize(string[] cmd,string[] args,SelectEntity selectEntity)
        {
            //--------------------------------------------------------------------------------
            //        選択エンティティが1個なら
            //--------------------------------------------------------------------------------
            this.ObjectStart = false;
            if (selectEntity.Count == 1) {
                this.ObjectStart = true;
            }
            else {
                return false;
            }

            SelectedEntity selectedEntity = selectEntity[0];

            this.selectedEntity = selectedEntity;
            //--------------------------------------------------------------------------------
            //        選択エンティティが多角形柱の場合
            //--------------------------------------------------------------------------------
            PolyfaceSolid entity = selectedEntity.Entity as PolyfaceSolid;
            // The field is assigned before the null check. If the single entity is not a solid,
            // initialization returns false and the command does not start.
            this.entity = entity;
            if (entity == null) {
                return false;
            }

            // The panel holds the current edit type. OnStart subscribes to its EditTypeChanged
            // event, and every mode decision reads panel.EditType.
            PolyfaceSolidEditPanel panel = new PolyfaceSolidEditPanel();
            this.panel = panel;
            this.AddPanel(panel,10);

            //--------------------------------------------------------------------------------
 	        //        ゴム線を取得
	        //--------------------------------------------------------------------------------
            RubberOfLine rubberLineItem = new RubberOfLine();
            this.rubberLineItem = rubberLineItem;
            // A single rubber line is registered for the whole command. Division shows and hides
            // it through Visible instead of adding and removing it.
            this.AddRubberItem(rubberLineItem);

            this.editselectEntity = new SelectEntity();
            this.selectVectorOnPlane = new SelectVectorOnPlane();
            this.selectVectorOnAxis = new SelectVectorOnAxis();
            this.selectTracker = new SelectTracker();

            // Restricts combination picks to whole entities. OnSelectingEntity narrows them
            // further to other solids with a parallel normal.
            this.editselectEntity.SelectMode = SelectEntity.SelectModeFlags.EntityOnly;

            return true;
        }
        //--------------------------------------------------------------------------------
        //        コマンドの開始後呼ばれます。
        //--------------------------------------------------------------------------------
        public override void OnStart()
        {
            // Chooses the starting selector from the panel's initial edit type by the same rule
            // EditTypeChanged uses. Modes that work only through tracker clicks run with no
            // selector.
            if (panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.Combination) {
                this.SelectItem = editselectEntity;
            }
            else if (panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointMove || panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointDelete) {
                this.SelectItem = selectTracker;
            }
            else {
                this.SelectItem = null;
            }
 	        
            // Subscribed after OnInitialize has created the selectors and the rubber line, all of
            // which the handler touches.
            panel.EditTypeChanged += new EventHandler(EditTypeChanged);

            this.CreateTrackers();
            

            this.SetOperationMessage();
        }
        //--------------------------------------------------------------------------------
        //        コマンドが終了される前に呼ばれます。
        //--------------------------------------------------------------------------------
        public override void OnEnd()
        {
        }

        //--------------------------------------------------------------------------------
        //        コマンドが終了されたあと呼ばれます。
        //--------------------------------------------------------------------------------
        public override void OnEnter()
        {
            
            // Enter commits PointAdd only while a selector is active. The preview is cancelled,
            // and all confirmed points are inserted together at the last index in moveIndex, which
            // is the end vertex of the clicked edge. Example: clicking edge 2→3 gives moveIndex
            // [2, 3], so the points go in at index 3, between the old vertices 2 and 3.
            if (this.SelectItem != null && panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointAdd) {
                this.CancelUpdateEntities();
                PointArray points = selectedPoints;

                int index = moveIndex.Count - 1;
                this.entity.InsertPoint(moveIndex[index], points);

                this.entity.AdjustBasePoint();

                // Link items captured at the edge click are moved onto the new segments before
                // Normalize, then written back to the solid with UpdateMeasureLinkItems.
                this.ResetPtAddLkInfo(myMeasureLinkItemsBf);

                this.yourMeasureLinkItemsBf = this.entity.GetMeasureLinkItems();
                this.entity.Normalize();
                this.entity.UpdateMeasureLinkItems(myMeasureLinkItemsBf);

                this.FlushUpdateEntities();
                this.CreateTrackers();
                this.selectedPoints.Clear();
                this.moveIndex.Clear();
                // Clearing the selector means the user must click another edge tracker before
                // adding more points.
                this.SelectItem = null;
                this.SetOperationMessage();
            }
            else {
                // In every other case Enter ends the command only when no pick is pending. With a
                // first pick recorded, it does nothing.
                if (this.moveIndex.Count == 0) {
                    this.CommandEnd();
                }
            }
        }

        //--------------------------------------------------------------------------------
        //        リボンコントロールの可能状態を設定します。
        //--------------------------------------------------------------------------------
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
            // Enter is disabled while a pick is pending in edge move, point move, arc change and
            // split. In PointAdd it stays disabled until an edge is chosen and at least one point
            // is confirmed. Delete and combine never leave a pending pick, so Enter stays enabled
            // for them.
            if (panel.EditType != PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointDelete
                && panel.EditType != PolyfaceSolidEditPanel.PolyfaceSolidEditType.Combination && this.moveIndex.Count > 0) {
                if (panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointAdd && this.moveIndex.Count > 1 && this.selectedPoints.Count > 0) {
                    status.Enabled = true;
                }
                else {
                    status.Enabled = false;
                }
            }
            // GC.KeepAlive keeps the command object reachable up to this call. The same call
            // closes most handlers below.
            GC.KeepAlive(this);
        }


        //--------------------------------------------------------------------------------
        //        Backキーが押された時に呼ばれます。
        //--------------------------------------------------------------------------------
        public override void OnBack()
        {
            bool cancel = false;

            // Each mode first undoes its own pending step. cancel is set only when such a step
            // exists, for example a first split vertex in Division or an active axis selector in
            // ArcTypeChange.
            switch (panel.EditType) {
                case PolyfaceSolidEditPanel.PolyfaceSolidEditType.LineMove:                   // 距離移動
                    if (this.SelectItem != null) {
                        this.SelectItem = null;
                        cancel = true;
                    }
                    break;
                case PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointMove:                  // 移動
                    if (this.SelectItem == selectVectorOnPlane) {
                        this.SelectItem = selectTracker;
                        cancel = true;
                    }
                    break;
                case PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointAdd:                  // 追加
                    if (this.selectedPoints.Count == 0 && this.SelectItem != null) {
                        this.SelectItem = null;
                        cancel = true;
                    }
                    break;
                case PolyfaceSolidEditPanel.PolyfaceSolidEditType.ArcTypeChange:             // 円弧切り替え
                    if (this.SelectItem == selectVectorOnAxis) {
                        this.SelectItem = null;
                        cancel = true;
                    }
                    break;
                case PolyfaceSolidEditPanel.PolyfaceSolidEditType.Division:                  // 分割
                    if (this.moveIndex.Count > 0) {
                        cancel = true;
                    }
                    break;
            }

            // Back is handled in this order: cancel the pending step; otherwise drop the last
            // confirmed added point and redraw the preview; otherwise undo the last committed
            // edit; otherwise end the command and reselect the entity.
            if (cancel) {
                this.CancelUpdateEntities();
                this.moveIndex.Clear();

                this.rubberLineItem.Clear();
                this.SetRedrawRubber();
                this.CreateTrackers();
            }
            else if (this.selectedPoints.Count > 0) {
                // Removes the most recent added point and hands the remaining ones back to the
                // plane selector. After three points have been added, pressing Back twice leaves
                // one.
                int index = selectedPoints.Count - 1;
                selectedPoints.RemoveAt(index);
                this.selectVectorOnPlane.ClearAdditionalPoint();
                this.selectVectorOnPlane.AddAdditionalPoint(selectedPoints);
                this.RepeatTemp();
            }
            else if (this.FlushCount > 0) {
                this.Undo();
                this.SetOperationMessage();
                this.CreateTrackers();
            }
            else {
                this.CancelUpdateEntities();
                this.ReSelectOnEnd = true;
                this.SelectItem = null;
                this.CommandEnd();
            }
        }

        //--------------------------------------------------------------------------------
        //        リボンコントロールの可能状態を設定します。
        //--------------------------------------------------------------------------------
        public override void OnBackStatus(CommandStatus status)
        {
            // Back is always enabled, because its last fallback ends the command.
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        //--------------------------------------------------------------------------------
        //        コンテキストメニューを表示する時に呼ばれます。
        //--------------------------------------------------------------------------------
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // Builds a context menu with one button per edit type, with the current type checked.
            // Each button only changes the panel's edit type.
            ContextPanel panel = new ContextPanel();

            bool check;
            string text ;

            check = this.panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.LineMove;
            text = "辺の移動";

            panel.AddButton(text,null,null,true,check,ClickContextMenuItemLineMove);

            check = this.panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointMove;
            text = "頂点の移動";

            panel.AddButton(text,null,null,true,check,ClickContextMenuItemPointMove);

            check = this.panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointAdd;
            text = "頂点の追加";

            panel.AddButton(text,null,null,true,check,ClickContextMenuItemPointAdd);

            check = this.panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointDelete;
            text = "頂点の削除";

            panel.AddButton(text,null,null,true,check,ClickContextMenuItemPointDelete);

            check = this.panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.ArcTypeChange;
            text = "円弧の切替";

            panel.AddButton(text,null,null,true,check,ClickContextMenuItemArcTypeChange);

            check = this.panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.Division;
            text = "分割";

            panel.AddButton(text,null,null,true,check,ClickContextMenuItemDivision);

            check = this.panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.Combination;
            text = "結合";

            panel.AddButton(text,null,null,true,check,ClickContextMenuItemCombination);

            contextForm.Panel = panel;

            GC.KeepAlive(this);
        }

        //--------------------------------------------------------------------------------
        //      ベクトル移動後に呼ばれます。
        //
        //      <引数>
        //        tempItem    ：作成したベクトル
        //--------------------------------------------------------------------------------
        public override void OnMoveVectorOnPlane(SelectedVectorOnPlane tempItem)
        {
            // Preview only. Each call first cancels the previous preview, so offsets do not
            // accumulate. The offset is XValue along the solid's Vector plus YValue along its
            // YVector, so X 10 and Y -5 move each picked vertex 10 units along Vector and 5 units
            // against YVector.
            if (this.moveIndex.Count > 0) {
                if (panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointMove) {
                    this.CancelUpdateEntities();

                    Point ydirOffset = this.entity.YVector * tempItem.YValue;
                    Point offset = this.entity.Vector * tempItem.XValue + ydirOffset;;

                    for (int i = 0; i < this.moveIndex.Count; i++) {
                        int index = this.moveIndex[i];
                        Point target = this.entity.get_PassPoint(index) + offset;
                        this.entity.set_PassPoint(index, target);
                    }
                }
                else if (panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointAdd) {
                    this.CancelUpdateEntities();

                    Point ydirOffset = this.entity.YVector * tempItem.YValue;
                    Point offset = this.entity.Vector * tempItem.XValue + ydirOffset;;


                    Point addpoint = basePoint + offset;
                    selectedPoints.Add(addpoint);

                    // The candidate point is appended, the whole list is inserted as a preview,
                    // and the candidate is then removed again. This keeps selectedPoints holding
                    // only confirmed points.
                    PointArray current = selectedPoints;
                    entity.InsertPoint(this.moveIndex[this.moveIndex.Count - 1], current);

                    int del = (selectedPoints.Count -1);
                    selectedPoints.RemoveAt(del);
                }
            }

            GC.KeepAlive(this);
        }

        //--------------------------------------------------------------------------------
        //      ベクトルを選択する解除されたときに呼ばれます。
        //--------------------------------------------------------------------------------
        public override void OnLeaveVectorOnPlane()
        {
            // Leaving the plane discards any preview, so the solid shows its committed shape.
            if (this.moveIndex.Count > 0) {
                if (panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointMove) {
                    this.CancelUpdateEntities();
                    this.SetRedrawRubber();
                }
                else if (panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointAdd) {
                    this.CancelUpdateEntities();
                }
            }
        }

        //--------------------------------------------------------------------------------
        //      ベクトルを選択した時に呼ばれます。
        //
        //      <引数>
        //        tempItem    ：作成したベクトル
        //--------------------------------------------------------------------------------
        public override void OnSelectVectorOnPlane(SelectedVectorOnPlane tempItem)
        {
              // Commits a vertex move. The offset is applied again from the cancelled state, then
              // link items are read after the move. Any link on an edge that has shrunk to zero
              // length is rebound to its vertex before Normalize. The selector then returns to
              // rubber-band picking for the next move.
              if (panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointMove) {
                    this.CancelUpdateEntities();

                    Point ydirOffset = this.entity.YVector * tempItem.YValue;
                    Point offset = this.entity.Vector * tempItem.XValue + ydirOffset;;

                    for (int i = 0; i < this.moveIndex.Count; i++) {
                        int index = this.moveIndex[i];
                        Point target = this.entity.get_PassPoint(index) + offset;
                        this.entity.set_PassPoint(index, target);
                    }

                    this.entity.AdjustBasePoint();
                    MeasureLinkItems myMeasureLinkItemsBf = this.entity.GetMeasureLinkItems();
                    this.myMeasureLinkItemsBf = myMeasureLinkItemsBf;
                    this.ResetPtmvLkInfo(myMeasureLinkItemsBf);

                    this.entity.Normalize();
                    this.entity.UpdateMeasureLinkItems(myMeasureLinkItemsBf);
                    this.FlushUpdateEntities();
                    this.SetRedrawRubber();
                    this.SelectItem = this.selectTracker;
                    this.moveIndex.Clear();

                    this.CreateTrackers();
                    this.SetOperationMessage();
                }
                else if (panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointAdd) {
                    // Confirms one added point. It stays in selectedPoints, and the full list is
                    // inserted again as the preview that Enter will later commit.
                    int index = moveIndex.Count -1;
                    this.CancelUpdateEntities();

                    Point ydirOffset = this.entity.YVector * tempItem.YValue;
                    Point offset = this.entity.Vector * tempItem.XValue + ydirOffset;;

                    Point addpoint = basePoint + offset;

                    selectedPoints.Add(addpoint);

                    PointArray current = selectedPoints;
                    entity.InsertPoint(this.moveIndex[index], current);

                    this.selectVectorOnPlane.ClearAdditionalPoint();
                    this.selectVectorOnPlane.AddAdditionalPoint(selectedPoints);
                }

			GC.KeepAlive(this);
        }

        //--------------------------------------------------------------------------------
        //      軸移動後に呼ばれます。
        //
        //      <引数>
        //        tempItem    ：作成したベクトル
        //--------------------------------------------------------------------------------
        public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem)
        {
            // There is nothing to preview until an edge has been picked.
            if (this.moveIndex.Count <= 0) {
                GC.KeepAlive(this);
                return;
            }
            if (panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.LineMove) {
                this.CancelUpdateEntities();
                // Moves every index in moveIndex, which holds both ends of the picked edge, by the
                // same vector, so the edge slides parallel to itself.
                Point value = this.moveVector * tempItem.Value;

                this.entity.MovePoint(moveIndex,value);
            }
            else if (panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.ArcTypeChange) {
                this.CancelUpdateEntities();
                // A zero axis value would put the new point on the straight edge, so no arc vertex
                // is added. Otherwise the point is inserted at the edge's end index and typed Arc.
                // Example: for edge 2→3, a value of 4 inserts basePoint plus 4 times moveVector at
                // index 3.
                if (Calc.IsNearZero(tempItem.Value) == false) {
                    int index = this.moveIndex.Count - 1;

                    Point value = this.moveVector * tempItem.Value;

                    Point addpoint = this.basePoint + value;
                    this.entity.InsertPoint(this.moveIndex[index], addpoint);
                    this.entity.set_VertexType(this.moveIndex[index], PolyfaceSolidVertexType.Arc);
                }
            }

			GC.KeepAlive(this);
        }

        //--------------------------------------------------------------------------------
        //      軸を選択する解除されたときに呼ばれます。
        //--------------------------------------------------------------------------------
        public override void OnLeaveVectorOnAxis()
        {
            // Leaving the axis discards the edge or arc preview.
            if (this.moveIndex.Count > 0) {
                this.CancelUpdateEntities();
                this.SetRedrawRubber();
            }
        }

        //--------------------------------------------------------------------------------
        //      軸を選択した時に呼ばれます。
        //
        //      <引数>
        //        tempItem    ：作成したベクトル
        //--------------------------------------------------------------------------------
        public override void OnSelectVectorOnAxis(SelectedVectorOnAxis tempItem)
        {
            // Commits an edge move by applying the move again from the cancelled state, then
            // rebinding links that sat on edges which collapsed to zero length.
            if (panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.LineMove) {
                this.CancelUpdateEntities();
                Point value = this.moveVector * tempItem.Value;

                this.entity.MovePoint(moveIndex,value);

                this.entity.AdjustBasePoint();
                
                MeasureLinkItems myMeasureLinkItemsBf = this.entity.GetMeasureLinkItems();
                
                this.myMeasureLinkItemsBf = myMeasureLinkItemsBf;
                this.ResetPtmvLkInfo(myMeasureLinkItemsBf);
                this.entity.Normalize();
                this.entity.UpdateMeasureLinkItems(myMeasureLinkItemsBf);
                this.FlushUpdateEntities();
                this.SelectItem = null;
                this.moveIndex.Clear();

                this.CreateTrackers();
                this.SetOperationMessage();
            }
                
            else if (panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.ArcTypeChange) {
                // The arc commit remaps links with ResetPtAddLkInfo because a vertex was inserted
                // rather than moved. With a zero value nothing is flushed, but the pick is still
                // cleared and trackers are rebuilt, so the user can choose another edge.
                this.CancelUpdateEntities();
                if (Calc.IsNearZero(tempItem.Value) == false) {

                    int index = this.moveIndex.Count - 1;

                    Point value = this.moveVector * tempItem.Value;

                    Point addpoint = this.basePoint + value;
                    this.entity.InsertPoint(this.moveIndex[index], addpoint);
                    this.entity.set_VertexType(this.moveIndex[index], PolyfaceSolidVertexType.Arc);

                    this.entity.AdjustBasePoint();

                    MeasureLinkItems myMeasureLinkItemsBf = this.entity.GetMeasureLinkItems();
                    this.myMeasureLinkItemsBf = myMeasureLinkItemsBf;
                    this.ResetPtAddLkInfo(myMeasureLinkItemsBf);
                    this.entity.Normalize();
                    this.entity.UpdateMeasureLinkItems(myMeasureLinkItemsBf);
                    this.FlushUpdateEntities();
                }

                this.SelectItem = null;
                this.moveIndex.Clear();

                this.CreateTrackers();
                this.SetOperationMessage();
            }

        }

        //--------------------------------------------------------------------------------
        //      マウス移動時に呼ばれます。
        //
        //      <引数>
        //          drawingPanel 　：パネル情報
        //--------------------------------------------------------------------------------
        public override void OnMouseMove(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            // After the first split vertex is picked, the end of the rubber line follows the mouse
            // in paper coordinates.
            if (this.moveIndex.Count > 0 && panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.Division) {
                Point paper = (Point)drawingPanel.PointToPaper(point);
                rubberLineItem.E = paper;
                this.rubberLineItem.Visible = true;
                this.SetRedrawRubber();
            }
        }

        //--------------------------------------------------------------------------------
        //      マウスが領域から出た時のイベント
        //--------------------------------------------------------------------------------
        public override void OnMouseLeave(DrawingPanel drawingPanel)
        {
            // Hides the split line when the cursor leaves the drawing, so it does not stay at its
            // last position.
            if (this.moveIndex.Count > 0 && panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.Division) {
                this.rubberLineItem.Visible = false;
                this.SetRedrawRubber();
            }
        }

        //--------------------------------------------------------------------------------
        //        エンティティを選択する時に呼ばれます。
        //--------------------------------------------------------------------------------
        public override bool OnSelectingEntity(DbEntity dbentity)
        {
            // Accepts only a different polyface solid whose normal is parallel to this solid's
            // normal. The solid being edited and any entity that is not a solid are rejected.
            PolyfaceSolid entity = dbentity as PolyfaceSolid;

            if (entity != null) {
                if (this.entity.ID != entity.ID) {
                    Point peendnormal = entity.Normal;
                    Point normal = this.entity.Normal;

                    if (normal.IsParallel(peendnormal)) {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            return false;
        }

        //--------------------------------------------------------------------------------
        //      エンティティが選択された時に呼ばれます。
        //--------------------------------------------------------------------------------
        public override void  OnSelectChangedEntity()
        {
            // Merges only when exactly one solid was picked, and empties the selection in every
            // case afterwards.
            if (editselectEntity.Count == 1) {
                this.PolyfaceSolidComb();
                this.FlushUpdateEntities();
            }
            editselectEntity.Clear();

 		    GC.KeepAlive(this);
        }


        //--------------------------------------------------------------------------------
        //        トラッカーを選択した時に呼ばれます。
        //--------------------------------------------------------------------------------
        public override void OnSelectTracker(SelectedTracker item)
        {
            // Tracker names hold vertex indices as text. A rubber-band pick of vertices 1 and 4
            // appends 1 and 4 to moveIndex.
            for (int i = 0; i < item.Count; i++) {
                string name = item[i].Name;
                this.moveIndex.Add(StringConvert.ToInt32(name));
           }

            // For a point move, the plane is set at the first picked vertex using the solid's
            // normal and Vector. The offset chosen on it is later applied to every picked vertex.
            if (panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointMove) {
                this.myMeasureLinkItemsBf = this.entity.GetMeasureLinkItems();
                
                // The vertex trackers are cleared while the offset is chosen. CreateTrackers
                // brings them back after the commit or the cancel.
                this.ClearTracker();
                this.SelectItem = this.selectVectorOnPlane;
                
                Point vector =  this.entity.Vector;
                Point normal = this.entity.Normal;
                
                Point point = this.entity.get_PassPoint(moveIndex[0]);
                
                this.selectVectorOnPlane.SetPlane(this.DrawingMode,point,normal,vector);
                
                this.SetOperationMessage();
            }
            else if (panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointDelete) {
                // Deletes all picked vertices as one flushed edit. The pick is then cleared and
                // the trackers rebuilt so their indices match the new vertex count.
                this.PolyfaceSolidDeletePoint();
                this.FlushUpdateEntities();
                this.moveIndex.Clear();
                this.CreateTrackers();
                
                this.SetOperationMessage();
            }
        }

        //--------------------------------------------------------------------------------
        //        トラッカーの上にマウスが乗った時に呼ばれます。
        //--------------------------------------------------------------------------------
        public override void OnTrackerMouseEnter(Tracker tracker)
        {
            // While the second split vertex is being chosen, hovering a tracker snaps the rubber
            // line end to it. The point is converted to paper coordinates when the tracker has a
            // viewport.
            if (this.moveIndex.Count > 0 && panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.Division) {
                Viewport viewport = tracker.Viewport;
                
                if (viewport != null) {
                    Point paper = viewport.PointToPaper(tracker.Point);
                    this.rubberLineItem.E = paper;
                }
                else {
                    rubberLineItem.E = tracker.Point;
                }
                
                rubberLineItem.Visible = true;
                this.SetRedrawRubber();
            }
        }

        //--------------------------------------------------------------------------------
        //      頂点を追加する時に呼ばれます。
        //      
        //      <引数>
        //        index   ：頂点の位置
        //        point   ：頂点
        //--------------------------------------------------------------------------------
        public override void InsertPoint(int index,Point point,double radius)
        {
            // The radius argument is not passed on; the point is inserted at the given index.
            this.entity.InsertPoint(index,point);
            GC.KeepAlive(this);
        }

        //--------------------------------------------------------------------------------
        //      頂点を削除する時に呼ばれます。
        //      
        //      <引数>
        //        index   ：頂点の位置
        //--------------------------------------------------------------------------------
        public override void DeletePoint(DbEntity entity,int index)
        {
            // Entities that are not polyface solids are left unchanged.
            PolyfaceSolid polyfaceSolid = entity as PolyfaceSolid;
            if (polyfaceSolid != null) {
                polyfaceSolid.RemoveAtPoint(index);
                GC.KeepAlive(this);
            }
        }

        //--------------------------------------------------------------------------------
        //      頂点のリストが戻ります。
        //
        //      <返り値>
        //        頂点のリスト
        //--------------------------------------------------------------------------------
        public override PointArray GetPoints(DbEntity entity)
        {
            // Returns null for an entity that is not a solid; otherwise returns its polyface
            // points.
            PolyfaceSolid polyfaceSolid = entity as PolyfaceSolid;
            if (polyfaceSolid == null) {
                return null;
            }

            PointArray result = polyfaceSolid.Polyface.GetPoints();
            GC.KeepAlive(this);
            return result;
        }
        
        //--------------------------------------------------------------------------------
        //      線素結合した後の処理を行います。
        //--------------------------------------------------------------------------------
        public override void AfterCombination()
        {
            // Recomputes the solid's base point and normalizes it after its points were combined.
            entity.AdjustBasePoint();
            entity.Normalize();
            
            GC.KeepAlive(this);
        }

        //--------------------------------------------------------------------------------
        //        トラッカーを作成します。
        //--------------------------------------------------------------------------------
        private void CreateTrackers()
        {   
            // Old trackers are cleared before new ones are built for the current mode. Combination
            // has no case, so that mode shows no trackers.
            this.ClearTracker();              
            Trackers trackers = new Trackers();
            
            switch (panel.EditType) {
                case PolyfaceSolidEditPanel.PolyfaceSolidEditType.LineMove:
                    trackers = LineMoveCreateTrackers();
                    break;
                case PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointMove:
                    trackers = PointMoveCreateTrackers();
                    break;
                case PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointAdd:
                    trackers = PointAddCreateTrackers();
                    break;
                case PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointDelete:
                    trackers = PointDeleteCreateTrackers();
                    break;
                case PolyfaceSolidEditPanel.PolyfaceSolidEditType.ArcTypeChange:
                    trackers = ArcTypeChangeCreateTrackers();
                    break;
                case PolyfaceSolidEditPanel.PolyfaceSolidEditType.Division:
                    trackers = DivisionCreateTrackers();
                    break;
            }
            
            this.AddTrackers(trackers);
            this.Invalidate();
        }

        //--------------------------------------------------------------------------------
        //      トラッカーがクリックされた時に呼ばれます。
        //
        //      <引数>
        //        e   ：イベント情報
        //--------------------------------------------------------------------------------
        private void TrackerClickedEvent(Tracker tracker,TrackerEventArgs e)
        {
            // Parses the vertex index from the tracker name into moveIndex before dispatching, so
            // each handler finds the clicked index as the last entry. ArcTypeChange trackers use a
            // separate handler.
            this.moveIndex.Add(StringConvert.ToInt32(tracker.Name));

            switch (panel.EditType) {
                case PolyfaceSolidEditPanel.PolyfaceSolidEditType.LineMove:
                    LineMoveClickedEvent(tracker);
                    break;
                case PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointMove:
                    PointMoveClickedEvent();
                    break;
                case PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointAdd:
                    PointAddClickedEvent();
                    break;
                case PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointDelete:
                    PointDeleteClickedEvent();
                    break;
                case PolyfaceSolidEditPanel.PolyfaceSolidEditType.Division:
                    DivisionClickedEvent(tracker);
                    break;
            }
        }

        //--------------------------------------------------------------------------------
        //      円弧切替用トラッカーをクリックを検出します。
        //--------------------------------------------------------------------------------
        private void TrackerArcTypeChangeClickedEvent(Tracker tracker,TrackerEventArgs e)
        {
            // Arc trackers are named ToArc(i) or ToLine(i). The number in parentheses becomes the
            // picked index, and the name part selects the action.
            this.moveIndex.Add(StringConvert.GetParameterParenthesisToInt(tracker.Name,0));
            string name = StringConvert.GetParameterName(tracker.Name);
            if (name == "ToArc") {
                this.ToArcClickedEvent(tracker);
            }
            else if (name == "ToLine") {
                this.ToLineClickedEvent(tracker);
            }
        }

        //--------------------------------------------------------------------------------
        //      「辺の移動」メニューを選択した時に呼ばれます。（ポップアップメニュー）
        //--------------------------------------------------------------------------------
        private void ClickContextMenuItemLineMove(object sender,EventArgs e)
        {
            // This handler, like the other menu handlers below, assigns the edit type only when it
            // differs from the current one.
            if (this.panel.EditType != PolyfaceSolidEditPanel.PolyfaceSolidEditType.LineMove) {
                panel.EditType = PolyfaceSolidEditPanel.PolyfaceSolidEditType.LineMove;
            }

            GC.KeepAlive(this);
        }
        //--------------------------------------------------------------------------------
        //      「頂点の移動」メニューを選択した時に呼ばれます。（ポップアップメニュー）
        //--------------------------------------------------------------------------------
        private void ClickContextMenuItemPointMove(object sender,EventArgs e)
        {
            if (this.panel.EditType != PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointMove) {
                panel.EditType = PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointMove;
            }

            GC.KeepAlive(this);
        }

        //--------------------------------------------------------------------------------
        //      「頂点の追加」メニューを選択した時に呼ばれます。（ポップアップメニュー）
        //--------------------------------------------------------------------------------
        private void ClickContextMenuItemPointAdd(object sender,EventArgs e)
        {
            if (this.panel.EditType != PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointAdd) {
                panel.EditType = PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointAdd;
            }

            GC.KeepAlive(this);
        }

        //--------------------------------------------------------------------------------
        //      「頂点の削除」メニューを選択した時に呼ばれます。（ポップアップメニュー）
        //--------------------------------------------------------------------------------
        private void ClickContextMenuItemPointDelete(object sender,EventArgs e)
        {
            if (this.panel.EditType != PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointDelete) {
                panel.EditType = PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointDelete;
            }

            GC.KeepAlive(this);
        }
        //--------------------------------------------------------------------------------
        //      「円弧の切替」メニューを選択した時に呼ばれます。（ポップアップメニュー）
        //--------------------------------------------------------------------------------
        private void ClickContextMenuItemArcTypeChange(object sender,EventArgs e)
        {
            if (this.panel.EditType != PolyfaceSolidEditPanel.PolyfaceSolidEditType.ArcTypeChange) {
                panel.EditType = PolyfaceSolidEditPanel.PolyfaceSolidEditType.ArcTypeChange;
            }

            GC.KeepAlive(this);
        }
        //--------------------------------------------------------------------------------
        //      「分割」メニューを選択した時に呼ばれます。（ポップアップメニュー）
        //--------------------------------------------------------------------------------
        private void ClickContextMenuItemDivision(object sender,EventArgs e)
        {
            if (this.panel.EditType != PolyfaceSolidEditPanel.PolyfaceSolidEditType.Division) {
                panel.EditType = PolyfaceSolidEditPanel.PolyfaceSolidEditType.Division;
            }

            GC.KeepAlive(this);
        }


        //--------------------------------------------------------------------------------
        //      「結合」メニューを選択した時に呼ばれます。（ポップアップメニュー）
        //--------------------------------------------------------------------------------
        private void ClickContextMenuItemCombination(object sender,EventArgs e)
        {
            if (this.panel.EditType != PolyfaceSolidEditPanel.PolyfaceSolidEditType.Combination) {
                panel.EditType = PolyfaceSolidEditPanel.PolyfaceSolidEditType.Combination;
            }

            GC.KeepAlive(this);
        }

        //--------------------------------------------------------------------------------
        //        編集タイプが変わった時の処理です。
        //--------------------------------------------------------------------------------
        private void EditTypeChanged(object sender, EventArgs e)
        {
            // Discards any preview and resets every piece of per-step state, including confirmed
            // points and the plane selector's extra points. Nothing picked in the old mode carries
            // over into the new one.
            this.CancelUpdateEntities();

            if (panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.Combination) {
                this.editselectEntity.Clear();
                this.SelectItem = this.editselectEntity;
            }
            else if (panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointMove || panel.EditType == PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointDelete) {
                this.SelectItem = this.selectTracker;
            }
            else {
                this.SelectItem = null;
            }

            rubberLineItem.Clear();
            this.SetRedrawRubber();
            this.moveIndex.Clear();
            this.selectedPoints.Clear();
            this.selectVectorOnPlane.ClearAdditionalPoint();

            this.CreateTrackers();
            this.SetOperationMessage();
        }

        //--------------------------------------------------------------------------------
        //　　稜線情報表示
        //--------------------------------------------------------------------------------
        private void SetOperationMessage()
        {
            // The prompt depends on the mode. For edge move, point move and point add, it also
            // depends on whether the first pick has been made.
            switch (panel.EditType) {
                case PolyfaceSolidEditPanel.PolyfaceSolidEditType.LineMove:
                    if (this.moveIndex.Count > 0) {
                        this.OperationMessage = "変更先の位置を指定します";
                    }
                    else {
                        this.OperationMessage = "移動する辺を指定します";
                    }
                    break;
                case PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointMove:
                    if (this.moveIndex.Count > 0) {
                        this.OperationMessage = "移動する位置を指定します";
                    }
                    else {
                        this.OperationMessage = "移動する頂点をクリックもしくは矩形範囲で指定します";
                    }
                    break;
                case PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointAdd:
                    if (this.moveIndex.Count > 0) {
                        this.OperationMessage = "通過する位置を指定します";
                    }
                    else {
                        this.OperationMessage = "追加する頂点を指定します";
                    }
                    break;
                case PolyfaceSolidEditPanel.PolyfaceSolidEditType.PointDelete:
                    this.OperationMessage = "削除する頂点をクリックもしくは矩形範囲で指定します";
                    break;
                case PolyfaceSolidEditPanel.PolyfaceSolidEditType.ArcTypeChange:
                    this.OperationMessage = "直線または円弧に切り替える辺を指定します";
                    break;
                case PolyfaceSolidEditPanel.PolyfaceSolidEditType.Division:
                    this.OperationMessage = "分割する２点の頂点を指定します";
                    break;
                case PolyfaceSolidEditPanel.PolyfaceSolidEditType.Combination:
                    this.OperationMessage = "結合する多角形柱を選択します";
                    break;
            }
        }

        //--------------------------------------------------------------------------------
        //　　多角形柱を分解します。
        //--------------------------------------------------------------------------------
        private void PolyfaceSolidDecomp()
        {
            //--------------------------------------------------------------------------------
            //        ポリゴンソリッドを作成
            //--------------------------------------------------------------------------------
            MeasureLinkItems myMeasureLinkItemsBf = this.entity.GetMeasureLinkItems();
            this.myMeasureLinkItemsBf = myMeasureLinkItemsBf;

            // The new solid starts as a copy of this one. Its points are then replaced with the
            // part that is split off.
            PolyfaceSolid createEntity = (PolyfaceSolid)this.CreateEntity(this.entity);

            // Sorting makes sindex the smaller index, so the copied run from sindex to eindex
            // never wraps. Example: picks 4 then 1 give sindex 1 and eindex 4. With six vertices,
            // the new solid gets vertices 1 to 4, and this solid keeps 1, 4, 5 and 0.
            this.moveIndex.Sort();
            int sindex = this.moveIndex[0];
            int eindex = this.moveIndex[1];

            // The two split vertices appear in both pieces, so their arc flags are not carried
            // over.
            HashSet<int> ignoreIndexSet = new HashSet<int>();
            ignoreIndexSet.Add(sindex);
            ignoreIndexSet.Add(eindex);

            Point normal = this.entity.Normal;
            Point vector = this.entity.Vector;

            // Arc vertices are remembered by their position in the solid's plane rather than by
            // index, because both pieces renumber their vertices. RestorePolyfaceSolidArcType
            // matches them back by XY.
            Matrix toPlane = Matrix.ToPlane(normal, vector);

            HashSet<Point> arcPointSet = new HashSet<Point>();
            BackupPolyfaceSolidArcType(this.entity, arcPointSet, toPlane, ignoreIndexSet);

            createEntity.ClearPoints();
            PointArray current = new PointArray();

            for (int i = sindex; i <= eindex; i++) {
                Point point = this.entity.get_PassPoint(i);
                current.Add(point);
            }
            createEntity.Add(current);

            RestorePolyfaceSolidArcType(createEntity, arcPointSet, toPlane);

            PointArray passpoints = new PointArray();

            Point spoint = this.entity.get_PassPoint(sindex);
            passpoints.Add(spoint);
            Point epoint = this.entity.get_PassPoint(eindex);
            passpoints.Add(epoint);

            // spanDelta is zero or negative because moveIndex was sorted, so Vertexs.Count + spanDelta is the
            // number of vertices from eindex round to sindex, counted inclusive of one end. For
            // example, with 6 vertices, sindex 1 and eindex 4, spanDelta is -3, and the loop collects
            // vertices 5 and then 6, which get_PassPoint reads as vertex 0, before stopping.
            int spanDelta = sindex - eindex;
            if (1 < this.entity.Polyface.Vertexs.Count + spanDelta) {
                int i = eindex + 1;
                do {
                    int point;
                    // Wraps indices past the vertex count back to the start. An index equal to
                    // the count is passed unchanged, and get_PassPoint reads it as vertex 0.
                    if (i > this.entity.Polyface.Vertexs.Count) {
                        point = i - this.entity.Polyface.Vertexs.Count;
                    }
                    else {
                        point = i;
                    }
                    Point paea = this.entity.get_PassPoint(point);
                    passpoints.Add(paea);
                    i = i + 1;
                } while (-eindex + i < this.entity.Polyface.Vertexs.Count + spanDelta);
            }
            this.entity.ClearPoints();
            this.entity.Add(passpoints);

            RestorePolyfaceSolidArcType(this.entity, arcPointSet, toPlane);

            // Links are updated on this solid first, and the items that call returns are then
            // applied to the new solid.
            MeasureLinkItems yourMeasureLinkItemsBf = this.entity.UpdateMeasureLinkItems(myMeasureLinkItemsBf);
            createEntity.UpdateMeasureLinkItems(yourMeasureLinkItemsBf);

            // Each piece has its base point recomputed and is normalized after its points were
            // replaced.
            this.entity.AdjustBasePoint();
            this.entity.Normalize();

            createEntity.AdjustBasePoint();
            createEntity.Normalize();

            this.moveIndex.Clear();

            GC.KeepAlive(this);
        }

        //--------------------------------------------------------------------------------
        //　　多角形柱を結合します。
        //--------------------------------------------------------------------------------
        private void PolyfaceSolidComb()
        {
            // Arc vertices of both solids are recorded in this solid's plane before the merge
            // renumbers the vertices, and are reapplied by position afterwards.
            PolyfaceSolid addEntity = this.editselectEntity[0].Entity as PolyfaceSolid;
            if (addEntity != null) {
                Point normal = this.entity.Normal;
                Point vector = entity.Vector;

                Matrix toPlane = Matrix.ToPlane(normal,vector);

                HashSet<Point> arcPointSet = new HashSet<Point>();
                BackupPolyfaceSolidArcType(this.entity, arcPointSet, toPlane);
                BackupPolyfaceSolidArcType(addEntity, arcPointSet, toPlane);

                this.CombinationEntity(this.entity, addEntity, true);

                RestorePolyfaceSolidArcType(this.entity, arcPointSet, toPlane);

                // Openings of the added solid are copied over. A circle-edited opening is added
                // again from its first point and its circle's radius; any other opening is added
                // as its polygon points. OptimizationOpenings then runs on the combined set.
                for (int i = 0; i < addEntity.GetOpeningCount(); i++) {
                    if (addEntity.IsOpeningEditCircle(i)) {
                        PointArray ve = addEntity.GetOpeningPoints(i);
                        ValleLia.Math.Circle opcirc = addEntity.GetOpeningEditCircle(i);

                        Point opcentp = ve[0];

                        this.entity.AddOpeningEdit(null, opcentp, opcirc.Radius);
                    }
                    else {
                        PointArray paea = addEntity.GetOpeningPoints(i);

                        for (int j = 0; j < paea.Count; j++) {
                            Point p = paea[j];

                            paea[j] = p;
                        }
                        this.entity.AddOpening(paea);
                    }
                }

                this.entity.OptimizationOpenings();
            }

            GC.KeepAlive(this);
        }

        //--------------------------------------------------------------------------------
        //      多角形柱のアーク種別を退避します。
        //--------------------------------------------------------------------------------
        private static void BackupPolyfaceSolidArcType(PolyfaceSolid polyfaceSolidEnt, HashSet<Point> arcPointSet ,Matrix toPlane ,HashSet<int> ignoreIndexSet)
        {
            // Transforms all vertices into plane coordinates and records the position of each Arc
            // vertex, skipping indices in ignoreIndexSet. A null set skips none.
            PointArray v = polyfaceSolidEnt.Polyface.GetPoints();
            v *= toPlane;
            for (int i = 0; i < v.Count; i++) {
                if (polyfaceSolidEnt.get_VertexType(i) == PolyfaceSolidVertexType.Arc) {
                    if (ignoreIndexSet == null || ignoreIndexSet.Contains(i) == false) {
                        Point p = v[i];
                        if (!arcPointSet.Contains(p)) {
                            arcPointSet.Add(p);
                        }
                    }
                }
            }
        }

        //--------------------------------------------------------------------------------
        //      多角形柱のアーク種別を退避します。
        //--------------------------------------------------------------------------------
        private static void BackupPolyfaceSolidArcType(PolyfaceSolid polyfaceSolidEnt, HashSet<Point> arcPointSet ,Matrix toPlane)
        {
            BackupPolyfaceSolidArcType(polyfaceSolidEnt, arcPointSet, toPlane, null);
        }

        //--------------------------------------------------------------------------------
        //      多角形柱のアーク種別を復帰させます。
        //--------------------------------------------------------------------------------
        private static void RestorePolyfaceSolidArcType(PolyfaceSolid polyfaceSolidEnt, HashSet<Point> arcPointSet ,Matrix toPlane)
        {
            // Every vertex type is reset first. Then any vertex whose plane XY is near a recorded
            // point is marked Arc, so one recorded point can mark several vertices if they share
            // that XY.
            polyfaceSolidEnt.ResetVertexTypes();

            PointArray v = polyfaceSolidEnt.Polyface.GetPoints();
            v *= toPlane;

            foreach (Point item in arcPointSet) {
                for (int i = 0; i < v.Count; i++) {
                    Point p = v[i];
                    if (item.IsNearXY(p)) {
                        polyfaceSolidEnt.set_VertexType(i,PolyfaceSolidVertexType.Arc);
                    }
                }
            }
        }

        //--------------------------------------------------------------------------------
        //　　頂点を削除します。
        //--------------------------------------------------------------------------------
        private void PolyfaceSolidDeletePoint()
        {
            // A delete needs more than three vertices and must leave at least three. Example: with
            // five vertices, deleting two leaves three and succeeds; deleting three would leave
            // two and is refused with an error.
            if (this.entity.Polyface.Vertexs.Count > 3) {
                PolyfaceSolid polyfaceSolid = this.entity;

                if (polyfaceSolid.Polyface.Vertexs.Count - this.moveIndex.Count > 2) {			// 角数が２以下にはならない
                    MeasureLinkItems myMeasureLinkItemsBf = entity.GetMeasureLinkItems();
                    this.myMeasureLinkItemsBf = myMeasureLinkItemsBf;
                    // After sorting, indices are removed from highest to lowest, so no removal
                    // shifts an index still waiting to be removed. Example: removing 1 and 3 from
                    // vertices 0 to 4 removes 3 first, then 1.
                    this.moveIndex.Sort();
                    
                    for (int i = this.moveIndex.Count - 1; i >= 0; i--) {
                        this.entity.RemoveAtPoint(this.moveIndex[i]);
                    }

                    entity.UpdateMeasureLinkItems(myMeasureLinkItemsBf);

                    entity.AdjustBasePoint();
                    entity.Normalize();
                }
                else {
                    Message.Error("多角形柱の形状を維持できなくなるため、削除することはできません。");
                }
            }
            else {
                Message.Error("多角形柱の形状を維持できなくなるため、削除することはできません。");
            }

            GC.KeepAlive(this);
        }


        //--------------------------------------------------------------------------------
        //      辺移動時トラッカー作成をします。
        //
        //      <返り値>
        //          トラッカーの一覧
        //--------------------------------------------------------------------------------
        private Trackers LineMoveCreateTrackers()
        {
            // One tracker per edge, placed at the midpoint of vertex i and the next vertex. The
            // modulo closes the loop, so with four vertices the last tracker sits between vertices
            // 3 and 0.
            Trackers trackers = new Trackers();

            for (int i = 0; i < this.entity.Polyface.Vertexs.Count; i++) {
                Tracker tracker = new Tracker();

                tracker.LayoutID = this.selectedEntity.Layout.LayoutID;

                int curindex = i;
                tracker.Name = curindex.ToString();

                tracker.Clicked += new TrackerEventHandler(TrackerClickedEvent);

                tracker.ToolTipText = "辺を移動します。";
                tracker.ClientColorNo = SystemColorNo.RubberBand;
                tracker.Viewport = this.selectedEntity.Viewport;

                int nextindex = (i + 1) % this.entity.Polyface.Vertexs.Count;

                Point nextPoint = this.entity.get_ArrangePassPoint(nextindex);
                Point currPoint = this.entity.get_ArrangePassPoint(i);

                Point point = (currPoint + nextPoint) * 0.5;

                tracker.Point = point;

                trackers.Add(tracker);
            }
            GC.KeepAlive(this);

            return trackers;
        }

        //--------------------------------------------------------------------------------
        //      頂点移動時トラッカー作成をします。
        //
        //      <返り値>
        //          トラッカーの一覧
        //--------------------------------------------------------------------------------
        private Trackers PointMoveCreateTrackers()
        {
            // One tracker per vertex, named by its index. A click or a rubber-band pick starts a
            // move of that vertex.
            Trackers trackers = new Trackers();

            for (int i = 0; i < this.entity.Polyface.Vertexs.Count; i++) {
                Tracker tracker = new Tracker();

                tracker.LayoutID = this.selectedEntity.Layout.LayoutID;

                int curindex = i;
                tracker.Name = curindex.ToString();
                tracker.Clicked += new TrackerEventHandler(TrackerClickedEvent);

                tracker.ToolTipText = "頂点を移動します。";
                tracker.ClientColorNo = SystemColorNo.RubberBand;
                tracker.Viewport = this.selectedEntity.Viewport;

                Point point = this.entity.get_ArrangePassPoint(i);
                
                tracker.Point = point;

                trackers.Add(tracker);
            }
            GC.KeepAlive(this);

            return trackers;
        }

        //--------------------------------------------------------------------------------
        //      頂点追加時トラッカー作成をします。
        //
        //      <返り値>
        //          トラッカーの一覧
        //--------------------------------------------------------------------------------
        private Trackers PointAddCreateTrackers()
        {
            // Placed like the edge move trackers but with another color and tooltip. The clicked
            // edge is where the new points are inserted.
            Trackers trackers = new Trackers();

            for (int i = 0; i < this.entity.Polyface.Vertexs.Count; i++) {
                Tracker tracker = new Tracker();

                tracker.LayoutID = this.selectedEntity.Layout.LayoutID;

                int curindex = i;
                tracker.Name = curindex.ToString();

                tracker.Clicked += new TrackerEventHandler(TrackerClickedEvent);

                tracker.ToolTipText = "頂点を追加します。";
                tracker.ClientColorNo = SystemColorNo.Special1;
                tracker.Viewport = this.selectedEntity.Viewport;

                int nextindex = (i + 1) % this.entity.Polyface.Vertexs.Count;

                Point nextPoint = this.entity.get_ArrangePassPoint(nextindex);
                Point currPoint = this.entity.get_ArrangePassPoint(i);

                Point point = (currPoint + nextPoint) * 0.5;

                tracker.Point = point;

                trackers.Add(tracker);
            }

            GC.KeepAlive(this);

            return trackers;
        }


        //--------------------------------------------------------------------------------
        //      頂点削除時トラッカー作成をします。
        //
        //      <返り値>
        //          トラッカーの一覧
        //--------------------------------------------------------------------------------
        private Trackers PointDeleteCreateTrackers()
        {
            // One tracker per vertex. A click deletes that vertex immediately if enough vertices
            // remain.
            Trackers trackers = new Trackers();

            for (int i = 0; i < this.entity.Polyface.Vertexs.Count; i++) {
                Tracker tracker = new Tracker();

                tracker.LayoutID = this.selectedEntity.Layout.LayoutID;

                int curindex = i;
                tracker.Name = curindex.ToString();
                tracker.Clicked += new TrackerEventHandler(TrackerClickedEvent);

                tracker.ToolTipText = "頂点を削除します。";
                tracker.ClientColorNo = SystemColorNo.Turquoise;
                tracker.Viewport = this.selectedEntity.Viewport;

                Point point = this.entity.get_ArrangePassPoint(i);

                tracker.Point = point;

                trackers.Add(tracker);
            }
            GC.KeepAlive(this);

            return trackers;
        }

        //--------------------------------------------------------------------------------
        //      円弧切り替え時のトラッカー作成をします。
        //
        //      <返り値>
        //          トラッカーの一覧
        //--------------------------------------------------------------------------------
        private Trackers ArcTypeChangeCreateTrackers()
        {
            // A square tracker goes at the midpoint of each edge whose two end vertices are both
            // Line type, so that edge can become an arc. The second loop puts a circle tracker on
            // each Arc vertex so it can be turned back into a straight edge.
            Trackers trackers = new Trackers();

            for (int i = 0; i < this.entity.Polyface.Vertexs.Count; i++) {
                if (this.entity.get_VertexType(i) == PolyfaceSolidVertexType.Line) {
                    int nextIndex = i + 1;

                    if (i + 1 != this.entity.Polyface.Vertexs.Count) {
                        nextIndex = i + 1;
                    }
                    else {
                        nextIndex = 0;
                    }

                    if (this.entity.get_VertexType(nextIndex) == PolyfaceSolidVertexType.Line) {
                        Tracker tracker = new Tracker();

                        tracker.LayoutID = this.selectedEntity.Layout.LayoutID;

                        string name;

                        name = "ToArc(";
                        name += i.ToString();
                        name += ")";
                        tracker.Name  = name;

                        tracker.Clicked += new TrackerEventHandler(TrackerArcTypeChangeClickedEvent);

                        tracker.ToolTipText = "直線を円弧に切り替えます。";
                        tracker.ClientColorNo = SystemColorNo.Control;
                        tracker.Type = TrackerType.Square;
                        tracker.Viewport = this.selectedEntity.Viewport;

                        Point nextPoint = this.entity.get_ArrangePassPoint(nextIndex);
                        Point currPoint = this.entity.get_ArrangePassPoint(i);

                        Point point = (currPoint + nextPoint) * 0.5;
                        tracker.Point = point;

                        trackers.Add(tracker);
                    }
                }
            }

            for (int i = 0; i < this.entity.Polyface.Vertexs.Count; i++) {
                if (this.entity.get_VertexType(i) == PolyfaceSolidVertexType.Arc) {
                    Tracker tracker = new Tracker();

                    tracker.LayoutID = this.selectedEntity.Layout.LayoutID;

                    string name;

                    name = "ToLine(";
                    name += i.ToString();
                    name += ")";
                    tracker.Name  = name;

                    tracker.Clicked += new TrackerEventHandler(TrackerArcTypeChangeClickedEvent);

                    tracker.ToolTipText = "円弧を直線に切り替えます。";
                    tracker.Type = TrackerType.Circle;
                    tracker.ClientColorNo = SystemColorNo.Control;
                    tracker.Viewport = this.selectedEntity.Viewport;

                    Point point = this.entity.get_ArrangePassPoint(i);

                    tracker.Point = point;

                    trackers.Add(tracker);
                }
            }
            GC.KeepAlive(this);

            return trackers;
        }

        //--------------------------------------------------------------------------------
        //      面分割指定時のトラッカー作成をします。
        //
        //      <返り値>
        //          トラッカーの一覧
        //--------------------------------------------------------------------------------
        private Trackers DivisionCreateTrackers()
        {
            // One tracker per vertex. Once the first split vertex is picked, its tracker is hidden
            // so it cannot be picked again as the second.
            Trackers trackers = new Trackers();

            for (int i = 0; i < this.entity.Polyface.Vertexs.Count; i++) {
                Tracker tracker = new Tracker();

                tracker.LayoutID = this.selectedEntity.Layout.LayoutID;

                int curindex = i;
                tracker.Name = curindex.ToString();

                tracker.Clicked += new TrackerEventHandler(TrackerClickedEvent);

                if (this.moveIndex.Count > 0 && this.moveIndex[0] == i) {
                    tracker.Visible = false;
                }

                tracker.ToolTipText = "頂点を分割します。";
                tracker.ClientColorNo = SystemColorNo.RubberBand;
                tracker.Viewport = this.selectedEntity.Viewport;

                Point point = this.entity.get_ArrangePassPoint(i);

                tracker.Point = point;

                trackers.Add(tracker);
            }
            GC.KeepAlive(this);

            return trackers;
        }


        //--------------------------------------------------------------------------------
        //      辺移動時にトラッカーをクリックされた時に呼ばれます。
        //--------------------------------------------------------------------------------
        private void LineMoveClickedEvent(Tracker tracker)
        {
            this.ClearTracker();
            
            this.myMeasureLinkItemsBf = entity.GetMeasureLinkItems();

            // Adds the vertex after the clicked one, so moveIndex holds both ends of the edge.
            // Their midpoint becomes basePoint for arc insertion.
            this.moveIndex.Add((this.moveIndex[0] + 1) % this.entity.Polyface.Vertexs.Count);

            Point endPoint = this.entity.get_PassPoint(this.moveIndex[0]);
            Point startPoint = this.entity.get_PassPoint(this.moveIndex[1]);

            this.basePoint = (startPoint + endPoint) * 0.5;
            
            Point spoint = this.entity.get_PassPoint(this.moveIndex[0]);
            Point point = this.entity.get_PassPoint(this.moveIndex[1]);
            Point vector = point - spoint;
            
            // The cross product of the normal and the edge direction is perpendicular to both.
            // After normalizing it, axis values move the edge that many units sideways.
            vector = Point.Cross(entity.Normal, vector);
            vector.Normalize();

            this.moveVector = vector;


            this.SelectItem = this.selectVectorOnAxis;
            this.selectVectorOnAxis.SetAxis(DrawingMode, tracker.Point, vector);

            this.SetOperationMessage();
        }


        //--------------------------------------------------------------------------------
        //      頂点移動時にトラッカーをクリックされた時に呼ばれます。
        //--------------------------------------------------------------------------------
        private void PointMoveClickedEvent()
        {
            this.ClearTracker();

            this.myMeasureLinkItemsBf = entity.GetMeasureLinkItems();

            // Reduces the picked index modulo the vertex count. The plane is then set at that
            // vertex.
            this.moveIndex[0] = this.moveIndex[0] % this.entity.Polyface.Vertexs.Count;

            this.SelectItem = this.selectVectorOnPlane;
            
            Point vector = entity.Vector;
            Point normal = entity.Normal;

            Point point = this.entity.get_PassPoint(this.moveIndex[0]);

            this.selectVectorOnPlane.SetPlane(DrawingMode,point,normal,vector);

            this.SetRedrawRubber();
            
            this.SetOperationMessage();
        }


        //--------------------------------------------------------------------------------
        //      頂点追加時にトラッカーをクリックされた時に呼ばれます。
        //--------------------------------------------------------------------------------
        private void PointAddClickedEvent()
        {
            this.ClearTracker();
            this.myMeasureLinkItemsBf = entity.GetMeasureLinkItems();

            // The second index is the vertex after the clicked edge's start, and new points are
            // offset from that vertex. Example: with five vertices, clicking the edge tracker at
            // index 4 gives moveIndex [4, 0] and puts basePoint at vertex 0.
            this.moveIndex.Add((this.moveIndex[0] + 1) % this.entity.Polyface.Vertexs.Count);

            Point point = this.entity.get_PassPoint(this.moveIndex[1]);
            this.basePoint = point;

            this.SelectItem = this.selectVectorOnPlane;

            Point vector = this.entity.Vector;
            Point normal = this.entity.Normal;

            this.selectVectorOnPlane.SetPlane(DrawingMode,this.basePoint,normal,vector);
            this.selectVectorOnPlane.Panel.Revise = false;

            this.SetOperationMessage();
        }

        //--------------------------------------------------------------------------------
        //      頂点削除時にトラッカーをクリックされた時に呼ばれます。
        //--------------------------------------------------------------------------------
        private void PointDeleteClickedEvent()
        {
            // A single delete needs more than three vertices, so a triangle cannot lose a vertex.
            // The pick is cleared and trackers are rebuilt whether or not the delete ran.
            if (this.entity.Polyface.Vertexs.Count > 3) {
                this.myMeasureLinkItemsBf = entity.GetMeasureLinkItems();

                int point = this.moveIndex[0];

                this.entity.RemoveAtPoint(point);

                this.SetRedrawRubber();
                
                this.entity.UpdateMeasureLinkItems(myMeasureLinkItemsBf);
                this.FlushUpdateEntities();
            }
            else {
                Message.Error("多角形柱の形状を維持できなくなるため、削除することはできません。");
            }
            this.moveIndex.Clear();
            this.CreateTrackers();

            this.SetOperationMessage();
        }

        //--------------------------------------------------------------------------------
        //      円弧切り替え時にトラッカーをクリックされた時に呼ばれます。
        //--------------------------------------------------------------------------------
        private void ToArcClickedEvent(Tracker tracker)
        {
            // Turning an edge into an arc reuses the edge move setup: both edge vertices are
            // picked, and the axis runs perpendicular to the edge. In this mode the axis callbacks
            // insert an Arc vertex instead of moving the edge.
            this.LineMoveClickedEvent(tracker);
        }

        //--------------------------------------------------------------------------------
        //      円弧切り替え時にトラッカーをクリックされた時に呼ばれます。
        //--------------------------------------------------------------------------------
        private void ToLineClickedEvent(Tracker tracker)
        {
            // Turning an arc back into a line deletes the arc vertex whose index came from the
            // tracker name. The same minimum vertex count applies.
            this.PointDeleteClickedEvent();
        }

        //--------------------------------------------------------------------------------
        //      面分割時にトラッカーをクリックされた時に呼ばれます。
        //--------------------------------------------------------------------------------
        private void DivisionClickedEvent(Tracker tracker)
        {
            if (this.entity.Polyface.Vertexs.Count > 2) {         // 板の削除はしない
                if (this.moveIndex.Count > 1) {
                    int nextVertex;
                    
                    // nextVertex is the vertex after the second pick and indwk the one before it, both
                    // wrapping around. A split is refused when the first pick is adjacent to the
                    // second, because the dividing line would coincide with an existing edge.
                    if (this.moveIndex[1] == this.entity.Polyface.Vertexs.Count - 1) {
                        nextVertex = 0;
                    }
                    else {
                        nextVertex = this.moveIndex[1] + 1;
                    }

                    int   indwk = 0;
                    if ( this.moveIndex[1] == 0 ) {
                        indwk = this.entity.Polyface.Vertexs.Count - 1;
                    }
                    else {
                        indwk = this.moveIndex[1] - 1;
                    }

                    // Example: with six vertices and a first pick of 2, a second pick of 3 gives
                    // indwk 2, and a second pick of 1 gives nextVertex 2, so both are refused.
                    // Picks 0 and 5 are refused too, because nextVertex wraps to 0.
                    if (nextVertex != this.moveIndex[0] && indwk != this.moveIndex[0]) {
                        this.PolyfaceSolidDecomp();
                        this.FlushUpdateEntities();
                    }
                    else {
                        Message.Error("1点目と隣接する点で分割することはできません。");
                        this.moveIndex.Clear();
                        this.CancelUpdateEntities();
                    }
                    // Whether the split ran or was refused, the rubber line and the pick are
                    // cleared, so the next click starts a new split.
                    this.rubberLineItem.Clear();
                    this.SetRedrawRubber();
                    this.moveIndex.Clear();
                }
                else {
                    // On the first pick, the rubber line starts at the vertex's upper pass point,
                    // in paper coordinates when the tracker has a viewport, and takes the
                    // tracker's layout.
                    if (tracker.Viewport != null) {
                        Point paper = this.entity.get_PassPointOfUpper(this.moveIndex[0]);
                        paper = tracker.Viewport.PointToPaper(paper);

                        this.rubberLineItem.S = paper;
                    }
                    else {
                        Point point = entity.get_PassPointOfUpper(moveIndex[0]);

                        this.rubberLineItem.S = point;
                    }

                    this.rubberLineItem.LayoutID = tracker.LayoutID;
                }

                // The rebuilt trackers hide the first picked vertex, or show all vertices again
                // after a split.
                this.CreateTrackers();
            }
            else {
                Message.Error("多角形柱の形状を維持できなくなるため、分割することはできません。");
                
                this.CancelUpdateEntities();
                this.moveIndex.Clear();
            }

            GC.KeepAlive(this);
        }

        //--------------------------------------------------------------------------------
        //        頂点切替線のリンク情報を設定します。
        //--------------------------------------------------------------------------------
        private void ResetPtmvLkInfo(MeasureLinkItems linkItems)
        {
            // Rebinds measure links that are attached to an edge which a move has collapsed to
            // zero length.
            int nextIndex;
            
            foreach(MeasureLinkItem measureLinkItem in linkItems){
                MeasureLinkItem measuredata = measureLinkItem;
                
                string name = StringConvert.GetParameterName(measuredata.Parameter1);
                
                int parameter = StringConvert.GetParameterParenthesisToInt(measuredata.Parameter1, 0);

                // Only OnLine links are checked. The index in parentheses names the edge from that
                // vertex to the next one. If both ends lie within 0.0001, the link moves to that
                // vertex's lower or upper pass point, and its parameter is renamed to match.
                // Example: moving vertex 3 onto vertex 4 rebinds a lower link on edge 3 to vertex
                // 3.
                if (name.StartsWith("OnLine")) {
                    PointArray points = this.entity.Polyface.GetPoints();

                    for (int i = 0; i < this.entity.Polyface.Vertexs.Count; i++) {
                        if (i == this.entity.Polyface.Vertexs.Count - 1) {
                            nextIndex = 0;
                        }
                        else {
                            nextIndex = i + 1;
                        }

                        if (i == parameter) {
                            Point point1 = points[nextIndex];
                            Point dscr = points[i];

                            if (dscr.IsNear(point1, 0.0001)) {
                                if (name == "OnLineOfLower") {
                                    Point passpoint = this.entity.get_PassPointOfLower(parameter);
                                    measuredata.Point = passpoint;
                                    measuredata.Parameter1 = PrmName.get_PassPointsOfLower(parameter);
                                    break;
                                }
                                else if (name == "OnLineOfUpper") {
                                    Point passpoint = this.entity.get_PassPointOfUpper(parameter);
                                    measuredata.Point = passpoint;
                                    measuredata.Parameter1 = PrmName.get_PassPointsOfUpper(parameter);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }

        //--------------------------------------------------------------------------------
        //        頂点追加線のリンク情報を設定します。
        //--------------------------------------------------------------------------------
        private void ResetPtAddLkInfo(MeasureLinkItems linkItems)
        {
            int index;

            PointArray passPoints = this.entity.Polyface.GetPoints();
            foreach (MeasureLinkItem measureLinkItem in linkItems) {
                MeasureLinkItem measuredata = measureLinkItem;

                string name = StringConvert.GetParameterName(measuredata.Parameter1);

                // Re-places OnLine links that sat on the edge where points were inserted, keeping
                // their distance along it. The stored rate times the total length of the segments
                // walked through moveIndex gives a distance. The walk then subtracts segment
                // lengths until the distance falls inside one segment, or the last segment is
                // reached, and the rate is recomputed for that segment.
                if (name.StartsWith("OnLine")) {
                    int paramindex = StringConvert.GetParameterParenthesisToInt(measuredata.Parameter1, 0);

                    if (this.moveIndex[0] == paramindex) {
                        double paramrate = StringConvert.GetParameterBracketToDouble(measuredata.Parameter1, 0);

                        double distance = 0;
                        for (int i = 0; i < this.moveIndex.Count; i++) {
                            int start = this.moveIndex[i];

                            if (i == 0) {
                                // For the first segment only, the start moves forward by
                                // moveIndex.Count minus one when moveIndex[0] equals the vertex
                                // count minus moveIndex.Count. With six vertices and two indices,
                                // a first index of 4 starts that segment at 5.
                                if (this.moveIndex[0] == this.entity.Polyface.Vertexs.Count - this.moveIndex.Count) {
                                    start += this.moveIndex.Count - 1;
                                }
                            }

                            // Each segment runs to the next index in moveIndex, and the last
                            // segment runs to the vertex after the final index.
                            int end = (i == this.moveIndex.Count - 1) ? this.moveIndex[this.moveIndex.Count - 1] + 1 : this.moveIndex[i + 1];

                            Point bese = passPoints[end];
                            Point endpoint = passPoints[start];
                            distance = endpoint.Distance(bese) + distance;
                        }

                        // Example: segments of length 2 and 8 with a stored rate of 0.3 give a
                        // distance of 3. The first segment is too short and leaves 1, so the link
                        // lands on the second segment at rate 1 / 8 = 0.125.
                        double tth = distance * paramrate;

                        int sbp = 0;
                        int sep = 0;
                        for (index = 0; index < this.moveIndex.Count; index++) {
                            int start = this.moveIndex[index];

                            if (index == 0) {
                                if (this.moveIndex[0] == this.entity.Polyface.Vertexs.Count - this.moveIndex.Count) {
                                    start += this.moveIndex.Count - 1;
                                }
                            }

                            int end = (index == this.moveIndex.Count - 1) ? this.moveIndex[this.moveIndex.Count - 1] + 1 : this.moveIndex[index + 1];

                            Point endpoint = passPoints[end];
                            Point bese = passPoints[start];

                            double tthk = bese.Distance(endpoint);

                            if (tth < tthk || index == this.moveIndex.Count - 1) {
                                sbp = start;
                                sep = end;
                                break;
                            }
                            tth = tth - tthk;
                        }

                        if (index >= this.moveIndex.Count) {
                            continue;
                        }

                        Point endpoints = passPoints[sep];
                        Point besePoint = passPoints[sbp];

                        paramrate = tth / besePoint.Distance(endpoints);

                        Point pointPass = this.entity.get_PassPoint(sbp);

                        Point linearpoint = this.entity.get_OnLinePointOfBase(sbp, paramrate);

                        // If the new point lies away from the segment's start vertex, the link
                        // becomes an OnLine parameter on that segment, with the new rate in square
                        // brackets. Otherwise it is bound to the start vertex itself as a pass
                        // point.
                        if (!linearpoint.IsNear(pointPass, 0.0001)) {
                            Point ptws = this.entity.get_OnLinePointOfBase(sbp, paramrate);
                            measuredata.Point = ptws;

                            if (name == "OnLineOfLower") {

                                string v = PrmName.get_OnLinesOfLower(sbp);

                                string v07;
                                v07 = "[";
                                string v8;
                                v8 = "]";

                                measuredata.Parameter1 = v + v07 + paramrate + v8;
                            }
                            else if (name == "OnLineOfUpper") {

                                string v = PrmName.get_OnLinesOfUpper(sbp);
                                
                                string v07;
                                v07 = "[";
                                string v8;
                                v8 = "]";
                                measuredata.Parameter1 = v + v07 + paramrate + v8;
                            }
                        }
                        else {
                            Point paea = this.entity.get_PassPoint(sbp);
                            measuredata.Point = paea;
                            if (name == "OnLineOfLower") {
                                measuredata.Parameter1 = PrmName.get_PassPointsOfLower(sbp);
                            }
                            else if (name == "OnLineOfUpper") {
                                measuredata.Parameter1 = PrmName.get_PassPointsOfUpper(sbp);
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
        }
    }
}
