/*
 * Lets the user drag the selected marker-shaped entities along one axis, showing a live preview of
 * the deformation and committing it when a position is picked. OnInitialize keeps only marker
 * shapes from the selection. It then parses the tracker arguments (parameter name, base point,
 * axis vector, layout and viewport IDs, optional base value, mode keyword and center point) and
 * builds a base-point tracker, an optional center/edge panel and the axis selector. On each
 * pointer move, OnMoveVectorOnAxis cancels the previous preview and calls Modify. Modify projects
 * the pointer displacement onto the axis through the original base point and passes a signed value
 * to every IModifyOnAxis entity. Clicking the tracker switches to point selection so the base
 * point can be moved, after which the axis selector resumes. The center/edge choice lives in a
 * static field shared by every instance and is written back in OnEnd only in some modes.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ValleLia.Commands.Common
{
    public class ModifyOnAxis : Command
    {
        /// <summary>
        /// Axis selector that reports the pointer position along the axis; SetAxis re-aims it
        /// whenever the base point or the center/edge choice changes.
        /// </summary>
        private SelectVectorOnAxis selectVectorOnAxis;
        /// <summary>
        /// Last preview item, kept so that toggling the sleeve checkbox can re-run the preview; it
        /// is null once the pointer has left the axis.
        /// </summary>
        private SelectedVectorOnAxis cmdTempVectorOnAxis;
        private SelectEntity selectEntity;
        private SelectPoint selectPoint;
        private Tracker basePointTracker;
        private DbEntities entities;
        private string name;
        /// <summary>
        /// Active base point: basePoint_Center or basePoint_Edge, or a point the user picked after
        /// clicking the tracker.
        /// </summary>
        private Point basePoint;
        /// <summary>
        /// Edge and center base points as they currently stand; OnCenterChanged swaps between them
        /// and stores a user-picked point into the side being left.
        /// </summary>
        private Point basePoint_Edge;
        private Point basePoint_Center;
        private Point vector;
        private ModifyOnAxisPanel panel;
        private ModifyOnAxisMeasurePanel measurePanel;
        /// <summary>
        /// Offset added to every selector value before projection; read from args[7] and zero when
        /// that argument is absent.
        /// </summary>
        private double baseValue;
        /// <summary>
        /// When false, the center/edge panel is not added and the context menu shows no center
        /// checkbox.
        /// </summary>
        private bool enableIsCenter;
        /// <summary>
        /// Whether OnEnd writes the center/edge choice back to StaticIsCenter; it stays true only
        /// when args[8] is absent, "Def", or empty.
        /// </summary>
        private bool backupBasePointIsCenter;
        /// <summary>
        /// True only when args[9] supplies a separate center point; without it, toggling
        /// center/edge does not move the base point.
        /// </summary>
        private bool canMiddleMode;
        /// <summary>
        /// Set in "StaticIsCenter" mode so the choice is still saved even though
        /// backupBasePointIsCenter is false.
        /// </summary>
        private bool isPrevCheckValue;
        private bool isModifyMeasureMode;
        /// <summary>
        /// Fixed reference points for Modify: the projection line always runs through these, not
        /// through a base point the user has since moved.
        /// </summary>
        private Point originalBasePoint_Edge;
        private Point originalBasePoint_Center;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ModifyOnAxis()
        {
            EnabledUpdateAutoEnvelope = true;
            EnabledUpdateAutoEnvelopeInEdit = true;
        }

        /// <summary>
        /// コマンドを開始します。
        /// </summary>
        /// <param name="selectEntity">選択したモデル図形</param>
        /// <param name="args">整数では的でコマンドを開始した図形要素から
        /// パラメータを渡された引数</param>
        /// <returns>パラメータが不正でコマンドが開始できないときはfalse</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // マーカー形状以外を候補からはずす
            UInt32Collection table = new UInt32Collection();
            // Non-marker entities are collected first and removed in one call after the loop, not
            // while Items is being enumerated.
            foreach (var item in selectEntity.Items)
            {
                IMarker marker = item.Entity as IMarker;
                if (marker == null ||
                    (marker != null && marker.IsMarkerShape == false))
                {
                    table.Add(item.Entity.ID);
                }
            }
            selectEntity.Remove(table);

            this.selectEntity = selectEntity;

            // The working set is taken after filtering, so a selection with no marker shapes makes
            // the command refuse to start.
            DbEntities entities = selectEntity.GetEntities();
            this.entities = entities;
            if (entities.Count <= 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            // args[1] == "TrackerInfo"
            // args[2] == name
            // args[3] == basePoint
            // args[4] == vector
            // args[5] == layoutID
            // args[6] == viewportID
            if (args.Length < 7)
            {
                return false;
            }

            // args[0] is not examined; args[1] must be the literal "TrackerInfo".
            if (args[1] != "TrackerInfo")
            {
                GC.KeepAlive(this);
                return false;
            }

            name = args[2];
            // Edge and center base points both start at args[3]; the center point is replaced only
            // if args[9] is present.
            Point pt = Point.Parse(args[3]);
            this.originalBasePoint_Edge = pt;
            this.basePoint_Edge = this.originalBasePoint_Edge;
            this.originalBasePoint_Center = this.basePoint_Edge;
            this.basePoint_Center = this.originalBasePoint_Center;
            this.canMiddleMode = false;	// default
            Point vector = Point.Parse(args[4]);
            this.vector = vector;

            // 基準値
            baseValue = 0;
            if (args.Length >= 8)
            {
                baseValue = StringConvert.ToDouble(args[7]);
            }

            uint layoutID = StringConvert.ToUInt32(args[5]);
            uint viewportID = StringConvert.ToUInt32(args[6]);
            Viewport viewport;
            // A viewport ID of 0 means no viewport, and the tracker gets null.
            if (viewportID != 0)
            {
                viewport = this.Viewports[viewportID];
            }
            else
            {
                viewport = null;
            }

            this.panel = new ModifyOnAxisPanel();

            // Defaults before the mode keyword: the center option is shown, the choice is saved on
            // end, and the initial state comes from StaticIsCenter.
            this.enableIsCenter = true;
            this.backupBasePointIsCenter = true;	// default
            this.panel.IsCenter = StaticIsCenter;

            if (args.Length >= 9)
            {
                if (args[8] == "Non")
                {
                    // "Non" hides the center option and forces the edge base point; the choice is
                    // not saved.
                    this.enableIsCenter = false;
                    this.backupBasePointIsCenter = false;
                    this.panel.IsCenter = false;
                }
                else if (args[8] == "True")
                {
                    // "True" and "False" force the initial choice without saving it on end.
                    this.backupBasePointIsCenter = false;
                    this.panel.IsCenter = true;
                }
                else if (args[8] == "False")
                {
                    this.backupBasePointIsCenter = false;
                    this.panel.IsCenter = false;
                }
                else if (args[8] == "StaticIsCenter")    // StaticIsCenterを使用
                {
                    // Reads the shared choice and, through isPrevCheckValue, writes it back on
                    // end.
                    this.backupBasePointIsCenter = false;
                    this.panel.IsCenter = StaticIsCenter;
                    this.isPrevCheckValue = true;
                }
                else if (args[8] == "Def")               // StaticIsCenterは使用しないがOFF保存する
                {
                }
                else if (args[8] == "Measure")           // 計測の変更
                {
                    // Measure mode hides the center option, forces the edge base point and adds
                    // the sleeve panel, whose checkbox re-runs the preview. It also drops measures
                    // linked to the tracker's measure from the working set.
                    this.isModifyMeasureMode = true;
                    this.enableIsCenter = false;
                    this.backupBasePointIsCenter = false;
                    this.panel.IsCenter = false;

                    this.measurePanel = new ModifyOnAxisMeasurePanel();
                    this.AddPanel(this.measurePanel, 20);
                    this.measurePanel.CheckedChanged += new EventHandler(this.OnSleeveExpandCheckedChanged);

                    DbEntity trackerEntity = selectEntity.TrackerParam.Entity;
                    this.entities = this.RemoveMeasureLinkedMeasure(this.entities, trackerEntity);
                }
                else if (args[8] == "RouteDivide")
                {
                    // 分割ルートで基点側、引出線側を個別に指定できる動作なってるが混乱するだけなので、
                    // パネルの文言変更のみ
                    this.panel.LabelText = "分割位置を追加する";
                }
                else if (args[8] == "DataLinkChart")
                {
                    // Strips images attached to data-link charts out of the working set before any
                    // preview runs.
                    RemoveImagesUnderDataLinkChart(this.entities);
                }
                else if (string.IsNullOrEmpty(args[8]) == false)  // 上記以外で文字列を指定した場合
                {
                    // Any other non-empty keyword starts at the center, does not save the choice,
                    // and relabels the checkbox.
                    this.backupBasePointIsCenter = false;
                    this.panel.IsCenter = true;
                    this.panel.LabelText = "選択した部分だけを変更する";
                }
            }

            if (args.Length >= 10)
            {
                // A center point in args[9] turns on middle mode, so center and edge become
                // distinct base points.
                Point centerPoint = Point.Parse(args[9]);
                this.originalBasePoint_Center = centerPoint;
                this.basePoint_Center = this.originalBasePoint_Center;
                this.canMiddleMode = true;
            }

            // The starting base point follows the panel state settled above.
            if (this.panel.IsCenter) this.basePoint = this.basePoint_Center;
            else this.basePoint = this.basePoint_Edge;

            this.basePointTracker = new Tracker();
            this.basePointTracker.ClientColorNo = SystemColorNo.TrackerBasePointMove;
            this.basePointTracker.CursorName = "MoveBasePoint";
            this.basePointTracker.ToolTipText = "変形元となる基準点を変更します。";
            // Clicking the tracker hands control to point selection so a new base point can be
            // picked.
            this.basePointTracker.Clicked += new TrackerEventHandler(this.TrackerClickedEvent);

            this.basePointTracker.LayoutID = layoutID;
            this.basePointTracker.Viewport = viewport;
            this.basePointTracker.Point = this.basePoint;

            this.AddTracker(this.basePointTracker);
            // Only the panel's visibility depends on this flag; its IsCenter still drives Modify
            // in every mode.
            if (this.enableIsCenter)
            {
                this.AddPanel(this.panel, 20);
            }

            this.selectVectorOnAxis = new SelectVectorOnAxis();
            if (this.canMiddleMode)
            {
                // MiddleMode is set only when a separate center point exists.
                this.selectVectorOnAxis.MiddleMode = this.panel.IsCenter;
            }

            this.selectPoint = new SelectPoint();
            this.selectPoint.CursorName = "SelectPointMoveBasePoint";

            // The handler is attached after the initial IsCenter assignments, so those assignments
            // never reach OnCenterChanged.
            this.panel.OnCenterChanged += new EventHandler(OnCenterChanged);

            GC.KeepAlive(this);

            return true;
        }

        public override void OnStart()
        {
            // Aims the axis selector at the base point along the vector and makes it the active
            // selector before the message is chosen.
            this.selectVectorOnAxis.SetAxis(this.DrawingMode, this.basePoint, this.vector);
            this.SelectItem = this.selectVectorOnAxis;
            this.SetOperationMessage();
        }

        public override void OnEnd()
        {
            // Saves the choice in the default case or the "StaticIsCenter" mode; every other mode
            // leaves the shared value as it was.
            if (this.backupBasePointIsCenter || this.isPrevCheckValue)
            {
                StaticIsCenter = this.panel.IsCenter;
            }
            GC.KeepAlive(this);
        }

        public override void OnEnter()
        {
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter is disabled; the command ends only by picking a position or going back.
            status.Enabled = false;

            GC.KeepAlive(this);
        }

        public override void OnBack()
        {
            // Going back ends the command without FlushUpdateEntities and asks for the selection
            // to be restored.
            this.ReSelectOnEnd = true;
            this.CommandEnd();
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;

            GC.KeepAlive(this);
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context menu mirrors whichever panel is in use; in modes with neither panel,
            // contextForm.Panel is left unset.
            if (this.enableIsCenter)
            {
                ContextPanel panel = new ContextPanel();
                panel.AddCheckBox(this.panel.LabelText, "ChangeBasePoint", this.panel.IsCenter, new EventHandler(ClickContextMenuItem));

                contextForm.Panel = panel;
            }
            else if (this.isModifyMeasureMode)
            {
                ContextPanel panel = new ContextPanel();
                panel.AddCheckBox("スリーブとルートを連動する", "ChangeSleeveExpand", this.measurePanel.IsSleeveExpand,
                    new EventHandler(ClickContextMenuSleeveExpandItem));

                contextForm.Panel = panel;
            }

            GC.KeepAlive(this);
        }

        public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem)
        {
            // The previous preview is cancelled before the next one is applied, the same step
            // OnLeaveVectorOnAxis takes.
            this.CancelUpdateEntities();

            this.Modify(this.entities, tempItem);

            // Remembered so OnSleeveExpandCheckedChanged can replay the current preview.
            this.cmdTempVectorOnAxis = tempItem;
            this.SetRedrawRubber();
        }

        public override void OnLeaveVectorOnAxis()
        {
            this.CancelUpdateEntities();
            this.cmdTempVectorOnAxis = null;
            this.SetRedrawRubber();
        }

        public override void OnSelectVectorOnAxis(SelectedVectorOnAxis item)
        {
            // Commits the last previewed modification, then ends.
            this.FlushUpdateEntities();	// 確定したので図形を更新する

            this.CommandEnd();
        }

        public override void OnSelectChangedPoint()
        {
            // 変更元となる基準点を指定させる。

            if (this.selectPoint.Count == 1)
            {
                SelectedPoint item = this.selectPoint[0];

                if (this.basePointTracker != null)
                {
                    this.basePointTracker.LayoutID = item.Layout.ID;
                    this.basePointTracker.Viewport = item.Viewport;
                    this.basePointTracker.Point = item.Point;
                    this.basePointTracker.Visible = true;
                }

                // Only the active base point moves. The original points used for projection stay
                // fixed, and the edge/center copies are updated only on the next toggle.
                this.basePoint = item.Point;

                this.selectVectorOnAxis.SetAxis(this.DrawingMode, this.basePoint, this.vector);
                this.SelectItem = this.selectVectorOnAxis;

                this.SetOperationMessage();
            }
        }

        public override bool OnSelectingEntity(DbEntity entity)
        {
            IMarker marker = entity as IMarker;
            // Keeps marker shapes as the only entities that can be selected while the command
            // runs, matching the filter in OnInitialize.
            if (marker != null && marker.IsMarkerShape)
            {
                return base.OnSelectingEntity(entity);
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// モデルをマウスに追随して変形をプレビューする。
        /// </summary>
        /// <param name="item"></param>
        private void Modify(DbEntities entities, SelectedVectorOnAxis selectedItem)
        {
            ModifyOnAxisArg e = new ModifyOnAxisArg();
            e.Name = this.name;
            // Worked example: vector (1,0,0), original edge point (0,0,0), base point moved to
            // (5,2,0), selector value 3, base value 0. Then nowPos is (8,2,0), its projection is
            // (8,0,0), result has length 8 along the vector, and Value becomes 8. With selector
            // value -10, nowPos is (-5,2,0), result is (-5,0,0), and Value becomes -5.
            e.Value = selectedItem.Value + this.baseValue;
            e.basePointIsCenter = this.panel.IsCenter;
            e.Vector = this.vector;

            Point result = new Point();	// マウスをつかんだ位置を
            // The center reference is used only when center is chosen and a separate center point
            // exists; otherwise the edge reference is used even if IsCenter is true.
            if (e.basePointIsCenter && this.canMiddleMode)
            {
                Point text0Position = this.vector * e.Value;
                Point nowPos = this.basePoint + text0Position;

                Point end0Pos = this.originalBasePoint_Center + e.Vector;

                result = Line.Project(this.originalBasePoint_Center, end0Pos, nowPos)
                    - this.originalBasePoint_Center;
            }
            else
            {
                Point text0Position = this.vector * e.Value;
                Point nowPos = this.basePoint + text0Position;

                Point end0Pos = this.originalBasePoint_Edge + e.Vector;

                result = Line.Project(this.originalBasePoint_Edge, end0Pos, nowPos)
                    - this.originalBasePoint_Edge;
            }

            // 変位量のプラスマイナスを変更する・・
            e.Value = result.Length();
            // 変位量の方向を確認する
            if (result.UnitVector().IsSameDirection(this.vector) == false)
            {
                e.Value = -e.Value;
            }

            // Every entity is modified first; only then do the wires refresh their hidden-line
            // marks, in a second pass over the modified set.
            foreach (DbEntity entity in entities.Values)
            {
                IModifyOnAxis modify = entity as IModifyOnAxis;
                if (modify != null)
                {
                    modify.ModifyOnAxis(e);
                }
            }
            foreach (DbEntity entity in entities.Values)
            {
                Entities.Facility.ElWire elWire = entity as Entities.Facility.ElWire;
                if (elWire != null)
                {
                    elWire.UpdateHiddenLineMarks();
                }

                Entities.Facility.ElectricWire electricWire = entity as Entities.Facility.ElectricWire;
                if (electricWire != null)
                {
                    electricWire.UpdateHiddenLineMarks();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コンテキストメニューのチェックボックスがクリックされたときに呼ばれるは、
        /// 基点を 端面以外 or の変更の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClickContextMenuItem(object sender, EventArgs e)
        {
            // Only a CheckBox sender changes the panel state; any other sender is ignored.
            CheckBox checkbox = sender as CheckBox;
            if (checkbox != null)
            {
                this.panel.IsCenter = checkbox.Checked;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// スリーブ引出線の非連動チェックボックスがクリックされたときに呼ばれる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClickContextMenuSleeveExpandItem(object sender, EventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;
            if (checkbox != null)
            {
                this.measurePanel.IsSleeveExpand = checkbox.Checked;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 基準点を中心側・端面側で切り替えたときに、基準点と軸を更新する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCenterChanged(object sender, EventArgs e)
        {
            // The context form is closed before the base point and axis are updated.
            this.CloseContextForm();

            // Worked example: edge E, center C, active point E, then the user picks P. Switching
            // to center stores P as the edge point and activates C; switching back stores C and
            // reactivates P.
            if (this.canMiddleMode)
            {
                if (this.panel.IsCenter)
                {
                    this.basePoint_Edge = this.basePoint;
                    this.basePoint = this.basePoint_Center;
                }
                else
                {
                    this.basePoint_Center = this.basePoint;
                    this.basePoint = this.basePoint_Edge;
                }
            }
            // Tracker and axis are refreshed even without middle mode, so the selector's
            // MiddleMode is left unchanged in that case.
            if (this.basePointTracker != null)
            {
                this.basePointTracker.Point = this.basePoint;
            }

            if (this.selectVectorOnAxis != null)
            {
                this.selectVectorOnAxis.SetAxis(this.DrawingMode, this.basePoint, this.vector);
                if (this.canMiddleMode)
                {
                    this.selectVectorOnAxis.MiddleMode = this.panel.IsCenter;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ModifyOnAxisMeasurePanel の スリーブとルートを連動する チェックボックスが変更されたとき
        /// </summary>
        private void OnSleeveExpandCheckedChanged(object sender, EventArgs e)
        {
            // プレビュー中
            SelectedVectorOnAxis tempItem = this.cmdTempVectorOnAxis;
            // Replays the current preview so the sleeve setting takes effect at once; with no
            // preview active, nothing happens.
            if (tempItem != null)
            {
                this.OnMoveVectorOnAxis(tempItem);
            }
        }

        /// <summary>
        /// 計測を移動したとき 連動して動く計測線を移動対象から除く処理
        /// </summary>
        private DbEntities RemoveMeasureLinkedMeasure(DbEntities entities, DbEntity trackerEntity)
        {
            // Starts with the measures linked to the tracker's measure. Each kept measure then
            // adds its own links, so a measure met later in key order is dropped if an earlier
            // kept one links to it. Example: the tracker measure M1 links to M2, so M2 is excluded
            // while M1 stays.
            UInt32Collection movingGuideIds = new UInt32Collection();

            Entities.General.Measure measure = trackerEntity as Entities.General.Measure;
            if (measure != null)
            {
                movingGuideIds.AddRange(GetLinkedMeasureIDs(measure));
            }

            // A new collection is built and returned; the passed-in set is not altered.
            DbEntities filteredEntities = new DbEntities();
            foreach (var evtID in entities.Keys)
            {
                if (movingGuideIds.Contains(evtID) == false)
                {
                    DbEntity evt = entities[evtID];
                    Entities.General.Measure measureCheck = evt as Entities.General.Measure;
                    if (measureCheck != null)
                    {
                        var ids = GetLinkedMeasureIDs(measureCheck);
                        foreach (var id in ids)
                        {
                            if (movingGuideIds.Contains(id) == false)
                            {
                                movingGuideIds.Add(id);
                            }
                        }
                    }
                    filteredEntities.Add(evt);
                }
            }
            GC.KeepAlive(this);
            return filteredEntities;
        }

        /// <summary>
        /// 指定の計測線につながっている計測線のIDを返す
        /// </summary>
        private UInt32Collection GetLinkedMeasureIDs(ValleLia.Entities.General.Measure measure)
        {
            UInt32Collection result = new UInt32Collection();

            // Only linked IDs that FindEntity resolves to a Measure are returned, each at most
            // once.
            foreach (var item in measure.GetLinkageItems())
            {
                if (result.Contains(item.ID) == false)
                {
                    var entity = this.FindEntity(item.ID) as Entities.General.Measure;
                    if (entity != null)
                    {
                        result.Add(item.ID);
                    }
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// データ連携用のシート・グラフに付属する画像を作業中の図形から除去する。
        /// </summary>
        /// <param name="entities"></param>
        private void RemoveImagesUnderDataLinkChart(DbEntities entities)
        {
            List<ValleLia.Entities.General.Chart> removeChartItems = new List<ValleLia.Entities.General.Chart>();

            // シート・グラフ除去のリストづくり
            foreach (DbEntity entity in entities)
            {
                ValleLia.Entities.General.Chart data = entity as ValleLia.Entities.General.Chart;

                if (data != null && data.IsDataLinkChart())
                {
                    removeChartItems.Add(data);
                }
            }

            // シート・グラフ附属の画像除去
            foreach (var item in removeChartItems)
            {
                // Each data-link chart receives the working set and removes its attached images
                // from it.
                item.RemoveImagesUnderDataLinkChart(entities);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// オペレーションメッセージをセットする。
        /// </summary>
        private void SetOperationMessage()
        {
            // The message follows whichever selector is active; with any other selector, the
            // previous message stays.
            SelectVectorOnAxis onAxis = this.selectVectorOnAxis;
            if (this.SelectItem == onAxis)
            {
                this.OperationMessage = "変更先の位置を指定します";
                return;
            }

            SelectPoint selectCenter = this.selectPoint;
            if (this.SelectItem == selectCenter)
            {
                this.OperationMessage = "変更元となる基準点を指定します";
                return;
            }

        }

        /// <summary>
        /// トラッカーがクリックされたことをハンドルするメソッド。
        /// </summary>
        /// <param name="tracker">イベントの発生源であるTracker</param>
        /// <param name="e">イベントデータ</param>
        private void TrackerClickedEvent(Tracker tracker, TrackerEventArgs e)
        {
            // Clears any earlier pick and switches to point selection. The tracker is hidden until
            // OnSelectChangedPoint shows it again at the new point.
            this.selectPoint.Clear();

            this.SelectItem = this.selectPoint;

            if (this.basePointTracker != null)
            {
                this.basePointTracker.Visible = false;
            }

            // Called before the message is set, while the point selector is already active.
            this.RestoreUpdateEntities();

            this.SetOperationMessage();
        }

        /// <summary>
        /// Shared by every ModifyOnAxis instance for the life of the process; it starts as false.
        /// </summary>
        private static bool StaticIsCenter = false;
    }
}
