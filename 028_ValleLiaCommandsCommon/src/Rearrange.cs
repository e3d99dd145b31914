/*
 * Lays out two or more selected parallel routes at an even pitch, measured across their common
 * direction in the working viewport, with one route kept in place as the base. OnStart runs
 * GetRearrangeEntities (which calls SetTrackerInfo first), then SetFirstBaseEntity, AddTracker and
 * RearrangeEntities, and that order matters because each step reads fields set by the one before.
 * GetRearrangeEntities fills routeInfos, entIDs and dic, and sorts routeInfos and entIDs together.
 * RearrangeEntities works from those lists and moves each route's group of following entities. It
 * runs again whenever the panel's pitch or scale changes or a tracker is clicked, and OnEnter
 * either commits or discards the pending updates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using static ValleLia.Math.View;
using Container = ValleLia.Entities.Facility.Container;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// <para>ルート以外のエンティティ(部品、補助線等)は無い条件でルートのレイアウトをおこなう。</para>
    /// <para>ルートをポイントするとポイントしたルートを基準とした配置になるが、最初は最小開口が一番上位の径の配管がとなるように設定されている。</para>
    /// <para>レイ出しではエンティティが基準点に対して同一位置となるような機能はないので、基準点がルート端点の様に移動できないルートを選ぶとルート間隔が異なってしまう可能性がある。</para>
    /// </summary>
    public class Rearrange : Reproduce
    {
        /// <summary>
        ///選択したエンティティ。追加された部品等もコレクションされている。開始後に保持していたイベントは除外すること。
        /// </summary>
        private SelectEntity selectEntity = null;
        /// <summary>
        /// dic等に保有されずルートだけ保持しているコレクション
        /// </summary>
        DbEntities selectEntities = null;

        /// <summary>
        /// Docking panel holding the pitch values and the paper-scale and sleeve options; its
        /// PaperScaleChanged and PitchChanged events both rerun RearrangeEntities.
        /// </summary>
        private RearrangePanel rearrangePanel = null;
        /// <summary>整列済みのエンティティ</summary>
        private DbEntities parallelEntities = new DbEntities();

        /// <summary>
        /// Flattened position and direction of each route kept for layout, index-aligned with
        /// entIDs; sorting swaps both lists together so the indexes stay matched.
        /// </summary>
        private List<ExpandRouteInfo> routeInfos = new List<ExpandRouteInfo>();
        /// <summary>
        /// IDs of the routes kept for layout, in the same order as routeInfos; after sorting, the
        /// index is the route's slot in the layout.
        /// </summary>
        private List<uint> entIDs = new List<uint>();
        /// <summary>KeyはrouteID、値は、。移動にも使用している。</summary>
        private Dictionary<uint, DbEntities> dic = new Dictionary<uint, DbEntities>();

        /// <summary>
        /// Unit vector in the viewport plane, perpendicular to the reference route direction;
        /// offsets between routes are measured and applied along it.
        /// </summary>
        private Point vertical;
        /// <summary>
        /// ID of the route that stays in place; RearrangeEntities does nothing unless this value
        /// matches an entry of entIDs.
        /// </summary>
        private int baseEntityID;
        /// <summary>これはCurrentViewportではない。対象としているルートのBaseAxisを決定している</summary>
        Viewport viewport = null;
        /// <summary>トラッカ(移動対象の代表ルート)</summary>
        private FacilityEntity trackerEntity = null;
        /// <summary>
        /// Point picked on the tracker route, projected onto its axis and held in model
        /// coordinates; AddTracker lines up all trackers through it.
        /// </summary>
        private Point trackerPoint;

        /// <summary>
        /// Sleeve search result from the last RearrangeEntities run, or null when the sleeve option
        /// is off; when set, the sleeves are moved after the routes.
        /// </summary>
        private CommandCommon.FindSleeveInfos findSleeveInfos = null;

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        public Rearrange()
        {
        }

        /// <summary>
        /// TRUE なら、COMMANDSTART時(コマンド開始と同時に、まだ操作をしていない状態)でのCommandEndが行われる。 = Interrupt扱い
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // Starts disabled so that every early exit leaves the command unavailable.
            status.Enabled = false; // 判定がTrue以外の時

            // 2つ以上のルートが用があることを有効条件とする
            if (selectEntity.Count >= 2)
            {
                // Counts only selected items that are route facilities, so two selected items that
                // are not both routes do not enable the command.
                int routeCount = 0;
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    FacilityEntity facility = selectEntity[i].Entity as FacilityEntity;
                    if (facility != null && facility.IsRoute())
                    {
                        routeCount++; // ルートの数を数える
                    }
                }

                if (routeCount >= 2)
                {
                    status.Enabled = true; // 判定がTrueの時に粒度する必要がある
                }
            }
        }


        /// <summary>
        /// コマンド初期化処理メソッド。コマンドが最初に実行された時に、開始位置検索前に実行される必要な初期化処理はここで行う
        /// </summary>
        /// <remarks>全てのParameterを定義する</remarks>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // With nothing selected the command has no targets and initialization fails.
            this.ObjectStart = (bool)(selectEntity.Count > 0); // SelectEntityを持っているので、外部から部品を配置する必要はないのでObjectStartはtrueになる
            if (!this.ObjectStart) return false;

            this.EnterByObjectStart = false; // SelectEntityをEnterしたのでtrueになっているので操作対象がなくなったら手動操作になるようにfalseにする必要がある
            this.selectEntity = selectEntity;
            // Expands single-line selections into their route entities once, up front; later steps
            // iterate this collection instead of selectEntity.
            this.selectEntities = this.GetEntities(selectEntity);

            // ドッキングパネルを生成
            this.rearrangePanel = new RearrangePanel();
            // Both panel events are bound here, so any pitch or scale edit rebuilds the layout
            // from the positions recorded at start.
            this.AddPanel(this.rearrangePanel, 10);
            rearrangePanel.PaperScaleChanged += new EventHandler(PaperScaleChanged);
            rearrangePanel.PitchChanged += new EventHandler(PitchChanged);
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// コマンド開始メソッド。キャンパスがフォーカスを得て最初のマウスがクリックし場合にのみ 1 回戻り。開始入力処理はここで行う。OnEnterの前に呼ばれる。
        /// </summary>
        public override void OnStart()
        {
            if (Application.get_Debug("ラバー色表示"))
            { this.RubberColorInRubberEntities = true; }

            // The viewport the selection was made in takes priority, with the current viewport as
            // the fallback; its BaseAxis decides how routes are flattened.
            if (this.selectEntity.TrackerParam.Viewport != null)
            {
                this.viewport = this.selectEntity.TrackerParam.Viewport;
            }
            else if (this.CurrentViewport != null)
            {
                this.viewport = this.CurrentViewport;
            }

            // Both viewports are required, since flattening uses this.viewport and the command
            // runs in the current view; without them the command ends at once.
            if ((this.viewport != null) && (this.CurrentViewport != null))
            {
                this.SelectItem = null;
                this.OperationMessage = "基準となるルートを選びます。";

                // Must run first: it sets trackerEntity, trackerPoint, vertical and the sorted
                // route lists that the next three calls read.
                this.GetRearrangeEntities();

                this.SetFirstBaseEntity();
                this.AddTracker();

                this.RearrangeEntities();
            }
            else
            {
                this.CommandEnd();
            }
        }
        /// <summary>
        /// コマンドを終了時に実行される処理です。
        /// </summary>
        /// <remarks>
        /// 作図を終了させます。
        /// </remarks>
        public override void OnEnter()
        {
            // The pitch that is checked follows IsPaperScale, the same way RearrangeEntities
            // chooses it; a pitch of zero is accepted and stacks the routes on one line.
            if (this.rearrangePanel.IsPaperScale ? this.rearrangePanel.PitchOfPaper < 0 : this.rearrangePanel.PitchOfModel < 0)
            {
                Application.Message.Error("間隔に0未満の数値は指定できません");
                // Discards every move made during preview, so nothing is committed for a negative
                // pitch.
                this.CancelUpdateEntities();
                this.Invalidate();
            }
            else
            {
                // Commits the moves made by the last RearrangeEntities run.
                this.FlushUpdateEntities();
            }
            this.CommandEnd();
        }
        /// <summary>コマンドをIssueしても良くなるチャンスがあるたびに実行される。</summary>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 1つ前の状態に戻ります。OnEnterStatusのみ有効
        /// </summary>
        /// <remarks>
        /// 作図を終了します。
        /// </remarks>
        public override void OnBack()
        {
            this.CommandEnd();
        }
        /// <summary>コマンドをキャンセルしても良くなるチャンスがあるたびに実行される。</summary>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }


        /// <summary>コンテキストフォーム(作図用パネル)が表示された時に呼ばれるメソッド。</summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // The context panel is bound to the same RearrangePanel instance, so edits in either
            // panel raise the same events.
            if (this.selectEntity.Count > 0)
            {
                RearrangeContextPanel panel = new RearrangeContextPanel();
                panel.InitPanel(this.rearrangePanel);

                contextForm.Panel = panel;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 対象ルートの取得
        /// </summary>
        /// <param name="selectEntity"></param>
        private DbEntities GetEntities(SelectEntity selectEntity)
        {
            // A single-line item contributes the route entities linked to it in the item's
            // viewport, and a route reached through two single lines is added once; any other item
            // is added as it is.
            DbEntities entities = new DbEntities();

            foreach (SelectedEntity select in selectEntity.Items)
            {
                // Exact type comparison, so only SingleLine itself is expanded and subclasses are
                // added directly.
                if (select.Entity.GetType() == typeof(SingleLine))
                {
                    List<uint> singleIDs = ((SingleLine)select.Entity).GetSingleLineIDs(select.Viewport.ID);
                    if (singleIDs != null)
                    {
                        foreach (uint singleID in singleIDs)
                        {
                            if (!entities.Contains(singleID))
                            {
                                FacilityEntity facility = this.FindEntity(singleID) as FacilityEntity;
                                if (facility != null && facility.IsRoute())
                                {
                                    entities.Add(facility);
                                }
                            }
                        }
                    }
                }
                else
                {
                    entities.Add(select.Entity);
                }
            }
            GC.KeepAlive(this);
            return entities;
        }

        /// <summary>
        /// 指定エンティティで 移動が可能 かつ 平行移動に追随移動するエンティティを返す
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="viewport"></param>
        /// <param name="moveVector"></param>
        private DbEntities GetRouteParallel(DbEntities entities, Viewport viewport, Point moveVector)
        {
            // Returns the route entities plus every entity that ParallelMove reports as following
            // them; both callers pass Point.Empty, using it to collect each route's moving group.
            if (entities == null) return null;

            FacilityEntity facility;
            Container container = null;
            List<uint> entIDs;
            DbEntities router = new DbEntities();
            foreach (DbEntity entity in entities.Values)
            {
                facility = entity as FacilityEntity;
                if (facility != null)
                {
                    if (!router.Contains(facility.ID))
                    {
                        if (facility.IsRoute())
                        {
                            // Container lookups are reused while consecutive routes share a
                            // ContainerID, and a new lookup is made only when it changes.
                            if (container == null || container.ID != facility.ContainerID)
                            {
                                container = (Container)this.FindEntity(facility.ContainerID);
                            }
                            if (container != null)
                            {
                                // The whole input collection is passed along with the route, so
                                // the container can take the other selected entities into account
                                // when listing followers.
                                entIDs = container.ParallelMove(entity, viewport, moveVector, true, false, entities);
                                for (int i = 0; i < entIDs.Count; i++)
                                {
                                    // Skips IDs already gathered and IDs that no longer resolve to
                                    // an entity.
                                    if (!router.Contains(entIDs[i]))
                                    {
                                        var ent = this.FindEntity(entIDs[i]);
                                        if (ent != null)
                                        {
                                            router.Add(ent);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return router;
        }


        /// <summary>
        /// 整列するエンティティ(parallelEntities)を求め、基準方向ベクトルを設定する
        /// </summary>
        private void GetRearrangeEntities()
        {
            // 表示工程データを用いて整列する

            // エンティティの引数で対象面が面以外の場合、その面法線方向を基準に投影された画像となる。
            // つまり、断面では、断面の奥行き方向のエンティティの情報は失われる。
            // 部品の場合は部品の図形情報によって３Ｄで登録しているため断面(MIRROR)で見える。
            // このルートの断面(MIRROR)図は部品の図形情報がないので見えない。
            // 見えるようにするためには、部品等の断面の図形情報を持つオブジェクトをルート間に挿入するとか見た目を工夫する必要がある。
            // 計算上は、ルートの３Ｄ情報を二次元化して、対象面に描くことになる。

            Matrix convert = Matrix.Identity;
            // For an ISO viewport both matrices stay identity, so coordinates are used as stored
            // and only their Z is dropped.
            Matrix reverse = Matrix.Identity;
            if (this.viewport.BaseAxis != Axis.ISO)
            {
                convert = this.viewport.TransformMatrix;
                reverse = this.viewport.TransformReverseMatrix;
            }

            // 基準方向を定める
            Point vector = Point.Empty;

            // トラッカを対象としてベクトル方向を定める
            this.SetTrackerInfo();
            // The reference direction comes from the tracker route: its vector is flattened to the
            // viewport plane and mapped back to model space.
            FacilityEntity facilityEntity = this.trackerEntity;   // ポイントされたエンティティ(静止情報や工程データから)

            if (facilityEntity != null && facilityEntity.IsRoute())
            {
                Point paperVector = facilityEntity.Vector;
                if (facilityEntity.GetType() == typeof(SingleLine))
                {
                    paperVector = ((SingleLine)facilityEntity).Vector;
                }
                // Dropping Z after the transform removes the depth component; a route seen end-on
                // gets a near-zero XY length and leaves vector empty, so no route is collected.
                Point newPaperVector = paperVector * convert;
                newPaperVector.Z = 0;

                if (!Calc.IsNearZero(newPaperVector.LengthXY()))
                {
                    vector = newPaperVector * reverse;
                }
            }

            if (!vector.IsEmpty())
            {
                // 編集対象
                foreach (DbEntity selectEntity in this.selectEntities.Values)
                {
                    facilityEntity = selectEntity as FacilityEntity;
                    if (facilityEntity != null && facilityEntity.IsRoute())
                    {
                        // 一度登録したら次にはしない
                        if (this.parallelEntities.Contains(facilityEntity.ID)) continue;

                        ExpandRouteInfo info = facilityEntity.GetExpandRouteInfo();
                        if (info != null)
                        {
                            // 方向を現在の画面の二次元状態に計算
                            info.UpperVector *= convert;
                            info.Point *= convert;
                            info.UpperVector.Z = 0;
                            info.Point.Z = 0;

                            if (!Calc.IsNearZero(info.UpperVector.LengthXY()))
                            {
                                info.UpperVector *= reverse;
                                info.Point *= reverse;

                                if (info.UpperVector.IsParallel(vector))
                                {
                                    DbEntities entities = new DbEntities();
                                    entities.Add(selectEntity);
                                    Point delta = Point.Empty;
                                    // The zero delta only gathers the group that follows this
                                    // route; the group becomes its dic entry and is moved as a
                                    // whole later.
                                    DbEntities parallels = this.GetRouteParallel(entities, this.viewport, delta);
                                    if (parallels != null)
                                    {
                                        // A group that reports being a selected part of a module
                                        // is skipped without being registered or removed from the
                                        // selection.
                                        if (Container.IsSelectedPartOfModule(parallels)) continue;

                                        this.parallelEntities.Add(parallels);
                                        this.dic.Add(facilityEntity.ID, parallels);
                                        this.entIDs.Add(facilityEntity.ID);
                                        this.routeInfos.Add(info);
                                        continue; // ここが主な処理
                                    }
                                }
                            }
                        }
                    }
                    // Reached only by entities that were not registered: non-routes, routes
                    // without ExpandRouteInfo, routes seen end-on or not parallel to the
                    // reference. Each is dropped from the selection along with its single line
                    // when it has one.
                    this.selectEntity.Remove(selectEntity.ID);
                    // 単線であれば2重線に変更し再度選択
                    if (facilityEntity != null && this.TranceSingleLine(ref facilityEntity))
                    {
                        this.selectEntity.Remove(facilityEntity.ID);
                    }

                }

                // 配置必要なルート情報を扱う
                Point crossVector = Point.Cross((Point.ZVector * reverse), vector);
                // The view normal mapped to model space, crossed with the reference direction,
                // gives the in-plane direction across the routes.
                Point unitVector = crossVector.UnitVector();
                this.vertical = unitVector;

                if (this.routeInfos.Count >= 2)
                {
                    Point over;
                    Point projectA;
                    ExpandRouteInfo workinfo;
                    uint templeID;

                    // Pairwise swap sort: whenever route j lies at a lower component along
                    // vertical than route i, they swap. For example, components 5, 2, 8 become 2,
                    // 5, 8, so the index grows along vertical.
                    for (int i = 0; i < this.routeInfos.Count - 1; i++)
                    {
                        for (int j = i + 1; j < this.routeInfos.Count; j++)
                        {
                            Point upperVectorI = this.routeInfos[i].UpperVector;
                            Point aPoint = this.routeInfos[i].Point + upperVectorI;
                            Point rPoint = this.routeInfos[j].Point;
                            // Projecting j's point onto the line through i along i's direction
                            // leaves `over` perpendicular to that line, so its sign shows which
                            // side of route i route j lies on.
                            projectA = Line.Project(this.routeInfos[i].Point, aPoint, rPoint);
                            over = this.routeInfos[j].Point - projectA;
                            if (over.ComponentsOfVector(this.vertical) < 0)
                            {
                                // Only UpperVector and Point are swapped between the two info
                                // objects, and entIDs is swapped to match; dic is keyed by ID and
                                // is left as it is.
                                workinfo = new ExpandRouteInfo();
                                workinfo.UpperVector = this.routeInfos[j].UpperVector;
                                workinfo.Point = this.routeInfos[j].Point;
                                this.routeInfos[j].UpperVector = this.routeInfos[i].UpperVector;
                                this.routeInfos[j].Point = this.routeInfos[i].Point;
                                this.routeInfos[i].UpperVector = workinfo.UpperVector;
                                this.routeInfos[i].Point = workinfo.Point;
                                // ついでにエンティティも入れ替える
                                templeID = this.entIDs[j];
                                this.entIDs[j] = this.entIDs[i];
                                this.entIDs[i] = templeID;

                            }
                        }
                    }

                    // ここで、entIDsはi>j (vertical方向のベクトルで i から j の状態で見た時)
                    // すなわち、iが動かないように指向性(Vector)を整列したとき
                    // i は j の遠い方、 i+1 は j の次に遠い方 となるようにソートされている
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 基準ルートの選定方法の設定を行う
        /// </summary>
        private void SetFirstBaseEntity()
        {
            // The tracker route becomes the base when it is one of the routes kept for layout.
            if (this.entIDs.Contains(this.trackerEntity.ID))
            {
                this.baseEntityID = (int)this.trackerEntity.ID;
            }
            else
            {
                // 移動可能なものをトラッカがある順からセレクトする
                DbEntity entity = null;
                DbEntities tracker = new DbEntities();
                DbEntities moves;
                tracker.Add(this.trackerEntity);
                Point delta = Point.Empty;
                // Otherwise the first kept route that moves together with the tracker route is
                // used; if there is none, baseEntityID keeps its previous value and the layout
                // waits for a tracker click.
                moves = this.GetRouteParallel(tracker, this.viewport, delta);
                if (moves != null)
                {
                    foreach (DbEntity ent in moves.Values)
                    {
                        if (this.entIDs.Contains(ent.ID))
                        {
                            entity = ent;
                            break;
                        }
                    }
                    if (entity != null)
                    {
                        this.baseEntityID = (int)entity.ID;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// トラッカデータを取得する
        /// </summary>
        private void SetTrackerInfo()
        {
            // The entity the selection tracker points at is used when it is a route; otherwise the
            // first route in selectEntities is used.
            this.trackerEntity = this.selectEntity.TrackerParam.Entity as FacilityEntity;
            if (this.trackerEntity == null || !this.trackerEntity.IsRoute())
            {
                // トラッカがポイントしていない(移動不可能であり作図属性表で指定の場合など)
                foreach (var ent in this.selectEntities.Values)
                {
                    FacilityEntity facility = ent as FacilityEntity;
                    if (facility != null && facility.IsRoute())
                    {
                        this.trackerEntity = facility;
                        break;
                    }
                }

            }
            // tracker情報を二重線に変更
            this.TranceDoubleLine(ref this.trackerEntity);

            // The picked point is projected onto the route's axis in paper space, then mapped back
            // to model space, so trackerPoint lies on the tracker route's line.
            Point trackerPaper = this.viewport.PointToPaper(this.selectEntity.TrackerParam.SelectPoint);
            Point endPointPaper = this.viewport.PointToPaper((this.trackerEntity.BasePoint + this.trackerEntity.Vector));
            Point basePaper = this.viewport.PointToPaper(this.trackerEntity.BasePoint);

            Line vectorTracker = new Line(basePaper, endPointPaper);
            Point projectTracker = vectorTracker.ProjectXY(trackerPaper);
            this.trackerPoint = projectTracker;
            Point pointTracker = this.viewport.PointToModel(this.trackerPoint);                   // モデル座標系で表現
            this.trackerPoint = pointTracker;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// トラッカを追加する
        /// </summary>
        private void AddTracker()
        {
            Tracker tracker;
            int i;
            Trackers trackers = new Trackers();
            // Each kept route gets one tracker, named with its ID so that TrackerClicked can
            // recover which route becomes the base.
            for (i = 0; i < this.entIDs.Count; i++)
            {
                tracker = new Tracker();
                tracker.LayoutID = this.viewport.LayoutID;
                tracker.Viewport = this.viewport;
                tracker.Type = TrackerType.Stand;
                tracker.ClientColorNo = SystemColorNo.TrackerGreeRouteSelect;
                tracker.CursorName = "RearrangeBasePoint";
                tracker.ToolTipText = "基準となるルートを変更します。";
                tracker.Clicked += new TrackerEventHandler(this.TrackerClicked);
                foreach (Entity entity in this.dic[this.entIDs[i]].Values)
                {
                    if (entity.ID == this.entIDs[i])
                    {
                        Point basePoint = entity.BasePoint;
                        Point trackerPoint = this.trackerPoint;
                        Point end = trackerPoint + this.vertical;     // 基準ベクトル毎に用意する
                        // The route's base point is projected onto the line through trackerPoint
                        // along vertical, so all trackers sit in a row across the routes at the
                        // picked position.
                        Point projectPoint = Line.Project(this.trackerPoint, end, basePoint);
                        tracker.Point = projectPoint;
                        tracker.Name = entity.ID.ToString();

                    }
                }
                trackers.Add(tracker);
            }
            this.AddTrackers(trackers);
            this.Invalidate();
        }

        /// <summary>
        /// 単線+外装のエンティティに対する対策
        /// </summary>
        /// <param name="entity"></param>
        private bool TranceDoubleLine(ref FacilityEntity entity)
        {
            // A single line is replaced by the first route entity linked to it in this viewport;
            // anything else is left as it is and false is returned.
            if (entity.GetType() == typeof(SingleLine))
            {
                foreach (uint id in ((SingleLine)entity).GetSingleLineIDs(this.viewport.ID))
                {
                    FacilityEntity fac = this.FindEntity(id) as FacilityEntity;
                    if (fac != null && fac.IsRoute())
                    {
                        entity = fac;
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 追従対象の単線を検索
        /// </summary>
        /// <param name="entity"></param>
        private bool TranceSingleLine(ref FacilityEntity entity)
        {
            if (entity != null)
            {
                DbEntity container = this.FindEntity(entity.ContainerID);
                Container newContainer = null;
                if (container != null)
                {
                    newContainer = container as Container;
                }
                if (newContainer != null)
                {
                    ContainerNode containerNode = newContainer.Nodes.Find(entity.ID);

                    // The single line is returned only when the container node has exactly one;
                    // zero or several leave the entity unchanged.
                    if ((containerNode != null) && (containerNode.SingleIDCount == 1))
                    {
                        FacilityEntity newEntity = this.FindEntity(containerNode.get_SingleID(0)) as FacilityEntity;
                        if (newEntity != null)
                        {
                            entity = newEntity;
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 移動
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="vector"></param>
        /// <param name="overLap"></param>
        /// <param name="viewport"></param>
        private void MoveEntities(DbEntities entities, Point vector, bool overLap, Viewport viewport)
        {
            if (entities != null && entities.Count != 0)
            {
                // The same MoveArg carries the offset to every entity that implements IMove and is
                // status-enabled.
                MoveArg arg = new MoveArg();
                arg.MoveVector = vector;
                Container.GetContainerEntities(entities);
                foreach (DbEntity entity in entities.Values)
                {
                    if (entity.IsStatusEnable)
                    {
                        IMove move = entity as IMove;
                        if (move != null && (entity.IsStatusEnable))
                        {
                            move.Move(arg);
                        }
                    }
                }
                // Entities are then grouped by container, and each container updates its own
                // members by the same vector; overLap is passed through to MoveContainer.
                Dictionary<uint, DbEntities> contaiener = Container.GetContainerEntities(entities);
                foreach (uint ID in contaiener.Keys)
                {
                    Container container = this.FindEntity(ID) as Container;
                    if (container != null)
                    {
                        container.MoveContainer(contaiener[ID], vector, viewport, overLap, true, false, false, 180, false, false, false, true);
                    }
                }
                GC.KeepAlive(this);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 配置をする
        /// </summary>
        private void RearrangeEntities()
        {
            // Pending moves from the previous run are discarded first; offsets below are computed
            // from routeInfos captured at start, so repeated runs do not add up.
            this.CancelUpdateEntities();

            // 沿わせ配管を行う場合
            if (this.rearrangePanel.IsSleeveExpand)
            {
                // The sleeve search over all gathered route groups runs inside container
                // buffering, and its result is kept for moving the sleeves after the routes.
                this.BeginBufferingOfContainer();

                CommandCommon.FindSleeveInfos findSleeveInfos = new CommandCommon.FindSleeveInfos();
                this.findSleeveInfos = findSleeveInfos;
                // 沿わせ対象を検索し、結果を保持する
                this.FindSleeveEntitiesByRoutes(this.parallelEntities, true, findSleeveInfos);

                this.EndBufferingOfContainer();
            }
            else
            {
                this.findSleeveInfos = null;
            }

            // A negative pitch stops here after the sleeve search, leaving the entities at their
            // original positions until the value is corrected.
            if (this.rearrangePanel.IsPaperScale ? this.rearrangePanel.PitchOfPaper < 0 : this.rearrangePanel.PitchOfModel < 0)
            {//ピッチが0未満は不可とする
                GC.KeepAlive(this);
                return;
            }

            if (this.selectEntity.Count > 0)
            {
                if (this.routeInfos.Count >= 2)
                {
                    bool isFindBase = false;
                    int baseOfBase = 0;
                    // Finds the sorted index of the base route; only that index keeps its place.
                    for (int i = 0; i < this.entIDs.Count; i++)
                    {
                        int @base = this.baseEntityID;
                        if ((int)this.entIDs[i] == @base)
                        {
                            baseOfBase = i;
                            isFindBase = true;
                        }
                    }

                    if (isFindBase)
                    {
                        // Pitch step along vertical. For paper scale the paper pitch is divided by
                        // the viewport's TransformScale: paper pitch 10 at scale 0.02 gives a
                        // model step of 500.
                        Point v = this.vertical * this.rearrangePanel.PitchOfModel;
                        if (this.rearrangePanel.IsPaperScale)
                        {
                            v = this.vertical * this.rearrangePanel.PitchOfPaper * (1 / this.viewport.TransformScale);
                        }
                        int j;
                        Point movePoint;
                        Point projectPoint;
                        for (int i = 0; i < this.entIDs.Count; i++)
                        {
                            if (i != baseOfBase)
                            {
                                projectPoint = this.routeInfos[i].Point + this.vertical;
                                Point basePoint = this.routeInfos[baseOfBase].Point;
                                // The base route's point is projected onto the line through route
                                // i along vertical, giving the spot across from the base where
                                // route i's slot count starts.
                                Point onePoint = Line.Project(this.routeInfos[i].Point, projectPoint, basePoint);
                                j = -(baseOfBase);
                                // j + i equals i − baseOfBase, so with base index 1, route 3 moves
                                // to two steps past the base along vertical and route 0 to one
                                // step before it.
                                movePoint = onePoint + (v * (double)(j + i));
                                Point objectPoint = this.routeInfos[i].Point;
                                // Offset from the route's recorded point to its target;
                                // MoveEntities applies it to the route's whole group from dic.
                                Point points = movePoint - objectPoint;
                                this.MoveEntities(this.dic[this.entIDs[i]], points, false, this.viewport);
                            }
                        }
                        if (this.findSleeveInfos != null)
                        {
                            // Sleeves are moved by their stored relation to the routes that have
                            // just moved, with no extra offset.
                            this.MoveSleeveEntitiesByRoutes(this.findSleeveInfos, Point.Empty);
                        }
                        // Volume, lifting height and static pressure are recalculated for the
                        // moved groups before the view is redrawn.
                        this.Calc_UpdateVolumeData(2, this.parallelEntities);
                        this.Calc_UpdateLiftingHeight();
                        this.Calc_UpdateStaticPressure();

                        this.Invalidate();
                    }
                }
            }
        }

        /// <summary>ドッキングパネル、ページスケールの割合、値を変更したタイミングで実施されるイベント</summary>
        private void PaperScaleChanged(object sender, EventArgs e)
        {
            this.RearrangeEntities();
        }
        /// <summary>ドッキングパネル、ピッチの値を変更したタイミングで実施されるイベント</summary>
        private void PitchChanged(object sender, EventArgs e)
        {
            this.RearrangeEntities();
        }

        /// <summary>トラッカをクリックした場合に実施されるイベント</summary>
        private void TrackerClicked(Tracker tracker, TrackerEventArgs e)
        {
            // The tracker name holds the route ID set in AddTracker; an ID that is not among the
            // kept routes is ignored.
            int idOfBase = Convert.ToInt32(tracker.Name);
            if (this.entIDs.Contains((uint)idOfBase))
            {
                this.baseEntityID = idOfBase;
                // Reruns the layout with the new base, which then keeps its place while the others
                // move.
                this.RearrangeEntities();
            }
        }
    }
}
