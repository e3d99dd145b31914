/*
 * Represents a straight line entity with an edge mark at each end. All geometry, pen, colour and
 * mark settings live in one primitive object; the setters call Backup and then write through to
 * it, and they return early when the value is unchanged. The standardScale field decides how mark
 * size relates to the display. At zero (paper scale mode), the marks are drawn at their stored
 * size. At any other value, a clone's mark size is multiplied by the surface, viewport or shading
 * scale times standardScale in the draw, hidden, shading and export paths. String-named parameter
 * access, deletion-range splitting, marker linkage and move/rotate/scale/reverse transforms all
 * work on that same primitive.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using LineArrowedPrimitive = ValleLia.Primitives.LineArrowed;
using StringCollection = System.Collections.Specialized.StringCollection;
namespace ValleLia.Entities.General
{
    [Serializable]
    public class LineArrowed : Line, IMove,IRotate,IScale,IReverse,ICreatePrimitiveList,IMeasure,IModifyNearPoint,IDeleteRange,IPrimitiveHL_Flags,IShadingAlphaType,IStretch,IMarker
    {
        /// <summary>
        /// Holds the line shape, the pen and CG colours, both mark types and the mark size. Every
        /// geometric and style property reads or writes it, and Copy, Clone and the rendering paths
        /// duplicate it.
        /// </summary>
        private LineArrowedPrimitive primitive;
        /// <summary>
        /// Zero means paper scale mode, where marks keep their stored size. Any other value is
        /// multiplied by the current transform scale to size the marks when producing output. It is
        /// persisted under the key "StandardScale".
        /// </summary>
        private double standardScale;
        public LineArrowed() : base()
        {
            // The primitive must exist before any property is touched, because every accessor
            // dereferences it without a null check.
            this.primitive = new LineArrowedPrimitive();
            return;
        }
        /// <summary>
        /// Paper and model are opposites here, so the getter is just the inverse of IsModel. The
        /// setter converts the geometry between model and paper space before the flag changes.
        /// </summary>
        public override bool PaperModel
        {
            get
            {
                return (!this.IsModel);
            }
            set
            {
                if (this.PaperModel == value)
                {
                    return;
                }
                // Backup comes before any transform so that the whole conversion is captured as
                // one change.
                base.Backup();
                if (value)
                {
                    IDrawingSurface os = base.OwnerDrawingSurface;
                    if (os != null)
                    {
                        // In scaled mode the mark size is multiplied by StandardScale before the
                        // geometry transform. In paper mode it is instead divided by the surface
                        // scale after the transform. For example, a TransformScale of 0.01 gives a
                        // mark factor of 100.
                        if (this.StandardScale != 0)
                        {
                            this.primitive.MarkSize.Scale((float)this.StandardScale);
                        }
                        // Scale, then rotate, then move: this is the forward mapping of the owner
                        // surface. The model branch below undoes it in the reverse order.
                        this.primitive.Scale(os.TransformScale);
                        Matrix ma = os.TransformMatrix;
                        this.primitive.Rotate(ma);
                        Math.Point p = os.TransformOffset;
                        this.primitive.Move(p);
                        if (this.StandardScale == 0)
                        {
                            float s = ((float)(1.0 / os.TransformScale));
                            this.primitive.MarkSize.Scale(s);
                        }
                    }
                    // After conversion to paper the entity is always in paper scale mode and is
                    // tied to the current layout.
                    this.standardScale = 0;
                    this.LayoutID = this.CurrentLayoutID;
                }
                else
                {
                    // The reverse path needs a current viewport. Without one, nothing is
                    // transformed and the flags are left as they were.
                    Viewport viewport = base.CurrentViewport;
                    if (viewport != null)
                    {
                        // This undoes the viewport mapping in the opposite order: remove the
                        // offset, apply the reverse rotation, then divide by the scale. For a
                        // viewport scale of 0.01, the geometry is scaled by 100 and the mark size
                        // by 0.01.
                        Math.Point vector = (-viewport.TransformOffset);
                        this.primitive.Move(vector);
                        Matrix matrix = viewport.TransformReverseMatrix;
                        this.primitive.Rotate(matrix);
                        double s = (1.0 / viewport.TransformScale);
                        this.primitive.Scale(s);
                        float size = ((float)viewport.TransformScale);
                        this.primitive.MarkSize.Scale(size);
                        // LayoutID 0 marks the entity as model-space, and it is bound to the
                        // viewport it came from by name.
                        this.LayoutID = 0U;
                        this.ViewportName = viewport.Name;
                    }
                }
                return;
            }
        }
        public override Math.Point Vector
        {
            get
            {
                Math.Point result = this.primitive.Shape.Vector;
                // GC.KeepAlive keeps this object reachable until after the primitive has been
                // read; the same pattern recurs throughout the class.
                GC.KeepAlive(this);
                return (result);
            }
        }
        /// <summary>
        /// Each pen and colour property compares first and skips Backup when the value is equal, so
        /// no undo entry is recorded for a no-op assignment.
        /// </summary>
        public override short PenColor
        {
            get
            {
                return this.primitive.PenColor;
            }
            set
            {
                if (this.primitive.PenColor == value)
                {
                    return;
                }
                this.Backup();
                this.primitive.PenColor = value;
                return;
            }
        }
        public override short PenWidth
        {
            get
            {
                return this.primitive.PenWidth;
            }
            set
            {
                if (this.primitive.PenWidth == value)
                {
                    return;
                }
                this.Backup();
                this.primitive.PenWidth = value;
                return;
            }
        }
        public override short PenPattern
        {
            get
            {
                return this.primitive.PenPattern;
            }
            set
            {
                if (this.primitive.PenPattern == value)
                {
                    return;
                }
                this.Backup();
                this.primitive.PenPattern = value;
                return;
            }
        }
        public override uint CGColor
        {
            get
            {
                return this.primitive.CGColor;
            }
            set
            {
                if (this.primitive.CGColor == value)
                {
                    return;
                }
                this.Backup();
                this.primitive.CGColor = value;
                return;
            }
        }
        /// <summary>
        /// Only model-space lines use the base floor; paper lines return false.
        /// </summary>
        public override bool UsedBaseFloor
        {
            get
            {
                return (this.IsModel);
            }
        }
        public override double Length
        {
            get
            {
                // The length is computed from the shape on every read and is never cached.
                double result = this.primitive.Shape.Length();
                GC.KeepAlive(this);
                return (result);
            }
            set
            {
                // The setter compares against the computed length, then hands the new length to
                // the shape's Extends.
                if (this.Length == value)
                {
                    return;
                }
                this.Backup();
                this.primitive.Shape.Extends(value);
                GC.KeepAlive(this);
                return;
            }
        }
        /// <summary>
        /// ArrowTypeS and ArrowTypeE choose the mark drawn at the start point and at the end point
        /// respectively.
        /// </summary>
        public EdgeMark.Type ArrowTypeS
        {
            get
            {
                return this.primitive.MarkTypeS;
            }
            set
            {
                if (this.ArrowTypeS == value)
                {
                    return;
                }
                this.Backup();
                this.primitive.MarkTypeS = value;
                return;
            }
        }
        public EdgeMark.Type ArrowTypeE
        {
            get
            {
                return this.primitive.MarkTypeE;
            }
            set
            {
                if (this.ArrowTypeE == value)
                {
                    return;
                }
                this.Backup();
                this.primitive.MarkTypeE = value;
                return;
            }
        }
        /// <summary>
        /// ArrowL, ArrowW and ArrowD edit the stored mark size directly. In scaled mode these
        /// stored values are multiplied again when the entity is drawn or exported.
        /// </summary>
        public float ArrowL
        {
            get
            {
                return this.primitive.MarkSize.Length;
            }
            set
            {
                if (this.ArrowL == value)
                {
                    return;
                }
                this.Backup();
                this.primitive.MarkSize.Length = value;
                return;
            }
        }
        public float ArrowW
        {
            get
            {
                return this.primitive.MarkSize.Width;
            }
            set
            {
                if (this.ArrowW == value)
                {
                    return;
                }
                this.Backup();
                this.primitive.MarkSize.Width = value;
                return;
            }
        }
        public float ArrowD
        {
            get
            {
                return this.primitive.MarkSize.Diameter;
            }
            set
            {
                if (this.ArrowD == value)
                {
                    return;
                }
                this.Backup();
                this.primitive.MarkSize.Diameter = value;
                return;
            }
        }
        /// <summary>
        /// ScaleModePaper is derived from StandardScale and has no storage of its own: it is true
        /// exactly when StandardScale is 0.
        /// </summary>
        public bool ScaleModePaper
        {
            get
            {
                bool result;
                if (this.StandardScale == 0)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                return (result);
            }
            set
            {
                if (this.ScaleModePaper == value)
                {
                    return;
                }
                this.Backup();
                // Switching to scaled mode starts StandardScale at the reciprocal of the current
                // viewport scale, for example 1/0.01 = 100, or at 1 when there is no viewport.
                // Because the old value is 0 in that case, the StandardScale setter does not
                // rescale the marks.
                Viewport view = base.CurrentViewport;
                if (value)
                {
                    this.StandardScale = 0;
                }
                else if (view != null)
                {
                    this.StandardScale = (1.0 / view.TransformScale);
                }
                else
                {
                    this.StandardScale = 1;
                }
                return;
            }
        }
        /// <summary>
        /// Changing the scale rescales the stored mark size so that rendered marks keep their size
        /// across the switch. This happens only when the old value is non-zero and a viewport
        /// exists.
        /// </summary>
        public double StandardScale
        {
            get
            {
                return this.standardScale;
            }
            set
            {
                if (this.StandardScale == value)
                {
                    return;
                }
                this.Backup();
                Viewport view = base.CurrentViewport;
                if (this.StandardScale != 0.0 && view != null)
                {
                    double rate;
                    // Going to paper mode bakes in the old factor times the viewport scale; with
                    // an old value of 100 and a scale of 0.01, the rate is 1. Between two non-zero
                    // values the rate is old/new; going from 2 to 4 halves the mark size.
                    if (value == 0)
                    {
                        rate = view.TransformScale * this.StandardScale;
                    }
                    else
                    {
                        rate = this.StandardScale / value;
                    }
                    this.primitive.MarkSize.Scale(((float)rate));
                }
                // The field is updated last because the rate above is computed from the previous
                // value.
                this.standardScale = value;
                return;
            }
        }
        public override Math.Point StartPoint
        {
            get
            {
                return this.primitive.Shape.S;
            }
            set
            {
                // An unchanged endpoint returns before Backup, so no undo step is recorded.
                if (this.primitive.Shape.S == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();
                this.primitive.Shape.S = value;
                return;
            }
        }
        public override Math.Point EndPoint
        {
            get
            {
                return this.primitive.Shape.E;
            }
            set
            {
                if (this.primitive.Shape.E == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();
                this.primitive.Shape.E = value;
                return;
            }
        }
        /// <summary>
        /// The indexer is exposed under the name OnLinePoint and returns the shape's Lerp at the
        /// given parameter. The "OnLine" parameter in GetParameter reads its argument through this
        /// indexer.
        /// </summary>
        [IndexerName("OnLinePoint")]
        public override Math.Point this[double interpolater]
        {
            get
            {
                Math.Point result = this.primitive.Shape.Lerp(interpolater);
                GC.KeepAlive(this);
                return (result);
            }
        }
        public override Math.Point MiddlePoint
        {
            get
            {
                Math.Point result = this.primitive.Shape.Middle;
                GC.KeepAlive(this);
                return (result);
            }
        }
        /// <summary>
        /// The base point is always the midpoint. Setting it translates the whole primitive by the
        /// difference; moving a midpoint at (5,0) to (7,2) moves both ends by (2,2).
        /// </summary>
        public override Math.Point BasePoint
        {
            get
            {
                return (this.MiddlePoint);
            }
            set
            {
                if (this.BasePoint == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.Backup();
                Math.Point pnt = this.BasePoint;
                Math.Point v1 = (value - pnt);
                this.primitive.Move(v1);
                GC.KeepAlive(this);
                return;
            }
        }
        /// <summary>
        /// An entity counts as a marker shape when it has a linkage named "Marker", whether or not
        /// the linked entity still resolves.
        /// </summary>
        public virtual bool IsMarkerShape
        {
            get
            {
                int result;
                if (base.GetLinkageItem("Marker") == null)
                {
                    result = 0;
                }
                else
                {
                    result = 1;
                }
                return (result != 0);
            }
        }
        /// <summary>
        /// Visibility is delegated to the linked IMarker entity. Lines without a marker linkage, or
        /// whose linked entity is not an IMarker, count as visible.
        /// </summary>
        public virtual bool IsVisible
        {
            get
            {
                if (!this.IsMarkerShape)
                {
                    return true;
                }
                var linkageItem = this.GetLinkageItem("Marker");
                IMarker markerEntity = this.FindEntity(linkageItem.ID) as IMarker;
                if (markerEntity == null)
                {
                    return true;
                }
                bool result = markerEntity.IsVisible;
                GC.KeepAlive(this);
                return (result);
            }
        }
        /// <summary>
        /// Returns -1 when there is no marker linkage or the linked entity is not an IMarker.
        /// GetParameter turns -1 into an empty string.
        /// </summary>
        public virtual int MarkerNo
        {
            get
            {
                if (!this.IsMarkerShape)
                {
                    return (-1);
                }
                var linkageItem = this.GetLinkageItem("Marker");
                IMarker markerEntity = this.FindEntity(linkageItem.ID) as IMarker;
                if (markerEntity == null)
                {
                    return (-1);
                }
                int result = markerEntity.MarkerNo;
                GC.KeepAlive(this);
                return (result);
            }
        }
        /// <summary>
        /// Splits the line against a deletion rectangle. Each segment between consecutive
        /// intersection points is classed as inside or outside by its midpoint, and the segments on
        /// the side opposite to inside are kept. Returns true when nothing is kept or when the line
        /// was cut into new entities, and false otherwise.
        /// </summary>
        protected bool DeleteRangeCutEntity(Math.Rectangle range, [MarshalAs(UnmanagedType.U1)] bool inside)
        {
            PointArray dstPoints = new PointArray();
            // Work continues only when Intersect3D reports exactly the Start|End combination. Any
            // other result falls through to return false.
            if (range.Intersect3D(this.primitive.Shape, dstPoints) == (Math.Rectangle.ContainsRes.Start | Math.Rectangle.ContainsRes.End))
            {
                // The rectangle corners and the segment midpoints are mapped into the rectangle's
                // plane, so the inside test becomes a 2D comparison of X and Y.
                Matrix mp = Matrix.ToPlane(range.Normal, range.Vector);
                Math.Point sr_rectPoint = range.get_Edge(0) * mp;
                Math.Point er_rectPoint = range.get_Edge(2) * mp;

                var list = new List<ValleLia.Math.Line>();
                bool error = false;
                for (int i = 1; i < dstPoints.Count; i++)
                {
                    Math.Point spt = dstPoints[i - 1];
                    Math.Point ept = dstPoints[i];
                    Math.Point medpt = (spt + ept) * 0.5;
                    // The midpoint is projected onto the rectangle plane first, so lines that lie
                    // off the plane are still classified by their footprint.
                    Math.Point pt = Plane.Project(range.Center, range.Normal, medpt) * mp;

                    int res;
                    // A midpoint is inside only when its X and Y are both strictly less than those
                    // of edge 0 and strictly greater than those of edge 2. Points on a border
                    // count as outside.
                    if (sr_rectPoint.X > pt.X && sr_rectPoint.Y > pt.Y && er_rectPoint.X < pt.X && er_rectPoint.Y < pt.Y)
                    {
                        res = 1;
                    }
                    else
                    {
                        res = 0;
                    }
                    // A segment is kept when its inside state differs from the requested one. Each
                    // dropped segment sets error, which signals that the line has to be cut.
                    if (inside != ((res != 0) ? true : false))
                    {
                        ValleLia.Math.Line line = new ValleLia.Math.Line(spt, ept);
                        list.Add(line);
                    }
                    else
                    {
                        error = true;
                    }
                }

                if (list.Count == 0)//範囲内
                {
                    GC.KeepAlive(this);
                    return (true);
                }
                else if (list.Count > 0 && error)//切断
                {
                    // Example: with points S, A, B and E, and A–B inside a range where inside is
                    // true, S–A and B–E are kept as two new entities.
                    var cutList = new List<Line>();
                    for (int n = 0; n < list.Count; ++n)
                    {
                        var entity = (LineArrowed)this.CreateEntity(typeof(LineArrowed));
                        // Each piece starts as a full copy, so pen, colours, standardScale and
                        // linkage data carry over before the endpoints are replaced.
                        entity.Copy(this);
                        ValleLia.Math.Line line = list[n];
                        entity.StartPoint = line.S;
                        ValleLia.Math.Line line2 = list[n];
                        entity.EndPoint = line2.E;
                        Math.Point point = this.StartPoint;
                        ValleLia.Math.Line line3 = list[n];
                        // A piece keeps the original start mark only if it begins at the original
                        // start point. Interior cut ends get no mark, so the S–A piece has no end
                        // arrow.
                        if (line3.S == point)
                        {
                            entity.ArrowTypeS = this.ArrowTypeS;
                        }
                        else
                        {
                            entity.ArrowTypeS = EdgeMark.Type.None;
                        }
                        Math.Point point2 = this.EndPoint;
                        ValleLia.Math.Line line4 = list[n];
                        if (line4.E == point2)
                        {
                            entity.ArrowTypeE = this.ArrowTypeE;
                        }
                        else
                        {
                            entity.ArrowTypeE = EdgeMark.Type.None;
                        }
                        // The mark dimensions are reassigned explicitly after the copy.
                        entity.ArrowD = this.ArrowD;
                        entity.ArrowL = this.ArrowL;
                        entity.ArrowW = this.ArrowW;
                        cutList.Add(entity);
                    }
                    // The new pieces are passed on for linkage handling. If every segment was
                    // kept, error stays false and control drops to return false.
                    this.DeleteRangeChangeLinkedItem(cutList);
                    return (true);
                }
            }
            return (false);
        }
        /// <summary>
        /// Sets paper mode without the mark-size rescaling that the StandardScale setter would do,
        /// so the stored mark size is left exactly as it is.
        /// </summary>
        public void SetScaleModePaperNoRevise()
        {
            this.Backup();
            this.standardScale = 0;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsZeroLength(double epsilon)
        {
            bool result = this.primitive.Shape.IsZeroLength(epsilon);
            GC.KeepAlive(this);
            return (result);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsZeroLength()
        {
            // The parameterless overload uses a tolerance of 0.001.
            return  this.IsZeroLength(0.001);
        }
        public override string EntityType
        {
            get
            {
                // The type string is the same for every instance and identifies this entity kind.
                return ("General.Line.LineArrowed");
            }
        }
        public override DbEntity Clone()
        {
            var entity = new LineArrowed();
            entity.Copy(this);
            return (entity);
        }
        /// <summary>
        /// The base state is copied first. The primitive and the scale are copied only when the
        /// source is also a LineArrowed; any other entity type contributes only the base part.
        /// </summary>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
            LineArrowed entity = sourceEntity as LineArrowed;
            if (entity != null)
            {
                this.primitive.Copy(entity.primitive);
                this.standardScale = entity.standardScale;
            }
            return;
        }
        /// <summary>
        /// The base Line class reaches the geometry through this property, and it returns the same
        /// primitive that this class edits.
        /// </summary>
        protected override ValleLia.Primitives.Line StoredPrimitive
        {
            get
            {
                return this.primitive;
            }
        }
        /// <summary>
        /// StandardScale is read after the base data, matching the order Write uses. If the key is
        /// absent, the field keeps the value it had when the read began.
        /// </summary>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);
            reader.ReadDouble("StandardScale", ref this.standardScale);
            GC.KeepAlive(this);
            return;
        }
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            writer.WriteDouble("StandardScale", this.standardScale);
            GC.KeepAlive(this);
            return;
        }
        /// <summary>
        /// Base parameters win. The arrow and MarkerNo branches compare the name exactly as passed,
        /// while the others compare the form returned by GetParameterName. Returns false for
        /// unknown names and leaves value untouched.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetParameter(string name, ref string value)
        {
            if (base.GetParameter(name, ref value))
            {
                return (true);
            }
            var parameter_name = StringConvert.GetParameterName(name);
            if (parameter_name == "Vector")
            {
                Math.Point vector = this.Vector;
                value = vector.ToString();
            }
            else if (parameter_name == "PaperModel")
            {
                bool var = this.PaperModel;
                value = var.ToString();
            }
            else if (parameter_name == "PenColor")
            {
                short var = this.PenColor;
                value = var.ToString();
            }
            else if (parameter_name == "PenWidth")
            {
                short var = this.PenWidth;
                value = var.ToString();
            }
            else if (parameter_name == "PenPattern")
            {
                short var = this.PenPattern;
                value = var.ToString();
            }
            else if (parameter_name == "CGColor")
            {
                uint var = this.CGColor;
                value = var.ToString();
            }
            else if (parameter_name == "Length")
            {
                // Length is reported after Calc.RoundEntity, so the string may differ from the raw
                // computed length.
                double var = Calc.RoundEntity(this.Length);
                value = var.ToString();
            }
            else if (parameter_name == "ScaleModePaper")
            {
                bool var = this.ScaleModePaper;
                value = var.ToString();
            }
            else if (parameter_name == "StandardScale")
            {
                double var = this.StandardScale;
                value = var.ToString();
            }
            else if (name == "ArrowTypeS")
            {
                var var = (EdgeMark.Type)this.ArrowTypeS;
                value = var.ToString();
            }
            else if (name == "ArrowTypeE")
            {
                var var = (EdgeMark.Type)this.ArrowTypeE;
                value = var.ToString();
            }
            else if (name == "ArrowL")
            {
                float var = this.ArrowL;
                value = var.ToString();
            }
            else if (name == "ArrowW")
            {
                float var = this.ArrowW;
                value = var.ToString();
            }
            else if (name == "ArrowD")
            {
                float var = this.ArrowD;
                value = var.ToString();
            }
            else if (name == "MarkerNo")
            {
                if (this.MarkerNo != -1)
                {
                    int var = this.MarkerNo;
                    value = var.ToString();
                }
                else
                {
                    value = "";
                }
            }
            else if (parameter_name == "StartPoint")
            {
                Math.Point var = this.StartPoint;
                value = var.ToString();
            }
            else if (parameter_name == "MiddlePoint")
            {
                Math.Point var = this.MiddlePoint;
                value = var.ToString();
            }
            else if (parameter_name == "EndPoint")
            {
                Math.Point var = this.EndPoint;
                value = var.ToString();
            }
            else if (parameter_name == "OnLine")
            {
                // The interpolation parameter is parsed from the bracket in the full name, with 0
                // when none is given, and is then evaluated through the OnLinePoint indexer.
                double interpolater = StringConvert.GetParameterBracketToDouble(name, 0);
                Math.Point var = this[interpolater];
                value = var.ToString();
            }
            else if (parameter_name == "BasePoint")
            {
                Math.Point var = this.BasePoint;
                value = var.ToString();
            }
            else if (parameter_name == "CenterPoint")
            {
                Math.Point var = this.BasePoint;
                value = var.ToString();
            }
            else
            {
                GC.KeepAlive(this);
                return (false);
            }
            return (true);
        }
        /// <summary>
        /// Names are matched exactly as given, after the base class has declined them. Each
        /// recognised name goes through the matching property setter, so Backup and the no-change
        /// checks still apply.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool SetParameter(string name, string value)
        {
            if (base.SetParameter(name, value))
            {
                return (true);
            }
            else if (name == "PaperModel")
            {
                this.PaperModel = StringConvert.ToBoolean(value);
            }
            else if (name == "PenColor")
            {
                // The pen values are parsed as unsigned 16-bit numbers and then cast to short, so
                // 65535 is stored as -1.
                this.PenColor = (short)StringConvert.ToUInt16(value);
            }
            else if (name == "PenWidth")
            {
                this.PenWidth = (short)StringConvert.ToUInt16(value);
            }
            else if (name == "PenPattern")
            {
                this.PenPattern = (short)StringConvert.ToUInt16(value);
            }
            else if (name == "CGColor")
            {
                this.CGColor = StringConvert.ToUInt32(value);
            }
            else if (name == "Length")
            {
                this.Length = StringConvert.ToDouble(value);
            }
            else if (name == "ScaleModePaper")
            {
                this.ScaleModePaper = StringConvert.ToBoolean(value);
            }
            else if (name == "StandardScale")
            {
                // Setting StandardScale here triggers the same mark rescaling as the property
                // setter, while ScaleModePaper picks its value from the viewport.
                this.StandardScale = StringConvert.ToDouble(value);
            }
            else if (name == "ArrowTypeS")
            {
                this.ArrowTypeS = StringConvert.ToEnum<EdgeMark.Type>(value);
            }
            else if (name == "ArrowTypeE")
            {
                this.ArrowTypeE = StringConvert.ToEnum<EdgeMark.Type>(value);
            }
            else if (name == "ArrowL")
            {
                this.ArrowL = StringConvert.ToSingle(value);
            }
            else if (name == "ArrowW")
            {
                this.ArrowW = StringConvert.ToSingle(value);
            }
            else if (name == "ArrowD")
            {
                this.ArrowD = StringConvert.ToSingle(value);
            }
            else if (name == "BasePoint")
            {
                Math.Point pnt = Math.Point.Parse(value);
                this.BasePoint = pnt;
            }
            else if (name == "CenterPoint")
            {
                Math.Point pnt = Math.Point.Parse(value);
                this.BasePoint = pnt;
            }
            else if (name == "StartPoint")
            {
                Math.Point pnt = Math.Point.Parse(value);
                this.StartPoint = pnt;
            }
            else if (name == "EndPoint")
            {
                Math.Point pnt = Math.Point.Parse(value);
                this.EndPoint = pnt;
            }
            else
            {
                GC.KeepAlive(this);
                return (false);
            }
            return (true);
        }
        /// <summary>
        /// The only check is that the endpoints differ; a distance of zero or less fails. The
        /// message is added only when a collection is supplied, but the result is false either way.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CheckParameters(StringCollection errs)
        {
            bool result = true;
            Math.Point ept = this.EndPoint;
            Math.Point spt = this.StartPoint;
            if (spt.Distance(ept) <= 0)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("始点と終点に同じ座標は指定できません");
                }
            }
            GC.KeepAlive(this);
            return (result);
        }
        /// <summary>
        /// StandardScale is offered for linking only in scaled mode, because in paper mode it is
        /// fixed at 0.
        /// </summary>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            StringCollection list = base.GetParameterNamesOfParameterLink();
            list.Add("Common.PaperModel");
            list.Add("Design.PenColor");
            list.Add("Design.PenWidth");
            list.Add("Design.PenPattern");
            list.Add("Design.CGColor");
            list.Add("Shape.Length");
            list.Add("Shape.ScaleModePaper");
            if (!this.ScaleModePaper)
            {
                list.Add("Shape.StandardScale");
            }
            list.Add("Arrow.ArrowTypeS");
            list.Add("Arrow.ArrowTypeE");
            list.Add("Arrow.ArrowW");
            list.Add("Arrow.ArrowL");
            list.Add("Arrow.ArrowD");
            list.Add("Geometry.CenterPoint");
            GC.KeepAlive(this);
            return (list);
        }
        /// <summary>
        /// The property list follows the link list, adds MarkerNo for marker-linked lines, and
        /// always adds the base point, the two endpoints and the vector.
        /// </summary>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            StringCollection list = base.GetPropertyIDs(arg);
            list.Add("Common.PaperModel");
            list.Add("Design.PenColor");
            list.Add("Design.PenWidth");
            list.Add("Design.PenPattern");
            list.Add("Design.CGColor");
            list.Add("Shape.Length");
            list.Add("Shape.ScaleModePaper");
            if (!this.ScaleModePaper)
            {
                list.Add("Shape.StandardScale");
            }
            list.Add("Arrow.ArrowTypeS");
            list.Add("Arrow.ArrowTypeE");
            list.Add("Arrow.ArrowW");
            list.Add("Arrow.ArrowL");
            list.Add("Arrow.ArrowD");
            if (this.IsMarkerShape)
            {
                list.Add("Marker.MarkerNo");
            }
            list.Add("Geometry.BasePoint");
            list.Add("Geometry.StartPoint");
            list.Add("Geometry.EndPoint");
            list.Add("Geometry.Vector");
            GC.KeepAlive(this);
            return (list);
        }
        /// <summary>
        /// When the base class does not handle the notice and the deleted linkage is "Marker", the
        /// line deletes itself after a Backup. Any other unhandled linkage returns false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool NotifyDeletedLinkage(string linkageName, DbEntity senderEntity, string parameter1, string parameter2)
        {
            if (base.NotifyDeletedLinkage(linkageName, senderEntity, parameter1, parameter2))
            {
                return (true);
            }
            else if (linkageName == "Marker")
            {
                this.Backup();
                this.Delete();
                return (true);
            }
            return (false);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsDraw(IDrawingSurface drawingSurface)
        {
            if (!base.IsDraw(drawingSurface))
            {
                return (false);
            }
            int result;
            if (this.IsVisible)
            {
                result = 1;
            }
            else
            {
                result = 0;
            }
            return (result != 0);
        }
        public override RectangleF GetDrawRange(IDrawingSurface drawingSurface)
        {
            RectangleF result = this.primitive.GetDrawRange(drawingSurface);
            GC.KeepAlive(this);
            return (result);
        }
        /// <summary>
        /// In scaled mode a clone is drawn with mark size multiplied by surface scale times
        /// StandardScale. For example, 100 × 0.01 gives 1, which is the stored size. The stored
        /// primitive is never modified here.
        /// </summary>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            DrawEntity drawEntity = base.CreateBasicDrawEntity(drawingSurface);
            if (drawEntity == null)
            {
                return (null);
            }
            if (this.StandardScale != 0 && drawingSurface != null)
            {
                LineArrowedPrimitive primitive = (LineArrowedPrimitive)this.primitive.Clone();
                if (this.CheckMode)
                {
                    Color color = base.GetDisplayCheckColor();
                    primitive.SetPenColor(color);
                }
                primitive.MarkSize.Scale((float)(drawingSurface.TransformScale * this.StandardScale));
                primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
            }
            else
            {
                // In paper mode the primitive is cloned only when check mode needs a different pen
                // colour; otherwise it is drawn directly.
                if (this.CheckMode)
                {
                    Primitive primitive = this.primitive.Clone();
                    Color color = base.GetDisplayCheckColor();
                    primitive.SetPenColor(color);
                    primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
                }
                else
                {
                    this.primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
                }
            }
            GC.KeepAlive(this);
            return (drawEntity);
        }
        /// <summary>
        /// Snap points are the midpoint, both endpoints and the segment itself for on-line
        /// snapping.
        /// </summary>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            SearchPoints searchPoints = new SearchPoints();
            Math.Point middle = this.MiddlePoint;
            searchPoints.AddPoint("MiddlePoint", middle, drawingSurface);
            Math.Point point = this.StartPoint;
            searchPoints.AddPoint("StartPoint", point, drawingSurface);
            Math.Point point2 = this.EndPoint;
            searchPoints.AddPoint("EndPoint", point2, drawingSurface);
            Math.Point p1 = this.EndPoint;
            Math.Point p0 = this.StartPoint;
            ValleLia.Math.Line line = new ValleLia.Math.Line(p0, p1);
            searchPoints.AddOnLine("OnLine", line, drawingSurface);
            GC.KeepAlive(this);
            return (searchPoints);
        }
        /// <summary>
        /// The endpoint trackers point outward, along minus Vector at the start and plus Vector at
        /// the end. The rotate tracker uses the angle of the perpendicular, and the move tracker
        /// sits at the midpoint.
        /// </summary>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            Trackers trackers = new Trackers();
            Math.Point vector = this.Vector * -1;
            Math.Point point = this.StartPoint;
            Math.Point point2 = this.StartPoint;
            Tracker tracker4 = base.CreateModifyNearPointTracker(drawingSurface, "StartPoint", point2, point, vector);
            trackers.Add(tracker4);
            Math.Point vector2 = this.Vector;
            Math.Point point3 = this.EndPoint;
            Math.Point point4 = this.EndPoint;
            Tracker tracker3 = base.CreateModifyNearPointTracker(drawingSurface, "EndPoint", point4, point3, vector2);
            trackers.Add(tracker3);
            Math.Point vector3 = this.primitive.Shape.Vector;
            Math.Point vector4 = vector3.Vertical();
            Math.Point point5 = this.BasePoint;
            Tracker tracker2 = base.CreateRotateTracker(drawingSurface, point5, vector4.AngleXY());
            trackers.Add(tracker2);
            Math.Point point6 = this.BasePoint;
            Tracker tracker = base.CreateMoveTracker(drawingSurface, point6);
            trackers.Add(tracker);
            GC.KeepAlive(this);
            return (trackers);
        }
        /// <summary>
        /// Unlike the draw path, this scales the stored primitive's marks in place. It then assigns
        /// back the mark size read before scaling, once the hidden items have been added.
        /// </summary>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, HiddenLineSettings hiddenLineSettings)
        {
            HiddenEntity hiddenEntity = base.CreateBasicHiddenEntity(drawingSurface, 0);
            if (hiddenEntity == null)
            {
                return (null);
            }
            if (this.StandardScale != 0 && drawingSurface != null)
            {
                EdgeMark.Size markSize = this.primitive.MarkSize;
                float rate = (float)(drawingSurface.TransformScale * this.StandardScale);
                this.primitive.MarkSize.Scale(rate);
                this.primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
                this.primitive.MarkSize = markSize;
            }
            else
            {
                this.primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
            }
            GC.KeepAlive(this);
            return (hiddenEntity);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsShading(Viewport viewport)
        {
            if (!base.IsShading(viewport))
            {
                return (false);
            }
            int result;
            if (this.IsVisible)
            {
                result = 1;
            }
            else
            {
                result = 0;
            }
            return (result != 0);
        }
        /// <summary>
        /// Returns null when the shading settings exclude lines. In scaled mode, a clone's marks
        /// are multiplied by StandardScale times the shading Scale; check mode recolours the CG
        /// colour rather than the pen.
        /// </summary>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            if (!((ShadingCreateSettings)shadingDocument.Settings).CreateLine)
            {
                return (null);
            }
            ShadingEntity shadingEntity = base.CreateBasicShadingEntity(shadingDocument);
            if (shadingEntity == null)
            {
                return (null);
            }
            if (this.StandardScale != 0 && shadingDocument.Settings != null)
            {
                LineArrowedPrimitive primitive = (LineArrowedPrimitive)this.primitive.Clone();
                if (this.CheckMode)
                {
                    Color color = base.GetDisplayCheckColor();
                    primitive.SetCGColor(color);
                }
                double rate = ((ShadingCreateSettings)shadingDocument.Settings).Scale;
                primitive.MarkSize.Scale((float)(this.StandardScale * rate));
                primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
            }
            else
            {
                if (this.CheckMode)
                {
                    Primitive primitive = this.primitive.Clone();
                    Color color = base.GetDisplayCheckColor();
                    primitive.SetCGColor(color);
                    primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
                }
                else
                {
                    this.primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
                }
            }
            GC.KeepAlive(this);
            return (shadingEntity);
        }
        public override Box GetBoundingBox()
        {
            Box result = this.primitive.GetBoundingBox();
            GC.KeepAlive(this);
            return (result);
        }
        /// <summary>
        /// Marker shapes always pass the viewport clip test and are never margin-clipped, so they
        /// stay with their marker regardless of viewport bounds.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            if (this.IsMarkerShape)
            {
                return (true);
            }
            bool result = clipBox.Intersects(this.primitive.Shape);
            GC.KeepAlive(this);
            return (result);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsMarginClip(Viewport viewport)
        {
            if (this.IsMarkerShape)
            {
                return (false);
            }
            return (base.IsMarginClip(viewport));
        }
        /// <summary>
        /// Mark scaling applies only to model lines in scaled mode. Layout model viewports use the
        /// base viewport's scale and other surfaces use their own, and check-mode recolouring
        /// happens only in that same branch. The exported primitive is always a clone.
        /// </summary>
        public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface)
        {
            ExportPrimitives result = base.CreateBasicExportPrimitives(drawingSurface);
            if (result == null)
            {
                return (null);
            }
            LineArrowedPrimitive primitive = this.primitive.Clone() as LineArrowedPrimitive;
            if (this.IsModel && this.StandardScale != 0)
            {
                if (drawingSurface.Type == DrawingSurfaceType.LayoutModelViewport)
                {
                    primitive.MarkSize.Scale((float)(drawingSurface.BaseViewport.TransformScale * this.StandardScale));
                }
                else
                {
                    primitive.MarkSize.Scale((float)(drawingSurface.TransformScale * this.StandardScale));
                }
                if (this.CheckMode)
                {
                    Color color = base.GetDisplayCheckColor();
                    primitive.SetPenColor(color);
                }
            }
            result.Add(primitive);
            GC.KeepAlive(this);
            return (result);
        }
        /// <summary>
        /// Two lines overlap only if they share the viewport name and a near-equal standardScale,
        /// and if their primitives are near once each external line is shifted by its external base
        /// point on a clone.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
        {
            LineArrowed entity = dbEntity as LineArrowed;
            if (entity == null)
            {
                return (false);
            }
            if (this.ViewportName != entity.ViewportName)
            {
                GC.KeepAlive(this);
                return (false);
            }
            if (Calc.IsNearValue(this.standardScale, entity.standardScale) == false)
            {
                GC.KeepAlive(this);
                return (false);
            }
            LineArrowedPrimitive primitive1 = this.primitive;
            LineArrowedPrimitive primitive2 = entity.primitive;
            if (this.IsExternal)
            {
                primitive1 = (LineArrowedPrimitive)primitive1.Clone();
                Math.Point basePoint = this.ExternalBasePoint;
                primitive1.Move(basePoint);
            }
            if (entity.IsExternal)
            {
                primitive2 = (LineArrowedPrimitive)primitive2.Clone();
                Math.Point basePoint = entity.ExternalBasePoint;
                primitive2.Move(basePoint);
            }
            if (primitive1.IsNearPrimitiveForOverlapEntity(primitive2) == false)
            {
                GC.KeepAlive(this);
                return (false);
            }
            return (true);
        }
        public override void Move(MoveArg arg)
        {
            this.Backup();
            this.primitive.Move(arg.MoveVector);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Rotate, Scale and Reverse all move the base point to the origin, transform, and move
        /// back. For Scale, a point at (20,0) with base (10,0) and factor 2 goes to (10,0), then
        /// (20,0), then (30,0).
        /// </summary>
        public override void Rotate(RotateArg arg)
        {
            this.Backup();
            Math.Point p = (-arg.BasePoint);
            this.primitive.Move(p);
            this.primitive.Rotate(arg.RotateMatrix);
            this.primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }
        public override void Scale(ScaleArg arg)
        {
            this.Backup();
            Math.Point p = (-arg.BasePoint);
            this.primitive.Move(p);
            this.primitive.Scale(arg.Scale);
            this.primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }
        public override void Reverse(ReverseArg arg)
        {
            this.Backup();
            Math.Point p = (-arg.BasePoint);
            this.primitive.Move(p);
            this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            this.primitive.Move(arg.BasePoint);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Only a start/end pair of distinct points is handled. The moved endpoint is shifted along
        /// the line by Vector times Length*(AfterRate-1); with Length 10 and AfterRate 1.5, the
        /// factor is 5.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool MeasureMove(MeasureArg arg)
        {
            if (arg.BasePointName == arg.MovePointName)
            {
                GC.KeepAlive(this);
                return (false);
            }
            this.Backup();
            Math.Point lineVector = this.Vector;
            if ((arg.BasePointName == "StartPoint" && arg.MovePointName == "EndPoint") || (arg.BasePointName == "EndPoint" && arg.MovePointName == "StartPoint"))
            {
                if (arg.MovePointName == "StartPoint")
                {
                    Math.Point cp = (-this.Vector) * (this.Length * (arg.AfterRate - 1));
                    Math.Point p = this.StartPoint + cp;
                    this.StartPoint = p;
                }
                else
                {
                    Math.Point cp = this.Vector * (this.Length * (arg.AfterRate - 1));
                    Math.Point p = this.EndPoint + cp;
                    this.EndPoint = p;
                }
                // If the result is 0.01 long or less, the end is pushed out by 0.01 times the
                // direction captured before the change, so the line does not collapse.
                if (0.01 >= this.Length)
                {
                    Math.Point point = lineVector * 0.01;
                    Math.Point point2 = this.EndPoint + point;
                    this.EndPoint = point2;
                }
                GC.KeepAlive(this);
                return (true);
            }
            return (false);
        }
        public override PrimitiveList CreatePrimitiveList()
        {
            PrimitiveList list = new PrimitiveList();
            list.Add(this.primitive.Clone());
            GC.KeepAlive(this);
            return (list);
        }
        /// <summary>
        /// The end to modify is chosen by the angle between OldVector and the end-to-start
        /// direction. Under 90 degrees the start moves, over 90 the end moves, and near 90 nothing
        /// changes.
        /// </summary>
        public override void ModifyNearPoint(ModifyNearPointArg arg)
        {
            this.Backup();
            double angle = Math.Point.Angle(arg.OldVector, ((this.StartPoint - this.EndPoint)).UnitVector());
            angle = System.Math.Abs(Angle.Revise(angle));
            // In on-line mode the chosen end moves outward along the line by Value. Otherwise it
            // is translated by the free vector arg.Vector.
            if (arg.ModifyOnLineMode)
            {
                if (false == Calc.IsNearValue(angle, 90))
                {
                    if (angle < 90)
                    {
                        Math.Point p = (this.Vector * -1) * arg.Value;
                        Math.Point p2 = this.StartPoint + p;
                        this.StartPoint = p2;
                    }
                    else
                    {
                        Math.Point p = this.Vector * arg.Value;
                        Math.Point p2 = this.EndPoint + p;
                        this.EndPoint = p2;
                    }
                }
            }
            else
            {
                if (false == Calc.IsNearValue(angle, 90))
                {
                    if (angle < 90)
                    {
                        Math.Point p2 = this.StartPoint + arg.Vector;
                        this.StartPoint = p2;
                    }
                    else
                    {
                        Math.Point p2 = this.EndPoint + arg.Vector;
                        this.EndPoint = p2;
                    }
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// The selection range works on a copy of the shape. Backup and write-back happen only if
        /// it reports a stretch, and a line left within 0.01 of zero length deletes itself.
        /// </summary>
        public override void Stretch(StretchArg arg)
        {
            ValleLia.Math.Line shape = this.primitive.Shape;
            var stretchFlag = arg.SelectRange.StretchShape(ref shape, arg.MoveVector);
            if (stretchFlag)
            {
                this.Backup();
                this.primitive.Shape = shape;
                if (this.IsZeroLength(0.01))
                {
                    this.Delete();
                }
            }
        }
        /// <summary>
        /// Both flag properties write only on an actual change, so Backup is skipped for equal
        /// values.
        /// </summary>
        public override ushort PrimitiveHL_Flags
        {
            get
            {
                ushort result = this.primitive.HL_Flags;
                GC.KeepAlive(this);
                return (result);
            }
            set
            {
                if (this.PrimitiveHL_Flags != value)
                {
                    this.Backup();
                    this.primitive.HL_Flags = value;
                }
                GC.KeepAlive(this);
            }
        }
        public override ShadingSettings.AlphaTypes ShadingAlphaType
        {
            get
            {
                ShadingSettings.AlphaTypes result = this.primitive.ShadingAlphaType;
                GC.KeepAlive(this);
                return (result);
            }
            set
            {
                if (this.primitive.ShadingAlphaType != value)
                {
                    this.Backup();
                    this.primitive.ShadingAlphaType = value;
                }
                GC.KeepAlive(this);
            }
        }
    }
}
