/*
 * Keeps an ordered, index-addressed list of openings, each either an OpeningCircle (center and
 * radius) or an OpeningRect (a point array), and edits them by index or by matching shape. Removal
 * by shape and duplicate pruning both use each opening's IsNear, so matching is approximate and
 * happens only between openings of the same class. Copy fills the list with Clone results from
 * another list, and the getters read straight from the stored openings. Every public method ends
 * with GC.KeepAlive(this), which keeps the list object reachable until the call has finished.
 */
using ValleLia.Math;
using System.Collections.Generic;
using System;
using ValleLia.Primitives;
using Point = ValleLia.Math.Point;
using Circle = ValleLia.Math.Circle;


namespace ValleLia.Entities
{
    public class OpeningList
    {
        private List<Opening> openingList;

        public OpeningList()
        {
            this.openingList = new List<Opening>();
        }

        public int Count()
        {
            int result = openingList.Count;
            GC.KeepAlive(this);
            return result;
        }

        public void SetCapacity(int capacity)
        {
            this.openingList.Capacity = capacity;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Replaces whatever opening sits at index with a new circle, whatever its old kind; the
        /// index must already exist, or the List indexer throws ArgumentOutOfRangeException.
        /// </summary>
        public void SetOpeningPoints(int index, Point2D center, double radius)
        {
            this.openingList[index] = new OpeningCircle(center, radius);
            GC.KeepAlive(this);
        }

        public void SetOpeningPoints(int index, Point2DArray point2DArray)
        {
            this.openingList[index] = new OpeningRect(point2DArray);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// A circle yields a one-point array holding only its center, with the radius dropped; a
        /// rectangle yields the array its GetPoints returns.
        /// </summary>
        public Point2DArray GetOpeningPoints2D(int index)
        {
            Point2DArray result = new Point2DArray();
            if (IsCircle(index))
            {
                Point2D center = (openingList[index] as OpeningCircle).GetCenter();
                result.Add(center);
            }
            else
            {
                result = (openingList[index] as OpeningRect).GetPoints();
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Only a circular opening fills the result, pairing its center and radius with the
        /// caller's vector and normal; for a rectangle the returned Circle keeps all default field
        /// values.
        /// </summary>
        public Circle GetOpeningCircle(int index, Point vector, Point normal)
        {
            OpeningCircle openingCircle;
            Circle result = default;

            openingCircle = this.openingList[index] as OpeningCircle;
            if (openingCircle != null)
            {
                Point2D point2D = openingCircle.GetCenter();
                // Point2D becomes Point through an implicit conversion.
                Point point = point2D;
                result.Center = point;
                result.Radius = openingCircle.GetRadius();
                result.Vector = vector;
                result.Normal = normal;
            }
            GC.KeepAlive(this);
            return result;
        }

        public void Add(Point2D center, double radius)
        {
            OpeningCircle opening = new OpeningCircle(center, radius);
            openingList.Add(opening);
            GC.KeepAlive(this);
        }

        public void Add(Point2DArray point2DArray)
        {
            openingList.Add(new OpeningRect(point2DArray));
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds a probe circle and removes only the first stored opening that IsNear matches; if
        /// none matches, the list is left unchanged. Rectangles never match, because
        /// OpeningCircle.IsNear requires an OpeningCircle.
        /// </summary>
        public void Remove(Point2D center, double radius)
        {
            OpeningCircle opening = new OpeningCircle(center, radius);
            int index = openingList.FindIndex(item => opening.IsNear(item));
            if (index >= 0)
            {
                openingList.RemoveAt(index);
            }
            GC.KeepAlive(this);
        }

        public void Remove(Point2DArray point2DArray)
        {
            OpeningRect opening = new OpeningRect(point2DArray);
            int index = openingList.FindIndex(item => opening.IsNear(item));
            if (index >= 0)
            {
                openingList.RemoveAt(index);
            }
            GC.KeepAlive(this);
        }

        public void RemoveAt(int index)
        {
            openingList.RemoveAt(index);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Keeps the first of each group of matching openings. For each j it scans later entries
        /// and drops every one that IsNear openingList[j]. Example: A, B, A2 with A2 near A: at j=0
        /// A2 is removed, leaving A, B; at j=1 nothing matches. Count is reread on every pass
        /// because it shrinks.
        /// </summary>
        public void RemoveSameOpening()
        {
            int i;
            int j = 0;
            if (0 < openingList.Count)
            {
                do
                {
                    i = j + 1;
                    if (j + 1 < openingList.Count)
                    {
                        do
                        {
                            List<Opening> list = this.openingList;
                            if (this.openingList[j].IsNear(list[i]))
                            {
                                this.openingList.RemoveAt(i);
                                // RemoveAt moved the next element into slot i; stepping back
                                // cancels the i++ below, so that element is still tested.
                                i--;
                            }
                            i++;
                        } while (i < this.openingList.Count);
                    }
                    j++;
                }
                while (j < this.openingList.Count);
            }
            GC.KeepAlive(this);
        }

        public void Clear()
        {
            openingList.Clear();
            GC.KeepAlive(this);
        }

        public void ModifyOpeningPoints(int openingIndex, double xMove, double yMove)
        {
            openingList[openingIndex].ModifyOpeningPoints(xMove, yMove);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Applies the same offset to every opening; an empty list is left as it is.
        /// </summary>
        public void ModifyOpeningPoints(double xMove, double yMove)
        {
            int i = 0;
            if (0 < openingList.Count)
            {
                do
                {
                    openingList[i].ModifyOpeningPoints(xMove, yMove);
                    i++;
                }
                while (i < openingList.Count);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// True only when the stored object is an OpeningCircle; an OpeningRect or any other
        /// Opening gives false.
        /// </summary>
        public bool IsCircle(int openingIndex)
        {
            bool result = false;
            bool flag;
            if (openingList[openingIndex] as OpeningCircle == null)
            {
                flag = result;
            }
            else
            {
                flag = true;
            }
            result = flag;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Replaces the contents with clones of the source's openings in order, reserving capacity
        /// for them first. Source must be a different list: if it is this list, Clear empties it
        /// before the count is read, and nothing is copied.
        /// </summary>
        public void Copy(OpeningList source)
        {
            openingList.Clear();
            openingList.Capacity = source.openingList.Count;
            int i = 0;
            if (0 < source.openingList.Count)
            {
                do
                {
                    Opening opening = source.openingList[i].Clone();
                    openingList.Add(opening);
                    i++;
                }
                while (i < source.openingList.Count);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Passes the same factor to each opening's own Scale.
        /// </summary>
        public void Scale(double scale)
        {
            int i = 0;
            if (0 < openingList.Count)
            {
                do
                {
                    openingList[i].Scale(scale);
                    i++;
                }
                while (i < openingList.Count);
            }
            GC.KeepAlive(this);
        }
    }
}
