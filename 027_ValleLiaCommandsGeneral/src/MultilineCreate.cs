/*
 * Builds a set of parallel lines (a multiline) through points the user picks, joining each vertex
 * with a mitred corner or with concentric arcs, as chosen on a MultilineCreatePanel. SetEntity
 * rebuilds the whole preview from the picks whenever the mouse moves or leaves or the panel
 * changes. In that rebuild, AddEntity appends empty pieces at each vertex, and SetOnestreet then
 * stretches the newest pieces to the next point and shapes the corner behind them. The entity
 * lists and group IDs are state shared by these methods and recreated on every rebuild. Enter
 * deletes collapsed pieces, commits the rest with FlushUpdateEntities and resets for the next
 * multiline.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using Arc = ValleLia.Entities.General.Arc;
using Line = ValleLia.Entities.General.Line;
using Point = ValleLia.Math.Point;
namespace ValleLia.Commands.General
{
	public class MultilineCreate:Command
	{

        //パネル
        MultilineCreatePanel panel;
        //始点･終点の設定
        SelectPoint selectPoint;
        /// <summary>
        /// Latest mouse point, kept so a panel change can redraw the rubber-band segment.
        /// </summary>
        SelectedPoint lastTempPoint;

        /// <summary>
        /// One list per parallel line, holding per vertex a Line followed, when edges are not Edge,
        /// by an Arc; SetOnestreet finds a vertex's pieces by index (vertex × pieces), so this
        /// interleaving must hold.
        /// </summary>
        List<CommonEntity>[] entities;
        /// <summary>
        /// One group ID per parallel line, so all pieces of one line share a group; fresh IDs are
        /// drawn on every SetEntity call.
        /// </summary>
        uint[] groupIds;

        /// <summary>
        /// Set by the first pick; Enter only commits while it is set.
        /// </summary>
        bool creatingFlag;
        /// <summary>
        /// Pick count seen at the previous OnSelectChangedPoint, used to tell an added point from a
        /// removed one.
        /// </summary>
        int prvSelectPointCount;

        bool sevErrorMode;
        const string LayerInitialKey = "図形\\2D図形\\";
		public MultilineCreate()
		{

        }
        /// <summary>
        /// Appends one vertex: for each parallel line, a zero-length Line at point, plus a zero Arc
        /// when edges are rounded, all placed on the first pick's layout, viewport and floor.
        /// SetOnestreet later stretches these pieces; any that are never stretched stay zero and
        /// OnEnter deletes them. Nothing is added when there is no first pick.
        /// </summary>
        public void AddEntity(Point point,int pcount)
        {
            Line line;
            SelectedPoint tempPoint;
            Arc arc;
            tempPoint = selectPoint[0];
            if (tempPoint == null)
            {
                GC.KeepAlive(this);
                return;
            }
            for (int i = 0; i < panel.LineCount; i++)
            {
                line = (Line)CreateEntity(typeof(Line));
                line.SetCommonMode(tempPoint.Layout, tempPoint.Viewport, DesignPanel.ModelMode, tempPoint.BaseFloor);
                line.GroupID = groupIds[i];
                line.StartPoint = point;
                line.EndPoint = point;
                entities[i].Add(line);

                if (panel.LineEdgeType != MultilineCreatePanel.EdgeType.Edge)
                {
                    arc = (Arc)CreateEntity(typeof(Arc));
                    arc.SetCommonMode(tempPoint.Layout, tempPoint.Viewport, DesignPanel.ModelMode, tempPoint.BaseFloor);
                    arc.GroupID = groupIds[i];
                    arc.CenterPoint = point;
                    arc.Radius = 0;
                    arc.StartAngle = 0;
                    arc.EndAngle = 0;
                    arc.Normal = selectPoint[0].Normal;
                    entities[i].Add(arc);
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Lays the segment from the last added vertex (previous) to point out as one piece of
        /// each parallel line, and joins it to the segment before it (from beforePrevious) at
        /// the previous vertex: a mitre for plain edges, concentric arcs for rounded edges (the
        /// panel's radius is the innermost line's for CircleRad, the picked path's for
        /// CircleCen). Lines are offset to the left of the path (seen along the plane normal):
        /// Left keeps the path as the leftmost line, Right as the rightmost, Center in the middle.
        /// </summary>
        void SetOnestreet(Point point, Point previous, Point beforePrevious)
        {
            // Entities per vertex in each list: 2 (Line, Arc) for rounded edges, 1 for Edge.
            int pieces = panel.LineEdgeType != MultilineCreatePanel.EdgeType.Edge ? 2 : 1;
            // Vertices already appended; the newest Line, at index (vertexCount - 1) × pieces, is
            // the one stretched to point.
            int vertexCount = entities[0].Count / pieces;
            Point normal = selectPoint[0].Normal.UnitVector();
            Point u = (point - previous).UnitVector();
            // With no vertex yet, or with no direction for the new segment, everything is left
            // unchanged.
            if (vertexCount < 1 || u == Point.Empty)
            {
                GC.KeepAlive(this);
                return;
            }
            Point left = Point.Cross(normal, u);
            Point u0 = Point.Empty;
            // u0 stays empty for the first segment, so no corner is built and that segment starts
            // at previous.
            if (vertexCount >= 2)
            {
                u0 = (previous - beforePrevious).UnitVector();
            }
            Point left0 = Point.Cross(normal, u0);
            // Positive for a left turn (counterclockwise about the normal), negative for a right
            // turn, zero when going straight on or doubling back.
            double turn = Point.Dot(Point.Cross(u0, u), normal);
            double sign = turn >= 0 ? 1 : -1;
            // Turn angle between the two directions, 0 for straight on; the dot product is clamped
            // to [-1, 1] so rounding cannot push Acos out of its range.
            double phi = System.Math.Acos(System.Math.Max(-1.0, System.Math.Min(1.0, Point.Dot(u0, u))));
            // Arcs are built only at a real corner: not on the first segment, not when going
            // straight on and not when doubling back.
            bool round = pieces == 2 && u0 != Point.Empty && phi > 1e-9 && System.Math.PI - phi > 1e-9;

            int count = entities.Length;
            double[] offsets = new double[count];
            double innermost = double.MinValue;
            // Worked offsets for 3 lines spaced 10 apart: Left gives 0, -10, -20; Right gives 0,
            // 10, 20; Center gives 10, 0, -10.
            for (int i = 0; i < count; i++)
            {
                switch (panel.LineAlignment)
                {
                    case MultilineCreatePanel.Alignment.Left: offsets[i] = -i * panel.LineRange; break;
                    case MultilineCreatePanel.Alignment.Right: offsets[i] = i * panel.LineRange; break;
                    default: offsets[i] = ((count - 1) * 0.5 - i) * panel.LineRange; break;
                }
                // innermost is the largest offset towards the inside of the turn, that is, the
                // line nearest the corner's centre.
                innermost = System.Math.Max(innermost, sign * offsets[i]);
            }
            // Radius at the picked path itself (offset 0). Example: Center alignment with offsets
            // 10, 0, -10, a left turn and CircleRadRadius 5 gives innermost 10 and centerRadius
            // 15, so the lines get radii 5, 15 and 25.
            double centerRadius = panel.LineEdgeType == MultilineCreatePanel.EdgeType.CircleRad ? panel.CircleRadRadius + innermost : panel.CircleCenRadius;
            // Distance from the vertex to the tangent points, back along the incoming direction
            // and forward along the outgoing one; for a 90° turn it equals centerRadius.
            double tangent = round ? centerRadius * System.Math.Tan(phi * 0.5) : 0;
            // The shared centre lies on the inside of the turn, centerRadius away from the
            // incoming path at its tangent point.
            Point center = previous - u0 * tangent + left0 * (sign * centerRadius);

            for (int i = 0; i < count; i++)
            {
                double o = offsets[i];
                // The newest Line of this parallel line; its end always follows point.
                Line line = (Line)entities[i][(vertexCount - 1) * pieces];
                line.EndPoint = point + left * o;
                Point start = previous + left * o;
                if (u0 != Point.Empty)
                {
                    Line before = (Line)entities[i][(vertexCount - 2) * pieces];
                    Arc arc = pieces == 2 ? (Arc)entities[i][(vertexCount - 1) * pieces + 1] : null;
                    // A line's radius shrinks on the inside of the turn and grows on the outside;
                    // a line whose radius comes out zero or negative falls back to a mitre.
                    double radius = centerRadius - sign * o;
                    if (round && radius > 1e-9)
                    {
                        // p1 ends the previous Line and start begins this one; both lie radius
                        // away from center.
                        Point p1 = previous - u0 * tangent + left0 * o;
                        start = previous + u * tangent + left * o;
                        before.EndPoint = p1;
                        arc.CenterPoint = center;
                        arc.Radius = radius;
                        double a1 = GetPlaneAngle(arc, center, p1);
                        double a2 = GetPlaneAngle(arc, center, start);
                        // The two angles are swapped for a right turn, so which tangent point
                        // becomes StartAngle depends on the turn direction.
                        arc.StartAngle = sign > 0 ? a1 : a2;
                        arc.EndAngle = sign > 0 ? a2 : a1;
                    }
                    else
                    {
                        // Mitre: where the two offset lines meet; collinear segments meet at
                        // the vertex's offset point.
                        Point beforeStart = previous + left0 * o;
                        if (System.Math.Abs(turn) > 1e-9)
                        {
                            // Solves for the point beforeStart + u0·t that lies on the outgoing
                            // offset line. Example: u0 = x, u = y, normal = z, o = 10, previous at
                            // the origin gives beforeStart (0,10), start (-10,0), turn 1, t = -10
                            // and corner (-10,10).
                            double t = Point.Dot(Point.Cross(start - beforeStart, u), normal) / turn;
                            start = beforeStart + u0 * t;
                        }
                        before.EndPoint = System.Math.Abs(turn) > 1e-9 ? start : beforeStart;
                        if (arc != null)
                        {
                            // An Arc left unused is collapsed to zero so that OnEnter deletes it.
                            arc.Radius = 0;
                            arc.StartAngle = 0;
                            arc.EndAngle = 0;
                        }
                    }
                }
                line.StartPoint = start;
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// The angle of point about center in the arc's plane, as the arc's StartAngle and
        /// EndAngle are measured.
        /// </summary>
        static double GetPlaneAngle(Arc arc, Point center, Point point)
        {
            Matrix matrix = Matrix.ToPlane(arc.Normal, arc.Vector);
            // Subtracting after the transform gives the vector from center to point in plane
            // coordinates, and its XY angle is returned.
            return (point * matrix - center * matrix).AngleXY();
        }
        public void SetEntity(SelectedPoint tempPoint)
        {

            // The whole preview is rebuilt from the picks on each call: pending updates are
            // cancelled, then the lists and group IDs are recreated.
            CancelUpdateEntities();
            int index;
            if (entities != null)
            {
                foreach (var item in entities)
                {
                    item.Clear();
                }
                entities = null;
            }
            entities = new List<CommonEntity>[panel.LineCount];
            for (int i = 0; i < entities.Length; i++)
            {
                entities[i] = new List<CommonEntity>();
            }
            if (groupIds != null)
            {
                groupIds = null;
            }
            groupIds = new uint[panel.LineCount];
            for (int i = 0; i < groupIds.Length; i++)
            {
                groupIds[i] = GetNewGroupID();
            }
            if (selectPoint.Count > 0)
            {
                //途中で保持している座標の間に線を描く
                for (int i = 0; i < selectPoint.Count; i++)
                {
                    // Each point first stretches the previous vertex's pieces to itself, then
                    // appends its own. For picks p0, p1, p2: i = 1 lays p0→p1 with no corner, and
                    // i = 2 lays p1→p2 and builds the corner at p1, leaving zero pieces at p2.
                    if (i >= 2)
                    {
                        index = i - 1;
                        SetOnestreet(selectPoint[i].Point, selectPoint[index].Point, selectPoint[index - 1].Point);
                    }
                    else if (i >= 1)
                    {
                        SetOnestreet(selectPoint[i].Point, selectPoint[i - 1].Point, new Point());
                    }
                    AddEntity(selectPoint[i].Point, i + 1);
                }
                SelectedPoint selected;
                selected = selectPoint[0];
                // Pen, width, pattern and layer from the panels are applied on every rebuild, so a
                // panel change shows at once.
                foreach (var item in entities)
                {
                    foreach (CommonEntity entity in item)
                    {
                        entity.SetCommonMode(selected.Layout, selected.Viewport, DesignPanel.ModelMode, selected.BaseFloor);
                        entity.PenColor = DesignPanel.Color;
                        entity.PenWidth = DesignPanel.Width;
                        entity.PenPattern = DesignPanel.Pattern;
                        entity.LayerID = GetLayerID();
                    }
                }
                //任意の点を一つの線とみなして描画する
                if (tempPoint != null)
                {
                    if (selectPoint.Count > 1)
                    {
                        index = selectPoint.Count - 2;
                        SetOnestreet(tempPoint.Point, selectPoint[selectPoint.Count - 1].Point, selectPoint[index].Point);
                    }
                    else
                    {
                        SetOnestreet(tempPoint.Point, selectPoint[selectPoint.Count - 1].Point, new Point());
                    }
                }
            }
            GC.KeepAlive(this);
        }
        //パネル情報が変更された場合呼び出される
        private void PanelChanged(object sender, EventArgs e)
        {
            // Rebuilds with the last mouse point so the preview shows the new settings
            // immediately.
            SetEntity(lastTempPoint);
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Any preselected entities are dropped, since this command only takes points.
            selectEntity.Clear();

            AddLayerPanel(LayerPanelValueType.Entity, LayerInitialKey);
            AddDesignPanel(DesignPanelValueType.All, true, true, true, false, true);

			panel=new MultilineCreatePanel();
            AddPanel(panel, 20);

            //Height面板
            AddHeightPanel("Figure2D");
            //始点･終点の設定
            selectPoint = new SelectPoint();
            selectPoint.CheckLayerAndBaseFloor = true;

            entities = null;
            groupIds = null;
            creatingFlag = false;
            sevErrorMode = false;

			return true;
		}
        //コマンドを執行する直前に呼ばれる｡
        public override void OnStart()
        {
            //パネル情報が変更された場合のイベントを結び付け
            panel.PanelChanged += PanelChanged;

            OperationMessage = "マルチラインの頂点を２点以上､指定します";
            lastTempPoint = null;
            // Point picks go into selectPoint, which OnSelectChangedPoint then reads.
            SelectItem = selectPoint;
            prvSelectPointCount = 0;

            SetLayerInitial(LayerInitialKey);
        }
        //終了する直前に呼ばれる
        public override void OnEnd()
        {
            selectPoint.Clear();
            GC.KeepAlive(this);
        }


        public override void OnModeChanged()
        {
        }

        //ENTERキーが押された場合の処理
        //ポイント指定モードの場合のみ呼ばれる
        public override void OnEnter()
        {
            // With no multiline in progress, Enter ends the command instead.
            if (!creatingFlag)
            {
                CommandEnd();
                return;
            }
            lastTempPoint = null;
            // Rebuilding without the mouse point leaves the last vertex's pieces at zero length,
            // so they are removed below.
            SetEntity(null);
            Arc arc;
            foreach (List<CommonEntity> entityList in entities)
            {
                foreach (CommonEntity entity in entityList)
                {
                    Line line;
                    line = entity as Line;
                    arc = entity as Arc;
                    if (line != null)
                    {
                        if (line.Length == 0)
                        {
                            line.Delete();
                        }
                    }
                    if (arc != null)
                    {
                        // Arcs that never became a corner keep both angles at 0.
                        if ((arc.StartAngle == 0 && arc.EndAngle == 0) || arc.Length == 0)
                        {
                            arc.Delete();
                        }
                    }
                }
                if (entityList is IDisposable)
                {
                    ((IDisposable)entityList).Dispose();
                }
            }
            entities = null;
            groupIds = null;
            // Commits the remaining pieces; the reset that follows lets a new multiline start
            // within the same command.
            FlushUpdateEntities();
            creatingFlag = false;
            selectPoint.Clear();
            selectPoint.SetBasePoint();
            prvSelectPointCount = 0;
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        //BACKキーが押された場合の処理
        //ポイント指定モードの場合のみ呼ばれる
        public override void OnBack()
        {
            // Undoes the last committed change if there is one; otherwise Back ends the command.
            if (FlushCount > 0)
            {
                Undo();
            }
            else
            {
                CommandEnd();
            }
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        //ContextFormが作成されたときによばれる
        public override void OnShownContextForm(ContextForm contextForm)
        {
            ContextPanel panel;
            MultilineCreatePanel setpanel;
            panel = new ContextPanel();
            // The context form gets its own panel, filled from the command's panel, plus the
            // height panel.
            setpanel = new MultilineCreatePanel();
            setpanel.InitContextPanel(this.panel);
            panel.AddControl(setpanel);
            AddHeightPanelToContextPanel(panel);
            contextForm.Panel = panel;
            GC.KeepAlive(this);
        }
        //マウスが動いたときに呼ばれる
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            lastTempPoint = tempItem;
            // Stores the point for PanelChanged and redraws the preview with the rubber-band
            // segment.
            SetEntity(tempItem);
        }

        //マウスがForm上から外れたときに呼ばれる
        public override void OnLeavePoint()
        {
            lastTempPoint = null;
            // Dropping the mouse point removes the rubber-band segment from the preview.
            SetEntity(null);
        }

        //各ポイントにコマンドがフォーカスしたときに呼ばれる
        public override void OnSelectChangedPoint()
        {
            // The lists exist only after SetEntity has run (on mouse move, leave or panel change);
            // a pick made before that is cleared in the else branch.
            if (entities != null && groupIds != null)
            {
                if (selectPoint.Count > 0)
                {
                    if (!creatingFlag)
                    {
                        creatingFlag = true;
                    }
                    // Fewer picks than last time means one was removed, which needs a full
                    // rebuild; otherwise the new pick only needs its pieces appended, and the next
                    // mouse move stretches them.
                    if (prvSelectPointCount > selectPoint.Count)
                    {
                        SetEntity(null);
                    }
                    else
                    {
                        AddEntity(selectPoint[selectPoint.Count - 1].Point, selectPoint.Count);
                    }
                    // Later picks are taken relative to the last vertex.
                    selectPoint.SetBasePoint(selectPoint[selectPoint.Count - 1].Point);
                    panel.LineRangeUpdate();
                }
                else
                {
                    selectPoint.SetBasePoint();
                }
                prvSelectPointCount = selectPoint.Count;
            }
            else
            {
                creatingFlag = false;
                selectPoint.Clear();
                selectPoint.SetBasePoint();
                prvSelectPointCount = 0;
            }
        }
    }
}
