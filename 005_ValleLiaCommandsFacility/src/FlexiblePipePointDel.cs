/*
 * Lets the user remove one interior vertex from a flexible pipe by clicking a tracker handle drawn
 * on it. Initialization needs a non-empty selection. OnStart then either builds the trackers at
 * once for the preselected pipe or waits for the user to pick one, and OnSelectChangedEntity turns
 * the picked FlexiblePipe into one magenta tracker per deletable vertex. A tracker click
 * straightens and removes its vertex and may re-aim a chained end item. It then refreshes the
 * container nodes, the linked route texts and the lifting-height and static-pressure calculations,
 * and finally ends the command or rebuilds the trackers. The trackers list and the vertex indices
 * must stay in step: a tracker's list position plus two is its vertex index.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System.Collections.Generic;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Facility
{
    // フレキシブルパイプの頂上を削除す	るコマンド
    public class FlexiblePipePointDel : Command
    {
        // 対象オブジェクトの選択
        private SelectEntity selectEntity;
        // 親オブジェクト
        private DbEntities entities;
        // 頂上の検索
        private SelectPoint selectPoint;
        // 頂上のﾄﾗｯｶｰ
        private List<Tracker> trackers;
        /// <summary>
        /// Set once a FlexiblePipe is accepted in OnSelectingEntity; when ObjectStart is set it
        /// blocks any further pick, and it is reset whenever the selection is cleared or becomes
        /// empty.
        /// </summary>
        private bool selected;

        // コンストラクタ
        public FlexiblePipePointDel()
        {
        }

        // コマンドメニューの項目の状態
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // The menu item always exists but is enabled only when at least one selected entity is
            // a FlexiblePipe, subclasses included because 'is' is used.
            status.Exists = true;
            status.Enabled = false;

            // 選択
            for (int i = 0; i < selectEntity.Count; i++)
            {
                if (selectEntity[i].Entity is FlexiblePipe)
                {
                    status.Enabled = true;
                    break;
                }
            }
        }

        // コマンド初期化
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // With an empty selection initialization returns false, so a started command has had
            // objects chosen before it was invoked.
            ObjectStart = (selectEntity.Count > 0);
            if (ObjectStart == false)
            {
                return false;
            }
            EnterByObjectStart = false;

            this.selectEntity = selectEntity;
            selectEntity.SelectMode = SelectEntity.SelectModeFlags.Entity;

            // Created once here and reused; after each deletion it is cleared, not replaced.
            this.trackers = new List<Tracker>();

            return true;
        }

        // コマンド開始
        public override void OnStart()
        {
            OperationMessage = "Choose pipe and duct to delete top";
            this.selectEntity.SetSingleSelect();
            this.selected = false;

            // With a preselected pipe the trackers are built immediately by calling the selection
            // handler directly; otherwise the selection object is handed over so the user can pick
            // a pipe.
            if (ObjectStart)
            {
                OnSelectChangedEntity();
            }
            else
            {
                SelectItem = this.selectEntity;
            }
        }

        // コマンド終了
        public override void OnEnd()
        {
            // The selection is cleared on exit only when the user picked the pipe inside this
            // command.
            if (ObjectStart == false)
            {
                this.selectEntity.Clear();
            }
        }

        // [Enter]キー（はショートカット無） を押しだときに呼出される
        public override void OnEnter()
        {
        }
        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter does nothing in this command, so it is reported as disabled.
            status.Enabled = false;
        }

        // マウスの右ﾎﾞﾀﾝ（戻る）が押されたときに呼出される
        public override void OnBack()
        {
            // Pending, unflushed updates are dropped first. If a deletion has already been
            // flushed, the right button undoes it; otherwise it ends the command and asks for the
            // selection to be restored.
            CancelUpdateEntities();
            if (FlushCount > 0)
            {
                Undo();
            }
            else
            {
                ReSelectOnEnd = true;
                CommandEnd();
            }
        }
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        // マウスの左ﾎﾞﾀﾝ（選択）が押されたときに呼出される
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // In preselected mode only the first accepted pick counts, and later clicks are
            // rejected.
            if (this.ObjectStart)
            {
                if (this.selected)
                {
                    return false;
                }
            }

            if ((entity is FlexiblePipe) == false)
            {
                return false;
            }

            this.selected = true;
            return true;
        }

        // 対象オブジェクト選択後
        public override void OnSelectChangedEntity()
        {
            if (this.selectEntity.Count > 0)
            {
                // 項目設定
                this.entities = this.selectEntity.GetEntities();
                // A pipe that yields no trackers (no exact FlexiblePipe, no viewport, or fewer
                // than five vertices) ends the command in preselected mode; otherwise the
                // selection is reset so another pipe can be picked.
                if (CreateTrackers() == false)
                {
                    if (this.ObjectStart)
                    {
                        CommandEnd();
                    }
                    else
                    {
                        this.entities = null;
                        this.selectEntity.Clear();
                        this.selected = false;
                    }
                    return;
                }

                // 名称設定
                SelectItem = null;
                OperationMessage = "Click handle of top to delete";
            }
            else
            {
                this.selected = false;
            }
        }

        // コンテキストメニューフォーム表示・更新
        public override void OnShownContextForm(ContextForm contextForm)
        {
        }

        // 選択オブジェクトから頂上ﾄﾗｯｶｰ作成
        private bool CreateTrackers()
        {
            Tracker tracker;
            FlexiblePipe flexiblePipe = GetFlexiblePipe();
            if (flexiblePipe == null)
            {
                return false;
            }

            // Trackers are bound to the current viewport and layout, so none can be placed without
            // a viewport.
            if (CurrentViewport == null)
            {
                return false;
            }
            // 頂上の数
            if (flexiblePipe.VertexCount < 5)
            {
                return false;
            }

            // The first two and last two vertices are never offered, so at least five vertices are
            // needed for one handle. Example: 7 vertices give trackers for indices 2, 3 and 4,
            // stored at list positions 0, 1 and 2.
            for (int index = 2; index < flexiblePipe.VertexCount - 2; index++)
            {
                tracker = new Tracker();
                tracker.ClientColorNo = SystemColorNo.Magenta;
                tracker.CursorName = "SelectEntitySub";
                tracker.ToolTipText = "Delete top.";
                // Every tracker shares one click handler, which identifies the vertex by the
                // tracker's position in this list.
                tracker.Clicked += new TrackerEventHandler(TrackerClickedEvent);

                tracker.LayoutID = CurrentLayoutID;
                tracker.Viewport = CurrentViewport;
                Point point = flexiblePipe.get_VertexPoint(index);
                tracker.Point = point;
                tracker.Visible = true;

                this.trackers.Add(tracker);
                // Kept in the local list for the index lookup and also registered with the command
                // for display.
                AddTracker(tracker);
            }

            Invalidate();
            return true;
        }

        // 選択対象オブジェクトからﾌﾚｷｼﾌﾞﾙﾊﾟｲﾌﾟ取得
        private FlexiblePipe GetFlexiblePipe()
        {
            foreach (DbEntity entity in this.entities.Values)
            {
                // Matches the exact type, so subclasses of FlexiblePipe are skipped here even
                // though the selection checks accept them with 'is'.
                if (entity.GetType() == typeof(FlexiblePipe))
                {
                    return (entity as FlexiblePipe);
                }
            }
            return null;
        }

        // ﾄﾗｯｶｰがｸﾘｯｸされたときに呼出される
        private void TrackerClickedEvent(Tracker tracker, TrackerEventArgs e)
        {
            int index = -1;
            for (int tIndex = 0; tIndex < this.trackers.Count; tIndex++)
            {
                if (tracker == this.trackers[tIndex])
                {
                    // Adds two to map the list position back to the vertex index, mirroring the
                    // loop start in CreateTrackers.
                    index = tIndex + 2;
                    break;
                }
            }
            if (index < 0)
            {
                return;
            }

            // 選択ﾌﾚｷｼﾌﾞﾙﾊﾟｲﾌﾟ
            FlexiblePipe flexiblePipe = GetFlexiblePipe();
            PointArray points = flexiblePipe.VertexPoints;

            // 中点を求める
            int indexNext = index + 1;
            int indexPrev = index - 1;
            // The clicked vertex is first moved to the midpoint of its neighbours and applied, so
            // the pipe is straight there before the vertex is removed. Example: neighbours (0,0)
            // and (4,2) put it at (2,1).
            Point newPoint = (points[indexPrev] + points[indexNext]) * 0.5;
            points[index] = newPoint;

            // 頂点設定
            flexiblePipe.Set(points);

            // チェインアイテム取得
            ChainedItem chainedItem = null;
            // Only a vertex next to an end can affect a chained item: index 2 checks the start
            // side and Count-3 (the count before removal) the end side. With five vertices the
            // only handle is index 2, so only the start side is examined.
            if (index == 2)
            {
                // 始点から
                chainedItem = flexiblePipe.GetChainedItem((short)1);
                if (chainedItem != null)
                {
                    // The chained item is kept for re-aiming only if it is end-connected or
                    // flexible; otherwise it is left untouched.
                    if ((chainedItem.ConnectEnd == false) && (chainedItem.IsFlexible() == false))
                    {
                        chainedItem = null;
                    }
                }
            }
            else if (index == (points.Count - 3))
            {
                // 終端から
                chainedItem = flexiblePipe.GetChainedItem((short)2);
                if (chainedItem != null)
                {
                    if ((chainedItem.ConnectEnd == false) && (chainedItem.IsFlexible() == false))
                    {
                        chainedItem = null;
                    }
                }
            }

            // 頂点削除
            points.RemoveAt(index);

            // 頂点設定
            flexiblePipe.Set(points);

            // 方向変更
            if (chainedItem != null)
            {
                // On the start side index becomes 1. The start point snaps to the item centre,
                // vertex 1 becomes the midpoint between it and vertex 2, and the item is aimed
                // from vertex 2 towards the start point.
                if ((index == 2) && (points.Count > 2))
                {
                    index = 1;
                    // Ｌ型をＺ型に変更
                    Point basePoint = chainedItem.CenterPoint;
                    points[0] = basePoint;
                    Point prevPoint = points[2];
                    Point midPoint = (points[0] + prevPoint) * 0.5;
                    points[1] = midPoint;
                    // 終点
                    Point destPoint = points[2];
                    // When the start point lies on vertex 2 there is no usable direction, so the
                    // item's vector is left as it was.
                    if (points[0].IsNear(destPoint) == false)
                    {
                        //　配管の取出し方向
                        Point vector = (points[0] - points[2]).UnitVector();
                        chainedItem.Vector = vector;
                    }
                }
                else if ((index == (points.Count - 2)) && (points.Count > 2))
                {
                    // Ｌ型をＺ型に変更
                    Point basePoint = chainedItem.CenterPoint;
                    // On the end side the removal has shortened the list by one, so the original
                    // Count-3 index now equals Count-2. indexNext is the last vertex and snaps to
                    // the item centre, and the item is aimed from vertex indexPrev towards it.
                    points[indexNext] = basePoint;
                    Point nextPoint = points[indexPrev];
                    Point midPoint = (points[indexNext] + nextPoint) * 0.5;
                    points[index] = midPoint;
                    // 終点
                    Point destPoint = points[indexPrev];
                    if (points[indexNext].IsNear(destPoint) == false)
                    {
                        //　配管の取出し方向
                        Point vector = (points[indexNext] - points[indexPrev]).UnitVector();
                        chainedItem.Vector = vector;
                    }
                }
                // The item gets its new direction before the points are applied. The midpoint just
                // written at index is then removed, joining the snapped end point directly to its
                // inner neighbour. Example: 7 vertices become 6 after the deletion and 5 after
                // this removal.
                flexiblePipe.UpdateChainedItem(chainedItem);

                // 頂点設定
                flexiblePipe.Set(points);

                // 始点/終点削除
                points.RemoveAt(index);

                // 頂点設定
                flexiblePipe.Set(points);
            }

            // 容器のﾉｰﾄﾞ更新
            Container container = FindEntity(flexiblePipe.ContainerID) as Container;
            if (container != null)
            {
                // The container rebuilds its route nodes from the final point list and the chained
                // item, which is null when no end item was re-aimed.
                container.FlexibleRouteNodeContainer(flexiblePipe, points, chainedItem);
            }

            // Route annotation texts linked to the pipe follow its new shape before the changes
            // are flushed.
            ReviceRouteInfomationPoint(flexiblePipe);

            FlushUpdateEntities();
            Invalidate();

            // ﾘﾌﾄ高さ更新、静圧更新
            Calc_UpdateLiftingHeight();
            Calc_UpdateStaticPressure();

            // ﾄﾗｯｶｰ解放
            this.trackers.Clear();
            // Both the local list and the registered trackers are cleared, so old handles cannot
            // map to shifted vertex indices.
            ClearTracker();

            // ｺﾏﾝﾄﾞ終了
            if (ObjectStart)
            {
                CommandEnd();
            }
            else
            {
                // When the pipe was picked in this command, handles are rebuilt for the shortened
                // pipe so more vertices can be deleted. Once it has fewer than five vertices the
                // selection is reset and picking starts over.
                if (CreateTrackers() == false)
                {
                    this.entities = null;
                    this.selectEntity.Clear();
                    this.selected = false;

                    OperationMessage = "Choose pipe and duct to delete top";
                    SelectItem = this.selectEntity;
                }
            }
        }

        /// <summary>
        /// ﾙｰﾄ注記再生成
        /// </summary>
        /// <param name="remakeEntity">新規オブジェクト</param>
        private void ReviceRouteInfomationPoint(FacilityEntity remakeEntity)
        {
            // Nothing is done unless the entity is a route that is linked and has a non-empty link
            // list.
            if (remakeEntity == null)
            {
                return;
            }
            // ﾙｰﾄﾁｪｯｸ
            if (remakeEntity.IsRoute() == false)
            {
                return;
            }
            // 注記文字列
            if (remakeEntity.IsLinked() == false)
            {
                return;
            }
            // ﾘﾝｸｷｰ取得
            List<uint> linkedList = remakeEntity.GetLinkedList();
            if (linkedList == null)
            {
                return;
            }
            if (linkedList.Count == 0)
            {
                return;
            }

            // ﾙｰﾄ注記更新
            foreach (uint id in linkedList)
            {
                // Ids that no longer resolve, or that resolve to something other than a
                // RouteInfomationText, are skipped.
                DbEntity linkedEntity = FindEntity(id);
                if (linkedEntity == null)
                {
                    continue;
                }

                RouteInfomationText routeInfomationText = linkedEntity as RouteInfomationText;
                if (routeInfomationText == null)
                {
                    continue;
                }

                Point basePoint = routeInfomationText.BasePoint;
                // Each text keeps its own base point; only its link to the reshaped entity is
                // recomputed.
                routeInfomationText.UpdateLinkPoint(remakeEntity, basePoint);
            }
        }
    }
}
