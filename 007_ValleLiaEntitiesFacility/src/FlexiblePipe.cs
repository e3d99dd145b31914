/*
 * Models a flexible pipe or duct as a route between two chained end items, numbered 1 (start) and
 * 2 (end), plus an ordered list of flexible vertices. Whenever a chained end item exists, its
 * point takes the place of the first or last stored vertex, so geometry queries and lengths follow
 * the connected ends. The Set overloads rebuild the end items from a size, a pair of items or a
 * pair of points, then call UpdateFlexibleData when vertices exist. Every shown setter that
 * changes state calls Backup before writing. The duct figures chain together: InnerDiameter, then
 * AirVelocity, ReynoldsNumber, FrictionCoefficient and PressureLossUnit.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using static ValleLia.Application;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
	[Serializable]
	public partial class FlexiblePipe : FacilityEntity, IModifyPoint, IRoute
	{
		/// <summary>
		/// Marked NonSerialized, so these three buffers are not stored with the entity and are null
		/// after deserialization until something assigns them.
		/// </summary>
		[NonSerialized]
		private List<Line> linesBuff;

		[NonSerialized]
		private List<bool> linesHiddenBuff;

		[NonSerialized]
		private PointArray purposePointsBuff;

        /// <summary>
        /// Created once in the constructor and then filled in place by Set(Size) through Copy, so
        /// the same instance is kept for the pipe's lifetime.
        /// </summary>
        private ValleLia.Entities.FacilityItems.Size size;

        /// <summary>
        /// Keyed by a uint ID and exposed as is through HideAreas; the constructor does not create
        /// it, so it can be null.
        /// </summary>
        private Dictionary<uint, HideAreaList> hideAreas;

        /// <summary>
        /// Stored vertices in route order. get_VertexPoint replaces the first and last entries with
        /// the chained end item points whenever those items exist, so the stored end points only
        /// show when an end is unconnected.
        /// </summary>
        private List<FlexibleVertex> vertexs;

        private double straightLengthS;

        private double straightLengthE;

        private bool codePartsPathMode;

        private string code;

        /// <summary>
        /// Per-view offsets keyed by view ID. The indexer setter creates the dictionary on first
        /// use, and the getter returns Point.Empty for views that have no entry.
        /// </summary>
        private Dictionary<uint, Point> singleMarkOffsets;

        private double direction;

        private const double NewHopeCollarLength = 50;

        private bool markHide;

        private List<uint> markHideViewIDs;
        /// <summary>
        /// Created by the PurposeMarkPoints getter on first read, so that getter never hands back
        /// null.
        /// </summary>
        private Dictionary<uint, PointArray> purposeMarkPoints;

        /// <summary>
        /// Only the size object is created here; the vertex list and dictionaries stay null, and
        /// VertexCount reports 0 for a null vertex list.
        /// </summary>
        public FlexiblePipe()
        {
            this.size = new ValleLia.Entities.FacilityItems.Size();
            this.direction = 1;
        }

        public override Dictionary<uint, HideAreaList> HideAreas
        {
            get
            {
                return this.hideAreas;
            }
            set
            {
                this.hideAreas = value;
            }
        }

        public string BaseFloorName1
        {
            get
            {
                string str = null;
                double height = 0;
                // An explicit BaseFloorName wins. Otherwise the floor name comes from
                // GetReviceHeight, using the Z of chained item 1's centre point when that item is
                // registered, or else the Z of BasePoint. If GetReviceHeight leaves the name
                // unset, the result is null.
                if (string.IsNullOrEmpty(this.BaseFloorName))
                {
                    if (this.ChainedItems != null && this.ChainedItems.ContainsKey(1))
                    {
                        Point point = this.get_ChainedItem(1).CenterPoint;
                        this.GetReviceHeight(point.Z, ref str, ref height);
                    }
                    else
                    {
                        Point basePoint = this.BasePoint;
                        this.GetReviceHeight(basePoint.Z, ref str, ref height);
                    }
                }
                else
                {
                    str = this.BaseFloorName;
                }
                return str;
            }
        }

        public string BaseFloorName2
        {
            get
            {
                // Gives exactly the same value as BaseFloorName1.
                return this.BaseFloorName1;
            }
        }

        public string FormatedSize
        {
            get
            {
                string sizeFormatName;
                string str = "";
                // The size-type property selects a size list. If that property is empty, or the
                // size table has no list for it, the formatted size is null rather than an empty
                // string.
                string str1 = base.GetPropertyValue("サイズ種類");
                if (string.IsNullOrEmpty(str1))
                {
                    return null;
                }
                SizeList sizeLists = Application.SizeTable.get_SizeLists(str1);
                if (sizeLists == null)
                {
                    return null;
                }
                string str2 = "";
                sizeFormatName = Settings.GetString(sizeLists.SizeFormatName, str2);
                // Expands each {#Link#}...{#/Link#} segment in the format text into the text of a
                // property, keeps the literal text around the segments, and appends whatever is
                // left after the last closing tag.
                int linkPos = sizeFormatName.IndexOf("{#Link#}");
                if (linkPos >= 0)
                {
                    do
                    {
                        str = string.Concat(str, sizeFormatName.Substring(0, linkPos));
                        // The segment runs from the opening tag up to, but not including, the
                        // closing tag. Splitting it on ':' puts the opening tag text in element 0,
                        // so element 1 is ignored, element 2 names the PropertyInfos entry and
                        // element 3 is passed as the format argument. For example,
                        // "D{#Link#}:x:Dia:0{#/Link#}mm" gives "D", then the text of Dia formatted
                        // with "0", then "mm".
                        string str3 = sizeFormatName.Substring(linkPos, sizeFormatName.IndexOf("{#/Link#}") - linkPos);
                        char[] chrArray = new char[] { ':' };
                        string[] strArrays = str3.Split(chrArray);
                        // Every opening tag needs a later closing tag and at least four
                        // colon-separated fields. A missing closing tag makes the Substring length
                        // negative and throws, and fewer fields throw an index exception.
                        string str4 = strArrays[3];
                        string str5 = strArrays[2];
                        str = string.Concat(str, base.GetPropertyText(Application.PropertyInfos[str5], str4));
                        // 9 is the length of "{#/Link#}", so the remaining format starts just
                        // after the closing tag.
                        sizeFormatName = sizeFormatName.Substring(sizeFormatName.IndexOf("{#/Link#}") + 9);
                        linkPos = sizeFormatName.IndexOf("{#Link#}");
                    }
                    while (linkPos >= 0);
                }
                str = string.Concat(str, sizeFormatName);
                return str;
            }
        }

        public override string FormatedSizeUnit
        {
            get
            {
                string str;
                // "A" is returned both when the size-type property is empty and when the size
                // table has no list for it.
                string str1 = "A";
                string str2 = base.GetPropertyValue("サイズ種類");
                if (!string.IsNullOrEmpty(str2))
                {
                    SizeList sizeLists = Application.SizeTable.get_SizeLists(str2);
                    if (sizeLists != null)
                    {
                        string str3 = "";
                        str1 = Settings.GetString(sizeLists.SizeFormatName, str3);
                        // The unit is whatever follows the last link tag in the size format. If
                        // there is no closing tag, the whole format is returned.
                        str = str1.Substring(str1.LastIndexOf("{#/Link#}") < 0 ? 0 : str1.LastIndexOf("{#/Link#}") + 9);
                        return str;
                    }
                    else
                    {
                        return str1;
                    }
                }
                return str1;
            }
        }

        public double StraightLengthE
        {
            get
            {
                return this.straightLengthE;
            }
            set
            {
                // Backup runs only when the value actually changes, and always before the field is
                // written, so it sees the old value. The Code, CodePartsPathMode and MarkHide
                // setters follow the same pattern.
                if (this.straightLengthE != value)
                {
                    this.Backup();
                    this.straightLengthE = value;
                }
            }
        }

        public double StraightLengthS
        {
            get
            {
                return this.straightLengthS;
            }
            set
            {
                if (this.straightLengthS != value)
                {
                    this.Backup();
                    this.straightLengthS = value;
                }
            }
        }

        public Point get_OnLinePoint(int no, double interpolater)
        {
            // Segment no runs from vertex no-1 to vertex no, so valid values are 1 to
            // VertexCount-1 and anything else gives Point.Empty. The end points come from
            // get_VertexPoint, so they follow the chained end items when those exist.
            if ((no < 1 ? false : no < this.VertexCount))
            {
                Point point = this.get_VertexPoint(no - 1);
                Point point1 = this.get_VertexPoint(no);
                Point point2 = Line.Lerp(point, point1, interpolater);
                return point2;
            }
            else
            {
                Point point3 = Point.Empty;
                return point3;
            }
        }

        public Point get_OnLinePoint(double interpolater)
        {
            // Interpolates straight between the two chained end items' points and ignores any
            // intermediate vertices.
            ref Point point = ref this.items[2].Point;
            Point point1 = Line.Lerp(this.items[1].Point, point, interpolater);
            return point1;
        }

        public int VertexCount
        {
            get
            {
                List<FlexibleVertex> list = this.vertexs;
                if (list == null)
                {
                    return 0;
                }
                int count = list.Count;
                return count;
            }
        }

        public Point StartChainedItemPoint
        {
            get
            {
                if (this.get_ChainedItem(1) == null)
                {
                    Point empty = Point.Empty;
                    return empty;
                }
                else
                {
                    return this.get_ChainedItem(1).Point;
                }
            }
        }

        public Point EndChainedItemPoint
        {
            get
            {
                if (this.get_ChainedItem(2) == null)
                {
                    Point empty = Point.Empty;
                    return empty;
                }
                else
                {
                    return this.get_ChainedItem(2).Point;
                }
            }
        }

        public Point StartArcEdgePoint
        {
            get
            {
                if (this.get_ChainedItem(1) == null)
                {
                    Point empty = Point.Empty;
                    return empty;
                }
                else if ((this.IsNewHope() ? true : this.get_ChainedItem(1).Size == null))
                {
                    return this.get_ChainedItem(1).Point;
                }
                else
                {
                    ValleLia.Entities.FacilityItems.Size size = this.get_ChainedItem(1).Size;
                    // For example, an item at (0,0,0) with vector (1,0,0) and Value1 100 gives an
                    // arc edge at (100,0,0).
                    Point point = this.get_ChainedItem(1).Vector * size.Value1;
                    Point point1 = this.get_ChainedItem(1).Point + point;
                    return point1;
                }
            }
        }

        public Point EndArcEdgePoint
        {
            get
            {
                if (this.get_ChainedItem(2) == null)
                {
                    Point empty = Point.Empty;
                    return empty;
                }
                else if ((this.IsNewHope() ? true : this.get_ChainedItem(2).Size == null))
                {
                    return this.get_ChainedItem(2).Point;
                }
                else
                {
                    // Same offset as StartArcEdgePoint, but measured from chained item 2 along its
                    // own vector.
                    ValleLia.Entities.FacilityItems.Size size = this.get_ChainedItem(2).Size;
                    Point point = this.get_ChainedItem(2).Vector * size.Value1;
                    Point point1 = this.get_ChainedItem(2).Point + point;
                    return point1;
                }
            }
        }

        public PointArray VertexPoints
        {
            get
            {
                int i;
                // Builds a new array on every read through get_VertexPoint, so its end points
                // reflect the chained items and changing the array does not change the pipe.
                PointArray pointArray = new PointArray();
                for (i = 0; i < this.VertexCount; i++)
                {
                    Point point = this.get_VertexPoint(i);
                    pointArray.Add(point);
                }
                return pointArray;
            }
        }

        public Point GetVertexPoint(int no) { return get_VertexPoint(no); }

        public Point get_VertexPoint(int index)
        {
            int no = index;
            List<FlexibleVertex> list = this.vertexs;
            if (list != null && no >= 0 && no < list.Count)
            {
                // Index 0 takes chained item 1's point and the last index takes chained item 2's
                // point. With a single vertex, index 0 is both first and last, and item 1 wins
                // because it is checked first.
                if ((no != 0 ? false : this.get_ChainedItem(1) != null))
                {
                    return this.get_ChainedItem(1).Point;
                }
                if ((no != this.vertexs.Count - 1 ? false : this.get_ChainedItem(2) != null))
                {
                    return this.get_ChainedItem(2).Point;
                }
                // Only interior vertices, or ends without a chained item, come from the stored
                // list. An index out of range, or a null list, gives Point.Empty.
                Point point = this.vertexs[no].Point;
                return point;
            }
            else
            {
                Point empty = Point.Empty;
                return empty;
            }
        }

        public void set_VertexPoint(int no, Point value)
        {
            List<FlexibleVertex> list = this.vertexs;
            // Writes the stored vertex only. When a chained item exists at index 0 or at the last
            // index, get_VertexPoint keeps returning the item's point instead. A negative index is
            // not filtered here and reaches the list indexer, which throws.
            if ((list != null ? no < list.Count : false))
            {
                this.vertexs[no].Point = value;
            }
        }

        public Line get_Line(int no)
        {
            Line line;
            // Segment no runs from vertex no-1 to vertex no. An endpoint outside the vertex range
            // becomes Point.Empty, so no 0 starts the line at Point.Empty.
            Point point = this.get_VertexPoint(no);
            Point point1 = this.get_VertexPoint(no - 1);
            line = new Line(point1, point);
            Line line2 = line;
            return line2;
        }

        public Point get_OnLineCircumOfLower(double angle)
        {
            Point point;
            // Rotates chained item 1's Y vector about its own vector by the given angle, then
            // scales it by half of the pipe size's first value, giving a point on the circle
            // around the start.
            Matrix matrix = Matrix.RotationV(this.items[1].Vector, angle);
            point = (this.items[1].YVector * matrix) * (this.Size.Value1 * 0.5);
            Point point1 = this.items[1].Point + point;
            return point1;
        }

        public Point get_OnLineCircumOfUpper(double angle)
        {
            Point point;
            Matrix matrix = Matrix.RotationV(this.items[1].Vector, angle);
            point = (this.items[1].YVector * matrix) * (this.Size.Value1 * 0.5);
            // Uses the same offset that was computed from chained item 1, but places it at chained
            // item 2's point. Lower and upper points at the same angle therefore lie on one line
            // parallel to the straight axis between the ends.
            Point point1 = this.items[2].Point + point;
            return point1;
        }

        public Point get_OnLineRidge(double angle, double interpolater)
        {
            // Interpolates between the lower and upper circle points at the same angle, which
            // gives a point on the straight surface line at that angle.
            Point point = this.get_OnLineCircumOfLower(angle);
            Point point1 = this.get_OnLineCircumOfUpper(angle);
            Point point2 = Line.Lerp(point, point1, interpolater);
            return point2;
        }

        public bool CodePartsPathMode
        {
            get
            {
                return this.codePartsPathMode;
            }
            set
            {
                if (this.codePartsPathMode != value)
                {
                    this.Backup();
                    this.codePartsPathMode = value;
                }
            }
        }

        public string Code
        {
            get
            {
                return this.code;
            }
            set
            {
                if (this.code != value)
                {
                    this.Backup();
                    this.code = value;
                }
            }
        }

        /// <summary>
        /// IndexerName gives this indexer the metadata name SingleMarkOffset instead of the default
        /// Item.
        /// </summary>
        [IndexerName("SingleMarkOffset")]
        public Point this[uint viewID]
        {
            get
            {
                Dictionary<uint, Point> markOffsets = this.singleMarkOffsets;
                if ((markOffsets == null ? false : markOffsets.ContainsKey(viewID)))
                {
                    Point item = this.singleMarkOffsets[viewID];
                    return item;
                }
                else
                {
                    Point empty = Point.Empty;
                    return empty;
                }
            }
            set
            {
                Dictionary<uint, Point> markOffsets = this.singleMarkOffsets;
                // Skips Backup and the write only when the dictionary exists, already holds this
                // view, and the stored offset equals the new value. A new view or a changed offset
                // both trigger Backup.
                if (!(markOffsets == null ? false : markOffsets.ContainsKey(viewID) ? this.singleMarkOffsets[viewID] == value : false))
                {
                    this.Backup();
                    if (this.singleMarkOffsets == null)
                    {
                        this.singleMarkOffsets = new Dictionary<uint, Point>();
                    }
                    this.singleMarkOffsets[viewID] = value;
                }
            }
        }

        public double Length
        {
            get
            {
                // Non-duct pipes report the real length as is. Ducts pass the centre-line length
                // through ReviceFlexibleLength, so for a duct Length equals LengthCenterLines.
                if (!this.IsDuct())
                {
                    return this.GetRealLength();
                }
                else
                {
                    return this.ReviceFlexibleLength(this.GetCenterLength());
                }
            }
        }

        public double LengthCenterLines
        {
            get
            {
                // Only ducts are corrected by ReviceFlexibleLength; for other pipes the raw
                // centre-line length is returned.
                if (!this.IsDuct())
                {
                    return this.GetCenterLength();
                }
                else
                {
                    return this.ReviceFlexibleLength(this.GetCenterLength());
                }
            }
        }

        public double LengthRealLines
        {
            get
            {
                // Only ducts are corrected by ReviceFlexibleLength; for other pipes the raw
                // real-line length is returned, which is also what Length gives them.
                if (!this.IsDuct())
                {
                    return this.GetRealLength();
                }
                else
                {
                    return this.ReviceFlexibleLength(this.GetRealLength());
                }
            }
        }

        public bool MarkHide
        {
            get
            {
                return this.markHide;
            }
            set
            {
                if (this.markHide != value)
                {
                    this.Backup();
                    this.markHide = value;
                }
            }
        }

        public double MaxRadius
        {
            get
            {
                if (this.VertexCount <= 0)
                {
                    return 0;
                }
                else
                {
                    int i;
                    // -1 marks that no bend radius has been seen yet. Only interior vertices,
                    // indexes 1 to VertexCount-2, are checked, so with one or two vertices the
                    // result is 0.
                    double radius = -1;
                    i = 1;
                    if (1 < this.VertexCount - 1)
                    {
                        do
                        {
                            // A radius of 0 counts as no bend and is skipped. The first non-zero
                            // radius becomes the reference, and any later one that is not near it
                            // makes the whole answer 0. For example, radii 150, 0, 150 give 150,
                            // while 150, 200 give 0.
                            if (this.vertexs[i].Radius != 0)
                            {
                                if (radius >= 0)
                                {
                                    if (!Calc.IsNearValue(radius, this.vertexs[i].Radius))
                                    {
                                        return 0;
                                    }
                                }
                                else
                                {
                                    radius = this.vertexs[i].Radius;
                                }
                            }
                            i += 1;
                        }
                        while (i < this.VertexCount - 1);
                    }
                    if (radius < 0)
                    {
                        radius = 0;
                    }
                    return radius;
                }
            }
            set
            {
                int item;
                // Backup runs once, and then every vertex, the two ends included, gets the same
                // MaxRadius. The getter reads Radius rather than MaxRadius, so a value read back
                // can differ from the value set.
                this.Backup();
                for (item = 0; item < this.VertexCount; item++)
                {
                    this.vertexs[item].MaxRadius = value;
                }
            }
        }

        public double MaxRadiusSingle
        {
            get
            {
                if (this.VertexCount <= 0)
                {
                    return 0;
                }
                else
                {
                    int i;
                    double singleRadius = -1;
                    i = 1;
                    if (1 < this.VertexCount - 1)
                    {
                        do
                        {
                            // Whether a vertex counts is still decided by its Radius, but the
                            // values compared and returned are SingleRadius. A vertex with Radius
                            // 0 is skipped even if its SingleRadius is non-zero.
                            if (this.vertexs[i].Radius != 0)
                            {
                                if (singleRadius >= 0)
                                {
                                    if (!Calc.IsNearValue(singleRadius, this.vertexs[i].SingleRadius))
                                    {
                                        return 0;
                                    }
                                }
                                else
                                {
                                    singleRadius = this.vertexs[i].SingleRadius;
                                }
                            }
                            i += 1;
                        }
                        while (i < this.VertexCount - 1);
                    }
                    if (singleRadius < 0)
                    {
                        singleRadius = 0;
                    }
                    return singleRadius;
                }
            }
            set
            {
                int item;
                this.Backup();
                for (item = 0; item < this.VertexCount; item++)
                {
                    // Like the MaxRadius setter, this writes MaxRadiusSingle on every vertex after
                    // a single Backup.
                    this.vertexs[item].MaxRadiusSingle = value;
                }
            }
        }

        public virtual Point StartPoint
        {
            get
            {
                Point point;
                ContainerNode containerNode = this.GetContainerNode();
                if (containerNode != null)
                {
                    point = new Point();
                    // Inside a container node, the start edge comes from the link to the node's
                    // parent. If there is no node, or GetRouteEdgePoint reports failure, chained
                    // item 1's point is used, or Point.Empty when that item is missing.
                    if (this.GetRouteEdgePoint(containerNode, containerNode.Parent, ref point))
                    {
                        return point;
                    }
                }
                if (this.get_ChainedItem(1) == null)
                {
                    Point empty = Point.Empty;
                    return empty;
                }
                else
                {
                    return this.get_ChainedItem(1).Point;
                }
            }
        }

        public virtual Point EndPoint
        {
            get
            {
                Point point;
                ContainerNode containerNode = this.GetContainerNode();
                if (containerNode != null)
                {
                    point = new Point();
                    // Same fallback as StartPoint, but the end edge is taken toward the node's
                    // first branch instead of its parent.
                    if (this.GetRouteEdgePoint(containerNode, containerNode.get_Branch(0), ref point))
                    {
                        return point;
                    }
                }
                if (this.get_ChainedItem(2) == null)
                {
                    Point empty = Point.Empty;
                    return empty;
                }
                else
                {
                    return this.get_ChainedItem(2).Point;
                }
            }
        }

        public override Dictionary<uint, PointArray> PurposeMarkPoints
        {
            get
            {
                // Assigning null through the setter is allowed; the next read replaces it with an
                // empty dictionary.
                if (this.purposeMarkPoints == null)
                {
                    this.purposeMarkPoints = new Dictionary<uint, PointArray>();
                }
                return this.purposeMarkPoints;
            }
            set
            {
                this.purposeMarkPoints = value;
            }
        }

        public double InnerDiameter
        {
            get
            {
                double d;
                string str = null;
                d = 0;
                // The inner-diameter property is tried first. If it is absent, or parses to 0, the
                // first size value of chained item 1 is used, and without that item or its size
                // the result stays 0.
                if (base.TryGetPropertyValue("内径", ref str))
                {
                    d = StringConvert.ToDouble(str);
                }
                if (d == 0)
                {
                    if ((this.get_ChainedItem(1) != null ? this.get_ChainedItem(1).Size != null : false))
                    {
                        d = this.get_ChainedItem(1).Size.Value1;
                    }
                }
                // The chosen value is scaled by 0.001, so a stored 200 becomes 0.2.
                return d * 0.001;
            }
        }

        public double AirVelocity
        {
            get
            {
                double d1;
                if (this.Size == null)
                {
                    return 0;
                }
                else
                {
                    // Cross-section area is pi times d squared over 4. For example, d = 0.2 gives
                    // about 0.0314, and an AirVolume of 360 gives 360 / 3600 / 0.0314, or about
                    // 3.18.
                    double innerDiameter = this.InnerDiameter * this.InnerDiameter * 0.25 * System.Math.PI;
                    try
                    {
                        // With an inner diameter of 0 the area is 0, and double division then
                        // gives infinity or NaN instead of throwing. The catch only turns
                        // exceptions raised while evaluating AirVolume into 0.
                        return (this.AirVolume / 3600 / innerDiameter);
                    }
                    catch (Exception)
                    {
                        d1 = 0;
                    }
                    return d1;
                }
            }
        }

        public double ReynoldsNumber
        {
            get
            {
                // Passes the current air velocity and inner diameter to the shared calculation
                // tables, so both values are recomputed on each read.
                double reynoldsNumberDuct = Application.CalculationTables.GetReynoldsNumberDuct(this.AirVelocity, this.InnerDiameter);
                return reynoldsNumberDuct;
            }
        }

        public double FrictionCoefficient
        {
            get
            {
                double roughnessDegree = this.RoughnessDegree;
                // A roughness of exactly 0 short-circuits to 0 without consulting the calculation
                // tables.
                if (roughnessDegree == 0)
                {
                    return 0;
                }
                double frictionCoefficient = Application.CalculationTables.GetFrictionCoefficient(roughnessDegree, this.InnerDiameter, this.ReynoldsNumber);
                return frictionCoefficient;
            }
        }

        public double PressureLossUnit
        {
            get
            {
                // Combines the friction coefficient, inner diameter, velocity and roughness
                // through the calculation tables; each input is recomputed from the properties
                // above on this read.
                double pressureLossUnitDuct = Application.CalculationTables.GetPressureLossUnitDuct(this.FrictionCoefficient, this.InnerDiameter, this.AirVelocity, this.RoughnessDegree);
                return pressureLossUnitDuct;
            }
        }

        public double RoughnessDegree
        {
            get
            {
                string str = base.GetPropertyValue("絶対粗度");
                if (string.IsNullOrEmpty(str))
                {
                    // With no absolute-roughness property set, 3 is used as the default roughness.
                    return 3;
                }
                else
                {
                    double roughness = StringConvert.ToDouble(str);
                    return roughness;
                }
            }
        }

        public override bool Set(ValleLia.Entities.FacilityItems.Size size)
        {
            // Backup comes first. The size is then copied into the pipe's own size and into both
            // chained end items, which are created with numbers 1 and 2 when missing, before the
            // flexible data is rebuilt. The method always returns true.
            this.Backup();
            this.size.Copy(size);
            ValleLia.Entities.FacilityItems.ChainedItem chainedItem = this.items[1];
            if (chainedItem == null)
            {
                chainedItem = new ValleLia.Entities.FacilityItems.ChainedItem();
            }
            chainedItem.No = 1;
            chainedItem.Size.Copy(size);
            this.items.Update(chainedItem);
            ValleLia.Entities.FacilityItems.ChainedItem chainedItem1 = this.items[2];
            if (chainedItem1 == null)
            {
                chainedItem1 = new ValleLia.Entities.FacilityItems.ChainedItem();
            }
            chainedItem1.No = 2;
            chainedItem1.Size.Copy(size);
            this.items.Update(chainedItem1);
            this.UpdateFlexibleData();
            return true;
        }

        public bool Set(ValleLia.Entities.FacilityItems.ChainedItem itemS, ValleLia.Entities.FacilityItems.ChainedItem itemE)
        {
            Point route0;
            Point endChainedItemPoint;
            // Both radii are read before Backup and before the ends change, because the getters
            // derive them from the current vertices. They are applied again afterwards through
            // UpdateFlexibleData(maxRadius, maxRadiusSingle).
            double maxRadius = this.MaxRadius;
            double maxRadiusSingle = this.MaxRadiusSingle;
            this.Backup();
            this.ClearFabricate();
            bool endsSwapped = false;
            // endsSwapped is true only when both ends already exist and the new start and end
            // match the current end and start within IsNear, that is, the same ends given in
            // reverse. In that case the hide areas are not updated.
            if (this.get_ChainedItem(1) != null ? this.get_ChainedItem(2) != null : false)
            {
                if ((itemS == null ? false : itemE != null ? this.get_ChainedItem(1).Point.IsNear(itemE.Point) : false))
                {
                    endsSwapped = (!this.get_ChainedItem(2).Point.IsNear(itemS.Point) ? false : true);
                }
            }
            // Both items must be non-null: they are dereferenced unconditionally from here on,
            // whatever the null checks above decided.
            itemS.No = 1;
            if (!endsSwapped)
            {
                this.UpdateHideArea(this.get_ChainedItem(1), itemS);
            }
            // ReviceChainedItemVector takes the item by ref, so it can replace the reference
            // before the item is stored.
            this.ReviceChainedItemVector(ref itemS);
            if (itemS.Point.IsNaN())
            {
                // A NaN point means the position is kept. StartChainedItemPoint is read before
                // items.Update, so it still returns the old start point.
                route0 = this.StartChainedItemPoint;
                itemS.Point = route0;
            }
            this.items.Update(itemS);
            itemE.No = 2;
            if (!endsSwapped)
            {
                this.UpdateHideArea(this.get_ChainedItem(2), itemE);
            }
            this.ReviceChainedItemVector(ref itemE);
            if (itemE.Point.IsNaN())
            {
                endChainedItemPoint = this.EndChainedItemPoint;
                itemE.Point = endChainedItemPoint;
            }
            this.items.Update(itemE);
            // Alignment is placed at the midpoint of the two ends and oriented by the end item's
            // normal and vector.
            Point point1 = (itemS.Point + itemE.Point) / 2;
            base.SetPartsAlignmentInfo(point1, itemE.Normal, itemE.Vector);
            // With no vertices, the flexible data is not rebuilt and the method returns straight
            // after the ends are stored.
            if (this.VertexCount == 0)
            {
                return true;
            }
            // Here the saved radii are applied first and the plain rebuild runs second; Set(Point,
            // Point) calls the two in the opposite order.
            this.UpdateFlexibleData(maxRadius, maxRadiusSingle);
            this.UpdateFlexibleData();
            return true;
        }

        public bool Set(Point route0, Point route1)
        {
            Point point;
            Point point7;
            int vertexCount;
            double maxRadius = this.MaxRadius;
            double maxRadiusSingle = this.MaxRadiusSingle;
            this.Backup();
            ValleLia.Entities.FacilityItems.ChainedItem chainedItem2 = this.items[1];
            if (chainedItem2 == null)
            {
                chainedItem2 = new ValleLia.Entities.FacilityItems.ChainedItem();
            }
            chainedItem2.No = 1;
            chainedItem2.Point = route0;
            // Each end's vector points away from the other end. For example, route0 (0,0,0) and
            // route1 (1000,0,0) give (-1,0,0) at the start and (1,0,0) at the end. Each normal is
            // the cross product of the vector with its Vertical().
            Point point1 = route0 - route1;
            Point direction = point1.UnitVector();
            chainedItem2.Vector = direction;
            Point source = chainedItem2.Vector.Vertical();
            Point point2 = Point.Cross(chainedItem2.Vector, source);
            chainedItem2.Normal = point2;
            this.items.Update(chainedItem2);
            ValleLia.Entities.FacilityItems.ChainedItem chainedItem3 = this.items[2];
            if (chainedItem3 == null)
            {
                chainedItem3 = new ValleLia.Entities.FacilityItems.ChainedItem();
            }
            chainedItem3.No = 2;
            chainedItem3.Point = route1;
            Point point3 = route1 - route0;
            Point direction1 = point3.UnitVector();
            chainedItem3.Vector = direction1;
            Point source1 = chainedItem3.Vector.Vertical();
            Point point4 = Point.Cross(chainedItem3.Vector, source1);
            chainedItem3.Normal = point4;
            this.items.Update(chainedItem3);
            // Unlike Set(itemS, itemE), alignment here uses the start item's normal and vector,
            // placed at the midpoint of the ends.
            Point point5 = (chainedItem2.Point + chainedItem3.Point) / 2;
            this.SetPartsAlignmentInfo(point5, chainedItem2.Normal, chainedItem2.Vector);
            if (this.VertexCount == 0)
            {
                return true;
            }
            Point vertexPoints = this.vertexs[0].Point;
            // The first and last stored vertices are replaced by the result of each end item's
            // Project, so they follow the new ends even though get_VertexPoint reads the item
            // points directly.
            point = chainedItem2.Project(vertexPoints);
            this.vertexs[0].Point = point;
            vertexCount = this.VertexCount - 1;
            Point point6 = this.vertexs[vertexCount].Point;
            point7 = chainedItem3.Project(point6);
            int vertexCount1 = this.VertexCount - 1;
            this.vertexs[vertexCount1].Point = point7;
            // Here the plain rebuild runs before the saved radii are applied again.
            this.UpdateFlexibleData();
            this.UpdateFlexibleData(maxRadius, maxRadiusSingle);
            return true;
        }
	}
}
