/*
 * Merges a second point-based entity into a kept entity. Subclasses supply point reads, inserts,
 * deletes and optional radii through virtual hooks, and this class decides which points of the
 * absorbed entity go where. For closed shapes, RemoveUnusedPoint first trims the facing runs of
 * both shapes. GetLineMin then finds two non-crossing bridge point pairs, and CompPoint picks the
 * direction in which to walk the absorbed points, wrapping around the index range. For open
 * shapes, the absorbed points are attached at whichever pair of ends lies closest. Both paths call
 * BeforeCombination, insert, call AfterCombination, delete the absorbed entity, and reapply both
 * captured link item sets to the kept entity.
 */
using System;
using ValleLia.Databases;
using System.Runtime.InteropServices;
using ValleLia.Math;
using System.Collections.Generic;
namespace ValleLia.Commands.General
{
    /// <summary>
    /// Both merge paths index into the result of GetPoints, so a subclass must override it, since
    /// the default returns null. The other hooks may stay as no-ops.
    /// </summary>
    public abstract class PointsEditCommand : Command
    {
        public PointsEditCommand()
            : base()
        {
        }
        /// <summary>
        /// Receives an index in the kept entity. The radius comes from GetRadius for closed merges
        /// and is always 0 for open merges.
        /// </summary>
        public virtual void InsertPoint(int index, Point point, double radius)
        {
        }
        /// <summary>
        /// RemoveUnusedPoint calls this in descending index order, so each index it passes still
        /// refers to the point it meant before any earlier deletion.
        /// </summary>
        public virtual void DeletePoint(DbEntity entity, int index)
        {
        }
        public virtual PointArray GetPoints(DbEntity entity)
        {
            return null;
        }
        public virtual void BeforeCombination(MeasureLinkItems measureLinkItems)
        {
        }
        public virtual void AfterCombination()
        {
        }
        /// <summary>
        /// Receives the bridge pairs after the possible swap of combPoint1 and combPoint2, and just
        /// before GetRadius is read.
        /// </summary>
        public virtual void ResetCurve(int entityPoint1, int entityPoint2, int combPoint1, int combPoint2)
        {
        }
        /// <summary>
        /// A null result gives every inserted point radius 0. Otherwise the list is indexed by the
        /// absorbed entity's point index, so it needs an entry for every point left after trimming.
        /// </summary>
        public virtual List<double> GetRadius()
        {
            return null;
        }
        /// <summary>
        /// isClosed selects the merge strategy. Closed shapes are spliced in at two bridge pairs,
        /// and open shapes are joined end to end.
        /// </summary>
        protected void CombinationEntity(DbEntity entity, DbEntity combiEnt, [MarshalAs(UnmanagedType.U1)] bool isClosed)
        {
            if (isClosed)
            {
                CombinationClosedEntity(entity, combiEnt);
            }
            else
            {
                CombinationOpenEntity(entity, combiEnt);
            }
        }
        void CombinationClosedEntity(DbEntity entity, DbEntity combiEnt)
        {
            int i = 0;
            int j = 0;
            int l = 0;
            int m = 0;
            MeasureLinkItems ent_li = entity.GetMeasureLinkItems();
            MeasureLinkItems combi_li = combiEnt.GetMeasureLinkItems();
            // The absorbed entity's link items are captured and handed over before any of its
            // points are deleted or the entity itself is removed.
            BeforeCombination(combi_li);

            // Trimming changes point counts, so the points are read only afterwards, and every
            // index below refers to the trimmed shapes.
            RemoveUnusedPoint(entity, combiEnt);
            //get min line
            PointArray enetityPoints = GetPoints(entity);
            PointArray combiPoints = GetPoints(combiEnt);

            int entityPoint1 = 0;
            int entityPoint2 = 0;
            int combPoint1 = 0;
            int combPoint2 = 0;
            GetLineMin(enetityPoints, combiPoints, ref entityPoint1, ref entityPoint2, ref combPoint1, ref combPoint2);

            Point crossPoint = new Point();
            Point a, b, c, d;
            d = combiPoints[combPoint2]; c = enetityPoints[entityPoint2];
            b = combiPoints[combPoint1];

            // Checks whether the two bridge segments (entityPoint1 to combPoint1 and entityPoint2
            // to combPoint2) cross. If the crossing lies on both segments, swapping the absorbed
            // indices uncrosses them before the direction is chosen.
            if (Line.GetCrossPointXY(enetityPoints[entityPoint1], b, c, d, ref crossPoint))
            {
                a = combiPoints[combPoint1];
                if (Line.IsOnLineXY(enetityPoints[entityPoint1], a, crossPoint))
                {
                    Point w = combiPoints[combPoint2];
                    if (Line.IsOnLineXY(enetityPoints[entityPoint2], w, crossPoint))
                    {
                        int from = combPoint2;
                        combPoint2 = combPoint1;
                        combPoint1 = from;
                    }
                }
            }
            //取得終始点結合方式
            int compPoint = CompPoint(enetityPoints.Count, combiPoints.Count, entityPoint1, entityPoint2, combPoint1, combPoint2);

            ResetCurve(entityPoint1, entityPoint2, combPoint1, combPoint2);
            List<double> radius = GetRadius();

            // Cases 1 and 2 pass the same index entityPoint1 on every call. Cases 3 and 4 start at
            // entityPoint1 + 1 and advance one per point.
            i = entityPoint1;
            switch (compPoint)
            {
                case 1:
                    {
                        for (j = 0; j < combiPoints.Count; j++)
                        {
                            // Walks the absorbed points downward from combPoint1 and wraps to the
                            // end. With Count 5 and combPoint1 1, the order is 1, 0, 4, 3, 2.
                            int index = combPoint1 - j < 0 ? combiPoints.Count + (combPoint1 - j) : combPoint1 - j;
                            double rad = radius == null ? 0 : radius[index];
                            Point pnt = combiPoints[index];
                            InsertPoint(i, pnt, rad);
                        }
                    }
                    break;
                case 2:
                    {
                        for (j = 0; j < combiPoints.Count; j++)
                        {
                            // Walks upward from combPoint1 and wraps to 0. With Count 5 and
                            // combPoint1 3, the order is 3, 4, 0, 1, 2.
                            int index = (combPoint1 + j) >= combiPoints.Count ? (j + combPoint1 - (combiPoints.Count)) : (combPoint1 + j);
                            double rad = radius == null ? 0 : radius[index];
                            Point pnt = combiPoints[index];
                            InsertPoint(i, pnt, rad);
                        }
                    }
                    break;
                case 3:
                    {
                        i = entityPoint1 + 1;
                        for (m = 0; m < combiPoints.Count; m++)
                        {
                            // This is (combPoint1 + m) modulo Count, so it is the same upward walk
                            // as case 2, but the insertion index advances each time.
                            int index = combPoint1 >= (combiPoints.Count - m) ? m + combPoint1 - (combiPoints.Count) : m + combPoint1;
                            double rad = radius == null ? 0 : radius[index];
                            Point pnt = combiPoints[index];
                            InsertPoint(i, pnt, rad);
                            i++;
                        }
                    }
                    break;
                case 4:
                    {
                        i = entityPoint1 + 1;
                        for (l = 0; l < combiPoints.Count; l++)
                        {
                            // This is the same downward walk as case 1. With Count 4 and
                            // combPoint1 0, the order is 0, 3, 2, 1.
                            int index = combPoint1 >= l ? combPoint1 - l : combiPoints.Count + (combPoint1 - l);
                            double rad = radius == null ? 0 : radius[index];
                            Point pnt = combiPoints[index];
                            InsertPoint(i, pnt, rad);
                            i++;
                        }
                    }
                    break;
            }

            // The absorbed entity is deleted only after every point has been copied out of it.
            AfterCombination();
            DbEntities entities = new DbEntities();
            entities.Add(combiEnt);
            this.DeleteEntities(entities);

            // Both link item sets were read before any edit. The kept entity's own set is applied
            // first, then the absorbed entity's set.
            entity.UpdateMeasureLinkItems(ent_li);
            entity.UpdateMeasureLinkItems(combi_li);
        }

