/*
 * Runs an interactive command that reshapes the outline of one selected maintenance space solid in
 * one of four modes chosen on a radio-button panel or a context menu: move an edge, add a vertex,
 * delete a vertex, or move a vertex. The command reads the entity's lower pass points from its
 * parameters and places one tracker per vertex or edge midpoint. Clicking a tracker either deletes
 * a vertex at once or switches the active selection item to a point or axis picker. Drag callbacks
 * rewrite the vertices live, and the final pick validates the shape and then flushes or cancels
 * the update before the trackers are rebuilt. The chosen mode is kept in a static field shared by
 * every panel instance.
 */
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Forms.Controls;
using System;
using System.ComponentModel;
using ValleLia.Drawing;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Commands;
using SpreadsheetGear;
using ValleLia.Forms;
using ValleLia.Primitives;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// MaintenanceSpaceEditPanel の概略の説明です。
    /// </summary>
    public class MaintenanceSpaceEditPanel : System.Windows.Forms.UserControl, ValleLia.Commands.ICommandChildPanel
    {
        /// <summary>
        /// Edit modes the command branches on; the EditType property maps each value to exactly one
        /// radio button.
        /// </summary>
        public enum MaintenanceSpaceEditType
        {
            MoveLine,
            AddPoint,
            DeletePoint,
            MovePoint
        }

        /// <summary>
        /// Static, so the last chosen mode is shared by all panel instances and outlives any one
        /// panel; it is only read and written through AcquireParameters and UpdateParameters, and
        /// it starts as MoveLine, the first enum value.
        /// </summary>
        private static MaintenanceSpaceEditType type;

        #region パネル用のコード

        /// <summary>
        /// Class のタイプ 
        /// </summary>
        public MaintenanceSpaceEditType EditType
        {
            // Reads the mode from whichever button is checked, testing three buttons in turn; if
            // none of them is checked the result falls back to MovePoint, so the getter always
            // returns one of the four values.
            get
            {
                if (this.radioButtonMoveLine.Checked)
                    return MaintenanceSpaceEditType.MoveLine;
                else if (this.radioButtonAdd.Checked)
                    return MaintenanceSpaceEditType.AddPoint;
                else if (this.radioButtonDelete.Checked)
                    return MaintenanceSpaceEditType.DeletePoint;
                else
                    return MaintenanceSpaceEditType.MovePoint;
            }
            set
            {
                // Each button's CheckedChanged is wired to raise PanelChanged, so a mode set here
                // from code can also reach the command's PanelChangedEvent.
                switch (value)
                {
                    case MaintenanceSpaceEditType.MoveLine:
                        this.radioButtonMoveLine.Checked = true;
                        break;
                    case MaintenanceSpaceEditType.AddPoint:
                        this.radioButtonAdd.Checked = true;
                        break;
                    case MaintenanceSpaceEditType.DeletePoint:
                        this.radioButtonDelete.Checked = true;
                        break;
                    case MaintenanceSpaceEditType.MovePoint:
                        this.radioButtonMove.Checked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the designer controls first, because the font setup below works on the control
        /// that already holds its buttons.
        /// </summary>
        public MaintenanceSpaceEditPanel()
        {
            InitializeComponent();

            // フォントサイズ設定
            DpiHelper.SetupDefaultFont(this);

            // タイトル
            this.Text = "編集方法";
        }

        #endregion パネル用のコード

        /// <summary>
        /// Restores the mode stored in the static field into the radio buttons.
        /// </summary>
        public virtual void AcquireParameters()
        {
            EditType = type;
        }
        /// <summary>
        /// Stores the current radio choice in the static field so a later panel can restore it.
        /// </summary>
        public virtual void UpdateParameters()
        {
            type = EditType;
        }
        #region コードを初期化する

        /// <summary>
        /// One button per edit mode; InitializeComponent checks the MoveLine button initially.
        /// </summary>
        private ValleLia.Forms.Controls.FlatRadioButton radioButtonMoveLine;
        private ValleLia.Forms.Controls.FlatRadioButton radioButtonMove;
        private ValleLia.Forms.Controls.FlatRadioButton radioButtonDelete;
        private ValleLia.Forms.Controls.FlatRadioButton radioButtonAdd;

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer components are released when disposing is true; the base call runs
            // in both cases.
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// このメソッドの内容をコード エディタで
        /// 変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MaintenanceSpaceEditPanel));
            this.radioButtonMoveLine = new ValleLia.Forms.Controls.FlatRadioButton();
            this.radioButtonMove = new ValleLia.Forms.Controls.FlatRadioButton();
            this.radioButtonDelete = new ValleLia.Forms.Controls.FlatRadioButton();
            this.radioButtonAdd = new ValleLia.Forms.Controls.FlatRadioButton();
            this.SuspendLayout();
            // 
            // radioButtonMoveLine
            // 
            resources.ApplyResources(this.radioButtonMoveLine, "radioButtonMoveLine");
            this.radioButtonMoveLine.ButtonImageKey = "Cmd.Architecture.FloorEdit.MoveLine";
            this.radioButtonMoveLine.Checked = true;
            this.radioButtonMoveLine.LargeImage = true;
            this.radioButtonMoveLine.Name = "radioButtonMoveLine";
            this.radioButtonMoveLine.ShowImage = true;
            this.radioButtonMoveLine.Vertical = true;
            this.radioButtonMoveLine.CheckedChanged += new System.EventHandler(this.radioButtonMoveLine_CheckedChanged);
            // 
            // radioButtonMove
            // 
            resources.ApplyResources(this.radioButtonMove, "radioButtonMove");
            this.radioButtonMove.ButtonImageKey = "Cmd.Architecture.FloorEdit.MovePoint";
            this.radioButtonMove.LargeImage = true;
            this.radioButtonMove.Name = "radioButtonMove";
            this.radioButtonMove.ShowImage = true;
            this.radioButtonMove.Vertical = true;
            this.radioButtonMove.CheckedChanged += new System.EventHandler(this.radioButtonMove_CheckedChanged);
            // 
            // radioButtonDelete
            // 
            resources.ApplyResources(this.radioButtonDelete, "radioButtonDelete");
            this.radioButtonDelete.ButtonImageKey = "Cmd.Architecture.FloorEdit.DeletePoint";
            this.radioButtonDelete.LargeImage = true;
            this.radioButtonDelete.Name = "radioButtonDelete";
            this.radioButtonDelete.ShowImage = true;
            this.radioButtonDelete.Vertical = true;
            this.radioButtonDelete.CheckedChanged += new System.EventHandler(this.radioButtonDelete_CheckedChanged);
            // 
            // radioButtonAdd
            // 
            resources.ApplyResources(this.radioButtonAdd, "radioButtonAdd");
            this.radioButtonAdd.ButtonImageKey = "Cmd.Architecture.FloorEdit.AddPoint";
            this.radioButtonAdd.LargeImage = true;
            this.radioButtonAdd.Name = "radioButtonAdd";
            this.radioButtonAdd.ShowImage = true;
            this.radioButtonAdd.Vertical = true;
            this.radioButtonAdd.CheckedChanged += new System.EventHandler(this.radioButtonAdd_CheckedChanged);
            // 
            // MaintenanceSpaceEditPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.radioButtonMoveLine);
            this.Controls.Add(this.radioButtonMove);
            this.Controls.Add(this.radioButtonDelete);
            this.Controls.Add(this.radioButtonAdd);
            this.Name = "MaintenanceSpaceEditPanel";
            this.ResumeLayout(false);

        }

        #endregion
        /// <summary>
        /// Raised when any of the four buttons changes its checked state; MaintenanceSpaceEdit
        /// subscribes to it in OnInitialize.
        /// </summary>
        public event EventHandler PanelChanged;
        protected void raise_PanelChanged(object sender, System.EventArgs e)
        {
            // With no subscriber the change is silently ignored.
            if (this.PanelChanged != null)
            {
                this.PanelChanged(sender, e);
            }
        }
        /// <summary>
        /// All four handlers pass the panel itself as sender, not the button, so a listener cannot
        /// tell which button fired.
        /// </summary>
        private void radioButtonMoveLine_CheckedChanged(object sender, EventArgs e)
        {
            raise_PanelChanged(this, e);
        }
        private void radioButtonAdd_CheckedChanged(object sender, EventArgs e)
        {
            raise_PanelChanged(this, e);
        }
        private void radioButtonMove_CheckedChanged(object sender, EventArgs e)
        {
            raise_PanelChanged(this, e);
        }
        private void radioButtonDelete_CheckedChanged(object sender, EventArgs e)
        {
            raise_PanelChanged(this, e);
        }
    }
    #region コマンドコード

    /// <summary>
    /// MaintenanceSpaceEdit に対する概要の説明です。
    /// </summary>
    public class MaintenanceSpaceEdit : Command
    {
        /// <summary>
        /// The selection handed to OnInitialize; every method reads the edited entity from its
        /// first item and casts it to MaintenanceSpacePolyfaceSolid.
        /// </summary>
        private SelectEntity selectEntity;
        /// <summary>
        /// Point picker made active by a vertex click in MovePoint mode.
        /// </summary>
        private SelectPoint selectPoint;
        /// <summary>
        /// Separate point picker made active right after a vertex is inserted in AddPoint mode;
        /// only this one gets a parameter key on its panel.
        /// </summary>
        private SelectPoint selectPointAdd;
        /// <summary>
        /// Axis picker used in MoveLine mode to slide an edge along its in-plane perpendicular.
        /// </summary>
        private SelectVectorOnAxis selectVectorOnAxis;
        private MaintenanceSpaceEditPanel panel;

        /// <summary>
        /// Vertex index parsed from the clicked tracker's cursor name; in AddPoint mode it is
        /// advanced by one so it points at the newly inserted vertex.
        /// </summary>
        private int moveIndex;
        /// <summary>
        /// Unit vector, in the entity plane and perpendicular to the clicked edge, set on click and
        /// scaled by the dragged distance in OnMoveVectorOnAxis.
        /// </summary>
        private Point moveVector;

        /// <summary>
        /// Snapshot of the lower pass points taken when an edge is clicked; each drag step starts
        /// again from it, so offsets are measured from the click-time shape and do not pile up.
        /// </summary>
        private PointArray tempEntityPoints;

        /// <summary>
        /// Rebuilds all trackers from the entity's stored lower pass points for the current mode.
        /// In edge modes tracker i sits on the midpoint of edge i to i+1, with the last edge
        /// closing back to vertex 0; in vertex modes it sits on vertex i. Example with 4 points: in
        /// MoveLine mode tracker 3 lies halfway between point 3 and point 0.
        /// </summary>
        protected void CreateTrackers()
        {
            Tracker tracker;

            MaintenanceSpacePolyfaceSolid entity = (MaintenanceSpacePolyfaceSolid)selectEntity[0].Entity;

            PointArray baseEntityPoints = new PointArray();

            string value = null;
            int parameterIndex = 0;

            // Parameters are read from index 0 upward and the loop stops at the first index
            // GetParameter cannot find, so the list ends at the first gap.
            if (entity.GetParameter(PrmName.get_PassPointsOfLower(parameterIndex), ref value))
            {
                do
                {
                    Point point = Point.Parse(value);
                    baseEntityPoints.Add(point);
                    parameterIndex++;
                }
                while (entity.GetParameter(PrmName.get_PassPointsOfLower(parameterIndex), ref value));
            }

            Trackers trackers = new Trackers();

            int i = 0;

            // With no points no tracker is made, yet the old trackers are still cleared below.
            if (0 < baseEntityPoints.Count)
            {
                do
                {
                    tracker = new Tracker();

                    tracker.LayoutID = this.selectEntity[0].Layout.LayoutID;
                    // The cursor name carries the index i; TrackerClickedEvent parses it back to
                    // learn which vertex or edge was clicked.
                    tracker.CursorName = PrmName.get_PassPoints(i);

                    tracker.Clicked += new TrackerEventHandler(TrackerClickedEvent);

                    Point pt;
                    pt = new Point();

                    if (this.panel.EditType == MaintenanceSpaceEditPanel.MaintenanceSpaceEditType.MoveLine)
                    {
                        int j;


                        // The last vertex pairs with vertex 0 so that the closing edge also gets a
                        // tracker.
                        if (i < baseEntityPoints.Count - 1)
                        {
                            j = i + 1;
                        }
                        else
                        {
                            j = 0;
                        }

                        tracker.ToolTipText = "辺を移動します。";
                        tracker.ClientColorNo = SystemColorNo.L_MoveLine;

                        Point Newpoint2 = baseEntityPoints[j];

                        // Midpoint of the edge; e.g. points (0,0) and (10,0) put the tracker at
                        // (5,0).
                        pt = (baseEntityPoints[i] + Newpoint2) * 0.5;
                    }
                    else if (this.panel.EditType == MaintenanceSpaceEditPanel.MaintenanceSpaceEditType.AddPoint)
                    {
                        int j;

                        if (i < baseEntityPoints.Count - 1)
                        {
                            j = i + 1;
                        }
                        else
                        {
                            j = 0;
                        }

                        tracker.ToolTipText = "頂点を追加します。";
                        tracker.ClientColorNo = SystemColorNo.L_AddPoint;

                        Point Newpoint2 = baseEntityPoints[j];

                        pt = (baseEntityPoints[i] + Newpoint2) * 0.5;
                    }
                    else if (this.panel.EditType == MaintenanceSpaceEditPanel.MaintenanceSpaceEditType.DeletePoint)
                    {
                        tracker.ToolTipText = "頂点を削除します。";
                        tracker.ClientColorNo = SystemColorNo.L_DeletePoint;

                        pt = baseEntityPoints[i];
                    }
                    else if (this.panel.EditType == MaintenanceSpaceEditPanel.MaintenanceSpaceEditType.MovePoint)
                    {
                        tracker.ToolTipText = "頂点を移動します。";
                        // Vertex moving shares the edge-moving color.
                        tracker.ClientColorNo = SystemColorNo.L_MoveLine;

                        pt = baseEntityPoints[i];
                    }
                    tracker.Viewport = this.selectEntity[0].Viewport;
                    tracker.Point = pt;

                    trackers.Add(tracker);
                    i++;
                }
                while (i < baseEntityPoints.Count);
            }

            // The old tracker set is replaced, not merged, and the view is then redrawn.
            this.ClearTracker();
            AddTrackers(trackers);
            Invalidate();
        }

        /// <summary>
        /// Sets the mode from the context menu, drops the active picker and any uncommitted change,
        /// then rebuilds trackers and the prompt for the new mode.
        /// </summary>
        protected void ClickContextMenuItemMoveLine(object sender, System.EventArgs e)
        {
            // パネルの enum 
            this.panel.EditType = MaintenanceSpaceEditPanel.MaintenanceSpaceEditType.MoveLine;

            // パネルが変化したときの処理
            SelectItem = null;
            // Discards pending drag edits so the trackers are built from the stored shape.
            CancelUpdateEntities();

            CreateTrackers();

            SetOperationMessage();
        }
        /// <summary>
        /// Same sequence as the edge-move item, switching to AddPoint.
        /// </summary>
        protected void ClickContextMenuItemAdd(object sender, System.EventArgs e)
        {
            // パネルの enum 
            this.panel.EditType = MaintenanceSpaceEditPanel.MaintenanceSpaceEditType.AddPoint;

            // パネルが変化したときの処理
            SelectItem = null;
            CancelUpdateEntities();

            CreateTrackers();

            SetOperationMessage();
        }
        /// <summary>
        /// Same sequence, switching to DeletePoint.
        /// </summary>
        protected void ClickContextMenuItemDelete(object sender, System.EventArgs e)
        {
            // パネルの enum 
            this.panel.EditType = MaintenanceSpaceEditPanel.MaintenanceSpaceEditType.DeletePoint;

            // パネルが変化したときの処理
            SelectItem = null;
            CancelUpdateEntities();

            CreateTrackers();

            SetOperationMessage();
        }
        /// <summary>
        /// Same sequence, switching to MovePoint.
        /// </summary>
        protected void ClickContextMenuItemMove(object sender, System.EventArgs e)
        {
            // パネルの enum 
            this.panel.EditType = MaintenanceSpaceEditPanel.MaintenanceSpaceEditType.MovePoint;

            // パネルが変化したときの処理
            SelectItem = null;
            CancelUpdateEntities();

            CreateTrackers();

            SetOperationMessage();
        }

        /// <summary>
        /// Because EditType always yields one of the four modes, one of these branches always sets
        /// the prompt.
        /// </summary>
        protected void SetOperationMessage()
        {
            if (this.panel.EditType == MaintenanceSpaceEditPanel.MaintenanceSpaceEditType.MoveLine)
            {
                OperationMessage = "移動する辺を指定します";
            }
            else if (this.panel.EditType == MaintenanceSpaceEditPanel.MaintenanceSpaceEditType.AddPoint)
            {
                OperationMessage = "追加する辺上の頂点を指定します";
            }
            else if (this.panel.EditType == MaintenanceSpaceEditPanel.MaintenanceSpaceEditType.DeletePoint)
            {
                OperationMessage = "削除する頂点を指定します";
            }
            else if (this.panel.EditType == MaintenanceSpaceEditPanel.MaintenanceSpaceEditType.MovePoint)
            {
                OperationMessage = "移動する頂点を指定します";
            }
        }

        /// <summary>
        /// Enables the command only when exactly one entity with a viewport is selected, it is a
        /// MaintenanceSpacePolyfaceSolid, and its normal is near the viewport normal; in every
        /// other case status stays disabled.
        /// </summary>
        public static new void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            status.Enabled = false;

            if (selectEntity.Count == 1 && !ReferenceEquals(selectEntity[0].Viewport, null))
            {
                MaintenanceSpacePolyfaceSolid entity = selectEntity[0].Entity as MaintenanceSpacePolyfaceSolid;

                if (!ReferenceEquals(entity, null))
                {
                    Point normal1 = entity.Normal;
                    Point normal2 = selectEntity[0].Viewport.Normal;

                    if (normal2.IsNear(normal1))
                    {
                        status.Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Handles a tracker click according to the current mode. The clicked index is recovered
        /// from the cursor name; edge and vertex-move clicks hand control to a picker, and a delete
        /// click edits and validates right away.
        /// </summary>
        public void TrackerClickedEvent(Tracker tracker, TrackerEventArgs e)
        {
            MaintenanceSpacePolyfaceSolid entity = (MaintenanceSpacePolyfaceSolid)selectEntity[0].Entity;

            // Recovers the index i that CreateTrackers put in the cursor name.
            int index = StringConvert.GetParameterParenthesisToInt(tracker.CursorName, 0);

            // 移動用のインデックスをここで設定する。
            this.moveIndex = index;

            if (this.panel.EditType == MaintenanceSpaceEditPanel.MaintenanceSpaceEditType.MoveLine)
            {
                // The snapshot is re-read from the parameters on every edge click, so it matches
                // the shape as stored at that moment.
                this.tempEntityPoints.Clear();

                string value = null;
                int parameterIndex = 0;

                if (entity.GetParameter(PrmName.get_PassPointsOfLower(parameterIndex), ref value))
                {
                    do
                    {
                        Point point = Point.Parse(value);
                        this.tempEntityPoints.Add(point);
                        parameterIndex++;
                    }
                    while (entity.GetParameter(PrmName.get_PassPointsOfLower(parameterIndex), ref value));
                }

                Point orgPoint;
                orgPoint = new Point();

                Point vec;
                vec = new Point();

                Point newPoint;
                int newPointIndex;

                // Pairs the clicked vertex with its successor, wrapping the last edge to vertex 0.
                if (index < entity.Points.Count - 1)
                {
                    newPointIndex = index + 1;
                }
                else
                {
                    newPointIndex = 0;
                }
                // newPoint is the clicked vertex and orgPoint its successor; e.g. index 2 of 5
                // gives vertices 2 and 3, and index 4 gives vertices 4 and 0.
                newPoint = this.tempEntityPoints[index];
                orgPoint = this.tempEntityPoints[newPointIndex];

                // 線分に垂直なベクトルを掛けるためのベース
                Line line = new Line(orgPoint, newPoint);

                vec = line.Vector;
                // Normalised in XY so that the dragged distance maps one to one onto the offset.
                vec = vec.UnitVectorXY();

                // 線分の法線ベクトルを求めてに垂直な線分のベクトルを求めるためのもの
                Point normal = entity.Normal;

                // Rotating the edge direction by 90 degrees about the entity normal gives the
                // in-plane perpendicular along which the edge slides.
                vec.RotateV(normal, 90);

                // 線分の中心を求める
                orgPoint = (newPoint + orgPoint) * 0.5;

                // Kept for OnMoveVectorOnAxis, which scales it by the dragged value.
                this.moveVector = vec;

                ClearTracker();
                this.SelectItem = this.selectVectorOnAxis;
                // The axis runs through the edge midpoint along the perpendicular, so the picked
                // value is the distance the edge moves.
                selectVectorOnAxis.SetAxis(DrawingMode.Model, orgPoint, vec);
            }
            else if (this.panel.EditType == MaintenanceSpaceEditPanel.MaintenanceSpaceEditType.AddPoint)
            {
                int newPointIndex;

                if (index < entity.Points.Count - 1)
                {
                    newPointIndex = index + 1;
                }
                else
                {
                    newPointIndex = 0;
                }
                // The new vertex goes after the clicked one, at the edge midpoint; e.g. clicking
                // edge 4 of 5 vertices inserts the midpoint of vertices 4 and 0 at index 5, making
                // it the last vertex.
                Point2D point1 = entity[newPointIndex];
                Point2D point2 = entity[index];

                // 頂点を追加
                entity.InsertVertex(index + 1, (point2 + point1) * 0.5);

                // インデックスを一つ進める。
                this.moveIndex++;

                // トラッカーをクリアして選択アイテムを変更
                ClearTracker();
                // The point picker starts at the tracker position, the same midpoint that was just
                // inserted, and OnMovePoint then drags that vertex.
                this.SelectItem = this.selectPointAdd;

                // 選択させるポイントの指定
                this.selectPointAdd.Clear();
                this.selectPointAdd.SetBasePoint(tracker.Point);
            }
            else if (this.panel.EditType == MaintenanceSpaceEditPanel.MaintenanceSpaceEditType.DeletePoint)
            {
                // Removes the clicked vertex at once, without any drag step.
                entity.RemoveVertex(this.moveIndex);
                // The base point is re-centred before validation so the checks and the flushed
                // entity see the new outline.
                entity.SetBasePointToCenter();

                // Validation rejects too few vertices, crossing edges or a reversed area; on
                // rejection the removal is discarded and the trackers are rebuilt from the shape
                // that remains.
                if (CheckEditMaintenanceSpace())
                    FlushUpdateEntities();
                else
                    CancelUpdateEntities();

                CreateTrackers();
            }
            else if (this.panel.EditType == MaintenanceSpaceEditPanel.MaintenanceSpaceEditType.MovePoint)
            {
                // トラッカーをクリアして選択アイテムを変更
                ClearTracker();
                // From here the command's point callbacks drive the move of vertex moveIndex.
                this.SelectItem = this.selectPoint;

                // 選択させるポイントの指定
                this.selectPoint.Clear();
                this.selectPoint.SetBasePoint(tracker.Point);


            }
        }
        /// <summary>
        /// If a picker is active, the pending edit and the picker are kept and only the trackers
        /// and prompt follow the new mode. Otherwise any uncommitted change is cancelled and the
        /// selection item cleared first.
        /// </summary>
        public void PanelChangedEvent(object sender, System.EventArgs e)
        {
            if (!ReferenceEquals(this.SelectItem, this.selectPoint) &&
                !ReferenceEquals(this.SelectItem, this.selectPointAdd) &&
                !ReferenceEquals(this.SelectItem, this.selectVectorOnAxis))
            {
                // パネルが変化したときの処理
                CancelUpdateEntities();
                SelectItem = null;
            }

            CreateTrackers();

            SetOperationMessage();
        }

        /// <summary>
        /// Shows one context button per mode, passing true for the one that matches the current
        /// mode; each routes to the matching ClickContextMenuItem handler.
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            ContextPanel panel = new ContextPanel();
            panel.AddButton("辺の移動", null, null, true, this.panel.EditType == MaintenanceSpaceEditPanel.MaintenanceSpaceEditType.MoveLine, new System.EventHandler(ClickContextMenuItemMoveLine));
            panel.AddButton("頂点の追加", null, null, true, this.panel.EditType == MaintenanceSpaceEditPanel.MaintenanceSpaceEditType.AddPoint, new System.EventHandler(ClickContextMenuItemAdd));
            panel.AddButton("頂点の移動", null, null, true, this.panel.EditType == MaintenanceSpaceEditPanel.MaintenanceSpaceEditType.MovePoint, new System.EventHandler(ClickContextMenuItemMove));
            panel.AddButton("頂点の削除", null, null, true, this.panel.EditType == MaintenanceSpaceEditPanel.MaintenanceSpaceEditType.DeletePoint, new System.EventHandler(ClickContextMenuItemDelete));

            contextForm.Panel = panel;
        }

        /// <summary>
        /// Runs three checks in order and stops at the first that fails: vertex count, crossing
        /// edges, reversed area. Each failure cancels pending entity updates, shows an error and
        /// returns false; true lets the caller commit.
        /// </summary>
        private bool CheckEditMaintenanceSpace()
        {
            MaintenanceSpacePolyfaceSolid entity = (MaintenanceSpacePolyfaceSolid)selectEntity[0].Entity;

            if (entity.IsNGVertexCount())
            {
                CancelUpdateEntities();
                Message.Error("メンテナンススペースの頂点数を２個以下にすることは出来ません。");
                return false;
            }

            if (entity.IsCrossArea())
            {
                CancelUpdateEntities();
                Message.Error("メンテナンススペースの辺の一部が他の辺と交差するため、移動させることはできません。");
                return false;
            }

            if (entity.IsReverseArea() == true)
            {
                CancelUpdateEntities();
                Message.Error("メンテナンススペースの一部が反転するため、移動させることはできません。");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Accepts only a single MaintenanceSpacePolyfaceSolid; otherwise it returns false before
        /// any field is set. It then registers the panel, creates the three pickers and the
        /// snapshot array, and subscribes to the panel's changes.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            if (selectEntity.Count != 1)
            {
                return false;
            }

            if (!(selectEntity[0].Entity is MaintenanceSpacePolyfaceSolid))
            {
                return false;
            }

            // SelectItem を初期化
            this.selectEntity = selectEntity;

            // パレット用のインスタンスを生成
            this.panel = new MaintenanceSpaceEditPanel();

            // パネルを登録
            AddPanel(panel, 10);

            // SelectPoint の初期化
            this.selectPoint = new SelectPoint();
            this.selectPointAdd = new SelectPoint();
            // The string and numeric arguments are passed as they stand to the add picker's panel.
            selectPointAdd.Panel.SetParameterKey("Cmd.Common.AddPoint", false, true, 10, 10, "15");
            this.selectVectorOnAxis = new SelectVectorOnAxis();

            // Initially the entity selection is active; OnStart then clears it so the trackers
            // take the clicks.
            this.SelectItem = this.selectEntity;

            this.tempEntityPoints = new PointArray();

            // panel のイベント発生用
            this.panel.PanelChanged += new EventHandler(PanelChangedEvent);

            return true;
        }

        /// <summary>
        /// Clears the active item so tracker clicks drive the edit, then builds trackers and the
        /// prompt.
        /// </summary>
        public override void OnStart()
        {
            // SelectItem を初期化
            this.SelectItem = null;

            CreateTrackers();

            SetOperationMessage();
        }

        /// <summary>
        /// Ends the command; edits already flushed stay in place.
        /// </summary>
        public override void OnEnter()
        {
            CommandEnd();
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// While a picker is active, back discards the pending edit and returns to tracker
        /// selection. Otherwise, with FlushCount at zero the command ends, and if edits have been
        /// flushed the last one is undone and the trackers are rebuilt from the restored shape.
        /// </summary>
        public override void OnBack()
        {
            if (!ReferenceEquals(this.SelectItem, this.selectPoint) &&
                !ReferenceEquals(this.SelectItem, this.selectPointAdd) &&
                !ReferenceEquals(this.SelectItem, this.selectVectorOnAxis))
            {
                if (FlushCount == 0)
                {
                    // コマンドクラスの CommandEnd() を呼び出すと現在実行中のコマンドを
                    // 終了して、まだコマンドを実行していない状態に戻します。
                    CommandEnd();
                }
                else
                {
                    // 変更した内容を元に戻す(アンドゥ機能)
                    Undo();

                    CreateTrackers();
                }

            }
            else
            {
                // ソリッドが更新されないようにする
                CancelUpdateEntities();

                this.SelectItem = null;

                // トラッカーを作成する。
                CreateTrackers();

            }
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// Projects the picked point onto the plane through the entity's base point with its
        /// normal, using the picked point's own normal, and makes it relative to the base point.
        /// Its components against the X and Y vectors, computed with Point.Valvavan, become the 2D
        /// vertex at moveIndex. This only redraws; nothing is committed here.
        /// </summary>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            MaintenanceSpacePolyfaceSolid entity = (MaintenanceSpacePolyfaceSolid)selectEntity[0].Entity;

            Point basePoint = entity.BasePoint;

            Point xVec = entity.Vector;
            Point yVec = entity.YVector;
            Point normal = entity.Normal;

            Point point = Plane.Project(basePoint, normal, tempItem.Point, tempItem.Normal) - basePoint;

            Point2D point2d;

            point2d = new Point2D();

            point2d.X = Point.Valvavan(xVec, point);
            point2d.Y = Point.Valvavan(yVec, point);

            entity[this.moveIndex] = point2d;

            Invalidate();
        }

        /// <summary>
        /// Commits a moved or inserted vertex if the shape passes validation, re-centring the base
        /// point first; otherwise it discards the edit. In both cases it returns to tracker
        /// selection.
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            MaintenanceSpacePolyfaceSolid entity = (MaintenanceSpacePolyfaceSolid)selectEntity[0].Entity;

            if (CheckEditMaintenanceSpace())
            {

                entity.SetBasePointToCenter();

                FlushUpdateEntities();
            }
            else
            {
                CancelUpdateEntities();
            }

            SelectItem = null;

            CreateTrackers();
        }

        /// <summary>
        /// Shifts both endpoints of the clicked edge by moveVector times the dragged value,
        /// starting from the snapshot. Example: value 100 and moveVector (0,1) move vertices index
        /// and index+1 each by 100 along Y, so the edge stays parallel to its original position.
        /// </summary>
        public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem)
        {
            PointArray newPoints;
            newPoints = new PointArray();

            MaintenanceSpacePolyfaceSolid entity = (MaintenanceSpacePolyfaceSolid)selectEntity[0].Entity;


            int index = this.moveIndex;
            int nextIndex;

            if (index < entity.Points.Count - 1)
            {
                nextIndex = index + 1;
            }
            else
            {
                nextIndex = 0;
            }


            // Starting from the click-time snapshot makes each step an absolute offset rather than
            // one added to the previous step.
            newPoints.Add(this.tempEntityPoints);

            Point vector = this.moveVector * tempItem.Value;

            Point p1 = newPoints[index] + vector;
            newPoints[index] = p1;

            Point v2 = this.moveVector * tempItem.Value;

            Point p2 = newPoints[nextIndex] + v2;
            newPoints[nextIndex] = p2;

            // update しない場合は編集処理をキャンセルします。
            CancelUpdateEntities();
            // The previous step's pending change is cancelled just before the new points are set,
            // so only the latest offset is held.
            entity.SetPoints(newPoints);           
        }

        /// <summary>
        /// Commits the moved edge if the shape passes validation, re-centring the base point first;
        /// otherwise it discards the edit, then returns to tracker selection.
        /// </summary>
        public override void OnSelectVectorOnAxis(SelectedVectorOnAxis tempItem)
        {
            MaintenanceSpacePolyfaceSolid entity = (MaintenanceSpacePolyfaceSolid)selectEntity[0].Entity;

            if (CheckEditMaintenanceSpace())
            {

                entity.SetBasePointToCenter();

                FlushUpdateEntities();
            }
            else
            {
                CancelUpdateEntities();
            }

            this.SelectItem = null;

            CreateTrackers();
        }

    }
    #endregion
}
