/*
 * Implements a range edit command. The user picks two diagonal corners of a rectangle, and the
 * drawing entities that lie in it or cross it are either erased at once or, in Copy and Move mode,
 * copied to a destination given by a base point and a target point. selectPoint collects the two
 * corners and moveSelectPoint collects the base point and the destination; SelectItem says which
 * of the two is active. OnMovePoint shows a preview through OnEditRange after cancelling the
 * previous uncommitted preview, and OnSelectChangedPoint commits with FlushUpdateEntities. The
 * entities found in the range are cached in intersectsDbEntities and containsDbEntities between
 * previews, and setting both to null forces a fresh search. The context form rotation control sets
 * planeMatrix and replays the preview through RepeatTemp.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Shading;  
using ValleLia.Tools;
using EntityCategoryType = ValleLia.Tools.EntityInfo.CategoryTypes;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// 範囲編集コマンドクラス。
    /// </summary>
    public class EditRange : Reproduce
    {
        /// <summary>
        /// 最初の位置参照点選択アイテム。
        /// </summary>
        private SelectPoint selectPoint;
        /// <summary>
        /// 二つ目の位置参照点選択アイテム。
        /// </summary>
        private SelectPoint moveSelectPoint;
        /// <summary>
        /// 矩形用のラバーバンドアイテム。
        /// </summary>
        private RubberOfPrimitive rubberItem;
        /// <summary>
        /// 範囲表示用の長方形。
        /// </summary>
        private Primitives.Rectangle rubberRectangle;
        /// <summary>
        /// コマンドパネル。
        /// </summary>
        private EditRangePanel panel;
        /// <summary>
        /// 実行モード。
        /// </summary>
        private Entities.DeleteRangeArg.MovementMode mode;
        /// <summary>
        /// ポインタ移動時ベクトル座標単位ピッチ設定文字列。
        /// </summary>
        private string vectorPitch;
        /// <summary>
        /// ポインタ移動時矩形サイズ単位ピッチ設定文字列。
        /// </summary>
        private string rectPitch;
        /// <summary>
        /// コンテキストフォーム用のパネル。
        /// </summary>
        private ContextPanel contextPanel;
        /// <summary>
        /// コンテキストフォーム用の設定部品。
        /// </summary>
        private SpotPartsRotateControl contextControl;
        /// <summary>
        /// 平面移動用の行列。
        /// </summary>
        private ValleLia.Math.Matrix planeMatrix;
        /// <summary>
        /// ロックボタンの状態。
        /// </summary>
        private bool textLock;
        /// <summary>
        /// 範囲と交差する図面要素を格納する辞書。
        /// </summary>
        private DbEntities intersectsDbEntities;
        /// <summary>
        /// 範囲内外の図面要素を格納する辞書。
        /// </summary>
        private DbEntities containsDbEntities;
        /// <summary>
        /// コンテキストフォーム用の法線ベクトル。
        /// </summary>
        private Math.Point onNormal;
        /// <summary>
        /// コンテキストフォーム用の方向ベクトル。
        /// </summary>
        private Math.Point onVector;
        /// <summary>
        /// 複製時の置換情報。
        /// </summary>
        private ReplacedInformation info;

        /// <summary>
        /// 処理対象の図面要素かを取得する。
        /// </summary>
        /// <param name="dbEntity">取得対象の図面要素オブジェクト。</param>
        /// <param name="drawingSurface">表示面オブジェクト。</param>
        /// <returns>範囲編集の対象の場合は真を返す。
        /// それ以外の場合は偽を返す。</returns>
        protected override bool IsTargetEntity(DbEntity dbEntity,
            IDrawingSurface drawingSurface)
        {
            // Starts at false, so a null entity or one that fails the search checks below is never
            // a target.
            bool ret = false;
            if(dbEntity != null)
            {
                // An entity must be searchable, not flagged NotSearch and selectable on the
                // surface before the category filters are even consulted.
                if( dbEntity.IsStatusSearch && 
                    !dbEntity.NotSearch &&
                    dbEntity.CanSelectAll(drawingSurface))
                {
                    // The entity is accepted first, and then the category cases may reject it
                    // according to the panel checkboxes. ConcreteSlabOpening, Symbol and any
                    // unlisted category keep true whatever the checkboxes say.
                    ret = true;
                    switch (dbEntity.TargetEntityCategoryType)
                    {
                        case EntityCategoryType.DrawingEntity:
                            // Text passes whatever the checkbox state. Other drawing entities
                            // follow the facility checkbox, so a plain line is dropped while
                            // EditFacility is off.
                            if(!(dbEntity is Text) && !panel.EditFacility) ret = false;
                            break;
                        case EntityCategoryType.Interim:
                            if(!panel.EditInterimLine) ret = false;
                            break;
                        case EntityCategoryType.ConcreteSlabOpening:
                            break;
                        case EntityCategoryType.WindowRailing:
                            // Window railings are split by kind: facility entities follow the
                            // facility checkbox, and all others follow the architecture checkbox.
                            if(dbEntity is Entities.Facility.FacilityEntity)
                            {
                                if (!panel.EditFacility) ret = false;
                            }
                            else
                            {
                                if (!panel.EditArchitecture) ret = false;
                            }
                            break;
                        case EntityCategoryType.Symbol:
                            break;
                        case EntityCategoryType.BeamPenetration:
                            // A BeamPenetrationArea counts as architecture, and any other beam
                            // penetration entity counts as facility.
                            if(dbEntity is Entities.Architecture.BeamPenetrationArea)
                            {
                                if (!panel.EditArchitecture) ret = false;
                            }
                            else
                            {
                                if (!panel.EditFacility) ret = false;
                            }
                            break;
                        case EntityCategoryType.Parts:
                            // Parts that are facility symbols are always kept. Every other part is
                            // dropped while EditFacility is off.
                            if (!(dbEntity is Entities.Facility.Symbol))
                            {
                                ret = panel.EditFacility ? ret : false;
                            }
                            break;
                        // These five categories fall through to the same test and are governed
                        // only by the facility checkbox.
                        case EntityCategoryType.KariSymbol:
                        case EntityCategoryType.Equipment:
                        case EntityCategoryType.Pipe:
                        case EntityCategoryType.Duct:
                        case EntityCategoryType.Electric:
                            if(!panel.EditFacility) ret = false;
                            break;
                        default:
                            break;
                    }
                }
            }

            // GC.KeepAlive keeps this instance reachable until this point, and the same call ends
            // most methods here.
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 干渉物を分離する図面要素を取得する。
        /// </summary>
        /// <returns>干渉物を分離する場合は真を返す。
        /// それ以外の場合は偽を返す。</returns>
        protected override bool IsReplacedInformationToInterference()
        {
            // Gives true only in Move mode, so Copy and Erase report that no interference
            // separation is wanted.
            return mode == DeleteRangeArg.MovementMode.Move;
        }

        /// <summary>
        /// Shows the message of the current step: the two corners of the range, then (for copy,
        /// move and revise) the base point and the destination.
        /// </summary>
        private void SetOperationMessage()
        {
            // SelectItem tells the stage apart: selectPoint is active while the range corners are
            // gathered, and moveSelectPoint is active afterwards.
            if (SelectItem == selectPoint)
            {
                if (selectPoint.Count == 0)
                {
                    OperationMessage = "範囲の1点目を指定します。";
                }
                else
                {
                    OperationMessage = "範囲の対角の2点目を指定します。";
                }
            }
            else if (moveSelectPoint.Count == 0)
            {
                OperationMessage = "基準点を指定します。";
            }
            else if (mode == DeleteRangeArg.MovementMode.Copy)
            {
                OperationMessage = "複写先を指定します。";
            }
            else
            {
                OperationMessage = "移動先を指定します。";
            }
        }

        /// <summary>
        /// チェックボックスの使用可能/不可を設定する。
        /// </summary>
        /// <param name="enable">使用可能の場合は真。そうでない場合は偽。</param>
        void EnableRibbonCheckBoxs(bool enable)
        {
            // The three category checkboxes are switched together. They are disabled once a base
            // point is fixed, so the filters read by IsTargetEntity cannot change while the cached
            // entity sets are being reused.
            this.panel.EnableInterimLine = enable;
            this.panel.EnableArchitecture = enable;
            this.panel.EnableFacility = enable;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 範囲選択を開始前にコマンドの使用可能/不可を設定する。
        /// </summary>
        /// <param name="selectEntity">対象要素選択用オブジェクト。</param>
        /// <param name="status">コマンドのステータスオブジェクト。</param>
        public static void OnCommandStatus(SelectEntity selectEntity,
            CommandStatus status)
        {
            // The command is enabled only when nothing is preselected, which matches OnInitialize
            // refusing to start with a selection.
            status.Enabled = true;
            if (selectEntity.Count > 0)
                status.Enabled = false;
        }

        /// <summary>
        /// コマンドを初期化する。
        /// </summary>
        /// <param name="cmd">列挙型の要素名の配列。</param>
        /// <param name="args">引数の配列。</param>
        /// <param name="selectEntity">図面要素選択用オブジェクト。</param>
        /// <returns>コマンドを続行する場合は真を返す。
        /// コマンドを中止する場合は偽を返す。</returns>
        public override bool OnInitialize(string[] cmd, string[] args,
            SelectEntity selectEntity)
        {
            // An existing selection aborts initialization. Otherwise the selection is cleared
            // before the command builds its own pickers.
            if(selectEntity.Count > 0)
            {
                GC.KeepAlive(this);
                return false;
            }
            else
                selectEntity.Clear();

            // The mode defaults to Erase and only the last element of cmd can change it. For
            // example, {"EditRange","Move"} gives Move, any other last word keeps Erase, and an
            // empty array stays Erase because of the length guard.
            mode = DeleteRangeArg.MovementMode.Erase;
            int idx = cmd.Length;
            if (idx > 0 && cmd[idx - 1] == "Copy")
                mode = DeleteRangeArg.MovementMode.Copy;
            idx = cmd.Length;
            if (idx > 0 && cmd[idx - 1] == "Move")
                mode = DeleteRangeArg.MovementMode.Move;

            panel = new EditRangePanel();
            AddPanel(panel, 20);
            // The panel is initialized with true for Copy and Move and with false for Erase.
            this.panel.InitPanel(mode == DeleteRangeArg.MovementMode.Erase ? false : true);
            {
                // Both pickers revise on paper and ignore the viewport base angle. Only the corner
                // picker limits the angle pitch to "X,Y", and only the move picker shows the
                // unrevised rubber band.
                selectPoint = new SelectPoint();
                selectPoint.ViewportReviseOnPaper = true;
                selectPoint.NotUseViewportReviseBaseAngle = true;
                selectPoint.Panel.AnglePitch = "X,Y";
                moveSelectPoint = new SelectPoint();
                moveSelectPoint.ViewportReviseOnPaper = true;
                moveSelectPoint.NotUseViewportReviseBaseAngle = true;
                moveSelectPoint.ShowNoReviseRubber = true;
                rubberItem = new RubberOfPrimitive();
                var rubberColor = Application.SystemColors.Rubber;
                rubberItem.SetFixColor(rubberColor);

                // The preview rectangle is given the Z normal and the X direction, so it stays
                // axis-aligned in paper space. This matches OnMovePoint, which converts the
                // corners to paper coordinates before sizing it.
                rubberRectangle = new Primitives.Rectangle();
                rubberRectangle.PenColor = 7;
                rubberRectangle.PenWidth = 1;
                rubberRectangle.PenPattern = 4;
                Math.Point NONE = ValleLia.Math.Point.ZVector;
                rubberRectangle.Shape.Normal = NONE;
                Math.Point NON = ValleLia.Math.Point.XVector;
                rubberRectangle.Shape.Vector = NON;
                rubberItem.Add(rubberRectangle);
                AddRubberItem(rubberItem);
            }

            // An identity matrix means the copies are not rotated until the context rotation
            // control supplies a matrix.
            planeMatrix = Math.Matrix.Identity;
            textLock = false;

            return true;
        }

        /// <summary>
        /// コマンドを開始準備する前の最初に呼ばれる。
        /// </summary>
        public override void OnStart()
        {
            // 最初にポイント入力により参照点を選択させる。
            SelectItem = selectPoint;
            // The message depends on SelectItem, so it is set only after the active picker has
            // been chosen.
            SetOperationMessage();

            EnableRibbonCheckBoxs(true);
        }

        /// <summary>
        /// コマンドが再初期化される前に呼ばれる。
        /// </summary>
        public override void OnEnd()
        {
            // Clears the rubber band items, so the range rectangle preview does not remain after
            // the command ends.
            rubberItem.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Enterが入力された場合の処理を行う。
        /// </summary>
        public override void OnEnter()
        {
            // Enter ends the command only before the first corner is picked. At every later stage
            // it does nothing, and OnEnterStatus applies the same condition.
            if(SelectItem == selectPoint && selectPoint.Count == 0)
            {
                CommandEnd();
            }
        }

        /// <summary>
        /// メニュー用のステータスを更新する際に呼ばれる。
        /// </summary>
        /// <param name="status">ステータスオブジェクト。</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = SelectItem == selectPoint && selectPoint.Count == 0;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Backspaceが入力された場合の処理を行う。
        /// </summary>
        public override void OnBack()
        {
            // At the corner stage, Backspace acts here only when no corner is picked yet. It
            // resets the rotation, hides the rubber band and drops the pending preview.
            if (SelectItem == selectPoint)
            {
                if (selectPoint.Count == 0)
                {
                    planeMatrix = Math.Matrix.Identity;
                    rubberItem.Visible = false;
                    // 実行ボタンをしていない場合、中途の進捗は中止する
                    CancelUpdateEntities();

                    // If edits have already been flushed during this command, Backspace calls
                    // Undo. Otherwise it ends the command.
                    if (FlushCount > 0)
                        Undo();
                    else
                        CommandEnd();
                }
            }
            else
            {
                // At the move stage with no base point yet, control returns to the corner picker,
                // the message is refreshed, and selectPoint is asked to step back.
                if (moveSelectPoint.Count == 0)
                {
                    SelectItem = selectPoint;
                    SetOperationMessage();
                    selectPoint.Back();
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// メニュー用のステータスを更新する際に呼ばれる。
        /// </summary>
        /// <param name="status">ステータスオブジェクト。</param>
        public override void OnBackStatus(CommandStatus status)
        {
            // Backspace is always offered, whatever the stage.
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 再作図と再作図の前処理を行う。
        /// </summary>
        /// <param name="tempItem">参照点情報。</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // Each pointer move first cancels the previous uncommitted preview, so previews do not
            // pile up. The pointer normal and vector are stored for the context form rotation
            // control.
            CancelUpdateEntities();
            onNormal = tempItem.Normal;
            onVector = tempItem.Vector;

            if (SelectItem == selectPoint)
            {
                if (selectPoint.Count == 1)
                {
                    // With the "範囲削除" debug flag on, the edit itself is previewed while the second
                    // corner is dragged, with no destination.
                    if (Application.Debug && Application.get_Debug("範囲削除"))
                    {
                        OnEditRange(selectPoint[0], tempItem, null, null);
                    }

                    // The rectangle is derived from the two corners. For example, corners (0,0)
                    // and (10,4) give center (5,2), width 10 and height 4.
                    Math.Point startPoint = selectPoint[0].Point;
                    Math.Point endPoint = tempItem.Point;

                    // ビューポートと用紙の関係上、ここで用紙に変換する。
                    ValleLia.Drawing.Viewport viewport = tempItem.Viewport;
                    // The corners are converted to paper coordinates when a viewport is present.
                    // Without a viewport they are used as they are.
                    if (viewport != null)
                    {
                        startPoint = viewport.PointToPaper(startPoint);
                        endPoint = tempItem.Viewport.PointToPaper(endPoint);
                    }

                    Math.Point halfPoint = (startPoint + endPoint) * 0.5;

                    rubberRectangle.Shape.Center = halfPoint;
                    rubberRectangle.Shape.Width = System.Math.Abs(startPoint.X - endPoint.X);
                    rubberRectangle.Shape.Height = System.Math.Abs(startPoint.Y - endPoint.Y);
                    rubberItem.LayoutID = tempItem.Layout.ID;
                    rubberItem.Visible = true;
                }
            }
            else
            {
                if (moveSelectPoint.Count == 1)
                {
                    // InterferencePanel.StopSetList is held true only for the duration of the
                    // preview call and is reset right after it.
                    InterferencePanel.StopSetList = true;
                    var moveitem = moveSelectPoint;
                    var item1 = selectPoint;
                    var item2 = selectPoint;
                    // item1 and item2 both refer to selectPoint, so the call receives corner 0,
                    // corner 1, the fixed base point and the current pointer as the destination.
                    OnEditRange(item2[0], item1[1], moveitem[0], tempItem);
                    InterferencePanel.StopSetList = false;
                }
            }

            Invalidate();
        }

        /// <summary>
        /// ポインタがビューポート間を移動する前の処理。
        /// </summary>
        public override void OnLeavePoint()
        {
            // Any pending preview is discarded when the pointer leaves a viewport.
            CancelUpdateEntities();
        }

        /// <summary>
        /// 選択項目がポイント座標で変更された際の処理。
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // The pending preview is cancelled before every committed point, so only the edit made
            // below for this point can be flushed.
            CancelUpdateEntities();

            if (SelectItem == selectPoint)
            {
                if (selectPoint.Count == 0)
                {
                    // With no corner picked, the rotation, the rubber band and the picker base
                    // point are all reset.
                    planeMatrix = Math.Matrix.Identity;
                    rubberItem.Visible = false;
                    selectPoint.SetBasePoint();
                }
                else if (selectPoint.Count == 1)
                {
                    // After the first corner the caches are cleared, so the next OnEditRange
                    // searches the new range again instead of reusing entities from an earlier
                    // range.
                    intersectsDbEntities = null;
                    containsDbEntities = null;
                    selectPoint.SetBasePoint(selectPoint[0].Point);
                }
                else if(selectPoint.Count >= 2)
                {
                    // Erase commits at once on the second corner: it edits, flushes, then clears
                    // the picker and the caches, so the next range can be picked without
                    // restarting the command.
                    if (mode == DeleteRangeArg.MovementMode.Erase)
                    {
                        OnEditRange(selectPoint[0], selectPoint[1], null, null);

                        // パネルを初期化して、選択を解除する。
                        selectPoint.Clear();
                        selectPoint.SetBasePoint();
                        FlushUpdateEntities();

                        intersectsDbEntities = null;
                        containsDbEntities = null;
                        rubberItem.Visible = false;
                    }
                    else
                    {
                        // Copy and Move hand over to the base point picker instead. The range
                        // corners stay in selectPoint for the later OnEditRange calls.
                        SelectItem = moveSelectPoint;
                    }
                }
            }
            else
            {
                // When the base point is removed, the checkboxes are enabled again and the
                // rotation is reset.
                if (moveSelectPoint.Count == 0)
                {
                    moveSelectPoint.SetBasePoint();
                    EnableRibbonCheckBoxs(true);
                    planeMatrix = Math.Matrix.Identity;
                }
                else if (moveSelectPoint.Count == 1)
                {
                    // Once the base point is fixed, the caches are cleared so that the first
                    // destination preview searches with the final checkbox state. The checkboxes
                    // are then locked so the cached sets stay consistent with the filter.
                    moveSelectPoint.SetBasePoint(moveSelectPoint[0].Point);
                    intersectsDbEntities = null;
                    containsDbEntities = null;
                    EnableRibbonCheckBoxs(false);
                }
                else if (moveSelectPoint.Count >= 2)
                {
                    // The destination commits the edit with both corners and both move points. All
                    // state is then returned to range picking, ready for the next range.
                    OnEditRange(selectPoint[0], selectPoint[1], moveSelectPoint[0], moveSelectPoint[1]);

                    FlushUpdateEntities();

                    // パネルを初期化して、選択を解除する。
                    selectPoint.Clear();
                    selectPoint.SetBasePoint();
                    moveSelectPoint.Clear();
                    moveSelectPoint.SetBasePoint();

                    intersectsDbEntities = null;
                    containsDbEntities = null;
                    rubberItem.Visible = false;
                    planeMatrix = Math.Matrix.Identity;
                    SelectItem = selectPoint;
                    EnableRibbonCheckBoxs(true);
                }
            }

            SetOperationMessage();
            Invalidate();
        }

        /// <summary>
        /// スポイトした線に合わせて複製要素を回転する。
        /// </summary>
        /// <param name="key">スポイトのキー文字列。</param>
        /// <param name="item">選択線情報。</param>
        public override void OnSpuitedLine(string key, SelectedLine item)
        {
            // Collects every cached intersecting and contained entity that is an Entity, and
            // returns early if there is none.
            List<ValleLia.Entities.Entity> entities = new List<Entity>();
            foreach (var entity in this.intersectsDbEntities.Values)
            {
                var entityObj = entity as Entity;
                if (entityObj != null)
                {
                    entities.Add(entityObj);
                }
            }

            foreach (var entity in this.containsDbEntities.Values)
            {
                var entityObj = entity as Entity;
                if (entityObj != null)
                {
                    entities.Add(entityObj);
                }
            }

            if (entities.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }


            // Picks the entity whose base point is nearest to the move base point, measured in XY
            // through the chosen matrix. For example, distances 5 then 3 leave the second entity
            // chosen.
            Entities.Entity basePointNext = entities[0];

            var position = this.moveSelectPoint.GetBasePoint();
            Math.Matrix matrix = new Math.Matrix();

            // When the viewport base plane normal on paper passes IsNearXY, the viewport transform
            // matrix is used. Otherwise a matrix is built from the base plane normal and vector.
            var normal = item.Viewport.BasePlaneNormalOnPaper;
            if (normal.IsNearXY())
            {
                matrix = item.Viewport.TransformMatrix;
            }
            else
            {
                var vector = item.Viewport.BasePlaneVector;
                matrix = Math.Matrix.ToPlane(item.Viewport.BasePlaneNormal, vector);
            }

            var nowPosition = basePointNext.BasePoint;
            var range = position.DistanceXY(nowPosition, matrix);
            if (entities.Count > 1)
            {
                for (int i = 1; i < entities.Count; i++)
                {
                    var nextPosition = entities[i].BasePoint;
                    var distance = position.DistanceXY(nextPosition, matrix);
                    if (distance < range)
                    {
                        basePointNext = entities[i];
                        range = distance;
                    }
                }
            }
            var line = item.Line;
            var viewport = item.Viewport;
            var info = this.info;
            var newEntities = this.newEntities;
            // info maps the chosen original ID to its copy in newEntities. The rotation angle that
            // aligns that copy with the picked line comes from the base class, and an angle of
            // zero leaves everything unchanged.
            var angle = base.GetRotateAngleWithEntityToLine(newEntities[info.GetNewID(basePointNext.ID)], line, viewport);
            if (angle == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // A Z rotation by the angle is multiplied into the control matrix. ContextControlClick
            // then adopts it as planeMatrix and replays the preview.
            this.contextControl.MultipleMatrix(Math.Matrix.RotationZ(angle));

            this.ContextControlClick(this, null);
        }

        /// <summary>
        /// スポイトを終了させた場合の処理を行う。
        /// </summary>
        /// <param name="key">スポイトのキー文字列。</param>
        public override void OnCancelSpuitLine(string key)
        {
        }

        /// <summary>
        /// オプション画面用の設定を行う。
        /// </summary>
        /// <param name="contextForm">オプション画面オブジェクト。</param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context form always gets a copy of the range panel initialized from the main
            // panel. The rotation control is added only when moveSelectPoint[0] is not null.
            this.contextPanel = new ContextPanel();
            var context = new EditRangePanel();
            context.InitContextPanel(panel);
            this.contextPanel.AddControl(context);

            if (moveSelectPoint[0] != null)
            {
                // IsContextAxis supplies the third constructor argument, which is false whenever
                // an electric wire is among the cached entities.
                this.contextControl = new SpotPartsRotateControlAxis(false, true, IsContextAxis());
                this.contextControl.SetMatrix(this.onVector, this.onNormal, this.planeMatrix);
                this.contextControl.ButtonClickEvent += this.ContextControlClick;
                this.contextControl.textLockCheckedChangedEvent += this.ContextCheckBoxChecked;
                this.contextControl.ButtonRotateByLineClickEvent += this.ContextRotateByLineClick;
                this.contextPanel.AddControl(this.contextControl);
            }

            contextForm.Panel = this.contextPanel;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 範囲を編集する。
        /// </summary>
        /// <param name="item1">範囲の起点。</param>
        /// <param name="item2">範囲の終点。</param>
        /// <param name="item3">移動又は複製の起点。</param>
        /// <param name="item4">移動又は複製の終点。</param>
        void OnEditRange(SelectedPoint item1, SelectedPoint item2, 
            SelectedPoint item3, SelectedPoint item4)
        {
            // Nothing happens unless both range corners are given.
            if (item1 != null && item2 != null)
            {
                Math.Point delta = new Math.Point(0, 0, 0);
                // The move offset is the destination minus the base point. For example, base (2,2)
                // and destination (5,6) give (3,4). A zero offset returns before any entity is
                // touched.
                if (item3 != null && item4 != null)
                {
                    delta = (item4.Point - item3.Point);
                    if(delta.IsEmpty())
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                }
                else
                {
                    // 移動先が無い場合は範囲内の図面要素を取得し直す
                    intersectsDbEntities = null;
                    containsDbEntities = null;
                }

                DeleteRangeArg arg = new Entities.DeleteRangeArg();
                arg.Mode = mode;
                arg.DrawingSurface = item2.Viewport;
                // The range center is the midpoint of the two corners in their own coordinates,
                // not in paper coordinates.
                Math.Point center = (item1.Point + item2.Point) * 0.5;
                arg.SelectRange.Center = center;
                // The inside or outside choice from the panel applies only to Erase. Copy and Move
                // always work on the inside.
                arg.IsSelectInside = panel.EditInside;
                if (mode != DeleteRangeArg.MovementMode.Erase)
                    arg.IsSelectInside = true;

                var viewport = item2.Viewport;
                if (viewport == null)
                {
                    // Without a viewport the range is axis-aligned, with scale 1 and width and
                    // height taken from the X and Y differences.
                    arg.SelectRange.Height = System.Math.Abs(item1.Point.Y - item2.Point.Y);
                    arg.SelectRange.Width = System.Math.Abs(item1.Point.X - item2.Point.X);
                    Math.Point vector = Math.Point.XVector;
                    arg.SelectRange.Vector = vector;
                    Math.Point normal = Math.Point.ZVector;
                    arg.SelectRange.Normal = normal;
                    arg.Scale = 1;
                }
                else
                {
                    // With a viewport, the height and width are plane distances between the
                    // corners along the viewport Y vector and direction vector, so the range
                    // follows the viewport orientation and scale.
                    var yvector = viewport.YVector;
                    arg.SelectRange.Height = Math.Plane.GetDistance(item1.Point, yvector, item2.Point);
                    var xvector = item2.Viewport.Vector;
                    arg.SelectRange.Width = Math.Plane.GetDistance(item1.Point, xvector, item2.Point);
                    var vector = item2.Viewport.Vector;
                    arg.SelectRange.Vector = vector;
                    var normal = item2.Viewport.Normal;
                    arg.SelectRange.Normal = normal;
                    arg.Scale = item2.Viewport.Scale;
                }

                if(arg.IsSelectInside)
                {
                    // The range shrinks by 0.001 for inside selection and grows by 0.001 for
                    // outside selection before its corners are read. For example, an inside width
                    // of 10 becomes 9.999.
                    arg.SelectRange.Height -= 0.001;
                    arg.SelectRange.Width -= 0.001;
                }
                else
                {
                    arg.SelectRange.Height += 0.001;
                    arg.SelectRange.Width += 0.001;
                }

                // Edges 0 and 2 of the adjusted range are used as the start and end of the entity
                // search.
                var startPoint = arg.SelectRange.get_Edge(0);
                var endPoint = arg.SelectRange.get_Edge(2);

                // Searching happens only when both caches are null, so repeated destination
                // previews reuse one search result.
                if(intersectsDbEntities == null && containsDbEntities == null)
                {
                    intersectsDbEntities = new DbEntities();
                    containsDbEntities = new DbEntities();

                    // Include is used for inside selection and Exclude for outside selection.
                    Math.Rectangle.ContainsRes contains = ValleLia.Math.Rectangle.ContainsRes.Include;
                    if (!arg.IsSelectInside)
                        contains = ValleLia.Math.Rectangle.ContainsRes.Exclude;

                    var viewport2 = item2.Viewport;
                    if (viewport2 != null)
                    {
                        this.FindRangeEntities(viewport2,
                            startPoint, endPoint, contains, ref intersectsDbEntities, ref containsDbEntities);
                    }
                    else
                    {
                        this.FindRangeEntities(item2.Layout,
                            startPoint, endPoint, contains, ref intersectsDbEntities, ref containsDbEntities);
                    }

                    // For Erase, a module counts as outside when any drawn member is missing from
                    // the contained set. Its contained members are then kept out of the removal
                    // set. For example, if member A of module 7 is contained but member B is not,
                    // A is not removed.
                    if (mode == DeleteRangeArg.MovementMode.Erase)
                    {
                        var moduleIDs = new UInt32Collection();

                        var viewport1 = item2.Viewport;
                        IDrawingSurface surface;
                        if (viewport1 != null)
                            surface = viewport1;
                        else
                            surface = item2.Layout;

                        foreach (var entity in this.Entities)
                        {
                            // モジュール要素で範囲内(包含含む)外の要素のモジュールID取得
                            if (entity.IsModule && !containsDbEntities.Contains(entity.ID) &&
                                !moduleIDs.Contains(entity.ModuleID) &&
                                entity.IsDraw(surface))
                            {
                                moduleIDs.Add(entity.ModuleID);
                            }
                        }

                        DbEntities removeEntities = new DbEntities();
                        foreach (DbEntity entity in containsDbEntities)
                        {
                            if (entity.IsModule && moduleIDs.Contains(entity.ModuleID))
                                continue;


                            removeEntities.Add(entity);
                        }

                        this.intersectsDbEntities = this.intersectsDbEntities.ExcludeModule(false);
                        this.containsDbEntities = removeEntities;
                    }

                    // For every module member in either set, the module entry from the database
                    // dictionary is added to the contained set, and the intersecting set is then
                    // passed through ExcludeModule.
                    var moduleDictionary = this.Database.GetModuleDictionary();
                    DbEntities andAddContainsDbEntities = new DbEntities();
                    foreach (DbEntity entity in containsDbEntities)
                    {
                        if (entity.IsModule && !andAddContainsDbEntities.Contains(entity.ID))
                        {
                            andAddContainsDbEntities.Add(moduleDictionary[entity.ModuleID]);
                        }
                    }

                    foreach (DbEntity entity in intersectsDbEntities)
                    {
                        if (entity.IsModule && !andAddContainsDbEntities.Contains(entity.ID))
                        {
                            andAddContainsDbEntities.Add(moduleDictionary[entity.ModuleID]);
                        }
                    }

                    this.intersectsDbEntities = this.intersectsDbEntities.ExcludeModule(false);
                    containsDbEntities.Add(andAddContainsDbEntities);

                    // viewportID stays 0 when there is no viewport, and this value is passed to
                    // GetDoubleEntities.
                    uint viewportID = 0;
                    var viewportx = item2.Viewport;
                    if (viewportx != null)
                    {
                        viewportID = viewportx.ID;
                    }

                    // AddNotchでグループ化また配線ルート編集削除の場合:親子関係の整理
                    // 配線ルート及びAddNotchで登録された配線ルート+区間設定も単線伸縮する必要があるので、
                    // 両方辞書に入っている場合は交差と分離の辞書の中間要素から交差を削除する
                    this.intersectsDbEntities = this.GetDoubleEntities(intersectsDbEntities, viewportID);
                    this.containsDbEntities = this.GetDoubleEntities(containsDbEntities, viewportID);
                }

                // The removal list gathers each intersecting entity that implements IDeleteRange
                // and reports Target after DeleteRange, plus all contained entities. InitArg
                // resets the argument before each entity.
                DbEntities removeEntities2 = new DbEntities();
                if (intersectsDbEntities != null && intersectsDbEntities.Count > 0)
                {
                    foreach (var entity in intersectsDbEntities.Values)
                    {
                        var entityObj = entity as Entities.IDeleteRange;
                        if (entityObj != null)
                        {
                            arg.InitArg();
                            entityObj.DeleteRange(arg);
                            if (arg.Target)
                                removeEntities2.Add(entity);
                        }
                    }
                }

                if (containsDbEntities != null && containsDbEntities.Count > 0)
                {
                    removeEntities2.Add(containsDbEntities);
                }

                if (mode != DeleteRangeArg.MovementMode.Erase)
                {
                    // 複製
                    var copyViewport = item2.Viewport;
                    // The gathered entities are copied into newEntities with info filled in,
                    // shifted by the offset and revised by status, then rotated about the
                    // destination.
                    DoCopy(removeEntities2, item2.Point, item2.Layout, copyViewport, copyViewport, ref info);
                    // The range center is shifted by the same offset as the copies, so the revise
                    // pass below clips the copies against the moved range.
                    ReproduceEntities(newEntities, delta, item2.Viewport);
                    arg.SelectRange.Center += delta;
                    ReviceEntitiesByStatus(this.newEntities);
                    this.RotateMatrixEntities(this.newEntities, item4);
                    // The range is moved to the origin, rotated by planeMatrix and moved back, so
                    // it pivots on the destination. For example, with destination (5,6) it is
                    // shifted by (-5,-6), rotated, then shifted by (5,6).
                    var starts = -item4.Point;
                    arg.SelectRange.Move(starts);
                    arg.SelectRange.Rotate(planeMatrix);
                    arg.SelectRange.Move(item4.Point);

                    // Copy empties the removal list so the originals survive. Move keeps the list,
                    // so the originals are deleted.
                    if (mode == DeleteRangeArg.MovementMode.Copy)
                    {
                        removeEntities2 = new DbEntities();
                    }

                    // In Revise mode each copy implementing IDeleteRange is tested against the
                    // moved range, and copies reporting Target are added to the removal list.
                    arg.Mode = DeleteRangeArg.MovementMode.Revise;
                    foreach (var entity in newEntities.Values)
                    {
                        var entityObj = entity as Entities.IDeleteRange;
                        if (entityObj != null)
                        {
                            arg.InitArg();
                            entityObj.DeleteRange(arg);
                            if (arg.Target)
                                removeEntities2.Add(entity);
                        }
                    }
                }

                // Every removal gathered above is passed to DeleteEntities in a single FlushOnly
                // call.
                DeleteEntities(removeEntities2, ValleLia.Entities.Facility.DeleteMode.FlushOnly);
            }

            GC.KeepAlive(this);
        }

        // 配線とか単線指定でグループ化や両端について編集削除してるポリラインとか
        // AddNotchで配線ルート+区間設定作ったの又は配線ルートの親子関係が入っていた場合の、
        // 子要素の削除(重複することによるAddNotchの結果が2重にずれるの防止)
        DbEntities GetDoubleEntities(DbEntities facilityEntities, uint viewportID)
        {
            // A null input gives an empty set.
            DbEntities ret = new DbEntities();
            if (facilityEntities == null)
                return ret;

            List<uint> remIDs = new List<uint>();
            foreach (var entity in facilityEntities.Values)
            {
                // Only the exact SingleLine type is expanded, not subclasses. Its single line IDs
                // for the viewport replace it with the entities found for them.
                if (entity.GetType() == typeof(SingleLine))
                {
                    var ids = ((SingleLine)(object)entity).GetSingleLineIDs(viewportID);
                    if (ids == null)
                        continue;

                    bool isAdd = false;
                    foreach (var id in ids)
                    {
                        if (!ret.Contains(id))
                        {
                            var idEntity = this.FindEntity(id);
                            if (idEntity != null)
                            {
                                remIDs.Add(id);
                                ret.Add(idEntity);
                                isAdd = true;
                            }
                        }
                        else
                            isAdd = true;
                    }

                    // The SingleLine itself is dropped once any of its IDs is present in the
                    // result. If GetSingleLineIDs returns null or none of the IDs resolves, the
                    // line is kept.
                    if (isAdd)
                        continue;
                }

                ret.Add(entity);
            }

            // 分離の場合はNotch削除っぽい数値になってるので交差になる配線ルート切替を行う
            if (remIDs != null && remIDs.Count > 0)
            {
                // When substitutes were added, each container of the result lists the notch IDs it
                // would remove, and any of those that are substitutes are taken out of the result.
                var dict = ValleLia.Entities.Facility.Container.GetContainerEntities(ret);

                // 残る数値変更をリストに格納
                List<uint> notchIDs = new List<uint>();
                foreach (var id in dict.Keys)
                {
                    var container = this.FindEntity(id) as ValleLia.Entities.Facility.Container;
                    if (container != null)
                        notchIDs.AddRange(container.GetRemoveNotchIDs(dict[id]));
                }
                // 交差から削除
                foreach (var id in notchIDs)
                {
                    if (remIDs.Contains(id))
                        ret.Remove(id);
                }
            }

            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// コンテキストフォーム上の平面移動回転操作部分のボタンクリックイベント。
        /// </summary>
        /// <param name="sender">コントロールオブジェクト。</param>
        /// <param name="e">イベントオブジェクト。</param>
        private void ContextControlClick(object sender, EventArgs e)
        {
            // Adopts the control matrix and lock state, then RepeatTemp replays the preview with
            // the new rotation.
            planeMatrix = this.contextControl.PlaneMatrix;
            textLock = this.contextControl.TextLock;
            RepeatTemp();
        }

        /// <summary>
        /// ロック状態に変更された際の処理。
        /// </summary>
        /// <param name="sender">ボタンオブジェクト。</param>
        /// <param name="e">イベントオブジェクト。</param>
        void ContextCheckBoxChecked(object sender, EventArgs e)
        {
            // Only the lock state changes here, and the preview is replayed with it.
            textLock = this.contextControl.TextLock;
            RepeatTemp();
        }

        /// <summary>
        /// 線で回転ボタンが押下された際の処理。
        /// </summary>
        /// <param name="sender">ボタンオブジェクト。</param>
        /// <param name="e">イベントオブジェクト。</param>
        void ContextRotateByLineClick(object sender, EventArgs e)
        {
            // Starts picking a line. The pick arrives in OnSpuitedLine, which rotates the copies
            // to match the line.
            StartSpuitLine("Command.EditRange.SpuitLine");
        }

        /// <summary>
        /// 図面要素全体を回転できるかを取得する。
        /// </summary>
        /// <returns>回転不可な場合は偽を返す。
        /// それ以外の場合は真を返す。</returns>
        bool IsContextAxis()
        {
            // An electric wire in either cache makes this false, and a false result is passed to
            // the rotation control constructor.
            if (intersectsDbEntities != null && intersectsDbEntities.Count > 0)
            {
                foreach (var entity in intersectsDbEntities.Values)
                {
                    if (entity is ElectricWire)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }

            }

            if (containsDbEntities != null && containsDbEntities.Count > 0)
            {
                foreach (var entity in containsDbEntities.Values)
                {
                    if (entity is ElectricWire)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
            }

            // With no wire in either set, including when the caches are null or empty, the result
            // is true.
            return true;
        }
    }
}