        void CombinationOpenEntity(DbEntity entity, DbEntity combiEnt)
        {
            int i = 0;
            int j = 0;
            int p = 0;
            int s = 0;

            MeasureLinkItems ent_li = entity.GetMeasureLinkItems();
            MeasureLinkItems combi_li = combiEnt.GetMeasureLinkItems();
            BeforeCombination(combi_li);

            PointArray entityPoints = GetPoints(entity);
            PointArray combiPoints = GetPoints(combiEnt);

            // Only the four end points take part in the choice. The kept entity's interior points
            // are never read here.
            Point combiEndPnt = combiPoints[combiPoints.Count - 1];
            Point combiStartPnt = combiPoints[0];

            Point entityEndPnt = entityPoints[entityPoints.Count - 1];
            Point entityStartPnt = entityPoints[0];
            //取得終始点結合方式
            int compPoint = GetCombMinLen(entityStartPnt, entityEndPnt, combiStartPnt, combiEndPnt);
            // Appends start at the kept entity's current point count and advance one per point.
            int off_set = entityPoints.Count;

            switch (compPoint)
            {
                case 1:
                    {
                        // Every point goes to index 0 in forward order, while case 2 walks the
                        // absorbed points backward to the same index.
                        for (s = 0; s < combiPoints.Count; s++)
                        {
                            Point pnt = combiPoints[s];
                            InsertPoint(0, pnt, 0);
                        }
                    }
                    break;
                case 2:
                    {
                        for (j = combiPoints.Count - 1; j >= 0; j--)
                        {
                            Point pnt = combiPoints[j];
                            InsertPoint(0, pnt, 0);
                        }
                    }
                    break;
                case 3:
                    {
                        // Cases 3 and 4 append after the kept entity's last point, forward for
                        // end-start and backward for end-end.
                        for (p = 0; p < combiPoints.Count; p++)
                        {
                            Point pnt = combiPoints[p];
                            InsertPoint(off_set, pnt, 0);
                            off_set++;
                        }
                    }
                    break;
                case 4:
                    {
                        for (i = combiPoints.Count - 1; i >= 0; i--)
                        {
                            Point pnt = combiPoints[i];
                            InsertPoint(off_set, pnt, 0);
                            off_set++;
                        }
                    }
                    break;
            }

            AfterCombination();
            DbEntities entities = new DbEntities();
            entities.Add(combiEnt);
            this.DeleteEntities(entities);

            entity.UpdateMeasureLinkItems(ent_li);
            entity.UpdateMeasureLinkItems(combi_li);
        }

