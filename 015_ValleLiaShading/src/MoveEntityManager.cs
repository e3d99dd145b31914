/*
 * Keeps the arrows used to nudge one shading entity along three axes, plus the list of nudges
 * applied so far. Initialize reads the entity's move info and builds up to six arrow entities on
 * the faces of its bounding box. Find hit-tests a ray against those arrows. Move turns a picked
 * arrow ID into a signed step on an axis, merges it into the step list and replays the whole list
 * to the main form as commands. GetTotalVector sums the same list, and Cancel discards it; both
 * Move and GetTotalVector read the move info that a successful Initialize stores.
 */
namespace ValleLia.Shading
{
    using ValleLia.Drawing;
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    public class MoveEntityManager : IDisposable
    {
        private ShadingPanel shadingPanel;
        private uint entityID;
        /// <summary>
        /// Move info from the last successful Initialize: axis 0 steps along its Vector, axis 1
        /// along Normal × Vector, axis 2 along Normal.
        /// </summary>
        private MoveEntityInfo info;
        /// <summary>
        /// Ordered steps; Move merges a step into the last entry when the axis matches, so
        /// neighbouring entries never share an axis.
        /// </summary>
        private List<MoveInfo> moveInfos;
        /// <summary>
        /// One slot per bounding-box face index 0 to 5; a slot is null when that face's axis is not
        /// enabled.
        /// </summary>
        private ShadingEntity[] arrowShadingEntities;

        public MoveEntityManager(ShadingPanel shadingPanel, Point movePanelLocation)
        {
            this.shadingPanel = shadingPanel;
            this.moveInfos = new List<MoveInfo>();
            this.arrowShadingEntities = new ShadingEntity[6];
        }
        /// <summary>
        /// Disposes each non-null arrow that implements IDisposable and nulls its slot, so a second
        /// call finds nothing to dispose.
        /// </summary>
        private void DisposeArrowEntities()
        {
            int index = 0;
            do
            {
                IDisposable disposable;
                ShadingEntity entity = this.arrowShadingEntities[index];
                if (entity != null)
                {
                    disposable = entity as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                    this.arrowShadingEntities[index] = null;
                }
                index = index + 1;
            }
            while (index < 6);
            return;
        }

        /// <summary>
        /// True when no step is recorded, whether none was made or merged steps summed to zero and
        /// were removed.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                bool isEmpty = this.moveInfos.Count == 0;
                GC.KeepAlive(this);
                return isEmpty;
            }
        }

        /// <summary>
        /// Returns the live array rather than a copy, so callers see slots change when Initialize
        /// or Dispose runs.
        /// </summary>
        public ShadingEntity[] ArrowShadingEntities
        {
            get
            {
                return this.arrowShadingEntities;
            }
        }

        public bool Initialize(ShadingEntity shadingEntity, ValleLia.Math.PointF point, float distance)
        {
            MoveEntityInfo moveEntityInfo;
            // When the entity gives no move info, the move info, entity ID and arrows are left
            // unchanged and false is returned.
            moveEntityInfo = shadingEntity.Entity.GetMoveEntityInfo();
            if (moveEntityInfo == null)
            {
                return false;
            }
            this.info = moveEntityInfo;
            this.entityID = shadingEntity.ID;
            // Arrow size scales with the given distance; e.g. a distance of 80 gives a radius of
            // 2.
            double radius = ((double)distance) / 40d;
            ValleLia.Math.PointF vector = (ValleLia.Math.PointF)moveEntityInfo.Vector;
            ValleLia.Math.PointF normal = (ValleLia.Math.PointF)this.info.Normal;
            ValleLia.Math.Box boundingBox = shadingEntity.GetBoundingBox(normal, vector);
            int index = 0;
            do
            {
                // Faces 3 and 5 belong to X, faces 2 and 4 to Y, and faces 0 and 1 to Z; a face
                // gets an arrow only when its axis is enabled.
                if ((((index != 3) && (index != 5)) || (!this.info.EnabledX))
                    && (((index != 2) && (index != 4)) || (!this.info.EnabledY))
                    && (((index != 0) && (index != 1)) || (!this.info.EnabledZ)))
                {
                    this.arrowShadingEntities[index] = null;
                }
                else
                {
                    ValleLia.Math.Point point2, point3, point4, point5, point6;
                    ValleLia.Math.Plane plane;

                    plane = new ValleLia.Math.Plane();
                    point6 = boundingBox.get_PlaneNormal(index);
                    plane.Normal = point6;
                    // Shifts the face plane outward by one radius so the arrow stands just off the
                    // box face.
                    point5 = plane.Normal * radius;
                    point4 = boundingBox.get_PlaneCenter(index) + point5;
                    plane.Point = point4;
                    point3 = point;
                    // The arrow's base is the given point projected onto that shifted face plane.
                    point2 = plane.Project(point3);
                    this.arrowShadingEntities[index] = this.CreateArrow(point2, plane.Normal, radius);
                    // Sets the high bit on the face index, so face 3 becomes 0x80000003, the form
                    // Move decodes.
                    this.arrowShadingEntities[index].ID = (uint)(index | -2147483648);
                }
                index = index + 1;
            }
            while (index < 6);
            return true;
        }

        public ShadingEntities.FindInfo Find(ValleLia.Math.PointF point, ValleLia.Math.PointF vector, float zNear)
        {
            ShadingEntities.FindInfo info2 = null;
            HitTestInfo info3;
            ValleLia.Math.PointF totalVector;
            int index;

            // Arrows stay where Initialize built them, so the ray origin is shifted back by the
            // total movement; after a move of (5,0,0), an origin at x = 7 is tested at x = 2.
            totalVector = (ValleLia.Math.PointF)this.GetTotalVector();
            point -= totalVector;
            index = 0;
            do
            {
                if (this.arrowShadingEntities[index] != null)
                {
                    info3 = new HitTestInfo();
                    this.arrowShadingEntities[index].HitTest(point, vector, zNear, null, false, info3);
                    if (info3.NearHit)
                    {
                        // Keeps only the arrow with the smallest near distance.
                        if ((info2 == null) || (info2.NearDist > info3.NearDist))
                        {
                            if (info2 == null)
                            {
                                info2 = new ShadingEntities.FindInfo();
                            }
                            info2.ShadingEntity = this.arrowShadingEntities[index];
                            info2.NearDist = info3.NearDist;
                            // With no far hit, the far distance falls back to the near distance.
                            if (info3.FarHit)
                            {
                                info2.FarDist = info3.FarDist;
                            }
                            else
                            {
                                info2.FarDist = info3.NearDist;
                            }
                        }
                    }
                }
                index = index + 1;
            }
            while (index < 6);
            // Null when no arrow was hit.
            return info2;
        }

        public void Move(uint arrowID)
        {
            ValleLia.Math.Point point;
            MoveInfo info2;
            int axisNo;
            double distance;

            // IDs 0x80000003/5 map to axis 0, 0x80000002/4 to axis 1 and 0x80000000/1 to axis 2;
            // any other ID is ignored.
            if ((arrowID == 0x80000003) || (arrowID == 0x80000005))
            {
                axisNo = 0;
            }
            else if ((arrowID == 0x80000002) || (arrowID == 0x80000004))
            {
                axisNo =  1;
            }
            else if ((arrowID == 0x80000000) || (arrowID == 0x80000001))
            {
                axisNo =  2;
            }
            else
            {
                return;
            }
            distance = Application.ShadingSettings.MoveEntityDistance;
            // A zero step setting sends no commands and leaves the list unchanged.
            if (distance != 0d)
            {
                // Arrows 0x80000001, 0x80000003 and 0x80000004 step negatively; 0x80000000,
                // 0x80000002 and 0x80000005 step positively.
                if ((arrowID == 0x80000001) || (arrowID == 0x80000003) || (arrowID == 0x80000004))
                {
                    distance = -distance;
                }
                // Cancels the moves already sent, because the whole list is replayed below rather
                // than only the new step.
                if (this.moveInfos.Count > 0)
                {
                    string cancel = "Cmd.Operation.CGMoveCancel";
                    Application.MainForm.OnCommand(cancel);
                }
                // With a setting of 5, two clicks on 0x80000003 leave one axis-0 entry of -10
                // instead of two entries.
                if ((this.moveInfos.Count > 0) && (this.moveInfos[this.moveInfos.Count - 1].Axis == axisNo))
                {
                    int index = this.moveInfos.Count - 1;
                    MoveInfo info = this.moveInfos[index];
                    double newDistance = info.Distance + distance;
                    info.Distance = newDistance;
                    // Opposite steps that sum to exactly zero drop the entry; e.g. -5 then +5 on
                    // axis 0 removes it.
                    if (newDistance == 0d)
                    {
                        int lastIndex = this.moveInfos.Count - 1;
                        this.moveInfos.RemoveAt(lastIndex);
                    }
                }
                else
                {
                    info2 = new MoveInfo();
                    info2.Axis = axisNo;
                    info2.Distance = distance;
                    this.moveInfos.Add(info2);
                }
                // Sends one move command per step, in list order, with the axis direction scaled
                // by the step distance, then a single flush.
                List<MoveInfo>.Enumerator enumerator = this.moveInfos.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    do
                    {
                        string move;

                        info2 = enumerator.Current;
                        point = new ValleLia.Math.Point();
                        int axis = info2.Axis;
                        if (axis == 0)
                        {
                            point = this.info.Vector;
                        }
                        else if (axis == 1)
                        {
                            point = ValleLia.Math.Point.Cross(this.info.Normal, this.info.Vector);
                        }
                        else
                        {
                            point = this.info.Normal;
                        }
                        point *= info2.Distance;
                        move = "Cmd.Operation.CGMove|" + point.ToString();
                        Application.MainForm.OnCommand(move);
                    }
                    while (enumerator.MoveNext());
                }
                string flush = "Cmd.Operation.CGMoveFlush";
                Application.MainForm.OnCommand(flush);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Cancels the sent moves only when steps exist, then empties the list so GetTotalVector
        /// returns Point.Empty.
        /// </summary>
        public void Cancel()
        {
            if (this.moveInfos.Count > 0)
            {
                string cancel = "Cmd.Operation.CGMoveCancel";
                Application.MainForm.OnCommand(cancel);
            }
            this.moveInfos.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sums the same scaled directions that Move sends; steps of -10 on axis 0 and +5 on axis 2
        /// give -10·Vector + 5·Normal. With no steps the result is Point.Empty.
        /// </summary>
        public ValleLia.Math.Point GetTotalVector()
        {
            ValleLia.Math.Point point;
            MoveEntityInfo info;
            int axisNo;
            MoveInfo info2;
            ValleLia.Math.Point point3;
            ValleLia.Math.Point point2;

            point3 = ValleLia.Math.Point.Empty;
            List<MoveInfo>.Enumerator enumerator = this.moveInfos.GetEnumerator();
            if (enumerator.MoveNext())
            {
                do
                {
                    info2 = enumerator.Current;
                    point = new ValleLia.Math.Point();
                    axisNo = info2.Axis;
                    if (axisNo == 0)
                    {
                        point = this.info.Vector;
                    }
                    else if (axisNo == 1)
                    {
                        info = this.info;
                        point = ValleLia.Math.Point.Cross(info.Normal, info.Vector);
                    }
                    else
                    {
                        point = this.info.Normal;
                    }
                    point2 = point * info2.Distance;
                    point3 += point2;
                }
                while (enumerator.MoveNext());
            }
            GC.KeepAlive(this);
            return point3;
        }

        /// <summary>
        /// Builds an arrow from the base point along vector: a shaft cylinder of radius r/2 from
        /// the base to base + 2r·vector, then a cone of radius r from there to base + 4r·vector.
        /// With r = 1 the shaft is 2 units long and the tip sits at 4 units.
        /// </summary>
        private ShadingEntity CreateArrow(ValleLia.Math.Point point, ValleLia.Math.Point vector, double radius)
        {
            ShadingEntity entity;
            ShadingItem item;
            double diameter;
            ValleLia.Math.Point point2;
            ValleLia.Math.Point point3, point5, point6;
            ValleLia.Math.Point point7;

            entity = this.shadingPanel.CreateShadingEntity();
            item = new ShadingItem();
            // Arrows take the system ShadingMeasure colour.
            item.Color = (uint) Application.SystemColors.ShadingMeasure.ToArgb();
            diameter = radius * 2d;
            point7 = vector * diameter;
            point6 = point + point7;
            item.AddPrimitiveCylinder(point, point6, radius * 0.5, true);
            point5 = vector * (radius * 4d);
            point3 = point + point5;
            point2 = vector * diameter;
            point = point + point2;
            item.AddPrimitiveCone(point, point3, radius, true);
            item.ReCalcNormal(true);
            entity.Add(item);
            entity.Opacity = 100;
            GC.KeepAlive(this);
            return entity;
        }

        /// <summary>
        /// Closing the move panel hands control back to the shading panel's move-entity mode.
        /// </summary>
        private void MovePanel_CloseButtonClick(object sender, EventArgs e)
        {
            this.shadingPanel.EnterMoveEntityMode();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Arrows are disposed only when disposing is true; a call with false releases nothing
        /// here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.DisposeArrowEntities();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// One recorded step: Axis is 0, 1 or 2 as decoded by Move, and Distance is the signed
        /// total along that axis.
        /// </summary>
        public class MoveInfo
        {
            public int Axis;
            public double Distance;
        }
    }
}
