/*
 * Holds outline and base-line data for shading. PartsOutlines files outline groups under category
 * keys and finds them by a linear name search. ArchiBaseLineItems keeps straight or arc base lines
 * by id. It bounds their pairwise XY intersections with a box, stretches straight lines out to
 * rectangles around that box and lifts them to a height. Its SetHeight does nothing until
 * ReSizeArchiBaseLine has succeeded, and any add, remove or clear makes a new resize necessary.
 * The remaining classes only carry data for external entities, measurements, information text and
 * hit searches.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ValleLia.Shading;

public class PartsOutlines
{
    /// <summary>
    /// Maps a category key to its groups in insertion order. Names are not kept unique: Add appends
    /// blindly, and lookups return the first match.
    /// </summary>
    private Dictionary<string, List<PartsOutlineGroup1>> partsOutlineDictionary;
    private List<string> bunruiGroupKeyOrder;
    public string Name;
    public bool IsInitialized = false;
    public PartsOutlines() { partsOutlineDictionary = new Dictionary<string, List<PartsOutlineGroup1>>(); }
    /// <summary>
    /// Returns the live dictionary rather than a copy, so edits made through it are seen by the
    /// indexer, Contains and Sort.
    /// </summary>
    public  Dictionary<string, List<PartsOutlineGroup1>> PartsOutlineCategories
    { get { return partsOutlineDictionary;}}
    
    public PartsOutlineGroup1 get_PartsOutlineGroup1(string categoryKey, string name) { return this[categoryKey, name]; }

    /// <summary>
    /// Scans the category's list front to back and returns the first group whose Name equals name.
    /// It returns null when the category key is absent or nothing matches.
    /// </summary>
    public  PartsOutlineGroup1 this[string categoryKey, string name]
    {
      get
            {
                List<PartsOutlineGroup1> parts = null;
                if (!partsOutlineDictionary.TryGetValue(categoryKey, out parts)) return null;
                foreach (PartsOutlineGroup1 item in parts)
                {
                    if (item.Name == name) return item;
                }
                return null;
            }
    }
    /// <summary>
    /// Same scan as the indexer, but reports only whether a match exists.
    /// </summary>
    public  bool Contains(string categoryKey, string name)
    {
        List<PartsOutlineGroup1> parts = null;
        if (!partsOutlineDictionary.TryGetValue(categoryKey, out parts)) return false;
        foreach (PartsOutlineGroup1 item in parts)
        {
            if (item.Name == name) return true;
        }
        return false;
    }
    /// <summary>
    /// Creates the category list on first use. Adding an existing name again appends a second group
    /// that the indexer never reaches, because the earlier one matches first.
    /// </summary>
    public  PartsOutlineGroup1 Add(string categoryKey, string name)
    {
        List<PartsOutlineGroup1> parts = null;
        if (!partsOutlineDictionary.TryGetValue(categoryKey, out parts))
        {
            parts = new List<PartsOutlineGroup1>();
            partsOutlineDictionary[categoryKey] = parts;
        }
        PartsOutlineGroup1 item = new PartsOutlineGroup1();
        item.Name = name;
        parts.Add(item);
        return item;
    }
    /// <summary>
    /// Sorts each category's list with the default comparer of PartsOutlineGroup1, then lets each
    /// group sort itself. The dictionary's key order is not touched.
    /// </summary>
    public  void Sort()
    {
        foreach (List<PartsOutlineGroup1> parts in partsOutlineDictionary.Values)
        {
            parts.Sort();
            foreach (PartsOutlineGroup1 item in parts)
            {
                item.Sort();
            }
        }
    }
    public  void Clear()
    {
        partsOutlineDictionary.Clear();
    }
} // class PartsOutlines
/// <summary>
/// Orders items only by their Path strings, passing the comparison to CompareDivideNumber.
/// </summary>
public class PartsOutlineItemComparer : IComparer<PartsOutlineItem>
{
    public virtual int Compare(PartsOutlineItem item1, PartsOutlineItem item2)
    {
        return ValleLia.Math.StringConvert.CompareDivideNumber(item1.Path, item2.Path);
    }
}
/// <summary>
/// Acts as a straight line from S to E when Radius is 0. Otherwise it is an arc whose centre is S
/// and whose direction vector is E, which is why Center and Vector alias those fields. CircleS and
/// CircleE are a further, longer pair of end points.
/// </summary>
public class ArchiBaseLineItem
{
    public PointF S;
    public PointF E;
    public PointF CircleS;
    public PointF CircleE;
    public double Radius;//アーチだけ使用する
    public double StartAngle;
    public double SweepAngle;
    public string Text;
    public PointF Center
    {
        get { return S; }
        set { S = value; }
    }
    public PointF Vector
    {
        get { return E; }
        set { E = value; }
    }
    public Arc Arc//アーチだけ使用する
    {
        get
        {
            // Builds a fresh arc in the XY plane on every read, so later changes to S, E or the
            // angles show up on the next access.
            return new Arc { Center = S.op_Implicit(), Vector = E.op_Implicit(), Normal = Point.ZVector, Radius = Radius, StartAngle = StartAngle, SweepAngle = SweepAngle };
        }
    }
    public Circle Circle//アーチだけ使用する
    {
        get
        {
            // Uses none of the item's fields: it always returns a radius-600 circle at the origin.
            return new Circle { Vector = Point.XVector, Normal = Point.ZVector, Radius = 600, Center = Point.Empty };
        }
    }
    public Point CircleSPoint
    {
        get
        {
            // A straight line returns its stored point. An arc returns the point 700 along the
            // start tangent from the arc's start.
            if (this.Radius == 0) return CircleS.op_Implicit();
            Point sv = Arc.GetStartTangentLineVector() * 700, slp = Arc.S + sv;
            return slp;
        }
    }
    public Point CircleEPoint
    {
        get
        {
            // Mirrors CircleSPoint, using the arc's end and its end tangent.
            if (this.Radius == 0) return CircleE.op_Implicit();
            Point ev = Arc.GetEndTangentLineVector() * 700, elp = Arc.E + ev;
            return elp;
        }
    }
    /// <summary>
    /// Returns at most one point for two straight lines. When either arc is involved, it returns
    /// what the arc intersection routine gives.
    /// </summary>
    public PointArray GetCrossPointsXY(ArchiBaseLineItem item)
    {
        PointArray crossPoints = new PointArray();
        if (this.Radius == 0 && item.Radius == 0)
        {
            ValleLia.Math.Point cp = new Point();
            if (Line.GetCrossPointXY(this.S.op_Implicit(), this.E.op_Implicit(), item.S.op_Implicit(), item.E.op_Implicit(), ref cp))
            {
                Point v = new Point();
                // Points v from the crossing toward S, or toward E when the crossing sits on S, so
                // that v is never a zero vector.
                if (!cp.IsNear(this.S.op_Implicit()))
                {
                    v = (this.S.op_Implicit() - cp).UnitVectorXY();
                }
                else
                {
                    v = (this.E.op_Implicit() - cp).UnitVectorXY();
                }
                // Drops the crossing when an end point of the other line lies within 46 degrees of
                // either direction of this line. Example: this line runs (0,0)-(10,0) and the
                // other runs (5,-5)-(5,5). Then cp is (5,0) and v is (-1,0), both offsets (0,±5)
                // have zero component along ±v, and cp is kept.
                if ((item.S.op_Implicit() - cp).ComponentsOfVector(v) > 0 && Point.AngleXY((item.S.op_Implicit() - cp).UnitVector(), v) < 46) return crossPoints;
                if ((item.E.op_Implicit() - cp).ComponentsOfVector(v) > 0 && Point.AngleXY((item.E.op_Implicit() - cp).UnitVector(), v) < 46) return crossPoints;
                Point vr = -v;
                if ((item.S.op_Implicit() - cp).ComponentsOfVector(vr) > 0 && Point.AngleXY((item.S.op_Implicit() - cp).UnitVector(), -v) < 46) return crossPoints;
                if ((item.E.op_Implicit() - cp).ComponentsOfVector(vr) > 0 && Point.AngleXY((item.E.op_Implicit() - cp).UnitVector(), -v) < 46) return crossPoints;
                crossPoints.Add(cp);
            }
        }
        else if (this.Radius != 0 && item.Radius != 0)
        {
            Arc a1 = this.Arc;
            Arc a2 = item.Arc;
            crossPoints.Add(a1.GetCrossPointXY(a2));
        }
        else
        {
            Arc a = new Arc();
            Point s = new Point(), e = new Point();
            // For a line paired with an arc, the straight item supplies the segment and the other
            // item supplies the arc.
            if (this.Radius == 0)
            {
                s = this.S.op_Implicit();
                e = this.E.op_Implicit();
                a = item.Arc;
            }
            else
            {
                s = item.S.op_Implicit();
                e = item.E.op_Implicit();
                a = this.Arc;
            }
            crossPoints.Add(a.GetCrossPointXY(s, e));
        }
        return crossPoints;
    }
    /// <summary>
    /// Only straight lines are tested against the rectangle. An arc always gets an empty array.
    /// </summary>
    private PointArray GetCrossPointsXY(Rectangle rectangle)
    {
        if (this.Radius == 0)
        {
            return rectangle.GetCrossPointOnEdgeLineProlongationSegmentXY(this.S.op_Implicit(), this.E.op_Implicit());
        }
        else
        {
            return new PointArray();
        }
    }
    /// <summary>
    /// Returns false when the prolonged line crosses the rectangle's edges. Otherwise it outputs
    /// the projection of the rectangle's centre onto the line, so the caller can grow the box
    /// toward it. An arc always takes this second path.
    /// </summary>
    public bool IsExpand(Rectangle rectangle, ref Point point)
    {
        PointArray pa = GetCrossPointsXY(rectangle);
        if (pa != null && pa.Count != 0)
        {
            return false;
        }
        point = Line.ProjectXY(this.S.op_Implicit(), this.E.op_Implicit(), rectangle.Center);
        return true;
    }
    /// <summary>
    /// Straight lines that cut rectangle1 at exactly two points are trimmed to those points.
    /// CircleS and CircleE first take those points as a fallback, then are replaced by rectangle2's
    /// crossings when there are two. Arcs stay unchanged.
    /// </summary>
    public void ReSize(Rectangle rectangle1, Rectangle rectangle2)
    {
        PointArray pa1 = GetCrossPointsXY(rectangle1);
        if (pa1 != null && pa1.Count == 2)
        {
            this.S = (PointF)pa1[0];
            this.E = (PointF)pa1[1];
            this.CircleS = (PointF)pa1[0];
            this.CircleE = (PointF)pa1[1];
        }
        PointArray pa2 = GetCrossPointsXY(rectangle2);
        if (pa2 != null && pa2.Count == 2)
        {
            this.CircleS = (PointF)pa2[0];
            this.CircleE = (PointF)pa2[1];
        }
    }
    /// <summary>
    /// S.Z is always set, because for an arc S is the centre. The other points change only for
    /// lines, since an arc's E is a direction.
    /// </summary>
    public void SetHeight(float z)//メッシュを歪ませるために必要
    {
        this.S.Z = z;
        if (this.Radius == 0)
        {
            this.E.Z = z;
            this.CircleS.Z = z;
            this.CircleE.Z = z;
        }
        return;
    }
}
public class ArchiBaseLineItems
{
    private Dictionary<uint, ArchiBaseLineItem> archiBaseLineItems;
    private bool enabled;//実際に移動する時はオンになる
    /// <summary>
    /// Last height applied, so that a repeated SetHeight with the same z can be skipped.
    /// </summary>
    private float height;
    public ArchiBaseLineItems() { enabled = false; archiBaseLineItems = new Dictionary<uint, ArchiBaseLineItem>(); }
    public Dictionary<uint, ArchiBaseLineItem> Items { get { return this.archiBaseLineItems; } }
    public bool Enabled { get { return this.enabled; } }
    /// <summary>
    /// Replaces any item already stored under the id.
    /// </summary>
    public void AddArchiBaseLineItem(uint id, ArchiBaseLineItem item)
    {
        if (archiBaseLineItems.ContainsKey(id))
        {
            archiBaseLineItems[id] = item;
        }
        else
        {
            archiBaseLineItems.Add(id, item);
        }
        enabled = false;
        return;
    }
    public void RemoveArchiBaseLineItem(uint id)
    {
        if (archiBaseLineItems.ContainsKey(id))
        {
            archiBaseLineItems.Remove(id);
        }
        enabled = false;
        return;
    }
    public void ClearArchiBaseLineItem()
    {
        archiBaseLineItems.Clear();
        enabled = false;
        return;
    }
    /// <summary>
    /// Visits every ordered pair of ids, so each pair is intersected twice. All crossing points are
    /// gathered into one box.
    /// </summary>
    public bool ReSizeArchiBaseLine(float z)
    {
        enabled = false;
        Box box = new Box();
        foreach (uint id1 in archiBaseLineItems.Keys)
        {
            foreach (uint id2 in archiBaseLineItems.Keys)
            {
                if (id1 != id2)
                {
                    Dictionary<uint, ArchiBaseLineItem> ts = this.archiBaseLineItems;
                    PointArray pa = archiBaseLineItems[id1].GetCrossPointsXY(ts[id2]);
                    if (pa != null)
                    {
                        foreach (Point p in pa)
                        {
                            // An empty Normal marks the box as not yet seeded. The first point
                            // becomes its centre, with Z as normal and X as direction.
                            if (box.Normal.IsEmpty())
                            {
                                box.Center = p;
                                box.Normal = Point.ZVector;
                                box.Vector = Point.XVector;
                            }
                            else
                            {
                                box.ExpandArea(p);
                            }
                        }
                    }
                }
            }
        }
        // The crossings must spread in both X and Y. A single crossing, or only parallel lines,
        // gives zero width or height, and the method returns false because enabled was cleared at
        // the start.
        if (!Calc.IsNearZero(box.Width) && !Calc.IsNearZero(box.Height))
        {
            Rectangle plane = box.get_Plane(1);
            foreach (uint id in archiBaseLineItems.Keys)
            {
                Point point = new Point();
                // The plane is rebuilt after each expansion, so later items are tested against the
                // grown box, in the dictionary's enumeration order.
                if(archiBaseLineItems[id].IsExpand(plane, ref point))
                {
                    box.ExpandArea(point);
                    plane = box.get_Plane(1);
                }
            }
            Rectangle rectangle1 = plane;
            // rectangle1 adds 8000 to the box's width and height. rectangle2 adds a further 1400
            // and gives the CircleS and CircleE ends.
            rectangle1.Width += 8000;
            rectangle1.Height += 8000;
            Rectangle rectangle2 = rectangle1;
            rectangle2.Width += 1400;
            rectangle2.Height += 1400;
            foreach (ArchiBaseLineItem item in archiBaseLineItems.Values)
            {
                item.ReSize(rectangle1, rectangle2);
                item.SetHeight(z);
            }
            enabled = true;
            height = z;
            return true;
        }
        else
        {
            return enabled;
        }

    }
    /// <summary>
    /// Does nothing until a resize has succeeded, or when z equals the height already applied.
    /// </summary>
    public void SetHeight(float z)//メッシュを歪ませるために必要
    {
        if (enabled == true && this.height != z)
        {
            foreach (ArchiBaseLineItem item in archiBaseLineItems.Values)
            {
                item.SetHeight(z);
            }
            height = z;
        }
        return;
    }
}
public class ExternalShadingEntities
{
    public ValleLia.Tools.ExternalReferenceSetting.Item SettingItem;
    public ShadingEntities ShadingEntities;
    public ShadingEntitiesBuffer ShadingEntitiesBuffer;
}
public class MeasureBasePoint
{
    public PointF Point;
    public PointF Vector;
    public bool Both;
    public PointFArray Faces;
}
public class MeasureBasePoints
{
    public uint ExternalID;
    public uint EntityID;
    public MeasureBasePoint[] Points;
    public int Current;
}

public class MeasureItem
{
    public PointF S;
    public PointF E;
    public PointF Leader;
    public string Text;
    public float Size;
    public bool HiddenS;
    public bool HiddenE;
    public PointFArray SFaces;
    public PointFArray EFaces;
    public bool ShowFace;
    public ShadingEntity ShadingEntity;
}
public class InfomationItem
{
    public ShadingEntity TextShadingEntity;
    public float Size;
    public PointF Point;
    public PointF Vector;
    public PointF Normal;
    public List<MeasureItem> MeasureItems;
    public bool MoveArchiBaseLine;
    public double ArchiBaseLineHeight;
}

/// <summary>
/// Result of a hit search. EntityID both identifies the hit and, through its high bit and value,
/// selects which of the Is properties hold.
/// </summary>
public class SearchCrossPointInfo
{
    public uint ExternalID;
    public uint EntityID;
    public PointF CenterPoint;
    public PointF CrossPoint;
    public PointF CrossFaceNormal;
    public PointFArray CrossFaces;
    public ShadingMeasurePointInfo MeasurePointInfo;
    public float NearDistance;
    public float FarDistance;


    /// <summary>
    /// A nonzero id with the high bit clear counts as an entity. For example, 5 is an entity, while
    /// 0x80000006 is not and makes IsMeasure true.
    /// </summary>
    public bool IsEntity { get { return EntityID != 0 && (EntityID & 0x80000000) == 0; } }
    /// <summary>
    /// Covers the six ids from 0x80000000 to 0x80000005 inclusive.
    /// </summary>
    public bool IsMoveArrow { get { return (uint)EntityID >= 0x80000000 && (uint)EntityID <= 0x80000005; } }
    public bool IsMeasure { get { return (uint)EntityID >= 0x80000000 && (uint)EntityID == 0x80000006; } }
    public bool IsInfiPoints { get { return (uint)EntityID >= 0x80000000 && (uint)EntityID == 0x80000007; } }

    /// <summary>
    /// Builds a new key on each read from the current ExternalID and EntityID.
    /// </summary>
    public ValleLia.Tools.EntityKey EntityKey { get { return new ValleLia.Tools.EntityKey(this.ExternalID, this.EntityID); } }

}
