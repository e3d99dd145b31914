/*
 * Runs an interactive command that splits beams, walls and pillars (exactly ABeam, AWall or
 * APillar) at a picked position. OnInitialize prepares an entity selector and a point selector,
 * and OnEnter copies the chosen entities into targetEntities before switching to point picking.
 * While the pointer moves, OnMovePoint runs DivideEntities as a preview and then throws the result
 * away with CancelUpdateEntities. A pick makes OnSelectChangedPoint commit the split with
 * FlushUpdateEntities and add the new pieces to the targets, so later picks can split them again.
 * DivideEntities hands each target to a straight, arc or pillar routine. The startFlushCount
 * snapshot, compared with FlushCount, lets OnEnterStatus and OnBack tell whether anything was
 * committed in the current round.
 */
using ValleLia.Databases;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Drawing;
using static ValleLia.Application;
using System;
using System.Collections.Generic;

namespace ValleLia.Commands.Architecture
{
    /// <summary>
    /// It is the command that divides the beam, wall or pillar.
    /// </summary>
    public class Divide : Command
    {
        #region 変数の宣言
        /// <summary> It is a object to select the beam or wall. </summary>
        private SelectEntity selectEntity;
        /// <summary> It is the entities to divide. </summary>
        private DbEntities targetEntities;
        /// <summary> It is a object to select the position to divide. </summary>
        private SelectPoint selectPoint;
        /// <summary> It shows the number of operations at the time of the execution of the command start. </summary>
        private int startFlushCount;
        /// <summary> It is flag that whether to might divide at more than one time. </summary>
        private bool plurality;
        #endregion Variables

        #region コンストラクタ
        /// <summary>
        /// It is a constructor.
        /// </summary>
        public Divide()
        {
            // Enables the base command's auto-envelope updating before any callback runs; the
            // divide routines below copy each original's auto-envelope target and targeted ID
            // lists onto the new piece.
            this.EnabledUpdateAutoEnvelope = true;
        }
        #endregion コンストラクタ

