/*
 * Wraps a triangular prism primitive, a lower triangle extruded along its normal by a depth, as an
 * editable drawing entity. Property setters compare the new value, call Backup() when it differs,
 * then write into the single `primitive` instance. Geometry is anchored by a base point that
 * `arrangeBaseID` selects from nine candidates, and several setters save and restore that point so
 * the anchor stays put. String parameters, property IDs, drawing, hidden-line and shading output,
 * trackers, snap points and the move, rotate, scale, reverse, measure, modify and stretch
 * operations all read or change that primitive. Copy, Read and Write carry both the primitive and
 * `arrangeBaseID`, so both fields make up the persisted state.
 */
using System;
using System.Collections.Specialized;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Shading;
using static ValleLia.Application;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// TrianglePrism
    /// </summary>
    [Serializable]
    public class TrianglePrism : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnPlane, IModifyOnAxis, IDeleteRange, IPrimitiveHL_Flags, IShadingAlphaType, IStretch
    {
        /// <summary>
        /// Holds all geometry and style of the entity. Nearly every member reads or writes it, and
        /// Copy copies into this instance instead of replacing the reference, so it is created once
        /// and never null afterwards.
        /// </summary>
        private Primitives.TrianglePrism primitive;
        /// <summary>
        /// Chooses which point BasePoint reports and anchors: 0 lower-face center, 1 upper-face
        /// center, 2 midway between them, 3–5 lower vertices 0–2, 6–8 upper vertices 0–2. Any other
        /// value makes the getter fall back to the lower center and the setter move nothing.
        /// </summary>
        private int arrangeBaseID;
        /// <summary>
        /// Create an instance of the TrianglePrism class.
        /// </summary>
        public TrianglePrism()
          : base()
        {
            // Every member dereferences the primitive, so it has to exist before any property is
            // touched.
            this.primitive = new Primitives.TrianglePrism();
        }

        /// <summary>
        /// Gets or set upper direction.
        /// </summary>
        public Math.Point Normal
        {
            // The normal is kept on the lower triangle; the upper face and the depth offsets below
            // are computed along this direction.
            get { return primitive.ShapeOfLower.Normal; }
            set
            {
                // Returning early on an equal value keeps an unchanged assignment from taking an
                // undo snapshot through Backup().
                if (this.Normal == value) return;
                Backup();
                primitive.ShapeOfLower.Normal = value;
            }
        }
        /// <summary>
        /// Gets or set vector direction.
        /// </summary>
        public Math.Point Vector
        {
            // The in-plane direction is also stored on the lower triangle; it acts as the first
            // axis for trackers, stretch and SetPoint calls.
            get { return primitive.ShapeOfLower.Vector; }
            set
            {
                // Same guard as Normal: no snapshot when the value doesn't change.
                if (this.Vector == value) return;
                Backup();
                primitive.ShapeOfLower.Vector = value;
            }
        }
        /// <summary>
        /// Gets y vector direction.
        /// </summary>
        public Math.Point YVector
        {
            get
            {
                // Read-only second axis of the lower triangle, used with Vector as the two
                // in-plane directions when stretching vertices.
                Math.Point p = primitive.ShapeOfLower.YVector;
                // GC.KeepAlive(this) keeps this object reachable until after the primitive has
                // been read, so it cannot be collected mid-call; the same call repeats across the
                // class.
                GC.KeepAlive(this);
                return p;
            }
        }
        /// <summary>
        /// Gets or sets color of drawing entity lines.
        /// </summary>
        public override short PenColor
        {
            get { return primitive.PenColor; }
            set
            {
                // Compares through the getter so equal colors skip Backup(); the pen width and
                // pattern setters below follow the same pattern.
                if (this.PenColor != value)
                {
                    Backup();
                    primitive.PenColor = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets width of drawing entity lines.
        /// </summary>
        public override short PenWidth
        {
            get { return primitive.PenWidth; }
            set
            {
                if (this.PenWidth != value)
                {
                    Backup();
                    primitive.PenWidth = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets pattern of drawing entity lines.
        /// </summary>
        public override short PenPattern
        {
            get { return primitive.PenPattern; }
            set
            {
                if (this.PenPattern != value)
                {
                    Backup();
                    primitive.PenPattern= value;
                }
            }
        }
        /// <summary>
        /// Gets or sets styles of drawing paint style.
        /// </summary>
        public override short HatchStyle
        {
            get { return primitive.HatchStyle; }
            set
            {
                if (this.HatchStyle != value)
                {
                    Backup();
                    primitive.HatchStyle= value;
                    // Changing the style also resets the pitch to that style's table pitch,
                    // discarding any custom pitch set before.
                    primitive.HatchPitch= Application.HatchStyles.GetHatchPitch(primitive.HatchStyle);
                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// Gets or sets styles of drawing paint styles.
        /// </summary>
        public override short HatchStyleType
        {
            get
            {
                // The stored value is a style ID; the type reported here is looked up from that
                // ID, so type and pitch together pick one ID.
                short style= Application.HatchStyles.GetHatchStyleType(primitive.HatchStyle);
                GC.KeepAlive(this);
                return style;
            }
            set
            {
                // The requested type is combined with the current pitch to pick the nearest style
                // ID, and that ID is what gets compared and stored.
                short styleID= Application.HatchStyles.GetNearID(value, this.HatchPitch);
                if (primitive.HatchStyle!= styleID)
                {
                    Backup();
                    primitive.HatchStyle = styleID;
                    Primitives.TrianglePrism p= primitive;
                    // A pitch below 0.1 counts as unset, so for a real hatch (ID above 0) it is
                    // filled from the table; ID 0 or below keeps the stored pitch.
                    if (p.HatchStyle> 0 && p.HatchPitch < 0.1f)
                    {
                        float pitch= Application.HatchStyles.GetHatchPitch(p.HatchStyle);
                        primitive.HatchPitch= pitch;
                    }
                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// Gets or sets drawing paint pitch.
        /// </summary>
        public override float HatchPitch
        {
            get
            {
                float pitch;
                Primitives.TrianglePrism p= primitive;
                pitch = p.HatchPitch;
                // A stored pitch below 0.1 is treated as unset and replaced by the style's table
                // pitch; for example, a stored 0 reports the table value instead.
                if (pitch < 0.1f)
                {
                    short style= p.HatchStyle;
                    pitch = Application.HatchStyles.GetHatchPitch(style);
                }
                GC.KeepAlive(this);
                return pitch;
            }
            set
            {
                // Values below 0.1 are ignored, since the getter would read them back as unset
                // anyway; equal values skip Backup().
                if (primitive.HatchPitch != value && !(value < 0.1f))
                {
                    Backup();
                    primitive.HatchPitch= value;
                    // The new pitch is stored first, so HatchPitch reads it back while
                    // HatchStyleType still comes from the old ID, and the style ID is then
                    // re-picked for that type and pitch.
                    primitive.HatchStyle= Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);
                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// Gets or sets width of drawing paint style.
        /// </summary>
        public override short HatchWidth
        {
            get
            {
                short width= primitive.HatchWidth;
                int widthLocal;
                // A stored width of 0 is reported as 1, so callers never see a zero hatch width.
                if (width == 0)
                    widthLocal= 1;
                else
                    widthLocal= width;
                return (short)widthLocal;
            }
            set
            {
                // Zero is rejected along with unchanged values, which keeps the stored width
                // nonzero once set.
                if (primitive.HatchWidth!= value && value != 0)
                {
                    Backup();
                    primitive.HatchWidth= value;
                }
            }
        }
        /// <summary>
        /// Gets or sets drawing paint flags.
        /// </summary>
        public override PaintFlags Paint
        {
            get
            {
                PaintFlags paint= primitive.Paint;
                GC.KeepAlive(this);
                return paint;
            }
            set
            {
                // Compares through the getter, which returns the primitive's flags unchanged.
                if (Paint != value)
                {
                    Backup();
                    primitive.Paint= value;
                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// Gets or sets shading color.
        /// </summary>
        public override uint CGColor
        {
            get { return primitive.CGColor; }
            set
            {
                if (primitive.CGColor != value)
                {
                    Backup();
                    primitive.CGColor= value;
                }
            }
        }
        /// <summary>
        /// Gets whether it's a base floor.
        /// </summary>
        public override bool UsedBaseFloor
        {
            // Reports the entity's IsModel flag; the prism keeps no floor setting of its own.
            get { return this.IsModel; }
        }
        /// <summary>
        /// Gets or sets whether the under side is hidden.
        /// </summary>
        public bool HideShapeOfLower
        {
            get { return primitive.HideShapeOfLower; }
            set
            {
                // The five Hide flags each switch off one face of the primitive independently,
                // each behind its own compare and Backup().
                if (HideShapeOfLower != value)
                {
                    Backup();
                    primitive.HideShapeOfLower= value;
                }
            }
        }
        /// <summary>
        /// Gets or sets whether the upper side is hidden.
        /// </summary>
        public bool HideShapeOfUpper
        {
            get { return primitive.HideShapeOfUpper; }
            set
            {
                if (HideShapeOfUpper!= value)
                {
                    Backup();
                    primitive.HideShapeOfUpper = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets whether the side0 is hidden.
        /// </summary>
        public bool HideShapeOfSide0
        {
            get { return primitive.HideShapeOfSide0; }
            set
            {
                if (HideShapeOfSide0 != value)
                {
                    Backup();
                    primitive.HideShapeOfSide0= value;
                }
            }
        }
        /// <summary>
        /// Gets or sets whether the side1 is hidden.
        /// </summary>
        public bool HideShapeOfSide1
        {
            get { return primitive.HideShapeOfSide1; }
            set
            {
                if (HideShapeOfSide1 != value)
                {
                    Backup();
                    primitive.HideShapeOfSide1 = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets whether the side2 is hidden.
        /// </summary>
        public bool HideShapeOfSide2
        {
            get { return primitive.HideShapeOfSide2; }
            set
            {
                if (HideShapeOfSide2 != value)
                {
                    Backup();
                    primitive.HideShapeOfSide2 = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        public double Depth
        {
            get { return primitive.Depth; }
            set
            {
                // Rounding happens before the comparison, so a value that rounds to the current
                // depth changes nothing and takes no snapshot.
                value = Calc.RoundEntity(value);
                if (this.Depth != value)
                {
                    Backup();
                    // The anchor is captured before the depth changes and reapplied after. With
                    // ArrangeBaseID 1 (upper center), the upper face stays and the lower face
                    // moves, because the BasePoint setter rebuilds the lower face as value minus
                    // Normal*Depth with the new depth.
                    Math.Point pnt= this.BasePoint;
                    primitive.Depth= value;
                    this.BasePoint= pnt;
                }
            }
        }
        /// <summary>
        /// Gets or sets the length of 0th side.
        /// </summary>
        public double Length0
        {
            get
            {
                double length= primitive.Length0;
                GC.KeepAlive(this);
                return length;
            }
            set
            {
                Math.Point v= new Math.Point();
                // s is half the change, applied to each end of edge 0→1 in opposite directions.
                // Going from 10 to 14 gives s = 2: point 0 moves 2 back along the edge and point 1
                // moves 2 forward, so the segment grows by 4 around its midpoint.
                double s = (value - primitive.Length0) * 0.5;
                Math.Point p0= primitive.ShapeOfLower.get_Edge(0);
                Math.Point p1= primitive.ShapeOfLower.get_Edge(1);
                Math.Point g0= p1- p0;
                // The offset runs along the edge from point 0 toward point 1, scaled by s; a
                // negative s shortens the edge.
                v= g0.UnitVector()*s;
                // There is no equality check here, so every assignment takes a snapshot, even one
                // that equals the current length.
                Backup();
                // Moving two vertices shifts the centroid and the vertices the anchor may refer
                // to, so the base point is restored afterwards to put the anchor back.
                Math.Point pnt= this.BasePoint;
                Math.Point lp0= primitive.ShapeOfLower.get_Edge(0)- v;
                // Points are read back from the triangle for each write instead of reusing p0 and
                // p1. Point 0 is written before point 1 is read, which is harmless because they
                // are different vertices.
                primitive.ShapeOfLower.SetPoint(0, lp0);
                Math.Point lp1= primitive.ShapeOfLower.get_Edge(1)+ v;
                primitive.ShapeOfLower.SetPoint(1, lp1);
                this.BasePoint= pnt;
            }
        }
        /// <summary>
        /// Gets or sets the length of 1th side.
        /// </summary>
        public double Length1
        {
            get
            {
                double length= primitive.Length1;
                GC.KeepAlive(this);
                return length;
            }
            set
            {
                Math.Point v= new Math.Point();
                // Same scheme as Length0, applied to the edge from vertex 1 to vertex 2.
                double s = (value - primitive.Length1) * 0.5;
                Math.Point p0= primitive.ShapeOfLower.get_Edge(1);
                Math.Point p1= primitive.ShapeOfLower.get_Edge(2);
                Math.Point g0= p1- p0;
                v= g0.UnitVector()*s;
                Backup();
                Math.Point pnt= this.BasePoint;
                Math.Point lp0= primitive.ShapeOfLower.get_Edge(1)- v;
                primitive.ShapeOfLower.SetPoint(1, lp0);
                Math.Point lp1= primitive.ShapeOfLower.get_Edge(2)+ v;
                primitive.ShapeOfLower.SetPoint(2, lp1);
                this.BasePoint = pnt;
            }
        }
        /// <summary>
        /// Gets or sets the length of 2th side.
        /// </summary>
        public double Length2
        {
            get
            {
                double length= primitive.Length2;
                GC.KeepAlive(this);
                return length;
            }
            set
            {
                Math.Point v= new Math.Point();
                // Same scheme, applied to the closing edge from vertex 2 back to vertex 0.
                double s = (value - primitive.Length2) * 0.5;
                Math.Point p0= primitive.ShapeOfLower.get_Edge(2);
                Math.Point p1= primitive.ShapeOfLower.get_Edge(0);
                Math.Point g0= p1- p0;
                v= g0.UnitVector()*s;
                Backup();
                Math.Point pnt= this.BasePoint;
                Math.Point lp0= primitive.ShapeOfLower.get_Edge(2)- v;
                primitive.ShapeOfLower.SetPoint(2, lp0);
                Math.Point lp1= primitive.ShapeOfLower.get_Edge(0)+ v;
                primitive.ShapeOfLower.SetPoint(0, lp1);
                this.BasePoint = pnt;
            }
        }
        /// <summary>
        /// Gets or sets the base position.
        /// </summary>
        public int ArrangeBaseID
        {
            get { return arrangeBaseID; }
            set
            {
                // No range check is made; values outside 0–8 are accepted and handled by
                // BasePoint's fallbacks.
                if (arrangeBaseID != value)
                {
                    Backup();
                    arrangeBaseID= value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the position of base point.
        /// </summary>
        public override Math.Point BasePoint
        {
            get {
                // Each case reads the chosen point live from the primitive, so the result follows
                // later geometry changes.
                switch (this.ArrangeBaseID)
                {
                    case 0: return this.CenterPointOfLower;
                    case 1: return this.CenterPointOfUpper;
                    // Case 2 is the midpoint between the two face centers, the prism's overall
                    // center.
                    case 2: return (this.CenterPointOfLower+ this.CenterPointOfUpper) / 2.0;
                    case 3: 
                    {
                        Math.Point p= primitive.ShapeOfLower.get_Edge(0);
                        GC.KeepAlive(this);
                        return p;
                    }
                    case 4: 
                    {
                        Math.Point p= primitive.ShapeOfLower.get_Edge(1);
                        GC.KeepAlive(this);
                        return p;
                    }
                    case 5: 
                    {
                        Math.Point p= primitive.ShapeOfLower.get_Edge(2);
                        GC.KeepAlive(this);
                        return p;
                    }
                    case 6:
                    {
                        // Cases 6–8 read vertices of the upper triangle, reached through
                        // ShapeOfUpper rather than the lower triangle.
                        Triangle tri= primitive.ShapeOfUpper;
                        Math.Point p= tri.get_Edge(0);
                        GC.KeepAlive(this);
                        return p;
                    }
                    case 7: 
                    {
                        Triangle tri= primitive.ShapeOfUpper;
                        Math.Point p= tri.get_Edge(1);
                        GC.KeepAlive(this);
                        return p;
                    }
                    case 8:
                    {
                        Triangle tri= primitive.ShapeOfUpper;
                        Math.Point p= tri.get_Edge(2);
                        GC.KeepAlive(this);
                        return p;
                    }
                }
                GC.KeepAlive(this);
                // Any ID outside 0–8 falls back to the lower-face center.
                return this.CenterPointOfLower;
            }
            set
            {
                // The current anchor is computed through the getter; when it already equals the
                // value, nothing changes and no snapshot is taken.
                if (this.BasePoint == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                // All three lower vertices are snapshotted before any change, because SetPoint
                // below overwrites them all at once.
                Math.Point[] sourcePnts= new Math.Point[3];
                for (int i= 0; i< 3; i++)
                {
                    sourcePnts[i]= primitive.ShapeOfLower.get_Edge(i);
                }
                // The lower centroid anchors cases 0–2; each vertex keeps its offset from it, so
                // the face is translated without reshaping.
                Math.Point basePoint= (sourcePnts[0]+ sourcePnts[1]+ sourcePnts[2])/3.0;
                Math.Point pnt0= new Math.Point();
                switch (this.ArrangeBaseID)
                {
                    case 0: //下底面の中心を基点にする
                    {
                        // With value (5,0,0) and a centroid at the origin, a vertex at (1,0,0)
                        // lands at (6,0,0).
                        Math.Point pnt1= sourcePnts[0]- basePoint;
                        Math.Point tp0= value+ pnt1;
                        Math.Point pnt2= sourcePnts[1]- basePoint;
                        Math.Point tp1= value+ pnt2;
                        Math.Point pnt3= sourcePnts[2]- basePoint;
                        Math.Point tp2= value+ pnt3;
                        // The current Vector and Normal are passed back in, so only position
                        // changes. SetPoint also calls Backup(), after the one above.
                        SetPoint(this.Vector, this.Normal, tp0, tp1, tp2);
                        break;
                    }
                    case 1: //上底面の中心を基点にする
                    {
                        // The upper center is treated as the lower center shifted by Normal*Depth,
                        // so the lower centroid becomes value minus that. With Normal (0,0,1),
                        // Depth 5 and value (0,0,10), the lower centroid lands at (0,0,5).
                        Math.Point p1= this.Normal*this.Depth;
                        pnt0= value- p1;
                        Math.Point pnt1= sourcePnts[0]- basePoint;
                        Math.Point tp0= pnt0+ pnt1;
                        Math.Point pnt2= sourcePnts[1]- basePoint;
                        Math.Point tp1= pnt0+ pnt2;
                        Math.Point pnt3= sourcePnts[2]- basePoint;
                        Math.Point tp2= pnt0+ pnt3;
                        SetPoint(this.Vector, this.Normal, tp0, tp1, tp2);
                        break;
                    }
                    case 2: //両底面の中心を基点にする
                    {
                        // Half the depth, because the anchor lies midway between the faces.
                        Math.Point p1= this.Normal*this.Depth/2.0;
                        pnt0= value- p1;
                        Math.Point pnt1= sourcePnts[0]- basePoint;
                        Math.Point tp0= pnt0+ pnt1;
                        Math.Point pnt2= sourcePnts[1]- basePoint;
                        Math.Point tp1= pnt0+ pnt2;
                        Math.Point pnt3= sourcePnts[2]- basePoint;
                        Math.Point tp2= pnt0+ pnt3;
                        SetPoint(this.Vector, this.Normal, tp0, tp1, tp2);
                        break;
                    }
                    case 3: //下底面の点0を基点にする
                    {
                        // Vertex 0 is placed exactly at value; vertices 1 and 2 keep their offsets
                        // from vertex 0.
                        Math.Point pnt1= sourcePnts[1]- sourcePnts[0];
                        Math.Point tp0= value+ pnt1;
                        Math.Point pnt2= sourcePnts[2]- sourcePnts[0];
                        Math.Point tp1= value+ pnt2;
                        SetPoint(this.Vector, this.Normal, value, tp0, tp1);
                        break;
                    }
                    case 4: //下底面の点1を基点にする
                    {
                        Math.Point pnt1= sourcePnts[0]- sourcePnts[1];
                        Math.Point tp0= value+ pnt1;
                        Math.Point pnt2= sourcePnts[2]- sourcePnts[1];
                        Math.Point tp1= value+ pnt2;
                        // Argument order places value in the second slot, so vertex 1 is the one
                        // pinned to value.
                        SetPoint(this.Vector, this.Normal, tp0, value, tp1);
                        break;
                    }
                    case 5: //下底面の点2を基点にする
                    {
                        Math.Point pnt1= sourcePnts[0]- sourcePnts[2];
                        Math.Point tp0= value+ pnt1;
                        Math.Point pnt2= sourcePnts[1]- sourcePnts[2];
                        Math.Point tp1= value+ pnt2;
                        SetPoint(this.Vector, this.Normal, tp0, tp1, value);
                        break;
                    }
                    case 6: //上底面の点0を基点にする
                    {
                        // The upper vertex sits Normal*Depth above the lower vertex with the same
                        // index, so the lower vertex 0 target is value minus that shift.
                        Math.Point p1= this.Normal*this.Depth;
                        pnt0= value- p1;
                        Math.Point pnt1= sourcePnts[1]- sourcePnts[0];
                        Math.Point tp0= pnt0+ pnt1;
                        Math.Point pnt2= sourcePnts[2]- sourcePnts[0];
                        Math.Point tp1= pnt0+ pnt2;
                        SetPoint(this.Vector, this.Normal, pnt0, tp0, tp1);
                        break;
                    }
                    case 7: //上底面の点1を基点にする
                    {
                        Math.Point p1= this.Normal*this.Depth;
                        pnt0= value- p1;
                        Math.Point pnt1= sourcePnts[0]- sourcePnts[1];
                        Math.Point tp0= pnt0+ pnt1;
                        Math.Point pnt2= sourcePnts[2]- sourcePnts[1];
                        Math.Point tp1= pnt0+ pnt2;
                        SetPoint(this.Vector, this.Normal, tp0, pnt0, tp1);
                        break;
                    }
                    case 8: //上底面の点2を基点にする
                    {
                        Math.Point p1= this.Normal*this.Depth;
                        pnt0= value- p1;
                        Math.Point pnt1= sourcePnts[0]- sourcePnts[2];
                        Math.Point tp0= pnt0+ pnt1;
                        Math.Point pnt2= sourcePnts[1]- sourcePnts[2];
                        Math.Point tp1= pnt0+ pnt2;
                        SetPoint(this.Vector, this.Normal, tp0, tp1, pnt0);
                        break;
                    }
                }
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Gets or sets the position of under center point.
        /// </summary>
        public Math.Point CenterPointOfLower
        {
            get {
              Math.Point p0= primitive.ShapeOfLower.get_Edge(2);
              Math.Point p1= primitive.ShapeOfLower.get_Edge(1);
              // The lower-face center is the plain average of the three lower vertices.
              Math.Point basePnt= (primitive.ShapeOfLower.get_Edge(0)+ p1+ p0)/3.0;
              GC.KeepAlive(this);
              return basePnt;
            }
            set
            {
                // Equal target means no snapshot and no move.
                if (this.CenterPointOfLower == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                Math.Point oldPnt=this.CenterPointOfLower;
                // The whole primitive is translated by the difference, so the shape and depth are
                // kept; only the position changes.
                Math.Point movePnt= value- oldPnt;
                primitive.Move(movePnt);
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Gets or sets the position of upper center point.
        /// </summary>
        public Math.Point CenterPointOfUpper
        {
            get
            {
                Triangle tri0= primitive.ShapeOfUpper;
                Math.Point p0= tri0.get_Edge(2);
                Triangle tri1= primitive.ShapeOfUpper;
                Math.Point p1= tri1.get_Edge(1);
                Triangle tri2= primitive.ShapeOfUpper;
                // The upper triangle is fetched three times, once per vertex, and its three
                // vertices are averaged like the lower face.
                Math.Point basePnt= (tri2.get_Edge(0)+ p1+ p0)/3.0;
                GC.KeepAlive(this);
                return basePnt;
            }
            set
            {
                if (this.CenterPointOfUpper == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                Math.Point oldPnt= this.CenterPointOfUpper;
                // Moving the upper center also translates the whole prism; it does not change the
                // depth.
                Math.Point movePnt= value- oldPnt;
                primitive.Move(movePnt);
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Gets or sets the position of the center point.
        /// </summary>
        public Math.Point CenterPoint
        {
            get
            {
                Math.Point bp= this.CenterPointOfLower;
                // Midpoint of the two face centers, the same point as BasePoint case 2.
                Math.Point basePnt= (this.CenterPointOfUpper+ bp)/2.0;
                GC.KeepAlive(this);
                return basePnt;
            }
            set
            {
                if (this.CenterPoint == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                Backup();
                Math.Point oldPnt= this.CenterPoint;
                Math.Point movePnt= value- oldPnt;
                // Translation of the whole primitive, like the two face-center setters.
                primitive.Move(movePnt);
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Gets the position of under point by name.
        /// </summary>
        /// <param name="index">the index of apex</param>
        public Math.Point get_PassPointOfLower(int index)
        {
            // The index goes straight to the triangle; this class itself only ever passes 0–2.
            Math.Point p= primitive.ShapeOfLower.get_Edge(index);
            GC.KeepAlive(this);
            return p;
        }
        /// <summary>
        /// Gets the position of under middle point by name.
        /// </summary>
        /// <param name="index">the index of apex</param>
        public Math.Point get_PassCenterPointOfLower(int index)
        {
            // Midpoint of the lower edge at this index; the edge lines come from the triangle.
            Math.Line line = primitive.ShapeOfLower.get_EdgeLine(index);
            Math.Point p= line.Middle;
            GC.KeepAlive(this);
            return p;
        }
        /// <summary>
        /// Gets the position of under linear interpolation point by name.
        /// </summary>
        /// <param name="index">the index of apex</param>
        /// <param name="interpolater">the interpolater</param>
        public Math.Point get_OnLinePointOfLower(int index, double interpolater)
        {
            Math.Line line = primitive.ShapeOfLower.get_EdgeLine(index);
            // Point at position interpolater along the lower edge line, as computed by Line.Lerp.
            Math.Point p= line.Lerp(interpolater);
            GC.KeepAlive(this);
            return p;
        }
        /// <summary>
        /// Gets the position of upper point by name.
        /// </summary>
        /// <param name="index">the index of apex</param>
        public Math.Point get_PassPointOfUpper(int index)
        {
            Triangle tri= primitive.ShapeOfUpper;
            // Vertex of the upper triangle, which get_MiddlePoint pairs with the lower vertex of
            // the same index.
            Math.Point p= tri.get_Edge(index);
            GC.KeepAlive(this);
            return p;
        }
        /// <summary>
        /// Gets the position of upper middle point by name.
        /// </summary>
        /// <param name="index">the index of apex</param>
        public Math.Point get_PassCenterPointOfUpper(int index)
        {
            Triangle tri= primitive.ShapeOfUpper;
            Math.Line line= tri.get_EdgeLine(index);
            Math.Point p= line.Middle;
            GC.KeepAlive(this);
            return p;
        }
        /// <summary>
        /// Gets the position of middle point by name.
        /// </summary>
        /// <param name="index">the index of apex</param>
        public Math.Point get_MiddlePoint(int index)
        {
            // Averaging lower and upper vertex i gives the point halfway up lateral edge i.
            Math.Point p0= primitive.ShapeOfLower.get_Edge(index);
            Triangle tri= primitive.ShapeOfUpper;
            Math.Point p1= tri.get_Edge(index);
            Math.Point p= (p1+ p0)/2.0;
            GC.KeepAlive(this);
            return p;
        }
        /// <summary>
        /// Gets the position of linear interpolation pointof upper by name.
        /// </summary>
        /// <param name="index">the index of apex</param>
        /// <param name="interpolater">the interpolater</param>
        [System.Runtime.CompilerServices.IndexerName("OnLinePointOfUpper")]
        public Math.Point this[int index, double interpolater]
        {
            get
            {
                Triangle tri= primitive.ShapeOfUpper;
                Math.Line line= tri.get_EdgeLine(index);
                // Upper-face counterpart of get_OnLinePointOfLower, reached as this[index, t].
                Math.Point p= line.Lerp(interpolater);
                GC.KeepAlive(this);
                return p;
            }
        }
        /// <summary>
        /// Gets edge points of Triangle Prism.
        /// </summary>
        private PointArray GetTrianglePrismEdgePoints()
        {
            // The order is fixed: lower vertices at 0–2, upper vertices at 3–5. GetStretchType
            // reads the inside flags by these positions.
            PointArray ptArray= new PointArray();
            for (int vertexID= 0; vertexID< 3; vertexID++)
            {
                Math.Point p= this.get_PassPointOfLower(vertexID);
                ptArray.Add(p);
            }
            for (int vertexID= 0; vertexID< 3; vertexID++)
            {
                Math.Point p= this.get_PassPointOfUpper(vertexID);
                ptArray.Add(p);
            }
            GC.KeepAlive(this);
            return ptArray;
        }
        /// <summary>
        /// Gets types of the stretch.
        /// </summary>
        /// <param name="cornerFlag">The corner flag</param>
        private Int32Collection GetStretchType(bool[] cornerFlag)
        {
            Int32Collection stretchTypes= new Int32Collection();
            // With fewer than six flags, no stretch type is added, so Stretch does nothing.
            if (cornerFlag.Length >= 6)
            {
                // Lower and upper vertex 0 both inside the selection give type 0, which moves that
                // vertex; vertices 1 and 2 map to types 1 and 2 the same way.
                if (cornerFlag[0] && cornerFlag[3])
                    stretchTypes.Add(0);
                if (cornerFlag[1] && cornerFlag[4])
                    stretchTypes.Add(1);
                if (cornerFlag[2] && cornerFlag[5])
                    stretchTypes.Add(2);
                // All three lower vertices selected give type 3, which moves the lower face; all
                // three upper vertices give type 4, which moves the upper face. Every condition is
                // tested, so one selection can yield several types.
                if (cornerFlag[0] && cornerFlag[1] && cornerFlag[2])
                    stretchTypes.Add(3);
                if (cornerFlag[3] && cornerFlag[4] && cornerFlag[5])
                    stretchTypes.Add(4);
            }
            GC.KeepAlive(this);
            return stretchTypes;
        }
  
        /// <summary>
        /// TrianglePrism object extension
        /// </summary>
        /// <param name="arg">The stretch argument</param>
        /// <param name="stretchTypes">The stretch types</param>
        private void TrianglePrismStretch(StretchArg arg, Int32Collection stretchTypes)
        {
            // Types are applied in the order they were added, each one on the geometry left by the
            // previous one.
            foreach (int type in stretchTypes)
            {
                int pntID;
                switch (type)
                {
                    case 0: //0th edge of the lower side
                    case 1: //1th edge of the lower side
                    case 2: //2th edge of the lower side
                    {
                        // The stretch displacement is split into components along the triangle's
                        // Vector and YVector, and vertex `type` is moved by those two amounts
                        // within its plane.
                        double linearValue= arg.GetStretchValue(primitive.ShapeOfLower.Vector);
                        Math.Point ver= primitive.ShapeOfLower.YVector;
                        double heightValue= arg.GetStretchValue(ver);
                        primitive.ShapeOfLower.MovePoint(type, linearValue, heightValue);
                        // If all three edges collapse below 0.01, the entity is deleted and the
                        // method returns at once, skipping any remaining types.
                        if (this.Length0 < 0.01 && this.Length1 < 0.01 && this.Length2 < 0.01)
                        { base.Delete(); GC.KeepAlive(this); return; }
                        break;
                    }
                    case 3: //upper side
                    case 4: //lower side
                    {
                        Math.Point tp= this.CenterPointOfUpper;
                        // The direction runs from the upper center toward the lower center, so a
                        // stretch pointing away from the upper face gives a positive linearValue.
                        Math.Point p0= (this.CenterPointOfLower- tp);
                        Math.Point normalVec= p0.UnitVector();
                        double linearValue= arg.GetStretchValue(normalVec);
                        // For type 4, the upper face, the sign is flipped so that dragging it away
                        // from the lower face grows the depth.
                        if (type == 4)
                            linearValue =- linearValue;
                        double depth= this.Depth+ linearValue;
                        // A depth below 0.01 deletes the entity instead of leaving a flat or
                        // inverted prism.
                        if (depth < 0.01)
                        { base.Delete(); GC.KeepAlive(this); return; }
                        if (type == 3)
                        {
                            // For type 3, the lower face is shifted so the upper face stays where
                            // it was. With Depth 10 and linearValue 3, the new depth is 13 and the
                            // lower face moves 3 against Normal.
                            Math.Point pnt= this.Normal*(this.Depth-depth);
                            pnt.Round();
                            primitive.ShapeOfLower.BasePoint+= pnt;
                        }
                        // The depth is rounded only after its unrounded value has been used for
                        // the offset above.
                        depth= Calc.Round(depth);
                        primitive.Depth= depth;
                        break;
                    }
                }
            }
            GC.KeepAlive(this);
        }
 
        /// <summary>
        /// Sets the data for the polyhedron.
        /// </summary>
        /// <param name="vector">direction vector</param>
        /// <param name="normal">upward normal direction</param>
        /// <param name="point1">point1</param>
        /// <param name="point2">point2</param>
        /// <param name="point3">point3</param>
        public void SetPoint(Math.Point vector, Math.Point normal, Math.Point point1, Math.Point point2, Math.Point point3)
        {
            // point1–point3 become lower vertices 0–2, as the BasePoint setter relies on. The
            // snapshot is taken here as well, so callers that already called Backup() take a
            // second one.
            Backup();
            primitive.ShapeOfLower.SetPoint(vector, normal, point1, point2, point3);
            GC.KeepAlive(this);
        }

        #region override of Entity

        /// <summary>
        /// Gets the entity type.
        /// </summary>
        public override string EntityType
        {
            get { return "General.TrianglePrism.TrianglePrism"; }
        }
        /// <summary>
        /// Clones this instance to a new object.
        /// </summary>
        public override DbEntity Clone()
        {
            // Clone always builds a TrianglePrism and fills it through Copy, so any new field must
            // be handled in Copy to survive cloning.
            TrianglePrism newEntity= new TrianglePrism();
            newEntity.Copy(this);
            return newEntity;
        }
        /// <summary>
        /// Depth copies the state of the object that was passed in.
        /// </summary>
        /// <param name="sourceEntity">The source entity object to copy</param>
        public override void Copy(DbEntity sourceEntity)
        {
            // Base state is copied first; prism data follows only if the source is a
            // TrianglePrism, so other entity types pass on base state alone.
            base.Copy(sourceEntity);
            TrianglePrism entity= sourceEntity as TrianglePrism;
            if (entity != null)
            {
                // The source geometry is copied into the existing primitive, so the two entities
                // don't share a primitive afterwards.
                primitive.Copy(entity.primitive);
                this.arrangeBaseID= entity.arrangeBaseID;
            }
        }
        /// <summary>
        /// Reads the object data required by serialization.
        /// </summary>
        /// <param name="reader">The dictionary reader</param>
        public override void Read(DictionaryReader reader)
        {
            string name= null;
            // The floor name is read into the base field before base.Read runs; Write stores it
            // after the base and primitive data under the same key.
            reader.ReadString("BaseFloorName", ref name);
            this.baseFloor= name;
            base.Read(reader);
            // The empty prefix means the primitive's keys are used unprefixed; Write uses the same
            // empty prefix, so both sides match.
            primitive.Read(reader, "");
            reader.ReadInt32("ArrangeBaseID", ref arrangeBaseID);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Writes the properties of an object to be serialized.
        /// </summary>
        /// <param name="writer">The dictionary writer</param>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            primitive.Write(writer, "");
            writer.WriteString ("BaseFloorName", baseFloor);
            writer.WriteInt32("ArrangeBaseID", arrangeBaseID);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Gets the specified parameter value.
        /// </summary>
        /// <param name="name">parameter name</param>
        /// <param name="value">parameter value</param>
        /// <returns>
        /// Return false if there is no corresponding parameter
        /// </returns>
        public override bool GetParameter(string name, ref string value)
        {
            // Names the base class handles take precedence, so names that are also base parameters
            // never reach the cases below.
            if (base.GetParameter(name, ref value)) return true;

            // Only the bare name is compared; indexed forms keep their parenthesis and bracket
            // parts in `name`, which the branches below parse for the index and interpolater.
            string parameterName= StringConvert.GetParameterName(name);
            if (parameterName == "Normal")
            {
                Math.Point val= this.Normal;
                value = val.ToString();
            }
            else if (parameterName ==  "Vector")
            {
                Math.Point val= this.Vector;
                value = val.ToString();
            }
            else if (parameterName ==  "YVector")
            {
                Math.Point val= this.YVector;
                value = val.ToString();
            }
            else if (parameterName ==  "PenColor")
            {
                short val= this.PenColor;
                value = val.ToString();
            }
            else if (parameterName ==  "PenWidth")
            {
                short val= this.PenWidth;
                value = val.ToString();
            }
            else if (parameterName ==  "PenPattern")
            {
                short val= this.PenPattern;
                value = val.ToString();
            }
            else if (parameterName ==  "HatchStyleType")
            {
                short val= this.HatchStyleType;
                value = val.ToString();
            }
            else if (parameterName ==  "HatchPitch")
            {
                float val= this.HatchPitch;
                value = val.ToString();
            }
            else if (parameterName == "HatchWidth")
            {
                short val= this.HatchWidth;
                value = val.ToString();
            }
            else if (parameterName ==  "Paint")
            {
                PaintFlags val= this.Paint;
                value = val.ToString();
            }
            else if (parameterName ==  "CGColor")
            {
                uint val= this.CGColor;
                value = val.ToString();
            }
            else if (parameterName ==  "Depth")
            {
                // Depth and the three lengths are rounded with RoundEntity before formatting, so
                // their text matches what the setters would store.
                double val= Calc.RoundEntity(this.Depth);
                value = val.ToString();
            }
            else if (parameterName ==  "Length0")
            {
                double val= Calc.RoundEntity(this.Length0);
                value = val.ToString();
            }
            else if (parameterName ==  "Length1")
            {
                double val= Calc.RoundEntity(this.Length1);
                value = val.ToString();
            }
            else if (parameterName ==  "Length2")
            {
                double val= Calc.RoundEntity(this.Length2);
                value = val.ToString();
            }
            else if (parameterName ==  "HideShapeOfLower")
            {
                bool val= this.HideShapeOfLower;
                value = val.ToString();
            }
            else if (parameterName ==  "HideShapeOfUpper")
            {
                bool val= this.HideShapeOfUpper;
                value = val.ToString();
            }
            else if (parameterName ==  "HideShapeOfSide0")
            {
                bool val= this.HideShapeOfSide0;
                value = val.ToString();
            }
            else if (parameterName ==  "HideShapeOfSide1")
            {
                bool val= this.HideShapeOfSide1;
                value = val.ToString();
            }
            else if (parameterName == "HideShapeOfSide2")
            {
                bool val= this.HideShapeOfSide2;
                value = val.ToString();
            }
            else if (parameterName == "ArrangeBaseOfTrianglePrism")
            {
                int val= this.ArrangeBaseID;
                value = val.ToString();
            }
            else if (parameterName ==  "BasePoint")
            {
                Math.Point val= this.BasePoint;
                value = val.ToString();
            }
            else if (parameterName ==  "CenterPointOfLower")
            {
                Math.Point val= this.CenterPointOfLower;
                value = val.ToString();
            }
            else if (parameterName ==  "CenterPointOfUpper")
            {
                Math.Point val= this.CenterPointOfUpper;
                value = val.ToString();
            }
            else if (parameterName ==  "CenterPoint")
            {
                Math.Point val= this.CenterPoint;
                value = val.ToString();
            }
            else if (parameterName ==  "PassPointOfLower")
            {
                // The vertex index is taken from the parenthesized part of the full name and
                // passed straight to the accessor.
                int index= StringConvert.GetParameterParenthesisToInt(name, 0);
                Math.Point val= this.get_PassPointOfLower(index);
                value = val.ToString();
            }
            else if (parameterName ==  "PassCenterPointOfLower")
            {
                int index= StringConvert.GetParameterParenthesisToInt(name, 0);
                Math.Point val= this.get_PassCenterPointOfLower(index);
                value = val.ToString();
            }
            else if (parameterName ==  "MiddlePoint")
            {
                int index= StringConvert.GetParameterParenthesisToInt(name, 0);
                Math.Point val= this.get_MiddlePoint(index);
                value = val.ToString();
            }
            else if (parameterName ==  "OnLineOfLower")
            {
                int index= StringConvert.GetParameterParenthesisToInt(name, 0);
                // OnLine names carry both an index in parentheses and an interpolation value in
                // brackets.
                double interpolater= StringConvert.GetParameterBracketToDouble(name, 0);
                    Math.Point val= this.get_OnLinePointOfLower(index, interpolater);
                value = val.ToString();
            }
            else if (parameterName ==  "PassPointOfUpper")
            {
                int index= StringConvert.GetParameterParenthesisToInt(name, 0);
                Math.Point val= this.get_PassPointOfUpper(index);
                value = val.ToString();
            }
            else if (parameterName ==  "PassCenterPointOfUpper")
            {
                int index= StringConvert.GetParameterParenthesisToInt(name, 0);
                Math.Point val= this.get_PassCenterPointOfUpper(index);
                value = val.ToString();
            }
            else if (parameterName ==  "OnLineOfUpper")
            {
                int index= StringConvert.GetParameterParenthesisToInt(name, 0);
                double interpolater= StringConvert.GetParameterBracketToDouble(name, 0);
                Math.Point val= this[index, interpolater];
                value = val.ToString();
            }
            else
            { GC.KeepAlive(this); return false; }
            // Every recognized name sets value and returns true; unknown names return false and
            // leave value untouched.
            return true;
        }
        /// <summary>
        /// Sets the specified parameter value.
        /// </summary>
        /// <param name="name">parameter name</param>
        /// <param name="value">parameter value</param>
        /// <returns>
        /// Return false if there is no applicable parameter
        /// </returns>
        public override bool SetParameter(string name, string value)
        {
            // Unlike GetParameter, names are compared in full without GetParameterName, and each
            // branch goes through the property setter, so each one takes its own Backup() and runs
            // its own checks.
            if (base.SetParameter(name, value)) return true;

            // Only the listed names are settable here; Vector, YVector and the indexed point names
            // fall through to false.
            if (name ==  "Normal")
            {
                Math.Point val= Math.Point.Parse(value);
                this.Normal = val;
            }
            else if (name ==  "PenColor")
                this.PenColor = StringConvert.ToInt16(value);
            else if (name ==  "PenWidth")
                this.PenWidth = StringConvert.ToInt16(value);
            else if (name ==  "PenPattern")
                this.PenPattern = StringConvert.ToInt16(value);
            else if (name ==  "HatchStyleType")
                this.HatchStyleType = StringConvert.ToInt16(value);
            else if (name ==  "HatchPitch")
                this.HatchPitch = StringConvert.ToSingle(value);
            else if (name ==  "HatchWidth")
                this.HatchWidth = StringConvert.ToInt16(value);
            else if (name ==  "Paint")
                this.Paint = StringConvert.ToEnum<PaintFlags>(value);
            else if (name ==  "CGColor")
                this.CGColor = StringConvert.ToUInt32(value);
            else if (name ==  "Depth")
                this.Depth = StringConvert.ToDouble(value);
            else if (name ==  "Length0")
                this.Length0 = StringConvert.ToDouble(value);
            else if (name ==  "Length1")
                this.Length1 = StringConvert.ToDouble(value);
            else if (name ==  "Length2")
                this.Length2 = StringConvert.ToDouble(value);
            else if (name ==  "HideShapeOfLower")
                this.HideShapeOfLower = StringConvert.ToBoolean(value);
            else if (name ==  "HideShapeOfUpper")
                this.HideShapeOfUpper = StringConvert.ToBoolean(value);
            else if (name ==  "HideShapeOfSide0")
                this.HideShapeOfSide0 = StringConvert.ToBoolean(value);
            else if (name ==  "HideShapeOfSide1")
                this.HideShapeOfSide1 = StringConvert.ToBoolean(value);
            else if (name ==  "HideShapeOfSide2")
                this.HideShapeOfSide2 = StringConvert.ToBoolean(value);
            else if (name ==  "ArrangeBaseOfTrianglePrism")
                this.ArrangeBaseID = StringConvert.ToInt32(value);
            else if (name ==  "BasePoint")
            {
                // "BasePoint" moves the lower-face center to the value, whatever ArrangeBaseID
                // selects, so the result differs from assigning the BasePoint property when the
                // anchor is not 0.
                Math.Point val= Math.Point.Parse(value);
                this.CenterPointOfLower= val;
            }
            else if (name ==  "CenterPointOfLower")
            {
                Math.Point val= Math.Point.Parse(value);
                this.CenterPointOfLower = val;
            }
            else if (name ==  "CenterPointOfUpper")
            {
                Math.Point val= Math.Point.Parse(value);
                this.CenterPointOfUpper = val;
            }
            else if (name ==  "CenterPoint")
            {
                Math.Point val= Math.Point.Parse(value);
                this.CenterPoint = val;
            }
            else
            { GC.KeepAlive(this); return false; }
            // True means a setter ran, although setters may leave the value unchanged, for example
            // a HatchPitch below 0.1.
            return true;
        }
        /// <summary>
        /// Checks the validity of attributes entered in the dialog. If it 
        /// is not null, error messages are added to the collection.
        /// </summary>
        /// <param name="errs">A collection of error messages</param>
        public override bool CheckParameters(StringCollection errs)
        {
            bool result= true;
            // Depth is the only rule checked: anything below 0.01 fails, matching the deletion
            // threshold used by Stretch.
            if (this.Depth < 0.01)
            {
                result= false;
                // The message is added only when a collection is supplied; the result is false
                // either way.
                if (errs != null) errs.Add("高さに0以下の数値は指定できません");
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Get the parameter names for parameter link.
        /// </summary>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            // Adds to the base list; Geometry.Normal and Geometry.Vector are not added here,
            // whereas GetPropertyIDs lists them.
            StringCollection names= base.GetParameterNamesOfParameterLink();
            names.Add("Design.PenColor");
            names.Add("Design.PenWidth");
            names.Add("Design.PenPattern");
            names.Add("Design.HatchStyleType");
            names.Add("Design.HatchPitch");
            names.Add("Design.HatchWidth");
            names.Add("Design.Paint");
            names.Add("Design.CGColor");
            names.Add("Shape.Depth");
            names.Add("Shape.Length0");
            names.Add("Shape.Length1");
            names.Add("Shape.Length2");
            names.Add("Display.HideShapeOfLower");
            names.Add("Display.HideShapeOfUpper");
            names.Add("Display.HideShapeOfSide0");
            names.Add("Display.HideShapeOfSide1");
            names.Add("Display.HideShapeOfSide2");
            names.Add("Geometry.ArrangeBaseOfTrianglePrism");
            names.Add("Geometry.BasePoint");
            GC.KeepAlive(this);
            return names;
        }
        /// <summary>
        /// Gets the property names.
        /// </summary>
        /// <param name="arg">The get property ids argument</param>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // The same IDs as the link list plus Normal and Vector, in the order they are added.
            StringCollection ids= base.GetPropertyIDs(arg);
            ids.Add("Design.PenColor");
            ids.Add("Design.PenWidth");
            ids.Add("Design.PenPattern");
            ids.Add("Design.HatchStyleType");
            ids.Add("Design.HatchPitch");
            ids.Add("Design.HatchWidth");
            ids.Add("Design.Paint");
            ids.Add("Design.CGColor");
            ids.Add("Shape.Depth");
            ids.Add("Shape.Length0");
            ids.Add("Shape.Length1");
            ids.Add("Shape.Length2");
            ids.Add("Display.HideShapeOfLower");
            ids.Add("Display.HideShapeOfUpper");
            ids.Add("Display.HideShapeOfSide0");
            ids.Add("Display.HideShapeOfSide1");
            ids.Add("Display.HideShapeOfSide2");
            ids.Add("Geometry.ArrangeBaseOfTrianglePrism");
            ids.Add("Geometry.BasePoint");
            ids.Add("Geometry.Normal");
            ids.Add("Geometry.Vector");
            GC.KeepAlive(this);
            return ids;
        }
        /// <summary>
        /// Returns the state of the property.
        /// </summary>
        /// <param name="propertyID">The property ID</param>
        public override PropertyState GetPropertyState(string propertyID)
        {
            PropertyState state= base.GetPropertyState(propertyID);
            // Only properties the base reports as Normal are overridden; any stricter base state
            // is kept.
            if (state == PropertyState.Normal)
            {
                if (propertyID ==  "Design.PenColor")
                    state = PropertyState.ReadOnly;
                else if (propertyID ==  "Design.PenWidth")
                    state = PropertyState.ReadOnly;
                else if (propertyID ==  "Design.PenPattern")
                    state = PropertyState.ReadOnly;
                else if (propertyID ==  "Design.HatchStyleType")
                    state = PropertyState.ReadOnly;
                else if (propertyID ==  "Design.HatchPitch")
                    state = (this.HatchStyleType <= 0) ? PropertyState.None: PropertyState.ReadOnly;
                else if (propertyID ==  "Design.HatchWidth")
                    state = (this.HatchStyleType <= 0) ? PropertyState.None: PropertyState.ReadOnly;
                else if (propertyID ==  "Design.Paint")
                    state = PropertyState.ReadOnly;
                else if (propertyID ==  "Design.CGColor")
                    state = PropertyState.ReadOnly;
                else if (propertyID ==  "Shape.Depth")
                    state = PropertyState.ReadOnly;
                else if (propertyID ==  "Shape.Length0")
                    state = PropertyState.ReadOnly;
                else if (propertyID ==  "Shape.Length1")
                    state = PropertyState.ReadOnly;
                else if (propertyID ==  "Shape.Length2")
                    state = PropertyState.ReadOnly;
                else if (propertyID ==  "Display.HideShapeOfLower")
                    state = PropertyState.ReadOnly;
                else if (propertyID ==  "Display.HideShapeOfUpper")
                    state = PropertyState.ReadOnly;
                else if (propertyID ==  "Display.HideShapeOfSide0")
                    state = PropertyState.ReadOnly;
                else if (propertyID ==  "Display.HideShapeOfSide1")
                    state = PropertyState.ReadOnly;
                else if (propertyID ==  "Display.HideShapeOfSide2")
                    state = PropertyState.ReadOnly;
                else if (propertyID ==  "Geometry.ArrangeBaseOfTrianglePrism")
                    state = PropertyState.ReadOnly;
                else if (propertyID ==  "Geometry.BasePoint")
                    state = PropertyState.ReadOnly;
                else if (propertyID ==  "Geometry.Normal")
                    state = PropertyState.None;
                else if (propertyID ==  "Geometry.Vector")
                    state = PropertyState.None;
            }
            GC.KeepAlive(this);
            return state;
        }
        /// <summary>
        /// Creates a new draw entity.
        /// </summary>
        /// <param name="drawingSurface">The drawing surface</param>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            DrawEntity entity= base.CreateBasicDrawEntity(drawingSurface);
            // A null from the base means nothing is drawn for this entity, and null is passed on.
            if (entity == null)
                return null;

            Primitives.Primitive prm= primitive;
            bool replaceColor= false;
            // In comparison mode, a line-only prism is drawn filled; the primitive is cloned first
            // so the entity's own paint flags are unchanged.
            if (this.DrawingsComparison && prm.Paint == PaintFlags.Line)
            {
                replaceColor= true;
                prm= prm.Clone();
                prm.Paint= PaintFlags.Fill;
            }
            if (this.CheckMode)
            {
                // The check color goes onto a copy; when the comparison branch already cloned,
                // that copy is reused instead of cloning twice.
                if (replaceColor == false)
                    prm= prm.Clone();
                System.Drawing.Color checkColor= base.GetDisplayCheckColor();
                prm.SetPenColor(checkColor);
            }
            prm.AddDrawItemsToDrawEntity(entity, drawingSurface);
            GC.KeepAlive(this);
            return entity;
        }
        /// <summary>
        /// Creates a search points object from the current object.
        /// </summary>
        /// <param name="drawingSurface">The drawing view</param>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            SearchPoints sps= new SearchPoints();
            // Five snap points per index: lower vertex, lower edge midpoint, upper vertex, upper
            // edge midpoint and lateral-edge midpoint, fifteen in all.
            for (int i= 0; i< 3; i ++)
            {
                Math.Point pnt1= this.get_PassPointOfLower(i);
                sps.AddPoint(PrmName.get_PassPointsOfLower(i), pnt1, drawingSurface);
                pnt1= this.get_PassCenterPointOfLower(i);
                sps.AddPoint(PrmName.get_PassCenterPointsOfLower(i), pnt1, drawingSurface);
                pnt1= this.get_PassPointOfUpper(i);
                sps.AddPoint(PrmName.get_PassPointsOfUpper(i), pnt1, drawingSurface);
                pnt1= this.get_PassCenterPointOfUpper(i);
                sps.AddPoint(PrmName.get_PassCenterPointsOfUpper(i), pnt1, drawingSurface);
                pnt1= this.get_MiddlePoint(i);
                sps.AddPoint(PrmName.get_MiddlePoints(i), pnt1, drawingSurface);
            }
            // Then the three lower and three upper edges are added as on-line snap targets, six
            // lines in total.
            for (int i= 0; i< 3; i ++)
            {
                Math.Line line= primitive.ShapeOfLower.get_EdgeLine(i);
                sps.AddOnLine(PrmName.get_OnLinesOfLower(i), line, drawingSurface);
                Triangle tri= primitive.ShapeOfUpper;
                line= tri.get_EdgeLine(i);
                sps.AddOnLine(PrmName.get_OnLinesOfUpper(i), line, drawingSurface);
            }
            GC.KeepAlive(this);
            return sps;
       }
        /// <summary>
        /// Create a trackers object from the current object.
        /// </summary>
        /// <param name="drawingSurface">The drawing surface</param>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            Trackers trackers= new Trackers();
            // One on-plane tracker per lower vertex, moving in the plane given by Normal with
            // Vector as its axis; the start and current points are the same vertex.
            for (int i= 0; i< 3; i++)
            {
                Math.Point axes= this.Vector;
                Math.Point planeNormal= this.Normal;
                Math.Point trkPnt1= this.get_PassPointOfLower(i);
                Math.Point trkPnt0= this.get_PassPointOfLower(i);

                Tracker tracker = base.CreateModifyOnPlaneTracker(drawingSurface, PrmName.get_PassPointsOfLower(i), trkPnt0, trkPnt1, planeNormal, axes);
                trackers.Add(tracker);
            }
            {
                Math.Point axes= this.Normal;
                Math.Point trkPnt1= this.CenterPointOfUpper;
                Math.Point trkPnt0= this.CenterPointOfUpper;
                // The name matches the one ModifyOnAxis checks, so dragging this tracker changes
                // the depth there.
                Tracker tracker = base.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", trkPnt0, trkPnt1, axes);
                trackers.Add(tracker);
            }
            {
                // The lower-face tracker points along -Normal, so dragging away from the prism
                // goes in the positive axis direction.
                Math.Point axes= this.Normal*-1.0;
                Math.Point trkPnt1= this.CenterPointOfLower;
                Math.Point trkPnt0= this.CenterPointOfLower;
                Tracker tracker = base.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLower", trkPnt0, trkPnt1, axes);
                trackers.Add(tracker);
            }
            {
                Math.Point pl= this.Vector;
                Math.Point n= this.Normal;
                // Rotate and move trackers both sit on BasePoint, so their position follows
                // ArrangeBaseID.
                Math.Point rotBase= this.BasePoint;
                Tracker tracker= base.CreateRotateTracker(drawingSurface, rotBase, base.GetRotateTrackerAngle(n, pl, null));
                trackers.Add(tracker);
            }
            {
                Math.Point mvBase= this.BasePoint;
                Tracker tracker= base.CreateMoveTracker(drawingSurface, mvBase);
                trackers.Add(tracker);
            }
            // Seven trackers in total: three on-plane, two on-axis, one rotate and one move.
            GC.KeepAlive(this);
            return trackers;
        }
        /// <summary>
        /// Creates a new hidden entity.
        /// </summary>
        /// <param name="drawingSurface">The drawing surface</param>
        /// <param name="gap">gap of face</param>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
        {
            HiddenEntity entity= base.CreateBasicHiddenEntity(drawingSurface, gap);
            // A null from the base means no hidden-line output, and null is passed on.
            if (entity == null)
                return null;

            primitive.AddHiddenItemsToHiddenEntity(entity, drawingSurface);
            GC.KeepAlive(this);
            return entity;
        }
        /// <summary>
        /// Creates a new shading entity.
        /// </summary>
        /// <param name="shadingDocument">The shading Document to which child shading entities belong</param>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            ShadingEntity entity= base.CreateBasicShadingEntity(shadingDocument);
            if (entity == null)
                return null;

            // In check mode, shading uses a recolored clone, so the entity's own shading color is
            // unchanged.
            if (this.CheckMode)
            {
                Primitives.Primitive prm= primitive.Clone();
                System.Drawing.Color checkColor= base.GetDisplayCheckColor();
                prm.SetCGColor(checkColor);
                prm.AddShadingItemsToShadingEntity(entity, (ShadingCreateSettings)shadingDocument.Settings);
            }
            else
            {
                primitive.AddShadingItemsToShadingEntity(entity, (ShadingCreateSettings)shadingDocument.Settings);
            }
            GC.KeepAlive(this);
            return entity;
        }
        /// <summary>
        /// Gets creatable Bounding Box.
        /// </summary>
        public override Box GetBoundingBox()
        {
            // The box comes straight from the primitive.
            Box box= primitive.GetBoundingBox();
            GC.KeepAlive(this);
            return box;
        }
        /// <summary>
        /// Tests whether this instance intersects with clipping rectangle 
        /// of the viewport.
        /// </summary>
        /// <param name="clipBox">
        /// The clipping Box of the viewport
        /// </param>
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            // Only the base point is tested against the clip box, so the result depends on
            // ArrangeBaseID, not on the prism's full extent.
            Math.Point p= this.BasePoint;
            bool sw= clipBox.Intersects(p);
            GC.KeepAlive(this);
            return sw;
        }
        
        /// <summary>
        /// Return true if the shape is near.
        /// </summary>
        /// <param name="entity">The Entity object to compare</param>
        public override bool IsNearShape(Entity entity)
        {
            TrianglePrism destEntity= entity as TrianglePrism;
            if (destEntity == null)
                return false;

            Primitives.TrianglePrism p0, p1;
            p0= this.primitive;
            p1= destEntity.primitive;

            // External entities are compared after shifting a clone by ExternalBasePoint, so both
            // prisms are compared in the same space without changing either primitive.
            if (this.IsExternal)
            {
                p0= (Primitives.TrianglePrism)p0.Clone();
                Math.Point vec= this.ExternalBasePoint;
                p0.Move(vec);
            }
            if (destEntity.IsExternal)
            {
                p1= (Primitives.TrianglePrism)p1.Clone();
                Math.Point vec= destEntity.ExternalBasePoint;
                p1.Move(vec);
            }
            // Shapes count as near when the primitives match within 0.001.
            if (!p0.IsNear(p1, 0.001))
                { GC.KeepAlive(this); return false; }
            return true;
        }


        /// <summary>
        /// Gets the interference normal.
        /// </summary>
        /// <returns>Representative drawing direction normal</returns>
        public override Math.Point GetInterferenceNormal()
        {
            // The normal and vector returned here are the same values the Normal and Vector
            // properties expose.
            return this.Normal;
        }
        /// <summary>
        /// Gets the interference axis.
        /// </summary>
        /// <returns>Representative drawing direction vector</returns>
        public override Math.Point GetInterferenceVector()
        {
            return this.Vector;
        }

        #endregion of Entity

        #region IMove Members

        /// <summary>
        /// It more aim at this instance.
        /// </summary>
        /// <param name="arg">move argument</param>
        public virtual void Move(MoveArg arg)
        {
            Backup();
            // A single translation of the whole primitive by the move vector.
            primitive.Move(arg.MoveVector);
            GC.KeepAlive(this);
        }

        #endregion

        #region IRotate Members

        /// <summary>
        /// It rotate at this instance.
        /// </summary>
        /// <param name="arg">rotate argument</param>
        public virtual void Rotate(RotateArg arg)
        {
            Backup();
            // Shifting by -BasePoint, rotating, then shifting back rotates about arg.BasePoint
            // instead of the origin. About (10,0,0), a quarter turn that maps (1,0,0) to (0,1,0)
            // takes (11,0,0) to (10,1,0).
            Math.Point pnt= -arg.BasePoint;
            primitive.Move(pnt);
            primitive.Rotate(arg.RotateMatrix);
            primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }

        #endregion

        #region IScale Members

        /// <summary>
        /// It scale at this instance.
        /// </summary>
        /// <param name="arg">scale argument</param>
        public virtual void Scale(ScaleArg arg)
        {
            Backup();
            // Same shift, transform, shift-back pattern, so scaling is centered on arg.BasePoint;
            // a factor of 2 about (10,0,0) takes (11,0,0) to (12,0,0).
            Math.Point pnt= -arg.BasePoint;
            primitive.Move(pnt);
            primitive.Scale(arg.Scale);
            primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }

        #endregion

        #region IReverse Members

        /// <summary>
        /// It reverse at this instance.
        /// </summary>
        /// <param name="arg">reverse argument</param>
        public virtual void Reverse(ReverseArg arg)
        {
            Backup();
            // Mirroring on the selected axes is likewise done about arg.BasePoint, not the origin.
            Math.Point pnt= -arg.BasePoint;
            primitive.Move(pnt);
            primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }

        #endregion

        #region IMeasure Members

        /// <summary>
        /// Perform move by measure.
        /// </summary>
        /// <param name="arg">argument of measure</param>
        /// <returns>
        /// Returns false if no operation has been performed.
        /// </returns>
        public virtual bool MeasureMove(MeasureArg arg)
        {
            double value = 0.0;
            Math.Point p1, p0;

            // Measuring a point against itself returns false before any snapshot is taken.
            if (arg.BasePointName == arg.MovePointName)
                { GC.KeepAlive(this); return false; }
            // The snapshot is taken before the point lookups below, so it exists even when they
            // return false.
            Backup();

            string val= null;
            // Both points are obtained as text through GetParameter and parsed back, so any name
            // GetParameter accepts can be measured.
            if (GetParameter(arg.BasePointName, ref val) == false)
                { GC.KeepAlive(this); return false; }
            p0= Math.Point.Parse(val);
            if (GetParameter(arg.MovePointName, ref val) == false)
                { GC.KeepAlive(this); return false; }
            p1= Math.Point.Parse(val);

            // One point on each face means a depth measurement; the label suffixes decide which
            // face is moving.
            if ((arg.BasePointLabel.EndsWith("OfLower") && arg.MovePointLabel.EndsWith("OfUpper")) ||
                    (arg.BasePointLabel.EndsWith("OfUpper") && arg.MovePointLabel.EndsWith("OfLower")))
            {
                if (arg.MeasureMoveDepth(this.primitive.ShapeOfLower, ref value, p0, p1, false) == false)
                    { GC.KeepAlive(this); return false; }
                // When the lower face is the moving one, it is shifted so the upper face stays.
                // With Depth 10 and a measured 12, the lower face moves 2 against Normal.
                if (arg.MovePointLabel.EndsWith("OfLower"))
                {
                    Math.Point vec= this.Normal*(this.Depth-value);
                    primitive.ShapeOfLower.BasePoint+= vec;
                }
                primitive.Depth= value;
            }
            else if (arg.BasePointName.StartsWith("PassPoint") &&
                        arg.MovePointName.StartsWith("PassPoint"))
            {
                Math.Point v= new Math.Point();
                double len= (p1-p0).Length();
                // When the two points coincide, nothing moves, but the method still returns true.
                if (Calc.IsNearZero(len) == false)
                {
                    // These steps put v at fraction AfterRate from p0 toward p1: v = p1 −
                    // (1−AfterRate)(p1−p0). With p0 (0,0,0), p1 (10,0,0) and AfterRate 0.5, v is
                    // (5,0,0).
                    len= (1.0-arg.AfterRate)*len;
                    v= (p1-p0).UnitVector();
                    v*= len;
                    v= p1- v;
                    Math.Point q1= p1+ arg.Vector;
                    // v is passed to Math.Line.Project together with the line from p1 to
                    // p1+arg.Vector, and the result becomes the moved point's new position.
                    p1= Math.Line.Project(p1, q1, v);
                  
                    int index= StringConvert.GetParameterParenthesisToInt(arg.MovePointName, 0);
                    // The new position is written into the lower triangle at the index taken from
                    // the moving point's name.
                    primitive.ShapeOfLower.SetPoint(index, p1);
                }
            }
            else
                { GC.KeepAlive(this); return false; }
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// Create the primitive object of a copy of a drawing entity.
        /// </summary>
        /// <remarks>
        /// Base point of the object is also copied.
        /// </remarks>
        public virtual PrimitiveList CreatePrimitiveList()
        {
            PrimitiveList list= new PrimitiveList();
            // The list holds a clone, so callers can change it without touching this entity.
            list.Add(primitive.Clone());
            GC.KeepAlive(this);
            return list;
        }
        /// <summary>
        /// A kind of modify on the plane
        /// </summary>
        /// <param name="arg">The modify on plane argument</param>
        public virtual void ModifyOnPlane(ModifyOnPlaneArg arg)
        {
            Backup();
            // Backup() runs for every call, but only names starting with PassPointOfLower move a
            // vertex, by the in-plane X and Y offsets.
            int index= StringConvert.GetParameterParenthesisToInt(arg.Name, 0);
            if (arg.Name.StartsWith("PassPointOfLower"))
                primitive.ShapeOfLower.MovePoint(index, arg.XValue, arg.YValue);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// A kind of modify on the axis
        /// </summary>
        /// <param name="arg">The modify on axis argument</param>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            Backup();
            // Both names match the axis trackers created in CreateTrackers; other names leave the
            // geometry unchanged after the snapshot.
            if (arg.Name ==  "CenterPointOfUpper" || arg.Name == "CenterPointOfLower")
            {
                double value, depth;
                if (arg.basePointIsCenter == false)
                {
                    double newValue= arg.Value;
                    // arg.Value is treated as the new depth and passed through
                    // GetAboveMinimumValue together with the current depth before use.
                    depth= Calc.GetAboveMinimumValue(false, this.Depth, newValue);
                    if (arg.Name ==  "CenterPointOfLower")
                    {
                        // Dragging the lower face shifts it by the depth change so the upper face
                        // stays; dragging the upper face only changes the depth.
                        Math.Point pnt= this.Normal*(this.Depth-depth);
                        primitive.ShapeOfLower.BasePoint+= pnt;
                    }
                    primitive.Depth = depth;
                }
                else
                {
                    // When the base point is the center, both faces move symmetrically, so the
                    // value is doubled. Depth 10 and arg.Value 6 give 12; if 12 is accepted, the
                    // lower face drops 1 and the upper face rises 1.
                    value= arg.Value*2.0;
                    depth= Calc.GetAboveMinimumValue(false, this.Depth, value);
                    Math.Point pnt= this.Normal*((this.Depth-depth)*0.5);
                    primitive.ShapeOfLower.BasePoint+= pnt;
                    primitive.Depth = depth;
                }
            }
        }

        #endregion

        #region IPrimitiveHL_Flags Members

        /// <summary>
        /// Gets or sets the flags used in the highlight settings.
        /// </summary>
        public virtual ushort PrimitiveHL_Flags 
        {
            get 
            {
                ushort v= primitive.HL_Flags;
                GC.KeepAlive(this);
                return v;
            }
            set
            {
                // Compares through the getter, so equal flags skip Backup().
                if (this.PrimitiveHL_Flags != value)
                {
                    Backup();
                    primitive.HL_Flags= value;
                }
                GC.KeepAlive(this);
            }
        }
        #endregion of IPrimitiveHL_Flags

        #region IShadingAlphaType Members
        /// <summary>
        /// Gets or sets Alpha line type of the shading
        /// </summary>
        public virtual ShadingSettings.AlphaTypes ShadingAlphaType
        {
            get 
            { 
                ShadingSettings.AlphaTypes t= primitive.ShadingAlphaType;
                GC.KeepAlive(this);
                return t;
            }
            set
            {
                // Unchanged alpha types skip the snapshot.
                if (primitive.ShadingAlphaType != value)
                {
                    Backup();
                    primitive.ShadingAlphaType= value;
                }
                GC.KeepAlive(this);
            }
        }
        #endregion of IShadingAlphaType

        #region IStretch Members

        /// <summary>
        /// Performs the stretching operation.
        /// </summary>
        /// <param name="arg">The stretch argument object</param>
        public virtual void Stretch(StretchArg arg)
        {
            // Flow: collect the six vertices in fixed order, ask the selection which are inside,
            // turn those flags into stretch types, then apply them.
            PointArray pnts= GetTrianglePrismEdgePoints();
            bool[] cornerFlag= arg.SelectRange.GetIndexOfInsideEdgePoints(pnts);
            Int32Collection stretchTypes= GetStretchType(cornerFlag);
            // The snapshot is taken only when at least one stretch type applies, so a stretch that
            // selects nothing leaves no undo entry.
            if (stretchTypes.Count > 0)
            {
                Backup();
                TrianglePrismStretch(arg, stretchTypes);
            }
        }

        #endregion

    }
}
