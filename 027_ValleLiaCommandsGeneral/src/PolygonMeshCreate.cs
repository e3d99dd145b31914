/*
 * Runs an interactive command that either creates a new quad polygon mesh entity or edits one that
 * was selected, in modes chosen on a bottom panel or a context panel: adding faces from four
 * picked points, from an edge plus two points, or from two edges; moving or deleting vertices;
 * deleting, reversing or joining faces; and changing edge flags. EditTypeChanged is the hub. It
 * resets the per-mode state, records the committed vertex count, and then either arms point
 * picking or builds clickable trackers on vertices, edge midpoints or face centers. Most edits
 * read the shape with GetShape, change it, store it with SetShape, commit with FlushUpdateEntities
 * and then run EditTypeChanged again, so the trackers match the new indices. Cursor moves show
 * uncommitted previews through SetEntity or SetAtPoint, and CancelUpdateEntities discards such a
 * preview before the next action. Trackers pass vertex, edge and face indices back to the click
 * handler as parenthesized numbers in their CursorName.
 */
namespace ValleLia.Commands.General
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using ValleLia.Entities;
    using ValleLia.Entities.General;
    using ValleLia.Math;
    using ValleLia.Forms;
    using ValleLia.Tools;
    using ValleLia.Drawing;
    using System.Runtime.InteropServices;
    using Point = ValleLia.Math.Point;
    using PointF = ValleLia.Math.PointF;
    using Line = ValleLia.Math.Line;

    /// <summary>
    /// 面データ クラス
    /// </summary>
    public class PolygonMeshCreate : Command
    {
        /// <summary>
        /// Holds the points picked on screen for the add modes and for the move target.
        /// EditTypeChanged clears it, and it becomes the active SelectItem whenever the command is
        /// waiting for points.
        /// </summary>
        private SelectPoint         cmdSelectPoint;                                  // 画面上で選択した点の管理
        /// <summary>
        /// The selection passed to OnInitialize. It is cleared there once the mesh has been taken,
        /// and cleared again in OnEnd only when the command was not started on an object.
        /// </summary>
        private SelectEntity        cmdSelectEntity;                                 // 画面上で選択した図形

        /// <summary>
        /// Backing field of the PolygonMesh property. In create mode it stays null until
        /// EditTypeChanged or SetEntity creates the entity, and OnBack sets it back to null once
        /// every committed step has been undone.
        /// </summary>
        private ValleLia.Entities.General.PolygonMesh polygonMesh;                     // ポリゴン メッシュ図形

        /// <summary>
        /// ポリゴン メッシュ図形
        /// </summary>
        public ValleLia.Entities.General.PolygonMesh PolygonMesh
        {
            get
            {
                // Creates an entity through the base command when none is held or when the held
                // one reports IsStatusEnable as false. Reading the property therefore never
                // returns null, but it can swap the edited entity for a new empty one. Code that
                // must not create an entity tests the field instead.
                if (this.polygonMesh == null || !this.polygonMesh.IsStatusEnable)
                {
                    this.polygonMesh = (ValleLia.Entities.General.PolygonMesh)base.CreateEntity(typeof(ValleLia.Entities.General.PolygonMesh));
                }
                GC.KeepAlive(this);
                return this.polygonMesh;
            }
        }

        /// <summary>
        /// Bottom panel that supplies the edit mode, edge flag, back-face option, base-point option
        /// and angle, and raises the button and mode events wired in OnStart.
        /// </summary>
        private PolygonMeshCreatePanel panel;                           // コマンド・ボトムパネル

        /// <summary>
        /// Vertex count recorded by EditTypeChanged. SetEntity trims the shape back to this count
        /// before every rebuild, so repeated previews do not pile up vertices.
        /// </summary>
        private int vertexSizeBuf;                                      // 頂点数

        /// <summary>
        /// Index of the vertex being dragged in PointMove mode, or -1 while none is chosen.
        /// OnMovePoint, OnSetBasePointChanged and the merge in OnSelectChangedPoint depend on it.
        /// </summary>
        private int moveIndex;                                          // 移動する点のインデックス

        /// <summary>
        /// Endpoints of the edge chosen by a tracker click in PointAdd2 and FaceAdd modes, both -1
        /// when no edge is chosen. In FaceAdd the pair is the first edge, and the command waits for
        /// a second one.
        /// </summary>
        private int add2Vertex0;                                        // ２点追加する端点
        private int add2Vertex1;                                        // ２点追加する端点

        /// <summary>
        /// Edge held by a mouse press in FaceJoin mode, and in RidgeChange under Debug; -1 when
        /// none is held. OnMouseUp applies the edit and resets them. OnMouseMove follows the
        /// hovered edge only while they are unset.
        /// </summary>
        private int selectVertex0;                                      // 選択する端点
        private int selectVertex1;                                      // 選択する端点

        /// <summary>
        /// True only when the command starts with the Create argument. It lets SetEntity create a
        /// new entity and style it from the design panel, it gates the layer check in
        /// OnSelectingPoint, and it lets OnBack drop a fully undone mesh.
        /// </summary>
        private bool createMesh;                                        // メッシュを作成した。

        /// <summary>
        /// Key shared by the layer panel added in OnInitialize and the initial layer applied in
        /// OnStart.
        /// </summary>
        private const string LayerInitialKey = "図形\\立体図形\\";

        /// <summary>
        /// Layout and viewport in which the mesh is shown. In edit mode they come from the selected
        /// entity; SetEntity updates them from the latest point. They are used for back-face tests,
        /// tracker placement, edge hit testing and the rubber line.
        /// </summary>
        private ValleLia.Drawing.Layout activeLayout;                     // 表示中の図面
        private ValleLia.Drawing.Viewport activeViewport;                 // 表示中のビューポート

        /// <summary>
        /// 稜線
        /// </summary>
        private RubberOfRidgeLine rubberItem;                           // ラバー アイテム

        /// <summary>
        /// コンストラクター
        /// </summary>
        public PolygonMeshCreate()
        {
            // Every index starts at -1, the value the handlers test to tell whether a vertex or
            // edge has been chosen yet.
            this.moveIndex = -1;
            this.add2Vertex0 = -1;
            this.add2Vertex1 = -1;
            this.selectVertex0 = -1;
            this.selectVertex1 = -1;
            this.vertexSizeBuf = 0;
        }

        /// <summary>
        /// 座標の変換
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private static Point ToPoint(PointF point)
        {
            // Copies the three float coordinates into a Point, so the Line geometry in FaceAdd and
            // in the edge search can use mesh vertex positions.
            return new Point(point.X, point.Y, point.Z);
        }

        /// <summary>
        /// 図形の編集
        /// </summary>
        /// <param name="point0"></param>
        private void SetEntity(SelectedPoint point0)
        {
            // 表示中のビューポートを設定
            if (point0 != null)
            {
                // A live cursor point wins. Otherwise the last picked point supplies the view.
                // When neither exists, the previous layout and viewport are kept.
                this.activeLayout = point0.Layout;
                this.activeViewport = point0.Viewport;
            }
            else if (0 < this.cmdSelectPoint.Count)
            {
                this.activeLayout = this.cmdSelectPoint[this.cmdSelectPoint.Count - 1].Layout;
                this.activeViewport = this.cmdSelectPoint[this.cmdSelectPoint.Count - 1].Viewport;
            }

            // In create mode this makes sure an entity exists before the style below is applied to
            // it.
            if ((this.createMesh) && this.polygonMesh == null)
            {
                this.polygonMesh = (ValleLia.Entities.General.PolygonMesh)base.CreateEntity(typeof(ValleLia.Entities.General.PolygonMesh));
            }

            // Only a mesh made by this command takes its layer, pen and paint settings from the
            // panels. An edited mesh keeps its own style.
            if (this.createMesh)
            {
                ValleLia.Drawing.Viewport viewport = this.activeViewport;
                ValleLia.Drawing.Layout activeLayout = this.activeLayout;

                // Ties the entity to the current layout, viewport and the design panel's model
                // mode before the shape is written.
                this.PolygonMesh.SetCommonMode(activeLayout, viewport, this.DesignPanel.ModelMode);

                this.PolygonMesh.LayerID = base.GetLayerID();

                // ペンの色
                this.PolygonMesh.PenColor = this.DesignPanel.Color;

                // ペンの太さ
                this.PolygonMesh.PenWidth = this.DesignPanel.Width;

                // ペン種類
                this.PolygonMesh.PenPattern = this.DesignPanel.Pattern;

                // ペイント
                this.PolygonMesh.Paint = this.DesignPanel.Paint;
            }

            // The shape is changed locally below and stored through SetShape at the end of the
            // method.
            ValleLia.Math.PolygonMesh targetMesh = this.PolygonMesh.GetShape();

            // Removes the vertices added after the vertexSizeBuf count, newest first. For example,
            // with a count of 8 and 10 vertices left by the last preview, indices 9 and then 8 are
            // removed. The committed 8 remain before the picked points are added again.
            if (this.vertexSizeBuf < targetMesh.VertexCount)
            {
                do
                {
                    targetMesh.RemoveAtVertex(targetMesh.VertexCount - 1);
                }
                while (this.vertexSizeBuf < targetMesh.VertexCount);
            }

            // Ordered vertices that the loop below cuts into faces of up to four.
            List<ValleLia.Math.PolygonMesh.Vertex> vertexNos = new List<ValleLia.Math.PolygonMesh.Vertex>();             // 頂点リスト

            // In PointAdd2 mode the chosen edge's two vertices come first, so two picked points
            // complete a quad with that edge. Their order is the reverse of the clicked edge, as
            // set in TrackerClickedEvent.
            if (this.panel.EditType == PolygonMeshCreatePanel.PolygonMeshCreateType.PointAdd2)
            {
                vertexNos.Add(targetMesh.GetAtVertex(this.add2Vertex0));
                vertexNos.Add(targetMesh.GetAtVertex(this.add2Vertex1));
            }

            // Runs one step past the picked points. That extra step appends the live cursor point
            // when one was passed; when none was passed, it ends the loop.
            for (int i = 0; i <= cmdSelectPoint.Count; ++i)
            {
                SelectedPoint point;

                // 画面選択の点
                if (i < cmdSelectPoint.Count)
                {
                    point = cmdSelectPoint[i];
                }
                // 現在位置の点
                else if (point0 != null)
                {
                    point = point0;
                }
                else
                {
                    break;
                }

                // 座標に頂点を追加する
                PointF pf = (PointF)point.Point;
                // Each point goes through AddVertex, and the returned vertex is kept so it can be
                // placed in a face below.
                vertexNos.Add(targetMesh.AddVertex(pf, false));
            }

            // 面を追加する
            if (0 < vertexNos.Count)
            {
                // Walks the list in groups of four, with i pointing at the third slot. Vertices
                // i-2 to i+1 form one face, and slots past the end become null. With six vertices,
                // i=2 gives face (0,1,2,3) and i=6 gives (4,5,null,null). The loop stops at i=10
                // because 8 is not below 6.
                for (int i = 2; i - 2 < vertexNos.Count; i += 4)
                {
                    ValleLia.Math.PolygonMesh.Vertex B, C, D;

                    if (i + 1 < vertexNos.Count)
                    {
                        D = vertexNos[i + 1];
                    }
                    else
                    {
                        D = null;
                    }

                    if (i < vertexNos.Count)
                    {
                        C = vertexNos[i];
                    }
                    else
                    {
                        C = null;
                    }

                    if (i - 1 < vertexNos.Count)
                    {
                        B = vertexNos[i - 1];
                    }
                    else
                    {
                        B = null;
                    }

                    // Every edge of each new face gets the Ridge flag.
                    targetMesh.AddFace(vertexNos[i - 2], B, C, D, ValleLia.Math.Mesh.FaceEdgeFlags.Ridge, ValleLia.Math.Mesh.FaceEdgeFlags.Ridge, ValleLia.Math.Mesh.FaceEdgeFlags.Ridge, ValleLia.Math.Mesh.FaceEdgeFlags.Ridge);
                }
            }

            // 図形を生成する
            this.PolygonMesh.SetShape(targetMesh);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図形の編集
        /// </summary>
        private void CreateTrackers()
        {
            // Removes the previous trackers first, so indices from an earlier mesh state are not
            // left clickable.
            this.ClearTracker();

            PolygonMeshCreatePanel.PolygonMeshCreateType editType = this.panel.EditType;

            // Nothing is shown when there is no mesh or the mesh has no faces. Testing the field
            // first keeps the property getter from creating an entity here.
            if (this.polygonMesh != null && this.PolygonMesh.FaceCount != 0)
            {
                ValleLia.Drawing.Trackers tracker = new ValleLia.Drawing.Trackers();

                switch (editType)
                {
                // Vertex trackers: one for each vertex that belongs to at least one face, placed
                // on the vertex itself.
                case PolygonMeshCreatePanel.PolygonMeshCreateType.PointMove:
                case PolygonMeshCreatePanel.PolygonMeshCreateType.PointDelete:

                    ValleLia.Math.PolygonMesh vertexMesh = this.PolygonMesh.GetShape();

                    for (int i = 0; i < vertexMesh.VertexCount; ++i)
                    {
                        ValleLia.Math.PolygonMesh.Vertex vert = vertexMesh.GetAtVertex(i);

                        if (vert.Faces.Count <= 0)
                        {
                            continue;
                        }

                        // 表示方向チェック
                        if (this.panel.HideBackFace)
                        {
                            // With HideBackFace on, a vertex is shown when any of its faces has a
                            // normal with positive Z after the viewport transform. If k reaches
                            // the face count, every face points away and the vertex is skipped.
                            int k;
                            for (k = 0; k < vert.Faces.Count; ++k)
                            {
                                // 図面の裏表の判定
                                ValleLia.Math.Matrix matrix = this.activeViewport.TransformMatrix;
                                // The face normal is multiplied by the viewport matrix, so its Z
                                // sign tells whether the face points toward the viewer in this
                                // view.
                                Point normal = vert.Faces[k].Normal * matrix;

                                if (normal.Z > 0)
                                {
                                    break;
                                }
                            }

                            if (k == vert.Faces.Count)
                            {
                                continue;
                            }
                        }

                        ValleLia.Drawing.Tracker pointTracker = new ValleLia.Drawing.Tracker();

                        pointTracker.LayoutID = this.activeLayout.ID;
                        // TrackerClickedEvent reads the vertex index in parentheses back as
                        // parameter 0.
                        pointTracker.CursorName = string.Format("端点({0})", vert.Index);
                        pointTracker.Clicked += new TrackerEventHandler(this.TrackerClickedEvent);

                        if (editType == PolygonMeshCreatePanel.PolygonMeshCreateType.PointDelete)
                        {
                            // 頂点を削除
                            pointTracker.ToolTipText = "点を削除します。";
                            // Delete trackers are light red and move trackers are light yellow, so
                            // the two modes can be told apart on screen.
                            pointTracker.ClientColorNo = ValleLia.Tools.SystemColorNo.LightRed;
                        }
                        else if (editType == PolygonMeshCreatePanel.PolygonMeshCreateType.PointMove)
                        {
                            // 頂点を移動
                            pointTracker.ToolTipText = "点を移動します。";
                            pointTracker.ClientColorNo = ValleLia.Tools.SystemColorNo.LightYellow;
                        }

                        pointTracker.ToolTipText += " : " + string.Format(" 端点({0}) ", vert.Index);

                        Point normalPoint = new Point(vert.Point.X, vert.Point.Y, vert.Point.Z);
                        Point point3 = normalPoint;

                        pointTracker.Viewport = this.activeViewport;
                        // The tracker sits at the vertex's model position in the active viewport.
                        pointTracker.Point = point3;
                        tracker.Add(pointTracker);
                    }

                    break;

                // Edge trackers at edge midpoints, one for each undirected edge of the faces
                // shown. They are used for adding, joining or changing the flag along an edge.
                case PolygonMeshCreatePanel.PolygonMeshCreateType.PointAdd2:
                case PolygonMeshCreatePanel.PolygonMeshCreateType.FaceAdd:
                case PolygonMeshCreatePanel.PolygonMeshCreateType.RidgeChange:
                case PolygonMeshCreatePanel.PolygonMeshCreateType.FaceJoin:

                    ValleLia.Math.Mesh.FaceEdgeFlags edgeFlag = this.panel.EdgeFlag;
                    ValleLia.Math.PolygonMesh polygonMesh = this.PolygonMesh.GetShape();
                    // Square table indexed by vertex pairs, VertexCount by VertexCount. Both
                    // orders are marked, so an edge shared by two faces yields only one tracker.
                    bool[,] bits = new bool[polygonMesh.VertexCount, polygonMesh.VertexCount];

                    int idx = 0;
                    if (0 < polygonMesh.FaceCount)
                    {
                        do
                        {
                            ValleLia.Math.PolygonMesh.Face face = polygonMesh.GetAtFace(idx);

                            if (this.panel.HideBackFace)
                            {
                                ValleLia.Math.Matrix matrix = this.activeViewport.TransformMatrix;
                                Point normal = face.Normal * matrix;

                                // Back faces contribute no edges. idx is advanced here because
                                // continue jumps straight to the loop condition and would
                                // otherwise test the same face again.
                                if (normal.Z <= 0)
                                {
                                    idx++;

                                    continue;
                                }
                            }

                            // Each face has four vertex slots. Slot l and slot (l+1)%4 bound edge
                            // l, so slot 3 wraps to slot 0. Null slots, as in three-vertex faces,
                            // are skipped.
                            for (int l = 0; l < 4; l++)
                            {
                                ValleLia.Math.PolygonMesh.Vertex[] vertexs = face.Vertexs;

                                ValleLia.Math.PolygonMesh.Vertex vert1 = vertexs[l];
                                if (vert1 == null)
                                {
                                    continue;
                                }

                                int endVertexIdx = (l + 1) % 4;

                                ValleLia.Math.PolygonMesh.Vertex vert0 = vertexs[endVertexIdx];
                                if (vert0 == null)
                                {
                                    continue;
                                }

                                int normalVertexIdx1 = vert0.Index;
                                int normalVertexIdx0 = vert1.Index;

                                // An edge whose two slots hold the same vertex has no length and
                                // gets no tracker.
                                if (normalVertexIdx0 == normalVertexIdx1)
                                {
                                    continue;
                                }

                                if (bits[normalVertexIdx0, normalVertexIdx1] || bits[normalVertexIdx1, normalVertexIdx0])
                                {
                                    continue;
                                }

                                // The pair is marked before the mode filters below. An edge
                                // rejected here from its first face is therefore not tried again
                                // from its other face.
                                bits[normalVertexIdx0, normalVertexIdx1] = true;
                                bits[normalVertexIdx1, normalVertexIdx0] = true;

                                // 稜線を変更
                                if (editType == PolygonMeshCreatePanel.PolygonMeshCreateType.RidgeChange)
                                {
                                    // RidgeChange offers only edges whose flag on this face
                                    // differs from the flag chosen on the panel.
                                    if (edgeFlag == face.Flags[l])
                                    {
                                        continue;
                                    }
                                }
                                // 面を追加
                                else if (editType == PolygonMeshCreatePanel.PolygonMeshCreateType.FaceAdd)
                                {
                                    // Once a first edge is chosen in FaceAdd, that same edge in
                                    // the same direction is not offered again.
                                    if (this.add2Vertex0 == normalVertexIdx0 && this.add2Vertex1 == normalVertexIdx1)
                                    {
                                        continue;
                                    }

                                    // 面が存在する場合
                                    bool onFace = false;
                                    // The edge is skipped when some other face also contains both
                                    // endpoints. FaceAdd therefore offers only edges with a single
                                    // adjacent face, and that filter applies before and after the
                                    // first pick.
                                    foreach (ValleLia.Math.PolygonMesh.Face f in face.Vertexs[l].Faces)
                                    {
                                        foreach (ValleLia.Math.PolygonMesh.Face w in face.Vertexs[endVertexIdx].Faces)
                                        {
                                            // 自身以外の同じ面がある場合
                                            int windex = f.Index;
                                            if (windex == w.Index && windex != face.Index)
                                            {
                                                onFace = true;
                                                break;
                                            }
                                        }

                                        if (onFace)
                                        {
                                            break;
                                        }
                                    }

                                    if (onFace)
                                    {
                                        continue;
                                    }
                                }

                                ValleLia.Drawing.Tracker lineTracker = new ValleLia.Drawing.Tracker();

                                lineTracker.LayoutID = this.activeLayout.ID;
                                // Start vertex, then end vertex of edge l. The click handler reads
                                // them back as parameters 0 and 1.
                                lineTracker.CursorName = string.Format("線上点({0})({1})", normalVertexIdx0, normalVertexIdx1);
                                lineTracker.Clicked += new TrackerEventHandler(this.TrackerClickedEvent);

                                if (editType == PolygonMeshCreatePanel.PolygonMeshCreateType.RidgeChange)
                                {
                                    // 稜線を変更
                                    lineTracker.ToolTipText = "稜線を変更します。";
                                    // Light cyan for flag changes and light green for the adding
                                    // and joining modes.
                                    lineTracker.ClientColorNo = ValleLia.Tools.SystemColorNo.LightCyan;
                                }
                                else if (editType == PolygonMeshCreatePanel.PolygonMeshCreateType.PointAdd2)
                                {
                                    // 稜上の点
                                    lineTracker.ToolTipText = "点を追加します。";
                                    lineTracker.ClientColorNo = ValleLia.Tools.SystemColorNo.LightGreen;
                                }
                                else if (editType == PolygonMeshCreatePanel.PolygonMeshCreateType.FaceJoin)
                                {
                                    // 面を結合
                                    lineTracker.ToolTipText = "面を結合をします。";
                                    lineTracker.ClientColorNo = ValleLia.Tools.SystemColorNo.LightGreen;
                                }
                                else if (editType == PolygonMeshCreatePanel.PolygonMeshCreateType.FaceAdd)
                                {
                                    // 面を追加
                                    lineTracker.ToolTipText = "面を追加します。";
                                    lineTracker.ClientColorNo = ValleLia.Tools.SystemColorNo.LightGreen;
                                }

                                lineTracker.ToolTipText += " : " + string.Format(" 線上点({0})({1}) ",
                                    normalVertexIdx0, normalVertexIdx1);

                                // Midpoint of the edge. For example, endpoints (0,0,0) and (2,4,0)
                                // put the tracker at (1,2,0).
                                PointF lineTrackerPointF = (vertexs[l].Point + vertexs[endVertexIdx].Point) / 2f;
                                Point normalPoint = new Point(lineTrackerPointF.X, lineTrackerPointF.Y, lineTrackerPointF.Z);
                                Point point = normalPoint;

                                lineTracker.Viewport = this.activeViewport;
                                lineTracker.Point = point;
                                tracker.Add(lineTracker);
                            }

                            idx++;
                        }
                        while (idx < polygonMesh.FaceCount);
                    }

                    break;

                // Face trackers at each face's center point, labelled with the face index.
                case PolygonMeshCreatePanel.PolygonMeshCreateType.FaceDelete:
                case PolygonMeshCreatePanel.PolygonMeshCreateType.FaceReverse:

                    ValleLia.Math.PolygonMesh faceMesh = this.PolygonMesh.GetShape();

                    for (int j = 0; j < faceMesh.FaceCount; j++)
                    {
                        ValleLia.Math.PolygonMesh.Face face = faceMesh.GetAtFace(j);

                        if (this.panel.HideBackFace)
                        {
                            ValleLia.Math.Matrix matrix = this.activeViewport.TransformMatrix;

                            Point normal = face.Normal * matrix;

                            // Back faces get no tracker when HideBackFace is on.
                            if (normal.Z <= 0)
                            {
                                continue;
                            }
                        }

                        ValleLia.Drawing.Tracker faceTracker = new ValleLia.Drawing.Tracker();

                        faceTracker.LayoutID = this.activeLayout.ID;
                        // The face index in parentheses is read back as parameter 0 and passed to
                        // RemoveAtFace or ReverseAtFace.
                        faceTracker.CursorName = string.Format("面({0})", j);
                        faceTracker.Clicked += new TrackerEventHandler(this.TrackerClickedEvent);

                        if (editType == PolygonMeshCreatePanel.PolygonMeshCreateType.FaceReverse)
                        {
                            // 面を反転
                            faceTracker.ToolTipText = "面を反転します。";
                            faceTracker.ClientColorNo = ValleLia.Tools.SystemColorNo.LightGreen;
                        }
                        else if (editType == PolygonMeshCreatePanel.PolygonMeshCreateType.FaceDelete)
                        {
                            // 面を削除
                            faceTracker.ToolTipText = "面を削除します。";
                            faceTracker.ClientColorNo = ValleLia.Tools.SystemColorNo.LightRed;
                        }

                        faceTracker.ToolTipText += " : " + string.Format(" 面({0}) ", j);

                        // Copies the face center into a Point for the tracker position.
                        float x = (face.CenterPoint.X);
                        float y = (face.CenterPoint.Y);
                        float z = (face.CenterPoint.Z);
                        Point normalPoint = new Point(x, y, z);
                        Point point2 = normalPoint;

                        faceTracker.Viewport = this.activeViewport;
                        faceTracker.Point = point2;
                        tracker.Add(faceTracker);
                    }

                    break;

                }

                // Registers the whole batch at once and requests a repaint.
                base.AddTrackers(tracker);
                base.Invalidate();
            }
            else
            {
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 編集モードを変更
        /// </summary>
        private void EditTypeChanged()
        {
            // In create mode an entity is made here before FaceCount is read below.
            if (this.createMesh && this.polygonMesh == null)
            {
                this.polygonMesh = (ValleLia.Entities.General.PolygonMesh)base.CreateEntity(typeof(ValleLia.Entities.General.PolygonMesh));
            }

            base.ClearTracker();

            // A mesh with no faces offers nothing to pick, so the panel is forced to four-point
            // face creation and SetAdd4Mode is told true. Once faces exist it is told false.
            if (this.PolygonMesh.FaceCount <= 0)
            {
                this.panel.EditType = PolygonMeshCreatePanel.PolygonMeshCreateType.PointAdd4;
                this.panel.SetAdd4Mode(true);
            }
            else
            {
                this.panel.SetAdd4Mode(false);
            }

            // Resetting every selection index keeps a half-finished action from the previous mode
            // out of the new one.
            this.moveIndex = -1;

            this.add2Vertex0 = -1;
            this.add2Vertex1 = -1;

            this.selectVertex0 = -1;
            this.selectVertex1 = -1;

            // Records the committed vertex count. SetEntity trims back to it during previews.
            this.vertexSizeBuf = this.PolygonMesh.VertexCount;

            base.SelectItem = null;
            base.ClearTracker();

            // Clears the picked points and resets the base point, so point input starts over.
            this.cmdSelectPoint.Clear();
            this.cmdSelectPoint.SetBasePoint();

            // Chooses how input arrives: point picking through cmdSelectPoint, trackers, or raw
            // mouse events for FaceJoin.
            switch (this.panel.EditType)
            {
            // 面追加（４点）
            case PolygonMeshCreatePanel.PolygonMeshCreateType.PointAdd4:

                // Four-point creation waits for picked points, which OnSelectChangedPoint turns
                // into a face.
                base.SelectItem = this.cmdSelectPoint;

                break;

            case PolygonMeshCreatePanel.PolygonMeshCreateType.PointAdd2:
            case PolygonMeshCreatePanel.PolygonMeshCreateType.PointDelete:
            case PolygonMeshCreatePanel.PolygonMeshCreateType.PointMove:
            case PolygonMeshCreatePanel.PolygonMeshCreateType.FaceDelete:
            case PolygonMeshCreatePanel.PolygonMeshCreateType.FaceReverse:
            case PolygonMeshCreatePanel.PolygonMeshCreateType.FaceAdd:

                // These modes start with trackers. PointAdd2 and PointMove switch to point picking
                // after a tracker is clicked.
                this.CreateTrackers();

                break;

            // 面を結合
            case PolygonMeshCreatePanel.PolygonMeshCreateType.FaceJoin:

                // FaceJoin uses the mouse handlers and a rubber line rather than trackers or point
                // picking.
                base.SelectItem = null;

                break;

            // 稜線を変更
            case PolygonMeshCreatePanel.PolygonMeshCreateType.RidgeChange:

                // Under Debug, RidgeChange uses the same mouse-drag edge selection as FaceJoin.
                // Otherwise it uses edge trackers.
                if (ValleLia.Application.Debug)
                {
                    base.SelectItem = null;
                }
                else
                {
                    this.CreateTrackers();
                }

                break;
            }

            // Sets the prompt for the current mode.
            switch (this.panel.EditType)
            {
            case PolygonMeshCreatePanel.PolygonMeshCreateType.PointAdd4:
                this.OperationMessage = "４点を指定して面を追加します";
                break;

            case PolygonMeshCreatePanel.PolygonMeshCreateType.PointAdd2:
                this.OperationMessage = "面を追加する辺を選択します";
                break;

            case PolygonMeshCreatePanel.PolygonMeshCreateType.PointDelete:
                this.OperationMessage = "削除する点を選択します";
                break;

            case PolygonMeshCreatePanel.PolygonMeshCreateType.PointMove:
                this.OperationMessage = "移動する点を選択します";
                break;

            case PolygonMeshCreatePanel.PolygonMeshCreateType.FaceJoin:
                this.OperationMessage = "結合する２つの面が接する辺を選択します";
                break;

            case PolygonMeshCreatePanel.PolygonMeshCreateType.FaceDelete:
                this.OperationMessage = "削除する面を選択します";
                break;

            case PolygonMeshCreatePanel.PolygonMeshCreateType.FaceReverse:
                this.OperationMessage = "面の表裏を反転する面を選択します";
                break;

            case PolygonMeshCreatePanel.PolygonMeshCreateType.RidgeChange:
                this.OperationMessage = "稜線の表示状態を変更する辺を選択します";
                break;

            case PolygonMeshCreatePanel.PolygonMeshCreateType.FaceAdd:
                this.OperationMessage = "面を追加する２つの辺を選択します";
                break;
            }

            base.Invalidate();
        }

        // ----------------------------
        // @event void TrackerClickedEvent( tracker, e)
        // ```
        /// <summary>トラッカー クリック イベント処理</summary>
        /// <param name="tracker"></param>
        /// <param name="e"></param>
        public void TrackerClickedEvent(ValleLia.Drawing.Tracker tracker, TrackerEventArgs e)
        {
            // Clears all trackers before acting. The branches rebuild them through EditTypeChanged
            // or CreateTrackers, except PointAdd2 and PointMove, which switch to point picking.
            base.ClearTracker();

            switch (this.panel.EditType)
            {
            // ２点追加
            case PolygonMeshCreatePanel.PolygonMeshCreateType.PointAdd2:
                {
                    // Parameter 1 is the edge's end vertex and parameter 0 its start, so
                    // add2Vertex0 and add2Vertex1 hold the edge reversed. SetEntity lists them in
                    // that order, so the shared edge runs in opposite directions in the old face
                    // and the new one.
                    this.add2Vertex0 = StringConvert.GetParameterParenthesisToInt(tracker.CursorName, 1);
                    this.add2Vertex1 = StringConvert.GetParameterParenthesisToInt(tracker.CursorName, 0);

                    // Switches to point picking. The next two picked points finish the quad in
                    // OnSelectChangedPoint. NotProjectRevise is set on the selector for these
                    // picks.
                    base.SelectItem = this.cmdSelectPoint;
                    this.cmdSelectPoint.NotProjectRevise = true;

                    // The base point for the first pick is the clicked edge's start vertex, held
                    // in add2Vertex1.
                    PointF pf = (PointF)this.PolygonMesh.GetPoint(this.add2Vertex1);
                    Point normalPoint = new Point(pf.X, pf.Y, pf.Z);
                    this.cmdSelectPoint.SetBasePoint(normalPoint);

                    base.OperationMessage = "２点を指定して面を追加します";
                }

                break;

            // 端点を削除
            case PolygonMeshCreatePanel.PolygonMeshCreateType.PointDelete:
                {
                    // Removes the vertex and commits. EditTypeChanged then rebuilds the trackers
                    // from the changed mesh.
                    int vertexIndex = StringConvert.GetParameterParenthesisToInt(tracker.CursorName, 0);

                    ValleLia.Math.PolygonMesh polygonMesh = this.PolygonMesh.GetShape();
                    polygonMesh.RemoveAtVertex(vertexIndex);
                    this.PolygonMesh.SetShape(polygonMesh);
                    base.FlushUpdateEntities();

                    this.EditTypeChanged();
                }

                break;

            // 端点を移動
            case PolygonMeshCreatePanel.PolygonMeshCreateType.PointMove:
                {
                    // Remembers the vertex. OnMovePoint drags it with the cursor, and
                    // OnSelectChangedPoint commits the move.
                    this.moveIndex = StringConvert.GetParameterParenthesisToInt(tracker.CursorName, 0);

                    // When the panel's base-point option is on, input starts from the vertex's
                    // current position.
                    if (this.panel.SetBasePoint)
                    {
                        int index = this.moveIndex;
                        Point point2 = this.PolygonMesh.GetPoint(index);
                        this.cmdSelectPoint.SetBasePoint(point2);
                    }

                    base.SelectItem = this.cmdSelectPoint;
                }

                break;

            // 面を削除
            case PolygonMeshCreatePanel.PolygonMeshCreateType.FaceDelete:
                {
                    // Removes the clicked face, commits, and rebuilds the trackers for the
                    // remaining faces.
                    int oneFaceIndex = StringConvert.GetParameterParenthesisToInt(tracker.CursorName, 0);

                    // 面を削除
                    ValleLia.Math.PolygonMesh polygonMesh = this.PolygonMesh.GetShape();
                    polygonMesh.RemoveAtFace(oneFaceIndex);
                    this.PolygonMesh.SetShape(polygonMesh);
                    base.FlushUpdateEntities();

                    this.EditTypeChanged();
                }

                break;

            // 面を反転
            case PolygonMeshCreatePanel.PolygonMeshCreateType.FaceReverse:
                {
                    // Reverses the clicked face through ReverseAtFace, then commits and restarts
                    // the mode.
                    int flipFaceIndex = StringConvert.GetParameterParenthesisToInt(tracker.CursorName, 0);

                    // 面を反転
                    ValleLia.Math.PolygonMesh polygonMesh = this.PolygonMesh.GetShape();

                    polygonMesh.ReverseAtFace(flipFaceIndex);

                    this.PolygonMesh.SetShape(polygonMesh);
                    base.FlushUpdateEntities();

                    this.EditTypeChanged();
                }

                break;

            case PolygonMeshCreatePanel.PolygonMeshCreateType.RidgeChange:
                {
                    ValleLia.Math.PolygonMesh polygonMesh = this.PolygonMesh.GetShape();

                    ValleLia.Math.Mesh.FaceEdgeFlags edgeFlag = this.panel.EdgeFlag;

                    // Start and end vertex of the clicked edge.
                    int idx2 = StringConvert.GetParameterParenthesisToInt(tracker.CursorName, 0);
                    int idx1 = StringConvert.GetParameterParenthesisToInt(tracker.CursorName, 1);

                    // Every face edge joining the two vertices, in either direction, gets the
                    // panel's flag. A shared edge is therefore updated on both adjacent faces.
                    // Null slots are skipped.
                    int i = 0;
                    if (0 < polygonMesh.FaceCount)
                    {
                        do
                        {
                            ValleLia.Math.PolygonMesh.Face face = polygonMesh.GetAtFace(i);

                            for (int j = 0; j < 4; ++j)
                            {
                                ValleLia.Math.PolygonMesh.Vertex[] vertexs = face.Vertexs;
                                if (vertexs[j] == null || vertexs[(j + 1) % 4] == null)
                                {
                                    continue;
                                }
                                int normalVertexIdx0 = vertexs[j].Index;
                                int normalVertexIdx1 = vertexs[(j + 1) % 4].Index;
                                if (idx2 == normalVertexIdx0 && idx1 == normalVertexIdx1)
                                {
                                    polygonMesh.SetAtEdgeFlag(i, j, edgeFlag);
                                }
                                else if (idx2 == normalVertexIdx1 && idx1 == normalVertexIdx0)
                                {
                                    polygonMesh.SetAtEdgeFlag(i, j, edgeFlag);
                                }
                            }

                            i++;
                        }
                        while (i < polygonMesh.FaceCount);
                    }

                    this.PolygonMesh.SetShape(polygonMesh);
                    base.FlushUpdateEntities();

                    this.EditTypeChanged();
                }

                break;

            // ２辺から面を追加
            case PolygonMeshCreatePanel.PolygonMeshCreateType.FaceAdd:
                {
                    // Start and end vertex of the edge just clicked.
                    int point0Index = StringConvert.GetParameterParenthesisToInt(tracker.CursorName, 0);
                    int point1Index = StringConvert.GetParameterParenthesisToInt(tracker.CursorName, 1);

                    // The first click only stores the edge and rebuilds the trackers, which then
                    // omit that edge. A second click on a different edge builds the face. Clicking
                    // the same edge again does nothing.
                    if ((this.add2Vertex0 < 0) && (this.add2Vertex1 < 0))
                    {
                        this.add2Vertex0 = point0Index;
                        this.add2Vertex1 = point1Index;

                        this.CreateTrackers();
                    }
                    else if (this.add2Vertex0 != point0Index || this.add2Vertex1 != point1Index)
                    {
                        ValleLia.Math.PolygonMesh polygonMesh = this.PolygonMesh.GetShape();

                        // The geometry below decides the vertex order. edge0 is the first edge,
                        // edge1 joins its start to the second edge's start, and edge2 joins their
                        // ends.
                        Point edgeVertxe1 = ToPoint(polygonMesh.GetAtVertex(this.add2Vertex1).Point);
                        Point edgeVertxe0 = ToPoint(polygonMesh.GetAtVertex(this.add2Vertex0).Point);

                        Line edge0 = new Line(edgeVertxe0, edgeVertxe1);

                        Point edgeVertxe2 = ToPoint(polygonMesh.GetAtVertex(point0Index).Point);
                        Line edge1 = new Line(edgeVertxe0, edgeVertxe2);

                        Point edgeVertxe3 = ToPoint(polygonMesh.GetAtVertex(point1Index).Point);
                        Line edge2 = new Line(edgeVertxe1, edgeVertxe3);

                        List<ValleLia.Math.PolygonMesh.Vertex> vertexList = new List<ValleLia.Math.PolygonMesh.Vertex>();

                        Point normal0 = edge0.Vector;
                        Point normal1 = edge1.Vector;

                        // Normal of the plane spanned by the first edge and edge1. Both connecting
                        // lines are multiplied by a matrix built from this normal and edge0's
                        // direction before the crossing tests, which use only X and Y.
                        Point normal2 = Point.Cross(edge0.Vector, normal1);
                        Matrix matrix = Matrix.ToPlane(normal2.UnitVector(), normal0);

                        edge1 *= matrix;
                        edge2 *= matrix;

                        // The first edge goes in reversed, end vertex first, as in PointAdd2.
                        vertexList.Add(polygonMesh.GetAtVertex(this.add2Vertex1));
                        vertexList.Add(polygonMesh.GetAtVertex(this.add2Vertex0));

                        Point cp = default(Point);
                        // If the two connecting lines cross within edge1, the straight order would
                        // make a bow-tie, so the second edge's vertices go in end first; otherwise
                        // start first. With a first edge A→B and a second C→D, no crossing gives
                        // face B,A,C,D and a crossing gives B,A,D,C.
                        if (edge1.GetCrossPointXY(edge2.S, edge2.E, ref cp))
                        {
                            if (edge1.IsOnLineXY(cp))
                            {
                                // A vertex shared with the first edge is not added twice, so two
                                // edges meeting at a vertex give a three-vertex face.
                                if (this.add2Vertex0 != point1Index && this.add2Vertex1 != point1Index)
                                {
                                    vertexList.Add(polygonMesh.GetAtVertex(point1Index));
                                }
                                if (this.add2Vertex0 != point0Index && this.add2Vertex1 != point0Index)
                                {
                                    vertexList.Add(polygonMesh.GetAtVertex(point0Index));
                                }
                            }
                            else
                            {
                                if (this.add2Vertex0 != point0Index && this.add2Vertex1 != point0Index)
                                {
                                    vertexList.Add(polygonMesh.GetAtVertex(point0Index));
                                }
                                if (this.add2Vertex0 != point1Index && this.add2Vertex1 != point1Index)
                                {
                                    vertexList.Add(polygonMesh.GetAtVertex(point1Index));
                                }
                            }
                        }
                        else
                        {
                            if (this.add2Vertex0 != point0Index && this.add2Vertex1 != point0Index)
                            {
                                vertexList.Add(polygonMesh.GetAtVertex(point0Index));
                            }
                            if (this.add2Vertex0 != point1Index && this.add2Vertex1 != point1Index)
                            {
                                vertexList.Add(polygonMesh.GetAtVertex(point1Index));
                            }
                        }

                        // 面の追加
                        if (0 < vertexList.Count)
                        {
                            // Same grouping as in SetEntity. With three or four vertices it adds
                            // exactly one face, leaving the missing fourth slot null.
                            for (int i = 2; i - 2 < vertexList.Count; i += 4)
                            {
                                ValleLia.Math.PolygonMesh.Vertex B, C, D;

                                if (i + 1 < vertexList.Count)
                                {
                                    D = vertexList[i + 1];
                                }
                                else
                                {
                                    D = null;
                                }

                                if (i < vertexList.Count)
                                {
                                    C = vertexList[i];
                                }
                                else
                                {
                                    C = null;
                                }

                                if (i - 1 < vertexList.Count)
                                {
                                    B = vertexList[i - 1];
                                }
                                else
                                {
                                    B = null;
                                }

                                polygonMesh.AddFace(vertexList[i - 2], B, C, D, ValleLia.Math.Mesh.FaceEdgeFlags.Ridge, ValleLia.Math.Mesh.FaceEdgeFlags.Ridge, ValleLia.Math.Mesh.FaceEdgeFlags.Ridge, ValleLia.Math.Mesh.FaceEdgeFlags.Ridge);
                            }
                        }

                        // Commits the new face and restarts the mode, which clears add2Vertex0 and
                        // add2Vertex1.
                        this.PolygonMesh.SetShape(polygonMesh);
                        base.FlushUpdateEntities();
                        this.EditTypeChanged();
                    }
                }

                break;
            }
        }

        // ----------------------------
        // @event void OnEditTypeChanged( sender, e)
        // ```
        /// <summary>編集モード変更イベント処理</summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnEditTypeChanged(object sender, EventArgs e)
        {
            // Discards any uncommitted preview before switching modes.
            base.CancelUpdateEntities();
            this.EditTypeChanged();
        }

        // ----------------------------
        // @event void OnButtonHideClick( sender, e)
        // ```
        /// <summary></summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnButtonHideClick(object sender, EventArgs e)
        {
            // Acts only on an existing mesh; testing the field avoids creating one.
            // HideFlatPlaneRidge runs on the shape and the result is committed without rebuilding
            // the trackers.
            if (this.polygonMesh != null)
            {
                base.CancelUpdateEntities();

                ValleLia.Math.PolygonMesh polygonMesh = this.PolygonMesh.GetShape();
                polygonMesh.HideFlatPlaneRidge();

                this.PolygonMesh.SetShape(polygonMesh);
                base.FlushUpdateEntities();
            }
        }

        // ----------------------------
        // @event void OnButtonAllClick( sender, e)
        // ```
        /// <summary></summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnButtonAllClick(object sender, EventArgs e)
        {
            if (this.polygonMesh != null)
            {
                base.CancelUpdateEntities();

                ValleLia.Math.Mesh.FaceEdgeFlags edgeFlag = this.panel.EdgeFlag;

                ValleLia.Math.PolygonMesh polygonMesh = this.PolygonMesh.GetShape();

                // Sets all four edge flags of every face to the panel's flag. It then commits and
                // restarts the mode, so RidgeChange trackers match the new flags.
                int i = 0;
                if (0 < polygonMesh.FaceCount)
                {
                    do
                    {
                        ValleLia.Math.PolygonMesh.Face face = polygonMesh.GetAtFace(i);

                        for (int j = 0; j < 4; ++j)
                        {
                            polygonMesh.SetAtEdgeFlag(i, j, edgeFlag);
                        }

                        i++;
                    }
                    while (i < polygonMesh.FaceCount);
                }

                this.PolygonMesh.SetShape(polygonMesh);
                base.FlushUpdateEntities();

                this.EditTypeChanged();
            }
        }

        // ----------------------------
        // @event void OnButton2Click( sender, e)
        // ```
        /// <summary></summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnButton2Click(object sender, EventArgs e)
        {
            if (this.polygonMesh != null)
            {
                base.CancelUpdateEntities();

                // 角度を指定して表示する
                ValleLia.Math.PolygonMesh polygonMesh = this.PolygonMesh.GetShape();

                // Passes the panel's Angle to SetEdgeFlag on the shape and commits the result,
                // without rebuilding the trackers.
                polygonMesh.SetEdgeFlag(this.panel.Angle);

                this.PolygonMesh.SetShape(polygonMesh);
                base.FlushUpdateEntities();
            }
        }

        // ----------------------------
        // @event void OnSetBasePointChanged( sender, e)
        // ```
        /// <summary>基点を設定イベント処理</summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnSetBasePointChanged(object sender, EventArgs e)
        {
            // Only PointMove ties the base point to a vertex, so any other mode ignores the
            // toggle.
            if (this.panel.EditType != PolygonMeshCreatePanel.PolygonMeshCreateType.PointMove)
            {
                GC.KeepAlive(this);

                return;
            }

            if (this.polygonMesh != null)
            {
                int moveIndex = this.moveIndex;

                // Acts only while a valid vertex is being moved. A toggle before a vertex is
                // chosen, when moveIndex is -1, changes nothing.
                if (moveIndex < this.PolygonMesh.VertexCount && moveIndex >= 0)
                {
                    // 基点を設定
                    if (this.panel.SetBasePoint)
                    {
                        base.CancelUpdateEntities();

                        // 図形を設定
                        if (this.polygonMesh != null)
                        {
                            int index = this.moveIndex;
                            Point point = this.PolygonMesh.GetPoint(index);

                            // Puts the base point on the moving vertex's current position.
                            this.cmdSelectPoint.SetBasePoint(point);
                        }
                    }
                    // 基点を設定しない
                    else
                    {
                        // Without the option, the base point is reset to its default.
                        this.cmdSelectPoint.SetBasePoint();
                    }

                    GC.KeepAlive(this);
                }
            }
        }

        // ----------------------------
        // @method public Boolean OnInitialize( cmd, args, selectEntity)
        // <summary>初期化</summary>
        // @param cmd           コマンド
        // @param args          引数配列
        // @param selectEntity  選択図形リスト
        // @return              bool 初期化が完了した場合はtrue
        // @retval true         初期化が完了した
        // @retval false        初期化が完了しない
        // ```
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.cmdSelectEntity = selectEntity;

            // The mode word is cmd[3], so fewer than four entries make initialization return
            // false.
            if (cmd.Length <= 3)
            {
                return false;
            }

            // The bottom panel is added before the mode is checked; its EditType decides every
            // later branch.
            this.panel = new PolygonMeshCreatePanel();
            base.AddPanel(this.panel, 20);

            // 面図形作成
            if (cmd[3] == "Create")
            {
                // Create mode gets layer and design panels, whose values SetEntity copies to the
                // new mesh, and starts in four-point mode.
                base.AddLayerPanel(LayerPanelValueType.Number, LayerInitialKey);
                base.AddDesignPanel(DesignPanelValueType.Solid);

                this.panel.EditType = PolygonMeshCreatePanel.PolygonMeshCreateType.PointAdd4;

                this.createMesh = true;
            }
            // 面図形編集
            else if (cmd[3] == "Edit")
            {
                // Edit mode takes the first selected entity. An empty selection, or an entity that
                // is not a PolygonMesh, makes initialization fail.
                if (0 < selectEntity.Count)
                {
                    // Marks the command as started on an object. This keeps OnEnd from clearing
                    // the selection and keeps Enter disabled until something has been committed.
                    this.ObjectStart = true;

                    ValleLia.Databases.DbEntity entity = selectEntity[0].Entity;
                    this.polygonMesh = entity as ValleLia.Entities.General.PolygonMesh;

                    this.activeLayout = selectEntity[0].Layout;
                    this.activeViewport = selectEntity[0].Viewport;
                }

                if (this.polygonMesh == null)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            // Point picking limited to command points. It becomes the SelectItem whenever a mode
            // needs picked points.
            this.cmdSelectPoint = new SelectPoint();

            this.cmdSelectPoint.SelectMode = SelectPoint.SelectModeFlags.CommandPoint;

            this.rubberItem = null;

            // The selection has served its purpose: the mesh and view have been copied out of it.
            selectEntity.Clear();
            GC.KeepAlive(this);

            return true;
        }

        // ----------------------------
        // @method public void OnStart()
        /// <summary>開始</summary>
        public override void OnStart()
        {
            // For an edited mesh, CheckFaceEdge runs on its shape and the result is committed
            // before any mode starts. In create mode the field is still null and this step is
            // skipped.
            ValleLia.Entities.General.PolygonMesh entity = this.polygonMesh;

            if (entity != null)
            {
                ValleLia.Math.PolygonMesh polygonMesh = entity.GetShape();

                polygonMesh.CheckFaceEdge();

                this.polygonMesh.SetShape(polygonMesh);
                base.FlushUpdateEntities();
            }

            // Panel events are wired before the first EditTypeChanged. That call picks the
            // starting mode, which is four-point creation while the mesh has no faces.
            this.panel.EditTypeChanged += new EventHandler(this.OnEditTypeChanged);
            this.panel.ButtonHideClick += new EventHandler(this.OnButtonHideClick);
            this.panel.ButtonAllClick += new EventHandler(this.OnButtonAllClick);
            this.panel.Button2Click += new EventHandler(this.OnButton2Click);
            this.panel.SetBasePointChanged += new EventHandler(this.OnSetBasePointChanged);

            this.EditTypeChanged();

            base.SetLayerInitial(LayerInitialKey);
        }

        // ----------------------------
        // @method public void OnEnd()
        /// <summary>終了</summary>
        public override void OnEnd()
        {
            this.cmdSelectPoint.Clear();

            // A command started on an object leaves the selection untouched on exit.
            if (!this.ObjectStart)
            {
                this.cmdSelectEntity.Clear();
            }
            GC.KeepAlive(this);
        }

        // ----------------------------
        // @method public void OnModeChanged()
        /// <summary>モード変更</summary>
        public override void OnModeChanged()
        {
        }

        // ----------------------------
        // @method public void OnEnter()
        /// <summary>ENTERキー押下</summary>
        public override void OnEnter()
        {
            // While points are being picked, Enter ends the command only when no point has been
            // picked yet; partway through a face it is ignored. In every other mode Enter ends the
            // command.
            SelectPoint selectPoint = this.cmdSelectPoint;
            if ((object)this.SelectItem == (object)selectPoint)
            {
                if ((object)selectPoint != null && selectPoint.Count == 0)
                {
                    base.CommandEnd();
                }
            }
            else
            {
                base.CommandEnd();
            }
        }

        // ----------------------------
        // @method public void OnEnterStatus(CommandStatus status)
        /// <summary><ENTER>キーのメニュー状態取得</summary>
        /// <param name="status">メニュー状態</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            // Mirrors OnEnter. When the command was started on an existing object, the item stays
            // disabled until at least one change has been committed, that is, until FlushCount is
            // above zero.
            status.Enabled = false;

            if (!this.ObjectStart || 0 < base.FlushCount)
            {
                SelectPoint selectPoint = this.cmdSelectPoint;
                if ((object)this.SelectItem == (object)selectPoint)
                {
                    if ((object)selectPoint != null && selectPoint.Count == 0)
                    {
                        status.Enabled = true;
                    }
                }
                else
                {
                    status.Enabled = true;
                }
            }
            GC.KeepAlive(this);
        }

        // ----------------------------
        // @method public void OnBack()
        /// <summary><BACKSPACE>キー押下時</summary>
        public override void OnBack()
        {
            // Discards the live preview before deciding what Back means.
            base.CancelUpdateEntities();

            // With commits on record, the last commit is undone in tracker modes, where SelectItem
            // is null. While points are being picked, only the picked points are thrown away by
            // EditTypeChanged below.
            if (0 < base.FlushCount)
            {
                if (this.SelectItem == null)
                {
                    base.Undo();
                }

                // When creation has undone everything, the reference is dropped so that
                // EditTypeChanged creates a new entity.
                if (this.createMesh)
                {
                    if (base.FlushCount == 0)
                    {
                        this.polygonMesh = null;
                    }
                }

                this.EditTypeChanged();
            }
            else
            {
                // Nothing is left to undo, so the command ends and asks for reselection.
                this.ReSelectOnEnd = true;
                base.CommandEnd();
            }
        }

        // ----------------------------
        // @method public void OnBackStatus(CommandStatus status)
        /// <summary><BACKSPACE>キーのメニュー状態取得</summary>
        /// <param name="status">メニュー状態</param>
        public override void OnBackStatus(CommandStatus status)
        {
            // Back is always available, since it either undoes, clears picked points, or ends the
            // command.
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        // ----------------------------
        // @method public void OnMovePoint( tempItem)
        /// <summary>各コマンドで移動している自動点の実施処理</summary>
        /// <param name="tempItem">点項目情報</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            ValleLia.Math.PolygonMesh polygonMesh;

            // Preview on cursor motion. Nothing here commits; changes stay pending until
            // FlushUpdateEntities or are dropped by CancelUpdateEntities.
            switch (this.panel.EditType)
            {
            // ４点から面を追加
            case PolygonMeshCreatePanel.PolygonMeshCreateType.PointAdd4:

                // Four-point mode shows a preview only once a first point has been picked.
                if (0 < this.cmdSelectPoint.Count)
                {
                    this.SetEntity(tempItem);
                }

                break;

            // ２点から面を追加
            case PolygonMeshCreatePanel.PolygonMeshCreateType.PointAdd2:

                // In PointAdd2 the chosen edge already supplies two vertices, so the face follows
                // the cursor from the first move.
                this.SetEntity(tempItem);

                break;

            // 端点を移動
            case PolygonMeshCreatePanel.PolygonMeshCreateType.PointMove:

                // Writes the cursor position directly into the chosen vertex of the shape.
                if (0 <= this.moveIndex)
                {
                    polygonMesh = this.PolygonMesh.GetShape();
                    polygonMesh.SetAtPoint(this.moveIndex, tempItem.Point);
                    this.PolygonMesh.SetShape(polygonMesh);
                }

                break;

            default:

                break;
            }

            base.Invalidate();
        }

        // ----------------------------
        // @method public virtual void OnLeavePoint()
        /// <summary>各コマンドで移動している自動点を終了したときの処理</summary>
        public override void OnLeavePoint()
        {
            // When the cursor leaves, the preview is rebuilt from the picked points only, without
            // a cursor point.
            base.CancelUpdateEntities();

            if (0 < this.cmdSelectPoint.Count)
            {
                this.SetEntity(null);
                base.Invalidate();
            }
        }

        // ----------------------------
        // @method public Boolean OnSelectingPoint( tempItem)
        /// <summary>指示点選択可能チェック</summary>
        /// <param name="tempItem">選択中の位置で移動して作成される点</param>
        /// <returns>bool 点選択をおこなう場合は true</returns>
        /// <retval>true  点選択をおこなう</retval>
        /// <retval>false 点選択をおこなわない</retval>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnSelectingPoint(SelectedPoint tempItem)
        {
            // In create mode, the point-adding modes refuse picks when CheckLayerIDAndFloor
            // returns non-zero.
            if ((this.createMesh) && (this.panel.EditType == PolygonMeshCreatePanel.PolygonMeshCreateType.PointAdd2 || this.panel.EditType == PolygonMeshCreatePanel.PolygonMeshCreateType.PointAdd4))
            {
                if (base.CheckLayerIDAndFloor(null) != 0)
                {
                    return false;
                }
            }

            // 平面チェック
            if (2 < this.cmdSelectPoint.Count)
            {
                // From the fourth pick on, the candidate is refused when points 0, 1 and 2 are
                // collinear and points 1, 2 and the candidate are collinear too. Picks (0,0,0),
                // (1,0,0), (2,0,0) with candidate (3,0,0) give two zero cross products and are
                // refused; candidate (3,1,0) is accepted. Only the first three picks are tested.
                Point w0 = this.cmdSelectPoint[1].Point;

                Point w2 = this.cmdSelectPoint[2].Point - w0;
                Point wNormal = Point.Cross((this.cmdSelectPoint[1].Point - this.cmdSelectPoint[0].Point), w2);

                if (wNormal.IsNear())
                {
                    Point w4 = tempItem.Point - this.cmdSelectPoint[2].Point;
                    wNormal = Point.Cross((this.cmdSelectPoint[2].Point - this.cmdSelectPoint[1].Point), w4);

                    if (wNormal.IsNear())
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
            }

            return true;
        }

        // ----------------------------
        // @method public void OnSelectChangedPoint()
        /// <summary>指示点を選択イベント</summary>
        public override void OnSelectChangedPoint()
        {
            ValleLia.Math.PolygonMesh polygonMesh;

            switch (this.panel.EditType)
            {
            // ４点から面を追加
            case PolygonMeshCreatePanel.PolygonMeshCreateType.PointAdd4:

                // Rebuilds the face from the picked points, with no cursor point.
                this.SetEntity(null);

                // ４点指定
                if (this.cmdSelectPoint.Count % 4 == 0 && (0 < this.cmdSelectPoint.Count))
                {
                    // Four picks complete a face. It is committed and the mode restarts, which
                    // clears the points.
                    base.FlushUpdateEntities();
                    this.EditTypeChanged();
                }
                // 次の点
                else if (0 < this.cmdSelectPoint.Count)
                {
                    // Otherwise the last pick becomes the base point for the next one.
                    Point nextBase = cmdSelectPoint[cmdSelectPoint.Count - 1].Point;
                    this.cmdSelectPoint.SetBasePoint(nextBase);
                }
                // 基点
                else
                {
                    this.cmdSelectPoint.SetBasePoint();
                }

                break;

            // ２点から面を追加
            case PolygonMeshCreatePanel.PolygonMeshCreateType.PointAdd2:

                // Rebuilds the quad from the chosen edge and the picked points.
                this.SetEntity(null);

                // ２点指定
                if (this.cmdSelectPoint.Count % 2 == 0 && (0 < this.cmdSelectPoint.Count))
                {
                    // Two picks plus the chosen edge complete a quad, which is committed before
                    // the mode restarts.
                    base.FlushUpdateEntities();
                    this.EditTypeChanged();
                }
                // 次の点
                else if (0 < this.cmdSelectPoint.Count)
                {
                    // After the first of the two picks, that pick becomes the base point for the
                    // second.
                    Point nextBase = cmdSelectPoint[cmdSelectPoint.Count - 1].Point;
                    this.cmdSelectPoint.SetBasePoint(nextBase);
                }
                // 基点
                else
                {
                    this.cmdSelectPoint.SetBasePoint();
                }

                break;

            // 端点を移動
            case PolygonMeshCreatePanel.PolygonMeshCreateType.PointMove:

                // A pick ends the drag. The last picked point carries any snap information.
                if (0 < this.cmdSelectPoint.Count)
                {
                    int i = this.cmdSelectPoint.Count - 1;
                    SelectedPoint selectedPoint = this.cmdSelectPoint[i];

                    if (selectedPoint.Entity != null)
                    {
                        uint entityID = selectedPoint.Entity.ID;

                        // 図形が同じ？
                        if (this.PolygonMesh.ID == entityID)
                        {
                            // If the pick snapped to a PassPoint on this same mesh, the vertex
                            // named in the property is joined with the moved vertex through
                            // JointVertex.
                            if (StringConvert.GetParameterName(selectedPoint.PropertyName) == "PassPoint")
                            {
                                // 一番近い線上点のインデックス
                                int lineVertexIndex = StringConvert.GetParameterParenthesisToInt(selectedPoint.PropertyName, 0);

                                polygonMesh = this.PolygonMesh.GetShape();

                                // 両端を結合
                                int index = this.moveIndex;
                                polygonMesh.JointVertex(polygonMesh.GetAtVertex(lineVertexIndex), polygonMesh.GetAtVertex(index));

                                this.PolygonMesh.SetShape(polygonMesh);
                            }
                        }
                    }

                    // Commits the move, including any join, and restarts the mode, which clears
                    // moveIndex.
                    base.FlushUpdateEntities();
                    this.EditTypeChanged();
                }

                break;

            default:

                break;
            }

            base.Invalidate();
        }

        // ----------------------------
        // @method public void OnCommandStatus( selectEntity, status)
        /// <summary>カーソル右ボタンのメニュー状態取得</summary>
        /// <param name="selectEntity">選択図形</param>
        /// <param name="status">メニュー状態</param>
        public static new void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // The context menu entry is enabled only for exactly one selected PolygonMesh.
            status.Enabled = false;

            if (selectEntity.Count == 1)
            {
                if ((selectEntity[0].Entity is ValleLia.Entities.General.PolygonMesh))
                {
                    status.Enabled = true;
                }
            }
        }

        // @event public override void OnMouseDown (DrawingPanel drawingPanel, Point point)
        /// <summary>マウスダウンイベント</summary>
        /// <param name="drawingPanel">図面パネル</param>
        /// <param name="point">画面位置</param>
        /// <remarks>
        /// 座標点は図面パネルの座標
        /// </remarks>
        public override void OnMouseDown(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            int vertexIdx2 = 0, vertexIdx1 = 0;

            // 面結合
            if (this.panel.EditType == PolygonMeshCreatePanel.PolygonMeshCreateType.FaceJoin || (ValleLia.Application.Debug &&
                (this.panel.EditType == PolygonMeshCreatePanel.PolygonMeshCreateType.RidgeChange)))
            {
                // Pressing holds the edge nearest the cursor; the rubber line shows it until the
                // button is released.
                if (GetEdgeVertex(drawingPanel, point, ref vertexIdx1, ref vertexIdx2))
                {
                    this.selectVertex0 = vertexIdx1;
                    this.selectVertex1 = vertexIdx2;
                    this.AddRubber(drawingPanel, vertexIdx1, vertexIdx2);
                }
            }
        }
        // @event public override void OnMouseMove (DrawingPanel drawingPanel, Point point)
        /// <summary>マウスが移動</summary>
        /// <param name="drawingPanel">図面パネル</param>
        /// <param name="point">画面位置</param>
        /// <remarks>
        /// 座標点は図面パネルの座標
        /// </remarks>
        public override void OnMouseMove(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            int vertexIdx1 = 0, vertexIdx2 = 0;

            // 面結合
            if (this.panel.EditType == PolygonMeshCreatePanel.PolygonMeshCreateType.FaceJoin ||
                (ValleLia.Application.Debug &&
                (this.panel.EditType == PolygonMeshCreatePanel.PolygonMeshCreateType.RidgeChange)))

            {
                // While nothing is held, the rubber follows the edge nearest the cursor. When
                // GetEdgeVertex finds none, the old rubber is left as it is.
                if (this.selectVertex0 <= -1 || this.selectVertex1 <= -1)
                {
                    if (this.GetEdgeVertex(drawingPanel, point, ref vertexIdx1, ref vertexIdx2))
                    {
                        this.AddRubber(drawingPanel, vertexIdx1, vertexIdx2);
                    }
                }
            }

            return;
        }
        // @event public override void OnMouseUp (DrawingPanel drawingPanel, Point point)
        /// <summary>マウスアップ</summary>
        /// <param name="drawingPanel">図面パネル</param>
        /// <param name="point">画面位置</param>
        /// <remarks>
        /// 座標点は図面パネルの座標
        /// </remarks>
        public override void OnMouseUp(DrawingPanel drawingPanel, System.Drawing.Point point)
        {
            int vtx2 = 0, vtx1 = 0;

            // 面結合
            if (this.panel.EditType == PolygonMeshCreatePanel.PolygonMeshCreateType.FaceJoin ||
                (ValleLia.Application.Debug &&
                (this.panel.EditType == PolygonMeshCreatePanel.PolygonMeshCreateType.RidgeChange)))
            {
                // Acts only when a press has stored an edge.
                if (this.selectVertex0 > -1 && this.selectVertex1 > -1)
                {
                    if (this.panel.EditType == PolygonMeshCreatePanel.PolygonMeshCreateType.FaceJoin)
                    {
                        ValleLia.Math.PolygonMesh mesh = this.PolygonMesh.GetShape();

                        // 最初に見つかった共有面のインデックス
                        int notFaceIdx = -1;
                        // ２つ目の共有面のインデックス
                        int otherFaceIdx = -1;

                        // 頂点selectVertex0をもつ面
                        ValleLia.Math.PolygonMesh.Vertex vert0 = mesh.GetAtVertex(this.selectVertex0);
                        // 頂点selectVertex1をもつ面
                        ValleLia.Math.PolygonMesh.Vertex vert1 = mesh.GetAtVertex(this.selectVertex1);

                        // Looks for two distinct faces that contain both endpoints. The inner
                        // break keeps at most one match per face of vert0, and the search stops
                        // once a second face is found. If only one face holds the edge, nothing is
                        // joined.
                        foreach (ValleLia.Math.PolygonMesh.Face face in vert0.Faces)
                        {
                            foreach (ValleLia.Math.PolygonMesh.Face wface in vert1.Faces)
                            {
                                // 同じ面がある場合
                                int windex = face.Index;

                                if (windex == wface.Index)
                                {
                                    // 一つだけ見つけている（面インデックスを覚えておく）
                                    if (notFaceIdx < 0)
                                    {
                                        notFaceIdx = windex;
                                        break;
                                    }
                                    // 別の面が見つかった
                                    else if (notFaceIdx != windex)
                                    {
                                        otherFaceIdx = windex;
                                        break;
                                    }
                                }
                            }

                            if (0 <= otherFaceIdx)
                            {
                                break;
                            }
                        }

                        if (0 <= otherFaceIdx)
                        {
                            // Joins the two faces that share the edge and commits. The mode is not
                            // restarted here.
                            mesh.JoinFace(notFaceIdx, otherFaceIdx);

                            this.PolygonMesh.SetShape(mesh);
                            base.FlushUpdateEntities();
                        }
                    }
                    else if (ValleLia.Application.Debug && (this.panel.EditType == PolygonMeshCreatePanel.PolygonMeshCreateType.RidgeChange))
                    {
                        // Debug path of RidgeChange: every face edge joining the held vertices, in
                        // either direction, gets the panel's flag.
                        ValleLia.Math.Mesh.FaceEdgeFlags edgeFlag = this.panel.EdgeFlag;

                        ValleLia.Math.PolygonMesh mesh = this.PolygonMesh.GetShape();

                        int i = 0;
                        if (0 < mesh.FaceCount)
                        {
                            do
                            {
                                ValleLia.Math.PolygonMesh.Face face = mesh.GetAtFace(i);

                                for (int j = 0; j < 4; j++)
                                {
                                    ValleLia.Math.PolygonMesh.Vertex[] vert = face.Vertexs;
                                    int normalVertexIdx0 = vert[j].Index;
                                    int normalVertexIdx1 = vert[(j + 1) % 4].Index;

                                    int vertex0 = this.selectVertex0;

                                    if ((vertex0 == normalVertexIdx0 && this.selectVertex1 == normalVertexIdx1) || (vertex0 == normalVertexIdx1 && this.selectVertex1 == normalVertexIdx0))
                                    {
                                        mesh.SetAtEdgeFlag(i, j, edgeFlag);
                                    }
                                }

                                i++;
                            }
                            while (i < mesh.FaceCount);
                        }

                        this.PolygonMesh.SetShape(mesh);
                        base.FlushUpdateEntities();
                    }

                    // The held edge is released whether or not anything changed. The rubber then
                    // moves to the edge now under the cursor, or is cleared.
                    this.selectVertex0 = -1;
                    this.selectVertex1 = -1;

                    if (this.GetEdgeVertex(drawingPanel, point, ref vtx1, ref vtx2))
                    {
                        this.AddRubber(drawingPanel, vtx1, vtx2);
                    }
                    else
                    {
                        this.AddRubber(drawingPanel, -1, -1);
                    }
                }
            }

            return;
        }
        // @event public override void OnMouseLeave (DrawingPanel drawingPanel)
        /// <summary>マウスが離れた</summary>
        /// <param name="drawingPanel">図面パネル</param>
        public override void OnMouseLeave(DrawingPanel drawingPanel)
        {
            // 面結合
            if (this.panel.EditType == PolygonMeshCreatePanel.PolygonMeshCreateType.FaceJoin ||
                (ValleLia.Application.Debug &&
                (this.panel.EditType == PolygonMeshCreatePanel.PolygonMeshCreateType.RidgeChange)))
            {
                // Clears the rubber, because -1 indices draw nothing.
                this.AddRubber(drawingPanel, -1, -1);
            }

            return;
        }

        /// <summary>コンテキストフォーム表示前</summary>
        /// <param name="contextForm"></param>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // 面結合
            if (this.panel.EditType == PolygonMeshCreatePanel.PolygonMeshCreateType.FaceJoin)
            {
                // The FaceJoin rubber is removed before the context form opens.
                base.RemoveRubberItem(this.rubberItem);
                this.rubberItem = null;
                base.SetRedrawRubber();
            }

            // Context panel set up from the bottom panel. Its mode changes go through the same
            // handler as the bottom panel's.
            PolygonMeshCreateContext panel = new PolygonMeshCreateContext();

            panel.InitContextPanel(this.panel);
            panel.EditTypeChanged += new EventHandler(this.OnEditTypeChanged);

            contextForm.Panel = panel;

            GC.KeepAlive(this);
        }

        // @method public Boolean GetEdgeVertex(DrawingPanel drawingPanel, Point mousePoint, Int32 vertexIdx1, Int32 vertexIdx2)
        /// <summary>位置にある稜線を取得</summary>
        /// <param name="drawingPanel">図面パネル</param>
        /// <param name="mousePoint">画面位置</param>
        /// <param name="vertexIdx1">始点 頂点インデックス</param>
        /// <param name="vertexIdx2">終点 頂点インデックス</param>
        /// <returns>稜線が見つかったか</returns>
        /// <retval>true 稜線が見つかった</retval>
        /// <retval>false 稜線が見つからなかった</retval>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetEdgeVertex(DrawingPanel drawingPanel, System.Drawing.Point mousePoint, ref int vertexIdx1, ref int vertexIdx2)
        {
            // Mouse position in paper coordinates, compared below with mesh edges projected
            // through the active viewport.
            Point paperPoint = (Point)drawingPanel.PointToPaper(mousePoint);

            ValleLia.Math.Mesh.FaceEdgeFlags edgeFlag = this.panel.EdgeFlag;
            PolygonMeshCreatePanel.PolygonMeshCreateType editType = this.panel.EditType;

            ValleLia.Math.PolygonMesh polygonMesh = this.PolygonMesh.GetShape();
            // Pair table, so each undirected edge is measured once.
            bool[,] flags = new bool[polygonMesh.VertexCount, polygonMesh.VertexCount];

            // temp holds the best distance so far, with -1 meaning none yet. There is no distance
            // limit, so the nearest qualifying edge anywhere wins.
            double temp = -1;
            int resultNo1 = -1;
            int resultNo2 = -1;

            int l = 0;

            if (0 < polygonMesh.FaceCount)
            {
                do
                {
                    ValleLia.Math.PolygonMesh.Face face = polygonMesh.GetAtFace(l);

                    // 表側のみ対象とする
                    if (this.panel.HideBackFace)
                    {
                        // 図面の裏表の判定
                        ValleLia.Math.Matrix matrix = this.activeViewport.TransformMatrix;
                        Point normal = face.Normal * matrix;
                        // Back faces are skipped, and l is advanced first because continue jumps
                        // straight to the loop condition.
                        if (normal.Z <= 0)
                        {
                            l++;
                            continue;
                        }
                    }

                    for (int m = 0; m < 4; m++)
                    {
                        ValleLia.Math.PolygonMesh.Vertex[] vertexs = face.Vertexs;

                        ValleLia.Math.PolygonMesh.Vertex vert1 = vertexs[m];
                        if (vert1 == null)
                        {
                            continue;
                        }

                        int endVertexIdx = (m + 1) % 4;

                        ValleLia.Math.PolygonMesh.Vertex vert0 = vertexs[endVertexIdx];
                        if (vert0 == null)
                        {
                            continue;
                        }

                        // 稜線を変更する場合、同じ表示状態の稜線は対象外
                        if (editType == PolygonMeshCreatePanel.PolygonMeshCreateType.RidgeChange && edgeFlag == face.Flags[m])
                        {
                            // Unlike in CreateTrackers, this flag test runs before the pair is
                            // marked, so an edge can still be found through its other face.
                            continue;
                        }

                        int n = vert0.Index;
                        int o = vert1.Index;

                        if (o == n)
                        {
                            continue;
                        }

                        // Edges already measured from another face are skipped.
                        if (flags[o, n] || flags[n, o])
                        {
                            continue;
                        }

                        flags[o, n] = true;
                        flags[n, o] = true;

                        // 面を結合する場合、隣接する面がある稜線のみ対象
                        if (editType == PolygonMeshCreatePanel.PolygonMeshCreateType.FaceJoin)
                        {
                            // FaceJoin accepts only an edge that a second face also contains. With
                            // HideBackFace on, that face must also point toward the viewer.
                            bool found = false;
                            foreach (ValleLia.Math.PolygonMesh.Face f in face.Vertexs[m].Faces)
                            {
                                foreach (ValleLia.Math.PolygonMesh.Face w in face.Vertexs[endVertexIdx].Faces)
                                {
                                    int fIndex = f.Index;
                                    if (fIndex == w.Index && fIndex != face.Index)
                                    {
                                        if (this.panel.HideBackFace)
                                        {
                                            // 図面の裏表の判定
                                            ValleLia.Math.Matrix matrix = this.activeViewport.TransformMatrix;
                                            Point fNormal = f.Normal * matrix;
                                            if (fNormal.Z > 0)
                                            {
                                                ValleLia.Math.Matrix wMatrix = this.activeViewport.TransformMatrix;
                                                Point wNormal = w.Normal * wMatrix;
                                                if (wNormal.Z > 0)
                                                {
                                                    found = true;
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            found = true;
                                            break;
                                        }
                                    }
                                }

                                if (found)
                                {
                                    break;
                                }
                            }

                            if (!found)
                            {
                                continue;
                            }
                        }

                        // Both endpoints are projected to paper space, so their distance compares
                        // directly with the mouse position.
                        Point origine = ToPoint(polygonMesh.GetAtVertex(o).Point);
                        Point originePaper = this.activeViewport.PointToPaper(origine);

                        Point goal = ToPoint(polygonMesh.GetAtVertex(n).Point);
                        Point goalPaper = this.activeViewport.PointToPaper(goal);

                        // 稜線の最寄り点の算出
                        Point distancePoint = ValleLia.Math.Line.ProjectXYOnSegment(originePaper, goalPaper, paperPoint);

                        // Keeps the edge with the smallest XY distance between the mouse and the
                        // nearest point on the edge. For example, edges at 3.0 and 1.5 paper units
                        // leave the second. On a tie the earlier edge stays, because only a
                        // strictly smaller distance replaces it.
                        if (temp < 0)
                        {
                            resultNo1 = o;
                            resultNo2 = n;
                            temp = distancePoint.DistanceXY(paperPoint);
                        }
                        else
                        {
                            // 判断位置との距離
                            double distance = distancePoint.DistanceXY(paperPoint);
                            if (temp > distance)
                            {
                                resultNo1 = o;
                                resultNo2 = n;
                                temp = distance;
                            }
                        }
                    }

                    l++;
                }
                while (l < polygonMesh.FaceCount);

                // 稜線が見つかった
                if (-1 < resultNo1 && -1 < resultNo2)
                {
                    // Reports the start and then the end vertex of the winning edge. On failure
                    // the ref parameters keep their incoming values.
                    vertexIdx1 = resultNo1;
                    vertexIdx2 = resultNo2;
                    GC.KeepAlive(this);

                    return true;
                }
            }

            // Also reached when the mesh has no faces or no edge passed the filters.
            return false;
        }

        // @method public void AddRubber (DrawingPanel drawingPanel, Int32 vertexIdx1, Int32 vertexIdx2)
        /// <summary>稜線のラバーを設定</summary>
        /// <param name="drawingPanel">図面パネル</param>
        /// <param name="vertexIdx1">始点 頂点インデックス</param>
        /// <param name="vertexIdx2">終点 頂点インデックス</param>
        public void AddRubber(DrawingPanel drawingPanel, int vertexIdx1, int vertexIdx2)
        {
            // Any previous rubber is removed first, so at most one edge is highlighted. Negative
            // indices only clear it.
            base.RemoveRubberItem(this.rubberItem);
            this.rubberItem = null;

            if (vertexIdx1 > -1 && vertexIdx2 > -1)
            {
                // The rubber belongs to the active viewport and runs from vertexIdx1 to
                // vertexIdx2, read through the PolygonMesh property.
                this.rubberItem = new RubberOfRidgeLine(this.activeViewport);

                Point goal = this.PolygonMesh.GetPoint(vertexIdx2);
                Point origin = this.PolygonMesh.GetPoint(vertexIdx1);
                this.rubberItem.SetPoint(origin, goal);
                base.AddRubberItem(this.rubberItem);
            }

            // Requests a redraw of the rubber layer whether or not a new line was added.
            base.SetRedrawRubber();
        }
    }
}
