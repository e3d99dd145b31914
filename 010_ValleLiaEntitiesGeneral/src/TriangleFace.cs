/*
 * Wraps one triangle primitive (three corner points with a normal and a vector) as an editable
 * drawing entity, and keeps all of its geometry and style in the private primitive field. Property
 * setters and the edit operations (move, rotate, scale, reverse, stretch, point modification,
 * measured move) call Backup() before they write to the primitive, so the earlier state is saved
 * before each change. GetParameter and SetParameter map string names onto the same properties, and
 * the property-ID methods list and classify those names for an editor. Drawing, hidden-line,
 * shading, search-point and tracker output are all built from the primitive. Some of them work on
 * a clone so that display-only colour changes never reach the stored shape.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Runtime.CompilerServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// General.TriangleFace.TriangleFace
    /// </summary>
    [Serializable]
    public class TriangleFace : CommonEntity,
        IMove, IRotate, IScale, IReverse,
        ICreatePrimitiveList, IMeasure, IModifyPoint, IDeleteRange,
        IPrimitiveHL_Flags, IShadingAlphaType,
        IStretch
    {
        /// <summary>
        /// Single owner of the entity's geometry and style. Clone creates a fresh instance and Copy
        /// overwrites this field's contents from the source, so two entities never share one
        /// primitive through these methods.
        /// </summary>
        private ValleLia.Primitives.TriangleFace primitive = new ValleLia.Primitives.TriangleFace();

        /// <summary>
        /// Constructor
        /// </summary>
        public TriangleFace()
            : base()
        {
        }

        /// <summary>
        /// Normal(Normal Vector)
        /// </summary>
        public Math.Point Normal
        {
            get
            {
                // The normal is stored on the shape, not computed here, so the setter below writes
                // it directly without moving any corner.
                return primitive.Shape.Normal;
            }
            set
            {
                // Comparing first means that assigning the current value records no backup and
                // makes no write. The other setters that follow the same compare-then-Backup
                // pattern behave the same way.
                if (Normal != value)
                {
                    // Backup must run before the write so that the saved state is the one from
                    // before the change.
                    Backup();
                    primitive.Shape.Normal = value;
                }
            }
        }

        /// <summary>
        /// Vector(Vector from Point0 to Point1)
        /// </summary>
        public Math.Point Vector
        {
            get
            {
                return primitive.Shape.Vector;
            }
            set
            {
                if (Vector != value)
                {
                    Backup();
                    primitive.Shape.Vector = value;
                }
            }
        }

        /// <summary>
        /// YVector
        /// </summary>
        public Math.Point YVector
        {
            get
            {
                // Read-only and derived by the shape. Nothing in this class assigns it, and
                // SetParameter has no branch for it.
                Math.Point v = primitive.Shape.YVector;
                return v;
            }
        }

        /// <summary>
        /// PenColor
        /// </summary>
        public override Int16 PenColor
        {
            get
            {
                return primitive.PenColor;
            }
            set
            {
                // Reading through the PenColor getter compares against the primitive's current
                // value. Both paths read the same field.
                if (PenColor != value)
                {
                    Backup();
                    primitive.PenColor = value;
                }
            }
        }

        /// <summary>
        /// PenWidth
        /// </summary>
        public override Int16 PenWidth
        {
            get
            {
                return primitive.PenWidth;
            }
            set
            {
                if (PenWidth != value)
                {
                    // Width is passed through unchecked; no range is enforced here.
                    Backup();
                    primitive.PenWidth = value;
                }
            }
        }

        /// <summary>
        /// PenPattern
        /// </summary>
        public override Int16 PenPattern
        {
            get
            {
                return primitive.PenPattern;
            }
            set
            {
                if (PenPattern != value)
                {
                    Backup();
                    primitive.PenPattern = value;
                }
            }
        }

        /// <summary>
        /// HatchStyle
        /// </summary>
        /// <remarks>
        /// 0  : 無し。
        /// 1～: ハッチングID。
        /// </remarks>
        public override Int16 HatchStyle
        {
            get
            {
                return primitive.HatchStyle;
            }
            set
			{
                if (HatchStyle != value)
                {
                    Backup();
                    primitive.HatchStyle = value;
                    // A new style also resets the pitch to that style's default from HatchStyles,
                    // so any pitch set individually through HatchPitch is discarded.
                    primitive.HatchPitch = ValleLia.Application.HatchStyles.GetHatchPitch(primitive.HatchStyle);
                }
            }
        }

        /// <summary>
        /// HatchStyleType(0～7）
        /// </summary>
        public override Int16 HatchStyleType
        {
            get
            {
                // The type is not stored. It is looked up from the style ID each time, so it
                // changes whenever HatchStyle or HatchPitch rewrites the style ID.
                Int16 hh = ValleLia.Application.HatchStyles.GetHatchStyleType(primitive.HatchStyle);
                return hh;
            }
            set
            {
                // Type and pitch are combined into the nearest style ID. HatchPitch is read
                // through its getter, which falls back to the current style's default pitch when
                // the stored pitch is below 0.1.
                Int16 hi = ValleLia.Application.HatchStyles.GetNearID(value, HatchPitch);

                // Compared on the resolved ID, so a type that maps back to the current style
                // records no backup.
                if (primitive.HatchStyle != hi)
                {
                    Backup();
                    primitive.HatchStyle = hi;

                    Int16 hid = primitive.HatchStyle;
                    // Following the remarks on HatchStyle, an ID of 0 means no hatching, so only
                    // positive IDs get a pitch filled in.
                    Boolean use = (hid > 0);
                    // A stored pitch below 0.1 counts as unset. It is replaced with the new
                    // style's default so that later reads return an explicit value.
                    if (use && primitive.HatchPitch < 0.1f)
                    {
                        Single pitch = ValleLia.Application.HatchStyles.GetHatchPitch(hid);
                        primitive.HatchPitch = pitch;
                    }
                }
            }
        }

        /// <summary>
        /// HatchPitch
        /// </summary>
        public override Single HatchPitch
        {
            get
            {
                Single spitch = primitive.HatchPitch;
                // Same 0.1 threshold as the setters: below it, the style's default pitch is
                // reported instead of the stored one.
                if (spitch < 0.1f)
                {
                    spitch = ValleLia.Application.HatchStyles.GetHatchPitch(primitive.HatchStyle);
                }
                return spitch;
            }
            set
            {
                if (primitive.HatchPitch != value)
                {
                    // Values below 0.1 are ignored without a backup, so the stored pitch is only
                    // ever set to 0.1 or more here.
                    if (0.1f <= value)
                    {
                        Backup();
                        // The pitch is stored first, and then the style is re-resolved.
                        // HatchStyleType is evaluated from the old style ID before the assignment,
                        // and HatchPitch now returns the new pitch. The stored pitch is kept even
                        // if the nearest ID has a different default.
                        primitive.HatchPitch = value;	// 個別設定
                        primitive.HatchStyle = ValleLia.Application.HatchStyles.GetNearID(HatchStyleType, HatchPitch);
                    }
                }
            }
        }

        /// <summary>
        /// HatchWidth(0～8）
        /// </summary>
        public override Int16 HatchWidth
        {
            get
            {
                Int16 h = primitive.HatchWidth;
                // A stored width of 0 is reported as 1, so callers never see 0.
                if (h == 0)
                {
                    h = 1;
                }
                return h;
            }
            set
            {
                if (primitive.HatchWidth != value)
                {
                    // A width of 0 is rejected, so this setter never stores 0. A 0 can only come
                    // from elsewhere, for example from reading or copying, and the getter then
                    // maps it to 1.
                    if (value != 0)
                    {
                        Backup();
                        primitive.HatchWidth = value;
                    }
                }
            }
        }

        /// <summary>
        /// Paint
        /// </summary>
        public override PaintFlags Paint
        {
            get
            {
                // Paint is a PaintFlags value. CreateDrawEntity checks it against
                // PaintFlags.Original when drawings are being compared.
                return primitive.Paint;
            }
            set
            {
                if (Paint != value)
                {
                    Backup();
                    primitive.Paint = value;
                }
            }
        }

        /// <summary>
        /// CGColor
        /// </summary>
        public override UInt32 CGColor
        {
            get
            {
                return primitive.CGColor;
            }
            set
            {
                // Compared against the primitive field directly. CreateShadingEntity overrides
                // this colour only on a clone in check mode.
                if (primitive.CGColor != value)
                {
                    Backup();
                    primitive.CGColor = value;
                }
            }
        }

        /// <summary>
        /// UsedBaseFloor
        /// </summary>
        public override Boolean UsedBaseFloor
        {
            get
            {
                // No setter. The value simply mirrors IsModel.
                return IsModel;
            }
        }

        /// <summary>
        /// HideLine0
        /// </summary>
        public Boolean HideLine0
        {
            get
            {
                return primitive.HideLine0;
            }
            set
            {
                // The three HideLine flags correspond to the three sides and are independent of
                // each other.
                if (HideLine0 != value)
                {
                    Backup();
                    primitive.HideLine0 = value;
                }
            }
        }

        /// <summary>
        /// HideLine1
        /// </summary>
        public Boolean HideLine1
        {
            get
            {
                return primitive.HideLine1;
            }
            set
            {
                if (HideLine1 != value)
                {
                    Backup();
                    primitive.HideLine1 = value;
                }
            }
        }

        /// <summary>
        /// HideLine2
        /// </summary>
        public Boolean HideLine2
        {
            get
            {
                return primitive.HideLine2;
            }
            set
            {
                if (HideLine2 != value)
                {
                    Backup();
                    primitive.HideLine2 = value;
                }
            }
        }

        /// <summary>
        /// Length0
        /// </summary>
        public Double Length0
        {
            get
            {
                // Side 0 runs from corner 0 to corner 1, as the setter below uses it.
                Double n = primitive.Length0;
                return n;
            }
            set
            {
                Math.Point vv = new Math.Point();

                // Half the length change is applied to each end, pushing corners 0 and 1 apart (or
                // together when shrinking) along the side so its midpoint stays fixed. Example:
                // corners (0,0) and (4,0) with length 4 set to 6 gives n = 1 and vv = (1,0), so
                // the corners become (-1,0) and (5,0), still centred on (2,0).
                Double n = (value - primitive.Length0) * 0.5;
                Math.Point p1 = primitive.Shape.get_Edge(0);
                Math.Point v = primitive.Shape.get_Edge(1) - p1;
                vv = v.UnitVector() * n;	// 移動ベクトル

                // There is no same-value check, so every assignment records a backup. Moving
                // corners 0 and 1 also changes the lengths of sides 1 and 2.
                Backup();
                Math.Point p0 = primitive.Shape.get_Edge(0) - vv;
                primitive.Shape.SetPoint(0, p0);
                // Corner 1 is read after corner 0 has been written, which is harmless because only
                // corner 0 changed.
                Math.Point p2 = primitive.Shape.get_Edge(1) + vv;
                primitive.Shape.SetPoint(1, p2);
            }
        }

        /// <summary>
        /// Length1
        /// </summary>
        public Double Length1
        {
            get
            {
                Double n = primitive.Length1;
                return n;
            }
            set
            {
                Math.Point vv = new Math.Point();

                // Same half-difference rule as Length0, applied to side 1 from corner 1 to corner
                // 2. Corner 1 moves back along the side and corner 2 moves forward.
                Double n = (value - primitive.Length1) * 0.5;
                Math.Point p0 = primitive.Shape.get_Edge(1);
                Math.Point v = primitive.Shape.get_Edge(2) - p0;
                vv = v.UnitVector() * n;	// 移動ベクトル

                Backup();
                Math.Point p1 = primitive.Shape.get_Edge(1) - vv;
                primitive.Shape.SetPoint(1, p1);
                Math.Point p2 = primitive.Shape.get_Edge(2) + vv;
                primitive.Shape.SetPoint(2, p2);
            }
        }

        /// <summary>
        /// Length2
        /// </summary>
        public Double Length2
        {
            get
            {
                Double n = primitive.Length2;
                return n;
            }
            set
            {
                Math.Point vv = new Math.Point();

                // Side 2 closes the triangle from corner 2 back to corner 0, so here corner 2
                // moves backwards and corner 0 forwards along that direction. Example: corner 2 at
                // (0,3), corner 0 at (0,0), length 3 set to 5 moves corner 2 to (0,4) and corner 0
                // to (0,-1).
                Double n = (value - primitive.Length2) * 0.5;
                Math.Point p2 = primitive.Shape.get_Edge(2);
                Math.Point v = primitive.Shape.get_Edge(0) - p2;
                vv = v.UnitVector() * n;	// 移動ベクトル

                Backup();
                Math.Point p0 = primitive.Shape.get_Edge(2) - vv;
                primitive.Shape.SetPoint(2, p0);
                Math.Point p1 = primitive.Shape.get_Edge(0) + vv;
                primitive.Shape.SetPoint(0, p1);
            }
        }

        /// <summary>
        /// BasePoint
        /// </summary>
        public override Math.Point BasePoint
        {
            get
            {
                // This property is the shape's own base point. The parameter named BasePoint in
                // GetParameter and SetParameter uses CenterPoint instead.
                return primitive.Shape.BasePoint;
            }
            set
            {
                if (BasePoint != value)
                {
                    Backup();
                    primitive.Shape.BasePoint = value;
                }
            }
        }

        /// <summary>
        /// CenterPoint
        /// </summary>
        public Math.Point CenterPoint
        {
            get
            {
                Math.Point p0 = primitive.Shape.get_Edge(0);
                Math.Point p1 = primitive.Shape.get_Edge(1);
                Math.Point p2 = primitive.Shape.get_Edge(2);
                // The centroid is the mean of the three corners. Example: (0,0), (3,0) and (0,3)
                // give (1,1).
                Math.Point v = (p0 + p1 + p2) / 3.0;
                return v;
            }
            set
            {
                // The setter never changes the shape. It translates the whole primitive by the
                // difference between the requested and current centroid, so every corner moves by
                // the same vector.
                if (CenterPoint != value)
                {
                    Backup();
                    Math.Point c0 = CenterPoint;
                    Math.Point v = value - c0;
                    primitive.Move(v);
                }
            }
        }

        /// <summary>
        /// Point for index＜3
        /// </summary>
        [SpecialName]
        public Math.Point get_PassPoint(Int32 index)
        {
            // The index goes straight to get_Edge. Callers in this class pass 0 to 2, or an index
            // parsed from a parameter name.
            Math.Point p = primitive.Shape.get_Edge(index);
            return p;
        }

        /// <summary>
        /// Middle point of edge for index＜3
        /// </summary>
        [SpecialName]
        public Math.Point get_PassCenterPoint(Int32 index)
        {
            // Takes the midpoint of side index, as a line from get_EdgeLine. Search points use
            // this for snapping to side centres.
            Math.Line line = primitive.Shape.get_EdgeLine(index);
            Math.Point p = line.Middle;
            return p;
        }

        /// <summary>
        /// Point on edge for index＜3
        /// </summary>
        [IndexerName("OnLinePoint")]
        public Math.Point this[Int32 index, Double interpolater]
        {
            get
            {
                // Interpolates along side index using Line.Lerp. GetParameter's OnLine branch
                // reaches this with an index and a value parsed from the name.
                Math.Line line = primitive.Shape.get_EdgeLine(index);
                Math.Point p = line.Lerp(interpolater);
                return p;
            }
        }

        /// <summary>
        /// 三角面の辺の位置を取得します。
        /// </summary>
        /// <returns>辺の位置。</returns>
        private PointArray GetTriangleFaceEdgePoints()
        {
            // Corners are added in index order, so position i of the array is corner i. Stretch
            // relies on this when it maps the selection flags back to corners.
            PointArray edgePoints = new PointArray();
            for (Int32 n = 0; n <= 2; ++n)
            {
                Math.Point p = get_PassPoint(n);
                edgePoints.Add(p);
            }
            return edgePoints;
        }

        /// <summary>
        /// 伸縮区分を取得します。
        /// </summary>
        /// <param name="CornerFlag">指定範囲内に含まれる頂点の情報。</param>
        /// <returns>伸縮区分。</returns> 
        private Int32Collection GetStretchType(bool[] CornerFlag)
        {
            // Turns the per-corner selection flags into a list of corner indices. Example: {true,
            // false, true} gives [0, 2]. A flag array shorter than 3 gives an empty list, and
            // Stretch then does nothing.
            Int32Collection stretchTypes = new Int32Collection();
            if (CornerFlag.Length >= 3)
            {
                if (CornerFlag[0]) stretchTypes.Add(0);
                if (CornerFlag[1]) stretchTypes.Add(1);
                if (CornerFlag[2]) stretchTypes.Add(2);
            }
            return stretchTypes;
        }

        /// <summary>
        /// 三角面を伸縮します。
        /// </summary>
        /// <param name="arg">伸縮引数。</param>
        /// <param name="stretchTypes">伸縮判定結果。</param>
        private void TriangleFaceStretch(StretchArg arg, Int32Collection stretchTypes)
        {
            // Works on a copy of the corners so that all selected corners can be moved before
            // anything is written back.
            PointArray p = new PointArray();
            for (Int32 n = 0; n <= 2; ++n)
            {
                Math.Point p1 = primitive.Shape.get_Edge(n);
                p.Add(p1);
            }

            // Each selected corner moves by the same MoveVector. With all three selected, the
            // triangle is simply translated; with one or two selected, it is distorted.
            if (stretchTypes.Contains(0))
            {
                Math.Point p1 = primitive.Shape.get_Edge(0) + arg.MoveVector;
                p[0] = p1;
            }
            if (stretchTypes.Contains(1))
            {
                Math.Point p2 = primitive.Shape.get_Edge(1) + arg.MoveVector;
                p[1] = p2;
            }
            if (stretchTypes.Contains(2))
            {
                Math.Point p3 = primitive.Shape.get_Edge(2) + arg.MoveVector;
                p[2] = p3;
            }

            // 長さをチェックして好ましくなかったら削除する
            Double l0 = p[0].Distance(p[1]);
            Double l1 = p[1].Distance(p[2]);
            Double l2 = p[2].Distance(p[0]);
            // If any side would end up shorter than 0.01, the entity is deleted instead of
            // updated. Example: corners (0,0), (1,0) and (0,1) with only corner 1 moved by (-1,0)
            // give side 0 a length of 0, so Delete() is called.
            if (l0 < 0.01 || l1 < 0.01 || l2 < 0.01)
            {
                Delete();   // 寸詰まり
            }
            else
            {
                // All three corners are written in one call with the array form of SetPoint.
                primitive.Shape.SetPoint(p);
            }
        }

        // <summary>
        // Set three points
        // </summary>
        public void SetPoint(Math.Point vector, Math.Point normal, Math.Point point1, Math.Point point2, Math.Point point3)
        {
            // Records a backup and then hands all five values to the shape unchanged. Nothing here
            // checks that the normal and vector agree with the three points.
            Backup();
            primitive.Shape.SetPoint(vector, normal, point1, point2, point3);
        }

        /// <summary>
        /// General.TriangleFace.TriangleFace
        /// </summary>
        public override String EntityType
        {
            get
            {
                // Fixed type name, matching the class summary.
                return "General.TriangleFace.TriangleFace";
            }
        }

        // <summary>
        // Clone
        // </summary>
        public override DbEntity Clone()
        {
            // A fresh entity is filled through Copy, so Clone copies whatever Copy copies: the
            // base state plus the primitive.
            TriangleFace cloneEntity = new TriangleFace();
            cloneEntity.Copy(this);
            return cloneEntity;
        }

        // <summary>
        // Copy
        // </summary>
        public override void Copy(DbEntity sourceEntity)
        {
            // The base state is always copied. The primitive is copied only when the source is
            // also a TriangleFace; any other source leaves this entity's geometry as it was.
            base.Copy(sourceEntity);
            TriangleFace copySourceEntity = sourceEntity as TriangleFace;
            if (copySourceEntity != null)
            {
                primitive.Copy(copySourceEntity.primitive);
            }
        }

        // <summary>
        // Read item from stream
        // </summary>
        public override void Read(DictionaryReader reader)
        {
            String baseFloorName = null;
            // The base floor name is stored under its own key, BaseFloorName, next to the base and
            // primitive data. Write stores the same key.
            reader.ReadString("BaseFloorName", ref baseFloorName);
            this.baseFloor = baseFloorName;
            base.Read(reader);
            // The primitive reads and writes with the same empty key prefix, so the keys written
            // by Write are the ones read here.
            primitive.Read(reader, "");
        }

        // <summary>
        // Write item to stream
        // </summary>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            primitive.Write(writer, "");
            writer.WriteString("BaseFloorName", this.baseFloor);
        }

        // <summary>
        // Get parameter
        // </summary>
        public override Boolean GetParameter(String name, ref String value)
        {
            // Base-class parameters are checked first, so a name handled there never reaches the
            // branches below.
            if (base.GetParameter(name, ref value))
            {
                return true;
            }
            else
            {
                // Branches compare the name returned by GetParameterName, while indexed names are
                // parsed from the full name. For the PassPoint, PassCenterPoint and OnLine
                // branches, the index comes from GetParameterParenthesisToInt, and for OnLine the
                // position comes from GetParameterBracketToDouble.
                String pName = StringConvert.GetParameterName(name);
                if (pName == "Normal")
                {
                    Math.Point n = Normal;
                    value = n.ToString();
                }
                else if (pName == "Vector")
                {
                    Math.Point v = Vector;
                    value = v.ToString();
                }
                else if (pName == "YVector")
                {
                    Math.Point yvector = YVector;
                    value = yvector.ToString();
                }
                else if (pName == "PenColor")
                {
                    Int16 penColor = PenColor;
                    value = penColor.ToString();
                }
                else if (pName == "PenWidth")
                {
                    Int16 penWidth = PenWidth;
                    value = penWidth.ToString();
                }
                else if (pName == "PenPattern")
                {
                    Int16 penPattern = PenPattern;
                    value = penPattern.ToString();
                }
                else if (pName == "HatchStyleType")
                {
                    Int16 hatchStyleType = HatchStyleType;
                    value = hatchStyleType.ToString();
                }
                else if (pName == "HatchPitch")
                {
                    Single hatchPitch = HatchPitch;
                    value = hatchPitch.ToString();
                }
                else if (pName == "HatchWidth")
                {
                    Int16 hatchWidth = HatchWidth;
                    value = hatchWidth.ToString();
                }
                else if (pName == "Paint")
                {
                    // Converting to Int32 and back leaves the same enum value, so value ends up
                    // holding the PaintFlags name.
                    Int32 paint = (Int32)Paint;
                    value = ((PaintFlags)paint).ToString();
                }
                else if (pName == "CGColor")
                {
                    UInt32 cGColor = CGColor;
                    value = cGColor.ToString();
                }
                else if (pName == "Length0")
                {
                    Double length0 = Length0;
                    value = length0.ToString();
                }
                else if (pName == "Length1")
                {
                    Double length1 = Length1;
                    value = length1.ToString();
                }
                else if (pName == "Length2")
                {
                    Double length2 = Length2;
                    value = length2.ToString();
                }
                else if (pName == "HideLine0")
                {
                    Boolean hideLine0 = HideLine0;
                    value = hideLine0.ToString();
                }
                else if (pName == "HideLine1")
                {
                    Boolean hideLine1 = HideLine1;
                    value = hideLine1.ToString();
                }
                else if (pName == "HideLine2")
                {
                    Boolean hideLine2 = HideLine2;
                    value = hideLine2.ToString();
                }
                else if (pName == "BasePoint")
                {
                    // BasePoint reports the centroid, not the BasePoint property, which matches
                    // SetParameter moving the centroid.
                    Math.Point basePoint = CenterPoint;
                    value = basePoint.ToString();
                }
                else if (pName == "PassPoint")
                {
                    Int32 index = StringConvert.GetParameterParenthesisToInt(name, 0);
                    Math.Point p = get_PassPoint(index);
                    value = p.ToString();
                }
                else if (pName == "PassCenterPoint")
                {
                    Int32 index = StringConvert.GetParameterParenthesisToInt(name, 0);
                    Math.Point p = get_PassCenterPoint(index);
                    value = p.ToString();
                }
                else if (pName == "OnLine")
                {
                    Int32 index = StringConvert.GetParameterParenthesisToInt(name, 0);
                    Double distance = StringConvert.GetParameterBracketToDouble(name, 0);
                    Math.Point p = this[index, distance];
                    value = p.ToString();
                }
                else
                {
                    // Unknown names return false and leave value as passed in.
                    return false;
                }
                return true;
            }
        }

        // <summary>
        // Set parameter
        // </summary>
        public override Boolean SetParameter(String name, String value)
        {
            if (base.SetParameter(name, value))
            {
                return true;
            }
            else
            {
                // Unlike GetParameter, names are compared exactly as given, with no
                // GetParameterName step. Vector, YVector and the indexed point names have no
                // branch here, so they cannot be set this way.
                if (name == "Normal")
                {
                    Math.Point normal = Math.Point.Parse(value);
                    // Normal can be set here even though GetPropertyState reports Geometry.Normal
                    // as read-only.
                    Normal = normal;
                }
                else if (name == "PenColor")
                {
                    Int16 penColor = StringConvert.ToInt16(value);
                    PenColor = penColor;
                }
                else if (name == "PenWidth")
                {
                    Int16 penWidth = StringConvert.ToInt16(value);
                    PenWidth = penWidth;
                }
                else if (name == "PenPattern")
                {
                    Int16 penPattern = StringConvert.ToInt16(value);
                    PenPattern = penPattern;
                }
                else if (name == "HatchStyleType")
                {
                    Int16 hatchStyleType = StringConvert.ToInt16(value);
                    // This goes through the HatchStyleType setter, so the value is resolved to the
                    // nearest style ID rather than being stored as given.
                    HatchStyleType = hatchStyleType;
                }
                else if (name == "HatchPitch")
                {
                    Single hatchPitch = StringConvert.ToSingle(value);
                    // Pitches below 0.1 are dropped by the HatchPitch setter, yet this branch
                    // still returns true.
                    HatchPitch = hatchPitch;
                }
                else if (name == "HatchWidth")
                {
                    Int16 hatchWidth = StringConvert.ToInt16(value);
                    HatchWidth = hatchWidth;
                }
                else if (name == "Paint")
                {
                    PaintFlags paint = StringConvert.ToEnum<PaintFlags>(value);
                    Paint = paint;
                }
                else if (name == "CGColor")
                {
                    UInt32 cGColor = StringConvert.ToUInt32(value);
                    CGColor = cGColor;
                }
                else if (name == "Length0")
                {
                    Double length0 = StringConvert.ToDouble(value);
                    // Each length branch resizes its side around the side's midpoint through the
                    // Length setters.
                    Length0 = length0;
                }
                else if (name == "Length1")
                {
                    Double length1 = StringConvert.ToDouble(value);
                    Length1 = length1;
                }
                else if (name == "Length2")
                {
                    Double length2 = StringConvert.ToDouble(value);
                    Length2 = length2;
                }
                else if (name == "HideLine0")
                {
                    Boolean hideLine0 = StringConvert.ToBoolean(value);
                    HideLine0 = hideLine0;
                }
                else if (name == "HideLine1")
                {
                    Boolean hideLine1 = StringConvert.ToBoolean(value);
                    HideLine1 = hideLine1;
                }
                else if (name == "HideLine2")
                {
                    Boolean hideLine2 = StringConvert.ToBoolean(value);
                    HideLine2 = hideLine2;
                }
                else if (name == "BasePoint")
                {
                    Math.Point basePoint = Math.Point.Parse(value);
                    // Parsing into CenterPoint translates the whole triangle so that its centroid
                    // lands on the given point.
                    CenterPoint = basePoint;
                }
                else
                {
                    return false;
                }
                return true;
            }
        }

        // <summary>
        // Check parameter
        // </summary>
        public override Boolean CheckParameters(StringCollection errs)
        {
            // No checks are made: errs is left untouched and the result is always true.
            return true;
        }

        // <summary>
        // Get parameter name of parameter-link
        // </summary>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            // The base list is extended in place. Geometry.Normal and Geometry.Vector are left out
            // here, although GetPropertyIDs lists them.
            StringCollection names = base.GetParameterNamesOfParameterLink();
            names.Add("Design.PenColor");
            names.Add("Design.PenWidth");
            names.Add("Design.PenPattern");
            names.Add("Design.HatchStyleType");
            names.Add("Design.HatchPitch");
            names.Add("Design.HatchWidth");
            names.Add("Design.Paint");
            names.Add("Design.CGColor");
            names.Add("Shape.Length0");
            names.Add("Shape.Length1");
            names.Add("Shape.Length2");
            names.Add("Display.HideLine0");
            names.Add("Display.HideLine1");
            names.Add("Display.HideLine2");
            names.Add("Geometry.BasePoint");
            return names;
        }


        // <summary>
        // Get property
        // </summary>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // Same names as the parameter-link list, plus the two geometry vectors, which
            // GetPropertyState marks read-only.
            StringCollection names = base.GetPropertyIDs(arg);
            names.Add("Design.PenColor");
            names.Add("Design.PenWidth");
            names.Add("Design.PenPattern");
            names.Add("Design.HatchStyleType");
            names.Add("Design.HatchPitch");
            names.Add("Design.HatchWidth");
            names.Add("Design.Paint");
            names.Add("Design.CGColor");
            names.Add("Shape.Length0");
            names.Add("Shape.Length1");
            names.Add("Shape.Length2");
            names.Add("Display.HideLine0");
            names.Add("Display.HideLine1");
            names.Add("Display.HideLine2");
            names.Add("Geometry.BasePoint");
            names.Add("Geometry.Normal");
            names.Add("Geometry.Vector");
            return names;
        }


        // <summary>
        // Get property state
        // </summary>
        public override PropertyState GetPropertyState(String propertyID)
        {
            PropertyState state = base.GetPropertyState(propertyID);
            // Only IDs the base class leaves at None are classified here. Unknown IDs stay None.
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
                    // Pitch and width are editable only while hatching is in use, meaning the type
                    // is above 0. Otherwise they are shown read-only.
                    state = (HatchStyleType > 0) ? PropertyState.Normal : PropertyState.ReadOnly;
                }
                else if (propertyID == "Design.HatchWidth")
                {
                    state = (HatchStyleType > 0) ? PropertyState.Normal : PropertyState.ReadOnly;
                }
                else if (propertyID == "Design.Paint")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Design.CGColor")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Shape.Length0")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Shape.Length1")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Shape.Length2")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Display.HideLine0")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Display.HideLine1")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Display.HideLine2")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Geometry.BasePoint")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Geometry.Normal")
                {
                    state = PropertyState.ReadOnly;
                }
                else if (propertyID == "Geometry.Vector")
                {
                    state = PropertyState.ReadOnly;
                }
            }
            return state;
        }

        // <summary>
        // Get draw range
        // </summary>
        public override RectangleF GetDrawRange(IDrawingSurface drawingSurface)
        {
            // Range and bounding box both come from the primitive unchanged.
            RectangleF range = primitive.GetDrawRange(drawingSurface);
            return range;
        }

        // <summary>
        // Create DrawEntity
        // </summary>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            DrawEntity drawEntity = CreateBasicDrawEntity(drawingSurface);
            // When the base creates no draw entity, nothing is drawn and null is passed on.
            if (drawEntity == null) return null;

            // Drawing compare
            ValleLia.Primitives.Primitive primitive = this.primitive;
            Boolean isDrawingCompareBackup = false;
            // When drawings are being compared and Paint is PaintFlags.Original, a clone is drawn
            // with Paint set to Reset.
            if (DrawingsComparison && primitive.Paint == PaintFlags.Original)
            {
                isDrawingCompareBackup = true;
                primitive = primitive.Clone();
                primitive.Paint = PaintFlags.Reset;
            }

            // Check flag
            if (CheckMode)
            {
                // In check mode, a clone made for the comparison is reused and otherwise one is
                // made now. The check colour goes only onto that copy.
                if (!isDrawingCompareBackup) primitive = primitive.Clone();
                Color color = GetDisplayCheckColor();
                primitive.SetPenColor(color);
            }

            primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
            return drawEntity;
        }

        // <summary>
        // Create SearchPoints
        // </summary>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            SearchPoints searchPoints = new SearchPoints();
            // Each corner gets a point entry and its side gets a midpoint entry. Example: three
            // passes yield six point entries, named by PrmName for index n.
            for (Int32 n = 0; n <= 2; ++n)
            {
                Math.Point p0 = get_PassPoint(n);
                searchPoints.AddPoint(PrmName.get_PassPoints(n), p0, drawingSurface);
                Math.Point p5 = get_PassCenterPoint(n);
                searchPoints.AddPoint(PrmName.get_PassCenterPoints(n), p5, drawingSurface);
            }
            // The three sides are then added as on-line search items, so snapping can land
            // anywhere along an edge.
            for (Int32 n = 0; n <= 2; ++n)
            {
                Math.Line line = primitive.Shape.get_EdgeLine(n);
                searchPoints.AddOnLine(PrmName.get_OnLines(n), line, drawingSurface);
            }
            return searchPoints;
        }

        // <summary>
        // Create Trackers
        // </summary>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            Trackers trackers = new Trackers();
            for (Int32 n = 0; n <= 2; ++n)
            {
                // Old and new positions are both the current corner, so each modify tracker starts
                // with no offset.
                Math.Point p1 = get_PassPoint(n);
                Math.Point p0 = get_PassPoint(n);
                Tracker tracker = CreateModifyPointTracker(drawingSurface,
                    PrmName.get_PassPoints(n), p0, p1);
                trackers.Add(tracker);
            }
            {
                // One rotate tracker follows the three corner trackers, centred on the centroid,
                // with its angle taken from the normal and vector.
                Math.Point normal = Normal;
                Math.Point vector = Vector;
                Math.Point basePoint = CenterPoint;
                Tracker tracker = CreateRotateTracker(drawingSurface, basePoint,
                                GetRotateTrackerAngle(normal, vector, null));
                trackers.Add(tracker);
            }
            {
                // The move tracker is also placed on the centroid, so the entity offers five
                // trackers in total.
                Math.Point basePoint = CenterPoint;
                Tracker tracker = CreateMoveTracker(drawingSurface, basePoint);
                trackers.Add(tracker);
            }
            return trackers;
        }

        // <summary>
        // Create HiddenEntity
        // </summary>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, Single gap)
        {
            HiddenEntity hiddenEntity = CreateBasicHiddenEntity(drawingSurface, gap);
            // As with drawing, a null from the base stops here before the primitive adds its
            // hidden-line items.
            if (hiddenEntity == null) return null;
            primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
            return hiddenEntity;
        }

        // <summary>
        // Create ShadingEntity
        // </summary>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            ShadingEntity shadingEntity = CreateBasicShadingEntity(shadingDocument);
            if (shadingEntity == null) return null;

            // Check flag
            if (CheckMode)
            {
                // In check mode, the check colour is applied as the CG colour on a clone. The else
                // branch passes the stored primitive as it is.
                ValleLia.Primitives.Primitive primitive = this.primitive.Clone();
                Color color;
                color = GetDisplayCheckColor();
                primitive.SetCGColor(color);
                primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
            }
            else
            {
                primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
            }
            return shadingEntity;
        }

        // <summary>
        // Get bounding-box
        // </summary>
        public override Box GetBoundingBox()
        {
            // Delegates to the primitive, so the box covers the three corners as the primitive
            // defines it.
            Box box = primitive.GetBoundingBox();
            return box;
        }

        // <summary>
        // Intersects view
        // </summary>
        public override Boolean IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            // Each side is tested as a segment, in the order 0-1, 1-2 and 2-0. The first
            // intersecting side returns true.
            Math.Point p0 = primitive.Shape.get_Edge(0);
            Math.Point p1 = primitive.Shape.get_Edge(1);
            if (clipBox.Intersects(p0, p1))
            {
                return true;
            }
            Math.Point p2 = primitive.Shape.get_Edge(1);
            Math.Point p3 = primitive.Shape.get_Edge(2);
            if (clipBox.Intersects(p2, p3))
            {
                return true;
            }
            Math.Point p4 = primitive.Shape.get_Edge(2);
            Math.Point p5 = primitive.Shape.get_Edge(0);
            if (clipBox.Intersects(p4, p5))
            {
                return true;
            }
            // Reached only when none of the three sides intersects the clip box.
            return false;
        }

        // <summary>
        // Is this near the entity
        // </summary>
        public override Boolean IsNearShape(Entity entity)
        {
            TriangleFace entity2 = entity as TriangleFace;
            // Only another TriangleFace can count as near. Any other entity type returns false.
            if (entity2 == null) return false;

            ValleLia.Primitives.TriangleFace primitive1 = primitive;
            ValleLia.Primitives.TriangleFace primitive2 = entity2.primitive;
            // External entities are compared after shifting by their ExternalBasePoint. Clones are
            // moved, so both entities' stored primitives stay where they were.
            if (IsExternal)
            {
                primitive1 = (ValleLia.Primitives.TriangleFace)primitive1.Clone();
                Math.Point basePoint1 = base.ExternalBasePoint;
                primitive1.Move(basePoint1);
            }
            if (entity2.IsExternal)
            {
                primitive2 = (ValleLia.Primitives.TriangleFace)primitive2.Clone();
                Math.Point basePoint2 = entity2.ExternalBasePoint;
                primitive2.Move(basePoint2);
            }
            // The tolerance of 0.001 is passed to the primitive's IsNear, which makes the
            // comparison.
            if (primitive1.IsNear(primitive2, 0.001) == false)
            {
                return false;
            }
            return true;
        }

        // <summary>
        // Get interference normal
        // </summary>
        public override Math.Point GetInterferenceNormal()
        {
            // The interference normal and vector are the shape's stored normal and vector.
            return Normal;
        }

        // <summary>
        // Get interference vector
        // </summary>
        public override Math.Point GetInterferenceVector()
        {
            return Vector;
        }

        // <summary>
        // Move
        // </summary>
        public virtual void Move(MoveArg arg)
        {
            Backup();
            // Backup is taken before the translation, with no check for a zero vector.
            primitive.Move(arg.MoveVector);
        }

        // <summary>
        // Rotate
        // </summary>
        public virtual void Rotate(RotateArg arg)
        {
            Backup();
            // The base point is shifted to the origin, the rotation matrix is applied, and the
            // shape is shifted back, so the rotation pivots on arg.BasePoint rather than the
            // origin.
            Math.Point vector = -arg.BasePoint;
            primitive.Move(vector);
            primitive.Rotate(arg.RotateMatrix);
            primitive.Move(arg.BasePoint);
        }

        // <summary>
        // Scale
        // </summary>
        public virtual void Scale(ScaleArg arg)
        {
            Backup();
            // Scaling uses the same shift, apply, shift-back order. Example with a uniform factor
            // of 2 and base point (1,1): corner (2,1) becomes (1,0), then (2,0), then (3,1), so
            // the base point itself stays fixed.
            Math.Point vector = -arg.BasePoint;
            primitive.Move(vector);
            primitive.Scale(arg.Scale);
            primitive.Move(arg.BasePoint);
        }

        // <summary>
        // Reverse
        // </summary>
        public virtual void Reverse(ReverseArg arg)
        {
            Backup();
            // Mirroring is done about arg.BasePoint. Each axis flag is handed to the primitive's
            // Reverse between the two moves.
            Math.Point vector = -arg.BasePoint;
            primitive.Move(vector);
            primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            primitive.Move(arg.BasePoint);
        }

        // <summary>
        // Measure move
        // </summary>
        public virtual Boolean MeasureMove(MeasureArg arg)
        {
            // Only a pair of distinct names, both starting with PassPoint, is handled. Every other
            // combination returns false without a backup.
            if (arg.BasePointName != arg.MovePointName)
            {
                if (arg.BasePointName.StartsWith("PassPoint"))
                {
                    if (arg.MovePointName.StartsWith("PassPoint"))
                    {
                        Backup();
                        String s;

                        s = null;
                        // Both corners are fetched through GetParameter and parsed back from their
                        // string form. A name GetParameter does not recognise ends the method with
                        // false.
                        if (GetParameter(arg.BasePointName, ref s) == false) { return false; }
                        Math.Point point0 = Math.Point.Parse(s);

                        if (GetParameter(arg.MovePointName, ref s) == false) { return false; }
                        Math.Point point1 = Math.Point.Parse(s);

                        Math.Point point2 = new Math.Point();

                        Double distance = (point1 - point0).Length();
                        // With the two corners at the same spot, no point is changed, but the
                        // method still returns true.
                        if (!Calc.IsNearZero(distance))
                        {
                            // 対象点と基準点の間隔算出
                            distance = (1.0 - arg.AfterRate) * distance;	// 基準点から移動後の対象点までの距離
                            // After these two steps, point2 equals point0 + AfterRate × (point1 −
                            // point0). Example: point0 = (0,0), point1 = (10,0) and AfterRate 0.5
                            // give distance 5 and point2 = (5,0).
                            point2 = (point1 - point0).UnitVector() * distance;	// 基準点から移動後の対象点
                            point2 = point1 - point2;

                            // 移動後の対象点を算出
                            Math.Point etop = point1 + arg.Vector;
                            // Math.Line.Project receives point1, etop (point1 shifted by
                            // arg.Vector) and point2. Its result becomes the new position of the
                            // moved corner.
                            point1 = Math.Line.Project(point1, etop, point2);    // 2次元線の座標

                            // The corner index is parsed from the moving point's name, and only
                            // that corner is rewritten.
                            Int32 nn = StringConvert.GetParameterParenthesisToInt(arg.MovePointName, 0);
                            primitive.Shape.SetPoint(nn, point1);
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        // <summary>
        // Create Primitive list
        // </summary>
        public virtual PrimitiveList CreatePrimitiveList()
        {
            PrimitiveList primitives = new PrimitiveList();
            // The list holds a clone, so changes made to listed primitives do not reach this
            // entity.
            primitives.Add(primitive.Clone());
            return primitives;
        }

        // <summary>
        // Modify point
        // </summary>
        public virtual void ModifyPoint(ModifyPointArg arg)
        {
            // A backup is recorded on every call, including when the name is not a PassPoint name
            // and nothing changes.
            Backup();
            {
                Int32 n = StringConvert.GetParameterParenthesisToInt(arg.Name, 0);
                if (arg.Name.StartsWith("PassPoint"))
                {
                    {
                        PointArray points = new PointArray();
                        for (Int32 n2 = 0; n2 <= 2; ++n2)
                        {
                            Math.Point point = primitive.Shape.get_Edge(n2);
                            points.Add(point);
                        }
                        // Only indices 0 to 2 shift a corner by arg.Vector. Any other index leaves
                        // all three corners as read, and they are still written back.
                        if (n == 0)
                        {
                            Math.Point p2 = points[0] + arg.Vector;
                            points[0] = p2;
                        }
                        else if (n == 1)
                        {
                            Math.Point p2 = points[1] + arg.Vector;
                            points[1] = p2;
                        }
                        else if (n == 2)
                        {
                            Math.Point p2 = points[2] + arg.Vector;
                            points[2] = p2;
                        }
                        primitive.Shape.SetPoint(points);
                    }
                }
            }
        }

        /// <summary>
        /// The highlight flag word is passed straight through to the primitive, with a backup only
        /// when the value differs.
        /// </summary>
        public virtual UInt16 PrimitiveHL_Flags
        {
            get
            {
                UInt16 hlFlags = primitive.HL_Flags;
                return hlFlags;
            }
            set
            {
                if (PrimitiveHL_Flags != value)
                {
                    Backup();
                    primitive.HL_Flags = value;
                }
            }
        }

        /// <summary>
        /// The alpha type is passed through to the primitive. CreateShadingEntity leaves it to the
        /// primitive when shading items are added.
        /// </summary>
        public virtual ShadingSettings.AlphaTypes ShadingAlphaType
        {
            get
            {
                return primitive.ShadingAlphaType;
            }
            set
            {
                if (primitive.ShadingAlphaType != value)
                {
                    Backup();
                    primitive.ShadingAlphaType = value;
                }
            }
        }

        /// <summary>
        /// stretch
        /// </summary>
        public virtual void Stretch(StretchArg arg)
        {
            //三角形の底辺の座標を取得する。
            PointArray pointArray = GetTriangleFaceEdgePoints();

            //指定範囲内の頂点の数を求める
            bool[] CornerFlag = arg.SelectRange.GetIndexOfInsideEdgePoints(pointArray);

            // 伸縮区分を取得
            Int32Collection stretchTypes = GetStretchType(CornerFlag);

            // 指定形状を伸縮、但し移動可能
            if (stretchTypes.Count > 0)
            {
                // A backup is recorded only when at least one corner lies in the selection. It
                // comes before TriangleFaceStretch, which either writes new corners or deletes the
                // entity when a side would collapse.
                Backup();
                TriangleFaceStretch(arg, stretchTypes);
            }
        }
    }
}
