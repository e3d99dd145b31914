/*
 * Turns a regular-prism primitive into an editable drawing entity. The prism is a lower regular
 * polygon (center, radius, corner count, normal, vector) extruded by a depth. Each property setter
 * returns early when the value is unchanged, calls Backup, and then writes through to the single
 * primitive field; only arrangeBaseID lives on the entity itself. GetParameter and SetParameter
 * expose the shape as named string values, and MeasureMove reuses GetParameter to look up points.
 * Trackers feed ModifyOnAxis, and a selection range feeds Stretch, GetStretchType and
 * RegularPrismStretch. Both editing paths resize the lower polygon or the depth and shift the
 * lower center so the chosen side stays in place.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Specialized;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// Entity class wrapping ValleLia.Primitives.RegularPrism. It implements move, rotate, scale,
    /// reverse, measure, axis-modify and stretch editing, along with drawing, hidden-line and
    /// shading output. No code in this class assigns ShapeOfUpper: it reads it as the opposite face
    /// and changes it only by changing ShapeOfLower or Depth.
    /// </summary>
    [Serializable]
    public class RegularPrism : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IMeasure, IModifyOnAxis, IDeleteRange, IPrimitiveHL_Flags, IShadingAlphaType, IStretch
    {
        /// <summary>
        /// Holds all geometry and style. Copy, Read, Write and every output method work from this
        /// one object, so it must never be shared between two entities.
        /// </summary>
        ValleLia.Primitives.RegularPrism primitive;
        //半径、ｎ角形、高さ
        public RegularPrism()
        {
            // Starts from a default primitive; Copy and Read overwrite it afterwards.
            this.primitive = new ValleLia.Primitives.RegularPrism();
        }

        /// <summary>
        /// In-plane direction of the lower polygon. The YVector getter and the rotate tracker angle
        /// in CreateTrackers both depend on it.
        /// </summary>
        public Math.Point Vector
        {
            get { return this.primitive.ShapeOfLower.Vector; }
            set
            {
                // Equal values return before Backup, so a no-op assignment records no undo step;
                // the other setters follow the same pattern.
                if (this.Vector == value)
                    return;
                this.Backup();
                this.primitive.ShapeOfLower.Vector = value;
            }
        }
        /// <summary>
        /// Computed on every read as Cross(Normal, Vector), so it follows any change to either and
        /// has no setter.
        /// </summary>
        public Math.Point YVector
        {
            get
            {
                Math.Point vec = this.Vector;
                Math.Point yVec = Math.Point.Cross(this.Normal, vec);
                return yVec;
            }
        }

        /// <summary>
        /// Axis of the prism. The code moves the lower center along it whenever the upper face must
        /// stay fixed.
        /// </summary>
        public Math.Point Normal
        {
            get { return this.primitive.ShapeOfLower.Normal; }
            set {
                if (this.Normal == value)
                    return;
                this.Backup();
                this.primitive.ShapeOfLower.Normal = value;
            }
        }

        public override short PenColor
        {
            get { return this.primitive.PenColor; }
            set {
                if (this.PenColor == value)
                    return;
                this.Backup();
                this.primitive.PenColor = value;
            }
        }

        public override short PenWidth
        {
            get { return primitive.PenWidth; }
            set {
                if (this.PenWidth == value)
                    return;
                this.Backup();
                this.primitive.PenWidth = value;
            }
        }

        public override short PenPattern
        {
            get { return this.primitive.PenPattern; }
            set {
                if (this.PenPattern == value)
                    return;
                this.Backup();
                this.primitive.PenPattern = value;
            }
        }

        /// <summary>
        /// Changing the style also resets the pitch to that style's default pitch, so any custom
        /// pitch is discarded.
        /// </summary>
        public override short HatchStyle
        {
            get { return this.primitive.HatchStyle; }
            set {
                if (this.primitive.HatchStyle == value)
                    return;
                this.Backup();
                this.primitive.HatchStyle = value;
                // Pitch is looked up from the new style ID stored on the line above, so the order
                // of these two assignments matters.
                this.primitive.HatchPitch = ValleLia.Application.HatchStyles.GetHatchPitch(this.primitive.HatchStyle);
            }
        }
        /// <summary>
        /// The getter maps the stored style ID to its style type. The setter picks the nearest
        /// style ID for the requested type at the current pitch.
        /// </summary>
        public override short HatchStyleType
        {
            get
            {
                var hatchID = this.primitive.HatchStyle;
                var st = ValleLia.Application.HatchStyles.GetHatchStyleType(hatchID);
                return st;
            }
            set
            {
                // Reads this.HatchPitch, which falls back to the style default when the stored
                // pitch is below 0.1.
                var id = ValleLia.Application.HatchStyles.GetNearID(value, this.HatchPitch);
                if (this.primitive.HatchStyle == id)
                    return;
                this.Backup();
                this.primitive.HatchStyle = id;
                var prm = this.primitive;
                var hatchID = prm.HatchStyle;
                // A real style (ID > 0) with no usable stored pitch receives the style's default
                // pitch. Otherwise the stored pitch is kept.
                if (hatchID > 0 && prm.HatchPitch < 0.1f)
                {
                    var pn = ValleLia.Application.HatchStyles.GetHatchPitch(hatchID);
                    this.primitive.HatchPitch = pn;
                }
            }
        }
        /// <summary>
        /// A stored pitch below 0.1 counts as unset. For example, a stored 0 is reported as the
        /// current style's default pitch.
        /// </summary>
        public override float HatchPitch
        {
            get
            {
                var pn = this.primitive.HatchPitch;
                if (pn < 0.1f)
                {
                    var hatchID = this.primitive.HatchStyle;
                    pn = ValleLia.Application.HatchStyles.GetHatchPitch(hatchID);
                }
                return pn;
            }
            set
            {
                // Values below 0.1 are ignored, so the unset marker cannot be written through this
                // setter.
                if (this.primitive.HatchPitch == value || value < 0.1f)
                    return;
                this.Backup();
                this.primitive.HatchPitch = value;
                // After the new pitch is stored, the style ID is chosen again from the current
                // type and the new pitch (at least 0.1, so no fallback applies).
                this.primitive.HatchStyle = ValleLia.Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);
            }
        }
        /// <summary>
        /// A stored width of 0 is reported as 1, and the setter refuses 0, so callers always see a
        /// width of at least 1 unless a negative width is stored.
        /// </summary>
        public override short HatchWidth
        {
            get
            {
                var i = this.primitive.HatchWidth;
                var o = (i == 0) ? 1 : i;
                return (short)o;
            }
            set
            {
                if (this.primitive.HatchWidth == value || value == 0)
                    return;
                this.Backup();
                this.primitive.HatchWidth = value;
            }
        }

        public override ValleLia.Drawing.PaintFlags Paint
        {
            get
            {
                var paint = this.primitive.Paint;
                return paint;
            }
            set
            {
                if (this.primitive.Paint == value)
                    return;
                this.Backup();
                this.primitive.Paint = value;
            }
        }

        public override uint CGColor
        {
            get { return this.primitive.CGColor; }
            set
            {
                if (this.primitive.CGColor == value)
                    return;
                this.Backup();
                this.primitive.CGColor = value;
            }
        }
        /// <summary>
        /// Base-floor use is tied to model mode rather than to any prism geometry.
        /// </summary>
        public override bool UsedBaseFloor
        {
            get { return this.IsModel; }
        }
        /// <summary>
        /// Only the radius is stored; the diameter is derived. Setting 10 stores a radius of 5.
        /// </summary>
        public double Diameter
        {
            get
            {
                double diameter = this.primitive.ShapeOfLower.Radius * 2;
                return diameter;
            }
            set
            {
                // Rounding happens before the equality test, so a value that rounds to the current
                // diameter is a no-op.
                value = Calc.RoundEntity(value);
                if (this.Diameter == value)
                    return;
                this.Backup();
                this.primitive.ShapeOfLower.Radius = value * 0.5;
            }
        }
        public double Radius
        {
            get
            {
                double radius = this.primitive.ShapeOfLower.Radius;
                return radius;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (this.primitive.ShapeOfLower.Radius == value)
                    return;
                this.Backup();
                this.primitive.ShapeOfLower.Radius = value;
            }
        }
        /// <summary>
        /// Changing the depth keeps the anchor chosen by ArrangeBaseID in place. With ID 1, for
        /// example, the lower center is moved so the upper center does not move.
        /// </summary>
        public double Depth
        {
            get { return this.primitive.Depth; }
            set
            {
                value = Calc.RoundEntity(value);
                if (this.Depth == value)
                    return;
                this.Backup();
                // BasePoint is captured before the depth changes, because afterwards it would be
                // computed from the new depth.
                var bp = this.BasePoint;
                this.primitive.Depth = value;
                // With ID 0 the anchor is the lower center, which did not move, so this assignment
                // returns early. The BasePoint setter may call Backup a second time.
                this.BasePoint = bp;
            }
        }
        /// <summary>
        /// No range check here; CheckParameters is where 3 to 16 corners is enforced.
        /// </summary>
        public int Corners
        {
            get { return this.primitive.ShapeOfLower.Corners; }
            set
            {
                if (this.primitive.ShapeOfLower.Corners == value)
                    return;
                this.Backup();
                this.primitive.ShapeOfLower.Corners = value;
            }
        }
        public bool HideShapeOfLower
        {
            get { return this.primitive.HideShapeOfLower; }
            set
            {
                if (this.HideShapeOfLower == value) return;
                this.Backup();
                this.primitive.HideShapeOfLower = value;
            }
        }
        public bool HideShapeOfUpper
        {
            get { return this.primitive.HideShapeOfUpper; }
            set
            {
                if (this.HideShapeOfUpper == value)
                    return;
                this.Backup();
                this.primitive.HideShapeOfUpper = value;
            }
        }
        /// <summary>
        /// Rounded like the other lengths and handed to the lower polygon, which converts it into
        /// its own stored shape.
        /// </summary>
        public double IncircleDiameter
        {
            get
            {
                var idiameter = this.primitive.ShapeOfLower.IncircleDiameter;
                return idiameter;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (this.IncircleDiameter == value)
                    return;
                this.Backup();
                this.primitive.ShapeOfLower.IncircleDiameter = value;
            }
        }

        /// <summary>
        /// Selects the anchor used by BasePoint: 0 is the lower center, 1 the upper center, 2 the
        /// midpoint between them. The getter treats any other value like 0, but the setter then
        /// moves nothing.
        /// </summary>
        int arrangeBaseID = 0;
        public int ArrangeBaseID
        {
            get
            {
                return this.arrangeBaseID;
            }
            set
            {
                if (this.arrangeBaseID == value)
                    return;
                this.Backup();
                this.arrangeBaseID = value;
            }
        }

        /// <summary>
        /// Anchor point used for placement, Depth changes, rotate and move trackers and clip tests.
        /// </summary>
        public override Math.Point BasePoint
        {
            get
            {
                switch (this.ArrangeBaseID)
                {
                    case 0:
                        return this.CenterPointOfLower;
                    case 1:
                        return this.CenterPointOfUpper;
                    case 2:
                        var cptu = this.CenterPointOfUpper;
                        var cptl = this.CenterPointOfLower;
                        var cpt = (cptl + cptu) / 2;
                        return cpt;
                    default:
                        return this.CenterPointOfLower;
                }
            }
            // Converts the requested anchor position into a new lower center, because the lower
            // polygon is the only stored placement.
            set
            {
                if (this.BasePoint == value)
                    return;
                this.Backup();
                switch (this.ArrangeBaseID)
                {
                    case 0:
                        this.primitive.ShapeOfLower.Center = value;
                        break;
                    case 1:
                        var cptLower = this.CenterPointOfLower;
                        // Example: lower center (0,0,0), upper center (0,0,10) and value (5,0,10)
                        // give a vector of (0,0,10) and a new lower center of (5,0,0).
                        var vec1 = this.CenterPointOfUpper - cptLower;
                        var cpt1 = value - vec1;
                        this.primitive.ShapeOfLower.Center = cpt1;
                        break;
                    case 2:
                        var cptUpper = this.CenterPointOfLower;
                        // Half of the lower-to-upper vector, so the requested point becomes the
                        // midpoint between the faces.
                        var vec2 = (this.CenterPointOfUpper - cptUpper) / 2;
                        var cpt2 = value - vec2;
                        this.primitive.ShapeOfLower.Center = cpt2;
                        break;
                }
            }
        }

        /// <summary>
        /// Midpoint of both face centers, the same point BasePoint returns for ID 2, but always
        /// available regardless of ArrangeBaseID.
        /// </summary>
        public Math.Point CenterPoint
        {
            get
            {
                var polyUpper = this.primitive.ShapeOfUpper;
                var cpt = (this.primitive.ShapeOfLower.Center + polyUpper.Center) / 2;
                return cpt;
            }
        }
        /// <summary>
        /// The setter translates the whole prism by the difference between the old and new upper
        /// center. It applies that difference to whichever anchor ArrangeBaseID names, so size and
        /// depth are unchanged.
        /// </summary>
        public Math.Point CenterPointOfUpper
        {
            get
            {
                var polyUpper = this.primitive.ShapeOfUpper;
                var cptUpper = polyUpper.Center;
                return cptUpper;
            }
            set
            {
                var bp = this.CenterPointOfUpper;
                // IsNear is used instead of exact equality, so tiny moves are ignored and record
                // no Backup.
                if (bp.IsNear(value))
                    return;
                this.Backup();
                var vec = value - bp;
                var cptPrm = this.BasePoint + vec;
                this.BasePoint = cptPrm;
            }
        }
        /// <summary>
        /// Like CenterPointOfUpper, setting this moves the whole prism rather than stretching it.
        /// </summary>
        public Math.Point CenterPointOfLower
        {
            get
            {
                var cpt = this.primitive.ShapeOfLower.Center;
                return cpt;
            }
            set
            {
                var bp = this.CenterPointOfLower;
                if (bp.IsNear(value))
                    return;
                this.Backup();
                var vec = value - bp;
                var cpt = this.BasePoint + vec;
                this.BasePoint = cpt;
            }
        }

        /// <summary>
        /// Midpoint of the lower edge from vertex index to the next vertex. The last index wraps to
        /// vertex 0: with 4 corners, index 3 pairs vertices 3 and 0. Out-of-range indices give
        /// Point.Empty.
        /// </summary>
        public Math.Point get_PassCenterPoint(int index)
        {
            if (0 <= index && this.primitive.ShapeOfLower.Corners > index)
            {
                Math.Point cpt;
                if (index == this.primitive.ShapeOfLower.Corners - 1)
                {
                    var pc = this.primitive.ShapeOfLower.get_Edge(0);
                    cpt = (primitive.ShapeOfLower.get_Edge(index) + pc) / 2;
                }
                else
                {
                    var pc = this.primitive.ShapeOfLower.get_Edge(index + 1);
                    cpt = (primitive.ShapeOfLower.get_Edge(index) + pc) / 2;
                }
                return cpt;
            }
            else
            {
                return Math.Point.Empty;
            }
        }
        /// <summary>
        /// Lower vertex at index, or Point.Empty when index is outside 0 to Corners-1.
        /// </summary>
        public Math.Point get_PassPointOfLower(int index)
        {
            var poly = this.primitive.ShapeOfLower;
            if (poly.Corners > index && 0 <= index)
            {
                var cpt = poly.get_Edge(index);
                return cpt;
            }
            else
            {
                return Math.Point.Empty;
            }
        }
        /// <summary>
        /// Midpoint of the polygon's own edge line for index, or Point.Empty when the index is
        /// outside the range.
        /// </summary>
        public Math.Point get_PassCenterPointOfLower(int index)
        {
            var poly = this.primitive.ShapeOfLower;
            if (poly.Corners > index && 0 <= index)
            {
                var line = poly.get_EdgeLine(index);
                var cpt = line.Middle;
                return cpt;
            }
            else
            {
                return Math.Point.Empty;
            }
        }

        /// <summary>
        /// The range check uses the lower polygon's corner count even though the point comes from
        /// the upper polygon.
        /// </summary>
        public Math.Point get_PassPointOfUpper(int index)
        {
            var prm = this.primitive;
            if (prm.ShapeOfLower.Corners > index && 0 <= index)
            {
                var poly = prm.ShapeOfUpper;
                var cpt = poly.get_Edge(index);
                return cpt;
            }
            else
            {
                return Math.Point.Empty;
            }
        }
        /// <summary>
        /// Upper edge midpoint, bounded by the lower corner count like get_PassPointOfUpper.
        /// </summary>
        public Math.Point get_PassCenterPointOfUpper(int index)
        {
            var prm = this.primitive;
            if (prm.ShapeOfLower.Corners > index && 0 <= index)
            {
                var poly = prm.ShapeOfUpper;
                var line = poly.get_EdgeLine(index);
                var cpt = line.Middle;
                return cpt;
            }
            else
            {
                return Math.Point.Empty;
            }
        }

        /// <summary>
        /// Midpoint between lower and upper vertex index, the middle of one side edge. Unlike its
        /// neighbours it does no range check before calling get_Edge.
        /// </summary>
        public Math.Point get_MiddlePoint(int index)
        {
            var cptL = this.primitive.ShapeOfLower.get_Edge(index);
            var poly = this.primitive.ShapeOfUpper;
            var cptU = poly.get_Edge(index);
            var cpt = (cptU + cptL) / 2;
            return cpt;
        }

        /// <summary>
        /// Point on upper edge index, interpolated by per through Line.Lerp; out-of-range index
        /// gives Point.Empty.
        /// </summary>
        public Math.Point get_OnLineOfUpper(int index, double per)
        {
            var prm = this.primitive;
            if (prm.ShapeOfLower.Corners > index && 0 <= index)
            {
                var poly = prm.ShapeOfUpper;
                var line = poly.get_EdgeLine(index);
                var cpt = line.Lerp(per);
                return cpt;
            }
            else
            {
                return Math.Point.Empty;
            }
        }

        /// <summary>
        /// Same as get_OnLineOfUpper, but on the lower polygon's edge.
        /// </summary>
        public Math.Point get_OnLineOfLower(int index, double per)
        {
            var prm = this.primitive;
            if (prm.ShapeOfLower.Corners > index && 0 <= index)
            {
                var line = prm.ShapeOfLower.get_EdgeLine(index);
                var cpt = line.Lerp(per);
                return cpt;
            }
            else
            {
                return Math.Point.Empty;
            }
        }
        /// <summary>
        /// Point on the side edge between the upper and lower vertex of index, interpolated by
        /// interpolater. GetParameter reaches it under the name OnLineRidge.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("OnLineRidge")]
        public Math.Point this[int index, double interpolater]
        {
            get
            {
                if (this.primitive.ShapeOfLower.Corners > index && 0 <= index)
                {
                    var upper = this.get_PassPointOfUpper(index);
                    var lower = this.get_PassPointOfLower(index);
                    var cpt = Math.Line.Lerp(upper, lower, interpolater);
                    return cpt;
                }
                else
                {
                    return Math.Point.Empty;
                }
            }
        }

        /// <summary>
        /// Vertices are added in index order, so array position equals corner index. GetStretchType
        /// relies on this when it reads the inside flags by index.
        /// </summary>
        PointArray GetRegularPrismEdgePoints(bool upperFlag)
        {
            var arr = new PointArray();
            if (upperFlag)
            {
                for (int i = 0; i < this.Corners; i++)
                {
                    var pt = this.get_PassPointOfUpper(i);
                    arr.Add(pt);
                }
            }
            else
            {
                for (int i = 0; i < this.Corners; i++)
                {
                    var pt = this.get_PassPointOfLower(i);
                    arr.Add(pt);
                }
            }
            return arr;
        }

        /// <summary>
        /// Encodes which part the selection covers. 0 means every lower vertex is selected and 1
        /// means every upper vertex is selected. Only when neither face is fully selected does each
        /// index i with both its upper and lower vertex selected add i+2. For example, 6 corners
        /// with vertices 2 and 3 selected on both faces give {4,5}, and a full selection gives
        /// {0,1}.
        /// </summary>
        Int32Collection GetStretchType(bool[] upCornerFlag, bool[] lwCornerFlag)
        {
            bool isSelected = true;
            var coll = new Int32Collection();
            // Flag arrays shorter than Corners yield an empty collection, and Stretch then does
            // nothing.
            if (upCornerFlag.Length >= this.Corners &&
                lwCornerFlag.Length >= this.Corners)
            {
                // Breaks at the first unselected lower vertex; reaching the last index means the
                // whole lower face is inside.
                for (int i = 0; i < this.Corners; i++)
                {
                    if (!lwCornerFlag[i])
                        break;
                    else if (i == this.Corners - 1)
                    {
                        coll.Add(0);
                        break;
                    }
                }
                for (int i = 0; i < this.Corners; i++)
                {
                    if (!upCornerFlag[i])
                        break;
                    else if (i == this.Corners - 1)
                    {
                        coll.Add(1);
                        break;
                    }
                }
                // Side vertices count only when no whole face was selected, so axial codes (0, 1)
                // and radial codes (2 and up) never occur in the same collection.
                if (coll.Count == 0)
                {
                    for (int i = 0; i < this.Corners; i++)
                    {
                        if (upCornerFlag[i] == isSelected && lwCornerFlag[i] == isSelected)
                        {
                            coll.Add(i + 2);
                        }
                    }
                }
            }
            return coll;
        }

        /// <summary>
        /// Applies a stretch coded by GetStretchType. Radial codes grow or shrink the lower radius
        /// and shift its center. Axial codes change Depth. Any result below 0.01 deletes the
        /// entity.
        /// </summary>
        void RegularPrismStretch(StretchArg arg, Int32Collection stretchTypes)
        {
            var vecs = new Math.Point[2];
            var cnts = new int[2];
            foreach (var type in stretchTypes)
            {
                switch (type)
                {
                    case 0:
                    case 1:
                        // Codes 0 and 1 both use the unit direction from the upper center to the
                        // lower center.
                        var v1 = this.CenterPointOfLower - this.CenterPointOfUpper;
                        var vec1 = v1.UnitVector();
                        vecs[1] = vec1;
                        cnts[1]++;
                        break;
                    default:
                        // type - 2 recovers the corner index; the unit radial directions of all
                        // selected corners are summed and normalized below into one averaged
                        // direction.
                        var v0 = this.get_PassPointOfLower(type - 2) - this.primitive.ShapeOfLower.Center;
                        var vec0 = v0.UnitVector();
                        vecs[0] += vec0;
                        cnts[0]++;
                        break;
                }
            }
            var vec = vecs[0].UnitVector();
            vecs[0] = vec;
            for (var i = 0; i < 2; i++)
            {
                // Because radial and axial codes are exclusive, this if/else chooses a single
                // mode: radial when any side vertex was selected, otherwise depth.
                if (0 != cnts[0])
                {
                    // Half of the stretch amount measured along the averaged radial direction.
                    var dif = arg.GetStretchValue(vecs[0]) * 0.5;
                    // cos(180°/n) is the ratio of inradius to circumradius, e.g. cos 30° ≈ 0.866
                    // for a hexagon and cos 60° = 0.5 for a triangle.
                    double angle = System.Math.Cos(Angle.ToRadian(180.0 / (double)Corners));
                    // An even number of selected vertices, typically one whole edge: an odd
                    // polygon divides by 1 + cos, an even polygon halves dif and divides by cos.
                    if (cnts[0] % 2 == 0)
                    {
                        if (Corners % 2 == 1)
                        {
                            angle = angle + 1.0;
                        }
                        else
                        {
                            dif = dif * 0.5;
                        }
                        // Example: square, one edge selected, stretch 10. dif is 5, halved to 2.5;
                        // the radius grows by 2.5 / 0.707 ≈ 3.54 and the center moves 2.5 along
                        // the direction.
                        var newRadius = primitive.ShapeOfLower.Radius + dif / angle;
                        // A radius below 0.01 is treated as collapsing the prism, and the entity
                        // is deleted instead of being given a degenerate shape.
                        if (newRadius >= 0.01)
                        {
                            Math.Point vct = Math.Point.Zero;
                            if (cnts[0] % 2 == 0)
                            {
                                if (Corners % 2 == 1)
                                {
                                    vct = vecs[0] * (dif / angle);
                                }
                                else
                                {
                                    vct = vecs[0] * dif;
                                }
                                // Components are rounded before the shift so the stored center
                                // keeps the same precision as the rounded radius.
                                vct.Round();
                                this.primitive.ShapeOfLower.Center += vct;
                            }
                            newRadius = ValleLia.Math.Calc.Round(newRadius);
                            primitive.ShapeOfLower.Radius = newRadius;
                        }
                        else
                        {
                            base.Delete();
                            return;
                        }
                    }
                    else
                    {
                        // An odd selected count, typically a single vertex. For even polygons
                        // angle becomes 1, so the opposite vertex stays and the center moves by
                        // half the growth.
                        if (Corners % 2 == 0)
                        {
                            angle = 1.0;
                        }
                        // Example: triangle, one vertex, stretch 6. dif is 3 and angle is 0.5, so
                        // the radius grows by 3 / 1.5 = 2.
                        var newRadius2 = Radius + (dif / (angle + 1.0));
                        if (newRadius2 >= 0.01)
                        {
                            // In the example, (R - newRadius2) * angle is -1, so the center moves
                            // 1 toward the vertex. The vertex moves 3 in total, while the far edge
                            // (inradius 0.5R) stays fixed because the inradius also grows by 1.
                            Math.Point vct = vecs[0] * ((Radius - newRadius2) * angle);
                            vct.Round();
                            this.primitive.ShapeOfLower.Center -= vct;
                            newRadius2 = ValleLia.Math.Calc.Round(newRadius2);
                            primitive.ShapeOfLower.Radius = newRadius2;
                        }
                        else
                        {
                            base.Delete();
                            return;
                        }
                    }
                }
                else if (0 != cnts[1])
                {
                    // Half of the stretch measured along the upper-to-lower axis direction.
                    var dif = arg.GetStretchValue(vecs[1]) * 0.5;
                    // The sign flips when the upper face is selected, because the axis direction
                    // points toward the lower face.
                    if (stretchTypes.Contains(1))
                    {
                        dif = -dif;
                    }
                    var newDepth = Depth + dif;
                    if (newDepth >= 0.01)
                    {
                        // When the lower face moves, its center is shifted along Normal by the
                        // depth change so the upper face stays where it was.
                        if (stretchTypes.Contains(0))
                        {
                            Math.Point vt0 = this.Normal * (Depth - newDepth);
                            vt0.Round();
                            this.primitive.ShapeOfLower.Center += vt0;
                        }
                        newDepth = ValleLia.Math.Calc.Round(newDepth);
                        this.primitive.Depth = newDepth;
                    }
                    else
                    {
                        // Collapsing the depth below 0.01 deletes the entity, just as the radius
                        // check does.
                        base.Delete();
                        return;
                    }
                }
            }
        }

        #region Override CommonEntity
        /// <summary>
        /// Constant type key for this entity class.
        /// </summary>
        public override string EntityType
        {
            get
            {
                return "General.RegularPrism.RegularPrism";
            }
        }

        /// <summary>
        /// Builds through Copy, so cloning and copying share one implementation.
        /// </summary>
        public override DbEntity Clone()
        {
            var entity = new RegularPrism();
            entity.Copy(this);
            return entity;
        }

        /// <summary>
        /// Geometry and arrangeBaseID are copied only from another RegularPrism; any other source
        /// copies base fields alone. No Backup is recorded here.
        /// </summary>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
            var source = sourceEntity as RegularPrism;
            if (source != null)
            {
                this.primitive.Copy(source.primitive);
                this.arrangeBaseID = source.arrangeBaseID;
            }
        }

        /// <summary>
        /// Loads the base floor name first, then base fields, then the primitive under an empty key
        /// prefix, then ArrangeBaseID. The keys match those Write uses.
        /// </summary>
        public override void Read(DictionaryReader reader)
        {
            string baseFloorName = null;
            reader.ReadString("BaseFloorName", ref baseFloorName);
            this.baseFloor = baseFloorName;
            base.Read(reader);
            this.primitive.Read(reader, "");
            reader.ReadInt32("ArrangeBaseID", ref this.arrangeBaseID);
        }
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            this.primitive.Write(writer, "");
            writer.WriteString("BaseFloorName", this.baseFloor);
            writer.WriteInt32("ArrangeBaseID", this.arrangeBaseID);
        }

        /// <summary>
        /// Base parameters win. Names are compared after StringConvert.GetParameterName, while
        /// indices and fractions are parsed from the full name. Unknown names return false and
        /// leave value unchanged; handled names return true.
        /// </summary>
        public override bool GetParameter(string name, ref string value)
        {
            if (base.GetParameter(name, ref value))
            {
                return true;
            }
            var name1 = StringConvert.GetParameterName(name);
            if (name1 == "Normal")
            {
                var n = this.Normal;
                value = n.ToString();
            }
            else if (name1 == "Vector")
            {
                var n = this.Vector;
                value = n.ToString();
            }
            else if (name1 == "YVector")
            {
                var n = this.YVector;
                value = n.ToString();
            }
            else if (name1 == "PenColor")
            {
                var n = this.PenColor;
                value = n.ToString();
            }
            else if (name1 == "PenWidth")
            {
                var n = this.PenWidth;
                value = n.ToString();
            }
            else if (name1 == "PenPattern")
            {
                var n = this.PenPattern;
                value = n.ToString();
            }
            else if (name1 == "HatchStyleType")
            {
                var n = this.HatchStyleType;
                value = n.ToString();
            }
            else if (name1 == "HatchPitch")
            {
                var n = this.HatchPitch;
                value = n.ToString();
            }
            else if (name1 == "HatchWidth")
            {
                var n = this.HatchWidth;
                value = n.ToString();
            }
            else if (name1 == "Paint")
            {
                var n = this.Paint;
                value = n.ToString();
            }
            else if (name1 == "CGColor")
            {
                var n = this.CGColor;
                value = n.ToString();
            }
            else if (name1 == "Diameter")
            {
                // Lengths are rounded with Calc.RoundEntity before formatting, the same rounding
                // their setters apply.
                var n = Calc.RoundEntity(this.Diameter);
                value = n.ToString();
            }
            else if (name1 == "Radius")
            {
                var n = Calc.RoundEntity(this.Radius);
                value = n.ToString();
            }
            else if (name1 == "Depth")
            {
                var n = Calc.RoundEntity(this.Depth);
                value = n.ToString();
            }
            else if (name1 == "Corners")
            {
                var n = this.Corners;
                value = n.ToString();
            }
            else if (name1 == "IncircleDiameter")
            {
                var n = Calc.RoundEntity(this.IncircleDiameter);
                value = n.ToString();
            }
            else if (name1 == "HideShapeOfUpper")
            {
                var n = this.HideShapeOfUpper;
                value = n.ToString();
            }
            else if (name1 == "HideShapeOfLower")
            {
                var n = this.HideShapeOfLower;
                value = n.ToString();
            }
            else if (name1 == "ArrangeBaseOfCylinder")
            {
                var n = this.ArrangeBaseID;
                value = n.ToString();
            }
            else if (name1 == "BasePoint")
            {
                var n = this.BasePoint;
                value = n.ToString();
            }
            else if (name1 == "CenterPoint")
            {
                var n = this.CenterPoint;
                value = n.ToString();
            }
            else if (name1 == "CenterPointOfUpper")
            {
                var n = this.CenterPointOfUpper;
                value = n.ToString();
            }
            else if (name1 == "PassPointOfUpper")
            {
                var i = StringConvert.GetParameterParenthesisToInt(name, 0);
                var n = this.get_PassPointOfUpper(i);
                value = n.ToString();
            }
            else if (name1 == "PassCenterPointOfUpper")
            {
                var i = StringConvert.GetParameterParenthesisToInt(name, 0);
                var n = this.get_PassCenterPointOfUpper(i);
                value = n.ToString();
            }
            else if (name1 == "OnLineOfUpper")
            {
                // The bracket value is the fraction along the edge; the parenthesis value is the
                // edge index.
                var db = StringConvert.GetParameterBracketToDouble(name, 0);
                var i = StringConvert.GetParameterParenthesisToInt(name, 0);
                var n = this.get_OnLineOfUpper(i, db);
                value = n.ToString();
            }
            else if (name1 == "CenterPointOfLower")
            {
                var n = this.CenterPointOfLower;
                value = n.ToString();
            }
            else if (name1 == "PassPointOfLower")
            {
                var i = StringConvert.GetParameterParenthesisToInt(name, 0);
                var n = this.get_PassPointOfLower(i);
                value = n.ToString();
            }
            else if (name1 == "PassCenterPointOfLower")
            {
                var i = StringConvert.GetParameterParenthesisToInt(name, 0);
                var n = this.get_PassCenterPointOfLower(i);
                value = n.ToString();
            }
            else if (name1 == "MiddlePoint")
            {
                var i = StringConvert.GetParameterParenthesisToInt(name, 0);
                var n = this.get_MiddlePoint(i);
                value = n.ToString();
            }
            else if (name1 == "OnLineOfLower")
            {
                var db = StringConvert.GetParameterBracketToDouble(name, 0);
                var i = StringConvert.GetParameterParenthesisToInt(name, 0);
                var n = this.get_OnLineOfLower(i, db);
                value = n.ToString();
            }
            else if (name1 == "OnLineRidge")
            {
                // Bracket 0 is an angle in degrees converted to the nearest corner, and bracket 1
                // is the interpolation along that side edge.
                var al = StringConvert.GetParameterBracketToDouble(name, 1);
                var idx = StringConvert.GetParameterBracketToInt(name, 0);
                // Example with 6 corners: 120 gives 2.5, truncated to 2; 330 gives 6.0, which
                // wraps to 0 below. The cast truncates toward zero, so with 4 corners -90 gives 0
                // but -180 gives -1.5 → -1 and maps to the last corner.
                var index = (int)(((double)this.Corners * idx) / 360 + 0.5);
                if (index >= this.Corners)
                {
                    index = 0;
                }
                else if (index < 0)
                {
                    index = this.Corners - 1;
                }
                var n = this[index, al];
                value = n.ToString();
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Unlike GetParameter, names are compared in full without GetParameterName, so indexed
        /// points cannot be set. Each value passes through its property setter, so rounding, no-op
        /// checks and Backup all apply.
        /// </summary>
        public override bool SetParameter(string name, string value)
        {
            if (base.SetParameter(name, value))
            {
                return true;
            }
            if (name == "Diameter")
            {
                this.Diameter = (double)StringConvert.ToDouble(value);
            }
            else if (name == "Radius")
            {
                this.Radius = (double)StringConvert.ToDouble(value);
            }
            else if (name == "Depth")
            {
                this.Depth = (double)StringConvert.ToDouble(value);
            }
            else if (name == "Corners")
            {
                this.Corners = StringConvert.ToInt32(value);
            }
            else if (name == "IncircleDiameter")
            {
                this.IncircleDiameter = (double)StringConvert.ToDouble(value);
            }
            else if (name == "PenColor")
            {
                this.PenColor = StringConvert.ToInt16(value);
            }
            else if (name == "PenWidth")
            {
                this.PenWidth = StringConvert.ToInt16(value);
            }
            else if (name == "PenPattern")
            {
                this.PenPattern = StringConvert.ToInt16(value);
            }
            else if (name == "HatchStyleType")
            {
                this.HatchStyleType = StringConvert.ToInt16(value);
            }
            else if (name == "HatchPitch")
            {
                this.HatchPitch = StringConvert.ToSingle(value);
            }
            else if (name == "HatchWidth")
            {
                this.HatchWidth = StringConvert.ToInt16(value);
            }
            else if (name == "Paint")
            {
                this.Paint = StringConvert.ToEnum<ValleLia.Drawing.PaintFlags>(value);
            }
            else if (name == "CGColor")
            {
                this.CGColor = StringConvert.ToUInt32(value);
            }
            else if (name == "HideShapeOfUpper")
            {
                this.HideShapeOfUpper = StringConvert.ToBoolean(value);
            }
            else if (name == "HideShapeOfLower")
            {
                this.HideShapeOfLower = StringConvert.ToBoolean(value);
            }
            else if (name == "ArrangeBaseOfCylinder")
            {
                this.ArrangeBaseID = StringConvert.ToInt32(value);
            }
            else if (name == "BasePoint")
            {
                var p = Math.Point.Parse(value);
                this.BasePoint = p;
            }
            else if (name == "CenterPointOfLower")
            {
                var n = Math.Point.Parse(value);
                this.CenterPointOfLower = n;
            }
            else if (name == "CenterPointOfUpper")
            {
                var n = Math.Point.Parse(value);
                this.CenterPointOfUpper = n;
            }
            else if (name == "Normal")
            {
                var n = Math.Point.Parse(value);
                this.Normal = n;
            }
            else if (name == "Vector")
            {
                var n = Math.Point.Parse(value);
                this.Vector = n;
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Every check runs and adds its message rather than stopping at the first failure; errs
        /// may be null when only the result is wanted. Valid means depth and radius of at least
        /// 0.01 and 3 to 16 corners.
        /// </summary>
        public override bool CheckParameters(StringCollection errs)
        {
            bool valid = true;
            if (this.Depth < 0.01)
            {
                valid = false;
                if (errs != null) errs.Add("高さに0以下の数値は指定できません");
            }
            if (this.Radius < 0.01)
            {
                valid = false;
                if (errs != null) errs.Add("直径、もしくは半径に0以下の数値は指定できません");
            }
            
            if (this.Corners <= 2)
            {
                valid = false;
                if (errs != null) errs.Add("角数に3未満の数値は指定できません");
            }
            if (this.Corners > 16)
            {
                valid = false;
                if (errs != null) errs.Add("角数に16より大きな数値は指定できません");
            }
            return valid;
        }

        /// <summary>
        /// Names offered for parameter links. Unlike GetPropertyIDs this list has the two face
        /// centers but not BasePoint, Normal or Vector.
        /// </summary>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            var names = base.GetParameterNamesOfParameterLink();
            names.Add("Design.PenColor");
            names.Add("Design.PenWidth");
            names.Add("Design.PenPattern");
            names.Add("Design.HatchStyleType");
            names.Add("Design.HatchPitch");
            names.Add("Design.HatchWidth");
            names.Add("Design.Paint");
            names.Add("Design.CGColor");
            names.Add("Shape.Diameter");
            names.Add("Shape.Radius");
            names.Add("Shape.Depth");
            names.Add("Shape.Corners");
            names.Add("Shape.IncircleDiameter");
            names.Add("Display.HideShapeOfUpper");
            names.Add("Display.HideShapeOfLower");
            names.Add("Geometry.ArrangeBaseOfCylinder");
            names.Add("Geometry.CenterPointOfLower");
            names.Add("Geometry.CenterPointOfUpper");
            return names;
        }
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            var pids = base.GetPropertyIDs(arg);
            pids.Add("Design.PenColor");
            pids.Add("Design.PenWidth");
            pids.Add("Design.PenPattern");
            pids.Add("Design.HatchStyleType");
            pids.Add("Design.HatchPitch");
            pids.Add("Design.HatchWidth");
            pids.Add("Design.Paint");
            pids.Add("Design.CGColor");
            pids.Add("Shape.Diameter");
            pids.Add("Shape.Radius");
            pids.Add("Shape.Depth");
            pids.Add("Shape.Corners");
            pids.Add("Shape.IncircleDiameter");
            pids.Add("Display.HideShapeOfUpper");
            pids.Add("Display.HideShapeOfLower");
            pids.Add("Geometry.ArrangeBaseOfCylinder");
            pids.Add("Geometry.BasePoint");
            pids.Add("Geometry.Normal");
            pids.Add("Geometry.Vector");
            return pids;
        }
        /// <summary>
        /// States are filled in only for IDs the base class left as None.
        /// </summary>
        public override PropertyState GetPropertyState(string propertyID)
        {
            var state = base.GetPropertyState(propertyID);
            if (state == PropertyState.None)
            {
                if (propertyID == "Design.PenColor")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Design.PenWidth")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Design.PenPattern")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Design.HatchStyleType")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Design.HatchPitch")
                {
                    // Pitch and width can only be edited once a hatch style type above 0 is
                    // chosen.
                    state =
                        ((this.HatchStyleType <= 0)
                        ? PropertyState.ReadOnly
                        : PropertyState.Normal);
                }
                else if (propertyID == "Design.HatchWidth")
                {
                    state =
                        ((this.HatchStyleType <= 0)
                        ? PropertyState.ReadOnly
                        : PropertyState.Normal);
                }
                else if (propertyID == "Design.Paint")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Design.CGColor")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Shape.Diameter")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Shape.Radius")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Shape.Depth")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Shape.Corners")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Shape.IncircleDiameter")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Display.HideShapeOfUpper")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Display.HideShapeOfLower")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Geometry.ArrangeBaseOfCylinder")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Geometry.BasePoint")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Geometry.Normal")
                {
                    // Normal and Vector are shown read-only here even though SetParameter still
                    // accepts them.
                    state = PropertyState.ReadOnly;
                }
                else if (propertyID == "Geometry.Vector")
                {
                    state = PropertyState.ReadOnly;
                }
            }
            return state;
        }

        /// <summary>
        /// Draws a clone whenever the display needs a changed look, so the stored primitive's paint
        /// and pen color stay unchanged.
        /// </summary>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            var drawingEntity = base.CreateBasicDrawEntity(drawingSurface);
            if (drawingEntity == null)
                return null;
            ValleLia.Primitives.Primitive prm = this.primitive;
            bool isCopy = false;
            // In drawing comparison, an unpainted prism is drawn as an outline.
            if (this.DrawingsComparison && prm.Paint == ValleLia.Drawing.PaintFlags.none)
            {
                isCopy = true;
                prm = prm.Clone();
                prm.Paint = ValleLia.Drawing.PaintFlags.outline;
            }
            if (this.CheckMode)
            {
                // Clones only if the comparison step has not already made a copy.
                if (!isCopy)
                    prm = prm.Clone();
                var color = base.GetDisplayCheckColor();
                prm.SetPenColor(color);
            }
            prm.AddDrawItemsToDrawEntity(drawingEntity, drawingSurface);
            return drawingEntity;
        }

        /// <summary>
        /// Registers snap points and lines under PrmName names. Everything is skipped when Corners
        /// is 0 or below.
        /// </summary>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            var searchPoints = new SearchPoints();
            if (this.Corners > 0)
            {
                var cptL = this.CenterPointOfLower;
                searchPoints.AddPoint("CenterPointOfLower", cptL, drawingSurface);
                var cptU = this.CenterPointOfUpper;
                searchPoints.AddPoint("CenterPointOfUpper", cptU, drawingSurface);
                var cpt = this.CenterPoint;
                searchPoints.AddPoint("CenterPoint", cpt, drawingSurface);
                for (int i = 0; i < this.Corners; i++)
                {
                    var cptLower = this.get_PassPointOfLower(i);
                    searchPoints.AddPoint(PrmName.get_PassPointsOfLower(i), cptLower, drawingSurface);
                    var cptUpper = this.get_PassPointOfUpper(i);
                    searchPoints.AddPoint(PrmName.get_PassPointsOfUpper(i), cptUpper, drawingSurface);
                    var cptLowerCenter = this.get_PassCenterPointOfLower(i);
                    searchPoints.AddPoint(PrmName.get_PassCenterPointsOfLower(i), cptLowerCenter, drawingSurface);
                    var cptUpperCenter = this.get_PassCenterPointOfUpper(i);
                    searchPoints.AddPoint(PrmName.get_PassCenterPointsOfUpper(i), cptUpperCenter, drawingSurface);
                    var cptMiddle = this.get_MiddlePoint(i);
                    searchPoints.AddPoint(PrmName.get_MiddlePoints(i), cptMiddle, drawingSurface);
                }
                for (int i = 0; i < this.Corners; i++)
                {
                    var asLine = this.primitive.ShapeOfLower.get_EdgeLine(i);
                    searchPoints.AddOnLine(PrmName.get_OnLinesOfLower(i), asLine, drawingSurface);
                    var polyUpper = this.primitive.ShapeOfUpper;
                    var usLine = polyUpper.get_EdgeLine(i);
                    searchPoints.AddOnLine(PrmName.get_OnLinesOfUpper(i), usLine, drawingSurface);
                }
                for (int i = 0; i < this.Corners; i++)
                {
                    // Holds degrees, (360 / Corners) * i, e.g. 90 for i = 1 with 4 corners.
                    // GetParameter's OnLineRidge maps 90 back to index 1.
                    var radian = (360.0 / (double)this.Corners) * i;
                    var ptLower = this.get_PassPointOfLower(i);
                    var ptUpper = this.get_PassPointOfUpper(i);
                    var line = new Math.Line(ptUpper, ptLower);
                    searchPoints.AddOnLine(PrmName.get_OnLineRidges(radian), line, drawingSurface);
                }
            }
            return searchPoints;
        }
        
        /// <summary>
        /// Each tracker name matches a prefix or name that ModifyOnAxis checks, so renaming one
        /// side breaks the other.
        /// </summary>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            var trackers = new Trackers();
            for (int i = 0; i < this.Corners; i++)
            {
                var cptL = this.CenterPointOfLower;
                // Vertex trackers slide along the radial direction from the lower center to that
                // vertex.
                var vec = this.get_PassPointOfLower(i) - cptL;
                var vecU = vec.UnitVector();
                var origin = this.get_PassPointOfLower(i);
                var basePoint = this.get_PassPointOfLower(i);
                var trk1 = this.CreateModifyOnAxisTracker(drawingSurface, PrmName.get_PassPointsOfLower(i), basePoint, origin, vecU);
                if (trk1 != null)
                    trk1.Mode = TrackerMode.Normal;
                trackers.Add(trk1);
            }
            for (int i = 0; i < this.Corners; i++)
            {
                // Edge trackers slide along the direction from the lower center to the edge
                // midpoint and use push mode.
                var v = this.get_PassCenterPoint(i) - this.primitive.ShapeOfLower.Center;
                var vecU = v.UnitVector();
                var origin = this.get_PassCenterPoint(i);
                var basePoint = this.get_PassCenterPoint(i);
                var trk1 = this.CreateModifyOnAxisTracker(drawingSurface, PrmName.get_PassCenterPoints(i), basePoint, origin, vecU);
                if (trk1 != null)
                    trk1.Mode = TrackerMode.Push;
                trackers.Add(trk1);
            }
            var vecN = this.Normal;
            var orgUp = this.CenterPointOfUpper;
            var baseUp = this.CenterPointOfUpper;
            var trk3 = this.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", baseUp, orgUp, vecN);
            trackers.Add(trk3);
            // The lower center tracker points against Normal, so pulling it outward increases
            // depth just as pulling the upper one does.
            var vecNL = this.Normal * -1;
            var orgLw = this.CenterPointOfLower;
            var baseLw = this.CenterPointOfLower;
            var trk2 = this.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLower", baseLw, orgLw, vecNL);
            trackers.Add(trk2);
            var vecNX = this.Normal;
            var vecVX = this.Vector;
            if (drawingSurface != null)
            {
                vecNX *= drawingSurface.TransformMatrix;
                vecVX *= drawingSurface.TransformMatrix;
            }
            var radian = 0.0;
            // When the transformed axis has no Z component it lies in the view plane and sets the
            // rotate angle. Otherwise the in-plane Vector does.
            if (Calc.IsNearZero(vecNX.Z))
            {
                radian = vecNX.AngleXY();
            }
            else
            {
                radian = vecVX.AngleXY();
            }
            var org1 = this.BasePoint;
            var trkR1 = this.CreateRotateTracker(drawingSurface, org1, radian);
            trackers.Add(trkR1);
            var org2 = this.BasePoint;
            var trkM1 = this.CreateMoveTracker(drawingSurface, org2);
            trackers.Add(trkM1);
            return trackers;
        }

        /// <summary>
        /// Null from the base method means no hidden-line output; otherwise the primitive adds its
        /// own items.
        /// </summary>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
        {
            var hiddenEntity = base.CreateBasicHiddenEntity(drawingSurface, gap);
            if (hiddenEntity == null)
                return null;
            this.primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
            return hiddenEntity;
        }

        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            var shadingEntity = base.CreateBasicShadingEntity(shadingDocument);
            if (shadingEntity == null)
                return null;
            // Check mode shades a clone with the check color so the stored CG color stays
            // unchanged.
            if (this.CheckMode)
            {
                var tmpPrm = this.primitive.Clone();
                var color = this.GetDisplayCheckColor();
                tmpPrm.SetCGColor(color);
                tmpPrm.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
            }
            else
            {
                this.primitive.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
            }
            return shadingEntity;
        }

        public override Box GetBoundingBox()
        {
            var bx = this.primitive.GetBoundingBox();
            return bx;
        }

        /// <summary>
        /// Only the anchor point is tested against the clip box, not the bounding box.
        /// </summary>
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            var cpt = this.BasePoint;
            var intersects = clipBox.Intersects(cpt);
            return intersects;
        }

        /// <summary>
        /// Compares geometry with tolerance 0.001. External entities are first moved by their
        /// external base point, on clones so the stored primitives stay in place.
        /// </summary>
        public override bool IsNearShape(Entity entity)
        {
            var target = entity as RegularPrism;
            if (target == null) return false;
            var prm = this.primitive;
            var tprm = target.primitive;
            if (this.IsExternal)
            {
                prm = (ValleLia.Primitives.RegularPrism)prm.Clone();
                var cpt = base.ExternalBasePoint;
                prm.Move(cpt);
            }
            if (target.IsExternal)
            {
                tprm = (ValleLia.Primitives.RegularPrism)tprm.Clone();
                var cpt = target.ExternalBasePoint;
                tprm.Move(cpt);
            }
            if (!prm.IsNear(tprm, 0.001))
                return false;
            return true;
        }

        public override Math.Point GetInterferenceNormal()
        {
            return this.Normal;
        }
        public override Math.Point GetInterferenceVector()
        {
            return this.Vector;
        }

        #endregion

        #region IMove Members
        public virtual void Move(MoveArg arg)
        {
            this.Backup();
            primitive.Move(arg.MoveVector);
        }
        #endregion
        #region IRotate Members
        /// <summary>
        /// Moving to the origin, rotating and moving back makes arg.BasePoint the pivot. Scale and
        /// Reverse use the same sequence.
        /// </summary>
        public virtual void Rotate(RotateArg arg)
        {
            this.Backup();
            var cpt = -arg.BasePoint;
            primitive.Move(cpt);
            primitive.Rotate(arg.RotateMatrix);
            primitive.Move(arg.BasePoint);
        }
        #endregion
        #region IScale Members
        public virtual void Scale(ScaleArg arg)
        {
            this.Backup();
            var cpt = -arg.BasePoint;
            primitive.Move(cpt);
            primitive.Scale(arg.Scale);
            primitive.Move(arg.BasePoint);
        }
        #endregion
        #region IReverse Members
        public virtual void Reverse(ReverseArg arg)
        {
            this.Backup();
            var cpt = -arg.BasePoint;
            primitive.Move(cpt);
            primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            primitive.Move(arg.BasePoint);
        }
        #endregion
        #region IMeasure Member
        /// <summary>
        /// Moves one named point to a measured position and reshapes the prism to match. Points are
        /// read back through GetParameter and parsed, and the point labels pick the case.
        /// </summary>
        public virtual bool MeasureMove(MeasureArg arg)
        {
            string value = null;
            if (arg.BasePointName == arg.MovePointName)
            {
                return false;
            }
            // Backup runs before the lookups, so a later false return still leaves an undo step
            // recorded.
            this.Backup();
            value = null;
            if (!this.GetParameter(arg.BasePointName, ref value))
            {
                return false;
            }
            var cptBase = Math.Point.Parse(value);
            if (!this.GetParameter(arg.MovePointName, ref value))
            {
                return false;
            }
            var cptMove = Math.Point.Parse(value);
            if (arg.BasePointLabel.EndsWith("OfLower") && arg.MovePointLabel.EndsWith("OfLower"))
            {
                var poly = this.primitive.ShapeOfLower;
                if (!arg.MeasureMovePolygon(ref poly, cptBase, cptMove))
                {
                    return false;
                }
                // Only radius and center are copied back from the measured polygon.
                this.primitive.ShapeOfLower.Radius = poly.Radius;
                this.primitive.ShapeOfLower.Center = poly.Center;
            }
            else if (arg.BasePointLabel.EndsWith("OfUpper") && arg.MovePointLabel.EndsWith("OfUpper"))
            {
                var poly = this.primitive.ShapeOfUpper;
                if (!arg.MeasureMovePolygon(ref poly, cptBase, cptMove))
                {
                    return false;
                }
                // The upper polygon is measured, but its new radius and center shift are applied
                // to the lower polygon, which is what the primitive stores.
                this.primitive.ShapeOfLower.Radius = poly.Radius;
                var vec = poly.Center - this.primitive.ShapeOfUpper.Center;
                this.primitive.ShapeOfLower.Center += vec;
            }
            else if (arg.BasePointLabel.EndsWith("OfLower") && arg.MovePointLabel.EndsWith("OfUpper") ||
                     arg.BasePointLabel.EndsWith("OfUpper") && arg.MovePointLabel.EndsWith("OfLower"))
            {
                double dp = 0;
                var poly = this.primitive.ShapeOfLower;
                if (!arg.MeasureMoveDepth(poly, ref dp, cptBase, cptMove, false))
                {
                    return false;
                }
                // When the moved point is on the lower face, the lower center shifts so the upper
                // face stays fixed.
                if (arg.MovePointLabel.EndsWith("OfLower"))
                {
                    var vec = this.Normal * (this.Depth - dp);
                    this.primitive.ShapeOfLower.Center += vec;
                }
                this.primitive.Depth = dp;
            }
            else if (arg.BasePointLabel.EndsWith("CenterPoint") && arg.MovePointLabel.StartsWith("CenterPointO") ||
                     arg.BasePointLabel.StartsWith("CenterPointO") && arg.MovePointLabel.EndsWith("CenterPoint"))
            {
                // One point is CenterPoint, the midpoint, so the measured distance is half the
                // depth: dp 4 gives depth 8.
                double dp = 0;
                var poly = this.primitive.ShapeOfLower;
                if (!arg.MeasureMoveDepth(poly, ref dp, cptBase, cptMove, false))
                {
                    return false;
                }
                if (arg.BasePointLabel.EndsWith("CenterPoint"))
                {
                    // Moving the midpoint shifts the lower center by half the depth change, so the
                    // fixed face stays put.
                    var vec = this.Normal * ((this.Depth - (dp * 2)) / 2);
                    this.primitive.ShapeOfLower.Center += vec;
                }
                else if (arg.BasePointLabel.EndsWith("OfUpper"))
                {
                    var vec = this.Normal * (this.Depth - (dp * 2));
                    this.primitive.ShapeOfLower.Center += vec;
                }
                this.primitive.Depth = dp * 2;
            }
            else
            {
                return false;
            }
            return true;
        }
        #endregion
        #region ICreatePrimitiveList Member
        /// <summary>
        /// Adds a clone rather than the stored primitive.
        /// </summary>
        public virtual PrimitiveList CreatePrimitiveList()
        {
            var list = new PrimitiveList();
            list.Add(this.primitive.Clone());
            return list;
        }
        #endregion
        #region IModifyOnAxis Member
        /// <summary>
        /// Handles drags from the trackers built in CreateTrackers. When basePointIsCenter is set,
        /// the shape grows about its center. Otherwise the side opposite the dragged point is kept
        /// and the center shifts. Calc.GetAboveMinimumValue supplies the new length.
        /// </summary>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            this.Backup();
            var dist = Depth;
            if (arg.Name.StartsWith("PassPointOfLower") && arg.basePointIsCenter)
            {
                double dp = 0;
                var dif = arg.Value;
                // About the center, only the radius changes.
                dp = Calc.GetAboveMinimumValue(false, primitive.ShapeOfLower.Radius, dif);
                primitive.ShapeOfLower.Radius = dp;
            }
            else if (arg.Name.StartsWith("PassPointOfLower"))
            {
                var index = StringConvert.GetParameterParenthesisToInt(arg.Name, 0);
                var vec = this.get_PassPointOfLower(index) - primitive.ShapeOfLower.Center;
                var vc = vec.UnitVector();
                // cos(180°/n) for odd polygons. For even polygons it becomes 1, so the divisor is
                // 2: when the new radius is R + value/2, the center shifts value/2 toward the
                // vertex and the opposite vertex stays in place.
                var angle = System.Math.Cos(Angle.ToRadian(180.0 / this.primitive.ShapeOfLower.Corners));
                if (this.primitive.ShapeOfLower.Corners % 2 == 0)
                {
                    angle = 1.0;
                }
                var dp = (arg.Value / (angle + 1));
                var dif = Calc.GetAboveMinimumValue(false, Radius, dp);
                var vt0 = vc * ((Radius - dif) * angle);
                primitive.ShapeOfLower.Center -= vt0;
                primitive.ShapeOfLower.Radius = dif;
            }
            else if (arg.Name.StartsWith("PassCenterPoint") && arg.basePointIsCenter)
            {
                // The drag length applies to the inradius, R * cos(180°/n).
                var cs = System.Math.Cos(Angle.ToRadian(180.0 / (double)primitive.ShapeOfLower.Corners));
                var dist1 = arg.Value;
                var dif = Calc.GetAboveMinimumValue(false, Radius * cs, dist1);
                // The clamped inradius is stored first and then divided by cos, so the radius ends
                // up as a circumradius. Both steps are needed.
                primitive.ShapeOfLower.Radius = dif;
                var prm = this.primitive;
                prm.ShapeOfLower.Radius = prm.ShapeOfLower.Radius / cs;
            }
            else if (arg.Name.StartsWith("PassCenterPoint"))
            {
                var index = StringConvert.GetParameterParenthesisToInt(arg.Name, 0);
                var per = this.get_PassCenterPoint(index) - primitive.ShapeOfLower.Center;
                var vec = per.UnitVector();
                var cs = System.Math.Cos(Angle.ToRadian(180.0 / (double)Corners));
                // An odd polygon has a vertex opposite the dragged edge; the radius change is
                // divided by 1 + cos and the center moves by the full radius change.
                if (Corners % 2 == 1)
                {
                    var radiusDif = (arg.Value / (cs + 1));
                    var dif = Calc.GetAboveMinimumValue(false, Radius, radiusDif);
                    var vt0 = vec * (Radius - dif);
                    primitive.ShapeOfLower.Center -= vt0;
                    primitive.ShapeOfLower.Radius = dif;
                }
                else
                {
                    // An even polygon has a parallel opposite edge. The center moves value/2 along
                    // the edge direction and the inradius is clamped from half the drag, so the
                    // opposite edge can stay fixed.
                    var height = (arg.Value * 0.5);
                    var dif = Calc.GetAboveMinimumValue(false, Radius * cs, height);
                    var vt0 = vec * (arg.Value / 2);
                    primitive.ShapeOfLower.Center += vt0;
                    primitive.ShapeOfLower.Radius = (dif / cs);
                }
            }
            else if (arg.Name == "CenterPointOfUpper" || arg.Name == "CenterPointOfLower")
            {
                if (!arg.basePointIsCenter)
                {
                    var cdif = arg.Value;
                    // The drag adds to the depth. For example, Depth 10 and a drag of -14 give -4,
                    // which means the face was pulled past the opposite one.
                    dist = Depth + cdif;
                    if (dist >= 0)
                    {
                        // Not crossed: depth is at least 0.01. Dragging the lower face shifts its
                        // center so the upper face stays.
                        dist = System.Math.Max(dist, 0.01);
                        if (arg.Name == "CenterPointOfLower")
                        {
                            var vec = Normal * (Depth - (dist));
                            primitive.ShapeOfLower.Center += vec;
                        }
                    }
                    else
                    {
                        // Crossed: the prism flips to the other side. In the example, depth
                        // becomes 4. For the upper face the lower center moves 4 against Normal,
                        // so the new upper face lies at the old lower position.
                        dist = System.Math.Max(System.Math.Abs(dist), 0.01);
                        if (arg.Name == "CenterPointOfLower")
                        {
                            var vec = Normal * Depth;
                            primitive.ShapeOfLower.Center += vec;
                        }
                        else if (arg.Name == "CenterPointOfUpper")
                        {
                            var vec = Normal * dist;
                            primitive.ShapeOfLower.Center -= vec;
                        }
                    }
                    primitive.Depth = dist;
                }
                else
                {
                    // About the center, the drag counts for both faces, so depth changes by twice
                    // the value and the lower center moves half the change to keep the midpoint
                    // fixed.
                    var dif = arg.Value * 2;
                    var height = Calc.GetAboveMinimumValue(false, Depth, dif);
                    var vec = Normal * ((Depth - (height)) * 0.5);
                    primitive.ShapeOfLower.Center += vec;
                    primitive.Depth = height;
                }
            }
        }
        #endregion
        #region IPrimitiveHL_Flags Members
        /// <summary>
        /// Pass-through to the primitive's flags, with the usual no-op check and Backup.
        /// </summary>
        public virtual ushort PrimitiveHL_Flags
        {
            get
            {
                return this.primitive.HL_Flags;
            }
            set
            {
                if (this.PrimitiveHL_Flags != value)
                {
                    this.Backup();
                    this.primitive.HL_Flags = value;
                }
            }
        }
        #endregion
        #region IShadingAlphaType Member
        /// <summary>
        /// Pass-through to the primitive's alpha type, with Backup only on a real change.
        /// </summary>
        public virtual ShadingSettings.AlphaTypes ShadingAlphaType
        {
            get
            {
                return this.primitive.ShadingAlphaType;
            }
            set
            {
                if (this.primitive.ShadingAlphaType != value)
                {
                    this.Backup();
                    this.primitive.ShadingAlphaType = value;
                }
            }
        }
        #endregion

        #region IStretch Member
        /// <summary>
        /// Collects upper and lower vertices in index order and asks the selection range which ones
        /// lie inside. It backs up and stretches only when GetStretchType finds a whole face or at
        /// least one fully selected side edge.
        /// </summary>
        public virtual void Stretch(StretchArg arg)
        {
            var arruppers = GetRegularPrismEdgePoints(true);
            var arrlwoers = GetRegularPrismEdgePoints(false);
            var flug1 = arg.SelectRange.GetIndexOfInsideEdgePoints(arruppers);
            var flug2 = arg.SelectRange.GetIndexOfInsideEdgePoints(arrlwoers);
            var coll1 = GetStretchType(flug1, flug2);
            if (coll1.Count > 0)
            {
                this.Backup();
                this.RegularPrismStretch(arg, coll1);
            }
        }
        #endregion

    }
}
