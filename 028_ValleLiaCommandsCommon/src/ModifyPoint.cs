/*
 * Lets the user drag one named point of the selected marker-shape entities to a new position,
 * previewing the change on each pointer move and keeping it when a position is picked.
 * OnInitialize reads the point name, base point and mode from args and prepares a SelectVector;
 * OnStart makes it the active selector, and the vector callbacks then drive Modify. Modify applies
 * the point change to each IModifyPoint entity, then tidies each ElWire: ArrangePoints removes
 * duplicate and collinear vertices, and the wire's article marks are re-placed on the reshaped
 * segments. The fields set in OnInitialize are shared state read by every later callback.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Commands.Common
{
    public class ModifyPoint : Command
    {
        private SelectEntity selectEntity;
        /// <summary>
        /// Entities left after the selection is filtered to marker shapes; every preview and the
        /// final change work on this same set.
        /// </summary>
        private DbEntities entities;
        private SelectVector selectVector;
        /// <summary>
        /// Point name from args[2], passed to each entity as ModifyPointArg.Name.
        /// </summary>
        private string name;
        /// <summary>
        /// Point the drag starts from, parsed from args[3]; it is also the base point used whenever
        /// line mode is off.
        /// </summary>
        private ValleLia.Math.Point basePoint;
        /// <summary>
        /// True when args[4] is non-empty; this mode is checked before the angle mode and excludes
        /// it.
        /// </summary>
        private bool ModifyOffset;
        /// <summary>
        /// Angle mode constrains the drag with baseVector and the pitch text in baseAnglePitch;
        /// baseVector defaults to the X unit vector.
        /// </summary>
        private bool baseAngleMode;
        private string baseAnglePitch;
        private ValleLia.Math.Point baseVector;
        /// <summary>
        /// True only when offset mode is on, args[5] is "AddBasePoint" and args[6] is non-empty; it
        /// enables the panel and the second base point basePoint2.
        /// </summary>
        private bool seletBasePoint;
        private ValleLia.Math.Point basePoint2;
        /// <summary>
        /// Created only when seletBasePoint is true, otherwise null; its OnLineMode flag picks the
        /// base point and the name suffix used by Modify.
        /// </summary>
        private ModifyNearPointPanel panel;
        
        public ModifyPoint()
        {
        }
        
        /// <summary>
        /// Returns false when no marker-shape entity is left in the selection, when fewer than four
        /// args are given or when args[1] is not "TrackerInfo".
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Collects the IDs of every selected entity that is not a marker shape and removes
            // them, so the selection keeps only marker shapes.
            UInt32Collection idx0 = new UInt32Collection();
            foreach (SelectedEntity selectedEntity in selectEntity.Items)
            {
                IMarker marker0 = selectedEntity.Entity as IMarker;
                if (marker0 == null || !marker0.IsMarkerShape)
                {
                    idx0.Add(selectedEntity.Entity.ID);
                }
            }
            selectEntity.Remove(idx0);
            this.selectEntity = selectEntity;
            DbEntities entities0 = selectEntity.GetEntities();
            this.entities = entities0;
            if (entities0.Count <= 0)
                return false;
            if (args.Length < 4)
                return false;
            if (args[1] != "TrackerInfo")
                return false;
            // The mode fields are reset here because the branches below set only some of them.
            this.baseAngleMode = false;
            ValleLia.Math.Point point0 = ValleLia.Math.Point.XVector;
            this.baseVector = point0;
            this.seletBasePoint = false;
            this.name = args[2];
            ValleLia.Math.Point point1 = ValleLia.Math.Point.Parse(args[3]);
            this.basePoint = point1;
            // A non-empty args[4] selects offset mode; only in that mode can args[5] =
            // "AddBasePoint" with a point in args[6] add the second base point.
            if (args.Length > 4 && !string.IsNullOrEmpty(args[4]))
            {
                this.ModifyOffset = true;
                if (args.Length > 6 && args[5] == "AddBasePoint" && !string.IsNullOrEmpty(args[6]))
                {
                    this.seletBasePoint = true;
                    ValleLia.Math.Point point2 = ValleLia.Math.Point.Parse(args[6]);
                    this.basePoint2 = point2;
                }
            }
            else
            {
                this.ModifyOffset = false;
                // Angle mode needs both args[5] and args[6] non-empty; args[6] becomes the angle
                // pitch text.
                if (args.Length > 6 && !string.IsNullOrEmpty(args[5]) && !string.IsNullOrEmpty(args[6]))
                {
                    this.baseAngleMode = true;
                    this.baseAnglePitch = args[6];
                    // An explicit base vector in args[7] takes precedence over the angle in
                    // args[5].
                    if (args.Length > 7)
                    {
                        ValleLia.Math.Point point2 = ValleLia.Math.Point.Parse(args[7]);
                        this.baseVector = point2;
                    }
                    else
                    {
                        // Without args[7], the X unit vector is rotated about Z by the angle from
                        // args[5]; when a current viewport exists, its Vector rotated about its
                        // Normal by the same angle replaces that result.
                        double angle = StringConvert.ToDouble(args[5]);
                        this.baseVector.RotateZ(angle);
                        if (this.CurrentViewport != null)
                        {
                            ValleLia.Math.Point vector0 = this.CurrentViewport.Vector;
                            this.baseVector = vector0;
                            ValleLia.Math.Point normal0 = this.CurrentViewport.Normal;
                            this.baseVector.RotateV(normal0, angle);
                        }
                    }
                }
            }
            // The panel is only built for the second-base-point case and starts with line mode
            // off, so the first base point is in use.
            this.selectVector = new SelectVector();
            this.panel = null;
            if (this.seletBasePoint)
            {
                ModifyNearPointPanel panel = new ModifyNearPointPanel();
                this.panel = panel;
                panel.ModifyPointMode();
                base.AddPanel(this.panel, 20);
                this.panel.OnLineModeChanged += new EventHandler(this.OnLineModeChanged);
                this.panel.OnLineMode = false;
            }
            return true;
        }
        
        public override void OnStart()
        {
            base.OperationMessage = "変更先の位置を指定します";
            // All three branches give the selector the first base point; only angle mode also
            // passes the base vector and copies the pitch text to the selector's panel.
            if (this.ModifyOffset)
            {
                this.selectVector.SetBasePoint(base.DrawingMode, this.basePoint);
                base.SelectItem = this.selectVector;
            }
            else if (this.baseAngleMode)
            {
                this.selectVector.SetBasePoint(base.DrawingMode, this.basePoint, this.baseVector);
                base.SelectItem = this.selectVector;
                string anglePitch = this.baseAnglePitch;
                this.selectVector.Panel.AnglePitch = anglePitch;
                return;
            }
            else
            {
                this.selectVector.SetBasePoint(base.DrawingMode, this.basePoint);
                base.SelectItem = this.selectVector;
            }
        }
        
        public override void OnEnd()
        {
        }
        
        public override void OnEnter()
        {
        }
        
        /// <summary>
        /// Enter is never available for this command; the position has to be picked.
        /// </summary>
        public override void OnEnterStatus(CommandStatus status)
        {
            bool enabled = false;
            status.Enabled = enabled;
        }
        
        /// <summary>
        /// Going back ends the command with ReSelectOnEnd set.
        /// </summary>
        public override void OnBack()
        {
            this.ReSelectOnEnd = true;
            base.CommandEnd();
        }
        
        public override void OnBackStatus(CommandStatus status)
        {
            bool enabled = true;
            status.Enabled = enabled;
        }
        
        /// <summary>
        /// Each move first cancels the previous preview, so changes from earlier moves are not
        /// stacked, then applies the new position and requests a rubber-band redraw.
        /// </summary>
        public override void OnMoveVector(SelectedVector tempItem)
        {
            base.CancelUpdateEntities();
            this.Modify(this.entities, tempItem);
            base.SetRedrawRubber();
        }
        
        /// <summary>
        /// Leaving the drag area drops the preview and redraws, without ending the command.
        /// </summary>
        public override void OnLeaveVector()
        {
            base.CancelUpdateEntities();
            base.SetRedrawRubber();
        }
        
        /// <summary>
        /// Picking a position calls FlushUpdateEntities instead of CancelUpdateEntities before
        /// ending, so the last change previewed by OnMoveVector is the one kept.
        /// </summary>
        public override void OnSelectVector(SelectedVector item)
        {
            base.FlushUpdateEntities();
            base.CommandEnd();
        }
        
        /// <summary>
        /// The context form gets its own ModifyNearPointPanel linked to the main one through
        /// InitContextPanel; nothing is set when the second base point is off.
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            if (this.seletBasePoint && this.panel != null)
            {
                ModifyNearPointPanel panel = new ModifyNearPointPanel();
                panel.ModifyPointMode();
                panel.InitContextPanel(this.panel);
                contextForm.Panel = panel;
            }
        }
        
        /// <summary>
        /// Only marker-shape entities may be added to the selection, matching the filter in
        /// OnInitialize; all others are refused.
        /// </summary>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            IMarker marker0 = entity as IMarker;
            if (marker0 != null && marker0.IsMarkerShape)
            {
                return base.OnSelectingEntity(entity);
            }
            return false;
        }
        
        /// <summary>
        /// Backup of one article mark: its position on the wire and the index of the wire segment
        /// it lies on.
        /// </summary>
        private class TagArticleMarkPoint
        {
            public ValleLia.Math.Point Point;
            public int LineNo;
        }
        
        /// <summary>
        /// Builds one ModifyPointArg and runs the change in a fixed order: separate containers,
        /// back up article marks, move points, clean wire vertices, re-place marks, update
        /// hidden-line marks. The backup must come before ModifyPoint because the marks are
        /// re-placed from the stored positions and segment indices, not from the moved wire.
        /// </summary>
        private void Modify(DbEntities entities, ValleLia.Math.Point vector, Viewport viewport, DbEntity selectPointEntity, string selectPointPropertyName)
        {
            ModifyPointArg modifyPointArg0 = new ModifyPointArg();
            modifyPointArg0.Name = this.name;
            // With the second base point enabled and line mode off, "(1)" is appended to the name,
            // so "P" becomes "P(1)".
            if (this.seletBasePoint && this.panel != null && !panel.OnLineMode)
            {
                modifyPointArg0.Name += "(1)";
            }
            modifyPointArg0.Vector = vector;
            modifyPointArg0.Viewport = viewport;
            // A null viewport from the selection falls back to the command's current viewport.
            if (viewport == null)
            {
                modifyPointArg0.Viewport = this.CurrentViewport;
            }
            // Each container holding any of the entities is separated from them first, for every
            // container ID that FindEntity resolves to a Container.
            Dictionary <uint, DbEntities> dictionary0 = Container.GetContainerEntities(entities);
            ValleLia.Math.Point point0;
            
            int lineNo;
            ValleLia.Math.Point position0;
            if (dictionary0 != null && dictionary0.Count > 0)
            {
                foreach (uint containerID in dictionary0.Keys)
                {
                    Container container0 = this.FindEntity(containerID) as Container;
                    if (container0 != null)
                    {
                        container0.SeparateContainer(dictionary0[containerID]);
                    }
                }
            }
            // Maps wire ID to mark ID to the backed-up mark position.
            Dictionary <uint, Dictionary <short, TagArticleMarkPoint >> dictionary1 = new Dictionary<uint, Dictionary <short, TagArticleMarkPoint >>();
            foreach (DbEntity entity in entities.Values)
            {
                ElWire wire0 = entity as ElWire;
                if (wire0 != null)
                {
                    dictionary1[wire0.ID] = new Dictionary <short, TagArticleMarkPoint >();
                    short[] idx0 = wire0.GetArticleMarkIDs();
                    int index0 = 0;
                    while (index0 < idx0.Length)
                    {
                        short markID = idx0[index0];
                        TagArticleMarkPoint point2 = new TagArticleMarkPoint();
                        position0 = default(ValleLia.Math.Point);
                        // Lerp turns the mark's stored position into a point on the wire and
                        // writes the segment index into LineNo through the ref argument.
                        point2.Point = wire0.Lerp(wire0.OwnerDrawingSurface, wire0.get_ArticleMarkPosition(markID), ref position0, ref point2.LineNo);
                        dictionary1[wire0.ID][markID] = point2;
                        index0++;
                    }
                }
            }
            // Only entities implementing IModifyPoint are changed; others in the set are skipped.
            foreach (DbEntity entity in entities.Values)
            {
                IModifyPoint point3 = entity as IModifyPoint;
                if (point3 != null)
                {
                    point3.ModifyPoint(modifyPointArg0);
                }
            }
            // ArrangePoints may delete vertices, and it shifts the saved LineNo values to match
            // before the marks are re-placed.
            foreach (DbEntity entity in entities.Values)
            {
                ElWire wire0 = entity as ElWire;
                if (wire0 != null)
                {
                    this.ArrangePoints(wire0, dictionary1[wire0.ID]);
                }
            }
            foreach (DbEntity entity in entities.Values)
            {
                ElWire wire0 = entity as ElWire;
                if (wire0 != null)
                {
                    short[] idx1 = wire0.GetArticleMarkIDs();
                    int index0 = 0;
                    while (index0 < idx1.Length)
                    {
                        short markNo = idx1[index0];
                        lineNo = dictionary1[wire0.ID][markNo].LineNo;
                        ValleLia.Math.Line line0 = wire0.GetLine(wire0.OwnerDrawingSurface, lineNo);
                        ref ValleLia.Math.Point ptr0 = ref dictionary1[wire0.ID][markNo].Point;
                        // The saved point is projected onto its segment; ratio is the projection
                        // parameter that line0.Lerp maps back to a point.
                        double ratio = line0.GetProjectInterpolater(ptr0);
                        // A mark projecting before the start of the first segment or past the end
                        // of the last one has fallen off the wire and is removed; on inner
                        // segments the ratio is not clamped. Example: ratio 0.25 on a segment from
                        // (0,0) to (4,0) puts the mark at (1,0).
                        if (ratio < 0.0 && dictionary1[wire0.ID][markNo].LineNo == 0 || ratio > 1.0 && dictionary1[wire0.ID][markNo].LineNo == wire0.GetLineCount() - 1)
                        {
                            wire0.RemoveArticleMark(markNo);
                        }
                        else
                        {
                            point0 = line0.Lerp(ratio);
                            wire0.SetArticleMarkPoint(wire0.OwnerDrawingSurface, markNo, point0);
                        }
                        index0++;
                    }
                }
            }
            // Hidden-line marks are refreshed last, once vertices and article marks are final.
            foreach (DbEntity entity in entities.Values)
            {
                ElWire wire0 = entity as ElWire;
                if (wire0 != null)
                {
                    wire0.UpdateHiddenLineMarks();
                }
            }
        }
        
        /// <summary>
        /// Adapter used by OnMoveVector that unpacks the picked vector, viewport and selected point
        /// from the selection.
        /// </summary>
        private void Modify(DbEntities entities, SelectedVector selectedItem)
        {
            SelectedPoint selectedPoint0 = selectedItem.SelectedPoint;
            this.Modify(entities, selectedItem.Vector, selectedItem.Viewport, selectedPoint0.Entity, selectedPoint0.PropertyName);
        }
        
        /// <summary>
        /// Walks the polygon's vertices in order, reading each through its parameter name (the
        /// point base name plus "(i)"), and deletes a vertex that is near the next vertex or lies
        /// between two parallel edges, stopping once only two points remain. Entities that are not
        /// both IPolygon and IDeletePoint are left unchanged. Each deletion moves the saved LineNo
        /// of marks at or after the deleted index down by one, because the two segments beside the
        /// vertex merge.
        /// </summary>
        private void ArrangePoints(DbEntity entity, Dictionary <short, TagArticleMarkPoint> backupArticleMarkPoints)
        {
            int index0;
            string pointText = null;
            IPolygon polygon0 = entity as IPolygon;
            if (polygon0 != null)
            {
                IDeletePoint iDeletePoint0 = entity as IDeletePoint;
                if (iDeletePoint0 != null)
                {
                    index0 = 0;
                    if (index0 < polygon0.GetPointCount())
                    {
                        int index1 = 1;
                        // index1 is always index0 + 1; after a deletion both are stepped back
                        // before the shared increment, so the vertex that moved into index0 is
                        // checked next.
                        while (polygon0.GetPointCount() > 2)
                        {
                            int index2 = index1;
                            // Past the last vertex, the next vertex wraps to 0 for a closed
                            // polygon; an open polygon stops there.
                            if (index1 >= polygon0.GetPointCount())
                            {
                                if (!polygon0.IsClosed())
                                {
                                    break;
                                }
                                index2 = 0;
                            }
                            pointText = null;
                            // A vertex whose parameter cannot be read ends the walk.
                            if (!entity.GetParameter(polygon0.GetPointBaseName() + "(" + index0 + ")", ref pointText))
                            {
                                break;
                            }
                            ValleLia.Math.Point point0 = ValleLia.Math.Point.Parse(pointText);
                            if (!entity.GetParameter(polygon0.GetPointBaseName() + "(" + index2 + ")", ref pointText))
                            {
                                break;
                            }
                            ValleLia.Math.Point point1 = ValleLia.Math.Point.Parse(pointText);
                            // Near-duplicate case: vertex index0 is deleted.
                            if (point0.IsNear(point1))
                            {
                                DeletePointArg deletePointArg0 = new DeletePointArg();
                                deletePointArg0.Name = polygon0.GetPointBaseName() + "(" + index0 + ")";
                                iDeletePoint0.DeletePoint(deletePointArg0);
                                if (backupArticleMarkPoints != null)
                                {
                                    foreach (short markID in backupArticleMarkPoints.Keys)
                                    {
                                        // Marks on segment index0 or later move down one segment;
                                        // a mark on segment 0 stays.
                                        if (backupArticleMarkPoints[markID].LineNo >= index0 && backupArticleMarkPoints[markID].LineNo > 0)
                                        {
                                            ref int ptr0 = ref backupArticleMarkPoints[markID].LineNo;
                                            ptr0 = ptr0 - 1;
                                        }
                                    }
                                }
                                index0 = index0 - 1;
                                index1 = index1 - 1;
                            }
                            else if (index0 > 0 || polygon0.IsClosed())
                            {
                                // Otherwise, when vertex index0 has a previous vertex (index0 > 0,
                                // or the last vertex of a closed polygon), it is deleted if the
                                // edges into and out of it are parallel. Example: open A(0,0),
                                // B(1,0), C(2,0): at B both edges are (1,0), so B is deleted and A
                                // to C remains.
                                int index3 = index0 - 1;
                                int index4 = index3;
                                if (index0 < 1)
                                {
                                    index4 = polygon0.GetPointCount() - 1;
                                }
                                if (!entity.GetParameter(polygon0.GetPointBaseName() + "(" + index4 + ")", ref pointText))
                                {
                                    break;
                                }
                                ValleLia.Math.Point point2 = ValleLia.Math.Point.Parse(pointText);
                                // point3 is the outgoing edge and point4 the incoming edge.
                                ValleLia.Math.Point point3 = point1 - point0;
                                ValleLia.Math.Point point4 = point0 - point2;
                                bool isInversion = false;
                                if (point4.IsParallel(point3, ref isInversion))
                                {
                                    DeletePointArg deletePointArg1 = new DeletePointArg();
                                    deletePointArg1.Name = polygon0.GetPointBaseName() + "(" + index0 + ")";
                                    iDeletePoint0.DeletePoint(deletePointArg1);
                                    if (backupArticleMarkPoints != null)
                                    {
                                        foreach (short markID in backupArticleMarkPoints.Keys)
                                        {
                                            if (backupArticleMarkPoints[markID].LineNo >= index0 && backupArticleMarkPoints[markID].LineNo > 0)
                                            {
                                                ref int ptr1 = ref backupArticleMarkPoints[markID].LineNo;
                                                ptr1 = ptr1 - 1;
                                            }
                                        }
                                    }
                                    index0 = index3;
                                    index1 = index1 - 1;
                                }
                            }
                            // Example walk on open A(0,0), B(1,0), C(2,0), D(2,1): A is skipped as
                            // an open start, B is deleted, C is then rechecked at index 1 with
                            // edges (2,0) and (0,1) and kept, and the walk stops at index 2
                            // because D has no next vertex.
                            index0 = index0 + 1;
                            index1 = index1 + 1;
                            if (index0 >= polygon0.GetPointCount())
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Switches the selector's base point to basePoint2 while line mode is on, otherwise back
        /// to basePoint from args[3].
        /// </summary>
        private void OnLineModeChanged(object sender, EventArgs e)
        {
            ModifyNearPointPanel panel = this.panel;
            if (panel != null && panel.OnLineMode)
            {
                this.selectVector.SetBasePoint(base.DrawingMode, this.basePoint2);
            }
            else
            {
                this.selectVector.SetBasePoint(base.DrawingMode, this.basePoint);
            }
        }
    }
}
