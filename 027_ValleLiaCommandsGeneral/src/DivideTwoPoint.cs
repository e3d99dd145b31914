/*
 * Removes the stretch of each selected curve that lies between two picked points, and replaces the
 * curve with the pieces that remain. The command runs in two phases, switched through SelectItem.
 * First the user picks entities, filtered by CheckEntity. After Enter the user picks points into
 * selectPoint. Once the first point exists, each mouse move calls CancelUpdateEntities and then
 * runs DivideEntities in preview mode, which calls BackupNoRubber on the originals instead of
 * deleting them; DisplayPoint and SetRubberPoint place two cross markers. The second click runs
 * DivideEntities for real, deletes the originals and commits with FlushUpdateEntities. Every
 * Divide* method reads the first point from selectPoint[0], so that entry must exist before any
 * cut is tried.
 */
using System;
using ValleLia.Entities;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities.General;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Entities.General.Line;
using Circle = ValleLia.Entities.General.Circle;
using Arc = ValleLia.Entities.General.Arc;
using Ellipse = ValleLia.Entities.General.Ellipse;
using EllipseArc = ValleLia.Entities.General.EllipseArc;
using Rectangle = ValleLia.Entities.General.Rectangle;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 二点で分割コマンドクラス
    /// </summary>
    public class DivideTwoPoint : Command
    {
        /// <summary>
        /// The entity selection to cut. OnInitialize hands it in, and both phases use it.
        /// DisplayPoint and DivideEntities read its entries by index. It is cleared in four places:
        /// OnModeChanged, after a committed cut, in OnEnd when the command did not start with a
        /// selection, and before a new pick in the entity phase.
        /// </summary>
        private SelectEntity selectEntity;
        /// <summary>
        /// Filled from selectEntity.GetEntities() when Enter moves the command to point picking.
        /// Only its Count is read here, as the loop bound in DisplayPoint and DivideEntities.
        /// </summary>
        private DbEntities entities;
        /// <summary>
        /// The points picked in the second phase. Index 0 is the first end of the range to erase,
        /// and every Divide* method reads it. Once two or more points are held,
        /// OnSelectChangedPoint uses the last one as the second end.
        /// </summary>
        private SelectPoint selectPoint;
        /// <summary>
        /// The rubber-band group that holds both cross markers. It is hidden while no valid
        /// position is shown. SetRubberPoint makes it visible again whenever it places a marker.
        /// </summary>
        private RubberOfPrimitive rubberItem;
        /// <summary>
        /// The cross marker for the first point's position on a curve. While only one point is
        /// being tracked, it also marks the cursor position, together with the second marker.
        /// </summary>
        private ValleLia.Primitives.Point rubberPoint1;
        /// <summary>
        /// The cross marker for the cursor's (second point's) position on a curve while the cut is
        /// being previewed.
        /// </summary>
        private ValleLia.Primitives.Point rubberPoint2;
        /// <summary>
        /// Chooses which marker SetRubberPoint moves. A value of 1 moves only rubberPoint1, 2 moves
        /// only rubberPoint2, and any other value moves both to the same spot. OnMovePoint sets it
        /// before each DisplayPoint call, because DisplayPoint itself cannot tell which point it is
        /// showing.
        /// </summary>
        private int rubberPointNo;

        /// <summary>
        /// 二点で分割コマンドクラスのコンストラクタ
        /// </summary>
        public DivideTwoPoint()
        {
        }

        /// <summary>
        /// 操作開始前のイベント
        /// </summary>
        /// <param name="selectEntity">選択されている部品</param>
        /// <param name="status">メニュー、および、ツールボタン状態</param>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // Starts disabled. With a non-empty selection the command is offered only if at least
            // one selected entity is of a kind that CheckEntity accepts, so a selection made up
            // only of unsupported kinds greys the command out.
            status.Enabled = false;
            if (selectEntity.Count > 0)
            {
                // The loop stops at the first supported entity, because one is enough to enable
                // the command. The remaining entries are not examined.
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    if (CheckEntity(selectEntity[i].Entity) == true)
                    {
                        status.Enabled = true;
                        break;
                    }
                }
            }
            else
            {
                // With nothing selected the command stays enabled, because the user can pick
                // entities after it starts.
                status.Enabled = true;
            }
        }

        /// <summary>
        /// コマンド開始前の設定
        /// </summary>
        /// <param name="cmd">入力コマンド引数</param>
        /// <param name="args">入力値</param>
        /// <param name="selectEntity">初期選択部品</param>
        /// <returns>結果(true:成功、false:失敗)</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // 始点を持つ
            this.ObjectStart = selectEntity.Count > 0;

            // The selection passed in becomes the picking target set up in OnStart. When it was
            // non-empty, ObjectStart (set just above) makes the command end after one cut attempt
            // instead of looping back to entity picking.
            this.selectEntity = selectEntity;
            // A new point list for the second phase. Its SelectMode is set later, in OnEnter, from
            // the current drawing mode.
            this.selectPoint = new SelectPoint();

            // ラバーバンド初期化
            this.rubberItem = new RubberOfPrimitive();
            // The whole group is drawn in the system rubber-band colour. The pen values set on
            // each marker below are identical, so the two markers differ only in position.
            this.rubberItem.SetFixColor(Application.SystemColors.Rubber);

            // First cross marker, with fixed pen settings shared with the second marker.
            this.rubberPoint1 = new ValleLia.Primitives.Point();
            this.rubberPoint1.PenColor = 7;
            this.rubberPoint1.PenPattern = 1;
            this.rubberPoint1.PenWidth = 1;
            this.rubberPoint1.Type = PointMark.Type.Cross;

            // Second cross marker, configured exactly like the first so both look the same on
            // screen.
            this.rubberPoint2 = new ValleLia.Primitives.Point();
            this.rubberPoint2.PenColor = 7;
            this.rubberPoint2.PenPattern = 1;
            this.rubberPoint2.PenWidth = 1;
            this.rubberPoint2.Type = PointMark.Type.Cross;

            // Both markers sit in one rubber group, so a single Visible flag shows or hides them
            // together, and a single LayoutID places them on one layout.
            this.rubberItem.Add(this.rubberPoint1);
            this.rubberItem.Add(this.rubberPoint2);

            // Nothing in this setup can fail, so the command is always allowed to start.
            return true;
        }

        /// <summary>
        /// コマンド開始のイベント
        /// </summary>
        public override void OnStart()
        {
            // Registers the rubber group with the view. It remains hidden until OnEnter or
            // SetRubberPoint makes it visible.
            this.AddRubberItem(this.rubberItem);
            this.OperationMessage = "一部分を消去する線、円弧を選択して、右クリックの｢確定（Enter）｣を選択します";
            // The command begins in the entity-picking phase. Any selection given at start is
            // shown as already picked, so Enter can go straight on to point picking.
            this.SelectItem = this.selectEntity;
        }

        /// <summary>
        /// クラス終了のイベント
        /// </summary>
        public override void OnEnd()
        {
            // The selection is cleared only if the command gathered it itself. A selection
            // supplied by the caller (ObjectStart true) is left untouched for whatever runs next.
            if (this.ObjectStart == false)
            {
                this.selectEntity.Clear();
            }
            // Hides the markers so no rubber band stays on screen after the command ends.
            this.rubberItem.Visible = false;
        }

        #region － 選択状態時のイベント －

        /// <summary>
        /// 状態が変更した直後のイベント
        /// <para>直前に状態にある選択部品はクリアされます</para>
        /// </summary>
        public override void OnModeChanged()
        {
            // Changing the drawing mode empties the selection, so entities picked in one mode are
            // not carried over and cut in another.
            this.selectEntity.Clear();
        }

        /// <summary>
        /// 右クリックの"確定（Enter）"を選択したときのイベント
        /// </summary>
        public override void OnEnter()
        {
            // Enter acts only during entity picking. In the point phase it does nothing, and
            // OnEnterStatus also disables it there.
            if (this.SelectItem == this.selectEntity)
            {
                // With nothing picked, Enter ends the command instead of asking for points,
                // because there would be nothing to cut.
                if (this.selectEntity.Count > 0)
                {
                    // 部品リスト
                    this.entities = this.selectEntity.GetEntities();

                    // 選択モード
                    if (this.DrawingMode == DrawingMode.Paper)
                    {
                        // In Paper drawing mode points are picked with the Drawing select mode,
                        // and otherwise with the Model select mode. The picked points' Normal,
                        // Vector, Viewport and Layout later drive the plane transforms in every
                        // DisplayOn* and Divide* method and the marker placement in
                        // SetRubberPoint.
                        this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Drawing;
                    }
                    else
                    {
                        this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Model;
                    }

                    // The prompt now asks for the two points that bound the range to erase.
                    this.OperationMessage = "消去する範囲を２点で指定します";
                    // The group is shown here so the markers can appear as soon as the first
                    // OnMovePoint positions them.
                    this.rubberItem.Visible = true;
                    // Pointing SelectItem at the point list starts the second phase. From here
                    // OnMovePoint, OnLeavePoint and OnSelectChangedPoint handle the user's input.
                    this.SelectItem = this.selectPoint;
                }
                else
                {
                    this.CommandEnd();
                }
            }
        }

        /// <summary>
        /// 右クリックの"確定（Enter）"を表示するときにのイベントから状態を取得する
        /// </summary>
        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter is offered only while picking entities. In the point phase it is the second
            // click, not Enter, that performs the cut.
            status.Enabled = this.SelectItem == this.selectEntity;
        }

        /// <summary>
        /// 右クリックの"戻る（Backspace）"を選択したときのイベント
        /// </summary>
        public override void OnBack()
        {
            // Backspace in the point phase leaves point picking. In the entity phase it steps back
            // through earlier cuts, or ends the command.
            if (this.SelectItem == this.selectPoint)
            {
                // 座標を選択しているとき
                if (this.ObjectStart == true)
                {
                    // A command started with a selection has no entity phase of its own to return
                    // to. It therefore ends, with ReSelectOnEnd set, instead of switching
                    // SelectItem.
                    this.ReSelectOnEnd = true;
                    this.CommandEnd();
                }
                else
                {
                    // Otherwise the command goes back to entity picking: the target becomes the
                    // selection again, the markers are hidden and the first prompt is restored.
                    this.SelectItem = this.selectEntity;
                    this.rubberItem.Visible = false;
                    this.OperationMessage = "一部分を消去する線、円弧を選択して、右クリックの｢確定（Enter）｣を選択します";
                }
            }
            else
            {
                // While FlushCount is above zero, Backspace calls Undo. Repeated presses therefore
                // step back through committed cuts one at a time, and the command ends only once
                // FlushCount is zero.
                if (this.FlushCount > 0)
                {
                    this.Undo();
                }
                else
                {
                    this.CommandEnd();
                }
            }
        }

        /// <summary>
        /// 右クリックの"戻る（Backspace）"表示状態を取得する
        /// </summary>
        public override void OnBackStatus(CommandStatus status)
        {
            // Backspace is always enabled, because OnBack has an action for every phase and every
            // FlushCount.
            status.Enabled = true;
        }

        #endregion

        #region ＜ 右クリック表示するときのイベント ＞

        /// <summary>
        /// 右クリックメニューを表示するコマンド固有の右クリックメニューをセットする
        /// </summary>
        /// <param name="contextForm">右クリックメニュー</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
        }

        #endregion

        #region ＜ 選択イベント操作 ＞

        /// <summary>
        ///  部品を選択のときのイベント
        /// </summary>
        /// <param name="entity">選択ている部品</param>
        /// <returns>true:選択可能、false</returns>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // Only kinds accepted by CheckEntity can be picked. This is the same test that enables
            // the command, so the two stay consistent.
            return CheckEntity(entity);
        }

        /// <summary>
        /// 座標を特定するときのイベント
        /// </summary>
        /// <param name="tempItem">現在の座標</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // Before the first point is fixed, the markers follow the cursor's projection onto the
            // selected curves. rubberPointNo 0 puts both markers on that one spot.
            if (this.selectPoint.Count == 0)
            {
                // The group is hidden first, so that if no curve yields a position nothing stale
                // remains visible. SetRubberPoint turns it back on whenever a curve reports a
                // position.
                this.rubberItem.Visible = false;
                this.rubberPointNo = 0;
                this.DisplayPoint(tempItem, tempItem);
            }
            else if (this.selectPoint.Count >= 1)
            {
                // After the first point the order matters. First the first marker is redrawn, then
                // the previous preview is discarded, then the cut is previewed, and last the
                // second marker is placed at the cursor.
                this.rubberItem.Visible = false;
                // With rubberPointNo 0 this call moves both markers to the first point's
                // projection, measured in the cursor's plane. The second marker is moved again a
                // few steps later.
                this.rubberPointNo = 0;
                this.DisplayPoint(this.selectPoint[0], tempItem);

                // Discards the pending entity changes from the previous preview before a new one
                // is built. Without this step, pieces created on earlier mouse moves would pile
                // up.
                this.CancelUpdateEntities();
                // movePoint true makes each Divide* method call BackupNoRubber on the original
                // instead of Delete. The pieces it creates show what would remain if the user
                // clicked at the cursor.
                this.DivideEntities(tempItem, true);
                // From here only the second marker moves, to the cursor's own projection, so the
                // two markers show both ends of the range.
                this.rubberPointNo = 2;
                this.DisplayPoint(tempItem, tempItem);

                // Requests a redraw so the new preview pieces and markers appear.
                this.Invalidate();
            }
        }

        /// <summary>
        /// 残す範囲を表示しない
        /// </summary>
        public override void OnLeavePoint()
        {
            // When the cursor leaves the view, the preview is discarded and the markers are
            // hidden. Points already picked stay in selectPoint.
            this.CancelUpdateEntities();
            this.rubberItem.Visible = false;
        }

        /// <summary>
        /// 座標を特定したときのイベント
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // Any preview from mouse movement is discarded before the picked points are acted on,
            // so the real cut starts from the untouched entities.
            this.CancelUpdateEntities();
            if (this.selectPoint.Count == 0)
            {
                // No points are held, so there is nothing to show.
                this.rubberItem.Visible = false;
            }
            else if (this.selectPoint.Count == 1)
            {
                // The first point is kept only if it lies on at least one selected curve, that is,
                // when DisplayPoint returns true. Otherwise it is removed and the user must pick
                // again.
                if (this.DisplayPoint(this.selectPoint[0], this.selectPoint[0]) == false)
                {
                    this.selectPoint.Clear();
                }
            }
            else if (this.selectPoint.Count >= 2)
            {
                // ２つ目の座標で分割する
                int index = this.selectPoint.Count - 1;
                // The most recent point is the second end, and every Divide* method reads the
                // first end from selectPoint[0]. movePoint false makes them delete the originals.
                if (this.DivideEntities(this.selectPoint[index], false) == true)
                {
                    // After a successful cut the points are cleared, the changes are committed,
                    // and the command returns to entity picking with an empty selection, ready for
                    // another cut.
                    this.selectPoint.Clear();
                    this.SelectItem = null;
                    // Commits the new pieces and the deletions made by DivideEntities as one
                    // change. This is what FlushCount in OnBack later lets Backspace undo.
                    this.FlushUpdateEntities();
                    this.OperationMessage = "一部分を消去する線、円弧を選択して、右クリックの｢確定（Enter）｣を選択します";

                    // The cut entities were deleted, so the selection is emptied before entity
                    // picking resumes.
                    this.selectEntity.Clear();
                    this.rubberItem.Visible = false;
                    this.SelectItem = this.selectEntity;
                }

                //一つだけの場合は選択を終了し、戻るときは、最初のコマンドから
                if (this.ObjectStart == true)
                {
                    // A command started with a selection ends after this attempt, whether or not
                    // DivideEntities reported a cut.
                    this.CommandEnd();
                }
            }
        }
        #endregion

        #region ＜ 処理関数 ＞

        /// <summary>
        /// 残す範囲を表示する
        /// </summary>
        /// <param name="p">選択座標</param>
        /// <param name="mousePoint">仮座標</param>
        /// <returns>表示された場合は"true"、表示されない場合は"false"を応答</returns>
        public bool DisplayPoint(SelectedPoint p, SelectedPoint mousePoint)
        {
            int i;
            // Returns true when at least one selected curve could place a marker. Each entity is
            // passed to the DisplayOn* method for its exact type, and unsupported types are passed
            // over.
            bool result = false;
            // The loop bound is the size of the list taken at Enter, while the entries themselves
            // are read from selectEntity at the same index.
            int count = entities.Count;

            // Types are compared exactly with GetType. An object of a class derived from one of
            // these types matches no branch and is skipped.
            for (i = 0; i < count; i++)
            {
                if (this.selectEntity[i].Entity.GetType() == typeof(Line))
                {
                    // The DisplayOn* call comes first in the condition so that it runs for every
                    // entity. If result were tested first, short-circuit evaluation would skip the
                    // remaining entities once one had succeeded.
                    if ((this.DisplayOnLine(p, this.selectEntity[i], mousePoint) == true) || (result == true))
                    {
                        result = true;
                    }
                }
                else if (this.selectEntity[i].Entity.GetType() == typeof(LineArrowed))
                {
                    // LineArrowed is handled by DisplayOnLine, which reads it through the Line
                    // type. Its arrows do not affect where the marker goes.
                    if ((this.DisplayOnLine(p, this.selectEntity[i], mousePoint) == true) || (result == true))
                    {
                        result = true;
                    }
                }
                else if (this.selectEntity[i].Entity.GetType() == typeof(Xline))
                {
                    // Xline has its own test because a ray or a two-way line is not limited to the
                    // range between two endpoints.
                    if ((this.DisplayOnXline(p, this.selectEntity[i], mousePoint) == true) || (result == true))
                    {
                        result = true;
                    }
                }
                else if (this.selectEntity[i].Entity.GetType() == typeof(InterimLine))
                {
                    // InterimLine has a direction-based style and an end-point style.
                    // DisplayOnInterimLine chooses between them.
                    if ((this.DisplayOnInterimLine(p, this.selectEntity[i], mousePoint) == true) || (result == true))
                    {
                        result = true;
                    }
                }
                else if (this.selectEntity[i].Entity.GetType() == typeof(Circle))
                {
                    // Circles report true unless they are seen edge-on, even when no crossing
                    // moves a marker.
                    if ((this.DisplayOnCircle(p, this.selectEntity[i], mousePoint) == true) || (result == true))
                    {
                        result = true;
                    }
                }
                else if (this.selectEntity[i].Entity.GetType() == typeof(Arc))
                {
                    // Arcs use their end points as extra candidates, so picks beyond either end
                    // show nothing.
                    if ((this.DisplayOnArc(p, this.selectEntity[i], mousePoint) == true) || (result == true))
                    {
                        result = true;
                    }
                }
                else if (this.selectEntity[i].Entity.GetType() == typeof(Ellipse))
                {
                    if ((this.DisplayOnEllipse(p, this.selectEntity[i], mousePoint) == true) || (result == true))
                    {
                        result = true;
                    }
                }
                else if (this.selectEntity[i].Entity.GetType() == typeof(EllipseArc))
                {
                    if ((this.DisplayOnEllipseArc(p, this.selectEntity[i], mousePoint) == true) || (result == true))
                    {
                        result = true;
                    }
                }
                else if (this.selectEntity[i].Entity.GetType() == typeof(Rectangle))
                {
                    // Rectangles, regular polygons, polylines and splines are all measured as
                    // chains of straight segments between their vertices or pass points, through
                    // GetDividePointOfLines.
                    if ((this.DisplayOnRectangle(p, this.selectEntity[i], mousePoint) == true) || (result == true))
                    {
                        result = true;
                    }
                }
                else if (this.selectEntity[i].Entity.GetType() == typeof(RegularPolygon))
                {
                    if ((this.DisplayOnRegularPolygon(p, this.selectEntity[i], mousePoint) == true) || (result == true))
                    {
                        result = true;
                    }
                }
                else if (this.selectEntity[i].Entity.GetType() == typeof(Polyline))
                {
                    if ((this.DisplayOnPolyline(p, this.selectEntity[i], mousePoint) == true) || (result == true))
                    {
                        result = true;
                    }
                }
                else if (this.selectEntity[i].Entity.GetType() == typeof(Spline))
                {
                    if ((this.DisplayOnSpline(p, this.selectEntity[i], mousePoint) == true) || (result == true))
                    {
                        result = true;
                    }
                }
            }
            // True once any entity has succeeded. OnSelectChangedPoint removes the first point
            // when this is false.
            return result;
        }
        /// <summary>
        /// 選択された部品を分割選択した座標で分割する
        /// </summary>
        /// <param name="p">選択した座標</param>
        /// <param name="movePoint">仮表示の場合は"true"</param>
        /// <returns>分割された場合は"true"、分割されない場合は"false"を応答</returns>
        public bool DivideEntities(SelectedPoint p, bool movePoint)
        {
            int i;
            // Same dispatch as DisplayPoint, but each Divide* method creates the remaining pieces
            // through CreateEntity. It then deletes the original, or for a preview calls
            // BackupNoRubber on it.
            int count = entities.Count;
            bool result = false;

            // Exact type matches, so the kinds that can be cut are exactly the kinds CheckEntity
            // accepts.
            for (i = 0; i < count; i++)
            {
                if (this.selectEntity[i].Entity.GetType() == typeof(Line))
                {
                    // The Divide* call is evaluated before result, so every selected entity is cut
                    // even after an earlier one has already returned true.
                    if ((this.DivideLine(this.selectEntity[i], p, movePoint) == true) || (result == true))
                    {
                        result = true;
                    }
                }
                else if (this.selectEntity[i].Entity.GetType() == typeof(LineArrowed))
                {
                    if ((this.DivideLine(this.selectEntity[i], p, movePoint) == true) || (result == true))
                    {
                        result = true;
                    }
                }
                else if (this.selectEntity[i].Entity.GetType() == typeof(Xline))
                {
                    if ((this.DivideXline(this.selectEntity[i], p, movePoint) == true) || (result == true))
                    {
                        result = true;
                    }
                }
                else if (this.selectEntity[i].Entity.GetType() == typeof(InterimLine))
                {
                    if ((this.DivideInterimLine(this.selectEntity[i], p, movePoint) == true) || (result == true))
                    {
                        result = true;
                    }
                }
                else if (this.selectEntity[i].Entity.GetType() == typeof(Circle))
                {
                    if ((this.DivideCircle(this.selectEntity[i], p, movePoint) == true) || (result == true))
                    {
                        result = true;
                    }
                }
                else if (this.selectEntity[i].Entity.GetType() == typeof(Arc))
                {
                    if ((this.DivideArc(this.selectEntity[i], p, movePoint) == true) || (result == true))
                    {
                        result = true;
                    }
                }
                else if (this.selectEntity[i].Entity.GetType() == typeof(Ellipse))
                {
                    if ((this.DivideEllipse(this.selectEntity[i], p, movePoint) == true) || (result == true))
                    {
                        result = true;
                    }
                }
                else if (this.selectEntity[i].Entity.GetType() == typeof(EllipseArc))
                {
                    if ((this.DivideEllipseArc(this.selectEntity[i], p, movePoint) == true) || (result == true))
                    {
                        result = true;
                    }
                }
                else if (this.selectEntity[i].Entity.GetType() == typeof(Rectangle))
                {
                    if ((this.DivideRectangle(this.selectEntity[i], p, movePoint) == true) || (result == true))
                    {
                        result = true;
                    }
                }
                else if (this.selectEntity[i].Entity.GetType() == typeof(RegularPolygon))
                {
                    if ((this.DivideRegularPolygon(this.selectEntity[i], p, movePoint) == true) || (result == true))
                    {
                        result = true;
                    }
                }
                else if (this.selectEntity[i].Entity.GetType() == typeof(Polyline))
                {
                    if ((this.DividePolyline(this.selectEntity[i], p, movePoint) == true) || (result == true))
                    {
                        result = true;
                    }
                }
                else if (this.selectEntity[i].Entity.GetType() == typeof(Spline))
                {
                    if ((this.DivideSpline(this.selectEntity[i], p, movePoint) == true) || (result == true))
                    {
                        result = true;
                    }
                }
            }
            // True if any entity was cut. OnSelectChangedPoint commits and resets only in that
            // case.
            return result;
        }
        /// <summary>
        /// 選択された線を選択座標で残す範囲を表示する
        /// </summary>
        /// <param name="p">選択した座標</param>
        /// <param name="selectEntity">対象部品</param>
        /// <param name="mousePoint">仮座標</param>
        /// <returns>true:表示された、false:表示されない</returns>
        public bool DisplayOnLine(SelectedPoint p, SelectedEntity selectEntity, SelectedPoint mousePoint)
        {
            // Shows where a picked point falls on a straight line. Only points whose perpendicular
            // foot lies strictly inside the segment count, so a pick beyond either end places no
            // marker.
            bool result = false;
            // Work is done in the plane set by the cursor's Normal and Vector: m maps into that
            // plane, mr maps back, and projections use the plane's XY.
            Matrix m = Matrix.ToPlane(mousePoint.Normal, mousePoint.Vector);
            Matrix mr = Matrix.FromPlane(mousePoint.Normal, mousePoint.Vector);
            Line line = selectEntity.Entity as Line;
            Point ps = line.StartPoint * m;
            Point pe = line.EndPoint * m;
            Point pp = p.Point * m;
            // The perpendicular foot of the pick on the infinite line through start and end, in
            // plane XY.
            Point po = ValleLia.Math.Line.ProjectXY(ps, pe, pp);
            // The bounds used below treat t as the position along start→end, 0 at the start and 1
            // at the end. For example, with start (0,0), end (10,0) and pick (4,3), the foot is
            // (4,0) and t is 0.4.
            double t = ValleLia.Math.Line.GetProjectInterpolaterXY(ps, pe, po);

            // The test is strict, so a foot exactly on an endpoint is rejected too, and cutting at
            // an end is never offered.
            if ((t < 1) && (t > 0))
            {
                // The foot returns to world coordinates before it is handed to SetRubberPoint.
                po *= mr;
                result = true;

                this.SetRubberPoint(mousePoint, po);
            }
            return result;
        }
        /// <summary>
        /// 選択された線を選択座標で分割する
        /// </summary>
        /// <param name="selectEntity">対象部品</param>
        /// <param name="p">選択した座標</param>
        /// <param name="movePoint">仮表示の場合は"true"</param>
        /// <returns>分割された場合は"true"、分割されない場合は"false"を応答</returns>
        public bool DivideLine(SelectedEntity selectEntity, SelectedPoint p, bool movePoint)
        {
            // Cuts a Line or LineArrowed. The span between the first point (selectPoint[0]) and p
            // is removed, and zero, one or two new lines of the original's kind are created for
            // what remains.
            DbEntity selectOriginalEntity = selectEntity.Entity;
            Line selectSplitEntity = selectOriginalEntity as Line;
            // Non-null only for arrowed lines. It decides which type CreateEntity makes and
            // whether arrow settings are carried over to the pieces.
            LineArrowed selectSplitLineArrowed = selectOriginalEntity as LineArrowed;
            // Both points are projected in the plane of p, the second point, so the first point is
            // measured the same way as the cursor.
            Matrix m = Matrix.ToPlane(p.Normal, p.Vector);
            Matrix mr = Matrix.FromPlane(p.Normal, p.Vector);

            Point ps = selectSplitEntity.StartPoint * m;
            Point pe = selectSplitEntity.EndPoint * m;

            Point pra = this.selectPoint[0].Point * m;
            Point ppa = p.Point * m;
            Point pra2 = ValleLia.Math.Line.ProjectXY(ps, pe, pra);
            Point ppa2 = ValleLia.Math.Line.ProjectXY(ps, pe, ppa);
            // ta and t place the first and second points along start→end. Whether each lies
            // strictly inside (0,1) selects one of the four cases below.
            double ta = ValleLia.Math.Line.GetProjectInterpolaterXY(ps, pe, pra2);
            double t = ValleLia.Math.Line.GetProjectInterpolaterXY(ps, pe, ppa2);

            // The feet return to world coordinates here. From this point the case logic uses only
            // ta and t.
            pra2 *= mr;
            ppa2 *= mr;

            // The first point lies strictly inside the segment.
            if ((ta < 1) && (ta > 0))
            {
                // Both points inside gives two pieces: start to the nearer cut, and the farther
                // cut to the end. For example, with line (0,0)-(10,0), a first point at t 0.2 and
                // a second at 0.7, the pieces are (0,0)-(2,0) and (7,0)-(10,0). The order in which
                // the points were picked does not matter.
                if ((t < 1) && (t > 0))
                {
                    // Exactly two pieces are needed: the start side and the end side of the
                    // removed span.
                    Line[] line = new Line[2];

                    int i;
                    for (i = 0; i < 2; i++)
                    {
                        if (selectSplitLineArrowed != null)
                        {
                            line[i] = (LineArrowed)this.CreateEntity(typeof(LineArrowed));
                        }
                        else
                        {
                            line[i] = (Line)this.CreateEntity(typeof(Line));
                        }
                        // CopyCommonMember carries the shared entity settings over. The endpoints
                        // are set after the loop.
                        line[i].CopyCommonMember(selectSplitEntity);
                    }

                    // The first piece always keeps the original start, and the second always keeps
                    // the original end.
                    Point pLineStart = selectSplitEntity.StartPoint;
                    line[0].StartPoint = pLineStart;
                    Point pLineEnd = selectSplitEntity.EndPoint;
                    line[1].EndPoint = pLineEnd;
                    // The positions along the line, not the order of picking, decide which foot
                    // closes the first piece and which opens the second.
                    if (ta < t)
                    {
                        line[0].EndPoint = pra2;
                        line[1].StartPoint = ppa2;
                    }
                    else
                    {
                        line[0].EndPoint = ppa2;
                        line[1].StartPoint = pra2;
                    }

                    // 矢印線種の場合
                    if (selectSplitLineArrowed != null)
                    {
                        (line[0] as LineArrowed).ArrowTypeS = selectSplitLineArrowed.ArrowTypeS;
                        (line[0] as LineArrowed).ArrowTypeE = EdgeMark.Type.None;
                        (line[0] as LineArrowed).ArrowD = selectSplitLineArrowed.ArrowD;
                        (line[0] as LineArrowed).ArrowW = selectSplitLineArrowed.ArrowW;
                        (line[0] as LineArrowed).ArrowL = selectSplitLineArrowed.ArrowL;

                        (line[1] as LineArrowed).ArrowTypeS = EdgeMark.Type.None;
                        (line[1] as LineArrowed).ArrowTypeE = selectSplitLineArrowed.ArrowTypeE;
                        (line[1] as LineArrowed).ArrowD = selectSplitLineArrowed.ArrowD;
                        (line[1] as LineArrowed).ArrowW = selectSplitLineArrowed.ArrowW;
                        (line[1] as LineArrowed).ArrowL = selectSplitLineArrowed.ArrowL;
                    }
                }
                else
                {
                    // First point inside, second outside gives a single piece. If t is at or past
                    // the end, everything from the first point to the end is erased. If t is at or
                    // before the start, everything from the start to the first point is erased.
                    Line line;
                    if (selectSplitLineArrowed != null)
                    {
                        line = (LineArrowed)this.CreateEntity(typeof(LineArrowed));
                    }
                    else
                    {
                        line = (Line)this.CreateEntity(typeof(Line));
                    }
                    line.CopyCommonMember(selectSplitEntity);

                    // For example, with the first point at t 0.3 and the second past the end at t
                    // 1.4, the piece runs from the start to the foot at 0.3.
                    if (t >= 1)
                    {
                        Point pLineStart = selectSplitEntity.StartPoint;
                        line.StartPoint = pLineStart;
                        line.EndPoint = pra2;
                    }
                    else if (t <= 0)
                    {
                        line.StartPoint = pra2;
                        Point pLineEnd = selectSplitEntity.EndPoint;
                        line.EndPoint = pLineEnd;
                    }

                    // 矢印線種の場合
                    if (selectSplitLineArrowed != null)
                    {
                        // Arrow ends follow the kept end. A piece that keeps the original start
                        // keeps the start arrow and drops the end arrow, and the reverse holds.
                        // The D, W and L arrow values are copied in both cases.
                        if (t >= 1)
                        {
                            (line as LineArrowed).ArrowTypeS = selectSplitLineArrowed.ArrowTypeS;
                            (line as LineArrowed).ArrowTypeE = EdgeMark.Type.None;
                        }
                        else if (t <= 0)
                        {
                            (line as LineArrowed).ArrowTypeS = EdgeMark.Type.None;
                            (line as LineArrowed).ArrowTypeE = selectSplitLineArrowed.ArrowTypeE;
                        }
                        (line as LineArrowed).ArrowD = selectSplitLineArrowed.ArrowD;
                        (line as LineArrowed).ArrowW = selectSplitLineArrowed.ArrowW;
                        (line as LineArrowed).ArrowL = selectSplitLineArrowed.ArrowL;
                    }
                }
            }
            else if ((t < 1) && (t > 0))
            {
                // Second point inside, first outside: the mirror of the previous case, with ppa2
                // as the cut and ta choosing which side survives.
                Line line;
                if (selectSplitLineArrowed != null)
                {
                    line = (LineArrowed)this.CreateEntity(typeof(LineArrowed));
                }
                else
                {
                    line = (Line)this.CreateEntity(typeof(Line));
                }
                line.CopyCommonMember(selectSplitEntity);

                // If the first point lies at or past the end, the start side up to the second
                // point survives. If it lies at or before the start, the end side survives.
                if (ta >= 1)
                {
                    Point pLineStart = selectSplitEntity.StartPoint;
                    line.StartPoint = pLineStart;
                    line.EndPoint = ppa2;
                }
                else if (ta <= 0)
                {
                    line.StartPoint = ppa2;
                    Point pLineEnd = selectSplitEntity.EndPoint;
                    line.EndPoint = pLineEnd;
                }

                // 矢印線種の場合
                if (selectSplitLineArrowed != null)
                {
                    if (ta >= 1)
                    {
                        (line as LineArrowed).ArrowTypeS = selectSplitLineArrowed.ArrowTypeS;
                        (line as LineArrowed).ArrowTypeE = EdgeMark.Type.None;
                    }
                    else if (ta <= 0)
                    {
                        (line as LineArrowed).ArrowTypeS = EdgeMark.Type.None;
                        (line as LineArrowed).ArrowTypeE = selectSplitLineArrowed.ArrowTypeE;
                    }
                    (line as LineArrowed).ArrowD = selectSplitLineArrowed.ArrowD;
                    (line as LineArrowed).ArrowW = selectSplitLineArrowed.ArrowW;
                    (line as LineArrowed).ArrowL = selectSplitLineArrowed.ArrowL;
                }
            }
            else
            {
                // Both points outside on the same side leave nothing of the line between them, so
                // the entity is left alone and false is returned. If they lie on opposite sides
                // (one at or below 0, the other at or above 1), no piece is created and the whole
                // line is removed below.
                if ((ta >= 1 && t >= 1) || (ta <= 0 && t <= 0))
                {
                    return false;
                }
            }

            // A preview keeps the original through BackupNoRubber, so discarding the preview
            // leaves the line in place. A real cut deletes it.
            if (movePoint == true)
            {
                selectSplitEntity.BackupNoRubber();
            }
            else
            {
                selectSplitEntity.Delete();
            }
            // Every path that reaches here counts as a cut, including removing the whole line.
            return true;
        }
        /// <summary>
        /// 選択された無限線を選択座標で残す範囲を表示する
        /// </summary>
        /// <param name="p">選択した座標</param>
        /// <param name="selectEntity">対象部品</param>
        /// <param name="mousePoint">仮座標</param>
        /// <returns>true:表示された、false:表示されない</returns>
        public bool DisplayOnXline(SelectedPoint p, SelectedEntity selectEntity, SelectedPoint mousePoint)
        {
            // Tests an Xline. A one-sided line (IsBoth false) accepts only points whose foot lies
            // ahead of its start (t > 0). A two-way line accepts any foot.
            bool result = false;
            Matrix m = Matrix.ToPlane(mousePoint.Normal, mousePoint.Vector);
            Matrix mr = Matrix.FromPlane(mousePoint.Normal, mousePoint.Vector);
            Xline xline = selectEntity.Entity as Xline;
            Point ps = xline.StartPoint * m;
            Point pv = xline.Vector;
            // A second point one Vector step from the start fixes the direction. t is therefore
            // measured from the start in steps of that vector and has no upper bound here.
            Point pe = (xline.StartPoint + pv) * m;
            Point pp = p.Point * m;
            Point po = ValleLia.Math.Line.ProjectXY(ps, pe, pp);
            double t = ValleLia.Math.Line.GetProjectInterpolaterXY(ps, pe, po);

            if ((xline.IsBoth == true) || (t > 0))
            {
                po *= mr;
                result = true;

                this.SetRubberPoint(mousePoint, po);
            }
            return result;
        }
        /// <summary>
        /// 選択された無限線を選択座標で分割する
        /// </summary>
        /// <param name="selectEntity">対象部品</param>
        /// <param name="p">選択した座標</param>
        /// <param name="movePoint">仮表示の場合は"true"</param>
        /// <returns>分割された場合は"true"、分割されない場合は"false"を応答</returns>
        public bool DivideXline(SelectedEntity selectEntity, SelectedPoint p, bool movePoint)
        {
            // Cuts an Xline. A ray may lose its start portion and become a shorter ray, or lose a
            // middle portion and become a segment plus a ray. A two-way line becomes two rays
            // pointing away from each other.
            Xline selectSplitEntity = selectEntity.Entity as Xline;
            Matrix m = Matrix.ToPlane(p.Normal, p.Vector);
            Matrix mr = Matrix.FromPlane(p.Normal, p.Vector);

            Point ps = selectSplitEntity.StartPoint * m;
            Point pv = selectSplitEntity.Vector;
            Point pe = (selectSplitEntity.StartPoint + pv) * m;
            Point pra = this.selectPoint[0].Point * m;
            Point ppa = p.Point * m;
            Point pra2 = ValleLia.Math.Line.ProjectXY(ps, pe, pra);
            Point ppa2 = ValleLia.Math.Line.ProjectXY(ps, pe, ppa);
            // ta and t are the positions of the first and second points along the direction.
            // Values at or below 0 lie behind the start point.
            double ta = ValleLia.Math.Line.GetProjectInterpolaterXY(ps, pe, pra2);
            double t = ValleLia.Math.Line.GetProjectInterpolaterXY(ps, pe, ppa2);

            pra2 *= mr;
            ppa2 *= mr;

            // A ray with the first point behind its start. If the second point is ahead, the new
            // ray starts at the second point, which erases start..second. For example, for a ray
            // at the origin along +x, with the first point at x = -2 and the second at x = 5, the
            // new ray starts at (5,0).
            if (selectSplitEntity.IsBoth == false && ta <= 0)
            {
                if (t > 0)
                {
                    // ベクトルXlineを作る
                    Xline xline1 = (Xline)this.CreateEntity(typeof(Xline));
                    // Copy brings over the whole ray, including direction and one-sidedness. Only
                    // its start moves.
                    xline1.Copy(selectSplitEntity);
                    xline1.StartPoint = ppa2;
                }
                else if (selectSplitEntity.IsBoth == false && ta <= 0 && t <= 0)
                {
                    // Both points behind a ray's start: no part of the ray lies between them, so
                    // nothing changes.
                    return false;
                }
            }
            else if (selectSplitEntity.IsBoth == false && t <= 0)
            {
                // ベクトルXlineを作る
                Xline xline1 = (Xline)this.CreateEntity(typeof(Xline));
                // Ray with the second point behind its start and the first ahead: the kept ray
                // starts at the first point.
                xline1.Copy(selectSplitEntity);
                xline1.StartPoint = pra2;
            }
            else
            {
                // Remaining cases: both points lie on the usable part. For a ray, a Line from the
                // ray's start to the nearer cut is kept. For a two-way line, a reversed ray from
                // the nearer cut is kept. In both cases xline1 becomes a forward ray from the
                // farther cut.
                Line line = null;
                Xline xlineB = null;
                if (selectSplitEntity.IsBoth == false)
                {
                    line = (Line)this.CreateEntity(typeof(Line));
                    // CopyCommonMember gives the segment the Xline's shared settings without its
                    // direction data.
                    line.CopyCommonMember(selectSplitEntity);
                }
                else
                {
                    xlineB = (Xline)this.CreateEntity(typeof(Xline));
                    xlineB.CopyCommonMember(selectSplitEntity);
                }


                // ベクトルXlineを作る
                Xline xline1 = (Xline)this.CreateEntity(typeof(Xline));
                xline1.Copy(selectSplitEntity);

                if (xlineB != null)
                {
                    // The negated vector and IsBoth false turn the copy into a ray pointing back
                    // along the line. For example, a line through the origin along +x cut at x = 3
                    // and x = 8 becomes a ray from (3,0) toward -x and a ray from (8,0) toward +x.
                    Point pVector = -selectSplitEntity.Vector;
                    xlineB.Vector = pVector;
                    xlineB.IsBoth = false;
                }
                else if (line != null)
                {
                    // For a ray, the kept segment starts at the ray's own start point.
                    Point pLineStart = selectSplitEntity.StartPoint;
                    line.StartPoint = pLineStart;
                }

                Point pVector1 = selectSplitEntity.Vector;
                xline1.Vector = pVector1;
                // xline1 is always one-sided here and keeps the original direction, so it covers
                // everything past the farther cut.
                xline1.IsBoth = false;

                // The smaller of ta and t marks the cut nearer the start. That cut ends the
                // segment or starts the backward ray, and the other cut starts xline1.
                if (ta < t)
                {
                    if (xlineB != null)
                    {
                        xlineB.StartPoint = pra2;
                    }
                    else if (line != null)
                    {
                        line.EndPoint = pra2;
                    }
                    xline1.StartPoint = ppa2;
                }
                else
                {
                    if (xlineB != null)
                    {
                        xlineB.StartPoint = ppa2;
                    }
                    else if (line != null)
                    {
                        line.EndPoint = ppa2;
                    }
                    xline1.StartPoint = pra2;
                }
            }

            // As with lines, a preview backs up the original and a real cut deletes it.
            if (movePoint == true)
            {
                selectSplitEntity.BackupNoRubber();
            }
            else
            {
                selectSplitEntity.Delete();
            }
            return true;
        }
        /// <summary>
        /// 選択された中線線を選択座標で残す範囲を表示する
        /// </summary>
        /// <param name="p">選択した座標</param>
        /// <param name="selectEntity">対象部品</param>
        /// <param name="mousePoint">仮座標</param>
        /// <returns>true:表示された、false:表示されない</returns>
        public bool DisplayOnInterimLine(SelectedPoint p, SelectedEntity selectEntity, SelectedPoint mousePoint)
        {
            // Tests an InterimLine. In TwoPoint style it acts like an Xline, built from start plus
            // Vector, with IsBoth meaning two-way. Any other style is a segment from StartPoint to
            // EndPoint and must be hit strictly inside.
            bool result = false;
            Matrix m = Matrix.ToPlane(mousePoint.Normal, mousePoint.Vector);
            Matrix mr = Matrix.FromPlane(mousePoint.Normal, mousePoint.Vector);
            InterimLine interimLine = selectEntity.Entity as InterimLine;
            // The style decides below whether the second defining point comes from Vector or from
            // EndPoint.
            bool isTwoPoint = interimLine.Style == InterimLine.StyleFlags.TwoPoint;
            Point ps = interimLine.StartPoint * m;
            Point pe;
            if (isTwoPoint == true)
            {
                Point pv = interimLine.Vector;
                pe = (interimLine.StartPoint + pv) * m;
            }
            else
            {
                pe = interimLine.EndPoint * m;
            }
            Point pp = p.Point * m;
            Point po = ValleLia.Math.Line.ProjectXY(ps, pe, pp);
            double t = ValleLia.Math.Line.GetProjectInterpolaterXY(ps, pe, po);

            // Accepts a TwoPoint line that is two-way or hit ahead of its start. Any style is
            // accepted when 0 < t < 1.
            if (((isTwoPoint == true) && ((interimLine.IsBoth == true) || (t > 0)))
                 || ((t < 1) && (t > 0)))
            {
                po *= mr;
                result = true;

                this.SetRubberPoint(mousePoint, po);
            }
            return result;
        }
        /// <summary>
        /// 選択された中線線を選択座標で分割する
        /// </summary>
        /// <param name="selectEntity">対象部品</param>
        /// <param name="p">選択した座標</param>
        /// <param name="movePoint">仮表示の場合は"true"</param>
        /// <returns>分割された場合は"true"、分割されない場合は"false"を応答</returns>
        public bool DivideInterimLine(SelectedEntity selectEntity, SelectedPoint p, bool movePoint)
        {
            // Cuts an InterimLine, applying the same acceptance test as DisplayOnInterimLine to
            // each point. New pieces start as full Copy copies of the original and are then
            // adjusted.
            InterimLine selectSplitEntity = selectEntity.Entity as InterimLine;
            // The style decides how the pieces end. TwoPoint pieces become rays, and other pieces
            // end at the original EndPoint.
            bool isTwoPoint = selectSplitEntity.Style == InterimLine.StyleFlags.TwoPoint;
            Matrix m = Matrix.ToPlane(p.Normal, p.Vector);
            Matrix mr = Matrix.FromPlane(p.Normal, p.Vector);

            Point ps = selectSplitEntity.StartPoint * m;
            Point pe;
            if (isTwoPoint == true)
            {
                Point pv = selectSplitEntity.Vector;
                pe = (selectSplitEntity.StartPoint + pv) * m;
            }
            else
            {
                pe = selectSplitEntity.EndPoint * m;
            }
            Point pra = this.selectPoint[0].Point * m;
            Point ppa = p.Point * m;
            Point pra2 = ValleLia.Math.Line.ProjectXY(ps, pe, pra);
            Point ppa2 = ValleLia.Math.Line.ProjectXY(ps, pe, ppa);
            double ta = ValleLia.Math.Line.GetProjectInterpolaterXY(ps, pe, pra2);
            double t = ValleLia.Math.Line.GetProjectInterpolaterXY(ps, pe, ppa2);

            pra2 *= mr;
            ppa2 *= mr;

            // The first point lies on the usable part of the line.
            if (((isTwoPoint == true) && ((selectSplitEntity.IsBoth == true) || (ta > 0)))
                 || ((ta < 1) && (ta > 0)))
            {

                // Both points usable gives two pieces: line1 keeps the start side and line2 the
                // end side.
                if (((isTwoPoint == true) && ((selectSplitEntity.IsBoth == true) || (t > 0)))
                     || ((t < 1) && (t > 0)))
                {
                    {
                        InterimLine line1 = (InterimLine)this.CreateEntity(typeof(InterimLine));
                        line1.Copy(selectSplitEntity);
                        InterimLine line2 = (InterimLine)this.CreateEntity(typeof(InterimLine));
                        line2.Copy(selectSplitEntity);

                        // For a two-way TwoPoint line, line1 becomes a ray pointing backwards from
                        // the nearer cut, in the same way DivideXline builds xlineB.
                        if (isTwoPoint == true && selectSplitEntity.IsBoth == true)
                        {
                            Point pVector = -selectSplitEntity.Vector;
                            line1.Vector = pVector;
                            line1.IsBoth = false;
                        }
                        else
                        {
                            // Otherwise line1 is a segment from the original start. It is switched
                            // to ThreePoint style, which this class handles through StartPoint and
                            // EndPoint.
                            Point pLineStart = selectSplitEntity.StartPoint;
                            line1.StartPoint = pLineStart;
                            line1.Style = InterimLine.StyleFlags.ThreePoint;
                        }

                        // In TwoPoint style line2 becomes a forward one-sided ray from the farther
                        // cut. In the other style line2 keeps the original end.
                        if (isTwoPoint == true)
                        {
                            line2.IsBoth = false;
                        }
                        else
                        {
                            Point pLineEnd = selectSplitEntity.EndPoint;
                            line2.EndPoint = pLineEnd;
                        }

                        // The smaller of ta and t marks the cut nearer the start. That cut closes
                        // or opens line1, and the other cut starts line2.
                        if (ta < t)
                        {
                            if (isTwoPoint == true && selectSplitEntity.IsBoth == true)
                            {
                                line1.StartPoint = pra2;
                            }
                            else
                            {
                                line1.EndPoint = pra2;
                            }
                            line2.StartPoint = ppa2;
                        }
                        else
                        {
                            if (isTwoPoint == true && selectSplitEntity.IsBoth == true)
                            {
                                line1.StartPoint = ppa2;
                            }
                            else
                            {
                                line1.EndPoint = ppa2;
                            }
                            line2.StartPoint = pra2;
                        }
                    }
                }
                else
                {
                    // Only the first point usable: a single copy keeps one side of it. If ta < t
                    // the second point lies beyond the first, so the end side is cut off.
                    // Otherwise the start side is cut off.
                    InterimLine line = (InterimLine)this.CreateEntity(typeof(InterimLine));
                    line.Copy(selectSplitEntity);

                    if (ta < t)
                    {
                        line.EndPoint = pra2;
                    }
                    else
                    {
                        line.StartPoint = pra2;
                    }

                    // BaseFloor and HeightFromBaseFloor are assigned again from the original after
                    // the copy, and only in this case.
                    line.BaseFloor = selectSplitEntity.BaseFloor;
                    line.HeightFromBaseFloor = selectSplitEntity.HeightFromBaseFloor;
                }
            }
            else if (((isTwoPoint == true) && ((selectSplitEntity.IsBoth == true) || (t > 0)))
                 || ((t < 1) && (t > 0)))
            {
                // Only the second point usable: the mirror case, cut at the second point, with ta
                // < t meaning the start side goes.
                InterimLine line = (InterimLine)this.CreateEntity(typeof(InterimLine));
                line.Copy(selectSplitEntity);

                if (ta < t)
                {
                    line.StartPoint = ppa2;
                }
                else
                {
                    line.EndPoint = ppa2;
                }
            }
            else
            {
                // Neither point usable: false is returned for a ray with both points behind its
                // start, or for a segment with both points on one side. Other combinations fall
                // through, and the whole entity is removed.
                if ((isTwoPoint == true) &&
                (selectSplitEntity.IsBoth == false) && (ta <= 0) && (t <= 0))
                {
                    return false;
                }
                else if ((isTwoPoint == false) &&
                 ((ta <= 0 && t <= 0) || (ta >= 1 && t >= 1)))
                {
                    return false;
                }
            }

            if (movePoint == true)
            {
                selectSplitEntity.BackupNoRubber();
            }
            else
            {
                selectSplitEntity.Delete();
            }
            return true;
        }
        /// <summary>
        /// 選択された円を選択座標で残す範囲を表示する
        /// </summary>
        /// <param name="p">選択した座標</param>
        /// <param name="selectEntity">対象部品</param>
        /// <param name="mousePoint">仮座標</param>
        /// <returns>true:表示された、false:表示されない</returns>
        public bool DisplayOnCircle(SelectedPoint p, SelectedEntity selectEntity, SelectedPoint mousePoint)
        {
            // Marks where the pick's radial line meets a circle. It returns false only when the
            // circle is seen edge-on in the cursor plane. Otherwise it returns true even if no two
            // crossings are found, in which case the markers are not moved.
            Circle circle = selectEntity.Entity as Circle;
            Matrix m = Matrix.ToPlane(mousePoint.Normal, mousePoint.Vector);
            Matrix mr = Matrix.FromPlane(mousePoint.Normal, mousePoint.Vector);
            Point pc = circle.CenterPoint * m;

            Point pp = p.Point * m;

            // A math circle built from the entity and moved into the cursor plane, so the crossing
            // can be computed in XY.
            ValleLia.Math.Circle mcircle = new ValleLia.Math.Circle { Center = circle.CenterPoint, Radius = circle.Radius, Normal = circle.Normal, Vector = circle.Vector } * m;

            Point pn = Point.ZVector;
            // An angle near 90 between the circle's normal and plane Z means the circle appears as
            // a line in this view, where a radial crossing gives no usable point.
            double angle = Point.Angle(mcircle.Normal, pn);
            if (Calc.IsNearValue(angle, 90) == true)
            {
                return false;
            }

            // The crossings of the line through the centre and the pick with the circle, normally
            // one on each side of the centre.
            PointArray pts = mcircle.GetCrossPointXY(pc, pp);
            if (pts.Count == 2)
            {
                Point pReturn = new Point();

                Point pt1 = pts[0];
                Point pt2 = pts[1];

                // The crossing on the pick's side, the nearer one, is used. On a tie the first is
                // taken.
                if (pp.DistanceXY(pt1) <= pp.DistanceXY(pt2))
                {
                    pReturn = pts[0] * mr;
                }
                else
                {
                    pReturn = pts[1] * mr;
                }

                this.SetRubberPoint(mousePoint, pReturn);
            }
            return true;   // pointで残す範囲を表示
        }
        /// <summary>
        /// 選択された円を選択座標で分割する
        /// </summary>
        /// <param name="selectEntity">対象部品</param>
        /// <param name="p">選択した座標</param>
        /// <param name="movePoint">仮表示の場合は"true"</param>
        /// <returns>分割された場合は"true"、分割されない場合は"false"を応答</returns>
        public bool DivideCircle(SelectedEntity selectEntity, SelectedPoint p, bool movePoint)
        {
            // Turns a circle into a single arc. Both points are projected radially onto the
            // circle, and the arc kept runs from the current point's angle to the first point's
            // angle. The span from the first point to the current one, in the arc's angle
            // direction, is therefore erased, and swapping the picks keeps the other side.
            Circle selectSplitEntity = selectEntity.Entity as Circle;
            Matrix m = Matrix.ToPlane(p.Normal, p.Vector);
            Matrix mr = Matrix.FromPlane(p.Normal, p.Vector);
            Point pc = selectSplitEntity.CenterPoint * m;

            Point pra = this.selectPoint[0].Point * m;
            Point ppa = p.Point * m;

            ValleLia.Math.Circle mSplitCircle = new ValleLia.Math.Circle { Center = selectSplitEntity.CenterPoint,
                Radius = selectSplitEntity.Radius, Normal = selectSplitEntity.Normal, Vector = selectSplitEntity.Vector } * m;

            Point pn = Point.ZVector;
            double angle = Point.Angle(mSplitCircle.Normal, pn);
            // An edge-on circle cannot be cut from this view, so false is returned and the circle
            // is left alone.
            if (Calc.IsNearValue(angle, 90) == true)
            {
                return false;
            }

            // The radial crossings for each point, in plane coordinates.
            PointArray ptsa = mSplitCircle.GetCrossPointXY(pc, pra);
            PointArray ptsp = mSplitCircle.GetCrossPointXY(pc, ppa);

            // ２座標で指定する
            Point pFromA = new Point();
            if (ptsa.Count >= 2)
            {

                Point pa1 = ptsa[0];
                Point pa2 = ptsa[1];

                // The crossing nearer the first pick, converted back to world coordinates because
                // Plane.GetAngle works in the circle's own plane.
                if (pra.DistanceXY(pa1) <= pra.DistanceXY(pa2))
                {
                    pFromA = ptsa[0] * mr;
                }
                else
                {
                    pFromA = ptsa[1] * mr;
                }
            }

            Point pFromP = new Point();
            if (ptsp.Count >= 2)
            {

                Point pp1 = ptsp[0];
                Point pp2 = ptsp[1];

                if (ppa.DistanceXY(pp1) <= ppa.DistanceXY(pp2))
                {
                    pFromP = ptsp[0] * mr;
                }
                else
                {
                    pFromP = ptsp[1] * mr;
                }
            }

            // The single replacement arc keeps the circle's plane, centre and radius. Only its
            // angles come from the picks.
            Arc newArc = (Arc)this.CreateEntity(typeof(Arc));
            newArc.CopyCommonMember(selectSplitEntity);
            newArc.Normal = selectSplitEntity.Normal;
            newArc.Vector = selectSplitEntity.Vector;
            newArc.CenterPoint = selectSplitEntity.CenterPoint;
            newArc.Radius = selectSplitEntity.Radius;
            // Angles are measured in the circle's own plane (centre, Normal, Vector), independent
            // of the view plane used to project the picks.
            newArc.StartAngle = Plane.GetAngle(selectSplitEntity.CenterPoint,
                selectSplitEntity.Normal, selectSplitEntity.Vector,
                pFromP);
            newArc.EndAngle = Plane.GetAngle(selectSplitEntity.CenterPoint,
                selectSplitEntity.Normal, selectSplitEntity.Vector,
                pFromA);

            // A preview backs up the circle, and a real cut deletes it in favour of the arc.
            if (movePoint == true)
            {
                selectSplitEntity.BackupNoRubber();
            }
            else
            {
                selectSplitEntity.Delete();
            }
            return true;
        }
        /// <summary>
        /// 選択された円弧を選択座標で残す範囲を表示する
        /// </summary>
        /// <param name="p">選択した座標</param>
        /// <param name="selectEntity">対象部品</param>
        /// <param name="mousePoint">仮座標</param>
        /// <returns>true:表示された、false:表示されない</returns>
        public bool DisplayOnArc(SelectedPoint p, SelectedEntity selectEntity, SelectedPoint mousePoint)
        {
            // Tests an arc. The radial crossing nearest the pick is chosen, but the arc's start S
            // and end E are added as candidates too. If an end wins, the pick lies off the arc or
            // exactly on an end, and nothing is shown.
            bool result = false;

            Arc arc = selectEntity.Entity as Arc;
            Matrix m = Matrix.ToPlane(mousePoint.Normal, mousePoint.Vector);
            Matrix mr = Matrix.FromPlane(mousePoint.Normal, mousePoint.Vector);
            Point pc = arc.CenterPoint * m;

            Point ppa = p.Point * m;

            ValleLia.Math.Arc marc = new ValleLia.Math.Arc { Center = arc.CenterPoint, Radius = arc.Radius, StartAngle = arc.StartAngle, SweepAngle = arc.SweepAngle,
                Normal = arc.Normal, Vector = arc.Vector } * m;

            Point pn = Point.ZVector;
            // An edge-on arc gives no usable crossing in this view.
            double angle = Point.Angle(marc.Normal, pn);
            if (Calc.IsNearValue(angle, 90) == true)
            {
                return false;
            }

            PointArray pts = marc.GetCrossPointXY(pc, ppa);
            if (pts.Count > 0)
            {
                // Adding S and E lets a pick beyond either end snap to that end, which the checks
                // below then reject.
                pts.Add(marc.S);
                pts.Add(marc.E);

                Point pr = new Point();
                Point pc2 = pts[0];
                double len = pc2.DistanceXY(ppa);
                pr = pts[0];
                int i;
                // A linear nearest search. The strict < keeps the earliest candidate among equal
                // distances.
                for (i = 1; i < pts.Count; i++)
                {
                    Point ptsi = pts[i];
                    if (ptsi.DistanceXY(ppa) < len)
                    {
                        Point ptsi2 = pts[i];
                        len = ptsi2.DistanceXY(ppa);
                        pr = pts[i];
                    }
                }
                // A marker is shown only when the nearest candidate is at neither end, that is,
                // strictly inside the arc.
                if (Calc.IsNearZero(pr.DistanceXY(marc.S)) == false)
                {
                    if (Calc.IsNearZero(pr.DistanceXY(marc.E)) == false)
                    {
                        pr *= mr;
                        result = true;

                        this.SetRubberPoint(mousePoint, pr);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 選択された円弧を選択座標で分割する
        /// </summary>
        /// <param name="selectEntity">対象部品</param>
        /// <param name="p">選択した座標</param>
        /// <param name="movePoint">仮表示の場合は"true"</param>
        /// <returns>分割された場合は"true"、分割されない場合は"false"を応答</returns>
        public bool DivideArc(SelectedEntity selectEntity, SelectedPoint p, bool movePoint)
        {
            // Cuts an arc into up to two arcs with the same centre, radius and plane. The span
            // between the two points is removed.
            Arc selectSplitEntity = selectEntity.Entity as Arc;
            Matrix m = Matrix.ToPlane(p.Normal, p.Vector);
            Matrix mr = Matrix.FromPlane(p.Normal, p.Vector);
            Point pc = selectSplitEntity.CenterPoint * m;

            Point pra = this.selectPoint[0].Point * m;
            Point ppa = p.Point * m;

            ValleLia.Math.Arc mSplitArc = new ValleLia.Math.Arc { Center = selectSplitEntity.CenterPoint,
                Radius = selectSplitEntity.Radius,
                StartAngle = selectSplitEntity.StartAngle, SweepAngle = selectSplitEntity.SweepAngle,
                Normal = selectSplitEntity.Normal, Vector = selectSplitEntity.Vector } * m;

            Point pn = Point.ZVector;
            double angle = Point.Angle(mSplitArc.Normal, pn);
            if (Calc.IsNearValue(angle, 90) == true)
            {
                return false;
            }

            PointArray ptsa = mSplitArc.GetCrossPointXY(pc, pra);
            PointArray ptsp = mSplitArc.GetCrossPointXY(pc, ppa);

            // New arcs are built only when the first point has a radial crossing on the arc.
            if (ptsa.Count > 0)
            {
                Point pFromA = new Point();
                // One crossing is used as it is. With two, the one nearer the first pick is used.
                // Unlike the second point, the first point is not snapped to S or E here.
                if (ptsa.Count == 1)
                {
                    pFromA = ptsa[0];
                }
                else if (ptsa.Count == 2)
                {
                    Point pa1 = ptsa[0];
                    Point pa2 = ptsa[1];
                    if (pra.DistanceXY(pa1) < pra.DistanceXY(pa2))
                    {
                        pFromA = ptsa[0];
                    }
                    else
                    {
                        pFromA = ptsa[1];
                    }
                }

                // 円弧の始終点を追加する
                ptsp.Add(mSplitArc.S);
                // With S and E among the candidates, a second point past an end snaps to that end.
                // This triggers the single-arc case below.
                ptsp.Add(mSplitArc.E);

                // 指定座標に最も近い点を求める
                Point pFromP = ptsp[0];
                double len = pFromP.DistanceXY(ppa);
                int i;
                for (i = 1; i < ptsp.Count; i++)
                {
                    Point ptsi = ptsp[i];
                    if (ptsi.DistanceXY(ppa) < len)
                    {
                        Point ptsi2 = ptsp[i];
                        len = ptsi2.DistanceXY(ppa);
                        pFromP = ptsp[i];
                    }
                }

                // 円弧になる角度を求める
                Point pA = pFromA * mr;
                // Angles are computed in the arc's own plane, so they match the StartAngle and
                // EndAngle stored on the entity.
                double angleA = Plane.GetAngle(selectSplitEntity.CenterPoint,
                    selectSplitEntity.Normal, selectSplitEntity.Vector,
                    pA);

                // 円弧になる角度を求める
                Point pP = pFromP * mr;
                double angleP = Plane.GetAngle(selectSplitEntity.CenterPoint,
                    selectSplitEntity.Normal, selectSplitEntity.Vector,
                    pP);

                // Both angles are normalized with Revise360, then raised by 360 if they are below
                // StartAngle, so they read as increasing offsets from the start. For example, for
                // an arc starting at 300, a point at 10 becomes 370 and a point at 330 stays 330,
                // so the 330 point comes first.
                angleA = Angle.Revise360(angleA);
                angleP = Angle.Revise360(angleP);
                if (selectSplitEntity.StartAngle > angleA)
                {
                    angleA += 360;
                }
                if (selectSplitEntity.StartAngle > angleP)
                {
                    angleP += 360;
                }

                // Second point strictly inside the arc: two arcs remain, one on each side of the
                // removed span.
                if ((Calc.IsNearZero(pFromP.DistanceXY(mSplitArc.S)) == false) &&
                    (Calc.IsNearZero(pFromP.DistanceXY(mSplitArc.E)) == false))
                {
                    // 両方の円弧
                    Arc[] outArc = new Arc[2];
                    for (i = 0; i < 2; i++)
                    {
                        outArc[i] = (Arc)this.CreateEntity(typeof(Arc));
                        outArc[i].CopyCommonMember(selectSplitEntity);
                        outArc[i].Normal = selectSplitEntity.Normal;
                        outArc[i].Vector = selectSplitEntity.Vector;
                        outArc[i].CenterPoint = selectSplitEntity.CenterPoint;
                        outArc[i].Radius = selectSplitEntity.Radius;
                    }

                    // Subtracting the same StartAngle from both sides leaves a plain comparison of
                    // angleA and angleP. The smaller one closes the start-side arc and the larger
                    // one opens the end-side arc. For example, for an arc from 30 to 150 with
                    // points at 60 and 120, the arcs are 30–60 and 120–150.
                    if (angleA - selectSplitEntity.StartAngle < angleP - selectSplitEntity.StartAngle)
                    {
                        outArc[0].StartAngle = angleP;
                        outArc[0].EndAngle = selectSplitEntity.EndAngle;
                        outArc[1].StartAngle = selectSplitEntity.StartAngle;
                        outArc[1].EndAngle = angleA;
                    }
                    else
                    {
                        outArc[0].StartAngle = angleA;
                        outArc[0].EndAngle = selectSplitEntity.EndAngle;
                        outArc[1].StartAngle = selectSplitEntity.StartAngle;
                        outArc[1].EndAngle = angleP;
                    }
                }
                else
                {
                    // 片方の円弧
                    Arc outArc = (Arc)this.CreateEntity(typeof(Arc));
                    outArc.CopyCommonMember(selectSplitEntity);
                    outArc.Normal = selectSplitEntity.Normal;
                    outArc.Vector = selectSplitEntity.Vector;
                    outArc.CenterPoint = selectSplitEntity.CenterPoint;
                    outArc.Radius = selectSplitEntity.Radius;
                    // The second point has snapped to an end, so one arc is left. At S, the part
                    // from the start to the first point is erased. At E, the part from the first
                    // point to the end is erased.
                    if (Calc.IsNearZero(pFromP.DistanceXY(mSplitArc.S)))
                    {
                        outArc.StartAngle = angleA;
                        outArc.EndAngle = selectSplitEntity.EndAngle;
                    }
                    else
                    {
                        outArc.StartAngle = selectSplitEntity.StartAngle;
                        outArc.EndAngle = angleA;
                    }
                }
            }

            if (movePoint == true)
            {
                selectSplitEntity.BackupNoRubber();
            }
            else
            {
                selectSplitEntity.Delete();
            }
            return true;
        }
        /// <summary>
        /// 選択された楕円を選択座標で残す範囲を表示する
        /// </summary>
        /// <param name="p">選択した座標</param>
        /// <param name="selectEntity">対象部品</param>
        /// <param name="mousePoint">仮座標</param>
        /// <returns>true:表示された、false:表示されない</returns>
        public bool DisplayOnEllipse(SelectedPoint p, SelectedEntity selectEntity, SelectedPoint mousePoint)
        {
            // Same as DisplayOnCircle, but for an ellipse. The line from the centre through the
            // pick is crossed with the ellipse, the nearer crossing is shown, and true is returned
            // unless the ellipse is edge-on.
            Ellipse ellipse = selectEntity.Entity as Ellipse;
            Matrix m = Matrix.ToPlane(mousePoint.Normal, mousePoint.Vector);
            Matrix mr = Matrix.FromPlane(mousePoint.Normal, mousePoint.Vector);
            Point pc = ellipse.CenterPoint * m;

            Point pp = p.Point * m;

            ValleLia.Math.Ellipse mellipse = new ValleLia.Math.Ellipse { Center = ellipse.CenterPoint, XRadius = ellipse.RadiusX, YRadius = ellipse.RadiusY, Normal = ellipse.Normal, Vector = ellipse.Vector } * m;

            Point pn = Point.ZVector;
            double angle = Point.Angle(mellipse.Normal, pn);
            if (Calc.IsNearValue(angle, 90) == true)
            {
                return false;
            }

            PointArray pts = mellipse.GetCrossPointXY(pc, pp);
            if (pts.Count == 2)
            {
                Point pReturn = new Point();

                Point pt1 = pts[0];
                Point pt2 = pts[1];

                if (pp.DistanceXY(pt1) <= pp.DistanceXY(pt2))
                {
                    pReturn = pts[0] * mr;
                }
                else
                {
                    pReturn = pts[1] * mr;
                }

                this.SetRubberPoint(mousePoint, pReturn);
            }
            return true;   // pointで残す範囲を表示
        }
        /// <summary>
        /// 選択された楕円を選択座標で分割する
        /// </summary>
        /// <param name="selectEntity">対象部品</param>
        /// <param name="p">選択した座標</param>
        /// <param name="movePoint">仮表示の場合は"true"</param>
        /// <returns>分割された場合は"true"、分割されない場合は"false"を応答</returns>
        public bool DivideEllipse(SelectedEntity selectEntity, SelectedPoint p, bool movePoint)
        {
            // Turns a full ellipse into one EllipseArc that runs from the current point's angle to
            // the first point's angle. It uses the same radial projection and ordering as
            // DivideCircle, so swapping the picks keeps the other side.
            Ellipse selectSplitEntity = selectEntity.Entity as Ellipse;
            Matrix m = Matrix.ToPlane(p.Normal, p.Vector);
            Matrix mr = Matrix.FromPlane(p.Normal, p.Vector);
            Point pc = selectSplitEntity.CenterPoint * m;

            Point pra = this.selectPoint[0].Point * m;
            Point ppa = p.Point * m;

            ValleLia.Math.Ellipse mSplitE = new ValleLia.Math.Ellipse { Center = selectSplitEntity.CenterPoint, XRadius = selectSplitEntity.RadiusX, YRadius = selectSplitEntity.RadiusY,
                Normal = selectSplitEntity.Normal, Vector = selectSplitEntity.Vector } * m;

            Point pn = Point.ZVector;
            double angle = Point.Angle(mSplitE.Normal, pn);
            if (Calc.IsNearValue(angle, 90) == true)
            {
                return false;
            }

            PointArray ptsa = mSplitE.GetCrossPointXY(pc, pra);
            PointArray ptsp = mSplitE.GetCrossPointXY(pc, ppa);

            // ２座標で指定する
            Point pFromA = new Point();
            // The nearer radial crossing of the first pick, converted to world coordinates for
            // Plane.GetAngle.
            if (ptsa.Count >= 2)
            {
                Point pa1 = ptsa[0];
                Point pa2 = ptsa[1];

                if (pra.DistanceXY(pa1) <= pra.DistanceXY(pa2))
                {
                    pFromA = ptsa[0] * mr;
                }
                else
                {
                    pFromA = ptsa[1] * mr;
                }
            }

            Point pFromP = new Point();
            if (ptsp.Count >= 2)
            {
                Point pp1 = ptsp[0];
                Point pp2 = ptsp[1];

                if (ppa.DistanceXY(pp1) <= ppa.DistanceXY(pp2))
                {
                    pFromP = ptsp[0] * mr;
                }
                else
                {
                    pFromP = ptsp[1] * mr;
                }
            }

            // The replacement keeps the ellipse's plane, centre and both radii. Only its angles
            // come from the picks.
            EllipseArc newEllipseArc = (EllipseArc)this.CreateEntity(typeof(EllipseArc));
            newEllipseArc.CopyCommonMember(selectSplitEntity);
            newEllipseArc.Normal = selectSplitEntity.Normal;
            newEllipseArc.Vector = selectSplitEntity.Vector;
            newEllipseArc.CenterPoint = selectSplitEntity.CenterPoint;
            newEllipseArc.RadiusX = selectSplitEntity.RadiusX;
            newEllipseArc.RadiusY = selectSplitEntity.RadiusY;
            // Both angles come from Plane.GetAngle in the ellipse's own plane, measured about its
            // centre.
            newEllipseArc.StartAngle = Plane.GetAngle(selectSplitEntity.CenterPoint,
                selectSplitEntity.Normal, selectSplitEntity.Vector,
                pFromP);
            newEllipseArc.EndAngle = Plane.GetAngle(selectSplitEntity.CenterPoint,
                selectSplitEntity.Normal, selectSplitEntity.Vector,
                pFromA);

            if (movePoint == true)
            {
                selectSplitEntity.BackupNoRubber();
            }
            else
            {
                selectSplitEntity.Delete();
            }
            return true;
        }
        /// <summary>
        /// 選択された楕円弧を選択座標で残す範囲を表示する
        /// </summary>
        /// <param name="p">選択した座標</param>
        /// <param name="selectEntity">対象部品</param>
        /// <param name="mousePoint">仮座標</param>
        /// <returns>true:表示された、false:表示されない</returns>
        public bool DisplayOnEllipseArc(SelectedPoint p, SelectedEntity selectEntity, SelectedPoint mousePoint)
        {
            // Applies the same nearest-candidate test as DisplayOnArc to an ellipse arc: crossings
            // plus the ends S and E, with a marker only for an interior winner.
            bool result = false;
            EllipseArc ea = selectEntity.Entity as EllipseArc;
            Matrix m = Matrix.ToPlane(mousePoint.Normal, mousePoint.Vector);
            Matrix mr = Matrix.FromPlane(mousePoint.Normal, mousePoint.Vector);
            Point pc = ea.CenterPoint * m;

            Point ppa = p.Point * m;

            ValleLia.Math.EllipseArc eam = new ValleLia.Math.EllipseArc { Center = ea.CenterPoint, XRadius = ea.RadiusX, YRadius = ea.RadiusY, StartAngle = ea.StartAngle, SweepAngle = ea.SweepAngle,
                Normal = ea.Normal, Vector = ea.Vector } * m;

            Point pn = Point.ZVector;
            double angle = Point.Angle(eam.Normal, pn);
            if (Calc.IsNearValue(angle, 90) == true)
            {
                return false;
            }

            PointArray pts = eam.GetCrossPointXY(pc, ppa);
            if (pts.Count > 0)
            {
                pts.Add(eam.S);
                pts.Add(eam.E);

                Point pr = new Point();
                Point pc2 = pts[0];
                double len = pc2.DistanceXY(ppa);
                pr = pts[0];
                int i;
                for (i = 1; i < pts.Count; i++)
                {
                    Point ptsi = pts[i];
                    if (ptsi.DistanceXY(ppa) < len)
                    {
                        Point ptsi2 = pts[i];
                        len = ptsi2.DistanceXY(ppa);
                        pr = pts[i];
                    }
                }
                if (Calc.IsNearZero(pr.DistanceXY(eam.S)) == false)
                {
                    if (Calc.IsNearZero(pr.DistanceXY(eam.E)) == false)
                    {
                        pr *= mr;
                        result = true;

                        this.SetRubberPoint(mousePoint, pr);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 選択された楕円弧を選択座標で分割する
        /// </summary>
        /// <param name="selectEntity">対象部品</param>
        /// <param name="p">選択した座標</param>
        /// <param name="movePoint">仮表示の場合は"true"</param>
        /// <returns>分割された場合は"true"、分割されない場合は"false"を応答</returns>
        public bool DivideEllipseArc(SelectedEntity selectEntity, SelectedPoint p, bool movePoint)
        {
            // Uses the same algorithm as DivideArc, producing EllipseArc pieces that keep both
            // radii, the centre and the plane.
            EllipseArc selectSplitEntity = selectEntity.Entity as EllipseArc;
            Matrix m = Matrix.ToPlane(p.Normal, p.Vector);
            Matrix mr = Matrix.FromPlane(p.Normal, p.Vector);
            Point pc = selectSplitEntity.CenterPoint * m;

            Point pra = this.selectPoint[0].Point * m;
            Point ppa = p.Point * m;

            ValleLia.Math.EllipseArc mSplitEllipseArc = new ValleLia.Math.EllipseArc { Center = selectSplitEntity.CenterPoint,
                XRadius = selectSplitEntity.RadiusX, YRadius = selectSplitEntity.RadiusY,
                StartAngle = selectSplitEntity.StartAngle, SweepAngle = selectSplitEntity.SweepAngle,
                Normal = selectSplitEntity.Normal, Vector = selectSplitEntity.Vector } * m;

            Point pn = Point.ZVector;
            double angle = Point.Angle(mSplitEllipseArc.Normal, pn);
            if (Calc.IsNearValue(angle, 90) == true)
            {
                return false;
            }

            PointArray ptsa = mSplitEllipseArc.GetCrossPointXY(pc, pra);
            PointArray ptsp = mSplitEllipseArc.GetCrossPointXY(pc, ppa);

            // New pieces are built only when the first point has a radial crossing.
            if (ptsa.Count > 0)
            {
                Point pFromA = new Point();
                if (ptsa.Count == 1)
                {
                    pFromA = ptsa[0];
                }
                else if (ptsa.Count == 2)
                {
                    Point pa1 = ptsa[0];
                    Point pa2 = ptsa[1];
                    if (pra.DistanceXY(pa1) < pra.DistanceXY(pa2))
                    {
                        pFromA = ptsa[0];
                    }
                    else
                    {
                        pFromA = ptsa[1];
                    }
                }

                // 円弧の始終点を追加する
                ptsp.Add(mSplitEllipseArc.S);
                ptsp.Add(mSplitEllipseArc.E);

                // 指定座標に最も近い点を求める
                Point pFromP = ptsp[0];
                double len = pFromP.DistanceXY(ppa);
                int i;
                for (i = 1; i < ptsp.Count; i++)
                {
                    Point ptsi = ptsp[i];
                    if (ptsi.DistanceXY(ppa) < len)
                    {
                        Point ptsi2 = ptsp[i];
                        len = ptsi2.DistanceXY(ppa);
                        pFromP = ptsp[i];
                    }
                }

                // 円弧になる角度を求める
                Point pA = pFromA * mr;
                double angleA = Plane.GetAngle(selectSplitEntity.CenterPoint,
                    selectSplitEntity.Normal, selectSplitEntity.Vector,
                    pA);

                // 円弧になる角度を求める
                Point pP = pFromP * mr;
                double angleP = Plane.GetAngle(selectSplitEntity.CenterPoint,
                    selectSplitEntity.Normal, selectSplitEntity.Vector,
                    pP);

                // The same normalization as in DivideArc: both angles become offsets at or above
                // StartAngle.
                angleA = Angle.Revise360(angleA);
                angleP = Angle.Revise360(angleP);
                if (selectSplitEntity.StartAngle > angleA)
                {
                    angleA += 360;
                }
                if (selectSplitEntity.StartAngle > angleP)
                {
                    angleP += 360;
                }

                if ((Calc.IsNearZero(pFromP.DistanceXY(mSplitEllipseArc.S)) == false) &&
                    (Calc.IsNearZero(pFromP.DistanceXY(mSplitEllipseArc.E)) == false))
                {
                    // 両方の円弧
                    EllipseArc[] outArc = new EllipseArc[2];
                    for (i = 0; i < 2; i++)
                    {
                        outArc[i] = (EllipseArc)this.CreateEntity(typeof(EllipseArc));
                        outArc[i].CopyCommonMember(selectSplitEntity);
                        outArc[i].Normal = selectSplitEntity.Normal;
                        outArc[i].Vector = selectSplitEntity.Vector;
                        outArc[i].CenterPoint = selectSplitEntity.CenterPoint;
                        outArc[i].RadiusX = selectSplitEntity.RadiusX;
                        outArc[i].RadiusY = selectSplitEntity.RadiusY;
                    }

                    // 新規の角度を求める
                    double degreesA = Angle.Revise(selectSplitEntity.StartAngle);
                    if (angleA - degreesA < angleP - degreesA)
                    {
                        outArc[0].StartAngle = angleP;
                        outArc[0].EndAngle = selectSplitEntity.EndAngle;
                        outArc[1].StartAngle = selectSplitEntity.StartAngle;
                        outArc[1].EndAngle = angleA;
                    }
                    else
                    {
                        outArc[0].StartAngle = angleA;
                        outArc[0].EndAngle = selectSplitEntity.EndAngle;
                        outArc[1].StartAngle = selectSplitEntity.StartAngle;
                        outArc[1].EndAngle = angleP;
                    }
                }
                else
                {
                    // 片方の円弧
                    EllipseArc outArc = (EllipseArc)this.CreateEntity(typeof(EllipseArc));
                    outArc.CopyCommonMember(selectSplitEntity);
                    outArc.Normal = selectSplitEntity.Normal;
                    outArc.Vector = selectSplitEntity.Vector;
                    outArc.CenterPoint = selectSplitEntity.CenterPoint;
                    outArc.RadiusX = selectSplitEntity.RadiusX;
                    outArc.RadiusY = selectSplitEntity.RadiusY;
                    // One-piece case: if the second point snapped to the start, the start-side
                    // span up to the first point is erased. Otherwise the end-side span is erased.
                    if (Calc.IsNearZero(pFromP.DistanceXY(mSplitEllipseArc.S)))
                    {
                        outArc.StartAngle = angleA;
                        outArc.EndAngle = selectSplitEntity.EndAngle;
                    }
                    else
                    {
                        outArc.StartAngle = selectSplitEntity.StartAngle;
                        outArc.EndAngle = angleA;
                    }
                }
            }

            if (movePoint == true)
            {
                selectSplitEntity.BackupNoRubber();
            }
            else
            {
                selectSplitEntity.Delete();
            }
            return true;
        }
        /// <summary>
        /// 選択された長方形を選択座標で残す範囲を表示する
        /// </summary>
        /// <param name="p">選択した座標</param>
        /// <param name="selectEntity">対象部品</param>
        /// <param name="mousePoint">仮座標</param>
        /// <returns>true:表示された、false:表示されない</returns>
        public bool DisplayOnRectangle(SelectedPoint p, SelectedEntity selectEntity, SelectedPoint mousePoint)
        {
            // Tests a rectangle. Its corners are listed in a fixed cycle (right-top, left-top,
            // left-bottom, right-bottom) and treated as a closed chain, and the marker goes to the
            // nearest point on that outline. It returns false only when the rectangle is edge-on.
            Rectangle rect = selectEntity.Entity as Rectangle;
            // 角度が作成される平面を作成する
            Matrix m = Matrix.ToPlane(mousePoint.Normal, mousePoint.Vector);

            // 角度が作成される平面上にデータを移動する
            Point pn = Point.ZVector;
            // The normal is compared in the cursor plane, as with circles, so a rectangle seen
            // edge-on is skipped.
            double angle = Point.Angle(rect.Normal * m, pn);
            if (Calc.IsNearValue(angle, 90) == true)
            {
                return false;
            }

            // The corner order fixes the index direction that DivideRectangle walks, so it must
            // match the list there.
            Point[] points = new Point[4];
            points[0] = rect.RightTopPoint;
            points[1] = rect.LeftTopPoint;
            points[2] = rect.LeftBottomPoint;
            points[3] = rect.RightBottomPoint;


            // closed true makes the last edge wrap from right-bottom back to right-top.
            Point pp = this.GetDividePointOfLines(p, points, true);

            this.SetRubberPoint(mousePoint, pp);

            return true;   // pointで残す範囲を表示
        }
        /// <summary>
        /// 選択された長方形を選択座標で分割する
        /// </summary>
        /// <param name="selectEntity">対象部品</param>
        /// <param name="p">選択した座標</param>
        /// <param name="movePoint">仮表示の場合は"true"</param>
        /// <returns>分割された場合は"true"、分割されない場合は"false"を応答</returns>
        public bool DivideRectangle(SelectedEntity selectEntity, SelectedPoint p, bool movePoint)
        {
            // Replaces a rectangle with separate Line entities for the outline that remains. Each
            // cut point is found either on a corner, or on an edge, where num is the index of the
            // edge's first corner (edge num→num+1). The kept path runs from the first point
            // through decreasing corner indexes, wrapping from 0 to the last, and ends at the
            // second point.
            Rectangle rect = selectEntity.Entity as Rectangle;
            Matrix m = Matrix.ToPlane(p.Normal, p.Vector);
            Matrix mr = Matrix.FromPlane(p.Normal, p.Vector);

            // 角度が作成される平面上にデータを移動する
            Point pn = Point.ZVector;
            double angle = Point.Angle(rect.Normal * m, pn);
            if (Calc.IsNearValue(angle, 90) == true)
            {
                return false;
            }

            Point[] points = new Point[4];
            points[0] = rect.RightTopPoint;
            points[1] = rect.LeftTopPoint;
            points[2] = rect.LeftBottomPoint;
            points[3] = rect.RightBottomPoint;

            // The nearest outline points for both picks, moved into the cursor plane for the
            // distance tests.
            Point pFromA = this.GetDividePointOfLines(this.selectPoint[0], points, true) * m;
            Point pFromP = this.GetDividePointOfLines(p, points, true) * m;

            bool isHitA = false;
            bool isHitP = false;

            int numA = 0;
            int numP = 0;

            int i;
            // Corner hits: a point whose distance to a corner is near zero is on that corner, and
            // num records which corner.
            for (i = 0; i < points.Length; i++)
            {
                Point ppoints = points[i] * m;
                if (Calc.IsNearZero(pFromA.DistanceXY(ppoints)) == true)
                {
                    isHitA = true;
                    numA = i;
                }

                Point ppoints2 = points[i] * m;
                if (Calc.IsNearZero(pFromP.DistanceXY(ppoints2)) == true)
                {
                    isHitP = true;
                    numP = i;
                }

                if ((isHitA == true) && (isHitP == true))
                {
                    break;
                }
            }

            // Off a corner, the loop finds the edge that holds the point. The vector from the
            // point to corner j and the vector from corner next to the point point the same way
            // only when the point lies between the two corners.
            if (isHitA == false)
            {
                int j;
                for (j = 0; j < points.Length; j++)
                {
                    int next = j + 1;
                    if (next == points.Length)
                    {
                        next = 0;
                    }
                    Point ppoints = points[j] * m;
                    Point ppoints2 = points[next] * m;
                    Point p1 = pFromA - ppoints2;
                    if (Angle.IsNear(Point.Angle((points[j] * m) - pFromA, p1), 0) == true)
                    {
                        numA = j;
                        break;
                    }
                }
            }

            // The same edge search for the second point. Its variable names are swapped relative
            // to the first search, but the test is identical.
            if (isHitP == false)
            {
                int j;
                for (j = 0; j < points.Length; j++)
                {
                    int next = j + 1;
                    if (next == points.Length)
                    {
                        next = 0;
                    }
                    Point ppoints = points[next] * m;
                    Point ppoints2 = points[j] * m;
                    Point p1 = pFromP - ppoints;
                    if (Angle.IsNear(Point.Angle((points[j] * m) - pFromP, p1), 0) == true)
                    {
                        numP = j;
                        break;
                    }
                }
            }

            // The remaining outline, in walking order. Consecutive points become the new lines.
            PointArray newRectPoints = new PointArray();
            if (isHitA == true)
            {
                if (isHitP == true)
                {
                    // 選択座標点
                    if (numA > numP)
                    {
                        // 通常方向
                        int i2;
                        // Both points on corners with numA > numP: corners numA down to numP are
                        // kept. For example, with the first point at left-bottom (2) and the
                        // second at left-top (1), only the left edge remains.
                        for (i2 = numA; i2 >= numP; i2--)
                        {
                            newRectPoints.Add(points[i2]);
                        }
                    }
                    else if (numA < numP)
                    {
                        // ひっくり返す方向
                        int i2;
                        // numA < numP: the walk goes down to 0, wraps to the last corner, and
                        // continues down to numP.
                        for (i2 = numA; i2 >= 0; i2--)
                        {
                            newRectPoints.Add(points[i2]);
                        }
                        for (i2 = points.Length - 1; i2 >= numP; i2--)
                        {
                            newRectPoints.Add(points[i2]);
                        }
                    }
                    else if (numA == numP)
                    {
                        // 通常方向
                        int i2;
                        // The same corner picked twice keeps the full outline, closed back to
                        // corner 0, as four lines.
                        for (i2 = 0; i2 < points.Length; i2++)
                        {
                            newRectPoints.Add(points[i2]);
                        }
                        newRectPoints.Add(points[0]);
                    }

                    this.CreateLinesOfRectangle(newRectPoints.Count - 1, newRectPoints, rect);
                }
                else
                {
                    // 開始点
                    if (numA > numP)
                    {
                        // 通常方向
                        int i2;
                        // First point on a corner, second on edge numP: corners down to numP+1 are
                        // kept, then the second point itself, since corner numP lies beyond it.
                        for (i2 = numA; i2 > numP; i2--)
                        {
                            newRectPoints.Add(points[i2]);
                        }

                        Point npP = pFromP * mr;
                        newRectPoints.Add(npP);
                    }
                    else
                    {
                        // ひっくり返す方向
                        int i2;
                        // The wrapped version: after corner 0 comes the last corner, then the
                        // corners down to numP+1, then the second point.
                        for (i2 = numA; i2 >= 0; i2--)
                        {
                            newRectPoints.Add(points[i2]);
                        }
                        for (i2 = points.Length - 1; i2 > numP; i2--)
                        {
                            newRectPoints.Add(points[i2]);
                        }
                        Point npP = pFromP * mr;
                        newRectPoints.Add(npP);
                    }

                    this.CreateLinesOfRectangle(newRectPoints.Count - 1, newRectPoints, rect);
                }
            }
            else
            {
                if (isHitP == true)
                {
                    // 終了点
                    Point npA = pFromA * mr;
                    // First point on an edge: the path starts at the point and continues from
                    // corner numA, the edge's first corner, which is the next one in decreasing
                    // order.
                    newRectPoints.Add(npA);
                    if (numA >= numP)
                    {
                        // 通常方向
                        int i2;
                        for (i2 = numA; i2 >= numP; i2--)
                        {
                            newRectPoints.Add(points[i2]);
                        }
                    }
                    else
                    {
                        // ひっくり返す方向
                        int i2;
                        for (i2 = numA; i2 >= 0; i2--)
                        {
                            newRectPoints.Add(points[i2]);
                        }
                        for (i2 = points.Length - 1; i2 >= numP; i2--)
                        {
                            newRectPoints.Add(points[i2]);
                        }
                    }

                    this.CreateLinesOfRectangle(newRectPoints.Count - 1, newRectPoints, rect);
                }
                else
                {
                    // 長方形の場合
                    Point npA = pFromA * mr;
                    // Both points on edges. For example, with corners (10,10), (0,10), (0,0),
                    // (10,0), a first point (5,10) on edge 0 and a second point (0,5) on edge 1,
                    // the path is (5,10), (10,10), (10,0), (0,0), (0,5), so the part around the
                    // left-top corner is removed.
                    newRectPoints.Add(npA);
                    if (numA > numP)
                    {
                        // 通常方向
                        int i2;
                        for (i2 = numA; i2 > numP; i2--)
                        {
                            newRectPoints.Add(points[i2]);
                        }
                        // ふたつの選択部分の間の場合
                        Point npP = pFromP * mr;
                        newRectPoints.Add(npP);
                    }
                    else if (numA < numP)
                    {
                        // ひっくり返す方向
                        int i2;
                        for (i2 = numA; i2 >= 0; i2--)
                        {
                            newRectPoints.Add(points[i2]);
                        }
                        for (i2 = points.Length - 1; i2 > numP; i2--)
                        {
                            newRectPoints.Add(points[i2]);
                        }
                        Point npP = pFromP * mr;
                        newRectPoints.Add(npP);
                    }
                    else if (numA == numP)
                    {
                        // ふたつの選択部分が同じ場合
                        Point ppoints = points[numA] * m;
                        Point ppoints2 = points[numA] * m;
                        // Both points on the same edge. If the first point is nearer the edge's
                        // first corner, the short piece between the points is removed and the path
                        // goes all the way round. Otherwise only the segment between the two
                        // points is kept.
                        if (pFromA.DistanceXY(ppoints) <= pFromP.DistanceXY(ppoints2))
                        {
                            // 内側付近
                            int i2;
                            for (i2 = numA; i2 >= 0; i2--)
                            {
                                newRectPoints.Add(points[i2]);
                            }
                            for (i2 = points.Length - 1; i2 > numA; i2--)
                            {
                                newRectPoints.Add(points[i2]);
                            }
                            Point pp2 = pFromP * mr;
                            newRectPoints.Add(pp2);
                        }
                        else
                        {
                            // 外側付近
                            Point pp1 = pFromA * mr;
                            newRectPoints.Add(pp1);
                            Point pp2 = pFromP * mr;
                            newRectPoints.Add(pp2);
                        }
                    }
                    this.CreateLinesOfRectangle(newRectPoints.Count - 1, newRectPoints, rect);
                }
            }

            // A preview backs up the rectangle, and a real cut deletes it, leaving only the new
            // lines.
            if (movePoint == true)
            {
                rect.BackupNoRubber();
            }
            else
            {
                rect.Delete();
            }
            return true;
        }
        public void CreateLinesOfRectangle(int count, PointArray newPoints, Rectangle entity)
        {
            // Creates count lines, each joining consecutive entries of newPoints, so newPoints
            // must hold count+1 points. Every line copies the rectangle's common settings.
            int i;
            Line[] lLine = new Line[count];
            for (i = 0; i < count; i++)
            {
                lLine[i] = (Line)this.CreateEntity(typeof(Line));
                lLine[i].CopyCommonMember(entity);
                Point p1 = newPoints[i];
                lLine[i].StartPoint = p1;
                Point p2 = newPoints[i + 1];
                lLine[i].EndPoint = p2;
            }
        }
        /// <summary>
        /// 選択された正多角形を選択座標で残す範囲を表示する
        /// </summary>
        /// <param name="p">選択した座標</param>
        /// <param name="selectEntity">対象部品</param>
        /// <param name="mousePoint">仮座標</param>
        /// <returns>true:表示された、false:表示されない</returns>
        public bool DisplayOnRegularPolygon(SelectedPoint p, SelectedEntity selectEntity, SelectedPoint mousePoint)
        {
            // Applies the rectangle test to a regular polygon, using its pass points as the closed
            // chain.
            RegularPolygon poly = selectEntity.Entity as RegularPolygon;
            // 角度が作成される平面を作成する
            Matrix m = Matrix.ToPlane(mousePoint.Normal, mousePoint.Vector);
            // 角度が作成される平面上にデータを移動する
            Point pn = Point.ZVector;
            double angle = Point.Angle(poly.Normal * m, pn);
            if (Calc.IsNearValue(angle, 90) == true)
            {
                return false;
            }

            // The vertices are taken in pass-point order. That index order sets the walking
            // direction in DivideRegularPolygon.
            Point[] points = new Point[poly.Corners];
            int i;
            for (i = 0; i < poly.Corners; i++)
            {
                Point p1 = poly.get_PassPoint(i);
                points[i] = p1;
            }

            Point pp = this.GetDividePointOfLines(p, points, true);

            this.SetRubberPoint(mousePoint, pp);

            return true;   // pointで残す範囲を表示
        }
        /// <summary>
        /// 選択された正多角形を選択座標で分割する
        /// </summary>
        /// <param name="selectEntity">対象部品</param>
        /// <param name="p">選択した座標</param>
        /// <param name="movePoint">仮表示の場合は"true"</param>
        /// <returns>分割された場合は"true"、分割されない場合は"false"を応答</returns>
        public bool DivideRegularPolygon(SelectedEntity selectEntity, SelectedPoint p, bool movePoint)
        {
            // Uses the same algorithm as DivideRectangle over the polygon's Corners pass points,
            // producing Line entities through CreateLinesOfRegularPolygon.
            RegularPolygon polygon = selectEntity.Entity as RegularPolygon;
            // 角度が作成される平面を作成する
            Matrix m = Matrix.ToPlane(p.Normal, p.Vector);
            Matrix mr = Matrix.FromPlane(p.Normal, p.Vector);

            // 角度が作成される平面上にデータを移動する
            Point pn = Point.ZVector;
            double angle = Point.Angle(polygon.Normal * m, pn);
            if (Calc.IsNearValue(angle, 90) == true)
            {
                return false;
            }

            Point[] points = new Point[polygon.Corners];
            int i;
            for (i = 0; i < polygon.Corners; i++)
            {
                Point points2 = polygon.get_PassPoint(i);
                points[i] = points2;
            }

            // The nearest chain points for the first and second picks, moved into the cursor
            // plane.
            Point pFromA = this.GetDividePointOfLines(this.selectPoint[0], points, true) * m;
            Point pFromP = this.GetDividePointOfLines(p, points, true) * m;

            bool isHitA = false;
            bool isHitP = false;

            int numA = 0;
            int numP = 0;

            int i2;
            for (i2 = 0; i2 < points.Length; i2++)
            {
                Point pPoints = points[i2] * m;
                if (Calc.IsNearZero(pFromA.DistanceXY(pPoints)) == true)
                {
                    isHitA = true;
                    numA = i2;
                }
                Point pPoints2 = points[i2] * m;
                if (Calc.IsNearZero(pFromP.DistanceXY(pPoints2)) == true)
                {
                    isHitP = true;
                    numP = i2;
                }
                if ((isHitA == true) && (isHitP == true))
                {
                    break;
                }
            }

            // Edge search for a first point that is not on a vertex, using the same same-direction
            // test as in DivideRectangle.
            if (isHitA == false)
            {
                int j;
                for (j = 0; j < points.Length; j++)
                {
                    int next = j + 1;
                    if (next == points.Length)
                    {
                        next = 0;
                    }
                    Point pPoints = points[j] * m;
                    Point pPoints2 = points[next] * m;
                    Point p1 = pFromA - pPoints2;
                    if (Angle.IsNear(Point.Angle((points[j] * m) - pFromA, p1), 0) == true)
                    {
                        numA = j;
                        break;
                    }
                }
            }

            if (isHitP == false)
            {
                int j;
                for (j = 0; j < points.Length; j++)
                {
                    int next = j + 1;
                    if (next == points.Length)
                    {
                        next = 0;
                    }
                    Point pPoints = points[next] * m;
                    Point pPoints2 = points[j] * m;
                    Point p1 = pFromP - pPoints;
                    if (Angle.IsNear(Point.Angle((points[j] * m) - pFromP, p1), 0) == true)
                    {
                        numP = j;
                        break;
                    }
                }
            }

            // The kept path, built with the same case table as the rectangle.
            PointArray newRectPoints = new PointArray();
            if (isHitA == true)
            {
                if (isHitP == true)
                {
                    // 選択座標点
                    if (numA > numP)
                    {
                        // 通常方向
                        int i3;
                        for (i3 = numA; i3 >= numP; i3--)
                        {
                            newRectPoints.Add(points[i3]);
                        }
                    }
                    else if (numA < numP)
                    {
                        // ひっくり返す方向
                        int i3;
                        for (i3 = numA; i3 >= 0; i3--)
                        {
                            newRectPoints.Add(points[i3]);
                        }
                        for (i3 = points.Length - 1; i3 >= numP; i3--)
                        {
                            newRectPoints.Add(points[i3]);
                        }
                    }
                    else if (numA == numP)
                    {
                        // 通常方向
                        int i3;
                        for (i3 = 0; i3 < points.Length; i3++)
                        {
                            newRectPoints.Add(points[i3]);
                        }
                        newRectPoints.Add(points[0]);
                    }

                    this.CreateLinesOfRegularPolygon(newRectPoints.Count - 1, newRectPoints, polygon);
                }
                else
                {
                    // 開始点
                    if (numA > numP)
                    {
                        // 通常方向
                        int i3;
                        for (i3 = numA; i3 > numP; i3--)
                        {
                            newRectPoints.Add(points[i3]);
                        }

                        Point pNp = pFromP * mr;
                        newRectPoints.Add(pNp);
                    }
                    else
                    {
                        // ひっくり返す方向
                        int i3;
                        for (i3 = numA; i3 >= 0; i3--)
                        {
                            newRectPoints.Add(points[i3]);
                        }
                        for (i3 = points.Length - 1; i3 > numP; i3--)
                        {
                            newRectPoints.Add(points[i3]);
                        }
                        Point pNp = pFromP * mr;
                        newRectPoints.Add(pNp);
                    }
                    this.CreateLinesOfRegularPolygon(newRectPoints.Count - 1, newRectPoints, polygon);
                }
            }
            else
            {
                if (isHitP == true)
                {
                    // 終了点
                    Point pNa = pFromA * mr;
                    newRectPoints.Add(pNa);
                    if (numA >= numP)
                    {
                        // 通常方向
                        int i3;
                        for (i3 = numA; i3 >= numP; i3--)
                        {
                            newRectPoints.Add(points[i3]);
                        }
                    }
                    else
                    {
                        // ひっくり返す方向
                        int i3;
                        for (i3 = numA; i3 >= 0; i3--)
                        {
                            newRectPoints.Add(points[i3]);
                        }
                        for (i3 = points.Length - 1; i3 >= numP; i3--)
                        {
                            newRectPoints.Add(points[i3]);
                        }
                    }
                    this.CreateLinesOfRegularPolygon(newRectPoints.Count - 1, newRectPoints, polygon);
                }
                else
                {
                    // 正多角形の場合
                    Point pNa = pFromA * mr;
                    newRectPoints.Add(pNa);
                    if (numA > numP)
                    {
                        // 通常方向
                        int i3;
                        for (i3 = numA; i3 > numP; i3--)
                        {
                            newRectPoints.Add(points[i3]);
                        }
                        // ふたつの選択部分の間の場合
                        Point pNp = pFromP * mr;
                        newRectPoints.Add(pNp);
                    }
                    else if (numA < numP)
                    {
                        // ひっくり返す方向
                        int i3;
                        for (i3 = numA; i3 >= 0; i3--)
                        {
                            newRectPoints.Add(points[i3]);
                        }
                        for (i3 = points.Length - 1; i3 > numP; i3--)
                        {
                            newRectPoints.Add(points[i3]);
                        }
                        Point pNp = pFromP * mr;
                        newRectPoints.Add(pNp);
                    }
                    else if (numA == numP)
                    {
                        // ふたつの選択部分が同じ場合
                        Point pPoints = points[numA] * m;
                        Point pPoints2 = points[numA] * m;
                        // Both points on one edge: the comparison of distances to the edge's first
                        // vertex decides whether the short piece or the long way round is removed.
                        if (pFromA.DistanceXY(pPoints) <= pFromP.DistanceXY(pPoints2))
                        {
                            // 内部付近
                            int i3;
                            for (i3 = numA; i3 >= 0; i3--)
                            {
                                newRectPoints.Add(points[i3]);
                            }
                            for (i3 = points.Length - 1; i3 > numA; i3--)
                            {
                                newRectPoints.Add(points[i3]);
                            }
                            Point pNp2 = pFromP * mr;
                            newRectPoints.Add(pNp2);
                        }
                        else
                        {
                            // 外部付近
                            Point pNa2 = pFromA * mr;
                            newRectPoints.Add(pNa2);
                            Point pNp2 = pFromP * mr;
                            newRectPoints.Add(pNp2);
                        }
                    }
                    this.CreateLinesOfRegularPolygon(newRectPoints.Count - 1, newRectPoints, polygon);
                }
            }

            if (movePoint == true)
            {
                polygon.BackupNoRubber();
            }
            else
            {
                polygon.Delete();
            }
            return true;
        }
        public void CreateLinesOfRegularPolygon(int count, PointArray newPoints, RegularPolygon entity)
        {
            // Like CreateLinesOfRectangle: count lines from count+1 points, each with the
            // polygon's common settings.
            int i;
            Line[] lLine = new Line[count];
            for (i = 0; i < count; i++)
            {
                lLine[i] = (Line)this.CreateEntity(typeof(Line));
                lLine[i].CopyCommonMember(entity);
                Point p1 = newPoints[i];
                lLine[i].StartPoint = p1;
                Point p2 = newPoints[i + 1];
                lLine[i].EndPoint = p2;
            }
        }
        /// <summary>
        /// 選択されたポリラインを選択座標で残す範囲を表示する
        /// </summary>
        /// <param name="p">選択した座標</param>
        /// <param name="selectEntity">対象部品</param>
        /// <param name="mousePoint">仮座標</param>
        /// <returns>true:表示された、false:表示されない</returns>
        public bool DisplayOnPolyline(SelectedPoint p, SelectedEntity selectEntity, SelectedPoint mousePoint)
        {
            // Tests a polyline. The marker goes to the nearest point on its segment chain, closed
            // or open according to Closed. For an open polyline whose nearest point is its first
            // or last vertex, false is returned and no marker is shown.
            Polyline poly = selectEntity.Entity as Polyline;
            // 角度が作成される平面を作成する
            Matrix m = Matrix.ToPlane(mousePoint.Normal, mousePoint.Vector);

            // The pass points in order. Their indexes are the vertex numbers used by
            // DividePolyline.
            Point[] points = new Point[poly.Count];
            int i;
            for (i = 0; i < poly.Count; i++)
            {
                Point p1 = poly.get_PassPoint(i);
                points[i] = p1;
            }

            bool result = true;
            // Moved into the cursor plane for the vertex distance test below.
            Point pp = this.GetDividePointOfLines(p, points, poly.Closed) * m;

            // 直線上の座標チェック
            bool ishit = false;
            int eq = -1;
            int j;
            for (j = 0; j < points.Length; j++)
            {
                Point ppoints = points[j] * m;
                if (Calc.IsNearZero(pp.DistanceXY(ppoints)) == true)
                {
                    eq = j;
                    ishit = true;
                    break;
                }
            }
            // Only open polylines have free ends. On a closed chain every vertex is an interior
            // point.
            if ((poly.Closed == false) && (ishit == true))
            {
                // ふたつ穴のポリラインでその座標が直線上の場合
                if ((eq == 0) || (eq == points.Length - 1))
                {
                    result = false;
                    return result;  // 範囲表示しない
                }
            }

            if (ishit == false)
            {
                int k;
                for (k = 0; k < points.Length; k++)
                {
                    int next = k + 1;
                    if (next == points.Length)
                    {
                        next = 0;
                    }
                    Point ppoints = points[k] * m;
                    Point ppoints2 = points[next] * m;
                    Point p1 = pp - ppoints2;
                    if (Angle.IsNear(Point.Angle((points[k] * m) - pp, p1), 0) == true)
                    {
                        break;
                    }
                }
            }

            // The nearest point is computed again, this time left in world coordinates, for the
            // marker.
            Point pReturn = this.GetDividePointOfLines(p, points, poly.Closed);
            this.SetRubberPoint(mousePoint, pReturn);

            // True for every other position, including any point on a closed polyline.
            return result;   // pointで残す範囲を表示
        }
        /// <summary>
        /// 選択されたポリラインを選択座標で分割する
        /// </summary>
        /// <param name="selectEntity">対象部品</param>
        /// <param name="p">選択した座標</param>
        /// <param name="movePoint">仮表示の場合は"true"</param>
        /// <returns>分割された場合は"true"、分割されない場合は"false"を応答</returns>
        public bool DividePolyline(SelectedEntity selectEntity, SelectedPoint p, bool movePoint)
        {
            // Cuts a polyline. A closed polyline becomes one open polyline following the same kept
            // path as DivideRectangle. An open polyline becomes two polylines: the part before the
            // lower cut and the part after the higher cut.
            Polyline poly = selectEntity.Entity as Polyline;
            // 角度が作成される平面を作成する
            Matrix m = Matrix.ToPlane(p.Normal, p.Vector);
            Matrix mr = Matrix.FromPlane(p.Normal, p.Vector);

            Point[] points = new Point[poly.Count];
            int i;
            for (i = 0; i < poly.Count; i++)
            {
                Point points2 = poly.get_PassPoint(i);
                points[i] = points2;
            }

            // Both cut points come from the nearest point on the chain and are moved into the
            // cursor plane.
            Point pFromA = this.GetDividePointOfLines(this.selectPoint[0], points, poly.Closed) * m;
            Point pFromP = this.GetDividePointOfLines(p, points, poly.Closed) * m;

            bool isHitA = false;
            bool isHitP = false;

            int numA = 0;
            int numP = 0;

            int i2;
            for (i2 = 0; i2 < points.Length; i2++)
            {
                Point pPoints = points[i2] * m;
                if (Calc.IsNearZero(pFromA.DistanceXY(pPoints)) == true)
                {
                    isHitA = true;
                    numA = i2;
                }
                Point pPoints2 = points[i2] * m;
                if (Calc.IsNearZero(pFromP.DistanceXY(pPoints2)) == true)
                {
                    isHitP = true;
                    numP = i2;
                }
                if ((isHitA == true) && (isHitP == true))
                {
                    break;
                }
            }

            // A first point on an open end returns true without creating or deleting anything, and
            // OnSelectChangedPoint still treats the step as a cut.
            if ((poly.Closed == false) && (isHitA == true))
            {
                // 開いたポリラインの端点の場合
                if ((numA == 0) || (numA == points.Length - 1))
                {
                    return true;  // 分割しない
                }
            }

            // Edge search for a first point that is not on a vertex. numA becomes the index of the
            // segment's first vertex.
            if (isHitA == false)
            {
                int j;
                for (j = 0; j < points.Length; j++)
                {
                    int next = j + 1;
                    if (next == points.Length)
                    {
                        next = 0;
                    }
                    Point pPoints = points[j] * m;
                    Point pPoints2 = points[next] * m;
                    Point p1 = pFromA - pPoints2;
                    if (Angle.IsNear(Point.Angle((points[j] * m) - pFromA, p1), 0) == true)
                    {
                        numA = j;
                        break;
                    }
                }
            }

            if (isHitP == false)
            {
                int j;
                for (j = 0; j < points.Length; j++)
                {
                    int next = j + 1;
                    if (next == points.Length)
                    {
                        next = 0;
                    }
                    Point pPoints = points[next] * m;
                    Point pPoints2 = points[j] * m;
                    Point p1 = pFromP - pPoints;
                    if (Angle.IsNear(Point.Angle((points[j] * m) - pFromP, p1), 0) == true)
                    {
                        numP = j;
                        break;
                    }
                }
            }

            // Closed polyline: one open result.
            if (poly.Closed == true)
            {
                // 閉じたポリライン
                Polyline outPoly = (Polyline)this.CreateEntity(typeof(Polyline));
                outPoly.CopyCommonMember(poly);
                // Closed is set to false because the kept path has two free ends, and ClearPoints
                // empties the copied vertex list so only that path is added.
                outPoly.Closed = false;
                outPoly.ClearPoints();

                if (isHitA == true)
                {
                    if (isHitP == true)
                    {
                        // 選択座標点
                        if (numA > numP)
                        {
                            // 通常方向
                            int i3;
                            // Both points on vertices: the same index walk as the rectangle's,
                            // adding vertices instead of building lines.
                            for (i3 = numA; i3 >= numP; i3--)
                            {
                                outPoly.Add(points[i3]);
                            }
                        }
                        else if (numA < numP)
                        {
                            // ひっくり返す方向
                            int i3;
                            for (i3 = numA; i3 >= 0; i3--)
                            {
                                outPoly.Add(points[i3]);
                            }
                            for (i3 = points.Length - 1; i3 >= numP; i3--)
                            {
                                outPoly.Add(points[i3]);
                            }
                        }
                        else if (numA == numP)
                        {
                            // 通常方向
                            int i3;
                            for (i3 = 0; i3 < points.Length; i3++)
                            {
                                outPoly.Add(points[i3]);
                            }
                            outPoly.Add(points[0]);
                        }
                    }
                    else
                    {
                        // 開始点
                        if (numA > numP)
                        {
                            // 通常方向
                            int i3;
                            for (i3 = numA; i3 > numP; i3--)
                            {
                                outPoly.Add(points[i3]);
                            }
                            Point pNp = pFromP * mr;
                            outPoly.Add(pNp);
                        }
                        else
                        {
                            // ひっくり返す方向
                            int i3;
                            for (i3 = numA; i3 >= 0; i3--)
                            {
                                outPoly.Add(points[i3]);
                            }
                            for (i3 = points.Length - 1; i3 > numP; i3--)
                            {
                                outPoly.Add(points[i3]);
                            }
                            Point pNp = pFromP * mr;
                            outPoly.Add(pNp);
                        }
                    }
                }
                else
                {
                    if (isHitP == true)
                    {
                        // 終了点
                        Point pNa = pFromA * mr;
                        outPoly.Add(pNa);
                        if (numA >= numP)
                        {
                            // 通常方向
                            int i3;
                            for (i3 = numA; i3 >= numP; i3--)
                            {
                                outPoly.Add(points[i3]);
                            }
                        }
                        else
                        {
                            // ひっくり返す方向
                            int i3;
                            for (i3 = numA; i3 >= 0; i3--)
                            {
                                outPoly.Add(points[i3]);
                            }
                            for (i3 = points.Length - 1; i3 >= numP; i3--)
                            {
                                outPoly.Add(points[i3]);
                            }
                        }
                    }
                    else
                    {
                        // ポリラインの場合
                        Point pNa = pFromA * mr;
                        // Both points on segments: the path starts at the first point, follows
                        // decreasing vertex indexes, and ends at the second point.
                        outPoly.Add(pNa);
                        if (numA > numP)
                        {
                            // 通常方向
                            int i3;
                            for (i3 = numA; i3 > numP; i3--)
                            {
                                outPoly.Add(points[i3]);
                            }
                            // ふたつの選択部分の間の場合
                            Point pNp = pFromP * mr;
                            outPoly.Add(pNp);
                        }
                        else if (numA < numP)
                        {
                            // ひっくり返す方向
                            int i3;
                            for (i3 = numA; i3 >= 0; i3--)
                            {
                                outPoly.Add(points[i3]);
                            }
                            for (i3 = points.Length - 1; i3 > numP; i3--)
                            {
                                outPoly.Add(points[i3]);
                            }
                            Point pNp = pFromP * mr;
                            outPoly.Add(pNp);
                        }
                        else if (numA == numP)
                        {
                            // ふたつの選択部分が同じ場合
                            Point pPoints = points[numA] * m;
                            Point pPoints2 = points[numA] * m;
                            // Same segment: the point nearer the segment's first vertex decides
                            // between removing the short piece and keeping only the piece between
                            // the points.
                            if (pFromA.DistanceXY(pPoints) <= pFromP.DistanceXY(pPoints2))
                            {
                                // 内部付近
                                int i3;
                                for (i3 = numA; i3 >= 0; i3--)
                                {
                                    outPoly.Add(points[i3]);
                                }
                                for (i3 = points.Length - 1; i3 > numA; i3--)
                                {
                                    outPoly.Add(points[i3]);
                                }
                                Point pNp = pFromP * mr;
                                outPoly.Add(pNp);
                            }
                            else
                            {
                                // 外部付近
                                Point pNa2 = pFromA * mr;
                                outPoly.Add(pNa2);
                                Point pNp = pFromP * mr;
                                outPoly.Add(pNp);
                            }
                        }
                    }
                }
            }
            else
            {
                // 開いたポリライン
                Polyline[] outPoly = new Polyline[2];
                int i3;
                // Open polyline: two results, each starting as an empty open copy of the
                // original's common settings.
                for (i3 = 0; i3 < 2; i3++)
                {
                    outPoly[i3] = (Polyline)this.CreateEntity(typeof(Polyline));
                    outPoly[i3].CopyCommonMember(poly);
                    outPoly[i3].Closed = false;
                    outPoly[i3].ClearPoints();
                }

                // min and max are the vertex or segment indexes of the two cuts. The points are
                // then swapped so that pFromA belongs to the lower index.
                int min = System.Math.Min(numA, numP);
                int max = System.Math.Max(numA, numP);

                if (numA > numP)
                {
                    Point pWork = pFromA;
                    pFromA = pFromP;
                    pFromP = pWork;
                }
                else if (numA == numP)
                {
                    // Both cuts on one segment: the point nearer the segment's first vertex
                    // becomes pFromA.
                    Point pPoints = points[numA] * m;
                    Point pPoints2 = points[numA] * m;
                    if (pFromA.DistanceXY(pPoints) > pFromP.DistanceXY(pPoints2))
                    {
                        Point pWork = pFromA;
                        pFromA = pFromP;
                        pFromP = pWork;
                    }
                }

                int i4;
                // outPoly[1] runs from vertex 0 up to vertex min, then on to the lower cut unless
                // the cut sits on vertex min.
                for (i4 = 0; i4 <= min; i4++)
                {
                    outPoly[1].Add(points[i4]);
                }
                Point pPoints3 = points[min] * m;
                if (!Calc.IsNearZero(pFromA.DistanceXY(pPoints3)))
                {
                    Point pNp = pFromA * mr;
                    outPoly[1].Add(pNp);
                }
                Point pPoints4 = points[max] * m;
                // outPoly[0] starts at the higher cut. If the cut is on vertex max it starts
                // there; otherwise it starts at the cut point and continues with the vertices
                // after max. For example, with vertices (0,0), (10,0), (10,10), (0,10) and cuts
                // (5,0) and (10,5), the pieces are (0,0)-(5,0) and (10,5), (10,10), (0,10).
                if (Calc.IsNearZero(pFromP.DistanceXY(pPoints4)))
                {
                    for (i4 = max; i4 < points.Length; i4++)
                    {
                        outPoly[0].Add(points[i4]);
                    }
                }
                else
                {
                    Point pNp = pFromP * mr;
                    outPoly[0].Add(pNp);
                    for (i4 = max + 1; i4 < points.Length; i4++)
                    {
                        outPoly[0].Add(points[i4]);
                    }
                }
            }

            // A preview backs up the original polyline, and a real cut deletes it.
            if (movePoint == true)
            {
                poly.BackupNoRubber();
            }
            else
            {
                poly.Delete();
            }
            return true;
        }
        /// <summary>
        /// 選択されたスプラインを選択座標で残す範囲を表示する
        /// </summary>
        /// <param name="p">選択した座標</param>
        /// <param name="selectEntity">対象部品</param>
        /// <param name="mousePoint">仮座標</param>
        /// <returns>true:表示された、false:表示されない</returns>
        public bool DisplayOnSpline(SelectedPoint p, SelectedEntity selectEntity, SelectedPoint mousePoint)
        {
            // Same as DisplayOnPolyline over the spline's pass points. The nearest point is found
            // on straight segments between pass points, not on the curve itself.
            Spline spline = selectEntity.Entity as Spline;
            // 角度が作成される平面を作成する
            Matrix m = Matrix.ToPlane(mousePoint.Normal, mousePoint.Vector);
            
            Point[] points = new Point[spline.Count];
            int i;
            for (i = 0; i < spline.Count; i++)
            {
                Point p1 = spline.get_PassPoint(i);
                points[i] = p1;
            }

            bool result = true;
            Point pp = this.GetDividePointOfLines(p, points, spline.Closed) * m;

            // 直線上の座標チェック
            bool ishit = false;
            int eq = -1;
            int j;
            for (j = 0; j < points.Length; j++)
            {
                Point ppoints = points[j] * m;
                if (Calc.IsNearZero(pp.DistanceXY(ppoints)) == true)
                {
                    eq = j;
                    ishit = true;
                    break;
                }
            }
            // An open spline that would be cut exactly at its first or last pass point shows no
            // marker.
            if ((spline.Closed == false) && (ishit == true))
            {
                // ふたつ穴のスプラインでその座標が直線上の場合
                if ((eq == 0) || (eq == points.Length - 1))
                {
                    result = false;
                    return result;  // 範囲表示しない
                }
            }

            if (ishit == false)
            {
                int k;
                for (k = 0; k < points.Length; k++)
                {
                    int next = k + 1;
                    if (next == points.Length)
                    {
                        next = 0;
                    }
                    Point ppoints = points[k] * m;
                    Point ppoints2 = points[next] * m;
                    Point p1 = pp - ppoints2;
                    if (Angle.IsNear(Point.Angle((points[k] * m) - pp, p1), 0) == true)
                    {
                        break;
                    }
                }
            }

            Point pReturn = this.GetDividePointOfLines(p, points, spline.Closed);
            this.SetRubberPoint(mousePoint, pReturn);

            return result;   // pointで残す範囲を表示
        }
        /// <summary>
        /// 選択されたスプラインを選択座標で分割する
        /// </summary>
        /// <param name="selectEntity">対象部品</param>
        /// <param name="p">選択した座標</param>
        /// <param name="movePoint">仮表示の場合は"true"</param>
        /// <returns>分割された場合は"true"、分割されない場合は"false"を応答</returns>
        public bool DivideSpline(SelectedEntity selectEntity, SelectedPoint p, bool movePoint)
        {
            // Uses the same algorithm as DividePolyline over the pass points. The new Spline
            // entities receive subsets of the pass points plus the cut points, so each curve is
            // rebuilt from those points.
            Spline spline = selectEntity.Entity as Spline;
            // 角度が作成される平面を作成する
            Matrix m = Matrix.ToPlane(p.Normal, p.Vector);
            Matrix mr = Matrix.FromPlane(p.Normal, p.Vector);

            Point[] points = new Point[spline.Count];
            int i;
            for (i = 0; i < spline.Count; i++)
            {
                Point points2 = spline.get_PassPoint(i);
                points[i] = points2;
            }

            Point pFromA = this.GetDividePointOfLines(this.selectPoint[0], points, spline.Closed) * m;
            Point pFromP = this.GetDividePointOfLines(p, points, spline.Closed) * m;

            bool isHitA = false;
            bool isHitP = false;

            int numA = 0;
            int numP = 0;

            int i2;
            for (i2 = 0; i2 < points.Length; i2++)
            {
                Point pPoints = points[i2] * m;
                if (Calc.IsNearZero(pFromA.DistanceXY(pPoints)) == true)
                {
                    isHitA = true;
                    numA = i2;
                }
                Point pPoints2 = points[i2] * m;
                if (Calc.IsNearZero(pFromP.DistanceXY(pPoints2)) == true)
                {
                    isHitP = true;
                    numP = i2;
                }
                if ((isHitA == true) && (isHitP == true))
                {
                    break;
                }
            }

            // A first point on an open end returns true with nothing created or deleted.
            if ((spline.Closed == false) && (isHitA == true))
            {
                // 開いたスプラインの端点の場合
                if ((numA == 0) || (numA == points.Length - 1))
                {
                    return true;  // 分割しない
                }
            }

            if (isHitA == false)
            {
                int j;
                for (j = 0; j < points.Length; j++)
                {
                    int next = j + 1;
                    if (next == points.Length)
                    {
                        next = 0;
                    }
                    Point pPoints = points[j] * m;
                    Point pPoints2 = points[next] * m;
                    Point p1 = pFromA - pPoints2;
                    if (Angle.IsNear(Point.Angle((points[j] * m) - pFromA, p1), 0) == true)
                    {
                        numA = j;
                        break;
                    }
                }
            }

            if (isHitP == false)
            {
                int j;
                for (j = 0; j < points.Length; j++)
                {
                    int next = j + 1;
                    if (next == points.Length)
                    {
                        next = 0;
                    }
                    Point pPoints = points[next] * m;
                    Point pPoints2 = points[j] * m;
                    Point p1 = pFromP - pPoints;
                    if (Angle.IsNear(Point.Angle((points[j] * m) - pFromP, p1), 0) == true)
                    {
                        numP = j;
                        break;
                    }
                }
            }

            // Closed spline: one open spline following the same kept path as the closed polyline.
            if (spline.Closed == true)
            {
                // 閉じたスプライン
                Spline outSpline = (Spline)this.CreateEntity(typeof(Spline));
                outSpline.CopyCommonMember(spline);
                outSpline.Closed = false;
                outSpline.ClearPoints();

                if (isHitA == true)
                {
                    if (isHitP == true)
                    {
                        // 選択座標点
                        if (numA > numP)
                        {
                            // 通常方向
                            int i3;
                            for (i3 = numA; i3 >= numP; i3--)
                            {
                                outSpline.Add(points[i3]);
                            }
                        }
                        else if (numA < numP)
                        {
                            // ひっくり返す方向
                            int i3;
                            for (i3 = numA; i3 >= 0; i3--)
                            {
                                outSpline.Add(points[i3]);
                            }
                            for (i3 = points.Length - 1; i3 >= numP; i3--)
                            {
                                outSpline.Add(points[i3]);
                            }
                        }
                        else if (numA == numP)
                        {
                            // 通常方向
                            int i3;
                            for (i3 = 0; i3 < points.Length; i3++)
                            {
                                outSpline.Add(points[i3]);
                            }
                            outSpline.Add(points[0]);
                        }
                    }
                    else
                    {
                        // 開始点
                        if (numA > numP)
                        {
                            // 通常方向
                            int i3;
                            for (i3 = numA; i3 > numP; i3--)
                            {
                                outSpline.Add(points[i3]);
                            }
                            Point pNp = pFromP * mr;
                            outSpline.Add(pNp);
                        }
                        else
                        {
                            // ひっくり返す方向
                            int i3;
                            for (i3 = numA; i3 >= 0; i3--)
                            {
                                outSpline.Add(points[i3]);
                            }
                            for (i3 = points.Length - 1; i3 > numP; i3--)
                            {
                                outSpline.Add(points[i3]);
                            }
                            Point pNp = pFromP * mr;
                            outSpline.Add(pNp);
                        }
                    }
                }
                else
                {
                    if (isHitP == true)
                    {
                        // 終了点
                        Point pNa = pFromA * mr;
                        outSpline.Add(pNa);
                        if (numA >= numP)
                        {
                            // 通常方向
                            int i3;
                            for (i3 = numA; i3 >= numP; i3--)
                            {
                                outSpline.Add(points[i3]);
                            }
                        }
                        else
                        {
                            // ひっくり返す方向
                            int i3;
                            for (i3 = numA; i3 >= 0; i3--)
                            {
                                outSpline.Add(points[i3]);
                            }
                            for (i3 = points.Length - 1; i3 >= numP; i3--)
                            {
                                outSpline.Add(points[i3]);
                            }
                        }
                    }
                    else
                    {
                        // スプラインの場合
                        Point pNa = pFromA * mr;
                        outSpline.Add(pNa);
                        if (numA > numP)
                        {
                            // 通常方向
                            int i3;
                            for (i3 = numA; i3 > numP; i3--)
                            {
                                outSpline.Add(points[i3]);
                            }
                            // ふたつの選択部分の間の場合
                            Point pNp = pFromP * mr;
                            outSpline.Add(pNp);
                        }
                        else if (numA < numP)
                        {
                            // ひっくり返す方向
                            int i3;
                            for (i3 = numA; i3 >= 0; i3--)
                            {
                                outSpline.Add(points[i3]);
                            }
                            for (i3 = points.Length - 1; i3 > numP; i3--)
                            {
                                outSpline.Add(points[i3]);
                            }
                            Point pNp = pFromP * mr;
                            outSpline.Add(pNp);
                        }
                        else if (numA == numP)
                        {
                            // ふたつの選択部分が同じ場合
                            Point pPoints = points[numA] * m;
                            Point pPoints2 = points[numA] * m;
                            if (pFromA.DistanceXY(pPoints) <= pFromP.DistanceXY(pPoints2))
                            {
                                // 内部付近
                                int i3;
                                for (i3 = numA; i3 >= 0; i3--)
                                {
                                    outSpline.Add(points[i3]);
                                }
                                for (i3 = points.Length - 1; i3 > numA; i3--)
                                {
                                    outSpline.Add(points[i3]);
                                }
                                Point pNp = pFromP * mr;
                                outSpline.Add(pNp);
                            }
                            else
                            {
                                // 外部付近
                                Point pNa2 = pFromA * mr;
                                outSpline.Add(pNa2);
                                Point pNp = pFromP * mr;
                                outSpline.Add(pNp);
                            }
                        }
                    }
                }
            }
            else
            {
                // 開いたスプライン
                Spline[] outSpline = new Spline[2];
                // Open spline: two pieces, split exactly as in DividePolyline.
                int i3;
                for (i3 = 0; i3 < 2; i3++)
                {
                    outSpline[i3] = (Spline)this.CreateEntity(typeof(Spline));
                    outSpline[i3].CopyCommonMember(spline);
                    outSpline[i3].Closed = false;
                    outSpline[i3].ClearPoints();
                }

                // The lower index's point becomes pFromA, so outSpline[1] ends at it and
                // outSpline[0] starts at the other.
                int min = System.Math.Min(numA, numP);
                int max = System.Math.Max(numA, numP);

                if (numA > numP)
                {
                    Point pWork = pFromA;
                    pFromA = pFromP;
                    pFromP = pWork;
                }
                else if (numA == numP)
                {
                    Point pPoints = points[numA] * m;
                    Point pPoints2 = points[numA] * m;
                    if (pFromA.DistanceXY(pPoints) > pFromP.DistanceXY(pPoints2))
                    {
                        Point pWork = pFromA;
                        pFromA = pFromP;
                        pFromP = pWork;
                    }
                }
                int i4;
                for (i4 = 0; i4 <= min; i4++)
                {
                    outSpline[1].Add(points[i4]);
                }
                Point pPoints3 = points[min] * m;
                if (!Calc.IsNearZero(pFromA.DistanceXY(pPoints3)))
                {
                    Point pNp = pFromA * mr;
                    outSpline[1].Add(pNp);
                }
                Point pPoints4 = points[max] * m;
                if (Calc.IsNearZero(pFromP.DistanceXY(pPoints4)))
                {
                    for (i4 = max; i4 < points.Length; i4++)
                    {
                        outSpline[0].Add(points[i4]);
                    }
                }
                else
                {
                    Point pNp = pFromP * mr;
                    outSpline[0].Add(pNp);
                    for (i4 = max + 1; i4 < points.Length; i4++)
                    {
                        outSpline[0].Add(points[i4]);
                    }
                }
            }

            if (movePoint == true)
            {
                spline.BackupNoRubber();
            }
            else
            {
                spline.Delete();
            }
            return true;
        }

        /// <summary>
        /// 選択座標に最も近い線上の座標を取得する
        /// </summary>
        /// <param name="p">選択座標</param>
        /// <param name="points">線の頂点</param>
        /// <param name="closed">線が閉じられている場合は"true"、閉じられていない場合は"false"</param>
        /// <returns>線上の座標を応答</returns>
        public Point GetDividePointOfLines(SelectedPoint p, Point[] points, bool closed)
        {
            // Returns the point of a vertex chain nearest to p, in world coordinates. With no
            // vertices it returns p itself, and with one vertex it returns that vertex.
            if (points.Length == 0)
            {
                return p.Point;
            }
            else if (points.Length == 1)
            {
                return points[0];
            }
            Point pjt = new Point();

            // 角度が作成される平面を作成する
            Matrix m = Matrix.ToPlane(p.Normal, p.Vector);

            // The pick and every vertex are measured in p's plane (Normal, Vector), so the nearest
            // point is judged in that plane's XY.
            Point pp = p.Point * m;

            // The first segment seeds the nearest candidate. Feet inside [0,1] count here,
            // including exact endpoints, unlike the strict tests in the DisplayOn* methods.
            Point pp01 = ValleLia.Math.Line.ProjectXY(points[0] * m, points[1] * m, pp);
            double t1 = ValleLia.Math.Line.GetProjectInterpolaterXY(points[0] * m, points[1] * m, pp01);
            double len = 0;
            bool isHit = false;
            if ((t1 <= 1) && (t1 >= 0))
            {
                pjt = pp01;
                len = pp01.DistanceXY(pp);
                isHit = true;
            }

            int i;
            int length = points.Length;
            // An open chain has one segment fewer, so the wrap from the last vertex back to vertex
            // 0 is skipped.
            if (closed == false)
            {
                length--;
            }
            for (i = 1; i < length; i++)
            {
                int next = i + 1;
                if (next == points.Length)
                {
                    if (closed == false)
                    {
                        continue;
                    }
                    next = 0;
                }
                Point pp0i = ValleLia.Math.Line.ProjectXY(points[i] * m, points[next] * m, pp);
                double ti = ValleLia.Math.Line.GetProjectInterpolaterXY(points[i] * m, points[next] * m, pp0i);
                // Among feet that lie on their segment, the one closest to the pick wins.
                if ((ti <= 1) && (ti >= 0))
                {
                    if (isHit == true)
                    {
                        if (pp0i.DistanceXY(pp) < len)
                        {
                            pjt = pp0i;
                            len = pp0i.DistanceXY(pp);
                        }
                    }
                    else
                    {
                        pjt = pp0i;
                        len = pp0i.DistanceXY(pp);
                        isHit = true;
                    }
                }
            }

            int startIndex = 0;
            // No foot landed on any segment, so vertex 0 becomes the starting candidate and the
            // other vertices are checked after it.
            if (isHit == false)
            {
                startIndex = 1;
                pjt = points[0] * m;
                Point ppoints = points[0] * m;
                len = pp.DistanceXY(ppoints);
            }
            if (startIndex < points.Length)
            {
                int j;
                // Vertices are checked even after a segment hit, so a strictly closer vertex still
                // wins. This covers picks outside the chain near a corner. For example, for the
                // open chain (0,0), (10,0), (10,10) and pick (12,-3), no foot falls in range and
                // the nearest vertex (10,0) is returned.
                for (j = startIndex; j < points.Length; j++)
                {
                    Point ppoints2 = points[j] * m;
                    if (pp.DistanceXY(ppoints2) < len)
                    {
                        pjt = points[j] * m;
                        Point ppoints3 = points[j] * m;
                        len = pp.DistanceXY(ppoints3);
                    }
                }
            }

            Matrix mr = Matrix.FromPlane(p.Normal, p.Vector);
            // The result goes back from the pick plane to world coordinates.
            pjt *= mr;

            return pjt;
        }
        /// <summary>
        /// 座標を表示する
        /// <para>仮の座標、または、１つ目の座標のときは、描画ユニットの座標に関係なく、オフセット値だけの座標で表示する</para>
        /// </summary>
        /// <param name="p">選択座標</param>
        /// <param name="dp">表示座標</param>
        public void SetRubberPoint(SelectedPoint p, Point dp)
        {
            // rubberPointNo 1 moves the first marker and 2 the second. Any other value puts both
            // markers at dp. When the pick came through a viewport, dp is converted to paper
            // coordinates with PointToPaper, so the marker lands where the viewport shows the
            // point.
            if (this.rubberPointNo == 1)
            {
                Viewport vp = p.Viewport;
                if (vp != null)
                {
                    Point tmp = vp.PointToPaper(dp);
                    this.rubberPoint1.Location = tmp;
                }
                else
                {
                    this.rubberPoint1.Location = dp;
                }
            }
            else if (this.rubberPointNo == 2)
            {
                Viewport vp = p.Viewport;
                if (vp != null)
                {
                    Point t = vp.PointToPaper(dp);
                    this.rubberPoint2.Location = t;
                }
                else
                {
                    this.rubberPoint2.Location = dp;
                }
            }
            else
            {
                Viewport vp = p.Viewport;
                if (vp != null)
                {
                    Point tmp = vp.PointToPaper(dp);
                    this.rubberPoint1.Location = tmp;
                }
                else
                {
                    this.rubberPoint1.Location = dp;
                }
                // Both markers share one position while a single point is being tracked.
                Point t = this.rubberPoint1.Location;
                this.rubberPoint2.Location = t;
            }
            // The group is tied to the pick's layout and shown. This call is the only place that
            // makes it visible during point picking.
            this.rubberItem.LayoutID = p.Layout.ID;
            this.rubberItem.Visible = true;
        }

        #region ＜ 補助関数 ＞
        /// <summary>
        /// 図形がサポート部品かチェックする
        /// </summary>
        /// <param name="entity">図形</param>
        /// <returns>サポートされている場合は"true"、サポートされていない場合は"false"を応答</returns>
        private static bool CheckEntity(DbEntity entity)
        {
            // A null entity is never supported, so an empty entry cannot enable the command or be
            // picked.
            if (entity == null)
            {
                return false;
            }

            // サポート以外は、falseで応答する
            if ((entity.GetType() != typeof(Line)) &&
                (entity.GetType() != typeof(LineArrowed)) &&
                (entity.GetType() != typeof(Xline)) &&
                (entity.GetType() != typeof(InterimLine)) &&
                (entity.GetType() != typeof(Circle)) &&
                (entity.GetType() != typeof(Arc)) &&
                (entity.GetType() != typeof(Ellipse)) &&
                (entity.GetType() != typeof(EllipseArc)) &&
                (entity.GetType() != typeof(Rectangle)) &&
                (entity.GetType() != typeof(RegularPolygon)) &&
                (entity.GetType() != typeof(Polyline)) &&
                (entity.GetType() != typeof(Spline)))
            {
                // Exact types only. A class derived from one of these types is rejected, which
                // matches the exact-type dispatch in DisplayPoint and DivideEntities.
                return false;
            }

            // 仮線種の場合は、中心線仮線種の場合は、無効
            if ((entity.GetType() == typeof(InterimLine)) &&
                ((entity as InterimLine).IsCrossLine == true))
            {
                // An InterimLine with IsCrossLine set is rejected even though its type is
                // otherwise supported.
                return false;
            }

            // Every accepted kind has both a DisplayOn* and a Divide* method in the dispatch
            // above.
            return true;
        }
        #endregion
        #endregion
    }
}