        /// <summary>
        /// Finds two pairs, each made of one point from each shape, whose joining segment crosses
        /// neither point array at 0.001 tolerance. The first pair is the shortest such segment. The
        /// second is the shortest whose ends differ from both ends of the first. If no segment
        /// qualifies, the ref values keep what the caller passed in.
        /// </summary>
        void GetLineMin(PointArray entityPoints, PointArray combiPoints, ref int entityPoint1, ref int entityPoint2, ref int combPoint1, ref int combPoint2)
        {
            int j = 0;
            int i = 0;
            int m = 0;
            int n = 0;
            double minLen = -1;
            for (j = 0; j < entityPoints.Count; j++)
            {
                for (i = 0; i < combiPoints.Count; i++)
                {
                    if (!entityPoints.IsCrossLineXY(true, entityPoints[j], combiPoints[i], 0.001) &&
                        !combiPoints.IsCrossLineXY(true, entityPoints[j], combiPoints[i], 0.001))
                    {
                        // minLen of -1 means nothing has been found yet. The strict comparison
                        // keeps the earliest pair when two distances tie.
                        if (minLen == -1 || minLen > entityPoints[j].Distance(combiPoints[i]))
                        {
                            minLen = entityPoints[j].Distance(combiPoints[i]);
                            entityPoint1 = j;
                            combPoint1 = i;
                        }
                    }
                }
            }

            minLen = -1;

            for (m = 0; m < entityPoints.Count; m++)
            {
                // The second pair excludes the first pair's entity index and absorbed index
                // separately, so the two bridges share no point.
                if (m != entityPoint1)
                {
                    for (n = 0; n < combiPoints.Count; n++)
                    {
                        if (n != combPoint1)
                        {
                            if (!entityPoints.IsCrossLineXY(true, entityPoints[m], combiPoints[n], 0.001) &&
                            !combiPoints.IsCrossLineXY(true, entityPoints[m], combiPoints[n], 0.001))
                            {
                                if (minLen == -1 || minLen > entityPoints[m].Distance(combiPoints[n]))
                                {
                                    minLen = entityPoints[m].Distance(combiPoints[n]);
                                    entityPoint2 = m;
                                    combPoint2 = n;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Removes, on each shape, the run of points that faces the other shape. The bridge indices
        /// split each shape into an inner run strictly between them and an outer run. The run whose
        /// average distance to the other shape's bridge midpoint is smaller is deleted, and both
        /// bridge points are kept.
        /// </summary>
        void RemoveUnusedPoint(DbEntity entity, DbEntity combiEnt)
        {
            int j = 0;
            int i = 0;
            int a = 0;
            int b = 0;
            int e = 0;
            int f = 0;
            int m1 = 0, n1 = 0;
            PointArray e_pnts = GetPoints(entity);
            PointArray c_pnts = GetPoints(combiEnt);
            // The ref order is entityPoint1, entityPoint2, combPoint1, combPoint2, so m1 and n1
            // index the kept entity and e and f index the absorbed one. Each pair is then sorted
            // ascending.
            GetLineMin(e_pnts, c_pnts, ref m1, ref n1, ref e, ref f);

            if (m1 > n1)
            {
                int t = m1;
                m1 = n1;
                n1 = t;
            }
            if (e > f)
            {
                int t = e;
                e = f;
                f = t;
            }
            List<int> idxs1, idxs2;
            PointArray pnts1 = new PointArray();
            PointArray pnts2 = new PointArray();

            //base
            for (j = 0; j < e_pnts.Count; j++)
            {
                // With 6 points, m1 1 and n1 4, the inner run pnts2 is {2, 3} and the outer run
                // pnts1 is {0, 5}.
                if (j != m1 && j != n1)
                {
                    if (j >= m1 && j <= n1)
                    {
                        pnts2.Add(e_pnts[j]);

                    }
                    else
                    {
                        pnts1.Add(e_pnts[j]);
                    }
                }
            }

            Point point1 = c_pnts[f];
            Point point2 = c_pnts[e];

            Line line2 = new Line(point2, point1);
            Point middPoint = line2.Middle;
            double d = GetAverageOfDistance(middPoint, pnts1);
            middPoint = line2.Middle;
            // When the outer run is farther from the absorbed bridge midpoint, the inner run is
            // deleted, and otherwise the outer one. An empty outer run averages 0, which sends
            // control to the else branch, and that branch then deletes nothing.
            if (d > GetAverageOfDistance(middPoint, pnts2))
            {
                idxs1 = new List<int>();
                //delete 1    
                for (a = 0; a < e_pnts.Count; a++)
                {
                    if (a > m1 && a < n1)
                    {
                        idxs1.Add(a);
                    }
                }

                // Deleting in descending order keeps the lower indices still waiting to be deleted
                // valid.
                idxs1.Sort();
                idxs1.Reverse();

                for (a = 0; a < idxs1.Count; a++)
                {
                    DeletePoint(entity, idxs1[a]);
                }

            }
            else
            {
                idxs2 = new List<int>();

                //delete 2
                for (b = 0; b < e_pnts.Count; b++)
                {
                    if (b < m1 || b > n1)
                    {
                        idxs2.Add(b);
                    }
                }
                idxs2.Sort();
                idxs2.Reverse();

                for (b = 0; b < idxs2.Count; b++)
                {
                    DeletePoint(entity, idxs2[b]);
                }
            }
            Point point3 = e_pnts[n1];
            Point point4 = e_pnts[m1];

            Line line1 = new Line(point4, point3);
            PointArray pnts3 = new PointArray();
            PointArray pnts4 = new PointArray();

            // The absorbed entity is split the same way, now measured against the midpoint of the
            // kept entity's bridge from m1 to n1.
            for (i = 0; i < c_pnts.Count; i++)
            {
                if (i != f && i != e)
                {
                    if (i >= e && i <= f)
                    {
                        pnts3.Add(c_pnts[i]);
                    }
                    else
                    {
                        pnts4.Add(c_pnts[i]);
                    }
                }
            }
            middPoint = line1.Middle;
            double d2 = GetAverageOfDistance(middPoint, pnts4);
            middPoint = line1.Middle;
            if (d2 > GetAverageOfDistance(middPoint, pnts3))
            {
                List<int> idxs3 = new List<int>();
                //delete 1    
                for (a = 0; a < c_pnts.Count; a++)
                {
                    if (a > e && a < f)
                    {
                        idxs3.Add(a);
                    }
                }
                idxs3.Sort();
                idxs3.Reverse();

                for (a = 0; a < idxs3.Count; a++)
                {
                    // These indices come from c_pnts as read before any deletion on this entity.
                    DeletePoint(combiEnt, idxs3[a]);
                }

            }
            else
            {

                List<int> idxs4 = new List<int>();

                //delete 2
                for (b = 0; b < c_pnts.Count; b++)
                {
                    if (b < e || b > f)
                    {
                        idxs4.Add(b);
                    }
                }
                idxs4.Sort();
                idxs4.Reverse();

                for (b = 0; b < idxs4.Count; b++)
                {
                    DeletePoint(combiEnt, idxs4[b]);
                }
            }
        }
        /// <summary>
        /// Returns the mean distance from point to each array member, or 0 for an empty array
        /// rather than dividing by zero.
        /// </summary>
        double GetAverageOfDistance(Point point, PointArray points)
        {
            int i = 0;
            double d_total = 0;
            for (i = 0; i < points.Count; i++)
            {
                Point tmp = points[i];
                d_total = tmp.Distance(point) + d_total;
            }

            return points.Count == 0 ? 0 : d_total / points.Count;
        }
        /// <summary>
        /// Entity true and absorbed false gives 1. Both true gives 2. Both false gives 4. Entity
        /// false and absorbed true gives 3.
        /// </summary>
        int CompPoint(int entity_count, int points_count, int ent_num1, int ent_num2, int comb_num1, int comb_num2)
        {
            return
                IsAscend(ent_num1, ent_num2, entity_count) ? (!(IsAscend(comb_num1, comb_num2, points_count)) ? 1 : 2) :
                (!(IsAscend(comb_num1, comb_num2, points_count)) ? 4 : 3);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsAscend(int point1, int point2, int point_count)
        {
            bool isAscend = false;
            // True when point1 is greater than point2, except across the closing seam: with a
            // count of 5, (3,2) and (0,4) give true, while (2,3) and (4,0) give false.
            if ((point1 > point2 &&
                !(point1 == point_count - 1 && point2 == 0)) ||
                    (point1 == 0 && point2 == point_count - 1))
                isAscend = true;
            return isAscend;
        }
        int GetCombMinLen(Point s1, Point e1, Point s2, Point e2)
        {
            // Holds the distances in the order start-start, start-end, end-start, end-end, so the
            // returned index plus one matches the cases in CombinationOpenEntity.
            double[] ds = new double[] { s1.Distance(s2), s1.Distance(e2), e1.Distance(s2), e1.Distance(e2) }; int i = 0;
            int minIndex = 0;
            double min = ds[0];
            // The strict comparison keeps the earliest of equally short distances, so a tie
            // between start-start and end-end returns 1.
            for (i = 1; i < 4; i++)
            {
                double curr_d = ds[i];
                if (min > curr_d)
                {
                    min = curr_d; minIndex = i;
                }
            }
            return minIndex + 1;
        }
    }
}