        #region コマンドの開始処理
        /// <summary>
        /// It decides whether to might execute the command by the status. / ステータスからコマンドを実行することができるかどうかを判断します。
        /// </summary>
        /// <param name="cmd"> It is a command type. / コマンド種別。 <c>null</c>が設定されることはありません。</param>
        /// <param name="args"> Auxiliary parameter of command. / コマンドの補助引数を指定します。 <c>null</c> が 設定されることはありません。 無効な場合は長さ0の配列が渡されます。 </param>
        /// <param name="database"> It is a database. / データベースです。 <c>null</c> が設定されることはありません。 </param>
        /// <param name="selectEntity"> The selected object. / 事前に選択した対象オブジェクト。 <c>null</c> が設定されることはありません。 </param>
        /// <param name="status"> It shows the status. / 現在の状態を示します。</param>
        public static void OnCommandStatus(string[] cmd, string[] args, Database database, SelectEntity selectEntity, CommandStatus status)
        {
            // The command is always reported as existing but starts disabled, so it only becomes
            // enabled when one of the branches below allows it.
            status.Exists = true;
            status.Enabled = false;
            // With a preselection, at least one selected item must be a divisible entity. With no
            // preselection the command is enabled outright and the user picks entities after it
            // starts.
            if (0 < selectEntity.Count)
            {
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    DbEntity entity = selectEntity[i].Entity;
                    // Null entries in the preselection are skipped rather than disabling the
                    // command.
                    if (entity == null) continue;
                    // The check compares exact runtime types, so a subclass of ABeam, AWall or
                    // APillar does not count; OnSelectingEntity and DivideEntities use the same
                    // exact-type test.
                    if (entity.GetType() != typeof(ABeam) && entity.GetType() != typeof(AWall) && entity.GetType() != typeof(APillar)) continue;
                    status.Enabled = true;
                    // One qualifying entity is enough, so the loop stops at the first match.
                    break;
                }
            }
            else
            {
                status.Enabled = true;
            }
        }
        /// <summary>
        /// It executes the initialization process of the command. / コマンドの初期化処理を実行します。
        /// </summary>
        /// <param name="cmd"> It is a command type. / コマンド種別。 <c>null</c>が設定されることはありません。</param>
        /// <param name="args"> Auxiliary parameter of command. / コマンドの補助引数を指定します。 <c>null</c> が 設定されることはありません。 無効な場合は長さ0の配列が渡されます。 </param>
        /// <param name="selectEntity"> The selected object. / 事前に選択した対象オブジェクト。 <c>null</c> が設定されません。</param>
        /// <returns>
        /// <c>true</c> if the command was initialized; otherwise <c>false</c>.
        /// / コマンドの実行前に初期化できた場合は <c>true</c> を、それ以外の場合は <c>false</c> を返します。
        /// </returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // ObjectStart records whether the command began with a preselection. Later, Enter,
            // Back and a committed pick use it to end the command instead of returning to entity
            // selection.
            this.ObjectStart = (selectEntity.Count > 0);
            this.selectEntity = selectEntity;
            // Starts empty. It is filled from selectEntity when Enter is pressed and grows with
            // each committed split's new pieces.
            this.targetEntities = new DbEntities();
            SelectPoint selPoint = new SelectPoint();
            this.selectPoint = selPoint;
            // The point selector only picks a position; the divide routines then project that
            // position onto each target's center line or arc.
            selPoint.SelectMode = SelectPoint.SelectModeFlags.Position;
            // Nothing in this class sets plurality to false, so after every committed split the
            // command stays in point picking with the new pieces added to the targets.
            this.plurality = true;
            return true;
        }
        /// <summary>
        /// It performs the initialization processing after the command was started. / コマンドの開始後の初期化処理を実行します。
        /// </summary>
        public override void OnStart()
        {
            // The command always opens in entity selection, even with a preselection; the
            // preselected items already sit in selectEntity, so a single Enter moves on to picking
            // the position.
            this.SelectItem = this.selectEntity;
            this.SetOperationMessage();
        }

        public override void OnEnd()
        {

        }
        #endregion コマンドの開始処理

        #region キー操作時の処理
        /// <summary> Executes the process that Enter key was pushed. / Enterキーが押された時の処理を実行します。 </summary>
        public override void OnEnter()
        {
            // Any uncommitted preview from OnMovePoint is discarded before the phase changes, so a
            // half-shown split never survives a key press.
            this.CancelUpdateEntities();
            if (this.SelectItem == this.selectEntity)
            {
                // Pressing Enter with nothing selected ends the command instead of entering point
                // picking with no targets.
                if (this.selectEntity.Count == 0)
                {
                    this.CommandEnd();
                }
                else
                {
                    // The snapshot of FlushCount taken here makes later comparisons count only
                    // splits committed in this round. For example, if FlushCount is 3 at this
                    // Enter and two picks are then committed, it reads 5; OnEnterStatus then
                    // enables Enter and OnBack undoes the latest split.
                    this.targetEntities.Add(this.selectEntity.GetEntities());
                    this.SelectItem = this.selectPoint;
                    this.startFlushCount = this.FlushCount;
                    this.SetOperationMessage();
                }
            }
            else if (this.SelectItem == this.selectPoint)
            {
                // Enter during point picking ends the round. A preselected start ends the command;
                // otherwise both selections are cleared and the user can choose another batch of
                // entities.
                if (this.ObjectStart)
                {
                    this.CommandEnd();
                }
                else
                {
                    this.selectEntity.Clear();
                    this.targetEntities.Clear();
                    this.SelectItem = this.selectEntity;
                    this.SetOperationMessage();
                }
            }
            else
            {
                // Any other active selector simply ends the command.
                this.CommandEnd();
            }
        }
        /// <summary>
        /// It changes the status when the process for Enter key was used. / Enterキー使用時の処理のステータスを変更します。
        /// </summary>
        /// <param name="status">It shows the status.</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            // In point picking, Enter is enabled only after at least one split has been committed
            // since the snapshot; in entity selection it is always enabled.
            if (this.SelectItem == this.selectPoint)
            {
                byte hasSplit;
                int currentCount = this.FlushCount;
                int startCount = this.startFlushCount;
                // For example, startCount 3 and currentCount 4 give 1, which enables Enter; equal
                // counts give 0, which disables it.
                hasSplit = (byte)((currentCount > startCount) ? 1 : 0);
                status.Enabled = (hasSplit != 0);
            }
            else
            {
                status.Enabled = true;
            }
            // GC.KeepAlive only keeps this command object reachable up to this call; it has no
            // effect on the status set above.
            GC.KeepAlive(this);
        }
        /// <summary> Executes the process that Cancel key was pushed. / Cancelキーが押された時の処理を実行します。 </summary>
        public override void OnBack()
        {
            // The hover preview is discarded first so that Undo and the phase change act on
            // committed state only.
            this.CancelUpdateEntities();
            if (this.SelectItem == this.selectPoint)
            {
                int currentCount = this.FlushCount;
                int startCount = this.startFlushCount;
                // When splits were committed in this round, Undo reverts the latest one.
                // RemoveDisableEntity then prunes targetEntities, because OnSelectChangedPoint
                // added that split's new piece to it.
                if (currentCount > startCount)
                {
                    this.Undo();
                    this.targetEntities.RemoveDisableEntity();
                }
                else if (this.ObjectStart)
                {
                    // With no split this round and a preselected start, Back ends the command with
                    // ReSelectOnEnd set.
                    this.ReSelectOnEnd = true;
                    this.CommandEnd();
                }
                else
                {
                    // Without a preselection, Back returns to entity selection and clears only the
                    // targets, keeping selectEntity. Enter in the same situation clears both.
                    this.targetEntities.Clear();
                    this.SelectItem = this.selectEntity;
                    this.SetOperationMessage();
                }
            }
            else if (this.FlushCount > 0)
            {
                this.Undo();
            }
            else
            {
                this.CommandEnd();
            }
        }
        /// <summary>
        /// It changes the status when the process for Cancel key was used. / Cancel キー使用時の処理のステータスを変更します。
        /// </summary>
        /// <param name="status"> It shows the status. / 現在の状態を示します。</param>
        public override void OnBackStatus(CommandStatus status)
        {
            // Back is always available: in every branch of OnBack it either undoes, steps back a
            // phase or ends the command.
            status.Enabled = true;
            GC.KeepAlive(this);
        }
        #endregion キー操作時の処理

        #region 図形の選択処理
        /// <summary>
        /// It executes processing to select the entity.
        /// / エンティティを選択する時の処理を実行します。
        /// </summary>
        /// <param name="entity"> The objects to indicate. / 指示対象オブジェクト。 <c>null</c> が設定されません。</param>
        /// <returns>
        /// <c>true</c> if possible to select; otherwise <c>false</c>.
        /// / 選択可能な場合は <c>true</c> を、それ以外の場合は <c>false</c> を返します。
        /// </returns>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // Only the three exact types can be picked; subclasses are rejected, matching
            // OnCommandStatus and DivideEntities.
            if (entity.GetType() != typeof(ABeam) &&
                entity.GetType() != typeof(AWall) &&
                entity.GetType() != typeof(APillar))
            {
                return false;
            }
            GC.KeepAlive(this);
            return true;
        }
        #endregion 図形の選択処理

        #region 点の指示処理
        /// <summary>
        /// It executes the process to move the pointer.
        /// / ポインタ移動時の処理を実行します。
        /// </summary>
        /// <param name="tempItem"> It shows the moving position. / 移動位置を示します。 <c>null</c> が設定されません。</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // Each pointer move cancels the previous preview and divides again at the hover point
            // without flushing. The returned new pieces are ignored, so targetEntities does not
            // change during hovering.
            this.CancelUpdateEntities();
            DivideEntities(this.targetEntities, tempItem);
            // Errors raised by preview divides, such as the haunch or edge-cut message, are
            // cleared here; only a committed pick flushes them.
            Message.Stock.Clear();
            GC.KeepAlive(this);
        }
        public override void OnLeavePoint()
        {
            // Leaving the drawing area drops the preview so the targets show unsplit.
            this.CancelUpdateEntities();
        }
        /// <summary>
        /// It executes the process that the selected state of the pointer changed. / ポインタの選択状態が変化したときの処理を実行します。
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // The handler acts only when a point is actually held; after handling, the point
            // selector is cleared so the next pick starts fresh.
            if (this.selectPoint.Count > 0)
            {
                // The preview must be cancelled before the real divide; otherwise the split would
                // run on entities already altered by the hover preview.
                this.CancelUpdateEntities();
                // Only the first picked point is used, even if the selector holds more.
                DbEntities entities = DivideEntities(this.targetEntities, this.selectPoint[0]);
                // Errors from the committed divide are flushed here rather than cleared, unlike in
                // the hover preview.
                Message.Stock.Flush();
                // This commit is what the FlushCount comparisons in OnEnterStatus and OnBack rely
                // on to detect splits made in this round.
                this.FlushUpdateEntities();
                this.selectPoint.Clear();
                if (this.plurality)
                {
                    // The shortened originals stay in targetEntities and the new pieces join them.
                    // A later pick therefore splits whichever piece its projection falls inside,
                    // while the other pieces return null from the ratio bounds check.
                    this.targetEntities.Add(entities);
                }
                else if (this.ObjectStart)
                {
                    // This branch and the one below apply only when plurality is false: a
                    // preselected start ends the command, and otherwise the command returns to
                    // entity selection.
                    this.CommandEnd();
                }
                else
                {
                    this.targetEntities.Clear();
                    this.selectEntity.Clear();
                    this.SelectItem = this.selectEntity;
                    this.SetOperationMessage();
                }
            }
        }
        #endregion 点の指示処理

        #region 図形の分割処理
        /// <summary>
        /// It perform processing for dividing the entity.
        /// / エンティティを分割する処理を実行します。
        /// </summary>
        /// <param name="entities"> It is a entities to indicate. / 指示対象オブジェクト。 <c>null</c> が設定されません。</param>
        /// <param name="selectedPoint"> It shows division position./ 分割位置を示します。 <c>null</c> が設定されません。</param>
        private DbEntities DivideEntities(DbEntities entities, SelectedPoint selectedPoint)
        {
            DbEntity newEntity;
            // Collects only the newly created pieces; the originals are shortened in place and are
            // not returned.
            DbEntities returnEntities = new DbEntities();
            // Every target is tried with the same point. Targets whose projection falls outside
            // them, or that fail a check, yield null and add nothing.
            foreach (DbEntity entity in entities.Values)
            {
                #region Parameter Initialization
                newEntity = null;
                #endregion
                #region Beam Division
                // Exact type checks decide the routine, and each beam or wall is routed to the arc
                // version when IsShapeArc reports an arc shape.
                if (entity.GetType() == typeof(ABeam))
                {
                    ABeam beam = (ABeam)entity;
                    if (beam.IsShapeArc() == true) newEntity = this.DivideArcBeam(beam, selectedPoint);
                    else newEntity = this.DivideBeam(beam, selectedPoint);
                }
                #endregion
                #region Wall Division
                else if (entity.GetType() == typeof(AWall))
                {
                    AWall wall = (AWall)entity;
                    if (wall.IsShapeArc() == true) newEntity = this.DivideArcWall(wall, selectedPoint);
                    else newEntity = this.DivideWall(wall, selectedPoint);
                }
                #endregion
                #region Column Division
                else if (entity.GetType() == typeof(APillar))
                {
                    newEntity = this.DividePillar((APillar)entity, selectedPoint);
                }
                #endregion
                #region Registratio
                // A null result means that entity was not split: the point was outside it, a piece
                // would be too short, or a haunch or edge cut blocked the split.
                if (newEntity != null) returnEntities.Add(newEntity);
                #endregion
            }
            GC.KeepAlive(this);
            return returnEntities;
        }
        /// <summary>
        /// It perform processing for dividing the beam.
        /// / 梁を分割する処理を実行します。
        /// </summary>
        /// <param name="beam"> It is a beam to indicate. / 指示対象オブジェクト。 <c>null</c> が設定されません。</param>
        /// <param name="selectedPoint"> It shows division position./ 分割位置を示します。 <c>null</c> が設定されません。</param>
        /// <returns>Division Beam</returns>
        private ABeam DivideBeam(ABeam beam, SelectedPoint selectedPoint)
        {
            #region Parameter Initialization
            // This is the raw picked position; it is moved into paper space below when the pick
            // came from a viewport.
            Point projectionPoint = selectedPoint.Point;
            Line centerLine;
            #endregion
            #region Search For Line Segment
            // BasePoint is treated as the midpoint of the beam's center line. The line runs from
            // half a Length behind it to half a Length ahead along Vector, so ratio 0 is the rear
            // end.
            Point sPoint = beam.BasePoint;
            Point ePoint = sPoint + beam.Vector * (beam.Length * 0.5);
            Point basePoint = sPoint - beam.Vector * (beam.Length * 0.5);
            centerLine = new Line(basePoint, ePoint);
            // When the pick came through a viewport, both the point and the center line are
            // transformed by ToPaperMatrix so that the projection compares them in the same space.
            Viewport viewport = selectedPoint.Viewport;
            if (viewport != null)
            {
                Matrix matrix = viewport.ToPaperMatrix;
                projectionPoint *= matrix;
                matrix = selectedPoint.Viewport.ToPaperMatrix;
                centerLine *= matrix;
            }
            // The projection is measured in XY. For example, with Length 6000 and a pick
            // projecting 1500 from the rear end, ratio is 0.25.
            double ratio = centerLine.GetProjectInterpolaterXY(projectionPoint);
            // A ratio at or beyond either end rejects the split, so a pick outside the beam never
            // creates a piece.
            if (ratio <= 0 || ratio >= 1) return null;
            #endregion
            #region Calculation Of Division Point
            // Only the first piece is rounded and the second takes the remainder, so the two
            // pieces always add up exactly to Length. In the example, length1 is 1500 and length2
            // is 4500.
            double length1 = Calc.RoundEntity(beam.Length * ratio);
            double length2 = beam.Length - length1;
            #endregion
            #region Chec
            // Splits that would leave a piece under 0.01 are rejected silently, with no error
            // message.
            if (length1 < 0.01 || length2 < 0.01) return null;
            if (beam.IsShapeLeftCut() == true)
            {
                // The left cut's extent along the beam is tan(CutAngle1) × BreadthOfBeam, and the
                // first piece must be at least that long, allowing a 0.001 tolerance. For example,
                // a 45-degree cut on breadth 300 needs length1 ≥ 299.999.
                double cut = (System.Math.Tan(Angle.ToRadian(beam.CutAngle1)) * beam.BreadthOfBeam);
                if (length1 < System.Math.Abs(cut) - 0.001)
                {
                    Message.Stock.Error("It cannot be divide at haunches or edge cuts.");
                    GC.KeepAlive(this);
                    return null;
                }
            }
            if (beam.IsShapeRightCut() == true)
            {
                double cut = (System.Math.Tan(Angle.ToRadian(beam.CutAngle2)) * beam.BreadthOfBeam);
                // The same rule applies to the right end, checked against the second piece and
                // CutAngle2.
                if (length2 < System.Math.Abs(cut) - 0.001)
                {
                    Message.Stock.Error("It cannot be divide at haunches or edge cuts.");
                    GC.KeepAlive(this);
                    return null;
                }
            }
            // A piece must also be at least as long as the haunch on its end: HaunchLength1 for
            // the first piece, HaunchLength2 for the second.
            if ((beam.IsShapeLeftHaunch() == true && length1 < beam.HaunchLength1) ||
                (beam.IsShapeRightHaunch() == true && length2 < beam.HaunchLength2))
            {
                Message.Stock.Error("It cannot be divide at haunches or edge cuts.");
                GC.KeepAlive(this);
                return null;
            }
            #endregion
            #region Setting
            // The link data is captured before the copy and the edits, so that it can be handed to
            // the new piece afterwards.
            UInt32Collection idsTarget = beam.GetAutoEnvelopeTargets();
            UInt32Collection idsTargeted = beam.GetAutoEnvelopeTargeted();
            MeasureLinkItems measure = beam.GetMeasureLinkItems();
            // These steps reset HaunchStyle and CutAngle on ends where the shape checks report
            // none. They run before CreateEntity so the copy inherits the reset values.
            if (beam.IsShapeLeftHaunch() == false) beam.HaunchStyle1 = ABeam.HaunchStyle.None;
            if (beam.IsShapeRightHaunch() == false) beam.HaunchStyle2 = ABeam.HaunchStyle.None;
            if (beam.IsShapeLeftCut() == false) beam.CutAngle1 = 0;
            if (beam.IsShapeRightCut() == false) beam.CutAngle2 = 0;
            #endregion
            #region Creation & Separating
            // OffsetOfBack is split in the same ratio, rounding the first part. For example, 200
            // at ratio 0.25 gives 50 for the original and 150 for the copy.
            double backOffset1 = Calc.RoundEntity(beam.OffsetOfBack * ratio);
            double backOffset2 = beam.OffsetOfBack - backOffset1;
            // The copy starts identical to the normalized beam but with no auto-envelope targets.
            // From here the original becomes the rear piece and the copy the forward piece.
            ABeam newBeam = (ABeam)this.CreateEntity(beam);
            newBeam.ClearAutoEnvelopeTarget();
            // The original's forward end is now the split point, so its right haunch and cut are
            // removed.
            beam.HaunchStyle2 = ABeam.HaunchStyle.None;
            beam.CutAngle2 = 0;
            // The original's midpoint moves back by length2/2 along Vector and by half of
            // backOffset2 along Normal. In the example, a beam spanning -3000..3000 becomes
            // -3000..-1500, with its midpoint moved by -2250.
            Point normal1 = beam.Normal * (backOffset2 * 0.5);
            Point vector1 = beam.Vector * (length2 * 0.5) + normal1;
            Point p1 = beam.BasePoint - vector1;
            beam.BasePoint = p1;
            beam.Length = length1;
            beam.OffsetOfBack = backOffset1;
            // The copy's rear end is now the split point, so its left haunch and cut are removed.
            newBeam.HaunchStyle1 = ABeam.HaunchStyle.None;
            newBeam.CutAngle1 = 0;
            // The copy's midpoint moves forward by length1/2, offset by half of backOffset1 along
            // the original's Normal. In the example it moves by +750 and spans -1500..3000,
            // meeting the original at the split point.
            Point normal2 = beam.Normal * (backOffset1 * 0.5);
            Point vector2 = newBeam.Vector * (length1 * 0.5) + normal2;
            Point p2 = newBeam.BasePoint + vector2;
            newBeam.BasePoint = p2;
            newBeam.Length = length2;
            newBeam.OffsetOfBack = backOffset2;
            #endregion
            #region Setting Of Automatic Range Of Change
            // The auto-envelope lists captured from the original are added to the cleared copy.
            newBeam.AddAutoEnvelopeTargets(idsTarget);
            newBeam.AddAutoEnvelopeTargeted(idsTargeted);
            #endregion
            #region Setting of Measurement Lin
            // The original's measurement links are updated first, and whatever that update returns
            // is given to the copy.
            newBeam.UpdateMeasureLinkItems(beam.UpdateMeasureLinkItems(measure));
            #endregion
            #region Setting Of Route Information Comment And Linkag
            // The center lines of both pieces are rebuilt from their updated BasePoint, Vector and
            // Length, so route comments are tested against the split geometry.
            Point en = newBeam.Vector * newBeam.Length * 0.5;
            Point sn = newBeam.BasePoint + en;
            Point em = newBeam.Vector * newBeam.Length * 0.5;
            Point sm = newBeam.BasePoint - em;
            Line newCenterLine = new Line(sm, sn);
            Point ee = beam.Vector * beam.Length * 0.5;
            Point se = beam.BasePoint + ee;
            Point ed = beam.Vector * beam.Length * 0.5;
            Point sd = beam.BasePoint - ed;
            Line oldCenterLine = new Line(sd, se);
            ResetRouteInfomation(beam, newBeam, oldCenterLine, newCenterLine);
            #endregion
            #region Setting Of Renewed Reference Of A Penetration Area
            // Beam penetration areas linked to the original are checked one by one; those whose
            // IsDeleteBeamLinkageItem reports true have their beam linkage replaced with the copy.
            List<UInt32> list = beam.GetLinkedList();
            if (list != null && list.Count > 0)
            {
                foreach (UInt32 id in list)
                {
                    BeamPenetrationArea area = this.FindEntity(id) as BeamPenetrationArea;
                    if (area != null && area.IsDeleteBeamLinkageItem() == true)
                    {
                        area.DeleteBeamLinkageItem();
                        area.AddBeamLinkageItem(newBeam);
                    }
                }
            }
            #endregion
            GC.KeepAlive(this);
            return newBeam;
        }
        /// <summary>
        /// It perform processing for dividing the arc beam.
        /// / アーク梁を分割する処理を実行します。
        /// </summary>
        /// <param name="beam"> It is a arc beam to indicate. / 指示対象オブジェクト。 <c>null</c> が設定されません。</param>
        /// <param name="selectedPoint"> It shows division position./ 分割位置を示します。 <c>null</c> が設定されません。</param>
        /// <returns>Division Arc beam</returns>
        private ABeam DivideArcBeam(ABeam beam, SelectedPoint selectedPoint)
        {
            #region Parameter Initialization
            Point point = selectedPoint.Point;
            Point projectionPoint;
            double arcAngle, angle1;
            // The arc is read before any change. The sign of OffsetOfArc decides below which end
            // each piece keeps.
            Arc centerArc = beam.GetArc();
            arcAngle = beam.OffsetOfArc;
            #endregion
            #region Calculation Of Angle
            // A viewport pick moves both the point and the arc into paper space before projecting.
            Viewport viewport = selectedPoint.Viewport;
            if (viewport != null)
            {
                Matrix matrix = viewport.ToPaperMatrix;
                point *= matrix;
                matrix = selectedPoint.Viewport.ToPaperMatrix;
                centerArc *= matrix;
            }
            // The pick is projected onto the arc along the Z direction.
            projectionPoint = centerArc.Project(point, Point.ZVector);
            Point startPoint = centerArc.S;
            // A projection near the arc's S or E point is rejected, since it would leave an empty
            // piece.
            if (startPoint.IsNear(projectionPoint)) return null;
            Point endPoint = centerArc.E;
            if (endPoint.IsNear(projectionPoint)) return null;
            // The angle of the projected point is normalized with Angle.Revise360 before it is
            // used to trim the two pieces.
            angle1 = Angle.Revise360(centerArc.GetAngle(projectionPoint));
            #endregion
            #region Setting
            UInt32Collection idsTarget = beam.GetAutoEnvelopeTargets();
            UInt32Collection idsTargeted = beam.GetAutoEnvelopeTargeted();
            MeasureLinkItems measure = beam.GetMeasureLinkItems();
            #endregion
            #region Creation & Separating
            // The copy receives no auto-envelope targets until the captured lists are added back
            // below.
            ABeam newBeam = (ABeam)this.CreateEntity(beam);
            newBeam.ClearAutoEnvelopeTarget();
            // The original is trimmed at its RightPointOfUpper handle and the copy at
            // LeftPointOfUpper. With SweepAngle 90 and angle1 30, a non-negative OffsetOfArc gives
            // -30 to the original and -60 to the copy; a negative one swaps them. Either way the
            // two changes add up to -SweepAngle.
            ModifyAngleArg info = new ModifyAngleArg();
            info.Name = "RightPointOfUpper";
            if (arcAngle < 0) info.Angle = (angle1 - centerArc.SweepAngle);
            else info.Angle = -angle1;
            beam.ModifyAngle(info);
            info.Name = "LeftPointOfUpper";
            if (arcAngle < 0) info.Angle = -angle1;
            else info.Angle = (angle1 - centerArc.SweepAngle);
            newBeam.ModifyAngle(info);
            #endregion
            #region Setting Of Automatic Range Of Change
            newBeam.AddAutoEnvelopeTargets(idsTarget);
            newBeam.AddAutoEnvelopeTargeted(idsTargeted);
            #endregion
            #region Setting of Measurement Lin
            newBeam.UpdateMeasureLinkItems(beam.UpdateMeasureLinkItems(measure));
            #endregion
            #region Setting Of Route Information Comment And Linkag
            // The arcs are read after ModifyAngle, so route comments are tested against the
            // trimmed extents.
            Arc newArc = newBeam.GetArc();
            Arc oldArc = beam.GetArc();
            this.ResetRouteInfomation(beam, newBeam, oldArc, newArc);
            #endregion
            GC.KeepAlive(this);
            return newBeam;
        }
        /// <summary>
        /// It perform processing for dividing the wall.
        /// / 壁を分割する処理を実行します。
        /// </summary>
        /// <param name="wall"> It is a wall to indicate. / 指示対象オブジェクト。 <c>null</c> が設定されません。</param>
        /// <param name="selectedPoint"> It shows division position./ 分割位置を示します。 <c>null</c> が設定されません。</param>
        /// <returns>Division wall</returns>
        private AWall DivideWall(AWall wall, SelectedPoint selectedPoint)
        {
            #region Parameter Initialization
            Point projectionPoint = selectedPoint.Point;
            Line centerLine;
            #endregion
            #region Search For Line Segment
            // The wall's extent along Vector is BreadthOfWall, centered on BasePoint, so the
            // center line spans half a BreadthOfWall on each side of it.
            Point sPoint = wall.BasePoint;
            Point ePoint = sPoint + wall.Vector * (wall.BreadthOfWall * 0.5);
            Point basePoint = sPoint - wall.Vector * (wall.BreadthOfWall * 0.5);
            centerLine = new Line(basePoint, ePoint);
            Viewport viewport = selectedPoint.Viewport;
            if (viewport != null)
            {
                Matrix matrix = viewport.ToPaperMatrix;
                projectionPoint *= matrix;
                matrix = selectedPoint.Viewport.ToPaperMatrix;
                centerLine *= matrix;
            }
            // ratio is the XY projection parameter along that line; picks at or beyond either end
            // are rejected.
            double ratio = centerLine.GetProjectInterpolaterXY(projectionPoint);
            if (ratio <= 0 || ratio >= 1) return null;
            #endregion
            #region Calculation Of Division Point
            // As with beams, only the first piece is rounded, so the two pieces always add up to
            // BreadthOfWall.
            double length1 = Calc.RoundEntity(wall.BreadthOfWall * ratio);
            double length2 = (wall.BreadthOfWall - length1);
            #endregion
            #region Chec
            if (length1 < 0.01 || length2 < 0.01) return null;
            // Edge cuts are checked only on walls that are not sloped, using tan(CutAngle) ×
            // ThicknessOfWall with a 0.001 tolerance.
            if (wall.IsShapeLeftCut() == true && wall.IsShapeSlope() == false)
            {
                double cut = (System.Math.Tan(Angle.ToRadian(wall.CutAngle1)) * wall.ThicknessOfWall);
                if (length1 < System.Math.Abs(cut) - 0.001)
                {
                    Message.Stock.Error("It cannot be divide at haunches or edge cuts.");
                    GC.KeepAlive(this);
                    return null;
                }
            }
            if (wall.IsShapeRightCut() == true && wall.IsShapeSlope() == false)
            {
                double cut = (System.Math.Tan(Angle.ToRadian(wall.CutAngle2)) * wall.ThicknessOfWall);
                if (length2 < System.Math.Abs(cut) - 0.001)
                {
                    Message.Stock.Error("It cannot be divide at haunches or edge cuts.");
                    GC.KeepAlive(this);
                    return null;
                }
            }
            #endregion
            #region Setting
            UInt32Collection idsTarget = wall.GetAutoEnvelopeTargets();
            UInt32Collection idsTargeted = wall.GetAutoEnvelopeTargeted();
            MeasureLinkItems measure = wall.GetMeasureLinkItems();
            // Cut angles are cleared on ends without a cut and on every sloped wall. Non-sloped
            // walls also get their depth and thickness offsets zeroed, and openings are cleared
            // when IsExistOpening reports none. All of this happens before the copy is made.
            if (wall.IsShapeLeftCut() == false || wall.IsShapeSlope() == true) wall.CutAngle1 = 0;
            if (wall.IsShapeRightCut() == false || wall.IsShapeSlope() == true) wall.CutAngle2 = 0;
            if (wall.IsShapeSlope() == false)
            {
                wall.OffsetOfDepth = 0;
                wall.OffsetOfThickness = 0;
            }
            if (wall.IsExistOpening() == false) wall.ClearOpening();
            #endregion
            #region Creation & Separating
            // OffsetOfDepth is split in the same ratio, and the remainder goes to the copy.
            double depthOffset1 = Calc.RoundEntity(wall.OffsetOfDepth * ratio);
            double depthOffset2 = (wall.OffsetOfDepth - depthOffset1);
            AWall newWall = (AWall)this.CreateEntity(wall);
            // Unlike the beam and arc routines, the wall copy uses the ClearAutoEnvelopeTarget
            // overload with true.
            newWall.ClearAutoEnvelopeTarget(true);
            wall.CutAngle2 = 0;
            // BasePoint moves by -length2/2 along Vector while MoveOpening is passed +length2/2;
            // the copy below gets the mirrored pair of values.
            wall.BasePoint = wall.BasePoint - (wall.Vector * (length2 * 0.5));
            wall.MoveOpening(length2 * 0.5, 0);
            wall.BreadthOfWall = length1;
            wall.OffsetOfDepth = depthOffset1;
            // When the copy's depth share is positive, the original's Depth shrinks by that
            // amount, and OffsetOfThickness shrinks by the same fraction of the pre-change Depth.
            // For example, Depth 3000 with depthOffset2 450 gives 0.15, so a thickness offset of
            // 100 becomes 85 and Depth becomes 2550.
            if (depthOffset2 > 0)
            {
                double ratio2 = depthOffset2 / wall.Depth;
                double thi = (wall.OffsetOfThickness * ratio2);
                wall.OffsetOfThickness -= thi;
                wall.Depth -= depthOffset2;
            }
            newWall.CutAngle1 = 0;
            newWall.BasePoint = newWall.BasePoint + (newWall.Vector * (length1 * 0.5));
            newWall.MoveOpening((length1 * -0.5), 0);
            newWall.BreadthOfWall = length2;
            newWall.OffsetOfDepth = depthOffset2;
            // The copy gets the matching adjustment only when the original's share is negative. In
            // that case ratio2 is negative, so both additions reduce the copy's values.
            if (depthOffset1 < 0)
            {
                double ratio2 = depthOffset1 / newWall.Depth;
                double thi = (newWall.OffsetOfThickness * ratio2);
                newWall.OffsetOfThickness += thi;
                newWall.Depth += depthOffset1;
            }
            #region Moving Of Fixture Object
            // Fixtures found among the auto-envelope targets are removed from the list passed to
            // the copy. Those whose AttachToParentWall reports false are attached to the copy with
            // AddFixture.
            UInt32Collection list = new UInt32Collection();
            foreach (UInt32 id in idsTarget)
            {
                Fixture fixture = this.FindEntity(id) as Fixture;
                if (fixture == null) continue;
                list.Add(id);
                if (fixture.AttachToParentWall() == false) newWall.AddFixture(fixture);
            }
            idsTarget.RemoveRange(list);
            #endregion
            #endregion
            #region Setting Of Automatic Range Of Change
            newWall.AddAutoEnvelopeTargets(idsTarget);
            newWall.AddAutoEnvelopeTargeted(idsTargeted);
            #endregion
            #region Setting of Measurement Lin
            newWall.UpdateMeasureLinkItems(wall.UpdateMeasureLinkItems(measure));
            #endregion
            #region Setting Of Route Information Comment And Linkag
            // Both center lines are rebuilt from the updated BasePoint, Vector and BreadthOfWall
            // before route comments are relinked.
            Point en = newWall.Vector * newWall.BreadthOfWall * 0.5;
            Point sn = newWall.BasePoint + en;
            Point em = newWall.Vector * newWall.BreadthOfWall * 0.5;
            Point sm = newWall.BasePoint - em;
            Line newCenterLine = new Line(sm, sn);
            Point ee = wall.Vector * wall.BreadthOfWall * 0.5;
            Point se = wall.BasePoint + ee;
            Point ed = wall.Vector * wall.BreadthOfWall * 0.5;
            Point sd = wall.BasePoint - ed;
            Line oldCenterLine = new Line(sd, se);
            this.ResetRouteInfomation(wall, newWall, oldCenterLine, newCenterLine);
            #endregion
            GC.KeepAlive(this);
            return newWall;
        }
        /// <summary>
        /// It perform processing for dividing the arc wall.
        /// / アーク壁を分割する処理を実行します。
        /// </summary>
        /// <param name="wall"> It is a arc wall to indicate. / 指示対象オブジェクト。 <c>null</c> が設定されません。</param>
        /// <param name="selectedPoint"> It shows division position./ 分割位置を示します。 <c>null</c> が設定されません。</param>
        /// <returns>Division arc wall</returns>
        private AWall DivideArcWall(AWall wall, SelectedPoint selectedPoint)
        {
            #region Parameter Initialization
            Point point = selectedPoint.Point;
            Point projectionPoint;
            double arcAngle, angle1;
            // This mirrors DivideArcBeam step for step, except that the trim handles are
            // RightPointOfLower and LeftPointOfLower.
            Arc centerArc = wall.GetArc();
            arcAngle = wall.OffsetOfArc;
            #endregion
            #region Calculation Of Angle
            Viewport viewport = selectedPoint.Viewport;
            if (viewport != null)
            {
                Matrix matrix = viewport.ToPaperMatrix;
                point *= matrix;
                matrix = selectedPoint.Viewport.ToPaperMatrix;
                centerArc *= matrix;
            }
            projectionPoint = centerArc.Project(point, Point.ZVector);
            Point startPoint = centerArc.S;
            if (startPoint.IsNear(projectionPoint)) return null;
            Point endPoint = centerArc.E;
            if (endPoint.IsNear(projectionPoint)) return null;
            angle1 = Angle.Revise360(centerArc.GetAngle(projectionPoint));
            #endregion
            #region Setting
            UInt32Collection idsTarget = wall.GetAutoEnvelopeTargets();
            UInt32Collection idsTargeted = wall.GetAutoEnvelopeTargeted();
            MeasureLinkItems measure = wall.GetMeasureLinkItems();
            #endregion
            #region Creation & Separating
            AWall newWall = (AWall)this.CreateEntity(wall);
            newWall.ClearAutoEnvelopeTarget();
            ModifyAngleArg info = new ModifyAngleArg();
            info.Name = "RightPointOfLower";
            // The same sign rule as for arc beams applies: a non-negative OffsetOfArc trims the
            // original by -angle1 and the copy by angle1 - SweepAngle, and a negative one swaps
            // them.
            if (arcAngle < 0) info.Angle = (angle1 - centerArc.SweepAngle);
            else info.Angle = -angle1;
            wall.ModifyAngle(info);
            info.Name = "LeftPointOfLower";
            if (arcAngle < 0) info.Angle = -angle1;
            else info.Angle = (angle1 - centerArc.SweepAngle);
            newWall.ModifyAngle(info);
            #endregion
            #region Setting Of Automatic Range Of Change
            newWall.AddAutoEnvelopeTargets(idsTarget);
            newWall.AddAutoEnvelopeTargeted(idsTargeted);
            #endregion
            #region Setting of Measurement Lin
            newWall.UpdateMeasureLinkItems(wall.UpdateMeasureLinkItems(measure));
            #endregion
            #region Setting Of Route Information Comment And Linkag
            Arc newArc = newWall.GetArc();
            Arc oldArc = wall.GetArc();
            this.ResetRouteInfomation(wall, newWall, oldArc, newArc);
            #endregion
            GC.KeepAlive(this);
            return newWall;
        }
        /// <summary>
        /// It perform processing for dividing the pillar.
        /// / 柱を分割する処理を実行します。
        /// </summary>
        /// <param name="entity"> It is a pillar to indicate. / 指示対象オブジェクト。 <c>null</c> が設定されません。</param>
        /// <param name="selectedPoint"> It shows division position./ 分割位置を示します。 <c>null</c> が設定されません。</param>
        /// <returns>Division pillar</returns>
        private APillar DividePillar(APillar entity, SelectedPoint selectedPoint)
        {
            #region Parameter Initialization
            Point point;
            Point projectionPoint = selectedPoint.Point;
            Line centerLine;
            #endregion
            #region Search For Line Segment
            // The pillar's center line starts at BasePoint and runs Depth along Normal, so ratio 0
            // is at BasePoint, unlike the midpoint-centered lines used for beams and walls.
            Point ePoint = entity.BasePoint + entity.Normal * entity.Depth;
            Point basePoint = entity.BasePoint;
            centerLine = new Line(basePoint, ePoint);
            Viewport viewport = selectedPoint.Viewport;
            if (viewport != null)
            {
                Matrix matrix = viewport.ToPaperMatrix;
                projectionPoint *= matrix;
                matrix = selectedPoint.Viewport.ToPaperMatrix;
                centerLine *= matrix;
            }
            double ratio = centerLine.GetProjectInterpolaterXY(projectionPoint);
            if (ratio <= 0 || ratio >= 1) return null;
            #endregion
            #region Calculation Of Division Point
            // For example, with Depth 3000 and ratio 0.4, depth1 is 1200 and depth2 is 1800.
            double depth1 = Calc.RoundEntity(entity.Depth * ratio);
            double depth2 = (entity.Depth - depth1);
            #endregion
            #region Chec
            if (depth1 < 0.01 || depth2 < 0.01) return null;
            // The cut check runs only when CutAngle is nonzero. The edge vector is picked from the
            // offsets, the pillar Type and the sign of CutAngle, and dist is Depth minus
            // Point.Valvavan of Normal and that vector.
            if (entity.CutAngle != 0)
            {
                point = new Point();
                if (entity.OffsetOfWidth == 0 && entity.OffsetOfHeight != 0)
                {
                    if (entity.CutAngle < 0) point = entity.TopPointOfUpper - entity.TopPointOfLower;
                    else point = entity.BottomPointOfUpper - entity.BottomPointOfLower;
                }
                else
                {
                    if (entity.Type == APillar.PillarType.Ahead)
                    {
                        if (entity.CutAngle < 0) point = entity.RightPointOfUpper - entity.RightPointOfLower;
                        else point = entity.LeftPointOfUpper - entity.LeftPointOfLower;
                    }
                    else
                    {
                        if (entity.CutAngle < 0) point = entity.RightBottomPointOfUpper - entity.RightBottomPointOfLower;
                        else point = entity.LeftBottomPointOfUpper - entity.LeftBottomPointOfLower;
                    }
                }
                Point normal = entity.Normal;
                double dist = entity.Depth - Point.Valvavan(normal, point);
                // Only the second piece is checked here: depth2 must be at least |dist| minus the
                // 0.001 tolerance.
                if (depth2 < System.Math.Abs(dist) - 0.001)
                {
                    Message.Stock.Error("It cannot be divide at haunches or edge cuts.");
                    GC.KeepAlive(this);
                    return null;
                }
            }
            #endregion
            #region Setting
            UInt32Collection idsTarget = entity.GetAutoEnvelopeTargets();
            UInt32Collection idsTargeted = entity.GetAutoEnvelopeTargeted();
            MeasureLinkItems measure = entity.GetMeasureLinkItems();
            // The width offset is always split in the same ratio. The height offset is split only
            // when OffsetOfWidth is 0; otherwise both height parts are set to 0.
            double widthOffset1 = Calc.RoundEntity(entity.OffsetOfWidth * ratio);
            double widthOffset2 = (entity.OffsetOfWidth - widthOffset1);
            double heightOffset1, heightOffset2;
            if (entity.OffsetOfWidth == 0) heightOffset1 = Calc.RoundEntity(entity.OffsetOfHeight * ratio);
            else heightOffset1 = 0;
            if (entity.OffsetOfWidth == 0) heightOffset2 = (entity.OffsetOfHeight - heightOffset1);
            else heightOffset2 = 0;
            #endregion
            #region Creation & Separating
            // The original keeps the lower part, losing its CutAngle and getting depth1 and the
            // first offset parts. The copy keeps the CutAngle and the upper part.
            APillar newPillar = (APillar)this.CreateEntity(entity);
            newPillar.ClearAutoEnvelopeTarget(true);
            entity.CutAngle = 0;
            entity.OffsetOfWidth = widthOffset1;
            entity.OffsetOfHeight = heightOffset1;
            entity.Depth = depth1;
            Point vector1 = newPillar.Vector * widthOffset1;
            Point normal1 = newPillar.Normal * depth1;
            Point yVector1 = newPillar.YVector * heightOffset1;
            // The copy's BasePoint moves by depth1 along Normal plus the first width and height
            // offset parts, so it starts where the original ends; in the example it moves 1200
            // along Normal.
            Point p1 = newPillar.BasePoint + (normal1 + vector1 + yVector1);
            newPillar.BasePoint = p1;
            newPillar.OffsetOfWidth = widthOffset2;
            newPillar.OffsetOfHeight = heightOffset2;
            newPillar.Depth = depth2;
            #endregion
            #region Setting Of Automatic Range Of Change
            newPillar.AddAutoEnvelopeTargets(idsTarget);
            newPillar.AddAutoEnvelopeTargeted(idsTargeted);
            #endregion
            #region Setting of Measurement Lin
            newPillar.UpdateMeasureLinkItems(entity.UpdateMeasureLinkItems(measure));
            #endregion
            #region Setting Of Route Information Comment And Linkag
            // Both center lines are rebuilt from the updated BasePoint, Normal and Depth before
            // route comments are relinked.
            Point s2 = newPillar.BasePoint;
            Point e2 = newPillar.BasePoint + newPillar.Normal * newPillar.Depth;
            Line newCenterLine = new Line(s2, e2);
            Point s1 = entity.BasePoint;
            Point e1 = entity.BasePoint + entity.Normal * entity.Depth;
            Line oldCenterLine = new Line(s1, e1);
            this.ResetRouteInfomation(entity, newPillar, oldCenterLine, newCenterLine);
            #endregion
            GC.KeepAlive(this);
            return newPillar;
        }
        /// <summary>
        /// It resets the linking of the route information comment.
        /// / 経路情報コメントの結合を再設定します。
        /// </summary>
        /// <param name="entity">It is the object before entity division. / エンティティ分割前のオブジェクト。 <c>null</c> が設定されません。</param>
        /// <param name="newEntity">It is the division objec. / 分割後オブジェクト。 <c>null</c> が設定されません。</param>
        /// <param name="arc1">The base of Arc area of entity.</param>
        /// <param name="arc2">The after devision of Arc area of entity.</param>
        private void ResetRouteInfomation(DbEntity entity, DbEntity newEntity, Arc arc1, Arc arc2)
        {
            List<UInt32> list = entity.GetLinkedList();
            // Entities with no linked list return at once and no comments change.
            if (list == null || list.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            foreach (UInt32 id in list)
            {
                // Only linked route information comments are processed; other linked entities are
                // left alone.
                RouteInfomationText route = this.FindEntity(id) as RouteInfomationText;
                if (route == null) continue;
                //Check link
                Point basePoint = route.BasePoint;
                // A comment moves to the new piece when its base point lies outside the original
                // arc's angle range and is either inside the new arc's range or nearer the new
                // arc's S and E points than the old arc's. Otherwise it stays with the original.
                if (!arc1.IsInAngleRange(arc1.GetAngle(basePoint)) &&
                    (arc2.IsInAngleRange(arc2.GetAngle(basePoint)) ||
                    System.Math.Min(arc1.S.Distance(basePoint), arc1.E.Distance(basePoint)) >
                    System.Math.Min(arc2.S.Distance(basePoint), arc2.E.Distance(basePoint))))
                {
                    //Resetting link
                    route.ReplaceLinkID(entity, newEntity);
                    // After the link ID is replaced, the link point is refreshed against the new
                    // piece; comments that stay have their link point refreshed against the
                    // original instead.
                    Point point = route.BasePoint;
                    route.UpdateLinkPoint(newEntity, point);
                }
                else
                {
                    Point point = route.BasePoint;
                    route.UpdateLinkPoint(entity, point);
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// It resets the linking of the route information comment.
        /// / 経路情報コメントの結合を再設定します。
        /// </summary>
        /// <param name="entity">It is the object before entity division. / エンティティ分割前のオブジェクト。 <c>null</c> が設定されません。</param>
        /// <param name="newEntity">It is the division objec. / 分割後オブジェクト。 <c>null</c> が設定されません。</param>
        /// <param name="line1">The base of area of entity.</param>
        /// <param name="line2">The after devision of area of entity.</param>
        private void ResetRouteInfomation(DbEntity entity, DbEntity newEntity, Line line1, Line line2)
        {
            List<UInt32> list = entity.GetLinkedList();
            if (list == null || list.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            double ip;
            double ip2;
            foreach (UInt32 id in list)
            {
                RouteInfomationText route = this.FindEntity(id) as RouteInfomationText;
                if (route == null) continue;
                //Check link
                Point basePoint = route.BasePoint;
                // Unlike the XY projection used for picking, these parameters come from
                // GetProjectInterpolater; values between 0 and 1 mean the base point projects
                // inside that piece.
                ip = line1.GetProjectInterpolater(basePoint);
                ip2 = line2.GetProjectInterpolater(basePoint);
                // Example: if the original is now the rear piece and a comment projects past its
                // forward end, ip exceeds 1. If ip2 then falls between 0 and 1, or the comment is
                // nearer the copy's S and E points, the comment is relinked to the copy.
                if ((ip < 0.0 || ip > 1.0) &&
                    ((ip2 >= 0.0 && ip2 <= 1.0) ||
                    System.Math.Min(line1.S.Distance(basePoint), line1.E.Distance(basePoint)) >
                    System.Math.Min(line2.S.Distance(basePoint), line2.E.Distance(basePoint))))
                {
                    //Resetting link
                    route.ReplaceLinkID(entity, newEntity);
                    Point point = route.BasePoint;
                    route.UpdateLinkPoint(newEntity, point);
                }
                else
                {
                    Point point = route.BasePoint;
                    route.UpdateLinkPoint(entity, point);
                }
            }
            GC.KeepAlive(this);
        }
        #endregion 図形の分割処理

        #region オペレーションメッセージの設定
        /// <summary>
        /// It sets the operation message for every status.
        /// / ステータス毎の操作メッセージを設定します。
        /// </summary>
        private void SetOperationMessage()
        {
            // The prompt depends only on the active selector: entity selection asks for objects,
            // and anything else asks for the division position.
            if (this.SelectItem == this.selectEntity)
            {
                this.OperationMessage = "Select the beam, wall, or column to divide";
            }
            else
            {
                this.OperationMessage = "Specify position to divide";
            }
        }
        #endregion オペレーションメッセージの設定
    }
}
