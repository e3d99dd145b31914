/*
 * Wraps an OpeningList and exposes its entries as paint-area openings, circles or polygons each
 * tied to an OpeningSurface. The SetOpeningPoints and Add overloads build the opening from a
 * surface, or from its normal, vector and base point, and store it; transforms loop over the
 * entries and delegate to each opening; outline queries forward to the inner list. Read and Write
 * persist openings as key-prefixed entries where a vertex count of 1 marks a circle. Most members
 * end with GC.KeepAlive(this), which keeps this wrapper reachable up to that point.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Tools
{
    [Serializable]
    public class PaintAreaOpeningList
    {
        /// <summary>
        /// The only instance state; every member reads or changes this list.
        /// </summary>
        OpeningList openingList;

        public PaintAreaOpeningList()
        {
            openingList = new OpeningList();
        }

        public PaintAreaOpening this[int index]
        {
            get
            {
                // The as cast yields null for an entry that is not a PaintAreaOpening.
                var openings = openingList[index] as PaintAreaOpening;
                GC.KeepAlive(this);
                return openings;
            }
        }

        public int Count
        {
            get
            {
                var count = openingList.Count();
                GC.KeepAlive(this);
                return count;
            }
        }

        /// <summary>
        /// Capacity hint for the inner list; Read sets it before adding.
        /// </summary>
        public void SetCapacity(int capacity)
        {
            openingList.SetCapacity(capacity);
            GC.KeepAlive(this);
        }

        public void SetOpeningPoints(int index, OpeningSurface surface, Point2D center, double radius)
        {
            var opening = new PaintAreaOpeningCircle(surface, center, radius);
            // Hands the new circle to SetOpening at index, whereas the Add overloads append to the
            // list.
            openingList.SetOpening(index, opening);
            GC.KeepAlive(this);
        }

        public void SetOpeningPoints(int index, Point normal, Point vector, Point planePoint, Point2D center, double radius)
        {
            // Same as the surface overload, with the OpeningSurface built from normal, vector and
            // planePoint.
            var opening = new PaintAreaOpeningCircle(new OpeningSurface { Normal = normal, Vector = vector, BasePoint = planePoint }, center, radius);
            openingList.SetOpening(index, opening);
            GC.KeepAlive(this);
        }

        public void SetOpeningPoints(int index, OpeningSurface surface, Point2DArray point2DArray)
        {
            var opening = new PaintAreaOpeningPolygon(surface, point2DArray);
            openingList.SetOpening(index, opening);
            GC.KeepAlive(this);
        }

        public void SetOpeningPoints(int index, Point normal, Point vector, Point planePoint, Point2DArray point2DArray)
        {
            var opening = new PaintAreaOpeningPolygon(new OpeningSurface { Normal = normal, Vector = vector, BasePoint = planePoint }, point2DArray);
            openingList.SetOpening(index, opening);
            GC.KeepAlive(this);
        }

        public Point2DArray GetOpeningPoints2D(int index)
        {
            var ret = new Point2DArray();
            var temp = this[index];
            // A circle yields a one-point array holding its center, a polygon its own point array,
            // and any other entry an empty array.
            if (typeof(PaintAreaOpeningCircle).IsInstanceOfType(temp))
            {
                var center = ((PaintAreaOpeningCircle)temp).GetCenter();
                ret.Add(center);
            }
            else if (typeof(PaintAreaOpeningPolygon).IsInstanceOfType(temp))
            {
                ret = ((PaintAreaOpeningPolygon)temp).GetPoints();
            }
            GC.KeepAlive(this);
            return ret;
        }

        public Circle GetOpeningCircle(int index)
        {
            // When the entry is not a circle, a default Circle is returned with no fields set.
            Circle ret = new Circle();
            var temp = openingList[index] as PaintAreaOpeningCircle;
            if (temp != null)
            {
                // The center is the 2D in-plane value cast to Point, not a world position, while
                // Vector and Normal come from the opening's surface.
                var center = (Point)temp.GetCenter();
                ret.Center = center;
                ret.Radius = temp.GetRadius();
                ret.Vector = temp.Surface.Vector;
                ret.Normal = temp.Surface.Normal;
            }
            GC.KeepAlive(this);
            return ret;
        }
       
        public Point2DArray GetClockwisePoints(int index, DivideSetting divideSetting)
        {
            var ret = openingList[index].GetClockwisePoints(divideSetting);
            GC.KeepAlive(this);
            return ret;
        }

        public void Add(OpeningSurface surface, Point2D center, double radius)
        {
            var opening = new PaintAreaOpeningCircle(surface, center, radius);
            openingList.Add(opening);
            GC.KeepAlive(this);
        }

        public void Add(Point normal, Point vector, Point planePoint, Point2D center, double radius)
        {
            var opening = new PaintAreaOpeningCircle(new OpeningSurface { Normal = normal, Vector = vector, BasePoint = planePoint }, center, radius);
            openingList.Add(opening);
            GC.KeepAlive(this);
        }

        public void Add(OpeningSurface surface, Point2DArray point2DArray)
        {
            var opening = new PaintAreaOpeningPolygon(surface, point2DArray);
            openingList.Add(opening);
            GC.KeepAlive(this);
        }

        public void Add(Point normal, Point vector, Point planePoint, Point2DArray point2DArray)
        {
            var opening = new PaintAreaOpeningPolygon(new OpeningSurface { Normal = normal, Vector = vector, BasePoint = planePoint }, point2DArray);
            openingList.Add(opening);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds the openings of list (already moved to this area's base point) as openings on
        /// surface: circles keep their center and radius, polygons their vertices.
        /// </summary>
        public void Join(OpeningSurface surface, PaintAreaOpeningList list)
        {
            for (var i = 0; i < list.Count; ++i)
            {
                if (list[i] is PaintAreaOpeningCircle circle)
                {
                    // Center and radius keep their 2D values but are now measured on surface
                    // instead of the circle's own surface.
                    Add(surface, circle.GetCenter(), circle.Radius);
                }
                else if (list[i] is PaintAreaOpeningPolygon)
                {
                    // Points are fetched through list, not this, because i indexes the source
                    // list.
                    Add(surface, list.GetOpeningPoints2D(i));
                }
            }
            GC.KeepAlive(this);
        }

        public void RemoveAt(int index)
        {
            openingList.RemoveAt(index);
            GC.KeepAlive(this);
        }

        public void Clear()
        {
            openingList.Clear();
            GC.KeepAlive(this);
        }

        public void ModifyOpeningPoints(int openingIndex, double xMove, double yMove)
        {
            // Moves one opening by xMove and yMove in its own surface's 2D coordinates.
            openingList[openingIndex].ModifyOpeningPoints(xMove, yMove);
            GC.KeepAlive(this);
        }

        public void ModifyOpeningPoints(double xMove, double yMove)
        {
            for (var open = 0; open < openingList.Count(); ++open)
            {
                // Every opening gets the same in-plane move, each in its own surface's 2D
                // coordinates.
                this[open].ModifyOpeningPoints(xMove, yMove);
            }
            GC.KeepAlive(this);
        }

        public void Copy(PaintAreaOpeningList source)
        {
            // Delegates to OpeningList.Copy on the inner lists; the wrapper holds no other state.
            openingList.Copy(source.openingList);
            GC.KeepAlive(this);
        }

        public void Scale(double scaleX, double scaleY, double scaleZ, Point normal, Point vector)
        {
            for (var open = 0; open < openingList.Count(); ++open)
            {
                // Each opening receives the per-axis factors with normal and vector passed
                // unchanged.
                this[open].Scale(scaleX, scaleY, scaleZ, normal, vector);
            }
            GC.KeepAlive(this);
        }

        public void Scale(double scale)
        {
            for (var open = 0; open < openingList.Count(); ++open)
            {
                this[open].Scale(scale);
            }
            GC.KeepAlive(this);
        }

        public void Reverse(bool x, bool y, bool z)
        {
            for (var open = 0; open < openingList.Count(); ++open)
            {
                this[open].Reverse(x, y, z);
            }
            GC.KeepAlive(this);
        }

        public void MoveByBasePoint(Point vector)
        {
            for (var open = 0; open < openingList.Count(); ++open)
            {
                // Shifts each opening's surface BasePoint by vector; the stored 2D points stay the
                // same, so the openings move in world space.
                this[open].MoveByBasePoint(vector);
            }
            GC.KeepAlive(this);
        }

        public void Rotate(Matrix mat)
        {
            for (var open = 0; open < openingList.Count(); ++open)
            {
                // Each opening rotates its own surface axes and points by mat.
                this[open].Rotate(mat);
            }
            GC.KeepAlive(this);
        }

        public Point2DArrayArray GetOpenedPoints2DArrayArray(Point2DArray source, DivideSetting divideSetting, ITransformOpening iTransformOpening)
        {
            // The outline work is done entirely by the inner OpeningList; this call only forwards
            // its arguments.
            var ret = openingList.GetOpenedPoints2DArrayArray(source, divideSetting, iTransformOpening);
            GC.KeepAlive(this);
            return ret;
        }

        public Point2DArrayArray GetCombinedOpeningData(DivideSetting divideSetting, Dictionary<int, Point2DArrayArray> openings, ITransformOpening iTransformOpening)
        {
            var ret = openingList.GetCombinedOpeningData(divideSetting, openings, iTransformOpening);
            GC.KeepAlive(this);
            return ret;
        }

        public bool Contains(Point2D pt)
        {
            for (var open = 0; open < openingList.Count(); ++open)
            {
                // Stops at the first opening that contains the point; an empty list gives false.
                if (this[open].Contains(pt))
                    return true;
            }
            GC.KeepAlive(this);
            return false;
        }

        public void UpdateCircleToRect(DivideSetting divideSetting)
        {
            for (var open = 0; open < openingList.Count(); ++open)
            {
                var current = this[open] as PaintAreaOpeningCircle;
                if (current != null)
                {
                    // Each circle is replaced at the same index by a polygon built from its
                    // clockwise outline on the same surface, so the count and loop index stay
                    // valid; other entries are left as they are.
                    var pts = current.GetClockwisePoints(divideSetting);
                    var renew = new PaintAreaOpeningPolygon(current.Surface, pts);
                    openingList.SetOpening(open, renew);
                    GC.KeepAlive(this);
                }
            }
            GC.KeepAlive(this);
        }

        public static bool IsNearShape(PaintAreaOpeningList listA, PaintAreaOpeningList listB)
        {
            return OpeningList.IsNearShape(listA.openingList, listB.openingList);
        }

        public void Read(DictionaryReader reader, string key)
        {
            // Clearing first makes Read replace the list rather than merge into it; a count of
            // zero leaves it empty.
            openingList.Clear();
            GC.KeepAlive(this);
            int openingCount = 0;
            reader.ReadInt32(key + "OpeningCount", ref openingCount);
            if (openingCount == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            openingList.SetCapacity(openingCount);
            GC.KeepAlive(this);
            for (int i = 0; i < openingCount; i++)
            {
                int vertexCount = 0;
                // Keys join key and "Opening." with no separator, e.g. key "A" reads the second
                // opening's count from "AOpening.1.VertexCount".
                reader.ReadInt32(key + "Opening." + i + ".VertexCount", ref vertexCount);
                // A vertex count of 1 means a circle read as center X, Y and radius; any other
                // count is read as that many polygon vertices.
                if (vertexCount == 1)
                {
                    Point2D p = new Point2D();
                    double r = 0;
                    reader.ReadDouble(key + "Opening." + i + ".X.Center", ref p.X);
                    reader.ReadDouble(key + "Opening." + i + ".Y.Center", ref p.Y);
                    reader.ReadDouble(key + "Opening." + i + ".Radius", ref r);
                    OpeningSurface surface = new OpeningSurface();
                    // Surface entries share the opening's prefix, e.g. "AOpening.1.Normal".
                    surface.Read(reader, key + "Opening." + i);
                    var oppening = new PaintAreaOpeningCircle(surface, p, r);
                    openingList.Add(oppening);
                    GC.KeepAlive(this);
                }
                else
                { 
                    Point2DArray points = new Point2DArray();
                    // Capacity is preset to vertexCount so the vertex loop fills it without
                    // regrowth.
                    points.Capacity = vertexCount;
                    for (int j = 0; j < vertexCount; ++j)
                    {
                        Point2D p = new Point2D();
                        reader.ReadDouble(key + "Opening." + i + ".X." + j, ref p.X);
                        reader.ReadDouble(key + "Opening." + i + ".Y." + j, ref p.Y);
                        points.Add(p);
                    }
                    OpeningSurface surface = new OpeningSurface();
                    surface.Read(reader, key + "Opening." + i);
                    var oppening = new PaintAreaOpeningPolygon(surface, points);
                    openingList.Add(oppening);
                    GC.KeepAlive(this);
                }
            }
        }

        public void Write(DictionaryWriter writer, string key)
        {
            int vLength = openingList.Count();
            // Openings whose GetOpeningPoints2D result is null are removed from the list itself
            // before writing; after a removal v and i step back so the entry shifted into slot i
            // is checked next.
            for (int v = vLength, i = 0; i < v; ++i)
            {
                if (this.GetOpeningPoints2D(i) == null)
                {
                    openingList.RemoveAt(i);
                    --v;
                    --i;
                }
            }

            // The count is taken after the removals, so the written indices run from 0 to oCount -
            // 1 without gaps, matching Read's loop.
            int oCount = openingList.Count();
            writer.WriteInt32(key + "OpeningCount", oCount);
            for (int i = 0; i < oCount; ++i)
            {
                var opeing = this[i];
                if(typeof(PaintAreaOpeningCircle).IsInstanceOfType(opeing))
                {
                    var circle = opeing as PaintAreaOpeningCircle;
                    // Circles are written with count 1 to match the test in Read.
                    writer.WriteInt32(key + "Opening." + i + ".VertexCount", 1);
                    writer.WriteDouble(key + "Opening." + i + ".X.Center", circle.GetCenter().X);
                    writer.WriteDouble(key + "Opening." + i + ".Y.Center", circle.GetCenter().Y);
                    writer.WriteDouble(key + "Opening." + i + ".Radius", circle.GetRadius());
                    OpeningSurface Surface = circle.Surface;
                    Surface.Write(writer, key + "Opening." + i);
                }
                else if(typeof(PaintAreaOpeningPolygon).IsInstanceOfType(opeing))
                {
                    var polygon = opeing as PaintAreaOpeningPolygon;
                    // Polygons write their vertex count, then each vertex's X and Y under its
                    // index.
                    writer.WriteInt32(key + "Opening." + i + ".VertexCount", polygon.GetPoints().Count);
                    for (int j = 0; j < polygon.GetPoints().Count; ++j)
                    {
                        var p = polygon.GetPoints()[j];
                        writer.WriteDouble(key + "Opening." + i + ".X." + j, p.X);
                        writer.WriteDouble(key + "Opening." + i + ".Y." + j, p.Y);
                    }
                    OpeningSurface Surface = polygon.Surface;
                    Surface.Write(writer, key + "Opening." + i);
                }
            }
            GC.KeepAlive(this);
        }
    }
}
