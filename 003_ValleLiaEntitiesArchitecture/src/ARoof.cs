/*
 * Models a roof slab as a Polyface with a base point, in-plane Vector, Normal and a 2D outline,
 * plus a thickness along Normal and a separate upper-face normal (NormalOfUpper) that tilts the
 * top face. Openings sit in an OpeningList in the same 2D frame. Most setters call Backup() only
 * when the value really changes, and size or vertex edits call OptimizationOpenings to drop
 * openings that left the outline. Vertex and opening insertions or deletions also rewrite
 * index-based linkage parameters on other entities that point at this roof. The roof is turned
 * into drawing, hidden-line, shading, search-point, tracker and CEQ export data, and is persisted
 * through named dictionary keys in Read and Write.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Rectangle = ValleLia.Math.Rectangle;
using Circle = ValleLia.Math.Circle;

namespace ValleLia.Entities.Architecture
{
    /// <summary>
    ///屋根
    /// </summary>
    [Serializable]
    public partial class ARoof : ArchitectureEntity, IMove,IRotate,IScale,IReverse,ICreatePrimitiveList, IMeasure, IModifyOnAxis,IRouteInfomation, IBaseFloorName, IModifyTilt,IOpeningEdit
    {
        #region メンバー変数

        /// <summary>
        /// Kinds of roof; the value is stored under the key "BeamType" by Read and Write. Normal
        /// gives a sine-based projection in the CEQ export and a tilted drag axis in ModifyOnAxis.
        /// StrangeThickness averages Normal and NormalOfUpper in GetMiddlePlane.
        /// ArchitectureTypeName returns a name only for Normal and StrangeThickness.
        /// </summary>
        public enum RoofType
        {
            Normal = 0,
            StrangeThickness = 1,
            RoofNormalType = 2,
            屋内 = 3,
        }

        /// <summary>
        /// Defaults to Normal, so a roof built by the constructor and never given a type behaves as
        /// a normal roof in every Type comparison below.
        /// </summary>
        private RoofType type = RoofType.Normal;
        /// <summary>
        /// Holds the base point, Vector, Normal and the 2D outline vertices. BasePoint, Normal,
        /// Vector, Vertexs, Width and Height all forward to it. Read fills its fields by ref, so it
        /// must already exist when Read runs.
        /// </summary>
        private Polyface polyface;
        /// <summary>
        /// Null or empty means BaseFloorName works out a floor from the base point's Z on each call
        /// instead of using a stored name.
        /// </summary>
        private string baseFloorName = null;//基　準　床
        /// <summary>
        /// The Thickness setter rounds with Calc.RoundEntity before storing. Scale multiplies this
        /// field directly without rounding.
        /// </summary>
        private double thickness = 0;			//厚み
        /// <summary>
        /// Direction of the upper face. Rotate turns it with the same matrix as Normal and Vector,
        /// Reverse mirrors it, and ModifyTilt rotates it about Vector or YVector.
        /// </summary>
        private Point normalOfUpper = new Point();	//上階側の法線ベクトル

        private PaintFlags paint = 0;			//塗りつぶし方法
        private short penColor = 0;			//ペン・カラー
        private short penWidth = 0;			//ペン・幅
        private short penPattern = 0;			//ペン・パターン
        private short hatchStyle = 0;			//ハッチ・スタイル
        /// <summary>
        /// Values below 0.1 count as unset. The HatchPitch getter then falls back to the default
        /// pitch of the current hatchStyle.
        /// </summary>
        private float hatchPitch = 0;			//ハッチ・ピッチ
        private short hatchWidth = 0;			//ハッチ・太さ
        /// <summary>
        /// When a stored file has no "CGColor" entry, Read derives this from the pen colour.
        /// </summary>
        private uint cgColor = 0;             //CGカラー

        /// <summary>
        /// Openings stored in the polyface's 2D frame, either as point lists or as a centre and
        /// radius. Their positions in the list are the opening numbers that other entities' linkage
        /// parameters refer to, so removals must go through the renumbering helpers.
        /// </summary>
        private OpeningList openingList;
        #endregion

        #region Construct/Destruct
        /// <summary>
        /// Creates both containers here because Read and Copy write into the existing polyface and
        /// openingList instead of replacing them.
        /// </summary>
        public ARoof()
        {
            polyface = new Polyface();
            openingList = new OpeningList();
        }
        #endregion

        #region オーバーライド プロパティ
        /// <summary>
        /// Envelopes can be drawn by hand for a roof but are never generated automatically.
        /// </summary>
        public override bool CanManualEnvelope { get { return true; } }
        public override bool CanAutoEnvelope { get { return false; } }

        /// <summary>
        /// Also used as the prefix of the strings built by GetExpSelGroup and GetExpSelItem.
        /// </summary>
        public override string EntityType { get { return @"Architecture.ARoof.ARoof"; } }
        /// <summary>
        /// Joins the base floor name and the bottom height with a sign between them. For example,
        /// floor "F1" and "300mm" give "F1+300", and "-150mm" gives "F1-150" because the minus sign
        /// is already in the text.
        /// </summary>
        public override string ToolTipMessage
        {
            get
            {
                // Reads the floor name through the shared property registry, so the text matches
                // what the property grid shows.
                string message = GetPropertyText(Application.PropertyInfos["Route.BaseFloorName"]);

                PropertyInfo pi = Application.PropertyInfos["Route.BottomHeight"];
                // Strips "mm" so the number can be parsed for its sign and the tooltip shows no
                // unit.
                string text = GetPropertyText(pi).Replace("mm", "");

                // Zero and positive heights get an explicit '+'. Negative ones already carry '-'.
                if (StringConvert.ToDouble(text) >= 0)
                {
                    message += "+" + text;
                }
                else
                {
                    message += text;
                }
                // GC.KeepAlive(this), used throughout the class, keeps this instance reachable up
                // to that call; it does not change any returned value.
                GC.KeepAlive(this);
                return message;
            }
        }

        /// <summary>
        /// The pen setters follow one pattern: compare first and call Backup() only when the value
        /// differs, so assigning the same value records nothing.
        /// </summary>
        public override short PenColor { get { return penColor; } set { if (penColor != value) { Backup(); penColor = value; } } }
        public override short PenWidth { get { return penWidth; } set { if (penWidth != value) { Backup(); penWidth = value; } } }
        public override short PenPattern { get { return penPattern; } set { if (penPattern != value) { Backup(); penPattern = value; } } }
        /// <summary>
        /// Changing the style also resets the pitch to that style's default, replacing any custom
        /// pitch set before.
        /// </summary>
        public override short HatchStyle
        {
            get
            {
                return hatchStyle;
            }
            set
            {
                // The comparison keeps an unchanged style from calling Backup() or resetting a
                // custom pitch.
                if (hatchStyle != value)
                {
                    Backup();
                    hatchStyle = value;
                    hatchPitch = Application.HatchStyles.GetHatchPitch(value);
                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// The getter maps the stored style id to its type. The setter does the reverse: it picks
        /// the id nearest to the requested type at the current pitch and stores it only if that id
        /// differs.
        /// </summary>
        public override short HatchStyleType
                { get { short val; val = Application.HatchStyles.GetHatchStyleType(hatchStyle); GC.KeepAlive(this);return val; }
                                // After a type change, a pitch still unset (below 0.1) is filled
                                // with the new style's default, but only for ids above zero.
                                set { short val; val = Application.HatchStyles.GetNearID(value, HatchPitch); if (hatchStyle != val) { Backup(); hatchStyle = val; if (val > 0 && hatchPitch < 0.1f) hatchPitch = Application.HatchStyles.GetHatchPitch(val); GC.KeepAlive(this); } }
        }
        /// <summary>
        /// The getter returns the stored pitch, or the style's default when the stored value is
        /// below 0.1. It never returns the 0.1-or-less placeholder itself.
        /// </summary>
        public override float HatchPitch
        {
            get
            {
                float pitch = hatchPitch;
                if (pitch < 0.1f) pitch = Application.HatchStyles.GetHatchPitch(hatchStyle);
                GC.KeepAlive(this);
                return pitch;
            }
            set
            {
                // Values under 0.1 are ignored, matching the unset threshold used by the getter.
                if (hatchPitch != value && value >= 0.1f)
                {
                    Backup();
                    hatchPitch = value;
                    // Re-resolves the style id for the current type at the new pitch.
                    // HatchStyleType is read before hatchStyle is overwritten, so the type is
                    // taken from the old id.
                    hatchStyle = Application.HatchStyles.GetNearID(HatchStyleType, HatchPitch);
                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// A stored zero reads as 1. The setter rejects 0, so through this property the width can
        /// only move between nonzero values.
        /// </summary>
        public override short HatchWidth { get { return (short)((hatchWidth == 0) ? (short)1 : (short)hatchWidth); } set { if (hatchWidth != value && value != 0) { Backup(); hatchWidth = value; } } }
        public override PaintFlags Paint { get { return paint; } set { if (paint != value) { Backup(); paint = value; } } }
        public override uint CGColor { get { return cgColor; } set { if (cgColor != value) { Backup(); cgColor = value; } } }

        /// <summary>
        /// Base point of the polyface; an equal value returns early without Backup().
        /// </summary>
        public override Point BasePoint { get { return polyface.Point; } set { if (polyface.Point == value) { GC.KeepAlive(this); return; } Backup(); polyface.Point = value; } }

        /// <summary>
        /// Setting Normal or Vector changes only that axis. YVector is then recomputed from the
        /// pair.
        /// </summary>
        public Point Normal { get { return polyface.Normal; } set { if (value == polyface.Normal) { GC.KeepAlive(this); return; } Backup(); polyface.Normal = value; } }
        public Point Vector { get { return polyface.Vector; } set { if (value == polyface.Vector) { GC.KeepAlive(this); return; } Backup(); polyface.Vector = value; } }
        /// <summary>
        /// Third axis of the local frame: the unit vector of Cross(Normal, Vector), recomputed on
        /// every call. GetOpeningPoints maps an opening's 2D Y to this axis and X to Vector.
        /// </summary>
        public Point YVector { get { Point ivew = Vector; Point ivec = Point.Cross(Normal, ivew); Point vec = ivec.UnitVector(); GC.KeepAlive(this); return vec; } }
        public RoofType Type { get { return type; } set { if (value != type) { Backup(); type = value; } } }
        /// <summary>
        /// Width is the X extent of the outline's range, rounded with Calc.RoundEntity.
        /// </summary>
        public double Width
        {
            get
            {
                Rectangle range = polyface.GetRange();
                double width = Calc.RoundEntity(range.Width);
                GC.KeepAlive(this);
                return width;
            }
            set
            {
                // The requested width is rounded first, so a value that rounds to the current
                // width changes nothing.
                value = Calc.RoundEntity(value);
                if (value != Width)
                {
                    Backup();
                    // Rescales every vertex X by new/old width about the local origin. For
                    // example, going from 2000 to 3000 gives a factor of 1.5, and vertices at X =
                    // -1000 and 1000 move to -1500 and 1500.
                    double fwidth = value / Width;
                    int count = polyface.Vertexs.Count;
                    for (int iloop = 0; iloop < count; iloop++)
                    {
                        Point2D vec = polyface.Vertexs[iloop];
                        vec.X = vec.X * fwidth;
                        polyface.Vertexs[iloop] = vec;
                    }
                    // Openings are not rescaled with the outline. Any that now lie wholly outside
                    // are removed.
                    OptimizationOpenings();
                }
            }
        }
        /// <summary>
        /// Same as Width, but on the outline's Y extent and the vertex Y coordinates.
        /// </summary>
        public double Height
        {
            get
            {
                Rectangle range = polyface.GetRange();
                double height = Calc.RoundEntity(range.Height);
                GC.KeepAlive(this);
                return height;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (value != Height)
                {
                    Backup();
                    // Factor example: 3000 to 3600 gives 1.2, so a vertex at Y = -1500 moves to
                    // -1800.
                    double fheight = value / Height;
                    int count = polyface.Vertexs.Count;
                    for (int iloop = 0; iloop < count; iloop++)
                    {
                        Point2D vec = polyface.Vertexs[iloop];
                        vec.Y = vec.Y * fheight;
                        polyface.Vertexs[iloop] = vec;
                    }
                    // As with Width, openings keep their coordinates and only those left outside
                    // the new outline are dropped.
                    OptimizationOpenings();
                }
            }
        }
        /// <summary>
        /// The value is rounded inside the condition, so the comparison and the stored value both
        /// use the rounded number.
        /// </summary>
        public double Thickness { get { return thickness; } set { if ((value = Calc.RoundEntity(value)) != thickness) { Backup(); thickness = value; } } }
        public Point NormalOfUpper { get { return normalOfUpper; } set { if (value == normalOfUpper) { GC.KeepAlive(this); return; } Backup(); normalOfUpper = value; } }
        /// <summary>
        /// Height of the top relative to the base floor: base Z plus Thickness, converted by
        /// FloorHeightSetting against BaseFloorName.
        /// </summary>
        public double IntervalFromTop
        {
            get
            {
                Point basePoint = BasePoint;
                double fromBase = Thickness + basePoint.Z;
                double fromTop = FloorHeightSetting.GetReviceHeightFromFloor(fromBase, BaseFloorName);
                GC.KeepAlive(this);
                return fromTop;
            }
            set
            {
                // Moves the base point's Z by the difference between the requested and current
                // value. For example, current 2500 and requested 2700 gives Z += 200. Backup()
                // runs even when the two are equal.
                value = Calc.RoundEntity(value);
                Backup();
                polyface.Point.Z += (value - IntervalFromTop);
            }
        }
        /// <summary>
        /// Height of the base point relative to the base floor. SetParameter routes "BottomHeight"
        /// here, and ToolTipMessage shows the same figure.
        /// </summary>
        public double IntervalFromBottom
        {
            get
            {
                Point basePoint = BasePoint;
                double val = FloorHeightSetting.GetReviceHeightFromFloor(basePoint.Z, BaseFloorName);
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                value = Calc.RoundEntity(value);
                Backup();
                // Same shift-by-difference as IntervalFromTop: the outline and openings stay fixed
                // relative to the base point and move with it.
                polyface.Point.Z += (value - IntervalFromBottom);
            }
        }
        /// <summary>
        /// Returns the stored floor name if one is set. Otherwise it asks FloorHeightSetting for
        /// the floor at the base point's Z; the derived name is not stored, so it follows the roof
        /// when the roof moves.
        /// </summary>
        public virtual string BaseFloorName
        {
            get
            {
                string name = baseFloorName;
                if (string.IsNullOrEmpty(name))
                {
                    Point vec = BasePoint;
                    double dummy = 0;
                    // Only the name is used; the height returned alongside it is discarded.
                    FloorHeightSetting.GetReviceHeight(vec.Z, ref name, ref dummy);
                }
                GC.KeepAlive(this);
                return name;
            }
            set
            {
                // Assigning the current name returns early, so no Backup() is recorded.
                if (baseFloorName == value)
                { GC.KeepAlive(this); return; }
                else
                {
                    Backup();
                    baseFloorName = value;
                }
            }
        }
        /// <summary>
        /// Gives callers the outline vertices. Writes made through this property do not call
        /// Backup() or OptimizationOpenings; the indexer below does both.
        /// </summary>
        public Point2DArray Vertexs {  get { Point2DArray array = polyface.Vertexs; GC.KeepAlive(this); return array; } }
        /// <summary>
        /// Indexer exposed under the name "Vertex". Its setter backs up, replaces one vertex and
        /// then drops openings that the changed outline no longer contains.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Vertex")]
        public Point2D this[int index]
        { get { Point2D vec = polyface.Vertexs[index]; GC.KeepAlive(this); return vec; }
            set { if (this[index] == value) { GC.KeepAlive(this); return; } Backup(); polyface.Vertexs[index] = value; OptimizationOpenings(); } }

        public Polyface Polyface { get { return polyface; } }

        /// <summary>
        /// Display name for the roof kind. It is empty for any Type other than Normal and
        /// StrangeThickness.
        /// </summary>
        public override string ArchitectureTypeName
        {
            get
            {
                string name = "";
                if (Type == RoofType.Normal)
                    name = "屋根";
                else if (Type == RoofType.StrangeThickness)
                    name = "変厚屋根";
                return name;
            }
        }

        /// <summary>
        /// Sums the XY-projected areas of the triangles of every solid from GetPolyfaceSolids,
        /// dividing by 1000 twice. For example, a 2000 by 3000 outline splits into two triangles of
        /// 3,000,000 and gives 6. A sloped roof therefore reports its plan area.
        /// </summary>
        public double Area
        {
            get
            {
                PointArray seikika = polyface.Vertexs.GetPointArray();
                // Near-duplicate points are removed first, so the self-crossing test runs on the
                // cleaned outline. If the outline crosses itself in XY, the area is 0.
                seikika.RemoveNearPointXY(true);
                if (seikika.IsCrossAreaXY())
                {
                    GC.KeepAlive(this);
                    return 0;
                }
                double area = 0;
                // Uses the current viewport with openings requested and no clip check.
                PrimitiveList drawItems = this.GetPolyfaceSolids(CurrentViewport, true, false);

                for (int iloop = 0; iloop < drawItems.Count; iloop++)
                {
                    Polyface pf = ((PolyfaceSolid)drawItems[iloop]).GetPolyface();

                    // DivideTriangle returns vertex indices in groups of three, one group per
                    // triangle.
                    List<short> indexs = pf.DivideTriangle();

                    // The Count - 2 bound stops the loop before an incomplete trailing group.
                    for (int index = 0; index < indexs.Count - 2; index += 3)
                    {
                        PointArray points = new PointArray();
                        {
                            Point vec = pf.Vertexs[indexs[index]];
                            points.Add(vec);
                        }
                        {
                            Point vec = pf.Vertexs[indexs[index + 1]];
                            points.Add(vec);
                        }
                        {
                            Point vec = pf.Vertexs[indexs[index + 2]];
                            points.Add(vec);
                        }
                        area += points.AreaXY() / 1000 / 1000;
                    }
                }
                GC.KeepAlive(this);
                return area;
            }
        }
        /// <summary>
        /// Formats the size text from the "SizeFormatRoof" setting. When that setting is absent,
        /// the default is the thickness rounded to whole units plus "H"; for example, 150.4 gives
        /// "150H" before GetPropertyTextByFormat expands it.
        /// </summary>
        public string FormatedSize
        {
            get
            {
                string settingName = "StaticSettings.Facility." + "SizeFormatRoof";
                string defaultValue = Calc.Round(Thickness, 0) + "H";
                string val = Application.Settings.GetString(settingName, defaultValue);
                GC.KeepAlive(this);
                return GetPropertyTextByFormat(val);
            }
        }

        /// <summary>
        /// Opening edits are measured from the roof's own base point.
        /// </summary>
        public virtual Point OpeningEditBasePoint{ get {return BasePoint;} }

        /// <summary>
        /// Clipping cuts hide the whole roof rather than cutting it partially.
        /// </summary>
        public override ViewportClip.CutTypes ClipCutType { get => ViewportClip.CutTypes.FullHidden; }

        #endregion

        #region プロテクテッド メソッド
        /// <summary>
        /// Every GetPrimitives overload ends here, and this one always asks for openings.
        /// GetPolyfaceSolids may set clipped and fill envelopeLines with opening edges;
        /// CreateDrawEntity and CreateHiddenEntity read both afterwards.
        /// </summary>
        protected PrimitiveList GetPrimitives(IDrawingSurface drawingSurface,bool clipCheck,ref bool clipped,List<Line> envelopeLines)
        {
            PrimitiveList primitives = new PrimitiveList();
            primitives.AddRange(GetPolyfaceSolids(drawingSurface, true, clipCheck, ref clipped, envelopeLines));
            GC.KeepAlive(this);
            return primitives;
        }
        /// <summary>
        /// Overload for callers that want opening edges but not the clipped flag.
        /// </summary>
        protected PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, bool clipCheck, List<Line> envelopeLines)
        { bool clipped = false; return GetPrimitives(drawingSurface, clipCheck, ref clipped, envelopeLines); }
        /// <summary>
        /// No opening edges are collected by this overload.
        /// </summary>
        protected override PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, bool clipCheck)
        { bool clipped = false; return GetPrimitives(drawingSurface, clipCheck, ref clipped, null); }
        /// <summary>
        /// Used for shading, for the primitive list and for envelope normalisation, with no clip
        /// check.
        /// </summary>
        protected override PrimitiveList GetPrimitives(IDrawingSurface drawingSurface)
        { bool clipped = false; return GetPrimitives(drawingSurface, false, ref clipped, null); }

        /// <summary>
        /// Updates other entities' links after opening deleteOpeningIndex is removed. Links to that
        /// opening are deleted and links to later openings are renumbered down by one. For example,
        /// deleting opening 1 turns "OnLineOpening(2)(3)[0.25]" into "OnLineOpening(1)(3)[0.25]",
        /// removes links naming opening 1, and leaves opening 0 untouched.
        /// </summary>
        protected void DeleteOpeningChangeLinkedItem(int deleteOpeningIndex)
        {
            Backup();

            // IDs of entities holding links; null means nothing links here and nothing changes.
            List<uint> targetList = GetLinkedList();
            if (targetList != null)
            {
                List<LinkageItem> newLinks = new List<LinkageItem>();
                foreach (uint entityId in targetList)
                {
                    // IDs that no longer resolve to an entity are skipped.
                    DbEntity dbEntity = FindEntity(entityId);

                    if (dbEntity != null)
                    {
                        for (int iloop = 0; iloop < dbEntity.CountLinkageItem(); iloop++)
                        {
                            LinkageItem linkItem = dbEntity.GetLinkageItem(iloop);

                            // Only links that point at this roof and carry a Parameter1 string are
                            // examined.
                            if (linkItem.ID == ID) if (!string.IsNullOrEmpty(linkItem.Parameter1))
                                {
                                    string paramValue = linkItem.Parameter1;
                                    string paramName = StringConvert.GetParameterName(paramValue);
                                    // Only opening-based parameter kinds carry an opening number,
                                    // so other link kinds are left alone.
                                    if (paramName == "OpeningPassPointOfLower" ||
                                        paramName == "OpeningPassPointOfUpper" ||
                                        paramName == "OnLineOpeningOfLower" ||
                                        paramName == "OnLineOpeningOfUpper" ||
                                        paramName == "OnLineOpening")
                                    {
                                        // The first parenthesised number is the opening, the
                                        // second is the point on it, and the bracketed value is
                                        // the position along that edge.
                                        int opSubNumber = StringConvert.GetParameterParenthesisToInt(paramValue, 0);
                                        int opPointNumber = StringConvert.GetParameterParenthesisToInt(paramValue, 1);
                                        double length = StringConvert.GetParameterBracketToDouble(paramValue, 0);

                                        if (opSubNumber == deleteOpeningIndex)
                                        {
                                            dbEntity.DeleteLinkageItem(linkItem.Name);
                                            // Deleting shifts the next link into the current slot.
                                            // Stepping back by one keeps that link from being
                                            // skipped.
                                            iloop--;
                                        }
                                        else if (opSubNumber > deleteOpeningIndex)
                                        {
                                            // A renumbered link is copied, deleted and held in
                                            // newLinks. It is re-added only after the scan, so the
                                            // loop never meets a link it has already shifted.
                                            LinkageItem newItem = new LinkageItem(linkItem);

                                            dbEntity.DeleteLinkageItem(linkItem.Name);
                                            // Pass-point forms have no bracket value. On-line
                                            // forms keep their edge position unchanged.
                                            if (paramName == "OpeningPassPointOfLower" || paramName == "OpeningPassPointOfUpper")
                                                newItem.Parameter1 = paramName + "(" + (opSubNumber - 1).ToString() + ")(" + opPointNumber.ToString() + ")";
                                            else
                                                newItem.Parameter1 = paramName + "(" + (opSubNumber - 1).ToString() + ")(" + opPointNumber.ToString() + ")[" + length.ToString() + "]";
                                            newLinks.Add(newItem);
                                            iloop--;
                                        }
                                    }
                                }
                        }
                        // Re-adds each renumbered link against this roof with its original Name
                        // and Parameter2.
                        foreach (LinkageItem item in newLinks)
                        {
                            dbEntity.AddLinkageItem(item.Name, this, item.Parameter1, item.Parameter2);
                        }
                        // Cleared per entity so one entity's links are never added to the next.
                        newLinks.Clear();
                    }
                }

                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Updates linked parameters after vertex deletePointIndex is removed. It must run while
        /// Vertexs still contains that vertex, because the wrap-around case uses Count - 2 as the
        /// last edge index after removal.
        /// </summary>
        protected void DeletePassPointChangeLinkedItem(int deletePointIndex)
        {
            Backup();
            List<uint> targetList = GetLinkedList();
            if (targetList != null)
            {
                List<LinkageItem> newLinks = new List<LinkageItem>();
                foreach (uint entityId in targetList)
                {
                    DbEntity dbEntity = FindEntity(entityId);

                    if (dbEntity != null)
                    {
                        for (int iloop = 0; iloop < dbEntity.CountLinkageItem(); iloop++)
                        {
                            LinkageItem linkItem = dbEntity.GetLinkageItem(iloop);

                            if (linkItem.ID == ID) if (!string.IsNullOrEmpty(linkItem.Parameter1))
                                {

                                    string param = linkItem.Parameter1;
                                    string paramName = StringConvert.GetParameterName(param);
                                    // For pass points the number is a vertex. For OnLineOfLower
                                    // and OnLineOfUpper it is an edge running from vertex i to
                                    // vertex i + 1, and the bracket is the position along it.
                                    int opPointNumber = StringConvert.GetParameterParenthesisToInt(param, 0);
                                    double length = StringConvert.GetParameterBracketToDouble(param, 0);

                                    // Vertex-numbered links behave like openings above: links to
                                    // the removed vertex are dropped and later ones shift down by
                                    // one.
                                    if (paramName == "PassPointOfLower" || paramName == "PassPointOfUpper" || paramName == "OnLine")
                                    {
                                        if (opPointNumber == deletePointIndex)
                                        {
                                            dbEntity.DeleteLinkageItem(linkItem.Name);
                                            iloop--;
                                        }
                                        else if (opPointNumber > deletePointIndex)
                                        {
                                            LinkageItem newItem = new LinkageItem(linkItem);

                                            dbEntity.DeleteLinkageItem(linkItem.Name);
                                            if (paramName == "OnLine")
                                                newItem.Parameter1 = paramName + "(" + (opPointNumber - 1).ToString() + ")[" + length.ToString() + "]";
                                            else
                                                newItem.Parameter1 = paramName + "(" + (opPointNumber - 1).ToString() + ")";
                                            newLinks.Add(newItem);
                                            iloop--;
                                        }
                                    }
                                    else if (paramName == "OnLineOfLower" || paramName == "OnLineOfUpper")
                                    {
                                        // For deletePointIndex 0 the bound is -1, so every edge
                                        // link on this roof is rewritten.
                                        if (opPointNumber >= deletePointIndex - 1)
                                        {
                                            LinkageItem newItem = new LinkageItem(linkItem);
                                            dbEntity.DeleteLinkageItem(linkItem.Name);
                                            if (opPointNumber == deletePointIndex - 1)
                                            {
                                                // The edge before the removed vertex becomes the
                                                // first half: removing vertex 3 turns
                                                // "OnLineOfLower(2)[0.4]" into "(2)[0.2]".
                                                newItem.Parameter1 = paramName + "(" + opPointNumber + ")[" + (length * 0.5).ToString() + "]";
                                            }
                                            else if (opPointNumber == deletePointIndex)
                                            {
                                                // The edge after the removed vertex becomes the
                                                // second half of the previous edge: "(3)[0.4]"
                                                // becomes "(2)[0.7]". When vertex 0 is removed, its
                                                // edge wraps to Count - 2; with 5 vertices that is
                                                // edge 3, the last edge of the remaining 4.
                                                newItem.Parameter1 = paramName + "(" + (opPointNumber - 1 < 0 ? Vertexs.Count - 2 : opPointNumber - 1) + ")[" + (length * 0.5 + 0.5).ToString() + "]";
                                            }
                                            else if (deletePointIndex == 0 && opPointNumber == Vertexs.Count - 1)
                                            {
                                                // Removing vertex 0 also merges the closing edge
                                                // Count - 1, which runs back to vertex 0. It becomes
                                                // the first half of the new last edge, Count - 2.
                                                newItem.Parameter1 = paramName + "(" + (Vertexs.Count - 2) + ")[" + (length * 0.5).ToString() + "]";
                                            }
                                            else
                                            {
                                                // Edges after the merge shift down by one and keep
                                                // their position; "(5)[0.4]" becomes "(4)[0.4]".
                                                newItem.Parameter1 = paramName + "(" + (opPointNumber - 1 < 0 ? Vertexs.Count - 2 : opPointNumber - 1) + ")[" + (length) + "]";
                                            }
                                            newLinks.Add(newItem);
                                            iloop--;
                                        }
                                    }
                                }
                        }
                        foreach (LinkageItem item in newLinks)
                        {
                            dbEntity.AddLinkageItem(item.Name, this, item.Parameter1, item.Parameter2);
                        }
                        newLinks.Clear();
                    }
                }
                GC.KeepAlive(this);
            }

        }
        /// <summary>
        /// Inverse of DeletePassPointChangeLinkedItem for a vertex about to be inserted at
        /// addPointIndex. InsertVertex calls it before inserting.
        /// </summary>
        protected void AddPassPointChangeLinkedItem(int addPointIndex)
        {
            Backup();
            List<uint> targetList = GetLinkedList();
            if (targetList != null)
            {
                List<LinkageItem> newLinks = new List<LinkageItem>();
                foreach (uint entityId in targetList)
                {
                    DbEntity dbEntity = FindEntity(entityId);

                    if (dbEntity != null)
                    {
                        for (int iloop = 0; iloop < dbEntity.CountLinkageItem(); iloop++)
                        {
                            LinkageItem linkItem = dbEntity.GetLinkageItem(iloop);

                            if (linkItem.ID == ID) if (!string.IsNullOrEmpty(linkItem.Parameter1))
                                {

                                    string param = linkItem.Parameter1;
                                    string paramName = StringConvert.GetParameterName(param);
                                    int opPointNumber = StringConvert.GetParameterParenthesisToInt(param, 0);
                                    double length = StringConvert.GetParameterBracketToDouble(param, 0);

                                    if (paramName == "PassPointOfLower" || paramName == "PassPointOfUpper" || paramName == "OnLine")
                                    {
                                        // Vertex-numbered links at or after the insert position
                                        // shift up by one.
                                        if (opPointNumber >= addPointIndex)
                                        {
                                            LinkageItem newItem = new LinkageItem(linkItem);

                                            dbEntity.DeleteLinkageItem(linkItem.Name);
                                            if (paramName == "OnLine")
                                                newItem.Parameter1 = paramName + "(" + (opPointNumber + 1).ToString() + ")[" + length.ToString() + "]";
                                            else
                                                newItem.Parameter1 = paramName + "(" + (opPointNumber + 1).ToString() + ")";
                                            newLinks.Add(newItem);
                                            iloop--;
                                        }
                                    }
                                    else if (paramName == "OnLineOfLower" || paramName == "OnLineOfUpper")
                                    {
                                        // The edge before the new vertex is split in two. Later
                                        // edges shift up by one.
                                        if (opPointNumber >= addPointIndex - 1)
                                        {
                                            LinkageItem newItem = new LinkageItem(linkItem);
                                            dbEntity.DeleteLinkageItem(linkItem.Name);
                                            if (opPointNumber == addPointIndex - 1)
                                            {
                                                // A position in the second half moves onto the new
                                                // edge and is rescaled. For example, inserting at 3
                                                // turns "(2)[0.8]" into "(3)[0.6]", and a position
                                                // below 0.5 stays put but doubles, so "(2)[0.3]"
                                                // becomes "(2)[0.6]".
                                                if (length >= 0.5)
                                                    newItem.Parameter1 = paramName + "(" + (opPointNumber + 1).ToString() + ")[" + ((length - 0.5) * 2).ToString() + "]";
                                                else
                                                    newItem.Parameter1 = paramName + "(" + opPointNumber + ")[" + (length * 2).ToString() + "]";
                                            }
                                            else
                                            {
                                                // Edges after the split keep their position and gain
                                                // one: "(4)[0.3]" becomes "(5)[0.3]".
                                                newItem.Parameter1 = paramName + "(" + (opPointNumber + 1).ToString() + ")[" + (length) + "]";
                                            }
                                            newLinks.Add(newItem);
                                            iloop--;
                                        }
                                    }

                                }
                        }
                        foreach (LinkageItem item in newLinks)
                        {
                            dbEntity.AddLinkageItem(item.Name, this, item.Parameter1, item.Parameter2);
                        }
                        newLinks.Clear();
                    }
                }
                GC.KeepAlive(this);
            }
        }
        #endregion

        #region パブリック メソッド
        /// <summary>
        /// Convenience overload that discards the clipped flag.
        /// </summary>
        public PrimitiveList GetPolyfaceSolids(IDrawingSurface drawingSurface, bool setOpening,bool clipCheck, List<Line> envelopeLines)
        { bool clipped = false; return GetPolyfaceSolids(drawingSurface, setOpening, clipCheck, ref clipped, envelopeLines); }
        /// <summary>
        /// Collects no opening edges and discards the clipped flag.
        /// </summary>
        public PrimitiveList GetPolyfaceSolids(IDrawingSurface drawingSurface, bool setOpening, bool clipCheck)
        { bool clipped = false; return GetPolyfaceSolids(drawingSurface, setOpening, clipCheck, ref clipped, null); }
        /// <summary>
        /// 頂点を設定する。頂点の平面上のすべての頂点は、最初の頂点を通る法線方向に基本点がくる
        /// </summary>
        /// <param name="points">頂点リスト</param>
        public void SetPoints(PointArray points)
        {
            Backup();
            polyface.SetPoints(points);
            // Recentres the base point after the outline is replaced, then drops openings the new
            // outline no longer contains.
            SetBasePointToCenter();
            OptimizationOpenings();
        }

        /// <summary>
        /// Links are renumbered before the insert, because AddPassPointChangeLinkedItem reads
        /// positions in the old numbering. Openings are not re-checked here.
        /// </summary>
        public void InsertVertex(int index, Point2D vertex)
        {
            Backup();

            AddPassPointChangeLinkedItem(index);
            polyface.Vertexs.Insert(index, vertex);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Links are rewritten before RemoveAt so that Vertexs.Count still includes the vertex,
        /// which the wrap-around rule needs.
        /// </summary>
        public void RemoveVertex(int index)
        {
            Backup();
            DeletePassPointChangeLinkedItem(index);
            polyface.Vertexs.RemoveAt(index);
            OptimizationOpenings();
        }
        /// <summary>
        /// Collapses runs of repeated vertices in the outline.
        /// </summary>
        public void RemoveContinueSamePoint()
        {
            Backup();
            polyface.Vertexs.RemoveContinueSamePoint(true);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Removes duplicate openings without rewriting links.
        /// </summary>
        public void RemoveSameOpening()
        {
            Backup();
            openingList.RemoveSameOpening();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 最大厚みを取得する
        /// </summary>
        public double GetMaxThickness()
        {
            // The lower reference plane passes through the outline range's centre moved back along
            // the range normal by Thickness. The upper plane passes through the unmoved centre
            // with NormalOfUpper.
            Rectangle range = polyface.GetRange();
            range.Center.op_SubtractionAssignment(range.Normal * Thickness);

            Rectangle range1 = polyface.GetRange();
            Plane planeOfUpper = new Plane() { Normal = this.NormalOfUpper, Point = range1.Center };
            Plane planeOfLower = new Plane() { Normal = this.Normal, Point = range.Center };

            {
                double maxTh = 0;
                // Upper-face points come from the outline placed on the upper plane.
                PointArray points = polyface.GetPoints(planeOfUpper);
                for (int index = 0; index < points.Count; index++)
                {
                    Point vector = this.Normal;
                    // Only points on the Normal side of the lower plane count. The result is their
                    // largest distance to it, or 0 when none qualify.
                    if (((Point)(points[index] - planeOfLower.Point)).ComponentsOfVector(vector) >= 0)
                    {
                        Point point = points[index];
                        double th = planeOfLower.GetDistance(point);
                        if (maxTh < th) maxTh = th;
                    }
                }

                GC.KeepAlive(this);
                return maxTh;
            }

        }
        /// <summary>
        /// Plane halfway through the thickness, from the base point plus half the Thickness along
        /// Normal. Its normal is NormalOfUpper, except for StrangeThickness, which uses the
        /// normalised average of Normal and NormalOfUpper. For example, (0,0,1) and (0,0.6,0.8)
        /// average to (0,0.3,0.9), which normalises to about (0,0.316,0.949).
        /// </summary>
        private Plane GetMiddlePlane()
        {
            Plane planeOfLower = new Plane();

            Point planeNormal = this.NormalOfUpper;
            if (this.Type == RoofType.StrangeThickness)
            {
                Point normal = NormalOfUpper;
                planeNormal = ((this.Normal + normal) / 2.0).UnitVector();
            }

            planeOfLower.Normal = planeNormal;
            planeOfLower.Point = this.BasePoint + this.Normal * this.Thickness * 0.5;

            GC.KeepAlive(this);
            return planeOfLower;
        }

        /// <summary>
        /// Builds a copy of the outline laid on the middle plane, for viewport clipping. The local
        /// polyface shadows the field, and this.polyface is the original.
        /// </summary>
        private Polyface GetProjectPolyfaceByMiddlePlane()
        {
            Polyface polyface = this.polyface.Clone();

            Plane plane = GetMiddlePlane();
            {
                Plane lowerPlane = new Plane();
                lowerPlane.Point = this.BasePoint + this.Normal * this.Thickness * 0.5;
                lowerPlane.Normal = this.NormalOfUpper;

                // The outline is first placed on the plane at half thickness with NormalOfUpper.
                // Each point is then projected along -Normal onto the middle plane.
                PointArray points = this.polyface.GetPoints(lowerPlane);
                PointArray newPoints = new PointArray();
                for (int iloop = 0; iloop < points.Count; iloop++)
                {
                    Point projectVector = -this.Normal;
                    Point point = plane.Project(points[iloop], projectVector);
                    newPoints.Add(point);
                }
                {
                    Point projectVector = -this.Normal;
                    Point point = plane.Project(this.polyface.Point, projectVector);
                    polyface.Point = point;
                }
                polyface.Normal = plane.Normal;
                {
                    // The new frame takes the middle plane's normal, and its Vector is rebuilt
                    // from the original YVector so it stays perpendicular to that normal.
                    Point vector = Point.Cross(this.YVector, plane.Normal).UnitVector();
                    polyface.Vector = vector;
                }
                polyface.SetPoints(newPoints);
                // Spike points are removed and clockwise outlines are reversed, so the clipper
                // gets a counter-clockwise outline.
                polyface.Vertexs.RemovePricklePoint(true);
                if (polyface.Vertexs.IsClockwise())
                {
                    polyface.Vertexs.Reverse();
                }
            }

            GC.KeepAlive(this);
            return polyface;
        }
        /// <summary>
        /// IFC export of the body is a single solid without openings.
        /// </summary>
        public override PrimitiveList GetIfcPrimitiveList(IDrawingSurface drawingSurface, DivideSetting divide)
        {
            PrimitiveList primitives = new PrimitiveList();

            primitives.Add(GetPolyfaceSolid());

            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// Produces one solid per opening by replacing the roof solid's outline with that opening's
        /// outline. Circles are divided into points first. The shared solid is cloned on each add
        /// so earlier entries are not overwritten.
        /// </summary>
        public override PrimitiveList GetIfcOpeningPrimitiveList(IDrawingSurface drawingSurface, DivideSetting divide)
        {
            PrimitiveList primitives = new PrimitiveList();
            PolyfaceSolid solid = GetPolyfaceSolid();

            for (int index = 0; index < openingList.Count(); index++)
            {
                if (openingList.IsCircle(index))
                {
                    Circle circle = GetOpeningEditCircle(index);
                    // The circle from GetOpeningEditCircle is repositioned at the opening's world
                    // centre before it is divided.
                    Point center = GetOpeningPoints(index)[0];
                    circle.Center = center;
                    PointArray curPoints = circle.Divide(divide);
                    solid.SetPoints(curPoints);
                }
                else
                {
                    solid.SetPoints(GetOpeningPoints(index));
                }
                primitives.Add(solid.Clone());

            }
            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// Openings in the CEQ export are as deep as the roof's thickness.
        /// </summary>
        public override double GetThicknessForOpeningCEQFormat()
        {
            return Thickness;
        }


        /// <summary>
        /// Builds CEQ rows: one 37-column row per face piece, then one row per opening. It returns
        /// null for file versions below 4 and when the triangulation fallback yields more than 600
        /// indices (200 triangles).
        /// </summary>
        public override List<string[]> GetArchitectureCEQFormatList(double fileVersion, Viewport activeViewport, bool isIfcLoad)
        {
            if (fileVersion < 4) return null;
            List<string[]> rows = new List<string[]>();

            double roofMaxThickness = this.GetMaxThickness();

            Point normal = this.Normal;
            Point upperNormal = this.NormalOfUpper;

            // Angle's result is passed through Angle.ToRadian before Sin below.
            double radian = normal.Angle(upperNormal);
            double proj = 0;

            if (Type == RoofType.Normal)
            {
                Rectangle range = this.polyface.GetRange();
                // Only Normal roofs get a projection: the sine of the angle between the normals
                // times half the width. For example, 30 degrees and a width of 4000 give 0.5 x
                // 2000 = 1000.
                proj = System.Math.Sin(Angle.ToRadian(radian)) * (range.Width * 0.5);
            }
            bool reverse = false;

            //原点から屋根のエレベーションまでの距離が一番遠い点から距離がきまるので、
            //屋根座標の、原点から一番離れた面が現れるように屋根座標の法線を上向きにして、床座標に変換する
            //屋根座標のエレベーション--->床座標、屋根座標のアジマス-->床座標

            //屋根座標が床座標の左側にあるか?
            if (this.Normal.IsVertical(Point.ZVector))
            {
                // When Normal lies flat in plan, the sign of its X component decides, or of its Y
                // component when it is also perpendicular to X. Otherwise the Z component below
                // -0.001 decides.
                if (this.Normal.IsVertical(Point.XVector))
                {
                    if (this.Normal.ComponentsOfVector(Point.YVector) < -0.001)
                    {
                        reverse = true;
                    }
                }
                else if (this.Normal.ComponentsOfVector(Point.XVector) < -0.001)
                {
                    reverse = true;
                }
            }
            else if (this.Normal.ComponentsOfVector(Point.ZVector) < -0.001)//屋根座標が上向きなら屋根座標が床座標の左側にある
            {
                reverse = true;
            }

            string param = null;

            GetParameter("CenterPointOfLower", ref param);
            Point nn = this.Normal;
            // The plane point starts at the lower centre moved through the maximum thickness along
            // Normal. When reversed, it is moved back by that same thickness and then by proj
            // against Normal, ending at the lower centre minus Normal times proj.
            Point center = Point.Parse(param) + (Point)(this.Normal * roofMaxThickness);
            if (reverse)
            {
                nn.Reverse();
                center.op_AdditionAssignment(nn * roofMaxThickness);
                center.op_AdditionAssignment(nn * proj);
            }
            Plane planeofRoof = new Plane();
            planeofRoof.Normal = nn;
            planeofRoof.Point = center;

            Polyface polyface = this.polyface.Clone();
            polyface.Vertexs.RemovePricklePoint(true);
            // The face is cut into pieces of at most 16 points, matching the 16 CP columns written
            // below.
            List<PointArray> vertexList = polyface.DivideFace(16, planeofRoof);

            if (vertexList.Count == 0)
            {
                // Triangulation is the fallback when DivideFace returns nothing. Each triangle
                // becomes one row.
                List<short> divideList = polyface.DivideTriangle();
                if (divideList.Count > 600)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                PointArray points = polyface.GetPoints();
                for (int index = 0; index < divideList.Count - 2; index += 3)
                {
                    PointArray item = new PointArray(3);
                    {
                        Point vec = points[divideList[index]];
                        item.Add(vec);
                    }
                    {
                        Point vec = points[divideList[index + 1]];
                        item.Add(vec);
                    }
                    {
                        Point vec = points[divideList[index + 2]];
                        item.Add(vec);
                    }
                    vertexList.Add(item);
                }
            }
            foreach (PointArray item in vertexList)
            {
                // Row layout: column 2 is "6", column 3 is "2", column 4 is the height H, column 5
                // is the point count CPN, and the next loop puts CPn into column n + 5.
                string[] columnValues = new string[37];
                columnValues[2] = "6";
                double heightVal = proj + roofMaxThickness;
                columnValues[3] = @"2";
                columnValues[4] = "H=" + heightVal;
                //ループ数
                int pointCount = item.Count - 1;
                // item[0] is written to columns 24 and 25 instead of a CP column, so it is not
                // counted. A triangle gives CPN=2.
                columnValues[5] = @"CPN=" + pointCount;
                // Point slots beyond the piece's point count are written as "0".
                for (int iloop = 1; iloop <= 16; iloop++)
                {
                    if (item.Count > iloop)
                    {
                        Point point = item[iloop];
                        columnValues[iloop + 5] = "CP" + iloop + "=" + point.ToCEQString();

                    }
                    else
                    {
                        columnValues[iloop + 5] = "0";
                    }
                }
                // Columns 21 to 34 are set to "0" after the CP loop.
                columnValues[21] = "0";
                columnValues[22] = "0";
                columnValues[23] = "0";
                {
                    Point point = item[0];
                    columnValues[24] = point.ToCEQString();
                }
                {
                    Point point = item[0];
                    columnValues[25] = point.ToCEQString();
                }
                columnValues[26] = "0";
                columnValues[27] = "0";
                columnValues[28] = "0";
                columnValues[29] = "0";
                columnValues[30] = "0";
                columnValues[31] = "0";
                columnValues[32] = "0";
                columnValues[33] = "0";
                columnValues[34] = "0";
                // Versions below 7 write "0" in the last two columns. Later versions leave them
                // empty.
                if (fileVersion < 7)
                {
                    columnValues[35] = "0";
                    columnValues[36] = "0";
                }
                else
                {
                    columnValues[35] = "";
                    columnValues[36] = "";
                }
                //面数分、出力
                rows.Add(columnValues);
            }

            // Openings are exported only when at least one face row was written.
            if (rows.Count != 0)
            {
                for (int subNumber = 0; subNumber < openingList.Count(); subNumber++)
                {
                    double heightVal = proj + roofMaxThickness;
                    // The opening's centre is projected onto the export plane. For reversed roofs
                    // it is pushed back along Normal by the exported height.
                    Point basePointOfOpening = GetOpeningPoints(subNumber).CenterPoint;

                    Point locateVector = planeofRoof.Project(basePointOfOpening);
                    if (reverse)
                    {
                        locateVector.op_AdditionAssignment(this.Normal * heightVal);
                    }
                    Point azimuthVector = this.OpeningVector;
                    // The fifth vector handed to GetOpeningCEQFormat is Cross(OpeningNormal,
                    // OpeningVector). The elevation vector is the reversed Normal.
                    Point solevationVector = Point.Cross(OpeningNormal, azimuthVector);
                    Point2DArray pt;

                    // Circular openings are divided into points and converted into the polyface's
                    // 2D frame, so every opening row carries a polygon.
                    if (this.openingList.IsCircle(subNumber))
                    {
                        Circle circle = GetOpeningEditCircle(subNumber);
                        Point c = GetOpeningPoints(subNumber)[0];
                        circle.Center = c;
                        pt = this.polyface.CreateOpeningPoints(circle.Divide());
                    }
                    else
                    {
                        pt = openingList.GetOpeningPoints2D(subNumber);
                    }
                    Point elevationVector = -OpeningNormal;
                    Point azimuthAnotherVector = OpeningVector;
                    rows.Add(GetOpeningCEQFormat(fileVersion, pt, ArchitectureEntity.CEQOpeningType.Other, locateVector, azimuthAnotherVector, solevationVector, elevationVector, heightVal));
                }
            }

            GC.KeepAlive(this);
            return rows;
        }

        #region IOpeningManage メソッド 
        public override bool CanHaveOpening { get { return true; } }
        /// <summary>
        /// Appends an empty slot and then fills it through SetOpeningPoints. The index check there
        /// passes because the slot already exists, and the 3D points are converted to 2D by the
        /// polyface.
        /// </summary>
        public override void AddOpening(PointArray points)
        {
            Backup();
            openingList.Add(null);
            SetOpeningPoints(openingList.Count() - 1, points);
            GC.KeepAlive(this);
        }

        public override void SetOpeningPoints(int index, PointArray points)
        {
            // An index past the end is ignored silently, without Backup().
            if (openingList.Count() <= index) { GC.KeepAlive(this); return; }
            Backup();
            Point2DArray pt = polyface.CreateOpeningPoints(points);
            openingList.SetOpeningPoints(index, pt);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Stores 2D points as given, with no range check and no conversion.
        /// </summary>
        public override void SetOpeningVertexs(int index, Point2DArray points)
        {
            Backup();
            openingList.SetOpeningPoints(index, points);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Uses the plane through the base point with NormalOfUpper as the reference surface.
        /// </summary>
        public override PointArray GetOpeningPoints(int index)
        {
            Plane baseSurface = new Plane() { Point = BasePoint, Normal = this.NormalOfUpper };

            return GetOpeningPoints(index, baseSurface);
        }

        /// <summary>
        /// Maps an opening's 2D coordinates onto the plane by going along Normal from the base
        /// plane. Each point is the base point plus X*Vector plus Y*YVector, moved along Normal by
        /// a distance found with the plane's valvavan product.
        /// </summary>
        public override PointArray GetOpeningPoints(int index, Plane plane)
        {
            // plane.Point, not BasePoint, is the origin for the 2D offsets. Passing PlaneOfLower
            // or PlaneOfUpper therefore places the same opening on that face.
            Point2DArray points = openingList.GetOpeningPoints2D(index);
            PointArray curPoints = new PointArray(points.Count);
            Point downOfXP;

            Point horizontalVector = this.Vector;
            Point horizontalVerticalVector = this.YVector;

            double valvavan = Point.Valvavan(plane.Normal, this.Normal);

            // When plane.Normal and Normal give a Valvavan near zero, no placement is possible and
            // an empty list is returned.
            if (Calc.IsNearZero(valvavan))
            {
                GC.KeepAlive(this);
                return curPoints;
            }
            // A circular opening yields a single point, its centre. Callers read [0] and build the
            // full circle from GetOpeningEditCircle.
            if (openingList.IsCircle(index))
            {
                Circle circle = GetOpeningEditCircle(index);
                {
                    Point resulVerticalVector = horizontalVerticalVector * circle.Center.Y;
                    Point resulHorizontalVector = horizontalVector * circle.Center.X;
                    downOfXP = plane.Point + resulHorizontalVector + resulVerticalVector;
                }
                Point vector = plane.Point - downOfXP;
                double v = Point.Valvavan(plane.Normal, vector);

                curPoints.Add(this.Normal * (v / valvavan) + downOfXP);
            }
            else
            {
                for (int iloop = 0; iloop < points.Count; iloop++)
                {
                    Point2D item = points[iloop];
                    Point resulVerticalVector = horizontalVerticalVector * item.Y;
                    Point resulHorizontalVector = horizontalVector * item.X;
                    // For example, the 2D point (500, 200) starts at plane.Point + 500 x Vector +
                    // 200 x YVector. It is then moved along Normal by v / valvavan.
                    downOfXP = plane.Point + resulHorizontalVector + resulVerticalVector;
                    Point vector = plane.Point - downOfXP;
                    double v = Point.Valvavan(plane.Normal, vector);

                    curPoints.Add(this.Normal * (v / valvavan) + downOfXP);
                }
            }
            GC.KeepAlive(this);
            return curPoints;
        }
        /// <summary>
        /// Returns the stored 2D coordinates, not world points.
        /// </summary>
        public override Point2DArray GetOpeningVertexs(int index)
        {
            Point2DArray result = openingList.GetOpeningPoints2D(index);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Links are rewritten before the list entry disappears, and later openings shift down by
        /// one in both.
        /// </summary>
        public override void RemoveOpeningAt(int index)
        {
            Backup();
            DeleteOpeningChangeLinkedItem(index);
            openingList.RemoveAt(index);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Empties the opening list.
        /// </summary>
        public override void ClearOpening()
        {
            Backup();
            openingList.Clear();
            GC.KeepAlive(this);
        }
        public override int GetOpeningCount()
        {
            int count = openingList.Count();
            GC.KeepAlive(this);
            return count;
        }

        /// <summary>
        /// Removes every opening that has no part inside the outline, whose Spatial result lacks
        /// the In bit, and fixes links to match. Size and vertex edits call it.
        /// </summary>
        public override void OptimizationOpenings()
        {
            List<int> deleteIndexs = new List<int>();

            for (int index = 0; index < openingList.Count(); index++)
            {
                if (openingList.IsCircle(index))
                {
                    Circle circle = GetOpeningEditCircle(index);

                    Point center = GetOpeningPoints(index)[0];
                    circle.Center = center;
                    // The global divide level is forced to 5 while the circle is divided, then
                    // restored so other drawing keeps its own level.
                    int priorLevel = Application.DrawingSettings.DivideLevel;
                    Application.DrawingSettings.DivideLevel = 5;
                    Point2DArray points = polyface.CreateOpeningPoints(circle.Divide(Calc.DefaultDivideSetting));
                    Application.DrawingSettings.DivideLevel = priorLevel;
                    // The flags are masked with In, so an opening that only partly overlaps the
                    // outline is kept.
                    if ((SpatialResult)((Int32)polyface.Vertexs.Spatial(points) & (Int32)SpatialResult.In) == SpatialResult.None)
                    {
                        deleteIndexs.Add(index);
                    }
                }
                else
                {
                    if ((SpatialResult)((Int32)polyface.Vertexs.Spatial(openingList.GetOpeningPoints2D(index)) & (Int32)SpatialResult.In) == SpatialResult.None)
                    {
                        deleteIndexs.Add(index);
                    }
                }

            }
            // Links are fixed from the highest index down. For example, with 1 and 3 marked,
            // handling 3 first leaves index 1 unchanged for the second pass, whereas the other
            // order would renumber 3 to 2 first.
            for (int index = deleteIndexs.Count - 1; index >= 0; index--)
            {
                DeleteOpeningChangeLinkedItem(deleteIndexs[index]);
            }

            // Marked entries are nulled first and removed afterwards, so the marked indices stay
            // valid while links are rewritten.
            for (int index = 0; index < deleteIndexs.Count; index++)
            {
                openingList.SetOpeningPoints(deleteIndexs[index], null);
            }

            int count = openingList.Count();
            for (int index = 0; index < count; index++)
            {
                // Removes the nulled entries. Stepping back after each removal keeps the next
                // entry from being skipped.
                if (openingList.GetOpeningPoints2D(index) == null)
                {
                    openingList.RemoveAt(index);
                    count--; index--;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Openings share the roof's own frame.
        /// </summary>
        public override Point OpeningVector
        {
            get
            {
                return this.Vector;
            }
        }

        public override Point OpeningNormal
        {
            get
            {
                return this.Normal;
            }
        }

        /// <summary>
        /// Applies the same containment test as OptimizationOpenings without changing anything, and
        /// returns true at the first opening lying wholly outside.
        /// </summary>
        public override bool IsOpeningError()
        {
            for (int index = 0; index < openingList.Count(); index++)
            {
                if (openingList.IsCircle(index))
                {
                    Circle circle = GetOpeningEditCircle(index);

                    Point center = GetOpeningPoints(index)[0];
                    circle.Center = center;
                    int priorLevel = Application.DrawingSettings.DivideLevel;
                    Application.DrawingSettings.DivideLevel = 5;
                    Point2DArray points = polyface.CreateOpeningPoints(circle.Divide(Calc.DefaultDivideSetting));
                    Application.DrawingSettings.DivideLevel = priorLevel;
                    if ((SpatialResult)((Int32)polyface.Vertexs.Spatial(points) & (Int32)SpatialResult.In) == SpatialResult.None)
                    {
                        return true;
                    }
                }
                else
                {
                    if ((SpatialResult)((Int32)polyface.Vertexs.Spatial(openingList.GetOpeningPoints2D(index)) & (Int32)SpatialResult.In) == SpatialResult.None)
                    {
                        return true;
                    }
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        #endregion

        #region IEntityEdit メソッド
        /// <summary>
        /// A new roof filled through Copy, so the clone gets its own polyface and opening list.
        /// </summary>
        public override DbEntity Clone()
        {
            ARoof entity = new ARoof();
            entity.Copy(this);
            return entity;
        }
        /// <summary>
        /// Copies the base data first, then roof fields only when the source is an ARoof.
        /// </summary>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
            ARoof entity = sourceEntity as ARoof;
            if (entity != null)
            {
                polyface.Copy(entity.polyface);
                type = entity.type;
                baseFloorName = entity.baseFloorName;
                thickness = entity.thickness;
                normalOfUpper = entity.normalOfUpper;

                paint = entity.paint;			//塗りつぶし方法
                penColor = entity.penColor;			//ペン・カラー
                penWidth = entity.penWidth;			//ペン・幅
                penPattern = entity.penPattern;		//ペン・パターン
                hatchStyle = entity.hatchStyle;		//ハッチ・スタイル
                // Reads the source through HatchPitch, so an unset source pitch becomes the
                // style's default pitch in the copy.
                hatchPitch = entity.HatchPitch;		//ハッチ・ピッチ
                hatchWidth = entity.hatchWidth;		//ハッチ・太さ

                cgColor = entity.cgColor;             //CGカラー
                
                // Clears before copying so existing openings are replaced, not appended to.
                openingList.Clear();
                openingList.Copy(entity.openingList);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The keys must match Write. The type uses the key "BeamType", and renaming it would stop
        /// existing data from loading.
        /// </summary>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);
            reader.ReadEnum<RoofType>("BeamType", ref type);
            reader.ReadPoint("BasePoint", ref polyface.Point);
            reader.ReadVector("Vector", ref polyface.Vector);
            reader.ReadVector("Normal", ref polyface.Normal);
            reader.ReadString("BaseFloorName", ref baseFloorName);
            reader.ReadDouble("Thickness", ref thickness);
            reader.ReadVector("NormalOfUpper", ref normalOfUpper);

            reader.ReadInt16("PenColor", ref penColor);			//ペン・カラー
            reader.ReadInt16("PenWidth", ref penWidth);			//ペン・幅
            reader.ReadInt16("PenPattern", ref penPattern);		//ペン・パターン
            reader.ReadInt16("HatchStyle", ref hatchStyle);		//ハッチ・スタイル
            reader.ReadSingle("HatchPitch", ref hatchPitch);		//ハッチ・ピッチ
            reader.ReadInt16("HatchWidth", ref hatchWidth);		//ハッチ・太さ
            reader.ReadEnum<PaintFlags>("Paint", ref paint);			//塗りつぶし方法

            // When "CGColor" is absent, the colour is taken from the pen colour's palette entry if
            // that index is valid, and 0 otherwise.
            if (reader.ReadUInt32("CGColor", ref cgColor) == false)
            {
                int penIndex = PenColor;
                if (Application.Colors.IsEnableIndex(penIndex))
                    cgColor = (uint)Application.Colors[penIndex].Color.ToArgb();
                else
                    cgColor = 0;
            }

            int pointCount = 0;
            // Two outline formats are accepted: "VertexCount" with 2D X./Y. entries, or
            // "PointCount" with 3D "Point[i]" entries that go through SetPoints.
            if (reader.ReadInt32("VertexCount", ref pointCount) == true)
            {
                polyface.Vertexs.Capacity = pointCount;
                for (int iloop = 0; iloop < pointCount; iloop++)
                {
                    Point2D point = new Point2D();
                    reader.ReadDouble("X." + iloop.ToString(), ref point.X);
                    reader.ReadDouble("Y." + iloop.ToString(), ref point.Y);
                    polyface.Vertexs.Add(point);
                }
            }
            else
            {
                PointArray points = new PointArray();
                if (reader.ReadInt32("PointCount", ref pointCount))
                {
                    for (int iloop = 0; iloop < pointCount; iloop++)
                    {
                        Point point = new Point();
                        reader.ReadPoint("Point[" + iloop + "]", ref point);
                        points.Add(point);
                    }
                    polyface.SetPoints(points);
                }
            }
            // Each opening's "VertexCount" decides its form. A count of 1 means a circle stored as
            // centre and radius.
            int openingCount = 0;
            if (reader.ReadInt32("OpeningCount", ref openingCount))
            {

                openingList.SetCapacity(openingCount);
                for (int subNumber = 0; subNumber < openingCount; subNumber++)
                {

                    int count = 0;
                    reader.ReadInt32("Opening." + subNumber.ToString() + ".VertexCount", ref count);

                    if (count == 1)//円形なら,Centerのみが登録される
                    {
                        Point2D center = new Point2D();
                        double radius = 0;

                        reader.ReadDouble("Opening." + subNumber.ToString() + ".X.Center", ref center.X);
                        reader.ReadDouble("Opening." + subNumber.ToString() + ".Y.Center", ref center.Y);
                        reader.ReadDouble("Opening." + subNumber.ToString() + ".Radius", ref radius);

                        openingList.Add(center, radius);
                    }
                    else
                    {
                        Point2DArray subOpening = new Point2DArray();
                        subOpening.Capacity = count;
                        for (int point = 0; point < count; point++)
                        {
                            Point2D p = new Point2D();
                            reader.ReadDouble("Opening." + subNumber.ToString() + ".X." + point.ToString(), ref p.X);
                            reader.ReadDouble("Opening." + subNumber.ToString() + ".Y." + point.ToString(), ref p.Y);
                            subOpening.Add(p);
                        }
                        openingList.Add(subOpening);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// writer にシェイプのプロパティを書き込む
        /// </summary>
        /// <param name="writer">書き込み内容を保持する DictionaryWriter のインスタンス</param>
        public override void Write(DictionaryWriter writer)
        {
            // Writes under the same keys Read expects, with vertices always in the 2D
            // "VertexCount" form.
            base.Write(writer);
            writer.WriteEnum<RoofType>("BeamType", type);
            writer.WritePoint("BasePoint", polyface.Point);
            writer.WriteVector("Vector", polyface.Vector);
            writer.WriteVector("Normal", polyface.Normal);
            writer.WriteString("BaseFloorName", baseFloorName);
            writer.WriteDouble("Thickness", thickness);
            writer.WriteVector("NormalOfUpper", normalOfUpper);
            writer.WriteInt16("PenColor", penColor);			//ペン・カラー
            writer.WriteInt16("PenWidth", penWidth);			//ペン・幅
            writer.WriteInt16("PenPattern", penPattern);		//ペン・パターン
            writer.WriteInt16("HatchStyle", hatchStyle);		//ハッチ・スタイル
            writer.WriteSingle("HatchPitch", hatchPitch);		//ハッチ・ピッチ
            writer.WriteInt16("HatchWidth", hatchWidth);		//ハッチ・太さ
            writer.WriteEnum<PaintFlags>("Paint", paint);			//塗りつぶし方法

            writer.WriteUInt32("CGColor", cgColor);               //CGカラー
            //頂点
            int pointCount = polyface.Vertexs.Count;
            // The vertex count is written before the X./Y. pairs so Read can size and loop over
            // them.
            writer.WriteInt32("VertexCount", pointCount);
            for (int iloop = 0; iloop < pointCount; iloop++)
            {
                writer.WriteDouble("X." + iloop.ToString(), polyface.Vertexs[iloop].X);
                writer.WriteDouble("Y." + iloop.ToString(), polyface.Vertexs[iloop].Y);
            }
            {
                // Removes null opening entries from the live list before counting, so Write
                // changes openingList as a side effect.
                int count = openingList.Count();
                for (int index = 0; index < count; index++)
                {
                    if (openingList.GetOpeningPoints2D(index) == null)
                    {
                        openingList.RemoveAt(index);
                        count--; index--;
                    }
                }
            }

            //内部
            int openingCount = openingList.Count();
            writer.WriteInt32("OpeningCount", openingCount);
            for (int subNumber = 0; subNumber < openingCount; subNumber++)
            {
                // Circles are saved with VertexCount 1 plus centre and radius, matching Read's
                // circle branch.
                if (openingList.IsCircle(subNumber))
                {
                    Circle circle = GetOpeningEditCircle(subNumber);
                    writer.WriteInt32("Opening." + subNumber.ToString() + ".VertexCount", 1);
                    writer.WriteDouble("Opening." + subNumber.ToString() + ".X.Center", circle.Center.X);
                    writer.WriteDouble("Opening." + subNumber.ToString() + ".Y.Center", circle.Center.Y);
                    writer.WriteDouble("Opening." + subNumber.ToString() + ".Radius", circle.Radius);
                }
                else
                {
                    int count = openingList.GetOpeningPoints2D(subNumber).Count;
                    writer.WriteInt32("Opening." + subNumber.ToString() + ".VertexCount", count);
                    for (int point = 0; point < count; point++)
                    {
                        writer.WriteDouble("Opening." + subNumber.ToString() + ".X." + point.ToString(), openingList.GetOpeningPoints2D(subNumber)[point].X);
                        writer.WriteDouble("Opening." + subNumber.ToString() + ".Y." + point.ToString(), openingList.GetOpeningPoints2D(subNumber)[point].Y);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Lets the base class handle a name first. Roof names then go through the public setters,
        /// so rounding, Backup() and opening cleanup apply. "HeightSize" sets Height and
        /// "BottomHeight" sets IntervalFromBottom. Unknown names return false.
        /// </summary>
        public override bool SetParameter(string name, string value)
        {
            if (base.SetParameter(name, value))
                return true;
            if (name == "Normal")
            {
                Point normal = Point.Parse(value);
                this.Normal = normal;
                return true;
            }
            else if (name == "Vector")
            {
                Point vector = Point.Parse(value);
                this.Vector = vector;
                return true;
            }
            else if (name == "PenColor") { this.PenColor = StringConvert.ToInt16(value); return true; }
            else if (name == "PenWidth") { this.PenWidth = StringConvert.ToInt16(value); return true; }
            else if (name == "PenPattern") { this.PenPattern = StringConvert.ToInt16(value); return true; }
            else if (name == "HatchStyleType") { this.HatchStyleType = StringConvert.ToInt16(value); return true; }
            else if (name == "HatchPitch") { this.HatchPitch = StringConvert.ToSingle(value); return true; }
            else if (name == "HatchWidth") { this.HatchWidth = StringConvert.ToInt16(value); return true; }
            else if (name == "Paint") { this.Paint = StringConvert.ToEnum<PaintFlags>(value); return true; }
            else if (name == "CGColor") { this.CGColor = StringConvert.ToUInt32(value); return true; }
            else if (name == "RoofType") { this.Type = StringConvert.ToEnum<RoofType>(value); return true; }
            else if (name == "HeightSize") { this.Height = StringConvert.ToDouble(value); return true; }
            else if (name == "Width") { this.Width = StringConvert.ToDouble(value); return true; }
            else if (name == "Thickness") { this.Thickness = StringConvert.ToDouble(value); return true; }
            else if (name == "NormalOfUpper")
            {
                Point normalOfUpper = Point.Parse(value);
                this.NormalOfUpper = normalOfUpper;
                return true;
            }
            else if (name == "BottomHeight") { this.IntervalFromBottom = StringConvert.ToDouble(value); return true; }
            else if (name == "BaseFloorName") { this.BaseFloorName = value; return true; }
            else if (name == "BasePoint")
            {
                Point basePoint = Point.Parse(value);
                this.BasePoint = basePoint;
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Runs every check rather than stopping at the first failure: thickness below 0.01, width
        /// below 1, height below 1. A null errs still gets the false result, just without messages.
        /// </summary>
        public override bool CheckParameters(System.Collections.Specialized.StringCollection errs)
        {
            bool result = true;
            if (Thickness < 0.01)
            {
                result = false;
                if (errs != null)
                    errs.Add("厚みに0以下の数値は指定できません");
            }

            if (Width < 1)
            {
                result = false;
                if (errs != null)
                    errs.Add("横に1未満の数値は指定できません");
            }

            if (Height < 1)
            {
                result = false;
                if (errs != null)
                    errs.Add("縦に1未満の数値は指定できません");
            }

            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// Properties that can be driven by parameter links. The list matches GetPropertyIDs except
        /// for the formatted size.
        /// </summary>
        public override System.Collections.Specialized.StringCollection GetParameterNamesOfParameterLink()
        {
            System.Collections.Specialized.StringCollection names = base.GetParameterNamesOfParameterLink();
            names.Add("Design.PenColor");
            names.Add("Design.PenWidth");
            names.Add("Design.PenPattern");
            names.Add("Design.HatchStyleType");
            names.Add("Design.HatchPitch");
            names.Add("Design.HatchWidth");
            names.Add("Design.Paint");
            names.Add("Design.CGColor");
            names.Add("Route.RoofType");
            names.Add("Route.HeightSize");
            names.Add("Route.Width");
            names.Add("Route.Thickness");
            names.Add("Route.BottomHeight");
            names.Add("Route.BaseFloorName");
            names.Add("Route.Area");
            names.Add("Geometry.BasePoint");
            GC.KeepAlive(this);
            return names;
        }

        /// <summary>
        /// Properties shown for a roof, in display order, after the base class's own.
        /// </summary>
        public override System.Collections.Specialized.StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            System.Collections.Specialized.StringCollection names = base.GetPropertyIDs(arg);

            names.Add("Design.PenColor");
            names.Add("Design.PenWidth");
            names.Add("Design.PenPattern");
            names.Add("Design.HatchStyleType");
            names.Add("Design.HatchPitch");
            names.Add("Design.HatchWidth");
            names.Add("Design.Paint");
            names.Add("Design.CGColor");

            names.Add("Route.RoofType");
            names.Add("Route.HeightSize");
            names.Add("Route.Width");
            names.Add("Route.Thickness");
            names.Add("Route.BottomHeight");
            names.Add("Route.BaseFloorName");

            names.Add("Route.Area");
            names.Add("Geometry.BasePoint");

            names.Add("FormatedString.FormatedSize");
            GC.KeepAlive(this);
            return names;
        }
        /// <summary>
        /// Fills in a state only when the base class returns None. Hatch pitch and width are
        /// read-only while HatchStyleType is 0 or below. Area and FormatedSize are always
        /// read-only.
        /// </summary>
        public override DbEntity.PropertyState GetPropertyState(string propertyID)
        {
            DbEntity.PropertyState state = base.GetPropertyState(propertyID);
            if (state == DbEntity.PropertyState.None)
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

                else if (propertyID == "Route.RoofType")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Route.HeightSize")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Route.Width")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Route.Thickness")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Route.BottomHeight")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Route.BaseFloorName")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "Route.Area")
                {
                    state = PropertyState.ReadOnly;
                }
                else if (propertyID == "Geometry.BasePoint")
                {
                    state = PropertyState.Normal;
                }
                else if (propertyID == "FormatedString." + "FormatedSize")
                {
                    state = PropertyState.ReadOnly;
                }
            }
            GC.KeepAlive(this);
            return state;
        }
        /// <summary>
        /// One measurable edge ID per point on the lower face, then per point on the upper face.
        /// </summary>
        public override System.Collections.Specialized.StringCollection GetMeasureIDs(GetMeasureIDsArg arg)
        {
            System.Collections.Specialized.StringCollection measure = new System.Collections.Specialized.StringCollection();

            PolyfaceSolid solid = GetPolyfaceSolid();
            {
                PointArray points = this.polyface.GetPoints(solid.PlaneOfLower);
                for (int iloop = 0; iloop < points.Count; iloop++)
                {
                    measure.Add("Line." + PrmName.get_OnLinesOfLower(iloop));
                }
            }

            {
                PointArray points = this.polyface.GetPoints(solid.PlaneOfUpper);
                for (int iloop = 0; iloop < points.Count; iloop++)
                {
                    measure.Add("Line." + PrmName.get_OnLinesOfUpper(iloop));
                }
                GC.KeepAlive(this);
                return measure;
            }
        }

        /// <summary>
        /// Builds the display entity. It gathers an envelope when hidden lines are not finished,
        /// draws the primitives with opening edges added to that envelope, and for a clipped roof
        /// also draws an unclipped ghost pass.
        /// </summary>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            DrawEntity drawEntity = CreateBasicDrawEntity(drawingSurface);
            if (drawEntity == null) return null;

            EnvelopeData ev = null;
            {
                // Temporary-colour entities skip primitive-based envelope data and the clip check.
                byte fromPrimitives = (byte)(drawEntity.TemporaryColor ? 0 : 1);
                if (!drawEntity.FinishedHiddenLine)
                {
                    ev = GetEnvelopeData(drawingSurface, fromPrimitives == 1);
                    if (ev != null)
                    {
                        ev.Transform(drawingSurface, false);
                    }
                }

            }

            System.Drawing.Color checkColor = new System.Drawing.Color();
            if (CheckMode == true)
            {
                checkColor = GetDisplayCheckColor();
            }

            List<Line> opening = new List<Line>();
            bool clipped = false;
            byte done = (byte)(drawEntity.TemporaryColor ? 0 : 1);
            PrimitiveList primitives = GetPrimitives(drawingSurface, done == 1, ref clipped, opening);

            // When the roof was clipped and clipped parts are shown, the roof is drawn again
            // without a clip check. That pass uses pen colour 1000, no hidden-line processing and
            // its own envelope.
            if (clipped && IsShowClipped(drawingSurface))
            {
                EnvelopeData ivd = GetEnvelopeData(drawingSurface, false);
                if (ivd != null)
                {
                    ivd.Transform(drawingSurface, false);
                }
                List<Line> ilines = new List<Line>();
                {
                    PrimitiveList ipls = GetPrimitives(drawingSurface, false, ref clipped, ilines);
                    if (ilines.Count > 0)
                    {
                        if (ivd == null)
                        {
                            ivd = new EnvelopeData();
                        }

                        foreach (Line line in ilines)
                        {
                            Line mline = line;
                            Matrix matrix = drawingSurface.TransformMatrix;
                            mline.op_MultiplicationAssignment(matrix);
                            mline.op_MultiplicationAssignment(drawingSurface.TransformScale);

                            ivd.AddLine(mline.S, mline.E);
                        }
                    }
                    foreach (Primitive item in ipls)
                    {
                        Primitive pli = item.Clone();
                        pli.HL_NoneHiddenLine = true;
                        pli.SetPenColor((short)1000);
                        pli.AddDrawItemsToDrawEntity(drawEntity, drawingSurface, ivd);
                    }
                }
            }
            // Opening edges are moved into view space with the surface's matrix and scale before
            // joining the envelope, which is built after transformation.
            if (!drawEntity.FinishedHiddenLine && opening.Count != 0)
            {
                if (ev == null)
                {
                    ev = new EnvelopeData();
                }

                foreach (Line line in opening)
                {
                    Line mline = line;
                    Matrix matrix = drawingSurface.TransformMatrix;
                    mline.op_MultiplicationAssignment(matrix);
                    mline.op_MultiplicationAssignment(drawingSurface.TransformScale);
                    ev.AddLine(mline.S, mline.E);
                }
            }

            foreach (Primitive primitive in primitives)
            {
                // In drawing comparison, invisible fills become background fills.
                if (DrawingsComparison && primitive.Paint == PaintFlags.Invisible) primitive.Paint = PaintFlags.Background;

                if (CheckMode == true)
                {
                    primitive.SetPenColor(checkColor);
                }

                primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface, ev);
            }
            GC.KeepAlive(this);
            return drawEntity;
        }
        /// <summary>
        /// Snap points: lower-face vertices and edges, upper-face vertices and edges, and
        /// connecting lines from each lower vertex to the upper vertex with the same index. Both
        /// faces are expected to yield the same number of points.
        /// </summary>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            PolyfaceSolid solid = GetPolyfaceSolid();

            SearchPoints points = new SearchPoints();

            PointArray lowerPoints = this.polyface.GetPoints(solid.PlaneOfLower);
            {
                for (int iloop = 0; iloop < lowerPoints.Count; iloop++)
                {
                    points.AddPoint(PrmName.get_PassPointsOfLower(iloop), lowerPoints[iloop], drawingSurface);
                    Point sp = lowerPoints[iloop];
                    Point ep = (iloop == lowerPoints.Count - 1) ? lowerPoints[0] : lowerPoints[iloop + 1];
                    Line line = new Line(sp, ep);
                    points.AddOnLine(PrmName.get_OnLinesOfLower(iloop), line, drawingSurface);
                }
            }

            {
                PointArray objPoints = this.polyface.GetPoints(solid.PlaneOfUpper);

                for (int iloop = 0; iloop < objPoints.Count; iloop++)
                {
                    points.AddPoint(PrmName.get_PassPointsOfUpper(iloop), objPoints[iloop], drawingSurface);
                    Point sp = objPoints[iloop];
                    Point ep = (iloop == objPoints.Count - 1) ? objPoints[0] : objPoints[iloop + 1];
                    Line line = new Line(sp, ep);
                    points.AddOnLine(PrmName.get_OnLinesOfUpper(iloop), line, drawingSurface);

                    Point ep1 = objPoints[iloop];
                    Point sp1 = lowerPoints[iloop];
                    Line line1 = new Line(sp1, ep1);
                    points.AddOnLine(PrmName.get_OnLines(iloop), line1, drawingSurface);
                }
            }
            // Lower opening points are kept in this array so the upper loop can connect each lower
            // point to its upper counterpart.
            PointArray[] openingPoints = new PointArray[this.GetOpeningCount()];

            for (int subNumber = 0; subNumber < this.GetOpeningCount(); subNumber++)
            {

                openingPoints[subNumber] = this.GetOpeningPoints(subNumber, solid.PlaneOfLower);

                // A circular opening snaps to its circle, its four Edges points and its centre.
                if (openingList.IsCircle(subNumber))
                {
                    Circle circle = GetOpeningEditCircle(subNumber);
                    Point c = openingPoints[subNumber][0];
                    circle.Center = c;
                    points.AddOnLine(PrmName.get_OnLinesOpeningOfLower(subNumber, 0), circle, drawingSurface);
                    points.AddPoint(PrmName.get_OpeningCenterPointsOfLower(subNumber, 0), circle.Edges[0], drawingSurface);
                    points.AddPoint(PrmName.get_OpeningCenterPointsOfLower(subNumber, 1), circle.Edges[1], drawingSurface);
                    points.AddPoint(PrmName.get_OpeningCenterPointsOfLower(subNumber, 2), circle.Edges[2], drawingSurface);
                    points.AddPoint(PrmName.get_OpeningCenterPointsOfLower(subNumber, 3), circle.Edges[3], drawingSurface);
                    points.AddPoint(PrmName.get_OpeningCentersOfLower(subNumber), circle.Center, drawingSurface);
                }
                else
                {
                    for (int iloop = 0; iloop < openingPoints[subNumber].Count; iloop++)
                    {
                        Point point = openingPoints[subNumber][iloop];
                        points.AddPoint(PrmName.get_OpeningPassPointsOfLower(subNumber, iloop), point, drawingSurface);
                        Point sp = openingPoints[subNumber][iloop];
                        Point ep = iloop == openingPoints[subNumber].Count - 1 ? openingPoints[subNumber][0] : openingPoints[subNumber][iloop + 1];
                        Line line = new Line(sp, ep);
                        points.AddOnLine(PrmName.get_OnLinesOpeningOfLower(subNumber, iloop), line, drawingSurface);
                    }
                }
            }
            // Upper openings are placed on PlaneOfUpper. Polygon openings also get lower-to-upper
            // connecting lines.
            PointArray[] upperOpeningPoints = new PointArray[this.GetOpeningCount()];

            for (int subNumber = 0; subNumber < this.GetOpeningCount(); subNumber++)
            {
                upperOpeningPoints[subNumber] = GetOpeningPoints(subNumber, solid.PlaneOfUpper);

                if (openingList.IsCircle(subNumber))
                {
                    Circle circle = GetOpeningEditCircle(subNumber);
                    Point c = upperOpeningPoints[subNumber][0];
                    circle.Center = c;
                    points.AddOnLine(PrmName.get_OnLinesOpeningOfUpper(subNumber, 0), circle, drawingSurface);
                    points.AddPoint(PrmName.get_OpeningCenterPointsOfUpper(subNumber, 0), circle.Edges[0], drawingSurface);
                    points.AddPoint(PrmName.get_OpeningCenterPointsOfUpper(subNumber, 1), circle.Edges[1], drawingSurface);
                    points.AddPoint(PrmName.get_OpeningCenterPointsOfUpper(subNumber, 2), circle.Edges[2], drawingSurface);
                    points.AddPoint(PrmName.get_OpeningCenterPointsOfUpper(subNumber, 3), circle.Edges[3], drawingSurface);
                    points.AddPoint(PrmName.get_OpeningCentersOfUpper(subNumber), circle.Center, drawingSurface);
                }
                else
                {
                    for (int iloop = 0; iloop < upperOpeningPoints[subNumber].Count; iloop++)
                    {
                        Point point = upperOpeningPoints[subNumber][iloop];
                        points.AddPoint(PrmName.get_OpeningPassPointsOfUpper(subNumber, iloop), point, drawingSurface);
                        Point sp = upperOpeningPoints[subNumber][iloop];
                        Point ep = iloop == upperOpeningPoints[subNumber].Count - 1 ? upperOpeningPoints[subNumber][0] : upperOpeningPoints[subNumber][iloop + 1];
                        Line line = new Line(sp, ep);
                        points.AddOnLine(PrmName.get_OnLinesOpeningOfUpper(subNumber, iloop), line, drawingSurface);

                        Point ep1 = upperOpeningPoints[subNumber][iloop];
                        Point sp1 = openingPoints[subNumber][iloop];
                        Line line1 = new Line(sp1, ep1);
                        points.AddOnLine(PrmName.get_OnLinesOpening(subNumber, iloop), line1, drawingSurface);
                    }
                }
            }
            {
                Point point = BasePoint;
                points.AddPoint("BasePoint", point, drawingSurface);
                GC.KeepAlive(this);
                return points;
            }
        }
        /// <summary>
        /// Builds edit handles from named points read through GetParameter; param is overwritten on
        /// each call. Lower-face side handles resize along the local axes, the centre handles
        /// change thickness, upper-face side handles tilt the top, and the last two move and
        /// rotate.
        /// </summary>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            Trackers trackers = new Trackers();

            string param = null;
            param = null;
            GetParameter("RightPointOfLower", ref param);
            Point iright = Point.Parse(param);
            GetParameter("TopPointOfLower", ref param);
            Point itop = Point.Parse(param);
            GetParameter("LeftPointOfLower", ref param);
            Point ileft = Point.Parse(param);
            GetParameter("BottomPointOfLower", ref param);
            Point ibottom = Point.Parse(param);
            GetParameter("CenterPointOfLower", ref param);
            Point icenter = Point.Parse(param);
            GetParameter("RightPointOfUpper", ref param);
            Point urit = Point.Parse(param);
            GetParameter("TopPointOfUpper", ref param);
            Point utop = Point.Parse(param);
            GetParameter("LeftPointOfUpper", ref param);
            Point uleft = Point.Parse(param);
            GetParameter("BottomPointOfUpper", ref param);
            Point ubott = Point.Parse(param);
            GetParameter("CenterPointOfUpper", ref param);
            Point ucent = Point.Parse(param);

            Point ivec = YVector;

            //平面下上
            {
                Tracker t = CreateModifyOnAxisTracker(drawingSurface, "TopPointOfLower", itop, itop, ivec);
                if (t != null) { t.Mode = TrackerMode.Mode1; trackers.Add(t); }
            }

            //平面下下
            {
                Point vec = -YVector;
                Tracker t = CreateModifyOnAxisTracker(drawingSurface, "BottomPointOfLower", ibottom, ibottom, vec);
                if (t != null) { t.Mode = TrackerMode.Mode1; trackers.Add(t); }
            }

            //平面下左
            {
                Point vec = -Vector;
                Tracker t = CreateModifyOnAxisTracker(drawingSurface, "LeftPointOfLower", ileft, ileft, vec);
                if (t != null) { t.Mode = TrackerMode.Mode1; trackers.Add(t); }
            }

            //平面下右
            {
                Point vec = Vector;
                Tracker t = CreateModifyOnAxisTracker(drawingSurface, "RightPointOfLower", iright, iright, vec);
                if (t != null) { t.Mode = TrackerMode.Mode1; trackers.Add(t); }
            }

            //平面下中,平面上中
            {
                // The lower centre handle drags against Normal and the upper one along it. Both
                // feed ModifyOnAxis's thickness branch.
                Point vec = -Normal;
                Tracker t = CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLower", icenter, icenter, vec);
                if (t != null) { trackers.Add(t); }

                Point vec1 = Normal;
                Tracker t1 = CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", ucent, ucent, vec1);
                if (t1 != null) { trackers.Add(t1); }
            }

            //平面上上
            {
                Point vec = Normal;
                // Upper side handles drag along Normal and reach ModifyTilt.
                Tracker t = CreateModifyTiltTracker(drawingSurface, "TopPointOfUpper", utop, utop, vec);
                if (t != null) { t.Mode = TrackerMode.Mode2; trackers.Add(t); }
            }

            //平面上下
            {
                Point vec = Normal;
                Tracker t = CreateModifyTiltTracker(drawingSurface, "BottomPointOfUpper", ubott, ubott, vec);
                if (t != null) { t.Mode = TrackerMode.Mode2; trackers.Add(t); }
            }

            //平面上左
            {
                Point vec = Normal;
                Tracker t = CreateModifyTiltTracker(drawingSurface, "LeftPointOfUpper", uleft, uleft, vec);
                if (t != null) { t.Mode = TrackerMode.Mode2; trackers.Add(t); }
            }

            //平面上右
            {
                Point vec = Normal;
                Tracker t = CreateModifyTiltTracker(drawingSurface, "RightPointOfUpper", urit, urit, vec);
                if (t != null) { t.Mode = TrackerMode.Mode2; trackers.Add(t); }
            }

            {
                Point p = BasePoint;
                Tracker t = CreateMoveTracker(drawingSurface, p);
                if (t != null) { t.Mode = TrackerMode.Mode1; trackers.Add(t); }
            }
            {
                Point n = Vector;
                Point base1 = Normal;
                Point base2 = BasePoint;
                Tracker t = CreateRotateTracker(drawingSurface, base2, GetRotateTrackerAngle(base1, n, null));
                if (t != null) { t.Mode = TrackerMode.Mode1; trackers.Add(t); }
            }

            GC.KeepAlive(this);
            return trackers;
        }

        /// <summary>
        /// Same envelope handling as CreateDrawEntity but simpler: the base envelope plus
        /// transformed opening edges, with the clip check on.
        /// </summary>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
        {
            HiddenEntity hiddenEntity = CreateBasicHiddenEntity(drawingSurface, gap);
            if (hiddenEntity == null) return null;

            EnvelopeData ev = base.GetEnvelopeData(drawingSurface);
            if (ev != null)
            {
                ev.Transform(drawingSurface, false);
            }

            List<Line> opening = new List<Line>();

            PrimitiveList primitives = GetPrimitives(drawingSurface, true, opening);
            if (opening.Count != 0)
            {
                if (ev == null)
                {
                    ev = new EnvelopeData();
                }

                foreach (Line line in opening)
                {
                    Line mline = line;
                    Matrix matrix = drawingSurface.TransformMatrix;
                    mline.op_MultiplicationAssignment(matrix);
                    mline.op_MultiplicationAssignment(drawingSurface.TransformScale);
                    ev.AddLine(mline.S, mline.E);
                }
            }

            foreach (Primitive primitive in primitives)
            {
                primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface, ev);
            }

            GC.KeepAlive(this);
            return hiddenEntity;
        }
        /// <summary>
        /// Shading uses the full primitive list with no drawing surface. In check mode, each
        /// primitive is recoloured.
        /// </summary>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            ShadingEntity shadingEntity = CreateBasicShadingEntity(shadingDocument);
            if (shadingEntity == null) return null;

            System.Drawing.Color checkColor = new System.Drawing.Color();
            if (CheckMode == true)
            {
                checkColor = GetDisplayCheckColor();
            }

            foreach (Primitive primitive in GetPrimitives((IDrawingSurface)null))
            {
                if (CheckMode == true)
                {
                    primitive.SetCGColor(checkColor);
                }

                primitive.AddShadingItemsToShadingEntity(shadingEntity, (ShadingCreateSettings)shadingDocument.Settings);
            }

            GC.KeepAlive(this);
            return shadingEntity;
        }

        #endregion
        /// <summary>
        /// This overload fills only the box centre, with the base point. The parameterless overload
        /// uses the solid's real bounds.
        /// </summary>
        public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
        {
            Box boundingBox;
            boundingBox = default(Box);
            Point center = this.BasePoint;
            boundingBox.Center = center;
            return boundingBox;
        }
        /// <summary>
        /// Bounds of the full solid from GetPolyfaceSolid.
        /// </summary>
        public override Box GetBoundingBox()
        {
            {
                Box result = GetPolyfaceSolid().GetBoundingBox();
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Tests the middle-plane copy of the outline against the clip box: a quick range test
        /// first, then a full clip. A viewport without a ClipBox always counts as intersecting.
        /// </summary>
        public override bool IntersectsViewportClipBox(Viewport viewport)
        {
            // 中間面に投影したPolyface
            Polyface areaPolyface = this.GetProjectPolyfaceByMiddlePlane();

            {
                Rectangle areaPolyfaceRange = areaPolyface.GetRange();

                if (viewport.ClipBox != null && !viewport.ClipBox.Intersects(areaPolyfaceRange, true))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            if (viewport.ClipBox != null && viewport.ClipBox.ClipPolyface(areaPolyface).Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }


            return true;
        }
        public override bool IsExpSelItem()
        {
            return true;
        }
        /// <summary>
        /// Export grouping uses the roof's base floor, derived from Z when none is stored.
        /// </summary>
        public override string GetExpSelFloor()
        {
            return this.BaseFloorName;
        }
        /// <summary>
        /// For example, "Architecture.ARoof.ARoof\Normal".
        /// </summary>
        public override string GetExpSelGroup()
        {
            string result = this.EntityType + @"\" + (RoofType)Type;
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// Adds the thickness to the group key, for example "Architecture.ARoof.ARoof\Normal\150".
        /// </summary>
        public override string GetExpSelItem()
        {
            string result = this.EntityType + @"\" + Type + @"\" + this.Thickness;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Checks which envelope lines the roof's primitives cover, using a transformed copy. Those
        /// lines are then removed from an untransformed copy, so the result stays in the input's
        /// coordinates. Null or empty input gives null.
        /// </summary>
        public override EnvelopeData GetNormalizedEnvelopeData(IDrawingSurface drawingSurface, EnvelopeData envelopeData)
        {
            if (envelopeData != null && !(envelopeData.IsEmpty))
            {
                EnvelopeData newEvData = envelopeData.Clone();

                newEvData.Transform(drawingSurface, false);

                newEvData.StartCheck();
                PrimitiveList primitives = GetPrimitives(drawingSurface);
                if (primitives != null && primitives.Count > 0)
                {
                    foreach (Primitive primitive in primitives)
                    {
                        primitive.CheckEnvelopeData(drawingSurface, newEvData);
                    }
                }
                bool[] erased = newEvData.EndCheck();

                EnvelopeData result = envelopeData.Clone();
                result.RemoveLines(erased);
                GC.KeepAlive(this);
                return result;
            }
            else
            {
                GC.KeepAlive(this);
                return null;
            }
        }
        public override EnvelopeData GetEnvelopeData(IDrawingSurface drawingSurface)
        {
            EnvelopeData ev = base.GetEnvelopeData(drawingSurface);

            // 開口が１０を越えるとく開口線分が、包絡矩形に含まれていない。よって、包絡線分に開口線分を差し込む
            if (this.GetOpeningCount() > 10)
            {
                List<Line> listOfOpenings = new List<Line>();
                // These opening lines are added as returned, without the surface transform that
                // CreateDrawEntity applies.
                GetPrimitives(drawingSurface, true, listOfOpenings);
                if (listOfOpenings.Count != 0)
                {
                    if (ev == null)
                    {
                        ev = new EnvelopeData();
                    }

                    foreach (Line line in listOfOpenings)
                    {
                        ev.AddLine(line.S, line.E);
                    }
                }
            }
            GC.KeepAlive(this);
            return ev;
        }

        public override Point GetInterferenceNormal()
        {
            return Normal;
        }

        public override Point GetInterferenceVector()
        {
            return Vector;
        }

        /// <summary>
        /// Finds the current parameter name whose point lies within 0.0001 of the link's point.
        /// On-line links try their position and then its complement, for example 0.3 and then 0.7,
        /// over every edge. Pass-point links try every vertex. It returns null when nothing
        /// matches.
        /// </summary>
        public override string GetNewParameterOfMeasureLink(MeasureLinkItem item)
        {
            string type = StringConvert.GetParameterName(item.Parameter1);

            string name = null;
            string newParamName = null;
            if (type.StartsWith(@"OnLine"))
            {

                double length = StringConvert.GetParameterBracketToDouble(item.Parameter1, 0);

                for (int iloop = 0; iloop < 2; iloop++)
                {
                    name = null;

                    double v = (iloop == 0) ? length : 1 - length;
                    length = v;
                    for (int loop = 0; loop < polyface.Vertexs.Count; loop++)
                    {
                        if (type == "OnLineOfLower")
                        {
                            newParamName = PrmName.get_OnLinesOfLower(loop) + "[" + v + "]";
                        }
                        else if (type == "OnLineOfUpper")
                        {
                            newParamName = PrmName.get_OnLinesOfUpper(loop) + "[" + v + "]";
                        }
                        else
                        {
                            newParamName = PrmName.get_OnLines(loop) + "[" + v + "]";
                        }
                        name = null;
                        if (GetParameter(newParamName, ref name))
                        {
                            Point point = Point.Parse(name);
                            if (item.Point.IsNear(point, 0.0001))
                            {
                                GC.KeepAlive(this);
                                return newParamName;
                            }
                        }
                    }
                }
            }
            else if (type.StartsWith(@"PassPoint"))
            {
                for (int loop = 0; loop < polyface.Vertexs.Count; loop++)
                {
                    string subParamName = null;
                    if (type == "PassPointOfLower")
                    {
                        subParamName = PrmName.get_PassPointsOfLower(loop);
                    }
                    else if (type == "PassPointOfUpper")
                    {
                        subParamName = PrmName.get_PassPointsOfUpper(loop);
                    }
                    name = null;
                    if (GetParameter(subParamName, ref name))
                    {
                        Point point = Point.Parse(name);
                        if (item.Point.IsNear(point, 0.0001))
                        {
                            GC.KeepAlive(this);
                            return subParamName;
                        }
                    }
                }
            }
            return null;
        }

        #region IMove メソッド
        /// <summary>図形の移動時に呼ばれる</summary>
        /// <param name="arg">移動引数</param>
        public virtual void Move(MoveArg arg)
        {
            // Only the base point moves. The outline and openings are relative to it, so they
            // follow.
            Backup();
            polyface.Point.op_AdditionAssignment(arg.MoveVector);
            MoveManualEnvelopeData(arg);
        }
        #endregion

        #region IRotate メソッド

        public virtual void Rotate(RotateArg arg)
        {
            Backup();
            // The base point is rotated about arg.BasePoint by translating, rotating and
            // translating back. The direction vectors are only rotated.
            polyface.Point.op_SubtractionAssignment(arg.BasePoint);
            polyface.Point.op_MultiplicationAssignment(arg.RotateMatrix);
            polyface.Normal.op_MultiplicationAssignment(arg.RotateMatrix);
            polyface.Vector.op_MultiplicationAssignment(arg.RotateMatrix);
            // The upper normal turns with the frame so the tilt is kept.
            normalOfUpper.op_MultiplicationAssignment(arg.RotateMatrix);
            polyface.Point.op_AdditionAssignment(arg.BasePoint);

            RotateManualEnvelopeData(arg);
        }
        #endregion

        #region IScale メソッド
        /// <summary>図形の拡大・縮少時に呼ばれる</summary>
        public virtual void Scale(ScaleArg arg)
        {
            // The base point is made relative to arg.BasePoint around polyface.Scale and restored
            // afterwards. Thickness and openings are scaled by the same factor.
            Backup();
            polyface.Point.op_SubtractionAssignment(arg.BasePoint);
            polyface.Scale(arg.Scale);
            thickness = (arg.Scale) * thickness;
            polyface.Point.op_AdditionAssignment(arg.BasePoint);
            openingList.Scale(arg.Scale);

            ScaleManualEnvelopeData(arg);
        }
        #endregion

        #region IReverse メソッド
        public virtual void Reverse(ReverseArg arg)
        {
            // Opening positions are captured in world coordinates before the frame is mirrored,
            // then written back so they are re-expressed in the mirrored frame.
            Backup();
            polyface.Point.op_SubtractionAssignment(arg.BasePoint);
            List<PointArray> oppointSeriesBackup = new List<PointArray>();
            for (int index = 0; index < GetOpeningCount(); index++)
            {
                // These points are computed after the base point was made relative to
                // arg.BasePoint, so they are mirrored about the same origin as the polyface.
                PointArray points = GetOpeningPoints(index);
                for (int iloop = 0; iloop < points.Count; iloop++)
                {
                    Point src = points[iloop];
                    src.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                    points[iloop] = src;
                }
                oppointSeriesBackup.Add(points);
            }
            polyface.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);

            normalOfUpper.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);

            for (int index = 0; index < oppointSeriesBackup.Count; index++)
            {
                if (openingList.IsCircle(index))
                {
                    Circle circle = GetOpeningEditCircle(index);
                    Point centerPoint = oppointSeriesBackup[index][0];
                    // Circles are restored from their mirrored centre and keep their radius.
                    SetOpeningEditCircle(null, index, centerPoint, circle.Radius);
                }
                else
                {
                    SetOpeningPoints(index, oppointSeriesBackup[index]);
                }
            }
            polyface.Point.op_AdditionAssignment(arg.BasePoint);
            ReverseManualEnvelopeData(arg);
        }
        #endregion
        #region ICreatePrimitiveList メソッド
        /// <summary>
        /// The primitive list is built without a drawing surface.
        /// </summary>
        public virtual PrimitiveList CreatePrimitiveList()
        {
            return GetPrimitives(null);
        }
        #endregion
        #region IMeasure メソッド
        /// <summary>
        /// Records a backup and reports that no measure move was applied.
        /// </summary>
        public virtual bool MeasureMove(MeasureArg arg)
        {
            Backup();
            return false;
        }
        #endregion
        #region IModifyOnAxis メソッド

        /// <summary>
        /// Handles axis drags. Top and bottom change Height, left and right change Width, and the
        /// centre handles change Thickness. A centred drag doubles the value and resizes
        /// symmetrically; a one-sided drag keeps the opposite side in place.
        /// </summary>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            Backup();
            if (arg.Name == "TopPointOfLower" || arg.Name == "BottomPointOfLower")
            {
                if (arg.basePointIsCenter)
                {
                    double val = arg.Value * 2;
                    // Height has a floor of 1, enforced after the value goes through
                    // Calc.GetAboveMinimumValue.
                    Height = Calc.GetAboveMinimumValue(false, Height, val);
                    if (Height < 1)
                        Height = 1;
                }
                else
                {
                    double val = arg.Value;
                    double fixedVal = Calc.GetAboveMinimumValue(false, Height, val);
                    if (fixedVal < 1)
                        fixedVal = 1;
                    Point basePoint;
                    Point up;
                    if (Type == RoofType.Normal)//本当は正規化されているので左右は必要ないはず
                    {
                        Point vectorOfRoof = Point.Cross(NormalOfUpper, this.Vector);
                        Point znormalPoint = vectorOfRoof.UnitVector();
                        Point normalPoint = NormalOfUpper;
                        // For Normal roofs the axis is perpendicular to Vector in the upper face,
                        // lengthened by 1 / cos of the angle between the normals.
                        up = znormalPoint / System.Math.Cos(Angle.ToRadian(Normal.Angle(normalPoint)));
                    }
                    else
                    {
                        up = YVector;
                    }

                    if (arg.Name == "TopPointOfLower")
                    {
                        // Example: Height 3000 dragged to 3600 gives (3000 - 3600) x 0.5 = -300,
                        // so the base moves +300 along up and openings shift -300 in Y. Height
                        // then scales vertices by 1.2, so the bottom edge stays where it was.
                        basePoint = this.BasePoint - up * ((Height - fixedVal) * 0.5);
                        BasePoint = basePoint;
                        for (int index = 0; index < openingList.Count(); index++)
                        {
                            double t = (Height - fixedVal) * 0.5;
                            openingList.ModifyOpeningPoints(index, 0, t);
                        }

                    }
                    else
                    {
                        basePoint = this.BasePoint + up * ((Height - fixedVal) * 0.5);
                        BasePoint = basePoint;
                        for (int index = 0; index < openingList.Count(); index++)
                        {
                            double t = -(Height - fixedVal) * 0.5;
                            openingList.ModifyOpeningPoints(index, 0, t);
                        }
                    }
                    // Height is set last, because the offsets above use the old Height.
                    Height = fixedVal;
                }
            }
            else if (arg.Name == "LeftPointOfLower" || arg.Name == "RightPointOfLower")
            {
                if (arg.basePointIsCenter)
                {
                    double val = arg.Value * 2;
                    Width = Calc.GetAboveMinimumValue(false, Width, val);

                    if (Width < 1)
                        Width = 1;
                }
                else
                {
                    double val = arg.Value;
                    double fixedVal = Calc.GetAboveMinimumValue(false, Width, val);
                    if (fixedVal < 1)
                        fixedVal = 1;

                    Point basePoint, horizontalVector;

                    if (Type == RoofType.Normal)//本当は正規化されているので左右は必要ないはず
                    {
                        Point n = NormalOfUpper;
                        Point vectorOfRoof = Point.Cross(this.YVector, n);
                        Point ivec = NormalOfUpper;
                        Point ndorizeVector = vectorOfRoof.UnitVector();
                        horizontalVector = (ndorizeVector / System.Math.Cos(Angle.ToRadian(Normal.Angle(ivec)))).UnitVector();
                    }
                    else
                    {
                        horizontalVector = Vector;
                    }

                    if (arg.Name == "RightPointOfLower")
                    {
                        // Same scheme as the height drag, with openings shifted in X so they keep
                        // their world position.
                        basePoint = this.BasePoint - horizontalVector * ((Width - fixedVal) * 0.5);
                        BasePoint = basePoint;
                        for (int index = 0; index < openingList.Count(); index++)
                        {
                            double t = (Width - fixedVal) * 0.5;
                            openingList.ModifyOpeningPoints(index, t, 0);
                        }

                    }
                    else
                    {
                        basePoint = this.BasePoint + horizontalVector * ((Width - fixedVal) * 0.5);

                        BasePoint = basePoint;
                        for (int index = 0; index < openingList.Count(); index++)
                        {
                            double t = -(Width - fixedVal) * 0.5;
                            openingList.ModifyOpeningPoints(index, t, 0);
                        }
                    }
                    Width = fixedVal;
                }
            }
            else if (arg.Name == "CenterPointOfLower" || arg.Name == "CenterPointOfUpper")
            {
                if (arg.basePointIsCenter)
                {
                    double val = arg.Value * 2;
                    double fixedVal = Calc.GetAboveMinimumValue(false, Thickness, val);
                    // A centred drag moves the base by half the change along Normal, so both faces
                    // move equally.
                    Point normvec = Normal * ((Thickness - fixedVal) * 0.5);
                    Point basePoint = BasePoint + normvec;
                    BasePoint = basePoint;
                    Thickness = fixedVal;
                }
                else
                {
                    double val = arg.Value;
                    double fixedVal = Calc.GetAboveMinimumValue(false, Thickness, val);
                    // Dragging the lower face moves the base by the full change so the upper face
                    // stays put. For example, 200 to 260 shifts the base 60 against Normal.
                    // Dragging the upper face only changes Thickness.
                    if (arg.Name == "CenterPointOfLower")
                    {
                        Point normvec = Normal * (Thickness - fixedVal);
                        Point basePoint = BasePoint + normvec;
                        BasePoint = basePoint;
                    }
                    Thickness = fixedVal;
                }
            }
        }

        #endregion
        #region IModifyTilt メソッド
        /// <summary>
        /// Tilts the upper face. The dragged point moves along Normal by arg.Value, and the change
        /// in the line's angle to Normal rotates normalOfUpper about Vector (top/bottom) or YVector
        /// (left/right). The base then moves half the drag along Normal.
        /// </summary>
        public virtual void ModifyTilt(ModifyTiltArg arg)
        {
            Backup();
            if (arg.Name == "TopPointOfUpper" || arg.Name == "BottomPointOfUpper")
            {
                double length = arg.Value;
                string p1 = null;
                string p2 = null;
                GetParameter("TopPointOfUpper", ref p1);
                GetParameter("BottomPointOfUpper", ref p2);
                Point point1 = Point.Parse(p1);
                Point point2 = Point.Parse(p2);

                Line line = new Line(point1, point2);

                Point s = line.Vector;
                // deg1 is the line's starting tilt, so deg2 below is only the change caused by
                // this drag.
                double deg1 = Normal.Angle(s) - 90;
                if (arg.Name == "TopPointOfUpper")
                {
                    Point diffVector = Normal * length;
                    point1.op_AdditionAssignment(diffVector);
                }
                else
                {
                    Point diffVector = Normal * length;
                    point2.op_AdditionAssignment(diffVector);
                }
                Line newLine = new Line(point1, point2);
                Point vector = newLine.Vector;
                double deg2 = Normal.Angle(vector) - 90 - deg1;

                normalOfUpper.RotateV(Vector, deg2);
                Point basePoint = BasePoint + Normal * (length * 0.5);
                BasePoint = basePoint;
            }
            else if (arg.Name == "LeftPointOfUpper" || arg.Name == "RightPointOfUpper")
            {
                double length = arg.Value;
                string point1Name = null;
                string point2Name = null;
                GetParameter("LeftPointOfUpper", ref point1Name);
                GetParameter("RightPointOfUpper", ref point2Name);
                Point point1 = Point.Parse(point1Name);
                Point point2 = Point.Parse(point2Name);

                Line line = new Line(point1, point2);

                Point vector = line.Vector;
                Point normale = Normal;
                double deg1 = normale.Angle(vector) - 90;
                if (arg.Name == "LeftPointOfUpper")
                {
                    Point diffVector = Normal * length;
                    point1.op_AdditionAssignment(diffVector);
                }
                else
                {
                    Point diffVector = Normal * length;
                    point2.op_AdditionAssignment(diffVector);
                }
                Line newLine = new Line(point1, point2);
                Point s = newLine.Vector;
                Point normale1 = Normal;
                double deg2 = normale1.Angle(s) - 90 - deg1;
                normalOfUpper.RotateV(YVector, deg2);
                Point basePoint = BasePoint + Normal * (length * 0.5);
                BasePoint = basePoint;
            }
            GC.KeepAlive(this);
        }
        #endregion
        #region IRouteInfomation メソッド
        public virtual Point GetRouteInfomationBasePoint(bool connectCenter)
        {
            return this.BasePoint;
        }
        #endregion
        /// <summary>
        /// Compares two roofs field by field and returns false at the first difference. External
        /// base points are added first so roofs in external references compare in shared
        /// coordinates.
        /// </summary>
        public override bool IsNearShape(Entity entity)
        {
            ARoof roof = entity as ARoof;

            if (roof == null) return false;

            Point basePoint = this.BasePoint;
            Point basePointOfAnother = roof.BasePoint;
            if (this.IsExternal == true)
            {
                basePoint.op_AdditionAssignment(ExternalBasePoint);
            }
            if (roof.IsExternal == true)
            {
                basePointOfAnother.op_AdditionAssignment(roof.ExternalBasePoint);
            }

            if (basePoint.IsNear(basePointOfAnother) == false)
            {
                GC.KeepAlive(this);
                return false;
            }


            Point vector = this.Vector;
            Point vectorOfAnother = roof.Vector;

            if (vector.IsNear(vectorOfAnother) == false)
            {
                GC.KeepAlive(this);
                return false;
            }


            Point normal = this.Normal;
            Point normalOfAnother = roof.Normal;

            if (normal.IsNear(normalOfAnother) == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            {
                if (this.Type != roof.Type)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            Point normalOfUpper = this.NormalOfUpper;
            Point normalOfUpperOfAnother = roof.NormalOfUpper;

            if (normalOfUpper.IsNear(normalOfUpperOfAnother) == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            {
                if (Calc.IsNearValue(this.Thickness, roof.Thickness) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            {
                if (this.Polyface.Vertexs.IsNear(roof.Polyface.Vertexs) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            if(OpeningList.IsNearShape(openingList, roof.openingList) == false)
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        #region IOpeningEdit
        public virtual Point GetOpeningEditVector(IDrawingSurface drawingSurface) { return this.Vector; }
        public virtual Point GetOpeningEditNormal(IDrawingSurface drawingSurface) { return this.Normal; }
        /// <summary>
        /// Openings can be edited only in a Viewport whose normal gives a non-near-zero Valvavan
        /// with the roof's Normal.
        /// </summary>
        public virtual bool CanOpeningSurface(IDrawingSurface drawingSurface)
        {
            Viewport viewport = drawingSurface as Viewport;
            if (viewport != null)
            {
                double valvavan = Point.Valvavan(Normal, viewport.Normal);
                if (!Calc.IsNearZero(valvavan))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Openings can be edited on the lower or upper face of the solid.
        /// </summary>
        public virtual Plane[] GetOpeningEditSurface()
        {
            Plane[] result;

            PolyfaceSolid solid = GetPolyfaceSolid();
            result = new Plane[]{solid.PlaneOfLower,solid.PlaneOfUpper};

            return result;
        }
        public virtual void SetOpeningEditViewport(Viewport viewport) { }
        public virtual PointArray GetOpeningEditPoints(int index) { return GetOpeningPoints(index); }
        /// <summary>
        /// Builds the circle in the roof's frame. Callers replace its Center with
        /// GetOpeningPoints(index)[0] to get the world centre.
        /// </summary>
        public virtual Circle GetOpeningEditCircle(int index)
        {
            Point upperNormal = this.Normal;
            Point upperVector = this.Vector;

            Circle circle = openingList.GetOpeningCircle(index, upperVector, upperNormal);

            GC.KeepAlive(this);
            return circle;
        }
        public virtual void SetOpeningEditPoints(IDrawingSurface drawingSurface, int index, PointArray points, IOpeningEdit.PointsDetail pointsDetail)
        {
            SetOpeningPoints(index, points);
        }
        /// <summary>
        /// The centre is converted into the polyface's 2D frame. An index past the end is ignored
        /// silently.
        /// </summary>
        public virtual void SetOpeningEditCircle(IDrawingSurface drawingSurface, int index, Point center, double radius)
        {
            if (openingList.Count() <= index) { GC.KeepAlive(this); return; }
            Backup();
            PointArray points = new PointArray();
            points.Add(center);
            Point2D pt = polyface.CreateOpeningPoints(points)[0];
            openingList.SetOpeningPoints(index, pt, radius);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Appends a circular opening from a world centre and radius, without an index check.
        /// </summary>
        public virtual void AddOpeningEdit(IDrawingSurface drawingSurface, Point center, double radius)
        {
            Backup();
            PointArray points = new PointArray();
            points.Add(center);
            Point2D pt = polyface.CreateOpeningPoints(points)[0];
            openingList.Add(pt, radius);
            GC.KeepAlive(this);
        }
        public virtual void AddOpeningEdit(IDrawingSurface drawingSurface, PointArray points)
        {
            AddOpening(points);
        }
        public virtual bool IsOpeningEditError()
        {
            return IsOpeningError();
        }
        public virtual void RemoveOpeningEditAt(int index)
        {
            RemoveOpeningAt(index);
        }
        public virtual int GetOpeningEditCount()
        {
            return GetOpeningCount();
        }
        public virtual bool IsOpeningEditCircle(int index)
        {
            bool result = openingList.IsCircle(index);
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// Replaces every circular opening with the polygon from dividing it at
        /// Calc.DefaultDivideSetting. The global divide level is left unchanged here.
        /// </summary>
        public virtual void OpeningCircleToRect()
        {
            Backup();
            for (int index = 0; index < openingList.Count(); index++)
            {
                if (openingList.IsCircle(index))
                {
                    Circle circle = GetOpeningEditCircle(index);

                    Point center = GetOpeningPoints(index)[0];
                    circle.Center = center;
                    Point2DArray points = polyface.CreateOpeningPoints(circle.Divide(Calc.DefaultDivideSetting));
                    openingList.SetOpeningPoints(index, points);
                }
            }
            GC.KeepAlive(this);
        }
        #endregion

        #endregion

    }
}
